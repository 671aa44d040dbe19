/* Shared by the C stand-ins of stubs/native: each call is printed as one line to stderr and kept
   as the library's last call, which StubLastCall returns. */
#ifndef STUBLOG_H
#define STUBLOG_H
void stub_log(const char *format, ...);
const char *StubLastCall(void);
#endif
