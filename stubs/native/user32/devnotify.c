/* Stand-in for the Windows user32.dll: registration of device-change notifications. */
#include <stdint.h>
#include <stdlib.h>
#include "stublog.h"

intptr_t RegisterDeviceNotificationW(intptr_t hRecipient, void *notificationFilter, int flags)
{
    /* Each registration gets a handle of its own, released by UnregisterDeviceNotification. */
    void *handle = malloc(1);
    stub_log("RegisterDeviceNotification(%p, %p, %d) = %p", (void *)hRecipient, notificationFilter, flags, handle);
    return (intptr_t)handle;
}

int UnregisterDeviceNotification(intptr_t handle)
{
    stub_log("UnregisterDeviceNotification(%p)", (void *)handle);
    free((void *)handle);
    return 1;
}
