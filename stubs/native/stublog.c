/* Logging shared by the C stand-ins of stubs/native (see stublog.h). */
#include <stdarg.h>
#include <stdio.h>
#include "stublog.h"

static char last_call[2048];

void stub_log(const char *format, ...)
{
    va_list args;
    va_start(args, format);
    vsnprintf(last_call, sizeof last_call, format, args);
    va_end(args);
    fprintf(stderr, "%s\n", last_call);
}

const char *StubLastCall(void)
{
    return last_call;
}
