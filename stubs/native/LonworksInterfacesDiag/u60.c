/* Stand-in for the diagnostics DLL LonworksInterfacesDiag.dll: the diagnostics of the U60 network
   interfaces. Each call names the interface and the window that the DLL reports to. */
#include <stdint.h>
#include "stublog.h"

static int u60_test_running;
static int u60_comm_mode;

int U60Wink(const char *name, intptr_t hWnd)
{
    stub_log("U60Wink(%s, %p)", name, (void *)hWnd);
    return 1;
}

int U60StartTest(const char *name, intptr_t hWnd)
{
    u60_test_running = 1;
    stub_log("U60StartTest(%s, %p)", name, (void *)hWnd);
    return 1;
}

int U60StopTest(const char *name, intptr_t hWnd)
{
    stub_log("U60StopTest(%s, %p) running=%d", name, (void *)hWnd, u60_test_running);
    u60_test_running = 0;
    return 1;
}

int U60Comm(const char *name, intptr_t hWnd)
{
    u60_comm_mode = 1;
    stub_log("U60Comm(%s, %p)", name, (void *)hWnd);
    return 1;
}

int U60QuitComm(const char *name, intptr_t hWnd)
{
    stub_log("U60QuitComm(%s, %p) comm=%d", name, (void *)hWnd, u60_comm_mode);
    u60_comm_mode = 0;
    return 1;
}

int U60ServicePin(const char *name, intptr_t hWnd)
{
    stub_log("U60ServicePin(%s, %p)", name, (void *)hWnd);
    return 1;
}

int U60Reset(const char *name, intptr_t hWnd)
{
    stub_log("U60Reset(%s, %p)", name, (void *)hWnd);
    return 1;
}
