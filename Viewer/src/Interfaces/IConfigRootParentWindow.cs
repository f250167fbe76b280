namespace Viewer.Interfaces
{
    /// A root configuration window: the controller of its child dialogs, holding the child shown on top.
    public interface IConfigRootParentWindow : IConfigUpdateController
    {
        IConfigChildWindow TopMost { get; set; }
    }
}
