// Shared set-up of the Viewer tests: every file the Viewer and its libraries write (settings, logs, layouts, the
// stand-in group's store, connection history, the API settings) goes to one temporary folder, never the user's.
// Tests share the libraries' singletons and the one stand-in group, so they run one at a time.
using System;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Viewer.Tests
{
    internal static class TestEnv
    {
        public const string Host = "localhost", Port = "18080", SsgId = "SSG-0001", SsgName = "Stand-in group";
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "viewer-tests-" + Guid.NewGuid().ToString("N"));

        static TestEnv()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "local"));    // LocalApplicationData
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config")); // ApplicationData
            Environment.SetEnvironmentVariable("VIEWER_STANDIN_STORE", Path.Combine(Root, "store"));
            Environment.SetEnvironmentVariable("VIEWER_HISTORY_DIR", Path.Combine(Root, "history"));
            // The machine-wide folder (ViewerApiSettings.xml) has no setting of its own: point its cache at the temp folder.
            typeof(UIConstants).GetField("m_AllUserAppDirPath", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, Directory.CreateDirectory(Path.Combine(Root, "common")).FullName);
            EventHandler cleanUp = delegate { try { Directory.Delete(Root, true); } catch (Exception) { } };
            AppDomain.CurrentDomain.DomainUnload += cleanUp;
            AppDomain.CurrentDomain.ProcessExit += cleanUp;
        }

        public static void Init() { }

        /// <summary>Ends every session, then signs in to the stand-in group as the Viewer's connect dialog does.</summary>
        public static string Connect(string user)
        {
            VCM.VCM_ConfigMngr.GetInstance();   // App() builds the configuration manager before any connection
            SSC.SSC_ConnectionBridge.GetInstance().DisconnectAllSSGs(false);
            string ssgId = null;
            SSC.SSC_ConnectionBridge.GetInstance().StartConnectingToSS(Host, Port, user, user, true, ref ssgId);
            return ssgId;
        }

        /// <summary>Drops a singleton so the next GetInstance starts afresh, as a new run of the Viewer would.</summary>
        public static void ResetSingleton(Type type, string field)
        {
            type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }
}
