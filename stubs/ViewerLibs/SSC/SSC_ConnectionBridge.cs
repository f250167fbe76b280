// Stand-in for the Viewer's missing SSC library: the connection bridge that opens and ends the sessions with the storage
// server groups (by host and port, by group id from the history, from the command line), and reconnects a lost group.
// A wrong host or port, a stopped group, a wrong user or password and a group already connected are refused with the
// ViewerComm.Exceptions the Viewer handles.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using StandIn;
using ViewerComm.Exceptions;

namespace SSC
{
    public class SSC_ConnectionBridge
    {
        public delegate void PerfPreConnActivitiesDelegate();
        public delegate void PerfReconnectActivitiesDelegate(bool busy);

        private static SSC_ConnectionBridge s_instance;
        private static readonly object s_lock = new object();
        private ReconnectFailedCallback m_reconnectFailed;
        private PerfPreConnActivitiesDelegate m_preConn;
        private PerfReconnectActivitiesDelegate m_reconnect;
        private PerfPostDisconnectionActivitiesDelegate m_postDisc;

        public static SSC_ConnectionBridge GetInstance() { lock (s_lock) { return s_instance ?? (s_instance = new SSC_ConnectionBridge()); } }
        public static void ReleaseInstance() { lock (s_lock) { s_instance = null; } }

        private static SSC_SSGCommMngr Comm { get { return SSC_SSGCommMngr.GetInstance(); } }

        public void RegisterForReconnectionFailed(ReconnectFailedCallback callback) { lock (s_lock) { m_reconnectFailed += callback; } }
        public void RegisterPerfPreConnAct(PerfPreConnActivitiesDelegate callback) { lock (s_lock) { m_preConn += callback; } }
        public void UnregisterPerfPreConnAct(PerfPreConnActivitiesDelegate callback) { lock (s_lock) { m_preConn -= callback; } }
        public void RegisterPerfReconnectAct(PerfReconnectActivitiesDelegate callback) { lock (s_lock) { m_reconnect += callback; } }
        public void UnregisterPerfReconnectAct(PerfReconnectActivitiesDelegate callback) { lock (s_lock) { m_reconnect -= callback; } }
        public void RegisterPerfPostDiscAct(PerfPostDisconnectionActivitiesDelegate callback) { lock (s_lock) { m_postDisc += callback; } }
        public void UnregisterPerfPostDiscAct(PerfPostDisconnectionActivitiesDelegate callback) { lock (s_lock) { m_postDisc -= callback; } }

        /// <summary>Connects to the group a storage server at host:port belongs to; ssgId receives its id.</summary>
        public void StartConnectingToSS(string host, string port, string user, string password, bool isFromConnectToSSGDlg, ref string ssgId)
        {
            int portNumber;
            if (!int.TryParse(port, NumberStyles.Integer, CultureInfo.InvariantCulture, out portNumber))
                portNumber = SSC_Config.DefaultPortNumber;
            ssgId = Connect(host, portNumber, user, password, isFromConnectToSSGDlg);
        }

        /// <summary>Connects to a group of the history, trying its storage servers in turn.</summary>
        public void StartConnectingToSSG(string ssgIdToConnect, string user, string password, bool isFromConnectToSSGDlg, ref string ssgId)
        {
            SSC_UseGroupHistory h = SSC_HistoryProvider.GetInstance().GetGroupHistoryBySSGID(ssgIdToConnect);
            if (h.SSGID == null || h.SSList.Count == 0)
                throw new PingFailedException("No storage server of group " + ssgIdToConnect + " is known.");
            ConnectionException last = null;
            foreach (SSC_SSHistory ss in h.SSList)
            {
                try
                {
                    ssgId = Connect(ss.Host, ss.Port, user, password, isFromConnectToSSGDlg);
                    return;
                }
                catch (PingFailedException e)
                {
                    last = e; // next storage server of the group
                }
            }
            throw last;
        }

        /// <summary>Connects several groups of the history with the same credentials; failures are keyed by host.</summary>
        public void StartConnectingToMultipleSSG(string user, string password, Collection<string> ssgIds, ref Collection<string> ssgIdsSuccessful,
                                                 ref Dictionary<string, ConnectionException> failedConnectionHosts)
        {
            foreach (string id in ssgIds)
                TryConnect(id, user, password, ssgIdsSuccessful, failedConnectionHosts);
        }

        /// <summary>Connects groups of the history again, with the credentials of the groups connected now.</summary>
        public void StartConnectingToPreviousSSG(Collection<string> ssgIds, ref Collection<string> ssgIdsSuccessful,
                                                 ref Dictionary<string, ConnectionException> failedConnectionHosts)
        {
            Collection<string> connected = Comm.GetConnectedSsgIds();
            foreach (string id in ssgIds)
            {
                if (connected.Contains(id))
                    continue;
                foreach (string c in connected)
                    if (TryConnect(id, Comm.GetSSGUser(c), Comm.GetSSGPassword(c), ssgIdsSuccessful, failedConnectionHosts))
                        break;
            }
        }

        /// <summary>Connects the groups given on the command line, recording the group id or the error of each.</summary>
        public void StartConnectingUsingCommandLineArgs()
        {
            foreach (CMD.CMD_ConnectionSettings s in CMD.CMD_Interpreter.GetInstance().ConnectionList)
            {
                try
                {
                    string id = null;
                    StartConnectingToSS(s.Host, s.Port.ToString(CultureInfo.InvariantCulture), s.User, s.Password, true, ref id);
                    s.SSGID = id;
                    s.Exception = null;
                }
                catch (ConnectionException e)
                {
                    s.Exception = e;
                }
            }
        }

        /// <summary>Ends the session with a group; notify tells the disconnection listeners.</summary>
        public void StartDisconnectingToSSG(string ssgId, bool notify)
        {
            if (Comm.RemoveSession(ssgId, notify))
                Comm.Post(m_postDisc);
        }

        public void DisconnectAllSSGs(bool notify)
        {
            foreach (string id in Comm.GetConnectedSsgIds())
                StartDisconnectingToSSG(id, notify);
        }

        /// <summary>Connects a lost group again with the same credentials; reports a failure to the listeners.</summary>
        public void AttemptReconnectingToSSG(string ssgId, string user, string password)
        {
            Comm.SetReconnecting(ssgId, true);
            Comm.Post(m_preConn);
            Comm.Post(m_reconnect, true);
            try
            {
                Comm.RemoveSession(ssgId, false);
                string id = null;
                StartConnectingToSSG(ssgId, user, password, false, ref id);
            }
            catch (ConnectionException)
            {
                Comm.Post(m_reconnectFailed, ssgId, user, password);
            }
            finally
            {
                Comm.SetReconnecting(ssgId, false);
                Comm.Post(m_reconnect, false);
            }
        }

        private bool TryConnect(string ssgId, string user, string password, Collection<string> ok, Dictionary<string, ConnectionException> failed)
        {
            try
            {
                string id = null;
                StartConnectingToSSG(ssgId, user, password, true, ref id);
                ok.Add(id);
                return true;
            }
            catch (ConnectionException e)
            {
                SSC_UseGroupHistory h = SSC_HistoryProvider.GetInstance().GetGroupHistoryBySSGID(ssgId);
                failed[h.SSGID != null && h.SSList.Count > 0 ? h.SSList[0].Host : ssgId] = e;
                return false;
            }
        }

        /// <summary>Opens a session with the group answering at host:port and returns its id.</summary>
        private static string Connect(string host, int port, string user, string password, bool recordInHistory)
        {
            StandInGroup g = StandInServer.FindByAddress(host, port);
            string version = null;
            SSC_PingTimeInfo ping = null;
            bool largeAspectRatio = false, overlapping = false;
            if (g == null || !SSC_Utilities.PingSS(host, port, ref version, ref ping, ref largeAspectRatio, ref overlapping))
                throw new PingFailedException("No storage server answers at " + host + ":" + port + ".");
            SSC_SSGObject session;
            lock (StandInServer.SyncRoot)
            {
                if (g.IsConnected)
                    throw new SSGAlreadyConnectedException(g.Name);
                if (!g.CheckCredentials(user, password))
                    throw new IncorrectCredentialException(host);
                g.IsConnected = true;
                g.UserName = user;
                g.Password = password;
                session = new SSC_SSGObject(g, host, port, user, password, ping);
                Comm.AddSession(session);
            }
            if (recordInHistory)
                SSC_HistoryProvider.GetInstance().UpdateGroupInHistory(g.Id, g.Name, user, host, port);
            StandInServer.RaiseConnected(g);
            return g.Id;
        }
    }
}
