/* Stand-in for the diagnostics DLL LonworksInterfacesDiag.dll: the diagnostics of the USB network
   interfaces. Each call names the interface and the window that the DLL reports to. */
#include <stdint.h>
#include "stublog.h"

static int usb_test_running;
static int usb_comm_mode;

int UsbWink(const char *name, intptr_t hWnd)
{
    stub_log("UsbWink(%s, %p)", name, (void *)hWnd);
    return 1;
}

int UsbStartTest(const char *name, intptr_t hWnd)
{
    usb_test_running = 1;
    stub_log("UsbStartTest(%s, %p)", name, (void *)hWnd);
    return 1;
}

int UsbStopTest(const char *name, intptr_t hWnd)
{
    stub_log("UsbStopTest(%s, %p) running=%d", name, (void *)hWnd, usb_test_running);
    usb_test_running = 0;
    return 1;
}

int UsbComm(const char *name, intptr_t hWnd)
{
    usb_comm_mode = 1;
    stub_log("UsbComm(%s, %p)", name, (void *)hWnd);
    return 1;
}

int UsbQuitComm(const char *name, intptr_t hWnd)
{
    stub_log("UsbQuitComm(%s, %p) comm=%d", name, (void *)hWnd, usb_comm_mode);
    usb_comm_mode = 0;
    return 1;
}

int UsbServicePin(const char *name, intptr_t hWnd)
{
    stub_log("UsbServicePin(%s, %p)", name, (void *)hWnd);
    return 1;
}

int UsbReset(const char *name, intptr_t hWnd)
{
    stub_log("UsbReset(%s, %p)", name, (void *)hWnd);
    return 1;
}
