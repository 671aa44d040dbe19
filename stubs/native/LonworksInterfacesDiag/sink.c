/* Stand-in for the diagnostics DLL LonworksInterfacesDiag.dll: the message sink that the main
   window registers for the diagnostic messages of the tests. */
#include <stdint.h>
#include "reply.h"
#include "stublog.h"

static intptr_t message_sink;

void RegisterMessageSink(intptr_t hSink)
{
    message_sink = hSink;
    stub_log("RegisterMessageSink(%p)", (void *)hSink);
}

void UnregisterMessageSink(intptr_t hSink)
{
    if (message_sink == hSink)
        message_sink = 0;
    stub_log("UnregisterMessageSink(%p)", (void *)hSink);
}

intptr_t diag_sink(void)
{
    return message_sink;
}
