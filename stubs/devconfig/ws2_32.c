/*
 * Stand-in for the two WinSock calls DiscoveryExcute.cs P/Invokes (WSAStartup, WSACleanup from ws2_32.dll),
 * built here as libws2_32.so. Sockets need no start-up on Linux: this only keeps WinSock's start-up count,
 * version check and results. The spelling "Ws2_32.DLL" reaches it through a <dllmap> in the program's .config.
 */
#define WSAVERNOTSUPPORTED 10092
#define SOCKET_ERROR (-1)

static int started;

/* wsaData is only given its two version words: the rest of WSADATA's layout differs between platforms. */
int WSAStartup(unsigned short version, unsigned short *wsaData)
{
    if ((version & 0xFF) < 2) {
        if (wsaData) wsaData[0] = wsaData[1] = 0x0202;
        return WSAVERNOTSUPPORTED;
    }
    if (wsaData) { wsaData[0] = version; wsaData[1] = 0x0202; }
    started++;
    return 0;
}

int WSACleanup(void)
{
    if (started == 0) return SOCKET_ERROR;   /* WSANOTINITIALISED */
    started--;
    return 0;
}
