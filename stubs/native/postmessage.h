/* Shared by the C stand-ins of stubs/native: a window message posted to a window of the program, as
   Windows' PostMessage does. */
#ifndef POSTMESSAGE_H
#define POSTMESSAGE_H
#include <stddef.h>
#include <stdint.h>
/* Hidden for the reason that stublog.h gives. Returns 0 when there is no display to post on. */
__attribute__((visibility("hidden"))) int post_message(intptr_t hWnd, unsigned int msg, intptr_t wParam, intptr_t lParam);
/* Memory that a posted wParam or lParam may point to (postmessage.c), or NULL. */
__attribute__((visibility("hidden"))) void *post_alloc(size_t size);
#endif
