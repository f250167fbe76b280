/*
 * Connects the timeline control to the event, group-configuration and viewer-settings services.
 * The constructor registers callbacks with all three services, and Shutdown removes them. Requests
 * for past events run on background threads. Results come back through OnReceivePastEvents, which
 * filters them and posts them in batches to the timeline's dispatcher. Two reference counters
 * track the worker threads: one for range workers, one for the rest. Only one range worker runs at
 * a time; a newer range waits in m_dateTimeRangeNextReq and starts when the current worker
 * finishes. Batches posted for an earlier range are aborted when a new range is requested.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml;
using CMN = ViewerComm.CMN;

namespace Viewer
{
    /// DESCRIPTION: 
    /// Facade Class that converts UI Calls and Messages to Server Calls and Messages

    public class TimelineMngr
    {
        /// <summary>
        /// Number of events packed into one dispatcher batch in OnReceivePastEvents; when a batch
        /// list reaches this count it is posted and a fresh list is started.
        /// </summary>
        private const int MaxEventDataSendSize = 50;
        /// <summary>
        /// Length limit in milliseconds: 2.88e7 ms = 28,800 s = 8 hours. RequestEventsHandler
        /// splits any longer range into chunks of this length.
        /// </summary>
        private const double MaxRequestDuration = 2.88e+7; // 8 hours
        /// <summary>
        /// When the live box is visible, RequestCameraEventsHandler ends its request this many
        /// seconds after the current UTC time.
        /// </summary>
        private const double RequestCameraEventsTimeOffset = 10.0; // in seconds

        // Keeps track of the threads in TimelineMngr
        // This allows the UIThread (TimelineUI) to wait until his operation is complete
        ReferenceCounter m_threadRefCount;

        // Keeps track of the threads handling event requests.
        ReferenceCounter m_threadReqAllEvtRefCount;

        /// <summary>
        /// Filled through the ref argument of RegisterPastClient. It is passed with every event
        /// request and used again to deregister in Shutdown.
        /// </summary>
        private int m_clientId;

        // Viewer Settings
#pragma warning disable 618
        private ViewerComm.CMN.CMN_ViewerSettingsDataProvider m_settingsProvider;
#pragma warning restore 618
        /// <summary>
        /// Setting values keyed by keyword. InitializeViewerSettings fills it first and
        /// OnViewerSettingsUpdate overwrites it key by key. ShouldAddEventsToTimeline reads it to
        /// decide which events are shown.
        /// </summary>
        private Dictionary<ViewerComm.CMN.keyWords, string> m_settings;

        /// <summary>
        /// Selected video windows, reassigned by OnUpdateVWSelectionState and read on a worker
        /// thread by RequestNearestEventHandler.
        /// </summary>
        private List<CMN.GroupCamCount> m_selectedCams;

        /// <summary>
        /// Range parked by RequestForEvents while a range worker is running. The worker checks
        /// IsValid after every server call so it can stop early. The finishing worker starts the
        /// parked range and invalidates it.
        /// </summary>
        private EVT.DateTimeRange m_dateTimeRangeNextReq;

        /// <summary>
        /// Guards both "check the count, then start or park" in RequestForEvents and "release, then
        /// start the parked range" in RequestEventsHandler. A range therefore cannot be parked just
        /// after the last worker decided there was nothing left to start.
        /// </summary>
        private readonly object m_nextReqLock = new object();

        /// <summary>
        /// Volatile so worker threads see the flag without a lock. It is checked before each thread
        /// is started and after each server call inside the range worker.
        /// </summary>
        private volatile bool m_isShuttingDown;
        /// <summary>
        /// Set when a group is created and consumed once by the re-request callback that
        /// OnReceivePastEvents posts when it receives a null event list.
        /// </summary>
        private volatile bool m_requestAgain; 
        /// <summary>
        /// Called each time the timeline control is needed, not cached; Shutdown sets it to null.
        /// </summary>
        private TimelineUI.GetTimelineUIDelegate m_getTimelineUI;

        // Pending dispatcher operations that add events to the timeline
        private Collection<DispatcherOperation> m_dpList;
        /// <summary>
        /// Guards m_dpList, which is touched from event callbacks, from dispatcher Completed
        /// handlers and from RequestForEvents.
        /// </summary>
        private object m_dpListLock;
        #region Constructor and Destructor
        /// <summary>
        /// The order matters here. The delegate and m_settingsInterests must be set before
        /// InitializeViewerSettings, which reads both. The dispatcher list and its lock are created
        /// before registering for past events, because OnReceivePastEvents uses them.
        /// </summary>
        public TimelineMngr(TimelineUI.GetTimelineUIDelegate getTimelineUI)
        {
            m_threadRefCount = new ReferenceCounter();
            m_threadReqAllEvtRefCount = new ReferenceCounter();
            m_getTimelineUI = getTimelineUI;
            // The same three keywords are used for registration, for the initial settings read and
            // for unregistration in Shutdown.
            m_settingsInterests = new Collection<ViewerComm.CMN.keyWords> { ViewerComm.CMN.keyWords.kLPR, ViewerComm.CMN.keyWords.kVideoLoss, ViewerComm.CMN.keyWords.kTimelineSettings };

            this.m_selectedCams = new List<CMN.GroupCamCount>();
            // Viewer Settings
            this.m_settings = new Dictionary<ViewerComm.CMN.keyWords, string>();
#pragma warning disable 618
            this.m_settingsProvider = ViewerComm.CMN.CMN_ViewerSettingsDataProvider.GetInstance();
#pragma warning restore 618
            this.m_settingsProvider.RegisterClient(this.m_settingsInterests, new ViewerComm.CMN.CMN_ViewerSettingsDataProvider.NotifCallBack(this.OnViewerSettingsUpdate));
            this.m_dpList = new Collection<DispatcherOperation>();
            this.m_dpListLock = new object();
            // Initial Viewer Settings Pass
            this.InitializeViewerSettings();

            // Writes the assigned id into m_clientId; from here on OnReceivePastEvents can be
            // called by the event manager.
            EVT.EVT_EventMngr.GetInstance().RegisterPastClient(OnReceivePastEvents, ref this.m_clientId);

            // Group created, modified, deleted and removed notifications arrive in
            // GroupUpdateCallback.
            VCM.VCM_ConfigMngr.GetInstance().RegisterClient(GroupUpdateCallback);
        }
        private readonly Collection<ViewerComm.CMN.keyWords> m_settingsInterests;
        public void Shutdown()
        {
            // Set first so that new requests are refused and running range workers return at their
            // next check while the callbacks are being removed.
            m_isShuttingDown = true;

            // Unregister from receiving settings updates
            this.m_settingsProvider.UnregisterClient(this.m_settingsInterests, new ViewerComm.CMN.CMN_ViewerSettingsDataProvider.NotifCallBack(this.OnViewerSettingsUpdate));

            EVT.EVT_EventMngr.GetInstance().DeregisterPastClient(this.m_clientId);

            VCM.VCM_ConfigMngr.GetInstance().UnregisterClient(GroupUpdateCallback);

            DateTime timeStart = DateTime.Now;

            Console.WriteLine("Number of live threads: " + m_threadRefCount.Count + " " + m_threadReqAllEvtRefCount.Count);
            // Polls every 50 ms until every worker has called Release. Each AddRef happens before
            // its thread starts, so a counter of zero means no tracked thread is pending or
            // running.
            while ((m_threadRefCount.Count > 0)|| (m_threadReqAllEvtRefCount.Count > 0))
            {
                Thread.Sleep(50);
            }
            // Dropped only after both counts reach zero, since workers call Release on these
            // counters.
            m_threadRefCount = null;
            m_threadReqAllEvtRefCount = null;

            m_getTimelineUI = null;
            Console.WriteLine("Duration to close: " + DateTime.Now.Subtract(timeStart));
        }
        #endregion

        #region Public Members
        public bool IsShuttingDown { get { return m_isShuttingDown; } }

        public Dictionary<ViewerComm.CMN.keyWords, string> ViewerSettings { get { return m_settings; } }
        
        #endregion

        #region Viewer Settings
        /// <summary>
        /// For each keyword of interest, fetches the group's XML node and walks its direct
        /// children. Each child whose element name maps to a keyword is stored with its inner text.
        /// Dictionary.Add throws ArgumentException if two children map to the same keyword. The
        /// filled dictionary is then pushed to the timeline.
        /// </summary>
        private void InitializeViewerSettings()
        {
            // Retrieve Info from SDK
            XmlNode groupSettingChild;
            // Written through ref by EnumKeyWordsEquivalent and used only when that call returns
            // true.
            ViewerComm.CMN.keyWords vwrSettingEnumVal = ViewerComm.CMN.keyWords.kNo_Label;
            for (int i = 0; i < this.m_settingsInterests.Count; i++)
            {
                // Retrieve Setting
                groupSettingChild = this.m_settingsProvider.GetGroupSetting(this.m_settingsInterests[i]);
                // Null or childless nodes are skipped; HasChildNodes guarantees the do-while below
                // starts on a real child.
                if ((groupSettingChild != null) && (groupSettingChild.HasChildNodes))
                {
                    // Go inside child node
                    groupSettingChild = groupSettingChild.FirstChild;
                    do
                    {
                        // Supply Info To TimelineSettingMngr
                        if (this.m_settingsProvider.EnumKeyWordsEquivalent(groupSettingChild.Name, ref vwrSettingEnumVal))
                        {
                            this.m_settings.Add(vwrSettingEnumVal, groupSettingChild.InnerText);
                        }

                        // NextSibling returns null after the last child, which ends the loop.
                        groupSettingChild = groupSettingChild.NextSibling;
                    } while (groupSettingChild != null);
                }
            }

            // Update TimelineSettingMngr
            this.m_getTimelineUI().UpdateByViewerSetings(this.m_settings);
        }

        #endregion

        #region Send Application Signal into System "Call for Action"

        /// <summary>
        /// Ignores the call when ssgId is empty or id is null. A modified item clears its events,
        /// and those of every layout camera in the same group. A created item fetches events for
        /// the group and for each layout camera. Modified, created and deleted items then refresh
        /// the timeline camera names. A removed item only drops that item's added events.
        /// </summary>
        private void GroupUpdateCallback(string ssgId, string id, VCM.VCM_UpdateType type)
        {
            if (!string.IsNullOrEmpty(ssgId)) 
            {
                // Object ID in this Case is GroupID
                if (id != null)
                {

                    bool isUpdateTimelineCamNames = false;

                    //In order to erase the events of a camera, we should place this camera to the position of deleted item in the list
                    if (type == VCM.VCM_UpdateType.kModified)
                    {
                        // The list starts with the modified pair and then gains each layout camera
                        // of the same group once. Example: for ssgId "A", id "X" and layout pairs
                        // (A,1), (A,2), (B,1), it becomes (A,X), (A,1), (A,2).
                        Collection<EVT.GroupCameraIds> delItemsList = new Collection<EVT.GroupCameraIds>();
                        EVT.GroupCameraIds delItem = new EVT.GroupCameraIds(ssgId, id);
                        delItemsList.Add(delItem);

                        Collection<EVT.GroupCameraIds> idPairs = GetAllCurrentVideoWindowIds();
                        for (int i = 0; i < idPairs.Count; i++)
                        {
                            if (idPairs[i].GroupId == ssgId)
                            {
                                EVT.GroupCameraIds pair = new EVT.GroupCameraIds(ssgId, idPairs[i].CameraId);
                                if (!delItemsList.Contains(pair))
                                {
                                    delItemsList.Add(pair);
                                }
                            }
                        }
                        // Delete all events
                        m_getTimelineUI().DeleteSSCameraEvents(delItemsList);
                        isUpdateTimelineCamNames = true;
                    }

                    else if (type == VCM.VCM_UpdateType.kCreated)
                    {
                        // No new threads are started during shutdown or before the timeline has
                        // loaded; the names are still refreshed below.
                        if (!m_isShuttingDown && m_getTimelineUI().IsTimelineUILoaded)
                        {

                            // Request Past Security System Events
                            Thread thread = new Thread(RequestSystemEventsHandler);
                            thread.Name = "TimelineMngrThread[1]";
                            // AddRef comes before Start so Shutdown cannot see a zero count while
                            // the thread is pending; RequestSystemEventsHandler releases it.
                            m_threadRefCount.AddRef();
                            thread.Start(ssgId);
                            

                            // Cameras are de-duplicated by CamId alone. Each distinct id is
                            // requested once, paired with the newly created ssgId.
                            Collection<VideoWindowFrameworkElement> videoWindows = ViewerUIUtilities.GetAllVideoWindows();
                            Collection<string> requestedCameras = new Collection<string>();
                            foreach (VideoWindowFrameworkElement vw in videoWindows)
                            {
                                string camId = vw.CamId;
                                if (!requestedCameras.Contains(camId))
                                {
                                    requestedCameras.Add(camId);
                                    RequestCameraEvents(ssgId, camId);
                                }
                            }
                            // A later null event list in OnReceivePastEvents sees this flag and
                            // re-requests the whole current time band once.
                            m_requestAgain = true;
                        }
                        isUpdateTimelineCamNames = true;
                    }


                        // if group is deleted
                    else if (type == VCM.VCM_UpdateType.kDeleted)
                    {
                        //module called just to trigger recalculation of camera type in timeline and not to delete events.
                        isUpdateTimelineCamNames = true;
                    }

                    else if (type == VCM.VCM_UpdateType.kSsRemoved)
                    {
                        // This branch leaves isUpdateTimelineCamNames false, so camera names are
                        // not refreshed.
                        m_getTimelineUI().DeleteAddedSsEvents(ssgId, id);
                    }

                    if (isUpdateTimelineCamNames)
                    {
                        //camera is deleted or added, some cameras may be grouped or ungrouped; hence TimelineCamera type needs recalculation.
                        m_getTimelineUI().RefreshTimelineCameraNames();
                    }
                    
                    
                }
            }
        }

        /// <summary>
        /// Thread body started by GroupUpdateCallback. It asks for the group's events over the
        /// timeline's current time band and ignores any exception from that call. Results come back
        /// through OnReceivePastEvents. A non-string or empty argument skips straight to Release,
        /// which balances the AddRef made before the start.
        /// </summary>
        private void RequestSystemEventsHandler(object paramObject)
        {
            if (paramObject is string)
            {
                string groupID = (string)paramObject;

                if (!string.IsNullOrEmpty(groupID))
                {
                    DateTime start = m_getTimelineUI().GetCurTimebandStartTime();
                    DateTime end = m_getTimelineUI().GetCurTimebandEndTime();
                    try
                    {
                        EVT.EVT_EventMngr.GetInstance().GetEventsPerGroup(start, end,
                           this.m_clientId, groupID);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            m_threadRefCount.Release();
        }

        /// <summary>
        /// Unlike InitializeViewerSettings, an existing key is replaced (removed, then added)
        /// instead of throwing. The whole dictionary is then pushed to the timeline and every event
        /// is redrawn under the new settings.
        /// </summary>
        private void OnViewerSettingsUpdate(Dictionary<ViewerComm.CMN.keyWords, string> settings)
        {
            foreach (KeyValuePair<ViewerComm.CMN.keyWords, string> kvp in settings)
            {
                if (this.m_settings.ContainsKey(kvp.Key))
                {
                    this.m_settings.Remove(kvp.Key);
                }

                this.m_settings.Add(kvp.Key, kvp.Value);
            }

            // Update TimelineSettingMngr
            this.m_getTimelineUI().UpdateByViewerSetings(this.m_settings);

            this.UpdateDisplay();
        }

        /// <summary>
        /// Clears every timeline event and re-requests the current time band so the events are
        /// filtered again under the current settings, then refreshes the status bar's Files item.
        /// </summary>
        private void UpdateDisplay()
        {
            // Delete Events
            m_getTimelineUI().DeleteTimelineEvents();

            // Re-request events
            DateTime start = m_getTimelineUI().GetCurTimebandStartTime();
            DateTime end = m_getTimelineUI().GetCurTimebandEndTime();
            this.RequestForEvents(start, end);

            // Update Statusbar
            m_getTimelineUI().RefreshStatusBarCallback(CMN.StatusBarItem.Files);
        }

        /// <summary>
        /// Does nothing while the timeline delegate returns null. Otherwise it applies the layout's
        /// timeline state and then requests events for the layout's stored range.
        /// </summary>
        public void UpdateTimelineFromLytInfo(ref CMN.LayoutTimelineInfo timelineInfo, bool shouldUpdateTimelineZoom)
        {
            TimelineUI temp = m_getTimelineUI();
            if (temp != null)
            {
                temp.UpdateUiFromLytInfo(ref timelineInfo, shouldUpdateTimelineZoom);
                this.RequestForEvents(timelineInfo.StartDateTime, timelineInfo.EndDateTime);
            }
        }

        /// <summary>
        /// Queues a range request after widening short ranges. Requests while shutting down and
        /// reversed ranges (start after end) are dropped. A range of zero length is passed on
        /// unchanged.
        /// </summary>
        public void RequestForEvents(DateTime start, DateTime end)
        {
            if (IsShuttingDown)
            {
                return;
            }
            if (start > end)
            {
                return;
            }

            TimeSpan diff = end.Subtract(start);
            TimeSpan onehour5minutes = new TimeSpan(1, 5, 0);

            // Ranges shorter than 1 h 5 min are widened backwards from end. Example: start 11:30,
            // end 12:00 gives a 30-minute span, so start becomes 10:55.
            if (diff.TotalMilliseconds > 0 && diff.CompareTo(onehour5minutes) < 0)
            {
                start = end.AddHours(-1.0).AddMinutes(-5.0);
            }
            
            Thread thread = new Thread(RequestEventsHandler);
            thread.Name = "TimelineMngrThread[4]";

            EVT.DateTimeRange range = new EVT.DateTimeRange();
            range.Start = start;
            range.End = end;




            // Batches still queued from the earlier range are aborted so they are not drawn over
            // the new range.
            RemoveAndAbortAllDp();//Request Events for current timerange; So abort previous would have timerange and not display on Timeline


            // If there's an on-going event request, save the new request for later
            lock (m_nextReqLock)
            {
                // While a range worker runs, the new range replaces any range already parked, so
                // only the latest one is ever started.
                if (m_threadReqAllEvtRefCount.Count > 0)
                {
                    m_dateTimeRangeNextReq = range;
                }
                else
                {
                    // Counted before Start and inside the lock, so a concurrent caller sees the
                    // worker as running and parks its range instead.
                    m_threadReqAllEvtRefCount.AddRef();
                    thread.Start(range);
                }
            }
        }

        /// <summary>
        /// Range worker. It splits the range into chunks of at most 8 hours, then requests every
        /// chunk for every connected group, then for every layout camera. After each call it stops
        /// if shutdown has begun or a newer range has been parked. Its final step releases its
        /// count and starts the parked range, if any.
        /// </summary>
        private void RequestEventsHandler(object paramObject)
        {
            // Returns without starting a parked range, since no new work should begin during
            // shutdown.
            if (IsShuttingDown)
            {
                m_threadReqAllEvtRefCount.Release();
                return;
            }

            if (paramObject is EVT.DateTimeRange)
            {
                EVT.DateTimeRange range = (EVT.DateTimeRange)paramObject;
                DateTime start = range.Start;
                DateTime end = range.End;

                bool isHasNextReq = false;

                double diff = end.Subtract(start).TotalMilliseconds;
                Collection<EVT.DateTimeRange> rangesList = new Collection<EVT.DateTimeRange>();

                // A span of up to 8 hours is requested as one range.
                if (diff <= MaxRequestDuration)
                {
                    rangesList.Add(range);
                }
                else
                {
                    // Each chunk starts 1 ms after the previous one ends. Example: a 20-hour range
                    // from S gives S..S+8h, then S+8h+1ms..S+16h+1ms, then a remaining 4 h from
                    // S+16h+2ms to S+20h+2ms. A span of exactly 16 h gives two 8-hour chunks.
                    EVT.DateTimeRange rangeIndi = new EVT.DateTimeRange();
                    do
                    {
                        rangeIndi.Start = start;
                        rangeIndi.End = start.AddMilliseconds(MaxRequestDuration);
                        rangesList.Add(rangeIndi);

                        // Note that we are increasing the space by 1 millisec to eliminate duplicates
                        start = start.AddMilliseconds(MaxRequestDuration + 1);
                        diff -= MaxRequestDuration;
                    } while (diff > MaxRequestDuration);

                    if (diff > 0)
                    {
                        rangeIndi.Start = start;
                        rangeIndi.End = start.AddMilliseconds(diff);
                        rangesList.Add(rangeIndi);
                    }
                }

                // Request events group by group
                Collection<string> ssgTyleIds = SSC.SSC_SSGCommMngr.GetInstance().GetConnectedSsgIds();
                // Every group-and-chunk pair is a separate blocking call; an exception from one
                // call is ignored and the loop moves on.
                for (int i = 0; i < ssgTyleIds.Count; i++)
                {
                    for (int j = 0; j < rangesList.Count; j++)
                    {
                        try 
                        {
                            EVT.EVT_EventMngr.GetInstance().GetEventsPerGroup(rangesList[j].Start, rangesList[j].End, m_clientId, ssgTyleIds[i]);
                        }
                        catch
                        {
                        }


                        // Shutdown leaves through this path, which releases the count but skips
                        // the parked-range handling at the end.
                        if (IsShuttingDown)
                        {
                            m_threadReqAllEvtRefCount.Release();
                            return;
                        }

                        // A newer range has been parked, so the remaining group and camera
                        // requests for this range are abandoned; the block at the end starts the
                        // newer one.
                        if (m_dateTimeRangeNextReq.IsValid())
                        {
                            isHasNextReq = true;
                            break;
                        }
                    }

                    if (isHasNextReq)
                    {
                        break;
                    }
                } // end for (SSG)
                
                // Request events camera by camera
                if (!isHasNextReq)
                {
                    // The camera phase runs only if the group phase was not cut short, and uses
                    // the cameras in the layout at this moment.
                    Collection<EVT.GroupCameraIds> idPairs = GetAllCurrentVideoWindowIds();
                    
                    for (int i = 0; i < idPairs.Count; i++)
                    {
                        for (int j = 0; j < rangesList.Count; j++)
                        {
                            try 
                            {
                                EVT.EVT_EventMngr.GetInstance().GetEventsPerCamera(rangesList[j].Start, rangesList[j].End, m_clientId, idPairs[i]);
                            }
                            catch
                            {
                            }

							if (IsShuttingDown)
                            {
                                m_threadReqAllEvtRefCount.Release();
                                return;
                            }

                            if (m_dateTimeRangeNextReq.IsValid())
                            {
                                isHasNextReq = true;
                                break;
                            }
                        }

                        if (isHasNextReq)
                        {
                            break;
                        }
                    } // end for (Camera)
                }
            } // end if (paramObject is DateTimeRange)

            // Call Release() here instead of encapsulating the whole thread in a Try/Catch/Finally block
            // This is because we don't need to Release in case of exception, 
            // since we won't be able to SetBusyCount as it will throw the same exception.
            lock (m_nextReqLock)
            {
                // Release and the check for a parked range happen under the same lock as
                // RequestForEvents. A caller therefore either parks while this worker is counted,
                // or finds the count at zero and starts its own worker.
                m_threadReqAllEvtRefCount.Release();

                // There's a new pending event request
                if (!IsShuttingDown && 
                    m_threadReqAllEvtRefCount.Count == 0 && 
                    m_dateTimeRangeNextReq.IsValid())
                {
                    Thread thread = new Thread(RequestEventsHandler);
                    thread.Name = "TimelineMngrThread[2]";

                    m_threadReqAllEvtRefCount.AddRef();
                    thread.Start(m_dateTimeRangeNextReq);
                    // Clearing the parked range stops it from being started twice. It also stops
                    // the new worker's IsValid checks from ending that worker after its first
                    // call.
                    m_dateTimeRangeNextReq.Invalidate();
                }
            }
        } // end void RequestEventsHandler

        /// <summary>
        /// Display events for the selected camera
        /// </summary>
        /// <param name="groupID">Groupid from VideoWindowFrameworkElement.SsgId</param>
        /// <param name="cameraId">Camera ID from VideoWindowFrameworkElement.CamId</param>
        public void RequestCameraEvents(string groupID, string cameraId)
        {
            // Empty ids and calls during shutdown start no thread and take no count.
            if (string.IsNullOrEmpty(groupID)||string.IsNullOrEmpty(cameraId) || m_isShuttingDown)
            {
                return;
            }

            Thread thread = new Thread(RequestCameraEventsHandler);
            thread.Name = "TimelineMngrThread[5]";

            EVT.GroupCameraIds cameraIds = new EVT.GroupCameraIds();
            cameraIds.GroupId = groupID;
            cameraIds.CameraId = cameraId;

            // Released by RequestCameraEventsHandler once its request returns.
            m_threadRefCount.AddRef();
            thread.Start(cameraIds);
        }

        /// <summary>
        /// Requests one camera's events over the timeline's zoom-out range. When the live box is
        /// visible, the end becomes the current UTC time plus 10 s. Exceptions from the request are
        /// ignored, and Release balances the AddRef made in RequestCameraEvents.
        /// </summary>
        private void RequestCameraEventsHandler(object paramObject)
        {
            if (paramObject is EVT.GroupCameraIds)
            {
                EVT.GroupCameraIds pair = (EVT.GroupCameraIds)paramObject;
                DateTime start = m_getTimelineUI().ZoomOutStart;
                DateTime end = m_getTimelineUI().ZoomOutEnd;
                bool isLiveBoxVisible = m_getTimelineUI().IsLiveBoxVisible();
                if (isLiveBoxVisible)
                {
                    end = DateTime.UtcNow.AddSeconds(RequestCameraEventsTimeOffset);
                }
                try
                {
                    EVT.EVT_EventMngr.GetInstance().GetEventsPerCamera(start, end,
                                         this.m_clientId, pair);
                }
                catch
                {
                }
            }
            m_threadRefCount.Release();
        }

        public void RequestNearestEvent(DateTime playheadDateTime, EVT.SearchMode mode)
        {
            // While not shutting down, starts a worker to search for the event nearest the
            // playhead and tells the timeline to ignore responses. ReceiveNearestEvent later sets
            // the timeline's response flag.
            if (!m_isShuttingDown)
            {
                Thread thread = new Thread(RequestNearestEventHandler);
                thread.Name = "TimelineMngrThread[6]";

                NearestEventRequestInfo reqInfo = new NearestEventRequestInfo(playheadDateTime, mode);
                m_threadRefCount.AddRef();
                thread.Start(reqInfo);
                m_getTimelineUI().SetIgnoreResponse(true);
            }
        }

        private void RequestNearestEventHandler(object paramObject)
        {
            if (paramObject is NearestEventRequestInfo)
            {
                NearestEventRequestInfo reqInfo = (NearestEventRequestInfo)paramObject;
                Collection<EVT.GroupCameraIds> idPairs = new Collection<EVT.GroupCameraIds>();

                // The reference is read once, so reassigning m_selectedCams during the loop does
                // not switch lists partway through.
                List<CMN.GroupCamCount> selectedCams = m_selectedCams;
                for (int i = 0; i < selectedCams.Count; i++)
                {
                    CMN.GroupCamCount groupId = selectedCams[i];
                    EVT.GroupCameraIds pair = new EVT.GroupCameraIds(groupId.GroupId, selectedCams[i].CameraId);
                    idPairs.Add(pair);   
                }

                // ReceiveNearestEvent is handed to the event manager, which uses it to deliver the
                // search result.
                EVT.EventSearchNearestDelegate delegt = new EVT.EventSearchNearestDelegate(ReceiveNearestEvent);
                EVT.EVT_EventMngr.GetInstance().GetNearestEvent(reqInfo.PlayheadDateTime, this.m_clientId, idPairs, reqInfo.Mode, delegt);
            }
            m_threadRefCount.Release();
        }

        // This will display the event closest to the playhead
        private void ReceiveNearestEvent(EVT.EventInfo nearestEvent)
        {
            // Moves the playhead on the UI thread at Background priority only when an event was
            // found. The response flag is set in both cases.
            TimelineUI temp = m_getTimelineUI();
            if (nearestEvent.EventFound)
            {
                temp.controlGridTimelineEvent.Dispatcher.BeginInvoke(temp.MovePlayheadToNearestEventHandler,
                    DispatcherPriority.Background, nearestEvent.TimeStamp);
            }
            temp.ResponseReceivedFlag = true;
        }

        #endregion

        #region UI Update Utilities
        /// <summary>
        /// Reaches MainWindow by climbing two Grid parents from the timeline control and asks its
        /// layout manager for the current group and camera pairs. If any step fails, it returns an
        /// empty collection, not null, so callers can loop without a check.
        /// </summary>
        Collection<EVT.GroupCameraIds> GetAllCurrentVideoWindowIds()
        {
            Collection<EVT.GroupCameraIds> idPairs = new Collection<EVT.GroupCameraIds>();

            TimelineUI temp = m_getTimelineUI();
            if (temp != null)
            {
                // To get access to the MainWindow instance
                Grid parentAsGrid1 = temp.Parent as Grid;
                
                if (parentAsGrid1 != null)
                {
                    Grid parentAsGrid2 = parentAsGrid1.Parent as Grid;
                    if (parentAsGrid2 != null)
                    {
                        MainWindow main = parentAsGrid2.Parent as MainWindow;
                        if (main != null)
                        {
                            idPairs = main.LytUIMngr.GetIdPairs();
                        }
                    }
                }
            }
            return idPairs;
        }

        /// <summary>
        /// True when some layout pair matches both ids. String.CompareTo compares
        /// culture-sensitively, whereas IsCameraInCurrentLayout uses string.Equals.
        /// </summary>
        bool IsCameraStillInLayout(string groupId, string cameraId)
        {
            Collection<EVT.GroupCameraIds> idPairs = GetAllCurrentVideoWindowIds();
            for (int i = 0; i < idPairs.Count; i++)
            {
                if (groupId.CompareTo(idPairs[i].GroupId) == 0)
                {
                    if (cameraId.CompareTo(idPairs[i].CameraId) == 0)
                        return true;
                }

            }
            return false;
        }

        // checks whether the event is defective recording type only
        // we should be able to show two events in the timeline per camera at most
        bool IsEvtForAvailableVideoDisplay(EVT.EventType type)
        {
            // Only kNO_VIDEO and kNO_RECORDING return true. Through ShouldAddEventsToTimeline,
            // these two types are shown whatever the settings filter decides.
            bool isAllowed = false;
            switch (type)
            {
                case EVT.EventType.kNO_VIDEO:
                    {
                        isAllowed = true;
                        break;
                    }
                case EVT.EventType.kNO_RECORDING:
                    {
                        isAllowed = true;
                        break;
                    }
                default:
                    {
                        isAllowed = false;
                        break;
                    }
            }
            return isAllowed;
        }
        #endregion

        #region Server (EC) Callbacks
        // typically received by main thread
        public void OnReceivePastEvents(string groupId, string cameraId, Collection<EVT.EventInfo> events)
        {
            // Handles past events delivered by the event manager. An empty list does nothing. A
            // null list redraws the event area and may re-request the current band once. Otherwise
            // events for a camera no longer in the layout are dropped. An empty cameraId marks
            // group-level events, which skip that check. Events that pass the filter are posted in
            // batches of 50. Example: 120 passing events go out as batches of 50, 50 and 20.
            if (IsShuttingDown)
            {
                return;
            }

            TimelineUI temp = m_getTimelineUI();

            // Task the main thread to perform the callback's body
            if (events != null)
            {
                if (events.Count > 0)
                {
                    // Skip cameras that are no longer in the layout
                    if (!string.IsNullOrEmpty(cameraId))
                    {
                        if (!IsCameraStillInLayout(groupId, cameraId))
                        {
                            return;
                        }
                    }

                    Collection<EventItem> eventItemCollection = new Collection<EventItem>();
                    // insert new event items
                    VCM.VCM_ConfigMngr configProvider = VCM.VCM_ConfigMngr.GetInstance();
                    // Group name, camera name and camera tags are looked up once and shared by
                    // every EventItem built from this list.
                    string ssgName = configProvider.GetSsgName(groupId);
                    string camName = configProvider.GetCameraName(groupId, cameraId);
                    Collection<string> camTagsList = configProvider.GetCameraTags(groupId, cameraId);
                    int counter = 0;
                    DispatcherOperation dp = null;

                    // Then place the event in the correct location in the list
                    for (int i = 0; i < events.Count; i++)
                    {
                        string description = ViewerUIUtilities.GetEventDescription(events[i], groupId, cameraId);

                        if (this.ShouldAddEventsToTimeline(events[i].Priority, events[i].Type, events[i].State, description))
                        {
                            EventItem newEvent = new EventItem(groupId, cameraId, events[i].SsId, camName, events[i], camTagsList, ssgName);
                            eventItemCollection.Add(newEvent);
                            counter++;

                            // Request to Add Event to Grid.
                            if (counter == MaxEventDataSendSize)
                            {
                                dp = temp.controlGridTimelineEvent.Dispatcher.BeginInvoke(temp.AddEventToGridHandler,
                                DispatcherPriority.Background, eventItemCollection);
                                // Tracked so that a new range request can abort the batch before
                                // it runs. Completed removes the batch from tracking once it has
                                // executed.
                                AddToDPCollection(dp);
                                dp.Completed += new EventHandler(OnDispatcherOperationCompleted);
                                // Allocate a new list to handle further events
                                eventItemCollection = new Collection<EventItem>();
                                counter = 0;
                            }
                        }
                    }

                    if (eventItemCollection.Count > 0)
                    {
                        dp = temp.controlGridTimelineEvent.Dispatcher.BeginInvoke(temp.AddEventToGridHandler,
                        DispatcherPriority.Background, eventItemCollection);
                        AddToDPCollection(dp);
                        dp.Completed += new EventHandler(OnDispatcherOperationCompleted);
                    }
                }
            }
            else
            {

                // Redraws the event area using its current rendered width and height.
                temp.controlGridTimelineEvent.Dispatcher.BeginInvoke(temp.DrawTimelineEventAreaHandler,
                                                    DispatcherPriority.Background,
                                                    temp.controlGridTimelineEventArea.ActualWidth,
                                                    temp.controlGridTimelineEventArea.ActualHeight);
                // Runs on the dispatcher. It clears m_requestAgain before requesting, so each
                // group creation causes at most one full re-request of the current band.
                ReRequestEvent rr = () => 
                {
                    if (m_requestAgain && !m_isShuttingDown && m_getTimelineUI().IsTimelineUILoaded)
                    {
                        m_requestAgain = false;
                        this.RequestForEvents(m_getTimelineUI().GetCurTimebandStartTime(), 
                                                       m_getTimelineUI().GetCurTimebandEndTime());
                    }
                };
                temp.controlGridTimelineEvent.Dispatcher.BeginInvoke(rr, null);

                // Something wrong with retrieving events from SDK              
            }
        }
        /// <summary>
        /// The Contains check keeps one entry per operation.
        /// </summary>
        private void AddToDPCollection(DispatcherOperation dp)
        {
            lock (m_dpListLock)
            {
                //make this dispatcher List with IsCompleted==false
                //When a dispatcher completes, the dispatcher is removed from the list
                //During pan and drag, call Abort for each dispatcher in list and remove it from list.
                if (!m_dpList.Contains(dp))
                    m_dpList.Add(dp);
            }
        }
        private void RemoveFromDPCollection(DispatcherOperation dp)
        {
            lock (m_dpListLock)
            {
                //make this dispatcher List with IsCompleted==false
                //When a dispatcher completes, the dispatcher is removed from the list
                //During pan and drag, call Abort for each dispatcher in list and remove it from list.
                m_dpList.Remove(dp);
            }
        }
        /// <summary>
        /// Completed handler attached to every posted batch; it removes the finished operation from
        /// tracking.
        /// </summary>
        private void OnDispatcherOperationCompleted(object sender, EventArgs e)
        {
            RemoveFromDPCollection(sender as DispatcherOperation);
        }
        /// <summary>
        /// Aborts every tracked batch and empties the list. Abort only removes an operation that is
        /// still waiting in the dispatcher queue; it returns false for one that has already run or
        /// started.
        /// </summary>
        private void RemoveAndAbortAllDp()
        {
            lock (m_dpListLock)
            {
                for (int i = 0; i < m_dpList.Count; i++)
                {
                    m_dpList[i].Abort();
                }
                m_dpList.Clear();
            }

        }
        /// <summary>
        /// True when the settings-based filter accepts the event or the event is one of the two
        /// types IsEvtForAvailableVideoDisplay always allows.
        /// </summary>
        public bool ShouldAddEventsToTimeline(EVT.EventPriority evtPriority, EVT.EventType evtType, int evtState, string evtDesc)
        {
            bool shouldAdd = false;
            if (ViewerUIUtilities.ShouldDisplayEventInTimeline(this.m_settings, evtPriority, evtType, evtState, evtDesc) || IsEvtForAvailableVideoDisplay(evtType))
            {
                shouldAdd = true;
            }

            return shouldAdd;
        }
        #endregion

        #region Keyboard Shortcut Utils
        // Purpose: Handles Layout Selection Changes
        public void OnUpdateVWSelectionState()
        {
            // These defaults are sent to the timeline when there is no main window or no selected
            // video window. If the main window is missing, m_selectedCams keeps its previous
            // value.
            bool isTimeDisplayed = false;
            DateTime whatTimeIsDisp = new DateTime();
            bool isRealTime = false;
            VVM.PlaybackRate playbackRate = VVM.PlaybackRate.Normal;
            MainWindow mainWin = ViewerUIUtilities.GetTimelineMainWindow(m_getTimelineUI());
            if (mainWin != null)
            {

                this.m_selectedCams = mainWin.LytUIMngr.SrcCurView.SelVWList;
                if (mainWin.LytUIMngr.SrcCurView.HasSelectedVW())
                {
                    mainWin.LytUIMngr.SrcCurView.GetSelectedVWInfo(ref isTimeDisplayed, ref whatTimeIsDisp, ref isRealTime,
                                                                                                 ref playbackRate);
                }
            }

            m_getTimelineUI().OnUpdateVWSelectionState(this.m_selectedCams,
                                        isTimeDisplayed, whatTimeIsDisp, isRealTime, playbackRate);
        }

        /// <summary>
        /// Returns Normal unless a video window is selected and reports a different rate.
        /// </summary>
        public VVM.PlaybackRate GetCurrentPlaybackRate()
        {
            bool isTimeDisplayed = false;
            DateTime whatTimeIsDisp = new DateTime();
            bool isRealTime = false;
            VVM.PlaybackRate playbackRate = VVM.PlaybackRate.Normal;
            MainWindow mainWin = ViewerUIUtilities.GetTimelineMainWindow(m_getTimelineUI());
            if (mainWin != null)
            {
                if (mainWin.LytUIMngr.SrcCurView.HasSelectedVW())
                {
                    mainWin.LytUIMngr.SrcCurView.GetSelectedVWInfo(ref isTimeDisplayed,
                                       ref whatTimeIsDisp,
                                       ref isRealTime,
                                       ref playbackRate);
                }
            }

            return playbackRate;
        }

        /// <summary>
        /// Falls back to an empty read-only collection, so callers can loop without a null check.
        /// </summary>
        public ReadOnlyCollection<VideoWindowFrameworkElement> GetVideoWindowsInCurrLayout()
        {
            ReadOnlyCollection<VideoWindowFrameworkElement> videoWindows = new ReadOnlyCollection<VideoWindowFrameworkElement>(new Collection<VideoWindowFrameworkElement>());
            MainWindow mainWin = ViewerUIUtilities.GetTimelineMainWindow(m_getTimelineUI());
            if ((mainWin != null) && (mainWin.LytUIMngr != null))
            { 
                videoWindows = mainWin.LytUIMngr.SrcCurView.VideoWindows;
            }
            return videoWindows;
        }

        /// <summary>
        /// Static string.Equals accepts null on either side; both the camera id and the group id
        /// must match.
        /// </summary>
        public bool IsCameraInCurrentLayout(string ssgId, string camId)
        {
            ReadOnlyCollection<VideoWindowFrameworkElement> videoWindows = GetVideoWindowsInCurrLayout();
            bool isFound = false;
            foreach (VideoWindowFrameworkElement vw in videoWindows)
           	{
                if (string.Equals(vw.CamId, camId)&&(string.Equals(vw.SsgId,ssgId)))
                {
                    isFound = true;
                    break;
                }
            }
            return isFound;
        }

        #endregion

        #region CLASSES AND STRUCTS
        /// <summary>
        /// Thread counter built on Interlocked. AddRef and Count can be called from any thread.
        /// Release throws InvalidOperationException instead of going below zero.
        /// </summary>
        private class ReferenceCounter
        {
            long m_countRef;

            public long AddRef()
            {
                return Interlocked.Increment(ref m_countRef);
            }

            public long Release()
            {
                long tempCountRef = Interlocked.Read(ref m_countRef);
                if (tempCountRef == 0)
                {
                    throw new InvalidOperationException();
                }
                return Interlocked.Decrement(ref m_countRef);
            }

            public long Count { get { return Interlocked.Read(ref m_countRef); } }
        }

        /// <summary>
        /// Gives the lambda in OnReceivePastEvents a concrete delegate type, which
        /// Dispatcher.BeginInvoke needs.
        /// </summary>
        private delegate void ReRequestEvent();
        /// <summary>
        /// Immutable pair of playhead time and search mode, passed as the single start argument of
        /// the nearest-event worker thread.
        /// </summary>
        private struct NearestEventRequestInfo
        {
             DateTime m_playheadDateTime;
             EVT.SearchMode m_mode;
            public NearestEventRequestInfo(DateTime playheadDT, EVT.SearchMode md)
            {
                m_playheadDateTime = playheadDT;
                m_mode = md;
            }
            public DateTime PlayheadDateTime { get { return m_playheadDateTime; } }
            public EVT.SearchMode Mode { get { return m_mode; } }
        }
        #endregion
    }

}
