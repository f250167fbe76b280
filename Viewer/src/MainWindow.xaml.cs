using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;

using CMN = ViewerComm.CMN;
using WF = System.Windows.Forms;


//This class represents the main window of the viewer application
namespace Viewer
{
    public sealed partial class MainWindow : Window, IDisposable
    {
        private MainWindow.CloseAllWindows CloseWindows;
        private MainWindow.DispConnectToSSGDelegate m_dispConnectDelegate;
        private MainWindow.GetMainWindowCountCallback GetMainWindowCountHandler;
        private MainWindow.GetOwnedWindows GetOwnedMW;
        private MainWindow.OpenLayoutClickDelegateHandler m_OpenLayoutClickDelegate;
        private MainWindow.UpdateAudioUiDelegateHandler m_UpdateAudioUIDelegate;
        private MainWindow.TimeLineLoadedDelegate m_timelineLoaded;
        private MainWindow.UpdateForSSLiteConnetionDelegate m_updateForSSLiteConnectionCallback;

        private DispatcherTimer dispatcherTimer;
        private const int UnboundedLimit = 9999;
        private const string __MODULE_NAME__ = "VR Main";
        private JoystickManager m_joystickMngr;
        private int m_prevXAxis;
        private int m_prevYAxis;
        private int m_prevZAxis;
        private bool m_prevStateButton;

        private RoutedEventHandler m_routedEventHandler1;
        private RoutedEventHandler m_openNewMainWindowHandler;
        private RoutedEventHandler m_routedEventHandler3;
        private RoutedEventHandler m_routedEventHandler4;
        private EventHandler m_eventHandler1;
        private EventHandler m_eventHandler2;
        private EventHandler m_eventHandler3;

        private VIO.VIO_Browser m_browser;
        private bool m_closecanceled;
        private ViewerSettings m_viewerSettings;
        private SSC.SSC_SSGCommMngr m_commMngr;
        private VCM.VCM_ConfigMngr m_configMngr;
        private SSC.SSC_ConnectionBridge m_connectionBridge;
        private EventItem m_eventItemToBeAcknowledged;
        private volatile bool m_hasShutdownFinished;
        private string m_layoutMenuLocation;
        private MenuItem m_item;
        private KeyEventHandler m_keyDownHandler;
        private KeyEventHandler m_keyUpHandler;
        private string m_lytName;
        private LayoutUIMngr m_lytUIMngr;
        private string m_mainTitle;
        private CMN.Position m_pos;
        private MenuItem m_prevItem;
        private WindowState m_prevState;
        private WindowStyle m_prevStyle;
        private string m_selId;
        private string m_selSsgId;
        private SSC.SSC_SSLiteManager m_ssLiteMngr;
        private bool m_statusBar;
        private LYT.LYT_LogicalPath m_strCurLogicalPath;
        private TimelineUI m_timelineUI;
        private bool m_timelineBar;
        private double m_timelineHeight;
        private bool m_titleBar;
        private bool m_toolBar;
        private VVM.VVM_VideoMngr m_videoMngr;
        private bool m_viewerStarted;
        private InitSettingsDataProvider m_initSettings;

        private static bool m_isCameraNameNotFoundMessageOpen = false;

        private string m_id;

        //---------------------------------------------------------------------
        // FUNCTION: MainWindow
        //    This function creates a main window.
        //
        // PARAMETERS:
        //    id: Main window dependency Id
        //
        // RETURN:
        //    N/A
        //---------------------------------------------------------------------
        public MainWindow(string id)
        {
            InitializeComponent();
            m_id = id;
            InitializeFunctionalComponents();
            m_titleBar = true;
            m_timelineBar = true;
            m_toolBar = true;
           
            string mainWindowTitleValue = windowTitleLayoutName.GetValue(Control.UidProperty).ToString();
            string windowTitleAutoId = GetAutomationId(mainWindowTitleValue);
            AutomationProperties.SetAutomationId(this, windowTitleAutoId);
        }
        //---------------------------------------------------------------------
        // FUNCTION: MainWindow
        //    This function creates a main window with the given settings
        //
        // PARAMETERS:
        //    winSize: Size of the window
        //    iTop: Top-position of the window
        //    iLeft: Left-position of the window
        //    winState: default state
        //    isFullScreen: is FullScreen enabled or not
        //    titleBar: title bar visible or not
        //    toolBar: tool bar visible or not
        //    timeline: timeline visible or not
        //    timelineHeight: height of the timeline
        //    statusBar: status bar visible or not
        //    menuBarValue: Menubar visible or not
        //    id: Main window dependency Id
        //
        // RETURN:
        //    N/A
        //---------------------------------------------------------------------
        public MainWindow(Size winSize, double iTop, double iLeft, WindowState winState, bool isFullScreen,
                            bool titleBar, bool toolBar, bool timeline, double timelineHeight,
                            bool statusBar, bool menuBarValue, string id)
        {
            InitializeComponent();

            CMD.CMD_Options cmdOptions = CMD.CMD_Interpreter.GetInstance().CMDOptions;
            
            // The primary monitor's width caps Width and its height caps Height; the local names
            // are swapped, so height holds the width and width holds the height.
            System.Drawing.Size size = WF.SystemInformation.PrimaryMonitorSize; 
            int height = size.Width;
            int width = WF.SystemInformation.PrimaryMonitorSize.Height;

            // A requested width at or below MinWidth is ignored and the XAML width is kept; larger
            // values are capped to the screen, e.g. 2500 on a 1920-wide monitor becomes 1920.
            if (winSize.Width > MinWidth)
            {
                if (winSize.Width > height)
                    Width = height;
                else
                    Width = winSize.Width;
            }

            // Same rule for height: values at or below MinHeight are ignored, larger ones are
            // capped to the monitor height, e.g. 1400 on a 1080-high screen becomes 1080.
            if (winSize.Height > MinHeight)
            {
                if (winSize.Height > width)
                    Height = width;
                else
                    Height = winSize.Height;
            }

            // A command-line MainWindow option of "0" starts the window minimized and hidden from
            // the taskbar, overriding any saved state.
            if (string.Compare(cmdOptions.MainWindow.ToString(), "0") == 0)
            {
                winState = WindowState.Minimized;
                this.ShowInTaskbar = false;
            }
            else if (winState == WindowState.Minimized)
            {
                // A saved minimized state is not restored. With no command-line width and height
                // the window opens maximized, otherwise normal so the given size applies.
                if (cmdOptions.Width == -1 && cmdOptions.Height == -1)   // take the default window state if no width, height specified
                    winState = WindowState.Maximized;
                else
                    winState = WindowState.Normal;

                // The saved position is discarded in favour of the window's current one, because
                // the position a minimized window reports is not a usable place to restore it.
                iTop = this.Top;
                iLeft = this.Left;
            }

            if (isFullScreen == true)
            {
                // Full screen replaces the state handling below, so WindowState is not set here.
                SetFullScreenMainWindow(false);
            }
            else if ((cmdOptions.Width == -1 && cmdOptions.Height == -1) || winState == WindowState.Minimized)
            {
                this.WindowState = winState;
            }


            if (menuBarValue == false)
            {
                controlMenuBar.Visibility = Visibility.Collapsed;
                // The menu row is also collapsed to zero height so no empty strip is left where
                // the menu bar was.
                controlRowDefinitionMenu.Height = new GridLength(0, GridUnitType.Pixel);
            }

            this.Top = iTop;

            this.Left = iLeft;

            m_titleBar = titleBar;
            m_toolBar = toolBar;
            m_timelineBar = timeline;
            m_timelineHeight = timelineHeight;
            m_statusBar = statusBar;
            m_id = id;

            // Settings must be stored before InitializeFunctionalComponents, which reads
            // m_timelineBar and m_toolBar to set the menu check marks.
            InitializeFunctionalComponents();

            // Each window gets a distinct automation id made from the title element's Uid and this
            // window's id, so UI automation can tell several main windows apart.
            string mainWindowTitleValue = windowTitleLayoutName.GetValue(Control.UidProperty).ToString();
            string windowTitleAutoId = GetAutomationId(mainWindowTitleValue);
            AutomationProperties.SetAutomationId(this, windowTitleAutoId);
        }

        //---------------------------------------------------------------------
        // FUNCTION: GetAutomationId
        //    This function gets automationId for UI controls
        //
        // PARAMETERS:
        //    currId : current automationId of control
        //
        // RETURN:
        //    string: new automationId 
        //---------------------------------------------------------------------
        public string GetAutomationId(string currId)
        {
            string uid = string.Empty;
            string autoId = string.Empty;
            int charLoc = 0;
            // Only the part after the last underscore is replaced, e.g. "Title_Main_1" with id "3"
            // becomes "Title_Main_3". An id with no underscore is kept whole, e.g. "Title" becomes
            // "Title_3".
            if (currId.Contains("_"))   //To check whether underscore is present in the given input string or not.
            {
                charLoc = currId.LastIndexOf("_");   // To get the position of the last underscore in the given string.
                uid = currId.Substring(0, charLoc);  // To create new substring upto the last underscore.
            }
            else
            {
                uid = currId;
            }
            autoId = uid + "_" + m_id;
            return autoId;
        }

        //---------------------------------------------------------------------
        // FUNCTION: ConstructMainWindowTitle
        //    This function is used to construct the MainWindow's title
        //    The title consists of the list of all the connected SSG's name
        //
        // PARAMETERS:
        //    N/A
        //
        // RETURN:
        //    N/A
        //---------------------------------------------------------------------
        private string ConstructMainWindowTitle()
        {
            string mainWinTitle = String.Empty;
            //create a collection of all the connected SSG name
            Collection<string> SsgIds = m_commMngr.GetConnectedSsgIds();
            string name = string.Empty;
            // Names are joined with ", " and no separator after the last, e.g. "A, B, C". With no
            // connected groups the title is an empty string.
            for (int i = 0; i < SsgIds.Count; i++)
            {
                name = m_commMngr.GetSSGName(SsgIds[i]);
                if (i == SsgIds.Count - 1)
                    mainWinTitle += name;
                else
                    mainWinTitle += name + ", ";
            }

            return mainWinTitle;
        }

        //---------------------------------------------------------------------
        // FUNCTION: Dispose
        //      This function clean up all the resources who implemented the interface IDisposible  
        //
        // PARAMETERS:
        //        N/A     
        //
        // RETURN:
        //      N/A     
        //---------------------------------------------------------------------
        public void Dispose()
        {
            // Each manager is nulled after disposal so a second Dispose call does nothing.
            if (this.m_joystickMngr != null)
            {
                this.m_joystickMngr.Dispose();
                this.m_joystickMngr = null;
            }

            if (m_lytUIMngr != null)
            {
                m_lytUIMngr.Dispose();
                m_lytUIMngr = null;
            }
        }

        //---------------------------------------------------------------------
        // FUNCTION: CreateWindowSI
        //      This function ensures that new viewer creates with minimum
        //  set of needed configurations
        //
        // PARAMETERS:  N/A
        // RETURN: N/A 
        //---------------------------------------------------------------------
        public void CreateWindowSI()
        {
            // When connected to a storage server group or SSLite, a new window opens only while
            // the count is below the allowed maximum; at the limit the current window is brought
            // to the front.
            if (SSC.SSC_SSGCommMngr.GetInstance().GetConnectedSSGCount() > 0 || SSC.SSC_Utilities.IsConnectedWithSSLite())
            {
                if (GetMainWindowCountHandler() >= m_restrictionInfos.MaximumMainWindow)
                {
                    Activate();
                    return;
                }
                else
                {
                    m_openNewMainWindowHandler(null, null);
                    return;
                }         
            }
            // When not connected, the first main window's first owned window, normally the open
            // connect dialog, is activated. Nothing happens if it owns none.
            MainWindow mainWindow = ViewerUIUtilities.GetMainWindow(0);
            if (mainWindow != null && mainWindow.OwnedWindows.Count > 0)
            {
                mainWindow.OwnedWindows[0].Activate();
            }
        }

        //---------------------------------------------------------------------
        // FUNCTION: DisableCameraToolbarButtons
        //  This function disables the camera toolbar bottons
        //
        // PARAMETERS:
        //    N/A
        //
        // RETURN:
        //    N/A
        //---------------------------------------------------------------------
        public void DisableCameraToolbarButtons()
        {
            controlButtonGetCameraControl.IsEnabled = false;
            controlButtonStartRecording.IsEnabled = false;
            controlButtonCaptureStillFrame.IsEnabled = false;
        }

        //---------------------------------------------------------------------
        // FUNCTION: DisplayConnectToSSGForFailedConnection
        //    This function will be called in case of 
        //    (1)connectToSSgGroup failed due to the missing of the current SSG in the list
        //    (2)connect SSG event thrown error due to connection failure.
        // PARAMETERS:
        //    useGroupHistory:  history of the used storage server groups
        //
        // RETURN:
        //    N/A
        //---------------------------------------------------------------------
        private void DisplayConnectToSSGForFailedConnection(Collection<SSC.SSC_UseGroupHistory> useGroupHistory)
        {
            // Only one connect dialog may exist at a time; a later failure while it is showing
            // does nothing.
            if(!ConnectToStorageServerGroup.HasInstance())
            {
                ConnectToStorageServerGroup dialog = new ConnectToStorageServerGroup(useGroupHistory);
                dialog.Icon = this.Icon;
                dialog.Owner = this;
                // ShowDialog blocks until the dialog closes, so the flags below are reset only
                // after the user has finished with it.
                dialog.ShowDialog();
                ViewerUIUtilities.IsSsgCommRelatedDlgOpen = false;
                MainWindowMngr.GetInstance().AreAllSsgConnectionsFinished = true;
            }
        }

        //---------------------------------------------------------------------
        // FUNCTION: EnableDisableControlsForSSLite
        //      This function enables or disables particular UI Controls
        //
        // PARAMETERS:
        //      N/A
        //
        // RETURN:
        //      N/A
        //---------------------------------------------------------------------
        public void EnableDisableControlsForSSLite()
        {
            // SSLite connections lose layout editing, disconnect, viewer settings and
            // return-to-live; every other connection state enables them.
            if (!SSC.SSC_Utilities.IsConnectedWithSSLite())
            {
                EnableDisableUIComponents(true);
                return;
            }

            EnableDisableUIComponents(false);
        }

        private void EnableDisableUIComponents(bool result)
        {
            controlMenuItemSaveLayout.IsEnabled = result;
            controlMenuItemSaveLayoutAs.IsEnabled = result;
            controlMenuItemDisconnectFromStorageServerGroup.IsEnabled = result;
            controlMenuItemNewDynamicLayout.IsEnabled = result;
            controlMenuItemNewLayoutSequence.IsEnabled = result;
            controlMenuItemOrganizeLayouts.IsEnabled = result;
            controlMenuItemViewerSettings.IsEnabled = result;
            m_timelineUI.controlButtonReturnToLive.IsEnabled = result;
        }

        //---------------------------------------------------------------------
        // FUNCTION: GetMainWindowWidth
        //      This function gets the main window width
        //
        // PARAMETERS:
        //      N/A
        //
        // RETURN:
        //      Main window width
        //---------------------------------------------------------------------
        private double GetMainWindowWidth()
        {
            return windowTitleLayoutName.ActualWidth;
        }

        //---------------------------------------------------------------------
        // FUNCTION: InitializeFunctionalComponents
        //      This function will initialize the functional components used by the main window
        //
        // PARAMETERS: N/A
        // RETURN: N/A
        //---------------------------------------------------------------------
        private void InitializeFunctionalComponents()
        {
            this.m_lytUIMngr = new LayoutUIMngr();
            this.m_browser = new VIO.VIO_Browser();
            this.m_timelineUI = new TimelineUI();
            this.m_commMngr = SSC.SSC_SSGCommMngr.GetInstance();
            this.m_configMngr = VCM.VCM_ConfigMngr.GetInstance();
            this.m_connectionBridge = SSC.SSC_ConnectionBridge.GetInstance();
            this.m_ssLiteMngr = SSC.SSC_SSLiteManager.HasInstance() ? SSC.SSC_SSLiteManager.GetInstance() : null;
            this.m_videoMngr = VVM.VVM_VideoMngr.GetInstance();
            // The camera info must hold this window's video entry before layouts are created
            // below.
            m_videoMngr.AddVideoInfoInCamInfo(this.MainWindowId);

            this.dispatcherTimer = new DispatcherTimer();
            RegisterCallbackFunctions();
            SetMainWindowTitle();

            // Each window starts with one empty single layout.
            this.m_lytUIMngr.CreateSingleLayout(controlGridLayout, false, string.Empty); //initial layout
            controlMenuItemNewTab.IsEnabled = true;
            controlMenuItemTimeline.IsChecked = m_timelineBar;
            controlMenuItemToolbar.IsChecked = m_toolBar;
            InitializeLayoutGridRelatedItems();

            controlButtonZoomOut.IsEnabled = false;
            controlButtonGetCameraControl.IsEnabled = false;
            controlTextBlockFrameRate.Text = string.Format(Application.Current.FindResource("MsgFrameRate").ToString(), 0.0.ToString("0.0"));
            m_configMngr.RegisterForMaxCamerasReached(new VCM.MaxCamerasForClientReachedCallback(TotalCamerasReachedMaximum));

            //Check Whether the MainWinodow is opened while conneceting to SSLite
            if (SSC.SSC_SSLiteManager.HasInstance() && m_ssLiteMngr.IsConnectedWithSSLite == true)
            {
                EnableDisableUIComponents(false);
            }

            // Application.Current.MainWindow is set to the newest window, so application-wide
            // dialogs and tools attach to it.
            Application.Current.MainWindow = this;
            // Shared tool windows are refreshed only if they already exist, and reset to the state
            // of a new window where nothing is selected.
            if (Audio.HasInstance() == true)
            {
                Audio audioInstance = Audio.GetInstance();
                audioInstance.UntoggleAudioPanelButtons();
                audioInstance.UpdateAudioUI();
            }

            if (ViewerPTZ.HasInstance())
            {
                ViewerPTZ viewerPtzInstance = ViewerPTZ.GetInstance();
                viewerPtzInstance.UpdateViewerPTZUI(null, null);
            }

            if (CameraControl.HasInstance() == true)
            {
                CameraControl camControlInstance = CameraControl.GetInstance();
                camControlInstance.DisableCameraCtrl();
                camControlInstance.UpdateZoomSlider(false);

                // The new window takes the PTZ mode already chosen in the camera control panel, so
                // all windows behave alike.
                if (camControlInstance.PTZControlMode == LayoutUIMngr.PTZControlMode.DragtoMove)
                {
                    m_lytUIMngr.ControlMode = LayoutUIMngr.PTZControlMode.DragtoMove; 
                }
                else if (camControlInstance.PTZControlMode == LayoutUIMngr.PTZControlMode.AreaZoom)
                {
                    m_lytUIMngr.ControlMode = LayoutUIMngr.PTZControlMode.AreaZoom;
                }
            }

            if (AdvancedCameraControl.HasInstance() == true)
            {
                // m_selSsgId and m_selId have not been assigned yet in a new window.
                AdvancedCameraControl advCamControlInstance = AdvancedCameraControl.GetInstance(m_selSsgId, m_selId);
                advCamControlInstance.DisableCameraSettingsUI();
            }

            if (Panorama.HasInstance() == true)
            {
                Panorama panoInstance = Panorama.GetInstance(m_selSsgId, m_selId);
                panoInstance.UpdatePanoramaUI(m_selSsgId, m_selId);
            }

            if (m_configMngr.ObservableCameraCollection.Count > 0)
            {
                controlButtonStartRecordingAll.IsEnabled = false;
            }

            // The joystick is set up last. WindowInteropHelper returns a zero handle until the
            // window has been shown, and JoystickManager is a shared instance whose callbacks now
            // point at this window.
            InitializeJoystickManager();
        }

        //---------------------------------------------------------------------
        // FUNCTION: InitializeJoystickManager
        //  This function will initialize the joystick manager object
        //
        // PARAMETERS: N/A
        // RETURN: N/A
        //---------------------------------------------------------------------
        public void InitializeJoystickManager()
        {
            // Joystick failures are ignored so the viewer still starts without a joystick or its
            // driver.
            try
            {
                IntPtr windowHandle = new WindowInteropHelper(this).Handle;
                m_joystickMngr = JoystickManager.GetInstance(windowHandle);
                m_joystickMngr.JoystickCallback = new JoystickManager.JoystickStatusCallback(JoystickCallback);
                m_joystickMngr.JoystickErrorCallback = new JoystickManager.JoystickErrorStatusCallback(JoystickErrorCallback);

                this.m_prevXAxis = 0;
                this.m_prevYAxis = 0;
                this.m_prevZAxis = 0;
                this.m_prevStateButton = false;
            }
            catch
            {
            }
        }

        //---------------------------------------------------------------------
        // FUNCTION: InitializeLayoutGridRelatedItems
        //      This will assign grid type to the grid items.
        //
        // PARAMETERS:
        //      N/A
        //
        // RETURN:
        //      N/A
        //--------------------------------------------------------------------- 
        private void InitializeLayoutGridRelatedItems()
        {
            // The Tag on each grid menu item holds the grid type its click handler applies; the
            // menu bar and toolbar entries carry the same values.
            MenuItemNoneMenubarInViewerMainWindow.Tag = CMN.GridType.GridType_None;
            MenuItemAlignmentMenubarInViewerMainWindow.Tag = CMN.GridType.GridType_Alignment;
            MenuItemSmallMenubarInViewerMainWindow.Tag = CMN.GridType.GRID_SMALL;
            MenuItemMediumMenubarInViewerMainWindow.Tag = CMN.GridType.GRID_MEDIUM;
            MenuItemLargeMenubarInViewerMainWindow.Tag = CMN.GridType.GRID_LARGE;
            MenuItemSmall16x9MenubarInViewerMainWindow.Tag = CMN.GridType.GRID_16X9_SMALL;
            MenuItemMedium16x9MenubarInViewerMainWindow.Tag = CMN.GridType.GRID_16X9_MEDIUM;
            MenuItemLarge16x9MenubarInViewerMainWindow.Tag = CMN.GridType.GRID_16X9_LARGE;
            MenuItemCustomMenubarInViewerMainWindow.Tag = CMN.GridType.Custom;

            MenuItemNoneToolbarInViewerMainWindow.Tag = CMN.GridType.GridType_None;
            MenuItemAlignmentToolbarInViewerMainWindow.Tag = CMN.GridType.GridType_Alignment;
            MenuItemSmallToolbarInViewerMainWindow.Tag = CMN.GridType.GRID_SMALL;
            MenuItemMediumToolbarInViewerMainWindow.Tag = CMN.GridType.GRID_MEDIUM;
            MenuItemLargeToolbarInViewerMainWindow.Tag = CMN.GridType.GRID_LARGE;
            MenuItemSmall16x9ToolbarInViewerMainWindow.Tag = CMN.GridType.GRID_16X9_SMALL;
            MenuItemMedium16x9ToolbarInViewerMainWindow.Tag = CMN.GridType.GRID_16X9_MEDIUM;
            MenuItemLarge16x9ToolbarInViewerMainWindow.Tag = CMN.GridType.GRID_16X9_LARGE;
            MenuItemCustomToolbarInViewerMainWindow.Tag = CMN.GridType.Custom;
        }

        //---------------------------------------------------------------------
        // FUNCTION: JoystickCallback
        //      Callback called by JoystickManager upon thrown events by joystick.
        //
        //  PARAMETERS:
        //      xAxis: The x-axis value of the joystick
        //      yAxis: The y-axis value of the joystick
        //      zAxis: The z-axis value of the joystick
        //      buttonCollection: Reference to the button collection of the joystick
        //
        // RETURN: N/A
        //---------------------------------------------------------------------
        private void JoystickCallback(int xAxis, int yAxis, int zAxis, Collection<int> buttonCollection)
        {
            bool isButtonPressed = IsAButtonPressed(buttonCollection);
            // Values within ±10 are a dead zone. An event is forwarded while any axis or button is
            // active, and once more when everything returns to rest, so the camera gets the stop
            // command. For example x=30 then x=0 sends both; x=5 after x=0 sends nothing.
            if ((xAxis > 10 || xAxis < -10 || yAxis > 10 || yAxis < -10 ||
                zAxis > 10 || zAxis < -10 || isButtonPressed ||
                m_prevXAxis > 10 || m_prevXAxis < -10 || m_prevYAxis > 10 || m_prevYAxis < -10 ||
                m_prevZAxis > 10 || m_prevZAxis < -10 || m_prevStateButton == true))
            {
                this.m_prevXAxis = xAxis;
                this.m_prevYAxis = yAxis;
                this.m_prevZAxis = zAxis;
                this.m_prevStateButton = isButtonPressed;

                // The joystick thread must not touch the UI, so processing is queued on the
                // window's dispatcher.
                Dispatcher.BeginInvoke(new JoystickStatusCallback(UpdateJoystickStatus), xAxis, yAxis, zAxis, buttonCollection);
            }
        } 

        //---------------------------------------------------------------------
        // FUNCTION: IsAButtonPressed
        //      Checks if at least a button of the joystick is being pressed.
        //
        //  PARAMETERS:
        //      buttonCollection: Reference to the button collection of the joystick
        //
        // RETURN:
        //      bool: True if at least a button is pressed; false if not
        //---------------------------------------------------------------------
        private bool IsAButtonPressed(Collection<int> buttonCollection)
        {
            foreach (int button in buttonCollection)
            {
                // A nonzero entry means that button is pressed. An empty collection counts as no
                // button pressed.
                if (button != 0)
                    return true;
            }

            return false;
        }

        //---------------------------------------------------------------------
        // FUNCTION: JoystickErrorCallback
        //      Callback function called by JoystickManager upon error while
        //      sending joystick event to SS at the Viewer.
        //
        //  PARAMETERS: N/A
        //
        // RETURN: N/A
        //---------------------------------------------------------------------
        private void JoystickErrorCallback()
        {
            // Errors come from the joystick thread, so PTZ cancellation is marshalled to the UI
            // thread.
            Dispatcher.BeginInvoke(new JoystickErrorStatusCallback(UpdateJoystickErrorStatus));
        }

        //---------------------------------------------------------------------
        // FUNCTION: UpdateJoystickStatus
        //      Called when joystick event was received by the JoystickManager.
        //      Updates the joystick status.
        //
        //  PARAMETERS:
        //      xAxis: The x-axis value of the joystick
        //      yAxis: The y-axis value of the joystick
        //      zAxis: The z-axis value of the joystick
        //      buttonCollection: Reference to the button collection of the joystick
        //
        // RETURN: N/A
        //---------------------------------------------------------------------
        private void UpdateJoystickStatus(int xAxis, int yAxis, int zAxis, Collection<int> buttonCollection)
        {
            // The manager may have been disposed between queueing and running this call.
            if (m_joystickMngr != null)
            {
            // The lock keeps the joystick thread from changing the button collection while it is
            // being processed.
            lock (m_joystickMngr.ButtonCollectionLock)
            {
                    ProcessJoystickInputState(xAxis, yAxis, zAxis, buttonCollection);
                }
            }
        }
        
        //---------------------------------------------------------------------
        // FUNCTION: UpdateJoystickErrorStatus
        //      Called when the JoystickManager encountered an error while sending
        //      joystick event to the SS.
        //
        //  PARAMETERS: N/A
        //
        // RETURN: N/A
        //---------------------------------------------------------------------
        private void UpdateJoystickErrorStatus()
        {
            // After a send error PTZ control of the selected view is released, so the camera is
            // not left under joystick control.
            ViewerUIUtilities.CancelPTZControlOfSelectedVW(this);
        }     
    }
}
