/* Posting to the program's windows (see postmessage.h). Mono's X11 driver turns a ClientMessage of
   the atom "_SWF_PostMessageAtom", sent to the X window whose id is the window handle, into a posted
   message: data.l[0] the handle, l[1] the message, l[2] wParam, l[3] lParam. The stand-in sends it on
   a display connection of its own. Each value travels as a signed 32-bit number, so memory that a
   message points to lies below 2 GB. */
#include <pthread.h>
#include <string.h>
#include <sys/mman.h>
#include <X11/Xlib.h>
#include "postmessage.h"

#ifndef MAP_FIXED_NOREPLACE
#define MAP_FIXED_NOREPLACE 0x100000
#endif
/* The region is used round: what a message points to stays readable until thousands of newer
   messages have taken its place, long after the window has handled it. */
#define POOL_SIZE (256 * 1024)

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static unsigned char *pool;
static size_t pool_next;
static Display *display;
static Atom post_atom;
static XErrorHandler previous_handler;

/* A window that is gone gives an error on this connection, which is ignored; errors on the
   program's own connection go to the handler it set. */
static int on_error(Display *errorDisplay, XErrorEvent *error)
{
    if (errorDisplay == display || previous_handler == NULL)
        return 0;
    return previous_handler(errorDisplay, error);
}

void *post_alloc(size_t size)
{
    uintptr_t address;
    void *memory = NULL;

    size = (size + 15) & ~(size_t)15;
    pthread_mutex_lock(&lock);
    for (address = 0x10000000; pool == NULL && address < 0x80000000 - POOL_SIZE; address += 0x1000000) {
        void *region = mmap((void *)address, POOL_SIZE, PROT_READ | PROT_WRITE,
                            MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE, -1, 0);
        if (region == (void *)address)
            pool = region;
        else if (region != MAP_FAILED)
            munmap(region, POOL_SIZE);
    }
    if (pool != NULL && size <= POOL_SIZE) {
        if (pool_next + size > POOL_SIZE)
            pool_next = 0;
        memory = pool + pool_next;
        pool_next += size;
        memset(memory, 0, size);
    }
    pthread_mutex_unlock(&lock);
    return memory;
}

int post_message(intptr_t hWnd, unsigned int msg, intptr_t wParam, intptr_t lParam)
{
    XEvent event;
    int posted = 0;

    pthread_mutex_lock(&lock);
    if (display == NULL && (display = XOpenDisplay(NULL)) != NULL) {
        post_atom = XInternAtom(display, "_SWF_PostMessageAtom", False);
        previous_handler = XSetErrorHandler(on_error);
    }
    if (display != NULL) {
        memset(&event, 0, sizeof event);
        event.xclient.type = ClientMessage;
        event.xclient.window = (Window)hWnd;
        event.xclient.message_type = post_atom;
        event.xclient.format = 32;
        event.xclient.data.l[0] = (long)hWnd;
        event.xclient.data.l[1] = (long)msg;
        event.xclient.data.l[2] = (long)wParam;
        event.xclient.data.l[3] = (long)lParam;
        posted = XSendEvent(display, (Window)hWnd, False, NoEventMask, &event) != 0;
        XFlush(display);
    }
    pthread_mutex_unlock(&lock);
    return posted;
}
