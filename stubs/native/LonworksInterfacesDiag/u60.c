/* Stand-in for the diagnostics DLL LonworksInterfacesDiag.dll: the diagnostics of the U60 network
   interfaces. Each call names the interface and the window that the DLL reports to (device.c). */
#include <stdint.h>
#include "device.h"
#include "stublog.h"

static DeviceKind u60 = { "U60", "COM Port", 0x02, DIAG_TEST_INIT };

DEVICE_DIAGNOSTICS(U60, u60)
