/* Stand-in for the diagnostics DLL LonworksInterfacesDiag.dll: its replies to the program's window,
   posted in the forms that LonWorksInterfaces.WndProc reads. */
#include <ctype.h>
#include <dirent.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include "postmessage.h"
#include "reply.h"

#define WM_COPYDATA 0x004A
#define WM_SERVICEPIN_NEURONID 0x8001
#define WM_SERVICEPIN_PINGPASS 0x8002
#define LINE_DELAY_US 400000
#define STEP_DELAY_US 120000
#define TEST_STEPS 25

/* WM_COPYDATA's lParam as the window reads it (LonWorksInterfaces.COPYDATASTRUCT). */
typedef struct {
    int eLevel;
    int iLength;
    char *sString;
} CopyData;

static void post_text(intptr_t hWnd, int level, const char *text)
{
    size_t length = strlen(text);
    CopyData *data = post_alloc(sizeof *data + length + 1);
    if (data == NULL)
        return;
    data->eLevel = level;
    data->iLength = (int)length;
    data->sString = memcpy(data + 1, text, length + 1);
    post_message(hWnd, WM_COPYDATA, 0, (intptr_t)data);
}

void post_status(intptr_t hWnd, const char *format, ...)
{
    char text[512];
    va_list args;
    va_start(args, format);
    vsnprintf(text, sizeof text - 2, format, args);
    va_end(args);
    strcat(text, "\r\n");
    post_text(hWnd, MsgDisplayStatus, text);
}

typedef struct {
    DiagTest *test;
    unsigned generation;
    intptr_t hWnd;
    int steps;
    char *intro;
    char *done;
} TestRun;

/* Posts text at level (none if negative) while run is the current test; with last, the test ends
   with it. Returns whether run is the current test. */
static int post_current(TestRun *run, int level, const char *text, int last)
{
    int current;
    pthread_mutex_lock(&run->test->lock);
    current = run->test->generation == run->generation;
    if (current && level >= 0) {
        post_text(run->hWnd, level, text);
        if (last)
            run->test->running = 0;
    }
    pthread_mutex_unlock(&run->test->lock);
    return current;
}

static void *run_test(void *arg)
{
    TestRun *run = arg;
    char text[512];
    char *line = run->intro;
    int i;

    while (line != NULL && *line != 0) {
        char *end = strchr(line, '\n');
        snprintf(text, sizeof text, "%.*s\r\n", end != NULL ? (int)(end - line) : (int)strlen(line), line);
        if (!post_current(run, MsgDisplayStatus, text, 0))
            goto out;
        usleep(LINE_DELAY_US);
        line = end != NULL ? end + 1 : NULL;
    }
    /* A test without progress steps takes as long as one with TEST_STEPS. */
    for (i = 1; i <= (run->steps > 0 ? run->steps : TEST_STEPS); i++) {
        usleep(STEP_DELAY_US);
        snprintf(text, sizeof text, "%d", i);
        if (!post_current(run, run->steps > 0 ? MsgProgress : -1, text, 0))
            goto out;
    }
    snprintf(text, sizeof text, "%s\r\n", run->done);
    if (post_current(run, MsgDisplayStatus, text, 0))
        post_current(run, MsgTestComplete, "", 1);
out:
    free(run->intro);
    free(run->done);
    free(run);
    return NULL;
}

void test_start(DiagTest *test, intptr_t hWnd, int steps, const char *intro, const char *done)
{
    pthread_t thread;
    TestRun *run = calloc(1, sizeof *run);
    run->test = test;
    run->hWnd = hWnd;
    run->steps = steps;
    run->intro = strdup(intro);
    run->done = strdup(done);

    pthread_mutex_lock(&test->lock);
    run->generation = ++test->generation;
    test->running = 1;
    pthread_mutex_unlock(&test->lock);
    if (pthread_create(&thread, NULL, run_test, run) == 0)
        pthread_detach(thread);
}

void test_end(DiagTest *test, intptr_t hWnd, const char *done)
{
    int running;
    pthread_mutex_lock(&test->lock);
    test->generation++;
    running = test->running;
    test->running = 0;
    pthread_mutex_unlock(&test->lock);
    if (running) {
        post_status(hWnd, "%s", done);
        post_text(hWnd, MsgTestAbort, "");
    }
}

/* FNV-1a, so that each device's identity gives IDs of its own. */
static uint64_t hash(const char *text)
{
    uint64_t h = 14695981039346656037ULL;
    for (; *text != 0; text++)
        h = (h ^ (unsigned char)*text) * 1099511628211ULL;
    return h;
}

void service_pin(intptr_t hWnd, const char *id, unsigned char deviceClass, unsigned char transceiverId)
{
    /* 6 bytes of Neuron ID, then 8 of program ID. */
    unsigned char *ids = post_alloc(14);
    uint64_t h = hash(id);
    int i;
    if (ids == NULL)
        return;
    for (i = 0; i < 6; i++)
        ids[i] = (unsigned char)(h >> (8 * i));
    /* Program ID: format 8, the device class, the transceiver, and a model taken from the identity. */
    ids[6] = 0x80;
    ids[7] = 0x00;
    ids[8] = 0x01;
    ids[9] = deviceClass;
    ids[10] = 0x00;
    ids[11] = transceiverId;
    ids[12] = (unsigned char)(h >> 48);
    ids[13] = 0x00;
    post_message(hWnd, WM_SERVICEPIN_NEURONID, (intptr_t)ids, (intptr_t)(ids + 6));
    post_message(hWnd, WM_SERVICEPIN_PINGPASS, 0, 0);
}

/* Mono keeps Registry.LocalMachine in files: one folder a key, named in lower case, with its values
   in values.xml. */
static void definitions_folder(char *out, size_t size)
{
    const char *root = getenv("MONO_REGISTRY_PATH");
    const char *home = getenv("HOME");
    if (root != NULL && *root != 0)
        snprintf(out, size, "%s/LocalMachine/software/lonworks/devicedrivers", root);
    else
        snprintf(out, size, "%s/.mono/registry/LocalMachine/software/lonworks/devicedrivers", home != NULL ? home : "");
}

/* Each value is stored as <value name="..." type="...">text</value>. */
static const char *read_value(FILE *file, const char *valueName, char *out, size_t size)
{
    char xml[8192];
    char pattern[300];
    size_t length = fread(xml, 1, sizeof xml - 1, file);
    char *at, *end;
    xml[length] = 0;
    out[0] = 0;
    snprintf(pattern, sizeof pattern, "name=\"%s\"", valueName);
    if ((at = strstr(xml, pattern)) != NULL && (at = strchr(at, '>')) != NULL && (end = strchr(++at, '<')) != NULL)
        snprintf(out, size, "%.*s", (int)(end - at), at);
    return out;
}

const char *definition_value(const char *name, const char *valueName, char *out, size_t size)
{
    char path[1024];
    FILE *file;
    size_t i, length;
    definitions_folder(path, sizeof path);
    length = strlen(path);
    path[length++] = '/';
    for (i = 0; name[i] != 0 && length < sizeof path - 12; i++)
        path[length++] = (char)tolower((unsigned char)name[i]);
    strcpy(path + length, "/values.xml");
    out[0] = 0;
    if ((file = fopen(path, "r")) != NULL) {
        read_value(file, valueName, out, size);
        fclose(file);
    }
    return out;
}

const char *card_name(int index, char *out, size_t size)
{
    char folder[1024], value[64];
    struct dirent *entry;
    DIR *keys;
    snprintf(out, size, "card %d", index + 1);
    definitions_folder(folder, sizeof folder);
    if ((keys = opendir(folder)) == NULL)
        return out;
    while ((entry = readdir(keys)) != NULL) {
        if (entry->d_name[0] == '.')
            continue;
        if (*definition_value(entry->d_name, "Card Index", value, sizeof value) != 0 && atoi(value) == index) {
            definition_value(entry->d_name, "Name", out, size);
            break;
        }
    }
    closedir(keys);
    return out;
}
