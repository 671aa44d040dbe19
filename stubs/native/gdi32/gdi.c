/* Stand-in for the Windows gdi32.dll: DeleteObject, which releases a GDI handle. */
#include <stdint.h>
#include "stublog.h"

int DeleteObject(intptr_t hGdiObj)
{
    stub_log("DeleteObject(%p)", (void *)hGdiObj);
    return hGdiObj != 0;
}
