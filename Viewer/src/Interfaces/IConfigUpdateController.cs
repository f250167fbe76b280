namespace Viewer.Interfaces
{
    /// Implemented by the root configuration windows: a child dialog hands its change on with
    /// UpdateEventCallback(this, e), and the root applies it through the child's IConfigUpdatingClient.
    public interface IConfigUpdateController
    {
        bool UpdateEventCallback(object sender, System.EventArgs e);
    }
}
