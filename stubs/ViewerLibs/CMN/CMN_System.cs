// Replaces the missing common client library (namespace ViewerComm.CMN), system part: the viewer timer, the
// NVR start flag, a cached DNS resolver, CPU and memory readings from the OS, and the joystick. The joystick is a
// device: CMN_Joystick is a plain stand-in that reports no joystick.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Timers;
using System.Windows.Media.Imaging;

namespace ViewerComm.CMN
{
    /// <summary>A timer (interval in milliseconds) whose handlers are set and removed by the owner; ExpireTime is the next tick.</summary>
    public class ViewerTimer : Timer
    {
        private DateTime m_started = DateTime.Now;

        public ViewerTimer(double interval) : base(interval)
        {
            Elapsed += delegate { m_started = DateTime.Now; };
        }

        public void SetElapsedEventHandler(ElapsedEventHandler handler) { Elapsed += handler; }

        public void RemoveElapsedEventHandler(ElapsedEventHandler handler) { Elapsed -= handler; }

        public new void Start()
        {
            m_started = DateTime.Now;
            base.Start();
        }

        public DateTime ExpireTime { get { return m_started.AddMilliseconds(Interval); } }
    }

    /// <summary>
    /// Whether the Viewer was started by the recorder manager (NVR mode): a connection argument of the form
    /// nvr://user:password@host:port on the command line.
    /// </summary>
    public static class CMN_NVRInfo
    {
        /// <summary>OFF: a normal start; True: NVR mode. NonNVRLocalMode, a mode some callers test for, is one no
        /// command line selects, so it is never reported.</summary>
        public enum NVRFlagValue
        {
            OFF, True, NonNVRLocalMode
        }

        public static bool IsNVRInitializeOnGoing { get; set; }

        public static NVRFlagValue NVRFlag()
        {
            foreach (CMD.CMD_ConnectionSettings cs in CMD.CMD_Interpreter.GetInstance().ConnectionList)
                if (cs.Scheme == "nvr")
                    return NVRFlagValue.True;
            return NVRFlagValue.OFF;
        }
    }

    /// <summary>Resolves host names to addresses once and keeps the answers for the process.</summary>
    public class CMN_DNSResolver
    {
        private static CMN_DNSResolver s_instance;
        private readonly Dictionary<string, IPAddress[]> m_cache = new Dictionary<string, IPAddress[]>(StringComparer.OrdinalIgnoreCase);

        public static CMN_DNSResolver GetInstance()
        {
            lock (typeof(CMN_DNSResolver))
                return s_instance ?? (s_instance = new CMN_DNSResolver());
        }

        public static void ReleaseInstance()
        {
            lock (typeof(CMN_DNSResolver))
                s_instance = null;
        }

        /// <summary>The addresses of a host name or literal address; empty when it cannot be resolved.</summary>
        public IPAddress[] Resolve(string host)
        {
            IPAddress[] result;
            lock (m_cache)
                if (m_cache.TryGetValue(host, out result))
                    return result;
            IPAddress literal;
            try { result = IPAddress.TryParse(host, out literal) ? new[] { literal } : Dns.GetHostAddresses(host); }
            catch (Exception) { return new IPAddress[0]; }
            lock (m_cache)
                m_cache[host] = result;
            return result;
        }
    }

    /// <summary>Total CPU use of the machine in percent since the previous reading.</summary>
    public class CMN_CPUUsage
    {
        private static CMN_CPUUsage s_instance;
        private PerformanceCounter m_counter;
        private long m_lastIdle, m_lastTotal;

        public static CMN_CPUUsage GetInstance()
        {
            lock (typeof(CMN_CPUUsage))
                return s_instance ?? (s_instance = new CMN_CPUUsage());
        }

        public int getCPUUsage()
        {
            try
            {
                if (File.Exists("/proc/stat"))
                {
                    long[] v = File.ReadLines("/proc/stat").First().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                                   .Skip(1).Select(long.Parse).ToArray();
                    long idle = v[3] + (v.Length > 4 ? v[4] : 0), total = v.Sum();
                    long dIdle = idle - m_lastIdle, dTotal = total - m_lastTotal;
                    m_lastIdle = idle;
                    m_lastTotal = total;
                    return dTotal <= 0 ? 0 : (int)(100 * (dTotal - dIdle) / dTotal);
                }
                if (m_counter == null)
                {
                    m_counter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
                    m_counter.NextValue();
                }
                return (int)Math.Round(m_counter.NextValue());
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }

    public static class CMN_MemUtility
    {
        /// <summary>Tells the garbage collector about the unmanaged pixel memory a bitmap holds.</summary>
        public static void AddMemoryPressure(WriteableBitmap bitmap)
        {
            if (bitmap == null)
                return;
            long bytes = (long)bitmap.BackBufferStride * bitmap.PixelHeight;
            if (bytes > 0)
                GC.AddMemoryPressure(bytes);
        }
    }

    /// <summary>Stand-in for the DirectInput joystick: no joystick is attached, so every call reports failure.</summary>
    public class CMN_Joystick
    {
        public const int ErrorNoDevice = -1;
        private static CMN_Joystick s_instance;

        public static CMN_Joystick GetInstance()
        {
            lock (typeof(CMN_Joystick))
                return s_instance ?? (s_instance = new CMN_Joystick());
        }

        public int InitializeDirectInput(IntPtr windowHandle) { return ErrorNoDevice; }

        public string GetProductName() { return string.Empty; }

        public int UpdateInputState() { return ErrorNoDevice; }

        public CMN_JoystickState JoystickState { get; } = new CMN_JoystickState();
    }

    /// <summary>The last polled joystick state (axes centred, no button pressed).</summary>
    public class CMN_JoystickState
    {
        public int getXCoor() { return 0; }
        public int getYCoor() { return 0; }
        public int getZCoor() { return 0; }
        public int[] getButton() { return new int[0]; }
    }
}
