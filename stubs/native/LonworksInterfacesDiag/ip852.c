/* Stand-in for the diagnostics DLL LonworksInterfacesDiag.dll: the IP-852 interface test. */
#include "stublog.h"

static int ip852_test_running;

int StartIP852Test(const char *name, const char *address, unsigned int port)
{
    ip852_test_running = 1;
    stub_log("StartIP852Test(%s, %s, %u)", name, address, port);
    return 1;
}

int StopIP852Test(void)
{
    ip852_test_running = 0;
    stub_log("StopIP852Test()");
    return 1;
}

int AbortIP852Test(void)
{
    ip852_test_running = 0;
    stub_log("AbortIP852Test()");
    return 1;
}
