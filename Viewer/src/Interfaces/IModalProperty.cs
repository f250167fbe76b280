namespace Viewer.Interfaces
{
    /// Implemented by dialogs that tell whether they are shown modally; queried before child
    /// dialogs are closed and before remote commands act on a main window.
    public interface IModalProperty
    {
        bool IsModal();
    }
}
