using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Documents;
using System.Windows.Input;
using CMN = ViewerComm.CMN;
using System.Timers;
using System.Windows.Threading;

namespace Viewer
{
    /// <summary>
    /// Implements the  main video window framework element.
    /// </summary>
    public sealed partial class VideoWindowFrameworkElement : FrameworkElement, IDisposable, IPluginController, VVM.IAVSynchronizable
    {
        #region private const fields
        // Decrement value for the fading effect
        private const double FadeDecrement = 0.05;
        private const double FlashDecrement = 0.5;
        // The margin from the left edge of a video window to the right edge of view mode icon
        private const double ViewModeIconLeftMargin = 5.0;
        // Interval value for the time out of the fading effect
        private const int FadeDecrementInterval = 100;
        // Flashing length to notify the user of something
        private const int FlashDuration = 500;
        // Flashing length to notify the user of something
        private const int FlashStaticDuration = 60;
        // Number of camera requests 
        private const int StandbyBeforeFadeCount = 20;
        // Idle time before fading
        private const int StandbyBeforeFade = 2000;
        private const int StartPluginPosition = 6;
        private const int StartAddedPluginPosition = 5;
        private const string Decoded = "DECODED";
        private const string Descendant = "descendant::";
        private const string Off = "off";
        private const string Selected = "selected";
        private const string Setting = "Setting";
        /// <summary>
        /// These are display times in milliseconds.
        /// </summary>
        private const int VFChangeTime = 3000;
        private const int VWDisplayMsgTime = 3000;
        /// <summary>
        /// This is the interval in milliseconds between pan-tilt speed commands while dragging or
        /// using the joystick.
        /// </summary>
        private const int PanTiltSpeedCommandTimerInterval = 400;
        /// <summary>
        /// Each FPS log line is a timestamp, a tab, and the value with three decimals.
        /// </summary>
        private const string LineFormatFPSLog = "{0}\t{1:f3}";
        private const string DateTimeFormatFPSLog = "yyyy/MM/dd HH:mm:ss.fff";
        /// <summary>
        /// The placeholder is filled per camera or window, so each gets its own log file.
        /// </summary>
        private const string LiveFPSLogFileName = "LiveFPSLog_{0}.txt";
        private const string LiveFPSExceptionLogMsg = "The log file for frame rate measurement in the live mode is not opened or created: {0}";

        // TicksDivisor: the number to divide with during conversion between seconds and ticks
        private const int TicksDivisor = 10000000;
        private const int ImageWidth320 = 320;
        private const int ImageHeight240 = 240;
        private const int ImageHeight180 = 180;
        private const string DescriptorHeightXmlTag = "<Height>";
        private const string DescriptorHeightXmlTagEnd = "</Height>";
        private const string DescriptorWidthXmlTag = "<Width>";
        private const string DescriptorWidthXmlTagEnd = "</Width>";
        private const int BitmapUseThreshold = 1800;
        private const string __MODULE_NAME__ = "VR Main";
        #endregion

        #region private fields
        /// <summary>
        /// The font to be used to display the texts.
        /// </summary>
        private System.Windows.Media.FontFamily m_jpFontFamily;
        private System.Timers.Timer m_syncAVTimer;
        private double m_syncSpeed;
        private ShowManualRecordingMessageDelegate m_showMessageDelegate;
        private ForwardImageDelegate m_forwardImageDelegate;
        private VVM.VVM_CameraCallback m_callback;
        private VVM.OnDisplayMessageToVWCallback m_displayMessageToVWCallback;
        private RemoveSelfDelegate m_removeselfCallback;
        private EnableVFSubmenuOption m_enableVFSubmenuOption;
        private bool m_autoAdjust;
        // Flag indicating whether the camera previously sent the client database is disconnected  or not
        private bool m_isDisconnectedFromSsg;
        private bool m_isSsUpdateCbRegistered = false;
        private int m_videoWndId = -1;
        private int m_viewerPTZId = -1;
        private String m_camId;
        // id of main window
        private String m_mainWindowId;
        // true: user has get-control, access-log-view of this camera
        private bool m_hasPlaybackVideoPermission;
        // true while receiving images
        private bool m_receiveFrames;
        private bool m_pauseNow;
        private double m_framerate;
        private VVM.VWResolutionType m_resolution;
        // Server group id that this camera belongs to
        private String m_ssgId;
        // the duration for the message to appear
        private int m_timeOut;
        // current datetime used when saving time for pause mode
        private DateTime m_curDateTime;
        // the duration for the message to appear
        private int m_duration;
        // Message display text
        private String m_message;
        private String m_manualRecordingDurationString;
        // Elapsed event timer handler
        private CMN.ViewerTimer m_timer;
        // Message elapsed event timer handler
        private CMN.ViewerTimer m_timerMsgDisplay;
        private CMN.ViewerTimer m_changeVideoFormatTimer;
        private CMN.ViewerTimer m_changeH264FormatTimer;
        private CMN.ViewerTimer m_changeH264_2FormatTimer;
        private CMN.ViewerTimer m_checkVideoDecodedTimer;
        private CMN.ViewerTimer m_panTiltSpeedCmdTimerDragToMove;
        private CMN.ViewerTimer m_panTiltSpeedCmdTimerJoystick;
        private bool m_shouldSendPTSpeedCmdJoy;
        private bool m_shouldSendPTSpeedCmdDrag;
        private string m_panTiltSpeedCommand;
        private string m_panSpeedValue;
        private string m_tiltSpeedValue;
        private string m_oldPanSpeedValue;
        private string m_oldTiltSpeedValue;
        private string m_direction;
        // Handle for the plugin manager. 
        private VPM.VPM_ViewerPluginMngr m_viewerPluginMngr;
        private bool m_isDataConnectionRecoveryNotified;
        private VLM.VLM_ViewerLogger m_liveImageLogger;
        private bool m_hasLiveFrameException;
        private VCM.VCM_ConfigMngr m_configMngr;
        private VVM.VVM_VideoMngr m_videoMngr;
        private CSM.CSM_CameraSettingsMngr m_camSettingsMngr;
        private CMN.CMN_ViewerSettingsDataProvider m_viewerSettingsDP;
        private bool m_isVideoWindow;
        private bool m_isOldCameraSeries;
        private bool m_isLive;
        private bool m_shouldLoadVW;
        private bool m_isViewerPTZ;
        private bool m_isDigitalPTZ;
        private bool m_isManualRecording;
        private bool m_isPlaying;
        private bool m_isReadyToProcess;
        private bool m_isSelected;
        private bool m_isFirstSelected;
        private bool m_isSetMessageTimer;
        private bool m_isUseLargeFonts;
        private bool m_shouldNotBeDrawn;
        private bool m_startLiveVideo;
        private VVM.State m_cameraState;
        private bool m_isDisposed;
        // the resource handle to the hand cursor
        private Cursor m_handCursor;
        // A list of visuals, so hit testing does not have to be done.
        private List<Visual> m_visualList;
        // The drawing visual for this video window framework element's background.
        private DrawingVisual m_visBackground;
        // The drawing visual for this video window framework element's border.
        private DrawingVisual m_visBorder;
        // The drawing visual for this video window framework element's camera name.
        private DrawingVisual m_visCameraName;
        // The drawing visual for event indicator
        private DrawingVisual m_visEventIndicator;
        // The drawing visual for this video window framework element's manual recording message string.
        private DrawingVisual m_visManualRecordingMessage;
        // The drawing visual for this video window framework element's manual recording message string shadow.
        private DrawingVisual m_visManualRecordingMessageShadow;
        private DrawingVisual m_visMenuIcon;
        // The drawing visual for this video window framework element's message string.
        private DrawingVisual m_visMessage;
        // The drawing visual for this video window framework element's message string shadow.
        private DrawingVisual m_visMessageShadow;
        private DrawingVisual m_visPlaybackIcon;
        // The drawing visual for the text 'Playback' shown over the image
        private DrawingVisual m_visPlaybackText;
        // The drawing visual for this video window title bar.
        private DrawingVisual m_visTitlebar;
        // The drawing visual for this video window framework element's video image.
        private DrawingVisual m_visVideo;
        // The drawing visual for this video window framework element's blank video image before the video image is shown.
        private DrawingVisual m_visBlankVideoImage;
        // the drawing visual for the view mode and its icon
        private DrawingVisual m_visViewMode;
        private DrawingVisual m_visViewModeIcon;
        // Texts for this video window title bar
        private FormattedText m_textCamName;
        private FormattedText m_textLiveMode;
        private FormattedText m_textManualRecording;
        private FormattedText m_textVideoDisplayMessage;
        // Bitmap image source for this video window
        private BitmapSource m_imgSource;
        private Point m_prevGridPoint;
        private Point m_prevVWPoint;
        private Rect m_rect;
        private static double m_imageWidth;
        private static double m_imageHeight;
        private double m_cameraNameOffset;
        private double m_menuIconHeight;
        private double m_menuIconWidth;
        private double m_messageTextHeight;
        private double m_titlebarHeight;
        private double m_titlebarTextHeight;
        private double m_viewModeIconHeight;
        private double m_viewModeIconOffset;
        private double m_viewModeIconWidth;
        private int m_drawInvoked;
        private int m_messagePointX;
        private int m_messagePointY;
        private int m_messageShadowPointX;
        private int m_messageShadowPointY;
        // Offset for resizeable controls in this video window.
        private int m_resizeOffset;
        // Divisor number corresponding to the current zoom ratio
        private int m_zoomDivisor;
        // Multiplier number corresponding to the current zoom ratio
        private int m_zoomMultiplier;
        // Offset number to move the image for zooming
        private int m_zoomOffset;
        private bool m_needUpdateZoomMarker;
        private XmlDocument m_cameraSettingsNode;
        private bool m_flashEventIndicatorOnPlayback;
        private int m_frameCount;
        private byte[] m_imageBuffer;
        private WriteableBitmap m_writeBmp;
        // whether need to update bitmap resource
        private bool m_shouldReinstantiateBitmap;
        private bool m_isBlankVideoDisplay;
        private bool m_isMessageVisible;
        private bool m_isManualRecordingMsgVisible;
        private bool m_isTitleBarVisible;
        private int m_avSyncGap;				// signifies the desired A-V sync value
        private int m_avSyncInterval;		// signifies the timer interval for A-V
        private int m_lastTimeUpdate;      // last timer's value 

        private ApplyPluginsDelegate m_applyPluginsCaller;
        private VVM.PlaybackRate m_playbackRate;
        private Collection<VVM.PresetInfo> m_presetList;
        
        private bool m_isPrevFrame;
        private bool m_isNextFrame;
        // A client id for the video window
        private String m_clientId;

        // Context Menu Handlers
        private RoutedEventHandler m_primaryContextMenuHandler;
        private RoutedEventHandler m_secondaryContextMenuHandler;
        
        private DateTime m_pauseTime;
        private DateTime m_formattedDateTime;
        private double m_eventIndicatorDuration;
        private int m_eventStaticIndicatorDuration;
        private CMN.ViewerTimer m_changeDigitalPTZVideoFormatTimer;
        private int m_fadeCount;
        private CMN.ViewerTimer m_timerEventIndicator;
        private CMN.ViewerTimer m_zoomTimer;
        private int m_lastPluginIndex;
        private int m_lastBuiltInPluginIndex;
        private int m_numOfPluginsEnabled;
        private Dictionary<int, XmlNode> m_PluginSettings;
        private Dictionary<int, VPM.VPM_PluginExecuteToken> m_pluginTokens;
        private int m_displaySizeIndex;
        private FullScreenVideoWindow m_wndFullScreen;
        private int m_formatIndex;
        private int m_receiveSizeIndex;
        private EVT.EventPriority m_curFlashEventPriority;
        private bool m_fadeFlag;
        private bool m_isContextMenuOpened;
        private bool m_isFirstImage;
        private bool m_shouldUseLayoutCamSettings;
        private bool m_isContextMenuPresetAvailable;
        private bool m_isContextMenuLoaded;
        // New flag for shutting down the worker thread from the camera callback cleanly instead
        // of calling thread.Interrupt().
        private bool m_stopping;
        private bool m_lastFrameIsMpeg4;
        private bool m_lastFrameIsH264;
        private VVM.ResumeStreamInfo m_resumeStreamInfo;
        private bool m_isMouseDown;
        private bool m_isStartPlaybackSet;
        private ArrowDirection m_prevArrowDirection;
        private bool m_isKeyUp;
        private Point m_startDragToMovePoint;
        private Point m_startAreaZoomPoint;
        private double m_areaZoomThreshold;
        private DrawingVisual m_visIcons;
        private DrawingVisual m_visDragToMoveArrow;
        private DrawingVisual m_visAreaZoomRect;
        private DrawingVisual m_visAreaZoomImg;
        private Rect m_rectAreaZoom;
        private bool m_isAreaZoomIn;
        private bool m_isPTControlCenter;
        private bool m_isAreaZoom;
        private bool m_isDragToMove;
        private bool m_PTZMovingStateValue;
        private int m_prevCurrXArrowLenPercentage;
        private int m_prevCurrYArrowLenPercentage;
        private PTSpeedType m_previousPTSpeedDragToMove;
        private PTSpeedType m_previousPTSpeedJoystick;
        private FormattedText m_textPlaybackMode;
        private FormattedText m_textPlaybackModeShort;
        private MenuItem m_menuItemHasIcon;
        private UI.UiControlSizePosition m_zoomboxProperties;
        private UI.UiControlSizePosition m_imageToScale;
        private UI.RelativeBlackBarDimension m_relativeBBDimension;
        private double m_vwInvAspectRatio;
        private double m_lastImageInvAspectRatio;
        private int m_prevImageWidth;
        private int m_prevImageHeight;
        private double m_vwRelativeBlackBarDimension;
        private double m_vwRelativeImageDimension;
        private bool m_shouldCropImage;
        private bool m_isEventIndicatorVisible;
        private string m_prevZoomSpeedValue;
        #endregion

        #region constructor
        /// <summary>
        /// Instantiates a new instance of the VideoWindowFrameworkElement class.
        /// </summary>
        /// <param name="ssgId">The server group id which the camera belongs to.</param>
        /// <param name="camId">The camera id of this video window framework element.</param>
        /// <param name="width">The desired width of this framework element.</param>
        /// <param name="height">The desired height of this framework element.</param>
        /// <param name="isVideoWindow">true if VideoWindow.</param>
        /// <param name="isViewerPTZ">true if VF is ifxed by PTZ function.</param>
        /// <param name="isDigitalPTZ">true if it is digital PTZ.</param>
        public VideoWindowFrameworkElement(String ssgId, String camId, double width, double height,
                                           bool isVideoWindow, bool isViewerPTZ, bool isDigitalPTZ)
        {
            m_videoMngr = VVM.VVM_VideoMngr.GetInstance();
            // The camera's current PTZ direction is reset to "stop" before this window uses it.
            m_videoMngr.SetCurrentPTZDirection(ssgId, camId, "stop");
            m_camSettingsMngr = CSM.CSM_CameraSettingsMngr.GetInstance();
            m_receiveFrames = true;

            m_viewerPluginMngr = VPM.VPM_ViewerPluginMngr.GetInstance();
            m_hasPlaybackVideoPermission = VCM.VCM_ConfigMngr.GetInstance().
                HasPermissionForCamera(ssgId, camId,
                                       VCM.VCM_PermissionType.PlaybackVideo);
            m_isVideoWindow = isVideoWindow;
            m_isViewerPTZ = isViewerPTZ;
            m_isDigitalPTZ = isDigitalPTZ;

            // Initialize the video window with default settings
            InitializeVideoWindow(ssgId, camId, width, height);

            // A new window always starts in live mode and marked for loading.
            m_isLive = true;
            m_shouldLoadVW = true;

            // The A-V sync speed starts at normal speed, 1.0.
            m_syncSpeed = 1.0;
            m_needUpdateZoomMarker = false;
            m_relativeBBDimension = new UI.RelativeBlackBarDimension();
            // Height over width, rounded to five places. A 320x240 window gives 0.75. Other code
            // reads this value, so keep the rounding if it changes.
            m_vwInvAspectRatio = Math.Round( height/width, 5 );
            double areaZoomImgWidth = ((Image)Application.Current.FindResource( "ImageZoomInIconInAreaZoom" )).Source.Width;
            double areaZoomImgHeight = ((Image)Application.Current.FindResource("ImageZoomInIconInAreaZoom")).Source.Height;
            // The icon sizes are rounded before dividing, so small fractional resource sizes do
            // not skew the ratio.
            double iconRatio =  Math.Round(areaZoomImgHeight)/ Math.Round(areaZoomImgWidth);
            // The drag distance needed before an area zoom counts is the icon width plus a 6-unit
            // margin. The next line scales it by the icon's height-to-width ratio divided by the
            // window's inverse aspect ratio. Example: a 24x24 icon in a 320x240 window gives (6 +
            // 24) * (1 / 0.75) = 40.
            m_areaZoomThreshold = 6.0 + areaZoomImgWidth;
            m_areaZoomThreshold *= iconRatio / m_vwInvAspectRatio;
            // The zoom box starts at its default position. This must happen after
            // m_vwInvAspectRatio is set above.
            SetZoomBoxPropertiesToDefault( false );
            // Only a full video window gets a title bar drawn.
            if (isVideoWindow) DrawTitlebar();
            InitializeManualRecordingMode();
            DrawBackground();
            DrawBorderUnselected();
            // A blank image is drawn so the window is not empty before the first frame arrives.
            DrawBlankVideoImage();

            // if title bars are set to be invisible
            if (((MainWindow)ViewerUIUtilities.GetCurMainWindow()).
                    controlMenuItemVideoWindowTitleBars.IsChecked == false || !isVideoWindow)
            {
                HideTitlebar();
            }

            InitializeVideoWindowEventHandlers();
        }
        #endregion
        #region Dispose
        /// <summary>
        /// This code added to correctly implement the disposable pattern.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // The flag is set before any cleanup. A second Dispose call then does nothing, and
            // nothing is disposed twice.
            if (!m_isDisposed)
            {
                m_isDisposed = true;

                if (disposing)
                {
                    // Dispose managed resources.
                    if (m_timer != null)
                    {
                        // Each handler is detached before its timer is disposed, so an elapse
                        // already queued cannot call back into a half-disposed window.
                        m_timer.RemoveElapsedEventHandler(OnDurationElapsed);
                        m_timer.Dispose();
                        m_timer = null;
                    }
                    if (m_timerMsgDisplay != null)
                    {
                        m_timerMsgDisplay.Dispose();
                        m_timerMsgDisplay = null;
                    }

                    if (m_callback != null)
                    {
                        m_callback.Dispose();
                        m_callback = null;
                    }

                    if (m_handCursor != null)
                    {
                        m_handCursor.Dispose();
                        m_handCursor = null;
                    }


                    if (m_syncAVTimer != null)
                    {
                        m_syncAVTimer.Dispose();
                        m_syncAVTimer = null;
                    }

                    if (m_changeVideoFormatTimer != null)
                    {
                        m_changeVideoFormatTimer.Dispose();
                        m_changeVideoFormatTimer = null;
                    }
                    if (m_changeH264_2FormatTimer != null)
                    {
                        m_changeH264_2FormatTimer.Dispose();
                        m_changeH264_2FormatTimer = null;
                    }
                    if (m_changeH264FormatTimer != null)
                    {
                        m_changeH264FormatTimer.Dispose();
                        m_changeH264FormatTimer = null;
                    }
                    // The logger is released whenever it was created, even if FPS logging was
                    // turned off afterwards.
                    if (null != m_liveImageLogger)
                    {
                        m_liveImageLogger.Dispose();
                        m_liveImageLogger = null;
                    }

                    if (m_checkVideoDecodedTimer != null)
                    {
                        m_checkVideoDecodedTimer.RemoveElapsedEventHandler(OnCheckVideoDecodedTimerElapsed);
                        m_checkVideoDecodedTimer.Dispose();
                        m_checkVideoDecodedTimer = null;
                    }

                    if (m_timerEventIndicator != null)
                    {
                        m_timerEventIndicator.RemoveElapsedEventHandler(OnEventIndicatorTimeout);
                        m_timerEventIndicator.Dispose();
                        m_timerEventIndicator = null;
                    }

                    if (m_zoomTimer != null)
                    {
                        m_zoomTimer.RemoveElapsedEventHandler(OnTimerElapsed);
                        m_zoomTimer.Dispose();
                        m_zoomTimer = null;
                    }

                    if (m_changeDigitalPTZVideoFormatTimer != null)
                    {
                        m_changeDigitalPTZVideoFormatTimer.Dispose();
                        m_changeDigitalPTZVideoFormatTimer = null;
                    }

                    if (m_panTiltSpeedCmdTimerDragToMove != null)
                    {
                        m_panTiltSpeedCmdTimerDragToMove.RemoveElapsedEventHandler(OnPTSpeedJoystickAndDragToMoveTimerElapsed);
                        m_panTiltSpeedCmdTimerDragToMove.Dispose();
                        m_panTiltSpeedCmdTimerDragToMove = null;
                    }

                    if (m_panTiltSpeedCmdTimerJoystick != null)
                    {
                        m_panTiltSpeedCmdTimerJoystick.RemoveElapsedEventHandler(OnPTSpeedJoystickAndDragToMoveTimerElapsed);
                        m_panTiltSpeedCmdTimerJoystick.Dispose();
                        m_panTiltSpeedCmdTimerJoystick = null;
                    }
                    
                    // Event handlers are removed last, after every timer has been stopped.
                    RemoveVideoWindowEventHandlers();
                }
            }
        }
        public void Dispose()
        {
            Dispose(true);
            // This stops the finalizer from running for an object that has already been cleaned
            // up.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Initialization methods

        /// <summary>
        /// Initialize this instance for properties and member variables
        /// </summary>
        /// <param name="ssgId">An id of a camera's server group</param>
        /// <param name="camId">An camera id</param>
        /// <param name="width">Width of this video window</param>
        /// <param name="height">Height of this video window</param>
        private void InitializeVideoWindow(String ssgId, String camId, double width, double height)
        {
            InitializeComponent();
            Width = width;
            Height = height;
            m_ssgId = ssgId;
            m_camId = camId;
            // The window's current Cursor is stored here. Dispose later releases this same object.
            m_handCursor = Cursor;
            m_rect = new Rect(0, 0, width, height);
            m_curFlashEventPriority = EVT.EventPriority.Invalid;
            // These resources are cast straight to int. A resource of any other type throws here.
            m_messageTextHeight = (int)FindResource("MessageTextHeight");
            m_messagePointX = (int)FindResource("MessagePointX");
            m_messagePointY = (int)FindResource("MessagePointY");
            m_messageShadowPointX = (int)FindResource("MessageShadowPointX");
            m_messageShadowPointY = (int)FindResource("MessageShadowPointY");

            // The zoom math depends on these three resource values, which replace fixed numbers.
            m_zoomMultiplier = (int)FindResource("ZoomMultiplier");
            m_zoomOffset = (int)FindResource("ZoomOffset");
            m_zoomDivisor = (int)FindResource("ZoomDivisor");

            // Settings must load before the UI components. They set m_titlebarTextHeight, which is
            // used as the font size for the camera name and live-mode texts.
            InitializeViewerSettingsData();
            InitializeVideoWindowVisual();
            InitializeVideoForVR();
            InitializeVideoWindowPlugins(); // needs to be initialized before UIUpdate     
            InitializeVideoWindowUiComponents();

            m_resolution = VVM.VWResolutionType.VWResolution320;
            m_isPlaying = false;
            m_isSetMessageTimer = true;
            m_isReadyToProcess = true;
            m_playbackRate = VVM.PlaybackRate.Normal;
            m_displaySizeIndex = 1;
            // The receive size starts at the index of the default menu item, not at a fixed
            // number.
            m_receiveSizeIndex = LayoutUtilities.GetMenuItemIndex(controlMenuItemDefault);
            m_formatIndex = 0;            
            // This needs m_ssgId and m_camId, which are assigned earlier in this method.
            m_isOldCameraSeries = m_videoMngr.IsOldCameraSeries(m_ssgId, m_camId);
        }

        private void InitializeVideoWindowUiComponents()
        {
            m_configMngr = VCM.VCM_ConfigMngr.GetInstance();
            
            String camName = m_configMngr.GetCameraName(m_ssgId, m_camId);
            // The culture name comes from an application resource, so the texts follow the UI
            // language rather than the OS culture.
            string cultureInfo = (string)Application.Current.FindResource("CultureInfo");
            CultureInfo ci = CultureInfo.GetCultureInfo(cultureInfo);
            m_textCamName = new FormattedText(camName, ci,
                                              FlowDirection.LeftToRight,
                                              new Typeface(Application.Current.MainWindow.FontFamily,
                                                           FontStyles.Normal,
                                                           FontWeights.Bold,
                                                           FontStretches.Normal),
                                              m_titlebarTextHeight,
                                              (Brush)Application.Current.FindResource("LightGreyText"));
            // The camera name is kept to one line and trimmed with an ellipsis, so a long name
            // cannot push into the view mode text.
            m_textCamName.Trimming = TextTrimming.CharacterEllipsis;
            m_textCamName.MaxLineCount = 1;
            // This is a font fallback list. Meiryo is tried first, then Yu Gothic UI.
            m_textCamName.SetFontFamily(new FontFamily("meiryo, Yu Gothic UI"));
            // With right-to-left flow the text extends leftward from its draw origin, which lets
            // it be anchored to the title bar's right side.
            m_textLiveMode = new FormattedText((String)Application.Current.FindResource("VWLiveViewMode"),
                                               ci,
                                               FlowDirection.RightToLeft,
                                               new Typeface(Application.Current.MainWindow.FontFamily.Source),
                                               m_titlebarTextHeight,
                                               (Brush)Application.Current.FindResource("LightGreyText")); 
        }

        /// <summary>
        /// Constructs the viewer settings data to display and maintain client states
        /// </summary>
        private void InitializeViewerSettingsData()
        {
            // Viewer settings data
            m_viewerSettingsDP = CMN.CMN_ViewerSettingsDataProvider.GetInstance();
            Collection<CMN.keyWords> keyCol = new Collection<CMN.keyWords>();
            string strAutoAdjust = m_viewerSettingsDP.GetIndividualSetting(CMN.keyWords.CONFIG_AUTO_ADJUST_FRAMERATE_RESOLUTION);
            // If the setting is missing or not an integer, TryParse leaves m_timeOut at 0.
            Int32.TryParse(m_viewerSettingsDP.GetIndividualSetting(CMN.keyWords.Duration), out m_timeOut);

            // The frame rate interval is parsed with invariant culture, so a dot decimal separator
            // works whatever the user's locale. On failure it stays 0.
            Double.TryParse(m_viewerSettingsDP.GetIndividualSetting(CMN.keyWords.CONFIG_VIDEO_FRAMERATE), NumberStyles.Number, NumberFormatInfo.InvariantInfo, out m_framerate);
           
            String valUseLargeFonts = m_viewerSettingsDP.GetIndividualSetting(CMN.keyWords.CONFIG_USE_LARGE_FONTS);
            // A missing or invalid value leaves these flags false.
            Boolean.TryParse(valUseLargeFonts, out m_isUseLargeFonts);
            Boolean.TryParse(strAutoAdjust, out m_autoAdjust);

            string strEventIndicatorFlash = m_viewerSettingsDP.GetIndividualSetting(CMN.keyWords.CONFIG_FLASHEVENT_INDICATOR);
            Boolean.TryParse(strEventIndicatorFlash, out m_flashEventIndicatorOnPlayback);

            // This must run after m_isUseLargeFonts is parsed, because the title bar sizes depend
            // on it.
            SetTitlebarSizeInfo(m_isUseLargeFonts);

            keyCol.Add(CMN.keyWords.CONFIG_VIDEO_FRAMERATE);
            keyCol.Add(CMN.keyWords.CONFIG_FLASHEVENT_INDICATOR);
            // Only changes to display frame rate and event indicator flashing are pushed back
            // through the callback. The other settings are read once, here.
            m_viewerSettingsDP.RegisterClient(keyCol, ViewerSettingsNotifCallback);            
        }	
        
        ///<summary>
        ///Initialize the video window graphic visual
        ///</summary>
        private void InitializeVideoWindowVisual()
        {

            // Every overlay starts visible. The Hide methods clear these flags later.
            m_isBlankVideoDisplay=true;
            m_isMessageVisible = true;
            m_isManualRecordingMsgVisible = true;
            m_isTitleBarVisible = true;
            m_isEventIndicatorVisible = true;

          // create a list of visual object to be used for hit testing.            
            m_visualList = new List<Visual>();
            
            m_visVideo = new DrawingVisual();
            m_visBlankVideoImage = new DrawingVisual();
            m_visBorder = new DrawingVisual();
            m_visTitlebar = new DrawingVisual();
            m_visBackground = new DrawingVisual();
            m_visEventIndicator = new DrawingVisual();
            // In viewer PTZ windows the four message visuals are never created and stay null. Any
            // code that draws messages must allow for that.
            if(!m_isViewerPTZ)
            {
                m_visMessage = new DrawingVisual();
                m_visMessageShadow = new DrawingVisual();
                m_visManualRecordingMessage = new DrawingVisual();
                m_visManualRecordingMessageShadow = new DrawingVisual();
            }
            m_visPlaybackIcon = new DrawingVisual();
            m_visPlaybackText = new DrawingVisual();
            // The order of this list is the drawing order, back to front: background, video, blank
            // image, title bar, indicators, messages, and border on top. It must stay identical to
            // the AddVisual sequence below.
            m_visualList.Add(m_visBackground);
			m_visualList.Add(m_visVideo);
            m_visualList.Add(m_visBlankVideoImage);
            m_visualList.Add(m_visTitlebar);
            m_visualList.Add(m_visEventIndicator);
            m_visualList.Add(m_visPlaybackText);
            m_visualList.Add(m_visPlaybackIcon);
            // This skips the same message visuals that were not created above, so the list never
            // holds null entries.
            if (!m_isViewerPTZ)
            {
                m_visualList.Add(m_visMessageShadow);
                m_visualList.Add(m_visMessage);
                m_visualList.Add(m_visManualRecordingMessageShadow);
                m_visualList.Add(m_visManualRecordingMessage);
            }
            m_visualList.Add(m_visBorder);
			
			m_prevGridPoint = new Point(0, 0);
            m_prevVWPoint = new Point(0, 0);

			// Title Bar
            m_visMenuIcon = new DrawingVisual();            
            m_visCameraName = new DrawingVisual();
            m_visViewMode = new DrawingVisual();
            m_visViewModeIcon = new DrawingVisual();
			
			//Add the visual elements to the visual stack
            AddVisual(m_visBackground);
            AddVisual(m_visVideo);
            AddVisual(m_visBlankVideoImage);
            AddVisual(m_visTitlebar);
            AddVisual(m_visEventIndicator);
            AddVisual(m_visPlaybackText);
            AddVisual(m_visPlaybackIcon);
			if(!m_isViewerPTZ)
			{
                AddVisual(m_visMessageShadow);
                AddVisual(m_visMessage);
                AddVisual(m_visManualRecordingMessageShadow);
                AddVisual(m_visManualRecordingMessage);
			}
            AddVisual(m_visBorder);

            // add the title bar's visual elements to its drawing visual object
            m_visTitlebar.Children.Add(m_visMenuIcon);
            m_visTitlebar.Children.Add(m_visCameraName);
            m_visTitlebar.Children.Add(m_visViewMode);
            m_visTitlebar.Children.Add(m_visViewModeIcon);
        }

        /// <summary>
        /// Accessor override of VisualChild
        /// </summary>
        /// <param name="index"></param>
        /// <returns>m_visualList value</returns>
        protected override Visual GetVisualChild(int index)
        {
            // The index is taken straight from m_visualList. That list must hold the same visuals,
            // in the same order, as those passed to AddVisual. Otherwise hit testing and rendering
            // will disagree.
            return m_visualList[index];
        }

        /// <summary>
        /// This is true only when the image is not cropped, the user may operate the window, the
        /// camera is under this client's control, and the hit is not on the title bar or any of its
        /// parts.
        /// </summary>
        private bool CheckVideoWindowSettings(HitTestResult result)
        {
            return( !m_shouldCropImage && m_configMngr.HasPermissionForCamera(m_ssgId, m_camId, VCM.VCM_PermissionType.OPERATE_VIDEO_WINDOW) &&
                result.VisualHit != m_visTitlebar &&  result.VisualHit != m_visCameraName &&
                result.VisualHit != m_visViewMode && result.VisualHit != m_visViewModeIcon && result.VisualHit != m_visMenuIcon &&
                m_videoMngr.HasCameraControl(m_ssgId, m_camId));            
        }
        #endregion
    }
}
