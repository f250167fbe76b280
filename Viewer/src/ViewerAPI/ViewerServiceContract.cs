/*
 * Declares the WCF contract a client uses to drive a video viewer remotely: switching tabs,
 * placing, moving and closing video windows, showing layouts, switching windows between live and
 * playback, and exporting recorded video. Most operations return an int, and those that produce an
 * id or status hand it back through an out parameter. Many operations come in pairs: one acts on
 * the activated tab, the other names the tab by main window id and tab id.
 */
using System;
using System.Collections.ObjectModel;
using System.ServiceModel;

namespace ViewerAPI
{
    /// <summary>
    /// Only members marked OperationContract are exposed to WCF clients, so a new method here needs
    /// that attribute to be callable remotely.
    /// </summary>
    [ServiceContract]
    public interface IViewerService
    {
        [OperationContract]
        int ActivateTab(string mainWindowId, int tabId);

        /// <summary>
        /// Acts on whichever tab is activated, so the result depends on a prior ActivateTab call or
        /// the viewer's current state.
        /// </summary>
        [OperationContract]
        int AddVideoWindowToActivatedTab(out int videoWindowId, string storageServerGroupName, string cameraHost,
            string cameraPort, int x, int y, int width, int height);

        [OperationContract]
        int AddVideoWindowToTab(out int videoWindowId, string mainWindowId, int tabId,
            string storageServerGroupName, string cameraHost, string cameraPort, int x, int y, int width, int height);

        [OperationContract]
        int CancelMovFile();

        [OperationContract]
        int CheckMovFile(out MovFileStatus movFileStatus, int movId);

        [OperationContract]
        int CloseVideoWindowInActivatedTab(int videoWindowId);

        [OperationContract]
        int CloseVideoWindowInTab(string mainWindowId, int tabId, int videoWindowId);

        [OperationContract]
        int DisplayLayoutToActivatedTab(string storageServerGroupName, string layoutName, string layoutLogicalPath);

        [OperationContract]
        int DisplayLayoutToTab(string mainWindowId, int tabId, string storageServerGroupName,
            string layoutName, string layoutLogicalPath);

        [OperationContract]
        int ExitViewer();

        [OperationContract]
        Collection<CameraInfo> GetCameraList(string storageServerGroupName);

        /// <summary>
        /// Together with GetNextVideoWindowInActivatedTab this forms a cursor: pass each returned
        /// id into GetNext to walk the activated tab's windows.
        /// </summary>
        [OperationContract]
        int GetFirstVideoWindowInActivatedTab();

        [OperationContract]
        Collection<LayoutInfo> GetLayoutList(string storageServerGroupName);

        [OperationContract]
        int GetNextVideoWindowInActivatedTab(int videoWindowId);

        [OperationContract]
        Collection<StorageServerGroupInfo> GetStorageServerGroupList();

        [OperationContract]
        Collection<MainWindowTabInfo> GetTabList();

        [OperationContract]
        VideoWindowInfo GetVideoWindowInfoInActivatedTab(int videoWindowId);


        [OperationContract]
        Collection<VideoWindowInfo> GetVideoWindowList();

        [OperationContract]
        int MoveVideoWindowInActivatedTab(int videoWindowId, int x, int y, int width, int height);

        [OperationContract]
        int MoveVideoWindowInTab(string mainWindowId, int tabId, int videoWindowId, int x, int y, int width, int height);

        [OperationContract]
        int PausePlaybackVideoInActivatedTab(string storageServerGroupName, int videoWindowId);

        [OperationContract]
        int PausePlaybackVideoInTab(string mainWindowId, int tabId, string storageServerGroupName, int videoWindowId);

        [OperationContract]
        int ResumeLiveVideoInActivatedTab(string storageServerGroupName, int videoWindowId);

        [OperationContract]
        int ResumeLiveVideoInTab(string mainWindowId, int tabId, string storageServerGroupName, int videoWindowId);

        [OperationContract]
        int ResumePlaybackOfCurrentLayoutSequence();

        [OperationContract]
        int ResumePlaybackOfLayoutSequence(string mainWindowId, int tabId);

        /// <summary>
        /// The movId returned here is the value CheckMovFile expects, while CancelMovFile takes no
        /// id.
        /// </summary>
        [OperationContract]
        int SaveRecordedVideo(out int movId, string storageServerGroupName, string cameraHost, string cameraPort,
            bool includeAudio, DateTime startTime, DateTime endTime, string fileName, bool displayMessage);

        /// <summary>
        /// jumpToTime sets the playback start point and speed selects direction and rate.
        /// </summary>
        [OperationContract]
        int StartPlaybackVideoInActivatedTab(string storageServerGroupName, int videoWindowId, DateTime jumpToTime,
            PlaybackSpeed speed);

        [OperationContract]
        int StartPlaybackVideoInTab(string mainWindowId, int tabId, string storageServerGroupName, int videoWindowId,
            DateTime jumpToTime, PlaybackSpeed speed);
    }

    public enum LayoutType
    {
        Normal,
        Dynamic,
        Sequence
    }

    /// <summary>
    /// Values are signed, with backward speeds negative and forward speeds positive, for example
    /// Backward5 = -5 and Forward5 = 5, and Normal is 0.
    /// </summary>
    public enum PlaybackSpeed
    {
        Backward10 = -10,
        Backward5 = -5,
        Backward2 = -2,
        Backward1 = -1,
        Normal = 0,
        Forward1 = 1,
        Forward2 = 2,
        Forward5 = 5,
        Forward10 = 10
    }

    /// <summary>
    /// Paused is distinct from NoDisplay, so a paused window still counts as showing video.
    /// </summary>
    public enum VideoWindowState
    {
        NoDisplay,
        Live,
        Play,
        Paused
    }
}
