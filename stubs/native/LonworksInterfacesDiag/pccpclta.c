/* Stand-in for the diagnostics DLL LonworksInterfacesDiag.dll: the PCC/PCLTA card diagnostics,
   each given the card's index and reported to the message sink. The card is named by the
   definition that holds its index. */
#include <stdio.h>
#include "reply.h"
#include "stublog.h"

/* The device class in the program ID of a card. */
#define CARD_CLASS 0x03

static DiagTest card_test = DIAG_TEST_INIT;

/* A status line that names the card and the action. */
static void report(int devIdx, const char *action)
{
    char name[256];
    post_status(diag_sink(), "PCC/PCLTA interface %s: %s", card_name(devIdx, name, sizeof name), action);
}

int StartPccPcltaTest(int devIdx)
{
    char name[256], intro[600], done[400];
    stub_log("StartPccPcltaTest(%d)", devIdx);
    card_name(devIdx, name, sizeof name);
    snprintf(intro, sizeof intro, "Testing the PCC/PCLTA interface %s (card index %d)", name, devIdx);
    snprintf(done, sizeof done, "PCC/PCLTA interface %s: test passed", name);
    test_start(&card_test, diag_sink(), 0, intro, done);
    return 1;
}

int StopPccPcltaTest(int devIdx)
{
    stub_log("StopPccPcltaTest(%d)", devIdx);
    test_end(&card_test, diag_sink(), "Test stopped");
    return 1;
}

int AbortPccPcltaTest(int devIdx)
{
    stub_log("AbortPccPcltaTest(%d)", devIdx);
    test_end(&card_test, diag_sink(), "Test aborted");
    return 1;
}

int StartPccPcltaComm(int devIdx)
{
    stub_log("StartPccPcltaComm(%d)", devIdx);
    report(devIdx, "communication mode on");
    return 1;
}

int QuitPccPcltaComm(int devIdx)
{
    stub_log("QuitPccPcltaComm(%d)", devIdx);
    report(devIdx, "communication mode off");
    return 1;
}

int PccPcltaServicePin(int devIdx)
{
    char id[32];
    stub_log("PccPcltaServicePin(%d)", devIdx);
    snprintf(id, sizeof id, "card %d", devIdx);
    service_pin(diag_sink(), id, CARD_CLASS, 0);
    return 1;
}

int PccPcltaReset(int devIdx)
{
    stub_log("PccPcltaReset(%d)", devIdx);
    report(devIdx, "reset");
    return 1;
}

int PccPcltaRestart(int devIdx)
{
    stub_log("PccPcltaRestart(%d)", devIdx);
    report(devIdx, "restarted");
    return 1;
}
