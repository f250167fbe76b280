namespace Viewer.Interfaces
{
    /// A configuration dialog opened from a root configuration window.
    public interface IConfigChildWindow
    {
        void SetRootParentWindow(IConfigRootParentWindow value);

        void SetConfigUpdatingClientController(IConfigUpdateController value);
    }
}
