/*
 * Draws two timeline strips: a filmstrip-patterned band where video is available and a
 * waveform-patterned band where audio is available. Events are filed by group id and camera id
 * into an active and an inactive dictionary, kept sorted, moved between the two by
 * UpdateActiveState and pruned by UpdateLimits. DrawVideoAudioDisplay walks only the active events
 * and turns recording start, stop and continue events into time ranges. It merges those ranges
 * into two lists clipped to the display window and converts each list, through the pixel
 * delegates, into one filled geometry per strip. Drawing depends on SetDelegatesProperties for the
 * pixel conversions and on UpdateLimits for the display window; with the default window every
 * range is dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using CMN = ViewerComm.CMN;

namespace Viewer
{
    public sealed partial class AvailableVideoAudio : FrameworkElement
    {
        /// <summary>
        /// Each video tile is FilmstripHoleDimension + FilmstripHoleGap = 9 pixels wide, with one
        /// hole near the top and one near the bottom.
        /// </summary>
        const double FilmstripHoleDimension = 5;
        const double FilmstripHoleGap = 4;
        const double FilmstripHoleTopMargin = 4;
        const double FilmstripHoleBottomMarginHelper = 9;        //9 = 4 + 5(FilmstripHoleDimension)
        /// <summary>
        /// Width of the audio tile plate; the brush viewport adds 2 × FilmstripHoleTopMargin, so
        /// each audio tile is 106 pixels wide.
        /// </summary>
        const double AudioFilmStripWidth = 98;
        const double AudioBottomMargin = 10;
        /// <summary>
        /// AudioLineWidth is the pen width of each waveform line. In CreateStreamGeometry it is
        /// also the smallest pixel gap that keeps two ranges as separate rectangles.
        /// </summary>
        const double AudioLineWidth = 1;
        const double AudioLineOffset = 1;
        /// <summary>
        /// Separator between the fields of EventSpecificData; Split uses its characters, so each
        /// '&amp;' starts a new field.
        /// </summary>
        const string EventSpecificInfoSeparator = "&";

        /// <summary>
        /// Holds the two visuals in drawing order, video then audio, and is what GetVisualChild and
        /// VisualChildrenCount expose to WPF.
        /// </summary>
        VisualCollection m_visList;
        DrawingVisual m_visVideo;
        DrawingVisual m_visAudio;
        /// <summary>
        /// Keyed by SsgId; each GroupEventInfo.CameraList maps CamId to that camera's events in
        /// EventItemInsertComparer order. Only the active dictionary is drawn.
        /// </summary>
        Dictionary<string, GroupEventInfo> m_activeGroupList;
        Dictionary<string, GroupEventInfo> m_inActiveGroupList;
        /// <summary>
        /// Pixel height shared by both strips, used for the geometry and for building the brushes.
        /// </summary>
        double m_evtHeight;
        /// <summary>
        /// Set by SetDelegatesProperties; CreateStreamGeometry calls both for every range, so they
        /// must be set before anything non-empty is drawn.
        /// </summary>
        ConvertTimeToPixelDelegate ConvertTimeToPixelHandler;
        ConvertSpanToPixelDelegate ConvertSpanToPixelHandler;
        /// <summary>
        /// Display window from UpdateLimits, used to clip every range. Until it is set both ends
        /// are DateTime.MinValue, and every range is rejected.
        /// </summary>
        DateTime m_displayStart;
        DateTime m_displayEnd;
        /// <summary>
        /// Range lists rebuilt on each DrawVideoAudioDisplay; AddRangeToList keeps them ordered by
        /// start.
        /// </summary>
        List<EVT.DateTimeRange> m_rangeVideo;
        List<EVT.DateTimeRange> m_rangeAudio;
        /// <summary>
        /// Height the cached brushes were built for; PrepareDrawingBrush rebuilds them when
        /// m_evtHeight differs from it.
        /// </summary>
        double m_brushHeight;
        DrawingBrush m_videoBrush;
        DrawingBrush m_audioBrush;
        /// <summary>
        /// Audio flag (1 means audio) carried from event to event while CreateVideoAudioRanges
        /// walks the events. ParseRecordingSpecificInfo writes it, the end of
        /// AnalyzeRecordingContinueEvent writes it, and the range methods read it. It is not reset
        /// between lists or between draws.
        /// </summary>
        int m_isRecordingAudioAvailable;

        /// <summary>
        /// Kinds of recording-continue event, chosen in ParseRecContinueSpecificInfo by exact name;
        /// None covers an empty or unrecognised name.
        /// </summary>
        enum RecordingContinueType
        {
            None,
            NewFile,
            Periodic,
            RecChanged
        }

        /// <summary>
        /// Pixel heights of the waveform lines in one audio tile, drawn left to right 2 pixels
        /// apart from x = 1. With these 49 entries the last line sits at x = 1 + 48 × 2 = 97,
        /// inside the 98-pixel plate.
        /// </summary>
        double[] audioDimension = new double[] 
        {
            2.0 , 7.0 , 20.0 , 22.0 , 19.0, 18.0, 4.0, 
            5.0 , 17.0 , 11.0 , 13.0 , 10.0 ,12.0, 12.0,
            13.0 , 11.0 , 19.0 , 18.0 , 6.0, 6.0, 7.0, 
            9.0 , 2.0 , 5.0 , 6.0, 2.0, 5.0, 
            17.0 , 20.0 , 19.0 , 17.0 , 14.0 , 10.0 , 6.0, 
            11.0 , 15.0 , 14.0 , 13.0 , 10.0 , 11.0 , 22.0, 
            15.0 , 21.0 , 27.0 , 24.0 , 7.0,  5.0, 22.0,
            22.0 
        };
     
        /// <summary>
        /// Both visuals are created once and reused; each draw reopens them with RenderOpen instead
        /// of adding new children.
        /// </summary>
        public AvailableVideoAudio()
        {
            InitializeComponent();

            m_visList = new VisualCollection(this);
            m_visVideo = new DrawingVisual();
            m_visAudio = new DrawingVisual();
            m_visList.Add(m_visVideo);
            m_visList.Add(m_visAudio);

            m_activeGroupList = new Dictionary<string, GroupEventInfo>();
            m_inActiveGroupList = new Dictionary<string, GroupEventInfo>();
            m_rangeVideo = new List<EVT.DateTimeRange>();
            m_rangeAudio = new List<EVT.DateTimeRange>();
        }

        /// <summary>
        /// WPF asks for children by index from 0 to VisualChildrenCount - 1. Index 0 is the video
        /// strip and index 1 the audio strip, so audio renders over video.
        /// </summary>
        protected override System.Windows.Media.Visual GetVisualChild(int index)
        {
            return m_visList[index];
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return m_visList.Count;
            }
        }

        /// <summary>
        /// The delegates map a time to an x position and a duration to a width in pixels. They are
        /// only stored here and are called during drawing.
        /// </summary>
        public void SetDelegatesProperties(ConvertTimeToPixelDelegate timeToPix, ConvertSpanToPixelDelegate spanToPix)
        {
            ConvertTimeToPixelHandler = timeToPix;
            ConvertSpanToPixelHandler = spanToPix;
        }

        /// <summary>
        /// Takes effect on the next draw, where a changed height also forces both brushes to be
        /// rebuilt.
        /// </summary>
        public void SetFilmstripHeight(double height)
        {
            m_evtHeight = height;
        }

        /// <summary>
        /// Any state other than Active files the event as inactive.
        /// </summary>
        public void AddEvent(EventItem evtItem, EventActiveState evtState)
        {
            if (evtState == EventActiveState.Active)
                AddToEventGroup(evtItem, ref m_activeGroupList);
            else
                AddToEventGroup(evtItem, ref m_inActiveGroupList);
        }

        /// <summary>
        /// Finds or creates the group for SsgId and the camera list for CamId, then inserts at the
        /// position BinarySearch returns, which keeps the list in EventItemInsertComparer order. If
        /// the comparer reports an equal event already present, the new one is dropped. The group
        /// is written back or added even when nothing was inserted.
        /// </summary>
        private void AddToEventGroup(EventItem evtItem, ref Dictionary<string, GroupEventInfo> groupDict)
        {
            GroupEventInfo grpInfo;
            if (!groupDict.TryGetValue(evtItem.SsgId, out grpInfo))
                grpInfo = new GroupEventInfo();

            List<EventItem> evtList;
            if(!grpInfo.CameraList.TryGetValue(evtItem.CamId, out evtList))
                evtList = new List<EventItem>();

            EventItemInsertComparer evtItemInsertComparer = new EventItemInsertComparer();

            // A negative result is the bitwise complement of the insertion point, so -3 means
            // insert at index 2. A new, empty list always gives -1, and its first event goes at 0.
            int idx = evtList.BinarySearch(evtItem, evtItemInsertComparer);
            if (idx < 0)
            {
                evtList.Insert(~idx, evtItem);                    
                // A newly created camera list only reaches the group here, so this step is what
                // stores the first event of a camera.
                if (grpInfo.CameraList.ContainsKey(evtItem.CamId))
                    grpInfo.CameraList[evtItem.CamId] = evtList;
                else
                    grpInfo.CameraList.Add(evtItem.CamId, evtList);           
            }

            // A newly created group likewise only enters the dictionary here.
            if (groupDict.ContainsKey(evtItem.SsgId))
                groupDict[evtItem.SsgId] = grpInfo;
            else
                groupDict.Add(evtItem.SsgId, grpInfo);
        }

        /// <summary>
        /// Clears both dictionaries; the drawn strips and range lists stay as they are until the
        /// next DrawVideoAudioDisplay.
        /// </summary>
        public void DeleteAllEvents()
        {
            m_activeGroupList.Clear();
            m_inActiveGroupList.Clear();
        }

        /// <summary>
        /// Applied to both dictionaries, so the events go whatever their active state.
        /// </summary>
        public void DeleteSsEvents(string ssgId, string ssId)
        {
            DeleteSsEvents(ssgId, ssId, m_activeGroupList);
            DeleteSsEvents(ssgId, ssId, m_inActiveGroupList);
        }

        /// <summary>
        /// Only the camera list keyed by string.Empty is searched, so events filed under a
        /// non-empty CamId are untouched. Matches are removed in place, and emptied lists and
        /// groups stay in the dictionary.
        /// </summary>
        private void DeleteSsEvents(string ssgId, string ssId, Dictionary<string, GroupEventInfo> groupDict)
        {
            GroupEventInfo groupInfo;
            if (groupDict.TryGetValue(ssgId, out groupInfo))
            {
                Dictionary<string, List<EventItem>> camDict = groupInfo.CameraList;

                List<EventItem> evtList;
                if (camDict.TryGetValue(string.Empty, out evtList))
                {
                    for (int i = 0; i < evtList.Count; i++)
                    {
                        if (evtList[i].SsId.Equals(ssId))
                        {
                            evtList.RemoveAt(i);
                            // Steps back after RemoveAt so the element that slid into position i
                            // is checked too.
                            --i;
                        }
                    }
                }
            }
        }

        public void DeleteSSCamEvents(Collection<EVT.GroupCameraIds> groupCamIdList)
        {
            DeleteSSCamEventsOnGroup(groupCamIdList, ref m_activeGroupList);
            DeleteSSCamEventsOnGroup(groupCamIdList, ref m_inActiveGroupList);
        }

        /// <summary>
        /// For each (group, camera) pair, drops that camera's list. The group is removed and
        /// re-added only if cameras remain, so a group left with no cameras disappears. Pairs whose
        /// group is absent are ignored.
        /// </summary>
        private void DeleteSSCamEventsOnGroup(Collection<EVT.GroupCameraIds> groupCamIdList, ref Dictionary<string, GroupEventInfo> groupDict)
        {
            GroupEventInfo grpInfo;
            for (int i = 0; i < groupCamIdList.Count; i++)
            {
                if (groupDict.TryGetValue(groupCamIdList[i].GroupId, out grpInfo))
                {
                    grpInfo.CameraList.Remove(groupCamIdList[i].CameraId);
                    groupDict.Remove(groupCamIdList[i].GroupId);
                    if (grpInfo.CameraList.Count != 0)
                        groupDict.Add(groupCamIdList[i].GroupId, grpInfo);
                }
            }
        }   

        /// <summary>
        /// groupCamList holds the group/camera pairs that should be active, matched through
        /// VWListComparer. Pairs are gathered first and moved afterwards, because a dictionary
        /// cannot be changed while it is being enumerated. An empty groupCamList makes nothing go
        /// inactive and brings every inactive camera back, so all events end up active.
        /// </summary>
        public void UpdateActiveState(List<CMN.GroupCamCount> groupCamList)
        {
            List<EventItem> evtList;
            Collection<EVT.GroupCameraIds> groupCamIds = new Collection<EVT.GroupCameraIds>();
            foreach (KeyValuePair<string, GroupEventInfo> item in m_activeGroupList)
            {
                GroupEventInfo grpInfo = item.Value;
                foreach (KeyValuePair<string, List<EventItem>> camItem in grpInfo.CameraList)
                {
                    CMN.GroupCamCount grpCamInfo = new CMN.GroupCamCount(item.Key, camItem.Key);
                    int itemIdx = groupCamList.FindIndex(new CMN.VWListComparer(grpCamInfo).Match);
                    // Active cameras absent from a non-empty list become inactive.
                    if (groupCamList.Count > 0 && itemIdx == -1)
                        groupCamIds.Add(new EVT.GroupCameraIds(item.Key, camItem.Key));
                }
            }

            for (int i = 0; i < groupCamIds.Count; i++)
            {
                evtList = RemoveEventsForTransfer(groupCamIds[i].GroupId, groupCamIds[i].CameraId, ref m_activeGroupList);
                if (evtList != null)
                    TransferEventList(evtList, groupCamIds[i].GroupId, groupCamIds[i].CameraId, ref m_inActiveGroupList);
            }

            groupCamIds.Clear();
            foreach (KeyValuePair<string, GroupEventInfo> item in m_inActiveGroupList)
            {
                GroupEventInfo grpInfo = item.Value;
                foreach (KeyValuePair<string, List<EventItem>> camItem in grpInfo.CameraList)
                {
                    CMN.GroupCamCount grpCamInfo = new CMN.GroupCamCount(item.Key, camItem.Key);
                    int itemIdx = groupCamList.FindIndex(new CMN.VWListComparer(grpCamInfo).Match);
                    // Inactive cameras return when listed, or all of them when the list is empty.
                    if (groupCamList.Count == 0 || itemIdx != -1)
                        groupCamIds.Add(new EVT.GroupCameraIds(item.Key, camItem.Key));
                }
            }

            for (int i = 0; i < groupCamIds.Count; i++)
            {
                evtList = RemoveEventsForTransfer(groupCamIds[i].GroupId, groupCamIds[i].CameraId, ref m_inActiveGroupList);
                if (evtList != null)
                    TransferEventList(evtList, groupCamIds[i].GroupId, groupCamIds[i].CameraId, ref m_activeGroupList);
            }
        }

        /// <summary>
        /// Detaches and returns a camera's event list, or null if the group or camera is absent.
        /// The group stays in the dictionary even when its last camera is taken.
        /// </summary>
        private List<EventItem> RemoveEventsForTransfer(string groupId, string camId, ref Dictionary<string, GroupEventInfo> groupDict)
        {
            List<EventItem> evtList = null;
            GroupEventInfo grpInfo;
            if (groupDict.TryGetValue(groupId, out grpInfo))
                if (grpInfo.CameraList.TryGetValue(camId, out evtList))
                {
                    grpInfo.CameraList.Remove(camId);
                    groupDict.Remove(groupId);
                    groupDict.Add(groupId, grpInfo);
                }
            return evtList;
        }

        /// <summary>
        /// Creates the target group if needed. Any list already stored for that camera in the
        /// target is replaced, not merged.
        /// </summary>
        private void TransferEventList(List<EventItem> evtList, string groupId, string camId, ref Dictionary<string, GroupEventInfo> groupDict)
        {
            GroupEventInfo grpInfo;
            if(!groupDict.TryGetValue(groupId, out grpInfo))
                grpInfo = new GroupEventInfo();
            grpInfo.CameraList.Remove(camId);
            grpInfo.CameraList.Add(camId, evtList);
            groupDict.Remove(groupId);
            groupDict.Add(groupId, grpInfo);
        }

        /// <summary>
        /// Prunes old events in both dictionaries using zoomOutStart and records the display window
        /// that later clips every range.
        /// </summary>
        public void UpdateLimits(DateTime zoomOutStart, DateTime zoomOutEnd, DateTime dispStart, DateTime dispEnd)
        {
            UpdateLimitsOnGroup(zoomOutStart, ref m_activeGroupList);            
            UpdateLimitsOnGroup(zoomOutStart, ref m_inActiveGroupList);            
            m_displayStart = dispStart;
            m_displayEnd = dispEnd;
        }
                
        /// <summary>
        /// Removes from each camera list every event that sorts at or before start under
        /// EventItemSortComparer, searching with a probe EventItem that carries start. Lists are
        /// changed inside the loop, which is allowed because only list contents change and the
        /// dictionaries do not.
        /// </summary>
        private void UpdateLimitsOnGroup(DateTime start, ref Dictionary<string, GroupEventInfo> groupDict)
        {
            foreach (KeyValuePair<string, GroupEventInfo> item in groupDict)
            {
                GroupEventInfo grpInfo = item.Value;                
                foreach (KeyValuePair<string, List<EventItem>> camItem in grpInfo.CameraList)
                {                    
                    EventItem itemStart = new EventItem(start.ToLocalTime());
                    itemStart.UtcTimeStamp = start;
                    int index = camItem.Value.BinarySearch(itemStart, new EventItemSortComparer());
                    // Not found: ~index is where start would go, so index - 1 is the last event
                    // before it. An insertion point of 2 gives 1, and events 0 and 1 are removed;
                    // an insertion point of 0 gives -1, and nothing is removed. An exact match at
                    // i removes events 0 through i.
                    if (index < 0)
                    {
                        index = ~index;
                        index--;
                    }
                    if (index >= 0 && index < camItem.Value.Count)
                        camItem.Value.RemoveRange(0, index + 1);
                }
            }
        }

        /// <summary>
        /// Merges a range into a list ordered by start. The range is first clipped to the display
        /// window and dropped if none of it is visible. From the search position, later ranges that
        /// the new one reaches are absorbed, its end is extended to the end of the last one it
        /// touches, and the result replaces them at that position.
        /// </summary>
        private void AddRangeToList(EVT.DateTimeRange newRange, ref List<EVT.DateTimeRange> rangeList)
        {
            if (!GetRangeWithinDisplayRange(ref newRange))
                return;

            if (rangeList.Count == 0)
                rangeList.Add(newRange);
            else
            {
                // Position where the new range would go under RangeStartInsertComparer; a negative
                // result is complemented into the insertion point.
                int index = rangeList.BinarySearch(newRange, new RangeStartInsertComparer());
                if (index < 0)
                    index = ~index;

                // Only the range at the found position is tested for containing the new start; if
                // it does, the merged range takes that range's start.
                if (index < rangeList.Count)
                {
                    if (newRange.Start >= rangeList[index].Start && newRange.Start <= rangeList[index].End)
                    {
                        EVT.DateTimeRange timeRange = rangeList[index];
                        newRange.Start = timeRange.Start;
                    }
                }

                // Walks right from index. Example: list (0,5),(10,15),(20,25) and new (8,22)
                // placed at index 1. At cnt 1 the end 22 is past 15, so the walk continues; at cnt
                // 2 the end falls in (20,25) and becomes 25. Two ranges are then removed and
                // (8,25) is inserted, giving (0,5),(8,25).
                int idx = -1;
                for (int cnt = index; cnt < rangeList.Count; cnt++)
                {
                    int removeRange = 0;
                    // New end inside this range: absorb ranges index through cnt and take this
                    // range's end.
                    if (newRange.End >= rangeList[cnt].Start && newRange.End <= rangeList[cnt].End)
                    {
                        EVT.DateTimeRange timeRange = rangeList[cnt];
                        newRange.End = timeRange.End;
                        idx = cnt;
                        removeRange = idx - index + 1;
                    }
                    else if (newRange.End < rangeList[cnt].Start)
                    {
                        // New end before this range: absorb only index through cnt - 1; when cnt
                        // equals index nothing is removed and the range is simply inserted.
                        idx = cnt;
                        if (index != idx)
                            removeRange = idx - index;
                        else
                            removeRange = 0;
                    }
                    if (idx != -1)
                    {
                        rangeList.RemoveRange(index, removeRange);
                        rangeList.Insert(index, newRange);
                        break;
                    }
                }
                // The new end passed every remaining range, so all of them are absorbed and the
                // merged range is appended.
                if (idx == -1)
                {
                    rangeList.RemoveRange(index, rangeList.Count - index);
                    rangeList.Insert(rangeList.Count, newRange);
                }
            }
        }

        /// <summary>
        /// Clips a range to the display window and returns false if none of it is visible. With a
        /// window of 10:00–11:00, 09:30–10:15 becomes 10:00–10:15, 10:45–11:30 becomes 10:45–11:00,
        /// and 09:00–12:00 becomes 10:00–11:00. 11:00–11:30 is rejected, because a start equal to
        /// the window end fails the first test.
        /// </summary>
        private bool GetRangeWithinDisplayRange(ref EVT.DateTimeRange newRange)
        {
            if ((newRange.Start >= m_displayStart && newRange.Start < m_displayEnd))
            {
                if (newRange.End > m_displayEnd)
                    newRange.End = m_displayEnd;
                return true;
            }
            else if ((newRange.End > m_displayStart && newRange.End <= m_displayEnd))
            {
                if (newRange.Start < m_displayStart)
                    newRange.Start = m_displayStart;
                return true;
            }
            else if (newRange.Start < m_displayStart && newRange.End > m_displayEnd)
            {
                newRange.Start = m_displayStart;
                newRange.End = m_displayEnd;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds both range lists from active events only. Each camera's events are split by
        /// SsId in their original order, and each sub-list is walked with its previous and next
        /// neighbours, which decide how far a range extends. Video events with State 1 and 0 count
        /// as recording start and stop; events of other kinds are skipped.
        /// </summary>
        private void CreateVideoAudioRanges()
        {
            Dictionary<string, List<EventItem>> evtListBySS = null;
            EventItem evtPrev = null;
            EventItem evtNext = null;
            EventItem evtCurr = null;

            foreach (KeyValuePair<string, GroupEventInfo> item in m_activeGroupList)
            {
                GroupEventInfo groupInfo = item.Value;                
                foreach (KeyValuePair<string, List<EventItem>> camItem in groupInfo.CameraList)
                {
                    evtListBySS = new Dictionary<string, List<EventItem>>();
                    FilterEventListBySS(camItem.Value, ref evtListBySS);
                    foreach (List<EventItem> evtList in evtListBySS.Values)
                    {
                        if (evtList != null)
                        {
                            evtNext = null;
                            evtPrev = null;
                            for (int idx = 0; idx < evtList.Count; ++idx)
                            {
                                evtCurr = evtList[idx];
                                if (idx + 1 < evtList.Count)
                                    evtNext = evtList[idx + 1];
                                else
                                    evtNext = null;
                                if (idx - 1 >= 0)
                                    evtPrev = evtList[idx - 1];
                                else
                                    evtPrev = null;

                                if ((evtCurr.Type == EVT.EventType.Video) && (evtCurr.State == 1))
                                    AnalyzeRecordingStartedEvent(evtCurr, evtNext);
                                else if ((evtCurr.Type == EVT.EventType.Video) && (evtCurr.State == 0))
                                    AnalyzeRecordingStoppedEvent(evtPrev, evtCurr);
                                else if (evtCurr.Type == EVT.EventType.RecordingContinueEvent)
                                    AnalyzeRecordingContinueEvent(evtPrev, evtCurr, evtNext);
                            }
                        }
                    }
                }
            }            
        }

        /// <summary>
        /// The parsed pre-event seconds move the start back, and the range runs to the next event
        /// or for one hour. A start at 12:00:00 with info 10&amp;1 and a next event at 12:30:00
        /// gives 11:59:50–12:30:00 in both lists, since the 30 min 10 s gap is within 1 h 5 min.
        /// </summary>
        private void AnalyzeRecordingStartedEvent(EventItem evtCurr, EventItem evtNext)
        {
            int preEventDuration = 0;
            ParseRecordingSpecificInfo(evtCurr.EventSpecificData, out preEventDuration);

            DateTime evtDateTimeStart = evtCurr.UtcTimeStamp;
            evtDateTimeStart = evtDateTimeStart.AddSeconds(-preEventDuration);
            AddTimeRangeToRight(evtDateTimeStart, evtNext, m_isRecordingAudioAvailable);
        }

        /// <summary>
        /// The parsed post-event seconds move the end forward, and the range reaches back to the
        /// previous event or one hour. The parse also overwrites m_isRecordingAudioAvailable with
        /// this event's flag.
        /// </summary>
        private void AnalyzeRecordingStoppedEvent(EventItem evtPrev, EventItem evtCurr)
        {
            int postEventDuration = 0;
            ParseRecordingSpecificInfo(evtCurr.EventSpecificData, out postEventDuration);

            DateTime evtDateTimeEnd = evtCurr.UtcTimeStamp;
            evtDateTimeEnd = evtDateTimeEnd.AddSeconds(postEventDuration);
            AddTimeRangeToLeft(evtDateTimeEnd, evtPrev, m_isRecordingAudioAvailable);
        }

        /// <summary>
        /// Parses the event's type, audio flag and pre-event seconds. For RecChanged,
        /// isAudioAvailable is the audio flag for the stretch before the event: an unchanged flag
        /// keeps its value, and a change to no audio gives 1. A change to audio gives 1 with a
        /// pre-event buffer and 0 without one. Other types simply use hasAudio.
        /// </summary>
        private void AnalyzeRecordingContinueEvent(EventItem evtPrev, EventItem evtCurr, EventItem evtNext)
        {
            RecordingContinueType recContinueType = RecordingContinueType.None;
            int hasAudio = 0;
            int preEventDuration = 0;
            int isAudioAvailable = 0;

            ParseRecContinueSpecificInfo(evtCurr.EventSpecificData, ref recContinueType, ref hasAudio, ref preEventDuration);
            if (recContinueType == RecordingContinueType.RecChanged)
            {
                if (hasAudio == m_isRecordingAudioAvailable)
                    isAudioAvailable = m_isRecordingAudioAvailable;
                else if (hasAudio == 0 || ((m_isRecordingAudioAvailable == 0) && (hasAudio == 1) && (preEventDuration > 0)))
                    isAudioAvailable = 1;

                // The pre-event buffer before a RecChanged becomes its own video range. It goes
                // into the audio list only when audio was off and this event turns it on.
                if (preEventDuration > 0)
                {
                    DateTime evtDateTimeStart = evtCurr.UtcTimeStamp;
                    evtDateTimeStart = evtDateTimeStart.AddSeconds(-preEventDuration);

                    EVT.DateTimeRange timeRange = new EVT.DateTimeRange();
                    timeRange.Start = evtDateTimeStart;
                    timeRange.End = evtCurr.UtcTimeStamp;

                    AddRangeToList(timeRange, ref m_rangeVideo);
                    if (m_isRecordingAudioAvailable == 0 && isAudioAvailable == 1)
                        AddRangeToList(timeRange, ref m_rangeAudio);
                }
            }
            else
                isAudioAvailable = hasAudio;

            // The left range is added only when there is no pre-event buffer and the event does
            // not start a new file, using the flag worked out above. Example: with the flag at 1
            // and info RecChanged&0&0, isAudioAvailable is 1, so the left range goes to both
            // lists, the right range only to video, and the flag becomes 0.
            if ((preEventDuration == 0) && (recContinueType != RecordingContinueType.NewFile))
                AddTimeRangeToLeft(evtCurr.UtcTimeStamp, evtPrev, isAudioAvailable);

            AddTimeRangeToRight(evtCurr.UtcTimeStamp, evtNext, hasAudio);
            // Stored so the events that follow in this walk see the new audio state.
            m_isRecordingAudioAvailable = hasAudio;
        }

        /// <summary>
        /// Adds a range ending at evtDateTime to the video list, and to the audio list when the
        /// flag is 1. It starts at the previous event if that is at most 1 h 5 min earlier,
        /// otherwise one hour back. With a previous event at 10:00, an event at 11:03 gives
        /// 10:00–11:03, and one at 11:10 gives 10:10–11:10.
        /// </summary>
        private void AddTimeRangeToLeft(DateTime evtDateTime, EventItem evtPrev, int isAudioAvailable)
        {
            EVT.DateTimeRange timeRange = new EVT.DateTimeRange();
            TimeSpan span = new TimeSpan(1, 5, 0);

            if (evtPrev != null)
            {
                if (evtDateTime.Subtract(evtPrev.UtcTimeStamp).CompareTo(span) <= 0)
                {
                    timeRange.Start = evtPrev.UtcTimeStamp;
                    timeRange.End = evtDateTime;
                }
                else
                {
                    timeRange.Start = evtDateTime.AddHours(-1);
                    timeRange.End = evtDateTime;
                }
            }
            else
            {
                timeRange.Start = evtDateTime.AddHours(-1);
                timeRange.End = evtDateTime;
            }
            AddRangeToList(timeRange, ref m_rangeVideo);
            if (isAudioAvailable == 1)
                AddRangeToList(timeRange, ref m_rangeAudio);
        }

        /// <summary>
        /// Mirror of AddTimeRangeToLeft: the range starts at evtDateTime and ends at the next event
        /// if that is within 1 h 5 min. Otherwise it ends one hour later, as it also does when
        /// there is no next event.
        /// </summary>
        private void AddTimeRangeToRight(DateTime evtDateTime, EventItem evtNext, int isAudioAvailable)
        {
            EVT.DateTimeRange timeRange = new EVT.DateTimeRange();
            TimeSpan span = new TimeSpan(1, 5, 0);

            if (evtNext != null)
            {
                TimeSpan actSpan = evtNext.UtcTimeStamp.Subtract(evtDateTime);
                if (actSpan.CompareTo(span) <= 0)
                {
                    timeRange.Start = evtDateTime;
                    timeRange.End = evtNext.UtcTimeStamp;
                }
                else
                {
                    timeRange.Start = evtDateTime;
                    timeRange.End = evtDateTime.AddHours(1);
                }
            }
            else
            {
                timeRange.Start = evtDateTime;
                timeRange.End = evtDateTime.AddHours(1);
            }
            AddRangeToList(timeRange, ref m_rangeVideo);
            if(isAudioAvailable == 1)
                AddRangeToList(timeRange, ref m_rangeAudio);
        }

        /// <summary>
        /// Expects exactly two fields, the pre- or post-event seconds and an audio flag; any other
        /// shape, or a field that fails to parse, leaves 0. It resets m_isRecordingAudioAvailable
        /// first, so each start or stop event sets the shared flag anew.
        /// </summary>
        private void ParseRecordingSpecificInfo(string info, out int preEventDuration)
        {
            preEventDuration = 0;
            m_isRecordingAudioAvailable = 0;

            if (!string.IsNullOrEmpty(info))
            {
                String[] specificInfo = info.Split(EventSpecificInfoSeparator.ToCharArray());
                if (specificInfo.Length == 2)
                {
                    int.TryParse(specificInfo[0], out preEventDuration);
                    int.TryParse(specificInfo[1], out m_isRecordingAudioAvailable);
                }
            }
        }

        /// <summary>
        /// Three fields give the type, the audio flag and the pre-event seconds; anything else is
        /// taken whole as the type name, with audio 0. preEventDuration is not reset here, so the
        /// caller's initial 0 stands when it is not parsed.
        /// </summary>
        private void ParseRecContinueSpecificInfo(string info, ref RecordingContinueType recContinueType, ref int hasAudio, ref int preEventDuration)
        {
            recContinueType = RecordingContinueType.None;
            hasAudio = 0;
            string recContinueTypeStr = string.Empty;

            if (!string.IsNullOrEmpty(info))
            {
                String[] specificInfo = info.Split(EventSpecificInfoSeparator.ToCharArray());
                if (specificInfo.Length == 3)
                {
                    recContinueTypeStr = specificInfo[0];
                    int.TryParse(specificInfo[1], out hasAudio);
                    int.TryParse(specificInfo[2], out preEventDuration);
                }
                else
                    recContinueTypeStr = info;
              
                switch (recContinueTypeStr)
                {
                    case "NewFile":
                        {
                            recContinueType = RecordingContinueType.NewFile;
                            break;
                        }
                    case "Periodic":
                        {
                            recContinueType = RecordingContinueType.Periodic;
                            break;
                        }
                    case "RecChanged":
                        {
                            recContinueType = RecordingContinueType.RecChanged;
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Builds one closed, filled figure whose area is the union of one rectangle from y = 0 to
        /// m_evtHeight per range. The path runs along the top, drops at each range start, climbs
        /// back at its end, and closes to (0,0) along the top edge. DrawVideoAudioDisplay draws it
        /// with no pen, so only the fill shows. The geometry is frozen even when empty.
        /// </summary>
        private void CreateStreamGeometry(ref StreamGeometry geomVideo, List<EVT.DateTimeRange> rangeVideo)
        {            
            if (rangeVideo.Count != 0)
            {                
                geomVideo.FillRule = FillRule.EvenOdd;
                using (StreamGeometryContext ctx = geomVideo.Open())
                {
                    TimeSpan span;
                    double width;
                    double leftMargin;
                    double finalEndX = 0;
                    EVT.DateTimeRange videoRange;
                    bool isFirst = false;
                    for (int cnt = 0; cnt < rangeVideo.Count; ++cnt)
                    {
                        videoRange = rangeVideo[cnt];
                        span = videoRange.End - videoRange.Start;
                        width = ConvertSpanToPixelHandler(span);

                        // Ranges narrower than one pixel are skipped entirely.
                        if(width < 1)
                            continue;

                        leftMargin = ConvertTimeToPixelHandler(videoRange.Start);
                        if (!isFirst)
                        {
                            ctx.BeginFigure(new Point(0, 0), true /* is filled */, true /* is closed */);
                            ctx.LineTo(new Point(leftMargin, 0), false, false);
                            ctx.LineTo(new Point(leftMargin, m_evtHeight), false, false);
                            finalEndX = leftMargin + width;
                            isFirst = true;
                        }
                        else
                        {
                            // A gap of at least AudioLineWidth (1 px) closes the current rectangle
                            // and opens a new one. A range at x 10–40 followed by one at 45–60
                            // gives two rectangles; followed instead by one at 40.5–60, it gives a
                            // single rectangle extended to 60.
                            if (leftMargin - finalEndX >= AudioLineWidth && isFirst != false)
                            {
                                ctx.LineTo(new Point(finalEndX, m_evtHeight), false, false);
                                ctx.LineTo(new Point(finalEndX, 0), false, false);
                                ctx.LineTo(new Point(leftMargin, 0), false, false);
                                ctx.LineTo(new Point(leftMargin, m_evtHeight), false, false);
                                finalEndX = leftMargin + width;
                            }
                            else
                            {
                                // Works out to leftMargin + width: the current rectangle is
                                // extended to this range's end.
                                finalEndX = finalEndX + (width - (finalEndX - leftMargin));
                            }
                        }
                    }
                    // Closes the last open rectangle; if every range was skipped, no figure was
                    // begun.
                    if (isFirst)
                    {
                        ctx.LineTo(new Point(finalEndX, m_evtHeight), false, false);
                        ctx.LineTo(new Point(finalEndX, 0), false, false);
                    }
                }
            }
            geomVideo.Freeze();          
        }

        /// <summary>
        /// One tile is FilmstripHoleDimension + FilmstripHoleGap pixels wide: a black plate with a
        /// hole FilmstripHoleTopMargin from the top and one near the bottom. Both holes are offset
        /// by half the gap, which centres them horizontally, and both use the AvailableVideoMiniBox
        /// resource brush; FindResource throws if that resource is not found. The frozen brush
        /// repeats the tile across the video geometry.
        /// </summary>
        private DrawingBrush GetVideoBrush(double height)
        {
            RectangleGeometry rectGeomForPlateVideo;
            GeometryDrawing geomDrawForPlateVideo;
            DrawingGroup dgDrawForPlateVideo = new DrawingGroup();

            rectGeomForPlateVideo = new RectangleGeometry();
            rectGeomForPlateVideo.Rect = new Rect(0, 0, FilmstripHoleDimension + FilmstripHoleGap, height);
            geomDrawForPlateVideo
                = new GeometryDrawing(new SolidColorBrush(Colors.Black), null, rectGeomForPlateVideo);
            dgDrawForPlateVideo.Children.Add(geomDrawForPlateVideo);

            rectGeomForPlateVideo = new RectangleGeometry();
            rectGeomForPlateVideo.Rect = new Rect(0, 0, FilmstripHoleDimension,FilmstripHoleDimension);
            geomDrawForPlateVideo = new GeometryDrawing(
                (Brush)Application.Current.FindResource("AvailableVideoMiniBox"), null, 
                rectGeomForPlateVideo);
            DrawingGroup dgDrawForHole = new DrawingGroup();
            dgDrawForHole.Children.Add(geomDrawForPlateVideo);
            dgDrawForHole.Transform 
                = new TranslateTransform(FilmstripHoleGap / 2, FilmstripHoleTopMargin);
            
            rectGeomForPlateVideo = new RectangleGeometry();
            rectGeomForPlateVideo.Rect = new Rect(0, 0, FilmstripHoleDimension, FilmstripHoleDimension);
            geomDrawForPlateVideo = new GeometryDrawing(
                (Brush)Application.Current.FindResource("AvailableVideoMiniBox"), null, 
                rectGeomForPlateVideo);
            DrawingGroup dgDrawForHoleSecond = new DrawingGroup();
            dgDrawForHoleSecond.Children.Add(geomDrawForPlateVideo);
            dgDrawForHoleSecond.Transform = new TranslateTransform(FilmstripHoleGap / 2, 
                height - FilmstripHoleBottomMarginHelper);

            DrawingGroup videoDrawGroup = new DrawingGroup();
            videoDrawGroup.Children.Add(dgDrawForPlateVideo);
            videoDrawGroup.Children.Add(dgDrawForHole);
            videoDrawGroup.Children.Add(dgDrawForHoleSecond);

            DrawingBrush videoDrawingBrush = new DrawingBrush();
            videoDrawingBrush.Drawing = videoDrawGroup;
            videoDrawingBrush.TileMode = TileMode.Tile;
            videoDrawingBrush.Viewport = new Rect(0, 0, FilmstripHoleDimension + FilmstripHoleGap, height);
            videoDrawingBrush.ViewportUnits = BrushMappingMode.Absolute;
            videoDrawingBrush.Freeze();

            return videoDrawingBrush;
        }

        /// <summary>
        /// A tile is a transparent AudioFilmStripWidth plate holding one vertical line per
        /// audioDimension entry, with every line ending AudioBottomMargin above the tile bottom.
        /// Its viewport is 2 × FilmstripHoleTopMargin wider than the plate.
        /// </summary>
        private DrawingBrush GetAudioBrush(double height)
        {
            DrawingGroup dgDrawForPlateAudio = new DrawingGroup();

            RectangleGeometry rectGeomForPlateAudio = new RectangleGeometry();
            rectGeomForPlateAudio.Rect = new Rect(0, 0, AudioFilmStripWidth, height);
            GeometryDrawing geomDrawForPlateAudio 
                = new GeometryDrawing(new SolidColorBrush(Colors.Transparent), null, rectGeomForPlateAudio);
            DrawingGroup dgPlateCheck = new DrawingGroup();
            dgPlateCheck.Children.Add(geomDrawForPlateAudio);
            dgDrawForPlateAudio.Children.Add(dgPlateCheck);
         
            DrawingGroup dgDrawForAudio;
            double leftMargin = AudioLineOffset;
            // Line pitch of 2 px: one pixel of line plus one of space.
            double lineWidth = AudioLineWidth + AudioLineOffset;
            for (int cnt = 0; cnt < audioDimension.Length; ++cnt)
            {
                dgDrawForAudio = CreateAudioSignalLine(height, audioDimension[cnt], leftMargin);
                dgDrawForPlateAudio.Children.Add(dgDrawForAudio);

                leftMargin += lineWidth;
            }

            DrawingBrush audioDrawingBrush = new DrawingBrush();
            audioDrawingBrush.Drawing = dgDrawForPlateAudio;
            audioDrawingBrush.TileMode = TileMode.Tile;
            audioDrawingBrush.Viewport = new Rect(0, 0, AudioFilmStripWidth + 2 * FilmstripHoleTopMargin, height);
            audioDrawingBrush.ViewportUnits = BrushMappingMode.Absolute;
            audioDrawingBrush.Freeze();

            return audioDrawingBrush;
        }

        /// <summary>
        /// Returns one vertical line of length lineHeight at x = leftMargin, drawn with the
        /// AvailableAudioLineColor resource. It is shifted down so its lower end is
        /// AudioBottomMargin above displayHeight; a height of 40 and a line of 20 give a shift of
        /// 10, spanning y 10–30.
        /// </summary>
        private DrawingGroup CreateAudioSignalLine(double displayHeight, double lineHeight, double leftMargin)
        {
            GeometryDrawing PanButtonIcon = new GeometryDrawing(null, new Pen((Brush)Application.Current.FindResource("AvailableAudioLineColor"), AudioLineWidth),
                   new LineGeometry(new Point(leftMargin, 0), new Point(leftMargin, lineHeight)));            

            DrawingGroup DrawingGroupPanIcon = new DrawingGroup();            
            DrawingGroupPanIcon.Children.Add(PanButtonIcon);
            DrawingGroupPanIcon.Transform = new TranslateTransform(0, displayHeight - lineHeight - AudioBottomMargin);

            return DrawingGroupPanIcon;
        }

        /// <summary>
        /// Full redraw: the ranges are cleared and rebuilt from the current active events, turned
        /// into geometry, and rendered into the two existing visuals, replacing their content.
        /// Brushes are prepared before the first RenderOpen, so both visuals use brushes of the
        /// current height.
        /// </summary>
        public void DrawVideoAudioDisplay()
        {
            m_rangeVideo.Clear();
            m_rangeAudio.Clear();

            CreateVideoAudioRanges();

            StreamGeometry geomVideo = new StreamGeometry();
            CreateStreamGeometry(ref geomVideo, m_rangeVideo);

            PrepareDrawingBrush();
            using (DrawingContext dc = m_visVideo.RenderOpen())
            {
                dc.DrawGeometry(m_videoBrush, null, geomVideo);
            }       

            StreamGeometry geomAudio = new StreamGeometry();
            CreateStreamGeometry(ref geomAudio, m_rangeAudio);
            using (DrawingContext dc = m_visAudio.RenderOpen())
            {
                dc.DrawGeometry(m_audioBrush, null, geomAudio);               
            }
        }

        /// <summary>
        /// Reuses the cached brushes unless the height changed since they were built or they do not
        /// exist yet. On a first draw with height 0, createBrush is false, but the null checks
        /// still build them.
        /// </summary>
        private void PrepareDrawingBrush()
        {
            bool createBrush = (m_evtHeight != m_brushHeight);
            m_brushHeight = m_evtHeight;

            if (createBrush || m_videoBrush == null)
                m_videoBrush = GetVideoBrush(m_brushHeight);
            if (createBrush || m_audioBrush == null)
                m_audioBrush = GetAudioBrush(m_brushHeight);
        }

        /// <summary>
        /// Groups events by SsId, keeping their original order and skipping nulls; the caller
        /// passes a fresh dictionary for each camera.
        /// </summary>
        private void FilterEventListBySS(List<EventItem> unfilteredEvtList, ref Dictionary<string, List<EventItem>> evtListBySS) 
        {
            List<EventItem> evtListToInsert;            
            foreach (EventItem curEvt in unfilteredEvtList)
            {
                if (curEvt != null)
                {
                    if (!evtListBySS.ContainsKey(curEvt.SsId))
                    {
                        evtListToInsert = new List<EventItem>();
                        evtListToInsert.Add(curEvt);
                        evtListBySS.Add(curEvt.SsId, evtListToInsert);
                    }
                    else
                    {
                        evtListToInsert = evtListBySS[curEvt.SsId];
                        evtListToInsert.Add(curEvt);
                    }
                }
            }
        }
    }
}
