using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using CMN = ViewerComm.CMN;
using Win32 = Microsoft.Win32;

namespace Viewer
{
    /// <summary>
    /// This is the class which manages all the main windows.
    /// </summary>
    public class MainWindowMngr
    {
        #region Fields

        /// <summary>
        /// Flag used to look up the index of a display window.
        /// </summary>
        private const int DisplayWindowIndex = 0;

        /// <summary>
        /// Flag used to look up the index of a paused window.
        /// </summary>
        private const int PausedIndex = 1;

        /// <summary>
        /// The module name used for logging.
        /// </summary>
        private const string __MODULE_NAME__ = "VR Main";

        /// <summary>
        /// The maximum number of saved joystick buttons.
        /// </summary>
        private const int MaximumButtonCount = 14;

        /// <summary>
        /// The singleton instance.
        /// </summary>
        private static MainWindowMngr m_self;

        private VCM.VCM_ConfigMngr m_configMngr;
        private SSC.SSC_SSGCommMngr m_ssgCommMngr;
        private Collection<string> m_diagNames;
        private Collection<UI.UI_LayoutInfo> m_lytList;
        private Collection<MainWindow> m_mainWindowList;
        private Collection<MainWindow> m_mainWindowDisposeList;
        private InitSettingsDataProvider m_initSettings;
        private SSC.SSC_SSLiteManager m_ssLiteMngr;
        private int m_mainWindowId;

        // Joystick state.
        private Collection<int> m_savedButtonCollection;
        private int m_savedStickValue;
        private int m_previousPTDirection;
        private bool m_isMoving;
        private int m_previousXAxis;
        private int m_previousYAxis;
        private int m_previousZAxis;

        // Connection state used for loading the previous layouts.
        private Dictionary<string, bool> m_ssgIdDictionaryForConnection;
        private Collection<string> m_connectedSsgIds;
        private List<string> m_startedSsgIds;
        private LYT.LYT_StaticLayout m_layoutForLoad;
        private bool m_isLayoutSequence;
        private bool m_areAllSsgConnectionsFinished;
        private volatile bool m_isLayoutLoaderThreadRunning;
        private ManualResetEvent m_restorePreviousLayoutsEvent;

        /// <summary>
        /// The non modal dialogs which can be owned by a main window.
        /// </summary>
        private string[] m_nonModalDiags = new string[]
        {
            "CameraControl", "CameraSelector", "HealthCheck", "LiveEventsList", "Audio",
            "EventSearch", "Panorama", "AdvancedCameraControl", "ViewerPTZ"
        };

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the MainWindowMngr class.
        /// </summary>
        public MainWindowMngr()
        {
            // Initialize settings manager first to check for previous session.
            m_initSettings = InitSettingsDataProvider.GetInstance();
            m_diagNames = new Collection<string>();

            for (int i = 0; i < m_nonModalDiags.Length; i++)
            {
                // The "Viewer." prefix makes these names match the type names returned by ToString
                // on the owned windows, which SetOwnerOfWindows compares against.
                m_diagNames.Add("Viewer." + m_nonModalDiags[i]);
            }

            // Create window
            m_mainWindowList = new Collection<MainWindow>();
            m_ssgCommMngr = SSC.SSC_SSGCommMngr.GetInstance();

            // Whether a previous session exists decides between restoring the first saved window
            // and opening a default one.
            if (m_initSettings.HasPreviousSession(ViewerWindows.MainWindow))
            {
                CreatePreviousMainWinSession();
            }
            else
            {
                CreateNewMainWindow();
            }

            // Set ViewerUIUtility information.
            InitializeViewerUIUtilitiesInformation();

            // Create Button Collection object
            m_savedButtonCollection = new Collection<int>();

            // Bind directory manager callback functions.
            App vvMainApp = System.Windows.Application.Current as App;
            vvMainApp.DirMngr.SetCheckForStaleDeletedLayoutCallbackHandler(
                                    new VIO.VIO_DirectoryMngr.CheckForStaleDeletedLayoutHandler(CheckForStaleDeletedLayout));
            vvMainApp.DirMngr.SetCheckForLogicalPathCallbackHandler(
                                    new VIO.VIO_DirectoryMngr.CheckForLogicalPathHandler(CheckForLogicalPath));

            // Register for some SSC callbacks
            SSC.SSC_SSGCommMngr.RegisterForDisconnectedSSG(new SSC.DisconnectedSSGCallback(UnexpectedSSGDisconnectionCallback));
            SSC.SSC_SSGCommMngr.RegisterForConfigRetrySuccess(new SSC.ConfigConnRetrySuccessCallback(ConfigRetrySuccessCallback));
            SSC.SSC_ConnectionBridge.GetInstance().RegisterForReconnectionFailed(new SSC.ReconnectFailedCallback(ReconnectFailedCallback));

            // EventSearch and LiveEventsList will call to MainWindowMngr to set the MainWindow as their owner.
            LiveEventsList.AddSetWindowOwnerDelegate(new LiveEventsList.SetWindowOwnerDelegate(SetMainWindowAsOwner));
            EventSearch.AddSetWindowOwnerDelegate(new EventSearch.SetWindowOwnerDelegate(SetMainWindowAsOwner));

            // Get VCM singleton instance.
            m_configMngr = VCM.VCM_ConfigMngr.GetInstance();

            // Register Config updated callback
            m_configMngr.RegisterForConfigUpdateWithNotify(new VCM.ConfigUpdateWithNotifyCallback(OnConfigUpdateWithNotifyCallback));
            m_configMngr.RegisterForInitialConfig(new VCM.InitialConfigLoadedCallback(DisplayRegisterCamerasMessage));

            // Both branches register the same handler. They differ only in the initial state of
            // the restore event.
            if (CMN.CMN_NVRInfo.NVRFlag() == CMN.CMN_NVRInfo.NVRFlagValue.True)
            {
                // If RampingStarted equal True it means that we connect from RM (NVR mode).
                m_configMngr.RegisterForInitialConfig(new VCM.InitialConfigLoadedCallback(StartNVRInitilizeViewerSettings));
                // In recorder mode the event starts unsignaled. RestorePreviousLayoutsThread then
                // blocks until ProcessNVRInitilizeViewerSettings or a closing main window sets it,
                // so saved layouts cannot load before the recorder layout is decided.
                m_restorePreviousLayoutsEvent = new ManualResetEvent(false);
            }
            else
            {
                // If RampingStarted equal False it means that we connect from Viewer (Normal mode).
                m_configMngr.RegisterForInitialConfig(new VCM.InitialConfigLoadedCallback(StartNVRInitilizeViewerSettings));

                // Create a manual reset event that is initially signaled. This way the 
                // loading of the personal and standard layouts wont be blocked.
                m_restorePreviousLayoutsEvent = new ManualResetEvent(true);
            }

            // Initialize to test if all ssg are connected so as to load previous layouts.
            m_ssgIdDictionaryForConnection = new Dictionary<string, bool>();
            m_connectedSsgIds = new Collection<string>();
            m_startedSsgIds = new List<string>();

            // Register SSG disconnection to the OpaqueDataMngr which sends callback to the Viewer
            OPQ.OPQ_OpaqueDataMngr.GetInstance().RegisterSSGDisconnectedCallback(new OPQ.OPQ_OpaqueDataMngr.SSGDisconnectedCallback(InformUserOnDisconnectedSSGCallback));
        }
        #endregion

        #region Events

        /// <summary>
        /// The shutdown started event.
        /// </summary>
        public event EventHandler ShutdownStarted;

        /// <summary>
        /// The close app handler.
        /// </summary>
        private event EventHandler CloseAppHandler;

        #endregion Events

        private delegate void ExitRMViewerDelegate();

        /// <summary>
        /// Inform user delegate.
        /// </summary>
        /// <param name="ssgID">Ssg id.</param>
        /// <param name="errorType">Error type.</param>
        private delegate void InformUserOnDisconnectedSSGDelegate(string ssgID, SSC.SSC_ConnectionErrorType errorType);

        /// <summary>
        /// Load the NVR layout with a delegate.
        /// </summary>
        /// <param name="layoutName">The layout name.</param>
        /// <param name="logicalPath">The NVR logical path.</param>
        private delegate void LoadNVRLayoutDelegate(string layoutName, LYT.LYT_LogicalPath logicalPath);

        private delegate void ProcessNVRInitilizeViewerSettingsDelegate(string ssgId);

        /// <summary>
        /// Start loading layouts delegate.
        /// </summary>
        private delegate void StartLoadingLayoutsDelegate();

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether all the ssg connections are finished.
        /// </summary>
        public bool AreAllSsgConnectionsFinished
        {
            get
            {
                return m_areAllSsgConnectionsFinished;
            }

            set
            {
                m_areAllSsgConnectionsFinished = value;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Hand the main window related callbacks over to the ViewerUIUtilities.
        /// </summary>
        private void InitializeViewerUIUtilitiesInformation()
        {
            // Layout and tab lookups.
            ViewerUIUtilities.GetDisplayWindowIndex = new ViewerUIUtilities.GetDisplayIndex(this.GetDisplayWindowIndex);
            ViewerUIUtilities.GetPausedIndex = new ViewerUIUtilities.GetDisplayIndex(this.GetPausedIndex);
            ViewerUIUtilities.SetActivatedWindowTab = new ViewerUIUtilities.SetDisplayWndTab(this.SetActivatedWindowTab);
            ViewerUIUtilities.IsLytOpenForEditing = new ViewerUIUtilities.GetLytOpenEdit(this.IsLytOpenForEditing);
            ViewerUIUtilities.RenameLayout = new ViewerUIUtilities.SetLayoutName(this.RenameLayout);
            ViewerUIUtilities.RenameLayoutSeq = new ViewerUIUtilities.SetLayoutSeqName(this.RenameLayoutSeq);
            ViewerUIUtilities.UpdateLogicalPath = new ViewerUIUtilities.SetLogicalPath(this.UpdateLogicalPath);
            ViewerUIUtilities.GetLayoutScrollViewer = new ViewerUIUtilities.GetMWTabLayoutGrid(this.GetLayoutGrid);

            // Main window lookups.
            ViewerUIUtilities.GetMainWindow = new ViewerUIUtilities.GetMainWindowCallBack(this.GetMainWindow);
            ViewerUIUtilities.GetMWIndex = new ViewerUIUtilities.GetMainWindowIndexDelegate(this.GetMainWindowIndex);
            ViewerUIUtilities.GetGridMWIdxTabIdx = new ViewerUIUtilities.GetGridMWIdxTabIdxDelegate(this.GetGridMWIndexTabIndex);

            // Button states.
            ViewerUIUtilities.UpdateExtractButtonState = new ViewerUIUtilities.UpdateExtractVideoButtonState(this.UpdateExtractVideoButtonState);
            ViewerUIUtilities.UpdatePlaybackControls = new ViewerUIUtilities.UpdatePlaybackControlsButtonState(this.UpdatePlaybackControlsButtons);
            ViewerUIUtilities.UpdateRecordButton = new ViewerUIUtilities.UpdateRecordButtonState(this.UpdateRecordButtonState);
            ViewerUIUtilities.UpdateCaptureButton = new ViewerUIUtilities.UpdateCaptureButtonState(this.UpdateCaptureButtonState);
            ViewerUIUtilities.UpdateControlButton = new ViewerUIUtilities.UpdateControlButtonState(this.UpdateControlButtonState);

            ViewerUIUtilities.GetAllSelVWs = new ViewerUIUtilities.GetAllSelectedVideoWindowsDelegate(this.GetAllSelectedVideoWindows);
            ViewerUIUtilities.GetAllMainWindows = new ViewerUIUtilities.GetAllMainWindowsDelegate(this.GetMainWindowList);
            ViewerUIUtilities.ChangeMainWindow = new ViewerUIUtilities.ChangeMainWindowDelegate(this.ChangeMainWindow);
            ViewerUIUtilities.SetSelectedTabForJoyOrKey = new ViewerUIUtilities.SetSelectedTabForJoyOrKeyDelegate(this.SetSelectedTabForJoyOrKey);
            ViewerUIUtilities.IsLayoutSequencePaused = new ViewerUIUtilities.IsLayoutSequencePausedDelegate(this.IsLayoutSequencePaused);

            // Joystick state.
            ViewerUIUtilities.SaveJoysButton = new ViewerUIUtilities.SaveJoystickButtonDelegate(this.SaveCurrJoyButton);
            ViewerUIUtilities.RetrieveJoysButton = new ViewerUIUtilities.RetrieveJoystickButtonDelegate(this.RetrievePrevJoyButton);
            ViewerUIUtilities.SaveStickValue = new ViewerUIUtilities.SaveStickValueDelegate(this.SaveCurrStickValue);
            ViewerUIUtilities.RetrieveStickVal = new ViewerUIUtilities.RetrieveStickValueDelegate(this.RetrievePrevStickValue);
            ViewerUIUtilities.SavePanTiltDirection = new ViewerUIUtilities.SavePanTiltDirectionDelegate(this.SaveCurrPTDirection);
            ViewerUIUtilities.RetrievePanTiltDirection = new ViewerUIUtilities.RetrievePanTiltDirectionDelegate(this.RetrievePrevPTDirection);
            ViewerUIUtilities.SaveXAxisVal = new ViewerUIUtilities.SaveXAxisValueDelegate(this.SaveCurrXAxis);
            ViewerUIUtilities.RetrieveXAxisVal = new ViewerUIUtilities.RetrieveXAxisValueDelegate(this.RetrievePrevXAxis);
            ViewerUIUtilities.SaveYAxisVal = new ViewerUIUtilities.SaveYAxisValueDelegate(this.SaveCurrYAxis);
            ViewerUIUtilities.RetrieveYAxisVal = new ViewerUIUtilities.RetrieveYAxisValueDelegate(this.RetrievePrevYAxis);
        }

        /// <summary>
        /// Close all windows.
        /// </summary>
        public void CloseAllWindows()
        {
            // This loop ends only because closing a window runs OnMainWindowClosed, which removes
            // it from m_mainWindowList. If a close is cancelled the window stays in the list, so
            // the IsCloseCanceled check below is the only other way out.
            while (m_mainWindowList.Count > 0)
            {
                // Windows close from the tail of the list. The head, index 0, is the most recently
                // activated window, so it is closed last and is the one OnMainWindowClosed stores
                // as the single remaining window.
                MainWindow mWin = m_mainWindowList[m_mainWindowList.Count - 1];

                if (mWin != null)
                {
                    mWin.Activate();
                    mWin.Show();
                    // This has to run before Close. Once the window is closed its size and bar
                    // states are no longer stored, and SaveMainWindowInTemplate skips the last
                    // window because OnMainWindowClosed writes that one itself.
                    this.SaveMainWindowInTemplate(mWin);
                    mWin.Close();
                }

                // Check for IsCloseCanceled because close may be canceled. If close is canceled we break from here.
                if (mWin.IsCloseCanceled)
                {
                    // A cancelled close keeps the application running, so the window nodes already
                    // written for this shutdown are dropped. Otherwise the next start would
                    // restore a session that never ended.
                    m_initSettings.DeleteAllWindowNodes(ViewerWindows.MainWindow);
                    break;
                }
            }
        }

        /// <summary>
        /// Creates the main windows in a previous session.
        /// </summary>
        public void CreatePreviousMainWinSession()
        {
            XmlNode mainWinPropNode = m_initSettings.GetFirstWindow(ViewerWindows.MainWindow);
            ViewerWindowProperties prop = new ViewerWindowProperties();
            InitSettingsDataProvider.ConvertWinPropNodeToStruct(mainWinPropNode, ref prop);

            // Get layouts information from initsetting.xml
            m_lytList = m_initSettings.GetLayoutInfo();
            this.CreateNewMainWindow(prop.WindState, new Size(prop.WindSize.Width, prop.WindSize.Height),
                                   prop.WindTopPos, prop.WindLeftPos, prop.TitleBar, prop.ToolBar, prop.Timeline, prop.TimelineHeight, prop.StatusBar);
        }

        /// <summary>
        /// Initializes to previous session.
        /// </summary>
        public void InitializeToPreviousSession()
        {
            XmlNodeList mainWinPropList = m_initSettings.GetAllWindowNodes(ViewerWindows.MainWindow);

            for (int i = 0; i < mainWinPropList.Count; i++)
            {
                ViewerWindowProperties prop = new ViewerWindowProperties();
                InitSettingsDataProvider.ConvertWinPropNodeToStruct(mainWinPropList[i], ref prop);
                this.CreateNewMainWindow(prop.WindState, new Size(prop.WindSize.Width, prop.WindSize.Height),
                                       prop.WindTopPos, prop.WindLeftPos, prop.TitleBar, prop.ToolBar, prop.Timeline, prop.TimelineHeight, prop.StatusBar);
            }
        }

        /// <summary>
        /// Set the Main Window CloseApp method handlers, the method that gets executed on
        /// when the MainWindow is closed.
        /// </summary>
        /// <param name="appCloseHandler">Application close (shut down) method.</param>
        public void SetMainWindowCloseAppHandler(EventHandler appCloseHandler)
        {
            this.CloseAppHandler = new EventHandler(appCloseHandler.Invoke);
        }

        /// <summary>
        /// Check for controls, so if there are no cameras, controls are disabled.
        /// </summary>
        /// <param name="main">main window</param>
        private void CheckPermission(MainWindow main)
        {
            if (main != null)
            {
                // Get connected SSG ids
                Collection<string> ssgIds = m_ssgCommMngr.GetConnectedSsgIds();

                if (ssgIds.Count > 0)
                {
                    for (int i = 0; i < ssgIds.Count; i++)
                    {
                        // To see control Menu
                        if (!m_configMngr.HasPermission(ssgIds[i], VCM.VCM_PermissionType.ViewViewerSettings))
                        {
                            // One connected server without viewer settings permission is enough to
                            // disable the item. It is never re-enabled here.
                            main.controlMenuItemViewerSettings.IsEnabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the main window.
        /// </summary>
        private void CreateNewMainWindow()
        {
            // The id counter only increases, so ids stay unique even after windows close.
            MainWindow mainWindow = new MainWindow(m_mainWindowId.ToString());
            this.SetCallbackFunctions(mainWindow);
            // New windows go to the head of the list, becoming index 0, the same position
            // OnMainWindowActivated gives an activated window.
            m_mainWindowList.Insert(0, mainWindow);
            mainWindow.Show();
            m_mainWindowId += 1;
        }

        /// <summary>
        /// Create a new main window.
        /// </summary>
        /// <param name="winState">window state.</param>
        /// <param name="winSize">window size.</param>
        /// <param name="dTop">Top of window.</param>
        /// <param name="dLeft">Left of window.</param>
        /// <param name="titleBar">Title bar showing.</param>
        /// <param name="toolBar">Tool bar showing.</param>
        /// <param name="timeline">Timeline data.</param>
        /// <param name="timelineHeight">Timeline height.</param>
        /// <param name="statusBar">Record status button state.</param>
        private void CreateNewMainWindow(WindowState winState, Size winSize, double dTop, double dLeft, bool titleBar,
                                         bool toolBar, bool timeline, double timelineHeight, bool statusBar)
        {
            MainWindow mainWindow = new MainWindow(winSize, dTop, dLeft, winState, CMD.CMD_Interpreter.GetInstance().CMDOptions.FullScreen,
                                                  titleBar, toolBar, timeline, timelineHeight, statusBar, CMD.CMD_Interpreter.GetInstance().CMDOptions.MenuBar, m_mainWindowId.ToString());
            this.SetCallbackFunctions(mainWindow);
            // Permission is checked only for restored windows. A window created through the
            // parameterless overload keeps its viewer settings item enabled.
            this.CheckPermission(mainWindow);
            m_mainWindowList.Insert(0, mainWindow);
            mainWindow.Show();
            m_mainWindowId += 1;
        }

        /// <summary>
        /// Load the previous layouts.
        /// </summary>
        /// <param name="mainWindow">The main window.</param>
        /// <param name="lytList">The list of layout information. VIO_VideoWindow structure.</param>
        private void LoadPreviousLayouts(MainWindow mainWindow, Collection<UI.UI_LayoutInfo> lytList)
        {
            // Get connected SSG ids from the ssgCommMngr
            Collection<string> connectedSsgIds = m_ssgCommMngr.GetConnectedSsgIds();

            // The list is walked backwards because entries are removed in place. A forward loop
            // would skip the element after each removed one.
            for (int i = lytList.Count - 1; i >= 0; i--)
            {
                // Remove personal layouts if not logged in as the particular user
                if (string.Compare(lytList[i].SsgId, "Personal") == 0)
                {
                    // Personal layouts are kept only when their path names a connected server and
                    // the user logged in on it.
                    RemoveUnconnectedPersonalLayout(connectedSsgIds, lytList, i);
                }
                else 
                {
                    // Remove layouts whose SSG IDs are not in the connected list or permission is removed.
                    if (!connectedSsgIds.Contains(lytList[i].SsgId) ||
                        !m_configMngr.HasPermissions(connectedSsgIds, VCM.VCM_PermissionType.ViewSharedLayouts))
                    {
                        lytList.RemoveAt(i);
                    }
                }
            }

            // Loading of layouts happens here.
            for (int iLytLstIndx = 0; iLytLstIndx < lytList.Count; iLytLstIndx++)
            {
                // Entries without a name, without a server id, or with an opaque id of zero or
                // less are skipped and load nothing.
                if (!string.IsNullOrEmpty(lytList[iLytLstIndx].Name) && !string.IsNullOrEmpty(lytList[iLytLstIndx].SsgId) && lytList[iLytLstIndx].OpqId > 0)
                {
                    // Create a new tab for each layout after the first one.
                    if (iLytLstIndx > 0)
                    {
                        mainWindow.LytUIMngr.CreateNewTabLayout(mainWindow.controlGridLayout);
                    }

                    string srcName = ((App)System.Windows.Application.Current).DirMngr.GetName(lytList[iLytLstIndx].OpqId, lytList[iLytLstIndx].SsgId);
                    LYT.LYT_LogicalPath srcLogicalPath = ((App)System.Windows.Application.Current).DirMngr.GetNewLogicalPath(lytList[iLytLstIndx].OpqId, lytList[iLytLstIndx].SsgId);
                    LYT.LYT_Layout lyt = ((App)(System.Windows.Application.Current)).LytMngr.GetLayoutInfo(srcName, srcLogicalPath);
                    LYT.LYT_LayoutSequence lytSeq = ((App)(System.Windows.Application.Current)).LytMngr.GetLayoutSeqInfo(srcName, srcLogicalPath);

                    // Disable video window controls of the last layout tab.
                    if (iLytLstIndx < lytList.Count - 1)
                    {
                        mainWindow.LytUIMngr.DisableLoadTabVideoWindow();
                    }
                    
                    // A name and path resolve to either a static layout or a layout sequence. A
                    // plain layout wins if both exist, and nothing loads if neither does.
                    if (lyt != null)
                    {
                        mainWindow.LytUIMngr.LoadLayout(mainWindow.controlGridLayout, srcName, srcLogicalPath, false);
                    }
                    else if (lytSeq != null)
                    {
                        mainWindow.LytUIMngr.CreateLayoutSeq(mainWindow.controlGridLayout, srcName, srcLogicalPath);
                    }
                }
            }
        }

        /// <summary>
        /// Create the last opened main window when OnCreateNewWindow button is clicked.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Routed event args.</param>
        private void OnCreateNewWindow(object sender, RoutedEventArgs e)
        {
            // if SSLite instance is created, SSLite is in backup server mode. We need to show the controls.
            // While disconnecting to backup, if user clicks on new tab icon, first back to either main or failover
            // pop up appears then restart the viewer again
            if (SSC.SSC_SSLiteManager.HasInstance() && CMD.CMD_Interpreter.GetInstance().ConnectionList.Count > 0 &&
                MessageDisplayer.DisconnectFromBackupMsg(ViewerUIUtilities.GetCurMainWindow()))
            {
                // In backup server mode a new window is not created. The viewer instead
                // disconnects everything, stops SSLite and reconnects from the command line
                // arguments.
                m_ssLiteMngr = SSC.SSC_SSLiteManager.GetInstance();
                SSC.SSC_ConnectionBridge connectionBridge = SSC.SSC_ConnectionBridge.GetInstance();
                connectionBridge.DisconnectAllSSGs(true);
                m_ssLiteMngr.StopSSLite();
                connectionBridge.StartConnectingUsingCommandLineArgs();
                return;
            }

            this.CreateNewMainWindow();
        }

        /// <summary>
        /// OnMainWindowClosed callback handler.
        /// Works with the MainWindow's MainWindowClosed event.
        /// </summary>
        /// <param name="sender">The MainWindow being closed.</param>
        /// <param name="e">event args</param>
        private void OnMainWindowClosed(object sender, EventArgs e)
        {   
            MainWindow window = (MainWindow)sender;

            // Only the last remaining window writes the main window template here. Windows closed
            // earlier in CloseAllWindows were written by SaveMainWindowInTemplate.
            if (m_mainWindowList.Count == 1)
            {
                // If MainWindow closing is the last window closing, store its information in initiSettings document.
                m_initSettings.CreateMainWindowsTemplate(true, window.WindowState, new Size(window.Width, window.Height), window.Top, window.Left,
                    window.TitleBar, window.ToolBarShowHide, window.TimelineBar, window.TimelineHeight, window.TimelineUI.TimelineSliderPosition, window.StatusBarShowHide);
            }

            // Each closing window appends its own tabs, so layouts from every main window are kept
            // for the next session.
            m_initSettings.StoreLayouts(window.LytUIMngr.ListTabs);

            // Delete Current Expression node here.
            m_initSettings.DeleteExpressionNode("Current", -1);

            // Unregister event handler and remove from list.
            m_mainWindowList.Remove(window);

            // The dispose list is created lazily and read by ShutdownThreadProc. Windows stay in
            // it until they report HasShutdownFinished.
            if (m_mainWindowDisposeList == null)
            {
                m_mainWindowDisposeList = new Collection<MainWindow>();
            }

            m_mainWindowDisposeList.Add(window);
            // Every delegate registered in SetCallbackFunctions is unregistered here, so the
            // closed window no longer calls back into this manager.
            window.UnregisterCloseAllWindows(new MainWindow.CloseAllWindows(this.CloseAllWindows));
            window.UnregisterGetOwnedWindows(new MainWindow.GetOwnedWindows(this.SetOwnedWindows));
            window.UnregisterForSSLiteConnection(new MainWindow.UpdateForSSLiteConnetionDelegate(UpdateUIOfNewConnection));
            window.UnregisterCallbackFunctions();

            // This releases a loader thread that may still be blocked on the event and then stops
            // its polling loop. Without both steps a thread started by StartLayoutLoaderThread
            // could wait or poll forever after the windows are gone.
            m_restorePreviousLayoutsEvent.Set();
            m_isLayoutLoaderThreadRunning = false;

            // Since Close method is being called here (a MainWindow is being closed) and the Warning dialog is a modal dialog, then if we don't signal this event
            // then we will get into a dead lock because the warning/error dialog will be attempting to access a MainWindow object (which is in the process of "closing"
            // and will never finish closing) causing a dead lock situation. See the MessageDisplayer.Warning method for more details.
            MessageDisplayer.WaitWarningMessageEvent.Set();

            // Is this the last main window? Exit the app if so.
            if (m_mainWindowList.Count == 0)
            {
                // Notify that the shutdown has started.
                this.ShutdownStarted(this, null);
                LiveEventsList.ReleaseInstance();
                LiveEventsList.RemoveSetWindowOwnerDelegate();
                EventSearch.ReleaseInstance();
                EventSearch.RemoveSetWindowOwnerDelegate();
                EVT.EVT_EventMngr.ReleaseInstance();

                // Disconnect camera shelf monitors before closing Viewer
                VVM.VVM_VideoMngr.GetInstance().DisconnectFromAllCameras();

                // If declared globally, it complains that the app's window managers are not available.
                // Something to do with object allocation. Basically it doesn't make sense to declare
                // globally the window manager because it was loaded at an earlier stage and is still
                // allocated. The mainwindow mngr should be accessible.
                window.LytUIMngr = null;
                // Waiting for the windows to finish shutting down happens on a separate thread, so
                // the dispatcher stays free to let them finish.
                Thread closeAppThread = new Thread(new ThreadStart(ShutdownThreadProc));
                closeAppThread.Start();
            }
            else
            {
                // When every remaining window is minimized, the head window is still treated as
                // activated so it takes ownership of the dialogs, and the shared dialogs are
                // hidden rather than left floating.
                if (this.AreAllMainWindowsMinimized())
                {
                    this.OnMainWindowActivated(m_mainWindowList[0], null);
                    SharedDialogsPresenter.HideNonModalDialogs(m_mainWindowList);
                }
                else
                {
                    m_mainWindowList[0].Activate();
                }

                // If declared globally, it complains that the app's window managers are not available.
                // Something to do with object allocation. Basically it doesn't make sense to declare
                // globally the window manager because it was loaded at an earlier stage and is still
                // allocated. The mainwindow mngr should be accessible.
                window.LytUIMngr = null;
            }
        }

        /// <summary>
        /// Removes the unconnected personal layout.
        /// </summary>
        /// <param name="connectedSsgIdList">The connected ssg id list.</param>
        /// <param name="lytList">The lyt list.</param>
        /// <param name="idx">The index.</param>
        private void RemoveUnconnectedPersonalLayout(Collection<string> connectedSsgIdList,
            Collection<UI.UI_LayoutInfo> lytList, int idx)
        {
            bool connectedFlag = false;
            LYT.LYT_LogicalPath path = ((App)System.Windows.Application.Current).DirMngr.GetNewLogicalPath(lytList[idx].OpqId, lytList[idx].SsgId);
             
            // Logical path for the first path part shall be user/ssgid
            string firstStrPathPart = path.GetPathPartAt(1).Name;
            // The first path part has the form user/ssgid. For example, "operator/SSG1" splits
            // into the user "operator" at index 0 and the server "SSG1" at index 1. A part without
            // a slash has no index 1.
            string[] substrings = firstStrPathPart.Split('/');

            for (int i = 0; i < connectedSsgIdList.Count; i++)
            {
                string username = m_ssgCommMngr.GetSSGUser(connectedSsgIdList[i]);

                if (substrings[1].Equals(connectedSsgIdList[i]) &&
                    substrings[0].Equals(username))
                {
                    connectedFlag = true;
                    break;
                }
            }

            if (!connectedFlag)
            {
                lytList.RemoveAt(idx);
            }
        }

        /// <summary>
        /// Save Main Window in Template
        /// </summary>
        /// <param name="mWin">Mail Window</param>
        private void SaveMainWindowInTemplate(MainWindow mWin)
        {
            if (m_mainWindowList.Count != 1)
            {
                m_initSettings.CreateMainWindowsTemplate(true, mWin.WindowState, new Size(mWin.Width, mWin.Height), mWin.Top, mWin.Left,
                            mWin.TitleBar, mWin.ToolBarShowHide, mWin.TimelineBar, mWin.TimelineHeight, mWin.TimelineUI.TimelineSliderPosition, mWin.StatusBarShowHide);
            }
        }

        /// <summary>
        /// Set the callback functions.
        /// </summary>
        /// <param name="main">The main window.</param>
        private void SetCallbackFunctions(MainWindow main)
        {
            // Bind callback functions
            main.SetCreateNewWindowHandler(new RoutedEventHandler(this.OnCreateNewWindow));
            main.SetMainWindowActivatedHandler(new EventHandler(this.OnMainWindowActivated));
            main.SetTimelineLoadedHandler(new MainWindow.TimeLineLoadedDelegate(this.OnTimeLineLoaded));
            main.SetMainWindowClosedHandler(new EventHandler(this.OnMainWindowClosed));
            main.RegisterCloseAllWindows(new MainWindow.CloseAllWindows(this.CloseAllWindows));
            main.RegisterGetOwnedWindows(new MainWindow.GetOwnedWindows(this.SetOwnedWindows));
            main.RegisterForSSLiteConnection(new MainWindow.UpdateForSSLiteConnetionDelegate(UpdateUIOfNewConnection));
            main.SetGetMainWindowCountHandler(new MainWindow.GetMainWindowCountCallback(this.GetMainWindowCount));
            main.SetMainWindowStateChangedHandler(new EventHandler(this.OnMainWindowStateChanged));
        }

        /// <summary>
        /// Display the register cameras message on the screen.
        /// </summary>
        /// <param name="ssgId">The ssg id number.</param>
        private void DisplayRegisterCamerasMessage(string ssgId)
        {
            if (!ViewerUIUtilities.ShouldNVRInitialize() && 
                m_configMngr.GetCameraCount(ssgId) == 0)
            {
                MessageDisplayer.RegisterCamerasMsg(m_ssgCommMngr.GetSSGName(ssgId), System.Windows.Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// Start the NVR initialize viewer settings.
        /// </summary>
        /// <param name="ssgId">The ssg id.</param>
        private void StartNVRInitilizeViewerSettings(string ssgId)
        {
            // A worker thread is used only when the handler has to wait on the warning event or
            // the layout folder wait event. Waiting on the dispatcher thread would block the UI
            // that signals them. In every other case the settings are processed in place.
            if ((ViewerUIUtilities.ShouldNVRInitialize() && m_configMngr.GetCameraCount(ssgId) == 0) ||
                (CMN.CMN_NVRInfo.NVRFlag() != CMN.CMN_NVRInfo.NVRFlagValue.True &&
                m_configMngr.GetCameraCount(ssgId) > 0))
            {
                Thread nvrThread = new Thread(new ParameterizedThreadStart(this.ProcessNVRInitilizeViewerSettingsThread));
                nvrThread.Name = "ProcessNVRInitilizeViewerSettingsThread";
                nvrThread.Start(ssgId);
            }
            else
            {
                this.ProcessNVRInitilizeViewerSettings(ssgId);
            }
        }

        /// <summary>
        /// Process the NVR initialize viewer settings.
        /// </summary>
        /// <param name="data">The input data.</param>
        private void ProcessNVRInitilizeViewerSettingsThread(object data)
        {
            string ssgId = data as string;
            // This waits until any modal warning has been dismissed. OnMainWindowClosed also sets
            // the event so this thread is not left waiting while the application shuts down.
            MessageDisplayer.WaitWarningMessageEvent.WaitOne();

            if (CMN.CMN_NVRInfo.NVRFlag() != CMN.CMN_NVRInfo.NVRFlagValue.True)
            {
                // Wait for InitLayout folder to finish so NVR can load the 
                // last layout
                App app = System.Windows.Application.Current as App;
                app.LytMngr.InitLayoutFolderWaitEvent.WaitOne();
                // The wait can outlast the application. If it has shut down, there is no
                // dispatcher left to post to.
                if (System.Windows.Application.Current == null)
                {
                    return;
                }
            }

            ProcessNVRInitilizeViewerSettingsDelegate nvrDelegate = new ProcessNVRInitilizeViewerSettingsDelegate(ProcessNVRInitilizeViewerSettings);
            System.Windows.Application.Current.Dispatcher.BeginInvoke(nvrDelegate, new object[] { ssgId });
        }

        /// <summary>
        /// Process the NVR initialize viewer settings.
        /// </summary>
        /// <param name="ssgId">The ssg id.</param>
        private void ProcessNVRInitilizeViewerSettings(string ssgId)
        {
            // This is unregistered so the handler runs only for the first initial config in
            // recorder mode. The normal-mode branch registers it again, so every later server
            // connection is handled too.
            m_configMngr.UnregisterForInitialConfig(new VCM.InitialConfigLoadedCallback(StartNVRInitilizeViewerSettings));

            if (ViewerUIUtilities.ShouldNVRInitialize())
            {
                // The ongoing flag is raised only around the recorder-mode work and lowered again
                // on every path through this branch.
                CMN.CMN_NVRInfo.IsNVRInitializeOnGoing = true;
                App app = System.Windows.Application.Current as App;
 
                // Wait for InitLayout folder to finish so NVR can load the last layout.
                app.LytMngr.InitLayoutFolderWaitEvent.WaitOne();

                // If NVR mode has not configured the cameras.
                if (m_configMngr.GetCameraCount(ssgId) == 0)
                {
                    // The loader is stopped before the recorder manager starts. The viewer windows
                    // are about to be closed by ExitRMViewer and no saved layouts should load.
                    m_isLayoutLoaderThreadRunning = false;
                    StartRMManager(ssgId);
                }
                else 
                {
                    if (LayoutUtilities.CreateNVRLayout(ssgId, true))
                    {
                        // If NVR mode has configured the cameras.
                        ProcessNVRLayout(ssgId);
                        m_isLayoutLoaderThreadRunning = false;
                    }
                }

                CMN.CMN_NVRInfo.IsNVRInitializeOnGoing = false;
            }
            else if (CMN.CMN_NVRInfo.NVRFlag() != CMN.CMN_NVRInfo.NVRFlagValue.True)
            {
                // Create NVR layout in Normal mode.
                if (m_configMngr.GetCameraCount(ssgId) > 0 && 
                    m_configMngr.HasPermission(ssgId, VCM.VCM_PermissionType.ViewSharedLayouts))
                {
                    if (!LayoutUtilities.CreateNVRLayout(ssgId, false))
                    {
                        VLM.VLM_LogMngr.GetInstance().LogEx(
                                VLM.VLM_LogLevel.WARNING,
                                __MODULE_NAME__,
                                "Failed to create NVR layout in normal mode.");
                    }
                }

                m_configMngr.RegisterForInitialConfig(new VCM.InitialConfigLoadedCallback(StartNVRInitilizeViewerSettings));
            }

            // This is signaled on every path, including recorder mode with no recorder manager
            // started. That unblocks RestorePreviousLayoutsThread so saved layouts can load.
            m_restorePreviousLayoutsEvent.Set();
        }

        /// <summary>
        /// Start the RMManager.
        /// </summary>
        /// <param name="ssgId">The ssg id.</param>
        /// <returns>True if the RMManager was started, otherwise false.</returns>
        private bool StartRMManager(string ssgId)
        {
            string fullPath = string.Empty;
            Win32.RegistryKey key = Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Selnevel\\Webview\\NVR 3.0");

            if (key != null)
            {
                fullPath = (string)key.GetValue("Location", string.Empty);
                key.Close();

                if (string.IsNullOrEmpty(fullPath)) 
                {
                    return false;
                }
            }
            else 
            {
                return false;
            }

            // The path is joined without a separator, so the registry Location value must already
            // end with a backslash.
            fullPath += "RMManager.exe";
            if (!File.Exists(fullPath))
            {
                return false;
            }

            // Check if there are any RMManager instances before initializing RMManager.
            bool keepViewerStarted = false;
            Process[] processArray = Process.GetProcessesByName("RMManager");

            // The question repeats while any RMManager process still exists. The list is read
            // again after each OK. Choosing Cancel leaves the existing process alone and keeps the
            // viewer open.
            while (processArray.Length > 0)
            {
                string pMessage = System.Windows.Application.Current.FindResource("MsgNvrRMMIsAlreadyStartedAndCloseRMM").ToString();
                bool keepRunning = MessageDisplayer.WarningMessageWithOKCancel(ViewerUIUtilities.GetCurMainWindow(), pMessage);

                if (!keepRunning)
                {
                    keepViewerStarted = true;
                    break;
                }

                processArray = Process.GetProcessesByName("RMManager");
            }

            // If the user wants to keep Viewer running we return.
            if (keepViewerStarted)
            {
                return false;
            }

            // Create the RMManager process arguments.
            string userName = m_ssgCommMngr.GetSSGUser(ssgId);
            string password = m_ssgCommMngr.GetSSGPassword(ssgId);
            string arg = string.Empty;

            string host = string.Empty;
            int port = 0;
            m_ssgCommMngr.GetSSGHostAndPort(ssgId, ref host, ref port);

            // The recorder manager always connects to localhost. Only the port reported for this
            // server id is used, and the host read above is not used.
            arg = "-group nvr://" + userName + ":" + password + "@localhost:" + port;

            // Start RMManager NVR process. 
            Process proc = Process.Start(fullPath, arg);

            // If RMManager got started successfully we close the viewer windows.
            if (proc != null)
            {
                ExitRMViewerDelegate exitRMViewerDelegate = new ExitRMViewerDelegate(this.ExitRMViewer);
                // The exit is posted to the dispatcher so the windows close after this call has
                // returned to its caller, instead of closing a window from inside its own callback
                // chain.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(exitRMViewerDelegate, new object[] { });
            }
            else
            {
                string pMessage = System.Windows.Application.Current.FindResource("MsgNvrFailedInInitSettingsAndRestartViewer").ToString();
                MessageDisplayer.ErrorMessageWithOkButton(ViewerUIUtilities.GetCurMainWindow(), pMessage);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Close all active windows when Viewer request to be closed by RMManager.
        /// </summary>
        private void ExitRMViewer()
        {
            this.CloseAllWindows();
        }

        /// <summary>
        /// Process the NVR layout.
        /// </summary>
        /// <param name="ssgId">The ssg id.</param>
        private void ProcessNVRLayout(string ssgId)
        {
            // Construct the logical path 
            // live/ssgId
            LYT.LYT_InvariantLogicalPathPart ssgPathPart = new LYT.LYT_InvariantLogicalPathPart(ssgId);
            LYT.LYT_LogicalPath path = new LYT.LYT_LogicalPath(ssgPathPart);

            // Get the layout name.
            string layoutName = System.Windows.Application.Current.FindResource("stringConstantSimpleLayout").ToString();

            // Load the layout with a delegate.
            LoadNVRLayoutDelegate loadNVRLayoutDelegate = new LoadNVRLayoutDelegate(this.LoadNVRLayout);
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                loadNVRLayoutDelegate, new object[] { layoutName, path });
        }

        /// <summary>
        /// Load the NVR layout.
        /// </summary>
        /// <param name="layoutName">The layout name.</param>
        /// <param name="logicalPath">The NVR logical path.</param>
        private void LoadNVRLayout(string layoutName, LYT.LYT_LogicalPath logicalPath)
        {
            MainWindow curMainWindow = ViewerUIUtilities.GetCurMainWindow();
            curMainWindow.UpdateLayoutTab(layoutName, logicalPath);
        }

        /// <summary>
        /// Creates a thread proc for closing the application.
        /// </summary>
        private void ShutdownThreadProc()
        {
            int windowIdx = 0;
            
            // The shutdown thread polls each disposed window in turn, sleeping 250 ms after each
            // one that is not finished. A finished window is removed without advancing the index,
            // so the same index then points at the next entry. The application close handler runs
            // only once the list is empty.
            while (m_mainWindowDisposeList.Count > 0)
            {
                // The index wraps to the start. For example, with three pending windows it goes 0,
                // 1, 2, 0 until each reports HasShutdownFinished.
                if (windowIdx == m_mainWindowDisposeList.Count)
                {
                    windowIdx = 0;
                }

                if (m_mainWindowDisposeList[windowIdx].HasShutdownFinished)
                {
                    m_mainWindowDisposeList.RemoveAt(windowIdx);
                }
                else
                {
                    Thread.Sleep(250);
                    windowIdx++;
                }
            }

            // This runs on the shutdown worker thread, not the dispatcher. The handler must have
            // been set through SetMainWindowCloseAppHandler before the last window closes, or this
            // call has nothing to invoke.
            CloseAppHandler(this, null);
        }

        /// <summary>
        /// Set current main window as owner for other windows.
        /// </summary>
        /// <param name="sender">The window that just got activated.</param>
        /// <param name="e">Not used.</param>
        private void OnMainWindowActivated(object sender, EventArgs e)
        {
            MainWindow mainWindow = sender as MainWindow;

            if (mainWindow != null)
            {
                bool isCurrMWSameAsPrev = false;

                if (m_mainWindowList.Contains(mainWindow))
                {
                    // The comparison has to happen before Application.Current.MainWindow is
                    // reassigned below. Afterwards it would always be true, and PTZ, audio and
                    // camera control would never be refreshed for a window switch.
                    isCurrMWSameAsPrev = (System.Windows.Application.Current.MainWindow == mainWindow);
                    // The window is removed and then inserted at the head, so list order always
                    // follows activation, most recent first. Index 0 is what the rest of this
                    // class and ViewerUIUtilities treat as the current main window.
                    m_mainWindowList.Remove(mainWindow);
                }

                m_mainWindowList.Insert(0, mainWindow);

                // Get the instances of PTZ and Audio in advance as we may call Stop Audio before
                // checking if the current main window is same as previous main window.
                ViewerPTZ pPtz = null;
                Audio pAudio = null;

                if (!isCurrMWSameAsPrev)
                {
                    if (ViewerPTZ.HasInstance())
                    {
                        VideoWindowFrameworkElement vwControl = ViewerUIUtilities.GetOneSelectedVideoWindowInCurrLyt();
                        if (vwControl != null)
                        {
                            vwControl.SetForwardImageDelegate(null);
                        }

                        pPtz = ViewerPTZ.GetInstance();
                    }

                    if (Audio.HasInstance())
                    {
                        pAudio = Audio.GetInstance();
                        pAudio.UntoggleAudioPanelButtons();
                        pAudio.StopAllAudio();
                    }
                }

                // Only after this assignment do ViewerUIUtilities lookups of the current main
                // window, such as GetOneSelectedVideoWindowInCurrLyt, see the new window. That is
                // why the selected video window is read again after it.
                System.Windows.Application.Current.MainWindow = mainWindow as Window;

                // Replace main window with currently active window to show windows on the current active window.
                SetCurMainWindowAsOwner(mainWindow);

                if (!isCurrMWSameAsPrev)
                {
                    VideoWindowFrameworkElement curVW = ViewerUIUtilities.GetOneSelectedVideoWindowInCurrLyt();
                    string ssgID = string.Empty;
                    string camID = string.Empty;

                    if (curVW != null)
                    {
                        ssgID = curVW.SsgId;
                        camID = curVW.CamId;
                    }

                    bool isCamCtrlVis = false;

                    // If camera control is created and visible, trigger call needed to update camera control
                    if (CameraControl.HasInstance())
                    {
                        CameraControl camCtrl = CameraControl.GetInstance();

                        if (curVW != null)
                        {
                            // Update the camera control to new MainWindow scenario
                            CameraControl.UpdateCamControlUI(camID, ssgID);

                            // Update the zoom slider
                            camCtrl.UpdateZoomSlider(true);

                            isCamCtrlVis = camCtrl.IsVisible;
                        }
                        else
                        {
                            camCtrl.DisableCameraCtrl();

                            // Update the zoom slider
                            camCtrl.UpdateZoomSlider(false);
                        }
                    }

                    // Camera Settings and Panorama settings are mutually exclusive, 
                    // ViewerPTZ and Audio too. 
                    if (!isCamCtrlVis)
                    {
                        if (AdvancedCameraControl.HasInstance())
                        {
                            AdvancedCameraControl camSettings = AdvancedCameraControl.GetInstance(ssgID, camID);

                            if (curVW != null)
                            {
                                camSettings.UpdateCameraSettingsUI(curVW.IsLive);
                            }
                            else
                            {
                                camSettings.DisableCameraSettingsUI();
                            }
                        }

                        if (Panorama.HasInstance())
                        {
                            Panorama panorama = Panorama.GetInstance(ssgID, camID);
                            panorama.UpdatePanoramaUI(ssgID, camID);
                        }
                    }

                    if (pPtz != null)
                    {
                        pPtz.UpdateViewerPTZUI(ssgID, camID);
                    }

                    if (pAudio != null)
                    {
                        pAudio.UpdateAudioUI();
                    }
                }
             
                // Initialize the joystick manager for this MainWindow
                mainWindow.InitializeJoystickManager();
            }
        }

        /// <summary>
        /// Main window state is changed. Handle maximize and restore operation.
        /// </summary>
        /// <param name="sender">MainWindow sender.</param>
        /// <param name="e">event.</param>
        private void OnMainWindowStateChanged(object sender, EventArgs e)
        {
            MainWindow mainWindow = (MainWindow)sender;
            
            if (mainWindow != null)
            {
                // LEL and EventSearch disappear when maximized after restore.
                // All the child window will appear in front when the main window is restored or maximized.
                if (mainWindow.WindowState == WindowState.Normal || 
                    mainWindow.WindowState == WindowState.Maximized)
                {
                    WindowCollection childWindows = mainWindow.OwnedWindows;

                    for (int i = 0; i < childWindows.Count; i++)
                    {
                        this.ShowActivateMainWindow(childWindows, i);
                    }
                }
            }
        }

        /// <summary>
        /// See if a child window has the given main window as owner. If no, replace current main window with the given one.
        /// </summary>
        /// <param name="mainWindow">main window.</param>
        private void SetCurMainWindowAsOwner(MainWindow mainWindow)
        {
            if (mainWindow != null)
            {
                for (int i = 0; i < m_mainWindowList.Count; i++)
                {
                    if (m_mainWindowList[i] != mainWindow)
                    {
                        WindowCollection childWindows = m_mainWindowList[i].OwnedWindows;

                        if (childWindows.Count > 0)
                        {
                            SetOwnerOfWindows(mainWindow, childWindows);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If there is an owned window, set the owner as the first found main window.
        /// </summary>
        /// <param name="window">The owner window. MainWindow which has just been closed.</param>
        private void SetOwnedWindows(MainWindow window)
        {
            if (window != null)
            {
                WindowCollection childWindows = window.OwnedWindows;

                // Owned dialogs move only when another main window exists to take them. When the
                // last window closes they keep the closing window as owner.
                if ((m_mainWindowList.Count > 1) && (childWindows.Count > 0))
                {
                    for (int i = 0; i < m_mainWindowList.Count; i++)
                    {
                        if ((m_mainWindowList[i] != window) && (childWindows.Count > 0))
                        {
                            SetOwnerOfWindows(m_mainWindowList[i], childWindows);

                            // For a non-maximized new owner this stops after the first other
                            // window. For a maximized one it activates the owner and returns, so
                            // the dialogs come to the front over it.
                            if (m_mainWindowList[i].WindowState != WindowState.Maximized)
                            {
                                // Show and activate the child windows.
                                break;
                            }
                            else
                            {
                                // If primary main window is maximized we need to activate all child windows.
                                m_mainWindowList[i].Activate();
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Change the owner of the icon windows to the replacing main window
        /// </summary>
        /// <param name="newMW">Main window to replace.</param>
        /// <param name="childMW">The owned windows.</param>
        private void SetOwnerOfWindows(MainWindow newMW, WindowCollection childMW)
        {
            // Set first child window in list.
            if (newMW != null && childMW.Count > 0)
            {
                for (int i = 0; i < childMW.Count; i++)
                {
                    // A window's ToString returns its type name, for example "Viewer.Audio". Only
                    // the non-modal dialogs listed in m_nonModalDiags move to the new owner; other
                    // owned windows stay with their old owner.
                    if (m_diagNames.Contains(childMW[i].ToString()))
                    {
                        childMW[i].Owner = newMW;
                        this.ShowActivateMainWindow(childMW, i);
                    }
                }
            }
        }

        /// <summary>
        /// Show and activate the child window.
        /// </summary>
        /// <param name="childMW">The child window.</param>
        /// <param name="i">The child window index.</param>
        private void ShowActivateChildMW(WindowCollection childMW, int i)
        {
            childMW[i].Show();
            childMW[i].Activate();
        }

        /// <summary>
        /// Show and activate the main window.
        /// </summary>
        /// <param name="childMW">The child window.</param>
        /// <param name="i">The child window index.</param>
        private void ShowActivateMainWindow(WindowCollection childMW, int i)
        {
            if (childMW[i].ToString() == "Viewer.LiveEventsList")
            {
                if (!LiveEventsList.IsLiveEventsListClosed && !LiveEventsList.IsLiveEventsListHidden)
                {
                    this.ShowActivateChildMW(childMW, i);
                }
            }
            else if (childMW[i].ToString() == "Viewer.EventSearch")
            {
                if (!EventSearch.IsEventSearchClosed && !EventSearch.IsEventSearchHiding)
                {
                    this.ShowActivateChildMW(childMW, i);
                }
            }
            else if (childMW[i].ToString() == "Viewer.CameraControl")
            {
                if (!CameraControl.IsCamControlClosed)
                {
                    this.ShowActivateChildMW(childMW, i);
                }
            }
            else if (childMW[i].ToString() == "Viewer.CameraSelector")
            {
                if (!CameraSelector.IsCameraSelectorClosed)
                {
                    this.ShowActivateChildMW(childMW, i);
                }
            }
            else if (childMW[i].ToString() == "Viewer.Panorama")
            {
                if (!Panorama.IsPanoramaClosed)
                {
                    this.ShowActivateChildMW(childMW, i);
                }
            }
            else if (childMW[i].ToString() == "Viewer.Audio")
            {
                if (!Audio.IsAudioClosed)
                {
                    this.ShowActivateChildMW(childMW, i);
                }
            }
            else if (childMW[i].ToString() == "Viewer.AdvancedCameraControl")
            {
                if (!AdvancedCameraControl.IsAdvancedCameraControlClosed)
                {
                    this.ShowActivateChildMW(childMW, i);
                }
            }
            else if (childMW[i].ToString() == "Viewer.ViewerPTZ")
            {
                if (!ViewerPTZ.IsViewerPTZClosed)
                {
                    this.ShowActivateChildMW(childMW, i);
                }
            }
            else
            {
                // When the LEL, event search and camera control are opened in different
                // main windows, the owner main window is set as the MainWindowMngr's
                // MW list head then initialize to previous sessions, and bring the 
                // owner to front. In this case we only want to activate but not 
                // showing. Because showing will cause the main window to maximize,
                // it's down to internal framework of WPF.
                childMW[i].Activate();
            }
        }

        /// <summary>
        /// Get the display window index. Name and logical path are used to identify if
        /// display window is being displayed.
        /// </summary>
        /// <param name="name">Layout name.</param>
        /// <param name="logicalPath">Layout logical path.</param>
        /// <param name="mainWndIdx">Main window index.</param>
        /// <param name="tabIdx">Tab index.</param>
        /// <returns>True if display window index is found, otherwise false.</returns>
        public bool GetDisplayWindowIndex(string name, LYT.LYT_LogicalPath logicalPath, ref int mainWndIdx, ref int tabIdx)
        {
            // GetIndex reports the first match, in main window order, which is most recently
            // activated first.
            if (this.GetIndex(name, logicalPath, ref mainWndIdx, ref tabIdx, DisplayWindowIndex))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get the index. Index can be for a display window or paused window. Name and
        /// logical path are used to identify if the window is being displayed.
        /// </summary>
        /// <param name="name">Layout name.</param>
        /// <param name="logicalPath">Layout logical path.</param>
        /// <param name="mainWndIdx">Main window index.</param>
        /// <param name="tabIdx">Tab index.</param>
        /// <param name="flag">Flag.</param>
        /// <returns>True if display window index is known, otherwise false.</returns>
        private bool GetIndex(string name, LYT.LYT_LogicalPath logicalPath, ref int mainWndIdx, ref int tabIdx, int flag)
        {
            for (int i = 0; i < m_mainWindowList.Count; i++)
            {
                int index;

                // The flag chooses between the active layout search and the paused layout search.
                // Any value other than DisplayWindowIndex searches paused layouts.
                if (flag == DisplayWindowIndex)
                {
                    index = m_mainWindowList[i].LytUIMngr.FindInActiveList(name, logicalPath);
                }
                else
                {
                    index = m_mainWindowList[i].LytUIMngr.FindPausedLayoutInActiveList(name, logicalPath);
                }

                // Minus one from the layout manager means not found, and the ref arguments are
                // then left untouched.
                if (index != -1)
                {
                    tabIdx = index;
                    mainWndIdx = i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Get the layout grid.
        /// </summary>
        /// <param name="mwIdx">Main window index.</param>
        /// <param name="tabIdx">Tab index.</param>
        /// <returns>Grid layout be be updated.</returns>
        public LayoutScrollViewer GetLayoutGrid(int mwIdx, int tabIdx)
        {
            // Without a tab control the layout is in SrcCurView. With one, this returns null if
            // the tab grid holds no LayoutScrollViewer.
            if ((m_mainWindowList[mwIdx].LytUIMngr.TabControl != null))
            {
                Grid grid = (Grid)((LayoutTabItem)m_mainWindowList[mwIdx].LytUIMngr.TabControl.Items[tabIdx]).Content;
                LayoutScrollViewer layoutTab = null;

                for (int i = 0; i < grid.Children.Count; i++)
                {
                    if (grid.Children[i] is LayoutScrollViewer)
                    {
                        layoutTab = (LayoutScrollViewer)grid.Children[i];
                        break;
                    }
                }

                return layoutTab;
            }

            // If the layout isnt inside a tab view (TabControl), it has to be in the SrcCurView,
            // so return that.
            return m_mainWindowList[mwIdx].LytUIMngr.SrcCurView; 
        }

        /// <summary>
        /// Gets the main window count.
        /// </summary>
        /// <returns>The main window count.</returns>
        public int GetMainWindowCount()
        {
            return m_mainWindowList.Count;
        }

        /// <summary>
        /// Get the main window Ids in main window list.
        /// </summary>
        public void GetMainWindowIdList(Collection<string> mainWinIdList)
        {
            for (int i = 0; i < m_mainWindowList.Count; i++)
            {
                mainWinIdList.Add(m_mainWindowList[i].MainWindowId);
            }
        }

        /// <summary>
        /// Get the paused index. Paused index can be for a selected and paused video window. Name and
        /// logical path are used to identify if display window is being displayed.
        /// </summary>
        /// <param name="name">Layout name.</param>
        /// <param name="logicalPath">Layout logical path.</param>
        /// <param name="mainWndIdx">Main layout index.</param>
        /// <param name="tabIdx">Tab index.</param>
        /// <returns>True if paused index is known, otherwise false.</returns>
        public bool GetPausedIndex(string name, LYT.LYT_LogicalPath logicalPath, ref int mainWndIdx, ref int tabIdx)
        {
            if (this.GetIndex(name, logicalPath, ref mainWndIdx, ref tabIdx, PausedIndex))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Indicate whether the given layout is open for edit or not based on logical path.
        /// </summary>
        /// <param name="name">Layout name.</param>
        /// <param name="logicalPath">Layout logical path.</param>
        /// <returns>True if lyt has been opened for edit, otherwise false.</returns>
        public bool IsLytOpenForEditing(string name, LYT.LYT_LogicalPath logicalPath)
        {
            int lytOpenForCnt = 0;

            for (int i = 0; i < m_mainWindowList.Count; i++)
            {
                // The per-window counts add up across windows. A total above one means the same
                // layout is open for editing more than once.
                lytOpenForCnt += m_mainWindowList[i].LytUIMngr.IsOpenEditMoreThanOnce(name, logicalPath);

                // Several identical layouts who have same logical path can be opened for edit.
                // At most ONE layout could be opened for edit for this scenario. So if we found one, return true.
                if (lytOpenForCnt > 1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A method that signals whether or not all MainWindows are minimized.
        /// </summary>
        /// <returns>True if all MainWindows are minimized, false otherwise.</returns>
        private bool AreAllMainWindowsMinimized()
        {
            for (int i = 0; i < m_mainWindowList.Count; i++)
            {
                if (m_mainWindowList[i].WindowState != WindowState.Minimized)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Get the main window based on index.
        /// </summary>
        /// <param name="mwIdx">The main window index.</param>
        /// <returns>The main window.</returns>
        private MainWindow GetMainWindow(int mwIdx)
        {
            if (mwIdx >= 0 && mwIdx < m_mainWindowList.Count)
            {
                return m_mainWindowList[mwIdx];
            }

            return null;
        }

        /// <summary>
        /// Get the main window index.
        /// </summary>
        /// <param name="mw">The main window.</param>
        /// <returns>The index corresponding to the main window.</returns>
        private int GetMainWindowIndex(MainWindow mw)
        {
            return m_mainWindowList.IndexOf(mw);
        }

        /// <summary>
        /// Check whether the layout is deleted or stale. If so revert to static layout.
        /// This callback is implemented with main winodw context.
        /// </summary>
        /// <param name="opqDataID">The opaque data id.</param>
        /// <param name="ssgId">The SSG id.</param>
        /// <param name="version">The version number.</param>
        /// <param name="updateType">The update type.</param>
        private void CheckForStaleDeletedLayout(int opqDataID, string ssgId, int version, CMN.LayoutStatus updateType)
        {
            for (int i = 0; i < m_mainWindowList.Count; i++)
            {
                MainWindow mw = m_mainWindowList[i];
                mw.LytUIMngr.CheckForStaleDeletedLayout(opqDataID, ssgId, version, updateType);
            }
        }

        /// <summary>
        /// Check Logical path if the video window exist from Directory Manager
        /// </summary>
        /// <param name="srcSsgId">ssgId</param>
        private void CheckForLogicalPath(string srcSsgId)
        {
            for (int i = 0; i < m_mainWindowList.Count; i++)
            {
                MainWindow mw = m_mainWindowList[i];
                mw.LytUIMngr.CheckForLogicalPath(srcSsgId);
            }
        }

        /// <summary>
        /// Get all the selected video windows.
        /// </summary>
        /// <returns>The list of selected video windows.</returns>
        private Collection<LYT.LYT_VideoWindow> GetAllSelectedVideoWindows()
        {
            Collection<LYT.LYT_VideoWindow> selVWObjs = new Collection<LYT.LYT_VideoWindow>();

            for (int i = 0; i < m_mainWindowList.Count; i++)
            {
                Collection<LYT.LYT_VideoWindow> tmpCollection = m_mainWindowList[i].LytUIMngr.GetSelectedVWObjects();

                for (int j = 0; j < tmpCollection.Count; j++)
                {
                    selVWObjs.Add(tmpCollection[j]);
                }
            }

            return selVWObjs;
        }

        /// <summary>
        /// Get the main window index and tab index from a Grid object.
        /// </summary>
        /// <param name="grid">Grid.</param>
        /// <param name="mainWndIdx">Main window index.</param>
        /// <param name="tabIdx">Tab index.</param>
        private void GetGridMWIndexTabIndex(Grid grid, ref int mainWndIdx, ref int tabIdx)
        {
            for (int mwIdx = 0; mwIdx < m_mainWindowList.Count; mwIdx++)
            {
                if ((m_mainWindowList[mwIdx].LytUIMngr.TabControl != null))
                {
                    for (int iTabIdx = 0; iTabIdx < m_mainWindowList[mwIdx].LytUIMngr.TabControl.Items.Count; iTabIdx++)
                    {
                        LayoutScrollViewer controlGridLayout = null;
                        this.SetScrollViewer(mwIdx, iTabIdx, ref controlGridLayout);

                        // A tab whose grid has no LayoutScrollViewer leaves the reference null and
                        // is skipped. The ref arguments are left unchanged if no grid matches.
                        if (controlGridLayout != null && (Grid)controlGridLayout.Content == grid)
                        {
                            mainWndIdx = mwIdx;
                            tabIdx = iTabIdx;
                            return;
                        }
                    }
                }
                else if ((Grid)m_mainWindowList[mwIdx].LytUIMngr.SrcCurView.Content == grid)
                {
                    mainWndIdx = mwIdx;
                    tabIdx = 0;
                    return;
                }
            }
        }

        /// <summary>
        /// Gets the main window list.
        /// </summary>
        /// <returns>The main window list.</returns>
        private ReadOnlyCollection<MainWindow> GetMainWindowList()
        {
            ReadOnlyCollection<MainWindow> mainWindows = new ReadOnlyCollection<MainWindow>(m_mainWindowList);
            return mainWindows;
        }

        /// <summary>
        /// Set the scroll viewer.
        /// </summary>
        /// <param name="mainWndIdx">The main window index.</param>
        /// <param name="tabIdx">The tab index.</param>
        /// <param name="scrVwr">The scroll viewer.</param>
        private void SetScrollViewer(int mainWndIdx, int tabIdx, ref LayoutScrollViewer scrVwr)
        {
            Grid grid = (Grid)((LayoutTabItem)m_mainWindowList[mainWndIdx].LytUIMngr.TabControl.Items[tabIdx]).Content;

            for (int i = 0; i < grid.Children.Count; i++)
            {
                if (grid.Children[i] is LayoutScrollViewer)
                {
                    scrVwr = (LayoutScrollViewer)grid.Children[i];
                    return;
                }
            }
        }

        /// <summary>
        /// Raise a CameraPropertiesChange event in the main windows
        /// </summary>
        public void NotifyCameraPropertiesChange()
        {
            for (int i = 0; i < m_mainWindowList.Count; i++)
            {
                m_mainWindowList[i].NotifyCameraPropertiesChange();
            }
        }

        /// <summary>
        /// This method is called when the TimeLine is being loaded/created. It then loads the
        /// previous session (display).
        /// </summary>
        /// <param name="mainWindow">The MainWindow being loaded.</param>
        private void OnTimeLineLoaded(MainWindow mainWindow)
        {
            // Saved layouts load only if some server is already connected. Otherwise loading is
            // left to the loader thread.
            if (m_ssgCommMngr.GetConnectedSSGCount() > 0)
            {
                this.LoadPreviousLayouts(mainWindow, m_initSettings.GetLayoutInfo());
            }

            // Delete Main Window node. Initial setting template will be deleted
            // when all windows are closed.
            m_initSettings.DeleteFirstWindow(ViewerWindows.MainWindow);
        }

        /// <summary>
        /// Rename the layout with a new name.
        /// </summary>
        /// <param name="mwIdx">MW index.</param>
        /// <param name="tabIdx">Tab index.</param>
        /// <param name="newName">New name.</param>
        public void RenameLayout(int mwIdx, int tabIdx, string newName)
        {
            m_mainWindowList[mwIdx].LytUIMngr.SetLayoutTabName(newName, tabIdx);
        }

        /// <summary>
        /// Rename the layout sequence with a new name.
        /// </summary>
        /// <param name="mwIdx">MW index.</param>
        /// <param name="tabIdx">Tab index.</param>
        /// <param name="newName">New name.</param>
        public void RenameLayoutSeq(int mwIdx, int tabIdx, string newName)
        {
            m_mainWindowList[mwIdx].LytUIMngr.SetLayoutSeqName(newName, tabIdx);
        }

        /// <summary>
        /// Restore the previous session.
        /// </summary>
        /// <param name="ssgId">The ssg id.</param>
        public void RestorePreviousSession(string ssgId)
        {
            if (this.AreAllMainWindowsMinimized())
            {
                /*
                 * If the Viewer was closed when all MainWindows are minimized,
                 * only main windows are set to minmized and all child windows 
                 * (they will be shared ones) are set not visible to make main window
                 * reappear when maximized.
                 */
                SharedDialogsPresenter.HideNonModalDialogs(m_mainWindowList);
            }
            else
            {
                SharedDialogsPresenter.InitializeSharedDialogs(m_initSettings);
            }

            this.StartLayoutLoaderThread(false);
        }

        /// <summary>
        /// Start the layout loader thread.
        /// </summary>
        /// <param name="shouldGetCurrentSsgs">A flag value that indicates whether to get the current
        /// connected ssg ids.</param>
        public void StartLayoutLoaderThread(bool shouldGetCurrentSsgs)
        {
            if (shouldGetCurrentSsgs)
            {
                // Servers already connected when a new connection starts are recorded.
                // OnConfigUpdateWithNotifyCallback then ignores them when deciding whether the new
                // connections are complete.
                m_startedSsgIds = m_ssgCommMngr.GetConnectedSsgIds().ToList<string>();
            }

            // Clear the connected ssg ids for the new connection.
            m_connectedSsgIds = new Collection<string>();
            m_isLayoutLoaderThreadRunning = true;

            Thread restorePrevLayoutsThread = new Thread(new ThreadStart(RestorePreviousLayoutsThread));
            restorePrevLayoutsThread.Start();
        }

        /// <summary>
        /// Restores the previous layouts.
        /// </summary>
        private void RestorePreviousLayoutsThread()
        {
            m_restorePreviousLayoutsEvent.WaitOne();

            while (m_isLayoutLoaderThreadRunning)
            {
                // The thread polls every 200 ms until no connection is in progress and all
                // expected servers have reported config. The load itself is posted to the
                // dispatcher and happens only once per start.
                if (!m_ssgCommMngr.OngoingConnection && m_areAllSsgConnectionsFinished)
                {
                    StartLoadingLayoutsDelegate startLoadingLayoutsDelegate = new StartLoadingLayoutsDelegate(this.StartLoadingPreviousLayoutInformation);
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(startLoadingLayoutsDelegate, new object[] { });

                    // Set the flag false here so that after the operation using dispatcher, we can exit this thread.
                    m_isLayoutLoaderThreadRunning = false;

                    // Set the flag to false once all the ssg connections are finished.
                    m_areAllSsgConnectionsFinished = false;
                    break;
                }
                else
                {
                    // Since this thread runs in the background until connection is not over,
                    // it shouldn't impact performance.
                    Thread.Sleep(200);
                }
            }
        }

        /// <summary>
        /// Callback when there is a config update in SSG.
        /// </summary>
        /// <param name="ssgId">Id of the SSG.</param>
        /// <param name="id">Id of the changed config.</param>
        /// <param name="type">Type of the updated config.</param>
        private void OnConfigUpdateWithNotifyCallback(string ssgId, string id, VCM.VCM_UpdateType type)
        {
            // When there is a config update, we need to check for all ssg connections
            // and then finally see if we need to start loading.
            if (type == VCM.VCM_UpdateType.SSG_CONFIG)
            {
                // The expected-server dictionary is built lazily from the saved layouts on the
                // first server config update, if nothing filled it before.
                if (m_ssgIdDictionaryForConnection.Count == 0 && m_lytList != null)
                {
                    this.InitializeSsgIdDictionaryForConnection(m_lytList, null, false);
                }

                if (m_ssgIdDictionaryForConnection.ContainsKey(ssgId))
                {
                    m_ssgIdDictionaryForConnection[ssgId] = true;
                }

                if (!m_connectedSsgIds.Contains(ssgId))
                {
                    m_connectedSsgIds.Add(ssgId);
                }

                // Check if there is any ssg yet to be connected.
                if (!m_ssgIdDictionaryForConnection.ContainsValue(false))
                {
                    this.AreAllSsgConnectionsFinished = true;
                }
                else
                {
                    List<string> currSsgIds = m_ssgCommMngr.GetConnectedSsgIds().ToList<string>();

                    // If some ssgs are started, then remove them from the connected list. Exception condition for viewer ssg.
                    if (m_startedSsgIds.Count != 0)
                    {
                        // Except treats its input as a set, so duplicate ids disappear as well as
                        // the servers that were connected before this round.
                        currSsgIds = currSsgIds.Except(m_startedSsgIds).ToList<string>();
                    }

                    // Dictionary has been updated for all ssg ids (some ssgs may not be connected).
                    if (currSsgIds.Count >= m_connectedSsgIds.Count)
                    {
                        // If all connected ssgs are present in our dictionary.
                        bool areAllSsgConnected = true;

                        foreach (string ssgId1 in currSsgIds)
                        {
                            if (!m_connectedSsgIds.Contains(ssgId1))
                            {
                                areAllSsgConnected = false;
                                break;
                            }
                        }

                        if (areAllSsgConnected)
                        {
                            this.AreAllSsgConnectionsFinished = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set the activated main window and tab indices.
        /// </summary>
        /// <param name="mainWndIdx">Main window index.</param>
        /// <param name="tabIdx">Tab index.</param>
        /// <returns>True if the index is set, otherwise false.</returns>
        public bool SetActivatedWindowTab(int mainWndIdx, int tabIdx)
        {
            if (mainWndIdx > -1)
            {
                m_mainWindowList[mainWndIdx].Activate();

                if (tabIdx > -1)
                {
                    // Activate has just moved the requested window to index 0 through
                    // OnMainWindowActivated. That is why the tab is selected on index 0 rather
                    // than on mainWndIdx.
                    m_mainWindowList[0].LytUIMngr.SetSelectedTab(tabIdx);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Update extract video button state.
        /// </summary>
        public void UpdateExtractVideoButtonState()
        {
            for (int i = 0; i < this.m_mainWindowList.Count; i++)
            {
                this.m_mainWindowList[i].TimelineUI.UpdateExtractVideoButtonState();
            }
        }

        /// <summary>
        /// Update all the playback control buttons.
        /// </summary>
        public void UpdatePlaybackControlsButtons()
        {
            for (int i = 0; i < this.m_mainWindowList.Count; i++)
            {
                this.m_mainWindowList[i].TimelineUI.UpdatePlaybackControlsButtons();
            }
        }

        /// <summary>
        /// Update the logical path of the video window that could be selected and/or minimized.
        /// </summary>
        /// <param name="mwIdx">Main window index.</param>
        /// <param name="tabIdx">Tab index.</param>
        /// <param name="newPath">New path.</param>
        public void UpdateLogicalPath(int mwIdx, int tabIdx, LYT.LYT_LogicalPath newPath)
        {
            this.m_mainWindowList[mwIdx].LytUIMngr.SetLogicalPath(newPath, tabIdx);
        }

        /// <summary>
        /// Update record button state based on ssgID camID.
        /// </summary>
        /// <param name="mwIdx">Main window index.</param>
        /// <param name="state">Indicate whether the button should be enabled.</param>
        /// <param name="ssgId">SSG id.</param>
        /// <param name="camId">Camera id.</param>
        public void UpdateRecordButtonState(int mwIdx, bool state, string ssgId, string camId)
        {
            if (mwIdx >= 0)
            {
                MainWindow curMainWindow = this.m_mainWindowList[mwIdx];

                // Buttons change only when exactly one video window is selected in that window,
                // and the record button only when that selection is the given camera.
                if (curMainWindow != null && curMainWindow.LytUIMngr.GetSelVWCount() == 1)
                {
                    System.Collections.IEnumerator enumerator = curMainWindow.LytUIMngr.GetSelectedVWObjects().GetEnumerator();

                    // Only need to set button state when spcified interface object video window is selected.
                    if (enumerator.MoveNext())
                    {
                        LYT.LYT_VideoWindow objVW = enumerator.Current as LYT.LYT_VideoWindow;
                        if (objVW.SsgID == ssgId && objVW.CameraID == camId)
                        {
                            curMainWindow.controlButtonStartRecording.IsEnabled = state;

                            // Enabling is further limited by the manual recording permission for
                            // the camera. Disabling always applies.
                            if (state && !this.m_configMngr.HasPermissionForCamera(ssgId, camId, VCM.VCM_PermissionType.RecordNow))
                            {
                                curMainWindow.controlButtonStartRecording.IsEnabled = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Update capture still frame button state based on ssgID camID.
        /// </summary>
        /// <param name="mwIdx">Main window index.</param>
        /// <param name="state">Indicate whether the button should be enabled.</param>
        /// <param name="ssgId">SSG id.</param>
        /// <param name="camId">Camera id.</param>
        public void UpdateCaptureButtonState(int mwIdx, bool state, string ssgId, string camId)
        {
            if (mwIdx >= 0)
            {
                MainWindow curMainWindow = m_mainWindowList[mwIdx];

                if (curMainWindow != null && curMainWindow.LytUIMngr.GetSelVWCount() == 1)
                {
                    curMainWindow.controlButtonCaptureStillFrame.IsEnabled = state;
                }
            }
        }

        /// <summary>
        /// Update camera control button state based on ssgID camID.
        /// </summary>
        /// <param name="mwIdx">Main window index.</param>
        /// <param name="state">Indicate whether the button should be enabled.</param>
        /// <param name="ssgId">SSG id.</param>
        /// <param name="camId">Camera id.</param>
        public void UpdateControlButtonState(int mwIdx, bool state, string ssgId, string camId)
        {
            if (mwIdx >= 0)
            {
                MainWindow curMainWindow = this.m_mainWindowList[mwIdx];

                if (curMainWindow != null && curMainWindow.LytUIMngr.GetSelVWCount() == 1)
                {
                    curMainWindow.controlButtonGetCameraControl.IsEnabled = state;
                }
            }
        }

        /// <summary>
        /// Stops the playback of video window.
        /// </summary>
        /// <param name="ssgId">The ssg id.</param>
        /// <param name="camId">The camera id.</param>
        private void StopVideoWindowPlayback(string ssgId, string camId)
        {
            int mwIdx = 0;
            // This walks the main windows by index until GetMainWindow returns null past the last
            // one.
            MainWindow mainWindow = ViewerUIUtilities.GetMainWindow(mwIdx);

            while (mainWindow != null)
            {
                if ((mainWindow.LytUIMngr.TabControl != null))
                {
                    for (int i = 0; i < mainWindow.LytUIMngr.TabControl.Items.Count; i++)
                    {
                        Grid grid = ((LayoutTabItem)(mainWindow.LytUIMngr.TabControl.Items[i])).Content as Grid;
                        // Only the first child of each tab grid is checked. A tab whose scroll
                        // viewer is not the first child is skipped.
                        LayoutScrollViewer layoutScroller = grid.Children[0] as LayoutScrollViewer;
                        
                        if (layoutScroller != null)
                        {
                            mainWindow.LytUIMngr.StopVwPlaybackInLayout(layoutScroller, ssgId, camId);
                        }
                    }
                }
                else
                {
                    mainWindow.LytUIMngr.StopVwPlaybackInLayout(mainWindow.LytUIMngr.SrcCurView, ssgId, camId);
                }

                mwIdx++;
                mainWindow = ViewerUIUtilities.GetMainWindow(mwIdx);
            }
        }

        /// <summary>
        /// Inform user on all disconnected ssg.
        /// </summary>
        /// <param name="ssgID">SSG id.</param>
        /// <param name="errorType">Error type.</param>
        private void InformUserOnDisconnectedSSGCallback(string ssgID, SSC.SSC_ConnectionErrorType errorType)
        {
            // If the disconnected ssg is being extracted.
            if (ExtractVideo.IsExtractionOngoing)
            {
                MessageDisplayer.AbortExtractionMsg(System.Windows.Application.Current.MainWindow);
                VVM.VVM_VideoMngr.GetInstance().AbortOngoingExtractOperation();
            }

            object[] values = { ssgID, m_ssgCommMngr.GetSSGUser(ssgID), m_ssgCommMngr.GetSSGPassword(ssgID), m_ssgCommMngr.GetSSGName(ssgID) };
            SSC.SSC_ConnectionBridge connBridge = SSC.SSC_ConnectionBridge.GetInstance();

            // On a header overflow the server is disconnected and reconnection starts at once on a
            // worker thread, with no dialog. Playback for its cameras is stopped first.
            if (errorType == SSC.SSC_ConnectionErrorType.WINHTTP_HEADER_OVERFLOW_ERROR)
            {
                VLM.VLM_LogMngr.GetInstance().LogEx(VLM.VLM_LogLevel.WARNING, __MODULE_NAME__, "Received Winhttp header overflow error");

                // Stop ongoing playback video windows of the SSG devices when switching, otherwise ballon like
                // message box telling Replay error will pop up permanently in foreground, lock the input devices' 
                // control to viewer even if Viewer loses focus, until wating till it timeouts.
                Collection<string> cameraIds = m_configMngr.GetCameraIds(ssgID);

                for (int camIdIdx = 0; camIdIdx < cameraIds.Count; camIdIdx++)
                {
                    this.StopVideoWindowPlayback(ssgID, cameraIds[camIdIdx]);
                }

                // Credentials are saved before disconnecting, because the disconnect can clear the
                // values read for this server.
                MainWindowUtilities.SaveSsgCredentialForDisconnection(values); 
                connBridge.StartDisconnectingToSSG(ssgID, true); 
                Thread reconnectThd = new Thread(new ParameterizedThreadStart(this.AttemptToReconnect));
                reconnectThd.Start(values);
                return;
            }

            MainWindowUtilities.SaveSsgCredentialForDisconnection(values);
            connBridge.StartDisconnectingToSSG(ssgID, true);

            ReadOnlyCollection<MainWindow> windowList = GetMainWindowList();

            foreach (MainWindow window in windowList)
            {
                window.LytUIMngr.PauseCurrentLytSeq();
            }

            // The retry dialog is shown only if no server communication dialog is already open, so
            // repeated disconnects do not stack dialogs.
            if (!ViewerUIUtilities.IsSsgCommRelatedDlgOpen)
            {
                ReconnectUsingSameCredentials(ssgID, values[1] as string, values[2] as string);
            }
        }

        /// <summary>
        /// In a thread, try to reconnect to previously connected server.
        /// </summary>
        /// <param name="args">Array object including server id, name, password.</param>
        private void AttemptToReconnect(object args)
        {
            object[] data = args as object[];
            string ssgId = (string)data[0];
            string name = (string)data[1];
            string pwd = (string)data[2];
            SSC.SSC_ConnectionBridge connBridge = SSC.SSC_ConnectionBridge.GetInstance();
            connBridge.AttemptReconnectingToSSG(ssgId, name, pwd);

            // The dialog flag is cleared only when the reconnect actually succeeded.
            if (m_ssgCommMngr.GetConnectedSsgIds().Contains(ssgId))
            {
                ViewerUIUtilities.IsSsgCommRelatedDlgOpen = false;
            }
        }

        /// <summary>
        /// Handle disconnected SSG error.
        /// </summary>
        /// <param name="ssgID">SSG id.</param>
        /// <param name="errorType">Error type.</param>
        private void UnexpectedSSGDisconnectionCallback(string ssgID, SSC.SSC_ConnectionErrorType errorType)
        {
            if (CameraSelector.HasInstance())
            {
                CameraSelector.GetInstance().CheckDragAction();
            }

            MainWindow window = ViewerUIUtilities.GetMainWindow(0);

            if (window != null) 
            {
                LayoutUIMngr lytUIMngr = window.LytUIMngr;

                if (lytUIMngr != null)
                {
                    lytUIMngr.CheckDragAction();
                }
            }

            NewLayoutSequence newLayoutSeq = NewLayoutSequence.GetInstance();

            if (newLayoutSeq != null)
            {
                newLayoutSeq.CheckDragAction();
            }

            OrganiseLayouts orgLayout = OrganiseLayouts.GetInstance();

            if (orgLayout != null)
            {
                orgLayout.CheckDragAction();
            }

            SaveLayout saveLayout = SaveLayout.GetInstance();

            if (saveLayout != null)
            {
                saveLayout.CheckDragAction();
            }

            // When Viewer go this routine, it needs to wait about 20 seconds (winhttp's timeout default value) to give
            // the reason of why the viewer is disconnected. Update in UI layer crush with a
            // gap, therefore delegate display operation to run in background.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                new InformUserOnDisconnectedSSGDelegate(this.InformUserOnDisconnectedSSGCallback), new object[] { ssgID, errorType });
        }

        /// <summary>
        /// Reconnect to previous server after connection with previous instance failed.
        /// </summary>
        /// <param name="ssgID">Connected SSG id.</param>
        /// <param name="username">Login username.</param>
        /// <param name="pwd">Login password.</param>
        public void ReconnectFailedCallback(string ssgID, string username, string pwd)
        {
            // The reconnect prompt is marshalled to the dispatcher because it shows a modal dialog
            // from a connection callback.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                new SSC.ReconnectFailedCallback(ReconnectUsingSameCredentials), new object[] { ssgID, username, pwd });
        }

        /// <summary>
        /// Reconnect to previous server after connection with previous instance failed.
        /// </summary>
        /// <param name="ssgID">Connected SSG id.</param>
        /// <param name="username">Login username.</param>
        /// <param name="pwd">Login password.</param>
        public void ReconnectUsingSameCredentials(string ssgID, string username, string pwd)
        {
            // Reconnection is offered only when the server id, user name and password are all
            // non-empty. Otherwise nothing happens.
            if (!string.IsNullOrEmpty(ssgID) && !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(pwd))
            {
                object[] values = { ssgID, username, pwd, m_ssgCommMngr.GetSSGNameInHistory(ssgID) };
                MainWindow window = System.Windows.Application.Current.MainWindow as MainWindow;

                if (window != null)
                {
                    ViewerUIUtilities.IsSsgCommRelatedDlgOpen = true;
                    bool isUserRetrying = window.DisplayErrorMsgOnDisconnectedSSG(ssgID);

                    if (isUserRetrying)
                    {
                        Thread reconnectThd = new Thread(new ParameterizedThreadStart(this.AttemptToReconnect));
                        reconnectThd.Start(values);
                    }
                    else
                    {
                        // When disconnecting, this main window may not be the first window. This window and other windows should
                        // be closed. We need to close them and create loading message window in current main window to tell
                        // the users the disconnection so that failover/backup can take care of it, or users can exit Viewer.
                        if (m_mainWindowList.Count > 1)
                        {
                            for (int i = 0; i < (m_mainWindowList.Count - 1); )
                            {
                                MainWindow tmpWindow = m_mainWindowList[i];
                                tmpWindow.Activate();
                                tmpWindow.Show();
                                tmpWindow.Close();

                                // A closed window leaves the list; one whose close was cancelled stays, so the index moves past it.
                                if (m_mainWindowList.Contains(tmpWindow))
                                {
                                    i++;
                                }
                            }
                        }

                        MainWindow curWindow = System.Windows.Application.Current.MainWindow as MainWindow;
                        curWindow.CloseAllTabs();
                        curWindow.PerformPostDisconnectionActivities(ssgID);
                    }
                }
            }
        }

        /// <summary>
        /// Callback when config is retried.
        /// </summary>
        /// <param name="ssgId">SSG id.</param>
        private void ConfigRetrySuccessCallback(string ssgId)
        {
            this.RefreshAfterConfigConnectionRetry(ssgId);
        }

        /// <summary>
        /// Refresh the Directory Manager and Config Mangager after config connection retried.
        /// </summary>
        /// <param name="ssgId">SSG id.</param>
        private void RefreshAfterConfigConnectionRetry(string ssgId)
        {
            try
            {
                App vvMainApp = App.Current as App;
                if (vvMainApp != null)
                {
                    VLM.VLM_LogMngr.GetInstance().Log(
                        VLM.VLM_LogLevel.DIAG1,
                        "ConfigRetrySuccessCallback[" + ssgId + "]" +
                        "Refreshing Directory Manager");

                    vvMainApp.DirMngr.RemoveSSGDetails(ssgId);
                    vvMainApp.DirMngr.AddLayoutFolders(ssgId, string.Empty, VCM.VCM_UpdateType.SSG_CONFIG);
                }
            }
            catch (Exception e)
            {
                VLM.VLM_LogMngr.GetInstance().LogEx(
                    VLM.VLM_LogLevel.DIAG2,
                    __MODULE_NAME__,
                    "RefreshAfterConfigConnectionRetry[" + ssgId + "]:"
                    + "Failed " + e.Message + " " + e.StackTrace);
            }
        }

        /// <summary>
        /// All the main window should be updated when a new connection starts to establish.
        /// </summary>
        private void UpdateUIOfNewConnection()
        {
            for (int i = 0; i < m_mainWindowList.Count; i++)
            {
                MainWindow window = m_mainWindowList[i];
                if (window != null)
                {
                    window.Activate();

                    // If any window refuses to close its tabs, the update stops and no window
                    // switches its controls for the SSLite connection.
                    if (!window.CloseAllTabs())
                    {
                        return;
                    }
                }
            }

            for (int i = 0; i < m_mainWindowList.Count; i++)
            {
                MainWindow window = m_mainWindowList[i];
                if (window != null)
                {
                    window.EnableDisableControlsForSSLite();
                }
            }
        }

        /// <summary>
        /// Set the current main window as the owner of the child window. This callback is called when LEL or 
        /// EventSearch is instantiated.
        /// </summary>
        /// <param name="childWindow">The window that is being set to have an owner.</param>
        /// <param name="isOwnedByMainWindow">Flag value that indicates whether this window should be owned by the 
        /// main window.</param>
        private void SetMainWindowAsOwner(Window childWindow, bool isOwnedByMainWindow)
        {
            if (!isOwnedByMainWindow)
            {
                childWindow.Owner = null;
            }
            else
            {
                MainWindow curMainWindow = ViewerUIUtilities.GetCurMainWindow();
                childWindow.Owner = curMainWindow;
                childWindow.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Change the current tab window.
        /// </summary>
        public void ChangeMainWindow()
        {
            ReadOnlyCollection<MainWindow> windowList = ViewerUIUtilities.GetAllMainWindows();
            string winId = string.Empty;
            int winIdx = 0;

            foreach (MainWindow mw in windowList)
            {
                if (mw.IsActive)
                {
                    winId = mw.MainWindowId;
                    winIdx = GetMainWindowIndex(mw);
                    break;
                }
            }

            try
            {
                MainWindow curWindow;

                // If no main window is active, focus goes to the head window. If the active one is
                // last in the list, it wraps to the head.
                if (string.IsNullOrEmpty(winId))
                {
                    curWindow = GetMainWindow(0);
                }
                else if (string.Equals(windowList.Last().MainWindowId, winId))
                {
                    curWindow = this.GetMainWindow(0);
                }
                else
                {
                    // If the index runs past the list, GetMainWindow returns null and Activate
                    // throws. The catch then leaves focus where it was.
                    ++winIdx;
                    curWindow = GetMainWindow(winIdx);
                }

                curWindow.Activate();
                curWindow.Focus();
            }
            catch
            {
                // If only one main window exists, it will remain this main window by default.
            }
        }

        /// <summary>
        /// Save the previous clicked button
        /// </summary>
        /// <param name="joystickButtons">Joystick buttons</param>
        public void SaveCurrJoyButton(Collection<int> joystickButtons)
        {
            try
            {
                int flag = 0;
                // The first call copies exactly 14 button states, so the input must hold at least
                // 14 entries. Later calls update each position that differs. Any out-of-range
                // index is swallowed by the empty catch, which leaves the saved states partly
                // updated.
                if (m_savedButtonCollection.Count == 0)
                {
                    while (flag <= 13)
                    {
                        //Populate the first time
                        m_savedButtonCollection.Add(joystickButtons[flag]);
                        flag++;
                    }
                }
                else if (m_savedButtonCollection.Count == MaximumButtonCount)
                {
                    // This loop is bounded by the input count, not by MaximumButtonCount. With
                    // more than 14 inputs it stops at index 14 when the catch swallows the
                    // exception.
                    while (flag <= joystickButtons.Count - 1)
                    {
                        if (m_savedButtonCollection[flag] != joystickButtons[flag])
                        {
                            //Check for difference and update it
                            m_savedButtonCollection[flag] = joystickButtons[flag];
                        }
                        flag++;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Retireve the previous clicked button
        /// </summary>
        /// <returns>m_savedButtonCollectioin</returns>
        public Collection<int> RetrievePrevJoyButton()
        {
            return m_savedButtonCollection;
        }

        /// <summary>
        /// Save the value
        /// </summary>
        /// <param name="stickValue">PTZ value</param>
        public void SaveCurrStickValue(int stickValue)
        {
            m_savedStickValue = stickValue;
        }

        /// <summary>
        /// Return the saved stick value
        /// </summary>
        /// <returns>The saved stick value.</returns>
        public int RetrievePrevStickValue()
        {
            return m_savedStickValue;
        }

        /// <summary>
        /// Save the PT direction
        /// </summary>
        /// <param name="direction">direction</param>
        public void SaveCurrPTDirection(int direction)
        {
            m_previousPTDirection = direction;
        }

        /// <summary>
        /// Retrieve the PT direction
        /// </summary>
        /// <returns>The saved PT direction.</returns>
        public int RetrievePrevPTDirection()
        {
            return m_previousPTDirection;
        }

        /// <summary>
        /// Save the X axis
        /// </summary>
        /// <param name="xAxis">X Axis</param>
        public void SaveCurrXAxis(int xAxis)
        {
            m_previousXAxis = xAxis;
        }

        /// <summary>
        /// Retrieve the X axis
        /// </summary>
        /// <returns>The saved X axis.</returns>
        public int RetrievePrevXAxis()
        {
            return m_previousXAxis;
        }

        /// <summary>
        /// Save the Y axis
        /// </summary>
        /// <param name="yAxis">Y Axis</param>
        public void SaveCurrYAxis(int yAxis)
        {
            m_previousYAxis = yAxis;
        }

        /// <summary>
        /// Retrieve the Y axis
        /// </summary>
        /// <returns>The saved Y axis.</returns>
        public int RetrievePrevYAxis()
        {
            return m_previousYAxis;
        }

        /// <summary>
        /// Save the Z axis
        /// </summary>
        /// <param name="zAxis">Z Axis</param>
        public void SaveCurrZAxis(int zAxis)
        {
            m_previousZAxis = zAxis;
        }

        /// <summary>
        /// Retrieve the Z axis
        /// </summary>
        /// <returns>The saved Z axis.</returns>
        public int RetrievePrevZAxis()
        {
            return m_previousZAxis;
        }

        /// <summary>
        /// Store the state information(Moving) for Pan,tilt and Zoom operation
        /// </summary>
        /// <param name="isMoving">True if move</param>
        public void SaveCurrMovingState(bool isMoving)
        {
            m_isMoving = isMoving;
        }

        /// <summary>
        /// Retreive the state information
        /// </summary>
        /// <returns>The saved moving state.</returns>
        public bool RetrievePrevMovingState()
        {
            return m_isMoving;
        }

        /// <summary>
        /// Selects the tabs based on the character-key / joystick button pressed.
        /// </summary>
        /// <param name="selectionDirection">selectionDirection either Right/Left</param>
        public void SetSelectedTabForJoyOrKey(string selectionDirection)
        {
            Window win = ViewerUIUtilities.GetActiveWindow();
            MainWindow curMainWin = ViewerUIUtilities.GetCurMainWindow();

            if (curMainWin != null && win != null)
            {
                curMainWin.Focus();
                LayoutUIMngr lytUIMngr = curMainWin.LytUIMngr;

                if (lytUIMngr != null && lytUIMngr.TabControl != null)
                {
                    int i = 0;

                    foreach (TabItem tabItem in lytUIMngr.TabControl.Items)
                    {
                        if (tabItem.IsSelected)
                        {
                            // Tab selection wraps around. For example, with 4 tabs, Left on tab 0
                            // selects tab 3 and Right on tab 3 selects tab 0. Direction strings
                            // other than "Left" and "Right" select nothing.
                            if (string.Equals(selectionDirection, "Left"))
                            {
                                if (i == 0)
                                {
                                    lytUIMngr.SetSelectedTab(lytUIMngr.TabControl.Items.Count - 1);
                                }
                                else
                                {
                                    lytUIMngr.SetSelectedTab(i - 1);
                                }
                            }
                            else if (string.Equals(selectionDirection, "Right"))
                            {
                                if (i == lytUIMngr.TabControl.Items.Count - 1)
                                {
                                    lytUIMngr.SetSelectedTab(0);
                                }
                                else
                                {
                                    lytUIMngr.SetSelectedTab(i + 1);
                                }
                            }

                            break;
                        }

                        i++;
                    }

                    // Focus goes back to the window that was active before, so a dialog driving
                    // the joystick keeps its input.
                    win.Focus();
                }
            }
        }

        /// <summary>
        /// Indicate whether the current selected Layout Sequence has been paused or not
        /// </summary>
        /// <param name="layoutmngr">The layout UI manager.</param>
        public bool IsLayoutSequencePaused(LayoutUIMngr layoutmngr)
        {
            LayoutSequencePlayer currSeqPlayer = layoutmngr.GetCurrentLytSeqPlayer();
            return currSeqPlayer.IsPause;
        }

        #endregion Methods

        #region Singleton

        /// <summary>
        /// Get Settings Manager instance.
        /// </summary>
        /// <returns>Singleton MainWindow Manager instance.</returns>
        public static MainWindowMngr GetInstance()
        {
            // The instance is created on first call, and its constructor already creates and shows
            // a main window, so the first call must be made on the UI thread.
            if (m_self == null)
            {
                m_self = new MainWindowMngr();
            }

            return m_self;
        }

        #endregion Singleton

        #region Utility

        /// <summary>
        /// All the ssg ids are initialized to false in the m_ssgIdDictionaryForConnection and
        /// as and when the ssg is connected, they are set to true.
        /// </summary>
        /// <param name="lytList">The layout list.</param>
        private void GetAllSsgIdsForConnection(Collection<UI.UI_LayoutInfo> lytList)
        {
            foreach (UI.UI_LayoutInfo info in lytList)
            {
                App app = System.Windows.Application.Current as App;
                VIO.VIO_DirectoryMngr dirMngr = app.DirMngr;
                LYT.LYT_ViewerLayoutMngr lytLoader = app.LytMngr;

                string srcName = dirMngr.GetName(info.OpqId, info.SsgId);
                LYT.LYT_LogicalPath srcLogicalPath = dirMngr.GetNewLogicalPath(info.OpqId, info.SsgId);
                LYT.LYT_Layout lyt = lytLoader.GetLayoutInfo(srcName, srcLogicalPath);
                LYT.LYT_LayoutSequence lytSeq = lytLoader.GetLayoutSeqInfo(srcName, srcLogicalPath);

                if (lyt != null)
                {
                    // If it is a static layout we can simply get the ssgIds from video windows.
                    this.PopulateSsgIdsDictionaryFromVideoWindowList(lyt.VideoWindowList);
                }
                else if (lytSeq != null && lytSeq.LayoutSeqElemList.Count > 0)
                {
                    // If it is a sequence layout we assume that the first layout in the list will have a ssgId.
                    // This is done assuming that all the video windows in the first layout has the same ssgId.
                    srcName = lytSeq.LayoutSeqElemList[0].LayoutName;
                    srcLogicalPath = lytSeq.LayoutSeqElemList[0].LogicalPath;
                    lyt = lytLoader.GetLayoutInfo(srcName, srcLogicalPath);

                    // A sequence layout will have static layouts. Layout sequence is not  supported by NVR. The first
                    // layout may have been deleted since the sequence was saved, so it is checked for null.
                    if (lyt != null && lyt.VideoWindowList != null && lyt.VideoWindowList.Count > 0)
                    {
                        // For a sequence, only the first video window of its first layout gives
                        // the server to wait for.
                        string ssgId = lyt.VideoWindowList[0].SsgID;

                        if (!m_ssgIdDictionaryForConnection.ContainsKey(ssgId))
                        {
                            m_ssgIdDictionaryForConnection.Add(ssgId, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Populate the ssg ids dictionary for connection.
        /// </summary>
        /// <param name="videoWindowList">The video window list.</param>
        private void PopulateSsgIdsDictionaryFromVideoWindowList(Collection<LYT.LYT_VideoWindow> videoWindowList)
        {
            foreach (LYT.LYT_VideoWindow window in videoWindowList)
            {
                if (!m_ssgIdDictionaryForConnection.ContainsKey(window.SsgID))
                {
                    m_ssgIdDictionaryForConnection.Add(window.SsgID, false);
                }
            }
        }

        /// <summary>
        /// Initialize the ssgId dictionary for connection.
        /// </summary>
        /// <param name="lytList">The layout list.</param>
        /// <param name="staticLayout">The static layout to load.</param>
        /// <param name="isLayoutSeq">Whether the layout is a layout sequence.</param>
        public void InitializeSsgIdDictionaryForConnection(Collection<UI.UI_LayoutInfo> lytList, LYT.LYT_StaticLayout staticLayout, bool isLayoutSeq)
        {
            m_ssgIdDictionaryForConnection.Clear();

            if (lytList != null)
            {
                this.GetAllSsgIdsForConnection(lytList);
            }
            else
            {
                // If we have the static layout and normal flow.
                m_layoutForLoad = staticLayout;
                m_isLayoutSequence = isLayoutSeq; 
                // The static layout is cast to LYT_Layout to read its video windows. This branch
                // is used only when no layout list is given.
                this.PopulateSsgIdsDictionaryFromVideoWindowList(((LYT.LYT_Layout)staticLayout).VideoWindowList);
            }
        }

        /// <summary>
        /// Start loading layouts in the viewer.
        /// </summary>
        private void StartLoadingPreviousLayoutInformation()
        {
            MainWindow mainWindow = ViewerUIUtilities.GetCurMainWindow();

            if (m_layoutForLoad != null)
            {
                // A single layout handed to InitializeSsgIdDictionaryForConnection takes priority
                // over the saved session list.
                mainWindow.LytUIMngr.LoadVideoWindows(m_layoutForLoad, m_isLayoutSequence);
            }
            else
            {
                if (m_lytList != null)
                {
                    this.LoadPreviousLayouts(mainWindow, m_lytList);
                    // The saved layouts go into the current window first.
                    // InitializeToPreviousSession then creates one more window for each main
                    // window node that is still stored.
                    this.InitializeToPreviousSession();
                }
            }
        }

        #endregion Utility
    }
}
