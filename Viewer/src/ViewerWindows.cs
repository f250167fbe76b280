// Kinds of top-level Viewer windows; the names are also the element names of the window nodes in the
// init-settings XML (InitSettingsDataProvider) and are matched by MainWindowUtilities.GetViewerWindowType.
namespace Viewer
{
    public enum ViewerWindows
    {
        MainWindow,
        CameraSelector,
        EventSearch,
        LiveEventsLog,
        AudioPanel,
        Panorama,
        ViewerPTZ,
        RecordingSched,
        CameraControl,
        HealthCheck,
        None
    }
}
