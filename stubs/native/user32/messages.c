/* Stand-in for the Windows user32.dll: registered window messages and PostMessage. PostMessage
   posts to a window of the program (postmessage.c); a broadcast to all top-level windows is only
   reported. */
#include <stdint.h>
#include <string.h>
#include "postmessage.h"
#include "stublog.h"

#define HWND_BROADCAST 0xffff

#define MAX_MESSAGES 64
#define MAX_NAME 256

static char names[MAX_MESSAGES][MAX_NAME];
static int count;

/* The name arrives as UTF-16; each message name gets one number from 0xC000 up. */
int RegisterWindowMessageW(const uint16_t *name)
{
    char narrow[MAX_NAME];
    int i;
    for (i = 0; name[i] != 0 && i < MAX_NAME - 1; i++)
        narrow[i] = (char)name[i];
    narrow[i] = 0;

    for (i = 0; i < count; i++)
        if (strcmp(names[i], narrow) == 0)
            break;
    if (i == count) {
        if (count == MAX_MESSAGES)
            return 0;
        strcpy(names[count++], narrow);
    }
    stub_log("RegisterWindowMessage(%s) = 0x%x", narrow, 0xC000 + i);
    return 0xC000 + i;
}

int PostMessageW(intptr_t hWnd, unsigned int msg, intptr_t wParam, intptr_t lParam)
{
    stub_log("PostMessage(%p, 0x%x, %p, %p)", (void *)hWnd, msg, (void *)wParam, (void *)lParam);
    return hWnd == HWND_BROADCAST || post_message(hWnd, msg, wParam, lParam);
}
