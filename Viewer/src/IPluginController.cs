namespace Viewer
{
    /// Gives a plug-in's settings UI access to the plug-in settings held by a video window.
    public interface IPluginController
    {
        void GetSettings(string pluginIdentifier, ref string settings);

        bool ChangeSettings(string pluginIdentifier, string settings);
    }
}
