/* Stand-in for the diagnostics DLL LonworksInterfacesDiag.dll: the RNI (xDriver) test, reported to
   the message sink. */
#include <stdio.h>
#include "reply.h"
#include "stublog.h"

/* The tests of an RNI test, one progress step each (RniDevInterfaceInfo.LDVX_NUMTESTS). */
#define RNI_TESTS 25

static DiagTest rni_test = DIAG_TEST_INIT;

int StartRNITest(const char *name, const char *address, unsigned int port, int protocolAnalyzer, int resetCounts)
{
    char rni_interface[300], intro[800], done[400];
    stub_log("StartRNITest(%s, %s, %u, %d, %d)", name, address, port, protocolAnalyzer, resetCounts);
    snprintf(rni_interface, sizeof rni_interface, "%s interface %s", protocolAnalyzer ? "LonScanner" : "RNI", name);
    snprintf(intro, sizeof intro, "Testing the %s at %s, port %u\n%s", rni_interface, address, port,
             resetCounts ? "Resetting its counters" : "Keeping its counters");
    snprintf(done, sizeof done, "%s: %d tests passed", rni_interface, RNI_TESTS);
    test_start(&rni_test, diag_sink(), RNI_TESTS, intro, done);
    return 1;
}

int StopRNITest(void)
{
    stub_log("StopRNITest()");
    test_end(&rni_test, diag_sink(), "Test stopped");
    return 1;
}

int AbortRNITest(void)
{
    stub_log("AbortRNITest()");
    test_end(&rni_test, diag_sink(), "Test aborted");
    return 1;
}
