/* Stand-in for the diagnostics DLL LonworksInterfacesDiag.dll: the diagnostics of a USB or U60
   network interface, answered to the window that the call names. The device is the one that the
   interface's definition names by its serial number or COM port, with the transceiver it holds. */
#include <stdio.h>
#include <stdlib.h>
#include "device.h"

/* "the USB interface LON11 (Serial Number UA100011)" */
static const char *describe(DeviceKind *kind, const char *name, char *out, size_t size)
{
    char id[128];
    snprintf(out, size, "the %s interface %s (%s %s)", kind->kind, name, kind->idValue,
             definition_value(name, kind->idValue, id, sizeof id));
    return out;
}

void device_wink(DeviceKind *kind, const char *name, intptr_t hWnd)
{
    char device[400];
    post_status(hWnd, "Winking %s", describe(kind, name, device, sizeof device));
}

void device_start_test(DeviceKind *kind, const char *name, intptr_t hWnd)
{
    char device[400], transceiver[32], intro[1000], done[400];
    snprintf(intro, sizeof intro, "Testing %s\nTransceiver ID %s", describe(kind, name, device, sizeof device),
             definition_value(name, "Transceiver ID", transceiver, sizeof transceiver));
    snprintf(done, sizeof done, "%s interface %s: test passed", kind->kind, name);
    test_start(&kind->test, hWnd, 0, intro, done);
}

void device_stop_test(DeviceKind *kind, const char *name, intptr_t hWnd)
{
    char done[400];
    snprintf(done, sizeof done, "%s interface %s: test stopped", kind->kind, name);
    test_end(&kind->test, hWnd, done);
}

void device_comm(DeviceKind *kind, const char *name, intptr_t hWnd, int on)
{
    post_status(hWnd, "%s interface %s: communication mode %s", kind->kind, name, on ? "on" : "off");
}

void device_service_pin(DeviceKind *kind, const char *name, intptr_t hWnd)
{
    char id[128], transceiver[32];
    definition_value(name, kind->idValue, id, sizeof id);
    definition_value(name, "Transceiver ID", transceiver, sizeof transceiver);
    service_pin(hWnd, id, kind->deviceClass, (unsigned char)atoi(transceiver));
}

void device_reset(DeviceKind *kind, const char *name, intptr_t hWnd)
{
    char device[400];
    post_status(hWnd, "Reset %s", describe(kind, name, device, sizeof device));
}
