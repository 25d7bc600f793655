/* Stand-in for Netapi32.dll, the Windows network management API (see README.md): the three entry points that
   Pulse.Web.UI.Win32 calls, on a machine that is joined to no domain. Built into bin/libnetapi32.so. */
#include <stdlib.h>

#define NERR_Success 0
#define NERR_DCNotFound 2453

enum NetJoinStatus { NetSetupUnknownStatus, NetSetupUnjoined, NetSetupWorkgroupName, NetSetupDomainName };

int NetGetJoinInformation(const void *server, void **domain, enum NetJoinStatus *status)
{
    *domain = NULL;
    *status = NetSetupUnjoined;
    return NERR_Success;
}

int NetGetDCName(const void *serverName, const void *domainName, void **buffer)
{
    *buffer = NULL;
    return NERR_DCNotFound;
}

int NetApiBufferFree(void *buffer)
{
    free(buffer);
    return NERR_Success;
}
