/* Stand-in for the diagnostics DLL LonworksInterfacesDiag.dll: the PCC/PCLTA card diagnostics,
   each given the card's index. */
#include "stublog.h"

int StartPccPcltaTest(int devIdx)
{
    stub_log("StartPccPcltaTest(%d)", devIdx);
    return 1;
}

int StopPccPcltaTest(int devIdx)
{
    stub_log("StopPccPcltaTest(%d)", devIdx);
    return 1;
}

int AbortPccPcltaTest(int devIdx)
{
    stub_log("AbortPccPcltaTest(%d)", devIdx);
    return 1;
}

int StartPccPcltaComm(int devIdx)
{
    stub_log("StartPccPcltaComm(%d)", devIdx);
    return 1;
}

int QuitPccPcltaComm(int devIdx)
{
    stub_log("QuitPccPcltaComm(%d)", devIdx);
    return 1;
}

int PccPcltaServicePin(int devIdx)
{
    stub_log("PccPcltaServicePin(%d)", devIdx);
    return 1;
}

int PccPcltaReset(int devIdx)
{
    stub_log("PccPcltaReset(%d)", devIdx);
    return 1;
}

int PccPcltaRestart(int devIdx)
{
    stub_log("PccPcltaRestart(%d)", devIdx);
    return 1;
}
