/*
 * Runs one past-event search window. It asks the event manager for stored events in a date range,
 * receives them in batches and lists them with column sorting, per-column filters and flashing for
 * unacknowledged rows. A search runs on a worker thread that calls GetEventsWithinDates. Results
 * come back through OnReceiveCacheData and are queued; a second worker hands each batch to
 * AddEvent on the dispatcher, which turns matching EventInfo records into EventItem rows in
 * m_events. A batch with a null event collection ends the search, which triggers trimming,
 * re-sorting and re-enabling of the controls. The list view binds to a CollectionViewSource over
 * m_events, and each RefreshView runs its filter twice: once to collect accepted rows in sorted
 * order, once to show only the last slice of them.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;


using CMN = ViewerComm.CMN;

using Ellipse = System.Windows.Shapes.Ellipse;
using Rectangle = System.Windows.Shapes.Rectangle;

#endregion Using Directives

namespace Viewer
{
    /// <summary>
    /// Window for the Event search applet
    /// </summary>
    public sealed partial class EventSearch : Window, IDisposable
    {
        #region Constants

        private const int EventDateRangeWeek = -6;

        /// <summary>
        /// Day offset for the "last 2 days" range. AddDays(-1) steps back to yesterday, and
        /// GetStartDateFromDateRange then zeroes the time, so the range runs from yesterday's
        /// midnight up to now.
        /// </summary>
        private const int EventDateRange2Days = -1;

        /// <summary>
        /// Pad character and width for the hour, minute and second spin-box texts; for example a
        /// minute value of 7 becomes "07" through PadLeft(2, '0').
        /// </summary>
        private const char CharTimePadder = '0';

        private const int TimeSegmentLength = 2;

        /// <summary>
        /// Offset subtracted from the selected index of controlComboBoxEvents to get an
        /// EVT.SSPlugins value in CheckIfIncludedInTypeSearch; a selected index of 4 gives enum
        /// value 0, index 5 gives 1, and so on.
        /// </summary>
        public const int PluginMenuItemIdx = 4;

        /// <summary>
        /// Builds a parseable local time from the date picker's short date and the three spin-box
        /// texts: with hour "09", minute "05" and second "00" the result is the short date followed
        /// by " 09:05:00", which GetFromToDateTime hands to DateTime.Parse.
        /// </summary>
        private const string TimeFormatString = "{0} {1}:{2}:{3}";

        private const string DateFormatString = "{0}/{1}/{2}";

        /// <summary>
        /// Used in two ways. RemoveOldestEvent and RemoveExcessEvents trim only event types whose
        /// count is above it. The display pass of OnSrcEventsFilter shows only the last 1000
        /// entries of m_acceptedEventsList, so with 1500 accepted rows, positions 0 to 499 are
        /// hidden.
        /// </summary>
        private const int EventsListLimit = 1000;

        #endregion Constants

        #region Structure declarations

        private delegate void Add(string groupId,
                                 string cameraId,
                                 Collection<EVT.EventInfo> events);

        public delegate void RefreshDelegate();

        private delegate void Refresher();

        private delegate void AddCollectionToObservableCollection(Collection<EventItem> items);

        private delegate void OnReceiveCompletedNotificationDelegate();

        /// <summary>
        /// Same shape as AddEvent; EventAdderThreadStart passes
        /// m_OnReceiveNotificationToAddEventHandler of this type to Dispatcher.Invoke so each batch
        /// becomes rows on the UI thread.
        /// </summary>
        private delegate void OnReceiveNotificationToAddEventDelegate(string groupId,
                                                                      string cameraId,
            Collection<EVT.EventInfo> events);

        /// <summary>
        /// ModifyItemInCameraNameCollection and AddItemToTagCollection both take a single camera
        /// record, so CameraUpdateReceived uses this one delegate type to post either of them with
        /// BeginInvoke.
        /// </summary>
        private delegate void AddItemToCameraNameCollectionDelegate(VCM.VCM_CameraData camData);

        /// <summary>
        /// Lets OnConfigUpdate post ModifyCameraCallback to the dispatcher, because the rows it
        /// edits belong to the collection the list view is bound to.
        /// </summary>
        private delegate void ModifyCameraDelegate(string ssgId, string id);

        /// <summary>
        /// Host-supplied owner callback: OnChangeVisibility calls it with true when the window
        /// becomes visible without an owner, and OnEventSearchClosing calls it with false while an
        /// owner is set.
        /// </summary>
        public delegate void SetWindowOwnerDelegate(Window window, bool isOwnedByMainWindow);

        /// <summary>
        /// One batch from OnReceiveCacheData, queued by value for the adder thread. A batch whose
        /// events collection is null is the end-of-search marker; it makes EventAdderThreadStart
        /// run OnReceiveCompletedNotification and leave its loop.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct EventAddStruct
        {
            public string groupId;

            public string cameraId;

            public Collection<EVT.EventInfo> events;

            public EventAddStruct(string groupId, string cameraId, Collection<EVT.EventInfo> events)
            {
                this.groupId = groupId;
                this.cameraId = cameraId;
                this.events = events;
            }
        }

        #endregion Structure declarations

        #region Static Fields

        /// <summary>
        /// Multicast delegate shared by every instance: callers join with += and leave with -=.
        /// SetMainWindowAcknowledgeEventState invokes it with an unacknowledged row, or with null
        /// when there is nothing to acknowledge.
        /// </summary>
        private static MainWindow.SetAcknowledgeEventStateDelegate m_setAcknowledgeEventStateDelegates;

        #endregion Static Fields

        #region Member Variables

        /// <summary>
        /// copy of description strings
        /// </summary>
        private string m_defaultDescriptionString;

        /// <summary>
        /// Initial state for description textbox
        /// </summary>
        private readonly FontStyle EmptyDescriptionFontStyle = FontStyles.Italic;

        /// <summary>
        /// Initial state
        /// </summary>
        private readonly Brush EmptyDescriptionForeGround = Brushes.Gray;

        /// <summary>
        /// Initial state
        /// </summary>
        private readonly Color EmptyDescriptionForeGroundColor = Brushes.Gray.Color;

        /// <summary>
        /// minimum allowable date time range
        /// </summary>
        private readonly DateTime MinimumDateTime = new DateTime(2011, 1, 1, 0, 0, 0, 0, DateTimeKind.Local);

        /// <summary>
        /// context menu type filter
        /// </summary>
        private EVT.EVT_SelectedFilterItemType m_selectedFilterItemType = EVT.EVT_SelectedFilterItemType.NotSpecified;

        /// <summary>
        /// Wraps an asynchronous ObjectDataProvider over m_events. The list view binds to it,
        /// OnSrcEventsFilter is its Filter handler and SortItems sets a CustomSort on its view, so
        /// m_events itself keeps insertion order and is never reordered.
        /// </summary>
        private CollectionViewSource m_srcSearchEventsList;

        /// <summary>
        /// flag to check the state of advanced search options
        /// </summary>
        private bool m_advancedSearchOpen;

        /// <summary>
        /// flag to identify if initial tag items are loaded
        /// </summary>
        private bool m_isInitialTagItemLoading;

        /// <summary>
        /// Header clicked last. OnHeaderClick flips the direction only when that same header is
        /// clicked again, and OnToggleSortClick updates it too, so menu sorting and header clicks
        /// continue from each other.
        /// </summary>
        private GridViewColumnHeader m_lastSelectedHeader;

        private ListSortDirection m_sortDirection;

        /// <summary>
        /// Column chosen by the last toggle button, numbered as in Sort: 1 event, 2 SSG, 3 camera,
        /// 4 priority, 5 date/time, 6 tags. It picks the filter values, the criterion field, the
        /// bullet entry and the header returned by GetHeader.
        /// </summary>
        private int m_columnToSortOrFilter;

        /// <summary>
        /// Button whose arrow image OnFilter, OnRemoveFilter and OnFilterTagsOkClick switch between
        /// the filter-on and filter-off pictures.
        /// </summary>
        private Button m_currentlyUsedToggleButton;

        /// <summary>
        /// Captured by the Loaded handlers so the Check...IfShowAllEvents methods can reset the
        /// image of the right button even when a different toggle button was used last.
        /// </summary>
        private Button m_CamButton;

        private Button m_TagButton;

        private Button m_ssgButton;

        /// <summary>
        /// Created by ShowTagsFilter on first use and reused afterwards; its sort and OK callbacks
        /// are set again each time it opens.
        /// </summary>
        private KeywordsFilterPopupMenu m_tagMenu;

        /// <summary>
        /// Every toggle button opened at least once, without duplicates; ResetSortAndFilter walks
        /// it to switch all images back to filter-off.
        /// </summary>
        private Collection<Button> m_ButtonsUsed;

        /// <summary>
        /// Stores the event name filter criteria
        /// </summary>
        private string m_eventCriteria = string.Empty;

        /// <summary>
        /// Stores the ssg name filter criteria
        /// </summary>
        private string m_ssgCriteria = string.Empty;

        /// <summary>
        /// Stores the camera name filter criteria
        /// </summary>
        private string m_cameraCriteria = string.Empty;

        /// <summary>
        /// stores the priority filter criteria
        /// </summary>
        private string m_priorityCriteria = string.Empty;

        /// <summary>
        /// stores the datetime filter criteria
        /// </summary>
        private string m_dateTimeCriteria = string.Empty;

        /// <summary>
        /// Tags ticked in the keyword popup. OnFilterTagsOkClick replaces it with the list it
        /// receives, TagsFilter accepts a row when any of its tags is in here, and
        /// CreateFilterPopupMenu pre-ticks these names.
        /// </summary>
        private List<string> m_tagsCollection;

        /// <summary>
        /// from and to date time
        /// </summary>
        private DateTime m_dateTimeFrom = DateTime.Now;
        private DateTime m_dateTimeTo = DateTime.Now;

        /// <summary>
        /// variable for event search. this variable is put here for access convenience.
        /// </summary>
        private static EventSearch m_eventSearch;

        /// <summary>
        /// Past-event manager. The window registers as a past client and gets m_pastClientId, which
        /// every request and stop call passes back.
        /// </summary>
        private EVT.EVT_EventMngr m_eventMngr;

        private VCM.VCM_ConfigMngr m_configMngr;

        /// <summary>
        /// this is the client id of the past event search extracted from the EVT.EventManager class
        /// </summary>
        private int m_pastClientId;

        /// <summary>
        /// A past list of events gathered during the search
        /// </summary>
        private ObservableCollection<EventItem> m_events;

        /// <summary>
        /// The viewer Setting data provider
        /// </summary>
        private CMN.CMN_ViewerSettingsDataProvider m_settingsProvider;

        /// <summary>
        /// The settings to listen for
        /// </summary>
        private CMN.keyWords[] m_settingsInterests = new CMN.keyWords[] { CMN.keyWords.alerts };

        /// <summary>
        /// String storage for the viewer settings
        /// </summary>
        private Dictionary<CMN.keyWords, string> m_settings;

        /// <summary>
        /// queue for cached events to send, it is here, rather than locally in receive cache
        /// </summary>
        private Queue<EventAddStruct> m_eventAddStructQueue = new Queue<EventAddStruct>();

        /// <summary>
        /// thread lock for m_eventAddStructQueue
        /// </summary>
        private object m_eventAddStructQueueLock = new object();

        /// <summary>
        /// maximum number of events kept in the list
        /// </summary>
        private int m_maxEvents = 17000;

        /// <summary>
        /// Keyed by SSG display name; each value lists every SSG id carrying that name, so servers
        /// with the same name share one menu item and one filter entry.
        /// </summary>
        private Dictionary<string, SsgFilterInfo> m_ssgFilterDictionary;

        /// <summary>
        /// Keyed by camera display name; each value lists the SSG/camera id pairs with that name,
        /// which RequestEventsHandler sends as the camera restriction.
        /// </summary>
        private Dictionary<string, CameraNameFilterInfo> m_camFilterDictionary;

        /// <summary>
        /// Keyed by tag name; each value lists the SSG/camera id pairs of cameras that carry the
        /// tag.
        /// </summary>
        private Dictionary<string, TagFilterInfo> m_tagFilterDictionary;

        /// <summary>
        /// Item checked in the active-filter menu. Its Tag holds the EVT_SelectedFilterItemType
        /// that SetFilterItem copies into m_selectedFilterItemType.
        /// </summary>
        private MenuItem m_selectedFilterItem;

        /// <summary>
        /// Header of that item with doubled underscores turned back into single ones; it serves as
        /// the key into the three filter dictionaries and as the text on the filter button.
        /// </summary>
        private string m_selectedFilterItemName;

        /// <summary>
        /// Worker started by RequestByThread for each search; each search stores a new thread here.
        /// </summary>
        private Thread m_searchThread;

        /// <summary>
        /// When true, FocusOnSelectedItem may move keyboard focus to the selected row. Handlers for
        /// the combo boxes, the description box and right-click clear it so focus is not taken from
        /// the control in use; activation, filter buttons and menu closing set it.
        /// </summary>
        private bool m_focusFlag;

        /// <summary>
        /// One-shot 100 ms timer started by OnEventSearchClosing; OnTimerTick stops it first and
        /// then hides the window.
        /// </summary>
        private DispatcherTimer m_timer;

        /// <summary>
        /// 500 ms timer that drives SetTextToFlash; OnChangeVisibility starts it when the window is
        /// shown.
        /// </summary>
        private CMN.ViewerTimer m_ackTimer;

        /// <summary>
        /// flag to set if event search is closed, in that case it won;t cause performance issue with accepting such events
        /// </summary>
        private bool m_eventAdderThreadIsRunning;

        /// <summary>
        /// Set by UpdateControlState while a search runs; then playing, dragging, the row context
        /// menu and the View button do nothing.
        /// </summary>
        private bool m_isSearchOngoing;

        /// <summary>
        /// controls the flickering of a the text of the event elements in 1 search
        /// </summary>
        private bool m_isEventBold;

        /// <summary>
        /// flag to set if event search is accepting cached event
        /// </summary>
        private bool m_acceptingEvents;

        /// <summary>
        /// signetuer for tabbing direction back from tag item
        /// </summary>
        private bool m_listViewFocus;

        /// <summary>
        /// flag to set if event search is closed, in that case it won;t cause performance issue with accepting such events
        /// </summary>
        private static bool m_isEventSearchClosed;

        /// <summary>
        /// combo box is adjusted horizontally with event search window size
        /// </summary>
        private static bool m_isComboboxWidthAdjusted;

        /// <summary>
        /// Static, so callers can test it without an instance. Closing paths set it and
        /// OnChangeVisibility clears it when the window is shown again.
        /// </summary>
        private static bool m_isEventSearchHiding;

        /// <summary>
        /// dictionary for keeping track of filter bullets
        /// </summary>
        private Dictionary<int, string> m_FilterBulletList;

        /// <summary>
        /// Column index and direction of the sort in force, reapplied whenever a search stops. The
        /// direction is stored as the int value of ListSortDirection, 0 for Ascending and 1 for
        /// Descending, which SetBullets also uses as the index of the matching menu item.
        /// </summary>
        private int m_sortedColumnIndex;

        private int m_sortedColumnValue;

        /// <summary>
        /// Icons taken from application resources: the first marks the active sort direction in a
        /// menu, the second the active filter value.
        /// </summary>
        private Ellipse m_SortBulletIcon;

        private Ellipse m_FilterBulletIcon;

        /// <summary>
        /// OnReceiveCompletedNotificationDelegate to update the progress bar in Live Events List when the last event is received from server
        /// </summary>
        private OnReceiveCompletedNotificationDelegate m_onReceiveCompletedNotificationHandler;

        /// <summary>
        /// OnReceiveNotificationToAddEventDelegate to show event notification in Live Events List.
        /// </summary>
        private OnReceiveNotificationToAddEventDelegate m_OnReceiveNotificationToAddEventHandler;

        /// <summary>
        /// Only one owner callback is kept; AddSetWindowOwnerDelegate replaces it and
        /// RemoveSetWindowOwnerDelegate clears it.
        /// </summary>
        private static SetWindowOwnerDelegate m_setWindowOwnerDelegate;

        /// <summary>
        /// Rows added per event type since the last reset; plugin events are counted in
        /// m_PLUGCounts by filter description instead. Both feed the trimming in RemoveOldestEvent
        /// and RemoveExcessEvents.
        /// </summary>
        private Dictionary<EVT.EventType, int> m_eventTypeCounts;

        private Dictionary<string, int> m_PLUGCounts;

        /// <summary>
        /// True only during the first of the two view refreshes in RefreshView; it makes
        /// OnSrcEventsFilter collect accepted rows instead of deciding visibility.
        /// </summary>
        private bool m_isCollecting = false;

        /// <summary>
        /// Per-column switches read by OnSrcEventsFilter; a criterion string takes effect only
        /// while its switch is on.
        /// </summary>
        private bool m_isEventNameFilterEnabled = false;

        private bool m_isSsgNameFilterEnabled = false;

        private bool m_isCameraNameFilterEnabled = false;

        private bool m_isPriorityFilterEnabled = false;

        private bool m_isDateTimeFilterEnabled = false;

        private bool m_isTagsFilterEnabled = false;

        /// <summary>
        /// Rows accepted in the collecting pass, kept in EventUIComparer order through
        /// binary-search inserts. The display pass and both trimming methods read it.
        /// </summary>
        private List<EventItem> m_acceptedEventsList;

        #endregion Member Variables

        #region Properties

        /// <summary>
        /// True once the window has been closed or hidden while at most one main window was open;
        /// cleared when the window becomes visible.
        /// </summary>
        public static bool IsEventSearchClosed
        {
            get
            {
                return m_isEventSearchClosed;
            }
        }

        public static bool IsEventSearchHiding
        {
            get
            {
                return m_isEventSearchHiding;
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Creates the single window on first use. A later call keeps the existing window and only
        /// resets the from/to spin boxes to the current time.
        /// </summary>
        public static EventSearch GetInstance()
        {
            if (null == m_eventSearch)
            {
                m_eventSearch = new EventSearch();
            }
            else
            {
                m_eventSearch.SetCurrentDateTime();
            }

            return m_eventSearch;
        }

        /// <summary>
        /// Size, position and state take effect only when the window is first created; on later
        /// calls the arguments are ignored and the spin boxes are reset, as in the parameterless
        /// overload.
        /// </summary>
        public static EventSearch GetInstance(Size winSize, double iTop, double iLeft, WindowState winState)
        {
            if (null == m_eventSearch)
            {
                m_eventSearch = new EventSearch(winSize, iTop, iLeft, winState);
            }
            else
            {
                m_eventSearch.SetCurrentDateTime();
            }

            return m_eventSearch;
        }

        /// <summary>
        /// Stores a single callback, replacing any earlier one, unlike the acknowledge delegates,
        /// which are combined.
        /// </summary>
        public static void AddSetWindowOwnerDelegate(SetWindowOwnerDelegate setWindowOwnerDelegate)
        {
            m_setWindowOwnerDelegate = setWindowOwnerDelegate;
        }

        /// <summary>
        /// Removes SetWindowOwner delegate.
        /// </summary>
        public static void RemoveSetWindowOwnerDelegate()
        {
            m_setWindowOwnerDelegate = null;
        }

        ///<summary>
        ///Adds a delegate that receives the acknowledge state of the selected event.
        ///</summary>
        ///<param name="setAcknowledgeEventStateDelegate"></param>
        public static void AddAcknowledgeEventDelegate(MainWindow.SetAcknowledgeEventStateDelegate setAcknowledgeEventStateDelegate)
        {
            // Several listeners may register; each receives every acknowledge-state change.
            m_setAcknowledgeEventStateDelegates += setAcknowledgeEventStateDelegate;
        }

        ///<summary>
        ///Removes a delegate that receives the acknowledge state of the selected event.
        ///</summary>
        ///<param name="setAcknowledgeEventStateDelegate"></param>
        public static void RemoveAcknowledgeEventDelegate(MainWindow.SetAcknowledgeEventStateDelegate setAcknowledgeEventStateDelegate)
        {
            m_setAcknowledgeEventStateDelegates -= setAcknowledgeEventStateDelegate;
        }


        /// <summary>
        /// Reports whether the singleton exists, without creating it.
        /// </summary>
        public static bool HasInstance()
        {
            if (null == m_eventSearch)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Tears down the singleton: records shared dialog info, runs CleanUp, closes the window
        /// and clears the static reference so the next GetInstance builds a new window. With no
        /// instance it does nothing.
        /// </summary>
        public static void ReleaseInstance()
        {

            if (m_eventSearch != null)
            {
                
                // Restored first, so UpdateSharedDialogInfo never receives a minimized window.
                if (m_eventSearch.WindowState == WindowState.Minimized)
                {
                    m_eventSearch.WindowState = WindowState.Normal;
                }

                // The last argument tells UpdateSharedDialogInfo whether the window was showing
                // (true) or hidden (false) at release time.
                if (IsEventSearchHiding == false)
                {
                    ViewerUIUtilities.UpdateSharedDialogInfo(m_eventSearch.windowTitleEventSearch, ViewerWindows.EventSearch, true);
                }
                else
                {
                    ViewerUIUtilities.UpdateSharedDialogInfo(m_eventSearch.windowTitleEventSearch, ViewerWindows.EventSearch, false);
                }
                
                // CleanUp runs before Close: it stops the hide timer, deregisters the past client
                // and makes the adder thread leave its loop.
                m_eventSearch.CleanUp();
                m_eventSearch.Close();
                m_eventSearch = null;
            }
        }

        /// <summary>
        /// Set the given host name of IP and start to search event of that camera.
        /// </summary>
        /// <param name="camHost">Host name or IP</param>
        public void SetAndSearchHostNameOrIP(string camHost)
        {
            // Writes the host in black, normal-style text rather than the gray italic placeholder
            // style, so IsDescriptionTextEmpty treats it as a real query and AddEvent matches it
            // against camera names, tags and host names or IPs.
            controlTextBoxDescription.FontStyle = FontStyles.Normal;
            controlTextBoxDescription.Foreground = Brushes.Black;
            controlTextBoxDescription.Text = camHost.ToString();

            // A single UTC reading serves both ends: the start comes from the "When" selection and
            // the end is 1 ms before this instant.
            DateTime requestDateTimeutc = DateTime.UtcNow;

            // The previous request for this client id is stopped and the rows cleared before the
            // new search; View stays off until a row is selected again.
            m_eventMngr.StopEventsRequest(m_pastClientId);
            m_events.Clear();

            controlButtonViewEvent.IsEnabled = false;

            controlButtonStop.IsEnabled = true;

            // Set before the worker starts, so the first batch passes the m_acceptingEvents checks
            // in OnReceiveCacheData and AddEvent.
            m_acceptingEvents = true;

            // Unlike OnSearchButtonClick, this path does not call UpdateControlState, so only the
            // Stop button changes, and the range always comes from the "When" combo box.
            RequestByThread(GetStartDateFromDateRange(requestDateTimeutc), requestDateTimeutc.AddMilliseconds(-1));
        }

        /// <summary>
        /// Private: instances come only from GetInstance. InitializeComponent must run first
        /// because every later setup step uses the named controls.
        /// </summary>
        private EventSearch()
        {   
            InitializeComponent();
            ViewerUIUtilities.InitializeSharedDialogInfo(this, ViewerWindows.EventSearch);

            InitializeFunctionalComponents();
            InitializeColumnWidths();
        }

        /// <summary>
        /// Restores a saved geometry before the rest of setup runs.
        /// </summary>
        private EventSearch(Size winSize, double iTop, double iLeft, WindowState winState)
        {
            InitializeComponent();

            WindowState = winState;
            
            // A saved width or height below MinWidth or MinHeight is ignored and the XAML size
            // kept; if MinWidth were 400, a saved width of 300 would leave Width unchanged.
            if (winSize.Width >= MinWidth)
            {
                Width = winSize.Width;
            }
            if (winSize.Height >= MinHeight)
            {
                Height = winSize.Height;
            }

            Top = iTop;
            Left = iLeft;

            InitializeFunctionalComponents();
            InitializeColumnWidths();
        }
        #endregion
        #region Settings
        /// <summary>
        /// Applies stored widths from this window's saved settings to the six columns by setting
        /// name, and clears the static combo-box width flag.
        /// </summary>
        private void InitializeColumnWidths()
        {
            XmlNodeList settings = InitSettingsDataProvider.GetInstance().GetAllWindowNodes(ViewerWindows.EventSearch);

            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn001, settings, "IconWidth");
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn002, settings, "EventWidth");
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn003, settings, "CameraWidth");
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn004, settings, "PriorityWidth");
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn005, settings, "DateAndTimeWidth");
            ViewerUIUtilities.SetColumnWidth(controlGridViewColumn006, settings, "TagsWidth");
            m_isComboboxWidthAdjusted = false;
        }
        #endregion
        #region Privates

        /// <summary>
        /// References to all the functional components
        /// </summary>
        private void InitializeFunctionalComponents()
        {
            // Nothing is selected and no search runs yet, so View and Stop start disabled.
            controlButtonViewEvent.IsEnabled = false;
            controlButtonStop.IsEnabled = false;           

            // Arms the one-time redirect in TagsGotKeyboardFocus that moves focus from the tag
            // button to the event-name toggle.
            m_listViewFocus = true;

            // Two Closing handlers are attached: the shared child-window handler here and
            // OnEventSearchClosing below, which cancels the close and hides the window instead.
            Closing += MainWindowUtilities.OnChildWindowClosing;

            // Kept in fields so EventAdderThreadStart can pass them to Dispatcher.Invoke.
            m_onReceiveCompletedNotificationHandler = OnReceiveCompletedNotification;
            m_OnReceiveNotificationToAddEventHandler = AddEvent;

            // Singelton Instance
            LiveEventsList LEM = LiveEventsList.GetInstance();

            Closing += OnEventSearchClosing;

            // The hide timer; OnTimerTick does the actual hiding after a close request.
            m_timer = new DispatcherTimer();
            m_timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            m_timer.Tick += OnTimerTick;

            // The window starts out counted as closed and hiding; OnChangeVisibility clears both
            // when it is first shown.
            m_isEventSearchClosed = true;
            m_isEventSearchHiding = true;

            // Each 500 ms tick runs SetTextToFlash, which takes 0.5 from FlashDuration, so a row
            // with a duration of 3 blinks for six ticks, three seconds.
            m_ackTimer = new CMN.ViewerTimer(500);
            m_ackTimer.SetElapsedEventHandler(OnTimerElapsedHandler);

            m_eventCriteria = string.Empty;
            m_cameraCriteria = string.Empty;
            m_ssgCriteria = string.Empty;
            m_priorityCriteria = string.Empty;
            m_dateTimeCriteria = string.Empty;

            m_dateTimeFrom = DateTime.Now;
            m_dateTimeTo = m_dateTimeFrom;

            // Cached so IsDescriptionTextEmpty can tell the placeholder from typed text.
            m_defaultDescriptionString = (string)Application.Current.FindResource("EventsSearchLabelDescription");

            m_ButtonsUsed = new Collection<Button>();

            // Create an ObservableCollection, to show events as an list view in event search
            m_events = new ObservableCollection<EventItem>();
            m_acceptedEventsList = new List<EventItem>();

            // The view source reads m_events through an asynchronous ObjectDataProvider and the
            // list binds to it asynchronously, so filtering and sorting happen in the view while
            // m_events keeps insertion order.
            m_srcSearchEventsList = new CollectionViewSource();
            
            ObjectDataProvider objectDataProvider = new ObjectDataProvider();

            objectDataProvider.IsAsynchronous = true;
            objectDataProvider.ObjectInstance = m_events;
            m_srcSearchEventsList.Source = objectDataProvider;

            Binding bind = new Binding();
            bind.IsAsync = true;
            bind.Source = m_srcSearchEventsList;

            // A comma-separated font family list; WPF falls back to the next name when a glyph is
            // missing from the first.
            controlListViewSearchEventsList.FontFamily = new FontFamily("meiryo, Yu Gothic UI");     
            controlListViewSearchEventsList.SetBinding(ItemsControl.ItemsSourceProperty, bind);
            // Single selection; every row action reads SelectedItem.
            controlListViewSearchEventsList.SelectionMode = SelectionMode.Single;          

            m_tagsCollection = new List<string>();

            // Matches m_advancedSearchOpen starting false.
            controlGridAdvancedSearchGrid.Visibility = Visibility.Hidden;
            SetCurrentDateTime();
            // Both time editors show a seconds field, which GetFromToDateTime reads.
            controlViewerTimeEditSpinBoxEventSearchSpinFromTime.controlStackPanelSeconds.Visibility = Visibility.Visible;
            controlViewerTimeEditSpinBoxEventSearchSpinToTime.controlStackPanelSeconds.Visibility = Visibility.Visible;

            // Set Minimum selection date by Event search to 01/01/2011.
            controlDateTimePickerEventSearchDateFrom.MinDate = MinimumDateTime;
            // Both pickers share the same lower bound, the MinimumDateTime floor also used for
            // "All dates".
            controlDateTimePickerEventSearchDateTo.MinDate = controlDateTimePickerEventSearchDateFrom.MinDate;            

            // Copies the setting interests into a collection, registers OnViewerSettingsUpdate for
            // later changes, then reads the current values.
            m_settings = new Dictionary<CMN.keyWords, string>();
            m_settingsProvider = ViewerComm.CMN.CMN_ViewerSettingsDataProvider.GetInstance();

            Collection<CMN.keyWords> aKeyWordsList = new Collection<ViewerComm.CMN.keyWords>();

            for (int iCntr = 0; iCntr < m_settingsInterests.Length; iCntr++)
            {
                aKeyWordsList.Add(m_settingsInterests[iCntr]);
            } m_settingsProvider.RegisterClient(aKeyWordsList, OnViewerSettingsUpdate);
            InitializeViewerSettings();

            // Hooked before the first Sort, so RefreshView runs the two-pass filter from the
            // start.
            m_srcSearchEventsList.Filter += OnSrcEventsFilter;

            m_acceptingEvents = true;

            // RegisterPastClient returns the client id through the ref argument; the id then goes
            // to SetSpecialClientId and to every later request and stop.
            m_eventMngr = EVT.EVT_EventMngr.GetInstance();
            m_eventMngr.RegisterPastClient(OnReceiveCacheData, ref m_pastClientId);
            m_configMngr = VCM.VCM_ConfigMngr.GetInstance();
            m_eventMngr.SetSpecialClientId(m_pastClientId);

            controlListViewSearchEventsList.SelectedIndex = 0;

            // The default order is column 5, the time stamp, descending. The same index and
            // direction are stored so later re-sorts and ResetSortAndFilter return to it.
            Sort(5, ListSortDirection.Descending); 
        
            m_FilterBulletList = new Dictionary<int, string>();
            m_sortedColumnIndex = 5;
            m_sortedColumnValue = (int)ListSortDirection.Descending;

            // Bullet icons for the sort and filter menus, taken from application resources.
            m_SortBulletIcon = (Ellipse)Application.Current.FindResource("bullet");
            m_FilterBulletIcon = (Ellipse)Application.Current.FindResource("bullet2");



            // Each header's Tag points to its column so OnPreviewMouseDoubleClick can change that
            // column's width; headers that are not GridViewColumnHeader objects are skipped.
            foreach(GridViewColumn col in controlGridView001.Columns)
            {
                GridViewColumnHeader gch = col.Header as GridViewColumnHeader;
                if (gch != null)
                {
                    gch.Tag = col;

                    gch.PreviewMouseDoubleClick += OnPreviewMouseDoubleClick;
                }
            }

            // When row containers finish generating, the selected row may get focus again.
            controlListViewSearchEventsList.ItemContainerGenerator.StatusChanged += OnItemContainersGeneratorStatusChanged;


            // Routes focus arriving at the tag button through TagsGotKeyboardFocus.
            controlButton001.GotKeyboardFocus += TagsGotKeyboardFocus;
            
            // Configuration callbacks that keep rows and filter menus in step with servers,
            // cameras and tags; Dispose unregisters the same four.
            ViewerUIUtilities.VcmConfigMngr.RegisterClient(OnConfigUpdate);
            ViewerUIUtilities.VcmConfigMngr.RegisterForObservableCollectionChanged(ObservableCollectionChanged);
            ViewerUIUtilities.VcmConfigMngr.RegisterForObservableCollectionUpdated(CameraUpdateReceived);
            ViewerUIUtilities.VcmConfigMngr.RegisterForUpdateTagName(UpdateEventTags);

            m_ssgFilterDictionary = new Dictionary<string, SsgFilterInfo>();
            m_camFilterDictionary = new Dictionary<string, CameraNameFilterInfo>();
            m_tagFilterDictionary = new Dictionary<string, TagFilterInfo>();

            // The "not specified" item becomes the initial active filter; its Tag makes
            // SetFilterItem, and so RequestEventsHandler, ask for all known SSGs.
            MenuItemControlLocalNotSpecifiedInEventFilterPopupMenu.Click += OnFilterItemClick;
            m_selectedFilterItem = MenuItemControlLocalNotSpecifiedInEventFilterPopupMenu;
            m_selectedFilterItem.Tag = EVT.EVT_SelectedFilterItemType.NotSpecified;
            m_selectedFilterItemName = m_selectedFilterItem.Header.ToString();
            UpdateFilterButtonName();

            // Empty or null arguments put each builder in full-scan mode: all connected SSGs, all
            // filtered cameras, and the keywords of all cameras.
            AddOrEditItemInSsgCollection(string.Empty, string.Empty);
            ModifyItemInCameraNameCollection(null);
            AddItemToTagCollection(null);

        }
        


        /// <summary>
        /// Reacts to configuration changes. Only the camera-config branch is posted to the
        /// dispatcher; the other branches run on the caller's thread.
        /// </summary>
        private void OnConfigUpdate(string ssgId, string camId, VCM.VCM_UpdateType updateType)
        {
            // The SSG's id is removed from the filter menu and its rows dropped. The id is already
            // listed under its name, so AddOrEditItemInSsgCollection only takes it out, and it
            // drops the name and menu item when this was the last id.
            if (updateType == VCM.VCM_UpdateType.DISCONNECT)
            {
                RemoveFromSsgCollection(ssgId);
                UpdateFilterButtonName();

                // Rows are gathered first and removed afterwards, because removing from an
                // ObservableCollection while enumerating it throws InvalidOperationException.
                Collection<EventItem> eventItemsForDeletion = new Collection<EventItem>();
                foreach (EventItem item in m_events)
                {
                    if (item != null && string.Equals(item.SsgId, ssgId))
                    {
                        eventItemsForDeletion.Add(item);
                    }
                }

                foreach (EventItem item in eventItemsForDeletion)
                {
                    if (item != null)
                    {
                        m_events.Remove(item);
                    }
                }

            }
            else if (updateType == VCM.VCM_UpdateType.ADD_SSG)
            {
                AddOrEditItemInSsgCollection(string.Empty, string.Empty);
                UpdateFilterButtonName();
            }
            else if(updateType == VCM.VCM_UpdateType.ServerName)
            {
                // A renamed server: when the new name is not yet in the dictionary, the id leaves
                // its old entry, which is deleted if emptied, and a new entry and menu item are
                // created under the new name.
                string newSsgName = m_configMngr.GetSsgName(ssgId);
                AddOrEditItemInSsgCollection(ssgId, newSsgName);
                UpdateFilterButtonName();
            }
            else if(updateType == VCM.VCM_UpdateType.CameraConfig)
            {
                // Posted without waiting; ModifyCameraCallback reads the camera's current name and
                // tags when it runs.
                ModifyCameraDelegate callback = ModifyCameraCallback;
                Dispatcher.BeginInvoke(callback, ssgId, camId);
            }
                
        }

        /// <summary>
        /// Rewrites the name and tags of every row from that camera. It then re-checks the tag and
        /// camera filters, since the old criteria may no longer match any row, and refreshes the
        /// view.
        /// </summary>
        private void ModifyCameraCallback(string ssgId, string camId)
        {
            string newCamName = m_configMngr.GetCameraName(ssgId, camId);
            Collection<string> tagCollection = m_configMngr.GetCameraTags(ssgId, camId);

            foreach (EventItem evtItem in m_events)
            {
                if (string.Equals(evtItem.SsgId, ssgId) && string.Equals(evtItem.CamId, camId))
                {
                    evtItem.CameraName = newCamName;
                    evtItem.SetTagCollections(tagCollection);
                }
            }
            CheckTagsIfShowAllEvents();
            CheckCamNameIfShowAllEvents();
            RefreshView();
        }

        /// <summary>
        /// Renames a keyword in the rows of one SSG. Only the first matching tag in each row is
        /// replaced, and a null SSG id changes nothing.
        /// </summary>
        private void UpdateEventTags(string oldKeywordName, string newKeywordName, string ssgId)
        {
            if (ssgId != null)
            {
                int index;
                foreach (EventItem item in m_events)
                {
                    if (string.Equals(item.SsgId, ssgId))
                    {
                        index = item.Tags.IndexOf(oldKeywordName);
                        if (index != -1)
                        {
                            item.Tags[index] = newKeywordName;
                        }
                    }
                }

                CheckTagsIfShowAllEvents();
                RefreshView();
            }
        }

        /// <summary>
        /// Copies the filter type stored in the selected menu item's Tag; a Tag outside the four
        /// known values leaves the previous type in place.
        /// </summary>
        private void SetFilterItem()
        {
            switch((EVT.EVT_SelectedFilterItemType)m_selectedFilterItem.Tag)
            {
                case EVT.EVT_SelectedFilterItemType.NotSpecified:
                    m_selectedFilterItemType = EVT.EVT_SelectedFilterItemType.NotSpecified;
                    break;

                case EVT.EVT_SelectedFilterItemType.SsgName:
                    m_selectedFilterItemType = EVT.EVT_SelectedFilterItemType.SsgName;
                    break;

                case EVT.EVT_SelectedFilterItemType.CameraName:
                    m_selectedFilterItemType = EVT.EVT_SelectedFilterItemType.CameraName;
                    break;

                case EVT.EVT_SelectedFilterItemType.Tag:
                    m_selectedFilterItemType = EVT.EVT_SelectedFilterItemType.Tag;
                    break;

                default:
                    return;
            }
        }

         /// <summary>
        /// method to reset column width to zero only by double clicking the right side edge of the header
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click reaches here from anywhere in the header. Only a hit on the resize
            // gripper, a Thumb whose template part is a Border or a Rectangle, sets the column
            // width to 0; other clicks change nothing. The column comes from the Tag set during
            // setup.
            GridViewColumnHeader gvch = sender as GridViewColumnHeader;
            GridViewColumn gvc = gvch.Tag as GridViewColumn;

            Border border = e.OriginalSource as Border;
            Rectangle rectangle = e.OriginalSource as Rectangle;                       

            if (border != null)
            {
                Thumb currentThumb = border.TemplatedParent as Thumb;
                if(currentThumb != null)
                {
                    gvc.Width = 0;
                }
            }
            if(rectangle != null)
            {
                Thumb currentThumb = rectangle.TemplatedParent as Thumb;
                if(currentThumb != null)
                {
                    gvc.Width = 0;
                }
            }
            
        }

        /// <summary>
        /// Walks the child nodes of each interest group and stores the text of every node whose
        /// name maps to a keyWords value; unknown names are skipped. It is called once, during
        /// setup, on the empty dictionary.
        /// </summary>
        private void InitializeViewerSettings()
        {
            XmlNode node;
            CMN.keyWords type = CMN.keyWords.alerts;

            for (int i = 0; i < m_settingsInterests.Length; ++i)
            {
                node = m_settingsProvider.GetGroupSetting(m_settingsInterests[i]);
                if (node != null && node.HasChildNodes)
                {

                    node = node.FirstChild;
                    do
                    {
                        if (m_settingsProvider.EnumKeyWordsEquivalent(node.Name, ref type))
                        {
                            m_settings.Add(type, node.InnerText);
                        }
                        node = node.NextSibling;
                    } while (node != null);

                }
            }
        }

        /// <summary>
        /// Update to any setting changes
        /// </summary>
        /// <param name="settings">A dictionary of settings with their new values</param>
        private void OnViewerSettingsUpdate(Dictionary<CMN.keyWords, string> settings)
        {
            // Replaces or adds each changed value; removing first and then adding has the same
            // effect as assigning through the indexer.
            foreach (KeyValuePair<CMN.keyWords, string> kvp in settings)
            {
                if (m_settings.ContainsKey(kvp.Key))
                {
                    m_settings.Remove(kvp.Key);
                }
                m_settings.Add(kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// Called on closing of the window to cleanup internal stuff like
        /// unsubscribing events.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEventSearchClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The closed flag is set only when at most one main window remains.
            if (ViewerUIUtilities.GetAllMainWindows().Count <= 1)
            {
                m_isEventSearchClosed = true;
            }

            if (m_setWindowOwnerDelegate != null && Owner != null)
            {
                m_setWindowOwnerDelegate(this, false);
            }

            // CloseEventSearch stops the request and the adder thread and restores the sort before
            // the window is hidden.
            CloseEventSearch();

            // The close is always cancelled, so the window object survives for reuse by
            // GetInstance; the actual hide happens in OnTimerTick, 100 ms later.
            e.Cancel = true;
            m_isEventSearchHiding = true;

            m_timer.Start();            
        }

        /// <summary>
        /// Runs once per close request and finishes the hide. Any exception inside is caught and
        /// discarded.
        /// </summary>
        private void OnTimerTick(Object sender, EventArgs e)
        {
            try
            {
                // Stopped first, so the timer fires only once per close request.
                m_timer.Stop();

                // Hides the static instance rather than this.
                m_eventSearch.Visibility = Visibility.Hidden;
                if (ViewerUIUtilities.GetAllMainWindows().Count <= 1)
                {
                    m_isEventSearchClosed = true;
                }

                LiveEventsList LEM = LiveEventsList.GetInstance();
            
                // These repeat the stop, re-sort and counter reset that CloseEventSearch already
                // made during Closing.
                m_acceptingEvents = false;
                m_eventMngr.StopEventsRequest(m_pastClientId);

                Sort(m_sortedColumnIndex, (ListSortDirection)m_sortedColumnValue);

                ResetEventCounters();

                controlButtonStop.IsEnabled = false;

                // The main window's acknowledge state is handed back to the live events list when
                // that list is visible, by replaying its click handler with null arguments;
                // otherwise the state is cleared.
                if (LEM != null)
                {
                    if (LEM.Visibility == Visibility.Visible)
                    {
                        LEM.EventsGridInstance.OnItemMouseClick(null, null);
                    }
                    else
                    {
                        SetMainWindowAcknowledgeEventState(null);
                    }
                }
            }

            catch
            {
            }
        }

       

        /// <summary>
        /// Starts a new search. With "All dates" selected the user must confirm first; cancelling
        /// returns before anything has changed.
        /// </summary>
        private void OnSearchButtonClick(object sender, RoutedEventArgs args)
        {
            string warningMessage;
            if (controlComboBoxItemDateRangeAllDates.IsSelected)
            {
                warningMessage = Application.Current.FindResource("stringMsgSearchAllDates").ToString();

                if (!MessageDisplayer.WarningMessageWithOKCancel(this, warningMessage))
                {
                    return;
                }
            }

            DateTime requestDateTimeutc = DateTime.UtcNow;

            // Disarms the tag-button focus redirect for the rest of the session.
            m_listViewFocus = false;
            m_eventMngr.StopEventsRequest(m_pastClientId);
            m_events.Clear();
            controlButtonViewEvent.IsEnabled = false;

            // Locks the criteria controls, enables Stop and shows the wait cursor until
            // OnReceiveCompletedNotification or Stop unlocks them.
            UpdateControlState(false);

            // No row is selected any more, so the main window gets nothing to acknowledge.
            SetMainWindowAcknowledgeEventState(null);

            m_acceptingEvents = true;
            // The typed from/to range is used only in advanced mode with "Specific" chosen and
            // when both times parse. Otherwise the range comes from the "When" selection and ends
            // 1 ms before now.
            if (m_advancedSearchOpen && controlComboBoxItemDateRangeSpecific.IsSelected && m_eventSearch.GetFromToDateTime())
            {
                RequestByThread(m_dateTimeFrom.ToUniversalTime(), m_dateTimeTo.ToUniversalTime());
            }
            else
            {
                RequestByThread(GetStartDateFromDateRange(requestDateTimeutc), requestDateTimeutc.AddMilliseconds(-1));
            }
           
        }

        /// <summary>
        /// Each of these combo-box handlers only clears m_focusFlag, so FocusOnSelectedItem does
        /// not pull focus back to the list while that combo box is in use.
        /// </summary>
        private void WhenComboBox(object sender, EventArgs args)
        {
            m_focusFlag = false;
        }

        private void EventComboBox(object sender, EventArgs args)
        {
            m_focusFlag = false;
        }

        private void PriorityComboBox(object sender, EventArgs args)
        {
            m_focusFlag = false;
        }

        private void StatusComboBox(object sender, EventArgs args)
        {
            m_focusFlag = false;
        }

        private void FromComboBox(object sender, EventArgs args)
        {
            m_focusFlag = false;
        }

        private void ToComboBox(object sender, EventArgs args)
        {
            m_focusFlag = false;
        }

        /// <summary>
        /// Runs the request on a background thread, which does not keep the process alive at exit;
        /// the range is passed as the thread's start parameter.
        /// </summary>
        private void RequestByThread(DateTime startDT, DateTime endDT)
        {
            m_searchThread = new Thread(RequestEventsHandler);
            m_searchThread.IsBackground = true;
            EVT.DateTimeRange range = new EVT.DateTimeRange();
            range.Start = startDT;
            range.End = endDT;
            m_searchThread.Start(range);
        }

        /// <summary>
        /// Runs on the worker thread and only issues the request; results arrive later through
        /// OnReceiveCacheData for m_pastClientId. It reads m_advancedSearchOpen and the filter
        /// selection as they are when the thread runs.
        /// </summary>
        private void RequestEventsHandler(object paramObject)
        {
            if (!(paramObject is EVT.DateTimeRange))
            {
                return;
            }

            EVT.DateTimeRange localRange = (EVT.DateTimeRange)paramObject;
            DateTime startDT = localRange.Start;
            DateTime endDT = localRange.End;

            Collection<string> ssgCollection = new Collection<string>();

            // Simple mode passes neither an SSG list nor a camera list.
            if (!m_advancedSearchOpen)
            {
                m_eventMngr.GetEventsWithinDates(startDT, endDT, m_pastClientId, null, null);
                return;
            }

            // Advanced mode narrows the request by the active filter: camera and tag filters send
            // SSG/camera id pairs, and an SSG filter sends every id sharing that name.
            switch (m_selectedFilterItemType)
            {                
                case EVT.EVT_SelectedFilterItemType.CameraName:
                    CameraNameFilterInfo camFilterinfo;
                    m_camFilterDictionary.TryGetValue(m_selectedFilterItemName, out camFilterinfo);
                    m_eventMngr.GetEventsWithinDates(startDT, endDT, m_pastClientId, null, camFilterinfo.SsgCamIdPairList);
                    break;

                case EVT.EVT_SelectedFilterItemType.SsgName:
                    SsgFilterInfo ssgFilterinfo;
                    m_ssgFilterDictionary.TryGetValue(m_selectedFilterItemName, out ssgFilterinfo);
                    m_eventMngr.GetEventsWithinDates(startDT, endDT, m_pastClientId, ssgFilterinfo.SsgIdCollection, null);
                    break;

                case EVT.EVT_SelectedFilterItemType.Tag:
                    TagFilterInfo tagFilterInfo;
                    m_tagFilterDictionary.TryGetValue(m_selectedFilterItemName, out tagFilterInfo);
                    m_eventMngr.GetEventsWithinDates(startDT, endDT, m_pastClientId, null, tagFilterInfo.SsgCamIdPairList);
                    break;

                // With no filter chosen, the ids of every SSG in the filter dictionary are sent,
                // which covers the servers listed in the menu.
                default:
                    foreach (SsgFilterInfo info in m_ssgFilterDictionary.Values)
                    {
                        foreach (string ssgId in info.SsgIdCollection)
                        {
                            ssgCollection.Add(ssgId);
                        }
                    }
                    m_eventMngr.GetEventsWithinDates(startDT, endDT, m_pastClientId, ssgCollection, null);
                    break;
            }

        }

        /// <summary>
        /// This method is used to read local time from/ to time from ui controls and
        /// convert it to UTC time so as to fetch the pass events of date range accordingly.
        /// </summary>
        /// <returns>true if a valid from/ to range was read</returns>
        private bool GetFromToDateTime()
        {
            // Builds both ends from the pickers and spin boxes and parses them as local time. A
            // parse failure returns false; when only the "to" value fails, m_dateTimeFrom has
            // already been updated.
            string fromDateTimePickerValue = string.Empty;

            // Read the Local Time of From/ To Time from Time Controls 
            string localFromDateTime = controlViewerTimeEditSpinBoxEventSearchSpinFromTime.controlTextBoxHour.Text;
            string localFromMins = controlViewerTimeEditSpinBoxEventSearchSpinFromTime.controlTextBoxMinute.Text;
            string localFromSecs = controlViewerTimeEditSpinBoxEventSearchSpinFromTime.controlTextBoxSeconds.Text;

            fromDateTimePickerValue = controlDateTimePickerEventSearchDateFrom.Value.ToShortDateString();
           
            try
            {
                string fromLocalValue = string.Format(
                                                    TimeFormatString,
                                                    fromDateTimePickerValue,
                                                    localFromDateTime,
                                                    localFromMins,
                                                    localFromSecs
                                                );
                // DateTime.Parse reads the current culture, the same culture ToShortDateString
                // wrote the date part in.
                m_dateTimeFrom = DateTime.Parse(fromLocalValue);
            }
            catch
            {
                return false;
            }

            localFromDateTime = controlViewerTimeEditSpinBoxEventSearchSpinToTime.controlTextBoxHour.Text;
            localFromMins = controlViewerTimeEditSpinBoxEventSearchSpinToTime.controlTextBoxMinute.Text;
            localFromSecs = controlViewerTimeEditSpinBoxEventSearchSpinToTime.controlTextBoxSeconds.Text;

            fromDateTimePickerValue = controlDateTimePickerEventSearchDateTo.Value.ToShortDateString();

            try
            {               
                string toLocalValue = string.Format(
                                                    TimeFormatString,
                                                    fromDateTimePickerValue,
                                                    localFromDateTime,
                                                    localFromMins,
                                                    localFromSecs
                                                );
                m_dateTimeTo = DateTime.Parse(toLocalValue);

                // Added this because in query we are fetching as between FROM and TO.
                // If we do not do this then we'll get the events having time as TO
                m_dateTimeTo = m_dateTimeTo.AddMilliseconds(-1);
            }
            catch
            {
                return false;
            }

            // Both are same.
            if (m_dateTimeFrom == m_dateTimeTo)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This method is used to deal with the selection changed event of the ComboBox corresponds
        /// to selecting the date range of the events.
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="args">Event Args</param>
        private void OnDateRangeSelection(object sender, RoutedEventArgs args)
        {
            // Set the time defaults if the "Advanced" mode is ON
            if (m_advancedSearchOpen)
            {
                // Only advanced mode reacts; in simple mode the range is computed at search time
                // by GetStartDateFromDateRange.
                SetTimeDefaults(sender);
            }           
        }

        /// <summary>
        /// Fills the date pickers for the chosen "When" item and resets the time editors; both
        /// pickers are capped at today. On a Wednesday (DayOfWeek 3), "This week" steps back 3 days
        /// to Sunday; on day 17, "This month" steps back 16 days to day 1; in month 5, "This year"
        /// steps back 4 months and then to day 1. Senders that are not ComboBoxItems are ignored.
        /// </summary>
        private void SetTimeDefaults(object sender)
        {
            DateTime currentDate = DateTime.Now;

            // If the events succeeding the current local time are available,
            // we should set the "To" time close to end of the current time(if Today is selected), example 23:59:59
            DateTime fromDate = currentDate;
            
            ComboBoxItem currentItem = sender as ComboBoxItem;

            if (currentItem != null)
            {
                EnableOrDisableDateRangeControls();
                controlDateTimePickerEventSearchDateFrom.MaxDate = currentDate;
                controlDateTimePickerEventSearchDateTo.MaxDate = currentDate;
                // "Specific" and "Today" set the same dates; they differ only in the times
                // SetSpinControlDefaults writes.
                if (currentItem == controlComboBoxItemDateRangeSpecific)
                {
                    controlDateTimePickerEventSearchDateFrom.Value = currentDate;
                    controlDateTimePickerEventSearchDateTo.Value = currentDate;
                }
                else if (currentItem == controlComboBoxItemDateRangeToday)
                {   
                    controlDateTimePickerEventSearchDateFrom.Value = currentDate;
                    controlDateTimePickerEventSearchDateTo.Value = currentDate;
                }
                else if (currentItem == controlComboBoxItemDateRangeLast2Days)
                {
                    fromDate = currentDate.AddDays(EventDateRange2Days);
                    controlDateTimePickerEventSearchDateFrom.Value = fromDate;
                    controlDateTimePickerEventSearchDateTo.Value = currentDate;
                }
                else if (currentItem == controlComboBoxItemDateRangeThisWeek)
                {
                    fromDate = fromDate.AddDays((-1) * (int)fromDate.DayOfWeek);
                    controlDateTimePickerEventSearchDateFrom.Value = fromDate;
                    controlDateTimePickerEventSearchDateTo.Value = currentDate;
                }
                else if (currentItem == controlComboBoxItemDateRangeThisMonth)
                {
                    fromDate = fromDate.AddDays((-1) * (fromDate.Day - 1));
                    controlDateTimePickerEventSearchDateFrom.Value = fromDate;
                    controlDateTimePickerEventSearchDateTo.Value = currentDate;
                }
                else if (currentItem == controlComboBoxItemDateRangeThisYear)
                {
                    fromDate = fromDate.AddMonths((-1) * (fromDate.Month - 1));
                    fromDate = fromDate.AddDays((-1) * (fromDate.Day - 1));
                    controlDateTimePickerEventSearchDateFrom.Value = fromDate;
                    controlDateTimePickerEventSearchDateTo.Value = currentDate;
                }
                else if (currentItem == controlComboBoxItemDateRangeAllDates)
                {
                    // "All dates" starts at MinimumDateTime, the same floor used as MinDate on
                    // both pickers.
                    fromDate = MinimumDateTime;
                    controlDateTimePickerEventSearchDateFrom.Value = fromDate;
                    controlDateTimePickerEventSearchDateTo.Value = currentDate;
                }
                SetSpinControlDefaults();
            }
        }

        /// <summary>
        /// With "Specific" both editors show the current time. Otherwise the range covers whole
        /// days, 00:00:00 to 23:59:59, which GetFromToDateTime turns into an end of 23:59:58.999
        /// after its 1 ms subtraction.
        /// </summary>
        private void SetSpinControlDefaults()
        {
            if (controlComboBoxItemDateRangeSpecific.IsSelected)
            {
                DateTime currentDate = DateTime.Now;
                // set the "from" hours, minutes & seconds to current values
                controlViewerTimeEditSpinBoxEventSearchSpinFromTime.controlTextBoxHour.Text = currentDate.Hour.ToString().PadLeft(TimeSegmentLength, CharTimePadder);
                controlViewerTimeEditSpinBoxEventSearchSpinFromTime.controlTextBoxMinute.Text = currentDate.Minute.ToString().PadLeft(TimeSegmentLength, CharTimePadder);
                controlViewerTimeEditSpinBoxEventSearchSpinFromTime.controlTextBoxSeconds.Text = currentDate.Second.ToString().PadLeft(TimeSegmentLength, CharTimePadder);

                // set the "to" hours, minutes & seconds to current values
                controlViewerTimeEditSpinBoxEventSearchSpinToTime.controlTextBoxHour.Text = currentDate.Hour.ToString().PadLeft(TimeSegmentLength, CharTimePadder);
                controlViewerTimeEditSpinBoxEventSearchSpinToTime.controlTextBoxMinute.Text = currentDate.Minute.ToString().PadLeft(TimeSegmentLength, CharTimePadder);
                controlViewerTimeEditSpinBoxEventSearchSpinToTime.controlTextBoxSeconds.Text = currentDate.Second.ToString().PadLeft(TimeSegmentLength, CharTimePadder);
            }
            else
            {
                // set the "from" hours, minutes & seconds to the start of the day
                controlViewerTimeEditSpinBoxEventSearchSpinFromTime.controlTextBoxHour.Text = "00";
                controlViewerTimeEditSpinBoxEventSearchSpinFromTime.controlTextBoxMinute.Text = "00";
                controlViewerTimeEditSpinBoxEventSearchSpinFromTime.controlTextBoxSeconds.Text = "00";

                // set the "to" hours, minutes & seconds to the end of the day
                controlViewerTimeEditSpinBoxEventSearchSpinToTime.controlTextBoxHour.Text = "23";
                controlViewerTimeEditSpinBoxEventSearchSpinToTime.controlTextBoxMinute.Text = "59";
                controlViewerTimeEditSpinBoxEventSearchSpinToTime.controlTextBoxSeconds.Text = "59";
            }
        }

        /// <summary>
        /// Only handle key down event to change selected item.
        /// This will be called if user is navigating with keyboard.
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Contains event data</param>
        private void OnCmbWhenPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Acts only while the drop-down is closed. Up or Left gives +1, Down or Right gives
            // -1, other keys 0; only a positive value changes anything in DisplayeDateRangeCmbBox.
            ComboBox cmbWhen = sender as ComboBox;
            if (!cmbWhen.IsDropDownOpen)
            {
                Key key;

                // If the IME is something that doesn't use Alpha characters (e.g. Japanese)
                // then the Key value will always be IME Process, but the ImeProcessKey will
                // have the actual value.  So if anything is in the IMEProcessKey it should be used.
                if (e.Key == Key.ImeProcessed)
                {
                    key = e.ImeProcessedKey;
                }
                else
                {
                    key = e.Key;
                }

                // Get the direction
                int delta = 0;

                if (key == Key.Up || key == Key.Left)
                {
                    delta = 1;
                }
                else if (key == Key.Down || key == Key.Right)
                {
                    delta = -1;
                }

                DisplayeDateRangeCmbBox(delta, cmbWhen);
            }
        }

        /// <summary>
        /// This method would be used to check if Event Filter Date Range control has MouseWheelEvent.
        /// </summary>
        /// <param name="sender">Event Date Range ComboBox control sender</param>
        /// <param name="e">MouseWheel event arguments</param>
        private void OnCmbWhenPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel turns are swallowed unless the selection box is highlighted; otherwise the
            // wheel delta, positive when rolling up, is passed on.
            ComboBox cmbWhen = sender as ComboBox;

            if (cmbWhen != null)
            {
                // silently handle the event
                if (!cmbWhen.IsSelectionBoxHighlighted && e != null)
                {
                    // Handle since we can not select this item and just ignore it.
                    e.Handled = true;
                    return;
                }
                
                DisplayeDateRangeCmbBox(e.Delta, cmbWhen);
            }
        }

        /// <summary>
        /// This method would be used to display the event filter date range.
        /// </summary>
        /// <param name="delta">Delta</param>
        /// <param name="cmbBox">ComboBox control</param>
        private void DisplayeDateRangeCmbBox(int delta, ComboBox cmbBox)
        {
            // In simple mode a positive delta moves the selection one entry down the list only
            // when the current index is -1, 0 or 1: index 0 becomes 1 and 1 becomes 2, while 2 and
            // above stay. Negative deltas and advanced mode change nothing here.
            if (delta > 0)
            {
                if (!m_advancedSearchOpen && (cmbBox.SelectedIndex - 1) < 1)
                {
                    cmbBox.SelectedIndex = cmbBox.SelectedIndex + 1;
                }
            }
        }

        /// <summary>
        /// Date pickers, time editors and their labels are usable only while "Specific" is
        /// selected.
        /// </summary>
        private void EnableOrDisableDateRangeControls()
        {
            bool enable = controlComboBoxItemDateRangeSpecific.IsSelected;
            controlDateTimePickerEventSearchDateFrom.Enabled = enable;
            controlViewerTimeEditSpinBoxEventSearchSpinFromTime.IsEnabled = enable;
            controlDateTimePickerEventSearchDateTo.Enabled = enable;
            controlViewerTimeEditSpinBoxEventSearchSpinToTime.IsEnabled = enable;
            controlLabelFrom.IsEnabled = enable;
            controlLabelTo.IsEnabled = enable;
        }       

        /// <summary>
        /// Disable the camera or tag event filter menu item if no item inside, and it has been not disabled before.
        /// </summary>
        /// <param name="eventFilterItem">the camera or tag event filter menu item</param>
        private void EnableOrDisableCameraOrTagEventFilterMenu(MenuItem eventFilterItem)
        {
            // Greys out a camera or tag submenu when it is empty and re-enables it when it gains
            // items; a null item is ignored.
            if (eventFilterItem != null)
            {
                if (eventFilterItem.Items.Count == 0 && eventFilterItem.IsEnabled)
                {
                    eventFilterItem.IsEnabled = false;
                }
                else if (eventFilterItem.Items.Count > 0 && !eventFilterItem.IsEnabled)
                {
                    eventFilterItem.IsEnabled = true;
                }
            }
        }
        
        /// <summary>
        /// This method is used to update the "from"/ "to" time controls with the current date
        /// and time.
        /// </summary>
        private void SetCurrentDateTime()
        {
            // Writes the current time into both editors as two-digit fields; GetInstance calls it
            // when an existing window is reused.
            DateTime currentDate = DateTime.Now;
            // set the "from" hours, minutes & seconds to current values
            controlViewerTimeEditSpinBoxEventSearchSpinFromTime.controlTextBoxHour.Text = currentDate.Hour.ToString().PadLeft(TimeSegmentLength, CharTimePadder);
            controlViewerTimeEditSpinBoxEventSearchSpinFromTime.controlTextBoxMinute.Text = currentDate.Minute.ToString().PadLeft(TimeSegmentLength, CharTimePadder);
            controlViewerTimeEditSpinBoxEventSearchSpinFromTime.controlTextBoxSeconds.Text = currentDate.Second.ToString().PadLeft(TimeSegmentLength, CharTimePadder);

            // set the "to" hours, minutes & seconds to current values
            controlViewerTimeEditSpinBoxEventSearchSpinToTime.controlTextBoxHour.Text = currentDate.Hour.ToString().PadLeft(TimeSegmentLength, CharTimePadder);
            controlViewerTimeEditSpinBoxEventSearchSpinToTime.controlTextBoxMinute.Text = currentDate.Minute.ToString().PadLeft(TimeSegmentLength, CharTimePadder);
            controlViewerTimeEditSpinBoxEventSearchSpinToTime.controlTextBoxSeconds.Text = currentDate.Second.ToString().PadLeft(TimeSegmentLength, CharTimePadder);
        }

        /// <summary>
        /// Stops collecting. m_acceptingEvents goes false first, so OnReceiveCacheData starts no
        /// adder thread, AddEvent drops batches already queued and the adder loop exits. The sort
        /// is then reapplied, the counters cleared and the controls unlocked.
        /// </summary>
        private void OnStopButtonClick(object sender, RoutedEventArgs args)
        {            
            m_acceptingEvents = false;
            m_eventMngr.StopEventsRequest(m_pastClientId);

            Sort(m_sortedColumnIndex, (ListSortDirection)m_sortedColumnValue);

            ResetEventCounters();

            UpdateControlState(true);
        }

        /// <summary>
        /// Entering the box by keyboard is handled like a mouse focus.
        /// </summary>
        private void OnTxbDescriptionGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            FocusDescriptionTextbox();
        }

        /// <summary>
        /// Focus on the placeholder clears it and switches to black normal text; focus on real text
        /// selects all of it.
        /// </summary>
        private void OnTxbDescriptionGotFocus(object sender, RoutedEventArgs args)
        {
            m_focusFlag = false;
            FocusDescriptionTextbox();
        }

        private void OnTxbDescriptionLostFocus(object sender, RoutedEventArgs args)
        {
            // When the box is left empty, the gray italic placeholder returns.
            if (IsDescriptionTextEmpty())
            {
                controlTextBoxDescription.FontStyle = EmptyDescriptionFontStyle;
                controlTextBoxDescription.Foreground = EmptyDescriptionForeGround;
                controlTextBoxDescription.Text = (string)Application.Current.FindResource("EventsSearchLabelDescription");
            }
        }

        private void FocusDescriptionTextbox()
        {
            // Real text is written with Brushes.Black; any other foreground is taken as the
            // placeholder state.
            if (controlTextBoxDescription.Foreground != Brushes.Black)
            {
                controlTextBoxDescription.Text = string.Empty;
                controlTextBoxDescription.FontStyle = FontStyles.Normal;
                controlTextBoxDescription.Foreground = Brushes.Black;
            }
            else
            {
                controlTextBoxDescription.SelectAll();
            }
        }

        /// <summary>
        /// Returns "" while the placeholder shows, so the placeholder is never used as a query.
        /// </summary>
        private string GetDescriptionString()
        {
            string desc = string.Empty;
            if (!IsDescriptionTextEmpty())
            {
                desc = controlTextBoxDescription.Text;
            }

            return desc;
        }

        /// <summary>
        /// Restores the placeholder as on focus loss and cancels PTZ control of the selected video
        /// window in the current main window.
        /// </summary>
        private void OnWindowDeactivated(object sender, EventArgs e)
        {
            m_focusFlag = false;

            if (IsDescriptionTextEmpty())
            {
                controlTextBoxDescription.FontStyle = EmptyDescriptionFontStyle;
                controlTextBoxDescription.Foreground = EmptyDescriptionForeGround;
                controlTextBoxDescription.Text = (string)Application.Current.FindResource("EventsSearchLabelDescription");
            }
            ViewerUIUtilities.CancelPTZControlOfSelectedVW(ViewerUIUtilities.GetCurMainWindow());
        }

        /// <summary>
        /// Empty means blank text, or the placeholder text in italic gray. The placeholder words
        /// typed in black normal text count as a query, and so does other text in gray italic. The
        /// foreground must be a SolidColorBrush for the cast.
        /// </summary>
        private bool IsDescriptionTextEmpty()
        {
            Color foreColor = ((SolidColorBrush)controlTextBoxDescription.Foreground).Color;

            return (
                        string.IsNullOrEmpty(controlTextBoxDescription.Text)
                        || (
                                string.Equals(controlTextBoxDescription.Text, m_defaultDescriptionString)
                                && controlTextBoxDescription.FontStyle == EmptyDescriptionFontStyle
                                && foreColor == EmptyDescriptionForeGroundColor
                            )
                   );
        }

        /// <summary>
        /// Re-focuses the selected row, refreshes the View button and acknowledge state, pins Width
        /// and Height to the rendered size by turning SizeToContent off, and shows the active
        /// filter name.
        /// </summary>
        public void OnWindowActivated(object sender, EventArgs e)
        {
            m_focusFlag = true;
            FocusOnSelectedItem();
            OnItemMouseClick(null, null);
            SizeToContent = SizeToContent.Manual;
            this.Width = this.ActualWidth;
            this.Height = this.ActualHeight;

            TextBlockInActiveFilterButtonInEventSearchWindow.Text = m_selectedFilterItemName;
        }

        /// <summary>
        /// Replaces the window style with a fixed value through SetWindowLong, then widens four
        /// combo boxes to fit their longest entries.
        /// </summary>
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(m_eventSearch).Handle;
            NativeMethods.SetWindowLong(hwnd, UIConstants.GWL_STYLE, 382533632L);

            ViewerUIUtilities.AdjustComboBoxSizeBasedOnLongestContent(controlComboBox001);
            ViewerUIUtilities.AdjustComboBoxSizeBasedOnLongestContent(controlComboBoxEvents);
            ViewerUIUtilities.AdjustComboBoxSizeBasedOnLongestContent(controlComboBox002);
            ViewerUIUtilities.AdjustComboBoxSizeBasedOnLongestContent(controlComboBox003);
        }

        /// <summary>
        /// Gives keyboard focus to the selected row only after containers exist and only while
        /// m_focusFlag or TimeEditSpinBox.FocusFlag is set; a row with no generated container is
        /// skipped.
        /// </summary>
        private void FocusOnSelectedItem()
        {
            ItemContainerGenerator generator = controlListViewSearchEventsList.ItemContainerGenerator;
            if (generator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                EventItem eventItem = controlListViewSearchEventsList.SelectedItem as EventItem;
                if (eventItem != null)
                {
                    ListViewItem listItem = generator.ContainerFromItem(eventItem) as ListViewItem;

                    if (listItem != null)
                    {
                        if (m_focusFlag || TimeEditSpinBox.FocusFlag)
                        {
                            listItem.Focus();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Switches between simple and advanced mode and resizes windowTitleEventSearch by the
        /// advanced grid's height.
        /// </summary>
        private void OnAdvancedSearchToggle(object sender, RoutedEventArgs args)
        {
            if (m_advancedSearchOpen)
            {
                m_advancedSearchOpen = false;

                // The "Specific" entry is hidden in simple mode; if it was chosen, "Today" takes
                // its place so the selection stays visible.
                controlComboBoxItemDateRangeSpecific.Visibility = Visibility.Collapsed;
                if (controlComboBoxItemDateRangeSpecific.IsSelected)
                {
                    controlComboBoxItemDateRangeToday.IsSelected = true;
                }
                // The height is reduced while the grid is still visible, so its ActualHeight is
                // still its drawn height.
                windowTitleEventSearch.Height = windowTitleEventSearch.ActualHeight - controlGridAdvancedSearchGrid.ActualHeight;
                controlGridAdvancedSearchGrid.Visibility = Visibility.Collapsed;
                controlButtonAdvancedSearch.Content = (string)Application.Current.FindResource("EventsSearchLabelAdvanced");
            }

            else
            {
                m_advancedSearchOpen = true;

                controlComboBoxItemDateRangeSpecific.Visibility = Visibility.Visible;
                // Fills the pickers and editors from whichever "When" entry is current.
                SetTimeDefaults(controlComboBox001.SelectedItem);

                controlGridAdvancedSearchGrid.Visibility = Visibility.Visible;
                if (controlGridAdvancedSearchGrid.ActualHeight == 0)
                {
                    // If this is not done then controlGridAdvancedSearchGrid.ActualHeight will
                    // always be zero because the grid hasn't beed drawn yet.
                    UpdateLayout();
                }

                windowTitleEventSearch.Height = windowTitleEventSearch.ActualHeight + controlGridAdvancedSearchGrid.ActualHeight;
                controlButtonAdvancedSearch.Content = (string)Application.Current.FindResource("EventsSearchLabelSimple");
                if (!m_isComboboxWidthAdjusted)
                {
                    m_isComboboxWidthAdjusted = true;
                }
                
                
            }
        }

        private void OnSelectionChange(object sender, RoutedEventArgs args)
        {
            UpdateViewEventButtonState();
        }

        /// <summary>
        /// Clicking a new header sorts ascending, and clicking the same header again flips the
        /// direction; Camera, Camera gives ascending, then descending. The index comes from the
        /// header row's column list, so it follows the columns' current order.
        /// </summary>
        private void OnHeaderClick(object sender, RoutedEventArgs args)
        {
            // Get the thing that was clicked on.
            GridViewColumnHeader headerClicked = args.OriginalSource as GridViewColumnHeader;

            if (headerClicked != null)
            {
                // Figure out what direction we are going in
                ListSortDirection sortDirection;
                if (headerClicked != m_lastSelectedHeader)
                {
                    // This is new header just set the direction
                    sortDirection = ListSortDirection.Ascending;
                }
                else if (m_sortDirection == ListSortDirection.Ascending)
                {
                    sortDirection = ListSortDirection.Descending;
                }
                else
                {
                    sortDirection = ListSortDirection.Ascending;
                }

                GridViewHeaderRowPresenter hr = headerClicked.Parent as GridViewHeaderRowPresenter;
                if (hr != null)
                {
                    int index = hr.Columns.IndexOf(headerClicked.Column);
                    m_sortedColumnIndex = index;
                    m_sortedColumnValue = (int)sortDirection;
                    Sort(index, sortDirection);
                }
                m_lastSelectedHeader = headerClicked;
                m_sortDirection = sortDirection;
            }
        }

        /// <summary>
        /// Maps a column index to the property name CustomColumnSort orders by; any index outside 0
        /// to 6 returns without sorting or refreshing.
        /// </summary>
        private void Sort(int index, ListSortDirection direction)
        {
            string header;

            switch (index)
            {
                case 0:
                    header = "IsAcknowledged";
                    break;

                case 1:
                    header = "EventDescription";
                    break;

                case 2:
                    header = "SsgName";
                    break;

                case 3:
                    header = "CameraName";
                    break;

                case 4:
                    header = "EventPriorityRank";
                    break;

                case 5:
                    header = "TimeStamp";
                    break;

                case 6:
                    header = "Tag";
                    break;

                default:
                    header = String.Empty;
                    return;
            }

            SortItems(direction, header);
        }

        /// <summary>
        /// Replaces the view's CustomSort, then runs RefreshView, which rebuilds
        /// m_acceptedEventsList in the new order.
        /// </summary>
        private void SortItems(ListSortDirection direction, string header)
        {
            ListCollectionView employeesCollectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(m_srcSearchEventsList.View);
            if (employeesCollectionView != null)
            {
                employeesCollectionView.CustomSort = new CustomColumnSort(header, direction);
            }

            RefreshView();
            
        }

        /// <summary>
        /// Keeps the camera toggle button for CheckCamNameIfShowAllEvents; the two handlers below
        /// do the same for the tag and SSG buttons.
        /// </summary>
        private void OnLoadedCamButton(object sender, RoutedEventArgs args)
        {
            if (sender != null && sender is Button)
            {
                m_CamButton = (Button)sender;
            }
        }

        private void OnLoadedTagButton(object sender, RoutedEventArgs args)
        {
            if (sender != null && sender is Button)
            {
                m_TagButton = (Button)sender;
            }
        }

        private void OnLoadedSsgButton(object sender, RoutedEventArgs args)
        {
            if (sender != null)
            {
                m_ssgButton = sender as Button;
            }
        }

        /// <summary>
        /// Opens the filter UI for the clicked toggle button, whose Name picks the column. A name
        /// not listed is treated as the tags column and opens the keyword popup on m_TagButton; the
        /// other buttons get a sort/filter context menu. Every button used is remembered for
        /// ResetSortAndFilter.
        /// </summary>
        private void OnShowFilter(object sender, RoutedEventArgs args)
        {
            if (sender != null)
            {
                m_focusFlag = true;

                if (sender is Button)
                {                    
                    Button currentButton = (Button)sender;

                    m_currentlyUsedToggleButton = currentButton;
                    if(!m_ButtonsUsed.Contains(currentButton))
                    {
                        m_ButtonsUsed.Add(currentButton);
                    }
                    
                    if (currentButton.Name.CompareTo("controlButtonEventNameToggle") == 0)
                    {
                        m_columnToSortOrFilter = 1;
                    }
                    else if (currentButton.Name.CompareTo("ButtonSsgToggleInEventSearchWindow") == 0)
                    {
                        m_columnToSortOrFilter = 2;
                    }
                    else if (currentButton.Name.CompareTo("controlButtonCameraToggle") == 0)
                    {
                        m_columnToSortOrFilter = 3;
                    }
                    else if (currentButton.Name.CompareTo("controlButtonPriorityToggle") == 0)
                    {
                        m_columnToSortOrFilter = 4;
                    }
                    else if (currentButton.Name.CompareTo("controlButtonDateTimeToggle") == 0)
                    {
                        m_columnToSortOrFilter = 5;
                    }
                    else
                    {
                        m_columnToSortOrFilter = 6;
                        ShowTagsFilter(m_TagButton);
                        return;
                    }

                    ShowToggleButtonContextMenu(currentButton);
                }
            }
        }

        /// <summary>
        /// Opens the keyword popup under the button. Sort bullets are cleared and set again only
        /// when the tags column is the sorted one. The list holds distinct tags from the current
        /// rows, with the selected ones ticked. HorizontalOffset lines up the right edges: a
        /// 30-wide button and a 200-wide popup give -170.
        /// </summary>
        private void ShowTagsFilter(Button btn)
        {
            if (m_tagMenu == null)
            {
                m_tagMenu = new KeywordsFilterPopupMenu(false);
            }

            m_tagMenu.controlMenuItemSortDescending.Icon = null;
            m_tagMenu.controlMenuItemSortAscending.Icon = null;
            m_tagMenu.SetSortAscendingCallback(OnToggleSortClick);
            m_tagMenu.SetSortDescendingCallback(OnToggleSortClick);
            m_tagMenu.SetOkClickCallback(OnFilterTagsOkClick);

            if (m_columnToSortOrFilter == m_sortedColumnIndex)
            {
                if (m_sortedColumnValue == (int)ListSortDirection.Ascending)
                {
                    m_tagMenu.controlMenuItemSortAscending.Icon = m_SortBulletIcon;
                }
                else if (m_sortedColumnValue == (int)ListSortDirection.Descending)
                {
                    m_tagMenu.controlMenuItemSortDescending.Icon = m_SortBulletIcon;
                }


            }

            List<string> newList = new List<string>();
            GetFilterItems(newList);
            CreateFilterPopupMenu(m_tagMenu, newList);
            m_tagMenu.controlScrollViewer001.ScrollToTop();

            m_tagMenu.PlacementTarget = btn;
            m_tagMenu.IsOpen = true;
            m_tagMenu.HorizontalOffset = btn.Width - m_tagMenu.Child.DesiredSize.Width;           
            m_tagMenu.MinWidth = m_tagMenu.Child.DesiredSize.Width;
        }

        /// <summary>
        /// Builds a fresh context menu in a fixed order: Ascending (index 0), Descending (1),
        /// separator (2), All (3), then the column's values. SetBullets relies on these positions.
        /// The right edges are aligned as in ShowTagsFilter, using the menu's ActualWidth read
        /// after it opens.
        /// </summary>
        private void ShowToggleButtonContextMenu(Button btn)
        {
            m_focusFlag = false;

            ContextMenu contextMnu = new ContextMenu();
            contextMnu.Template = Application.Current.FindResource("ContextMenuTemplate") as ControlTemplate;

            MenuItem mnuItemSortAscending = new MenuItem();
            mnuItemSortAscending.Header = (string)Application.Current.FindResource("MenuItemAscending");
            mnuItemSortAscending.Click += OnToggleSortClick;
            
            MenuItem mnuItemSortDescending = new MenuItem();
            mnuItemSortDescending.Header = (string)Application.Current.FindResource("MenuItemDescending");
            mnuItemSortDescending.Click += OnToggleSortClick;
            
            Separator sep = new Separator();
            sep.Template = Application.Current.FindResource("SeparatorTemplate") as ControlTemplate;
            
            MenuItem mnuItemAll = new MenuItem();
            mnuItemAll.Header = (string)Application.Current.FindResource("MenuItemAll");
            mnuItemAll.Click += OnToggleSortClick;


            List<object> list = new List<object>();
            list.Add(mnuItemSortAscending);
            list.Add(mnuItemSortDescending);
            list.Add(sep);
            list.Add(mnuItemAll);

            List<string> newList = new List<string>();
            GetFilterItems(newList);
            AddFilterItems(list, newList);

            contextMnu.ItemsSource = list;
            SetBullets(contextMnu);

            btn.ContextMenu = contextMnu;          

            btn.ContextMenu.PlacementTarget = btn;
            btn.ContextMenu.HasDropShadow = false;
            btn.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            btn.ContextMenu.VerticalAlignment = VerticalAlignment.Bottom;
            btn.ContextMenu.IsOpen = true;
            btn.ContextMenu.HorizontalOffset = btn.Width - btn.ContextMenu.ActualWidth; 
        }

        /// <summary>
        /// Marks the sort direction by index: Ascending is 0 and Descending 1, matching the first
        /// two items. The filter bullet goes on the stored value, compared in its
        /// doubled-underscore form, or on "All" at index 3 when no value is stored for this column.
        /// </summary>
        private void SetBullets(ContextMenu ctxMenu)
        {
            if (m_columnToSortOrFilter == m_sortedColumnIndex && m_sortedColumnValue != -1)
            {
                MenuItem itemToSet = ctxMenu.Items[m_sortedColumnValue] as MenuItem;
                if (itemToSet != null)
                {
                    itemToSet.Icon = m_SortBulletIcon;
                }
            }
            
            if (m_FilterBulletList.ContainsKey(m_columnToSortOrFilter))
            {
                string headerItem = m_FilterBulletList[m_columnToSortOrFilter];
                for(int i = 0; i < ctxMenu.Items.Count; i++)
                {
                    MenuItem item = ctxMenu.Items[i] as MenuItem;
                    if (item != null)
                    {
                        if (item.Header.ToString() == headerItem)
                        {
                            item.Icon = m_FilterBulletIcon;
                            break;
                        }
                    }
                }
            }
            else
            {
                MenuItem item = ctxMenu.Items[3] as MenuItem;
                if (item != null)
                {
                    item.Icon = m_FilterBulletIcon;
                }
            }
        }

        /// <summary>
        /// This method is used to create Popup Menu and insert filter items
        /// </summary>
        /// <param name="popupFilterMenu"></param>
        /// <param name="strItemList">an array of string which consists of filter items</param>
        private void CreateFilterPopupMenu(KeywordsFilterPopupMenu popupFilterMenu, List<string> strItemList)
        {
            // Adds one check-box row per value, wired to the popup's check and uncheck delegates;
            // values already in m_tagsCollection start ticked. A null list adds nothing.
            if (strItemList != null)
            {
                FilterItemControl control;
                foreach (string item in strItemList)
                {
                    control = new FilterItemControl();
                    control.controlTextBlockItem.Text = item;
                    control.SetCheckItemCallback(popupFilterMenu.CheckItemDelegateProperty);
                    control.SetUnCheckItemCallback(popupFilterMenu.UnCheckItemDelegateProperty);

                    foreach(string existItem in m_tagsCollection)
                    {
                        if(existItem == control.controlTextBlockItem.Text)
                        {
                            control.controlCheckBoxItem.IsChecked = true;
                            break;
                        }
                    }

                    popupFilterMenu.controlStackPanelFilterKeywords.Children.Add(control);
                }
            }
        }

        /// <summary>
        /// This method is used to get various items (row data of table) w.r.t a column
        /// which needs to be displayed in the context menu as filter items
        /// </summary>
        private void GetFilterItems(List<string> strItemList)
        {
            // Collects distinct values for the current column from the loaded rows. Column 1 uses
            // filter descriptions, leaving out the "none" description and adding an
            // "unacknowledged" entry when any row is unacknowledged. Columns 4 and 5 get fixed
            // label lists, while 2, 3 and 6 take SSG names, camera names and tags; other columns
            // add nothing.
            if (m_columnToSortOrFilter == 1)
            {
                    string eventItem = string.Empty;
                    bool hasUnacknowledgedEvent = false;
                    for (int i = 0; i < m_events.Count; i++)
                    {
                        eventItem = ViewerUIUtilities.GetEventFilterDescription(m_events[i].Type, m_events[i].State, m_events[i].EventSpecificData);

                        if (string.Compare(eventItem, Application.Current.FindResource("EventTypeDescriptionNone").ToString()) != 0)
                        {
                            if (!strItemList.Contains(eventItem))
                            {
                                strItemList.Add(eventItem);
                            }
                        }


                        if (!hasUnacknowledgedEvent && !m_events[i].IsAcknowledged)
                        {
                            hasUnacknowledgedEvent = true;
                        }
                    }

                    if(hasUnacknowledgedEvent)
                    {
                        strItemList.Add((string)Application.Current.FindResource("EventTypeFilterUnacknowledged"));
                    }

                    if (strItemList.Count > 1)
                    {
                        strItemList.Sort();
                    }
            }
            else if (m_columnToSortOrFilter == 4)
            {
                strItemList.Add((string)Application.Current.FindResource("EventsPriorityLabelVeryHigh"));
                strItemList.Add((string)Application.Current.FindResource("EventsPriorityLabelHigh"));
                strItemList.Add((string)Application.Current.FindResource("EventsPriorityLabelMedium"));
                strItemList.Add((string)Application.Current.FindResource("EventsPriorityLabelLow"));
                strItemList.Add((string)Application.Current.FindResource("EventsPriorityLabelVeryLow"));

            }
            else if (m_columnToSortOrFilter == 5)
            {
                strItemList.Add((string)Application.Current.FindResource("EventsDateTimeLabelLast5Minutes"));
                strItemList.Add((string)Application.Current.FindResource("EventsDateTimeLabelLast10Minutes"));
                strItemList.Add((string)Application.Current.FindResource("EventsDateTimeLabelLast30Minutes"));
                strItemList.Add((string)Application.Current.FindResource("EventsDateTimeLabelLastHour"));
                strItemList.Add((string)Application.Current.FindResource("EventsDateTimeLabelToday"));
            }
            else
            {
                string item = string.Empty;
                if (m_columnToSortOrFilter == 3)
                {
                    for (int i = 0; i < m_events.Count; i++)
                    {
                        item = m_events[i].CameraName;
                        if (!strItemList.Contains(item))
                        {
                            strItemList.Add(item);
                        }
                    }
                }
                else if (m_columnToSortOrFilter == 2)
                {
                    for (int i = 0; i < m_events.Count; i++)
                    {
                        item = m_events[i].SsgName;
                        if (!strItemList.Contains(item))
                        {
                            strItemList.Add(item);
                        }
                    }
                }
                else if (m_columnToSortOrFilter == 6)
                {
                    Collection<string> tags = new Collection<string>();
                    for (int i = 0; i < m_events.Count; i++)
                    {
                        tags = m_events[i].Tags;
                        foreach (string itemTag in tags)
                        {
                            // Leading spaces are dropped before comparing, matching the trimming
                            // TagsFilter applies to row tags.
                            if (itemTag.StartsWith(" "))
                            {
                                item = itemTag.TrimStart();
                            }
                            else
                            {
                                item = itemTag;
                            }

                            if (!strItemList.Contains(item))
                            {
                                strItemList.Add(item);
                            }
                        }
                    }
                }
                else
                {
                    return;
                }

                // Only SSG, camera and tag values are sorted here; the priority and time labels
                // keep their fixed order.
                strItemList.Sort();
            }
        }

        /// <summary>
        /// Each value becomes a menu item with underscores doubled, because a single underscore in
        /// a MenuItem header marks an access key and is not shown: "cam_1" becomes "cam__1" and
        /// displays as cam_1. OnToggleSortClick undoes the doubling.
        /// </summary>
        private void AddFilterItems(List<object> list, List<string> newList)
        {   
            int count = newList.Count;
            MenuItem item;
            for (int i = 0; i < count; i++)
            {
                item = new MenuItem();
                item.Header = newList[i].Replace("_", "__");
                item.Click += OnToggleSortClick;
                list.Add(item);
            }
        }

        /// <summary>
        /// Switches every column filter off, resets the arrow images, bullets and selected tags,
        /// and returns to the time-stamp descending sort. The criterion strings stay, but they have
        /// no effect while their switches are off.
        /// </summary>
        public void ResetSortAndFilter()
        {
            m_isEventNameFilterEnabled = false;
            m_isSsgNameFilterEnabled = false;
            m_isCameraNameFilterEnabled = false;
            m_isPriorityFilterEnabled = false;
            m_isDateTimeFilterEnabled = false;
            m_isTagsFilterEnabled = false;

            if (m_ButtonsUsed != null)
            {
                for (int i = 0; i < m_ButtonsUsed.Count; i++)
                {
                    SetFilterButtonImage(m_ButtonsUsed[i], false);
                }
            }

            m_FilterBulletList.Clear();

            m_tagsCollection.Clear();

            m_sortedColumnIndex = 5;
            m_sortedColumnValue = (int)ListSortDirection.Descending;

            Sort(5, ListSortDirection.Descending);
        }

        /// <summary>
        /// This function returns the starting date of a given date range, essentially
        /// this is to return the starting date based on the value chosen in the combo box
        /// which corresponds to the Events>When
        /// </summary>
        /// <param name="utcNow">current date and time</param>
        /// <returns></returns>
        private DateTime GetStartDateFromDateRange(DateTime utcNow)
        {           
            // Turns the "When" choice into a UTC start: the time goes to local, moves back per
            // choice, is cut to local midnight and is converted back. On day 17 at 14:30:12.5
            // local, "This month" gives day 1 at 00:00:00 local. "Today" only cuts to midnight;
            // any other entry, such as "Specific", returns utcNow unchanged.
            DateTime startDate = utcNow.ToLocalTime();
            // We need to reset the local time to zero.
            if (controlComboBoxItemDateRangeThisYear.IsSelected)
            {
                startDate = startDate.AddMonths((-1) * (startDate.Month - 1));
                startDate = startDate.AddDays((-1) * (startDate.Day - 1));
            }
            else if (controlComboBoxItemDateRangeThisMonth.IsSelected)
            {
                startDate = startDate.AddDays((-1) * (startDate.Day - 1));
            }
            else if (controlComboBoxItemDateRangeThisWeek.IsSelected)
            {
                startDate = startDate.AddDays((-1) * (int)startDate.DayOfWeek);
            }
            else if (controlComboBoxItemDateRangeLast2Days.IsSelected)
            {
                startDate = startDate.AddDays(EventDateRange2Days);
            }
            else if (controlComboBoxItemDateRangeAllDates.IsSelected)
            {
                startDate = MinimumDateTime;
            }
            else if (!controlComboBoxItemDateRangeToday.IsSelected)
            {
                return utcNow;
            }

            // Reset the time to zero for the current day.
            startDate = startDate.AddHours((-1) * (startDate.Hour));
            startDate = startDate.AddMinutes((-1) * (startDate.Minute));
            startDate = startDate.AddSeconds((-1) * (startDate.Second));
            startDate = startDate.AddMilliseconds((-1) * (startDate.Millisecond));
            // Also make sure we have set to the beginning of the second.
            startDate = startDate.AddTicks((-1) * (startDate.Ticks % (10 * 1000 * 1000)));

            startDate = startDate.ToUniversalTime();

            return startDate;
        }

        /// <summary>
        /// Narrows only rows still accepted by earlier filters in OnSrcEventsFilter; every filter
        /// method sets Accepted to true only inside an Accepted check, so none can restore a row an
        /// earlier one rejected.
        /// </summary>
        private void EventNameFilter(object sender, FilterEventArgs args)
        {
            if (args.Accepted)
            {
                    EventItem evtItem = args.Item as EventItem;
                    if (evtItem != null)
                    {
                        args.Accepted = CheckIfIncludedInTypeFilter(evtItem.Type, evtItem.State, evtItem.EventSpecificData, evtItem.IsAcknowledged);
                    }
                    else
                    {
                        args.Accepted = false;
                    }
            }
        }

        /// <summary>
        /// This is to check whether the event item satisfies the "Events" i.e. event state criteria
        /// </summary>
        /// <param name="evtType"></param>
        /// <param name="evtState"></param>
        /// <param name="evtSpecificData"></param>
        /// <param name="evtIsAcknowledged"></param>
        /// <returns></returns>
        private bool CheckIfIncludedInTypeFilter(EVT.EventType evtType, int evtState, string evtSpecificData, bool evtIsAcknowledged)
        {
            // With the "unacknowledged" criterion only unacknowledged rows pass. Otherwise the
            // criterion becomes a type and state. Most types match on type alone; plugin rows also
            // need their description inside the criterion. The suspended-recording and
            // files-deleted criteria also take their paired resumed and list-cleaned types, and
            // all other types need type and state to match.
            string unacknowledged = string.Empty;

            if (CheckIfViewerHandledFilterEvent(ref unacknowledged))
            {
                if (!string.IsNullOrEmpty(unacknowledged)
                            && unacknowledged.CompareTo((string)Application.Current.FindResource("EventTypeFilterUnacknowledged")) == 0
                            && !evtIsAcknowledged)
                {
                    return true;
                }
            }
            else
            {
                // Start values kept when the criterion matches no label and no plugin; they then
                // go through the type-and-state comparison.
                EVT.EventType typeCriteria = EVT.EventType.SensorEvent;
                int stateCriteria = -1;

                GetTypeAndStateOfFilterCriteria(ref typeCriteria, ref stateCriteria);

                if (typeCriteria == EVT.EventType.Motion ||
                    typeCriteria == EVT.EventType.Sensor ||
                    typeCriteria == EVT.EventType.EVT_ET_OPERATION ||
                    typeCriteria == EVT.EventType.RecordingRateReduced ||
                    typeCriteria == EVT.EventType.CameraError ||
                    typeCriteria == EVT.EventType.StorageServerStartingStopping ||
                    typeCriteria == EVT.EventType.StorageServerError
                    )
                {
                    if (evtType == typeCriteria)
                    {
                        return true;
                    }
                }
                else if (typeCriteria == EVT.EventType.EVT_ET_PLUGIN)
                {
                    if (evtType == typeCriteria)
                    {
                        string evtFilterDescription = ViewerUIUtilities.GetEventFilterDescription(evtType, evtState,
                                                                                                evtSpecificData);
                        if (m_eventCriteria.Contains(evtFilterDescription))
                        {
                            return true;
                        }
                    }
                }
                else if (typeCriteria == EVT.EventType.RecordingSuspendedDiskLimit)
                {
                    if (evtType == EVT.EventType.RecordingResumedDiskLimit || evtType == typeCriteria)
                    {
                        return true;
                    }
                }
                else if (typeCriteria == EVT.EventType.CameraFilesDeleted)
                {
                    if (evtType == EVT.EventType.EventListCleaned || evtType == typeCriteria)
                    {
                        return true;
                    }
                }
                else if (evtType == typeCriteria && evtState == stateCriteria)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true, with the localized "unacknowledged" label in eventType, only when the
        /// event criterion is exactly that label.
        /// </summary>
        private bool CheckIfViewerHandledFilterEvent(ref string eventType)
        {
            eventType = string.Empty;
            if (m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterUnacknowledged")) == 0)
            {
                eventType = (string)Application.Current.FindResource("EventTypeFilterUnacknowledged");
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// To get the corresponding type and state values in enum format for the
        /// m_eventCriteria value (which is a text property like Motion, SensorOn. etc)
        /// </summary>
        /// <param name="typeCriteria">an enum of EVT event type.</param>
        /// <param name="stateCriteria">the state criteria</param>
        private void GetTypeAndStateOfFilterCriteria(ref EVT.EventType typeCriteria, ref int stateCriteria)
        {
            // Compares the event criterion with each localized label in turn; recording started
            // and stopped use states 1 and 0. Labels given state -1 that the caller does not match
            // on type alone need a row state of -1. Text matching no label is checked against the
            // plugins of connected SSGs, and any plugin name containing its plugin part sets the
            // plugin type.
            if (m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterMotion")) == 0)
            {
                typeCriteria = EVT.EventType.Motion;
            }
            else if (m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterSensor")) == 0)
            {
                typeCriteria = EVT.EventType.Sensor;
            }
            else if (m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterOperator")) == 0)
            {
                typeCriteria = EVT.EventType.EVT_ET_OPERATION;
            }
            else if (m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterRecordStarted")) == 0)
            {
                typeCriteria = EVT.EventType.Recording;
                stateCriteria = 1;
            }
            else if (m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterRecordStopped")) == 0)
            {
                typeCriteria = EVT.EventType.Recording;
                stateCriteria = 0;
            }
            else if (m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterRecordingRateReduced")) == 0)
            {
                typeCriteria = EVT.EventType.RecordingRateReduced;
                // state is irrelevant, so set it to -1
                stateCriteria = -1;
            }
            else if (m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterLowDiskWarning")) == 0)
            {
                typeCriteria = EVT.EventType.LowDiskWarning;
                // state is irrelevant, so set it to -1
                stateCriteria = -1;
            }
            else if (m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterLowDiskDelete")) == 0)
            {
                typeCriteria = EVT.EventType.DeletionDueToLowDiskSpace;
                // state is irrelevant, so set it to -1
                stateCriteria = -1;
            }
            else if (m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterCameraFilesDeleted")) == 0)
            {
                typeCriteria = EVT.EventType.CameraFilesDeleted;
                // state is irrelevant, so set it to -1
                stateCriteria = -1;
            }
            else if (m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterRecordingSuspendedDiskLimit")) == 0)
            {
                typeCriteria = EVT.EventType.RecordingSuspendedDiskLimit;
                stateCriteria = 1;
            }
            else if (m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterCameraError")) == 0)
            {
                typeCriteria = EVT.EventType.CameraError;
            }
            else if (m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterStorageServerStartingStopping")) == 0)
            {
                typeCriteria = EVT.EventType.StorageServerStartingStopping;
            }
            else if (m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterStorageServerCommunicationError")) == 0)
            {
                typeCriteria = EVT.EventType.StorageServerError;
            }
            else
            {
                Collection<string> pluginCollection = ViewerUIUtilities.GetAllNonBuiltinSSPluginsInConnectedSsgs();
                string pluginNameForFiltering = ViewerUIUtilities.GetPluginCriteria(m_eventCriteria);
                for (int i = 0; i < pluginCollection.Count; i++)
                {
                    if (pluginCollection[i].Contains(pluginNameForFiltering))
                    {
                        typeCriteria = EVT.EventType.EVT_ET_PLUGIN;
                    }
                }
            }
        }

        /// <summary>
        /// Exact, case-sensitive match against the camera name; rows that are not EventItems are
        /// rejected.
        /// </summary>
        private void CameraFilter(object sender, FilterEventArgs args)
        {
            if (args.Accepted)
            {
                EventItem evtItem = args.Item as EventItem;
                if (evtItem != null)
                {
                    if (m_cameraCriteria.CompareTo(evtItem.CameraName) == 0)
                    {
                        args.Accepted = true;
                    }
                    else
                    {
                        args.Accepted = false;
                    }
                }
                else
                {
                    args.Accepted = false;
                }
            }
        }

        /// <summary>
        /// Same exact match against the SSG name.
        /// </summary>
        private void SsgFilter(object sender, FilterEventArgs args)
        {
           if (args.Accepted)
           {
               EventItem evtItem = args.Item as EventItem;
               if (evtItem != null && m_ssgCriteria.CompareTo(evtItem.SsgName) == 0)
               {
                   args.Accepted = true;
               }
               else
               {
                   args.Accepted = false;
               }
           }
        }

        /// <summary>
        /// Maps the priority label to EventPriority; a label that matches none leaves Lowest.
        /// </summary>
        private void PriorityFilter(object sender, FilterEventArgs args)
        {
            if (args.Accepted)
            {
                EventItem evtItem = args.Item as EventItem;
                if (evtItem != null)
                {
                    EVT.EventPriority priorityCriteria = EVT.EventPriority.Lowest;

                    if (m_priorityCriteria.CompareTo((string)Application.Current.FindResource("EventsPriorityLabelVeryHigh"))
                        == 0)
                    {
                        priorityCriteria = EVT.EventPriority.Highest;
                    }
                    else if (m_priorityCriteria.CompareTo((string)Application.Current.FindResource("EventsPriorityLabelHigh"))
                        == 0)
                    {
                        priorityCriteria = EVT.EventPriority.High;
                    }
                    else if (m_priorityCriteria.CompareTo((string)Application.Current.FindResource("EventsPriorityLabelMedium"))
                        == 0)
                    {
                        priorityCriteria = EVT.EventPriority.Medium;
                    }
                    else if (m_priorityCriteria.CompareTo((string)Application.Current.FindResource("EventsPriorityLabelLow"))
                        == 0)
                    {
                        priorityCriteria = EVT.EventPriority.Low;
                    }
                    else if (m_priorityCriteria.CompareTo((string)Application.Current.FindResource("EventsPriorityLabelVeryLow"))
                        == 0)
                    {
                        priorityCriteria = EVT.EventPriority.Lowest;
                    }
                    if (priorityCriteria == evtItem.Priority)
                    {
                        args.Accepted = true;
                    }
                    else
                    {
                        args.Accepted = false;
                    }
                }
                else
                {
                    args.Accepted = false;
                }
            }
        }

        /// <summary>
        /// This is function is to satisfy "When" criterion
        /// </summary>
        /// <param name="sender">not used</param>
        /// <param name="args">used to refer to the event item being displayed in the list</param>
        private void DateTimeFilter(object sender, FilterEventArgs args)
        {
            // Windows are measured from DateTime.Now at refresh time, so rows drop out only when
            // the view is refreshed again. At 10:00, "last 5 minutes" accepts stamps from 09:55:00
            // on; "today" compares calendar dates; an unknown criterion rejects.
            if (args.Accepted)
            {
                EventItem evtItem = args.Item as EventItem;
                if (evtItem != null)
                {
                    DateTime evtTime = evtItem.TimeStamp;
                    DateTime now = DateTime.Now;
                    if(m_dateTimeCriteria.CompareTo((string)Application.Current.FindResource("MenuItemAll")) == 0)
                    {
                        args.Accepted = true;
                    }
                    else if (m_dateTimeCriteria.CompareTo((string)Application.Current.FindResource("EventsDateTimeLabelLast5Minutes")) == 0)
                    {
                        if(now.AddMinutes(-5) <= evtTime)
                        {
                            args.Accepted = true;
                        }
                        else
                        {
                            args.Accepted = false;
                        }
                    }
                    else if (m_dateTimeCriteria.CompareTo((string)Application.Current.FindResource("EventsDateTimeLabelLast10Minutes")) == 0)
                    {
                        if(now.AddMinutes(-10) <= evtTime)
                        {
                            args.Accepted = true;
                        }
                        else
                        {
                            args.Accepted = false;
                        }
                    }
                    else if (m_dateTimeCriteria.CompareTo((string)Application.Current.FindResource("EventsDateTimeLabelLast30Minutes")) == 0)
                    {
                        if(now.AddMinutes(-30) <= evtTime)
                        {
                            args.Accepted = true;
                        }
                        else
                        {
                            args.Accepted = false;
                        }
                    }
                    else if (m_dateTimeCriteria.CompareTo((string)Application.Current.FindResource("EventsDateTimeLabelLastHour")) == 0)
                    {
                        if(now.AddMinutes(-60) <= evtTime)
                        {
                            args.Accepted = true;
                        }
                        else
                        {
                            args.Accepted = false;
                        }
                    }
                    else if (m_dateTimeCriteria.CompareTo((string)Application.Current.FindResource("EventsDateTimeLabelToday")) == 0)
                    {
                        if (now.Date == evtTime.Date)
                        {
                            args.Accepted = true;
                        }
                        else
                        {
                            args.Accepted = false;
                        }
                    }
                    else
                    {
                        args.Accepted = false;
                    }

                }
            }
            else
            {
                args.Accepted = false;
            }

        }

        /// <summary>
        /// Accepts a row when any of its tags equals any selected tag. Tags after the first lose
        /// leading spaces in place, which changes the row's own tag list. Rows without tags are
        /// rejected.
        /// </summary>
        private void TagsFilter(object sender, FilterEventArgs args)
        {
            if (args.Accepted)
            {
                EventItem evtItem = args.Item as EventItem;
                if (evtItem != null)
                {
                    for (int i = 0; i < evtItem.Tags.Count; i++)
                    {
                        if (i > 0 && evtItem.Tags[i].StartsWith(" "))
                        {
                            evtItem.Tags[i] = evtItem.Tags[i].TrimStart();
                        }

                        for (int j = 0; j < m_tagsCollection.Count; j++)
                        {
                            if (evtItem.Tags[i].CompareTo(m_tagsCollection[j]) == 0)
                            {
                                args.Accepted = true;
                                return;
                            }
                        }
                    }
                }
                args.Accepted = false;
            }
        }

        /// <summary>
        /// Stores the criterion for the current column and turns its filter on; SSG and camera
        /// values lose doubled underscores. Column 6 is not handled here, because the keyword popup
        /// sets tags.
        /// </summary>
        private void OnFilter(string criteria)
        {
             if(m_columnToSortOrFilter == 1)
             {
                m_eventCriteria = criteria;
                m_isEventNameFilterEnabled = true;
             }
             else if(m_columnToSortOrFilter == 2)
             {
                 m_ssgCriteria = criteria.Replace("__", "_");
                 m_isSsgNameFilterEnabled = true;
             }
             else if(m_columnToSortOrFilter == 3)
             {
                 m_cameraCriteria = criteria.Replace("__", "_");
                 m_isCameraNameFilterEnabled = true;
             }
             else if(m_columnToSortOrFilter == 4)
             {
                m_priorityCriteria = criteria;
                m_isPriorityFilterEnabled = true;
             }
             else if(m_columnToSortOrFilter == 5)
             {
                m_dateTimeCriteria = criteria;
                m_isDateTimeFilterEnabled = true;
             }
             if(m_currentlyUsedToggleButton != null)
             {
                SetFilterButtonImage(m_currentlyUsedToggleButton, true);
             }
            
        }

        /// <summary>
        /// Clears the current column's criterion and switch and resets the button image; column 6
        /// is not handled here.
        /// </summary>
        private void OnRemoveFilter()
        {
             if (m_columnToSortOrFilter == 1)
             {
                 m_eventCriteria = string.Empty;
                 m_isEventNameFilterEnabled = false;
             }
             else if (m_columnToSortOrFilter == 2)
             {
                 m_ssgCriteria = string.Empty;
                 m_isSsgNameFilterEnabled = false;
             }
             else if (m_columnToSortOrFilter == 3)
             {
                 m_cameraCriteria = string.Empty;
                 m_isCameraNameFilterEnabled = false;
             }
             else if (m_columnToSortOrFilter == 4)
             {
                 m_priorityCriteria = string.Empty;
                 m_isPriorityFilterEnabled = false;
             }
             else if (m_columnToSortOrFilter == 5)
             {
                 m_dateTimeCriteria = string.Empty;
                 m_isDateTimeFilterEnabled = false;
             }

             if (m_currentlyUsedToggleButton != null)
             {
                 SetFilterButtonImage(m_currentlyUsedToggleButton, false);
             }
        }


        /// <summary>
        /// Right-clicking a toggle button closes any context menu it holds and marks the event
        /// handled.
        /// </summary>
        private void OnContextMenuOpening(object sender, ContextMenuEventArgs args)
        {
            if (sender != null)
            {
                if (sender is Button)
                {
                    Button currentButton = (Button)sender;

                    if (currentButton.ContextMenu != null)
                    {
                        currentButton.ContextMenu.IsOpen = false;
                        args.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Marks the first row equal to the item, ignoring acknowledgement, as acknowledged and not
        /// bold. It then updates the main window's state, which becomes null for an acknowledged
        /// row, and refreshes the view.
        /// </summary>
        public void AcknowledgeSearchEvent(EventItem item)
        {
            if (item != null)
            {
                for (int i = 0; i < m_events.Count; i++)
                {
                    if (item.CompareToWithoutAcknowledgement(m_events[i]))
                    {
                        m_events[i].IsAcknowledged = true;
                        m_events[i].IsBoldText = false;
                        SetMainWindowAcknowledgeEventState(m_events[i]);
                        RefreshView();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the action from the Name given to each item in OnItemRightMouseClick.
        /// </summary>
        private void OnContextMenuItemClick(object sender, RoutedEventArgs args)
        {
            MenuItem mnuItem = sender as MenuItem;
            m_focusFlag = true;
            FocusOnSelectedItem();
            if (sender != null)
            {

                if (mnuItem.Name.CompareTo("mnuExtractVideo") == 0)
                {
                    // Opens a modal extraction dialog for the selected row; with no selection, the
                    // extract flag and button are re-enabled instead.
                    ExtractVideo extractDialog = null;
                    
                    EventItem item = controlListViewSearchEventsList.SelectedItem as EventItem;
                    if (item != null)
                    {
                        extractDialog = new ExtractVideo(item);
                    }

                    if (extractDialog != null)
                    {
                        extractDialog.Icon = Application.Current.MainWindow.Icon;
                        extractDialog.Owner = Application.Current.MainWindow;
                        extractDialog.SsgId = item.SsgId;
                        extractDialog.CamId = item.CamId;
                        extractDialog.ShowDialog();
                    }
                    else
                    {
                        ViewerUIUtilities.CanExtractVideo = true;
                        ViewerUIUtilities.UpdateExtractButtonState();
                    }
                }
                else if (mnuItem.Name.CompareTo("mnuAcknowledgeEvent") == 0)
                {
                    // The event is acknowledged both in the live events list and in this list.
                    EventItem item = controlListViewSearchEventsList.SelectedItem as EventItem;
                    if (item != null)
                    {
                        LiveEventsList.GetInstance().EventsGridInstance.AcknowledgeLiveEvent(item);
                        AcknowledgeSearchEvent(item);
                    }
                }
                else if (mnuItem.Name.CompareTo("mnuViewEvent") == 0)
                {
                    EventItem item = controlListViewSearchEventsList.SelectedItem as EventItem;
                    if (item != null)
                    {
                        ViewerUIUtilities.GetCurMainWindow().LytUIMngr.PlaySingleEvent(item);
                    }
                }
            }
        }

        /// <summary>
        /// Called when user double clicks on this item. Play this event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnItemMouseDoubleClick(Object sender, MouseButtonEventArgs args)
        {
            // Plays the selected row, but not while a search is running.
            if (m_isSearchOngoing)
            {
                return;
            }

            EventItem eachEvent = controlListViewSearchEventsList.SelectedItem as EventItem;
            if (eachEvent != null)
            {
                ViewerUIUtilities.GetCurMainWindow().LytUIMngr.PlaySingleEvent(eachEvent);
            }
        }

        /// <summary>
        /// Builds a new menu on each right-click with View, Acknowledge and Extract. Acknowledge is
        /// off for acknowledged rows. View and Extract need available video and playback
        /// permission, and Extract also needs extract permission. Nothing happens while a search
        /// runs.
        /// </summary>
        private void OnItemRightMouseClick(object sender, MouseButtonEventArgs args)
        {
            if (m_isSearchOngoing)
            {
                return;
            }

            ListViewItem selectedItem = sender as ListViewItem;
            if (selectedItem != null)
            {                
                m_focusFlag = false;
                EventItem eachEvent = selectedItem.Content as EventItem;
                ContextMenu contextMnu;

                if (eachEvent != null)
                {
                    contextMnu = new ContextMenu();

                    MenuItem mnuItem = new MenuItem();
                    mnuItem.Header = Application.Current.FindResource("menuHeaderViewEvent").ToString();                  
                    mnuItem.Name = "mnuViewEvent";
                    mnuItem.Click += OnContextMenuItemClick;

                    MenuItem mnuItemAcknowledge = new MenuItem();
                    mnuItemAcknowledge.Header = Application.Current.FindResource("menuHeaderAcknowledgeEvent").ToString();                   
                    mnuItemAcknowledge.Name = "mnuAcknowledgeEvent";
                    
                    if (!eachEvent.IsAcknowledged)
                    {
                        mnuItemAcknowledge.IsEnabled = true;
                    }
                    else
                    {
                        mnuItemAcknowledge.IsEnabled = false;
                    }
                    mnuItemAcknowledge.Click += OnContextMenuItemClick;

                    MenuItem mnuItemExtractVideo = new MenuItem();
                    mnuItemExtractVideo.Header = Application.Current.FindResource("menuHeaderExtractVideo").ToString();
                    mnuItemExtractVideo.Name = "mnuExtractVideo";
                    mnuItemExtractVideo.Click += OnContextMenuItemClick;

                    if (!eachEvent.HasAvailableVideo() || !m_configMngr.HasPermissionForCamera(eachEvent.SsgId, eachEvent.CamId, VCM.VCM_PermissionType.PlaybackVideo))
                    {
                        mnuItem.IsEnabled = false;
                        mnuItemExtractVideo.IsEnabled = false;
                    }
                    else if (!m_configMngr.HasPermissionForCamera(eachEvent.SsgId, eachEvent.CamId, VCM.VCM_PermissionType.ExtractVideo))
                    {
                        // If Extract not permitted , disable the extract Menu
                        mnuItemExtractVideo.IsEnabled = false;
                    }

                    List<Object> list = new List<object>();
                    list.Add(mnuItem);
                    list.Add(mnuItemAcknowledge);
                    list.Add(mnuItemExtractVideo);

                    contextMnu.ItemsSource = list;
                    contextMnu.ContextMenuClosing += contextMenu_Closing;
                    selectedItem.ContextMenu = contextMnu;
                    selectedItem.ContextMenu.IsOpen = true;
                    SetMainWindowAcknowledgeEventState(eachEvent);
                }
            }
        }

        /// <summary>
        /// Focus returns to the selected row when the menu closes.
        /// </summary>
        private void contextMenu_Closing(Object source, ContextMenuEventArgs e)
        {
            m_focusFlag = true;
            FocusOnSelectedItem();
        }



        /// <summary>
        /// Called when user clicks on this item...
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void OnItemMouseClick(Object sender, MouseButtonEventArgs args)
        {            
            // Also called with null arguments from OnWindowActivated; only the current selection
            // matters.
            UpdateViewEventButtonState();
        }

        /// <summary>
        /// The View button needs available video and playback permission for the row's camera; the
        /// main window's acknowledge state follows the selection.
        /// </summary>
        private void UpdateViewEventButtonState()
        {
            EventItem selectedEvent = controlListViewSearchEventsList.SelectedItem as EventItem;
            if (selectedEvent != null)
            {
                if (selectedEvent.HasAvailableVideo() && m_configMngr.HasPermissionForCamera(selectedEvent.SsgId, selectedEvent.CamId, VCM.VCM_PermissionType.PlaybackVideo))
                {
                    controlButtonViewEvent.IsEnabled = true;
                }
                else
                {
                    controlButtonViewEvent.IsEnabled = false;
                }
                SetMainWindowAcknowledgeEventState(selectedEvent);
            }
            else
            {
                SetMainWindowAcknowledgeEventState(null);
            }
            
        }

        /// <summary>
        /// The main window receives the row only when it is unacknowledged; acknowledged rows and
        /// an empty selection both send null. Nothing is sent while no delegate is registered.
        /// </summary>
        private void SetMainWindowAcknowledgeEventState(EventItem item)
        {
            if (m_setAcknowledgeEventStateDelegates != null)
            {
                if (item != null)
                {
                    if (item.IsAcknowledged)
                    {
                        m_setAcknowledgeEventStateDelegates(null);
                    }
                    else
                    {
                        m_setAcknowledgeEventStateDelegates(item);
                    }
                }
                else
                {
                    m_setAcknowledgeEventStateDelegates(null);
                }
            }
        }

        public void OnItemContainersGeneratorStatusChanged(object sender, EventArgs e)
        {
            FocusOnSelectedItem();
        }
       
        /// <summary>
        /// With the left button held and a row selected, drags the selected row, not necessarily
        /// the one under the pointer, to a video window; ignored during a search.
        /// </summary>
        private void OnItemMouseMove(Object sender, MouseEventArgs e)
        {
            if (m_isSearchOngoing)
            {
                return;
            }

            ListViewItem draggedItem = sender as ListViewItem;

            if (draggedItem != null)
            {
               
                if (controlListViewSearchEventsList.SelectedItems.Count != 0 && e.LeftButton == MouseButtonState.Pressed)
                {
                    EventItem eachEvent = controlListViewSearchEventsList.SelectedItem as EventItem;
                    if (eachEvent != null)
                    {
                        ViewerUIUtilities.GetCurMainWindow().LytUIMngr.DragItemToVideoWindow(this, eachEvent);
                    }
                }

            }

        }
        #endregion

        /// <summary>
        /// returns which header is selected for toggle button action
        /// </summary>
        /// <returns></returns>
        private GridViewColumnHeader GetHeader()
        {
            // Maps the current column to its header so that header clicks continue from a sort
            // chosen in a menu; column 6 and any other value give the tags header.
            switch (m_columnToSortOrFilter)
            {
                case 1:
                    return controlGridViewColumnHeader002;

                case 2:
                    return GridViewColumnHeaderSsgInEventSearchWindow;

                case 3:
                    return controlGridViewColumnHeader003;

                case 4:
                    return controlGridViewColumnHeader004;

                case 5:
                    return controlGridViewColumnHeader005;

                default:
                    return controlGridViewColumnHeader006;
            }
        }

        /// <summary>
        /// Shared by all sort/filter menu items, which are told apart by header text. Sorting
        /// records the column and direction and syncs the header-click state. "All" removes the
        /// column's filter and bullet. Any other item is a value, stored for its bullet with
        /// doubled underscores and applied as a criterion with single ones. The view is refreshed
        /// in every case.
        /// </summary>
        private void OnToggleSortClick(object sender, RoutedEventArgs args)
        {
            if (sender == null)
            {
                return;
            }

            if (sender is MenuItem)
            {
                MenuItem currentItem = (MenuItem)sender;

                if (currentItem != null)
                {
                    if (currentItem.Header.Equals((string)Application.Current.FindResource("MenuItemAscending")))
                    {                        
                        Sort(m_columnToSortOrFilter, ListSortDirection.Ascending);
                        m_sortedColumnIndex = m_columnToSortOrFilter;
                        m_sortedColumnValue = (int)ListSortDirection.Ascending;

                        m_sortDirection = ListSortDirection.Ascending;
                        m_lastSelectedHeader = GetHeader();
                    }
                    else if (currentItem.Header.Equals((string)Application.Current.FindResource("MenuItemDescending")))
                    {
                        Sort(m_columnToSortOrFilter, ListSortDirection.Descending);

                        m_sortedColumnIndex = m_columnToSortOrFilter;
                        m_sortedColumnValue = (int)ListSortDirection.Descending;

                        m_sortDirection = ListSortDirection.Descending;
                        m_lastSelectedHeader = GetHeader();
                    }
                    else if (currentItem.Header.Equals((string)Application.Current.FindResource("MenuItemAll")))
                    {                        
                        OnRemoveFilter();

                        if (m_FilterBulletList.ContainsKey(m_columnToSortOrFilter))
                        {
                            m_FilterBulletList.Remove(m_columnToSortOrFilter);
                        }
                    }
                    else
                    {
                        string header = (string)(currentItem.Header);
                        if (m_FilterBulletList.ContainsKey(m_columnToSortOrFilter))
                        {
                            m_FilterBulletList.Remove(m_columnToSortOrFilter);
                        }
                        m_FilterBulletList.Add(m_columnToSortOrFilter, header);

                        header = header.Replace("__", "_");
                        OnFilter(header);

                    }
                }
            }
            RefreshView();            

        }

        private void OnFilterTagsOkClick(object sender, RoutedEventArgs e)
        {
            // The selected tags arrive as the event's Source list; an empty list turns the tag
            // filter off.
            m_tagsCollection = (List<string>)e.Source;
            if (m_tagsCollection.Count == 0)
            {
                m_isTagsFilterEnabled = false;
                m_tagsCollection.Clear();
                SetFilterButtonImage(m_currentlyUsedToggleButton, false);
            }
            else
            {
                m_isTagsFilterEnabled = true;
                SetFilterButtonImage(m_currentlyUsedToggleButton, true);
            }

            RefreshView();
        }

        private void SetFilterButtonImage(Button btn, Boolean IsFilterOn)
        {
            // The button's Content must be an Image; only its Source is swapped.
            Image img = (Image)btn.Content;
            if (IsFilterOn)
            {
                img.Source = ((Image)Application.Current.FindResource("FilterOnArrow")).Source;
            }
            else
            {
                img.Source = ((Image)Application.Current.FindResource("FilterOffArrow")).Source;
            }
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {            
            // Hides the window at once, without the 100 ms timer used on the Closing path.
            m_eventSearch.Visibility = Visibility.Hidden;
            CloseEventSearch();
            m_isEventSearchHiding = true;
           
        }

        /// <summary>
        /// Stops the request and the adder loop, clears the main window's acknowledge state,
        /// reapplies the last sort, clears the counters and unlocks the controls.
        /// </summary>
        private void CloseEventSearch()
        {
            if (ViewerUIUtilities.GetAllMainWindows().Count <= 1)
            {
                m_isEventSearchClosed = true;
            }

            SetMainWindowAcknowledgeEventState(null);

            m_acceptingEvents = false;
            // With this false the adder loop exits, and OnReceiveCacheData queues nothing until a
            // new adder thread starts.
            m_eventAdderThreadIsRunning = false;
            m_eventMngr.StopEventsRequest(m_pastClientId);

            // Sort it by Time again
            Sort(m_sortedColumnIndex, (ListSortDirection)m_sortedColumnValue);

            ResetEventCounters();

            UpdateControlState(true);
        }

        private void OnViewEventClick(object sender, RoutedEventArgs e)
        {
            // Like the double-click, disabled while a search runs.
            if (m_isSearchOngoing)
            {
                return;
            }

            EventItem item = controlListViewSearchEventsList.SelectedItem as EventItem;
            if (item != null)
            {
                ViewerUIUtilities.GetCurMainWindow().LytUIMngr.PlaySingleEvent(item);
            }
        }

      

        #region Event Acceptance Methods

        /// <summary>
        /// Called by the event manager with each batch. Under the lock, an adder thread starts only
        /// when none is running and events are accepted, and the flag is set before Start so a
        /// second caller starts no second thread. Batches are queued only while a thread runs;
        /// others are dropped.
        /// </summary>
        public void OnReceiveCacheData(string groupId, string cameraId, Collection<EVT.EventInfo> events)
        {
            EventAddStruct addStruct = new EventAddStruct(groupId, cameraId, events);

            lock (m_eventAddStructQueueLock)
            {
                if (!m_eventAdderThreadIsRunning && m_acceptingEvents)
                {
                    Thread eventAdderThread = new Thread(EventAdderThreadStart);
                    m_eventAdderThreadIsRunning = true;
                    eventAdderThread.Start();
                }

                if (m_eventAdderThreadIsRunning)
                {
                    m_eventAddStructQueue.Enqueue(addStruct);
                }
            }
        }

        /// <summary>
        /// Takes one batch at a time under the lock and hands it to AddEvent through
        /// Dispatcher.Invoke at ApplicationIdle priority. Invoke waits until the UI thread has
        /// finished, so batches are added in arrival order. A batch with null events runs the
        /// completion handler and ends the loop.
        /// </summary>
        private void EventAdderThreadStart()
        {
            while (m_eventAdderThreadIsRunning && m_acceptingEvents)
            {
                bool bEmpty = true;
                EventAddStruct addStruct = new EventAddStruct();

                // Try to block as little as possible
                lock (m_eventAddStructQueueLock)
                {
                    if (m_eventAddStructQueue.Count > 0)
                    {
                        addStruct = m_eventAddStructQueue.Dequeue();
                        bEmpty = false;
                    }
                }

                if (bEmpty)
                {
                    // An empty queue is polled again after 100 ms.
                    Thread.Sleep(100);
                    continue;
                }
                if (addStruct.events != null)
                {
                    Dispatcher.Invoke(m_OnReceiveNotificationToAddEventHandler, DispatcherPriority.ApplicationIdle,
                                      addStruct.groupId,
                                      addStruct.cameraId,
                                      addStruct.events);
                }
                else
                {
                    Dispatcher.Invoke(m_onReceiveCompletedNotificationHandler, DispatcherPriority.ApplicationIdle);
                    break;
                }
            }
            // On exit the flag is cleared and leftover batches dropped under the lock, so the next
            // OnReceiveCacheData starts a fresh thread with an empty queue.
            lock (m_eventAddStructQueueLock)
            {
                m_eventAdderThreadIsRunning = false;
                m_eventAddStructQueue.Clear();
            }
        }

        /// <summary>
        /// End of search: trims per-type overflow, reapplies the sort and unlocks the controls.
        /// </summary>
        private void OnReceiveCompletedNotification()
        {
            RemoveOldestEvent();
            Sort(m_sortedColumnIndex, (ListSortDirection)m_sortedColumnValue);
            UpdateControlState(true);
        }

        /// <summary>
        /// Turns one batch into rows on the UI thread.
        /// </summary>
        private void AddEvent(string groupId, string cameraId, Collection<EVT.EventInfo> events)
        {
            Collection<string> connectedSsgIdCol = SSC.SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds();

            // The batch is dropped when collecting has stopped, when its SSG is no longer
            // connected, or when the batch, group id or camera id is missing. An empty camera id
            // is allowed and means events without a camera.
            if (!m_acceptingEvents || !connectedSsgIdCol.Contains(groupId) || events == null || string.IsNullOrEmpty(groupId) || string.Equals(cameraId, null))
            {
                return;
            }

            Collection<EventItem> eventItems = new Collection<EventItem>();
            if (events.Count > 0)
            {
                string camDisplayableName = string.Empty;
                string eventDescription = string.Empty;
                string ssgName = string.Empty;
                Collection<string> tagCollection = new Collection<string>();
                Collection<string> hostNameOrIPCollection = new Collection<string>();

                VCM.VCM_ConfigMngr cfgMngr = VCM.VCM_ConfigMngr.GetInstance();
                ssgName = cfgMngr.GetSsgName(groupId);

                // Names, tags and hosts are looked up once per batch. A camera uses the host of
                // its storage server; without a camera, every storage-server IP of the SSG is used
                // for description matching.
                if (!string.IsNullOrEmpty(cameraId))
                {
                    camDisplayableName = cfgMngr.GetCameraName(groupId, cameraId);
                    tagCollection = cfgMngr.GetCameraTags(groupId, cameraId);
                    string ssId = cfgMngr.GetCameraServerObjId(groupId, cameraId);
                    hostNameOrIPCollection.Add(cfgMngr.GetCameraHostNameOrIp(groupId, ssId));
                }
                else
                {
                    hostNameOrIPCollection = cfgMngr.GetSsIpListOfSsg(groupId);
                }

                EventItem newEvtItem = null;

                // Advanced mode also checks the event-type, state and priority combo boxes,
                // skipping each check when its "all" entry is selected.
                if (m_advancedSearchOpen)
                {
                    for (int i = 0; i < events.Count; i++)
                    {
                        if (
                            CheckIfDisplayableEvent(events[i]) &&
                            (controlComboBoxItemEventsAll.IsSelected || CheckIfIncludedInTypeSearch(events[i])) &&
                            (controlComboBoxItemEventStateAll.IsSelected || CheckIfInSelectedState(events[i])) &&
                            (controlComboBoxItemPrioritiesAll.IsSelected || CheckIfInSelectedPriority(events[i])) &&
                            (IsDescriptionTextEmpty() || CheckIfIncludedInDescription(camDisplayableName, events[i], tagCollection, groupId, cameraId, hostNameOrIPCollection)) &&
                            !CheckifEventDescriptionIsNone(groupId, cameraId, events[i])
                            )
                        {
                            // For events without a camera, the camera column shows a
                            // storage-server name taken from the event.
                            if (string.IsNullOrEmpty(cameraId))
                            {
                                camDisplayableName = ViewerUIUtilities.SetToSSName(events[i], camDisplayableName);
                            }
                            newEvtItem = new EventItem(groupId, cameraId, events[i].SsId, camDisplayableName, events[i], tagCollection, ssgName);

                            eventDescription = ViewerUIUtilities.FormatEventDescriptionForDlgDisplay(newEvtItem.EventDescription, newEvtItem.Type, groupId);
                            newEvtItem.EventDescription = eventDescription;

                            // In "unacknowledged" mode, rows already acknowledged in the live
                            // events list are left out.
                            if (IsUsingNonEventType())
                            {
                                if (!LiveEventsList.GetInstance().EventsGridInstance.IsAcknowledged(newEvtItem))
                                {
                                    eventItems.Add(newEvtItem);
                                }
                            }
                            else
                            {
                                eventItems.Add(newEvtItem);
                            }
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < events.Count; i++)
                    {
                        if (
                            CheckIfDisplayableEvent(events[i]) &&
                            (IsDescriptionTextEmpty() || CheckIfIncludedInDescription(camDisplayableName, events[i], tagCollection, groupId, cameraId, hostNameOrIPCollection)) &&
                            !CheckifEventDescriptionIsNone(groupId, cameraId, events[i])
                            )
                        {
                            if (string.IsNullOrEmpty(cameraId))
                            {
                                camDisplayableName = ViewerUIUtilities.SetToSSName(events[i], camDisplayableName);
                            }
                            newEvtItem = new EventItem(groupId, cameraId, events[i].SsId, camDisplayableName, events[i], tagCollection, ssgName);

                            eventDescription = ViewerUIUtilities.FormatEventDescriptionForDlgDisplay(newEvtItem.EventDescription, newEvtItem.Type, groupId);
                            newEvtItem.EventDescription = eventDescription;

                            eventItems.Add(newEvtItem);
                        }
                    }
                }
            }
            AddEventsToCollection(eventItems);
        }

        /// <summary>
        /// Marks rows already acknowledged in the live list and copies their flash duration from
        /// it; nothing is added once collecting has stopped.
        /// </summary>
        private void AddEventsToCollection(Collection<EventItem> eventItems)
        {
            Collection<EventItem> newItems = new Collection<EventItem>();
            if (m_acceptingEvents)
            {
                // Single instance
                LiveEventsList LEM = LiveEventsList.GetInstance();

                for (int i = 0; i < eventItems.Count; i++)
                {
                    if (LEM.EventsGridInstance.IsAcknowledged(eventItems[i]))
                    {
                        eventItems[i].IsAcknowledged = true;
                    }

                    eventItems[i].FlashDuration = LEM.EventsGridInstance.GetFlashDuration(eventItems[i]);

                    newItems.Add(eventItems[i]);
                }
                AddToCollection(newItems);
            }
        }

        /// <summary>
        /// Unacknowledged rows joining a non-empty list take the current blink phase, so they flash
        /// in step with rows already shown. After adding and counting, filters that now match
        /// nothing are reset, the view is refreshed and rows over the caps are trimmed.
        /// </summary>
        private void AddToCollection(Collection<EventItem> items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (!items[i].IsAcknowledged && m_events.Count > 0)
                {
                    items[i].IsBoldText = m_isEventBold;
                }

                m_events.Add(items[i]);
                UpdateEventTypeCount(items[i]);
            }

            CheckTagsIfShowAllEvents();
            CheckCamNameIfShowAllEvents();
            CheckSsgNameIfShowAllEvents();
            RefreshView();
            RemoveExcessEvents();
        }


        /// <summary>
        /// Linear search that ignores the acknowledged flag when comparing.
        /// </summary>
        private bool CheckIfInCollection(EventItem item)
        {
            for (int i = 0; i < m_events.Count; i++)
            {
                if (item.CompareToWithoutAcknowledgement(m_events[i]))
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Two refreshes per call. In the first, with m_isCollecting true, the active filters run
        /// and fill m_acceptedEventsList in sorted order. The second shows only rows from that list
        /// within its last EventsListLimit positions. Nothing happens before the view exists.
        /// </summary>
        public void RefreshView()
        {
            if (m_srcSearchEventsList != null && m_srcSearchEventsList.View != null)
            {
                m_acceptedEventsList.Clear();

                m_isCollecting = true;
                m_srcSearchEventsList.View.Refresh();
                m_isCollecting = false;
                m_srcSearchEventsList.View.Refresh();
            }
        }

        /// <summary>
        /// this function checks whether the search criteria is being used to display all events
        /// if not,the search criteria is set to show all events
        /// </summary>
        private void CheckTagsIfShowAllEvents()
        {
            // Clears the tag filter when no row carries any selected tag, so a filter left from an
            // earlier search cannot hide every row. An empty list keeps the filter, and the scan
            // stops at the first match.
            if (m_tagsCollection.Count > 0)
            {
                int countUsedTag = 0;
                int eventCount = m_events.Count;

                bool stopLoop = false;
                for (int i = 0; i < eventCount; i++)
                {
                    Collection<string> tags = m_events[i].Tags; 
                    foreach (string tag in tags)
                    {
                        if (m_tagsCollection.Contains(tag))
                        {
                            countUsedTag++;
                            stopLoop = true;
                            break;
                        }
                    }
                    if (stopLoop)
                    {
                        break;
                    }
                }

                if (eventCount > 0 && countUsedTag == 0)
                {
                    m_isTagsFilterEnabled = false;
                    m_tagsCollection.Clear();
                    if(m_TagButton != null)
                    {
                        SetFilterButtonImage(m_TagButton, false);
                    }
                }
            }
        }

        /// <summary>
        /// this function is to check if search camera name exist in the event list or not.
        /// If not exist, reset camera name filter and show all events.
        /// otherwise, show the events with specified camera name.
        /// </summary>
        private void CheckCamNameIfShowAllEvents()
        {
            // Clears the camera filter and its bullet when no row has that camera name; an empty
            // list keeps the filter.
            if (!string.IsNullOrEmpty(m_cameraCriteria))
            {
                int countCamName = 0;
                int eventCount = m_events.Count;

                for (int i = 0; i < eventCount; i++)
                {
                    if (m_cameraCriteria.Equals(m_events[i].CameraName))
                    {
                        countCamName++;
                        break;
                    }
                }
                if (eventCount > 0 && countCamName == 0)
                {
                    m_isCameraNameFilterEnabled = false;
                    m_cameraCriteria = string.Empty;
                    
                    if (m_FilterBulletList.ContainsKey(3)) //Specifies the Camera column
                    {
                        m_FilterBulletList.Remove(3);
                    }
                    if(m_CamButton != null)
                    {
                        SetFilterButtonImage(m_CamButton, false);
                    }
                }
            }
        }

        /// <summary>
        /// this function resets the ssg name filter as soon as an event of another ssg is in the list.
        /// </summary>
        private void CheckSsgNameIfShowAllEvents()
        {
            // Clears the SSG filter as soon as any row comes from another SSG name, so with rows
            // from two SSGs the filter cannot stay on.
            if (!string.IsNullOrEmpty(m_ssgCriteria))
            {
                string currentEventSsgName = string.Empty;

                for (int i = 0; i < m_events.Count; i++)
                {
                    currentEventSsgName = m_events[i].SsgName;
                    if (!string.Equals(m_ssgCriteria, currentEventSsgName))
                    {
                        m_isSsgNameFilterEnabled = false;
                        m_ssgCriteria = string.Empty;

                        if (m_FilterBulletList.ContainsKey(2)) //Specifies the SSG column
                        {
                            m_FilterBulletList.Remove(2);
                        }
                        if(m_ssgButton != null)
                        {
                            SetFilterButtonImage(m_ssgButton, false);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether the event may be shown in the list.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private bool CheckIfDisplayableEvent(EVT.EventInfo info)
        {
            // File-deleted events are never shown. Operation events are shown only when the text
            // after the last '&' in their specific data parses to 1: "x&y&1" is shown, "x&2" and
            // "x&a" are not, and without '&' the whole text is parsed.
            if(info.Type == EVT.EventType.EVT_ET_CC_FILE_DELETED)
            {
                return false;
            }

            if(info.Type == EVT.EventType.EVT_ET_OPERATION)
            {
                char delimiter = '&';
                string digits = info.EventSpecificData.Remove(0, info.EventSpecificData.LastIndexOf(delimiter) + 1);

                int edsValue = 0;
                if(Int32.TryParse(digits, out edsValue))
                {
                    if (edsValue != 1)
                    {
                        return false;    
                    }
                }
                else
                {
                    return false;
                }
                
            }
            return true;
        }

        /// <summary>
        /// State "On" means 1 and "Off" means 0. Any other selection returns false, but AddEvent
        /// tests the "all" entry first.
        /// </summary>
        private bool CheckIfInSelectedState(EVT.EventInfo eventInfo)
        {
            if (controlComboBoxItemEventStateOn.IsSelected)
            {
                if (eventInfo.State == 1)
                {
                    return true;
                }
            }
            else if (controlComboBoxItemEventStateOff.IsSelected)
            {
                if (eventInfo.State == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches the selected priority entry with the event's priority; when no entry is selected
        /// it returns false.
        /// </summary>
        private bool CheckIfInSelectedPriority(EVT.EventInfo eventInfo)
        {
            if (controlComboBoxItemPrioritiesVeryHigh.IsSelected)
            {
                if(eventInfo.Priority == EVT.EventPriority.Highest)
                {
                    return true;
                }
            }
            else if (controlComboBoxItemPrioritiesHigh.IsSelected)
            {
                if (eventInfo.Priority == EVT.EventPriority.High)
                {
                    return true;
                }
            }
            else if (controlComboBoxItemPrioritiesMedium.IsSelected)
            {
                if (eventInfo.Priority == EVT.EventPriority.Medium)
                {
                    return true;
                }
            }
            else if (controlComboBoxItemPrioritiesLow.IsSelected)
            {
                if (eventInfo.Priority == EVT.EventPriority.Low)
                {
                    return true;
                }
            }
            else if (controlComboBoxItemPrioritiesVeryLow.IsSelected)
            {
                if (eventInfo.Priority == EVT.EventPriority.Lowest)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Check events whether the description string contains substring of any fields of the event item. This include camera name, event description ( e.g. Motion, Sensor, Operator, Custom, Custom & More ), event specific data, event source ip(Host name or ip).
        /// </summary>
        /// <param name="cameraName">the camera name</param>
        /// <param name="eventInfo">the event information of the event item</param>
        /// <param name="tags"></param>
        /// <param name="ssgId"></param>
        /// <param name="camId"></param>
        /// <param name="hostNameOrIPs"></param>
        /// <returns>true, if the criteria is found, otherwise false.</returns>
        private bool CheckIfIncludedInDescription(string cameraName, EVT.EventInfo eventInfo, Collection<string> tags, string ssgId, string camId, Collection<string> hostNameOrIPs)
        {
            // Case-insensitive substring search for the description text in the camera name, the
            // tags, the hosts or IPs, the priority label and then the formatted event description;
            // the first hit returns true. For example "front" matches a camera named "Front Door".
            string desc = GetDescriptionString().ToLower();
            if (cameraName.ToLower().Contains(desc))
            {
                return true;
            }

            int index;
            for (index = 0; index < tags.Count; index++)
            {
                if (tags[index].ToLower().Contains(desc))
                {
                    return true;
                }
            }

            for (index = 0; index < hostNameOrIPs.Count; index++)
            {
                if (hostNameOrIPs[index].ToLower().Contains(desc.ToLower()))
                {
                    return true;
                }
            }

            string priority = string.Empty;
            switch (eventInfo.Priority)
            {
                case EVT.EventPriority.Highest:
                    {
                        priority = (string)Application.Current.FindResource("EventsPriorityLabelVeryHigh");
                        break;
                    }
                case EVT.EventPriority.High:
                    {
                        priority = (string)Application.Current.FindResource("EventsPriorityLabelHigh");
                        break;
                    }
                case EVT.EventPriority.Medium:
                    {
                        priority = (string)Application.Current.FindResource("EventsPriorityLabelMedium");
                        break;
                    }
                case EVT.EventPriority.Low:
                    {
                        priority = (string)Application.Current.FindResource("EventsPriorityLabelLow");
                        break;
                    }
                case EVT.EventPriority.Lowest:
                    {
                        priority = (string)Application.Current.FindResource("EventsPriorityLabelVeryLow");
                        break;
                    }
                default:
                    break;
            }

            if (!string.IsNullOrEmpty(priority))
            {
                if (priority.ToLower().Contains(desc))
                {
                    return true;
                }
            }

            string eventDescription = ViewerUIUtilities.GetEventDescription(eventInfo, ssgId, camId);
            eventDescription = ViewerUIUtilities.FormatEventDescriptionForDlgDisplay(
                                                    eventDescription, eventInfo.Type, ssgId);
            if (eventDescription.ToLower().Contains(desc))
            {
                return true;
            }

            return false;
        }

        private bool CheckifEventDescriptionIsNone(string ssgId, string camId, EVT.EventInfo eventInfo)
        {
            // True when the event's description is the localized "none" text; AddEvent skips such
            // events.
            string eventDescription = ViewerUIUtilities.GetEventDescription(eventInfo, ssgId, camId);
            if (string.Compare(eventDescription, Application.Current.FindResource("EventTypeDescriptionNone").ToString()) == 0)
            {
                return true;
            }
            return false;

        }

        private bool CheckIfIncludedInTypeSearch(EVT.EventInfo eventInfo)
        {
            // "Unacknowledged" is not an event type, so every type passes here and AddEvent
            // applies the acknowledgement check instead.
            if (IsUsingNonEventType())
            {
                return true;
            }

            EVT.EventType typeCriteria = EVT.EventType.SensorEvent;
            int stateCriteria = -1;

            GetTypeAndStateOfSearchCriteria(ref typeCriteria, ref stateCriteria);

            if (typeCriteria == EVT.EventType.Motion ||
                typeCriteria == EVT.EventType.Sensor ||
                typeCriteria == EVT.EventType.EVT_ET_OPERATION ||
                typeCriteria == EVT.EventType.RecordingRateReduced ||
                typeCriteria == EVT.EventType.CameraError ||
                typeCriteria == EVT.EventType.StorageServerStartingStopping ||
                typeCriteria == EVT.EventType.StorageServerError
                )
            {
                if (eventInfo.Type == typeCriteria)
                {
                    return true;
                }
            }
            else if (typeCriteria == EVT.EventType.EVT_ET_PLUGIN)
            {
                if (eventInfo.Type == typeCriteria)
                {                    
                    string evtFilterDescription = ViewerUIUtilities.GetEventFilterDescription(eventInfo.Type, eventInfo.State, eventInfo.EventSpecificData);
                    string pluginInEvent = ViewerUIUtilities.GetPluginCriteria(evtFilterDescription);

                    // The combo index minus PluginMenuItemIdx gives a plugin enum, which maps to a
                    // fixed plugin name; that name must exactly equal the plugin part of the
                    // event's filter description. An index matching none of the four leaves an
                    // empty name.
                    EVT.SSPlugins pluginIdx = (EVT.SSPlugins)(controlComboBoxEvents.SelectedIndex - PluginMenuItemIdx);
                    String pluginContainsInEvent = String.Empty;

                    if (pluginIdx == EVT.SSPlugins.DLC_SYS_PLUGIN_LINKED_EVENT_DETECTION)
                    {
                        pluginContainsInEvent = "Linked Event";
                    }
                    else if (pluginIdx == EVT.SSPlugins.DLC_SYS_PLUGIN_SCREAM_DETECTION)
                    {
                        pluginContainsInEvent = "Scream Detection";
                    }
                    else if (pluginIdx == EVT.SSPlugins.DLC_SYS_PLUGIN_VOLUME_DETECTION)
                    {
                        pluginContainsInEvent = "Volume Detection";
                    }
                    else if (pluginIdx == EVT.SSPlugins.DLC_SYS_PLUGIN_INTELLIGENT_FUNCTION)
                    {
                        pluginContainsInEvent = "Intelligent Function";
                    }

                    if (string.Equals(pluginContainsInEvent, pluginInEvent))
                    {
                        return true;
                    }
                }
            }
            else if (typeCriteria == EVT.EventType.RecordingSuspendedDiskLimit)
            {
                if (eventInfo.Type == EVT.EventType.RecordingResumedDiskLimit || eventInfo.Type == typeCriteria)
                {
                    return true;
                }
            }
            else if (typeCriteria == EVT.EventType.CameraFilesDeleted)
            {
                if (eventInfo.Type == EVT.EventType.EventListCleaned || eventInfo.Type == typeCriteria)
                {
                    return true;
                }
            }
            else
            {
                if (eventInfo.Type == typeCriteria && eventInfo.State == stateCriteria)
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsUsingNonEventType()
        {
            if (controlComboBoxItemEventTypeUnacknowledged.IsSelected)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirrors GetTypeAndStateOfFilterCriteria for the event combo box. "Unacknowledged"
        /// returns with the defaults untouched, and the four plugin entries all map to the plugin
        /// type.
        /// </summary>
        private void GetTypeAndStateOfSearchCriteria(ref EVT.EventType typeCriteria, ref int stateCriteria)
        {
            if (controlComboBoxItemEventTypeMotion.IsSelected)
            {
                typeCriteria = EVT.EventType.Motion;
            }
            else if (controlComboBoxItemEventTypeSensor.IsSelected)
            {
                typeCriteria = EVT.EventType.Sensor;
            }
            else if (controlComboBoxItemEventTypeManualExternal.IsSelected)
            {
                typeCriteria = EVT.EventType.EVT_ET_OPERATION;
            }
            else if (controlComboBoxItemEventTypeUnacknowledged.IsSelected)
            {
                return;
            }
            else if (controlComboBoxItemEventTypeRecordingStarted.IsSelected)
            {
                typeCriteria = EVT.EventType.Recording;
                stateCriteria = 1;
            }
            else if (controlComboBoxItemEventTypeRecordingStopped.IsSelected)
            {
                typeCriteria = EVT.EventType.Recording;
                stateCriteria = 0;
            }
            else if (controlComboBoxItemEventTypeRecordingRateReduced.IsSelected)
            {
                typeCriteria = EVT.EventType.RecordingRateReduced;
                // state is irrelevant, so set it to -1
                stateCriteria = -1;
            }
            else if (controlComboBoxItemEventTypeLowDiskWarning.IsSelected)
            {
                typeCriteria = EVT.EventType.LowDiskWarning;
                // state is irrelevant, so set it to -1
                stateCriteria = -1;
            }
            else if (controlComboBoxItemEventTypeCameraFilesDeleted.IsSelected)
            {
                typeCriteria = EVT.EventType.CameraFilesDeleted;
                // state is irrelevant, so set it to -1
                stateCriteria = -1;
            }
            else if (controlComboBoxItemEventTypeDeletionDueToLowDiskSpace.IsSelected)
            {
                typeCriteria = EVT.EventType.DeletionDueToLowDiskSpace;
                // state is irrelevant, so set it to -1
                stateCriteria = -1;
            }
            else if (controlComboBoxItemEventTypeRecordingSuspendedDueToLowDiskSpace.IsSelected)
            {
                typeCriteria = EVT.EventType.RecordingSuspendedDiskLimit;
                stateCriteria = 1;
            }
            else if (controlComboBoxItemEventTypeCameraCommunicationError.IsSelected)
            {
                typeCriteria = EVT.EventType.CameraError;
            }
            else if (controlComboBoxItemEventTypeStorageServerStartingStopping.IsSelected)
            {
                typeCriteria = EVT.EventType.StorageServerStartingStopping;
            }
            else if (controlComboBoxItemEventTypeStorageServerCommunicationError.IsSelected)
            {
                typeCriteria = EVT.EventType.StorageServerError;
            }
            else if (ComboBoxItemEventTypeLinkedEventInEventSearch.IsSelected ||
                     ComboBoxItemEventTypeScreamDetectionInEventSearch.IsSelected ||
                     ComboBoxItemEventTypeVolumeDetectionInEventSearch.IsSelected ||
                     ComboBoxItemEventTypeIntelligentFunctionInEventSearch.IsSelected)
            {
                typeCriteria = EVT.EventType.EVT_ET_PLUGIN;
            }
        }

        /// <summary>
        /// Runs on the timer's thread: the timer pauses, the flash update is posted to the
        /// dispatcher without waiting, and the timer restarts.
        /// </summary>
        public void OnTimerElapsedHandler(object sender, System.EventArgs e)
        {
            m_ackTimer.Stop();
            RefreshDelegate eventToFlash = SetTextToFlash;
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, eventToFlash);
            m_ackTimer.Start();
        }

        /// <summary>
        /// Sets the events whose bool value is false to flash
        /// </summary>
        private void SetTextToFlash()
        {
            // On each tick, an unacknowledged row with flash time left toggles bold and loses 0.5,
            // and once its time runs out it stays bold; acknowledged rows are plain. With
            // FlashDuration 2 starting plain: bold 1.5, plain 1.0, bold 0.5, plain 0, then bold
            // from the fifth tick on. m_isEventBold records whether any row went bold this tick.
            bool isContainsBold = false;

            for (int i = 0; i < m_events.Count; i++)
            {
                if (m_events[i].IsAcknowledged == false)
                {
                    if (m_events[i].FlashDuration > 0)
                    {
                        if (m_events[i].IsBoldText == false)
                        {
                            m_events[i].IsBoldText = true;
                            isContainsBold = true;
                        }
                        else
                        {
                            m_events[i].IsBoldText = false;
                        }

                        m_events[i].FlashDuration -= 0.5;
                    }
                    else
                    {
                        m_events[i].IsBoldText = true;
                        isContainsBold = true;
                    }
                }
                else
                {
                    m_events[i].IsBoldText = false;
                }
            }

            m_isEventBold = isContainsBold;
        }

        /// <summary>
        /// Cleans up the resources which are had access to prior to closing
        /// this window.
        /// </summary>
        private void CleanUp()
        {
            // Called from ReleaseInstance before Close.
            m_timer.Stop();
            m_eventMngr.DeregisterPastClient(m_pastClientId);
            m_eventAdderThreadIsRunning = false;
        }

        /// <summary>
        /// Unregisters the four configuration callbacks added during setup and disposes the flash
        /// timer.
        /// </summary>
        public void Dispose()
        {
            ViewerUIUtilities.VcmConfigMngr.UnregisterClient(OnConfigUpdate);
            ViewerUIUtilities.VcmConfigMngr.UnregisterForObservableCollectionChanged(ObservableCollectionChanged);
            ViewerUIUtilities.VcmConfigMngr.UnregisterForObservableCollectionUpdated(CameraUpdateReceived);
            ViewerUIUtilities.VcmConfigMngr.UnregisterForUpdateTagName(UpdateEventTags);
            m_ackTimer.Dispose();

            GC.SuppressFinalize(this);
        }

        #endregion Event Acceptance Methods

        /// <summary>
        /// Acts only when the window becomes visible: it takes an owner if it has none, marks the
        /// window open and shown, and starts the flash timer.
        /// </summary>
        private void OnChangeVisibility(Object sender, DependencyPropertyChangedEventArgs e)
        {
            if (m_ackTimer != null)
            {              
                if (this.Visibility == Visibility.Visible)
                {
                    if (m_setWindowOwnerDelegate != null && Owner == null)
                    {
                        m_setWindowOwnerDelegate(this, true);
                    }
                    m_isEventSearchClosed = false;
                    m_isEventSearchHiding = false;
                    m_ackTimer.Start();
                }
            }
        }

        /// <summary>
        /// Passing false locks every criteria control, header and date control and shows the wait
        /// cursor. Passing true unlocks them, enabling the date controls only for "Specific". Stop
        /// and m_isSearchOngoing always take the opposite of the argument.
        /// </summary>
        private void UpdateControlState(bool isSearchCompleted)
        {
            controlButtonSearch.IsEnabled = isSearchCompleted;
            controlButtonAdvancedSearch.IsEnabled = isSearchCompleted;

            controlLabelDescription.IsEnabled = isSearchCompleted;
            controlTextBoxDescription.IsEnabled = isSearchCompleted;

            controlLabelWhen.IsEnabled = isSearchCompleted;
            controlComboBox001.IsEnabled = isSearchCompleted;

            controlLabelPriorityColon.IsEnabled = isSearchCompleted;
            controlComboBox003.IsEnabled = isSearchCompleted;

            controlLabelState.IsEnabled = isSearchCompleted;
            controlComboBox002.IsEnabled = isSearchCompleted;

            controlLabelEventColon.IsEnabled = isSearchCompleted;
            controlComboBoxEvents.IsEnabled = isSearchCompleted;

            LabelActiveFilterInEventSearchWindow.IsEnabled = isSearchCompleted;
            ButtonActiveFilterInEventSearchWindow.IsEnabled = isSearchCompleted;

            controlHeaderedContentControl001.IsEnabled = isSearchCompleted;

            controlGridViewColumnHeader002.IsEnabled = isSearchCompleted;
            GridViewColumnHeaderSsgInEventSearchWindow.IsEnabled = isSearchCompleted;
            controlGridViewColumnHeader003.IsEnabled = isSearchCompleted;
            controlGridViewColumnHeader004.IsEnabled = isSearchCompleted;
            controlGridViewColumnHeader005.IsEnabled = isSearchCompleted;
            controlGridViewColumnHeader006.IsEnabled = isSearchCompleted;

            if (!isSearchCompleted)
            {
                controlDateTimePickerEventSearchDateFrom.Enabled = false;
                controlViewerTimeEditSpinBoxEventSearchSpinFromTime.IsEnabled = false;
                controlDateTimePickerEventSearchDateTo.Enabled = false;
                controlViewerTimeEditSpinBoxEventSearchSpinToTime.IsEnabled = false;
                controlLabelFrom.IsEnabled = false;
                controlLabelTo.IsEnabled = false;

                Cursor = Cursors.Wait;

            }
            else
            {
                EnableOrDisableDateRangeControls();
                Cursor = Cursors.Arrow;

            }
            controlButtonStop.IsEnabled = !isSearchCompleted;
            m_isSearchOngoing = !isSearchCompleted;
        }

        /// <summary>
        /// While the redirect is armed, focus landing on the tag button is sent to the event-name
        /// toggle, and only once.
        /// </summary>
        private void TagsGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (m_listViewFocus)
            {
                controlButtonEventNameToggle.Focus();
                m_listViewFocus = false;
            }
        }

        /// <summary>
        /// Used on disconnect; AddOrEditItemInSsgCollection removes the id here because it is
        /// already listed under its own name.
        /// </summary>
        private void RemoveFromSsgCollection(string ssgId)
        {
            AddOrEditItemInSsgCollection(ssgId, m_configMngr.GetSsgName(ssgId));
        }

        #region
        /// <summary>
        /// A struct holding a collection reference, so copies returned by TryGetValue or foreach
        /// share the same id list; adding or removing ids through a copy changes the dictionary's
        /// entry.
        /// </summary>
        private struct SsgFilterInfo
        {
            private Collection<string> m_ssgIdCollection;
            private string m_ssgName;

            public Collection<string> SsgIdCollection
            {
                get
                {
                    return m_ssgIdCollection;
                }
            }

            public string SsgName
            {
                get
                {
                    return m_ssgName;
                }
                set
                {
                    m_ssgName = value;
                }
            }

            public SsgFilterInfo(string ssgName, string ssgId)
            {
                m_ssgName = ssgName;
                m_ssgIdCollection = new Collection<string>();
                m_ssgIdCollection.Add(ssgId);
            }
        }

        /// <summary>
        /// Copies share one pair list, as with SsgFilterInfo.
        /// </summary>
        private struct TagFilterInfo
        {
            private string m_tagName;
            private Collection<EVT.EVT_SsgCamIdPair> m_ssgTagIdPairList;
            public string TagName
            {
                get
                {
                    return m_tagName;
                }
                set
                {
                    m_tagName = value;
                }
            }

            public Collection<EVT.EVT_SsgCamIdPair> SsgCamIdPairList
            {
                get
                {
                    return m_ssgTagIdPairList;
                }
            }

            public TagFilterInfo(string tagName, EVT.EVT_SsgCamIdPair pair)
            {
                m_tagName = tagName;
                m_ssgTagIdPairList = new Collection<EVT.EVT_SsgCamIdPair>();
                m_ssgTagIdPairList.Add(pair);
            }
        }

        /// <summary>
        /// Reacts only to the camera collection. A removal updates the camera menu, posts the tag
        /// update through CameraUpdateReceived and refreshes the filter button; an addition only
        /// updates the camera menu. Other actions are ignored.
        /// </summary>
        private void ObservableCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (sender.GetType()== typeof(ObservableCollection<VCM.VCM_CameraData>))
            {
                if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    foreach (object item in e.OldItems)
                    {                        
                        VCM.VCM_CameraData camData = item as VCM.VCM_CameraData;
                        
                        ModifyItemInCameraNameCollection(camData);
                        CameraUpdateReceived(VCM.VCM_CameraCollectionPropertyType.FilteredList_RemoveCamera, camData);
                        UpdateFilterButtonName();
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (object item in e.NewItems)
                    {
                        VCM.VCM_CameraData camData = item as VCM.VCM_CameraData;

                        ModifyItemInCameraNameCollection(camData);
                    }
                }
            }          
        }

        /// <summary>
        /// Posts to the dispatcher without waiting: an added camera updates the camera-name menu, a
        /// removed camera updates the tag menu. Other property types and data types do nothing.
        /// </summary>
        private void CameraUpdateReceived(VCM.VCM_CameraCollectionPropertyType propertyType, object objectData)
        {
            Type objecType = objectData.GetType();
            if (objecType == typeof(VCM.VCM_CameraData))
            {
                if (propertyType == VCM.VCM_CameraCollectionPropertyType.FilteredList_AddCamera)
                {
                    VCM.VCM_CameraData data = objectData as VCM.VCM_CameraData;

                    AddItemToCameraNameCollectionDelegate callback = ModifyItemInCameraNameCollection;
                    Dispatcher.BeginInvoke(callback, data);
                }
                else if (propertyType == VCM.VCM_CameraCollectionPropertyType.FilteredList_RemoveCamera)
                {
                    VCM.VCM_CameraData data = objectData as VCM.VCM_CameraData;

                    AddItemToCameraNameCollectionDelegate callback = AddItemToTagCollection;
                    Dispatcher.BeginInvoke(callback, data);
                }
            } 
        }

        /// <summary>
        /// Skipped while the window is closed.
        /// </summary>
        private void UpdateFilterButtonName()
        {
            if (!m_isEventSearchClosed)
            {
                TextBlockInActiveFilterButtonInEventSearchWindow.Text = m_selectedFilterItemName;
            }
        }

        /// <summary>
        /// Opens the XAML-defined filter menu below the button.
        /// </summary>
        private void OnActiveFilterClick(object sender, RoutedEventArgs args)
        {
            ButtonActiveFilterInEventSearchWindow.ContextMenu.PlacementTarget = ButtonActiveFilterInEventSearchWindow;
            ButtonActiveFilterInEventSearchWindow.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            ButtonActiveFilterInEventSearchWindow.ContextMenu.IsOpen = true;
        }
       
        #region KeyCommand handling
        /// <summary>
        /// This method handles key down event occured on the current window.
        /// </summary>
        /// <param name="sender">Window</param>
        /// <param name="e">Key event arguments</param>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Non-repeat key presses go to the current main window's handler; auto-repeats are
            // dropped.
            if (!e.IsRepeat)
            {
                MainWindow mainWin = ViewerUIUtilities.GetCurMainWindow();
                if (mainWin != null)
                {
                    mainWin.KeyDownHandler(sender, e);
                }
            }
        }

        /// <summary>
        /// This method handles key up event occured on the current window.
        /// </summary>
        /// <param name="sender">Window</param>
        /// <param name="e">Key event arguments</param>
        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            // Key releases are forwarded the same way, without auto-repeats.
            if (!e.IsRepeat)
            {
                MainWindow mainWin = ViewerUIUtilities.GetCurMainWindow();
                if (mainWin != null)
                {
                    mainWin.KeyUpHandler(sender, e);
                }
            }
        }
        #endregion

        /// <summary>
        /// Works in two modes. With a name, the id joins an existing entry of that name;
        /// AddOrRemoveSsgFilterInfo then takes it out of the first entry holding it and creates an
        /// entry if the name is new. With an empty name, each connected SSG whose name is missing
        /// gets an entry. An entry emptied on the way is removed afterwards with its menu item.
        /// </summary>
        private void AddOrEditItemInSsgCollection(string ssgId, string newSsgName)
        {
            bool isLastSsgInSsgName = false;
            string ssgNameItemForDeletion = null;

            if (!string.IsNullOrEmpty(newSsgName))
            {
                SsgFilterInfo ssgFilterInfo;
                if (m_ssgFilterDictionary.TryGetValue(newSsgName, out ssgFilterInfo))
                {
                    if (!ssgFilterInfo.SsgIdCollection.Contains(ssgId))
                    {
                        ssgFilterInfo.SsgIdCollection.Add(ssgId);
                    }
                }
                AddOrRemoveSsgFilterInfo(ssgId, ref isLastSsgInSsgName, ref ssgNameItemForDeletion, newSsgName);
            }
            else
            {
                string ssgName;
                foreach(string connectedSsgId in SSC.SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds())
                {
                    ssgName = m_configMngr.GetSsgName(connectedSsgId);
                    if (!m_ssgFilterDictionary.ContainsKey(ssgName))
                    {
                        AddOrRemoveSsgFilterInfo(connectedSsgId, ref isLastSsgInSsgName, ref ssgNameItemForDeletion, ssgName);
                    }
                }
            }

            // Removal happens here, after the enumeration in AddOrRemoveSsgFilterInfo has
            // finished, because a dictionary cannot change while its Values are enumerated. Menu
            // headers are compared with doubled underscores undone.
            if (isLastSsgInSsgName && !string.IsNullOrEmpty(ssgNameItemForDeletion))
            {
                m_ssgFilterDictionary.Remove(ssgNameItemForDeletion);
                ItemCollection items = MenuItemControlLocalSSGNameInEventFilterPopupMenu.Items;
                for (int i = 0; i < items.Count; i++)
                {
                    MenuItem menuItem = items[i] as MenuItem;
                    if (menuItem != null)
                    {
                        string headerInMenuItem = menuItem.Header.ToString().Replace("__", "_");
                        if (string.Equals(ssgNameItemForDeletion, headerInMenuItem))
                        {
                            items.Remove(menuItem);
                            SetActiveFilterToNotSpecified(ssgNameItemForDeletion);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If the deleted item was the active filter, the "not specified" item becomes active and
        /// checked again.
        /// </summary>
        private void SetActiveFilterToNotSpecified(string itemNameForDeletion)
        {
            if (string.Equals(itemNameForDeletion, m_selectedFilterItemName))
            {
                m_selectedFilterItem = MenuItemControlLocalNotSpecifiedInEventFilterPopupMenu;
                m_selectedFilterItemType = EVT.EVT_SelectedFilterItemType.NotSpecified;
                m_selectedFilterItemName = m_selectedFilterItem.Header.ToString();
                MenuItemControlLocalNotSpecifiedInEventFilterPopupMenu.IsChecked = true;
                UpdateFilterButtonName();
            }
        }

        /// <summary>
        /// Removes the id from the first entry that holds it and reports that entry's name if it
        /// became empty; the break ends the enumeration there. A new name then gets an entry and a
        /// checkable menu item tagged as an SSG filter, with underscores doubled for display.
        /// </summary>
        private void AddOrRemoveSsgFilterInfo(string ssgId, ref bool isLastSsgInSsgName, ref string ssgNameToDelete, string newSsgName)
        {
            Collection<string> ssgIdCollection;
            foreach (SsgFilterInfo info in m_ssgFilterDictionary.Values)
            {
                ssgIdCollection = info.SsgIdCollection;
                
                if (ssgIdCollection.Contains(ssgId))
                {
                    ssgIdCollection.Remove(ssgId);
                    if (ssgIdCollection.Count == 0)
                    {
                        isLastSsgInSsgName = true;
                        ssgNameToDelete = info.SsgName;
                        break;
                    }
                }
            }

            if (!string.IsNullOrEmpty(newSsgName) && !m_ssgFilterDictionary.ContainsKey(newSsgName))
            {
                SsgFilterInfo newSsgFilterInfo = new SsgFilterInfo(newSsgName, ssgId);
                m_ssgFilterDictionary.Add(newSsgName, newSsgFilterInfo);

                MenuItem ssgMenuItem = new MenuItem();
                ssgMenuItem.Header = newSsgName.Replace("_", "__");
                ssgMenuItem.IsCheckable = true;
                ssgMenuItem.Tag = EVT.EVT_SelectedFilterItemType.SsgName;
                ssgMenuItem.Click += OnFilterItemClick;

                MenuItemControlLocalSSGNameInEventFilterPopupMenu.Items.Add(ssgMenuItem);
            }
        }
        /// <summary>
        /// Clicking another item unchecks the previous one and makes the new one active. Clicking
        /// the active item sets it checked again, since a click toggles a checkable MenuItem off.
        /// The button text and filter type then follow the selection.
        /// </summary>
        private void OnFilterItemClick(object sender, RoutedEventArgs args)
        {
            if (m_selectedFilterItem != (sender as MenuItem))
            {
                m_selectedFilterItem.IsChecked = false;
                m_selectedFilterItem = sender as MenuItem;
                string headerItem = m_selectedFilterItem.Header.ToString();
                m_selectedFilterItemName = headerItem.Replace("__", "_");
            }
            else
            {
                m_selectedFilterItem.IsChecked = true;
            }

            UpdateFilterButtonName();
            SetFilterItem();
        }

        #region
        /// <summary>
        /// Copies share one pair list, as with SsgFilterInfo.
        /// </summary>
        private struct CameraNameFilterInfo
        {
            private string m_camName;
            private Collection<EVT.EVT_SsgCamIdPair> m_ssgCamIdPairList;

            public string CamName
            {
                get
                {
                    return m_camName;
                }
                set
                {
                    m_camName = value;
                }
            }

            public Collection<EVT.EVT_SsgCamIdPair> SsgCamIdPairList
            {
                get
                {
                    return m_ssgCamIdPairList;
                }
            }

            public CameraNameFilterInfo(string camName, EVT.EVT_SsgCamIdPair pair)
            {
                m_camName = camName;
                m_ssgCamIdPairList = new Collection<EVT.EVT_SsgCamIdPair>();
                m_ssgCamIdPairList.Add(pair);
            }
        }
        #endregion

        /// <summary>
        /// Keeps the camera-name menu in step with one camera record or, given null, with the whole
        /// filtered camera collection.
        /// </summary>
        private void ModifyItemInCameraNameCollection(VCM.VCM_CameraData updatedCamData)
        {
            bool isLastSsgCamIdPair = false;
            string camNameItemForDeletion = null;

            if (updatedCamData != null)
            {
                CameraNameFilterInfo camFilterInfo;
                // For a known name, a pair not yet listed under it is taken out of any other
                // entry, as happens on a rename, and added here. For an unknown name, only an
                // enabled, licensed camera with a name gets a new entry.
                if (m_camFilterDictionary.TryGetValue(updatedCamData.CameraName, out camFilterInfo))
                {
                    EVT.EVT_SsgCamIdPair pair;
                    pair.SsgId = updatedCamData.GroupId;
                    pair.CamId = updatedCamData.CamId;
                    if (!camFilterInfo.SsgCamIdPairList.Contains(pair))
                    {
                        AddOrRemoveCameraFilterInfo(updatedCamData.GroupId, updatedCamData.CamId, ref isLastSsgCamIdPair, ref camNameItemForDeletion, updatedCamData.CameraName);
                        camFilterInfo.SsgCamIdPairList.Add(pair);
                    }
                }
                else if (!string.IsNullOrEmpty(updatedCamData.CameraName) && updatedCamData.CamStatus != "Disabled" && updatedCamData.CamStatus != "Unlicensed")
                {
                    AddOrRemoveCameraFilterInfo(updatedCamData.GroupId, updatedCamData.CamId, ref isLastSsgCamIdPair, ref camNameItemForDeletion, updatedCamData.CameraName);
                }
            }
            else
            {
                // Full scan: new names get entries and known names gain missing pairs; nothing is
                // removed here.
                EVT.EVT_SsgCamIdPair pair;


                foreach (VCM.VCM_CameraData camData in m_configMngr.ObservableFilteredCameraCollection)
                {
                    if (!m_camFilterDictionary.ContainsKey(camData.CameraName))
                    {
                        AddOrRemoveCameraFilterInfo(camData.GroupId, camData.CamId, ref isLastSsgCamIdPair, ref camNameItemForDeletion, camData.CameraName);
                    }
                    else
                    {
                        CameraNameFilterInfo camFilterInfo;
                        if (m_camFilterDictionary.TryGetValue(camData.CameraName, out camFilterInfo))
                        {                            
                            pair.SsgId = camData.GroupId;
                            pair.CamId = camData.CamId;
                            if (!camFilterInfo.SsgCamIdPairList.Contains(pair))
                            {
                                camFilterInfo.SsgCamIdPairList.Add(pair);
                            }
                        }
                    }
                }
            }

            // Removal runs for a disabled or unlicensed camera, when a rename emptied an old
            // entry, or when the filtered camera list is longer than the full list.
            if ((updatedCamData != null && (updatedCamData.CamStatus == "Disabled" || updatedCamData.CamStatus == "Unlicensed")) || !string.IsNullOrEmpty(camNameItemForDeletion) || m_configMngr.ObservableFilteredCameraCollection.Count > m_configMngr.ObservableCameraCollection.Count)
            {
                // With no emptied entry yet, the camera's own pair is removed; if that empties its
                // entry, the name is deleted below.
                if (string.IsNullOrEmpty(camNameItemForDeletion))
                {
                    camNameItemForDeletion = updatedCamData.CameraName;
                    AddOrRemoveCameraFilterInfo(updatedCamData.GroupId, updatedCamData.CamId, ref isLastSsgCamIdPair, ref camNameItemForDeletion, updatedCamData.CameraName);
                }

                // The entry and its menu item go, the active filter falls back if it pointed
                // there, and the submenu is greyed when it is empty.
                if (isLastSsgCamIdPair && !string.IsNullOrEmpty(camNameItemForDeletion))
                {
                    m_camFilterDictionary.Remove(camNameItemForDeletion);
                    ItemCollection menuItemsCollection = MenuItemControlLocalCameraNameInEventFilterPopupMenu.Items;
                    for (int i = 0; i < menuItemsCollection.Count; i++)
                    {
                        MenuItem menuItem = menuItemsCollection[i] as MenuItem;
                        if (menuItem != null)
                        {
                            string headerInMenuItem = menuItem.Header.ToString().Replace("__", "_");
                            if (string.Equals(camNameItemForDeletion, headerInMenuItem))
                            {
                                menuItemsCollection.Remove(menuItem);
                                SetActiveFilterToNotSpecified(camNameItemForDeletion);
                                break;
                            }
                        }
                    }
                    EnableOrDisableCameraOrTagEventFilterMenu(MenuItemControlLocalCameraNameInEventFilterPopupMenu);
                }
            }
        }

        /// <summary>
        /// Removes the pair from every entry that holds it, since the break only leaves the inner
        /// loop; an emptied entry's name is reported, the last one if several empty. Pairs are
        /// structs, so matching compares both ids. A name not yet present then gets an entry and a
        /// menu item.
        /// </summary>
        private void AddOrRemoveCameraFilterInfo(string ssgId, string camId, ref bool isLastSsgCamIdPair, ref string camNameToDelete, string newCamName)
        {
            bool removingIsDone = false;
            Collection<EVT.EVT_SsgCamIdPair> pairCollection;
            EVT.EVT_SsgCamIdPair pair;
            foreach (CameraNameFilterInfo info in m_camFilterDictionary.Values)
            {
                pairCollection = info.SsgCamIdPairList;
                for (int i = 0; i < pairCollection.Count; i++ )
                {
                    pair = pairCollection[i];
                    if (string.Equals(pair.SsgId, ssgId) && string.Equals(pair.CamId, camId))
                    {
                        pairCollection.Remove(pair);
                        if (pairCollection.Count == 0)
                        {
                            isLastSsgCamIdPair = true;
                            camNameToDelete = info.CamName;
                        }
                        removingIsDone = true;
                        break;
                    }

                    if (removingIsDone)
                    {
                        break;
                    }
                }

            }

            if (!string.IsNullOrEmpty(newCamName))
            {
                pair = new EVT.EVT_SsgCamIdPair();
                pair.CamId = camId;
                pair.SsgId = ssgId;
                
                if (!m_camFilterDictionary.ContainsKey(newCamName))
                {
                    CameraNameFilterInfo newCamFilterInfo = new CameraNameFilterInfo(newCamName, pair);
                    m_camFilterDictionary.Add(newCamName, newCamFilterInfo);

                    MenuItem camMenuItem = new MenuItem();
                    camMenuItem.Header = newCamName.Replace("_", "__");
                    camMenuItem.IsCheckable = true;
                    camMenuItem.Tag = EVT.EVT_SelectedFilterItemType.CameraName;
                    camMenuItem.Click += OnFilterItemClick;

                    MenuItemControlLocalCameraNameInEventFilterPopupMenu.Items.Add(camMenuItem);

                    EnableOrDisableCameraOrTagEventFilterMenu(MenuItemControlLocalCameraNameInEventFilterPopupMenu);
                }
            }
        }

        /// <summary>
        /// Given null during setup, it adds every keyword of every camera with the removal scan
        /// switched off, so the null remainingTags is never read. Given a camera record, it
        /// reconciles that camera's pair with its current keywords and ends with a call that
        /// removes the pair from tags the camera no longer has.
        /// </summary>
        private void AddItemToTagCollection(VCM.VCM_CameraData updatedCamData)
        {
            bool isLastSsgInTagName = false;
            string tagNameItemForDeletion = null;
            Collection<string> remainingTags = new Collection<string>();

            if (updatedCamData != null)
            {
                if (updatedCamData.CamStatus != "Disabled" && m_ssgFilterDictionary.ContainsKey(updatedCamData.GroupName))
                {
                    // For each keyword, a known tag gains the pair if missing and the call runs a
                    // removal scan, while an unknown tag is passed as the name to add. With no
                    // keywords, one removal scan runs. With an empty dictionary, each keyword is
                    // simply added.
                    remainingTags = updatedCamData.Keywords;
                    if (m_tagFilterDictionary.Count != 0)
                    {
                        EVT.EVT_SsgCamIdPair pair = new EVT.EVT_SsgCamIdPair();
                        pair.SsgId = updatedCamData.GroupId;
                        pair.CamId = updatedCamData.CamId;
                        if (remainingTags.Count != 0)
                        {
                            string tagNameToDelete;
                            foreach (string tagName in remainingTags)
                            {
                                tagNameToDelete = string.Empty;
                                if (m_tagFilterDictionary.ContainsKey(tagName))
                                {
                                    TagFilterInfo existTag = m_tagFilterDictionary[tagName];
                                    if (!existTag.SsgCamIdPairList.Contains(pair))
                                    {
                                        m_tagFilterDictionary[tagName].SsgCamIdPairList.Add(pair);
                                    }
                                }
                                else
                                {
                                    tagNameToDelete = tagName;
                                }
                                
                                AddOrRemoveTagFilterInfo(updatedCamData.GroupId, updatedCamData.CamId, ref isLastSsgInTagName, ref tagNameItemForDeletion, tagNameToDelete, remainingTags);
                            }
                        }
                        else
                        {
                            AddOrRemoveTagFilterInfo(updatedCamData.GroupId, updatedCamData.CamId, ref isLastSsgInTagName, ref tagNameItemForDeletion, string.Empty, remainingTags);
                        }

                    }
                    else
                    {
                        foreach (string tag in updatedCamData.Keywords)
                        {
                            AddOrRemoveTagFilterInfo(updatedCamData.GroupId, updatedCamData.CamId, ref isLastSsgInTagName, ref tagNameItemForDeletion, tag, remainingTags);
                        }
                    }
                }
                // Runs for every camera record. Disabled cameras and cameras of unlisted SSGs have
                // an empty remainingTags, so their pair leaves every tag.
                AddOrRemoveTagFilterInfo(updatedCamData.GroupId, updatedCamData.CamId, ref isLastSsgInTagName, ref tagNameItemForDeletion, string.Empty, remainingTags);
            }
            else
            {
                m_isInitialTagItemLoading = true;
                foreach (VCM.VCM_CameraData camData in m_configMngr.ObservableCameraCollection)
                {
                    foreach (string tag in camData.Keywords)
                    {
                        AddOrRemoveTagFilterInfo(camData.GroupId, camData.CamId, ref isLastSsgInTagName, ref tagNameItemForDeletion, tag, null);
                    }
                }
                m_isInitialTagItemLoading = false;
            }
        }

        /// <summary>
        /// Removal and addition never both happen in one call: removal needs newTagName empty,
        /// addition needs it set. Emptied tags are collected and deleted after the loop, because
        /// the dictionary cannot change while its Values are enumerated. Once one entry empties,
        /// the flag stays set and the same name is collected for each later entry;
        /// Dictionary.Remove of a missing key just returns false.
        /// </summary>
        private void AddOrRemoveTagFilterInfo
            (
                string ssgId, 
                string camId, 
                ref bool isLastSsgInTagName, 
                ref string tagNameToDelete, 
                string newTagName,
                Collection<string> remainingTags
            )
        {
            Collection<string> tagItemsForDeletion = new Collection<string>();
            bool removingIsDone = false;
            if (!m_isInitialTagItemLoading)
            {
                Collection<EVT.EVT_SsgCamIdPair> pairCollection;
                EVT.EVT_SsgCamIdPair pair;
                foreach (TagFilterInfo info in m_tagFilterDictionary.Values)
                {
                    pairCollection = info.SsgCamIdPairList;
                    for (int i = 0; i < pairCollection.Count; i++)
                    {
                        pair = pairCollection[i];
                        if (string.Equals(pair.SsgId, ssgId) && string.Equals(pair.CamId, camId) && !remainingTags.Contains(info.TagName) && string.IsNullOrEmpty(newTagName))
                        {
                            pairCollection.Remove(pair);
                            if (pairCollection.Count != 0)
                            {
                                break;
                            }
                            else
                            {
                                isLastSsgInTagName = true;
                                tagNameToDelete = info.TagName;
                                removingIsDone = true;
                                break;
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }

                    if (removingIsDone)
                    {
                            tagItemsForDeletion.Add(tagNameToDelete);
                    }

                    
                }
                DeleteTagFilterFromDictionaryAndMenu(tagItemsForDeletion);
            }

            if(!string.IsNullOrEmpty(newTagName))
            {
                EVT.EVT_SsgCamIdPair pair = new EVT.EVT_SsgCamIdPair();
                pair.CamId = camId;
                pair.SsgId = ssgId;
                if (!m_tagFilterDictionary.ContainsKey(newTagName))
                {
                    TagFilterInfo newTag = new TagFilterInfo(newTagName, pair);
                    m_tagFilterDictionary.Add(newTagName, newTag);

                    MenuItem newMenuItem = new MenuItem();
                    newMenuItem.Header = newTagName.Replace("_", "__");
                    newMenuItem.IsCheckable = true;
                    newMenuItem.Tag = EVT.EVT_SelectedFilterItemType.Tag;
                    newMenuItem.Click += OnFilterItemClick;
                    MenuItemControlLocalTagInEventFilterPopupMenu.Items.Add(newMenuItem);

                    EnableOrDisableCameraOrTagEventFilterMenu(MenuItemControlLocalTagInEventFilterPopupMenu);
                }
                else
                {
                    if (!removingIsDone)
                    {
                        TagFilterInfo tagInfo;
                        if (m_tagFilterDictionary.TryGetValue(newTagName, out tagInfo))
                        {
                            if (!tagInfo.SsgCamIdPairList.Contains(pair))
                            {
                                tagInfo.SsgCamIdPairList.Add(pair);
                            }
                        }
                    }

                }
            }
            
        }

        /// <summary>
        /// Removes each tag from the dictionary together with its first matching menu item, resets
        /// the active filter if it was that tag, and finally greys the submenu when it is empty.
        /// </summary>
        private void DeleteTagFilterFromDictionaryAndMenu(Collection<string> tagItemsForDeletion)
        {
            ItemCollection itemCollection;
            MenuItem menuItem;
            string itemNameInMenuItem;
            
            foreach (string tagName in tagItemsForDeletion)
            {
                m_tagFilterDictionary.Remove(tagName);
                itemCollection = MenuItemControlLocalTagInEventFilterPopupMenu.Items;
                for (int i = 0; i < itemCollection.Count; i++)
                {
                    menuItem = itemCollection[i] as MenuItem;
                    if (menuItem != null)
                    {
                        itemNameInMenuItem = menuItem.Header.ToString();
                        if (string.Equals(tagName, itemNameInMenuItem.Replace("__", "_")))
                        {
                            itemCollection.Remove(menuItem);
                            SetActiveFilterToNotSpecified(tagName);
                            break;
                        }
                    }
                }
            }
            EnableOrDisableCameraOrTagEventFilterMenu(MenuItemControlLocalTagInEventFilterPopupMenu);
        }

        /// <summary>
        /// Empties both counters so the next counts start from zero.
        /// </summary>
        private void ResetEventCounters()
        {
            if (m_eventTypeCounts != null)
            {
                m_eventTypeCounts.Clear();
            }

            if (m_PLUGCounts != null)
            {
                m_PLUGCounts.Clear();
            }
        }

        /// <summary>
        /// Counts a row under its type, or for plugin rows under their filter description. Types
        /// without a case are never counted, so the trimming methods never remove them.
        /// </summary>
        private void UpdateEventTypeCount(EventItem eventItem)
        {
            if (m_eventTypeCounts == null)
            {
                m_eventTypeCounts = new Dictionary<EVT.EventType, int>();
            }

            string eventDesc;
            EVT.EventType eventType = eventItem.Type;

            switch (eventType)
            {
                case EVT.EventType.CameraError:
                    {
                        if (!m_eventTypeCounts.ContainsKey(EVT.EventType.CameraError))
                        {
                            m_eventTypeCounts.Add(EVT.EventType.CameraError, 0);
                        }
                        m_eventTypeCounts[EVT.EventType.CameraError] += 1;
                        break;
                    }

                case EVT.EventType.CameraFilesDeleted:
                    {
                        if (!m_eventTypeCounts.ContainsKey(EVT.EventType.CameraFilesDeleted))
                        {
                            m_eventTypeCounts.Add(EVT.EventType.CameraFilesDeleted, 0);
                        }
                        m_eventTypeCounts[EVT.EventType.CameraFilesDeleted] += 1;
                        break;
                    }

                case EVT.EventType.RecordingResumedDiskLimit:
                    {
                        if (!m_eventTypeCounts.ContainsKey(EVT.EventType.RecordingResumedDiskLimit))
                        {
                            m_eventTypeCounts.Add(EVT.EventType.RecordingResumedDiskLimit, 0);
                        }
                        m_eventTypeCounts[EVT.EventType.RecordingResumedDiskLimit] += 1;
                        break;
                    }

                case EVT.EventType.EventListCleaned:
                    {
                        if (!m_eventTypeCounts.ContainsKey(EVT.EventType.EventListCleaned))
                        {
                            m_eventTypeCounts.Add(EVT.EventType.EventListCleaned, 0);
                        }
                        m_eventTypeCounts[EVT.EventType.EventListCleaned] += 1;
                        break;
                    }

                case EVT.EventType.DeletionDueToLowDiskSpace:
                    {
                        if (!m_eventTypeCounts.ContainsKey(EVT.EventType.DeletionDueToLowDiskSpace))
                        {
                            m_eventTypeCounts.Add(EVT.EventType.DeletionDueToLowDiskSpace, 0);
                        }
                        m_eventTypeCounts[EVT.EventType.DeletionDueToLowDiskSpace] += 1;
                        break;
                    }

                case EVT.EventType.LowDiskWarning:
                    {
                        if (!m_eventTypeCounts.ContainsKey(EVT.EventType.LowDiskWarning))
                        {
                            m_eventTypeCounts.Add(EVT.EventType.LowDiskWarning, 0);
                        }
                        m_eventTypeCounts[EVT.EventType.LowDiskWarning] += 1;
                        break;
                    }

                case EVT.EventType.Motion:
                    {
                        if (!m_eventTypeCounts.ContainsKey(EVT.EventType.Motion))
                        {
                            m_eventTypeCounts.Add(EVT.EventType.Motion, 0);
                        }
                        m_eventTypeCounts[EVT.EventType.Motion] += 1;
                        break;
                    }

                case EVT.EventType.EVT_ET_OPERATION:
                    {
                        if (!m_eventTypeCounts.ContainsKey(EVT.EventType.EVT_ET_OPERATION))
                        {
                            m_eventTypeCounts.Add(EVT.EventType.EVT_ET_OPERATION, 0);
                        }
                        m_eventTypeCounts[EVT.EventType.EVT_ET_OPERATION] += 1;
                        break;
                    }

                case EVT.EventType.EVT_ET_PLUGIN:
                    {
                        if (m_PLUGCounts == null)
                        {
                            m_PLUGCounts = new Dictionary<string, int>();
                        }
                        eventDesc = ViewerUIUtilities.GetEventFilterDescription(eventItem.Type, eventItem.State, eventItem.EventSpecificData);
                        if (!m_PLUGCounts.ContainsKey(eventDesc))
                        {
                            m_PLUGCounts.Add(eventDesc, 0);
                        }
                        m_PLUGCounts[eventDesc] += 1;
                        break;
                    }

                case EVT.EventType.RecordingRateReduced:
                    {
                        if (!m_eventTypeCounts.ContainsKey(EVT.EventType.RecordingRateReduced))
                        {
                            m_eventTypeCounts.Add(EVT.EventType.RecordingRateReduced, 0);
                        }
                        m_eventTypeCounts[EVT.EventType.RecordingRateReduced] += 1;
                        break;
                    }

                case EVT.EventType.Recording:
                    {
                        if (!m_eventTypeCounts.ContainsKey(EVT.EventType.Recording))
                        {
                            m_eventTypeCounts.Add(EVT.EventType.Recording, 0);
                        }
                        m_eventTypeCounts[EVT.EventType.Recording] += 1;
                        break;
                    }

                case EVT.EventType.RecordingSuspendedDiskLimit:
                    {
                        if (!m_eventTypeCounts.ContainsKey(EVT.EventType.RecordingSuspendedDiskLimit))
                        {
                            m_eventTypeCounts.Add(EVT.EventType.RecordingSuspendedDiskLimit, 0);
                        }
                        m_eventTypeCounts[EVT.EventType.RecordingSuspendedDiskLimit] += 1;
                        break;
                    }

                case EVT.EventType.Sensor:
                    {
                        if (!m_eventTypeCounts.ContainsKey(EVT.EventType.Sensor))
                        {
                            m_eventTypeCounts.Add(EVT.EventType.Sensor, 0);
                        }
                        m_eventTypeCounts[EVT.EventType.Sensor] += 1;
                        break;
                    }

                case EVT.EventType.StorageServerError:
                    {
                        if (!m_eventTypeCounts.ContainsKey(EVT.EventType.StorageServerError))
                        {
                            m_eventTypeCounts.Add(EVT.EventType.StorageServerError, 0);
                        }
                        m_eventTypeCounts[EVT.EventType.StorageServerError] += 1;
                        break;
                    }

                case EVT.EventType.StorageServerStartingStopping:
                    {
                        if (!m_eventTypeCounts.ContainsKey(EVT.EventType.StorageServerStartingStopping))
                        {
                            m_eventTypeCounts.Add(EVT.EventType.StorageServerStartingStopping, 0);
                        }
                        m_eventTypeCounts[EVT.EventType.StorageServerStartingStopping] += 1;
                        break;
                    }


                default:
                    break;
            }

        }

        /// <summary>
        /// Filter callback for both passes. In the collecting pass the active filters run in turn
        /// and an accepted row is inserted at its sorted position; BinarySearch returns the
        /// complement of the insertion point for a missing row, so ~index recovers it. In the
        /// display pass a row is shown only at a position of at least Count minus EventsListLimit;
        /// with 1200 accepted rows, positions 200 to 1199 are shown.
        /// </summary>
        private void OnSrcEventsFilter(object sender, FilterEventArgs args)
        {
            int index = 0;
            EventItem evt = args.Item as EventItem;

            if (evt != null)
            {
                if (m_isCollecting)
                {
                    if (m_isEventNameFilterEnabled)
                    {
                        EventNameFilter(sender, args);
                    }
                    if (m_isSsgNameFilterEnabled)
                    {
                        SsgFilter(sender, args);
                    }
                    if (m_isCameraNameFilterEnabled)
                    {
                        CameraFilter(sender, args);
                    }
                    if (m_isPriorityFilterEnabled)
                    {
                        PriorityFilter(sender, args);
                    }
                    if (m_isDateTimeFilterEnabled)
                    {
                        DateTimeFilter(sender, args);
                    }
                    if (m_isTagsFilterEnabled)
                    {
                        TagsFilter(sender, args);
                    }

                    if (args.Accepted)
                    {
                        index = m_acceptedEventsList.BinarySearch(evt, new EventUIComparer());
                        if (index < 0)
                        {
                            index = ~index;
                        }
                        m_acceptedEventsList.Insert(index, evt);
                    }
                }
                else
                {
                    index = m_acceptedEventsList.IndexOf(evt);
                    
                    if (index < 0)
                    {
                        args.Accepted = false;
                        return;
                    }

                    if (index < m_acceptedEventsList.Count - EventsListLimit)
                    {
                        args.Accepted = false;
                        return;
                    }

                    args.Accepted = true;
                }
            }
        }

        /// <summary>
        /// Walks accepted rows in sorted order. For any type whose count is above EventsListLimit
        /// it removes one row per visit until the count reaches the limit, then drops that key so
        /// later rows of the type stay. For example, 1200 motion rows lose the first 200 met in
        /// this order. All counters are cleared at the end.
        /// </summary>
        private void RemoveOldestEvent()
        {
            if (m_acceptedEventsList == null || m_acceptedEventsList.Count == 0 || m_events == null)
            {
                return;
            }
            string evtFilterDescription = string.Empty;
            foreach(EventItem item in m_acceptedEventsList)
            {
                if (item != null)
                {
                    if (item.Type == EVT.EventType.EVT_ET_PLUGIN && m_PLUGCounts != null)
                    {
                        evtFilterDescription = ViewerUIUtilities.GetEventFilterDescription(item.Type, item.State, item.EventSpecificData);
                        if (m_PLUGCounts.ContainsKey(evtFilterDescription))
                        {
                            if (m_PLUGCounts[evtFilterDescription] > EventsListLimit)
                            {
                                m_events.Remove(item);
                                m_PLUGCounts[evtFilterDescription] -= 1;
                            }
                            else
                            {
                                m_PLUGCounts.Remove(evtFilterDescription);
                            }
                        }
                    }
                    else if (m_eventTypeCounts.ContainsKey(item.Type))
                    {
                        if (m_eventTypeCounts[item.Type] > EventsListLimit)
                        {
                            m_events.Remove(item);
                            m_eventTypeCounts[item.Type] -= 1;
                        }
                        else
                        {
                            m_eventTypeCounts.Remove(item.Type);
                        }
                    }
                }
            }
            ResetEventCounters();
        }

        /// <summary>
        /// Caps the list at m_maxEvents plus EventsListLimit per plugin description. With 18,500
        /// rows and one description, excess is 18,500 − 18,000 = 500; with two it is −500 and
        /// nothing is removed. Only types above EventsListLimit lose rows, taken in accepted order.
        /// </summary>
        private void RemoveExcessEvents()
        {
            if (m_acceptedEventsList == null || m_acceptedEventsList.Count == 0 || m_events == null)
            {
                return;
            }

            int excessEventCount = 0;
            string evtSubKeyname = string.Empty;

            if (m_PLUGCounts != null && m_PLUGCounts.Count > 0)
            {
                excessEventCount = m_events.Count - (m_maxEvents + m_PLUGCounts.Count * EventsListLimit);
            }
            else
            {
                excessEventCount = m_events.Count - m_maxEvents;
            }

            foreach(EventItem item in m_acceptedEventsList)
            {
                if (excessEventCount <= 0)
                {
                    break;
                }

                if (item != null)
                {
                    if(item.Type == EVT.EventType.EVT_ET_PLUGIN && m_PLUGCounts != null)
                    {
                        evtSubKeyname = ViewerUIUtilities.GetEventFilterDescription(item.Type, item.State, item.EventSpecificData);
                        if(m_PLUGCounts.ContainsKey(evtSubKeyname) && m_PLUGCounts[evtSubKeyname] > EventsListLimit)
                        {
                            m_events.Remove(item);
                            m_PLUGCounts[evtSubKeyname] -= 1;
                            excessEventCount --;
                        }
                    }
                    else if (m_eventTypeCounts.ContainsKey(item.Type) && m_eventTypeCounts[item.Type] > EventsListLimit)
                    {
                        m_events.Remove(item);
                        m_eventTypeCounts[item.Type] -= 1;
                        excessEventCount --;
                    }
                }
            }

        }


        /// <summary>
        /// With Up or Down inside a submenu that has exactly one item, that submenu closes; the
        /// parent check requires the exact MenuItem type.
        /// </summary>
        private void OnContextMenuPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Up)
            {
                MenuItem sourceMenuItem = e.Source as MenuItem;
                if (sourceMenuItem != null && sourceMenuItem.Parent.GetType() == typeof(MenuItem))
                {
                    MenuItem prevMenuItem = sourceMenuItem.Parent as MenuItem;
                    if (prevMenuItem.Items.Count == 1)
                    {
                        prevMenuItem.IsSubmenuOpen = false;
                    }
                }
            }
        }

        #endregion
    }
}
