/*
 * Keeps the events of one display group in two structures: a nested dictionary keyed by SsgId and
 * then CamId, holding per-camera lists, and one combined list kept in the order of
 * EventItemInsertPixelComparer. The combined list is what gets drawn and hit-tested. RedrawEvents
 * turns it into a single even-odd StreamGeometry of merged blocks, one block per run of
 * overlapping events, and keeps that geometry for GetHitEventItem. SetEventGroupProperties must
 * supply the delegates before events are added or drawn. RemoveEventsForTransfer and
 * TransferEventList change only the nested dictionary, so UpdateEvtListForDisplay must run
 * afterwards to rebuild the combined list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Viewer
{
    /// <summary>
    /// Visual container for events
    /// </summary>
    public sealed partial class TimelineEventGroup : DrawingVisual
    {
        #region Member Variables

        /// <summary>
        /// Maps SsgId to a GroupEventInfo whose CameraList maps CamId to that camera's sorted event
        /// list.
        /// </summary>
        private Dictionary<string, GroupEventInfo> m_groupList;
        /// <summary>
        /// Flat list across all groups and cameras, ordered by the insert comparer; drawing,
        /// counting and hit testing all read it.
        /// </summary>
        private List<EventItem> m_combinedEvtList;

        /// <summary>
        /// Null until SetEventGroupProperties runs; AddEvent, CreateGeometry and
        /// UpdateEvtListForDisplay call through these delegates.
        /// </summary>
        private ConvertTimeToPixelDelegate ConvertTimeToPixelHandler;
        private GetEventWidthDelegate GetEventWidthHandler;

        private SolidColorBrush m_brush;
        /// <summary>
        /// Last geometry drawn; null before the first redraw, and GetHitEventItem returns null
        /// while it is null.
        /// </summary>
        private StreamGeometry m_geometry;

        #endregion

        #region Member Methods

        public Dictionary<string, GroupEventInfo> GroupList
        {
            get
            {
                return m_groupList;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TimelineEventGroup()
        {
            InitializeComponent();

            m_groupList = new Dictionary<string, GroupEventInfo>();
            m_combinedEvtList = new List<EventItem>();
        }

        /// <summary>
        /// Set the event group properties
        /// </summary>
        public void SetEventGroupProperties(ConvertTimeToPixelDelegate timeToPixHandler, GetEventWidthDelegate evtWidthHandler, SolidColorBrush eventBrush)
        {
            ConvertTimeToPixelHandler = timeToPixHandler;
            GetEventWidthHandler = evtWidthHandler;
            m_brush = eventBrush;
        }

        /// <summary>
        /// Adds Events into the lists
        /// </summary>
        public void AddEvent(EventItem evt)
        {
            GroupEventInfo evtInfo;

            // If group not found, create new camera list
            if (!m_groupList.TryGetValue(evt.SsgId, out evtInfo))
            {
                // A new group is stored in m_groupList only at the end of this method.
                evtInfo = new GroupEventInfo();
            }

            // Check the existence of the camera list
            List<EventItem> curEvtList;
            if (!evtInfo.CameraList.TryGetValue(evt.CamId, out curEvtList))
            {
                curEvtList = new List<EventItem>();
            }

            // Add to camera group
            EventItemInsertPixelComparer insertComparer = new EventItemInsertPixelComparer(ConvertTimeToPixelHandler);

            // A non-negative result means the comparer found an equal item, and the event is not
            // added to this camera list.
            int itmLoc = curEvtList.BinarySearch(evt, insertComparer);

            if (itmLoc < 0)
            {
                // The complement of a negative result is the insertion point. Example: a
                // BinarySearch result of -3 inserts at index 2, which keeps the list sorted.
                curEvtList.Insert(~itmLoc, evt);
            
                // Remove followed by Add stores the list whether or not the key exists; Add alone
                // would throw ArgumentException on an existing key.
                evtInfo.CameraList.Remove(evt.CamId);
                evtInfo.CameraList.Add(evt.CamId, curEvtList);
            }

            // Add to Site Service Group
            m_groupList.Remove(evt.SsgId);
            m_groupList.Add(evt.SsgId, evtInfo);

            // Add to display combined event list
            itmLoc = m_combinedEvtList.BinarySearch(evt, insertComparer);

            // Checked separately from the camera list, so an event already stored there can still
            // be rejected here when it compares equal to another camera's event.
            if (itmLoc < 0)
            {
                m_combinedEvtList.Insert(~itmLoc, evt);
            }
        }

        /// <summary>
        /// Handle redrawing of all events
        /// </summary>
        /// <param name="eventHeight">Event height</param>
        /// <param name="eventAreaWidth">Event area width</param>
        /// <param name="isShowOffEvents">Flag indicating if off events exists on timeline</param>
        public void RedrawEvents(double eventHeight, double eventAreaWidth, bool isShowOffEvents)
        {
            // Passes no pruning flag, so off-screen events are never removed on this path.
            StreamGeometry evtGeometry = CreateGeometry(eventHeight, eventAreaWidth, isShowOffEvents, false);

            if(evtGeometry != null)
            {
                using (DrawingContext dc = RenderOpen())
                {
                    // RenderOpen replaces the visual's previous content, and the geometry is kept
                    // for later hit tests.
                    dc.DrawGeometry(m_brush, null, evtGeometry);
                    m_geometry = evtGeometry;
                }
            }
        }

        /// <summary>
        /// Handle redrawing of all events in dictionary lists
        /// </summary>
        public void RedrawEvents(double eventHeight, double eventAreaWidth, bool isShowOffEvents, bool shouldRemoveEvent)
        {
            StreamGeometry evtGeometry = CreateGeometry(eventHeight, eventAreaWidth, isShowOffEvents, shouldRemoveEvent);

            if (evtGeometry != null)
            {
                using (DrawingContext dc = RenderOpen())
                {
                    dc.DrawGeometry(m_brush, null, evtGeometry);
                    m_geometry = evtGeometry;
                }
            }
        }

        /// <summary>
        /// Create geometry from event's timestamp
        /// </summary>
        private StreamGeometry CreateGeometry(double eventHeight, double eventAreaWidth, bool isShowOffEvents, bool shouldRemoveEvent)
        {
            // Prepare geometry for rendering
            StreamGeometry evtGeometry = new StreamGeometry();
            // With EvenOdd, the zero-area connecting strokes along y = 0 add no fill; only the
            // event blocks are filled.
            evtGeometry.FillRule = FillRule.EvenOdd;

            // An empty list yields an empty frozen geometry, so hit tests then find nothing.
            if (m_combinedEvtList.Count != 0)
            {
                using (StreamGeometryContext geoContext = evtGeometry.Open())
                {
                    double curPos = 0;
                    double itmPos;
                    bool isBegin = false;
                    // The width looked up for the first event's priority is used for every event
                    // in the list.
                    int basewidth = GetEventWidthHandler(m_combinedEvtList[0].Priority);

                    for (int i = 0; i < m_combinedEvtList.Count; i++)
                    {
                        // An event is skipped only when off events are hidden, its State is 1 and
                        // its Type is one of the four activate or deactivate types.
                        if (isShowOffEvents ||
							m_combinedEvtList[i].State != 1 ||
							(m_combinedEvtList[i].Type != EVT.EventType.eActivateMetadata && m_combinedEvtList[i].Type != EVT.EventType.eActivateInputDevice && 
							m_combinedEvtList[i].Type != EVT.EventType.eDeactivateInputDevice && m_combinedEvtList[i].Type != EVT.EventType.eDeactivateMetadata))
                        {
                            itmPos = ConvertTimeToPixelHandler( m_combinedEvtList[i].UtcTimeStamp );

                            if (shouldRemoveEvent)
                            {
                                // Removal also depends on IsEventMarginValid finding the event in
                                // its camera list; if it is not found there, the event stays and
                                // is drawn.
                                if (!IsEventMarginValid(m_combinedEvtList[i], itmPos, eventAreaWidth))
                                {
                                    m_combinedEvtList.RemoveAt(i);
                                    // Stepping back keeps the loop from skipping the element that
                                    // shifted into index i.
                                    i--;
                                    continue;
                                }
                            }

                            // The first event that passes the filter opens the figure and sets
                            // isBegin, so the later branches continue that figure.
                            if (!isBegin)
                            {
                                // The figure starts at the origin and runs along y = 0 to the
                                // first event, then down; later blocks are joined by moves along y
                                // = 0.
                                geoContext.BeginFigure(new Point(0, 0), true, true);
                                geoContext.LineTo(new Point(itmPos, 0), false, false);
                                geoContext.LineTo(new Point(itmPos, eventHeight), false, false);
                                curPos = itmPos + basewidth;
                                isBegin = true;
                            }
                            else if (itmPos - curPos >= 1 && isBegin != false)
                            {
                                // A gap of at least 1 px closes the current block at curPos and
                                // opens a new one at itmPos.
                                geoContext.LineTo(new Point(curPos, eventHeight), false, false);
                                geoContext.LineTo(new Point(curPos, 0), false, false);
                                geoContext.LineTo(new Point(itmPos, 0), false, false);
                                geoContext.LineTo(new Point(itmPos, eventHeight), false, false);
                                curPos = itmPos + basewidth;
                            }
                            else
                            {
                                // Equals itmPos + basewidth. Example with basewidth 4 and events
                                // at 10, 12 and 20: the block opens at 10 with curPos 14; event 12
                                // makes curPos 16; event 20 is 4 px past 16, so blocks [10,16] and
                                // [20,24] result.
                                curPos += basewidth - ( curPos - itmPos);
                            }
                        }
                    }

                    if (isBegin)
                    {
                        // Closes the last open block; the closed figure then returns to the origin
                        // along y = 0.
                        geoContext.LineTo(new Point(curPos, eventHeight), false, false);
                        geoContext.LineTo(new Point(curPos, 0), false, false);
                    }
                }
            }
            // Freezing makes the geometry unmodifiable before it is drawn and stored.
            evtGeometry.Freeze();

            return evtGeometry;
        }

        /// <summary>
        /// Check if event margin is valid
        /// </summary>
        private bool IsEventMarginValid(EventItem evt, double leftMargin, double eventAreaWidth)
        {
            bool isValid = true;
            if (evt != null)
            {
                // Positions inside 0 to eventAreaWidth, both ends included, are always valid.
                if (leftMargin < 0 || leftMargin > eventAreaWidth)
                {
                    GroupEventInfo evtInfo;
                    if (m_groupList.TryGetValue(evt.SsgId, out evtInfo))
                    {
                        List<EventItem> eventList;
                        if (evtInfo.CameraList.TryGetValue(evt.CamId, out eventList))
                        {
                            // Searched with EventItemSortComparer rather than the insert comparer
                            // used when the event was added.
                            EventItemSortComparer sortComparer = new EventItemSortComparer();
                            int newIndex = eventList.BinarySearch(evt, sortComparer);
                            if (newIndex >= 0 && newIndex < eventList.Count)
                            {
                                eventList.RemoveAt(newIndex);

                                // Remove and add again so the updated lists are stored in the group info
                                evtInfo.CameraList.Remove(evt.CamId);
                                evtInfo.CameraList.Add(evt.CamId, eventList);

                                m_groupList.Remove(evt.SsgId);
                                m_groupList.Add(evt.SsgId, evtInfo);

                                // False is returned only after the event has been removed from its
                                // camera list; otherwise the caller keeps the event.
                                isValid = false;
                            }
                        }
                    }
                }
            }
            return isValid;
        }

        /// <summary>
        /// Delete all events
        /// </summary>
        public void DeleteAllEvents()
        {
            m_groupList.Clear();
            m_combinedEvtList.Clear();
        }

        /// <summary>
        /// Delete all events of specified Site
        /// </summary>
        public void DeleteAddedSsEvents(string ssgId, string ssId)
        {
            GroupEventInfo evtInfo;
            if (m_groupList.TryGetValue(ssgId, out evtInfo))
            {
                // We have to perform exception removal before removing, so that we are
                // not loosing the reference to the site service events
                Dictionary<string, List<EventItem>> evtDict = evtInfo.CameraList;

                List<EventItem> evtLst;
                // Only the camera entry keyed by string.Empty is scanned here; other camera lists
                // of the group keep their events.
                if (evtDict.TryGetValue(string.Empty, out evtLst))
                {
                    for (int i = 0; i < evtLst.Count; i++)
                    {
                        if (evtLst[i].SsId.Equals(ssId))
                        {
                            evtLst.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }

            // Unlike the scan above, this removes matching events from every camera in the
            // combined list.
            for(int i = 0; i < m_combinedEvtList.Count; i++)
            {
                EventItem evt = m_combinedEvtList[i];
                if (evt.SsgId.Equals(ssgId) && evt.SsId.Equals(ssId))
                {
                    m_combinedEvtList.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Delete Camera Events which do not map to camera list
        /// </summary>
        public void DeleteSSCamEvents(System.Collections.ObjectModel.Collection<EVT.GroupCameraIds> groupCamIdList)
        {
            GroupEventInfo evtInfo;

            for (int i = 0; i < groupCamIdList.Count; i++)
            {
                if (m_groupList.TryGetValue(groupCamIdList[i].GroupId, out evtInfo))
                {
                    evtInfo.CameraList.Remove(groupCamIdList[i].CameraId);

                    m_groupList.Remove(groupCamIdList[i].GroupId);

                    // A group whose last camera list was removed is not re-added, so empty groups
                    // are dropped.
                    if (evtInfo.CameraList.Count != 0)
                    {
                        m_groupList.Add(groupCamIdList[i].GroupId, evtInfo);
                    }
                }
            }

            for (int i = 0; i < m_combinedEvtList.Count; i++)
            {
                EventItem evt = m_combinedEvtList[i];
                for(int j = 0; j < groupCamIdList.Count; j++)
                {
                    if (evt.CamId == groupCamIdList[j].CameraId)
                    {
                        if (evt.SsgId == groupCamIdList[j].GroupId)
                        {
                            m_combinedEvtList.RemoveAt(i);
                            i--;
                            // Break after a removal so i is stepped back only once for that event.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Return the number of events
        /// </summary>
        public int GetEventCount()
        {
            return m_combinedEvtList.Count;
        }

        /// <summary>
        /// Return camera event list of give group and camera Id
        /// </summary>
        public List<EventItem> RemoveEventsForTransfer(string groupId, string camId)
        {
            List<EventItem> events = null;

            GroupEventInfo evtGrpInfo;
            if(m_groupList.TryGetValue(groupId, out evtGrpInfo))
            {
                if(evtGrpInfo.CameraList.TryGetValue(camId, out events))
                {
                    // The group stays stored even when this was its last camera; the combined list
                    // is not changed here.
                    evtGrpInfo.CameraList.Remove(camId);

                    m_groupList.Remove(groupId);
                    m_groupList.Add(groupId, evtGrpInfo);
                }
            }

            // Null when the group or camera is absent; otherwise the caller now owns the removed
            // list.
            return events;
        }

        /// <summary>
        /// Transfer camera events to comport group info
        /// </summary>
        public void TransferEventList(List<EventItem> evtList, string groupId, string camId)
        {
            GroupEventInfo evtGrpInfo;
            if (!m_groupList.TryGetValue(groupId, out evtGrpInfo))
            {
                evtGrpInfo = new GroupEventInfo();
            }

            evtGrpInfo.CameraList.Remove(camId);
            // Any list already stored for this camera is replaced, not merged.
            evtGrpInfo.CameraList.Add(camId, evtList);

            m_groupList.Remove(groupId);
            m_groupList.Add(groupId, evtGrpInfo);
        }

        /// <summary>
        /// Update the combined event list for effecting changed event position
        /// after activstate changed
        /// </summary>
        public void UpdateEvtListForDisplay()
        {
            EventItemInsertPixelComparer insertComparer = new EventItemInsertPixelComparer(ConvertTimeToPixelHandler);

            m_combinedEvtList.Clear();

            foreach(GroupEventInfo grpInfo in m_groupList.Values)
            {
                Dictionary<string, List<EventItem>>.ValueCollection evtLstVals = grpInfo.CameraList.Values;

                foreach (List<EventItem> evtLst in evtLstVals)
                {
                    for(int i = 0; i < evtLst.Count; i++)
                    {
                        // Events comparing equal to one already present are dropped, including
                        // equal events from different cameras.
                        int itmLoc = m_combinedEvtList.BinarySearch(evtLst[i], insertComparer);

                        if (itmLoc < 0)
                        {
                            m_combinedEvtList.Insert(~itmLoc, evtLst[i]);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Determine if a hit item can be played back.
        /// geometry.isempty <-- if there is events in the list
        /// geometry.fillContains <-- if the events is directly left (due to tooltips display, yPosition is 10) of the tracker.
        /// </summary>
        public EventItem GetHitEventItem(double xPos, DateTime dateTimeToHit)
        {
            // geometry will be empty when isShowoffEvents flags are false, and there is nothing to display in Events.
            if (m_geometry != null && m_geometry.FillContains(new Point(xPos, 10)) && m_combinedEvtList.Count != 0)
            {
                EventItem evt = new EventItem(dateTimeToHit.ToLocalTime());
                evt.UtcTimeStamp = dateTimeToHit;

                EventItemSortComparer sortComparer = new EventItemSortComparer();

                // Assumes the combined list is also ordered for EventItemSortComparer, since the
                // nearest-neighbour step below compares UtcTimeStamp values.
                int eventLoc = m_combinedEvtList.BinarySearch(evt, sortComparer);

                // no exact match, try to search 2 nearest closest element
                if (eventLoc < 0)
                {
                    eventLoc = ~eventLoc;

                    // last position
                    if (eventLoc == m_combinedEvtList.Count)
                    {
                        // A probe later than every event resolves to the last one.
                        eventLoc--;
                    }
                    // first position has no previous element to compare with
                    else if (eventLoc > 0)
                    {
                        // These compare the next event and the previous event with the probe.
                        // Example: previous 10:00:00, next 10:00:06 and probe 10:00:02 give 4 s
                        // against 2 s, so the previous event is chosen; on a tie the next event is
                        // kept.
                        TimeSpan backwardGap = m_combinedEvtList[eventLoc].UtcTimeStamp.Subtract(dateTimeToHit);
                        TimeSpan forwardGap = dateTimeToHit.Subtract(m_combinedEvtList[eventLoc - 1].UtcTimeStamp);

                        if (backwardGap.CompareTo(forwardGap) > 0)
                        {
                            eventLoc--;
                        }
                    }
                }

                // An insertion point of 0 falls through unchanged and returns the first event.
                return m_combinedEvtList[eventLoc];
            }

            return null;
        }

        #endregion
    }
}
