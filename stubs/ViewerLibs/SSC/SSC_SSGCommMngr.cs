// Stand-in for the Viewer's missing SSC library: the communication manager that holds the sessions with the storage
// server groups (the in-process stand-in, StandIn/), watches them and reports a lost group, and SSC_SSGObject, the
// session with one group.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using StandIn;

namespace SSC
{
    public class SSC_SSGCommMngr
    {
        private const int WatchPeriodMs = 2000;
        private static SSC_SSGCommMngr s_instance;
        private static readonly object s_lock = new object();
        private static DisconnectedSSGCallback s_disconnectedSSG;
        private static ConfigConnRetrySuccessCallback s_configRetrySuccess;

        private readonly List<SSC_SSGObject> m_sessions = new List<SSC_SSGObject>();
        private readonly HashSet<string> m_disconnecting = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> m_reconnecting = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private OnSSGDisconnectedDelegate m_onDisconnected;
        private Timer m_watchTimer;

        /// <summary>Prepares the communication layer: the stand-in groups must be readable.</summary>
        public static bool Initialize()
        {
            try
            {
                if (StandInServer.LoadDataFile("standin.xml") == null)
                    return false;
                GetInstance();
                return true;
            }
            catch (Exception e) when (e is System.IO.IOException || e is System.Xml.XmlException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }

        public static SSC_SSGCommMngr GetInstance()
        {
            lock (s_lock) { return s_instance ?? (s_instance = new SSC_SSGCommMngr()); }
        }

        public static void ReleaseInstance()
        {
            lock (s_lock)
            {
                if (s_instance != null && s_instance.m_watchTimer != null)
                    s_instance.m_watchTimer.Dispose();
                s_instance = null;
            }
        }

        private SSC_SSGCommMngr()
        {
            m_watchTimer = new Timer(WatchGroups, null, WatchPeriodMs, WatchPeriodMs);
        }

        /// <summary>The Viewer's UI dispatcher; callbacks are posted to it.</summary>
        public Dispatcher Dispatcher { get; set; }
        /// <summary>Set by the Viewer while it connects, so its dialogs stay open.</summary>
        public bool OngoingConnection { get; set; }

        public static void RegisterForDisconnectedSSG(DisconnectedSSGCallback callback) { lock (s_lock) { s_disconnectedSSG += callback; } }
        public static void RegisterForConfigRetrySuccess(ConfigConnRetrySuccessCallback callback) { lock (s_lock) { s_configRetrySuccess += callback; } }
        public void RegisterForSSGDisconnectionEvents(OnSSGDisconnectedDelegate callback) { lock (s_lock) { m_onDisconnected += callback; } }
        public void UnregisterForSSGDisconnectionEvents(OnSSGDisconnectedDelegate callback) { lock (s_lock) { m_onDisconnected -= callback; } }

        public Collection<string> GetConnectedSsgIds() { return Ids(s => true); }
        public int GetConnectedSSGCount() { lock (s_lock) { return m_sessions.Count; } }
        public Collection<string> GetConnectedSsgIdsWithoutOngoingDisconnection() { return Ids(s => !m_disconnecting.Contains(s.Id)); }
        public Collection<string> GetConnectedSsgIdsWithoutOngoingReconnection() { return Ids(s => !m_reconnecting.Contains(s.Id)); }
        public int GetOngoingDisconnectionSsgsCount() { lock (s_lock) { return m_disconnecting.Count; } }
        public Collection<string> GetReconnectingSSGIds { get { lock (s_lock) { return new Collection<string>(m_reconnecting.ToList()); } } }

        public SSC_SSGObject GetSSGObject(string ssgId)
        {
            lock (s_lock) { return m_sessions.FirstOrDefault(s => string.Equals(s.Id, ssgId, StringComparison.OrdinalIgnoreCase)); }
        }

        /// <summary>The name of a connected group, else the name kept in the history.</summary>
        public string GetSSGName(string ssgId)
        {
            SSC_SSGObject s = GetSSGObject(ssgId);
            return s != null ? s.Name : GetSSGNameInHistory(ssgId);
        }

        public string GetSSGNameInHistory(string ssgId) { return SSC_HistoryProvider.GetInstance().GetSSGNameInHistory(ssgId); }
        public string GetSSGUser(string ssgId) { SSC_SSGObject s = GetSSGObject(ssgId); return s != null ? s.User : string.Empty; }
        public string GetSSGPassword(string ssgId) { SSC_SSGObject s = GetSSGObject(ssgId); return s != null ? s.Password : string.Empty; }

        /// <summary>The address the group was reached at (else the first one in the history); unchanged when unknown.</summary>
        public void GetSSGHostAndPort(string ssgId, ref string host, ref int port)
        {
            SSC_SSGObject s = GetSSGObject(ssgId);
            if (s != null)
            {
                host = s.Host;
                port = s.Port;
                return;
            }
            SSC_UseGroupHistory h = SSC_HistoryProvider.GetInstance().GetGroupHistoryBySSGID(ssgId);
            if (h.SSGID != null && h.SSList.Count > 0)
            {
                host = h.SSList[0].Host;
                port = h.SSList[0].Port;
            }
        }

        /// <summary>Viewer clients the group has sessions with: this one (when connected) and those of other computers.</summary>
        public int GetNumConnectedViewerClients(string ssgId)
        {
            StandInGroup g = StandInServer.FindById(ssgId);
            return g == null ? 0 : (g.IsConnected ? 1 : 0) + g.OtherClients;
        }

        private Collection<string> Ids(Func<SSC_SSGObject, bool> filter)
        {
            lock (s_lock) { return new Collection<string>(m_sessions.Where(filter).Select(s => s.Id).ToList()); }
        }

        internal void AddSession(SSC_SSGObject session) { lock (s_lock) { m_sessions.Add(session); } }

        internal void SetReconnecting(string ssgId, bool on) { lock (s_lock) { if (on) m_reconnecting.Add(ssgId); else m_reconnecting.Remove(ssgId); } }

        /// <summary>Ends the session with a group; true when there was one.</summary>
        internal bool RemoveSession(string ssgId, bool notify)
        {
            SSC_SSGObject s = GetSSGObject(ssgId);
            if (s == null)
                return false;
            lock (s_lock) { m_disconnecting.Add(s.Id); }
            try
            {
                lock (StandInServer.SyncRoot)
                {
                    s.Group.IsConnected = false;
                    s.Group.UserName = null;
                    s.Group.Password = null;
                }
                lock (s_lock) { m_sessions.Remove(s); }
                StandInServer.RaiseDisconnected(s.Group);
            }
            finally
            {
                lock (s_lock) { m_disconnecting.Remove(s.Id); }
            }
            if (notify)
                Post(m_onDisconnected);
            return true;
        }

        /// <summary>Checks each session against the groups' online state in the data: a group that stopped answering is
        /// reported lost once; one that answers again recovers.</summary>
        private void WatchGroups(object state)
        {
            SSC_SSGObject[] sessions;
            StandInServer.ReadOnlineStates();
            lock (s_lock) { sessions = m_sessions.ToArray(); }
            foreach (SSC_SSGObject s in sessions)
            {
                bool online = s.Group.IsOnline;
                if (!online && !s.IsLost)
                {
                    s.IsLost = true;
                    Post(s_disconnectedSSG, s.Id, SSC_ConnectionErrorType.SSC_UNABLE_TO_OPEN_CONNECTION);
                }
                else if (online && s.IsLost)
                {
                    s.IsLost = false;
                    s.RaiseRecovery();
                    Post(s_configRetrySuccess, s.Id);
                }
            }
        }

        /// <summary>Calls back on the Viewer's dispatcher (directly when it has none).</summary>
        internal void Post(Delegate callback, params object[] args)
        {
            if (callback == null)
                return;
            Dispatcher d = Dispatcher;
            if (d != null && !d.HasShutdownStarted)
                d.BeginInvoke(callback, args);
            else
                callback.DynamicInvoke(args);
        }
    }

    /// <summary>The session with one connected storage server group.</summary>
    public class SSC_SSGObject
    {
        private OnDataConnectionRecoveryDelegate m_recovery;

        internal SSC_SSGObject(StandInGroup group, string host, int port, string user, string password, SSC_PingTimeInfo pingInfo)
        {
            Group = group; Host = host; Port = port; User = user; Password = password;
            IsTimeInSync = SSC_Utilities.IsSSTimeInSync(pingInfo);
        }

        internal StandInGroup Group { get; private set; }
        internal string Id { get { return Group.Id; } }
        internal string Name { get { return Group.Name; } }
        internal string Host { get; private set; }
        internal int Port { get; private set; }
        internal string User { get; private set; }
        internal string Password { get; private set; }
        internal bool IsLost { get; set; }

        /// <summary>Whether the group's clock was within the tolerance of this computer's when connecting.</summary>
        public bool IsTimeInSync { get; private set; }

        /// <summary>True while the group does not answer (the session is kept until the Viewer disconnects it).</summary>
        public bool IsSSGDisconnected() { return IsLost; }

        public void RegisterForDataConnectionRecovery(OnDataConnectionRecoveryDelegate callback) { lock (this) { m_recovery += callback; } }
        public void UnregisterForDataConnectionRecovery(OnDataConnectionRecoveryDelegate callback) { lock (this) { m_recovery -= callback; } }

        internal void RaiseRecovery()
        {
            OnDataConnectionRecoveryDelegate cb;
            lock (this) { cb = m_recovery; }
            SSC_SSGCommMngr.GetInstance().Post(cb);
        }

        /// <summary>Whether this client works with a server of that version and features; errorCode 1: version too old,
        /// 2: overlapping recordings, 3: cameras of a large aspect ratio (0 when compatible).</summary>
        public static bool IsSsgCompatible(string version, bool hasOverlap, bool hasLargeAspectRatio, bool showError, out int errorCode)
        {
            Version v;
            errorCode = !Version.TryParse(version, out v) || v < SSC_Config.MinimumServerVersion ? 1 : hasOverlap ? 2 : hasLargeAspectRatio ? 3 : 0;
            if (errorCode != 0 && showError)
                System.Windows.MessageBox.Show("The storage server (version " + version + ") is not compatible with this Viewer (error " + errorCode + ").");
            return errorCode == 0;
        }
    }
}
