/* Stand-in for efc90dyn.dll, the host software's about dialog. */
#include <stdint.h>
#include "stublog.h"

void GarmetecAboutDialogEx3(const char *appFullPath, intptr_t bitmapHandle, const char *additionalInfo,
                            const char *productGroupKey, unsigned int additionalProducts,
                            unsigned int productNameFontSize, intptr_t hSink)
{
    stub_log("GarmetecAboutDialogEx3(%s, %p, %s, %s, 0x%x, %u, %p)", appFullPath, (void *)bitmapHandle,
             additionalInfo, productGroupKey, additionalProducts, productNameFontSize, (void *)hSink);
}
