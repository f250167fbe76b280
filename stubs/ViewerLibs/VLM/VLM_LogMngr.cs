// Replaces the missing viewer log manager library (namespace VLM): the process log the Viewer writes
// (buffered lines flushed to <LocalApplicationData>\Selnevel\WebView\NVR30\Log\<name>.log), single log files
// (VLM_Logger) and the optional Event Tracing for Windows entries.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.IO;
using System.Text;
using System.Threading;

namespace VLM
{
    /// <summary>Log levels, most important first; a message is written when its level is at or below the configured one.</summary>
    public enum VLM_LogLevel
    {
        VLM_LOG_LEVEL_FATAL_ERROR, Exception, Error, LOG_MIN, RELEASE, WARNING, LOG_INFO, EqualAndAbove,
        LOG_DEBUG, LOG_DETAIL, DIAG1, DIAG2, VLM_LL_TRACE, VLM_MAX
    }

    public enum LogMode { Append, Overwrite }

    public static class VLM_Constants
    {
        private static string Product(Environment.SpecialFolder root)
        {
            return Path.Combine(Environment.GetFolderPath(root), "Selnevel", "WebView", "NVR30");
        }

        /// <summary>The machine-wide application folder (all users).</summary>
        public static string CommonAppDirPath { get { return Product(Environment.SpecialFolder.CommonApplicationData); } }

        /// <summary>The per-user application folder.</summary>
        public static string CurrentUserAppDirPath { get { return Product(Environment.SpecialFolder.LocalApplicationData); } }
    }

    [EventSource(Name = "Selnevel-Viewer-Log")]
    internal sealed class VLM_EventSource : EventSource
    {
        public static readonly VLM_EventSource Instance = new VLM_EventSource();
        [Event(1, Level = EventLevel.Error)] public void Error(string message) { WriteEvent(1, message); }
        [Event(2, Level = EventLevel.Warning)] public void Warning(string message) { WriteEvent(2, message); }
        [Event(3, Level = EventLevel.Informational)] public void Info(string message) { WriteEvent(3, message); }
        [Event(4, Level = EventLevel.Verbose)] public void Verbose(string message) { WriteEvent(4, message); }
    }

    /// <summary>
    /// The process log. The first GetInstance call with arguments fixes its name, level, buffer threshold (lines
    /// held before a write), flush interval (seconds), source display, synchronous writing and ETW use.
    /// GetInstance() before that gives a manager with the defaults; GetInstance(true) one that writes ETW only.
    /// </summary>
    public class VLM_LogMngr
    {
        private static readonly object s_lock = new object();
        private static VLM_LogMngr s_instance;

        private readonly object m_lock = new object();
        private readonly List<string> m_buffer = new List<string>();
        private readonly string m_filePath;
        private readonly VLM_LogLevel m_level;
        private readonly int m_threshold;
        private readonly bool m_showSrc, m_logSync, m_etw, m_etwOnly;
        private Timer m_flushTimer;
        private bool m_fps, m_avSync, m_h264Check, m_lytSeq, m_lytSeqWrite;

        /// <summary>The folder the log files and the crash report are written to.</summary>
        public static string DefaultLogFilePath
        {
            get { return Path.Combine(VLM_Constants.CurrentUserAppDirPath, "Log"); }
        }

        private VLM_LogMngr(string name, string title, VLM_LogLevel level, int threshold, int flushInterval,
                            bool showSrc, bool logSync, bool etw, bool etwOnly)
        {
            m_level = level;
            m_threshold = Math.Max(1, threshold);
            m_showSrc = showSrc;
            m_logSync = logSync;
            m_etw = etw;
            m_etwOnly = etwOnly;
            if (etwOnly)
                return;
            m_filePath = Path.Combine(DefaultLogFilePath, name + ".log");
            try
            {
                Directory.CreateDirectory(DefaultLogFilePath);
                File.AppendAllText(m_filePath, string.Format("===== {0} ({1}) started {2:yyyy-MM-dd HH:mm:ss} pid {3} ====={4}",
                    title, name, DateTime.Now, Process.GetCurrentProcess().Id, Environment.NewLine));
            }
            catch (Exception) { }
            int period = Math.Max(1, flushInterval) * 1000;
            m_flushTimer = new Timer(delegate { WriteFlush(); }, null, period, period);
            AppDomain.CurrentDomain.ProcessExit += delegate { WriteFlush(); };
        }

        public static VLM_LogMngr GetInstance()
        {
            return GetInstance(false);
        }

        public static VLM_LogMngr GetInstance(bool etwOnly)
        {
            lock (s_lock)
                return s_instance ?? (s_instance = new VLM_LogMngr("viewer", "Viewer", VLM_LogLevel.LOG_INFO, 1000, 1, false, false, true, etwOnly));
        }

        public static VLM_LogMngr GetInstance(string name, string title, VLM_LogLevel level, int threshold, int flushInterval,
                                              bool showSrcLog, bool logSync, bool eventTracing)
        {
            lock (s_lock)
                return s_instance ?? (s_instance = new VLM_LogMngr(name, title, level, threshold, flushInterval, showSrcLog, logSync, eventTracing, false));
        }

        public void Log(VLM_LogLevel level, string text) { Write(level, null, text); }

        public void LogEx(VLM_LogLevel level, string module, string text) { Write(level, module, text); }

        public void LogIf(bool condition, VLM_LogLevel level, string text)
        {
            if (condition)
                Write(level, null, text);
        }

        /// <summary>Writes an Event Tracing for Windows entry (when event tracing is on), not the log file.</summary>
        public void logEtwEntry(VLM_LogLevel level, string text)
        {
            if (!m_etw)
                return;
            switch (level)
            {
                case VLM_LogLevel.WARNING: VLM_EventSource.Instance.Warning(text); break;
                case VLM_LogLevel.LOG_INFO: case VLM_LogLevel.EqualAndAbove: VLM_EventSource.Instance.Info(text); break;
                default:
                    if (level < VLM_LogLevel.WARNING) VLM_EventSource.Instance.Error(text);
                    else VLM_EventSource.Instance.Verbose(text);
                    break;
            }
        }

        public void ConsoleWrite(string text) { Console.Write(text); }

        public void ConsoleWriteLine(string text) { Console.WriteLine(text); }

        public void DebugWriteLine(string text) { Debug.WriteLine(text); }

        public void DebugWriteLine(string text, bool condition) { Debug.WriteLineIf(condition, text); }

        private void Write(VLM_LogLevel level, string module, string text)
        {
            if (level > m_level)
                return;
            logEtwEntry(level, text);
            if (m_etwOnly)
                return;
            StringBuilder line = new StringBuilder();
            line.AppendFormat("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] [{2}] ", DateTime.Now, Thread.CurrentThread.ManagedThreadId, level);
            if (!string.IsNullOrEmpty(module))
                line.Append(module).Append(": ");
            if (m_showSrc)
            {
                StackFrame frame = new StackFrame(2, false);
                if (frame.GetMethod() != null)
                    line.AppendFormat("{0}.{1}: ", frame.GetMethod().DeclaringType, frame.GetMethod().Name);
            }
            line.Append(text);
            bool flush;
            lock (m_lock)
            {
                m_buffer.Add(line.ToString());
                flush = m_logSync || m_buffer.Count >= m_threshold;
            }
            if (flush)
                WriteFlush();
        }

        /// <summary>Writes the buffered lines to the log file.</summary>
        public void WriteFlush()
        {
            if (m_filePath == null)
                return;
            lock (m_lock)
            {
                if (m_buffer.Count == 0)
                    return;
                try
                {
                    Directory.CreateDirectory(DefaultLogFilePath);
                    File.AppendAllLines(m_filePath, m_buffer);
                    m_buffer.Clear();
                }
                catch (Exception) { }
            }
        }

        public void EnableFpsLogging() { m_fps = true; }
        public bool FpsLoggingIsEnabled() { return m_fps; }
        public void EnableAVSyncLogging() { m_avSync = true; }
        public bool AVSyncLoggingIsEnabled() { return m_avSync; }
        public void EnableH264DataCheckLogging() { m_h264Check = true; }
        public bool H264DataCheckLoggingIsEnabled() { return m_h264Check; }
        public void EnableLayoutSequenceLogging() { m_lytSeq = true; }
        public bool LayoutSequenceLoggingIsEnabled() { return m_lytSeq; }

        /// <summary>Layout-sequence write logging runs while layout-sequence logging is on and the toggle is set.</summary>
        public void ToggleLayoutSequenceWriteLog() { m_lytSeqWrite = !m_lytSeqWrite; }
        public bool LayoutSequenceWriteLogIsEnabled() { return m_lytSeq && m_lytSeqWrite; }
    }

    /// <summary>A single log file (e.g. the crash report), one time-stamped line per message.</summary>
    public class VLM_Logger : IDisposable
    {
        private StreamWriter m_writer;

        public VLM_Logger(string filePath, LogMode mode)
        {
            string dir = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            m_writer = new StreamWriter(filePath, mode == LogMode.Append, Encoding.UTF8);
        }

        public void LogMessage(string message)
        {
            lock (this)
            {
                if (m_writer == null)
                    return;
                m_writer.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} {1}", DateTime.Now, message);
                m_writer.Flush();
            }
        }

        public void Dispose()
        {
            lock (this)
            {
                if (m_writer != null)
                    m_writer.Dispose();
                m_writer = null;
            }
        }
    }

    /// <summary>A performance log file of a video window; appends to the file.</summary>
    public class VLM_ViewerLogger : VLM_Logger
    {
        public VLM_ViewerLogger(string filePath) : base(filePath, LogMode.Append) { }
    }
}
