// PLACEHOLDER (compile only) - replaced by the licence work; delete this file when the real types exist.
using System;
class LicenseContentDecryptor { public byte[] DecryptString(byte[] bytes) { throw new NotImplementedException(); } }
partial class TComfSiteLicense { void TimeGetProc_1() { } void TimeGetProc_2() { } void TimeGetProc_3() { } }
