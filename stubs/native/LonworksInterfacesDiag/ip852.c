/* Stand-in for the diagnostics DLL LonworksInterfacesDiag.dll: the IP-852 interface test, reported
   to the message sink. */
#include <stdio.h>
#include "reply.h"
#include "stublog.h"

static DiagTest ip852_test = DIAG_TEST_INIT;

int StartIP852Test(const char *name, const char *address, unsigned int port)
{
    char intro[800], done[400];
    stub_log("StartIP852Test(%s, %s, %u)", name, address, port);
    snprintf(intro, sizeof intro, "Testing the IP-852 interface %s at %s, port %u\nOpening UDP port %u on %s",
             name, address, port, port, address);
    snprintf(done, sizeof done, "IP-852 interface %s: test passed", name);
    test_start(&ip852_test, diag_sink(), 0, intro, done);
    return 1;
}

int StopIP852Test(void)
{
    stub_log("StopIP852Test()");
    test_end(&ip852_test, diag_sink(), "Test stopped");
    return 1;
}

int AbortIP852Test(void)
{
    stub_log("AbortIP852Test()");
    test_end(&ip852_test, diag_sink(), "Test aborted");
    return 1;
}
