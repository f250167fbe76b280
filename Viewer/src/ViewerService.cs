// The Viewer API service (contract ViewerAPI.IViewerService) that App.LaunchMainWindow hosts at
// http://localhost:<Port>/ViewerService/. Every operation runs on the UI thread and hands on to
// InternalHandler; the queries and commands InternalHandler has no method for (group and camera lists,
// walking the video windows of the activated tab, tab activation, export status, exit) are done here
// from the program's state (main windows, layout managers, VCM, SSC, ExtractVideoManager).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using ViewerAPI;

namespace Viewer
{
    /// <summary>
    /// PerCall gives each request a new ViewerService, and Single lets that instance run one call
    /// at a time. The class keeps no fields, so nothing carries from one call to the next except
    /// the singletons and UI state it reads.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Single)]
    public class ViewerService : IViewerService
    {
        /// <summary>
        /// Looked up through InternalHandler.GetInstance on every use; the service keeps no
        /// reference of its own.
        /// </summary>
        private static InternalHandler Handler
        {
            get { return InternalHandler.GetInstance(); }
        }

        #region Tabs and layouts

        /// <summary>
        /// The order of checks decides which error the caller sees: a bad main window or tab id is
        /// reported even while a modal dialog is open. The modal dialog result is returned only
        /// when the ids are valid.
        /// </summary>
        public int ActivateTab(string mainWindowId, int tabId)
        {
            return Run(() =>
            {
                ErrorHandler errorHandler = ErrorHandler.GetInstance();
                MainWindow mainWindow = null;
                LayoutUIMngr lytUIMngr = null;
                // The error from this check is passed back unchanged, so any code ErrorHandler
                // chooses reaches the caller. On success the check fills mainWindow and lytUIMngr
                // through ref, and only mainWindow is used afterwards.
                int error = errorHandler.HasMainWindowAndTabIdError(mainWindowId, tabId, ref mainWindow, ref lytUIMngr);
                if (error != (int)ErrorCode.NoError)
                {
                    return error;
                }
                if (errorHandler.HasModalDialogError())
                {
                    return (int)ErrorCode.OperationNotAllowedDueToModalDialog;
                }
                // Activation is reached only after both checks pass, so a rejected request leaves
                // the selected tab unchanged.
                Handler.ActivateTargetTab(ref mainWindow, tabId);
                return (int)ErrorCode.NoError;
            });
        }

        /// <summary>
        /// Each ActivatedTab variant passes null and -1 with a final true, so InternalHandler picks
        /// the target itself. Each Tab variant passes the caller's ids with false. The same pattern
        /// holds for every operation pair below.
        /// </summary>
        public int DisplayLayoutToActivatedTab(string storageServerGroupName, string layoutName, string layoutLogicalPath)
        {
            return Run(() => Handler.DisplayLayout(null, -1, storageServerGroupName, layoutName, layoutLogicalPath, true));
        }

        public int DisplayLayoutToTab(string mainWindowId, int tabId, string storageServerGroupName, string layoutName, string layoutLogicalPath)
        {
            return Run(() => Handler.DisplayLayout(mainWindowId, tabId, storageServerGroupName, layoutName, layoutLogicalPath, false));
        }

        public int ResumePlaybackOfCurrentLayoutSequence()
        {
            return Run(() => Handler.ResumeLayoutSequence(null, -1, true));
        }

        public int ResumePlaybackOfLayoutSequence(string mainWindowId, int tabId)
        {
            return Run(() => Handler.ResumeLayoutSequence(mainWindowId, tabId, false));
        }

        /// <summary>Shared and personal layouts of a connected group.</summary>
        public Collection<LayoutInfo> GetLayoutList(string storageServerGroupName)
        {
            // An unknown group name yields an empty id, and the caller gets an empty collection
            // rather than an error code.
            return OnUiThread(() =>
            {
                Collection<LayoutInfo> layouts = new Collection<LayoutInfo>();
                string ssgId = Handler.GetStorageServerGroupId(storageServerGroupName);
                if (!string.IsNullOrEmpty(ssgId))
                {
                    // Both calls fill the same collection, first with false and then with true, so
                    // the entries from the first call come first.
                    Handler.GetLayoutInformation(layouts, ssgId, false);
                    Handler.GetLayoutInformation(layouts, ssgId, true);
                }
                return layouts;
            });
        }

        /// <summary>Every tab of every main window.</summary>
        public Collection<MainWindowTabInfo> GetTabList()
        {
            return OnUiThread(() =>
            {
                Collection<MainWindowTabInfo> tabs = new Collection<MainWindowTabInfo>();
                // MainWindows gives an empty sequence when no main windows can be obtained, so the
                // result is then an empty list.
                foreach (MainWindow mainWindow in MainWindows())
                {
                    LayoutUIMngr lytUIMngr = mainWindow.LytUIMngr;
                    // Read once per main window and passed with each tab id, so GetTabInfo can
                    // compare each tab against the selected index.
                    int selected = lytUIMngr.GetCurrentIndex();
                    // The bound is recomputed on each pass. Without a tab control it is at most 1,
                    // so only tab 0 is reported.
                    for (int tabId = 0; tabId < TabCount(lytUIMngr); tabId++)
                    {
                        Handler.GetTabInfo(mainWindow.MainWindowId, tabId, selected, mainWindow, tabs);
                    }
                }
                return tabs;
            });
        }

        #endregion

        #region Groups and cameras

        /// <summary>The groups this Viewer is connected to, with the user signed in to each.</summary>
        public Collection<StorageServerGroupInfo> GetStorageServerGroupList()
        {
            return OnUiThread(() =>
            {
                SSC.SSC_SSGCommMngr commMngr = SSC.SSC_SSGCommMngr.GetInstance();
                Collection<StorageServerGroupInfo> groups = new Collection<StorageServerGroupInfo>();
                // Only groups reported as connected are listed. The name and user are looked up
                // separately for each id.
                foreach (string ssgId in commMngr.GetConnectedSsgIds())
                {
                    groups.Add(new StorageServerGroupInfo
                    {
                        StorageServerGroupId = ssgId,
                        StorageServerGroupName = commMngr.GetSSGName(ssgId),
                        LoginUserName = commMngr.GetSSGUser(ssgId)
                    });
                }
                return groups;
            });
        }

        /// <summary>The cameras of a connected group; an unknown group gives an empty list.</summary>
        public Collection<CameraInfo> GetCameraList(string storageServerGroupName)
        {
            return OnUiThread(() =>
            {
                Collection<CameraInfo> cameras = new Collection<CameraInfo>();
                // The name is resolved to an id first. An empty or null id skips the camera lookup
                // and leaves the list empty.
                string ssgId = Handler.GetStorageServerGroupId(storageServerGroupName);
                if (!string.IsNullOrEmpty(ssgId))
                {
                    VCM.VCM_ConfigMngr configMngr = VCM.VCM_ConfigMngr.GetInstance();
                    foreach (string camId in configMngr.GetCameraIds(ssgId))
                    {
                        VCM.VCM_CameraData camData = configMngr.GetCameraData(ssgId, camId);
                        // Camera ids with no configuration data are skipped rather than reported
                        // as errors.
                        if (camData != null)
                        {
                            cameras.Add(new CameraInfo { CameraId = camData.CamId, CameraHost = camData.Host, CameraPort = camData.Port, CameraName = camData.CameraName });
                        }
                    }
                }
                return cameras;
            });
        }

        #endregion

        #region Video windows

        public int AddVideoWindowToActivatedTab(out int videoWindowId, string storageServerGroupName, string cameraHost,
            string cameraPort, int x, int y, int width, int height)
        {
            // A lambda cannot capture an out parameter, so the handler writes a captured local
            // that is copied out after Run. If the operation throws before the id is set, the
            // caller gets -1 together with FailInternal.
            int id = -1;
            int result = Run(() => Handler.AddVideoWindow(out id, null, -1, storageServerGroupName, cameraHost, cameraPort, x, y, width, height, true));
            videoWindowId = id;
            return result;
        }

        public int AddVideoWindowToTab(out int videoWindowId, string mainWindowId, int tabId,
            string storageServerGroupName, string cameraHost, string cameraPort, int x, int y, int width, int height)
        {
            // Same capture-and-copy pattern as the activated-tab variant, with the caller's main
            // window and tab ids.
            int id = -1;
            int result = Run(() => Handler.AddVideoWindow(out id, mainWindowId, tabId, storageServerGroupName, cameraHost, cameraPort, x, y, width, height, false));
            videoWindowId = id;
            return result;
        }

        public int CloseVideoWindowInActivatedTab(int videoWindowId)
        {
            return Run(() => Handler.CloseVideoWindow(null, -1, videoWindowId, true));
        }

        public int CloseVideoWindowInTab(string mainWindowId, int tabId, int videoWindowId)
        {
            return Run(() => Handler.CloseVideoWindow(mainWindowId, tabId, videoWindowId, false));
        }

        public int MoveVideoWindowInActivatedTab(int videoWindowId, int x, int y, int width, int height)
        {
            return Run(() => Handler.MoveVideoWindow(null, -1, videoWindowId, x, y, width, height, true));
        }

        public int MoveVideoWindowInTab(string mainWindowId, int tabId, int videoWindowId, int x, int y, int width, int height)
        {
            return Run(() => Handler.MoveVideoWindow(mainWindowId, tabId, videoWindowId, x, y, width, height, false));
        }

        /// <summary>Smallest video window id of the activated tab, or TargetVideoWindowNotFound.</summary>
        public int GetFirstVideoWindowInActivatedTab()
        {
            // Every id greater than int.MinValue qualifies, so this returns the smallest id in the
            // tab.
            return Run(() => NextVideoWindowId(int.MinValue));
        }

        /// <summary>The next larger video window id after the given one, or TargetVideoWindowNotFound at the end.</summary>
        public int GetNextVideoWindowInActivatedTab(int videoWindowId)
        {
            // The caller passes back the previous result to walk the tab. For example, with ids 3,
            // 7 and 12 in any order, the first call gives 3, then 7, then 12, and after 12 it
            // gives TargetVideoWindowNotFound (-7).
            return Run(() => NextVideoWindowId(videoWindowId));
        }

        public VideoWindowInfo GetVideoWindowInfoInActivatedTab(int videoWindowId)
        {
            return OnUiThread(() =>
            {
                // With no current main window the result is null, not an error code, because the
                // return type is an info object.
                MainWindow mainWindow = ViewerUIUtilities.GetCurMainWindow();
                if (mainWindow == null)
                {
                    return null;
                }
                // Only the selected tab of the current main window is searched.
                int tabId = mainWindow.LytUIMngr.GetCurrentIndex();
                VideoWindowFrameworkElement videoWindow = Handler.GetVideoWindowFrameworkElement(mainWindow.LytUIMngr, tabId, videoWindowId);
                // An id that is not in that tab also gives null.
                return videoWindow == null ? null : Handler.GetVideoWindowInfo(mainWindow.MainWindowId, tabId, videoWindow);
            });
        }

        /// <summary>The video windows of every tab of every main window.</summary>
        public Collection<VideoWindowInfo> GetVideoWindowList()
        {
            return OnUiThread(() =>
            {
                Collection<VideoWindowInfo> videoWindows = new Collection<VideoWindowInfo>();
                foreach (MainWindow mainWindow in MainWindows())
                {
                    for (int tabId = 0; tabId < TabCount(mainWindow.LytUIMngr); tabId++)
                    {
                        // The scroll viewer can be null, for example when the tab content is not a
                        // Grid; such tabs add nothing to the list.
                        LayoutScrollViewer scrollViewer = GetTabScrollViewer(mainWindow.LytUIMngr, tabId);
                        if (scrollViewer != null)
                        {
                            Handler.GetVideoWindowInfoInTab(videoWindows, mainWindow.MainWindowId, tabId, scrollViewer);
                        }
                    }
                }
                return videoWindows;
            });
        }

        #endregion

        #region Playback

        public int StartPlaybackVideoInActivatedTab(string storageServerGroupName, int videoWindowId, DateTime jumpToTime, PlaybackSpeed speed)
        {
            // Playback operations follow the same activated-tab/tab pattern, with null and -1
            // letting InternalHandler choose the target.
            return Run(() => Handler.StartPlaybackVideo(null, -1, storageServerGroupName, videoWindowId, jumpToTime, speed, true));
        }

        public int StartPlaybackVideoInTab(string mainWindowId, int tabId, string storageServerGroupName, int videoWindowId,
            DateTime jumpToTime, PlaybackSpeed speed)
        {
            return Run(() => Handler.StartPlaybackVideo(mainWindowId, tabId, storageServerGroupName, videoWindowId, jumpToTime, speed, false));
        }

        public int PausePlaybackVideoInActivatedTab(string storageServerGroupName, int videoWindowId)
        {
            return Run(() => Handler.PausePlaybackVideo(null, -1, storageServerGroupName, videoWindowId, true));
        }

        public int PausePlaybackVideoInTab(string mainWindowId, int tabId, string storageServerGroupName, int videoWindowId)
        {
            return Run(() => Handler.PausePlaybackVideo(mainWindowId, tabId, storageServerGroupName, videoWindowId, false));
        }

        public int ResumeLiveVideoInActivatedTab(string storageServerGroupName, int videoWindowId)
        {
            return Run(() => Handler.ResumeLiveVideo(null, -1, storageServerGroupName, videoWindowId, true));
        }

        public int ResumeLiveVideoInTab(string mainWindowId, int tabId, string storageServerGroupName, int videoWindowId)
        {
            return Run(() => Handler.ResumeLiveVideo(mainWindowId, tabId, storageServerGroupName, videoWindowId, false));
        }

        #endregion

        #region Recorded video export and exit

        public int SaveRecordedVideo(out int movId, string storageServerGroupName, string cameraHost, string cameraPort,
            bool includeAudio, DateTime startTime, DateTime endTime, string fileName, bool displayMessage)
        {
            // The export number is captured in a local for the same reason as the video window id.
            // It stays -1 when the handler throws before setting it.
            int id = -1;
            int result = Run(() => Handler.SaveRecordedVideo(out id, storageServerGroupName, cameraHost, cameraPort,
                includeAudio, startTime, endTime, fileName, displayMessage));
            movId = id;
            return result;
        }

        /// <summary>
        /// State of the export SaveRecordedVideo numbered movId: the latest entry for it in the export
        /// list; an export still being set up (not yet listed) is Preparing, an unknown one FailNotFound.
        /// </summary>
        public int CheckMovFile(out MovFileStatus movFileStatus, int movId)
        {
            // The status starts as NOK. The FailNotFound and FailInternal results therefore also
            // report NOK through the out parameter.
            MovFileStatus status = MovFileStatus.NOK;
            int result = Run(() =>
            {
                // LastOrDefault makes the most recent entry win when the list holds more than one
                // entry for this id.
                VVM.MovFileInfo info = VVM.ExtractVideoManager.MovFileList.LastOrDefault(m => m.MovId == movId);
                if (info != null)
                {
                    // The cast maps by numeric value onto MovFileStatus: 0 Preparing, 1 DONE, 2
                    // CLICKED, 3 NOK.
                    status = (MovFileStatus)info.Status;
                    return (int)ErrorCode.NoError;
                }
                // An unlisted id counts as Preparing only if it is exactly one past LastMovId and
                // an extraction is running. For example, with LastMovId 4 and an extraction
                // ongoing, id 5 is Preparing and id 6 is FailNotFound.
                if (movId == VVM.ExtractVideoManager.LastMovId + 1 && ExtractVideo.IsExtractionOngoing)
                {
                    status = MovFileStatus.Preparing;
                    return (int)ErrorCode.NoError;
                }
                return (int)ErrorCode.FailNotFound;
            });
            movFileStatus = status;
            return result;
        }

        /// <summary>Cancels the export in progress (there is at most one) as closing its progress window does.</summary>
        public int CancelMovFile()
        {
            return Run(() =>
            {
                // Self is read once, so the null check and the Close call act on the same
                // instance.
                ExtractVideo extractVideo = ExtractVideo.Self;
                // If any of the three conditions fails, the result is FailNotFound, and the call
                // does not act on any window.
                if (!ExtractVideo.IsExtractionOngoing || extractVideo == null || extractVideo.ExtVideoProgress == null)
                {
                    return (int)ErrorCode.FailNotFound;
                }
                extractVideo.ExtVideoProgress.Close();
                return (int)ErrorCode.NoError;
            });
        }

        /// <summary>
        /// Closes the Viewer as File > Exit does, after this reply is sent. Pending layout changes are
        /// dropped (no save prompts for a remote caller).
        /// </summary>
        public int ExitViewer()
        {
            return Run(() =>
            {
                // A modal dialog blocks the exit and nothing is changed.
                if (ErrorHandler.GetInstance().HasModalDialogError())
                {
                    return (int)ErrorCode.OperationNotAllowedDueToModalDialog;
                }
                // Marking every layout as not modified stops the close from asking to save them.
                Handler.SetAllLytStatusToNotModified();
                // This code already runs on the UI thread, so BeginInvoke queues the close to run
                // after this operation. NoError is returned and the reply can be sent before the
                // windows close.
                Application.Current.Dispatcher.BeginInvoke(new Action(() => MainWindowMngr.GetInstance().CloseAllWindows()));
                return (int)ErrorCode.NoError;
            });
        }

        #endregion

        #region Helpers

        /// <summary>Runs an operation on the UI thread; a failure inside it is reported as FailInternal.</summary>
        private static int Run(Func<int> operation)
        {
            // Catches exceptions from the operation and from the dispatch itself, so every
            // int-returning operation reports FailInternal instead of throwing to the client.
            try
            {
                return OnUiThread(operation);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, prefixed so API failures can be found in
                // the log.
                VLM.VLM_LogMngr.GetInstance().Log(VLM.VLM_LogLevel.Error, "Viewer API: " + ex.Message);
                return (int)ErrorCode.FailInternal;
            }
        }

        private static T OnUiThread<T>(Func<T> operation)
        {
            System.Windows.Threading.Dispatcher dispatcher = Application.Current.Dispatcher;
            // On the UI thread the operation runs directly. From a service thread, Invoke blocks
            // until the UI thread has run it, returns its result, and lets its exceptions
            // propagate to Run.
            return dispatcher.CheckAccess() ? operation() : dispatcher.Invoke(operation);
        }

        private static IEnumerable<MainWindow> MainWindows()
        {
            // GetAllMainWindows is a delegate. If it is unset or returns null, an empty array is
            // used, so callers can always iterate.
            return (IEnumerable<MainWindow>)ViewerUIUtilities.GetAllMainWindows?.Invoke() ?? new MainWindow[0];
        }

        /// <summary>Without a tab control a main window shows its one layout as tab 0.</summary>
        private static int TabCount(LayoutUIMngr lytUIMngr)
        {
            // With a tab control the count is its items. Without one it is 0 or 1: no active
            // layouts give 0, and three active layouts give 1.
            return lytUIMngr.TabControl != null ? lytUIMngr.TabControl.Items.Count : Math.Min(1, lytUIMngr.ActiveLytList.Count);
        }

        private static LayoutScrollViewer GetTabScrollViewer(LayoutUIMngr lytUIMngr, int tabId)
        {
            // Without a tab control the current view is returned, whatever tabId is.
            if (lytUIMngr.TabControl == null)
            {
                return lytUIMngr.SrcCurView;
            }
            // The tab's content must be a Grid. Its first LayoutScrollViewer child is taken, and
            // null is returned when either is absent.
            Grid tabGrid = ((LayoutTabItem)lytUIMngr.TabControl.Items[tabId]).Content as Grid;
            return tabGrid == null ? null : tabGrid.Children.OfType<LayoutScrollViewer>().FirstOrDefault();
        }

        private static int NextVideoWindowId(int afterId)
        {
            MainWindow mainWindow = ViewerUIUtilities.GetCurMainWindow();
            // The search covers only the selected tab of the current main window. If there is no
            // window or scroll viewer, the id set is empty.
            LayoutScrollViewer scrollViewer = mainWindow == null ? null : GetTabScrollViewer(mainWindow.LytUIMngr, mainWindow.LytUIMngr.GetCurrentIndex());
            IEnumerable<int> ids = scrollViewer == null ? Enumerable.Empty<int>()
                : scrollViewer.VideoWindows.Select(vw => vw.VideoWindowId).Where(id => id > afterId);
            // Min picks the nearest larger id, so the order of VideoWindows does not matter. When
            // no id is larger, -7 is returned.
            return ids.Any() ? ids.Min() : (int)ErrorCode.TargetVideoWindowNotFound;
        }

        #endregion
    }
}
