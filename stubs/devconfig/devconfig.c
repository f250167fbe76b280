/*
 * Stand-in for devconfig.dll, the device-discovery library that DiscoveryExcute.cs P/Invokes and that is not
 * in the repository (built here as libdevconfig.so). It does no network search: it lists the devices named in
 * a setting, and DiscoveryForm then keeps those that accept a TCP connection on the VNC port.
 * Setting: environment variable DEVCONFIG_DEVICES, or else the file named by DEVCONFIG_FILE; entries are
 * separated by ';' or new lines (in the file '#' starts a comment), each  ADDRESS[=NAME[=STATUS]]
 * e.g. DEVCONFIG_DEVICES="127.0.0.1=Stand-in device". STATUS: 0 ready (default), 1 not configured, 2 SNMP disabled.
 * The DeviceInfo record matches DiscoveryExcute.DeviceInfo (Sequential, Pack=4, ANSI strings).
 */
#include <arpa/inet.h>
#include <stddef.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#pragma pack(push, 4)
typedef struct DeviceInfo {
    struct DeviceInfo *next;
    unsigned char macAddress[6];
    unsigned int ipAddress;          /* network byte order, as IPAddress(long) reads it */
    char deviceName[65];
    char pdInfo[64];
    char adptName[64];
    char sysLocation[257];
    int ifIndex;
    int status;
    unsigned int adptIndex;
    int dcd;
} DeviceInfo;
#pragma pack(pop)
#if defined(__x86_64__) || defined(__aarch64__)
_Static_assert(offsetof(DeviceInfo, ifIndex) == 472 && sizeof(DeviceInfo) == 488, "DeviceInfo layout");
#endif

enum { ERR_NONE = 0, ERR_HANDLE = 1, ERR_NOT_CONFIGURED = 2, ERR_NO_SETTING = 3, ERR_BAD_ENTRY = 4,
       ERR_MEMORY = 5, ERR_ARGUMENT = 6 };
#define MAX_HANDLES 16

static struct { int used, configured, timeout, discovery, error; DeviceInfo *list; } handles[MAX_HANDLES];

static int slot(int dcd) { return (dcd >= 1 && dcd <= MAX_HANDLES && handles[dcd - 1].used) ? dcd - 1 : -1; }

static void free_list(int s)
{
    while (handles[s].list) { DeviceInfo *n = handles[s].list->next; free(handles[s].list); handles[s].list = n; }
}

int devconfig_open(void)
{
    for (int i = 0; i < MAX_HANDLES; i++)
        if (!handles[i].used) { memset(&handles[i], 0, sizeof handles[i]); handles[i].used = 1; return i + 1; }
    return 0;
}

int devconfig_close(int dcd)
{
    int s = slot(dcd);
    if (s < 0) return ERR_HANDLE;
    free_list(s);
    handles[s].used = 0;
    return ERR_NONE;
}

int devconfig_geterror(int dcd)
{
    int s = slot(dcd);
    return s < 0 ? ERR_HANDLE : handles[s].error;
}

/* comm (the SNMP community) comes without a terminating NUL and no length, so it is not read. */
int devconfig_config_discover(int dcd, int timeout, int discovery, const unsigned char *comm)
{
    int s = slot(dcd);
    (void)comm;
    if (s < 0) return ERR_HANDLE;
    if (timeout < 0 || discovery == 0 || (discovery & ~0xF)) return handles[s].error = ERR_ARGUMENT;
    handles[s].timeout = timeout;
    handles[s].discovery = discovery;
    handles[s].configured = 1;
    return handles[s].error = ERR_NONE;
}

/* Parses one entry "ADDRESS[=NAME[=STATUS]]" and appends it at *tail; blank entries are skipped. */
static int add_entry(int s, char *e, DeviceInfo ***tail)
{
    char *name, *status, *end;
    struct in_addr a;
    while (*e == ' ' || *e == '\t' || *e == '\r') e++;
    for (end = e + strlen(e); end > e && strchr(" \t\r", end[-1]); ) *--end = 0;
    if (!*e) return ERR_NONE;
    if ((name = strchr(e, '=')) != NULL) *name++ = 0;
    if (name && (status = strrchr(name, '=')) != NULL) *status++ = 0; else status = NULL;
    if (inet_pton(AF_INET, e, &a) != 1) return ERR_BAD_ENTRY;
    DeviceInfo *d = calloc(1, sizeof *d);
    if (!d) return ERR_MEMORY;
    d->ipAddress = a.s_addr;
    snprintf(d->deviceName, sizeof d->deviceName, "%s", name ? name : e);
    d->status = status ? atoi(status) : 0;
    d->dcd = s + 1;
    **tail = d;
    *tail = &d->next;
    return ERR_NONE;
}

void *devconfig_discover(int dcd)
{
    int s = slot(dcd), err = ERR_NONE;
    if (s < 0) return NULL;
    if (!handles[s].configured) { handles[s].error = ERR_NOT_CONFIGURED; return NULL; }
    free_list(s);
    DeviceInfo **tail = &handles[s].list;
    const char *env = getenv("DEVCONFIG_DEVICES"), *file = getenv("DEVCONFIG_FILE");
    char line[512];
    if (env) {
        char *copy = strdup(env), *save = NULL;
        if (!copy) err = ERR_MEMORY;
        for (char *e = copy ? strtok_r(copy, ";\n", &save) : NULL; e && !err; e = strtok_r(NULL, ";\n", &save))
            err = add_entry(s, e, &tail);
        free(copy);
    } else if (file) {
        FILE *f = fopen(file, "r");
        if (!f) err = ERR_NO_SETTING;
        while (f && !err && fgets(line, sizeof line, f)) {
            line[strcspn(line, "#\n")] = 0;
            char *save = NULL;
            for (char *e = strtok_r(line, ";", &save); e && !err; e = strtok_r(NULL, ";", &save))
                err = add_entry(s, e, &tail);
        }
        if (f) fclose(f);
    } else {
        err = ERR_NO_SETTING;
    }
    handles[s].error = err;
    return handles[s].list;
}
