// Stand-in for the Viewer's missing event library (EVT): the event manager that answers searches over the events of
// the connected storage server groups (the in-process stand-in, StandIn/EvtPart.cs) and delivers the events the
// groups raise to the registered live clients. Results go to the clients' callbacks on the Viewer's dispatcher.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using StandIn;

namespace EVT
{
    public class EVT_EventMngr
    {
        private class LiveClient
        {
            public EventsReceivedCallback Callback;
            public readonly HashSet<string> CameraGroups = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            public readonly HashSet<string> SystemStreams = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        }

        private static EVT_EventMngr s_instance;
        private static readonly object s_lock = new object();
        private readonly Dictionary<int, EventsReceivedCallback> m_pastClients = new Dictionary<int, EventsReceivedCallback>();
        private readonly Dictionary<int, LiveClient> m_liveClients = new Dictionary<int, LiveClient>();
        private readonly Dictionary<int, int> m_generation = new Dictionary<int, int>();
        private int m_nextClientId = 1;
        private int m_specialClientId = -1;

        public static EVT_EventMngr GetInstance() { lock (s_lock) { return s_instance ?? (s_instance = new EVT_EventMngr()); } }

        public static void ReleaseInstance()
        {
            lock (s_lock)
            {
                if (s_instance != null)
                {
                    StandInServer.EventRaised -= s_instance.OnEventRaised;
                    StandInServer.GroupDisconnected -= s_instance.OnGroupDisconnected;
                }
                s_instance = null;
            }
        }

        private EVT_EventMngr()
        {
            StandInServer.EventRaised += OnEventRaised;
            StandInServer.GroupDisconnected += OnGroupDisconnected;
            StandInServer.StartEventSource();
        }

        /// <summary>The Viewer's dispatcher; every callback is posted to it.</summary>
        public Dispatcher Dispatcher { get; set; }
        /// <summary>Set when a group's live streams ended without error (it was disconnected), so they are asked for again.</summary>
        public bool IsErrorTypeNone { get; set; }

        public void RegisterPastClient(EventsReceivedCallback callback, ref int clientId)
        {
            lock (s_lock) { clientId = m_nextClientId++; m_pastClients[clientId] = callback; }
        }

        public void DeregisterPastClient(int clientId) { lock (s_lock) { m_pastClients.Remove(clientId); Cancel(clientId); } }

        public void RegisterLiveClient(EventsReceivedCallback callback, ref int clientId)
        {
            lock (s_lock) { clientId = m_nextClientId++; m_liveClients[clientId] = new LiveClient { Callback = callback }; }
        }

        public void DeregisterLiveClient(int clientId) { lock (s_lock) { m_liveClients.Remove(clientId); } }

        /// <summary>The client that is told the end of each search (by a batch with no events).</summary>
        public void SetSpecialClientId(int clientId) { lock (s_lock) { m_specialClientId = clientId; } }

        /// <summary>Drops the results of the client's searches not yet delivered.</summary>
        public void StopEventsRequest(int clientId) { lock (s_lock) { Cancel(clientId); } }

        public void StopAllRequests()
        {
            lock (s_lock)
            {
                foreach (int id in m_pastClients.Keys.ToList())
                    Cancel(id);
                foreach (LiveClient c in m_liveClients.Values)
                {
                    c.CameraGroups.Clear();
                    c.SystemStreams.Clear();
                }
            }
        }

        /// <summary>Events between the dates of the given groups (all cameras and system events), or of the given cameras,
        /// or of every connected group when neither is given.</summary>
        public void GetEventsWithinDates(DateTime start, DateTime end, int clientId, Collection<string> ssgIds, Collection<EVT_SsgCamIdPair> ssgCamIdPairs)
        {
            if (ssgCamIdPairs != null)
                Search(start, end, clientId, ssgCamIdPairs.Select(p => new GroupCameraIds(p.SsgId, p.CamId)), true, false);
            else
                Search(start, end, clientId, (ssgIds ?? new Collection<string>(StandInServer.Groups.Where(g => g.IsConnected).Select(g => g.Id).ToList()))
                    .Select(id => new GroupCameraIds(id, null)), true, false);
        }

        /// <summary>The timeline's search: the group's events with its recorded spans (Video events, from the hour before
        /// the start on, since the strip fills an hour on from each).</summary>
        public void GetEventsPerGroup(DateTime start, DateTime end, int clientId, string ssgId)
        {
            Search(start, end, clientId, new[] { new GroupCameraIds(ssgId, null) }, false, true);
        }

        public void GetEventsPerCamera(DateTime start, DateTime end, int clientId, GroupCameraIds ids)
        {
            Search(start, end, clientId, new[] { ids }, false, true);
        }

        /// <summary>The event of the cameras closest after (NEXT) or before (PREVIOUS) the time; EventFound is false when none.</summary>
        public void GetNearestEvent(DateTime time, int clientId, Collection<GroupCameraIds> ids, SearchMode mode, EventSearchNearestDelegate callback)
        {
            DateTime t = ToUtc(time);
            IEnumerable<EventInfo> found = ids.SelectMany(i => Events(i.GroupId).Where(e => e.CameraId == i.CameraId).Select(e => e.Info));
            EventInfo nearest = mode == SearchMode.NEXT
                ? found.Where(e => e.UtcTimeStamp > t).OrderBy(e => e.UtcTimeStamp).FirstOrDefault()
                : found.Where(e => e.UtcTimeStamp < t).OrderByDescending(e => e.UtcTimeStamp).FirstOrDefault();
            Post(callback, nearest != null ? nearest.Copy() : new EventInfo());
        }

        /// <summary>Live events of every camera of the groups.</summary>
        public void GetLiveEventsAllCameras(int clientId, Collection<string> ssgIds)
        {
            foreach (string id in ssgIds)
                GetLiveEventsAllCamerasSingleSSG(clientId, id);
        }

        public void GetLiveEventsAllCamerasSingleSSG(int clientId, string ssgId)
        {
            lock (s_lock) { LiveClient c; if (m_liveClients.TryGetValue(clientId, out c)) c.CameraGroups.Add(ssgId); }
        }

        /// <summary>Live system events of every storage server of the group; ssIds receives their ids.</summary>
        public void GetLiveSystemEventsPerClient(int clientId, string ssgId, Collection<string> ssIds)
        {
            StandInGroup g = StandInServer.FindById(ssgId);
            if (g == null || !g.IsConnected)
                return;
            foreach (string ss in g.EventSources())
            {
                GetLiveSystemEventsPerSS(ssgId, ss, clientId);
                ssIds.Add(ss);
            }
        }

        public void GetLiveSystemEventsPerSS(string ssgId, string ssId, int clientId)
        {
            lock (s_lock) { LiveClient c; if (m_liveClients.TryGetValue(clientId, out c)) c.SystemStreams.Add(ssgId + "|" + ssId); }
        }

        /// <summary>Whether some live client receives the group's camera events.</summary>
        public bool ContainsStreamsForServer(string ssgId, string id)
        {
            lock (s_lock) { return m_liveClients.Values.Any(c => c.CameraGroups.Contains(ssgId)); }
        }

        private void Search(DateTime start, DateTime end, int clientId, IEnumerable<GroupCameraIds> scope, bool tellEnd, bool withRecordings)
        {
            EventsReceivedCallback callback;
            int generation;
            lock (s_lock)
            {
                if (!m_pastClients.TryGetValue(clientId, out callback))
                    return;
                m_generation.TryGetValue(clientId, out generation);
                tellEnd &= clientId == m_specialClientId;
            }
            DateTime from = ToUtc(start), to = ToUtc(end);
            foreach (GroupCameraIds ids in scope.ToList())
            {
                IEnumerable<IGrouping<string, StandInEvent>> batches = Events(ids.GroupId, withRecordings)
                    .Where(e => e.Info.UtcTimeStamp >= (e.Info.Type == EventType.Video ? from.AddHours(-1) : from) && e.Info.UtcTimeStamp <= to && (ids.CameraId == null || e.CameraId == ids.CameraId))
                    .GroupBy(e => e.CameraId);
                foreach (IGrouping<string, StandInEvent> b in batches)
                    Deliver(clientId, generation, callback, ids.GroupId, b.Key, new Collection<EventInfo>(b.Select(e => e.Info.Copy()).ToList()));
            }
            if (tellEnd)
                Deliver(clientId, generation, callback, null, null, null);
        }

        /// <summary>The events of a group this client is connected to (with its Video events, oldest first, when asked).</summary>
        private static IEnumerable<StandInEvent> Events(string ssgId, bool withRecordings = false)
        {
            StandInGroup g = StandInServer.FindById(ssgId);
            if (g == null || !g.IsConnected)
                return Enumerable.Empty<StandInEvent>();
            return withRecordings ? g.GetEvents().Concat(g.GetRecordingEvents()).OrderBy(e => e.Info.UtcTimeStamp) : (IEnumerable<StandInEvent>)g.GetEvents();
        }

        private void Deliver(int clientId, int generation, EventsReceivedCallback callback, string groupId, string cameraId, Collection<EventInfo> events)
        {
            Post(new Action(delegate
            {
                int current;
                lock (s_lock) { m_generation.TryGetValue(clientId, out current); }
                if (current == generation)
                    callback(groupId, cameraId, events);
            }));
        }

        private void OnEventRaised(StandInGroup g, StandInEvent e)
        {
            List<EventsReceivedCallback> targets;
            lock (s_lock)
            {
                targets = m_liveClients.Values.Where(c => e.CameraId.Length > 0 ? c.CameraGroups.Contains(g.Id) : c.SystemStreams.Contains(g.Id + "|" + e.Info.SsId))
                    .Select(c => c.Callback).ToList();
            }
            foreach (EventsReceivedCallback cb in targets)
                Post(cb, g.Id, e.CameraId, new Collection<EventInfo> { e.Info.Copy() });
        }

        private void OnGroupDisconnected(StandInGroup g)
        {
            lock (s_lock)
            {
                foreach (LiveClient c in m_liveClients.Values)
                {
                    c.CameraGroups.Remove(g.Id);
                    c.SystemStreams.RemoveWhere(s => s.StartsWith(g.Id + "|", StringComparison.OrdinalIgnoreCase));
                }
                IsErrorTypeNone = true;
            }
        }

        private void Cancel(int clientId) { int g; m_generation.TryGetValue(clientId, out g); m_generation[clientId] = g + 1; }

        private static DateTime ToUtc(DateTime d) { return d.Kind == DateTimeKind.Local ? d.ToUniversalTime() : d; }

        private void Post(Delegate callback, params object[] args)
        {
            Dispatcher d = Dispatcher;
            if (d != null && !d.HasShutdownStarted)
                d.BeginInvoke(callback, args);
            else
                callback.DynamicInvoke(args);
        }
    }
}
