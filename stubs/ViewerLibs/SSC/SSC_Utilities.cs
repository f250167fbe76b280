// Stand-in for the Viewer's missing SSC library: ping of a storage server, clock check, and the SS-lite manager that
// serves recorded video from a backup folder instead of a storage server group.
using System;
using System.IO;
using System.Linq;
using StandIn;

namespace SSC
{
    public static class SSC_Utilities
    {
        public static bool IsConnectedWithSSLite()
        {
            return SSC_SSLiteManager.HasInstance() && SSC_SSLiteManager.GetInstance().IsConnectedWithSSLite;
        }

        /// <summary>Asks the storage server at host:port for its version and clock; false when nothing answers there.
        /// largeAspectRatio and overlapping tell whether the server records such cameras / overlapping video.</summary>
        public static bool PingSS(string host, int port, ref string version, ref SSC_PingTimeInfo pingInfo, ref bool largeAspectRatio, ref bool overlapping)
        {
            StandInGroup g = StandInServer.FindByAddress(host, port);
            if (g == null || !g.IsOnline)
                return false;
            version = g.Version;
            pingInfo = new SSC_PingTimeInfo { ServerTimeUtc = g.UtcNow, ClientTimeUtc = DateTime.UtcNow };
            largeAspectRatio = g.Element.GetAttribute("largeAspectRatio") == "true";
            overlapping = g.Element.GetAttribute("overlap") == "true";
            return true;
        }

        public static bool IsSSTimeInSync(SSC_PingTimeInfo pingInfo)
        {
            return pingInfo != null && Math.Abs((pingInfo.ServerTimeUtc - pingInfo.ClientTimeUtc).TotalSeconds) <= SSC_Config.TimeSyncToleranceSeconds;
        }
    }

    /// <summary>Serves the recorded video of a backup folder (the span of its files) in place of the groups.</summary>
    public class SSC_SSLiteManager
    {
        private static SSC_SSLiteManager s_instance;
        private static readonly object s_lock = new object();
        private Action<EVT.DateTimeRange> m_enableBackupMode;
        private Action m_disableBackupMode;

        public static SSC_SSLiteManager GetInstance() { lock (s_lock) { return s_instance ?? (s_instance = new SSC_SSLiteManager()); } }
        public static bool HasInstance() { lock (s_lock) { return s_instance != null; } }
        public static void ReleaseInstance() { lock (s_lock) { s_instance = null; } }

        public string BackupPath { get; private set; }
        public bool IsConnectedWithSSLite { get; private set; }
        /// <summary>The time span of the backed-up video.</summary>
        public EVT.DateTimeRange BackupRange { get; private set; }

        public void SetSSLiteInfo(string backupPath, Action<EVT.DateTimeRange> enableBackupMode, Action disableBackupMode)
        {
            BackupPath = backupPath;
            m_enableBackupMode = enableBackupMode;
            m_disableBackupMode = disableBackupMode;
        }

        /// <summary>Opens the backup folder; throws when it is missing, unreadable or holds no recording.</summary>
        public void InitiateConnectionToSSLite()
        {
            if (string.IsNullOrEmpty(BackupPath) || !Directory.Exists(BackupPath))
                throw new DirectoryNotFoundException("Backup folder not found: " + BackupPath);
            FileInfo[] files = new DirectoryInfo(BackupPath).GetFiles("*", SearchOption.AllDirectories);
            if (files.Length == 0)
                throw new InvalidOperationException("The backup folder holds no recordings: " + BackupPath);
            BackupRange = new EVT.DateTimeRange(files.Min(f => f.CreationTimeUtc < f.LastWriteTimeUtc ? f.CreationTimeUtc : f.LastWriteTimeUtc), files.Max(f => f.LastWriteTimeUtc));
            IsConnectedWithSSLite = true;
            SSC_SSGCommMngr.GetInstance().Post(m_enableBackupMode, BackupRange);
        }

        public void StopSSLite()
        {
            if (!IsConnectedWithSSLite)
                return;
            IsConnectedWithSSLite = false;
            SSC_SSGCommMngr.GetInstance().Post(m_disableBackupMode);
        }
    }
}
