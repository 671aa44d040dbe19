/* The replies of the diagnostics stand-in to the program's window (reply.c). */
#ifndef REPLY_H
#define REPLY_H
#include <pthread.h>
#include <stddef.h>
#include <stdint.h>

/* The levels of the program's WM_COPYDATA messages that the stand-in posts (LonWorksInterfaces.MessageLevel). */
enum { MsgDisplayStatus = 300, MsgProgress = 302, MsgTestComplete = 303, MsgTestAbort = 304 };

/* One kind's test: at most one runs, on a thread of its own. */
typedef struct {
    pthread_mutex_t lock;
    unsigned generation; /* raised by each start and end: the thread of an older test posts nothing more */
    int running;
} DiagTest;
#define DIAG_TEST_INIT { PTHREAD_MUTEX_INITIALIZER, 0, 0 }

/* The window that RegisterMessageSink named (sink.c). */
intptr_t diag_sink(void);

/* A status line (MsgDisplayStatus) to hWnd. */
void post_status(intptr_t hWnd, const char *format, ...) __attribute__((format(printf, 2, 3)));

/* Starts a test that reports to hWnd over a few seconds: each line of intro as a status line, progress
   from 1 to steps, the line done, then MsgTestComplete. */
void test_start(DiagTest *test, intptr_t hWnd, int steps, const char *intro, const char *done);

/* Ends a running test: its thread posts nothing more and hWnd gets the line done and MsgTestAbort. */
void test_end(DiagTest *test, intptr_t hWnd, const char *done);

/* The service pin message of a device whose identity is id, then a passed ping. */
void service_pin(intptr_t hWnd, const char *id, unsigned char deviceClass, unsigned char transceiverId);

/* A value of the definition name under SOFTWARE\LonWorks\DeviceDrivers, as text ("" if none). */
const char *definition_value(const char *name, const char *valueName, char *out, size_t size);

/* The name of the definition of PCC/PCLTA card index, or "card <index + 1>". */
const char *card_name(int index, char *out, size_t size);
#endif
