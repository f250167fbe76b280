// Stand-in for the Viewer's missing event library (EVT): the value types of events, search filters and date ranges.
// Each enum value has the one spelling used most in Viewer/src.
using System;

namespace EVT
{
    public enum EventType
    {
        EVT_ET_UNKNOWN, Motion, Sensor, EVT_ET_OPERATION, EVT_ET_PLUGIN, Recording, RecordingRateReduced, LowDiskWarning,
        DeletionDueToLowDiskSpace, CameraFilesDeleted, RecordingSuspendedDiskLimit, RecordingResumedDiskLimit, EventListCleaned,
        CameraError, StorageServerStartingStopping, StorageServerError, EVT_ET_CC_FILE_DELETED, RecordingContinueEvent, SensorEvent,
        Video, Audio, PointEvent, kNO_VIDEO, kNO_RECORDING, Intrusion, Loitering, AbandonedObject, LineCrossing, ObjectRemoved,
        eActivateMetadata, eActivateInputDevice, eDeactivateInputDevice, eDeactivateMetadata
    }

    /// <summary>1 is the most urgent (the Viewer compares "priority &lt;= level"); Invalid is no priority.</summary>
    public enum EventPriority { Invalid = 0, Highest = 1, High = 2, Medium = 3, Low = 4, Lowest = 5 }

    /// <summary>The priority scale of the dynamic-layout rules, the same as EventPriority's (1 is the highest).</summary>
    public static class Event
    {
        public enum Priority { HIGHEST = 1, HIGH, MEDIUM, LOW, LOWEST }
    }

    public enum SearchMode { NEXT, PREVIOUS }

    public enum EVT_SelectedFilterItemType { NotSpecified, CameraName, SsgName, Tag }

    /// <summary>The storage server plug-ins that raise plug-in events, in the order of Event Search's Events combo.</summary>
    public enum SSPlugins { DLC_SYS_PLUGIN_LINKED_EVENT_DETECTION, DLC_SYS_PLUGIN_SCREAM_DETECTION, DLC_SYS_PLUGIN_VOLUME_DETECTION, DLC_SYS_PLUGIN_INTELLIGENT_FUNCTION }

    public delegate void EventSearchNearestDelegate(EventInfo nearestEvent);

    /// <summary>Receives a batch of events of one group (and camera, empty for system events).</summary>
    public delegate void EventsReceivedCallback(string groupId, string cameraId, System.Collections.ObjectModel.Collection<EventInfo> events);

    public class GroupCameraIds
    {
        public GroupCameraIds() { }
        public GroupCameraIds(string groupId, string cameraId) { GroupId = groupId; CameraId = cameraId; }
        public string GroupId { get; set; }
        public string CameraId { get; set; }
    }

    /// <summary>A camera of a group (a value: the Viewer fills unassigned instances and compares them).</summary>
    public struct EVT_SsgCamIdPair
    {
        public string SsgId;
        public string CamId;
    }

    public struct DateTimeRange
    {
        public DateTimeRange(DateTime start, DateTime end) { Start = start; End = end; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public bool IsValid() { return Start != DateTime.MinValue && End != DateTime.MinValue && Start <= End; }
        public void Invalidate() { Start = DateTime.MinValue; End = DateTime.MinValue; }
    }

    /// <summary>One event of a storage server group (camera or system event).</summary>
    public class EventInfo
    {
        public EventInfo() { }
        public EventInfo(string ssId, EventType type, EventPriority priority, int state, DateTime utcTimeStamp, string eventSpecificData)
        {
            SsId = ssId; Type = type; Priority = priority; State = state; UtcTimeStamp = utcTimeStamp;
            EventSpecificData = eventSpecificData ?? string.Empty; EventFound = true;
        }
        public EventType Type { get; private set; }
        public EventPriority Priority { get; set; }
        public string EventSpecificData { get; private set; } = string.Empty;
        public int State { get; private set; }
        public string SsId { get; private set; } = string.Empty;
        public bool IsAcknowledged { get; set; }
        public double FlashDuration { get; set; }
        public DateTime UtcTimeStamp { get; private set; }
        public DateTime TimeStamp { get { return UtcTimeStamp.ToLocalTime(); } }
        /// <summary>False for the answer of a nearest-event search that found nothing.</summary>
        public bool EventFound { get; private set; }
        public bool IsBoldText { get { return !IsAcknowledged; } }
        internal EventInfo Copy() { return (EventInfo)MemberwiseClone(); }
    }
}
