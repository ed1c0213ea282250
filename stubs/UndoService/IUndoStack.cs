// Stand-in for the maker's undo service library, written from this project's calls.

namespace torneTec.Common.UndoService
{
    /// <summary>
    /// Undo stack of the host application. The grid brackets each property change with
    /// StartRecording and StopRecording, so the changes between them undo as one step.
    /// </summary>
    public interface IUndoStack
    {
        /// <summary>
        /// Starts one undo step named by description.
        /// </summary>
        void StartRecording(string description);

        /// <summary>
        /// Ends the step started by StartRecording.
        /// </summary>
        void StopRecording();
    }
}
