/*
 * Declares the services a grid core provides: dependency and identifier collectors, property
 * synchronization, the undo stack, dirty marking and error messages, activation state, flags that
 * block getting or setting values, value-change notification and refresh.
 */
namespace torneTec.Visualization.PropertyGrid
{
    internal interface ICore
    {
        DependencyBindingCollector DependencyBindingCollector { get; }
        DependencyMasterCollector DependencyMasterCollector { get; }
        PropertyIdentifierCollector PropertyIdentifierCollector { get; }

        PropertySynchronizationManager PropertySynchronizationManager { get; }

        void SetAllDirty();
        void ErrorMessage(string text);

        torneTec.Common.UndoService.IUndoStack UndoStack { get; }
        bool UndoStackEnabled { get; set; }
        int PropertyChangeCounter { get; }

        void AddTableUpdateStorage(TablePropertyHolder tablePropertyHolder);

        void UpdateActivationState();

        bool IsActive { get; }

        bool PreventGetValue { get; }

        bool PreventSetValue { get; }

        void OnValueChanged(object obj, string propertyName);

        void Refresh();
    }
}
