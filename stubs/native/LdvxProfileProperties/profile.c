/* Stand-in for LdvxProfileProperties.dll, the xDriver profile editor of the host software. */
#include "stublog.h"

void Win32EditProfile(const char *profileName)
{
    stub_log("Win32EditProfile(%s)", profileName);
}
