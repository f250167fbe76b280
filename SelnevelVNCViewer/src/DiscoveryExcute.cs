/*
 * Declares P/Invoke bindings for Winsock startup and cleanup and for the native devconfig library,
 * along with the structs those calls marshal. WSAStartupInit requests Winsock 2.2 and discards the
 * filled WSAData, returning only the result code, which equals WSA_RESULT_SUCCESS on success.
 * WSACleanupRun undoes the startup.
 */
using System;
using System.Runtime.InteropServices;

namespace Selnevel.VNCViewer
{
public class DiscoveryExcute
{
    public const int WSA_RESULT_SUCCESS = 0;
    /// <summary>
    /// 0x0202 is the Winsock 2.2 request word, with the major version in the low byte and the minor
    /// version in the high byte.
    /// </summary>
    private const Int16 WIN_SOCK_VERSION_22 = 0x0202;
    private const int MAX_WSA_DESCRIPTION = 256;
    private const int MAX_WSA_SYS_STATUS = 128;


    public const int DISCOVER_CONFIG3        = 0x0001;
    public const int DISCOVER_CONFIG3_TR     = 0x0002;
    public const int DISCOVER_CANONMIB       = 0x0004; 
    public const int DISCOVER_STDMIB         = 0x0008;

    public const int DEVICE_READY            = 0x0000;
    public const int DEVICE_NOT_CONFIGURED   = 0x0001;
    public const int DEVICE_SNMP_DISABLED    = 0x0002;

    public const string DEFAULT_COMMUNITY    = "public";
    public const int DEFAULT_TIMEOUT         = 3;

    public const int DEVCONFERR_NOERROR      = 0;

    // WSAStartup(WinSock2)
    [DllImport("ws2_32.dll", SetLastError = true, CharSet = CharSet.Auto, EntryPoint = "WSAStartup")]
    private static extern int WSAStartup(Int16 wVersionRequested, out WSAData wsaData);

    // WSACleanup(WinSock2)
    [DllImport("Ws2_32.DLL", SetLastError = true, CharSet = CharSet.Auto, EntryPoint = "WSACleanup")]
    private static extern int WSACleanup();

    /// <summary>
    /// Every other devconfig import takes an int dcd, the same type that devconfig_open returns.
    /// </summary>
    [DllImport("devconfig.dll")]
    public static extern int devconfig_open();

    [DllImport("devconfig.dll")]
    public static extern int devconfig_close(int dcd);

    [DllImport("devconfig.dll")]
    public static extern IntPtr devconfig_discover(int dcd);

    [DllImport("devconfig.dll")]
    public static extern int devconfig_geterror(int dcd);

    [DllImport("devconfig.dll")]
    public static extern int devconfig_config_discover(int dcd, int timeout, int discovery, [MarshalAs(UnmanagedType.LPArray)] byte[] comm);

    /// <summary>
    /// Sequential layout with 4-byte packing; the strings and the 6-byte MAC are inline fixed-size
    /// fields of their SizeConst lengths, and next stays a raw pointer for the caller to marshal.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct DeviceInfo
    {
        public IntPtr next;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] macAddress;
        public UInt32 ipAddress;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65)]
        public string deviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string pdInfo;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string adptName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)]
        public string sysLocation;
        public int ifIndex;
        public int status;
        public UInt32 adptIndex;
        public int dcd;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 4)]
    public struct WSAData
    {
        public Int16 wVersion;
        public Int16 wHighVersion;
        /// <summary>
        /// One character beyond each MAX constant, matching Winsock's fixed-size description and
        /// status arrays with room for a terminator.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_WSA_DESCRIPTION + 1)]
        public string szDescription;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_WSA_SYS_STATUS + 1)]
        public string szSystemStatus;
        public UInt16 iMaxSockets;
        public UInt16 iMaxUdpDg;
        public IntPtr lpVendorInfo;
    }

    public static int WSAStartupInit()
    {
        WSAData wsaData = new WSAData();
        return WSAStartup(WIN_SOCK_VERSION_22, out wsaData);
    }

    public static int WSACleanupRun()
    {
        return WSACleanup();
    }
}
}
