/* Stand-in for the diagnostics DLL LonworksInterfacesDiag.dll: the diagnostics of the USB network
   interfaces. Each call names the interface and the window that the DLL reports to (device.c). */
#include <stdint.h>
#include "device.h"
#include "stublog.h"

static DeviceKind usb = { "USB", "Serial Number", 0x01, DIAG_TEST_INIT };

DEVICE_DIAGNOSTICS(Usb, usb)
