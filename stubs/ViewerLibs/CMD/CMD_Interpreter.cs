// Replaces the missing command-line interpreter library (namespace CMD). Form of the command line:
//   Viewer.exe [-option [value]]... [-group [scheme://][user[:password]@]host[:port]]...
// Options start with '-' or '/', names are case-insensitive; a switch may be followed by 1/0/true/false/on/off;
// a bare argument is a group to connect to. Window options not given stay -1. Example:
//   Viewer.exe -log 6 -loggerthreshold 800 -splash 0 -mainwindow 2 -group admin:secret@127.0.0.1:80
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using ViewerComm.Exceptions;

namespace CMD
{
    /// <summary>The options read from the command line.</summary>
    public class CMD_Options
    {
        // logging
        public int Log { get; internal set; } = -1;                 // VLM_LogLevel number (6 = LOG_INFO)
        public int LoggerThreshold { get; internal set; }           // buffered lines before a write (>= 500)
        public int LoggerFlushInterval { get; internal set; }       // seconds
        public bool ShowSrcLog { get; internal set; }
        public bool LogSync { get; internal set; }
        public int EventTracingForWindows { get; internal set; } = 1;
        public int Fpsrec { get; internal set; } = -1;
        public int AVSync { get; internal set; } = -1;
        public bool LytSeqLog { get; internal set; }
        public int H264DataCheck { get; internal set; } = -1;
        // start-up
        public int MultipleViewerInstances { get; internal set; }
        public int Splash { get; internal set; } = 1;
        public bool CheckMessage { get; internal set; }
        public bool ViewerPlugin { get; internal set; }
        public bool SSPlugin { get; internal set; }
        public int MaxVWToScale { get; internal set; }
        // windows (-1 = not given): MainWindow 0 normal, 1 minimized (not written: as saved), 2 maximized; Timeline, CameraSelector,
        // EventLog 0 hidden, 1 shown; Width/Height in pixels
        public int MainWindow { get; internal set; } = -1;
        public int Width { get; internal set; } = -1;
        public int Height { get; internal set; } = -1;
        public int Timeline { get; internal set; } = -1;
        public int CameraSelector { get; internal set; } = -1;
        public int EventLog { get; internal set; } = -1;
        public bool FullScreen { get; internal set; }
        public bool MenuBar { get; internal set; } = true;
    }

    /// <summary>A storage server group to connect to at start-up; SSGID and Exception hold the outcome.</summary>
    public class CMD_ConnectionSettings
    {
        public const int DefaultPort = 80;

        public string Scheme { get; internal set; }
        public string Host { get; internal set; }
        public int Port { get; internal set; } = DefaultPort;
        public string User { get; internal set; } = string.Empty;
        public string Password { get; internal set; } = string.Empty;
        public string SSGID { get; set; }
        public ConnectionException Exception { get; set; }

        /// <summary>Parses [scheme://][user[:password]@]host[:port]; null when no host is given.</summary>
        internal static CMD_ConnectionSettings Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            CMD_ConnectionSettings cs = new CMD_ConnectionSettings();
            string rest = text.Trim();
            int i = rest.IndexOf("://", StringComparison.Ordinal);
            if (i >= 0)
            {
                cs.Scheme = rest.Substring(0, i).ToLowerInvariant();
                rest = rest.Substring(i + 3);
            }
            rest = rest.TrimEnd('/');
            i = rest.LastIndexOf('@');
            if (i >= 0)
            {
                string cred = rest.Substring(0, i);
                rest = rest.Substring(i + 1);
                int c = cred.IndexOf(':');
                cs.User = Uri.UnescapeDataString(c >= 0 ? cred.Substring(0, c) : cred);
                cs.Password = c >= 0 ? Uri.UnescapeDataString(cred.Substring(c + 1)) : string.Empty;
            }
            i = rest.LastIndexOf(':');
            int port;
            if (i > 0 && rest.IndexOf(']') < i && int.TryParse(rest.Substring(i + 1), NumberStyles.None, CultureInfo.InvariantCulture, out port))
            {
                cs.Port = port;
                rest = rest.Substring(0, i);
            }
            cs.Host = rest.Trim('[', ']');
            return cs.Host.Length == 0 ? null : cs;
        }
    }

    public class CMD_Interpreter
    {
        private static readonly object s_lock = new object();
        private static CMD_Interpreter s_instance;

        private CMD_Interpreter()
        {
            CMDOptions = new CMD_Options();
            ConnectionList = new Collection<CMD_ConnectionSettings>();
        }

        public static CMD_Interpreter GetInstance()
        {
            lock (s_lock)
                return s_instance ?? (s_instance = new CMD_Interpreter());
        }

        public static void ReleaseInstance()
        {
            lock (s_lock)
                s_instance = null;
        }

        public CMD_Options CMDOptions { get; private set; }

        public Collection<CMD_ConnectionSettings> ConnectionList { get; private set; }

        public void SetCMDOptionFullScreen(bool fullScreen)
        {
            CMDOptions.FullScreen = fullScreen;
        }

        /// <summary>Reads the options and connection arguments; unknown options and bad values are skipped.</summary>
        public void InterpretCommandLineArgs(string[] args)
        {
            if (args == null)
                return;
            CMD_Options o = CMDOptions;
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                if (string.IsNullOrEmpty(arg))
                    continue;
                if (arg[0] != '-' && arg[0] != '/')
                {
                    AddConnection(arg);     // a bare argument is a group to connect to
                    continue;
                }
                string name = arg.TrimStart('-', '/').ToLowerInvariant();
                string next = i + 1 < args.Length ? args[i + 1] : null;
                bool nextIsValue = next != null && next.Length > 0 && next[0] != '-' && next[0] != '/';
                switch (name)
                {
                    case "group": case "ssg": case "connect":
                        if (nextIsValue) { AddConnection(next); i++; }
                        break;
                    case "log": o.Log = Int(ref i, next, nextIsValue, o.Log); break;
                    case "loggerthreshold": o.LoggerThreshold = Int(ref i, next, nextIsValue, o.LoggerThreshold); break;
                    case "loggerflushinterval": o.LoggerFlushInterval = Int(ref i, next, nextIsValue, o.LoggerFlushInterval); break;
                    case "showsrclog": o.ShowSrcLog = Bool(ref i, next, nextIsValue); break;
                    case "logsync": o.LogSync = Bool(ref i, next, nextIsValue); break;
                    case "etw": case "eventtracingforwindows": o.EventTracingForWindows = Switch(ref i, next, nextIsValue); break;
                    case "fpsrec": o.Fpsrec = Switch(ref i, next, nextIsValue); break;
                    case "avsync": o.AVSync = Switch(ref i, next, nextIsValue); break;
                    case "lytseqlog": o.LytSeqLog = Bool(ref i, next, nextIsValue); break;
                    case "h264datacheck": o.H264DataCheck = Switch(ref i, next, nextIsValue); break;
                    case "multipleviewerinstances": case "multi": o.MultipleViewerInstances = Switch(ref i, next, nextIsValue); break;
                    case "splash": o.Splash = Switch(ref i, next, nextIsValue); break;
                    case "nosplash": o.Splash = 0; break;
                    case "checkmessage": case "chkmsg": o.CheckMessage = Bool(ref i, next, nextIsValue); break;
                    case "viewerplugin": case "plugin": o.ViewerPlugin = Bool(ref i, next, nextIsValue); break;
                    case "ssplugin": o.SSPlugin = Bool(ref i, next, nextIsValue); break;
                    case "maxvwtoscale": o.MaxVWToScale = Int(ref i, next, nextIsValue, o.MaxVWToScale); break;
                    case "mainwindow": o.MainWindow = Int(ref i, next, nextIsValue, o.MainWindow); break;
                    case "width": o.Width = Int(ref i, next, nextIsValue, o.Width); break;
                    case "height": o.Height = Int(ref i, next, nextIsValue, o.Height); break;
                    case "timeline": o.Timeline = Switch(ref i, next, nextIsValue); break;
                    case "cameraselector": o.CameraSelector = Switch(ref i, next, nextIsValue); break;
                    case "eventlog": o.EventLog = Switch(ref i, next, nextIsValue); break;
                    case "fullscreen": o.FullScreen = Bool(ref i, next, nextIsValue); break;
                    case "menubar": o.MenuBar = Bool(ref i, next, nextIsValue); break;
                }
            }
        }

        private void AddConnection(string text)
        {
            CMD_ConnectionSettings cs = CMD_ConnectionSettings.Parse(text);
            if (cs != null)
                ConnectionList.Add(cs);
        }

        private static int Int(ref int i, string next, bool nextIsValue, int current)
        {
            int value;
            if (!nextIsValue)
                return current;
            i++;    // the option's value is read, and skipped when it is no number
            return int.TryParse(next, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : current;
        }

        /// <summary>A 0/1 option: alone it means 1; "0"/"false"/"off" or "1"/"true"/"on" may follow.</summary>
        private static int Switch(ref int i, string next, bool nextIsValue)
        {
            if (nextIsValue)
            {
                string v = next.ToLowerInvariant();
                int n;
                if (v == "true" || v == "on") { i++; return 1; }
                if (v == "false" || v == "off") { i++; return 0; }
                if (int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) { i++; return n; }
            }
            return 1;
        }

        private static bool Bool(ref int i, string next, bool nextIsValue)
        {
            return Switch(ref i, next, nextIsValue) != 0;
        }
    }
}
