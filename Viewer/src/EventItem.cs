/*
 * Holds the data for one detected event, copied from an EVT.EventInfo along with the group, camera
 * and stream ids, the camera name and a tag collection. A second constructor builds an item
 * holding only a timestamp, for timeline markers. Of all the setters, only IsBoldText raises
 * PropertyChanged, so bound views refresh on changes to that property alone. The remaining members
 * are derived values: a space-joined tag string, a numeric priority rank, two field-by-field
 * equality checks and a check on whether the event type comes with video.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Viewer
{
    /// <summary>
    /// POCO structure for storing detected smart event data.
    /// </summary>
    public class EventItem : INotifyPropertyChanged
    {
        private string m_ssgId;
        private string m_ssgName;
        private string m_camId;
        private string m_ssId;
        private string m_cameraName;
        private DateTime m_timeStamp;
        private DateTime m_utcTimeStamp;
        private EVT.EventType m_eventType;
        private int m_state;
        private EVT.EventPriority m_priority;
        private string m_eventSpecific;
        private bool m_isAcknowledged;
        private bool m_isBoldText;
        /// <summary>
        /// Stored as the caller's own collection instance, not a copy; SetTagCollections swaps the
        /// whole reference.
        /// </summary>
        private Collection<string> m_tags;
        private string m_eventDesciption;
        /// <summary>
        /// Set once in the constructor to the same text as m_eventDesciption and never changed
        /// afterwards, so the two diverge after the EventDescription setter is used.
        /// </summary>
        private string m_eventDesciptionTimeline;    
        private double m_flashDuration;
        /// <summary>
        /// m_isLive and m_playAudioAlert default to false and are not set by either constructor;
        /// only their property setters change them.
        /// </summary>
        private bool m_isLive=false;
        private bool m_playAudioAlert=false;
        private double m_audioAlertDuration;


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the event fields from eventInfo one by one; nothing is validated, so eventInfo
        /// must be non-null.
        /// </summary>
        public EventItem(string ssgId, string camId, string ssId, 
                         string cameraName, EVT.EventInfo eventInfo, 
                         Collection<string> tags, string ssgName)
        {
            m_ssgId = ssgId;
            m_camId = camId;
            m_ssId = ssId;
            m_cameraName = cameraName;
            m_ssgName = ssgName;
            m_timeStamp = eventInfo.TimeStamp;
            m_utcTimeStamp = eventInfo.UtcTimeStamp;
            m_eventType = eventInfo.Type;
            m_state = eventInfo.State;
            m_priority = eventInfo.Priority;
            m_eventSpecific = eventInfo.EventSpecificData;
            m_isAcknowledged = eventInfo.IsAcknowledged;
            m_isBoldText = eventInfo.IsBoldText;
            m_tags = tags;
            // The description is built from the event info together with the group and camera ids;
            // the timeline copy below starts from the same text.
            m_eventDesciption = ViewerUIUtilities.GetEventDescription(eventInfo, ssgId, camId);
            m_eventDesciptionTimeline = m_eventDesciption;            
            m_flashDuration = eventInfo.FlashDuration;
        }

        //this constructor is used for creating Eventitem for timeline markers.
        public EventItem(DateTime timeStamp)
        {
            // Every other field keeps its default: the strings and the tag collection are null,
            // and the enums hold their zero values.
            m_timeStamp = timeStamp;
        }

        private void NotifyPropertyChanged(String info)
        { 
            // PropertyChanged is null when nothing is subscribed, so the check avoids invoking a
            // null delegate.
            if(PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info)); 
        }

        public string SsgId
        {
            get { return m_ssgId; }
        }

        public string SsgName
        {
            get { return m_ssgName; }
        }

        public string CamId
        {
            get { return m_camId; }
        }

        public string SsId
        {
            get { return m_ssId; }
        }

        public string CameraName
        {
            get { return m_cameraName; }
            set { m_cameraName = value; }
        }

        public DateTime TimeStamp
        {
            get { return m_timeStamp; }
            set { m_timeStamp = value; }
        }

        public DateTime UtcTimeStamp
        {
            get { return m_utcTimeStamp; }
            set { m_utcTimeStamp = value; }
        }

        public EVT.EventType Type
        {
            get { return m_eventType; }
        }

        public int State
        {
            get { return m_state; }
        }

        public EVT.EventPriority Priority
        {
            get { return m_priority; }
        }

        public string EventSpecificData
        {
            get { return m_eventSpecific; }
        }

        public bool IsAcknowledged
        {
            get { return m_isAcknowledged; }
            set { m_isAcknowledged = value; }
        }

        public bool IsBoldText
        {
            get { return m_isBoldText; }
            set
            {
                // Notifies only on an actual change, so setting the same value twice raises no
                // event.
                if (value != m_isBoldText)
                {
                    m_isBoldText = value;
                    NotifyPropertyChanged("IsBoldText");
                }
                
            }

        }


        public Collection<string> Tags
        {
            get { return m_tags; }
        }
        /// <summary>
        /// Sets the tags for the EventItem.
        /// </summary>
        /// <param name="tags">tags to be set</param>
        public void SetTagCollections(Collection<string> tags)
        {
            m_tags = tags;
        }

        /// <summary>
        /// Transforms list of tags to be seperated by a space character.
        /// </summary>
        /// <returns>string of tags</returns>
        public String Tag
        {
            get
            {
                string tags = string.Empty;
                // Reads m_tags.Count, so the collection must be non-null. For tags {"a","b","c"}
                // the result grows from "a" to "a b" to "a b c". An empty collection returns
                // string.Empty.
                if (m_tags.Count > 0)
                {
                    tags = string.Format("{0}", m_tags[0]) ;
                    for (int tagCounter = 1; tagCounter < m_tags.Count; tagCounter++)
                    {
                        tags = string.Format("{0} {1}", tags, m_tags[tagCounter]);
                    }
                }

                return tags;
            }
        }


        public string EventDescription
        {
            get { return m_eventDesciption; }
            set { m_eventDesciption = value; }
        }

        public string EventDescriptionTimeline
        {
            get { return m_eventDesciptionTimeline; }
        }

        /// <summary>
        /// Maps Highest to 5, High to 4, Medium to 3, Low to 2 and Lowest to 1. Any other priority
        /// value gives 0, so sorting on this rank puts unknown priorities below Lowest.
        /// </summary>
        public int EventPriorityRank
        {
            get
            {
                if (Priority == EVT.EventPriority.Highest)
                {
                    return 5;
                }
                else if (Priority == EVT.EventPriority.High)
                {
                    return 4;
                }
                else if (Priority == EVT.EventPriority.Medium)
                {
                    return 3;
                }
                else if (Priority == EVT.EventPriority.Low)
                {
                    return 2;
                }
                else if (Priority == EVT.EventPriority.Lowest)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        public double FlashDuration
        {
            get { return m_flashDuration; }
            set { m_flashDuration = value; }
        }

        public bool IsLive
        {
            get { return m_isLive; }
            set { m_isLive = value; }
        }

        public double AudioAlertDuration
        {
            get { return m_audioAlertDuration; }
            set { m_audioAlertDuration = value; }
        }

        public bool PlayAudioAlert
        {
            get { return m_playAudioAlert; }
            set { m_playAudioAlert = value; }
        }
            
        /// <summary>
        /// Check if the current instance equal to another event item.
        /// </summary>
        /// <param name="item1"></param>
        /// <returns></returns>
        public bool CompareTo(EventItem item1)
        {
            // Calls Equals on item1's string properties and on Tag, so item1's CameraName, CamId,
            // EventDescription, EventSpecificData, SsgId and SsId must be non-null, as must both
            // items' tag collections. SsgName, UtcTimeStamp, FlashDuration, IsLive and the audio
            // fields take no part in the comparison.
            if ((item1.CameraName.Equals(CameraName)) &&
                (item1.CamId.Equals(CamId)) &&
                (item1.EventDescription.Equals(EventDescription)) &&
                (item1.EventSpecificData.Equals(EventSpecificData)) &&
                (item1.IsAcknowledged.Equals(IsAcknowledged)) && 
                (item1.Priority.Equals(Priority)) &&
                (item1.State.Equals(State)) &&
                (item1.TimeStamp.Equals(TimeStamp)) &&
                (item1.Type.Equals(Type)) &&
                (item1.EventPriorityRank.Equals(EventPriorityRank)) &&
                (item1.SsgId.Equals(SsgId)) &&
                (item1.SsId.Equals(SsId)) &&
                (item1.Tag.Equals(Tag)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check if the current instance equal to another event item excluding Acknowledgement parameter
        /// </summary>
        /// <param name="item1"></param>
        /// <returns></returns>
        public bool CompareToWithoutAcknowledgement(EventItem item1)
        {
            // Same checks as CompareTo except IsAcknowledged, so an item that differs only in its
            // acknowledgement state still counts as equal.
            if ((item1.CameraName.Equals(CameraName)) &&
                (item1.CamId.Equals(CamId)) &&
                (item1.EventDescription.Equals(EventDescription)) &&
                (item1.EventSpecificData.Equals(EventSpecificData)) &&
                (item1.Priority.Equals(Priority)) &&
                (item1.State.Equals(State)) &&
                (item1.TimeStamp.Equals(TimeStamp)) &&
                (item1.Type.Equals(Type)) &&
                (item1.EventPriorityRank.Equals(EventPriorityRank)) &&
                (item1.SsgId.Equals(SsgId)) &&
                (item1.SsId.Equals(SsId)) &&
                (item1.Tag.Equals(Tag)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check whether the event has objects detected.
        /// </summary>
        /// <returns></returns>
        public bool HasAvailableVideo()
        {
            // True only for Intrusion, Loitering, AbandonedObject, LineCrossing and ObjectRemoved;
            // every other event type returns false.
            if ((Type == EVT.EventType.Intrusion) ||
                ((Type == EVT.EventType.Loitering)) ||
                ((Type == EVT.EventType.AbandonedObject)) ||
                ((Type == EVT.EventType.LineCrossing)) ||
                ((Type == EVT.EventType.ObjectRemoved)))
            {
                return true;
            }
            return false;
        }

    }
}
