/*
 * Keeps the live event log in a single WPF grid and feeds it from the event and configuration
 * managers. OnReceivePastHourData and OnReceiveLiveData are called back off the UI thread. They
 * build EventItem objects under m_eventsLockObject and hand batches to AddToCollection through the
 * Dispatcher, which inserts them into m_events in ascending timestamp order, subject to the
 * per-type caps in UpdateEventTypeCount. m_events is shown through a CollectionViewSource whose
 * filter, OnSrcEventsFilter, applies the viewer settings first and then the column filters chosen
 * from the header menus; RefreshView runs that filter twice per refresh. Live events are buffered
 * in m_liveEventCollection until GetLastHourEvents has requested history, and the past-hour reply
 * adds the history and then the buffer. Configuration callbacks rename, retag or remove events,
 * and two timers drive bold-text flashing and repeated alarm sounds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Xml;
using System.ComponentModel;

using CMN = ViewerComm.CMN;
using EVT;
using VCM;
using AudioLib;
using SSC;
using VLM;

namespace Viewer
{
    /// <summary>
    /// Interaction logic for EventsGrid.xaml
    /// </summary>
    public sealed partial class EventsGrid : Grid, IDisposable
    {
        #region Public Typedefs

        public enum EventPriorityOperation
        {
            Equal,
            EqualOrLess,
            EqualOrGreater
        }

        public enum EventTypeOperation
        {
            Is,
            IsNot
        }

        #endregion Public Typedefs

        #region Public Methods

        // Get the Singleton instance
        public static EventsGrid GetInstance()
        {
            // Lazy creation without a lock. The first caller constructs the grid, whose
            // constructor registers every callback, and then immediately asks for live events.
            // Until this assignment completes, m_eventsGrid is null, and both receive callbacks
            // skip dispatching while it is null.
            if (m_eventsGrid == null)
            {
                m_eventsGrid = new EventsGrid();
                // Runs after construction, so m_liveClientId has already been filled in by
                // RegisterLiveClient and can be passed to the event manager requests.
                m_eventsGrid.RequestForLiveEvents();
            }

            return m_eventsGrid;
        }

        public static void AddAcknowledgeEventDelegate(MainWindow.SetAcknowledgeEventStateDelegate setAcknowledgeEventStateDelegate)
        {
            // The handler list is a static multicast delegate, so handlers are shared by the whole
            // class. SetMainWindowAcknowledgeEventState calls all of them at once with either an
            // unacknowledged item or null.
            m_setAcknowledgeEventStateDelegates += setAcknowledgeEventStateDelegate;
        }

        public static void RemoveAcknowledgeEventDelegate(MainWindow.SetAcknowledgeEventStateDelegate setAcknowledgeEventStateDelegate)
        {
            // Removing a handler that was never added leaves the delegate as it was. Removing the
            // last one sets it back to null, which SetMainWindowAcknowledgeEventState checks
            // before invoking.
            m_setAcknowledgeEventStateDelegates -= setAcknowledgeEventStateDelegate;
        }

        public static void AddNotifyOperatorDelegate(NotifyOperatorDelegate notifyOperatorDelegate)
        {
            // Handlers added here are invoked through Dispatcher.BeginInvoke from
            // OnReceiveLiveData, once for each live event that is displayable and not already in
            // m_events.
            m_notifyOperatorDelegates += notifyOperatorDelegate;
        }

        public static void RemoveNotifyOperatorDelegate(NotifyOperatorDelegate notifyOperatorDelegate)
        {
            m_notifyOperatorDelegates -= notifyOperatorDelegate;
        }

        public static void AddNotifyShowLiveEventDelegate(NotifyOperatorDelegate notifyShowLiveEvent)
        {
            // Handlers added here receive every live event built in OnReceiveLiveData. They are
            // posted before the displayable and duplicate checks, so they also see events the grid
            // itself never lists.
            m_notifyShowLiveEvent += notifyShowLiveEvent;
        }

        public static void RemoveNotifyShowLiveEventDelegate(NotifyOperatorDelegate notifyShowLiveEvent)
        {
            m_notifyShowLiveEvent -= notifyShowLiveEvent;
        }
        
        #endregion Public Methods

        #region Public Members

        public bool FocusFlag
        {
            // When false, FocusOnSelectedItem leaves keyboard focus where it is. The header and
            // item context menus clear it so opening a menu doesn't pull focus back to a row; item
            // clicks and window activation set it again.
            get { return m_focusFlag; }
            set { m_focusFlag = value; }
        }

        public bool IsShuttingDown
        {
            // Backed by a static volatile field because OnReceiveLiveData reads it on the event
            // manager's thread. Once it is true, incoming live batches are dropped at the top of
            // that callback.
            get { return m_isShuttingDown; }
            set { m_isShuttingDown = value; }
        }

        public CMN.ViewerTimer AckTimer
        {
            // A timer created in InitializeFunctionalComponents with the argument 500 whose
            // elapsed handler posts SetTextToFlash to the Dispatcher. No code in this class calls
            // Start on it, so it is exposed for the owner to start; CleanUp stops it and Dispose
            // disposes it.
            get { return m_ackTimer; }
        }

        public static System.Threading.ThreadPriority EventThreadPriority
        {
            // Static, and applied only to the history thread started by GetLastHourEvents; the
            // thread started by GetLastHourEventsDelayed keeps the default priority.
            get { return m_EventThreadPriority; }
            set { m_EventThreadPriority = value; }
        }

        #endregion Public Members

        #region Private Typedefs

        /// <summary>
        /// Signature used to post a batch of items to AddToCollection on the UI thread.
        /// </summary>
        private delegate void AddCollectionToObservableCollection(Collection<EventItem> items);
                
        /// <summary>
        /// Lets GroupUpdateCallback post ModifyCameraCallback to the UI thread, since that method
        /// rewrites items shown by the view.
        /// </summary>
        private delegate void ModifyCameraDelegate(string ssgId, string id);

        /// <summary>
        /// Wraps LiveEventsList.SetVisibility so ShowLiveEventsList can change the window's
        /// visibility through the Dispatcher.
        /// </summary>
        private delegate void SetVisibilityDelegate(Visibility visibility);

        /// <summary>
        /// Shared signature for the operator-notification and show-live-event handler lists, and
        /// for posting PlayAudioAlert to the UI thread.
        /// </summary>
        public delegate void NotifyOperatorDelegate(EventItem eventItem);

        /// <summary>
        /// Used by ShowVideoWindowOnEvent to post OpenVideoWindow to the UI thread.
        /// </summary>
        private delegate void OpenVideoWindowDelegate(EventItem item);

        public delegate void RefreshDelegate();

        #endregion Private Typedefs

        #region Private Methods

        /// <summary>
        /// The order matters: InitializeComponent creates the named XAML controls that
        /// InitializeFunctionalComponents binds and hooks, and InitializeColumnHeaders edits header
        /// labels that must already exist.
        /// </summary>
        private EventsGrid()
        {
            InitializeComponent();
            InitializeFunctionalComponents();
            InitializeColumnHeaders();
        }

        private void InitializeColumnHeaders()
        {
            // Each of the five header label texts gets one space character appended. The
            // constructor is the only caller, so this happens once per instance.
            this.controlLabelEvent.Text += ' ';
            this.controlLabelCamera.Text += ' ';
            this.controlLabelPriority.Text += ' ';
            this.controlLabelDateAndTime.Text += ' ';
            this.controlLabelTags.Text += ' ';
        }

        /// <summary>
        /// Sets up all state in dependency order. Collections are created first, because a settings
        /// update arriving through OnViewerSettingsUpdate calls RefreshView, which clears
        /// m_filterableEvents and m_acceptedEventsList. m_srcEventsList must exist before
        /// InitializeViewerSettings attaches its filter. The event manager callbacks are registered
        /// after the settings are loaded so incoming events are judged against them.
        /// </summary>
        private void InitializeFunctionalComponents()
        {
            m_isShuttingDown = false;
            m_focusFlag = true;
            // SetTextToFlash subtracts 0.5 from an item's FlashDuration on every tick, so a
            // FlashDuration of 3 lasts six ticks, alternating bold and normal.
            m_ackTimer = new CMN.ViewerTimer(500);
            m_ackTimer.SetElapsedEventHandler(this.OnTimerElapsedHandler);
            m_ackTimer.AutoReset = true;
            // Column indexes used throughout are 0 acknowledged, 1 event, 2 camera, 3 priority, 4
            // date and time, and 5 tags, matching the switch in Sort. The value 0 means no filter
            // menu has been opened yet.
            m_columnToSortOrFilter = 0;
            m_eventCriteria = string.Empty;
            m_cameraNameCriteria = string.Empty;
            m_priorityCriteria = string.Empty;
            m_dateTimeCriteria = string.Empty;
            // Every filter button opened at least once is collected here, so ResetSortAndFilter
            // can turn all of their images back to the filter-off arrow.
            m_ButtonsUsed = new Collection<Button>();
            m_tagsCollection = new List<string>();
            // The master list. AddEvent keeps it in ascending TimeStamp order, RemoveOldestEvent
            // relies on that by scanning from index 0, and the view only sorts and filters it for
            // display.
            m_events = new ObservableCollection<EventItem>();
            // Refilled on every RefreshView with items that passed the settings filter, and read
            // by GetFilterItems to build the filter menu choices.
            m_filterableEvents = new Collection<EventItem>();
            m_acceptedEventsList = new List<EventItem>();
            // Holds keys of the form camId&ssgId&LiveEvents or camId&ssgId&PastHourEvents for
            // cameras with a manual recording running; maintained by UpdateManRecCamList and read
            // by IsCamRecManual.
            m_camIdDoingManualRec = new Collection<string>();


            // While false, OnReceiveLiveData parks displayable live events in
            // m_liveEventCollection instead of dispatching them; GetLastHourEvents sets it once.
            m_isOpenedOnce = false;
            m_eventsLockObject = new object();

            m_srcEventsList = new CollectionViewSource();
            ObjectDataProvider odp = new ObjectDataProvider();
            // The ObjectDataProvider wraps m_events as the CollectionViewSource source, so the
            // view tracks inserts and removals in the ObservableCollection.
            odp.ObjectInstance = m_events;
            m_srcEventsList.Source = odp;

            Binding b = new Binding();
            // A Binding whose Source is a CollectionViewSource binds to that source's View, so the
            // ListView shows the sorted and filtered view rather than raw m_events.
            b.Source = m_srcEventsList;
            b.Mode = BindingMode.OneWay;

            this.controlListViewEventsList.SetBinding(ListView.ItemsSourceProperty, b);
            // Single selection lets the context menu, drag and acknowledge handlers treat
            // SelectedItem as the one event acted on.
            this.controlListViewEventsList.SelectionMode = SelectionMode.Single;

            // Stream keys are the ssgId and a server or stream id concatenated with no separator,
            // for example "G1" + "S2" gives "G1S2".
            m_liveStreamList = new Collection<string>();

            m_settings = new Dictionary<CMN.keyWords, string>();
            m_settingsProvider = CMN.CMN_ViewerSettingsDataProvider.GetInstance();

            Collection<CMN.keyWords> dataRequiredList = new Collection<CMN.keyWords>();
            // Copies the fixed array of settings groups into the collection form RegisterClient
            // expects; OnViewerSettingsUpdate later receives changes to these groups.
            for (int i = 0; i < m_settingsInterests.Length; ++i)
            {
                dataRequiredList.Add(m_settingsInterests[i]);
            }

            m_settingsProvider.RegisterClient(dataRequiredList, OnViewerSettingsUpdate);

            // Loads the current values of the same groups into m_settings and attaches
            // OnSrcEventsFilter, so this must follow the creation of m_srcEventsList above.
            InitializeViewerSettings();

            m_eventMngr = EVT_EventMngr.GetInstance();

            // The client ids come back through ref, and every later request and the deregistration
            // in CleanUp identify this grid by them.
            m_eventMngr.RegisterPastClient(OnReceivePastHourData, ref m_pastClientId);                
            m_eventMngr.RegisterLiveClient(OnReceiveLiveData, ref m_liveClientId);
                        
            // Camera-server removal, group changes and tag renames from the configuration manager
            // all rewrite or remove events already in m_events.
            VCM_ConfigMngr.GetInstance().RegisterForCamServer(this.CameraServerUpdateCallback);
            VCM_ConfigMngr.GetInstance().RegisterClient(this.GroupUpdateCallback);
            VCM_ConfigMngr.GetInstance().RegisterForUpdateTagName(this.UpdateEventTags);

            // The default order is chronological descending. ResetSortAndFilter restores the same
            // order, and the two fields set below record it so the menus show the Descending
            // bullet on the date and time column.
            SortChronological(ListSortDirection.Descending);

            // During construction m_eventsGrid is still null and both receive callbacks only
            // dispatch when it is set, so the list is normally still empty at this point.
            if (this.controlListViewEventsList.Items.Count > 0)
            {
                this.controlListViewEventsList.SelectedIndex = 0;
            }

            // Maps a column index to the filter text last chosen for it, stored in menu form with
            // underscores doubled, so SetBullets can mark the matching menu entry.
            m_FilterBulletList = new Dictionary<int, string>();
            m_sortedColumnIndex = 4; //Specifies the Date and Time column
            // 0 means ascending and 1 means descending. These are also the positions of the
            // Ascending and Descending items in the header context menu, which SetBullets uses as
            // indexes.
            m_sortedColumnValue = 1; //Specifies the descending value

            // One resource instance each is reused as the icon for whichever menu item should
            // carry the sort bullet or the filter bullet.
            m_SortBulletIcon = (Ellipse)Application.Current.FindResource("bullet");
            m_FilterBulletIcon = (Ellipse)Application.Current.FindResource("bullet2");

            foreach (GridViewColumn column in this.controlGridView001.Columns)
            {
                GridViewColumnHeader header = column.Header as GridViewColumnHeader;
                if (header != null)
                {
                    // Storing the column in the header's Tag lets OnPreviewMouseDoubleClick reach
                    // the GridViewColumn it has to resize.
                    header.Tag = column; //Saves the current column object into the header
                    header.PreviewMouseDoubleClick += new MouseButtonEventHandler(OnPreviewMouseDoubleClick);
                }
            }

            // Each time row containers are regenerated, for example after a refresh, focus is
            // moved back to the selected row's container.
            this.controlListViewEventsList.ItemContainerGenerator.StatusChanged += new EventHandler(OnItemContainersGeneratorStatusChanged);
            VCM_ConfigMngr.GetInstance().RegisterForStorageServerStatus(this.OnSSListUpdate);

            // Events whose alarm countdown is still running. PlayAudioAlert adds to it, the
            // one-second timer handler counts down and removes entries, and StopAudioAlert removes
            // acknowledged ones.
            m_audioAlertEvents = new Collection<EventItem>();
        }
                
        public void PlayAudioAlert(EventItem eventItem)
        {
            // Contains uses EventItem's own equality, so an event already counting down is not
            // added twice and its countdown is not restarted.
            if (!m_audioAlertEvents.Contains(eventItem))
            {
                // A new timer is started only when the list was empty; otherwise the running timer
                // picks up the new item on its next tick.
                bool shouldStartTimer = m_audioAlertEvents.Count == 0;
                m_audioAlertEvents.Add(eventItem);

                if (shouldStartTimer)
                {
                    // Stops the previous timer before replacing it, so a timer left running after
                    // StopAudioAlert emptied the list cannot tick alongside the new one.
                    if (m_alertTimer != null)
                    {
                        m_alertTimer.Stop();
                    }

                    m_alertTimer = new System.Windows.Threading.DispatcherTimer();
                    m_alertTimer.Interval = new TimeSpan(0, 0, 0, 1, 0);
                    m_alertTimer.Tick += new EventHandler(OnAudioTimerElapsedHandler);
                    m_alertTimer.Start();  
                }     
            }
        }

        /// <summary>
        /// Runs on the UI thread once per second. Each tick stops the timer, takes one unit off
        /// every counting item, removes items that reach zero, plays a single sound if any item was
        /// still counting, and restarts only in that case. With durations 2 and 1: tick one sounds
        /// and removes the second, tick two sounds and removes the first, tick three finds nothing
        /// and leaves the timer stopped.
        /// </summary>
        public void OnAudioTimerElapsedHandler(object sender, EventArgs e)
        {
            System.Windows.Threading.DispatcherTimer timer = sender as System.Windows.Threading.DispatcherTimer;
            timer.Stop();
            bool shouldSoundAlert = false;

            for (int idx = 0; idx < m_audioAlertEvents.Count; idx++)
            {
                EventItem eventItem = m_audioAlertEvents[idx];
                if (eventItem.AudioAlertDuration > 0.0)
                {
                    shouldSoundAlert = true;
                    eventItem.AudioAlertDuration -= 1;
                    // The cast truncates, so a duration of 1.5 becomes 0.5 and stays; on the next
                    // tick it becomes -0.5, which truncates to 0 and is removed.
                    if ((int)eventItem.AudioAlertDuration == 0)
                    {
                        m_audioAlertEvents.Remove(eventItem);
                        // Steps back so the item that shifted into this index after Remove is not
                        // skipped.
                        idx--;
                    }
                }             
            }

            if (shouldSoundAlert)
            {
                AlertToEventDelegate alertToEventDelegate = new AlertToEventDelegate(AlertToEvent);
                // The sound is posted rather than played inline, so the tick handler finishes and
                // the timer restarts first.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, alertToEventDelegate);
                timer.Start();
            }
        }

        private delegate void AlertToEventDelegate();
        /// <summary>
        /// Plays the AlarmAlert system sound through AudioLib's SystemSounds.
        /// </summary>
        private void AlertToEvent() 
        {                  
            SystemSounds.PlaySystemSound(SystemSounds.SystemSound.AlarmAlert);
        }

        /// <summary>
        /// Once removed, the item is no longer counted; if nothing else is counting, the next tick
        /// plays no sound and leaves the timer stopped. AcknowledgeLiveEvent calls this for the
        /// event it acknowledges.
        /// </summary>
        public void StopAudioAlert(EventItem eventItem)
        {
            if (m_audioAlertEvents.Contains(eventItem))
            {
                m_audioAlertEvents.Remove(eventItem);
            }
        }

        /// <summary>
        /// First asks for live events from every camera of each connected ssgId, then subscribes to
        /// each group's system event streams. Each stream key is recorded in m_liveStreamList,
        /// where LiveStreamListAdd ignores duplicates.
        /// </summary>
        public void RequestForLiveEvents()
        {
            this.GetLiveEventsForCurrentlyConnectedCameras();
            Collection<string> ssgIds = SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds();
            Collection<string> ssIdList = new Collection<string>();
            string streamId = string.Empty;

            for (int idx = 0; idx < ssgIds.Count; ++idx)
            {
                // The same collection is reused for each group, and GetLiveSystemEventsPerClient
                // fills it, so it must be emptied first or ids from earlier groups would be
                // re-keyed under this one.
                ssIdList.Clear();

                m_eventMngr.GetLiveSystemEventsPerClient(m_liveClientId, ssgIds[idx], ssIdList);
                for (int jdx = 0; jdx < ssIdList.Count; jdx++)
                {
                    streamId = ssgIds[idx] + ssIdList[jdx];
                    LiveStreamListAdd(streamId);
                }
            }
        }

        /// <summary>
        /// A double click on a column's resize gripper reaches this handler with a Border or a
        /// Rectangle from the Thumb template as its original source. In either case the column
        /// collapses to zero width; double clicks elsewhere on the header do nothing here.
        /// </summary>
        private void OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            GridViewColumnHeader header = sender as GridViewColumnHeader;
            GridViewColumn column = header.Tag as GridViewColumn;

            Border border = e.OriginalSource as Border;

            if (border != null)
            {
                System.Windows.Controls.Primitives.Thumb thumb = border.TemplatedParent as System.Windows.Controls.Primitives.Thumb;

                if (thumb != null)
                {
                    column.Width = 0.0;
                }
            }

            System.Windows.Shapes.Rectangle rectangle = e.OriginalSource as System.Windows.Shapes.Rectangle;

            if (rectangle != null)
            {
                System.Windows.Controls.Primitives.Thumb thumb = rectangle.TemplatedParent as System.Windows.Controls.Primitives.Thumb;

                if (thumb != null)
                {
                    column.Width = 0.0;
                }
            }
        }

        /// <summary>
        /// Runs on a background thread. With no buffered live events it requests the hour ending
        /// now. Otherwise it requests the hour ending 1 ms before the first buffered event, so the
        /// history does not overlap what the buffer will add. Example: first buffered event at
        /// 10:00:00.000 UTC gives a request from 09:00:00.000 to 09:59:59.999.
        /// m_pastHourRequestTime keeps the window end for OnReceivePastHourData's range check.
        /// </summary>
        private void GetPastHourEvents()
        {
            try
            {
                // Recorded before the request goes out, so a reply arriving on another thread
                // already sees the new window end.
                m_pastHourRequestTime = System.DateTime.UtcNow;

                if (m_liveEventCollection.Count == 0)
                {
                    EVT_EventMngr.GetInstance().GetEventsWithinDates(
                                                                    m_pastHourRequestTime.AddHours(-1),
                                                                    m_pastHourRequestTime,
                                                                    m_pastClientId,
                                                                    null,
                                                                    null);
                }
                else
                {
                    m_pastHourRequestTime = m_liveEventCollection[0].UtcTimeStamp.AddMilliseconds(-1);
                    EVT_EventMngr.GetInstance().GetEventsWithinDates(
                                                                    m_liveEventCollection[0].UtcTimeStamp.AddHours(-1),
                                                                    m_liveEventCollection[0].UtcTimeStamp.AddMilliseconds(-1),
                                                                    m_pastClientId,
                                                                    null,
                                                                    null);                  
                }
            }
            catch (System.NullReferenceException)
            {
                // This exception is raised when the queue has been disposed. Ignore, no event in queue.
            }
            catch (Exception ex)
            {
                // Any other failure is logged at fatal level with the stack trace and the history
                // request is simply not made.
                VLM_LogMngr.GetInstance().LogEx(VLM_LogLevel.VLM_LOG_LEVEL_FATAL_ERROR, __MODULE_NAME__, "GetPastHourEvents Failed " + ex.Message + " " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Dispatches on the configuration update type. ADD_SSG requests the group's live camera
        /// events and system streams. CameraConfig refreshes camera name and tags on the UI thread.
        /// DISCONNECT drops the group's events and stream keys, and ServerName re-renders the
        /// affected storage server descriptions. DeleteCamera drops the events and stream key whose
        /// SsId equals id. Other types are ignored.
        /// </summary>
        private void GroupUpdateCallback(string ssgId, string id, VCM_UpdateType type)
        {
            EventItem item = null;

            if(type == VCM_UpdateType.ADD_SSG)
            {
                // string.Equals(id, null) is true only for a null id, so an empty id passes this
                // check while an empty ssgId does not.
                if (!string.IsNullOrEmpty(ssgId) && !string.Equals(id, null))
                {                                       
                    Collection<string> strList = new Collection<string>();
                    // Camera events are re-requested when the event manager's IsErrorTypeNone flag
                    // is set or it has no streams for this server; the flag is then cleared so the
                    // next add does not repeat the request for that reason.
                    if (m_eventMngr.IsErrorTypeNone || !m_eventMngr.ContainsStreamsForServer(ssgId,id))
                    {                        
                        m_eventMngr.GetLiveEventsAllCamerasSingleSSG(m_liveClientId, ssgId);
                        m_eventMngr.IsErrorTypeNone = false;
                    }
                    // System streams are subscribed on every add, and LiveStreamListAdd skips keys
                    // already recorded.
                    m_eventMngr.GetLiveSystemEventsPerClient(m_liveClientId, ssgId, strList);
                    string streamId = "";
                    for (int i = 0; i < strList.Count; i++)
                    {
                        streamId = ssgId + strList[i];
                        LiveStreamListAdd(streamId);
                    }
                }
            }
            else if (type == VCM_UpdateType.CameraConfig) 
            {
                ModifyCameraDelegate modifyCamDelegate = new ModifyCameraDelegate(ModifyCameraCallback);
                // Posted to the UI thread because ModifyCameraCallback rewrites items the view
                // displays and then refreshes it.
                Dispatcher.BeginInvoke(modifyCamDelegate, new object[] { ssgId, id });                                           
            }
            else if (type == VCM_UpdateType.DISCONNECT)
            {
                // Need to lock and synchronize thread access here
                lock (m_eventsLockObject)
                {
                    // Under the lock because the receive callbacks insert into and read m_events
                    // from other threads; the counters are decremented item by item inside
                    // RemoveFromCollection.
                    RemoveFromCollection(ssgId);
                }

                // Stream keys start with the ssgId, so a prefix match removes every key for this
                // group.
                RemoveSsgFromStreamList(ssgId);
            }            
            else if(type == VCM_UpdateType.ServerName)
            {
                string description = string.Empty;
                EventType eventType = EventType.EVT_ET_UNKNOWN;
                int resultIdx = -1;

                for (int idx = 0; idx < m_events.Count; ++idx)
                {
                    if (GetEventItem(idx, ref item))
                    {
                        // The text after the last " : " separator in these descriptions is what
                        // gets replaced. Example: "Low disk : Old name" is cut to "Low disk" and
                        // handed back to FormatEventDescriptionForDlgDisplay with the ssgId.
                        resultIdx = item.EventDescription.LastIndexOf(EvtDescSsgNameSeparator);
                        eventType = item.Type;

                        if (item.SsgId == ssgId && resultIdx != -1)
                        {
                            // Only these six storage-server related types carry the
                            // separator-suffixed text rewritten here; events of other types keep
                            // their descriptions.
                            if (eventType == EventType.StorageServerStartingStopping ||
                                eventType == EventType.StorageServerError ||
                                eventType == EventType.RecordingSuspendedDiskLimit ||
                                eventType == EventType.LowDiskWarning ||
                                eventType == EventType.RecordingResumedDiskLimit ||
                                eventType == EventType.DeletionDueToLowDiskSpace)
                            {
                                description = item.EventDescription.Remove(resultIdx);
                                item.EventDescription = ViewerUIUtilities.FormatEventDescriptionForDlgDisplay(description, eventType, ssgId);
                            }
                        }
                    }
                }

                this.RefreshView();
            }
            else if (type == VCM_UpdateType.DeleteCamera)
            {
                // Need to lock and synchronize thread access here
                lock (m_eventsLockObject)
                {
                    // Here id is compared against SsId, not CamId, so this removes the events that
                    // share the deleted id's server or stream identity.
                    RemoveSsEventsFromCollection(ssgId, id);
                }
                string streamId = ssgId + id;
                // The same ssgId + id concatenation that built the key when the stream was
                // subscribed.
                LiveStreamListRemove(streamId);
            }
        
        }

        /// <summary>
        /// Runs on the UI thread. Every event of the camera gets the camera's current name and
        /// tags. If the active tag or camera-name filter now matches no event, that filter is
        /// cleared so the list doesn't go blank, and then the view is refreshed.
        /// </summary>
        private void ModifyCameraCallback(string ssgId, string id)
        {
            string strCameraName = VCM_ConfigMngr.GetInstance().GetCameraName(ssgId, id);
            Collection<string> tagsCollection = VCM_ConfigMngr.GetInstance().GetCameraTags(ssgId, id);

            foreach (EventItem e in m_events)
            {
                if (string.Equals(e.SsgId, ssgId) && string.Equals(e.CamId, id))
                {
                    e.CameraName = strCameraName;                    
                    e.SetTagCollections(tagsCollection);
                }
            }

            CheckTagsIfShowAllEvents();

            CheckCamNameIfShowAllEvents();

            this.RefreshView();
        }

        /// <summary>
        /// A renamed tag is replaced in place on events of that ssgId. IndexOf finds the first
        /// exact occurrence, so only that one entry per event is renamed. An empty new name or a
        /// null ssgId leaves everything unchanged.
        /// </summary>
        private void UpdateEventTags(string oldKeywordName, string newKeywordName, string ssgId)
        {
            if (ssgId != null && !string.IsNullOrEmpty(newKeywordName))
            {
                int tagIndex;

                foreach (EventItem e in m_events)
                {
                    if (string.Equals(e.SsgId, ssgId))
                    {
                        tagIndex = e.Tags.IndexOf(oldKeywordName);
                        if (tagIndex != -1)
                        {
                            e.Tags[tagIndex] = newKeywordName;
                        }
                    }
                }

                CheckTagsIfShowAllEvents();

                this.RefreshView();
            }
        }

        /// <summary>
        /// Removes every stream key starting with the ssgId; the index steps back after each
        /// RemoveAt so the next key is not skipped.
        /// </summary>
        private void RemoveSsgFromStreamList(string ssgId)
        {
            for (int i = 0; i < m_liveStreamList.Count; i++)
            {
                if (m_liveStreamList[i].StartsWith(ssgId))
                {
                    m_liveStreamList.RemoveAt(i);
                    --i;
                }
            }
        }

        /// <summary>
        /// Returns true only when the key was not yet present, so the list never holds a key twice.
        /// </summary>
        private bool LiveStreamListAdd(string liveStreamId)
        {
            bool result = false;

            if (!m_liveStreamList.Contains(liveStreamId))
            {
                m_liveStreamList.Add(liveStreamId);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Returns true only when the key was present and has been removed.
        /// </summary>
        private bool LiveStreamListRemove(string liveStreamId)
        {
            bool result = false;

            if (m_liveStreamList.Contains(liveStreamId))
            {
                m_liveStreamList.Remove(liveStreamId);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// On Connected, a background thread waits for the group's configuration node and then
        /// requests the past hour, and the server's system events are subscribed once per key. On
        /// SSC_SST_DOWN only the key is dropped, so a later Connected subscribes again. Other
        /// statuses change nothing.
        /// </summary>
        private void OnSSListUpdate(string ssgId, string ssId, SSC_StorageServerStatusType ssgStatus)
        {
            string key = ssgId + ssId;
            if (ssgStatus == SSC_StorageServerStatusType.Connected)
            {
                // Started on its own background thread because GetLastHourEventsDelayed keeps
                // checking until the configuration node appears, which must not hold up the
                // caller.
                Thread loadThread = new Thread(new ParameterizedThreadStart(this.GetLastHourEventsDelayed));
                loadThread.IsBackground = true;
                loadThread.Start(ssgId);
                if (!m_liveStreamList.Contains(key))
                {
                    m_eventMngr.GetLiveSystemEventsPerSS(ssgId, ssId, m_liveClientId);
                    LiveStreamListAdd(key);
                }               
            }
            else if(ssgStatus == SSC_StorageServerStatusType.SSC_SST_DOWN)
            {
                LiveStreamListRemove(key);
            }
        }

        /// <summary>
        /// One request covers all cameras of every currently connected ssgId.
        /// </summary>
        private void GetLiveEventsForCurrentlyConnectedCameras()
        {
            Collection<string> ssgIds = SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds();
            m_eventMngr.GetLiveEventsAllCameras(m_liveClientId, ssgIds);
        }

        /// <summary>
        /// Shows the enclosing LiveEventsList window for an important live event. All of these must
        /// hold: the show setting reads "true" in any case, the event's priority value is at most
        /// the first digit of the max priority setting, the window is hidden, and alerts are
        /// enabled. Example: a setting of "2" lets priority values 0 to 2 through.
        /// </summary>
        public void ShowLiveEventsList(EventItem eventItem)
        {
            if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_SHOW_TALKBACK_LOG))
            {
                if (String.Compare(m_settings[CMN.keyWords.KEY_WORDS_SHOW_TALKBACK_LOG], true.ToString(), true) == 0)
                {
                    if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_MAX_EVENT_PRIORITY))
                    {
                        // Only the first character is parsed, so "3" and "35" both give 3, and a
                        // non-digit first character makes Int32.Parse throw FormatException.
                        string maxPriority = m_settings[CMN.keyWords.KEY_WORDS_MAX_EVENT_PRIORITY][0].ToString();
                        int maxPriorityValue = Int32.Parse(maxPriority);

                        if ((int)eventItem.Priority <= maxPriorityValue)
                        {
                            // Assumes this grid sits inside a Grid whose parent is the
                            // LiveEventsList window; the visibility change itself is posted to the
                            // Dispatcher.
                            LiveEventsList liveEventsList = (((Parent as Grid).Parent) as LiveEventsList);
                            if (liveEventsList.Visibility != Visibility.Visible)
                            {
                                if (String.Compare(m_settings[CMN.keyWords.KEY_WORDS_ENABLE_EVENT_ALERT], true.ToString(), true) == 0)
                                {
                                    SetVisibilityDelegate visibilityDelegate = new SetVisibilityDelegate(liveEventsList.SetVisibility);
                                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, visibilityDelegate, Visibility.Visible);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns off all five column filters and resets the image of every filter button opened so
        /// far. It also forgets the filter bullets and selected tags, and returns to the default
        /// chronological descending order with matching sort-bullet state. The old criteria strings
        /// stay in their fields but are ignored while their flags are off, and OnFilter overwrites
        /// them.
        /// </summary>
        public void ResetSortAndFilter()
        {
            m_isEventNameFilterEnabled = false;
            m_isCameraNameFilterEnabled = false;
            m_isPriorityFilterEnabled = false;
            m_isDateTimeFilterEnabled = false;
            m_isTagsFilterEnabled = false;

            if (m_ButtonsUsed != null)
            {
                for (int idx = 0; idx < m_ButtonsUsed.Count; ++idx)
                {
                    SetFilterButtonImage(m_ButtonsUsed[idx], false);
                }
            }

            m_FilterBulletList.Clear();
            m_tagsCollection.Clear();
            m_sortedColumnIndex = 4; //Specifies the Date and Time column
            m_sortedColumnValue = 1; //Specifies the descending value
            SortChronological(ListSortDirection.Descending);
        }

        /// <summary>
        /// The result rests on whether any entry of m_events matches through EventItem.CompareTo: a
        /// match returns false, and no match, including an empty list, returns true.
        /// </summary>
        public bool IsAcknowledged(EventItem item)
        {
            EventItem currEventItem = null;
            for (int idx = 0; idx < m_events.Count; idx++)
            {
                if (GetEventItem(idx, ref currEventItem))
                {
                    // See if the current event compares to any of the events
                    // in the historical event list. If it does, check the
                    // acknowledgment state of the event item from the list,
                    // return accordingly.

                    if (item.CompareTo(currEventItem))
                    {
                        return false;
                    }
                }
            }

            // Event was not found in the list, return true
            return true;
        }

        /// <summary>
        /// Walks each settings group node's children and adds each element whose name
        /// EnumKeyWordsEquivalent maps to a keyWords value, with its InnerText as the value. Names
        /// without an equivalent are skipped. Dictionary.Add throws ArgumentException if the same
        /// key appears in two groups.
        /// </summary>
        private void InitializeViewerSettings()
        {
            XmlNode iter;

            #region Retrieve Viewer Settings

            // Load the initial settings, and register to receive settings updates
            CMN.keyWords parentKey = CMN.keyWords.KEY_WORDS_NUL;
            CMN.keyWords childKey = CMN.keyWords.KEY_WORDS_NUL;
            for (int idx = 0; idx < m_settingsInterests.Length; ++idx)
            {
                parentKey = m_settingsInterests[idx];
                iter = m_settingsProvider.GetGroupSetting(parentKey);

                if (iter != null)
                {
                    if (iter.HasChildNodes)
                    {
                        // The do-while needs at least one child, which HasChildNodes guarantees.
                        iter = iter.FirstChild;

                        // Load each setting into the list
                        do
                        {
                            if (m_settingsProvider.EnumKeyWordsEquivalent(iter.Name, ref childKey))
                            {
                                m_settings.Add(childKey, iter.InnerText);
                            }

                            iter = iter.NextSibling;
                        } while (iter != null);
                    }
                }
            }


            #endregion Retrieve Viewer Settings

            // Attached only after the settings are loaded, so the first refresh below filters
            // against real values.
            m_srcEventsList.Filter += this.OnSrcEventsFilter;

            this.RefreshView();
        }

        /// <summary>
        /// Marks the first entry of m_events matching the item, ignoring acknowledgement state, as
        /// acknowledged and not bold, and refreshes the view. It then tells the main window
        /// handlers, which now receive null because the entry is acknowledged, and stops the
        /// entry's alarm countdown. A null item or no match changes nothing.
        /// </summary>
        public void AcknowledgeLiveEvent(EventItem item)
        {
            if(item != null)
            {
                EventItem currEventItem = null;
                for (int idx = 0; idx < m_events.Count; ++idx)
                {
                    if (GetEventItem(idx, ref currEventItem))
                    {
                        // See if the current event compares to any of the events
                        // in the historical event list. If it does, check the
                        // acknowledgment state of the event item from the list,
                        // return accordingly.
                        if (item.CompareToWithoutAcknowledgement(currEventItem))
                        {
                            // The entry in m_events is changed, not the argument, because the
                            // argument may be a different instance that only compares equal.
                            currEventItem.IsAcknowledged = true;
                            currEventItem.IsBoldText = false;
                                
                            this.RefreshView();

                            SetMainWindowAcknowledgeEventState(currEventItem);
                            StopAudioAlert(currEventItem);

                            break;
                        }
                    }
                }
            }
            
        }
   
        /// <summary>
        /// Only CAM_SERVER_REMOVED with non-empty ids is handled. Each listed camera's events are
        /// removed along with their type counts, and tag or camera-name filters left matching
        /// nothing are cleared. Everything, including the refresh, runs under the events lock.
        /// </summary>
        private void CameraServerUpdateCallback(string ssgId, 
                                                string csId, 
                                                Collection<string> camIdList, 
                                                VCM_UpdateType type)
        {
            // For camera removal only
            if (!string.IsNullOrEmpty(ssgId) && 
                !string.IsNullOrEmpty(csId) && 
                type == VCM_UpdateType.CAM_SERVER_REMOVED)
            {
                // Need to lock and synchronize thread access here
                lock (m_eventsLockObject)
                {
                    for (int i = 0; i < camIdList.Count; i++)
                    {
                        RemoveFromCollection(ssgId, camIdList[i]);
                    }

                    CheckTagsIfShowAllEvents();

                    CheckCamNameIfShowAllEvents();

                    this.RefreshView();
                }
            }            
        }

        /// <summary>
        /// Opens a video window for the event through the Dispatcher when all of these hold: the
        /// open-video setting reads "true", the type passes CheckIfDisplayEvent, and the priority
        /// value is at most the first digit of the open-video-on-event setting. Example: a setting
        /// of "1" opens windows for priority values 0 and 1 only.
        /// </summary>
        private void ShowVideoWindowOnEvent(EventItem item)
        {
            if (item != null)
            {
                if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_OPEN_VIDEO_PRIORITY))
                {
                    if (String.Compare(m_settings[CMN.keyWords.KEY_WORDS_OPEN_VIDEO_PRIORITY], true.ToString(), true) == 0)
                    {
                        if (CheckIfDisplayEvent(item))
                        {
                            if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_OPEN_VIDEO_ON_EVENT))
                            {
                                try
                                {
                                    string maxPriority = m_settings[CMN.keyWords.KEY_WORDS_OPEN_VIDEO_ON_EVENT][0].ToString();
                                    int maxPriorityValue = Int32.Parse(maxPriority);

                                    if ((int)item.Priority <= maxPriorityValue)
                                    {
                                        OpenVideoWindowDelegate videoWindowPriorityDelegate = new OpenVideoWindowDelegate(OpenVideoWindow);
                                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, videoWindowPriorityDelegate, item);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }

                    }
                }
            }
        }

        private void OpenVideoWindow(EventItem item)
        {
            ViewerUIUtilities.GetCurMainWindow().LytUIMngr.OpenVideoWindow(item);
        }


        /// <summary>
        /// True only for Sensor, Motion, plugin and operation events; other types never open a
        /// video window automatically.
        /// </summary>
        private bool CheckIfDisplayEvent(EventItem item)
        {
            if (item.Type.Equals(EventType.Sensor) ||
                item.Type.Equals(EventType.Motion) ||
                item.Type.Equals(EventType.EVT_ET_PLUGIN) ||
                item.Type.Equals(EventType.EVT_ET_OPERATION)
                )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Upserts each changed setting by removing any old value before Add, since Add throws on
        /// an existing key. Keys absent from the update keep their values, and the refresh re-runs
        /// the filters against the new values.
        /// </summary>
        private void OnViewerSettingsUpdate(Dictionary<CMN.keyWords, string> settings)
        {
            foreach (KeyValuePair<CMN.keyWords, string> entry in settings)
            {
                if (m_settings.ContainsKey(entry.Key))
                {
                    m_settings.Remove(entry.Key);
                }

                m_settings.Add(entry.Key, entry.Value);
            }

            this.RefreshView();
        }

        //Triggered when a column header is clicked, then sorts the list by that column.
        private void OnHeaderClick(object sender, RoutedEventArgs args)
        {
            GridViewColumnHeader header = args.OriginalSource as GridViewColumnHeader;
            if (header != null)
            {
                ListSortDirection direction;
                if (header != m_lastSelectedHeader)
                {
                    direction = ListSortDirection.Ascending;
                }
                else if (m_sortDirection == ListSortDirection.Ascending)
                {
                    direction = ListSortDirection.Descending;
                }
                else
                {
                    direction = ListSortDirection.Ascending;
                }

                GridViewHeaderRowPresenter gridHeader = header.Parent as GridViewHeaderRowPresenter;

                if (gridHeader != null)
                {
                    int columnIndex = gridHeader.Columns.IndexOf(header.Column);

                    m_sortedColumnIndex = columnIndex;                    
                    m_sortedColumnValue = (int)direction;                    

                    Sort(columnIndex, direction);
                }

                // Kept so the next click on this header toggles. OnToggleSortClick also updates
                // it, so a sort chosen from a menu toggles correctly on the following header
                // click.
                m_lastSelectedHeader = header;
                m_sortDirection = direction;
            }
        }

        /// <summary>
        /// Maps a column index to the property name CustomColumnSort orders by. An index outside 0
        /// to 5 returns before sorting and leaves the current order in place.
        /// </summary>
        private void Sort(int index, ListSortDirection direction)
        {
            VLM_LogMngr.GetInstance().DebugWriteLine("Sort " + index.ToString());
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
                    header = "CameraName";
                    break;

                case 3:
                    header = "EventPriorityRank";
                    break;

                case 4:
                    header = "TimeStamp";
                    break;

                case 5:
                    header = "Tag";
                    break;

                default:
                    header = string.Empty;
                    return;
            }

            SortItems(direction, header);
        }

        //Sort using CustomColumnSort
        private void SortItems(ListSortDirection direction, string header)
        {
            // The cast throws InvalidCastException if the returned view is not a
            // ListCollectionView; CustomSort then replaces whatever comparer was in use.
            ListCollectionView dataView = (ListCollectionView)CollectionViewSource.GetDefaultView(m_srcEventsList.View);

            if (dataView != null)
            {
                dataView.CustomSort = new CustomColumnSort(header, direction);
            }

            // Re-runs the two-pass filter so the cap and the filter menu data reflect the new
            // order.
            RefreshView();
        }

        /// <summary>
        /// Like SortItems with the chronological comparer, but without the extra RefreshView.
        /// </summary>
        private void SortChronological(ListSortDirection direction)
        {
            ListCollectionView dataView = (ListCollectionView)CollectionViewSource.GetDefaultView(m_srcEventsList.View);

            if (dataView != null)
            {
                dataView.CustomSort = new CustomEventSort(direction);
            }
        }

        private void OnLoadedCamButton(object sender, RoutedEventArgs args)
        {
            if (sender != null && sender is Button)
            {
                // Remembered so SetCameraButtonFilterImage and CheckCamNameIfShowAllEvents can
                // change this button's image even when another filter button is the current one.
                m_CamButton = (Button)sender;
            }
        }

        private void OnLoadedTagButton(object sender, RoutedEventArgs args)
        {
            if (sender != null && sender is Button)
            {
                // Remembered because the tags popup is anchored to this button and
                // CheckTagsIfShowAllEvents resets its image.
                m_TagButton = (Button)sender;
            }
        }

        /// <summary>
        /// Maps the clicked filter button to its column index by name and records it as the current
        /// button. The tags column opens the checkbox popup, which allows several tags at once; the
        /// other columns open the single-choice context menu. A button with any other name is
        /// treated as the tags button.
        /// </summary>
        private void OnShowFilter(object sender, RoutedEventArgs args)
        {   
            if (sender != null)
            {                
                m_focusFlag = true;
                if (sender is Button)
                {
                    Button btn = (Button)sender;
                    m_CurrentlyUsedButton = btn;

                    // If the button is not part of the used buttons, add it
                    if (!m_ButtonsUsed.Contains(btn))
                    {
                        m_ButtonsUsed.Add(btn);
                    }                                                          

                    if (btn.Name.CompareTo("controlButtonEventName") == 0)
                    {
                        m_columnToSortOrFilter = 1;
                    }
                    else if (btn.Name.CompareTo("controlButtonCamera") == 0)
                    {
                        m_columnToSortOrFilter = 2;
                    }
                    else if (btn.Name.CompareTo("controlButtonPriority") == 0)
                    {
                        m_columnToSortOrFilter = 3;
                    }
                    else if (btn.Name.CompareTo("controlButtonDateTime") == 0)
                    {
                        m_columnToSortOrFilter = 4;
                    }
                    else //Tag
                    {
                        m_columnToSortOrFilter = 5;
                        // The popup is anchored to the stored tags button, not to the sender.
                        this.ShowTagsFilter(this.m_TagButton);
                        return;
                    }             
                    
                    this.ShowToggleButtonContextMenu((Button)sender);
                }
            }
        }

        /// <summary>
        /// The popup is created once and reused. Its callbacks and sort icons are reset each time,
        /// and the sort bullet is shown when the tags column is the sorted one. It is right-aligned
        /// under the button: with a button 20 wide and a popup 150 wide the offset is -130, lining
        /// up their right edges. Then its checkbox rows are built from the current events.
        /// </summary>
        private void ShowTagsFilter(Button btn)
        {
            if (m_tagMenu == null)
            {
                m_tagMenu = new KeywordsFilterPopupMenu(false);
            }

            m_tagMenu.controlMenuItemSortDescending.Icon = null;
            m_tagMenu.controlMenuItemSortAscending.Icon = null;
            m_tagMenu.SetSortAscendingCallback(this.OnToggleSortClick);
            m_tagMenu.SetSortDescendingCallback(this.OnToggleSortClick);
            m_tagMenu.SetOkClickCallback(this.OnFilterTagsOkClick);

                            
            // The menu index of the sort bullet is kept in m_sortedColumnValue, where 0 is
            // ascending and 1 is descending.
            if (m_columnToSortOrFilter == m_sortedColumnIndex)
            {
                if (m_sortedColumnValue == 0) //Specifies the ascending value
                {
                    m_tagMenu.controlMenuItemSortAscending.Icon = m_SortBulletIcon;
                }
                else if (m_sortedColumnValue == 1) //Specifies the descending value
                {
                    m_tagMenu.controlMenuItemSortDescending.Icon = m_SortBulletIcon;
                }  
            }
            

            m_tagMenu.PlacementTarget = btn;
            m_tagMenu.IsOpen = true;
            m_tagMenu.HorizontalOffset = btn.Width - m_tagMenu.Child.DesiredSize.Width;
            m_tagMenu.MinWidth = m_tagMenu.Child.DesiredSize.Width;

            List<string> strItemList = new List<string>();
            this.GetFilterItems(strItemList);
            this.CreateFilterPopupMenu(m_tagMenu, strItemList);
            m_tagMenu.controlScrollViewer001.ScrollToLeftEnd();
            m_tagMenu.controlScrollViewer001.ScrollToTop();           
        }

        /// <summary>
        /// Builds the header menu in a fixed layout. Position 0 is Ascending, 1 is Descending, 2 is
        /// a separator and 3 is All, followed by one item per filter value; SetBullets depends on
        /// these positions. Focus tracking is turned off while it is open. Every item routes to
        /// OnToggleSortClick, which tells them apart by their Header text.
        /// </summary>
        private void ShowToggleButtonContextMenu(Button btn)
        {            
            m_focusFlag = false;
            ContextMenu ctxMenu = new ContextMenu();
            ctxMenu.Template = Application.Current.FindResource("ContextMenuTemplate") as ControlTemplate;

            //SortCriteria + Separator Menu Items
            MenuItem menuItemAscending = new MenuItem();
            menuItemAscending.Header = (string)Application.Current.FindResource("MenuItemAscending");
            menuItemAscending.Click += new RoutedEventHandler(OnToggleSortClick);

            MenuItem menuItemDescending = new MenuItem();
            menuItemDescending.Header = (string)Application.Current.FindResource("MenuItemDescending");
            menuItemDescending.Click += new RoutedEventHandler(OnToggleSortClick);

            Separator separatorItem = new Separator();
            separatorItem.Template = Application.Current.FindResource("SeparatorTemplate") as ControlTemplate;

            MenuItem menuItemAll = new MenuItem();
            menuItemAll.Header = (string)Application.Current.FindResource("MenuItemAll");
            menuItemAll.Click += new RoutedEventHandler(OnToggleSortClick);

            List<object> list = new List<object>();
            list.Add(menuItemAscending);
            list.Add(menuItemDescending);
            list.Add(separatorItem);
            list.Add(menuItemAll);

            List<string> strItemList = new List<string>();
            this.GetFilterItems(strItemList);
            this.AddFilterItems(list, strItemList);
           

            ctxMenu.ItemsSource = list;
            // Bullets are set after ItemsSource is assigned, because SetBullets reads the entries
            // through ctxMenu.Items.
            SetBullets(ctxMenu);
            

            // The menu is attached to the button and opened directly below it rather than waiting
            // for a right click.
            btn.ContextMenu = ctxMenu;            
            btn.ContextMenu.PlacementTarget = btn;            
            btn.ContextMenu.HasDropShadow = false;
            btn.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            btn.ContextMenu.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            btn.ContextMenu.IsOpen = true;
            btn.ContextMenu.HorizontalOffset = btn.Width - btn.ContextMenu.ActualWidth;
            
        }

        /// <summary>
        /// When this menu's column is the sorted one, the sort bullet goes on item 0 or 1 according
        /// to m_sortedColumnValue. The filter bullet marks either the camera criterion (when loaded
        /// from camera properties) or the value previously chosen for this column. Otherwise it
        /// goes on All at index 3, so every column shows which filter is in force.
        /// </summary>
        private void SetBullets(ContextMenu ctxMenu)
        {
            MenuItem currentMenuItem;
            //Set bullet for sorting column
            if (m_columnToSortOrFilter == m_sortedColumnIndex)
            {
                if (m_sortedColumnValue != -1)
                {
                    currentMenuItem = ctxMenu.Items[m_sortedColumnValue] as MenuItem;
                    if (currentMenuItem != null)
                    {
                        currentMenuItem.Icon = m_SortBulletIcon;
                    }
                }
            }

             // Set bullet for camera-specified filter
            if (m_isLoadedFromCamProperties)
            {
                string strCriteria = m_cameraNameCriteria;

                for (int idx = 0; idx < ctxMenu.Items.Count; ++idx)
                {
                    currentMenuItem = ctxMenu.Items[idx] as MenuItem;

                    if (currentMenuItem != null)
                    {
                        if (currentMenuItem.Header.ToString() == strCriteria)
                        {
                            currentMenuItem.Icon = m_FilterBulletIcon;
                            break;
                        }
                    }
                }

                //Set Camera Filter Bullet
                m_isLoadedFromCamProperties = false;
                m_columnToSortOrFilter = 2; //Specify the column
                if (m_FilterBulletList.ContainsKey(m_columnToSortOrFilter))
                {
                    m_FilterBulletList.Remove(m_columnToSortOrFilter);
                }
                m_FilterBulletList.Add(m_columnToSortOrFilter, m_cameraNameCriteria);
            }
            else
            {
                //Set bullet for previously selected filter
                if (m_FilterBulletList.ContainsKey(m_columnToSortOrFilter))
                {
                    // Values in the map are stored exactly as the menu headers were, with
                    // underscores doubled, so a direct string comparison finds the item.
                    string headerName = m_FilterBulletList[m_columnToSortOrFilter];
                    for (int idx = 0; idx < ctxMenu.Items.Count; ++idx)
                    {
                        MenuItem currMenuItem = ctxMenu.Items[idx] as MenuItem;

                        if (currMenuItem != null)
                        {
                            if (currMenuItem.Header.ToString() == headerName)
                            {
                                currMenuItem.Icon = m_FilterBulletIcon;
                                break;
                            }
                        }
                    }
                }
                else//Set bullet for 'All' filter
                {
                    MenuItem currMenuItem = ctxMenu.Items[3] as MenuItem;
                    if (currMenuItem != null)
                    {
                        currMenuItem.Icon = m_FilterBulletIcon; //Allows to always display filter for each column
                    }
                }
            }            
        }
        
        /// <summary>
        /// Adds one checkbox row per value. A row is checked when its text is among the currently
        /// selected tags, which also unchecks All. If nothing was checked, All is checked so the
        /// popup shows no tag filter in force.
        /// </summary>
        private void CreateFilterPopupMenu(KeywordsFilterPopupMenu popupFilterMenu, List<string> strItemList)
        {
            if (strItemList != null)
            {
                bool hasNext = false;
                FilterItemControl ctlEventItem;
                foreach (string strName in strItemList)
                {
                    ctlEventItem = new FilterItemControl();
                    ctlEventItem.controlTextBlockItem.Text = strName;
                   
                    ctlEventItem.SetCheckItemCallback(popupFilterMenu.CheckItemDelegateProperty);
                    ctlEventItem.SetUnCheckItemCallback(popupFilterMenu.UnCheckItemDelegateProperty);

                    foreach (string key in m_tagsCollection)
                    {
                        if(key == ctlEventItem.controlTextBlockItem.Text)
                        {
                            hasNext = true;
                            ctlEventItem.controlCheckBoxItem.IsChecked = true;
                            popupFilterMenu.controlLocalFilterItemControlAll.controlCheckBoxItem.IsChecked = false;
                            break;
                        }
                    }

                    popupFilterMenu.controlStackPanelFilterKeywords.Children.Add(ctlEventItem);
                }

                if (!hasNext)
                {
                    popupFilterMenu.controlLocalFilterItemControlAll.controlCheckBoxItem.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Fills the value list for the current column's filter menu, under the events lock because
        /// m_filterableEvents is rebuilt during refreshes. Event and camera values come from the
        /// events that passed the settings filter in the last RefreshView, and tag values also come
        /// from those events. The priority and date-time lists are fixed. Any other column leaves
        /// the list empty.
        /// </summary>
        private void GetFilterItems(List<string> strItemList)
        {
            string newItem;
            lock (m_eventsLockObject)
            {
                if (m_columnToSortOrFilter == 1) //Event Columns
                {
                    newItem = string.Empty;
                    bool isUnacknowledgedOrValueAdded = false;
                    for (int idx = 0; idx < m_filterableEvents.Count; ++idx)
                    {
                        EventItem item = m_filterableEvents[idx];

                        // An event type hidden by the live-log settings contributes no menu value,
                        // though its unacknowledged state still counts toward the Unacknowledged
                        // entry below.
                        bool isEventOptionEnabled = ViewerUIUtilities.ShouldDisplayEventInLiveEventsLog(m_settings, item.Priority, item.Type, item.State, item.EventDescription);
                        newItem = ViewerUIUtilities.GetEventFilterDescription(item.Type, item.State, item.EventSpecificData);
                        // Values equal to the "none" description resource are left out, and
                        // Contains keeps each value once.
                        if (String.Compare(newItem, Application.Current.FindResource("EventTypeDescriptionNone").ToString()) != 0 && !strItemList.Contains(newItem))
                        {
                            if (isEventOptionEnabled)
                            {
                                strItemList.Add(newItem);
                            }
                        }

                        if (!isUnacknowledgedOrValueAdded && !item.IsAcknowledged)
                        {
                            isUnacknowledgedOrValueAdded = true;
                        }
                    }

                    if (isUnacknowledgedOrValueAdded)
                    {
                        // A single Unacknowledged entry is added if any event is unacknowledged,
                        // and the sort below places it among the type names.
                        strItemList.Add((string)Application.Current.FindResource("EventTypeFilterUnacknowledged"));
                    }

                    if (strItemList.Count > 1)
                    {
                        strItemList.Sort();
                    }
                }
                else if (m_columnToSortOrFilter == 3) // Priority Column
                {
                    // Listed from highest to lowest; PriorityFilter maps these same labels back to
                    // EventPriority values.
                    strItemList.Add((string)Application.Current.FindResource("EventsPriorityLabelVeryHigh"));
                    strItemList.Add((string)Application.Current.FindResource("EventsPriorityLabelHigh"));
                    strItemList.Add((string)Application.Current.FindResource("EventsPriorityLabelMedium"));
                    strItemList.Add((string)Application.Current.FindResource("EventsPriorityLabelLow"));
                    strItemList.Add((string)Application.Current.FindResource("EventsPriorityLabelVeryLow"));
                }
                else if (m_columnToSortOrFilter == 4) // Date and Time column
                {
                    // DateTimeFilter measures each of these windows from the local time of the
                    // refresh.
                    strItemList.Add((string)Application.Current.FindResource("EventsDateTimeLabelLast5Minutes"));
                    strItemList.Add((string)Application.Current.FindResource("EventsDateTimeLabelLast10Minutes"));
                    strItemList.Add((string)Application.Current.FindResource("EventsDateTimeLabelLast30Minutes"));
                    strItemList.Add((string)Application.Current.FindResource("EventsDateTimeLabelLastHour"));
                    strItemList.Add((string)Application.Current.FindResource("EventsDateTimeLabelToday"));
                }
                else
                {
                    newItem = string.Empty;

                    if (m_columnToSortOrFilter == 2) // Camera
                    {
                        for (int idx = 0; idx < m_filterableEvents.Count; ++idx)
                        {
                            newItem = m_filterableEvents[idx].CameraName;

                            if (!strItemList.Contains(newItem))
                            {
                                strItemList.Add(newItem);
                            }
                        }
                    }
                    else if (m_columnToSortOrFilter == 5) // Tags column
                    {
                        Collection<string> tags = new Collection<string>();

                        for (int idx = 0; idx < m_filterableEvents.Count; ++idx)
                        {
                            // The tags of the events are read directly; only the strings added to
                            // the menu are trimmed here.
                            tags = m_filterableEvents[idx].Tags;

                            foreach (string s in tags)
                            {
                                if (s.StartsWith(" "))
                                {
                                    // TrimStart(null) removes all leading white-space characters,
                                    // so " Door" and "Door" become the same menu value.
                                    newItem = s.TrimStart(null);
                                }
                                else
                                {
                                    newItem = s;
                                }

                                if (!strItemList.Contains(newItem))
                                {
                                    strItemList.Add(newItem);
                                }
                            }
                        }
                    }
                    else
                    {
                        return;
                    }

                    strItemList.Sort();
                }
            }
        }

        /// <summary>
        /// Doubles each underscore because a MenuItem header treats a single underscore as an
        /// access-key marker; "Cam_1" becomes "Cam__1" and displays as "Cam_1". OnFilter undoes the
        /// doubling for camera names.
        /// </summary>
        private void AddFilterItems(List<object> list, List<string> newList)
        {
            int count = newList.Count;
            
            for (int i = 0; i < count; i++)
            {
                MenuItem menuItem = new MenuItem();
                menuItem.Header = newList[i].Replace("_","__");
                menuItem.Click += new RoutedEventHandler(OnToggleSortClick);
                list.Add(menuItem);
            }
        }
        
        /// <summary>
        /// Only narrows: an item already rejected by an earlier filter stays rejected, and a
        /// non-EventItem is rejected.
        /// </summary>
        private void EventNameFilter(object sender, FilterEventArgs args)
        {
            if (args.Accepted)
            {
                EventItem item = args.Item as EventItem;

                if (item != null)
                {
                    args.Accepted = CheckIfIncludedInTypeFilter(item.Type, item.State, item.EventSpecificData, item.IsAcknowledged);
                }
                else
                {
                    args.Accepted = false;
                }
            }
        }

        /// <summary>
        /// Returns false only for operation events whose second '&amp;'-separated field is not
        /// REC_NOW; every other event type returns true. Example: "x&amp;REC_NOW&amp;1" splits into
        /// three fields with REC_NOW second, giving true. The &amp;&amp; means the [1] index is
        /// read only for operation events.
        /// </summary>
        private bool IsOperEvtManualRec(EventInfo info)
        {
            char operationSpecificSeparator = '&';
            string[] operationEventSpecificData;
            operationEventSpecificData = info.EventSpecificData.Split(operationSpecificSeparator);
            if (info.Type == EventType.EVT_ET_OPERATION && "REC_NOW" != operationEventSpecificData[1].ToString())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Hides file-deleted events and recorded spans' Video events. An operation event is shown only when its last
        /// '&amp;'-separated field parses to 1. Example: "x&amp;REC_NOW&amp;1" is shown,
        /// "x&amp;REC_NOW&amp;0" is not, and a non-numeric tail is hidden.
        /// </summary>
        private bool CheckIfDisplayableEvent(EventInfo info)
        {
            // A Video event goes to the timeline's strip only (as TimelineUI.CheckIfDisplayableEvent).
            if (info.Type == EventType.EVT_ET_CC_FILE_DELETED || info.Type == EventType.Video)
            {
                return false;
            }

            if (info.Type == EventType.EVT_ET_OPERATION)
            {
                char operationSpecificSeparator = '&';
                // Keeps the text after the last '&'. With no '&', LastIndexOf gives -1, nothing is
                // removed, and the whole string is parsed.
                string operationLastIdentifier = info.EventSpecificData.Remove(0, info.EventSpecificData.LastIndexOf(operationSpecificSeparator) + 1);
                int state = 0;
                if (Int32.TryParse(operationLastIdentifier, out state))
                {
                    if (state != 1)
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
        /// Decides whether an event matches the event-column criterion. Unacknowledged accepts only
        /// unacknowledged events. Stateless types match on type alone, and plugins match when the
        /// criterion text contains the event's filter description. The suspended-disk-limit
        /// criterion also accepts resumed events and camera-files-deleted also accepts
        /// list-cleaned. Remaining types need both type and state to match, for example Recording
        /// with state 1 for record started.
        /// </summary>
        private bool CheckIfIncludedInTypeFilter(EventType evtType, int evtState, string evtSpecificData, bool evtIsAcknowledged)
        {
            string eventType = string.Empty;

            if (this.CheckIfViewerHandledFilterEvent(ref eventType)) // Acknowledgement criteria
            {
                //Check if filter event is EventTypeFilterUnacknowledged
                if (!string.IsNullOrEmpty(eventType) && eventType.CompareTo((string)Application.Current.FindResource("EventTypeFilterUnacknowledged")) == 0)
                {
                    if (!evtIsAcknowledged)
                    {
                        return true;
                    }
                }
            }
            else
            {
                EventType typeFilterCriteria = EventType.EVT_ET_UNKNOWN;
                int stateFilterCriteria = -1;
                // Starts from EVT_ET_UNKNOWN and -1, so a criterion that maps to nothing matches
                // only events of that type with state -1.
                this.GetTypeAndStateOfFilterCriteria(ref typeFilterCriteria, ref stateFilterCriteria);

                //This is for types with no state
                if (typeFilterCriteria == EventType.Motion || typeFilterCriteria == EventType.Sensor ||
                    typeFilterCriteria == EventType.EVT_ET_OPERATION || typeFilterCriteria == EventType.RecordingRateReduced ||
                    typeFilterCriteria == EventType.CameraError || typeFilterCriteria == EventType.StorageServerStartingStopping || 
                    typeFilterCriteria == EventType.StorageServerError)                
                {
                    if (evtType == typeFilterCriteria)
                    {
                        return true;
                    }
                }
                else
                {
                    if (typeFilterCriteria == EventType.EVT_ET_PLUGIN)
                    {
                        string event1 = ViewerUIUtilities.GetEventFilterDescription(evtType, evtState, evtSpecificData);

                        if (m_eventCriteria.Contains(event1))
                        {
                            return true;
                        }
                    }
                    else if (typeFilterCriteria == EventType.RecordingSuspendedDiskLimit)
                    {
                        if ((evtType == EventType.RecordingResumedDiskLimit) || (evtType == typeFilterCriteria))
                        {
                            return true;
                        }
                    }
                    else if (typeFilterCriteria == EventType.CameraFilesDeleted)
                    {
                        if ((evtType == EventType.EventListCleaned) || (evtType == typeFilterCriteria))
                        {
                            return true;
                        }
                    }
                    else if (evtType == typeFilterCriteria && evtState == stateFilterCriteria)
                    {
                        return true;
                    }
                }
            }         

            return false;
        }

        /// <summary>
        /// Reads the setting straight from the provider rather than m_settings. Boolean.Parse
        /// accepts only "True" or "False", ignoring case and surrounding white space, and throws on
        /// anything else.
        /// </summary>
        private bool CheckIfPlayAudioAlert()
        {
            string playAudioAlert = CMN.CMN_ViewerSettingsDataProvider.GetInstance().GetIndividualSetting(CMN.keyWords.KEYWORD_ALARM_AUDIO);
            if (Boolean.Parse(playAudioAlert)) //If the alert audio setting is enabled
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only when the event criterion equals the Unacknowledged resource text; eventType is
        /// then set to that text, and otherwise to empty.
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
        /// Turns the event-column criterion text into an EventType, and into a state where one
        /// applies, by comparing against each filter resource in turn. stateCriteria is written
        /// only in some branches, so other branches keep the caller's -1.
        /// </summary>
        private void GetTypeAndStateOfFilterCriteria(ref EventType typeCriteria, ref int stateCriteria)
        {
            if (m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterMotion")) == 0)
            {
                typeCriteria = EventType.Motion;
            }
            else if(m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterSensor")) == 0)
            {
                typeCriteria = EventType.Sensor;
            }
            else if(m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterOperator")) == 0)
            {
                typeCriteria = EventType.EVT_ET_OPERATION;
            }
            else if(m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterRecordStarted")) == 0)
            {
                typeCriteria = EventType.Recording;
                stateCriteria = 1;
            }
            else if(m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterRecordStopped")) == 0)
            {
                typeCriteria = EventType.Recording;
                stateCriteria = 0;
            }
            else if(m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterRecordingRateReduced")) == 0)
            {
                typeCriteria = EventType.RecordingRateReduced;
            }
            else if(m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterLowDiskWarning")) == 0)
            {
                typeCriteria = EventType.LowDiskWarning;
                stateCriteria = -1;
            }
            else if(m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterLowDiskDelete")) == 0)
            {
                typeCriteria = EventType.DeletionDueToLowDiskSpace;
                stateCriteria = -1;
            }
            else if(m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterCameraFilesDeleted")) == 0)
            {
                typeCriteria = EventType.CameraFilesDeleted;
                stateCriteria = -1;
            }
            else if(m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterRecordingSuspendedDiskLimit")) == 0)
            {
                typeCriteria = EventType.RecordingSuspendedDiskLimit;
                stateCriteria = -1;
            }
            else if(m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterCameraError")) == 0)
            {
                typeCriteria = EventType.CameraError;
            }
            else if (m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterStorageServerStartingStopping")) == 0)
            {
                typeCriteria = EventType.StorageServerStartingStopping;
            }
            else if (m_eventCriteria.CompareTo((string)Application.Current.FindResource("EventTypeFilterStorageServerCommunicationError")) == 0)
            {
                typeCriteria = EventType.StorageServerError;
            }
            else
            {
                // A criterion matching no built-in label is treated as a plugin when
                // GetPluginCriteria's result is contained in any connected plugin's name. With no
                // match, the type stays as the caller set it.
                Collection<string> pluginList = ViewerUIUtilities.GetAllNonBuiltinSSPluginsInConnectedSsgs();
                string pluginCriteria = ViewerUIUtilities.GetPluginCriteria(m_eventCriteria);
                for (int idx = 0; idx < pluginList.Count; ++idx)
                {
                    if (pluginList[idx].Contains(pluginCriteria))
                    {
                        typeCriteria = EventType.EVT_ET_PLUGIN;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The whole camera name must equal the criterion under a culture-sensitive comparison;
        /// partial names do not match.
        /// </summary>
        private void CameraNameFilter(object sender, FilterEventArgs args)
        {
            if (args.Accepted)
            {
                EventItem item = args.Item as EventItem;

                if (item != null)
                {
                    if (m_cameraNameCriteria.CompareTo(item.CameraName) == 0)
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
        /// Maps the chosen label back to an EventPriority and keeps only items of exactly that
        /// priority. If the criterion matches no label, the Lowest default is used.
        /// </summary>
        private void PriorityFilter(object sender, FilterEventArgs args)
        {
            if (args.Accepted)
            {
                EventItem item = args.Item as EventItem;

                if (item != null)
                {
                    EventPriority criteria = EventPriority.Lowest;

                    if (m_priorityCriteria.CompareTo((string)Application.Current.FindResource("EventsPriorityLabelVeryHigh")) == 0)
                    {
                        criteria = EventPriority.Highest;
                    }
                    else if (m_priorityCriteria.CompareTo((string)Application.Current.FindResource("EventsPriorityLabelHigh")) == 0)
                    {
                        criteria = EventPriority.High;
                    }
                    else if (m_priorityCriteria.CompareTo((string)Application.Current.FindResource("EventsPriorityLabelMedium")) == 0)
                    {
                        criteria = EventPriority.Medium;
                    }
                    else if (m_priorityCriteria.CompareTo((string)Application.Current.FindResource("EventsPriorityLabelLow")) == 0)
                    {
                        criteria = EventPriority.Low;
                    }
                    else if (m_priorityCriteria.CompareTo((string)Application.Current.FindResource("EventsPriorityLabelVeryLow")) == 0)
                    {
                        criteria = EventPriority.Lowest;
                    }

                    if(criteria == item.Priority)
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
        /// Keeps items whose local TimeStamp falls inside the chosen window, measured from
        /// DateTime.Now when the filter runs. Example: at 10:07 "last 10 minutes" keeps items from
        /// 09:57 onward. Items are re-checked only on the next refresh, and an unrecognised
        /// criterion rejects every item.
        /// </summary>
        private void DateTimeFilter(object sender, FilterEventArgs args)
        {
            if (args.Accepted)
            {
                EventItem item = args.Item as EventItem;

                if (item != null)
                {
                    DateTime itemTimeStamp = item.TimeStamp;
                    DateTime currentDateTime = System.DateTime.Now;

                    if (m_dateTimeCriteria.CompareTo((string)Application.Current.FindResource("MenuItemAll")) == 0)
                    {
                        args.Accepted = true;
                    }
                    else if (m_dateTimeCriteria.CompareTo((string)Application.Current.FindResource("EventsDateTimeLabelLast5Minutes")) == 0)
                    {
                        if (currentDateTime.AddMinutes(-5) <= itemTimeStamp) //Specifies the last 5 minutes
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
                        if (currentDateTime.AddMinutes(-10) <= itemTimeStamp)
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
                        if (currentDateTime.AddMinutes(-30) <= itemTimeStamp)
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
                        if (currentDateTime.AddMinutes(-60) <= itemTimeStamp)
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
                        // Today compares calendar dates only, so an item at 00:01 counts as today
                        // and one at 23:59 yesterday does not.
                        if (currentDateTime.Date == itemTimeStamp.Date)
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
        /// Accepts an item when any of its tags exactly equals any selected tag. Tags after the
        /// first have their leading white space trimmed and written back into the item's Tags
        /// collection first. Example: tags ["Lobby", " Door"] with "Door" selected match on the
        /// second tag. Items without a match, or not EventItems, are rejected.
        /// </summary>
        private void TagsFilter(object sender, FilterEventArgs args)
        {
            if (args.Accepted)
            {
                EventItem item = args.Item as EventItem;

                if (item != null)
                {
                    for (int idx = 0; idx < item.Tags.Count; ++idx)
                    {
                        if (idx > 0) //This is for storage server subtypes
                        {
                            if (item.Tags[idx].StartsWith(" ")) //Remove leading spaces
                            {
                                item.Tags[idx] = item.Tags[idx].TrimStart(null);
                            }
                        }
                        for (int jdx = 0; jdx < m_tagsCollection.Count; ++jdx)
                        {
                            if (item.Tags[idx].CompareTo(m_tagsCollection[jdx]) == 0)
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

        //Called from the filter menu: filters the table on the selected column.
        private void OnFilter(string criteria)
        {
            if (m_columnToSortOrFilter == 1)
            {
                m_eventCriteria = criteria;
                m_isEventNameFilterEnabled = true;
            }
            else if (m_columnToSortOrFilter == 2)
            {
                m_cameraNameCriteria = criteria.Replace("__", "_"); //To restore the name
                m_isCameraNameFilterEnabled = true;
            }
            else if (m_columnToSortOrFilter == 3)
            {
                m_priorityCriteria = criteria;
                m_isPriorityFilterEnabled = true;
            }
            else if (m_columnToSortOrFilter == 4)
            {
                m_dateTimeCriteria = criteria;
                m_isDateTimeFilterEnabled = true;
            }

            SetFilterButtonImage(m_CurrentlyUsedButton, true);
        }

        //Called when 'All' filter is selected
        private void OnRemoveFilter()
        {
            if (m_columnToSortOrFilter == 1)
            {
                m_eventCriteria = string.Empty;
                m_isEventNameFilterEnabled = false;
            }
            else if (m_columnToSortOrFilter == 2)
            {
                m_cameraNameCriteria = string.Empty;
                m_isCameraNameFilterEnabled = false;
            }
            else if (m_columnToSortOrFilter == 3)
            {
                m_priorityCriteria = string.Empty;
                m_isPriorityFilterEnabled = false;
            }
            else if (m_columnToSortOrFilter == 4)
            {
                m_dateTimeCriteria = string.Empty;
                m_isDateTimeFilterEnabled = false;
            }

            SetFilterButtonImage(m_CurrentlyUsedButton, false);
        }

        // Triggered when menuItems are clicked (ExtractVideo, AckEvent, ViewEVent)
        private void OnContextMenuItemClick(object sender, RoutedEventArgs args)
        {
            m_focusFlag = true;
            // Focus tracking is restored first, since opening the item menu turned it off.
            this.FocusOnSelectedItem();

            if (sender is MenuItem)
            {
                MenuItem menuItem = (MenuItem) sender;

                if (menuItem.Name.CompareTo("mnuExtractVideo") == 0)
                {
                    ExtractVideo form = null;

                    EventItem item = controlListViewEventsList.SelectedItem as EventItem; 
                    if( item != null )
                    {
                        form = new ExtractVideo(item);
                    }

                    if (form != null)
                    {
                        form.Icon = Application.Current.MainWindow.Icon;
                        form.Owner = Application.Current.MainWindow;
                        form.SsgId = item.SsgId;
                        form.CamId = item.CamId;
                        form.ShowDialog();
                    }
                    else
                    {
                        ViewerUIUtilities.CanExtractVideo = true; //So that the extract button can be enabled
                        ViewerUIUtilities.UpdateExtractButtonState();    //Set the extract button to enabled                  
                    }
                }
                else
                    if (menuItem.Name.CompareTo("mnuAcknowledgeEvent") == 0)
                    {
                        EventItem item = controlListViewEventsList.SelectedItem as EventItem;
                        
                        if (item != null)
                        {
                            EventSearch.GetInstance().AcknowledgeSearchEvent(item);
                            AcknowledgeLiveEvent(item);
                        }
                    }
                    else if (menuItem.Name.CompareTo("mnuViewEvent") == 0)
                    {
                        EventItem item = controlListViewEventsList.SelectedItem as EventItem; 
                        if (item != null)
                        {
                            ViewerUIUtilities.GetCurMainWindow().LytUIMngr.PlaySingleEvent(item);
                        }
                    }                
            }

        }

        public void OnItemMouseClick(object sender, MouseButtonEventArgs args)
        {
            // The same path runs with null arguments from OnLiveEventsListWindowActivated, because
            // only SelectedItem is read.
            EventItem eventItem = controlListViewEventsList.SelectedItem as EventItem;
            if (eventItem != null)
            {
                SetMainWindowAcknowledgeEventState(eventItem);
            }
            else
            {
                SetMainWindowAcknowledgeEventState(null);
            }        
        }

        /// <summary>
        /// Handlers receive the item only when it is unacknowledged, and null for an acknowledged
        /// item or no selection, which they take as nothing to acknowledge. With no handlers
        /// registered nothing happens.
        /// </summary>
        public void SetMainWindowAcknowledgeEventState(EventItem item)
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

        public bool IsCamRecManual(string ssgId, string camId)
        {
            char operationSpecificSeparator = '&';

            // The key is camId&ssgId followed by &LiveEvents or &PastHourEvents. Example: camera
            // "7" on "G" gives "7&G&LiveEvents"; either variant means manual recording is on.
            if (m_camIdDoingManualRec.Contains(
                ((camId + operationSpecificSeparator + ssgId) + operationSpecificSeparator) + "LiveEvents") || 
                m_camIdDoingManualRec.Contains(((camId + operationSpecificSeparator + ssgId) + operationSpecificSeparator) + "PastHourEvents"))
            {
                return true;
            }          
            
            return false;
        }

        public void OnItemContainersGeneratorStatusChanged(object sender, EventArgs e)
        {
            this.FocusOnSelectedItem();
        }

        //Called by the mouse double click handler in the VideoWindowTitle caller.
        public void ItemMouseDoubleClickHandlerAccessor(object sender, System.Windows.Input.MouseEventArgs args)
        {
            OnItemMouseDoubleClick(sender, args);
        }

        /// <summary>
        /// Plays the selected event; nothing happens when no row is selected.
        /// </summary>
        private void OnItemMouseDoubleClick(object sender, System.Windows.Input.MouseEventArgs args)
        {
            EventItem item = controlListViewEventsList.SelectedItem as EventItem;

            if (item != null)
            {                
                ViewerUIUtilities.GetCurMainWindow().LytUIMngr.PlaySingleEvent(item);
            }
        }

        /// <summary>
        /// Builds a fresh three-item menu for the clicked row. Acknowledge is enabled only for
        /// unacknowledged events. View and Extract are disabled when the event has no video or the
        /// user lacks live-viewing permission on its camera, and Extract also needs extract-video
        /// permission. The main window is then told about this row's acknowledgement state.
        /// </summary>
        public void OnItemRightMouseClick(object sender, System.Windows.Input.MouseEventArgs args)
        {            
            ListViewItem lvItem = sender as ListViewItem;

            if (lvItem != null)
            {
                m_focusFlag = false;
                EventItem eventItem = lvItem.Content as EventItem;                

                if (eventItem != null)
                {
                    ContextMenu ctxMenu = new ContextMenu();

                    MenuItem menuItemAck = new MenuItem();
                    menuItemAck.Header = Application.Current.FindResource("menuHeaderAcknowledgeEvent").ToString();
                    menuItemAck.Name = "mnuAcknowledgeEvent";

                    if (!eventItem.IsAcknowledged)
                    {
                        menuItemAck.IsEnabled = true;
                    }
                    else
                    {
                        menuItemAck.IsEnabled = false;
                    }

                    menuItemAck.Click += new RoutedEventHandler(OnContextMenuItemClick);

                    MenuItem menuItemViewEvent = new MenuItem();
                    menuItemViewEvent.Header = Application.Current.FindResource("menuHeaderViewEvent").ToString();
                    menuItemViewEvent.Name = "mnuViewEvent";

                    menuItemViewEvent.Click += new RoutedEventHandler(OnContextMenuItemClick);

                    MenuItem menuItemExtractVideo = new MenuItem();
                    menuItemExtractVideo.Header = Application.Current.FindResource("menuHeaderExtractVideo").ToString();
                    menuItemExtractVideo.Name = "mnuExtractVideo";

                    menuItemExtractVideo.Click += new RoutedEventHandler(OnContextMenuItemClick);

                    // Check permission for extracting video, always do this if event has no available video                                                       
                    if (!eventItem.HasAvailableVideo() || !VCM_ConfigMngr.GetInstance().HasPermissionForCamera(eventItem.SsgId, eventItem.CamId, VCM_PermissionType.LiveViewing))
                    {
                        menuItemViewEvent.IsEnabled = false;
                        menuItemExtractVideo.IsEnabled = false;
                    }
                    else if (!VCM_ConfigMngr.GetInstance().HasPermissionForCamera(eventItem.SsgId, eventItem.CamId, VCM_PermissionType.ExtractVideo))
                    {
                        menuItemExtractVideo.IsEnabled = false;
                    }

                    List<object> list = new List<object>();
                    list.Add(menuItemAck);
                    list.Add(menuItemViewEvent);
                    list.Add(menuItemExtractVideo);

                    ctxMenu.ItemsSource = list;

                    lvItem.ContextMenu = ctxMenu;
                    lvItem.ContextMenu.IsOpen = true;                    

                    this.SetMainWindowAcknowledgeEventState(eventItem);
                }
            }
        }

        /// <summary>
        /// Does anything only once row containers exist. ContainerFromItem can return null when the
        /// selected row has no container, for example when it is scrolled out of a virtualized
        /// list, and then focus is left alone, as it is while m_focusFlag is false.
        /// </summary>
        public void FocusOnSelectedItem()
        {
            ItemContainerGenerator generator = this.controlListViewEventsList.ItemContainerGenerator;
            if (generator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                EventItem eventItem = this.controlListViewEventsList.SelectedItem as EventItem;

                if (eventItem != null)
                {
                    ListViewItem lvItem = generator.ContainerFromItem(eventItem) as ListViewItem;

                    if (lvItem != null && this.m_focusFlag)
                    {
                        lvItem.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// A public wrapper so the row's mouse-move wiring can reach the private handler.
        /// </summary>
        public void ItemMouseMoveHandlerAccessor(object sender, MouseEventArgs e)
        {
            OnItemMouseMove(sender, e);
        }

        //Called by mouse move handler of the ListView
        private void OnItemMouseMove(object sender, MouseEventArgs e)
        {
            ListViewItem lvItem = sender as ListViewItem;

            if (lvItem != null)
            {
                if (controlListViewEventsList.SelectedItems.Count != 0)
                {
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        EventItem eventItem = controlListViewEventsList.SelectedItem as EventItem;
                        if (eventItem != null)
                        {
                            ViewerUIUtilities.GetCurMainWindow().LytUIMngr.DragItemToVideoWindow(this, eventItem);                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the header control for the current column, so a sort chosen from a menu records
        /// the same header a header click would. Index 5 and any other value map to the last
        /// header.
        /// </summary>
        private GridViewColumnHeader GetHeader()
        {
            switch (m_columnToSortOrFilter)
            {
                case 1:
                    return controlHeaderedContentControl002;

                case 2:
                    return controlHeaderedContentControl003;

                case 3:
                    return controlHeaderedContentControl004;

                case 4:
                    return controlHeaderedContentControl005;

                default:
                    return controlHeaderedContentControl006;
            }
        }

        //To toggle between ascending and descending using ContextMenu
        private void OnToggleSortClick(object sender, RoutedEventArgs args)
        {
            if (sender != null)
            {
                if (sender is MenuItem)
                {
                    MenuItem menuItem = (MenuItem)sender;

                    if (menuItem.Header.Equals((string)Application.Current.FindResource("MenuItemAscending")))
                    {
                        Sort(m_columnToSortOrFilter, ListSortDirection.Ascending);
                        m_sortedColumnIndex = m_columnToSortOrFilter;
                        m_sortedColumnValue = 0; //Specifies the ascending value
                        m_sortDirection = ListSortDirection.Ascending;
                        m_lastSelectedHeader = GetHeader();
                    }
                    else if (menuItem.Header.Equals((string)Application.Current.FindResource("MenuItemDescending")))
                    {
                        Sort(m_columnToSortOrFilter, ListSortDirection.Descending);
                        m_sortedColumnIndex = m_columnToSortOrFilter;
                        m_sortedColumnValue = 1; //Specifies the descending value
                        m_sortDirection = ListSortDirection.Descending;
                        m_lastSelectedHeader = GetHeader();
                    }
                    else if (menuItem.Header.Equals((string)Application.Current.FindResource("MenuItemAll")))
                    {
                        this.OnRemoveFilter();                       

                        if (m_FilterBulletList.ContainsKey(m_columnToSortOrFilter))
                        {
                            m_FilterBulletList.Remove(m_columnToSortOrFilter);
                        }
                    }
                    else
                    {
                        string strCriteria = (string)menuItem.Header;
                        VLM_LogMngr.GetInstance().DebugWriteLine("call OnFilter");
                        this.OnFilter(strCriteria);

                        if (m_FilterBulletList.ContainsKey(m_columnToSortOrFilter))
                        {
                            m_FilterBulletList.Remove(m_columnToSortOrFilter);
                        }
                        m_FilterBulletList.Add(m_columnToSortOrFilter, strCriteria);
                    }
                }

                this.RefreshView();
            }
        }

        //Called when the TagsFilter popup's Ok button is clicked
        private void OnFilterTagsOkClick(object sender, RoutedEventArgs e)
        {
            // The popup passes the selected tags as the routed event's Source, and that list
            // instance replaces m_tagsCollection.
            m_tagsCollection = (List<string>)e.Source;

            if (m_tagsCollection.Count == 0)
            {
                // An empty selection means no tag filter, so the flag goes off and the button
                // shows the filter-off arrow.
                m_isTagsFilterEnabled = false;
                m_tagsCollection.Clear();

                SetFilterButtonImage(m_CurrentlyUsedButton, false);
            }
            else
            {
                m_isTagsFilterEnabled = true;

                SetFilterButtonImage(m_CurrentlyUsedButton, true);
            }

            this.RefreshView();
        }

        //Called only if the EventsGrid is loaded from the cameras properties control
        public void SetCameraButtonFilterImage()
        {
            //Check for added events
            EventItem currItem = null;
            // Only while the grid was opened from camera properties. The camera button shows the
            // filter-on arrow as soon as one event with the criterion camera name is present;
            // AddToCollection calls this after each batch.
            if (m_isLoadedFromCamProperties)
            {
                for (int idx = 0; idx < m_events.Count; ++idx)
                {
                    if (GetEventItem(idx, ref currItem))
                    {
                        if (m_cameraNameCriteria.Equals(currItem.CameraName))
                        {
                            SetFilterButtonImage(m_CamButton, true);
                            return;
                        }
                    }
                }
            }
        }

        //To change the button's image
        private void SetFilterButtonImage(Button btn, bool IsFilterOn)
        {
            // The button's Content must be an Image, otherwise the cast throws; only the Source is
            // swapped, taken from the shared on or off arrow resources.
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

        //Used for refereshing the view, given that the table needs to be filtered again
        public void RefreshView()
        {
            if (m_srcEventsList != null && m_srcEventsList.View != null)
            {
                // Both lists are rebuilt from scratch by the two passes, so they are emptied
                // before the first one.
                m_filterableEvents.Clear();
                m_acceptedEventsList.Clear();

                m_isCollecting = true;
                m_srcEventsList.View.Refresh();
                m_isCollecting = false;
                m_srcEventsList.View.Refresh();
            }
        }

        //Called right after camera group are modified to check if there is an event containing a tag same as the one deleted in camera group properties
        private void CheckTagsIfShowAllEvents()
        {
            if (m_tagsCollection.Count > 0)
            {
                //Get the number of events satisfying the conjunctive filters in the first loop then check if the tag filter is included
                int postFilterCtr = 0;
                int itemCount = m_events.Count;
                EventItem currItem = null;
                for (int idx = 0; idx < itemCount; ++idx)
                {
                    if (GetEventItem(idx, ref currItem))
                    {
                        Collection<string> tags = currItem.Tags;
                        foreach (string s in tags)
                        {
                            if (m_tagsCollection.Contains(s))
                            {
                                ++postFilterCtr;
                                break;
                            }
                        }

                        // One matching event is enough, so the scan stops at the first hit.
                        if (postFilterCtr > 0)
                        {
                            break;
                        }
                    }
                }

                if (itemCount > 0 && postFilterCtr == 0)
                {
                    m_isTagsFilterEnabled = false;
                    m_tagsCollection.Clear();
                    if (m_TagButton != null)
                    {
                        SetFilterButtonImage(m_TagButton, false);
                    }
                }
            }
        }

        //Called right after camera properties form are modified to check if there is an event with camera name same as the one deleted
        private void CheckCamNameIfShowAllEvents() 
        {
            if (!string.IsNullOrEmpty(m_cameraNameCriteria))
            {
                int postFilterCtr = 0;
                int itemCount = m_events.Count;
                EventItem currItem = null;
                for (int idx = 0; idx < itemCount; ++idx)
                {
                    if (GetEventItem(idx, ref currItem))
                    {
                        string s = currItem.CameraName;
                        if (m_cameraNameCriteria.Equals(s))
                        {
                            ++postFilterCtr;
                            break;
                        }
                    }                    
                }

                if (itemCount > 0 && postFilterCtr == 0)
                {
                    m_isCameraNameFilterEnabled = false;
                    m_cameraNameCriteria = string.Empty;
                    if (m_FilterBulletList.ContainsKey(2)) //Specifies the Camera column
                    {
                        m_FilterBulletList.Remove(2);
                    }
                    if (m_CamButton != null)
                    {
                        SetFilterButtonImage(m_CamButton, false);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the event manager's thread with one batch for one ssgId and camera. Under the
        /// lock it keeps events inside the requested hour and records manual recordings.
        /// Displayable events become acknowledged EventItems with formatted descriptions, and those
        /// already in m_events are skipped before the rest are sorted. The batch is then posted to
        /// AddToCollection, followed by any buffered live events.
        /// </summary>
        public void OnReceivePastHourData(string groupId, string cameraId, Collection<EventInfo> events)
        {
            Collection<EventItem> eventsToBeDisplayed = new Collection<EventItem>();
            AddCollectionToObservableCollection addCollectionToObservableCollectionDelegate = null;

            lock (m_eventsLockObject)
            {
                List<EventItem> filteredEvents = new List<EventItem>();
                addCollectionToObservableCollectionDelegate = new AddCollectionToObservableCollection(AddToCollection);

                if (events != null)
                {
                    string camName = string.Empty;
                    string formattedDescription = string.Empty;
                    string ssgName = string.Empty;
                    Collection<string> tagsCollection = new Collection<string>();
                    VCM_ConfigMngr configMngr = VCM_ConfigMngr.GetInstance();

                    if (!string.IsNullOrEmpty(groupId))
                    {
                        // Group name, camera name and tags are looked up once per batch, since
                        // every event in it shares groupId and cameraId.
                        ssgName = configMngr.GetSsgName(groupId);
                    }

                    if (!string.IsNullOrEmpty(cameraId))
                    {
                        camName = configMngr.GetCameraName(groupId, cameraId);
                        tagsCollection = configMngr.GetCameraTags(groupId, cameraId);
                    }

                    EventItem currEvent = null;
                    for (int idx = 0; idx < events.Count; ++idx)
                    {
                        EventInfo eventItem = events[idx];
                        // m_pastHourRequestTime keeps its default MinValue until GetPastHourEvents
                        // runs, and while it does, every event in a batch is dropped.
                        if (m_pastHourRequestTime != DateTime.MinValue)
                        {
                            // Narrow down the getpastHour to time range (since we are ignoring the millisecs, we need to
                            // remove them in comparison).
                            DateTime tempTimeStamp = events[idx].UtcTimeStamp;
                            DateTime requestTime = m_pastHourRequestTime;

                            // Both times drop their sub-second ticks before comparing. Example: a
                            // window end of 09:59:59.999 becomes 09:59:59, an event at
                            // 09:59:59.400 also becomes 09:59:59 and is kept, and one at
                            // 10:00:00.200 is dropped.
                            tempTimeStamp = tempTimeStamp.AddTicks(-(tempTimeStamp.Ticks % TimeSpan.TicksPerSecond));
                            requestTime = requestTime.AddTicks(-(requestTime.Ticks % TimeSpan.TicksPerSecond));

                            // Narrow down the getPastHour to avoid overlapping of events with live event.
                            if (tempTimeStamp >= requestTime.AddHours(-1) && tempTimeStamp <= requestTime)
                            {
                                if (IsOperEvtManualRec(eventItem))
                                {
                                    UpdateManRecCamList(eventItem, cameraId, groupId, "PastHourEvents");
                                }

                                if (CheckIfDisplayableEvent(events[idx]))
                                {
                                    if (string.IsNullOrEmpty(cameraId))
                                    {
                                        // System events without a camera id take their display
                                        // name from SetToSSName, which overwrites camName for the
                                        // rest of the batch.
                                        camName = ViewerUIUtilities.SetToSSName(eventItem, camName);
                                    }
                                    // History is marked acknowledged up front, so past events
                                    // never flash or call for acknowledgement.
                                    eventItem.IsAcknowledged = true;
                                    currEvent = new EventItem(groupId, cameraId, eventItem.SsId, camName, eventItem, tagsCollection, ssgName);

                                    formattedDescription = ViewerUIUtilities.FormatEventDescriptionForDlgDisplay(currEvent.EventDescription, currEvent.Type, groupId);
                                    currEvent.EventDescription = formattedDescription;

                                    if (!ViewerUIUtilities.CollectionContainsItem(m_events, currEvent))
                                    {
                                        filteredEvents.Add(currEvent);
                                    }
                                }
                            }
                        }
                    }

                    EventUIComparer comparer = new EventUIComparer();
                    filteredEvents.TrimExcess();
                    // Sorted with EventUIComparer before posting; AddEvent still places each item
                    // by timestamp.
                    filteredEvents.Sort(comparer);

                    for (int idx = 0; idx < filteredEvents.Count; ++idx)
                    {
                        eventsToBeDisplayed.Add(filteredEvents[idx]);
                    }
                }
            }

            if (null != events && null != m_eventsGrid)
            {
                // History is posted with BeginInvoke. The buffered live events below go through
                // Invoke at the same priority, so the Dispatcher runs the history first.
                m_eventsGrid.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, addCollectionToObservableCollectionDelegate, eventsToBeDisplayed);
            }

            if (m_liveEventCollection.Count > 0)
            {
                // Invoke blocks until AddToCollection has read the buffer, because the same
                // collection instance is passed and is cleared right after.
                m_eventsGrid.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, addCollectionToObservableCollectionDelegate, m_liveEventCollection);
                m_liveEventCollection.Clear();
            }
        }

        /// <summary>
        /// Runs on the event manager's thread. Batches are dropped during shutdown, for the camera
        /// being deleted, without events or group id, before the singleton exists, or for a group
        /// with no name. Each event gets manual-recording bookkeeping, audio and acknowledgement
        /// decisions, a formatted description and a show-live-event notification. Displayable new
        /// events are then buffered or queued, may open a video window and notify operators, and
        /// may reveal the log window.
        /// </summary>
        public void OnReceiveLiveData(string groupId, string cameraId, Collection<EventInfo> events)
        {
            if (m_isShuttingDown)
            {
                return;
            }

            // Ignore events coming from the cameras we are about to remove
            bool shouldDisplay = true;
            if (!string.IsNullOrEmpty(cameraId) && string.Equals(cameraId, VCM_ConfigMngr.GetInstance().getCamIdForDelete))
            {
                shouldDisplay = false;
            }

            if (null != events &&
                !string.IsNullOrEmpty(groupId) &&
                null != m_eventsGrid)
            {
                // An empty batch or one from the camera being deleted does nothing further.
                if (shouldDisplay && events.Count > 0)
                {
                    Collection<EventItem> liveEventsToBeDisplayed = new Collection<EventItem>();
                    string camName = string.Empty;
                    string ssgName = string.Empty;
                    string formattedDescription = string.Empty;

                    Collection<string> tagsCollection = new Collection<string>();
                    VCM_ConfigMngr configMngr = VCM_ConfigMngr.GetInstance();
                    
                    ssgName = configMngr.GetSsgName(groupId);

                    if (string.IsNullOrEmpty(ssgName))
                    {
                        // Skip processing of events for this group since this group has been removed from the SSG List
                        return;
                    }

                    if (!string.IsNullOrEmpty(cameraId))
                    {
                        camName = configMngr.GetCameraName(groupId, cameraId);
                        tagsCollection = configMngr.GetCameraTags(groupId, cameraId);
                    }

                    EventItem eventItem = null;

                    lock (m_eventsLockObject)
                    {
                        // Read from settings the flash duration
                        string flashDuration = CMN.CMN_ViewerSettingsDataProvider.GetInstance().GetIndividualSetting(CMN.keyWords.FlashDuration);
                        for (int idx = 0; idx < events.Count; ++idx)
                        {                           
                            EventInfo info = events[idx];

                            if (IsOperEvtManualRec(info))
                            {
                                // For a REC_NOW event both variants are updated, in this order.
                                // With state 1 the first call adds the PastHourEvents key and the
                                // second replaces it with LiveEvents. With state 0 both keys are
                                // removed. UpdateManRecCamList ignores other events.
                                UpdateManRecCamList(info, cameraId, groupId, "PastHourEvents");
                            }

                            UpdateManRecCamList(info, cameraId, groupId, "LiveEvents");

                            if (string.IsNullOrEmpty(cameraId))
                            {
                                camName = ViewerUIUtilities.SetToSSName(info, camName);
                            }                                                      

                            eventItem = new EventItem(groupId, cameraId, info.SsId, camName, info, tagsCollection, ssgName);
                            eventItem.IsLive = true;
                            eventItem.PlayAudioAlert = false;                         

                            if (CheckIfPlayAudioAlert())
                            {
                                if (CheckIfNeedsOperatorNotification(info))
                                {
                                    // Set before the display check below; it stays true only when
                                    // the event is not shown in the live log, in which case no
                                    // sound is queued here.
                                    eventItem.PlayAudioAlert = true;

                                    // These types repeat the alarm for the flash-duration setting
                                    // in one-second ticks of the alert timer, for example "5"
                                    // gives five sounds. All other types sound once.
                                    switch (info.Type)
                                    {
                                        case EventType.Motion: 
                                        case EventType.Sensor: 
                                        case EventType.EVT_ET_OPERATION: 
                                        case EventType.EVT_ET_PLUGIN: 
                                        case EventType.Recording: 
                                        case EventType.RecordingRateReduced: 
                                        case EventType.RecordingSuspendedDiskLimit: 
                                        case EventType.EVT_ET_CC_FILE_DELETED:
                                            eventItem.AudioAlertDuration = Int32.Parse(flashDuration);
                                            break;

                                        default:
                                            eventItem.AudioAlertDuration = 1;
                                            break;
                                    }

                                    if (ViewerUIUtilities.ShouldDisplayEventInLiveEventsLog(m_settings, 
                                                                                            eventItem.Priority, 
                                                                                            eventItem.Type,
                                                                                            eventItem.State,
                                                                                            eventItem.EventDescription))
                                    {
                                        NotifyOperatorDelegate alertDelegate = new NotifyOperatorDelegate(PlayAudioAlert);
                                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, alertDelegate, eventItem);
                                        // Cleared after queuing PlayAudioAlert, since the sound
                                        // for this event is already scheduled.
                                        eventItem.PlayAudioAlert = false;
                                    }
                                }
                            }

                            // User does not need to acknowledge the event so set it to acknowledge already
                            if (!CheckIfNeedsAcknowledgement(info.Priority))
                            {
                                info.IsAcknowledged = true;
                                eventItem.IsAcknowledged = true;
                            }

                            if (CheckIfNeedsOperatorNotification(info) && CheckIfNeedsAcknowledgement(info.Priority))
                            {
                                // Only events that both notify the operator and need
                                // acknowledgement get a flash countdown; SetTextToFlash reduces it
                                // by 0.5 per tick.
                                eventItem.FlashDuration = Int32.Parse(flashDuration);
                            }

                            formattedDescription = ViewerUIUtilities.FormatEventDescriptionForDlgDisplay(eventItem.EventDescription, eventItem.Type, groupId);
                            eventItem.EventDescription = formattedDescription;

                            // Notify the live event pop-up listeners
                            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, m_notifyShowLiveEvent, eventItem);
                            if (CheckIfDisplayableEvent(events[idx]))
                            {
                                // Add event to events list, if not a duplicate
                                if (!ViewerUIUtilities.CollectionContainsItem(m_events, eventItem))
                                {
                                    // Before the log has been opened once, live events are
                                    // buffered instead of shown. GetLastHourEvents sets
                                    // m_isOpenedOnce, and OnReceivePastHourData adds the buffer
                                    // after the history. Once opened, the buffered events are
                                    // shown with this one and the buffer is cleared, so a stale
                                    // backlog cannot block the dispatch check below.
                                    if (m_isOpenedOnce)
                                    {
                                        for (int bufIdx = 0; bufIdx < m_liveEventCollection.Count; ++bufIdx)
                                        {
                                            liveEventsToBeDisplayed.Add(m_liveEventCollection[bufIdx]);
                                        }
                                        liveEventsToBeDisplayed.Add(eventItem);
                                        m_liveEventCollection.Clear();
                                    }
                                    else
                                    {
                                        m_liveEventCollection.Add(eventItem);
                                    }


                                    // Video windows open only for camera events; system events
                                    // have an empty CamId.
                                    if (!string.IsNullOrEmpty(eventItem.CamId))
                                    {
                                        ShowVideoWindowOnEvent(eventItem);
                                    }

                                    if (null != m_notifyOperatorDelegates && null != eventItem)
                                    {
                                        // Always notify the operator
                                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, m_notifyOperatorDelegates, eventItem);
                                    }
                                }
                                if (ViewerUIUtilities.ShouldDisplayEventInLiveEventsLog(m_settings,
                                                                                        eventItem.Priority,
                                                                                        eventItem.Type,
                                                                                        eventItem.State,
                                                                                        eventItem.EventDescription))
                                {
                                    // Decides on its own, from the live-log settings, whether to
                                    // show the window, even for an event already present in
                                    // m_events.
                                    ShowLiveEventsList(eventItem);
                                }                                                            
                            }
                        }                        
                    }

                    // Do not display if GetPastOneHour callback is not yet called
                    if (m_liveEventCollection.Count == 0)
                    {
                        // When the buffer was flushed into this batch, or nothing was buffered,
                        // the count is zero and the batch goes to AddToCollection. While events
                        // remain buffered, nothing is dispatched until OnReceivePastHourData adds
                        // them.
                        AddCollectionToObservableCollection addCollectionToObservableCollectionDelegate = new AddCollectionToObservableCollection(AddToCollection);
                        m_eventsGrid.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, addCollectionToObservableCollectionDelegate, liveEventsToBeDisplayed);
                    }
                }
            }
        }

        // Add the items to the eventLists in chronological order
        private void AddToCollection(Collection<EventItem> items)
        {
            for (int idx = 0; idx < items.Count; ++idx)
            {
                // Skip items that already exist in the collection
                if (!CheckIfInCollection(items[idx]))
                {
                    // New items take the current bold phase so they flash in step with those
                    // already listed; an item arriving into an empty list keeps its own value.
                    if (!items[idx].IsAcknowledged && m_events.Count > 0)
                    {
                        items[idx].IsBoldText = m_isEventBold;
                    }

                    // Reject the event if it exceeds the event limit for its type
                    if (UpdateEventTypeCount(items[idx], 1))
                    {
                        AddEvent(items[idx]);
                    }
                }
            }

            SetCameraButtonFilterImage();

            RefreshView();
        }

        // Add the items to the eventLists in chronological order
        private void AddEvent(EventItem eventItem)
        {
            int eventIdx;


            lock (m_eventsLockObject)
            {
                if (m_events.Count == 0)
                {
                    m_events.Add(eventItem);
                }
                else
                {
                    for (eventIdx = m_events.Count - 1; eventIdx >= 0; eventIdx--)
                    {
                        if (eventItem.TimeStamp.CompareTo(m_events[eventIdx].TimeStamp) >= 0)
                        {
                            m_events.Insert(eventIdx + 1, eventItem);
                            break;
                        }
                    }

                    // EventItem has the earliest time stamp, put it at position 0
                    if (eventIdx == -1)
                    {
                        m_events.Insert(0, eventItem);
                    }
                }
            }
        }

        /// <summary>
        /// Tracks manual recordings of REC_NOW operation events by key
        /// camId&amp;groupId&amp;eventType. State 1 adds the key, and a LiveEvents key replaces a
        /// PastHourEvents key for the same camera. A PastHourEvents key is not added while a
        /// LiveEvents key exists. State 0 removes the key for this eventType.
        /// </summary>
        private void UpdateManRecCamList(EventInfo info, string cameraId, string groupId, string eventType)
        {
            char operationSpecificSeparator = '&';
            string[] operationEventSpecificData;
            operationEventSpecificData = info.EventSpecificData.Split(operationSpecificSeparator);

            if (info.Type == EventType.EVT_ET_OPERATION && "REC_NOW" == operationEventSpecificData[1].ToString())
            {
                // The list of manual record doesnt contain this camera id.
                // Update the list.
                if (info.State == 1)
                {
                    if (!m_camIdDoingManualRec.Contains((cameraId + operationSpecificSeparator + groupId) + operationSpecificSeparator + eventType))
                    {
                        // Perform check for duplicate entry during manual recording for live events.
                        // Remove live events's entry from the list when past hour events has entry
                        // from the same event.
                        if (eventType == "LiveEvents")
                        {
                            if (m_camIdDoingManualRec.Contains(((cameraId + operationSpecificSeparator + groupId) + operationSpecificSeparator + "PastHourEvents")))
                            {
                                this.m_camIdDoingManualRec.Remove(((cameraId + operationSpecificSeparator + groupId) + operationSpecificSeparator + "PastHourEvents"));
                                this.m_camIdDoingManualRec.Add((cameraId + operationSpecificSeparator + groupId) + operationSpecificSeparator + eventType);
                            }
                            else
                            {
                                this.m_camIdDoingManualRec.Add((cameraId + operationSpecificSeparator + groupId) + operationSpecificSeparator + eventType);
                            }
                        }
                        else
                        {
                            if (!m_camIdDoingManualRec.Contains(((cameraId + operationSpecificSeparator + groupId) + operationSpecificSeparator + "LiveEvents")))
                            {
                                this.m_camIdDoingManualRec.Add((cameraId + operationSpecificSeparator + groupId) + operationSpecificSeparator + eventType);
                            }
                        }
                    }

                }

                // The event recording is off, remove the camera id from the list
                if (info.State == 0)
                {
                    if (m_camIdDoingManualRec.Contains((cameraId + operationSpecificSeparator + groupId) + operationSpecificSeparator + eventType))
                    {
                        m_camIdDoingManualRec.Remove((cameraId + operationSpecificSeparator + groupId) + operationSpecificSeparator + eventType);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps one counter per event type, with on and off counted separately for Motion,
        /// Operation and Sensor. A decrement of -1 is always applied. An add below EventsListLimit
        /// just counts. At the limit, RemoveOldestEvent must first drop an older event of the same
        /// kind, and the new one is accepted only if that succeeds, so the count stays at 200.
        /// Types not listed are neither counted nor capped.
        /// </summary>
        private bool UpdateEventTypeCount(EventItem eventItem, int increment)
        {          
            bool addThisEvent = true;

            switch(eventItem.Type)
            {
                case EventType.CameraError:
                    if (m_COMMCount < EventsListLimit || increment < 1)
                    {
                        this.m_COMMCount += increment;
                    }
                    else
                    {
                        addThisEvent = RemoveOldestEvent(eventItem);  
                    }

                    break;

                case EventType.CameraFilesDeleted:
                    if (this.m_CFDLCount < EventsListLimit || increment < 1)
                    {
                        this.m_CFDLCount += increment;
                    }
                    else
                    {
                        addThisEvent = this.RemoveOldestEvent(eventItem);
                    }

                    break;

                case EventType.RecordingResumedDiskLimit:
                    if (this.m_DLIMCount < EventsListLimit || increment < 1)
                    {
                        this.m_DLIMCount += increment;
                    }
                    else
                    {
                        addThisEvent = this.RemoveOldestEvent(eventItem);
                    }

                    break;

                case EventType.EventListCleaned:
                    if (this.m_FDELCount < EventsListLimit || increment < 1)
                    {
                        this.m_FDELCount += increment;
                    }
                    else
                    {
                        addThisEvent = this.RemoveOldestEvent(eventItem);
                    }

                    break;

                case EventType.DeletionDueToLowDiskSpace:
                    if (this.m_LDDLCount < EventsListLimit || increment < 1)
                    {
                        this.m_LDDLCount += increment;
                    }
                    else
                    {
                        addThisEvent = this.RemoveOldestEvent(eventItem);
                    }

                    break;

                case EventType.LowDiskWarning:
                    if (this.m_LDWNCount < EventsListLimit || increment < 1)
                    {
                        this.m_LDWNCount += increment;
                    }
                    else
                    {
                        addThisEvent = this.RemoveOldestEvent(eventItem);
                    }

                    break;

                case EventType.Motion:

                    // On (state 1) and off (state 0) are capped separately; any other state, or a
                    // full counter, goes to RemoveOldestEvent.
                    if (eventItem.State == 1 && (m_MOTN_ONCount < EventsListLimit || increment < 1))
                    {
                        this.m_MOTN_ONCount += increment;
                    }
                    else
                    if (eventItem.State == 0 && (m_MOTN_OFFCount < EventsListLimit || increment < 1))
                    {
                        this.m_MOTN_OFFCount += increment;
                    }
                    else
                    {
                        addThisEvent = this.RemoveOldestEvent(eventItem);
                    }

                    break;

                case EventType.EVT_ET_OPERATION:

                    if (eventItem.State == 1 && (m_OPER_ONCount < EventsListLimit || increment < 1))
                    {
                        this.m_OPER_ONCount += increment;
                    }
                    else
                    if (eventItem.State == 0 && (m_OPER_OFFCount < EventsListLimit || increment < 1))
                    {
                        this.m_OPER_OFFCount += increment;
                    }
                    else
                    {
                        addThisEvent = this.RemoveOldestEvent(eventItem);
                    }

                    break;

                case EventType.EVT_ET_PLUGIN:
                    if (this.m_PLUGCounts == null)
                    {
                        this.m_PLUGCounts = new Dictionary<string, int>();
                    }

                    // Make sure that the on and off messages are differed by making the key unique

                    string itemAnalytics = ViewerUIUtilities.GetEventFilterDescription(eventItem.Type, eventItem.State, eventItem.EventSpecificData);

                    // Plugin events are capped per filter description and on/off state, for
                    // example description + "On". The first sighting of a key stores 1 directly.
                    if (eventItem.State == 1)
                    {
                        itemAnalytics += "On";
                    }
                    else
                    {
                        itemAnalytics += "Off";
                    }

                    if (m_PLUGCounts.ContainsKey(itemAnalytics))
                    {
                        if (m_PLUGCounts[itemAnalytics] < EventsListLimit || increment < 1)
                        {
                            m_PLUGCounts[itemAnalytics] = m_PLUGCounts[itemAnalytics] + increment;
                        }
                        else
                        {
                            addThisEvent = this.RemoveOldestEvent(eventItem);
                        }
                    }
                    else
                    {
                        this.m_PLUGCounts.Add(itemAnalytics, 1);
                    }

                    break;

                case EventType.RecordingRateReduced:
                    if (this.m_RFRMCount < EventsListLimit || increment < 1)
                    {
                        this.m_RFRMCount += increment;
                    }
                    else
                    {
                        addThisEvent = this.RemoveOldestEvent(eventItem);
                    }

                    break;

                case EventType.Recording:
                    if (this.m_RECDCount < EventsListLimit || increment < 1)
                    {
                        this.m_RECDCount += increment;
                    }
                    else
                    {
                        addThisEvent = this.RemoveOldestEvent(eventItem);
                    }

                    break;

                case EventType.RecordingSuspendedDiskLimit:
                    if (this.m_RSUSCount < EventsListLimit || increment < 1)
                    {
                        this.m_RSUSCount += increment;
                    }
                    else
                    {
                        addThisEvent = this.RemoveOldestEvent(eventItem);
                    }

                    break;

                case EventType.Sensor:

                    if (eventItem.State == 1 && (m_SENS_ONCount < EventsListLimit || increment < 1))
                    {
                        this.m_SENS_ONCount += increment;
                    }
                    else
                    if (eventItem.State == 0 && (m_SENS_OFFCount < EventsListLimit || increment < 1))
                    {
                        this.m_SENS_OFFCount += increment;
                    }
                    else
                    {
                        addThisEvent = this.RemoveOldestEvent(eventItem);
                    }

                    break;

                case EventType.StorageServerError:
                    if (this.m_SSCECount < EventsListLimit || increment < 1)
                    {
                        this.m_SSCECount += increment;
                    }
                    else
                    {
                        addThisEvent = this.RemoveOldestEvent(eventItem);
                    }

                    break;
                case EventType.StorageServerStartingStopping:
                    if (this.m_SSUPCount < EventsListLimit || increment < 1)
                    {
                        this.m_SSUPCount += increment;
                    }
                    else
                    {
                        addThisEvent = this.RemoveOldestEvent(eventItem);
                    }
                    break;
            }

            return addThisEvent;
        }
        
        /// <summary>
        /// Scans m_events from the oldest item and removes the first one of the same kind that is
        /// strictly older than the new event. If no same-kind item is older, nothing is removed and
        /// the caller rejects the new event. Plugins match on type, state and filter description;
        /// Motion, Sensor and Operation on type and state; everything else on type alone. The lock
        /// is re-entrant, so callers already holding it can call this.
        /// </summary>
        private bool RemoveOldestEvent(EventItem eventItem)
        {
            bool result;

            lock (m_eventsLockObject)
            {
                EventItem currEventItem = null;
                result = false;

                // Remove analytic plugin event items as necessary
                if (eventItem.Type == EventType.EVT_ET_PLUGIN)
                {
                    string itemAnalytics = ViewerUIUtilities.GetEventFilterDescription(eventItem.Type, eventItem.State, eventItem.EventSpecificData);

                    for (int idx = 0; idx < m_events.Count; idx++)
                    {
                        if (GetEventItem(idx, ref currEventItem))
                        {
                            // Compare if the specific analytics types are identical and compare if currEventItem is valid (not null)
                            if (currEventItem.Type == eventItem.Type &&
                                currEventItem.State == eventItem.State &&
                                itemAnalytics == ViewerUIUtilities.GetEventFilterDescription(currEventItem.Type, currEventItem.State, currEventItem.EventSpecificData) &&
                                currEventItem != null && m_events.Contains(currEventItem))
                            {
                                DateTime currTimeStamp = eventItem.TimeStamp;
                                if (currTimeStamp.CompareTo(currEventItem.TimeStamp) > 0)
                                {
                                    result = m_events.Remove(currEventItem);
                                    break;
                                }
                            }
                        }
                    }
                }
                else if (eventItem.Type == EventType.Motion || 
                    eventItem.Type == EventType.Sensor ||
                    eventItem.Type == EventType.EVT_ET_OPERATION)
                {
                    for (int idx = 0; idx < m_events.Count; ++idx)
                    {
                        if (GetEventItem(idx, ref currEventItem))
                        {
                            if (currEventItem.Type == eventItem.Type &&
                                currEventItem.State == eventItem.State &&
                                currEventItem != null && m_events.Contains(currEventItem))
                            {
                                DateTime currTimeStamp = eventItem.TimeStamp;
                                if (currTimeStamp.CompareTo(currEventItem.TimeStamp) > 0)
                                {
                                    result = m_events.Remove(currEventItem);
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    for (int idx = 0; idx < m_events.Count; ++idx)
                    {
                        if (GetEventItem(idx, ref currEventItem))
                        {
                            // Don't remove unless m_events contains currEventItem
                            if (currEventItem.Type == eventItem.Type && currEventItem != null && m_events.Contains(currEventItem))
                            {
                                DateTime currTimeStamp = eventItem.TimeStamp;

                                if (currTimeStamp.CompareTo(currEventItem.TimeStamp) > 0)
                                {
                                    result = m_events.Remove(currEventItem);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Callers hold the events lock. Each removed item gives its type count back through the -1
        /// update, and the index steps back after each removal so the next item is not skipped.
        /// </summary>
        private void RemoveFromCollection(string ssgId, string camId)
        {
            EventItem item = null;
            for (int i = 0; i < m_events.Count; i++)
            {
                if (GetEventItem(i, ref item))
                {
                    if (item.SsgId == ssgId &&
                        item.CamId == camId)
                    {
                        m_events.Remove(item);
                        this.UpdateEventTypeCount(item, -1);
                        --i;
                    }
                }
            }
        }

        /// <summary>
        /// Same as the camera overload but removes every event of the ssgId.
        /// </summary>
        private void RemoveFromCollection(string ssgId)
        {
            EventItem item = null;
            for (int i = 0; i < m_events.Count; i++)
            {
                if (GetEventItem(i, ref item))
                {
                    if (item.SsgId.Equals(ssgId))
                    {
                        m_events.Remove(item);
                        this.UpdateEventTypeCount(item, -1);
                        --i;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern, matching on ssgId and SsId.
        /// </summary>
        private void RemoveSsEventsFromCollection(string ssgId, string ssId)
        {
            EventItem item = null;
            for (int i = 0; i < m_events.Count; i++)
            {
                if (GetEventItem(i, ref item))
                {
                    if (item.SsgId == ssgId &&
                        item.SsId == ssId)
                    {
                        m_events.Remove(item);
                        UpdateEventTypeCount(item, -1);
                        --i;
                    }
                }
            }
        }

        /// <summary>
        /// A bounds-checked read of m_events; on false the ref argument keeps whatever it held
        /// before.
        /// </summary>
        private bool GetEventItem(int idx, ref EventItem eventItm)
        {
            bool result = false;
            if (null != m_events &&
                m_events.Count > 0 &&
                idx >= 0 &&
                idx < m_events.Count)
            {
                eventItm = m_events[idx];
                result = true;
            }

            return result;
        }

        /// <summary>
        /// A linear scan using the comparison that ignores acknowledgement, so an item differing
        /// only in that state still counts as present.
        /// </summary>
        private bool CheckIfInCollection(EventItem item)
        {
            EventItem currEventItem = null;
            for (int idx = 0; idx < m_events.Count; idx++)
            {
                if (GetEventItem(idx, ref currEventItem))
                {
                    // See if the current event compares to any of the events
                    // in the historical event list.

                    if (item.CompareToWithoutAcknowledgement(currEventItem))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True only when alerts are enabled ("true" in any case) and the priority value is at most
        /// the first digit of the max priority setting. A missing key, an empty value or a
        /// non-digit gives false. Example: a setting of "3" needs acknowledgement for values 0 to 3
        /// but not 4.
        /// </summary>
        private bool CheckIfNeedsAcknowledgement(EventPriority eventPriority)
        {
            if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_ENABLE_EVENT_ALERT))
            {
                if (String.Compare(m_settings[CMN.keyWords.KEY_WORDS_ENABLE_EVENT_ALERT], true.ToString(), true) == 0)
                {
                    if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_MAX_EVENT_PRIORITY))
                    {
                        try
                        {
                            string maxPriority = m_settings[CMN.keyWords.KEY_WORDS_MAX_EVENT_PRIORITY][0].ToString();
                            int maxPriorityValue = Int32.Parse(maxPriority);

                            if ((int)eventPriority <= maxPriorityValue)
                            {
                                return true;
                            }
                        }
                        catch
                        {
                            return false;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same rule as CheckIfNeedsAcknowledgement, using the notify-operator switch and its own
        /// max priority setting.
        /// </summary>
        private bool CheckIfNeedsOperatorNotification(EventInfo info)
        {
            if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_NOTIFY_OPERATOR))
            {
                if (String.Compare(m_settings[CMN.keyWords.KEY_WORDS_NOTIFY_OPERATOR], true.ToString(), true) == 0)
                {
                    if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_NOTIFY_OPERATOR_MAX_EVENT_PRIORITY))
                    {
                        try
                        {
                            string maxPriority = m_settings[CMN.keyWords.KEY_WORDS_NOTIFY_OPERATOR_MAX_EVENT_PRIORITY][0].ToString();
                            int maxPriorityValue = Int32.Parse(maxPriority);

                            if ((int)info.Priority <= maxPriorityValue)
                            {
                                return true;
                            }
                        }
                        catch
                        {
                            return false;
                        }
                    }
                }
            }         

            return false;
        }

        /// <summary>
        /// Applies the live-log settings to one item. It hides items when the log is off or their
        /// priority is above the cap, auto-acknowledges items that need no acknowledgement, and
        /// applies each type's show switch. It then hides off-state motion and sensor events when
        /// that option is off, and finally records the item (first pass) or applies the
        /// EventsListLimit cap (second pass). Types with no case below are hidden.
        /// </summary>
        private void ViewerSettingsFilter(object sender, FilterEventArgs args)
        {
            if (args.Accepted)
            {
                EventItem item = args.Item as EventItem;

                if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_SHOW_TALKBACK_LOG))
                {
                    if (String.Compare(m_settings[CMN.keyWords.KEY_WORDS_SHOW_TALKBACK_LOG], true.ToString(), true) == 0)
                    {
                        if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_DONOTSHOW_IF_EQUAL_GREATER))
                        {
                            // Only the first character is parsed. Example: "2" hides priority
                            // values above 2, and a non-digit throws FormatException.
                            char resultChar = m_settings[CMN.keyWords.KEY_WORDS_DONOTSHOW_IF_EQUAL_GREATER][0];
                            string maxPriority = resultChar.ToString();
                            int maxPriorityValue = Int32.Parse(maxPriority);

                            if ((int)item.Priority > maxPriorityValue)
                            {
                                args.Accepted = false;
                                return;
                            }
                        }
                    }
                    else
                    {
                        args.Accepted = false;
                        return;
                    }
                }

                if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_ENABLE_EVENT_ALERT))
                {
                    bool resultBool = false;
                    // Filtering can acknowledge items. With alerts off, every unacknowledged item
                    // is acknowledged in both lists. With alerts on, only items above the max
                    // priority are, for example priority value 3 when the setting is "2".
                    if (Boolean.TryParse(m_settings[CMN.keyWords.KEY_WORDS_ENABLE_EVENT_ALERT], out resultBool))
                    {
                        if (!resultBool && !item.IsAcknowledged)
                        {
                            EventSearch.GetInstance().AcknowledgeSearchEvent(item);
                            AcknowledgeLiveEvent(item);
                        }

                        if (resultBool && !item.IsAcknowledged)
                        {
                            string maxPriority = m_settings[CMN.keyWords.KEY_WORDS_MAX_EVENT_PRIORITY][0].ToString();
                            int maxPriorityValue = -1;
                            if (Int32.TryParse(maxPriority, out maxPriorityValue))
                            {
                                if ((int)item.Priority > maxPriorityValue)
                                {
                                    EventSearch.GetInstance().AcknowledgeSearchEvent(item);
                                    AcknowledgeLiveEvent(item);
                                }
                            }
                        }
                    }
                }

                bool motionSetting = false;

                // Defaults to true, so off-state events are hidden only when the setting exists
                // and is not "true".
                bool motion_sensorsEnabled = true;

                if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_ASA_MOTION_SENSOR_EVENTS))
                {
                    motion_sensorsEnabled = (String.Compare(m_settings[CMN.keyWords.KEY_WORDS_ASA_MOTION_SENSOR_EVENTS], true.ToString(), true) == 0);
                }

                switch (item.Type)
                {
                    case EventType.CameraError:
                        if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_DISPLAY_COMM_ERRORS))
                        {
                            // Each type's switch hides its events only when the key exists and is
                            // not "true"; a missing key leaves them shown.
                            if (String.Compare(m_settings[CMN.keyWords.KEY_WORDS_DISPLAY_COMM_ERRORS], true.ToString(), true) != 0)
                            {
                                args.Accepted = false;
                                return;
                            }
                        }
                        break;

                    case EventType.RecordingResumedDiskLimit:
                    case EventType.RecordingSuspendedDiskLimit:
                        if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_LOW_DISK_ERROR_RECORDING_SUSPENDED))
                        {
                            if (String.Compare(m_settings[CMN.keyWords.KEY_WORDS_LOW_DISK_ERROR_RECORDING_SUSPENDED], true.ToString(), true) != 0)
                            {
                                args.Accepted = false;
                                return;
                            }
                        }
                        break;

                    case EventType.LowDiskWarning:
                        if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_LOW_DISK_WARNING))
                        {
                            if (String.Compare(m_settings[CMN.keyWords.KEY_WORDS_LOW_DISK_WARNING], true.ToString(), true) != 0)
                            {
                                args.Accepted = false;
                                return;
                            }
                        }
                        break;

                    case EventType.DeletionDueToLowDiskSpace:// Shows when it auto-deletes video due to low disk
                        if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_LOW_DISK_ERROR_OLD_VIDEO_AUTO_DELETED))
                        {
                            if (String.Compare(m_settings[CMN.keyWords.KEY_WORDS_LOW_DISK_ERROR_OLD_VIDEO_AUTO_DELETED], true.ToString(), true) != 0)
                            {
                                args.Accepted = false;
                                return;
                            }
                        }
                        break;

                    case EventType.CameraFilesDeleted:
                    case EventType.EventListCleaned:
                        if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_CAMERA_FILES_DELETED))
                        {
                            if (String.Compare(m_settings[CMN.keyWords.KEY_WORDS_CAMERA_FILES_DELETED], true.ToString(), true) != 0)
                            {
                                args.Accepted = false;
                                return;
                            }
                        }
                        break;

                    case EventType.Motion:

                        if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_MOTION_START_STOP))
                        {
                            if (String.Compare(m_settings[CMN.keyWords.KEY_WORDS_MOTION_START_STOP], true.ToString(), true) != 0)
                            {
                                args.Accepted = false;
                                return;
                            }
                            else
                            {
                                // motionSetting marks types that were shown through an explicit
                                // "true" switch; only those are subject to the off-state check
                                // after the switch.
                                motionSetting = true;
                            }
                        }
                        break;

                    case EventType.EVT_ET_OPERATION:

                        if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_OPERATOR_REC_LOGIN_LOGOUT))
                        {
                            if (String.Compare(m_settings[CMN.keyWords.KEY_WORDS_OPERATOR_REC_LOGIN_LOGOUT], true.ToString(), true) != 0)
                            {
                                args.Accepted = false;
                                return;
                            }
                            else
                            {
                                motionSetting = true;
                            }
                        }

                        break;

                    case EventType.EVT_ET_PLUGIN:
                        // A plugin event's kind is identified by a resource text inside its
                        // description. The first matching key decides, and a plugin event matching
                        // none of them is kept.
                        if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_DISPLAY_ASA) && item.EventDescription.Contains(Application.Current.FindResource("stringMsgIntelligentFunctionPlugin") as string))
                        {
                            if (String.Compare(m_settings[CMN.keyWords.KEY_WORDS_DISPLAY_ASA], true.ToString(), true) != 0)
                            {
                                args.Accepted = false;
                                return;
                            }
                            else
                            {
                                motionSetting = true;
                            }
                        }
                        else if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_DISPLAY_AAD) && item.EventDescription.Contains(Application.Current.FindResource("stringMsgVolumeDetectionPlugin") as string))
                        {
                            if (String.Compare(m_settings[CMN.keyWords.KEY_WORDS_DISPLAY_AAD], true.ToString(), true) != 0)
                            {
                                args.Accepted = false;
                                return;
                            }
                            else
                            {
                                motionSetting = true;
                            }
                        }
                        //Adding Scream detection
                        else if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_DISPLAY_SCREAM_PLUGIN) && item.EventDescription.Contains(Application.Current.FindResource("stringConstantScreamDetectionPlugin") as string))
                        {
                            if (String.Compare(m_settings[CMN.keyWords.KEY_WORDS_DISPLAY_SCREAM_PLUGIN], true.ToString(), true) != 0)
                            {
                                args.Accepted = false;
                                return;
                            }
                            else
                            {
                                motionSetting = true;
                            }
                        }
                        else if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_DISPLAY_LINKEDEVENTS) && item.EventDescription.Contains(Application.Current.FindResource("stringConstantLinkedEventPlugin") as string))
                        {
                            if (String.Compare(m_settings[CMN.keyWords.KEY_WORDS_DISPLAY_LINKEDEVENTS], true.ToString(), true) != 0)
                            {
                                args.Accepted = false;
                                return;
                            }
                            else
                            {
                                motionSetting = true;
                            }
                        }

                        break;

                    case EventType.RecordingRateReduced:
                        if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_REC_RATE_CHANGED))
                        {
                            if (String.Compare(m_settings[CMN.keyWords.KEY_WORDS_REC_RATE_CHANGED], true.ToString(), true) != 0)
                            {
                                args.Accepted = false;
                                return;
                            }
                        }
                        break;

                    case EventType.Recording:
                        if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_RECORDING_START_STOP))
                        {
                            if (String.Compare(m_settings[CMN.keyWords.KEY_WORDS_RECORDING_START_STOP], true.ToString(), true) != 0)
                            {
                                args.Accepted = false;
                                return;
                            }
                        }
                        break;

                    case EventType.Sensor:

                        if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_SENSOR))
                        {
                            if (String.Compare(m_settings[CMN.keyWords.KEY_WORDS_SENSOR], true.ToString(), true) != 0)
                            {
                                args.Accepted = false;
                                return;
                            }
                            else
                            {
                                motionSetting = true; // For ASA Motion Sensor Events.
                            }
                        }
                        break;

                    case EventType.StorageServerStartingStopping:
                        if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_STORAGE_SERVER_STATUS))
                        {
                            if (String.Compare(m_settings[CMN.keyWords.KEY_WORDS_STORAGE_SERVER_STATUS], true.ToString(), true) != 0)
                            {
                                args.Accepted = false;
                                return;
                            }
                        }
                        break;

                    case EventType.StorageServerError:
                        if (m_settings.ContainsKey(CMN.keyWords.KEY_WORDS_STORAGE_SERVER_COMM_ERROR))
                        {
                            if (String.Compare(m_settings[CMN.keyWords.KEY_WORDS_STORAGE_SERVER_COMM_ERROR], true.ToString(), true) != 0)
                            {
                                args.Accepted = false;
                                return;
                            }
                        }
                        break;

                    default:
                        args.Accepted = false;
                        return;
                }

                //Filter Events out ASA.Motion and ASA.Sensor that are not @start event
                if (motionSetting && !motion_sensorsEnabled && item.State == 0)
                {
                    args.Accepted = false;
                    return;
                }

                if (m_isCollecting)
                {
                    // First pass: every settings-accepted item is recorded, but only the selected
                    // row stays visible.
                    if (item != controlListViewEventsList.SelectedItem)
                    {
                        args.Accepted = false;
                    }
                    m_acceptedEventsList.Add(item);
                }
                else
                {
                    // Second pass: with more than EventsListLimit items recorded, those before the
                    // last 200 are hidden. Example: 230 recorded hides indexes 0 to 29. An item
                    // missing from the list gets -1 from IndexOf and is hidden as well.
                    if (m_acceptedEventsList.Count > EventsListLimit)
                    {
                        int currItemIdx = m_acceptedEventsList.IndexOf(item);

                        if (currItemIdx < (m_acceptedEventsList.Count - EventsListLimit))
                        {
                            args.Accepted = false;
                        }
                    }
                }             
            }
        }

        public void OnTimerElapsedHandler(object sender, EventArgs e)
        {
            // The timer fires off the UI thread, so the bold updates are posted to the Dispatcher.
            TextFlashDelegate textFlashDelegate = new TextFlashDelegate(SetTextToFlash);
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, textFlashDelegate);
        }

        public delegate void TextFlashDelegate();

        /// <summary>
        /// One flash tick. Unacknowledged items that need acknowledgement and still have
        /// FlashDuration left alternate bold and lose 0.5. Other unacknowledged items stay bold,
        /// and acknowledged items are never bold. m_isEventBold records whether any item turned
        /// bold this tick. Example: FlashDuration 1.0 is bold then normal, then stays bold once it
        /// reaches 0.
        /// </summary>
        private void SetTextToFlash()
        {
            bool currentIsEventBold = false;

            EventInfo dummyInfo = new EventInfo();
            EventItem currEventItem = null;
            for (int idx = 0; idx < m_events.Count; ++idx)
            {
                if (GetEventItem(idx, ref currEventItem))
                {
                    dummyInfo.IsAcknowledged = currEventItem.IsAcknowledged;
                    dummyInfo.FlashDuration = currEventItem.FlashDuration;
                    dummyInfo.Priority = currEventItem.Priority;

                    // If event is not acknowledged and alert is still on, make text go bold
                    // and return that the text has gone bold at least once
                    if (!currEventItem.IsAcknowledged)
                    {
                        if (this.CheckIfNeedsAcknowledgement(dummyInfo.Priority) && currEventItem.FlashDuration > 0)
                        {
                            if (!currEventItem.IsBoldText)
                            {
                                currEventItem.IsBoldText = true;
                                currentIsEventBold = true;
                            }
                            else
                            {
                                currEventItem.IsBoldText = false;
                            }

                            currEventItem.FlashDuration -= 0.5;
                        }
                        else
                        {
                            currEventItem.IsBoldText = true;
                            currentIsEventBold = true;
                        }
                    }
                    else
                    {
                        currEventItem.IsBoldText = false;                       
                    }
                }
            }

            // AddToCollection gives this phase to newly added unacknowledged items so they flash
            // in step with the rest.
            m_isEventBold = currentIsEventBold;
        }

        /// <summary>
        /// Drops buffered live events older than one hour UTC before history is requested, since
        /// GetPastHourEvents ends its window just before the first buffered event. The index steps
        /// back after each removal.
        /// </summary>
        private void RemovePastOneHourEvents() 
        {
            System.DateTime currentTime = System.DateTime.UtcNow;
            for (int idx = 0; idx < m_liveEventCollection.Count; ++idx)
            {
                EventItem currItem = m_liveEventCollection[idx];
                if (currItem.UtcTimeStamp < currentTime.AddHours(-1))
                {
                    m_liveEventCollection.Remove(currItem);
                    --idx;
                }
            }
        }

        /// <summary>
        /// Runs once per instance. It prunes the buffer, starts the history request on a background
        /// thread at EventThreadPriority, and sets m_isOpenedOnce so later live events are
        /// dispatched instead of buffered.
        /// </summary>
        public void GetLastHourEvents()
        {
            if (!m_isOpenedOnce)
            {
                this.RemovePastOneHourEvents();
                Thread loadThread = new Thread(new ThreadStart(this.GetPastHourEvents));
                loadThread.IsBackground = true;
                loadThread.Priority = EventThreadPriority;
                loadThread.Start();
                m_isOpenedOnce = true;
            }
        }

        /// <summary>
        /// Checks for the group's configuration node over and over until GetSsgConfigNode returns
        /// one, then starts the history request on a further background thread.
        /// </summary>
        private void GetLastHourEventsDelayed(object ssgId)
        {
            while (VCM_ConfigMngr.GetInstance().GetSsgConfigNode(ssgId.ToString()) == null)
            {
            }
            Thread loadThread = new Thread(new ThreadStart(this.GetPastHourEvents));
            loadThread.IsBackground = true;
            loadThread.Start();
        }

        /// <summary>
        /// Stops the ack timer and undoes the event manager registrations plus the group and
        /// tag-name registrations made in InitializeFunctionalComponents.
        /// </summary>
        public void CleanUp()
        {
            m_ackTimer.Stop();

            m_eventMngr.DeregisterLiveClient(m_liveClientId);
            m_eventMngr.DeregisterPastClient(m_pastClientId);

            VCM_ConfigMngr.GetInstance().UnregisterClient(this.GroupUpdateCallback);
            VCM_ConfigMngr.GetInstance().UnregisterForUpdateTagName(this.UpdateEventTags);
        }

        /// <summary>
        /// Disposes the ack timer; the alert timer and the registrations are left to CleanUp and
        /// the Dispatcher.
        /// </summary>
        public void Dispose()
        {
            m_ackTimer.Dispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// While the grid is not hit-testable, every key except Key.System is swallowed. Otherwise
        /// a first press of A, not an auto-repeat, is passed to the main window's KeyDownHandler.
        /// </summary>
        private void OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (!IsHitTestVisible && e.Key != System.Windows.Input.Key.System)
            {
                e.Handled = true;
                return;
            }

            if (!e.IsRepeat)
            {
                if (e.Key == System.Windows.Input.Key.A)
                {
                    ViewerUIUtilities.GetCurMainWindow().KeyDownHandler(sender, e);
                }
            }
        }

        /// <summary>
        /// The settings filter runs first. In the collecting pass nothing more is done. In the
        /// second pass, items still accepted are added to m_filterableEvents before the column
        /// filters run, so a column's menu lists values from all settings-visible events rather
        /// than only those passing the other column filters. Each enabled column filter can only
        /// narrow the result, so their order doesn't matter.
        /// </summary>
        private void OnSrcEventsFilter(object sender, FilterEventArgs args)
        {
            // Apply the viewer settings filter first.
            ViewerSettingsFilter(sender, args);
         
            if (m_isCollecting)
            {
                return;
            }



            if (args.Accepted)
            {
                EventItem curEventItem = args.Item as EventItem;

                if (null != curEventItem)
                {
                    m_filterableEvents.Add(curEventItem);
                }
            }

            if (m_isEventNameFilterEnabled)
            {
                EventNameFilter(sender, args);
            }

            if (m_isCameraNameFilterEnabled)
            {
                CameraNameFilter(sender, args);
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
        }

        /// <summary>
        /// Returns the remaining flash time of the matching listed event, ignoring acknowledgement
        /// state, or 0.0 for a null item or no match.
        /// </summary>
        public double GetFlashDuration(EventItem item)
        {
            if (item != null)
            {
                EventItem currEventItem = null;

                for (int idx = 0; idx < m_events.Count; ++idx)
                {
                    if (GetEventItem(idx, ref currEventItem))
                    {
                        if (item.CompareToWithoutAcknowledgement(currEventItem))
                        {
                            return currEventItem.FlashDuration;
                        }
                    }
                }
            }

            return 0.0;
        }

        /// <summary>
        /// Restores row focus and republishes the selected row's acknowledgement state. On the
        /// first activation only, keyboard focus goes to the event filter button.
        /// </summary>
        public void OnLiveEventsListWindowActivated()
        {
            this.m_focusFlag = true;
            this.FocusOnSelectedItem();
            this.OnItemMouseClick(null, null);

            if (this.m_isFirstLaunched)
            {
                this.controlButtonEventName.Focus();
                this.m_isFirstLaunched = false;
            }
        }

        #endregion Private Methods

        #region Private Members

        /// <summary>
        /// Static, like the other handler lists, so handlers added before the singleton exists are
        /// kept.
        /// </summary>
        private static MainWindow.SetAcknowledgeEventStateDelegate m_setAcknowledgeEventStateDelegates;
        /// <summary>
        /// Separates the server-name suffix from the rest of a description; the ServerName update
        /// cuts descriptions at its last occurrence.
        /// </summary>
        private const string EvtDescSsgNameSeparator = " : ";
        /// <summary>
        /// The settings groups loaded at start-up and subscribed for updates; m_settings holds only
        /// keys found in these groups.
        /// </summary>
        private CMN.keyWords[] m_settingsInterests = { CMN.keyWords.KEY_WORDS_ASA,
                                                  CMN.keyWords.KEY_WORDS_LIVELOG,
                                                  CMN.keyWords.KEY_WORDS_VIEWER_ALERT,
                                                  CMN.keyWords.KEY_WORDS_AUDIO_STOPSOUND,
                                                  CMN.keyWords.KEY_WORDS_AUDIO_STOPSOUND_DURATION,
                                                CMN.keyWords.KEY_WORDS_GENERAL_SETTINGS};
        /// <summary>
        /// Module name written into the fatal-error log entry of GetPastHourEvents.
        /// </summary>
        private const string __MODULE_NAME__ = "VR Main";
        /// <summary>
        /// Caps both the per-type counters in UpdateEventTypeCount and the number of
        /// settings-accepted rows left visible in the second refresh pass.
        /// </summary>
        private const int EventsListLimit = 200; //To limit events of the same type present in the table
        private static System.Threading.ThreadPriority m_EventThreadPriority = System.Threading.ThreadPriority.Normal;

        /// <summary>
        /// Keys of subscribed system event streams, each the ssgId immediately followed by the
        /// server or stream id.
        /// </summary>
        private Collection<string> m_liveStreamList;
        private CollectionViewSource m_srcEventsList;
        /// <summary>
        /// Lets OnHeaderClick decide whether a click repeats the last sorted header, so the
        /// direction toggles.
        /// </summary>
        private GridViewColumnHeader m_lastSelectedHeader;
        private ListSortDirection m_sortDirection;
        /// <summary>
        /// Column index (1 to 5) of the most recently opened filter menu; OnFilter, OnRemoveFilter,
        /// GetFilterItems and SetBullets all act on it.
        /// </summary>
        private int m_columnToSortOrFilter;
        /// <summary>
        /// The filter button whose image OnFilter, OnRemoveFilter and OnFilterTagsOkClick change.
        /// </summary>
        private Button m_CurrentlyUsedButton;
        private Button m_CamButton;
        private Button m_TagButton;
        private KeywordsFilterPopupMenu m_tagMenu;
        private Collection<Button> m_ButtonsUsed;
        /// <summary>
        /// Created at declaration, unlike most fields. It buffers displayable live events until the
        /// log is first opened and the past-hour reply adds them after the history.
        /// </summary>
        private Collection<EventItem> m_liveEventCollection = new Collection<EventItem>();
        private Collection<EventItem> m_audioAlertEvents;
        private string m_eventCriteria;
        private string m_cameraNameCriteria;
        private string m_priorityCriteria;
        private string m_dateTimeCriteria;
        /// <summary>
        /// The single instance returned by GetInstance; both receive callbacks dispatch through its
        /// Dispatcher and skip work while it is null.
        /// </summary>
        private static EventsGrid m_eventsGrid;
        private EVT_EventMngr m_eventMngr;
        private int m_pastClientId;
        private int m_liveClientId;
        /// <summary>
        /// Set by GetLastHourEvents; it is the switch between buffering and dispatching live events
        /// in OnReceiveLiveData.
        /// </summary>
        private bool m_isOpenedOnce;
        private bool m_focusFlag;
        /// <summary>
        /// Events in ascending TimeStamp order; it is changed under m_eventsLockObject by the
        /// insert and remove paths.
        /// </summary>
        private ObservableCollection<EventItem> m_events;
        private CMN.CMN_ViewerSettingsDataProvider m_settingsProvider;
        /// <summary>
        /// The current value of each known setting key; filters and notification checks read it,
        /// and OnViewerSettingsUpdate replaces values in place.
        /// </summary>
        private Dictionary<CMN.keyWords, string> m_settings;
        /// <summary>
        /// End of the last requested history window in UTC; OnReceivePastHourData keeps only events
        /// in the hour before it.
        /// </summary>
        private DateTime m_pastHourRequestTime;
        /// <summary>
        /// Bold phase from the last flash tick, given to newly added unacknowledged items.
        /// </summary>
        private bool m_isEventBold;
        private static volatile bool m_isShuttingDown;
        /// <summary>
        /// Tags selected in the tags popup. An item passes the tag filter when one of its tags
        /// equals one of these.
        /// </summary>
        private List<string> m_tagsCollection;
        private CMN.ViewerTimer m_ackTimer;
        /// <summary>
        /// Column index to the last chosen filter text, kept in menu-header form for SetBullets.
        /// </summary>
        private Dictionary<int, string> m_FilterBulletList;
        private int m_sortedColumnIndex;
        /// <summary>
        /// 0 for ascending and 1 for descending, doubling as the menu index that carries the sort
        /// bullet.
        /// </summary>
        private int m_sortedColumnValue;
        private Ellipse m_SortBulletIcon;
        private Ellipse m_FilterBulletIcon;
        /// <summary>
        /// When set, the next header menu marks the camera criterion as the filter in force and
        /// records it as column 2's bullet, then clears this flag.
        /// </summary>
        private bool m_isLoadedFromCamProperties;
        /// <summary>
        /// Guards m_events and the item lists built from it across the event manager threads,
        /// config callbacks and the UI thread.
        /// </summary>
        private object m_eventsLockObject;
        private bool m_isFirstLaunched = true;

        private static NotifyOperatorDelegate m_notifyOperatorDelegates;
        private static NotifyOperatorDelegate m_notifyShowLiveEvent;

        /// <summary>
        /// Settings-accepted items in evaluation order from the first refresh pass, used in the
        /// second pass to hide all but the last EventsListLimit.
        /// </summary>
        private List<EventItem> m_acceptedEventsList;
        /// <summary>
        /// Per-type counts of events in m_events, each kept at or below EventsListLimit by
        /// UpdateEventTypeCount and lowered when events are removed.
        /// </summary>
        private int m_COMMCount;
        private int m_CFDLCount;
        private int m_DLIMCount;
        private int m_FDELCount;
        private int m_LDDLCount;
        private int m_LDWNCount;
        private int m_MOTN_ONCount;
        private int m_MOTN_OFFCount;
        private int m_OPER_ONCount;
        private int m_OPER_OFFCount;
        /// <summary>
        /// Plugin event counts keyed by filter description plus "On" or "Off", created on first
        /// use.
        /// </summary>
        private Dictionary<string, int> m_PLUGCounts;
        private int m_RFRMCount;
        private int m_RECDCount;
        private int m_RSUSCount;
        private int m_SENS_ONCount;
        private int m_SENS_OFFCount;
        private int m_SSCECount;
        private int m_SSUPCount;

        /// <summary>
        /// True only during RefreshView's first pass, switching ViewerSettingsFilter to recording
        /// mode and making OnSrcEventsFilter skip the column filters.
        /// </summary>
        private bool m_isCollecting;
        /// <summary>
        /// Events that passed the settings filter in the last refresh, used as the source of the
        /// filter menu values.
        /// </summary>
        private Collection<EventItem> m_filterableEvents;

        private Collection<string> m_camIdDoingManualRec;

        /// <summary>
        /// Each flag turns its column filter on in OnSrcEventsFilter; the matching criterion field
        /// is read only while its flag is set.
        /// </summary>
        private bool m_isEventNameFilterEnabled;
        private bool m_isCameraNameFilterEnabled;
        private bool m_isPriorityFilterEnabled;
        private bool m_isDateTimeFilterEnabled;
        private bool m_isTagsFilterEnabled;

        /// <summary>
        /// The one-second alarm timer; PlayAudioAlert replaces it whenever the countdown list goes
        /// from empty to one item.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer m_alertTimer;
        #endregion Private Members
    }
}
