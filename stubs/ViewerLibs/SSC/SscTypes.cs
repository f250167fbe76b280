// Stand-in for the Viewer's missing storage-server-group communication library (SSC): status enums, callback
// delegates and the small value types (history entries, ping information, defaults).
using System;
using System.Collections.ObjectModel;

namespace SSC
{
    public enum SSC_ConnectionErrorType { SSC_ERROR_NONE, SSC_UNABLE_TO_OPEN_CONNECTION, WINHTTP_HEADER_OVERFLOW_ERROR }

    public enum SSC_StorageServerStatusType { Connected, SSC_SST_DOWN }

    public delegate void DisconnectedSSGCallback(string ssgId, SSC_ConnectionErrorType errorType);
    public delegate void ConfigConnRetrySuccessCallback(string ssgId);
    public delegate void ReconnectFailedCallback(string ssgId, string user, string password);
    public delegate void OnSSGDisconnectedDelegate();
    public delegate void OnDataConnectionRecoveryDelegate();
    public delegate void UpdatedTargetHostInfomationDelegate();
    public delegate void PerfPostDisconnectionActivitiesDelegate();

    public static class SSC_Config
    {
        /// <summary>The port a storage server listens on when none is given.</summary>
        public static int DefaultPortNumber { get { return 80; } }
        /// <summary>Largest clock difference, in seconds, still taken as "in sync".</summary>
        public static int TimeSyncToleranceSeconds { get { return 60; } }
        /// <summary>The oldest storage server version this client works with.</summary>
        public static Version MinimumServerVersion { get { return new Version(2, 0); } }
    }

    /// <summary>The clocks read by a ping: the server's and this computer's, both UTC.</summary>
    public class SSC_PingTimeInfo
    {
        public DateTime ServerTimeUtc { get; set; }
        public DateTime ClientTimeUtc { get; set; }
    }

    /// <summary>A storage server address of a group, as kept in the connection history.</summary>
    public struct SSC_SSHistory
    {
        public string Host { get; set; }
        public int Port { get; set; }
    }

    /// <summary>A group of the connection history (a value type: the Viewer fills default instances).</summary>
    public struct SSC_UseGroupHistory
    {
        private Collection<SSC_SSHistory> m_ssList;
        public string SSGID { get; set; }
        public string SSGName { get; set; }
        public string User { get; set; }
        /// <summary>"True" when the user name is remembered.</summary>
        public string RememberUser { get; set; }
        public Collection<SSC_SSHistory> SSList { get { return m_ssList ?? (m_ssList = new Collection<SSC_SSHistory>()); } }
    }

    /// <summary>The last host connected to by host name or address.</summary>
    public class SSC_UseHostHistory
    {
        public string Host { get; internal set; } = string.Empty;
        public string Port { get; internal set; } = SSC_Config.DefaultPortNumber.ToString();
        public string User { get; internal set; } = string.Empty;
    }
}
