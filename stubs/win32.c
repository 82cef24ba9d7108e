/* Stand-in for Windows' kernel32.dll (GetCurrentProcessId, GetLastError, Sleep) and
 * Iphlpapi.dll (SendARP) calls, for running lanviRio under Mono on Linux. win32.targets
 * builds it as libwin32.so; lanviRio.dll.config maps the DLL names to it. It sends nothing
 * on the network. */
#include <arpa/inet.h>
#include <errno.h>
#include <ifaddrs.h>
#include <netinet/in.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

uint32_t GetCurrentProcessId(void)
{
    return (uint32_t)getpid();
}

uint32_t GetLastError(void)
{
    return errno;
}

void Sleep(uint32_t dwmilliseconds)
{
    struct timespec t = { (time_t)(dwmilliseconds / 1000), (long)(dwmilliseconds % 1000) * 1000000L };
    while (nanosleep(&t, &t) != 0 && errno == EINTR)
        ;
}

/* "aa:bb:cc:dd:ee:ff" 寫入 mac 的 6 個位元組 */
static int parseMac(const char *text, int64_t *mac, int32_t *length)
{
    unsigned char b[6];
    if (sscanf(text, "%hhx:%hhx:%hhx:%hhx:%hhx:%hhx", &b[0], &b[1], &b[2], &b[3], &b[4], &b[5]) != 6)
        return 0;
    memcpy(mac, b, 6);
    *length = 6;
    return 1;
}

/* 本機 ARP 表 /proc/net/arp 中 dest 的實體位置 */
static int arpTable(int32_t dest, int64_t *mac, int32_t *length)
{
    char line[256], ip[64], hw[64];
    unsigned int flags;
    int found = 0;
    FILE *f = fopen("/proc/net/arp", "r");
    if (f == NULL)
        return 0;
    if (fgets(line, sizeof line, f) != NULL) /* 標題列 */
        while (!found && fgets(line, sizeof line, f) != NULL)
            if (sscanf(line, "%63s %*s %x %63s", ip, &flags, hw) == 3 && flags != 0 && inet_addr(ip) == (in_addr_t)dest)
                found = parseMac(hw, mac, length);
    fclose(f);
    return found;
}

/* dest 為本機位址時，其介面的實體位置 */
static int ownAddress(int32_t dest, int64_t *mac, int32_t *length)
{
    struct ifaddrs *list, *a;
    char path[300], hw[64];
    int found = 0;
    if (getifaddrs(&list) != 0)
        return 0;
    for (a = list; a != NULL && !found; a = a->ifa_next)
    {
        if (a->ifa_addr == NULL || a->ifa_addr->sa_family != AF_INET || ((struct sockaddr_in *)a->ifa_addr)->sin_addr.s_addr != (in_addr_t)dest)
            continue;
        snprintf(path, sizeof path, "/sys/class/net/%s/address", a->ifa_name);
        FILE *f = fopen(path, "r");
        if (f != NULL)
        {
            found = fgets(hw, sizeof hw, f) != NULL && parseMac(hw, mac, length);
            fclose(f);
        }
    }
    freeifaddrs(list);
    return found;
}

int32_t SendARP(int32_t dest, int32_t host, int64_t *mac, int32_t *length)
{
    (void)host;
    return ownAddress(dest, mac, length) || arpTable(dest, mac, length) ? 0 : 67; /* ERROR_BAD_NET_NAME */
}
