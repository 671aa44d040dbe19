/* Shared by the C stand-ins of stubs/native: each call is printed as one line to stderr and kept
   as the library's last call, which StubLastCall returns. */
#ifndef STUBLOG_H
#define STUBLOG_H
/* Hidden, so that each library logs into its own buffer: Mono loads the libraries globally, and an
   exported stub_log of the first one loaded would take the calls of all the others. */
__attribute__((visibility("hidden"))) void stub_log(const char *format, ...);
const char *StubLastCall(void);
#endif
