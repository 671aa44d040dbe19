/* Stand-in for the diagnostics DLL LonworksInterfacesDiag.dll: the RNI (xDriver) test. */
#include "stublog.h"

static int rni_test_running;

int StartRNITest(const char *name, const char *address, unsigned int port, int protocolAnalyzer, int resetCounts)
{
    rni_test_running = 1;
    stub_log("StartRNITest(%s, %s, %u, %d, %d)", name, address, port, protocolAnalyzer, resetCounts);
    return 1;
}

int StopRNITest(void)
{
    rni_test_running = 0;
    stub_log("StopRNITest()");
    return 1;
}

int AbortRNITest(void)
{
    rni_test_running = 0;
    stub_log("AbortRNITest()");
    return 1;
}
