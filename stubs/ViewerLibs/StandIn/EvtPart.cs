// Stand-in storage server group (see StandInServer.cs): the events each group holds and raises, for EVT. The groups'
// recorded events come from data/events.xml (<Events><Group id=><Event camera= ss= type= priority= state= data=
// minutesAgo= | time=/>), and while a client is connected its cameras raise the events of the <Raise camera= ss=
// type= priority= states="1,0" data= everySeconds=/> entries. Other libraries may raise events too (RaiseEvent).
// Each recorded span of its cameras (GetRecordings) is reported as Video events: State 1 at its start and, once it has
// ended, State 0 at its end, with the data "pre-event seconds&audio" ("0&0"). The Viewer's strip fills at most 1h05 on
// from a start event, so a longer span also has a State 1 event at each whole hour after its start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml;
using EVT;

namespace StandIn
{
    /// <summary>An event held by a group: the camera that raised it (empty for a system event) and its data.</summary>
    public class StandInEvent
    {
        public StandInEvent(string cameraId, EventInfo info) { CameraId = cameraId ?? string.Empty; Info = info; }
        public string CameraId { get; private set; }
        public EventInfo Info { get; private set; }
    }

    public static partial class StandInServer
    {
        private static XmlDocument s_eventsDoc;
        private static string s_eventsFolder;
        private static Timer s_raiseTimer;

        /// <summary>Raised (on the raising thread) for each new event of a group.</summary>
        public static event Action<StandInGroup, StandInEvent> EventRaised;

        /// <summary>The group's element of events.xml, or null.</summary>
        internal static XmlElement EventsElement(string groupId)
        {
            lock (s_lock)
            {
                if (s_eventsDoc == null || s_eventsFolder != DataFolder)
                {
                    s_eventsFolder = DataFolder;
                    s_eventsDoc = LoadDataFile("events.xml") ?? new XmlDocument();
                }
            }
            return s_eventsDoc.SelectNodes("/Events/Group").Cast<XmlElement>().FirstOrDefault(e => string.Equals(e.GetAttribute("id"), groupId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Starts the cameras raising their scheduled events (once per process).</summary>
        public static void StartEventSource()
        {
            lock (s_lock)
            {
                if (s_raiseTimer == null)
                    s_raiseTimer = new Timer(delegate { foreach (StandInGroup g in Groups) g.RaiseDueEvents(DateTime.UtcNow); }, null, 1000, 1000);
            }
        }

        internal static void RaiseEventRaised(StandInGroup g, StandInEvent e) { EventRaised?.Invoke(g, e); }

        /// <summary>When an Event entry happened (minutesAgo= counts back from 'now', else time=); null when neither is readable.</summary>
        internal static DateTime? EventUtc(XmlElement e, DateTime now)
        {
            double minutes;
            DateTime t;
            if (double.TryParse(e.GetAttribute("minutesAgo"), NumberStyles.Float, CultureInfo.InvariantCulture, out minutes))
                return now.AddMinutes(-minutes);
            return DateTime.TryParse(e.GetAttribute("time"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out t) ? t : (DateTime?)null;
        }

        internal static EventInfo ParseEvent(XmlElement e, string state, DateTime utc)
        {
            EventType type;
            EventPriority priority;
            int s;
            Enum.TryParse(e.GetAttribute("type"), true, out type);
            if (!Enum.TryParse(e.GetAttribute("priority"), true, out priority))
                priority = EventPriority.Medium;
            return new EventInfo(e.GetAttribute("ss"), type, priority, int.TryParse(state, out s) ? s : -1, utc, e.GetAttribute("data"));
        }
    }

    public partial class StandInGroup
    {
        private const int MaxEvents = 20000;
        private List<StandInEvent> m_events;
        private DateTime? m_recordingsRaised;
        private readonly Dictionary<XmlElement, (DateTime due, int next)> m_raise = new Dictionary<XmlElement, (DateTime, int)>();

        /// <summary>A copy of the group's events, oldest first.</summary>
        public List<StandInEvent> GetEvents()
        {
            lock (EventsLock) { return new List<StandInEvent>(Events); }
        }

        /// <summary>Ids of the group's storage servers (those of the configuration and those raising events).</summary>
        public IEnumerable<string> EventSources()
        {
            XmlElement x = StandInServer.EventsElement(Id);
            IEnumerable<string> ids = x == null ? Enumerable.Empty<string>() : x.ChildNodes.OfType<XmlElement>().Select(e => e.GetAttribute("ss"));
            return ids.Concat(StorageServerIds()).Where(s => s.Length > 0).Distinct();
        }

        /// <summary>Adds an event raised now and tells the listeners.</summary>
        public void RaiseEvent(string cameraId, EventInfo info)
        {
            StandInEvent e = new StandInEvent(cameraId, info);
            lock (EventsLock)
            {
                Events.Add(e);
                if (Events.Count > MaxEvents)
                    Events.RemoveAt(0);
            }
            StandInServer.RaiseEventRaised(this, e);
        }

        /// <summary>The recorded spans of the group's cameras as Video events, oldest first.</summary>
        public List<StandInEvent> GetRecordingEvents()
        {
            XmlElement conf = Configuration;
            IEnumerable<string> cams = conf == null ? Enumerable.Empty<string>()
                : conf.SelectNodes("CameraServerObject/Cameras/CameraObject/ID").Cast<XmlNode>().Select(n => n.InnerText);
            return cams.SelectMany(c => GetRecordings(c).SelectMany(r => RecordingEvents(c, r))).OrderBy(e => e.Info.UtcTimeStamp).ToList();
        }

        /// <summary>Tells the listeners of a recording that has ended (its Video events).</summary>
        internal void RaiseRecordingEvents(string camId, StandInRecording r)
        {
            foreach (StandInEvent e in RecordingEvents(camId, r))
                StandInServer.RaiseEventRaised(this, e);
        }

        private IEnumerable<StandInEvent> RecordingEvents(string camId, StandInRecording r)
        {
            string ss = StorageServerIds().FirstOrDefault() ?? string.Empty;
            DateTime end = EndOf(r);
            for (DateTime t = r.StartUtc; t == r.StartUtc || t < end; t = t.AddHours(1))
                yield return new StandInEvent(camId, new EventInfo(ss, EventType.Video, EventPriority.Low, 1, t, "0&0"));
            if (!r.Open)
                yield return new StandInEvent(camId, new EventInfo(ss, EventType.Video, EventPriority.Low, 0, r.FixedEndUtc.Value, "0&0"));
        }

        private object EventsLock { get { return m_raise; } }

        private List<StandInEvent> Events
        {
            get
            {
                if (m_events == null)
                {
                    m_events = new List<StandInEvent>();
                    XmlElement x = StandInServer.EventsElement(Id);
                    DateTime now = DateTime.UtcNow;
                    if (x != null)
                        foreach (XmlElement e in x.SelectNodes("Event"))
                        {
                            DateTime? utc = StandInServer.EventUtc(e, now);
                            if (utc != null)
                                m_events.Add(new StandInEvent(e.GetAttribute("camera"), StandInServer.ParseEvent(e, e.GetAttribute("state"), utc.Value)));
                        }
                    m_events.Sort((a, b) => a.Info.UtcTimeStamp.CompareTo(b.Info.UtcTimeStamp));
                }
                return m_events;
            }
        }

        /// <summary>While a client is connected and the group answers, raises each scheduled event that is due, and the
        /// hourly Video event of a recording still going on as its hour passes.</summary>
        internal void RaiseDueEvents(DateTime now)
        {
            XmlElement x = StandInServer.EventsElement(Id);
            if (!IsConnected || !IsOnline)
                return;
            DateTime clock = UtcNow, last = m_recordingsRaised ?? clock;
            m_recordingsRaised = clock;
            foreach (StandInEvent e in GetRecordingEvents().Where(e => e.Info.State == 1 && e.Info.UtcTimeStamp > last && e.Info.UtcTimeStamp <= clock))
                StandInServer.RaiseEventRaised(this, e);
            if (x == null)
                return;
            foreach (XmlElement r in x.SelectNodes("Raise"))
            {
                double every;
                if (!double.TryParse(r.GetAttribute("everySeconds"), NumberStyles.Float, CultureInfo.InvariantCulture, out every) || every <= 0)
                    continue;
                string[] states = r.GetAttribute("states").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                (DateTime due, int next) s;
                lock (EventsLock)
                {
                    if (!m_raise.TryGetValue(r, out s))
                        s = (now.AddSeconds(every), 0);
                    bool raise = now >= s.due;
                    m_raise[r] = raise ? (now.AddSeconds(every), s.next + 1) : s;
                    if (!raise)
                        continue;
                }
                string state = states.Length > 0 ? states[s.next % states.Length].Trim() : "1";
                RaiseEvent(r.GetAttribute("camera"), StandInServer.ParseEvent(r, state, now));
            }
        }
    }
}
