/*
 * Holds the state and start-up of the schedule editor window. The window has two tabs, Normal and
 * Special, and each keeps its own copy of the search filter, collection views, zoom scale and
 * selection fields. All three constructors build the XAML controls first and then call
 * InitializeFunctionalComponents. That method shows a wait cursor and registers callbacks with the
 * shared configuration manager. It then works out each tab's pixel scale from its slider, reads
 * the shared configuration document and sets up the camera data. Finally it makes two deep clones
 * of the document, one kept locally and one handed to the temp schedule cache, wires window events
 * and builds the refresh timers.
 */
using System;
using System.Xml;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CMN = ViewerComm.CMN;

using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Timers;
using System.Windows.Data;
using System.Windows.Threading;


namespace Viewer
{
    /// <summary>
    /// RecordingSchedules allows user to add, edit and delete recording schedules for cameras
    /// </summary>
    public sealed partial class RecordingSchedules : System.Windows.Window, IDisposable
    {
        #region member
        /// <summary>
        /// RecordingScheduleItem that is currently selected
        /// </summary>
        private RecordingScheduleItem m_currentScheduleItem;

        /// <summary>
        /// Xml document that contains Camera elements
        /// </summary>
        private XmlDocument m_doc;

        /// <summary>
        /// Variable holds selected item's category to be displayed on search filter's edit box
        /// </summary>
        private string m_categoryNormal;
        /// <summary>
        /// Special-tab counterpart of m_categoryNormal; it starts empty and is then set to the
        /// header text of the second name/tag/status menu item during initialization.
        /// </summary>
        private string m_categorySpecial;

        /// <summary>
        /// Variable holds selected item's category to be used as search filter
        /// </summary>
        private string m_keyNormal;
        /// <summary>
        /// Special-tab counterpart of m_keyNormal, reset to an empty string during initialization.
        /// </summary>
        private string m_keySpecial;
        private string m_ssgId;

        /// <summary>
        /// Variable is used to check if camera schedule is called directly from camera properties
        /// or not
        /// </summary>
        private bool m_isLoadedFromCamProperties;

        /// <summary>
        /// Variable is used to check if the camera's schedule should not override the continuous
        /// recording properties when the schedule type is not "record"
        /// </summary>
        private bool m_doNotRecordFromSchedType;

        // Boolean to record if RecordingSchedules is closed
        private static bool m_isRecSchedulesClosed;

        private bool m_isAdjustWidth;

        // Boolean to record if schedule item is moved
        private bool m_isSchedItemMoved;

        // Boolean to indicate if date adjustment is needed(e.g. schedule duration will exceed 24 hours)
        private bool m_shouldAdjustSchedDay;

        // The list of cameras with invalid schedule duration
        private Collection<XmlNode> m_invalidDurationCameraList;

        // Holds the value if there's a camera with overlapped multiple schedules
        private bool m_hasMultipleSchedOverlap;

        // Index of camera that needs to be adjusted with invalid schedule duration
        private int m_cameraIdx;

        // Flag to check if schedule item width is adjusted
        private Collection<bool> m_isAdjustWidthList;

        private int m_prevTabSelectedIndex;

        // Holds previously selected schedule items in Normal tab
        private Collection<string> m_selectedItemsNormalTab;

        // Holds previously selected date ranges in Special tab
        private Collection<string> m_selectedItemsSpecialTab;

        /// <summary>
        /// These three are filled only by the constructor that takes a server group id, camera id
        /// and host; that constructor also sets m_isLoadedFromCamProperties, and the other
        /// constructors leave them null.
        /// </summary>
        private string m_camSsgId;
        private string m_camId;
        private string m_camHost;

        /// <summary>
        /// Each tab has its own view sources for its camera list and schedule list, so each tab's
        /// lists can be filtered separately; m_ssgCollection is the single server-group source.
        /// </summary>
        private CollectionViewSource m_camCollectionNormal;

        private CollectionViewSource m_camCollectionSpecial;

        private CollectionViewSource m_camSchedCollectionNormal;

        private CollectionViewSource m_camSchedCollectionSpecial;

        private CollectionViewSource m_ssgCollection;

        /// <summary>
        /// The DocumentElement of the shared configuration DOM (m_doc), taken during
        /// initialization; it points into the shared document, not into either clone.
        /// </summary>
        private XmlElement m_root;

        // Initializing start up flag
        private bool m_isInitialized;

        // Loaded flag
        private bool m_isLoaded;

        // Filter flags indicating if data filtering occurs
        private bool m_camStatusFilterNormal;
        private bool m_camStatusFilterSpecial;

        // search flag
        private bool m_isSearching;

        // dispatcher timers for search
        private DispatcherTimer m_dispatcherTimerNormal;
        private DispatcherTimer m_dispatcherTimerSpecial;

        // filter handler
        private FilterEventHandler m_filterHandlerNormal;
        private FilterEventHandler m_filterHandlerSpecial;

        // schedule item filter handler
        private FilterEventHandler m_schedFilterHandlerNormal;
        private FilterEventHandler m_schedFilterHandlerSpecial;

        /// <summary>
        /// The per-tab schedule collections and selected-item collections below keep the Normal and
        /// Special data apart.
        /// </summary>
        private Collection<CameraSchedule> m_camSchedListNormal;

        private Collection<CameraSchedule> m_camSchedListSpecial;

        /// <summary>
        /// Created empty during initialization, before the camera data is set up, so selection
        /// validation starts with empty lists rather than null ones.
        /// </summary>
        private Collection<RecordingScheduleItem> m_selectedItemsNormal;

        private Collection<RecordingScheduleItem> m_selectedItemsSpecial;

        private ArrayList m_ssgSpecialList;

        /// <summary>
        /// Assigned a SpecialNameComparer during initialization.
        /// </summary>
        private IComparer m_comparer;

        /// <summary>
        /// Static, so every RecordingSchedules instance shares the same camera and server-group
        /// data providers.
        /// </summary>
        private static XmlDataProvider m_CamXmlDp;
        private static XmlDataProvider m_SsgXmlDp;

        // zooming related member variables for Normal tab
        private double m_NormalPixelsPerHr;
        /// <summary>
        /// Per-second, per-hour and per-day values all derive from the rounded per-minute value:
        /// divide by 60, multiply by 60, and multiply by 1440.
        /// </summary>
        private double m_NormalPixelsPerSec;
        private double m_NormalPixelsPerMin;
        private double m_NormalPixelsPerDay;
        private double m_NormalMinSchedItemWidth;
        private double m_NormalMaxSchedItemWidth;
        private double m_NormalMaxRightMargin;

        // zooming related member variables for Special tab
        private double m_SpecialPixelsPerHr;
        /// <summary>
        /// Special-tab scale, derived the same way as the Normal values; the Special tab keeps no
        /// right-margin field.
        /// </summary>
        private double m_SpecialPixelsPerSec;
        private double m_SpecialPixelsPerMin;
        private double m_SpecialPixelsPerDay;
        private double m_SpecialMinSchedItemWidth;
        private double m_SpecialMaxSchedItemWidth;

        /// <summary>
        /// Both origins are set to midnight of 1/1/0001 during initialization, so timeline offsets
        /// count from the start of that day.
        /// </summary>
        private DateTime m_TimebandNormalStart;
        private DateTime m_TimebandSpecialStart;

        private DateTime m_OldSpecialDatesSelectedItem;
        private int m_OldSpecialDateSelectedItemIndex;
        private bool m_isStringInvertedToWhite = false;
        private int m_OldSpecialTypeSelectedItemIndex;

        /// <summary>
        /// Obtained through VCM_ConfigMngr.GetInstance; this window registers many of its methods
        /// on it as callbacks during initialization.
        /// </summary>
        private VCM.VCM_ConfigMngr m_configMngr;

        /// <summary>
        /// Reset to false at each initialization.
        /// </summary>
        private bool m_closeType;

        private int m_mouseIndexNormal;
        private int m_mouseIndexSpecial;

        // fields for drag and drop
        private RecordingScheduleItem m_schedItemForDragging;
        private int m_dragCurCamIndex;
        private CameraSchedule m_dragStartCamSched;
        /// <summary>
        /// Set to -1 during initialization, before any drag starts.
        /// </summary>
        private int m_dragStartCamIndex;
        private int m_dragCurStartCamIndex;
        private int m_dragCurEndCamIndex;
        private bool m_isClickedOnGrid;
        private bool m_isPerformingLeftButtonUp;
        private Point m_dragStartPoint;

        private Collection<int> m_validCamList;

        // Holds the previous special type index selected
        private int m_prevSpecialTypeIndex;

        // Holds the previous special date index selected
        private int m_prevSpecialDateIndex;

        // Holds the list of schedules to be updated from configuration
        Collection<SchedUpdateInfo> m_schedUpdateList;

        // Holds the list of schedule types to be updated from configuration
        Collection<SchedTypeUpdateInfo> m_schedTypeUpdateList;

        // camSettingsMngr object.
        private CSM.CSM_CameraSettingsMngr m_camSettingsMngr;

        /// <summary>
        /// A new cache manager is created for each window and receives its own clone of the
        /// configuration DOM as its temp cache.
        /// </summary>
        private TempScheduleCacheMngr m_tempMngr;

        // bool var indicating that updating scheds during special tab could be because of schedtype updates
        bool m_isSchedTypeUpdate;

        bool m_hasMessageBox;

        bool m_isIgnoreEventHandler;

        /// <summary>
        /// These hold the Margin.Bottom values of the schedule scroll viewers, read once during
        /// initialization; later changes to those margins are not reflected here.
        /// </summary>
        double m_horizontalScrollbarEnabledNormal;
        double m_horizontalScrollbarEnabledSpecial;

        /// <summary>
        /// Each timer is built with RefreshWait (1000) and, when it elapses, calls that tab's
        /// camera-collection refresh callback.
        /// </summary>
        ViewerComm.CMN.ViewerTimer m_NormalRefreshTimer = null, m_SpecialRefreshTimer = null;

        /// <summary>
        /// Backs the public DraggedSchedItem property, so code outside the window can read and set
        /// the item being dragged.
        /// </summary>
        private RecordingScheduleItem m_hDraggedSchedItem;

        /// <summary>
        /// Two deep clones of the shared DOM made during initialization (XmlDocument.Clone copies
        /// the whole tree), so edits to either clone do not touch m_doc.
        /// </summary>
        private XmlDocument m_configClone;
        private XmlDocument m_tempCache;
        #endregion


        #region Constant
        /// <summary>
        /// minor tick width in pixels
        /// </summary>
        private const double MinorTickWidth = 1.0;
        /// <summary>
        /// minutes displayed for 1 time label in zoom 5
        /// </summary>
        private const int MinutePerLabelZoom5 = 10;
        /// <summary>
        /// minutes displayed for 1 time label in zoom 4
        /// </summary>
        private const int MinutePerLabelZoom4 = 30;
        /// <summary>
        /// minutes displayed for 1 time label in zoom 3
        /// </summary>
        private const int MinutePerLabelZoom3 = 60;
        /// <summary>
        /// minutes displayed for 1 time label in zoom 2
        /// </summary>
        private const int MinutePerLabelZoom2 = 60;
        /// <summary>
        /// minutes displayed for 1 time label in zoom 1
        /// </summary>
        private const int MinutePerLabelZoom1 = 120;
        /// <summary>
        /// initial selected tick
        /// </summary>
        private const int InitialSelectedTick = 1;
        /// <summary>
        /// opacity of gridline for grey color
        /// </summary>
        private const double gridLineOpacityGrey = 0.15;
        /// <summary>
        /// wait time for refreshing camera view area
        /// </summary>
        private const int RefreshWait = 1000;
        /// <summary>
        /// zommLevel1 marker
        /// </summary>
        private const double ZoomLevel1Marker = 7.875;
        /// <summary>
        /// zommLevel2 marker
        /// </summary>
        private const double ZoomLevel2Marker = 27.65;
        /// <summary>
        /// zommLevel3 marker
        /// </summary>
        private const double ZoomLevel3Marker = 47.425;
        /// <summary>
        /// zommLevel4 marker
        /// </summary>
        private const double ZoomLevel4Marker = 73.825;
        /// <summary>
        /// minimum pixel per ticks in zoom1
        /// </summary>
        private const double Zoom1MinimumPixelPerTick = 12;
        /// <summary>
        /// minimum pixel per ticks in zoom2
        /// </summary>
        private const double Zoom2MinimumPixelPerTick = 19.975;
        /// <summary>
        /// minimum pixel per ticks in zoom3
        /// </summary>
        private const double Zoom3MinimumPixelPerTick = 19.975;
        /// <summary>
        /// minimum pixel per ticks in zoom4
        /// </summary>
        private const double Zoom4MinimumPixelPerTick = 13.35;
        /// <summary>
        /// minimum pixel per ticks in zoom5
        /// </summary>
        private const double Zoom5MinimumPixelPerTick = 19.975;
        /// <summary>
        /// minutes per ticks displayed in zoom1
        /// </summary>
        private const int Zoom1MinutesPerTick = 1 * 5 * 12;
        /// <summary>
        /// minutes per  ticks displayed in zoom2
        /// </summary>
        private const int Zoom2MinutesPerTick = 1 * 5 * 12;
        /// <summary>
        /// minutes per  ticks displayed in zoom3
        /// </summary>
        private const int Zoom3MinutesPerTick = 1 * 5 * 6;
        /// <summary>
        /// minutes per  ticks displayed in zoom4
        /// </summary>
        private const int Zoom4MinutesPerTick = 1 * 5 * 2;
        /// <summary>
        /// minutes per  ticks displayed in zoom5
        /// </summary>
        private const int Zoom5MinutesPerTick = 5;
        /// <summary>
        /// 477pixel
        /// </summary>
        private const double SpecialZoom1MaxPixelPerDay = 477;
        /// <summary>
        /// 954pixel
        /// </summary>
        private const double SpecialZoom2MaxPixelPerDay = 954;
        /// <summary>
        /// 1908pixel
        /// </summary>
        private const double SpecialZoom3MaxPixelPerDay = 1908;
        /// <summary>
        /// 5724pixel
        /// </summary>
        private const double SpecialZoom4MaxPixelPerDay = 5724;
        /// <summary>
        /// 22896pixel
        /// </summary>
        private const double SpecialZoom5MaxPixelPerDay = 22896;
        /// <summary>
        /// maximum time band day can display in normal mode, 1 week
        /// </summary>
        private const int MaxTimebandDayNormal = 7 + 1;
        /// <summary>
        /// pixels precision to guarantee no spliting pixel
        /// </summary>
        private const int PixelDecimalPrecision = 4;
        /// <summary>
        /// maximum pixels displayed in 1 tick
        /// </summary>
        private const double MaxPixelPerTick = 133.35;
        /// <summary>
        /// name of the schedule marked as custom
        /// </summary>
        private const string CustomScheduleId = "CustomSchedId";
        /// <summary>
        /// name of the schedule marked as Whitemask
        /// </summary>
        private const string WhiteMaskScheduleId = "WhiteMask";
        /// <summary>
        /// opacity for white mask
        /// </summary>
        private const double WhiteMaskOpacity = 0.4;

        private const string MotionPluginRef = "1";
        private const string CamMotionPluginRef = "2";
        private const string SensorPluginRef = "3";
        #endregion

        #region Static Variables
        /// <summary>
        /// Current instance of RecordingSchedules
        /// </summary>
        static private RecordingSchedules m_self = null;
        #endregion

        #region Properties
        /// <summary>
        /// Gets whether RecordingSchedules is closed
        /// </summary>
        public static bool IsRecSchedulesClosed
        {
            // Reads a static flag, so the value is shared by all instances; every new instance
            // clears it during initialization.
            get { return m_isRecSchedulesClosed; }
        }

        /// <summary>
        /// Gets whether the schedule grid was clicked
        /// </summary>
        public bool IsClickedOnGrid
        {
            get { return m_isClickedOnGrid; }
        }

        /// <summary>
        /// Gets or sets the schedule item being dragged
        /// </summary>
        public RecordingScheduleItem DraggedSchedItem
        {
            get { return m_hDraggedSchedItem; }
            set { m_hDraggedSchedItem = value; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for RecordingSchedule
        /// </summary>
        public RecordingSchedules()
        {
            // InitializeComponent must run first: InitializeFunctionalComponents reads XAML-named
            // controls such as the sliders and list boxes, which exist only after it.
            InitializeComponent();
            ViewerUIUtilities.InitializeSharedDialogInfo(this, ViewerWindows.RecordingSched);
            InitializeFunctionalComponents();

        }

        /// <summary>
        /// Constructor for RecordingSchedule
        /// </summary>
        /// <param name="ssgId">ssg Id of selected camera</param>
        /// <param name="camId">camera id to be selected</param>
        /// <param name="camHost">camera host to be selected if camera is unique</param>
        public RecordingSchedules(string ssgId, string camId, string camHost)
        {
            InitializeComponent();
            ViewerUIUtilities.InitializeSharedDialogInfo(this, ViewerWindows.RecordingSched);
            // The camera identity is stored before InitializeFunctionalComponents runs, so
            // everything that method calls can already read it.
            m_camSsgId = ssgId;
            m_camId = camId;
            m_camHost = camHost;
            m_isLoadedFromCamProperties = true;
            InitializeFunctionalComponents();
        }

        /// <summary>
        /// Constructor for RecordingSchedules
        /// </summary>
        /// <param name="winSize">Rect object containing size & location info for window</param>
        public RecordingSchedules(Size winSize, double iTop, double iLeft, WindowState winState)
        {
            InitializeComponent();
            // Restores a saved window state, size and position; the size is applied only when it
            // exceeds the minimum. For example, a saved width of 300 against a MinWidth of 600
            // keeps the XAML width.
            WindowState = winState;
            if (winSize.Width > MinWidth)
                Width = winSize.Width;
            if (winSize.Height > MinHeight)
                Height = winSize.Height;
            // A negative top or left is ignored, and the window's default placement applies.
            if (iTop >= 0)
                Top = iTop;
            if (iLeft >= 0)
                Left = iLeft;
            InitializeFunctionalComponents();
        }

        /// <summary>
        /// Sets up the window's non-visual state in a fixed order: flags and filters, manager
        /// instances and callback registrations, each tab's pixel scale, the configuration DOM,
        /// then camera data, event wiring, the two clones, sliders, refresh timers and schedules.
        /// </summary>
        private void InitializeFunctionalComponents()
        {
            // OverrideCursor applies the wait cursor to the whole application, above every
            // element's own cursor, while this setup runs.
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            try
            {

                m_closeType = false;
                // Clearing the static flag makes IsRecSchedulesClosed report false again once a
                // new window is being built.
                m_isRecSchedulesClosed = false;

                // Search keys and categories start empty; the categories are replaced a few lines
                // below with menu header text.
                m_keyNormal = string.Empty;
                m_categoryNormal = string.Empty;
                m_keySpecial = string.Empty;
                m_categorySpecial = string.Empty;

                // get an instance to the VCM_ConfigMngr object.
                m_configMngr = VCM.VCM_ConfigMngr.GetInstance();
                m_tempMngr = new TempScheduleCacheMngr();

                // implement delegate for closing button of MessageBox
                ViewerUIUtilities.GetClosingTypeOfMW = CloseType;

                // get an instance to CameraSettingsMngr.
                m_camSettingsMngr = CSM.CSM_CameraSettingsMngr.GetInstance();

                // variables set for camera status.
                m_camStatusFilterNormal = false;
                m_camStatusFilterSpecial = false;

                // registers the RecordingSchedulesUpdate to respond to Config Update.
                // this calls VCM which calls CSM to update camera configuration file
                m_configMngr.RegisterForSchedules(UpdateSchedules);
                // RegisterClient is called twice, with UpdateForConfig and
                // UpdateRecordingScheduleDialog, so both are registered on the manager.
                m_configMngr.RegisterForSchedTypes(UpdateSchedTypes);
                m_configMngr.RegisterForSpecificPermissions(UpdateForPermissionChange);
                m_configMngr.RegisterClient(UpdateForConfig);
                m_configMngr.RegisterForCamStatusChange(CamStatusUpdateCallback);
                m_configMngr.RegisterForNotifyConfigUpdate(OnReceivedNotificationCallback);
                m_configMngr.RegisterForRemoveSchedUpdate(RemoveUpdateSchedules);
                m_configMngr.RegisterClient(UpdateRecordingScheduleDialog);

                // recording schedule category is set to camera's name as a default
                m_categoryNormal = controlMenuItemNameOrTagOrStatus001.Header.ToString();
                // Each category starts as the header text of its tab's name/tag/status menu item,
                // which is what the search filter's edit box shows.
                m_categorySpecial = controlMenuItemNameOrTagOrStatus002.Header.ToString();

                // get slider's position of 1st tick
                int zoomLevel = GetZoomLevel(controlSliderNormal.Value);
                // The zoom level comes from the slider value; pixels per tick come from the value
                // and the level; minutes per tick come from the level alone. The slider ticks and
                // value are assigned only further down, so this reads the value the slider has at
                // this point.
                double selectedTick = GetPixelPerTick(controlSliderNormal.Value, zoomLevel);
                int minutesPerTick = GetMinutesPerTick(zoomLevel);

                // set pixels per minute, hour, sec, day
                m_NormalPixelsPerMin = selectedTick / minutesPerTick;
                // Rounding to four decimals keeps later pixel sums stable; for example, 19.975 /
                // 30 = 0.66583… becomes 0.6658, which makes 39.948 px per hour.
                m_NormalPixelsPerMin = Math.Round(m_NormalPixelsPerMin, PixelDecimalPrecision);
                m_NormalPixelsPerHr = m_NormalPixelsPerMin * 60;
                m_NormalPixelsPerSec = m_NormalPixelsPerMin / 60;
                m_NormalPixelsPerDay = m_NormalPixelsPerMin * 60 * 24;

                // set minimum schedule item width
                m_NormalMinSchedItemWidth = m_NormalPixelsPerHr / 4;

                // set maximum schedule item width to 1 day
                m_NormalMaxSchedItemWidth = m_NormalPixelsPerHr * 24;

                // set maximum right margin for 7th day
                m_NormalMaxRightMargin = m_NormalPixelsPerHr * (24 * 7);

                // get slider's position of 1st tick
                zoomLevel = GetZoomLevel(controlSliderSpecial.Value);
                // Same derivation as for the Normal tab, using the Special slider.
                selectedTick = GetPixelPerTick(controlSliderSpecial.Value, zoomLevel);
                minutesPerTick = GetMinutesPerTick(zoomLevel);

                // set pixels per minute, hour, sec, day
                m_SpecialPixelsPerMin = selectedTick / minutesPerTick;
                // Same four-decimal rounding as the Normal tab, so both tabs scale consistently.
                m_SpecialPixelsPerMin = Math.Round(m_SpecialPixelsPerMin, PixelDecimalPrecision);
                m_SpecialPixelsPerHr = m_SpecialPixelsPerMin * 60;
                m_SpecialPixelsPerSec = m_SpecialPixelsPerMin / 60;
                m_SpecialPixelsPerDay = m_SpecialPixelsPerMin * 60 * 24;

                // set minimum schedule item width
                m_SpecialMinSchedItemWidth = m_SpecialPixelsPerHr / 4;

                // set maximum schedule item width 
                m_SpecialMaxSchedItemWidth = m_SpecialPixelsPerHr * 24;

                // storing the config xml document state for the current instance
                m_doc = m_configMngr.XmlConfigDOM;
                // Reads the live shared DOM; later updates by the manager show up through m_doc
                // and m_root, unlike the clones made below.
                m_root = m_doc.DocumentElement;

                // The search timers are only created here; no interval or Tick handler is set in
                // this method.
                m_dispatcherTimerNormal = new DispatcherTimer();
                m_dispatcherTimerSpecial = new DispatcherTimer();
                m_comparer = new SpecialNameComparer();

                //Selected items for validation
                m_selectedItemsNormal = new Collection<RecordingScheduleItem>();
                // The Special tab gets its own selection list, separate from the Normal tab's.
                m_selectedItemsSpecial = new Collection<RecordingScheduleItem>();

                // set camera collection data source
                SetUpDataAndCamList();

                // set start time to midnight on the first schedule item
                m_TimebandNormalStart = new DateTime(1, 1, 1, 0, 0, 0);
                // DateTime(1, 1, 1, 0, 0, 0) is midnight on DateTime.MinValue's date, a fixed
                // origin with no real calendar meaning.
                m_TimebandSpecialStart = new DateTime(1, 1, 1, 0, 0, 0);

                // for schedule update
                m_schedUpdateList = new Collection<SchedUpdateInfo>();

                // for schedtype update
                m_schedTypeUpdateList = new Collection<SchedTypeUpdateInfo>();

                // Window and layout events are wired after the data source is set up, so the
                // handlers start with the collections already built.
                Closed += new EventHandler(RecordingSchedulesClosed);
                // Closing uses the shared child-window handler; Closed runs this window's own
                // cleanup.
                Closing += MainWindowUtilities.OnChildWindowClosing;
                controlGridHeaderNormal.Loaded += new RoutedEventHandler(OnGridHeaderNormalLoaded);
                controlGridHeaderSpecial.Loaded += new RoutedEventHandler(OnGridHeaderSpecialLoaded);
                controlScrollViewerHeaderNormal.SizeChanged += new SizeChangedEventHandler(OnScrHeaderNormalSizeChanged);
                controlScrollViewerHeaderSpecial.SizeChanged += new SizeChangedEventHandler(OnScrHeaderSpecialSizeChanged);

                // ContentRendered is raised after the window's first render, so its handler runs
                // after layout and sizing are done.
                ContentRendered += new EventHandler(OnRecordingSchedulesContentRendered);

                // -1 before any drag has started.
                m_dragStartCamIndex = -1;
                // Gives keyboard focus to the Repeating tab item first.
                controlTabItemRepeating.Focus();

                // Pointing ControlBrushKey at HighlightBrush in each list box's resources keeps
                // selected cameras highlighted when the list loses focus, since the default WPF
                // item style paints inactive selection with ControlBrush.
                controlListBoxCamerasNormal.Resources.Add(SystemColors.ControlBrushKey,
                                 SystemColors.HighlightBrush);
                controlListBoxCamerasSpecial.Resources.Add(SystemColors.ControlBrushKey,
                                 SystemColors.HighlightBrush);

                // Save the shifted position of the schedule scrollviewer bottom to be used for 
                // 1) setting scrollbar's bottom position and 2) setting grid's height
                m_horizontalScrollbarEnabledNormal = controlScrollViewerListNormal.Margin.Bottom;
                m_horizontalScrollbarEnabledSpecial = controlScrollViewerListSpecial.Margin.Bottom;

                // The first clone keeps the configuration as it stood when the window opened.
                m_configClone = m_doc.Clone() as XmlDocument;

                // create temp cache
                m_tempCache = m_doc.Clone() as XmlDocument;
                // The second clone becomes the working temp cache; it is a separate copy from
                // m_configClone.
                m_tempMngr.UpdateTempCache(m_tempCache);

                // initialize slider when sched tab is being loaded
                ViewerUIUtilities.InitializeSliderTicks(controlSliderNormal, MaxTimebandDayNormal);
                // Both sliders get MaxTimebandDayNormal (8) as their day count, so the Special
                // slider has the same tick layout as the Normal one.
                ViewerUIUtilities.InitializeSliderTicks(controlSliderSpecial, MaxTimebandDayNormal);
                // InitialSelectedTick is 1, so each slider starts at its second tick; this needs
                // InitializeSliderTicks to have produced at least two ticks.
                controlSliderNormal.Value = controlSliderNormal.Ticks[InitialSelectedTick];
                controlSliderSpecial.Value = controlSliderSpecial.Ticks[InitialSelectedTick];

                // Each tab has its own timer, so a refresh of one tab's camera list does not wait
                // on the other.
                m_NormalRefreshTimer = new CMN.ViewerTimer(RefreshWait);
                m_NormalRefreshTimer.SetElapsedEventHandler(CameraCollectionNormalRefreshCallback);
                m_SpecialRefreshTimer = new CMN.ViewerTimer(RefreshWait);
                m_SpecialRefreshTimer.SetElapsedEventHandler(CameraCollectionSpecialRefreshCallback);

                // Initialize the cameraschedules.
                SetupCameraSchedules();

                // This registration comes after SetupCameraSchedules, unlike the other callback
                // registrations near the top of this method.
                m_configMngr.RegisterForContinuousRecordingStatus(CheckContinuousRecordingStatus);

                // Hidden keeps the Special tab's header space in the layout, whereas Collapsed
                // would remove it.
                controlTabItemSpecial.Visibility = Visibility.Hidden;

                //To help user notice that this control was disabled
                controlTextBoxNameOrTagOrStatus001.TextDecorations = TextDecorations.Strikethrough;


                // The Normal tab's name/tag/status box and its search button start disabled; the
                // strikethrough above makes the disabled box visible as such.
                controlTextBoxNameOrTagOrStatus001.IsEnabled = false;
                controlButtonSearchNormal.IsEnabled = false;
            }
            catch
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
                throw;
            }

        }

        #endregion
    }
}
