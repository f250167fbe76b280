using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Remoting;
using System.ServiceModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Cursor = System.Windows.Input.Cursor;
using CursorConverter = System.Windows.Input.CursorConverter;
using System.Windows.Media;
using System.Windows.Threading;
using System.Diagnostics;
using CMN = ViewerComm.CMN;


namespace Viewer
{
    /// <summary>
    /// Interaction logic for TimelineUI.xaml
    /// </summary>
    public sealed partial class TimelineUI : System.Windows.Controls.Grid
    {
        /// <summary>
        /// enumeration to identify which design defines the navigation across the timeline
        /// </summary>
        private enum NavigationType
        {
            /// <summary>
            /// Trace 10 percent of the timeline displayed
            /// </summary>
            TenPercent,

            /// <summary>
            /// Trace one day
            /// </summary>
            Daily,

            /// <summary>
            /// Trace one week
            /// </summary>
            Weekly
        }

        /// <summary>
        /// enumeration to determine the direction of the playback 
        /// </summary>
        private enum NavigationDirection
        {
            Backward,
            Forward
        }

        private const string ContextMenuItemNameZoomIn = "zoomInItem";
        private const string ContextMenuItemNameZoomOut = "zoomOutItem";
        private const string ContextMenuItemNameJumpToTime = "jumpToTimeItem";
        private const string ContextMenuItemNameEventSearch = "eventSearchItem";
        private const string ContextMenuItemNameReturnToLive = "returnToLiveItem";

        /// <summary>
        /// Sentinel stored in the playhead line's Tag to mean "live". Any other Tag value is a
        /// DateTime in local time, so every reader checks for this string before casting.
        /// </summary>
        private const string Live = "live";
          
        /// <summary>
        /// Unused in the shown code. Zoom steps come from the slider ticks instead.
        /// </summary>
        private const int ZoomRate = 10;
        
        private const int ZoomPrecision = 1;

        private const string MenuItemViewEventName = "mnuItemViewEvent";

        private const string MenuItemExtractVideoName = "mnuItemExtractVideo";

        private const string CamEvtLabel = "{0} : {1} : {2}";

        private const string SysEvtLabel = "{0} : {1}";

        /// <summary>
        /// Widest the live box is ever drawn, in pixels. DrawTimeband and CreateTimelineEventArea
        /// test against 121 so that a live width of exactly 120 still counts as inside the box.
        /// </summary>
        private const double TimebandMaxLiveWidth = 120.0;

        private const int DaysPerWeek = 7;

        private const double TenPercentDecimal = 0.1;

        /// <summary>
        /// The playhead grids are 15 px wide and their line sits at margin 7, so an x position maps
        /// to Margin.Left = x - 7. For example, a line at x = 100 gives Margin.Left = 93, and
        /// ComputePlayheadDatetime adds the 7 back.
        /// </summary>
        private const double PlayheadOffset = 7;

        /// <summary>
        /// Floor for the pixel width of an event mark. GetEventWidth never returns less than this,
        /// even at zoom levels where the highest-priority width is 1 or 2.
        /// </summary>
        private const int MinimumEventWidth = 1;

        /// <summary>
        /// True while playback runs backward (rewind or previous frame). OnUpdatePlayheadDateTime
        /// uses it to decide which end of a selected segment playback wraps to.
        /// </summary>
        private bool m_isReversed = false;

        /// <summary>
        /// While true, the control waits for a backend response and ignores playhead, segment and
        /// playback input. SetIgnoreResponse sets it, and the cursor timer clears it.
        /// </summary>
        private bool m_ignoreResponse = false;
    
        /// <summary>
        /// Static, so every TimelineUI instance shares it. In backup mode it replaces
        /// DateTime.UtcNow as the right-hand limit of the timeline.
        /// </summary>
        private static DateTime MaximumBackupDateTime;


        /// <summary>
        /// UTC floor for the timeband start. Backward navigation and dragging clamp to it, and the
        /// backward buttons disable when the start equals it exactly.
        /// </summary>
        private DateTime MinimumDateTime;

        // Declarations
        /// <summary>
        /// Declaration of Maximize context menu visibility.
        /// </summary>
        private bool m_cntxMnuZoomInIsEnabled;
        /// <summary>
        /// Declaration of Minimize context menu visibility.
        /// </summary>
        private bool m_cntxMnuZoomOutIsEnabled;


        private TimelineTimeband m_timebandObj;

        /// <summary>
        /// HorizontalChange of the previous DragDelta within the current timeband drag. It is reset
        /// to 0 on completion, so the first delta of a drag is taken as-is.
        /// </summary>
        private double m_timebandDragDeltaPrev;

        private DispatcherTimer m_timer;

        private DispatcherTimer m_drawEventTimer;

        private bool m_isPlay;

        /// <summary>
        /// Mouse-down point in controlGridDateDisplay coordinates. It is the anchor for creating a
        /// segment and for the 2 px drag threshold.
        /// </summary>
        private System.Windows.Point m_ptStartSegment;

        /// <summary>
        /// Last point the segment was moved to. Segment moves apply only the delta from this point.
        /// </summary>
        private System.Windows.Point m_ptChange;

        private VideoSegment m_segment;

        private bool m_isSelectVideoOngoing;

        private bool m_isOnSelectVideoEdge;

        private bool m_isDragRightEdge;

        private bool m_isEventPlayedDoubleClick;

        private bool m_isSegmentDisplayed;

        private bool m_isSegmentStartValid;

        private bool m_isContextMenuLaunched;

        private bool m_isTimelineUILoaded;

        /// <summary>
        /// Per-layout snapshot of timeline state. It is written back through
        /// SetLayoutTimelineInfoHandler unless m_isUpdateUiFromLytInfo is set.
        /// </summary>
        private CMN.LayoutTimelineInfo m_infoForCurLyt;


        private InitSettingsDataProvider m_initSetDataProvider;

        // The timeline slider position
        private int m_timelineSliderPositionValue;
        
        //Flag set while the UI is being updated from the layout timeline info
        private bool m_isUpdateUiFromLytInfo;

        private bool m_isDragging;

        /// <summary>
        /// Set once the playhead has been seen inside the band. Auto-paging in
        /// OnUpdatePlayheadDateTime happens only while this is true, so a playhead that was already
        /// off-screen does not drag the band along.
        /// </summary>
        private bool m_isPlayheadCurrentlyVisible;

        /// <summary>
        /// True during a timeband drag, and briefly after navigation-button capture loss. It
        /// suppresses auto-paging and makes OnTimebandDragCompleted request events.
        /// </summary>
        private bool m_isTimebandDragging;

        private ToolTip m_eventTooltip;

        private SelectedEventLayer m_selectedEvtLyr;

        private DateTime m_zoomOutStart;

        private DateTime m_zoomOutEnd;

        private TimelineCalculator m_zoomOutCalc;

        private AvailableVideoAudio m_availableVA;

        /// <summary>
        /// Static like MaximumBackupDateTime, so backup mode applies to every instance at once.
        /// </summary>
        static bool m_isConnectedToBackup = false;

        /// <summary>
        /// m_ptPrev* hold the segment edges (x) as they were before the current gesture. m_ptNew*
        /// hold the edges after it. Mouse-up copies New into Prev.
        /// </summary>
        private System.Windows.Point m_ptPrevStartSegment;

        private System.Windows.Point m_ptPrevEndSegment;

        private System.Windows.Point m_ptNewStartSegment;

        private System.Windows.Point m_ptNewEndSegment;

        //Declaration of delegate to update playhead position
        public delegate void PlayheadPositionCallback(DateTime playheadDt, bool isLive, bool isVideoSegment);

        private PlayheadPositionCallback PlayheadPositionCb;

        //Declaration for playhead navigation events notification
        public delegate void PlaybackControlsCallback(string cmdPlayback);

        private PlaybackControlsCallback PlaybackControlsCb;

        // Delegate to RefreshStatusBar in MainWindow
        public delegate void RefreshStatusBarHandler(CMN.StatusBarItem StatusBarItem);

        private RefreshStatusBarHandler RefreshStatusBar;
        
        // Delegate to SetLayoutTimelineInfo in LytUIMngr
        public delegate void SetLayoutTimelineInfoDelegate(CMN.LayoutTimelineInfo timelineInfo);

        private SetLayoutTimelineInfoDelegate SetLayoutTimelineInfoHandler;

        private Dictionary<EVT.EventPriority, TimelinePriorityGroup> m_priorityGroupList;
        
        private TimelineMngr m_timelineMngr;

        private List<CMN.GroupCamCount> m_selCameraList;

        private TimelineCalculator m_timelineCalculator;

        //currently selected event
        private EventItem m_selectedEvent;

        //Declaration of m_conv to convert a string to a Cursor
        private CursorConverter m_conv;

        //Declaration of m_dragCursor
        private Cursor m_dragCursor;

        private bool m_playbackControlsEnabled;

        /// <summary>
        /// Keys of the form Priority + ActiveState (for example "HighActive") naming the group
        /// layers that need a redraw. Kept as strings so duplicates can be skipped with Contains.
        /// </summary>
        private Collection<string> m_redrawPriorityStateList;

        /// <summary>
        /// Set when video or audio events inside the visible range arrive. The next flush then
        /// redraws the event area background as well.
        /// </summary>
        private bool m_shouldRedrawTimeline;

        /// <summary>
        /// Guards m_redrawPriorityStateList and the redraw flag. AddTimelineEvents and
        /// OnDrawEventTimerElapsed both take it.
        /// </summary>
        private object m_eventLock;

        /// <summary>
        /// Set externally when the backend answers. OnCursorTimerTick polls it once a second to
        /// lift m_ignoreResponse.
        /// </summary>
        private bool m_responseFlag;

        private DispatcherTimer m_cursorTimer;

        public delegate TimelineUI GetTimelineUIDelegate();

        public delegate void DrawTimelineEventAreaDelegate(double width, double height);

        public delegate void AddEventToGridDelegate(Collection<EventItem> eventList);

        public delegate void MovePlayheadToNearestEventDeletegate(DateTime newPlayheadDateTime);

        public delegate void ViewerSettingsUpdateDelegate(System.Collections.Generic.Dictionary<ViewerComm.CMN.keyWords, string> settings);

        private delegate void RefreshViewDelegate();

        private AddEventToGridDelegate m_addEventToGridDelegate;

        //Declaration of copies of start and end segment size
        private System.Windows.Point m_ptPrevStartSegmentCopy;
        private System.Windows.Point m_ptPrevEndSegmentCopy;
        private System.Windows.Point m_ptNewStartSegmentCopy;
        private System.Windows.Point m_ptNewEndSegmentCopy;

        //Declaration of copies of original StartTime and EndTime of VideoSegment
        private DateTime m_StartTimeCopy;
        private DateTime m_EndTimeCopy;

        //Declaration of copies of margin
        private System.Windows.Thickness m_MarginCopy;

        //Declaration of flag if created
        private bool m_isCreated;

        //Declaration of flag if moved
       private bool m_isMoved;

        //Declaration of flag if first move in video segment move create
        private bool m_isFirstMoved;

        // Flag if video segment passed time criteria
        private bool m_passTimeCriteria = false;

        // Timer for checking time criteria for video segment
        private DispatcherTimer m_leftbuttonTimer;
        /// <summary>
        /// Mouse-down point in controlGridTimelineEvent coordinates. After a rollback it replaces
        /// the mouse-up position as the click point.
        /// </summary>
        private System.Windows.Point m_ptClick;

        // Flag if video segment is reset
        private bool m_isReset = false;

        /// <summary>
        /// Constructor of the TimelineUI class
        /// </summary>
        public TimelineUI()
        {
            // InitializeComponent must run first; every control field used below comes from the
            // XAML.
            InitializeComponent();

            // All band times are UTC, so the floor is converted once here.
            MinimumDateTime = UIConstants.MinimumDateTime.ToUniversalTime();

            m_timelineCalculator = new TimelineCalculator();

            //initialize the priority groups
            m_priorityGroupList = new Dictionary<EVT.EventPriority, TimelinePriorityGroup>();
            // The priority groups capture m_timelineCalculator in delegates, so the calculator
            // must exist before this call.
            InitTimelineGroups();

            //initialize the timeline manager
            m_timelineMngr = new TimelineMngr(delegate() { return this; });

            //set the tool tip
            controlGridDateDisplay.ToolTip = m_eventTooltip;

            //add the "Add Events" delegate =========================
            EventsGrid.AddNotifyShowLiveEventDelegate(NotifyOnLiveEvent);

            // Cached so AddEventToGridHandler always returns the same delegate instance.
            m_addEventToGridDelegate = AddTimelineEvents;

            this.Loaded += new RoutedEventHandler(OnTimelineLoaded);

            controlGridDateDisplay.MouseLeftButtonDown += new MouseButtonEventHandler(OnEventAreaMouseLeftButtonDown);
            controlGridDateDisplay.MouseLeftButtonUp += new MouseButtonEventHandler(OnEventAreaMouseLeftButtonUp);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(OnTimelineAreaMouseLeftButtonUp);
            controlGridDateDisplay.MouseMove += new System.Windows.Input.MouseEventHandler(OnEventAreaMouseMove);
            controlGridDateDisplay.MouseLeave += new System.Windows.Input.MouseEventHandler(OnEventAreaMouseLeave);

            controlGridTimelineEventArea.SizeChanged += new SizeChangedEventHandler(OnBorderTimelineEventAreaSizeChanged);
            controlRectangleTimeBand.SizeChanged += new SizeChangedEventHandler(OnRecTimeBandSizeChanged);

            controlButtonReturnToLive.Click += new RoutedEventHandler(OnLiveClick);

            controlRepeatButtonForwardOneWeek.Click += new RoutedEventHandler(OnForwardOneWeekClick);
            controlRepeatButtonForwardOneDay.Click += new RoutedEventHandler(OnForwardOneDayClick);
            controlRepeatButtonForwardTenPercent.Click += new RoutedEventHandler(OnForwardTenPercentClick);
            controlRepeatButtonBackwardOneWeek.Click += new RoutedEventHandler(OnBackwardOneWeekClick);
            controlRepeatButtonBackwardOneDay.Click += new RoutedEventHandler(OnBackwardOneDayClick);
            controlRepeatButtonBackwardTenPercent.Click += new RoutedEventHandler(OnBackwardTenPercentClick);

            // With Press mode the repeat buttons fire on mouse-down and keep repeating while held.
            // Each repeat shifts the band without requesting events;
            // OnNavigationButtonLostMouseCapture requests them once the button is released.
            controlRepeatButtonForwardOneWeek.ClickMode = ClickMode.Press;
            controlRepeatButtonForwardOneDay.ClickMode = ClickMode.Press;
            controlRepeatButtonForwardTenPercent.ClickMode = ClickMode.Press;
            controlRepeatButtonBackwardOneWeek.ClickMode = ClickMode.Press;
            controlRepeatButtonBackwardOneDay.ClickMode = ClickMode.Press;
            controlRepeatButtonBackwardTenPercent.ClickMode = ClickMode.Press;

            controlRepeatButtonForwardOneWeek.LostMouseCapture += new System.Windows.Input.MouseEventHandler(OnNavigationButtonLostMouseCapture);
            controlRepeatButtonForwardOneDay.LostMouseCapture += new System.Windows.Input.MouseEventHandler(OnNavigationButtonLostMouseCapture);
            controlRepeatButtonForwardTenPercent.LostMouseCapture += new System.Windows.Input.MouseEventHandler(OnNavigationButtonLostMouseCapture);
            controlRepeatButtonBackwardOneWeek.LostMouseCapture += new System.Windows.Input.MouseEventHandler(OnNavigationButtonLostMouseCapture);
            controlRepeatButtonBackwardOneDay.LostMouseCapture += new System.Windows.Input.MouseEventHandler(OnNavigationButtonLostMouseCapture);
            controlRepeatButtonBackwardTenPercent.LostMouseCapture += new System.Windows.Input.MouseEventHandler(OnNavigationButtonLostMouseCapture);

            //Handle the ticks of the zoom slider
            ViewerUIUtilities.InitializeSliderTicks(controlSliderZoom, 8);

            //Declare m_conv as new CursorConverter
            m_conv = new CursorConverter();

            // Create Cursor from Cursor File (.cur)
            m_dragCursor = (Cursor)m_conv.ConvertFrom("..\\Graphics\\General\\hand.cur");

            // Timer that triggers automatic re-drawing of the timeline
            m_timer = new DispatcherTimer();
            m_timer.Tick += new EventHandler(OnTimerTick);
            // One-second tick that slides the band forward while the playhead is live. Each
            // handler stops it during user interaction and restarts it only when the live box is
            // visible.
            m_timer.Interval = new TimeSpan(0, 0, 1);
            m_timer.Start();

            m_drawEventTimer = new DispatcherTimer();
            m_drawEventTimer.Tick += new EventHandler(OnDrawEventTimerElapsed);
            // Deferred redraw used while playback is running. Events arriving within one second
            // are batched into a single redraw.
            m_drawEventTimer.Interval = new TimeSpan(0, 0, 1);

            m_cursorTimer = new DispatcherTimer();
            m_cursorTimer.Tick += new EventHandler(OnCursorTimerTick);
            // Polls ResponseReceivedFlag once a second after a next/previous event request.
            m_cursorTimer.Interval = new TimeSpan(0, 0, 1);

            // Timer for time criteria for left button down and left button up mouse actions
            m_leftbuttonTimer = new DispatcherTimer();
            m_leftbuttonTimer.Tick += new EventHandler(OnLeftButtonTimerTick);
            // 300 ms is the shortest press that keeps a segment created or moved by dragging.
            m_leftbuttonTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);

            //initialize the camera list
            m_selCameraList = new List<CMN.GroupCamCount>();


            // Sets the zoom context-menu flags from the slider's initial value.
            CheckZoomMinMax();

            //initialize the video segment and its zOrder
            m_segment = new VideoSegment();
            // Z-order 7 puts the segment above the selected event layer (6) and the priority
            // groups (1 to 5), but below the playhead grid (8 in XAML).
            Canvas.SetZIndex(m_segment, 7);

            m_zoomOutStart = new DateTime();
            m_zoomOutEnd = new DateTime();
            m_zoomOutCalc = new TimelineCalculator();
            // Zoom level 0 here gives the reference scale used by FinalizeTimeBandUI to work out
            // the zoom-out limits.
            m_zoomOutCalc.SetZoomAndUnits(0);
            // The playhead starts in the live state. OnTimelineLoaded hides it until cameras are
            // selected.
            SetPlayheadDateTime(DateTime.UtcNow, true);
            m_redrawPriorityStateList = new Collection<string>();
            m_eventLock = new object();

            //set the textBlock's font for foreign language support
            controlTextBlockNoCamerasSelected.FontFamily = new FontFamily("meiryo, Yu Gothic UI");
        }

        /// <summary>
        /// This method sets the position of the timeline slider to the previous setting before the application is close
        /// </summary>
        public void SetTimelineSliderPosition()
        {
            // Get instance of the InitSettingsDataProvider
            m_initSetDataProvider = InitSettingsDataProvider.GetInstance();

            // Get the first MainWindow element from the InitSettingsDataProvider xml file
            System.Xml.XmlNode docNode = m_initSetDataProvider.GetFirstWindow(ViewerWindows.MainWindow);

            // Check if the first MainWindow element was retrieved
            if (docNode != null)
            {
                // Get the TimelineSliderPosition element from the first MainWindow element
                System.Xml.XmlNode sliderPosition = docNode.SelectSingleNode("TimelineSliderPosition");

                // Check if the TimelineSliderPosition element was retrieved
                if (sliderPosition != null)
                {
                    // Set the value to 0 if the previous position will not be retrieved
                    int value = 0;

                    // Get the inner text of the TimelineSliderPosition element
                    string valString = sliderPosition.InnerText;

                    //try to parse the inner text of the TimelineSliderPosition element to an int
                    int intvalue;

                    // A missing or non-numeric value leaves the slider at 0.
                    if (System.Int32.TryParse(valString, out intvalue))
                    {
                        value = intvalue;
                    }

                    //set the value of the timeline slider to the last timelineslider value
                    controlSliderZoom.Value = value;
                }
            }
        }
        /// <summary>
        /// Closes the timeline UI
        /// </summary>
        public void Close()
        {
            // All four timers are stopped before references are cleared below, so no tick can
            // reach a nulled field.
            m_timer.Stop();
            m_cursorTimer.Stop();
            m_drawEventTimer.Stop();
            m_leftbuttonTimer.Stop();
            //remove the delegates
            EventsGrid.RemoveNotifyOperatorDelegate(NotifyOnLiveEvent);
            EventsGrid.RemoveNotifyShowLiveEventDelegate(NotifyOnLiveEvent);
            m_timelineMngr.Shutdown();

            //free up all references
            RefreshStatusBar = null;
            // After this point, any method that reads the calculator, the band or the layers will
            // fail. Close must therefore be the last call on the instance.
            m_timelineCalculator = null;

            //free up some instances
            m_zoomOutCalc = null;
            m_availableVA.SetDelegatesProperties(null, null);
            m_availableVA = null;
            m_timebandObj = null;
            m_selectedEvtLyr.SetMethodHandlers(null, null);
            m_selectedEvtLyr = null;
            m_timelineMngr = null;

            // Timer tick handlers
            m_cursorTimer.Tick -= new EventHandler(OnCursorTimerTick);
            m_leftbuttonTimer.Tick -= new EventHandler(OnLeftButtonTimerTick);
        }

        /// <summary>
        /// Initialize the timeline event groups
        /// </summary>
        private void InitTimelineGroups()
        {
            //create highest priority group
            TimelinePriorityGroup highestPriorityGroup = new TimelinePriorityGroup();
            // The groups share ConvertTimelineTimeToPixel and GetEventWidth, so all of them follow
            // the current band start and zoom.
            highestPriorityGroup.SetPriorityGroupProperties(new ConvertTimeToPixelDelegate(ConvertTimelineTimeToPixel),
                                                            new GetEventWidthDelegate(GetEventWidth),
                                                            (System.Windows.Media.SolidColorBrush)Application.Current.FindResource("PriorityHighest"));

            // Higher priority gets a higher z-index, so when marks overlap the more important
            // event is drawn on top. GetHitEventItem searches in the same order.
            Panel.SetZIndex(highestPriorityGroup, 5);


            //create high priority group
            TimelinePriorityGroup highPriorityGroup = new TimelinePriorityGroup();
            highPriorityGroup.SetPriorityGroupProperties(new ConvertTimeToPixelDelegate(ConvertTimelineTimeToPixel),
                                                            new GetEventWidthDelegate(GetEventWidth),
                                                            (System.Windows.Media.SolidColorBrush)Application.Current.FindResource("PriorityHigh"));

            Panel.SetZIndex(highPriorityGroup, 4);

            //create medium priority group
            TimelinePriorityGroup mediumPriorityGroup = new TimelinePriorityGroup();
            mediumPriorityGroup.SetPriorityGroupProperties(new ConvertTimeToPixelDelegate(ConvertTimelineTimeToPixel),
                                                            new GetEventWidthDelegate(GetEventWidth),
                                                            (System.Windows.Media.SolidColorBrush)Application.Current.FindResource("PriorityMedium"));

            Panel.SetZIndex(mediumPriorityGroup, 3);

            //create low priority group
            TimelinePriorityGroup lowPriorityGroup = new TimelinePriorityGroup();
            lowPriorityGroup.SetPriorityGroupProperties(new ConvertTimeToPixelDelegate(ConvertTimelineTimeToPixel),
                                                            new GetEventWidthDelegate(GetEventWidth),
                                                            (System.Windows.Media.SolidColorBrush)Application.Current.FindResource("PriorityLow"));

            Panel.SetZIndex(lowPriorityGroup, 2);

            //create lowest priority group
            TimelinePriorityGroup lowestPriorityGroup = new TimelinePriorityGroup();
            lowestPriorityGroup.SetPriorityGroupProperties(new ConvertTimeToPixelDelegate(ConvertTimelineTimeToPixel),
                                                            new GetEventWidthDelegate(GetEventWidth),
                                                            (System.Windows.Media.SolidColorBrush)Application.Current.FindResource("PriorityLowest"));

            Panel.SetZIndex(lowestPriorityGroup, 1);

            //add all groups to event grid
            controlGridTimelineEvent.Children.Add(lowestPriorityGroup);
            controlGridTimelineEvent.Children.Add(lowPriorityGroup);
            controlGridTimelineEvent.Children.Add(mediumPriorityGroup);
            controlGridTimelineEvent.Children.Add(highPriorityGroup);
            controlGridTimelineEvent.Children.Add(highestPriorityGroup);

            //add all to the collection
            m_priorityGroupList.Add(EVT.EventPriority.Highest, highestPriorityGroup);
            m_priorityGroupList.Add(EVT.EventPriority.High, highPriorityGroup);
            m_priorityGroupList.Add(EVT.EventPriority.Medium, mediumPriorityGroup);
            m_priorityGroupList.Add(EVT.EventPriority.Low, lowPriorityGroup);
            m_priorityGroupList.Add(EVT.EventPriority.Lowest, lowestPriorityGroup);

            //create the selected event layer and add it
            m_selectedEvtLyr = new SelectedEventLayer();
            m_selectedEvtLyr.SetMethodHandlers(new ConvertTimeToPixelDelegate(ConvertTimelineTimeToPixel),
                                                new GetEventWidthDelegate(GetEventWidth));
            // Selected event highlight is 6: above every priority group, below the video segment.
            Panel.SetZIndex(m_selectedEvtLyr, 6);
            controlGridTimelineEvent.Children.Add(m_selectedEvtLyr);

            //create the available video groups and add it 
            m_availableVA = new AvailableVideoAudio();

            m_availableVA.SetDelegatesProperties(
                new ConvertTimeToPixelDelegate(ConvertTimelineTimeToPixel),
                new ConvertSpanToPixelDelegate(m_timelineCalculator.TimeToPixel));
            controlGridTimelineEvent.Children.Add(m_availableVA);
        }

        /// <summary>
        /// Based on the control slider value, adjust the displayed time band
        /// </summary>
        private void CheckZoomMinMax()
        {

            //Set the visibility of the control setting panel
            if (controlSliderZoom.Value == controlSliderZoom.Minimum)
            {
                m_cntxMnuZoomInIsEnabled = true;
                m_cntxMnuZoomOutIsEnabled = false;
            }
            else
            {
                if (controlSliderZoom.Value == controlSliderZoom.Maximum)
                {
                    m_cntxMnuZoomInIsEnabled = false;
                    m_cntxMnuZoomOutIsEnabled = true;
                }
                else
                {
                    m_cntxMnuZoomInIsEnabled = true;
                    m_cntxMnuZoomOutIsEnabled = true;
                }
            }

            //Set the timeline slider value to a new value
            m_timelineSliderPositionValue = (int)controlSliderZoom.Value;
        }

        /// <summary>
        /// Returns true if event is selected, false if no event is selected
        /// </summary>
        /// <returns></returns>
        public bool IsEventSelected()
        {
            if (m_selectedEvent != null)
            {
                return true;
            }
            return false;
        }

        private bool IsMousePositionOnLive(System.Windows.Point mousePosition)
        {
            // A positive live width means the live box is on screen. Zero or negative means "now"
            // lies beyond the right edge.
            double liveWidth = GetTimebandLiveWidth(m_timebandObj.StartTime);
            double livePosition = -1;

            if (liveWidth > 0)
            {
                livePosition = controlGridTimelineEventArea.ActualWidth - liveWidth;

                // Any x at or right of the live box's left edge counts as "on live".
                if (mousePosition.X >= livePosition)
                {
                    return true;
                }
            }
            return false;
        }
        //context menu right click handler
        private void OnEventAreaMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            //set the click path
            System.Windows.Point hitPoint = e.GetPosition(controlGridTimelineEvent);
            
            EventItem item = GetHitEventItem(hitPoint.X);
            // This flag makes the mouse-down that follows a right-click skip segment selection.
            m_isContextMenuLaunched = true;

            // A right-click on an event selects it and shows the event menu. Anywhere else shows
            // the area menu.
            if (item != null)
            {
                SetSelectedEvent(item);

                //set the context menu
                controlGridDateDisplay.ContextMenu = CreateContextMenuEventItem();

            }
            else
            {
                //set the context menu
                controlGridDateDisplay.ContextMenu = CreateContextMenuEventArea();
            }
        }

        //accessor methods
        public TimelineMngr GetTimelineMngr()
        {
            return m_timelineMngr;
        }

        public TimelineUI GetTimelineUI()
        {
            return this;
        }

        public int GetELCount()
        {
            return GetEventCount();
        }


        /// <summary>
        /// returns the value indicateing if IsPlay
        /// </summary>
        public bool IsPlay
        {
            get { return m_isPlay; }
        }

        
        //methods
        public void AddTimelineEvents(Collection<EventItem> eventList)
        {
            // this is a valid time band?
            if (m_timebandObj != null)
            {
                //declarations
                EventItem eventObj;
                EventActiveState eventActiveState;
                TimelinePriorityGroup targetGroup;
                string prevCamId;
                string prevSsgId;
                bool hasVideoStarted;
                bool shouldAdvance;
                DateTime stopTime;
                DateTime limitEndTime;

                // The whole pass runs under the lock, so a batch cannot interleave with the
                // deferred redraw in OnDrawEventTimerElapsed.
                lock (m_eventLock)
                {
                    // "_" forces the first event to be treated as a camera change. A camera whose
                    // ids really are "_" would not trigger that reset.
                    prevCamId = "_";
                    prevSsgId = "_";
                    hasVideoStarted = false;
                    // Visible range in UTC. Only events inside it are added to the priority
                    // groups.
                    stopTime = ConvertTimelinePixelToTime(0);
                    limitEndTime = ConvertTimelinePixelToTime(controlGridTimelineEventArea.ActualWidth);

                    for (int ctr = 0; ctr < eventList.Count; ctr++)
                    {
                        shouldAdvance = false;
                        eventObj = eventList[ctr];

                        // Events are expected to arrive grouped by camera. The layout check is
                        // made once per run of the same SsgId and CamId, not once per event.
                        if (!(String.Equals(prevCamId, eventObj.CamId) && String.Equals(prevSsgId, eventObj.SsgId)))
                        {
                            prevCamId = eventObj.CamId;
                            prevSsgId = eventObj.SsgId;

                            hasVideoStarted = false;

                            // not in current layout
                            if (!String.IsNullOrEmpty(eventObj.CamId) &&
                                !m_timelineMngr.IsCameraInCurrentLayout(eventObj.SsgId, eventObj.CamId))
                            {
                                // Used as a skip flag: the rest of this camera's run is dropped
                                // without re-checking the layout. Events with an empty CamId
                                // (system events) are never skipped here.
                                hasVideoStarted = true;
                                continue; // skip all events related to this camera
                            }
                        }
                        else if (hasVideoStarted)
                        {
                            continue;
                        }

                        // Find this camera in the currently selected cameras.
                        int eventIndex = m_selCameraList.FindIndex(new CMN.VWListComparer(new CMN.GroupCamCount(eventObj.SsgId, eventObj.CamId)).Match);

                        // With no camera selected every event is Active. Otherwise, events from
                        // unselected cameras are drawn Inactive.
                        if (m_selCameraList.Count > 0 && eventIndex == -1)
                        {
                            eventActiveState = EventActiveState.Inactive;
                        }
                        else
                        {
                            eventActiveState = EventActiveState.Active;
                        }

                        if (eventObj.UtcTimeStamp >= stopTime && eventObj.UtcTimeStamp <= limitEndTime)
                        {
                            shouldAdvance = true;

                            // Two filters apply: CheckIfDisplayableEvent drops raw Video events
                            // and unsupported point events, and the viewer settings filter by
                            // priority, type, state and description.
                            if (CheckIfDisplayableEvent(eventList[ctr]) && ViewerUIUtilities.ShouldDisplayEventInTimeline(m_timelineMngr.ViewerSettings ,eventList[ctr].Priority, eventList[ctr].Type, eventList[ctr].State, eventList[ctr].EventDescription))
                            {
                                targetGroup = m_priorityGroupList[eventObj.Priority];
                                targetGroup.AddEvent(eventObj, eventActiveState);

                                // The key is the enum names concatenated, for example "Medium" +
                                // "Inactive" = "MediumInactive". The redraw loops below build the
                                // same strings.
                                var eventPriorityState = eventObj.Priority.ToString() + eventActiveState.ToString();

                                if (!m_redrawPriorityStateList.Contains(eventPriorityState))
                                {
                                    m_redrawPriorityStateList.Add(eventPriorityState);
                                }
                            }                           
                        }

                        // Don't Worry about redrawing the AVA
                        if (eventObj.Type == EVT.EventType.Video || eventObj.Type == EVT.EventType.Audio)
                        {
                            m_availableVA.AddEvent(eventObj, eventActiveState);

                            if (shouldAdvance)
                            {
                                m_shouldRedrawTimeline = true;
                            }
                        }
                    }

                    // Check if playback UI is visible
                    bool isPaused = true;
                    MainWindow mainWindow = ViewerUIUtilities.GetTimelineMainWindow(this);

                    if (mainWindow != null)
                    {
                        LayoutUIMngr lytMngr = mainWindow.LytUIMngr;

                        if (lytMngr != null)
                        {
                            LayoutSequencePlayer seqPlayer = lytMngr.GetCurrentLytSeqPlayer();
                            if (seqPlayer != null)
                            {
                                isPaused = seqPlayer.IsPause;
                            }
                        }
                    }

                    // draw or redraw the groups in the timeline
                    if (isPaused)
                    {
                        foreach (KeyValuePair<EVT.EventPriority, TimelinePriorityGroup> pair in m_priorityGroupList)
                        {
                            if (m_redrawPriorityStateList.Contains(pair.Key.ToString() + EventActiveState.Active.ToString()))
                            {
                                pair.Value.RedrawEventGroups(EventActiveState.Active);
                            }

                            if (m_redrawPriorityStateList.Contains(pair.Key.ToString() + EventActiveState.Inactive.ToString()))
                            {
                                pair.Value.RedrawEventGroups(EventActiveState.Inactive);
                            }
                        }

                        // Clear re-draw items
                        m_redrawPriorityStateList.Clear();

                        //update the status bar
                        RefreshStatusBar(CMN.StatusBarItem.DisplayedEvents);

                        // Re-draw Timeline
                        if (m_shouldRedrawTimeline)
                            DrawTimelineEventArea(controlGridTimelineEventArea.ActualWidth, controlGridTimelineEventArea.ActualHeight);

                        // Cleared whether or not a redraw ran, so a stale flag cannot trigger a
                        // later redraw.
                        m_shouldRedrawTimeline = false;

                        // Stop the timer
                        if (m_drawEventTimer.IsEnabled)
                            m_drawEventTimer.Stop();
                    }
                    else if (m_redrawPriorityStateList.Count > 0 || m_shouldRedrawTimeline) // Activate the timer
                    {
                        if (!m_drawEventTimer.IsEnabled)
                            m_drawEventTimer.Start();

                    }
                }
            }        
        }

        public void DeleteTimelineEvents()
        {
            //loop thru each priority group and delete all events
            foreach (KeyValuePair<EVT.EventPriority, TimelinePriorityGroup> pair in m_priorityGroupList)
            {
                // Deletes only priority-group events. The available video/audio strip is cleared
                // separately, in UpdateUiFromLytInfo.
                pair.Value.DeleteAllEvents();
            }

            //redraw the group
            RedrawEvents();
            DrawTimelineEventArea(controlGridTimelineEventArea.ActualWidth, controlGridTimelineEventArea.ActualHeight);
        }

        public void DeleteAddedSsEvents(string ssgId, string ssId)
        {
            foreach (KeyValuePair<EVT.EventPriority, TimelinePriorityGroup> pair in m_priorityGroupList)
            {
                pair.Value.DeleteAddedSsEvents(ssgId, ssId);
            }

            m_availableVA.DeleteSsEvents(ssgId, ssId);

            RedrawEvents();
            DrawTimelineEventArea(controlGridTimelineEventArea.ActualWidth, controlGridTimelineEventArea.ActualHeight);
            RefreshStatusBarCallback(CMN.StatusBarItem.DisplayedEvents);
        }


        public void DeleteSSCameraEvents(Collection<EVT.GroupCameraIds> ssCamList)
        {
            // cleanup timeline event list.
            foreach (KeyValuePair<EVT.EventPriority, TimelinePriorityGroup> pair in m_priorityGroupList)
            {
                pair.Value.DeleteSSCamEvents(ssCamList);
            }

            m_availableVA.DeleteSSCamEvents(ssCamList);

            RedrawEvents();
            DrawTimelineEventArea(controlGridTimelineEventArea.ActualWidth, controlGridTimelineEventArea.ActualHeight);
            RefreshStatusBarCallback(CMN.StatusBarItem.DisplayedEvents);

            // cleanup sspanel if it is necessary.
            {
                // The selection is cleared only if the selected event belongs to one of the
                // removed cameras. The first match ends the method.
                if (m_selectedEvent != null)
                {
                    // Check if m_selectedEvent is included in cameras which will be deleted.
                    foreach (EVT.GroupCameraIds grpCamIds in ssCamList)
                    {
                        if (m_selectedEvent.CamId == grpCamIds.CameraId && m_selectedEvent.SsgId == grpCamIds.GroupId)
                        {
                            // It will be deleted!! deselect it.
                            SetSelectedEvent(null);
                            return;
                        }
                    }
                }
            }
        }

        public DateTime GetCurTimebandStartTime()
        {
            // DateTime.MinValue signals that no band has been drawn yet.
            DateTime dt = DateTime.MinValue;
                                   
            if (m_timebandObj != null)
            {          
                dt = m_timebandObj.StartTime;
            }

            return dt;
        }

        public DateTime GetCurTimebandEndTime()
        {
            // Unlike the start-time getter, this assumes a band already exists.
            return (m_timebandObj.EndTime);
        }

        public void SetSelectedEvent(EventItem item)
        {
            if (item != null)
            {
                // Records the last selection kind, whether an event was selected or cleared.
                ViewerUIUtilities.LastSelectedIsEvent = true;
            }
            else
            {
                ViewerUIUtilities.LastSelectedIsEvent = false;
            }
            // m_selectedEvent is a global variable that is set to the EventItem object passed in for use everywhere else.
            m_selectedEvent = item;

            bool shouldDisplay = false;
            if (item != null)
            {
                shouldDisplay = ViewerUIUtilities.ShouldDisplayEventInTimeline(m_timelineMngr.ViewerSettings, item.Priority, item.Type, item.State, item.EventDescription);
            }

            //set the selected event
            if (shouldDisplay || item == null)
                m_selectedEvtLyr.SetSelectedEvent(item);

            // While the UI is being rebuilt from layout info, the selection is not written back.
            // Writing it back would overwrite the very info being applied.
            if (!m_isUpdateUiFromLytInfo)
            {
                // Store new Selected event to m_infoForCurLyt
                m_infoForCurLyt.SelectedEvent = item;
                SetLayoutTimelineInfoHandler(m_infoForCurLyt);
            }
        }

        public void OnUpdateVWSelectionState(List<CMN.GroupCamCount> groupCameraList, bool isLive, DateTime dt, bool isPlaying, VVM.PlaybackRate playbackRate)
        {
            // The list is kept by reference. Active/inactive state and the empty-list check below
            // both use it.
            m_selCameraList = groupCameraList;

            // reset the state of each group.
            foreach (KeyValuePair<EVT.EventPriority, TimelinePriorityGroup> pair in m_priorityGroupList)
            {
                pair.Value.UpdateActiveState(groupCameraList);
            }

            //set the state of the available video
            m_availableVA.UpdateActiveState(groupCameraList);

            // Redraw timeline.
            DrawTimelineEventArea(controlGridTimelineEventArea.ActualWidth, controlGridTimelineEventArea.ActualHeight);

            // With no camera selected the playhead is hidden. Otherwise it goes to the live line
            // (when live and the live box is visible) or to dt.
            if (m_selCameraList.Count == 0)
            {
                HidePlayhead();
            }
            else if (isLive)
            {
                controlRectangleLinePlayhead.Tag = Live;

                double liveWidth = GetTimebandLiveWidth(m_timebandObj.StartTime);
                // display playhead only if there is on live.
                if (liveWidth > 0)
                {
                    SetPlayheadPosition(controlLineLive.Margin.Left);
                }
                else
                {
                    HidePlayhead();
                }
            }
            else
            {
                // Move the playhead in the correct position
                SetPlayheadDateTime(dt, isLive);
                // dt may be local. The position math expects UTC, while the Tag stores local time.
                SetPlayheadPosition(dt.ToUniversalTime());
            }

            RefreshTimelineCameraNames();

            // Update buttons
            UpdateExtractVideoButtonState();

            UpdatePlaybackControlsButtons();


            // The pause button shows only during normal-rate playback. Any other rate or state
            // shows play.
            if(isPlaying && playbackRate == VVM.PlaybackRate.Normal)
            {
                ShowPauseButton();
            }
            else
            {
                ShowPlayButton();
            }
        }

        public void RefreshTimelineCameraNames()
        {
            RefreshViewDelegate method = new RefreshViewDelegate(UpdateSelectedCameraNames);
            // Queued through the dispatcher, so callers on any thread reach the UI safely and the
            // text updates after the current work.
            this.Dispatcher.BeginInvoke(method);
        }

        public void UpdateSelectedCameraNames()
        {
            if (m_selCameraList.Count > 0)
            {
                VCM.VCM_ConfigMngr configMngr = VCM.VCM_ConfigMngr.GetInstance();
                StringBuilder cameraListStrBldr = new StringBuilder();
                string cameraName = string.Empty;
                for (int i = 0; i < m_selCameraList.Count; i++)
                {
                    cameraName = configMngr.GetCameraName(m_selCameraList[i].GroupId, m_selCameraList[i].CameraId);
                    // Cameras with no configured name are left out rather than shown blank.
                    if (!string.IsNullOrEmpty(cameraName))
                    {
                        if (!string.IsNullOrEmpty(cameraListStrBldr.ToString()))
                        {
                            cameraListStrBldr.Append(",");
                            cameraListStrBldr.Append(" ");
                        }
                        cameraListStrBldr.Append(cameraName);
                    }
                }
                controlTextBlockNoCamerasSelected.Text = cameraListStrBldr.ToString();
            }
            else
            {
                controlTextBlockNoCamerasSelected.Text = (string)Application.Current.FindResource("TimelineNoCamerasSelected");
            }
        }
        
        public void MoveTimelineToDateTime(DateTime startTime)
        {
            // Stops the live timer so the band is not slid back toward "now" while jumping.
            m_timer.Stop();

            startTime = startTime.ToUniversalTime();

            DateTime currentTime = DateTime.UtcNow;

            // In backup mode the newest reachable time is the end of the backup range, not the
            // wall clock.
            if (m_isConnectedToBackup)
                currentTime = MaximumBackupDateTime;

            // A target at or after the newest time is treated as live.
            if (startTime >= currentTime)
            {
                ReturnToLive();
                return;
            }

            DateTime oldCenterTime = startTime;
            TimeSpan offset = CalculateCenterOfTimeband();

            // Moves the start back by half the visible span so the target lands in the centre. For
            // example, 800 px wide at 1 min/px gives a 400 min offset, so 10:00 becomes a start of
            // 03:20.
            startTime = startTime.Subtract(offset);

            if (DrawTimeband(startTime, controlRectangleTimeBand.ActualWidth))
            {
                DeleteTimelineEvents();

                MoveVideoSegment();

                //request for events only if there exists any event controller in the cameras
                m_timelineMngr.RequestForEvents(GetCurTimebandStartTime(), GetCurTimebandEndTime());

                DrawTimelineEventArea(controlGridTimelineEventArea.ActualWidth, controlGridTimelineEventArea.ActualHeight);

                // Reuses the drag-completed logic to reset the drag state, restart the timer when
                // live and re-place the playhead.
                OnTimebandDragCompleted(null, null);
            }

            if (m_selCameraList.Count > 0)
            {
                // The playhead is placed at the requested time itself, not the band start.
                SetPlayheadDateTime(oldCenterTime, false);
                SetPlayheadPosition(oldCenterTime);
                NotifyPlayheadPosition(controlRectangleLinePlayhead.Tag, false);

                UpdatePlaybackControlsButtons();
            }
        }

        private TimeSpan CalculateCenterOfTimeband()
        {
            // Half the event area width, converted to a span at the current zoom.
            double center = controlGridTimelineEventArea.ActualWidth / 2;
            TimeSpan offset = m_timelineCalculator.PixelToTime(center);
            return offset;
        }
        private void HidePlayhead()
        {
            controlGridPlayheadTop.Visibility = Visibility.Hidden;
            controlGridPlayheadBottom.Visibility = Visibility.Hidden;
        }

        private void ShowPlayhead()
        {
            controlGridPlayheadTop.Visibility = Visibility.Visible;
            controlGridPlayheadBottom.Visibility = Visibility.Visible;
        }

        private bool IsPlayHeadDisplayed()
        {
            // Either half being visible counts as displayed.
            if (controlGridPlayheadTop.Visibility == Visibility.Visible || controlGridPlayheadBottom.Visibility == Visibility.Visible)
            {
                return true;
            }

            return false;
        }

        private bool IsPlayheadInView()
        {
            if (m_selCameraList.Count > 0)
            {

                TimeSpan timelineSpan = m_timelineCalculator.PixelToTime(controlGridTimelineEventArea.ActualWidth);

                // A live playhead never counts as in view. The band end is taken as start plus the
                // visible width, and both bounds are converted to local time to match the Tag.
                if (IsPlayheadOnLive() == false)
                {
                    DateTime playHeadDateTime = (DateTime)controlRectangleLinePlayhead.Tag;
                    if (playHeadDateTime >= m_timebandObj.StartTime.ToLocalTime()
                        &&
                        playHeadDateTime <= m_timebandObj.StartTime.Add(timelineSpan).ToLocalTime())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public void SetPlayheadDateTime(DateTime dtPos, bool isLive)
        {
            if (isLive == true)
            {
                controlRectangleLinePlayhead.Tag = Live;
            }
            else
            {
                // The Tag always holds local time. Readers convert back with ToUniversalTime
                // before any pixel math.
                controlRectangleLinePlayhead.Tag = dtPos.ToLocalTime();
            }
        }

        /// <summary>
        /// Moves the playhead on the input time point
        /// </summary>
        /// <param name="dtPos">time to be moved to</param>
        //WARNING: expects UTC time as input
        private void SetPlayheadPosition(DateTime dtPos)
        {
            //calculate the difference and convert it to pixel
            TimeSpan time = new TimeSpan(0);

            // Must be UTC, because the band start is UTC. A local value shifts the playhead by the
            // UTC offset.
            time = dtPos - m_timebandObj.StartTime;

            double clickPosX = m_timelineCalculator.TimeToPixel(time);

            //move it to the time with offset pos
            SetPlayheadPosition(clickPosX);
        }

        private void SetPlayheadPosition(double clickPosX)
        {
            Thickness margin = controlGridPlayheadTop.Margin;
            // Both halves move together, so the top and bottom parts of the playhead stay aligned.
            margin.Left = clickPosX - PlayheadOffset;
            controlGridPlayheadTop.Margin = margin;

            margin = controlGridPlayheadBottom.Margin;
            margin.Left = clickPosX - PlayheadOffset;
            controlGridPlayheadBottom.Margin = margin;

            // Positioning always makes the playhead visible. Callers hide it afterwards when it
            // should be off-screen.
            ShowPlayhead();
        }

        private DateTime ComputePlayheadDatetime()
        {
            // Inverse of SetPlayheadPosition: the line x is the margin plus 7, giving a UTC time.
            TimeSpan span = m_timelineCalculator.PixelToTime(controlGridPlayheadTop.Margin.Left + PlayheadOffset);
            DateTime dtPos = m_timebandObj.StartTime.Add(span);
            return dtPos;
        }

        public bool IsPlayheadOnLive()
        {
            // The string comparison is only a live check. A DateTime Tag's text never equals
            // "live".
            if (controlRectangleLinePlayhead.Tag != null && controlRectangleLinePlayhead.Tag.ToString().CompareTo(Live) == 0)
            {
                return true;
            }

            return false;
        }

        public void GetPlayheadDateTime(ref DateTime playheadDt, ref bool isLive)
        {
            // A null Tag leaves both ref arguments unchanged, so callers' defaults survive.
            if (controlRectangleLinePlayhead.Tag != null)
            {
                if (controlRectangleLinePlayhead.Tag.ToString().CompareTo(Live) == 0)
                {
                    isLive = true;
                }
                else
                {
                    // The returned time is local. Callers convert with ToUniversalTime before
                    // comparing it with the band.
                    playheadDt = (DateTime)controlRectangleLinePlayhead.Tag;
                    isLive = false;
                }
            }
        }

        /// <summary>
        /// Checks if the playhead is on the timeband or not
        /// </summary>
        private void MovePlayheadAccToDisplayedRange()
        {
            // Does nothing with no camera selected. Otherwise it shows, moves or hides the
            // playhead to match the current band.
            if (m_selCameraList.Count > 0)
            {
                DateTime dtPos = new DateTime();
                bool isLive = false;

                GetPlayheadDateTime(ref dtPos, ref isLive);

                double liveWidth = GetTimebandLiveWidth(m_timebandObj.StartTime);

                if (isLive)
                {
                    if (liveWidth > 0)
                    {
                        SetPlayheadPosition(controlLineLive.Margin.Left); //display the playhead on live but only if the live line is visible
                    }
                    else
                    {
                        HidePlayhead();
                    }
                    return;
                }

                else if (dtPos.ToUniversalTime() >= m_timebandObj.StartTime && dtPos.ToUniversalTime() <= m_timebandObj.EndTime) //move the playhead to the back to its original position
                {
                    SetPlayheadPosition(dtPos.ToUniversalTime());
                    return;
                }

                else //just hide the playhead, on cases that it is not anymore on the band
                {
                    HidePlayhead();
                    return;
                }
            }
        }

        /// <summary>
        /// performs drag on the playhead timebar
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">the drag event arguments</param>
        private void OnPlayheadDragDelta(object sender, DragDeltaEventArgs e)
        {
            // Dragging the playhead pauses the live slide. OnPlayheadDragCompleted restarts it
            // only when the live box is visible.
            m_timer.Stop();

            // Both playhead thumbs share this handler. Bubbled deltas from other sources are
            // ignored.
            if (!sender.Equals(e.Source))
                return;

            if (m_ignoreResponse)
                return;

            Thickness playheadMargin = controlGridPlayheadBottom.Margin;
            // Converts the thumb's margin back to the line x before applying the drag delta.
            double clickPosX = playheadMargin.Left + e.HorizontalChange + PlayheadOffset;

            //prevent the playhead from being dragged into the control setting panel
            double liveWidth = GetTimebandLiveWidth(m_timebandObj.StartTime);
            double liveBox = -1;

            if (liveWidth > 0)
            {
                liveBox = controlGridTimelineEventArea.ActualWidth - liveWidth;
                // Crossing into the live box snaps the playhead to the live line and marks it
                // live.
                if (clickPosX > liveBox)
                {
                    SetPlayheadPosition(controlLineLive.Margin.Left);
                    SetPlayheadDateTime(new DateTime(), true);
                 
                    return;
                }
            }

            //limitations: bind the playhead right position to the actual width of the timeline grid
            double newPlayheadPos;
            if (clickPosX < 0)
            {
                newPlayheadPos = 0;
            }
            else if (clickPosX > controlGridTimelineEventArea.ActualWidth)
            {
                //compute for the amount to shift the timeline
                double shiftAmount = clickPosX - controlGridTimelineEventArea.ActualWidth;

                //counter-shift the playhead
                newPlayheadPos = clickPosX - shiftAmount;
            }
            else
            {
                newPlayheadPos = clickPosX;
            }

            //move the playhead and set its datetime tag
            SetPlayheadPosition(newPlayheadPos);
            SetPlayheadDateTime(ComputePlayheadDatetime(), false);
        }

        /// <summary>
        /// Begins drag event on playhead
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">the drag event arguments</param>
        private void OnPlayheadDragStart(object sender, DragStartedEventArgs e)
        {
            m_timer.Stop();

            if (!m_ignoreResponse)
            {
                //Set the cursor to m_dragCursor
                controlThumbPlayheadBottom.Cursor = m_dragCursor;
                controlThumbPlayheadTop.Cursor = m_dragCursor;
            }

            m_isDragging = true;
        }

        /// <summary>
        /// Completes drag event on the playhead
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">the drag event arguments</param>
        private void OnPlayheadDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // While a response is pending, the cursor stays busy and no position is sent.
            if (!m_ignoreResponse)
            {
                //Set the cursor to SizeWE
                controlThumbPlayheadBottom.Cursor = Cursors.SizeWE;
                controlThumbPlayheadTop.Cursor = Cursors.SizeWE;

                //limit the position that the be moved if the length of the live box is too long
                double liveWidth = GetTimebandLiveWidth(m_timebandObj.StartTime);

                if (liveWidth > 0)
                {
                    Thickness playheadMargin = controlGridPlayheadBottom.Margin;

                    double clickPosX = playheadMargin.Left + PlayheadOffset;
                    double liveBox = controlGridTimelineEventArea.ActualWidth - liveWidth;

                    //revert back to the past position if the playhead is dropped on the live box
                    if (clickPosX > liveBox - 10)
                    {
                        SetPlayheadPosition(controlLineLive.Margin.Left);

                        //also reset the tag
                        SetPlayheadDateTime(new DateTime(), true);
                    }
                    // The timer restarts only when the live box is visible, that is, when the band
                    // shows "now".
                    m_timer.Start();
                }

                //send the notification about the playhead position
                NotifyPlayheadPosition(controlRectangleLinePlayhead.Tag, false);

                UpdatePlaybackControlsButtons();
            }

            // Cleared even when responses are ignored, so OnUpdatePlayheadDateTime resumes moving
            // the playhead.
            m_isDragging = false;

        }

        /// <summary>
        /// function that is called by the EventArea to reposition the playhead
        /// </summary>
        /// <param name="dateTime">The new position of the playhead</param>
        public void OnUpdatePlayheadDateTime(DateTime dateTime)
        {
            if (m_selCameraList.Count > 0)
            {
                // The playhead line's x within the event area: the grid margin plus the line's 7
                // px offset.
                double playheadPositionLeft = controlGridPlayheadTop.Margin.Left + controlRectangleLinePlayhead.Margin.Left;

                //Check if playhead will be moved beyond the active timeline band
                if (playheadPositionLeft >= controlGridTimelineEventArea.ActualWidth && m_isPlayheadCurrentlyVisible && !m_isTimebandDragging)
                {
                    DateTime newStartTime = dateTime;

                    newStartTime = newStartTime.ToUniversalTime();

                    // Starts the next page 1 ms after the old end, so an event stamped exactly at
                    // the boundary is not requested twice.
                    DateTime currStartTime = m_timebandObj.EndTime.AddMilliseconds(1); //ADD THIS 1 millisecond so we
                    //don't repeat one timestamp twice against what the backend has send over

                    TimeSpan timebandPixels = m_timelineCalculator.PixelToTime(controlRectangleTimeBand.ActualWidth);

                    DateTime nextStartTime = currStartTime.Add(timebandPixels);

                    // Steps forward in whole band widths until the page contains the playback
                    // time. For example, with a 2 h band and playback 5 h past the end, the loop
                    // stops with the start 4 h past the end.
                    while (newStartTime > nextStartTime)
                    {
                        currStartTime = nextStartTime;
                        nextStartTime = nextStartTime.Add(timebandPixels);
                    }

                    DrawTimeband(currStartTime, controlRectangleTimeBand.ActualWidth);

                    double liveWidth = GetTimebandLiveWidth(GetCurTimebandStartTime());

                    if (liveWidth > 0)
                    {
                        // When the new page reaches "now", the drag-completed path re-aligns to
                        // live and restarts the timer.
                        OnTimebandDragCompleted(null, null);

                        m_timer.Start();
                    }

                    DeleteTimelineEvents();

                    MoveVideoSegment();

                    //request for events only if there exists any event controller in the cameras
                    m_timelineMngr.RequestForEvents(GetCurTimebandStartTime(), GetCurTimebandEndTime());


                    DrawTimelineEventArea(controlGridTimelineEventArea.ActualWidth, controlGridTimelineEventArea.ActualHeight);

                    RefreshStatusBarCallback(CMN.StatusBarItem.DisplayedEvents); //update the status bar
                }
                else if (playheadPositionLeft <= 0 && m_isPlayheadCurrentlyVisible && !m_isTimebandDragging)
                {
                    if (m_timer.IsEnabled)
                    {
                        m_timer.Stop();
                    }

                    DateTime newStartTime = dateTime;

                    newStartTime = newStartTime.ToUniversalTime();

                    // Starts 1 ms before the old start for the same boundary reason as paging
                    // forward.
                    DateTime currStartTime = m_timebandObj.StartTime.AddMilliseconds(-1); //ADD MINUS 1 millisecond so we
                    //don't repeat one timestamp twice against what the backend has send over

                    TimeSpan timebandPixels = m_timelineCalculator.PixelToTime(controlRectangleTimeBand.ActualWidth);

                    // Lower bound so that subtracting whole band widths can never go below
                    // DateTime.MinValue.
                    DateTime prevStartTime = DateTime.MinValue + timebandPixels;

                    while (newStartTime < currStartTime && prevStartTime < currStartTime) // ADD second condition here in the while loop. This is to check if the new prevStartTime is less than currStartTime
                    {
                        // Steps back one band width at a time until the page holds the playback
                        // time.
                        currStartTime = currStartTime.Subtract(timebandPixels);
                    }

                    DrawTimeband(currStartTime, controlRectangleTimeBand.ActualWidth);

                    DeleteTimelineEvents();

                    MoveVideoSegment();

                    //request for events only if there exists any event controller in the cameras
                    m_timelineMngr.RequestForEvents(GetCurTimebandStartTime(), GetCurTimebandEndTime());

                    DrawTimelineEventArea(controlGridTimelineEventArea.ActualWidth, controlGridTimelineEventArea.ActualHeight);

                    RefreshStatusBarCallback(CMN.StatusBarItem.DisplayedEvents); //update the status bar

                }

                // Checks to trigger the updateCamMode of the currently selected videowindow
                if (controlGridDateDisplay.Children.Contains(m_segment))
                {   
                    bool isVideoSegment = false;

                    // Grace window of 20 s: a time more than 20 s past the segment in the playback
                    // direction is treated as ordinary playback, not a wrap.
                    TimeSpan slush = new TimeSpan(0, 0, 20);

                    // && binds tighter than ||, so this reads as (past end + 20 s going forward)
                    // or (before start - 20 s going backward).
                    if (dateTime.ToUniversalTime() > m_segment.EndTime.Add(slush) && !m_isReversed || dateTime.ToUniversalTime() < m_segment.StartTime.Subtract(slush) && m_isReversed)
                    {
                        isVideoSegment = false;
                    }
                    else
                    {
                        if (!m_isReversed && dateTime.ToUniversalTime() > m_segment.EndTime)
                        {
                            isVideoSegment = true;                          
                            // Forward playback past the end wraps to the segment start.
                            dateTime = m_segment.StartTime; // Pressed next
                        }
                        else if (m_isReversed && dateTime.ToUniversalTime() < m_segment.StartTime)
                        {
                            isVideoSegment = true;
                            // Reverse playback before the start wraps to the segment end.
                            dateTime = m_segment.EndTime; // Pressed previous
                        }
                    }

                    // Move playhead to the start of segment it's dragging.
                    if (isVideoSegment && !m_isDragging)
                    {
                        //Update the playhead's position
                        SetPlayheadDateTime(dateTime, false);
                        SetPlayheadPosition(dateTime);
                    }

                    // Calling NotifyPlayheadPosition just to trigger the call to OnChangePlayheadPosition with the correct string of DateTime with the isVideoSegment bool
                    if (isVideoSegment)
                    {
                        // Sends local time with isVideoSegment false, so listeners reposition
                        // without treating this as a new segment selection.
                        NotifyPlayheadPosition(dateTime.ToLocalTime(), false);
                        
                        return;
                    }

                }


                // Normal case: follow the playback time unless the user is dragging the playhead.
                if (!m_isDragging)
                {
                    //Update the playhead's position
                    SetPlayheadDateTime(dateTime.ToUniversalTime(), false);
                    SetPlayheadPosition(dateTime.ToUniversalTime());
                }

                bool isPlayheadCurrlyVisible = m_isPlayheadCurrentlyVisible;

                bool isPlayheadInView = IsPlayheadInView();

                // Only ever sets the flag to true here. It is cleared by navigation and drag
                // handlers.
                if (isPlayheadInView && !isPlayheadCurrlyVisible && !m_isTimebandDragging)
                {
                    m_isPlayheadCurrentlyVisible = isPlayheadInView;
                }
            }
        }

        /// <summary>
        /// Creates context menu event handler
        /// </summary>
        /// <returns>ContextMenu</returns>
        private ContextMenu CreateContextMenuEventArea()
        {
            MenuItem menuZoomIn = new MenuItem();
            menuZoomIn.Name = ContextMenuItemNameZoomIn;
            menuZoomIn.Header = (string)Application.Current.FindResource("TimelineContextMenuZoomIn");
            menuZoomIn.Click += new RoutedEventHandler(OnContextMenuEventAreaClick);

            //Set the menu item to enable if m_cntxMnuZoomInIsEnabled is true
            if (m_cntxMnuZoomInIsEnabled == true)
            {
                menuZoomIn.IsEnabled = true;
            }
            else
            {
                menuZoomIn.IsEnabled = false;
            }

            MenuItem menuZoomOut = new MenuItem();
            menuZoomOut.Name = ContextMenuItemNameZoomOut;
            menuZoomOut.Header = (string)Application.Current.FindResource("TimelineContextMenuZoomOut");
            menuZoomOut.Click += new RoutedEventHandler(OnContextMenuEventAreaClick);

            //Set the menu item to enable if m_cntxMnuZoomOutIsEnabled is true
            if (m_cntxMnuZoomOutIsEnabled == true)
            {
                menuZoomOut.IsEnabled = true;
            }
            else
            {
                menuZoomOut.IsEnabled = false;
            }

            MenuItem menuJump = new MenuItem();
            menuJump.Name = ContextMenuItemNameJumpToTime;
            menuJump.Header = (string)Application.Current.FindResource("TimelineContextMenuJumpToTime");
            menuJump.Click += new RoutedEventHandler(OnContextMenuEventAreaClick);

            MenuItem menuSearch = new MenuItem();
            menuSearch.Name = ContextMenuItemNameEventSearch;
            menuSearch.Header = (string)Application.Current.FindResource("TimelineContextMenuEventSearch");
            menuSearch.Click += new RoutedEventHandler(OnContextMenuEventAreaClick);

            MenuItem meunReturnToLive = new MenuItem();
            meunReturnToLive.Name = ContextMenuItemNameReturnToLive;
            meunReturnToLive.Header = (string)Application.Current.FindResource("TimelineContextMenuReturnToLive");
            meunReturnToLive.Click += new RoutedEventHandler(OnContextMenuEventAreaClick);

            bool tempIsLive = false;
            DateTime tempTime = new DateTime();

            if (IsPlayHeadDisplayed())
            {
                GetPlayheadDateTime(ref tempTime, ref tempIsLive);
            }


            // Return-to-live is disabled when the band already shows live and no playhead is
            // shown, or when the shown playhead is already live.
            if ((GetTimebandLiveWidth(GetCurTimebandStartTime()) > 0 && !IsPlayHeadDisplayed()) || (tempIsLive && IsPlayHeadDisplayed()))
            {
                meunReturnToLive.IsEnabled = false;
            }
            else
            {
                meunReturnToLive.IsEnabled = true;
            }

            return new System.Windows.Controls.ContextMenu()
            {
                Items = { menuZoomIn, menuZoomOut, new Separator(),
                          menuJump, menuSearch, meunReturnToLive},

                PlacementTarget = controlGridDateDisplay,
                Placement = System.Windows.Controls.Primitives.PlacementMode.RelativePoint,
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center
            };
        }

        private ContextMenu CreateContextMenuEventItem()
        {
            bool hasAvailableVideo = false;
            if (m_selectedEvent != null)
            {
                hasAvailableVideo = m_selectedEvent.HasAvailableVideo();
            }

            MenuItem menuViewEvent = new MenuItem();
            menuViewEvent.Name = MenuItemViewEventName;
            menuViewEvent.Header = (string)Application.Current.FindResource("EventContextMenuViewEvent");
            menuViewEvent.Click += new RoutedEventHandler(OnContextMenuEventItemClick);

            MenuItem menuExtractVideo = new MenuItem();
            menuExtractVideo.Name = MenuItemExtractVideoName;
            menuExtractVideo.Header = (string)Application.Current.FindResource("EventContextMenuExtractVideo");
            menuExtractVideo.Click += new RoutedEventHandler(OnContextMenuEventItemClick);

            // With no available video, or no playback permission, both items are disabled. Export
            // permission is checked only once playback is allowed.
            if (!hasAvailableVideo || !VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(m_selectedEvent.SsgId, m_selectedEvent.CamId, VCM.VCM_PermissionType.PlaybackVideo))
            {
                menuViewEvent.IsEnabled = false;
                menuExtractVideo.IsEnabled = false;
            }
            else if (!VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(m_selectedEvent.SsgId, m_selectedEvent.CamId, VCM.VCM_PermissionType.ExtractVideo))
            {
                menuExtractVideo.IsEnabled = false;
            }

            return new System.Windows.Controls.ContextMenu()
            {
                Items = { menuViewEvent, menuExtractVideo },

                PlacementTarget = controlGridDateDisplay,
                Placement = System.Windows.Controls.Primitives.PlacementMode.RelativePoint,
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center
            }; 
        }
       
        /// <summary>
        /// Context menu subroutine taken out and handle the click behaviour of each context menu item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="argsS"></param>
        private void OnContextMenuEventAreaClick(Object sender, RoutedEventArgs argsS)
        {
            MenuItem contextMenu = sender as MenuItem;

            if (contextMenu != null)
            {
                if (contextMenu.Name.CompareTo(ContextMenuItemNameZoomIn) == 0)
                {
                    ZoomInSlider();
                }
                else if (contextMenu.Name.CompareTo(ContextMenuItemNameZoomOut) == 0)
                {
                    ZoomOutSlider();
                }
                else if (contextMenu.Name.CompareTo(ContextMenuItemNameJumpToTime) == 0) //jump to date and time
                {
                    OnJumpToTime();

                }
                else if (contextMenu.Name.CompareTo(ContextMenuItemNameEventSearch) == 0) //Handles the EventSearch
                {
                    EventSearch eventSearch = EventSearch.GetInstance();
                    eventSearch.Owner = ViewerUIUtilities.GetCurMainWindow();
                    eventSearch.Icon = ViewerUIUtilities.GetCurMainWindow().Icon;
                    eventSearch.Show();
                    eventSearch.Activate();
                }
                else if (contextMenu.Name.CompareTo(ContextMenuItemNameReturnToLive) == 0)
                {
                    ReturnToLive();
                }
            }

            // Recomputed after every item, since zoom in and zoom out change the slider value.
            CheckZoomMinMax();
        }

        /// <summary>
        /// Handles the context menu event clicks
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="argsS"></param>
        private void OnContextMenuEventItemClick(object sender, RoutedEventArgs args)
        {
            // Acts only while an event is selected. The right-click handler selected it just
            // before showing this menu.
            if (sender != null && m_selectedEvent != null)
            {
                if (sender is MenuItem)
                {
                    MenuItem context = (MenuItem)sender;
                    if (context.Name.CompareTo(MenuItemViewEventName) == 0)
                    {
                        ViewerUIUtilities.GetCurMainWindow().LytUIMngr.PlaySingleEvent(m_selectedEvent);
                    }
                    else if (context.Name.CompareTo(MenuItemExtractVideoName) == 0)
                    {
                        //Open the ExtractVideo window                     
                        ExtractVideo extVid = new ExtractVideo(m_selectedEvent);

                        // A constructor never returns null, so the branch below is never reached.
                        if (extVid != null)
                        {

                            extVid.Icon = Application.Current.MainWindow.Icon;
                            extVid.Owner = Application.Current.MainWindow;

                            extVid.SsgId = m_selectedEvent.SsgId;
                            extVid.CamId = m_selectedEvent.CamId;

                            extVid.ShowDialog();
                        }
                        else
                        {
                            ViewerUIUtilities.CanExtractVideo = true;
                            ViewerUIUtilities.UpdateExtractButtonState();   
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the resize of the event area
        /// </summary>
        private void OnBorderTimelineEventAreaSizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Height changes resize every layer and redraw. Width changes only update the
                // groups' area width; OnRecTimeBandSizeChanged handles the band itself.
                if (e.NewSize.Height != e.PreviousSize.Height)
                {
                    foreach (KeyValuePair<EVT.EventPriority, TimelinePriorityGroup> pair in m_priorityGroupList)
                    {
                        pair.Value.SetEventHeight(e.NewSize.Height);
                    }

                    //set the height of the filmstrip
                    m_availableVA.SetFilmstripHeight(e.NewSize.Height);

                    //set the height of the selected event layer
                    m_selectedEvtLyr.SetEventHeight(e.NewSize.Height);

                    if (m_timebandObj != null)
                    {
                        DrawTimelineEventArea(controlGridTimelineEventArea.ActualWidth, controlGridTimelineEventArea.ActualHeight);

                        if (m_segment != null)
                        {
                            m_segment.Height = controlGridTimelineEventArea.ActualHeight;
                        }
                    }

                    // The layout grid is re-fitted because the timeline's height changed.
                    ViewerUIUtilities.GetCurMainWindow().LytUIMngr.AutoAdjustLayoutGridSize();
                }
                if (e.NewSize.Width != e.PreviousSize.Width)
                {
                    foreach (KeyValuePair<EVT.EventPriority, TimelinePriorityGroup> pair in m_priorityGroupList)
                    {
                        pair.Value.SetEventAreaWidth(e.NewSize.Width);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Handles dragging of the timeline band
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTimebandDragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                m_isTimebandDragging = true;

                m_timer.Stop();

                double delta;

                // HorizontalChange is cumulative from drag start, so only the difference from the
                // previous call is applied.
                if (m_timebandDragDeltaPrev == 0)
                {
                    delta = e.HorizontalChange;
                }
                else
                {
                    delta = e.HorizontalChange - m_timebandDragDeltaPrev;
                }

                DateTime newStartTime = MoveStartTimeByDelta(delta);

                if (DrawTimeband(newStartTime, controlRectangleTimeBand.ActualWidth))
                {
                    MoveVideoSegment();
                    RedrawEvents();

                    DrawTimelineEventArea(controlGridTimelineEventArea.ActualWidth, controlGridTimelineEventArea.ActualHeight);

                    MovePlayheadAccToDisplayedRange();
                    RefreshStatusBarCallback(CMN.StatusBarItem.DisplayedEvents);
                }

                // Stores the cumulative value for the next delta.
                m_timebandDragDeltaPrev = e.HorizontalChange;

            }
            catch
            {

            }
        }

        /// <summary>
        /// Handles the completion of dragging of the timeline band
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTimebandDragCompleted(object sender, DragCompletedEventArgs e)
        {
            try
            {
                m_timebandDragDeltaPrev = 0.0;

                // A positive live width means the drag ended with "now" visible.
                double liveWidth = GetTimebandLiveWidth(GetCurTimebandStartTime());

                DateTime dt;
                dt = new DateTime();
                bool isLive = false;

                GetPlayheadDateTime(ref dt, ref isLive);

                if (liveWidth > 0)
                {
                    if (m_selCameraList.Count > 0)
                    {
                        // A live playhead snaps the band back to the live alignment, with "now"
                        // 120 px from the right edge.
                        if (isLive)
                        {
                            DateTime startTime = GetLiveTimebandStartTime();

                            if (DrawTimeband(startTime, controlRectangleTimeBand.ActualWidth))
                            {
                                RedrawEvents();
                                MoveVideoSegment();

                                DrawTimelineEventArea(controlGridTimelineEventArea.ActualWidth, controlGridTimelineEventArea.ActualHeight);

                                MovePlayheadAccToDisplayedRange();
                            }
                           
                        }
                    }

                    m_timer.Start();
                }
                else
                {
                    MovePlayheadAccToDisplayedRange();
                }
                // Events are requested once, when the drag ends. During the drag, RedrawEvents
                // only repositions events already held.
                if (m_isTimebandDragging)
                {
                    //ask for the events of the this modified timeband since we allow user drag
                    m_timelineMngr.RequestForEvents(m_timebandObj.StartTime, m_timebandObj.EndTime); //No caster required, since both time are retrieved from the timebandObj which MUST be in UTC time
                }

                m_isTimebandDragging = false;
                RedrawEvents();
                RefreshStatusBarCallback(CMN.StatusBarItem.DisplayedEvents); //update the status bar

                // Re-evaluated after every drag, so auto-paging uses the new view.
                m_isPlayheadCurrentlyVisible = IsPlayheadInView();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Loads the set of timelines and events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnTimelineLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The first band is drawn at live alignment, and the playhead stays hidden until a
                // camera is selected.
                DateTime startTime = GetLiveTimebandStartTime();

                if (DrawTimeband(startTime, controlRectangleTimeBand.ActualWidth))
                {
                    DrawTimelineEventArea(controlGridTimelineEventArea.ActualWidth, controlGridTimelineEventArea.ActualHeight);
                }

                HidePlayhead();

                //Assign handlers to timeline slider thumb
                Track thumbTracker = controlSliderZoom.Template.FindName("controlTrack001", controlSliderZoom) as Track;
                if (thumbTracker != null)
                {
                    Thumb zoomThumb = thumbTracker.Thumb;
                    zoomThumb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(OnZoomThumbMouseLeftButtonDown);
                    zoomThumb.DragCompleted += new DragCompletedEventHandler(OnZoomThumbDragCompleted);
                }

                m_isTimelineUILoaded = true;


                // Clears any events added before load, then requests the band's range from
                // scratch.
                DeleteTimelineEvents();

                //request for events only if there exists any event controller in the cameras
                m_timelineMngr.RequestForEvents(m_timebandObj.StartTime, m_timebandObj.EndTime);

                // Restores the saved zoom last. Its ValueChanged redraws and requests events again
                // at that zoom.
                SetTimelineSliderPosition();

                RefreshStatusBarCallback(CMN.StatusBarItem.DisplayedEvents); //update the status bar
            }
            catch
            {

            }
        }



        /// <summary>
        /// Handles the resize of the time band according to the size of the window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRecTimeBandSizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                if (m_timebandObj != null)
                {
                    DateTime oldStartTime = GetCurTimebandStartTime();

                    // The start moves by the width change, so the right edge keeps its time. For
                    // example, growing by 100 px moves the start 100 px of time earlier.
                    double delta = e.NewSize.Width - e.PreviousSize.Width;

                    DateTime newStartTime = MoveStartTimeByDelta(delta);

                    if (DrawTimeband(newStartTime, controlRectangleTimeBand.ActualWidth))
                    {

                        if (e.NewSize.Width != e.PreviousSize.Width)
                        {
                            foreach (KeyValuePair<EVT.EventPriority, TimelinePriorityGroup> pair in m_priorityGroupList)
                            {
                                pair.Value.SetEventAreaWidth(e.NewSize.Width);
                            }
                        }
                        RedrawEvents();
                        MoveVideoSegment();

                        // Only a widening exposes new time, on the left. Just that slice is
                        // requested.
                        if (newStartTime < oldStartTime)
                        {
                            //request for events only if there exists any event controller in the cameras
                            m_timelineMngr.RequestForEvents(newStartTime, oldStartTime);
                        }

                        RefreshStatusBarCallback(CMN.StatusBarItem.DisplayedEvents); //update the status bar

                        DrawTimelineEventArea(controlGridTimelineEventArea.ActualWidth, controlGridTimelineEventArea.ActualHeight);

                        MovePlayheadAccToDisplayedRange();

                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds a new band image from startTime and swaps it in. The start is replaced when it
        /// lies before MinimumDateTime, or would push the live box wider than 120 px.
        /// </summary>
        private bool DrawTimeband(DateTime startTime, double width)
        {
            // Declare new timeBand
            TimelineTimeband timebandObj = new TimelineTimeband(width, m_timelineCalculator, ViewerUIUtilities.GetTimelineMainWindow(this));

            bool isMinimumZoomLevel = m_timelineCalculator.IsMinimumZoomLevel();

            // Calculate TimebandLiveWidth
            double liveWidth = GetTimebandLiveWidth(startTime);

            // If isConnectedToBackup
            if (m_isConnectedToBackup)
                liveWidth += TimebandMaxLiveWidth;

            //if livewidth is less than 121 and start time is not before the minimum date time, draw from the start time.
            //otherwise clamp the start time to the minimum date time or the live start time.
            if (liveWidth < 121 && startTime >= MinimumDateTime)
            {
                //Create the timeband with a start time
                timebandObj.DrawTicksAndLabels(startTime, isMinimumZoomLevel,DateTime.UtcNow);
            }
            else
            {
                if (startTime < MinimumDateTime)
                {
                    startTime = MinimumDateTime;
                }
                else
                {
                    //Move timeband so that the start time is the control setting width (120px) before the current time
                    startTime = GetLiveTimebandStartTime();
                }
                timebandObj.DrawTicksAndLabels(startTime, isMinimumZoomLevel, DateTime.UtcNow);

            }

            return FinalizeTimeBandUI(timebandObj, width, liveWidth);
        }

        /// <summary>
        /// Same as the two-argument overload, but measured against a caller-supplied "now".
        /// OnTimerTick uses it so band and area share one timestamp.
        /// </summary>
        private bool DrawTimeband(DateTime startTime, double width, DateTime currentTime)
        {
            // Declare new timeBand
            TimelineTimeband timebandObj = new TimelineTimeband(width, m_timelineCalculator, ViewerUIUtilities.GetTimelineMainWindow(this));
                
            bool isMinimumZoomLevel = m_timelineCalculator.IsMinimumZoomLevel();
                                    
            // Calculate TimebandLiveWidth
            double liveWidth = GetTimebandLiveWidth(startTime, currentTime); 

            // If isConnectedToBackup
            if (m_isConnectedToBackup)
                liveWidth += TimebandMaxLiveWidth;
            
            //if livewidth is less than 121 and start time is not before the minimum date time, draw from the start time.
            //otherwise clamp the start time to the minimum date time or the live start time.
            if (liveWidth < 121 && startTime >= MinimumDateTime)
            {
                //Create the timeband with a start time
                timebandObj.DrawTicksAndLabels(startTime, isMinimumZoomLevel, currentTime);
            }
            else
            {
                if (startTime < MinimumDateTime)
                {
                    startTime = MinimumDateTime;
                }
                else
                {
                    //Move timeband so that the start time is the control setting width (120px) before the current time
                    startTime = GetLiveTimebandStartTime();
                }
                timebandObj.DrawTicksAndLabels(startTime, isMinimumZoomLevel, currentTime);
            }

            return FinalizeTimeBandUI(timebandObj, width, liveWidth);
        }

        /// <summary>
        ///     Updates the UI with a new timeband
        /// </summary>
        /// <param name="timelineObj"> The drawn timeband </param>
        /// <param name="width"> The width of the timeline canvas </param>
        /// <param name="liveWidth"> The current live width </param>
        /// <returns></returns>
        private bool FinalizeTimeBandUI(TimelineTimeband timelineObj, double width, double liveWidth)
        {
            bool isTimeBandDrawn = true;

            DrawingBrush brush = new DrawingBrush();
            // 18 matches the timeband rectangle's height. The viewport maps the drawing 1:1 in
            // device-independent pixels.
            brush.Drawing = timelineObj.TimebandDrawing;

            brush.Viewport = new Rect(0, 0, width, 18);
            brush.ViewportUnits = BrushMappingMode.Absolute;
            // Frozen brushes are immutable and cheaper to render.
            brush.Freeze();

            //Set the timeband drawing onto the timeband rectangle fill property.
            controlRectangleTimeBand.Fill = brush;

            //Assign the timeline to m_timelineObj
            m_timebandObj = timelineObj;

            // Invoke SetLayoutTimlineInfo
            if (SetLayoutTimelineInfoHandler != null && !m_isUpdateUiFromLytInfo)
            {
                // When live, the stored start equals the end. UpdateUiFromLytInfo reads start ==
                // end as "resume at live".
                if (liveWidth > 0)
                {
                    m_infoForCurLyt.StartDateTime = m_timebandObj.EndTime;
                }
                else
                {
                    m_infoForCurLyt.StartDateTime = m_timebandObj.StartTime;
                }

                m_infoForCurLyt.EndDateTime = m_timebandObj.EndTime;
                m_infoForCurLyt.SliderZoomValue = (int)controlSliderZoom.Value;
                SetLayoutTimelineInfoHandler(m_infoForCurLyt);
            }

            //calculate the zoom limits
            double anchorPosition = controlGridTimelineEventArea.ActualWidth / 2;

            // The same half-width anchor is converted at the current zoom and at zoom 0. The
            // difference widens the range the video/audio strip draws.
            TimeSpan anchorTime1 = m_timelineCalculator.PixelToTime(anchorPosition);
            TimeSpan anchorTime2 = m_zoomOutCalc.PixelToTime(anchorPosition);

            TimeSpan timeDifference = anchorTime1 - anchorTime2;
 
            if (timeDifference.TotalMilliseconds != 0)
            {
                m_zoomOutStart = m_timebandObj.StartTime.Add(timeDifference);
                m_zoomOutEnd = m_timebandObj.EndTime.Add(m_zoomOutCalc.PixelToTime(controlGridTimelineEventArea.ActualWidth));
            }
            else
            {
                m_zoomOutStart = m_timebandObj.StartTime;
                m_zoomOutEnd = m_timebandObj.EndTime;
            }



            // Limit timeline to image minimum date time
            if (m_zoomOutStart < MinimumDateTime)
            {
                m_zoomOutStart = MinimumDateTime;
            }

            DateTime maxDateTime = DateTime.UtcNow; //No caster is required, DateTime.UtcNow already returns DateTime in UTC

            if (m_isConnectedToBackup)
                maxDateTime = MaximumBackupDateTime;

            //make sure the zoom out value are less than the greatest dates.
            if (m_zoomOutEnd > maxDateTime)
            {
                m_zoomOutEnd = maxDateTime;
            }

            //Update the limits of what the audio/video isle should draw
            m_availableVA.UpdateLimits(m_zoomOutStart, m_zoomOutEnd, timelineObj.StartTime, timelineObj.EndTime);

            return isTimeBandDrawn;
        }

        private void SetLineLive(double posLeft)
        {
            Thickness margin = controlLineLive.Margin;
            margin.Left = posLeft;
            controlLineLive.Margin = margin;
        }

        /// <summary>
        /// Re-draws the current timeline area
        /// </summary>
        /// <param name="width">width to be drawn</param>
        /// <param name="height">height to be drawn</param>
        private void DrawTimelineEventArea(double width, double height)
        {
            if (m_timebandObj != null)
                CreateTimelineEventArea(width, height, DateTime.UtcNow);
        }

        /// <summary>
        /// Re-draws the current timeline area
        /// </summary>
        /// <param name="width">width to be drawn</param>
        /// <param name="height">height to be drawn</param>
        private void DrawTimelineEventArea(double width, double height, DateTime currentTime)
        {
            if (m_timebandObj != null)
                CreateTimelineEventArea(width, height, currentTime);
        }

        /// <summary>
        /// Creates the timeline event area - only that
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        private void CreateTimelineEventArea(double width, double height, DateTime currentTime)
        {
            //Create the timelineeventarea
            TimelineEventArea timelineEvent = new TimelineEventArea(width, height);
            timelineEvent.DrawLineDayDate(m_timebandObj, m_timebandObj.StartTime);

            m_availableVA.DrawVideoAudioDisplay(); // Draws the available video/audio colour boxes


            if (m_isConnectedToBackup == false)
            {
                //Draw Live Box if the livewidth is greater than 0.
                double liveWidth = GetTimebandLiveWidth(m_timebandObj.StartTime, currentTime);

                // A visible box up to 120 px is drawn at its true width. The live line sits at its
                // left edge.
                if (liveWidth > 0 && liveWidth < 121)
                {
                    timelineEvent.DrawLiveBox(controlRectangleTimeBand.ActualWidth - liveWidth, liveWidth);
                    SetLineLive(controlRectangleTimeBand.ActualWidth - liveWidth);
                }
                else if (liveWidth > TimebandMaxLiveWidth)
                {
                    timelineEvent.DrawLiveBox(controlRectangleTimeBand.ActualWidth - TimebandMaxLiveWidth, TimebandMaxLiveWidth);
                    SetLineLive(controlRectangleTimeBand.ActualWidth - liveWidth);
                }
            }

            //Add the timelineeventarea onto the fill property of the eventarea rectangle.
            DrawingBrush brush = new DrawingBrush();
            brush.Drawing = timelineEvent.EventAreaDrawing;

            brush.Viewport = new Rect(0, 0, width, height);
            brush.ViewportUnits = BrushMappingMode.Absolute;
            brush.Freeze();

            controlGridDateDisplay.Background = brush;
            SetNavigationButtons();
        }

        private DateTime GetLiveTimebandStartTime()
        {
            // Puts "now" 120 px left of the right edge. For example, 1000 px at 1 s/px: start =
            // now + 120 s - 1000 s, so now sits at x = 880.
            DateTime startTime = DateTime.UtcNow.Add(m_timelineCalculator.PixelToTime(TimebandMaxLiveWidth)); //No casting is required, DateTime.UtcNow already returns DateTime in UTC

            if (m_isConnectedToBackup == true)
                startTime = MaximumBackupDateTime;

            TimeSpan pixelToTime = m_timelineCalculator.PixelToTime(controlRectangleTimeBand.ActualWidth);

            // Subtracting the band width gives the start time that places the chosen right-edge
            // time at the right edge.
            return (startTime.Add(-pixelToTime));
        }

        private double GetTimebandLiveWidth(System.DateTime startTime)
        {
            double Width = 0;

            if (m_timelineCalculator != null)
            {
                DateTime curDateTime = DateTime.UtcNow; //No caster is required, DateTime.UtcNow already returns DateTime in UTC

                if (m_isConnectedToBackup == true)
                    curDateTime = MaximumBackupDateTime;

                TimeSpan pixelToTime = curDateTime.Subtract(startTime);
                double pixel = m_timelineCalculator.TimeToPixel(pixelToTime);

                // Band width minus the pixels from start to now. For example, 1000 px with now 880
                // px in gives 120; a negative value means now is off the right edge.
                Width = controlRectangleTimeBand.ActualWidth - pixel;
            }
            return Width;
        }

        private double GetTimebandLiveWidth(System.DateTime startTime, System.DateTime currentTime)
        {
            double Width = 0;

            if (m_timelineCalculator != null)
            {
                if (m_isConnectedToBackup == true)
                    currentTime = MaximumBackupDateTime;

                TimeSpan pixelToTime = currentTime.Subtract(startTime);
                double pixel = m_timelineCalculator.TimeToPixel(pixelToTime);

                Width = controlRectangleTimeBand.ActualWidth - pixel;
            }
            return Width;
        }

        /// <summary>
        /// Handles dragging events of the timelineBand
        /// </summary>
        /// <param name="delta"></param>
        private DateTime MoveStartTimeByDelta(double delta)
        {
            DateTime startTime = GetCurTimebandStartTime();

            //Move the timeband depending of the direction of arrow key and zoomValue
            if (delta > 0)
            {
                // Dragging right shows earlier time, so the start moves back. Dragging left moves
                // it forward.
                startTime = startTime.Add(-m_timelineCalculator.PixelToTime(Math.Abs(delta)));
            }
            else if (delta < 0)
            {
                startTime = startTime.Add(m_timelineCalculator.PixelToTime(Math.Abs(delta)));
            }

            return startTime;
        }

        //Callback delegate function for converting time to pixel position. 
        private double ConvertTimelineTimeToPixel(System.DateTime time)
        {
            // Both sides must be UTC; the pixel result is relative to the band's left edge.
            TimeSpan span = time.Subtract(m_timebandObj.StartTime); //No caster is required. The local variable time MUST BE in UTC time else the logic won't work
            return m_timelineCalculator.TimeToPixel(span);
        }

        //Callback delegate function for converting pixel to time position
        private DateTime ConvertTimelinePixelToTime(double pixel)
        {
            TimeSpan span = m_timelineCalculator.PixelToTime(pixel);
            return m_timebandObj.StartTime.Add(span);//No casting is required. m_timebandObj.StartTime MUST BE in UTC time else the logic won't work
        }


        //context menu handlers
        private void OnJumpToTimeClick(object sender, RoutedEventArgs e)
        {
            OnJumpToTime();
            RefreshStatusBarCallback(CMN.StatusBarItem.DisplayedEvents); //update the status bar
        }

        private void OnJumpToTime()
        {
            // Defaults to local now and live. These are replaced by the playhead's values only
            // when a camera is selected.
            DateTime curPlayheadPos = DateTime.Now;
            bool isLive = true;

            // Check if currently playing a video then get the date time of playhead
            if (m_selCameraList.Count > 0)
            {
                GetPlayheadDateTime(ref curPlayheadPos, ref isLive);
            }

            //show the jump to date dialog
            JumpToTime jump = new JumpToTime(MoveTimelineToDateTime, curPlayheadPos);
            jump.Icon = Application.Current.MainWindow.Icon;
            jump.Owner = Application.Current.MainWindow;

            // We set focus here because of keyboard input of the calendar should override the
            // timeline, in future this action should be done somewhere else and not in this method.
            jump.controlFormsMonthCalendarDate.Focus();
            jump.ShowDialog();

            // Re-evaluated after the modal dialog closes, since the jump may have moved the band.
            m_isPlayheadCurrentlyVisible = IsPlayheadInView();
        }

        private void OnEventSearchClick(object sender, RoutedEventArgs e)
        {

            //if the Event Search window is visible, reset function must be called
            EventSearch eventSearch = EventSearch.GetInstance();
            // Filters are reset only when the window is being opened fresh. An already-visible
            // window keeps its state.
            if (eventSearch.Visibility != Visibility.Visible)
            {
                eventSearch.ResetSortAndFilter();
            }
            eventSearch.Owner = ViewerUIUtilities.GetCurMainWindow();
            eventSearch.Icon = ViewerUIUtilities.GetCurMainWindow().Icon;
            eventSearch.Show();
            eventSearch.Activate();
        }

        /// <summary>
        /// Moves playhead to position where mouse was left-clicked, or starts a new selection of a video segment.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEventAreaMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Every press starts the 300 ms timer. Mouse-up stops it and checks whether it has
            // ticked.
            m_leftbuttonTimer.Start();  //starts the timer that checks if the left button stays pressed long enough
            m_isFirstMoved = true;

            // While awaiting a response, no segment can start from this press.
            if (m_ignoreResponse)
            {
                m_isSegmentStartValid = false;

                return;
            }

            //Start of Selection of video segment
            m_ptStartSegment = e.GetPosition(controlGridDateDisplay);
            m_ptChange = m_ptStartSegment;

            //true if cursor is on either edge of the video segment
            m_isOnSelectVideoEdge = IsPointOnSelectedVideoSegmentEdge(m_ptStartSegment);

            if (controlGridDateDisplay.Children.Contains(m_segment))
            {
                // Pressing inside the existing segment keeps it, so it can be moved. Pressing
                // outside removes it.
                if (IsPointInsideSelectedVideoSegment(m_ptStartSegment))
                {
                    m_isSegmentDisplayed = true;
                }
                else
                {
                    RemoveVideoSegment();

                    m_isSegmentDisplayed = false;
                }
            }
            else
            {
                m_isSegmentDisplayed = false;
            }

          

            // A press on an event selects it; a press on empty space clears the selection.
            EventItem item = GetHitEventItem(m_ptStartSegment.X);
            SetSelectedEvent(item);

            m_isEventPlayedDoubleClick = false;

            // A double-click plays the event. The flag then stops mouse-up from also moving the
            // playhead.
            if (e.ClickCount == 2 && item != null)
            {
                ViewerUIUtilities.GetCurMainWindow().LytUIMngr.PlaySingleEvent(item);
                m_isEventPlayedDoubleClick = true;
            }

            // This is the first press after a right-click, so the menu click does not start a
            // segment.
            if (m_isContextMenuLaunched == true)
            {
                m_isSegmentStartValid = false;
                m_isContextMenuLaunched = false;

                return;
            }

            //Start of Selection of video segment
            System.Windows.Point ptEndSegment;
            ptEndSegment = e.GetPosition(controlGridTimelineEvent);
            m_ptClick = ptEndSegment;

            // A segment cannot start inside the live box. A press there refreshes the live camera
            // states instead.
            if (!IsMousePositionOnLive(ptEndSegment)) // only if not on live, it is ok to begin a multi-selection
            {
                m_isSegmentStartValid = true;
            }
            else
            {
                m_isSegmentStartValid = false;
                ViewerUIUtilities.GetCurMainWindow().LytUIMngr.RefreshCamCollection();
            }
        }

        public void RemoveVideoSegment()
        {
            Thickness margin = m_segment.Margin;
            // Collapses the segment to zero width at the last press point before removing it.
            // Mouse-up tests Width == 0 to tell "no segment".
            margin.Left = m_ptStartSegment.X;
            m_segment.Margin = margin;

            m_segment.Width = 0;

            if (controlGridDateDisplay.Children.Contains(m_segment))
            {
                controlGridDateDisplay.Children.Remove(m_segment);
            }
        }

        private bool UpdateDisplayForSelectVideoSegment()
        {
            bool ret = false;

            if (m_isSelectVideoOngoing == true) //To update the playhead position and the playback control buttons
            {
                // A zero-length selection is discarded instead of being played.
                if (m_segment.StartTime != m_segment.EndTime)
                {
                    if (m_selCameraList.Count > 0) // To update the playhead position and the playback control buttons
                    {
                        //Set the playhead to the left edge of video segment
                        double segmentEverHPos;

                        if (!m_isDragRightEdge)
                        {
                            Thickness segmentMargin = m_segment.Margin;
                            segmentEverHPos = segmentMargin.Left;
                        }
                        else //Set the playhead to the right edge of the segment if that is what we are setting
                        {
                            segmentEverHPos = m_segment.Margin.Left + m_segment.Width;

                            // The right edge is clamped one pixel inside the area, so the playhead
                            // lands on playable time rather than on the boundary.
                            if (segmentEverHPos >= controlGridTimelineEventArea.ActualWidth - 1) // subtracting 1 pixel will make playhead on playable segment
                            {
                                segmentEverHPos = controlGridTimelineEventArea.ActualWidth - 1;
                            }

                            m_isDragRightEdge = false;
                        }

                        //Set the playhead position
                        SetPlayheadPosition(segmentEverHPos);
                        SetPlayheadDateTime(ComputePlayheadDatetime(), false);

                        //Notify layout element to play back the video segment
                        NotifyPlayheadPosition(controlRectangleLinePlayhead.Tag, true);

                        UpdatePlaybackControlsButtons();

                        //Pause the current videos after video segment selection
                        OnPauseClick(null, null);

                        MainWindow mainWindow = ViewerUIUtilities.GetCurMainWindow();


                        if (mainWindow.LytUIMngr.GetSelVWCount() > 0)
                        {
                            Collection<VideoWindowFrameworkElement> containers = mainWindow.LytUIMngr.GetSelectedVideoWindows();

                            foreach (VideoWindowFrameworkElement window in containers)
                            {
                                window.ReceiveFrames = false;
                                window.SetBlankVideoImageToOpaque(true);
                                window.HideMessage();
                            }
                        }
                    }

                    ret = true;
                }
                else
                {
                    RemoveVideoSegment(); //Remove video segment if m_segment.StartTime == m_segment.EndTime
                }


                //only if everything is ok, reset this flag back to initial value, else we dont put this outside the condition block: it must be inside so that when we suddeny lift 
                //the mouse on live, don't execute this block but we have certain checks to remove the segment
                m_isSelectVideoOngoing = false;
            }
            return ret;
        }

        /// <summary>
        /// Moves playhead to position where mouse was left-clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTimelineAreaMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Release anywhere on the timeline finishes a segment drag, even outside the event
            // area.
            UpdateDisplayForSelectVideoSegment();
        }


        /// <summary>
        /// Handles the transfer of playhead on the location of the mouseclick on the timelineareaoption.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEventAreaMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            m_leftbuttonTimer.Stop();

            //check if button is pressed for some time
            if (m_passTimeCriteria == false)
            {
                if (m_isCreated == true || m_isMoved == true)
                {
                    ResetSegmentChange();
                    m_isReset = true;
                }
            }

            m_passTimeCriteria = false;
            m_isCreated = false;
            m_isMoved = false;

            //don't process click on live if control is active
            if (m_ignoreResponse)
            {
                return;
            }

            // The edges from this gesture become the baseline for the next one.
            m_ptPrevStartSegment = m_ptNewStartSegment;
            m_ptPrevEndSegment = m_ptNewEndSegment;

            System.Windows.Point ptEndSegment;

            //select default click starting point if reset
            if (m_isReset == false)
            {
                ptEndSegment = e.GetPosition(controlGridTimelineEvent);
            }
            else
            {
                //reset default starting point to default at event left mouse:down
                ptEndSegment = m_ptClick;
            }

            e.Handled = true;
            if (m_isOnSelectVideoEdge)
            {
                m_isOnSelectVideoEdge = false;
            }

            if (m_isSegmentDisplayed)
            {
                m_isSegmentDisplayed = false;
            }

            // Invoke SetLayoutTimlineInfo
            if (SetLayoutTimelineInfoHandler != null)
            {
                m_infoForCurLyt.SegmentStartDateTime = m_segment.StartTime;
                m_infoForCurLyt.SegmentEndDateTime = m_segment.EndTime;
                m_infoForCurLyt.SegmentPosition = m_segment.Margin.Left;
                m_infoForCurLyt.SegmentWidth = m_segment.Width;
                SetLayoutTimelineInfoHandler(m_infoForCurLyt);
            }

            // Double-clicks already started event playback, so the playhead is not moved again.
            if (m_selCameraList.Count > 0 && !m_isEventPlayedDoubleClick)
            {
                bool doContinue = false;

                //move the playhead back to live if the passed position is on the active live position
                double liveWidth = GetTimebandLiveWidth(m_timebandObj.StartTime);
                double liveBox = -1;

                // A plain click (no segment) in the live box goes to live.
                if (liveWidth > 0 && m_segment.Width == 0)
                {
                    liveBox = controlGridTimelineEventArea.ActualWidth - liveWidth;
                    if (ptEndSegment.X >= liveBox)
                    {
                        //initialize the playhead to its live position
                        SetPlayheadPosition(controlLineLive.Margin.Left);

                        //reset the tag
                        SetPlayheadDateTime(new DateTime(), true);

                        doContinue = true;
                    }
                }

                if (!doContinue)
                {
                    //Update display for the selected Video Segment
                    if (UpdateDisplayForSelectVideoSegment() == true)
                        return;

                    //reset it back to the "normal" playhead
                    liveBox = controlGridTimelineEventArea.ActualWidth - liveWidth;

                    //If we pressed the mouse at the area were the live location lived, we may have to display the playhead at that point
                    if (ptEndSegment.X >= liveBox)
                    {
                        // Releases at or past the live box edge put the playhead at that edge, as
                        // live.
                        SetPlayheadPosition(liveBox);
                        SetPlayheadDateTime(new DateTime(), true);
                    }
                    else
                    {
                        //Update the playhead's position
                        SetPlayheadPosition(ptEndSegment.X);

                        //Update the playhead's tag
                        SetPlayheadDateTime(ComputePlayheadDatetime(), false);
                    }
                }
   
                //send the notification about the playhead position

                NotifyPlayheadPosition(controlRectangleLinePlayhead.Tag, false);

                UpdateExtractVideoButtonState();

                UpdatePlaybackControlsButtons();
            }

            m_isReset = false;
        }

        private void ResetSegmentChange()
        {
            if (controlGridDateDisplay.Children.Contains(m_segment))
            {
                // The segment is put back at its old child index, so ordering among siblings is
                // kept.
                int vsIndex = controlGridDateDisplay.Children.IndexOf(m_segment);
                controlGridDateDisplay.Children.Remove(m_segment);

                m_isSelectVideoOngoing = false;

                // Only a moved segment is restored. A segment created within 300 ms stays removed.
                if (m_isMoved == true)
                {
                    m_segment.StartTime = m_StartTimeCopy;
                    m_segment.EndTime = m_EndTimeCopy;
                    m_segment.Margin = m_MarginCopy;

                    m_ptPrevStartSegment = m_ptPrevStartSegmentCopy;
                    m_ptPrevEndSegment = m_ptPrevEndSegmentCopy;
                    m_ptNewStartSegment = m_ptNewStartSegmentCopy;
                    m_ptNewEndSegment = m_ptNewEndSegmentCopy;

                    controlGridDateDisplay.Children.Insert(vsIndex, m_segment);
                }
            }

        }

        private bool IsPointInsideSelectedVideoSegment(Point ptClick)
        {   
            if (controlGridDateDisplay.Children.Contains(m_segment))
            {
                TimeSpan inTimespan = m_timelineCalculator.PixelToTime(ptClick.X);
                DateTime inDateTime = m_timebandObj.StartTime.Add(inTimespan);

                // The test works in time, so it stays correct after zoom changes as long as the
                // segment times are current.
                if (inDateTime >= m_segment.StartTime && inDateTime <= m_segment.EndTime)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true if point is within a 1 pixel distance from the left or right edge of the currently-drawn video segment
        /// </summary>
        /// <param name="ptClick">input point to check</param>
        /// <returns>true if the video segment is displayed and point is within pixel distance, false if otherwise</returns>
        private bool IsPointOnSelectedVideoSegmentEdge(Point ptClick)
        {
            if (controlGridDateDisplay.Children.Contains(m_segment))
            {
                // The edge zone is 1 px inside each end: [left, left+1) and (right-1, right].
                if ((ptClick.X >= m_segment.Margin.Left && ptClick.X < m_segment.Margin.Left + 1)
                    || (ptClick.X > m_segment.Margin.Left + m_segment.Width - 1)
                    && ptClick.X <= m_segment.Margin.Left + m_segment.Width)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Handles the resizing of handlebar when leftmouse button is pressed and dragged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEventAreaMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                System.Windows.Point ptEndSegment;
                ptEndSegment = e.GetPosition(controlGridTimelineEvent);

                // Handles the following events:
                // ----- Selecting of segment
                // ---------------
                // Moving of edges of segment
                // ------------**---------------
                // Creation of segment
                // Moving of segment
                // ----------***************----------
                if (e.LeftButton == MouseButtonState.Pressed && !m_ignoreResponse)
                {
                    if (m_isOnSelectVideoEdge)
                    {
                        m_segment.IsMoveCreateSegment = false;

                        double edgeRadius;

                        //If moved to right of left edge, calculate the radius from the left edge to the event args' x position
                        if (ptEndSegment.X > m_segment.Margin.Left)
                        {
                            //If the x position of the drag is beyond the bounds of the timeline grid, set the drawn radius to the timeline grid's actual bound
                            if(ptEndSegment.X >= controlGridTimelineEventArea.ActualWidth)
                            {
                                // Past the right bound, the span is measured to the area width
                                // instead.
                                edgeRadius = Math.Abs(controlGridTimelineEventArea.ActualWidth - m_segment.Margin.Left);
                            }
                            else
                            {
                                edgeRadius = Math.Abs(ptEndSegment.X - m_segment.Margin.Left);
                            }
                        }
                        else
                        {
                            edgeRadius = m_segment.Width + m_segment.Margin.Left - ptEndSegment.X;
                        }

                        TimeSpan ts = m_timelineCalculator.PixelToTime(edgeRadius);

                        // Edge drags are limited to segments of at most one hour. When connected
                        // with SSLite there is no limit.
                        if (ts.TotalHours <= 1 || SSC.SSC_Utilities.IsConnectedWithSSLite()) // disable drag edge if already 1 hour.
                        {
                            double liveWidth = GetTimebandLiveWidth(m_timebandObj.StartTime);

                            bool doContinue = false;

                            // A drag past the live line pins the right edge to the live line.
                            if (liveWidth > 0 && ptEndSegment.X >= controlLineLive.Margin.Left)
                            {
                                m_segment.Width = controlLineLive.Margin.Left - m_segment.Margin.Left;
                                doContinue = true;
                            }

                            if (!doContinue)
                            {
                                if (m_segment.IsLeftEdgeSelected)
                                {
                                    m_isDragRightEdge = false;

                                    if (ptEndSegment.X > controlGridTimelineEventArea.Margin.Left)
                                    {
                                        //if new drag eventargs position is lesser than the right edge, then the new start segment will be the current drag position.
                                        //oterwise, the right edge is used for the new start segment of the drag so that it does not cross its new boundary 
                                        if (ptEndSegment.X < controlGridTimelineEventArea.ActualWidth)
                                        {
                                            // A left edge dragged past the fixed right edge swaps
                                            // roles: the old right edge becomes the left and the
                                            // right edge is now selected.
                                            if (ptEndSegment.X < m_ptPrevEndSegment.X)
                                            {
                                                m_segment.Margin = new Thickness(ptEndSegment.X, m_segment.Margin.Top, m_segment.Margin.Right, m_segment.Margin.Bottom);
                                                m_segment.Width = m_ptPrevEndSegment.X - ptEndSegment.X;

                                                m_ptNewStartSegment.X = ptEndSegment.X;
                                            }
                                            else
                                            {
                                                m_segment.Margin = new Thickness(m_ptPrevEndSegment.X, m_segment.Margin.Top, m_segment.Margin.Right, m_segment.Margin.Bottom);
                                                m_segment.Width = ptEndSegment.X - m_ptPrevEndSegment.X;

                                                m_ptNewStartSegment = m_ptPrevEndSegment;
                                                m_ptNewEndSegment.X = ptEndSegment.X;

                                                m_segment.IsLeftEdgeSelected = false;
                                                m_segment.IsRightEdgeSelected = true;

                                                //set this flag to "true"
                                                m_isDragRightEdge = true;

                                                m_ptPrevStartSegment = m_ptPrevEndSegment;
                                                m_ptPrevEndSegment.X = ptEndSegment.X;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A left edge dragged past the area's left margin is
                                        // pinned at 0.
                                        m_segment.Margin = new Thickness(0, m_segment.Margin.Top, m_segment.Margin.Right, m_segment.Margin.Bottom);
                                        m_segment.Width = m_ptPrevEndSegment.X - controlGridTimelineEventArea.Margin.Left;

                                        m_ptNewStartSegment.X = m_segment.Margin.Left;
                                    }

                                }
                                //Moving RightEdge
                                else if (m_segment.IsRightEdgeSelected)
                                {
                                    //Set this flag to "true"
                                    m_isDragRightEdge = true;

                                    //refer to the block of if... statements within the m_segment.IsLeftEdgeSelected movement
                                    if (ptEndSegment.X < controlGridTimelineEventArea.ActualWidth)
                                    {
                                        if (ptEndSegment.X > controlGridTimelineEventArea.Margin.Left)
                                        {
                                            // The mirror of the left-edge swap: a right edge
                                            // dragged past the left edge becomes the left edge.
                                            if (ptEndSegment.X < m_ptPrevStartSegment.X)
                                            {
                                                m_segment.Margin = new Thickness(ptEndSegment.X, m_segment.Margin.Top, m_segment.Margin.Right, m_segment.Margin.Bottom);
                                                m_segment.Width = m_ptPrevStartSegment.X - ptEndSegment.X;

                                                m_ptNewStartSegment.X = ptEndSegment.X;
                                                m_ptNewEndSegment = m_ptPrevStartSegment;

                                                m_segment.IsLeftEdgeSelected = true;
                                                m_segment.IsRightEdgeSelected = false;

                                                //set this flag to "false"
                                                m_isDragRightEdge = false;

                                                m_ptPrevEndSegment = m_ptPrevStartSegment;
                                                m_ptPrevStartSegment.X = ptEndSegment.X;
                                            }
                                            else
                                            {
                                                m_segment.Margin = new Thickness(m_ptPrevStartSegment.X, m_segment.Margin.Top, m_segment.Margin.Right, m_segment.Margin.Bottom);
                                                m_segment.Width = ptEndSegment.X - m_ptPrevStartSegment.X;

                                                m_ptNewEndSegment.X = ptEndSegment.X;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //Right edge is positioned at -1px to just before the Live box

                                        m_segment.Width = controlGridTimelineEventArea.ActualWidth - m_segment.Margin.Left - 1;
                                    }
                                }
                            }

                            m_segment.StartTime = m_timebandObj.StartTime.Add(m_timelineCalculator.PixelToTime(m_segment.Margin.Left));
                            m_segment.EndTime = m_timebandObj.StartTime.Add(m_timelineCalculator.PixelToTime(m_segment.Margin.Left + m_segment.Width));

                            // Start is rounded down to the whole second and end up to the next
                            // one. For example, 05.300 becomes 05.000 and 09.400 becomes 10.000;
                            // an end already on .000 still gains a full second.
                            m_segment.StartTime = m_segment.StartTime.AddMilliseconds(-m_segment.StartTime.Millisecond);
                            m_segment.EndTime = m_segment.EndTime.AddMilliseconds(1000 - m_segment.EndTime.Millisecond);
                        }

                        m_isSelectVideoOngoing = true;
                    }
                    else if (!controlThumbPlayheadTop.IsMouseDirectlyOver && m_isSegmentStartValid && !m_isContextMenuLaunched)
                    {
                        //Check if a drag has taken place
                        double dif = (Math.Abs(m_ptStartSegment.X - ptEndSegment.X));
                        if (dif > 2)
                        {
                            m_segment.IsMoveCreateSegment = true;
                            m_isSelectVideoOngoing = true;

                            //Set this flag to false so a segment can be created or moved after hiding the playhead
                            m_isReset = false;

                            double liveWidth = GetTimebandLiveWidth(m_timebandObj.StartTime);

                            //Create a new m_segment when on  live or if a live box does not exist
                            if (!m_isSegmentDisplayed)
                            {
                                //Set the width and margin of the segment accordingly.
                                TimeSpan ts = m_timelineCalculator.PixelToTime(Math.Abs(m_ptStartSegment.X - ptEndSegment.X));

                                // A newly drawn segment is capped at one hour unless connected
                                // with SSLite. Over the cap, the segment simply stops growing.
                                if (ts.TotalHours <= 1 || SSC.SSC_Utilities.IsConnectedWithSSLite())
                                {
                                    // On Live
                                    if (liveWidth > 0)
                                    {
                                        //disallow the starting point of the drag to be placed BEYOND the live box
                                        if (m_ptStartSegment.X > controlLineLive.Margin.Left)
                                        {
                                            e.Handled = true;
                                            return;
                                        }
                                        //Allow the ending point of the drag to be placed AT the live box
                                        else if (ptEndSegment.X >= controlLineLive.Margin.Left)
                                        {
                                            m_segment.Width = Math.Abs(controlLineLive.Margin.Left - m_ptStartSegment.X);
                                            e.Handled = true;
                                            return;
                                        }
                                    }

                                    m_isCreated = true; //Makes flag true

                                    if (!controlGridDateDisplay.Children.Contains(m_segment))
                                    {
                                        m_segment.Visibility = Visibility.Visible;
                                        m_segment.Height = controlGridTimelineEventArea.ActualHeight;
                                        m_segment.Margin = new Thickness(m_ptStartSegment.X, m_segment.Margin.Top, m_segment.Margin.Right, m_segment.Margin.Bottom);
                                        controlGridDateDisplay.Children.Add(m_segment);
                                    }

                                    // Dragging left makes the current point the left edge.
                                    // Dragging right keeps the start point as the left edge.
                                    if (ptEndSegment.X < m_ptStartSegment.X)
                                    {
                                        if (ptEndSegment.X >= controlGridTimelineEventArea.Margin.Left)
                                        {
                                            m_segment.Margin = new Thickness(ptEndSegment.X, m_segment.Margin.Top, m_segment.Margin.Right, m_segment.Margin.Bottom);
                                            m_segment.Width = m_ptStartSegment.X - ptEndSegment.X;

                                            m_ptPrevStartSegment.X = ptEndSegment.X;
                                            m_ptPrevEndSegment = m_ptStartSegment;
                                        }
                                    }
                                    else if (ptEndSegment.X <= controlGridTimelineEventArea.ActualWidth)
                                    {
                                        m_segment.Margin = new Thickness(m_ptStartSegment.X, m_segment.Margin.Top, m_segment.Margin.Right, m_segment.Margin.Bottom);
                                        m_segment.Width = ptEndSegment.X - m_ptStartSegment.X;

                                        m_ptPrevStartSegment = m_ptStartSegment;
                                        m_ptPrevEndSegment.X = m_ptStartSegment.X + m_segment.Width;
                                    }
                                    m_ptNewStartSegment = m_ptPrevStartSegment;
                                    m_ptNewEndSegment = m_ptPrevEndSegment;
                                }


                            }
                            //Moving Segment Drag and Drop
                            else
                            {
                                // Snapshot taken once per press, so a short press can restore the
                                // pre-move state.
                                if (m_isFirstMoved == true)
                                {
                                    CopySegment();

                                    m_isFirstMoved = false;
                                }

                                m_isMoved = true; //Makes flag true

                                Thickness margin = m_segment.Margin;
                                double delta = ptEndSegment.X - m_ptChange.X;
                                DateTime endTime = m_segment.EndTime;

                                DateTime dt = endTime.Add(m_timelineCalculator.PixelToTime(delta));
                                //Segment is allowed to be dragged when not at the right limit
                                if (dt.CompareTo(DateTime.UtcNow) <= 0) //No caster is required, DateTime.UtcNow already returns DateTime in UTC
                                {
                                    margin.Left += delta;
                                    m_ptChange = ptEndSegment;
                                    m_ptPrevStartSegment.X += delta;
                                    m_ptPrevEndSegment.X += delta;
                                }
                                //Move segment into right limit
                                else
                                {
                                    double newDelta = m_timelineCalculator.TimeToPixel(DateTime.UtcNow.Subtract(endTime)); //No caster is required, DateTime.UtcNow already returns DateTime in UTC
                                    margin.Left += newDelta;
                                    m_ptChange = ptEndSegment;
                                    m_ptPrevStartSegment.X += newDelta;
                                    m_ptPrevEndSegment.X += newDelta;
                                }
                                m_segment.Margin = margin;

                                m_ptNewStartSegment = m_ptPrevStartSegment;
                                m_ptNewEndSegment = m_ptPrevEndSegment;
                            }


                            m_segment.StartTime = m_timebandObj.StartTime.Add(m_timelineCalculator.PixelToTime(m_segment.Margin.Left));
                            m_segment.EndTime = m_timebandObj.StartTime.Add(m_timelineCalculator.PixelToTime(m_segment.Margin.Left + m_segment.Width));

                            m_segment.StartTime = m_segment.StartTime.AddMilliseconds(-m_segment.StartTime.Millisecond);
                            m_segment.EndTime = m_segment.EndTime.AddMilliseconds(1000 - m_segment.EndTime.Millisecond);
                        }
                        else
                        {
                            //Mouse movement within the drag threshold
                            m_isReset = true;
                        }
                    }
                }
                else
                {
                    //Update grid tooltip that shows up when hovering an event
                    if (m_eventTooltip != null)
                    {
                        m_eventTooltip.IsOpen = false;
                        m_eventTooltip = null;
                    }

                    EventItem eventItem = GetHitEventItem(ptEndSegment.X);
                    if (eventItem != null)
                    {
                        m_eventTooltip = new ToolTip();
                        string cameraName = VCM.VCM_ConfigMngr.GetInstance().GetCameraName(eventItem.SsgId, eventItem.CamId);

                        DateTime dateTime = ViewerUIUtilities.GetCurrentDateTimeFormat(eventItem.TimeStamp.ToString());

                        // Camera events show "camera : description : time". Events with no camera
                        // name use the formatted system text instead.
                        if (!string.IsNullOrEmpty(cameraName))
                        {
                            m_eventTooltip.Content = string.Format(CamEvtLabel, cameraName, eventItem.EventDescriptionTimeline, dateTime.ToLongTimeString());
                        }
                        else
                        {
                            string tooltipText = ViewerUIUtilities.FormatEventDescriptionForTooltip(eventItem.EventDescriptionTimeline, eventItem.Type, eventItem.SsgId, eventItem.EventSpecificData);
                            m_eventTooltip.Content = string.Format(SysEvtLabel, tooltipText, dateTime.ToLongTimeString());
                        }
                        

                        m_eventTooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                        m_eventTooltip.PlacementTarget = controlGridDateDisplay;
                        m_eventTooltip.IsOpen = true;
                    }
                }
            }
            catch
            {

            }
        }

        private void CopySegment()
        {
            m_StartTimeCopy = m_segment.StartTime;
            m_EndTimeCopy = m_segment.EndTime;
            m_MarginCopy = m_segment.Margin;

            m_ptPrevStartSegmentCopy = m_ptPrevStartSegment;
            m_ptPrevEndSegmentCopy = m_ptPrevEndSegment;
            m_ptNewStartSegmentCopy = m_ptNewStartSegment;
            m_ptNewEndSegmentCopy = m_ptNewEndSegment;
        }
        private EventItem GetHitEventItem(double hitX)
        {
            //loop thru each priority level and check which item is hit (if any)
            //exit upon first hit
            EventItem item = null;
            TimelinePriorityGroup timelineGroup;

            //get datetime from timeline pixel position
            DateTime timeValue = ConvertTimelinePixelToTime(hitX);

            //try highest
            if (item == null && m_priorityGroupList.TryGetValue(EVT.EventPriority.Highest, out timelineGroup))
            {
                item = timelineGroup.GetHitEventItem(hitX, timeValue);
            }
            //try high
            if (item == null && m_priorityGroupList.TryGetValue(EVT.EventPriority.High, out timelineGroup))
            {
                item = timelineGroup.GetHitEventItem(hitX, timeValue);
            }
            //try medium
            if (item == null && m_priorityGroupList.TryGetValue(EVT.EventPriority.Medium, out timelineGroup))
            {
                item = timelineGroup.GetHitEventItem(hitX, timeValue);
            }
            //try low
            if (item == null && m_priorityGroupList.TryGetValue(EVT.EventPriority.Low, out timelineGroup))
            {
                item = timelineGroup.GetHitEventItem(hitX, timeValue);
            }
            //try lowest
            if (item == null && m_priorityGroupList.TryGetValue(EVT.EventPriority.Lowest, out timelineGroup))
            {
                item = timelineGroup.GetHitEventItem(hitX, timeValue);
            }

            //return selected item (if any)
            return item;
        }

        private void OnEventAreaMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (m_eventTooltip != null)
            {
                m_eventTooltip.IsOpen = false;
                m_eventTooltip = null;
            }
        }

        /// <summary>
        /// Returns the event width corresponding to the current priority and zoom rate preset
        /// </summary>
        /// <param name="eventPriority">input priority</param>
        /// <returns></returns>
        private int GetEventWidth(EVT.EventPriority eventPriority)
        {
            // Highest priority uses the calculator's width. High and Medium use 1 less, Low and
            // Lowest 2 less, never below 1. For example, width 2 gives 2, 1, 1.
            int width = m_timelineCalculator.HighestPriorityEventWidth;
            int newWidth;

            switch (eventPriority)
            {
                case EVT.EventPriority.Highest:
                    return width;

                case EVT.EventPriority.High:
                case EVT.EventPriority.Medium:
                    newWidth = width - 1;
                    if(newWidth >= MinimumEventWidth)
                        return newWidth;
                    break;

                case EVT.EventPriority.Low:
                case EVT.EventPriority.Lowest:
                    newWidth = width - 2;
                    if(newWidth >= MinimumEventWidth)
                        return newWidth;
                    break;
            }

            return MinimumEventWidth;
        }

        private void OnLiveClick(object sender, RoutedEventArgs e)
        {
            ReturnToLive();
        }

        public void SetIgnoreResponse(bool start)
        {
            // The busy cursor and the ignore flag always change together.
            if (start)
            {
                //add a busy icon
                SetMouseCursorBusy(true);
                m_ignoreResponse = true;
                
            }
            else
            {
                SetMouseCursorBusy(false);
                m_ignoreResponse = false;
            }
        }

        public bool ResponseReceivedFlag
        {

            get { return m_responseFlag; }
            set { m_responseFlag = value; }

        }

        /// <summary>
        /// Sets the implementation of the mouse pointer icon when it is busy.
        /// </summary>
        /// <param name="isBusy"></param>
        private void SetMouseCursorBusy(bool isBusy)
        {
            // The segment has its own cursor handling, so it is updated too.
            if (m_segment != null)
            {
                m_segment.SetMouseCursorBusy(isBusy);
            }
            if (isBusy)
            {
                //playhead cursor
                controlThumbPlayheadBottom.Cursor = Cursors.Wait;
                controlThumbPlayheadTop.Cursor = Cursors.Wait;

                this.Cursor = Cursors.Wait;
            }
            else
            {
                //playhead cursor
                controlThumbPlayheadBottom.Cursor = Cursors.SizeWE;
                controlThumbPlayheadTop.Cursor = Cursors.SizeWE;

                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Returns the time band into its live state
        /// </summary>
        public void SetPlayheadToLive()
        {
            ReturnToLive();
        }

        private void ReturnToLive()
        {
            try
            {
                // No-op while a response is pending.
                if (m_ignoreResponse)
                {
                    return;
                }

                // Live playback is always forward.
                m_isReversed = false;

                double liveWidth = 0;
                // In backup mode the width is measured at the live alignment itself, so the band
                // is redrawn only if that alignment shows less than 120 px of live.
                if (m_isConnectedToBackup == true)
                {
                    liveWidth = GetTimebandLiveWidth(GetLiveTimebandStartTime());
                }
                else
                {
                    liveWidth = GetTimebandLiveWidth(GetCurTimebandStartTime());
                }

                // The band is redrawn only when less than the full 120 px live box is showing.
                if (liveWidth < TimebandMaxLiveWidth)
                {
                        DateTime dtLiveStart = GetLiveTimebandStartTime();
                        
                        if (DrawTimeband(dtLiveStart, controlRectangleTimeBand.ActualWidth))
                        {
                            DeleteTimelineEvents();

                            RedrawEvents();

                            //request for events only if there exists any event controller in the cameras
                            m_timelineMngr.RequestForEvents(GetCurTimebandStartTime(), GetCurTimebandEndTime());
                            DrawTimelineEventArea(controlGridTimelineEventArea.ActualWidth, controlGridTimelineEventArea.ActualHeight);

                            MoveVideoSegment();

                            RefreshStatusBarCallback(CMN.StatusBarItem.DisplayedEvents); //update the status bar
                        }
                }




                //set playhead to the live position
                SetPlayheadDateTime(new DateTime(), true);

                //Move the playhead in the correct position if it has reached the live or passed the live
                MovePlayheadAccToDisplayedRange();


                //and send the notification about the new playhead position, if not, "Playhead" inside the GUI may NOT CONTAIN the true playhead
                //present in the backend in its unit
                NotifyPlayheadPosition(controlRectangleLinePlayhead.Tag, false);

                UpdateExtractVideoButtonState();

                DisablePlaybackControls();

                LayoutUIMngr lytUiMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;

                bool isSingleVW = (lytUiMngr.GetSelVWCount() == 1);
                // Camera control is available only with exactly one selected video window.
                CameraControl.EnableGetControl(isSingleVW);

                if (CameraControl.HasInstance())
                {
                    if (isSingleVW)
                    {
                        VideoWindowFrameworkElement selFrameworkElem = lytUiMngr.GetSelectedVideoWindows()[0];
                        CameraControl.UpdateCamControlUI(selFrameworkElem.CamId, selFrameworkElem.SsgId);
                    }

                    CameraControl cameraControl = CameraControl.GetInstance();
                    cameraControl.UpdateZoomSlider(isSingleVW); 
                }

                //set live video states
                ViewerUIUtilities.GetCurMainWindow().LytUIMngr.RefreshCamCollection();
                // Restarts the live slide in every case, including backup mode, where OnTimerTick
                // does nothing.
                m_timer.Start();
            }
            catch
            {

            }
        }

        private void OnLeftButtonTimerTick(object sender, EventArgs e)
        {
            // Records that the press lasted 300 ms. The timer keeps ticking until mouse-up stops
            // it.
            m_passTimeCriteria = true;
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            if (ViewerUIUtilities.GetCurMainWindow() != null)
            {
                // Stopped for the duration of the redraw and restarted at the end, so a slow tick
                // cannot queue overlapping ones.
                m_timer.Stop();

                if (m_isConnectedToBackup == false)
                {
                    //Re-draw the timeband
                    DateTime lastStartTime = m_timebandObj.StartTime;
                    DateTime lastEndTime = m_timebandObj.EndTime;
                    DateTime currentTime = DateTime.UtcNow; //No casting is required, DateTime.UtcNow already returns DateTime in UTC

                    TimeSpan differenceTimeSpan = currentTime.Subtract(lastEndTime);
                    // The pixel distance between now and the band end decides whether a redraw is
                    // needed.
                    double pixelPosition = m_timelineCalculator.TimeToPixel(differenceTimeSpan);

                    //Only redraws if there is at least one pixel of change
                    if (pixelPosition >= 1)
                    {
                        DateTime startTime = lastStartTime;

                        //if playhead is currently set to live, update the starttime.
                        if (IsPlayheadOnLive())
                        {
                            startTime = lastStartTime.Add(differenceTimeSpan);
                        }

                        // One currentTime feeds both the band and the event area, so the two
                        // cannot disagree by a tick.
                        if (DrawTimeband(startTime, controlRectangleTimeBand.ActualWidth, currentTime))
                        {
                            MovePlayheadAccToDisplayedRange();

                            RedrawEvents();
                            //Move the start position of segment also
                            MoveVideoSegment();

                            DrawTimelineEventArea(controlGridTimelineEventArea.ActualWidth, controlGridTimelineEventArea.ActualHeight, currentTime);

                            RefreshStatusBarCallback(CMN.StatusBarItem.DisplayedEvents); //update the status bar
                        }
                    }
                    m_timer.Start();
                }
            }
        }

        private void OnDrawEventTimerElapsed(object sender, EventArgs e)
        {
            // Same lock as AddTimelineEvents, so no batch is added while the pending keys are
            // flushed.
            lock (m_eventLock)
            {
                m_drawEventTimer.Stop();

                var activeString = EventActiveState.Active.ToString();
                var inactiveString = EventActiveState.Inactive.ToString();
                string eventKeyString = string.Empty;

                foreach (KeyValuePair<EVT.EventPriority, TimelinePriorityGroup> pair in m_priorityGroupList)
                {
                    eventKeyString = pair.Key.ToString();

                    if(m_redrawPriorityStateList.Contains(eventKeyString + activeString))
                    {
                        pair.Value.RedrawEventGroups(EventActiveState.Active);
                    }

                    if (m_redrawPriorityStateList.Contains(eventKeyString + inactiveString))
                    {
                        pair.Value.RedrawEventGroups(EventActiveState.Inactive);
                    }
                }

                // Clear re-draw items
                m_redrawPriorityStateList.Clear();

                // Re-draw Timeline
                if (m_shouldRedrawTimeline)
                    DrawTimelineEventArea(controlGridTimelineEventArea.ActualWidth, controlGridTimelineEventArea.ActualHeight);

                RefreshStatusBarCallback(CMN.StatusBarItem.DisplayedEvents); //update the status bar
                m_shouldRedrawTimeline = false;
            }
        }

        /// <summary>
        /// TimerTick for cursor.
        /// This timer is used to meet the semantics of the events which are sent by the SS.
        /// 
        /// This function is called when the response is received from the SS.
        /// Re-Enable mouse pointer.
        /// 
        /// Mouse pointer is disabled when SetPosition , PlaybackToLiveForAllVW, NextEventTime 
        /// or PreviousEventTime is called.
        /// </summary>
        private void OnCursorTimerTick(object sender, EventArgs e)
        {
            // The busy state lifts only after the backend flag is set. The flag is consumed here.
            if (ResponseReceivedFlag)
            {
                //stop the timer
                m_cursorTimer.Stop();
                //Set IgnoreResponse to false
                SetIgnoreResponse(false);

                ResponseReceivedFlag = false;
            }
        }

        /// <summary>
        /// executes navigation to the timeline
        /// </summary>
        /// <param name="naviType"></param>
        private void NavigateTimeline(NavigationType naviType, NavigationDirection naviDirection)
        {
            //Stop the timer
            m_timer.Stop();

            // Moves the band start by a week, a day, or 10 % of the width, then clamps between
            // MinimumDateTime and the live alignment.
            DateTime startTime = m_timebandObj.StartTime;
            DateTime currentTime = startTime;

            double pixel;

            if (naviDirection == NavigationDirection.Forward)
            {
                switch (naviType)
                {
                    //Goes forward at 7 days range per click
                    case NavigationType.Weekly:
                        currentTime = currentTime.AddDays(DaysPerWeek);
                        break;

                    //Goes forward at 1 days per click
                    case NavigationType.Daily:
                        currentTime = currentTime.AddDays(1);
                        break;

                    //Goes forward at 10% control setting of canvas width per click
                    case NavigationType.TenPercent:
                        // 10 % of the visible width, converted at the current zoom. For example,
                        // 800 px gives 80 px of time.
                        pixel = controlGridTimelineEventArea.ActualWidth * TenPercentDecimal;
                        currentTime = currentTime.Add(m_timelineCalculator.PixelToTime(pixel));
                        break;
                }
            }
            else
            {
                switch (naviType)
                {
                    //Goes backward at 7 days range per click
                    case NavigationType.Weekly:
                        currentTime = currentTime.AddDays(-DaysPerWeek);
                        break;

                    //Goes backward at 1 days per click
                    case NavigationType.Daily:
                        currentTime = currentTime.AddDays(-1);
                        break;

                    //Goes backward at 10% control setting of canvas width per click
                    case NavigationType.TenPercent:
                        pixel = controlGridTimelineEventArea.ActualWidth * TenPercentDecimal;
                        currentTime = currentTime.Add(-m_timelineCalculator.PixelToTime(pixel));
                        break;
                }
            }


            DateTime liveTimebandStartTime = GetLiveTimebandStartTime();

            //Starttime cannot be ahead of the actual start time of the control setting time band.
            if (currentTime > liveTimebandStartTime)
            {
                currentTime = liveTimebandStartTime;
            }
            else if (currentTime < MinimumDateTime)
            {
                currentTime = MinimumDateTime;
            }

            if (DrawTimeband(currentTime, controlRectangleTimeBand.ActualWidth))
            {
                RedrawEvents();

                //Redraw the position of the video segment.
                MoveVideoSegment();
                RefreshStatusBarCallback(CMN.StatusBarItem.DisplayedEvents); //update the status bar

                //We only re-draw the event area which contains the timeline ticks, as that was the only thing that has changed
                DrawTimelineEventArea(controlGridTimelineEventArea.ActualWidth, controlGridTimelineEventArea.ActualHeight);

                MovePlayheadAccToDisplayedRange();
            }
        }

        private void OnForwardOneWeekClick(object sender, RoutedEventArgs e)
        {
            NavigateTimeline(NavigationType.Weekly, NavigationDirection.Forward);

            // Compares resource references, so the swap to the highlighted image happens only
            // while the enabled image is showing.
            if (controlRepeatButtonForwardOneWeek.Content == (Image)(this.FindResource("Forward3Enabled")))
            {
                controlRepeatButtonForwardOneWeek.Content = (Image)(this.FindResource("Forward3High"));
            }


            // Re-evaluated after every step.
            m_isPlayheadCurrentlyVisible = IsPlayheadInView();
        }

        private void OnForwardOneDayClick(object sender, RoutedEventArgs e)
        {
            NavigateTimeline(NavigationType.Daily, NavigationDirection.Forward);

            if (controlRepeatButtonForwardOneDay.Content == (Image)(this.FindResource("Forward2Enabled")))
            {
                controlRepeatButtonForwardOneDay.Content = (Image)(this.FindResource("Forward2High"));
            }


            m_isPlayheadCurrentlyVisible = IsPlayheadInView();
        }

        private void OnForwardTenPercentClick(object sender, RoutedEventArgs e)
        {
            NavigateTimeline(NavigationType.TenPercent, NavigationDirection.Forward);

            if (controlRepeatButtonForwardTenPercent.Content == (Image)(this.FindResource("Forward1Enabled")))
            {
                controlRepeatButtonForwardTenPercent.Content = (Image)(this.FindResource("Forward1High"));
            }

            m_isPlayheadCurrentlyVisible = IsPlayheadInView();
        }

        private void OnBackwardOneWeekClick(object sender, RoutedEventArgs e)
        {
            NavigateTimeline(NavigationType.Weekly, NavigationDirection.Backward);

            if (controlRepeatButtonBackwardOneWeek.Content == (Image)(this.FindResource("Back3Enabled")))
            {
                controlRepeatButtonBackwardOneWeek.Content = (Image)(this.FindResource("Back3High"));
            }

            m_isPlayheadCurrentlyVisible = IsPlayheadInView();
        }

        private void OnBackwardOneDayClick(object sender, RoutedEventArgs e)
        {
            NavigateTimeline(NavigationType.Daily, NavigationDirection.Backward);
            if (controlRepeatButtonBackwardOneDay.Content == (Image)(this.FindResource("Back2Enabled")))
            {
                controlRepeatButtonBackwardOneDay.Content = (Image)(this.FindResource("Back2High"));
            }


            m_isPlayheadCurrentlyVisible = IsPlayheadInView();
        }

        private void OnBackwardTenPercentClick(object sender, RoutedEventArgs e)
        {
            NavigateTimeline(NavigationType.TenPercent, NavigationDirection.Backward);

            if (controlRepeatButtonBackwardTenPercent.Content == (Image)(this.FindResource("Back1Enabled")))
            {
                controlRepeatButtonBackwardTenPercent.Content = (Image)(this.FindResource("Back1High"));
            }

            m_isPlayheadCurrentlyVisible = IsPlayheadInView();
        }

        private void OnNavigationButtonLostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Releasing a repeat button ends its capture. This is treated as a drag end, so events
            // for the final range are requested once.
            m_isTimebandDragging = true;
            OnTimebandDragCompleted(null, null);
        }

        private void SetNavigationButtons()
        {
            DateTime currentStartTime = GetCurTimebandStartTime();
            double liveWidth = GetTimebandLiveWidth(currentStartTime);

            // Forward buttons disable once the band shows "now". In backup mode that happens when
            // live width is exactly 0, given the 120 px offset DrawTimeband uses there.
            if ((!m_isConnectedToBackup && liveWidth > 0) || (m_isConnectedToBackup && liveWidth == 0))
            {
                controlRepeatButtonForwardOneWeek.Content = (Image)(this.FindResource("Forward3Disabled"));
                controlRepeatButtonForwardOneDay.Content = (Image)(this.FindResource("Forward2Disabled"));
                controlRepeatButtonForwardTenPercent.Content = (Image)(this.FindResource("Forward1Disabled"));

                controlRepeatButtonForwardOneWeek.IsEnabled = false;
                controlRepeatButtonForwardOneDay.IsEnabled = false;
                controlRepeatButtonForwardTenPercent.IsEnabled = false;

            }
            else
            {
                controlRepeatButtonForwardOneWeek.Content = (Image)(this.FindResource("Forward3Enabled"));
                controlRepeatButtonForwardOneDay.Content = (Image)(this.FindResource("Forward2Enabled"));
                controlRepeatButtonForwardTenPercent.Content = (Image)(this.FindResource("Forward1Enabled"));

                controlRepeatButtonForwardOneWeek.IsEnabled = true;
                controlRepeatButtonForwardOneDay.IsEnabled = true;
                controlRepeatButtonForwardTenPercent.IsEnabled = true;

            }

            // Exact equality works because clamping stores MinimumDateTime itself.
            if (currentStartTime == MinimumDateTime)
            {
                controlRepeatButtonBackwardOneWeek.Content = (Image)(this.FindResource("Back3Disabled"));
                controlRepeatButtonBackwardOneDay.Content = (Image)(this.FindResource("Back2Disabled"));
                controlRepeatButtonBackwardTenPercent.Content = (Image)(this.FindResource("Back1Disabled"));

                controlRepeatButtonBackwardOneWeek.IsEnabled = false;
                controlRepeatButtonBackwardOneDay.IsEnabled = false;
                controlRepeatButtonBackwardTenPercent.IsEnabled = false;
            }
            else
            {

                controlRepeatButtonBackwardOneWeek.Content = (Image)(this.FindResource("Back3Enabled"));
                controlRepeatButtonBackwardOneDay.Content = (Image)(this.FindResource("Back2Enabled"));
                controlRepeatButtonBackwardTenPercent.Content = (Image)(this.FindResource("Back1Enabled"));

                controlRepeatButtonBackwardOneWeek.IsEnabled = true;
                controlRepeatButtonBackwardOneDay.IsEnabled = true;
                controlRepeatButtonBackwardTenPercent.IsEnabled = true;

            }


        }

        /// <summary>
        /// Returns the position of the anchor(Playhead or Timeline center)
        /// </summary>
        /// <returns>double</returns>
        double GetAnchorPosition()
        {
            double Anchor_Position;

            // Zoom anchors on the playhead when it is visible; otherwise on the centre.
            if ((Visibility.Visible == controlGridPlayheadTop.Visibility) || (Visibility.Visible == controlGridPlayheadBottom.Visibility))
            {
                //Get playhead position
                Anchor_Position = controlGridPlayheadTop.Margin.Left + controlRectangleLinePlayhead.Margin.Left;

            }
            else
            {
                //Get position of timeline center
                Anchor_Position = controlGridTimelineEventArea.ActualWidth / 2;
            }

            return Anchor_Position;
        }

        /// <summary>
        /// adjust the value of slider to highest
        /// the time band adjust according to the one weel unit
        /// </summary>
        private void ZoomInSlider()
        {
            // One tick step. IsSnapToTickEnabled snaps the slider's Value, and the change raises
            // OnZoomSliderValueChanged.
            controlSliderZoom.Value += controlSliderZoom.Ticks[1] - controlSliderZoom.Ticks[0];
            CheckZoomMinMax();
        }

        /// <summary>
        /// adjust the value of slider to lowest
        /// the time band adjust according to the min unit
        /// </summary>
        private void ZoomOutSlider()
        {
            controlSliderZoom.Value -= controlSliderZoom.Ticks[1] - controlSliderZoom.Ticks[0];
            //Check whether to maximize or minimize the timeline
            CheckZoomMinMax();
        }

        /// <summary>
        /// zoom in button adjust according to the time unit
        /// </summary>
        /// <param name="sender">button</param>
        /// <param name="e">arguments</param>
        private void OnZoomInBtnClick(object sender, RoutedEventArgs e)
        {
            ZoomInSlider();
        }

        /// <summary>
        /// zoom out button adjust according to the time unit
        /// </summary>
        /// <param name="sender">button</param>
        /// <param name="e">arguments</param>
        private void OnZoomOutBtnClick(object sender, RoutedEventArgs e)
        {
            ZoomOutSlider();
        }

        /// <summary>
        /// Perform mouse wheel on control setting-slider
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnZoomSliderMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                ZoomInSlider();
            }
            else if (e.Delta < 0)
            {
                ZoomOutSlider();
            }

        }

        /// <summary>
        /// This handles the zoom of the timeline. Upper handling deal specifically if the value happens to be either the max or the min
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnZoomSliderValueChanged(object sender, RoutedEventArgs e)
        {
            // Layout restore sets the slider without replaying this redraw.
            if (m_isUpdateUiFromLytInfo)
                return;

            // Stop Timer
            m_timer.Stop();

            //Get current start date time
            DateTime currentStartTime = m_timebandObj.StartTime;
            //Get live timeband width
            double liveWidth = GetTimebandLiveWidth(currentStartTime);

            double anchorPosition = GetAnchorPosition();
            //Calculate its corresponding date and time based on zoom rate per pixel
            TimeSpan old = m_timelineCalculator.PixelToTime(anchorPosition);

            //Set new zoom rate
            m_timelineCalculator.SetZoomAndUnits((int)controlSliderZoom.Value);

            //Calculate date and time from timeline start of new zoom rate
            TimeSpan newed = m_timelineCalculator.PixelToTime(anchorPosition);

            //Auto adjust timeline start per difference
            TimeSpan diff = old - newed;

            DateTime newStartTime = currentStartTime.Add(diff);

            //Return to live when playhead not displayed
            if (!IsPlayHeadDisplayed() && liveWidth > 0)
            {
                DateTime liveStartTime = GetLiveTimebandStartTime();

                if (liveStartTime > newStartTime)
                {
                    newStartTime = liveStartTime;
                }
            }

            //Re-draw timeband
            if (DrawTimeband(newStartTime, controlRectangleTimeBand.ActualWidth))
            {
                // A new zoom changes every mark's width and position, so events are cleared and
                // requested again.
                DeleteTimelineEvents();

                RedrawEvents();

                MoveVideoSegment();


                // The segment width is recomputed from its times, because pixels per second
                // changed.
                ResizeVideoSegment();

                //request for events only if there exists any event controller in the cameras
                m_timelineMngr.RequestForEvents(GetCurTimebandStartTime(), GetCurTimebandEndTime());

                //We only re-draw the event area which contains the timeline ticks, as that was the only thing that has changed
                DrawTimelineEventArea(controlGridTimelineEventArea.ActualWidth, controlGridTimelineEventArea.ActualHeight);

                //Checks is playhead is on band to change its
                MovePlayheadAccToDisplayedRange();

                RefreshStatusBarCallback(CMN.StatusBarItem.DisplayedEvents); //update the status bar
            }

            liveWidth = GetTimebandLiveWidth(newStartTime);
            CheckZoomMinMax();

            //Start timer if live
            if (liveWidth > 0)
            {
                m_timer.Start();
            }
        }

        private void OnZoomThumbMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //Stop timer
            m_timer.Stop();
        }

        private void OnZoomThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
            //Get live timeband width
            double liveWidth = GetTimebandLiveWidth(GetCurTimebandStartTime());

            //Start timer if live
            if (liveWidth > 0)
            {
                m_timer.Start();
            }
        }


        /// <summary>
        /// function called by the MainWindow so it can register itself to the DisplayTimeline
        /// </summary>
        public void RegisterPlayheadPosition(PlayheadPositionCallback playheadCb)
        {
            this.PlayheadPositionCb += playheadCb;
        }

        public void UnregisterPlayheadPosition(PlayheadPositionCallback playheadCb)
        {
            this.PlayheadPositionCb -= playheadCb;
        }

        private void NotifyPlayheadPosition(object curPlayheadPos, Boolean isVideoSegment)
        {
            if (PlayheadPositionCb != null)
            {
                // A live notification sends DateTime default with isLive true, and resets the
                // buttons and camera control.
                if (curPlayheadPos.ToString().CompareTo(Live) == 0)
                {
                    PlayheadPositionCb(new DateTime(), true, isVideoSegment);
                    ShowPlayButton();
                    if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() == 1)
                    {
                        CameraControl.EnableGetControl(true);
                        LayoutUIMngr lytUiMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;
                        VideoWindowFrameworkElement selFrameworkElem = lytUiMngr.GetSelectedVideoWindows()[0];
                        CameraControl.UpdateCamControlUI(selFrameworkElem.CamId, selFrameworkElem.SsgId);
                    }
                    else
                        CameraControl.EnableGetControl(false);

                    
                }
                else
                {
                    try
                    {
                        // Any other Tag value is cast as a DateTime. If the cast throws, the
                        // notification and button updates are skipped.
                        DateTime time = (DateTime)curPlayheadPos;
                        PlayheadPositionCb(time, false, isVideoSegment);

                        // Segment selection pauses playback itself, so the play/pause state is
                        // left alone then.
                        if (isVideoSegment == false)
                        {
                            // Show playback button
                            VVM.PlaybackRate rate = m_timelineMngr.GetCurrentPlaybackRate();
                            if (rate == VVM.PlaybackRate.Normal)
                            {
                                ShowPauseButton();
                            }
                            else
                            {
                                ShowPlayButton();
                            }
                        }


                        // Update buttons
                        UpdatePlaybackControlsButtons();
                    }
                    catch
                    {
                    }
                }
            }
        }

        public void ShowPlayButton()
        {
            // m_isPlay true means the Play button is showing, that is, playback is not running at
            // normal rate.
            m_isPlay = true;

            controlButtonPlay.Visibility = Visibility.Visible;
            controlButtonPause.Visibility = Visibility.Collapsed;
        }

        public void ShowPauseButton()
        {
            m_isPlay = false;

            controlButtonPlay.Visibility = Visibility.Collapsed;
            controlButtonPause.Visibility = Visibility.Visible;
        }
      
        private void MoveVideoSegment()
        {
            if (controlGridDateDisplay.Children.Contains(m_segment) == true)
            {
                //display visual off - display visibility if in range of timebandObj
                if ((m_segment.StartTime > GetCurTimebandEndTime() || m_segment.EndTime < GetCurTimebandStartTime()))
                {
                    m_segment.Visibility = Visibility.Collapsed;
                    return;
                }

                m_segment.Visibility = Visibility.Visible;

                //Get the difference
                TimeSpan dif = m_segment.StartTime - GetCurTimebandStartTime();
                //Calculate pixels
                double pixels = m_timelineCalculator.TimeToPixel(dif);

                //Assign pixels into variable margin
                Thickness margin = m_segment.Margin;
                margin.Left = pixels;
                m_segment.Margin = margin;

                // Edge points are resynced to the new margin so later edge drags start from the
                // drawn position.
                m_ptPrevStartSegment.X = m_segment.Margin.Left;
                m_ptPrevEndSegment.X = m_segment.Margin.Left + m_segment.Width;
                m_ptNewStartSegment = m_ptPrevStartSegment;
                m_ptNewEndSegment = m_ptPrevEndSegment;

            }
        }

        private void ResizeVideoSegment()
        {
            if (controlGridDateDisplay.Children.Contains(m_segment) == true)
            {
                //Get the difference
                TimeSpan duration = m_segment.EndTime - m_segment.StartTime;
                //Calculate pixels
                double pixels = m_timelineCalculator.TimeToPixel(duration);

                m_segment.Width = pixels;

                m_ptPrevStartSegment.X = m_segment.Margin.Left;
                m_ptPrevEndSegment.X = m_segment.Margin.Left + m_segment.Width;
                m_ptNewStartSegment = m_ptPrevStartSegment;
                m_ptNewEndSegment = m_ptPrevEndSegment;
            }

        }

        /// <summary>
        /// Handle message from LayoutUiMngr when the selected VW count changes.
        /// </summary>
        /// <param name="count"></param>
        public void OnNotifySelectedVWCount(int count)
        {
            if (count > 0)
            {
                if (count == 1)
                {
                    // If no selection or multiple selection, disable extract video option

                    if (m_selCameraList != null && m_selCameraList.Count == 1)
                    {
                        VCM.VCM_ConfigMngr configMgr = VCM.VCM_ConfigMngr.GetInstance();

                        if (configMgr.HasPermissionForCamera(m_selCameraList[0].GroupId, m_selCameraList[0].CameraId, VCM.VCM_PermissionType.PlaybackVideo))
                        {
                            if (configMgr.HasPermissionForCamera(m_selCameraList[0].GroupId, m_selCameraList[0].CameraId, VCM.VCM_PermissionType.ExtractVideo))
                            {
                                controlButtonExtractVideo.IsEnabled = true;
                            }
                            else
                            {
                                controlButtonExtractVideo.IsEnabled = false;
                            }
                        }
                        else
                        {
                            controlButtonExtractVideo.IsEnabled = false;
                        }
                    }
                }
                else
                {
                    controlButtonExtractVideo.IsEnabled = false;
                }
            }
            else
            {
                controlButtonExtractVideo.IsEnabled = false;
            }
        }

        public void UpdateExtractVideoButtonState()
        {
            bool isEnabled = false;

            if (m_selCameraList != null && m_selCameraList.Count == 1)
            {
                CMN.GroupCamCount gcc = m_selCameraList[0];

                // Count must also be 1, meaning the camera appears once in the selection.
                if (gcc.Count == 1)
                {
                    isEnabled = VCM.VCM_ConfigMngr.GetInstance().HasPermissionForCamera(gcc.GroupId, gcc.CameraId, VCM.VCM_PermissionType.ExtractVideo);
                }
            }

            controlButtonExtractVideo.IsEnabled = isEnabled;
        }

        public void UpdatePlaybackControlsButtons()
        {
            // Playback controls need a selected camera, a playhead off live, and playback
            // permission on every selected window.
            if (m_selCameraList != null && m_selCameraList.Count > 0 && !ViewerUIUtilities.GetCurMainWindow().TimelineUI.IsPlayheadOnLive())
            {
                int selVWCount = ViewerUIUtilities.GetSelectedVideoWindowInCurrLyt(this).Count;
                bool hasMpeg4H264 = false;
                bool hasPermission = true;

                Collection<VideoWindowFrameworkElement>  frameworks = ViewerUIUtilities.GetSelectedVideoWindowInCurrLyt(this);

                foreach (VideoWindowFrameworkElement window in frameworks)
                {
                    if (!window.HasPlaybackPermission)
                    {
                        hasPermission = false;
                        break;
                    }
                }

                if (hasPermission)
                {
                    foreach (VideoWindowFrameworkElement window in frameworks)
                    {
                        // Any window with a known previous format counts as MPEG-4/H.264. A window
                        // whose format is None is skipped.
                        if (window.GetPrevVideoFormat() != VVM.VideoFormatType.None) //don't update if unknown - very important since a video with Unknown type can easily get its data fill applied on an initial blank frame (or if resumed from a pause), prevent the state update in that case
                        {
                            hasMpeg4H264 = true;
                            break;
                        }
                    }

                    EnablePlaybackControls(selVWCount, hasMpeg4H264);
                    return;
                }
            }

            DisablePlaybackControls();
        }

        public void RegisterPlaybackControlsClickEvent(PlaybackControlsCallback cb)
        {
            this.PlaybackControlsCb = cb;
        }

        /// <summary>
        /// function called by the MainWindow so it can register itself to the DisplayTimeline
        /// </summary>
        /// <param name="refresh"></param>
        public void SetRefreshStatusBarCallBack(RefreshStatusBarHandler refresh)
        {
            RefreshStatusBar = new RefreshStatusBarHandler(refresh);
        }

        /// <summary>
        /// invokes the playback event
        /// </summary>
        /// <param name="cmd"></param>
        public void SetPlaybackEvent(String cmd, Boolean isReversed)
        {
            m_isReversed = isReversed;

            if (PlaybackControlsCb != null)
            {
                PlaybackControlsCb(cmd);
            }
        }
      
        private void OnRewindClick(object sender, RoutedEventArgs e)
        {
            if (m_ignoreResponse)
            {
                return;
            }
            ShowPlayButton();
            SetPlaybackEvent("Rewind", true);
        }

        private void OnPreviousFrameClick(object sender, RoutedEventArgs e)
        {
            if (m_ignoreResponse)
            {
                return;
            }
            ShowPlayButton();
            SetPlaybackEvent("Previous Frame", true);
        }

        private void OnPlayClick(object sender, RoutedEventArgs e)
        {
            if (m_ignoreResponse)
            {
                return;
            }
            ShowPauseButton();
            SetPlaybackEvent("Play", false);
        }

        private void OnPauseClick(object sender, RoutedEventArgs e)
        {
            if (m_ignoreResponse)
            {
                return;
            }
            ShowPlayButton();
            SetPlaybackEvent("Pause", false);
        }

        private void OnNextFrameClick(object sender, RoutedEventArgs e)
        {
            if (m_ignoreResponse)
            {
                return;
            }
            ShowPlayButton();
            SetPlaybackEvent("Next Frame", false);
        }

        private void OnFastForwardClick(object sender, RoutedEventArgs e)
        {
            if (m_ignoreResponse)
            {
                return;
            }
            ShowPlayButton();
            SetPlaybackEvent("Fast Forward", false);
        }

        public void EnablePlaybackControls(int selVwCount, Boolean hasMpeg4H264)
        {
            controlButtonPreviousEvent.IsEnabled = true;

            // Frame stepping is disabled for MPEG-4/H.264 or for more than one window. Rewind is
            // disabled only for MPEG-4/H.264.
            if (hasMpeg4H264 == true || selVwCount > 1)
            {
                controlButtonPreviousFrame.IsEnabled = false;
                controlButtonNextFrame.IsEnabled = false;
            }
            else
            {
                controlButtonPreviousFrame.IsEnabled = true;
                controlButtonNextFrame.IsEnabled = true;
            }
            
            // disable rewind button when h264/mpeg4
            if (hasMpeg4H264)
            {
                controlButtonRewind.IsEnabled = false;
            }
            else
            {
                controlButtonRewind.IsEnabled = true;
            }

            controlButtonPlay.IsEnabled = true;
            controlButtonPause.IsEnabled = true;
            controlButtonFastForward.IsEnabled = true;
            controlButtonNextEvent.IsEnabled = true;

            m_playbackControlsEnabled = true;
        }

        public void DisablePlaybackControls()
        {
            controlButtonPreviousEvent.IsEnabled = false;
            controlButtonPreviousFrame.IsEnabled = false;
            controlButtonRewind.IsEnabled = false;
            controlButtonPlay.IsEnabled = false;
            controlButtonPause.IsEnabled = false;
            controlButtonFastForward.IsEnabled = false;
            controlButtonNextFrame.IsEnabled = false;
            controlButtonNextEvent.IsEnabled = false;

            m_playbackControlsEnabled = false;
        }

        /// <summary>
        /// Sets the state of playback could not be played back 
        /// when seeking h264 (SessionID is still 0)
        /// </summary>
        /// <param name="state"> state of buttons</param>
        public void SetPrevNextFrameButtonState(bool state)
        {
            if (state)
            {
                // Re-enabling the frame buttons is honoured only while the playback controls as a
                // whole are enabled.
                if (m_playbackControlsEnabled)
                {
                    controlButtonNextFrame.IsEnabled = true;
                    controlButtonPreviousFrame.IsEnabled = true;
                }
            }
            else
            {
                controlButtonNextFrame.IsEnabled = false;
                controlButtonPreviousFrame.IsEnabled = false;                
            }
        }

        /// <summary>
        /// Handles the "extract video" button
        /// </summary>
        private void OnExtractVideoClick(object sender, RoutedEventArgs e)
        {
            ExtractVideo extVidWin = null;

            String ssgId = String.Empty;
            String camId = String.Empty;
            // extract video from a region in segment if there is a segment
            if (controlGridDateDisplay.Children.Contains(m_segment))
            {
                // With a segment shown, the first selected camera and the segment's time range (in
                // local time) are used.
                CMN.GroupCamCount gcc = m_selCameraList[0];
                ssgId = gcc.GroupId;
                camId = m_selCameraList[0].CameraId;

                {
                    DateTime startTime = m_segment.StartTime;
                    extVidWin = new ExtractVideo(startTime.ToLocalTime(), m_segment.EndTime.ToLocalTime());
                }
            }
            else if (ViewerUIUtilities.GetCurMainWindow().LytUIMngr.GetSelVWCount() == 1)
            {
                if (SSC.SSC_Utilities.IsConnectedWithSSLite())
                {
                    // When connected with SSLite, the dialog opens at the backup end time.
                    extVidWin = new ExtractVideo(MaximumBackupDateTime, MaximumBackupDateTime);
                }
                else
                {
                    extVidWin = new ExtractVideo();
                }

                LayoutUIMngr lytUIMngr = ViewerUIUtilities.GetCurMainWindow().LytUIMngr;

                LYT.LYT_Layout layout = lytUIMngr.GetCurrentLayout();

                if (layout is LYT.LYT_StaticLayout)
                {
                    Collection<LYT.LYT_VideoWindow> videoWindows = lytUIMngr.GetSelectedVWObjects();
                    if (videoWindows != null && videoWindows.Count > 0)
                    {
                        LYT.LYT_VideoWindow videoWindow = videoWindows[0];
                        if (videoWindow != null)
                        {
                            ssgId = videoWindow.SsgID;
                            camId = videoWindow.CameraID;
                        }
                    }
                }
                else if (layout is LYT.LYT_DynamicLayout)
                {
                    Collection<VideoWindowFrameworkElement> vwElms = lytUIMngr.GetSelectedVideoWindows();
                    if (vwElms != null && vwElms.Count > 0)
                    {
                        VideoWindowFrameworkElement vwElm = vwElms[0];
                        if (vwElm != null)
                        {
                            ssgId = vwElm.SsgId;
                            camId = vwElm.CamId;
                        }
                    }
                }
            }

            // The dialog opens only when a camera could be resolved. Otherwise the extract state
            // is reset.
            if (extVidWin != null && !string.IsNullOrEmpty(ssgId) && !string.IsNullOrEmpty(camId))
            {
                extVidWin.Icon = Application.Current.MainWindow.Icon;
                extVidWin.Owner = Application.Current.MainWindow;

                extVidWin.SsgId = ssgId;
                extVidWin.CamId = camId;

                extVidWin.ShowDialog();
            }
            else
            {
                ViewerUIUtilities.CanExtractVideo = true;
                ViewerUIUtilities.UpdateExtractButtonState();
            }
        }

        private void OnPreviousEventClick(object sender, RoutedEventArgs e)
        {
            if (m_ignoreResponse)
            {
                return;
            }

            if (IsPlayHeadDisplayed())
            {
                // Searching from one second earlier keeps the event at the playhead from being
                // found again.
                DateTime newPlayheadDateTime = ComputePlayheadDatetime().AddSeconds(-1);

                m_timelineMngr.RequestNearestEvent(newPlayheadDateTime, EVT.SearchMode.PREVIOUS);

                ShowPauseButton();
                m_cursorTimer.Start();

                SetPlaybackEvent("Previous Event", false);
            }
        }

        private void OnNextEventClick(object sender, RoutedEventArgs e)
        {
            if (m_ignoreResponse)
            {
                return;
            }

            if (IsPlayHeadDisplayed())
            {
                DateTime newPlayheadDateTime = ComputePlayheadDatetime();

                m_timelineMngr.RequestNearestEvent(newPlayheadDateTime, EVT.SearchMode.NEXT);

                ShowPauseButton();
                m_cursorTimer.Start();

                SetPlaybackEvent("Next Event", false);
            }
        }

        /// <summary>
        /// function called when receiving nearest event
        /// </summary>
        /// <param name="newPlayheadDateTime"></param>
        private void MovePlayheadToNearestEvent(DateTime newPlayheadDateTime)
        {
            // A time inside the band moves only the playhead. Outside, the band is re-centred on
            // it.
            if (newPlayheadDateTime >= m_timebandObj.StartTime && newPlayheadDateTime <= m_timebandObj.EndTime)
            {
                SetPlayheadDateTime(newPlayheadDateTime, false);
                SetPlayheadPosition(newPlayheadDateTime);
                NotifyPlayheadPosition(controlRectangleLinePlayhead.Tag, false);
            }
            else
            {
                //move the timeline to the new playhead position
                MoveTimelineToDateTime(newPlayheadDateTime);
            }

            VLM.VLM_LogMngr.GetInstance().ConsoleWriteLine("\n\nReceived nearest event\n\n");
        }

        /// <summary>
        /// This is the function that is required by the LytUIMngr to interact with the TimelineUI 
        /// </summary>
        /// <param name="handler"> The handler function from LytUIMngr</param>
        public void RegisterSetLayoutTimelineInfo(SetLayoutTimelineInfoDelegate handler)
        {
            // Assign the delegate
            SetLayoutTimelineInfoHandler = handler;
        }

        /// <summary>
        /// Update the user interface of the Timeline UI according to the information stored in the LayoutTimelineInfo.cs file
        /// </summary>
        /// <param name="timelineInfo"> The referenced LayoutTimelineInfo.cs of the current layout</param>
        public void UpdateUiFromLytInfo(ref CMN.LayoutTimelineInfo timelineInfo, bool shouldUpdateTimelineZoom)
        {
            // Set the flag to prevent calls to SetLayoutTimelineInfoHandler multiple times at the same time
            m_isUpdateUiFromLytInfo = true;

            // Remove events from AvailableVideoAudio, call DeleteTimelineEvents ()
            m_availableVA.DeleteAllEvents();

            DeleteTimelineEvents();

            // Updates slider to current LayoutTimelineInfo setting
            if (controlSliderZoom.Value != timelineInfo.SliderZoomValue)
            {
                if (shouldUpdateTimelineZoom)
                {
                    m_timelineCalculator.SetZoomAndUnits(timelineInfo.SliderZoomValue);
                    controlSliderZoom.Value = timelineInfo.SliderZoomValue;
                    CheckZoomMinMax();
                }
            }

            // Resume From Live when LytTimeInfo denotes LIVE
            if (timelineInfo.StartDateTime == timelineInfo.EndDateTime)
            {
                timelineInfo.StartDateTime = GetLiveTimebandStartTime();
                if (m_isConnectedToBackup)
                {
                    timelineInfo.EndDateTime = MaximumBackupDateTime;
                }
                else
                {
                    timelineInfo.EndDateTime = DateTime.UtcNow;
                }
            }

            timelineInfo.SliderZoomValue = (int)controlSliderZoom.Value;
            
            // get the difference between the old and current time adjust the start time by the difference.
            DateTime currentTime = DateTime.UtcNow;
            // The stored window is shifted by the time elapsed since it was saved, so the same
            // offset from "now" is kept.
            TimeSpan timelineDifferenceSpan = currentTime.Subtract(timelineInfo.EndDateTime);

            timelineInfo.EndDateTime = currentTime;
            timelineInfo.StartDateTime = timelineInfo.StartDateTime.Add(timelineDifferenceSpan);            

            // Re-draws the new timeband.
            DrawTimeband(timelineInfo.StartDateTime, controlRectangleTimeBand.ActualWidth);

            // Assigns timeline info to current timeline UI
            m_infoForCurLyt = timelineInfo;

            // Re-draws the event and updates the statusBar
            RefreshStatusBarCallback(CMN.StatusBarItem.DisplayedEvents);

            // Change the VideoSegment if the LytTimeInfo.cs has the record of it
            if(controlGridDateDisplay.Children.Contains(m_segment))
                controlGridDateDisplay.Children.Remove(m_segment);

            if (timelineInfo.SegmentWidth > 0)
            {
                // Set the position of the VideoSegment
                Thickness margin = m_segment.Margin;
                // The segment is rebuilt from its stored times at the current zoom. The edge x
                // values come from the stored position.
                margin.Left = m_timelineCalculator.TimeToPixel(timelineInfo.SegmentStartDateTime - m_timebandObj.StartTime);
                m_segment.Margin = margin;

                // Assign start date and end date of video segment
                m_segment.StartTime = timelineInfo.SegmentStartDateTime;
                m_segment.EndTime = timelineInfo.SegmentEndDateTime;

                // Assign the width and other properties of the segment
                m_segment.Width = m_timelineCalculator.TimeToPixel(m_segment.EndTime - m_segment.StartTime);
                m_segment.IsMoveCreateSegment = false;
                m_segment.IsLeftEdgeSelected = false;

                m_ptPrevStartSegment.X = timelineInfo.SegmentPosition;
                m_ptPrevEndSegment.X = timelineInfo.SegmentPosition + m_segment.Width;

                controlGridDateDisplay.Children.Add(m_segment);
       
            }

            // Assigns IgnoreResponse to the flag in the timelineInfo
            SetIgnoreResponse(timelineInfo.IgnoreResponse);

            SetSelectedEvent(timelineInfo.SelectedEvent as EventItem);

            // Reset flag to lock out other calls of SetLayoutTimelineInfo
            m_isUpdateUiFromLytInfo = false;
        }
        #region ViewerSettings

        /// <summary>
        /// Updates the event filters base on the settings stored by the string dictionary.
        /// </summary>
        /// <param name="settings"></param>
        private void UpdateBaseOnViewerSettings(Dictionary<CMN.keyWords, string> settings)
        {
            if (settings.ContainsKey(CMN.keyWords.VWEventShowInactiveData))
            {
                // Compared case-insensitively, so "true" and "TRUE" both enable inactive events.
                bool showOffState = string.Compare(settings[CMN.keyWords.VWEventShowInactiveData], "True", true) == 0;

                foreach (KeyValuePair<EVT.EventPriority, TimelinePriorityGroup> pair in m_priorityGroupList)
                {
                    pair.Value.SetShowOffEventFlag(showOffState);
                }
            }

            //check if the current selected event must be updated with the new settings
            if (m_selectedEvent != null)
            {
                if (!ViewerUIUtilities.ShouldDisplayEventInTimeline(settings, m_selectedEvent.Priority, m_selectedEvent.Type, m_selectedEvent.State, m_selectedEvent.EventDescription))
                {
                    SetSelectedEvent(null);
                }
            }
        }

        #endregion
        //clears the panel groups and update the event area
        private void RedrawEvents()
        {
            foreach (KeyValuePair<EVT.EventPriority, TimelinePriorityGroup> pair in m_priorityGroupList)
            {
                // During a timeband drag the groups are told not to do a full redraw; they get
                // true only when no drag is running.
                pair.Value.RedrawEventGroups(!m_isTimebandDragging);
            }

            //re-draw the selected event
            m_selectedEvtLyr.RedrawSelectedEvent();
        }

        //returns the number of segment events.
        private int GetEventCount()
        {
            int count = 0;
            foreach (KeyValuePair<EVT.EventPriority, TimelinePriorityGroup> pair in m_priorityGroupList)
            {
                count += pair.Value.GetEventCount();
            }
            return count;
        }

        /// <summary>
        /// returns if live box is visible
        /// </summary>
        public Boolean IsLiveBoxVisible()
        {
            Boolean ret = false;

            if (GetTimebandLiveWidth(m_timebandObj.StartTime) > 0)
            {
                ret = true;
            }

            return ret;
        }

        private void NotifyOnLiveEvent(EventItem evt)
        {
            // Events that arrive after shutdown has begun are dropped.
            if (evt != null && m_timelineMngr != null && !m_timelineMngr.IsShuttingDown)
            {               
                if (m_timelineMngr.ShouldAddEventsToTimeline(evt.Priority, evt.Type, evt.State, evt.EventDescription))
                {
                    //and add it to the timeline
                    Collection<EventItem> eventList = new Collection<EventItem>();
                    eventList.Add(evt);
                    AddTimelineEvents(eventList);
                }
            }
        }


        /// <summary>
        /// Enables the backup mode for the timeline UI
        /// Performs something like the following tasks
        /// - move timeline to latest position
        /// - wait for events
        /// </summary>
        public void EnableBackupMode(EVT.DateTimeRange range)
        {
            // Static flag, so every instance switches to backup mode.
            m_isConnectedToBackup = true;

            //stop the timer so the timeband is not redrawn automatically
            m_timer.Stop();

            //use the end of the range unless it is in the future or not set
            if (range.End <= DateTime.UtcNow && range.End != new DateTime())
            {
                MaximumBackupDateTime = range.End;
            }
            else
            {
                MaximumBackupDateTime = DateTime.UtcNow;
            }

            //move the timeline to the latest position
            ReturnToLive();
        }


        /// <summary>
        /// disables the backup mode for the timeline for the case
        /// in disconnection
        /// </summary>
        public void DisableBackupMode()
        {
            //set as false
            m_isConnectedToBackup = false;

            //move the timeline to the latest position
            ReturnToLive();
        }

        private bool CheckIfDisplayableEvent(EventItem item)
        {
            if (item.Type == EVT.EventType.Video)
            {
                return false;
            }

            // Temporary Point Event
            if (item.Type == EVT.EventType.PointEvent)
            {
                char c = '&';
                // The id is the text after the last '&'. With no '&', LastIndexOf returns -1 and
                // the whole string is used. Only id 1 is shown; anything unparsable is hidden.
                string statingId = item.EventSpecificData.Remove(0, item.EventSpecificData.LastIndexOf(c) + 1);
                int id = 0;
                if (Int32.TryParse(statingId, out id))
                {
                    if (id != 1)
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

        private void OnPreviewKeyDown(Object sender, KeyEventArgs e)
        {
            // Space goes to the main window once per press; key auto-repeat is ignored.
            if (e.IsRepeat == false)
            {
                if (e.Key == Key.Space)
                    ViewerUIUtilities.GetCurMainWindow().KeyDownHandler(sender, e);
            }
        }
    

        #region Property of class for TimelineUI

        public DrawTimelineEventAreaDelegate DrawTimelineEventAreaHandler
        {
            // A new delegate is returned on each get; unlike AddEventToGridHandler, it is not
            // cached.
            get { return new DrawTimelineEventAreaDelegate(DrawTimelineEventArea); }
        }

        public AddEventToGridDelegate AddEventToGridHandler
        {
            get { return m_addEventToGridDelegate; }
        }

        public MovePlayheadToNearestEventDeletegate MovePlayheadToNearestEventHandler
        {
            get { return new MovePlayheadToNearestEventDeletegate(MovePlayheadToNearestEvent); }
        }

        public ViewerSettingsUpdateDelegate UpdateByViewerSetings
        {
            get { return new ViewerSettingsUpdateDelegate(UpdateBaseOnViewerSettings); }
        }

        public RefreshStatusBarHandler RefreshStatusBarCallback
        {
            get { return RefreshStatusBar; }
        }

        public TimelineCalculator TimelineCalc
        {
            get { return m_timelineCalculator; }
        }

        public EventItem SelectedEventItem
        {
            get { return m_selectedEvent; }
        }

        public DateTime ZoomOutStart
        {
            get { return m_zoomOutStart; }
        }

        public DateTime ZoomOutEnd
        {
            get { return m_zoomOutEnd; }
        }

        public bool IsTimelineUILoaded
        {
            get { return m_isTimelineUILoaded; }
        }

        public bool IsIgnoreResponse
        {
            get { return m_ignoreResponse; }
        }
       
        public int TimelineSliderPosition
        {
            get { return m_timelineSliderPositionValue; }
           
        }


        #endregion
    }
   
}
