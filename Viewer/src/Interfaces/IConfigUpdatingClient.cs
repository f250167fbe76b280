namespace Viewer.Interfaces
{
    /// A configuration dialog whose pending change its controller applies by calling Update.
    public interface IConfigUpdatingClient
    {
        bool Update();
    }
}
