/*
 * Stand-in for the Win32 text calls of src/NativeMethods.cs (gdi32 SetTextColor, SetBkColor,
 * SelectObject and user32 DrawTextW), for Mono off Windows, where the assembly's dll.config maps
 * gdi32.dll and user32.dll to this library. It draws real text with libgdiplus.
 *
 * Under Mono, Graphics.GetHdc() returns the libgdiplus GpGraphics* and Font.ToHfont() the GpFont*,
 * so the HDC is drawn on directly. Text colour, background colour and font are kept per HDC.
 * SelectObject is only ever given fonts here. While the HDC is out, libgdiplus marks the Graphics
 * busy and refuses to draw, so DrawTextW gives it back for the drawing and takes it again after.
 */
#include <stdint.h>

typedef int GpStatus;
typedef void GpGraphics;
typedef void GpFont;
typedef void GpBrush;
typedef void GpStringFormat;
typedef struct { float X, Y, Width, Height; } GpRectF;
typedef struct { int32_t left, top, right, bottom; } RECT;

/* libgdiplus entry points (flat GDI+ API). */
GpStatus GdipGetDC(GpGraphics *graphics, void **hdc);
GpStatus GdipReleaseDC(GpGraphics *graphics, void *hdc);
GpStatus GdipCreateSolidFill(uint32_t argb, GpBrush **brush);
GpStatus GdipDeleteBrush(GpBrush *brush);
GpStatus GdipCreateStringFormat(int formatAttributes, uint16_t language, GpStringFormat **format);
GpStatus GdipDeleteStringFormat(GpStringFormat *format);
GpStatus GdipSetStringFormatLineAlign(GpStringFormat *format, int align);
GpStatus GdipSetStringFormatHotkeyPrefix(GpStringFormat *format, int hotkeyPrefix);
GpStatus GdipSetStringFormatTrimming(GpStringFormat *format, int trimming);
GpStatus GdipMeasureString(GpGraphics *graphics, const uint16_t *string, int length, const GpFont *font,
    const GpRectF *layoutRect, const GpStringFormat *format, GpRectF *boundingBox, int *codepointsFitted, int *linesFilled);
GpStatus GdipDrawString(GpGraphics *graphics, const uint16_t *string, int length, const GpFont *font,
    const GpRectF *layoutRect, const GpStringFormat *format, const GpBrush *brush);
GpStatus GdipFillRectangle(GpGraphics *graphics, GpBrush *brush, float x, float y, float width, float height);

/* DrawText flags; the grid passes DT_VCENTER | DT_SINGLELINE | DT_NOPREFIX | DT_EDITCONTROL. */
#define DT_VCENTER      0x0004
#define DT_SINGLELINE   0x0020
#define DT_NOPREFIX     0x0800

#define STRING_FORMAT_NO_WRAP 0x1000

typedef struct
{
    void *hdc;
    uint32_t textColor;
    uint32_t backColor;
    void *font;
} DcState;

#define STATE_COUNT 16
static DcState s_States[STATE_COUNT];
static int s_NextState;

/* The state of an HDC; an unknown HDC gets the GDI defaults (black on white, no font) in the
   oldest slot. */
static DcState *StateOf(void *hdc)
{
    int i;
    DcState *state;
    for (i = 0; i < STATE_COUNT; i++)
    {
        if (s_States[i].hdc == hdc)
            return &s_States[i];
    }
    state = &s_States[s_NextState];
    s_NextState = (s_NextState + 1) % STATE_COUNT;
    state->hdc = hdc;
    state->textColor = 0x000000;
    state->backColor = 0xFFFFFF;
    state->font = 0;
    return state;
}

/* COLORREF 0x00BBGGRR to opaque ARGB 0xFFRRGGBB. */
static uint32_t ColorRefToArgb(uint32_t colorRef)
{
    return 0xFF000000u | ((colorRef & 0xFF) << 16) | (colorRef & 0xFF00) | ((colorRef >> 16) & 0xFF);
}

uint32_t SetTextColor(void *hdc, uint32_t color)
{
    DcState *state = StateOf(hdc);
    uint32_t old = state->textColor;
    state->textColor = color;
    return old;
}

uint32_t SetBkColor(void *hdc, uint32_t color)
{
    DcState *state = StateOf(hdc);
    uint32_t old = state->backColor;
    state->backColor = color;
    return old;
}

void *SelectObject(void *hdc, void *font)
{
    DcState *state = StateOf(hdc);
    void *old = state->font;
    state->font = font;
    return old;
}

/* Draws like GDI's default OPAQUE mode: the text extent is filled with the background colour,
   then the text is drawn clipped to the rectangle. Returns the text height, or 0 on failure. */
int DrawTextW(void *hdc, const uint16_t *text, int count, RECT *rect, unsigned int format)
{
    DcState *state = StateOf(hdc);
    GpFont *font = state->font;
    GpStringFormat *stringFormat = 0;
    GpBrush *brush = 0;
    GpRectF layout, box;
    float right, bottom;
    void *busyHdc;
    int result = 0;

    if (text == 0 || rect == 0)
        return 0;

    layout.X = (float)rect->left;
    layout.Y = (float)rect->top;
    layout.Width = (float)(rect->right - rect->left);
    layout.Height = (float)(rect->bottom - rect->top);

    if (GdipCreateStringFormat(STRING_FORMAT_NO_WRAP, 0, &stringFormat) != 0)
        return 0;
    /* Vertical placement applies to single lines only, as in GDI. */
    GdipSetStringFormatLineAlign(stringFormat, ((format & DT_SINGLELINE) && (format & DT_VCENTER)) ? 1 : 0);
    GdipSetStringFormatHotkeyPrefix(stringFormat, (format & DT_NOPREFIX) ? 0 : 1);
    GdipSetStringFormatTrimming(stringFormat, 0);

    if (GdipReleaseDC(hdc, hdc) != 0)
    {
        GdipDeleteStringFormat(stringFormat);
        return 0;
    }
    if (GdipMeasureString(hdc, text, count, font, &layout, stringFormat, &box, 0, 0) == 0)
    {
        right = box.X + box.Width < layout.X + layout.Width ? box.X + box.Width : layout.X + layout.Width;
        bottom = box.Y + box.Height < layout.Y + layout.Height ? box.Y + box.Height : layout.Y + layout.Height;
        box.X = box.X > layout.X ? box.X : layout.X;
        box.Y = box.Y > layout.Y ? box.Y : layout.Y;
        box.Width = right - box.X;
        box.Height = bottom - box.Y;
        if (box.Width > 0 && box.Height > 0 && GdipCreateSolidFill(ColorRefToArgb(state->backColor), &brush) == 0)
        {
            GdipFillRectangle(hdc, brush, box.X, box.Y, box.Width, box.Height);
            GdipDeleteBrush(brush);
        }
        if (GdipCreateSolidFill(ColorRefToArgb(state->textColor), &brush) == 0)
        {
            if (GdipDrawString(hdc, text, count, font, &layout, stringFormat, brush) == 0)
                result = (int)(box.Y + box.Height - layout.Y + 0.5f);
            GdipDeleteBrush(brush);
        }
    }
    GdipGetDC(hdc, &busyHdc);
    GdipDeleteStringFormat(stringFormat);
    return result;
}
