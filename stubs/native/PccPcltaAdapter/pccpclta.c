/* Stand-in for the PCC/PCLTA adapter DLL PccPcltaAdapter.dll (the configuration interface of the
   PCC/PCLTA card driver). It simulates two cards, the second one disabled, and keeps in memory
   what PccPclta_Save and PccPclta_SetTxParams store, so PccPclta_GetDeviceConfig reads it back. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "stublog.h"

#define CARD_COUNT 2
#define MAX_PATH 260
#define TX_PARAMS_LEN 7
#define LAYER1_TIMING_LEN 5

/* Layouts as the managed classes marshal them (PccPcltaDeviceInfo/PDevLonCfg, DevTxCfg/PDevTxCfg,
   PccPcltaDevices). */
typedef struct {
    int Enabled;
    int NiApplication;
    int AutomaticFlushCancel;
    char SystemImagePath[MAX_PATH];
} DevLonCfg;

typedef struct {
    unsigned char TransceiverId;
    unsigned char TransceiverType;
    unsigned char BitRate;
    unsigned char TransceiverParams[TX_PARAMS_LEN];
    unsigned char Layer1Timing[LAYER1_TIMING_LEN];
} DevTxCfg;

typedef struct {
    int NumberOfDevice;
    DevLonCfg **pDeviceInfos;
    DevTxCfg **pDeviceTxInfos;
} PccPcltaDevices;

static const char *card_types[CARD_COUNT] = { "PCLTA-21", "PCLTA-20" };
static const char *card_versions[CARD_COUNT] = { "2.10", "2.00" };

/* The cards as the driver keeps them: Layer 5 MIP, FT-10 (special purpose, 78 kbit/s). */
static DevLonCfg cards[CARD_COUNT] = {
    { 1, 0, 0, "" },
    { 0, 0, 0, "" },
};
static DevTxCfg tx_cfgs[CARD_COUNT] = {
    { 0x04, 0x5E, 0x25, { 0 }, { 0 } },
    { 0x04, 0x5E, 0x25, { 0 }, { 0 } },
};

static int open_card = -1;

static void hex(char *out, const unsigned char *bytes, int len)
{
    int i;
    for (i = 0; i < len; i++)
        sprintf(out + 3 * i, i + 1 < len ? "%02X " : "%02X", bytes[i]);
}

static char *copy_string(const char *s)
{
    char *copy = malloc(strlen(s) + 1);
    strcpy(copy, s);
    return copy;
}

int PccPclta_Initialize(intptr_t hWnd, PccPcltaDevices *devices)
{
    int i;
    devices->NumberOfDevice = CARD_COUNT;
    devices->pDeviceInfos = malloc(CARD_COUNT * sizeof(DevLonCfg *));
    devices->pDeviceTxInfos = malloc(CARD_COUNT * sizeof(DevTxCfg *));
    for (i = 0; i < CARD_COUNT; i++) {
        devices->pDeviceInfos[i] = malloc(sizeof(DevLonCfg));
        *devices->pDeviceInfos[i] = cards[i];
        devices->pDeviceTxInfos[i] = malloc(sizeof(DevTxCfg));
        *devices->pDeviceTxInfos[i] = tx_cfgs[i];
    }
    stub_log("PccPclta_Initialize() = %d cards", CARD_COUNT);
    return 0;
}

int PccPclta_FreeDevices(intptr_t hWnd, PccPcltaDevices *devices)
{
    int i;
    for (i = 0; i < devices->NumberOfDevice; i++) {
        free(devices->pDeviceInfos[i]);
        free(devices->pDeviceTxInfos[i]);
    }
    free(devices->pDeviceInfos);
    free(devices->pDeviceTxInfos);
    devices->pDeviceInfos = NULL;
    devices->pDeviceTxInfos = NULL;
    devices->NumberOfDevice = 0;
    stub_log("PccPclta_FreeDevices()");
    return 0;
}

/* Stores the configuration of every card that is passed. */
int PccPclta_Save(intptr_t hWnd, PccPcltaDevices *devices)
{
    char line[2048] = "", *p = line;
    int i;
    for (i = 0; i < devices->NumberOfDevice && i < CARD_COUNT; i++) {
        cards[i] = *devices->pDeviceInfos[i];
        cards[i].SystemImagePath[MAX_PATH - 1] = 0;
        p += snprintf(p, sizeof line - (p - line), "%s%d: Enabled=%d NiApplication=%d AutomaticFlushCancel=%d SystemImagePath=%s",
            i ? "; " : "", i, cards[i].Enabled, cards[i].NiApplication, cards[i].AutomaticFlushCancel,
            cards[i].SystemImagePath);
    }
    stub_log("PccPclta_Save(%s)", line);
    return 0;
}

/* Applies the transceiver parameters of card devSel. */
int PccPclta_SetTxParams(intptr_t hWnd, int devSel, PccPcltaDevices *devices)
{
    char params[3 * TX_PARAMS_LEN + 1], timing[3 * LAYER1_TIMING_LEN + 1];
    DevTxCfg *cfg;
    if (devSel < 0 || devSel >= devices->NumberOfDevice || devSel >= CARD_COUNT) {
        stub_log("PccPclta_SetTxParams(%d) = invalid card", devSel);
        return 1;
    }
    cfg = &tx_cfgs[devSel];
    *cfg = *devices->pDeviceTxInfos[devSel];
    hex(params, cfg->TransceiverParams, TX_PARAMS_LEN);
    hex(timing, cfg->Layer1Timing, LAYER1_TIMING_LEN);
    stub_log("PccPclta_SetTxParams(%d, TransceiverId=0x%02X TransceiverType=0x%02X BitRate=0x%02X TransceiverParams=%s Layer1Timing=%s)",
        devSel, cfg->TransceiverId, cfg->TransceiverType, cfg->BitRate, params, timing);
    return 0;
}

int PccPclta_GetDeviceConfig(intptr_t hWnd, int devIdx, DevLonCfg *devCfg, DevTxCfg *txCfg)
{
    if (devIdx < 0 || devIdx >= CARD_COUNT) {
        stub_log("PccPclta_GetDeviceConfig(%d) = invalid card", devIdx);
        return 1;
    }
    *devCfg = cards[devIdx];
    *txCfg = tx_cfgs[devIdx];
    stub_log("PccPclta_GetDeviceConfig(%d)", devIdx);
    return 0;
}

/* 0 when the card is open; a disabled or unknown card gives 1. */
int PccPclta_OpenDevice(intptr_t hWnd, int devIdx)
{
    int result = (devIdx < 0 || devIdx >= CARD_COUNT || !cards[devIdx].Enabled) ? 1 : 0;
    if (result == 0)
        open_card = devIdx;
    stub_log("PccPclta_OpenDevice(%d) = %d", devIdx, result);
    return result;
}

int PccPclta_CloseDevice(intptr_t hWnd)
{
    open_card = -1;
    stub_log("PccPclta_CloseDevice()");
    return 0;
}

/* The strings are malloc'ed: the caller frees them. Empty while no card is open. */
char *PccPclta_GetDeviceType(intptr_t hWnd)
{
    stub_log("PccPclta_GetDeviceType()");
    return copy_string(open_card < 0 ? "" : card_types[open_card]);
}

char *PccPclta_GetVersion(intptr_t hWnd)
{
    stub_log("PccPclta_GetVersion()");
    return copy_string(open_card < 0 ? "" : card_versions[open_card]);
}
