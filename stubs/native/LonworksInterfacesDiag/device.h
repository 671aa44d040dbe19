/* The diagnostics of the USB and U60 network interfaces, which differ only in their kind
   (device.c). */
#ifndef DEVICE_H
#define DEVICE_H
#include <stdint.h>
#include "reply.h"

typedef struct {
    const char *kind;        /* "USB" or "U60" */
    const char *idValue;     /* the definition's value that names the device */
    unsigned char deviceClass;
    DiagTest test;
} DeviceKind;

void device_wink(DeviceKind *kind, const char *name, intptr_t hWnd);
void device_start_test(DeviceKind *kind, const char *name, intptr_t hWnd);
void device_stop_test(DeviceKind *kind, const char *name, intptr_t hWnd);
void device_comm(DeviceKind *kind, const char *name, intptr_t hWnd, int on);
void device_service_pin(DeviceKind *kind, const char *name, intptr_t hWnd);
void device_reset(DeviceKind *kind, const char *name, intptr_t hWnd);

/* The entry points of a kind: <prefix>Wink, <prefix>StartTest and so on, each logged (stublog.h). */
#define DEVICE_ENTRY(prefix, kind, call, body) \
    int prefix##call(const char *name, intptr_t hWnd) \
    { \
        stub_log(#prefix #call "(%s, %p)", name, (void *)hWnd); \
        body; \
        return 1; \
    }
#define DEVICE_DIAGNOSTICS(prefix, kind) \
    DEVICE_ENTRY(prefix, kind, Wink, device_wink(&kind, name, hWnd)) \
    DEVICE_ENTRY(prefix, kind, StartTest, device_start_test(&kind, name, hWnd)) \
    DEVICE_ENTRY(prefix, kind, StopTest, device_stop_test(&kind, name, hWnd)) \
    DEVICE_ENTRY(prefix, kind, Comm, device_comm(&kind, name, hWnd, 1)) \
    DEVICE_ENTRY(prefix, kind, QuitComm, device_comm(&kind, name, hWnd, 0)) \
    DEVICE_ENTRY(prefix, kind, ServicePin, device_service_pin(&kind, name, hWnd)) \
    DEVICE_ENTRY(prefix, kind, Reset, device_reset(&kind, name, hWnd))
#endif
