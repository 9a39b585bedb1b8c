/* Stand-in for libFfLib.so: stack session, live list, event thread, system management
   (see ffsim.h). */
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <time.h>
#include "ffsim.h"

Segment g_seg;
pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;

enum { ACT_EVENT, ACT_UPLOAD, ACT_SM_DONE };

typedef struct Item {
    struct Item *next;
    long long due;
    int action;
    int devIndex;
    uint8_t type;
    int wpKind, lpKind;          /* 0 number, 1 UTF-16 text, 2 ANSI text */
    intptr_t wpNum, lpNum;
    uint16_t wpText[128];
    char wpAnsi[ID_LEN + 1], lpAnsi[ID_LEN + 1];
} Item;

static Item *g_queue;
static pthread_t g_thread;
static pthread_cond_t g_cond = PTHREAD_COND_INITIALIZER;
static int g_running;

static long long now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (long long)ts.tv_sec * 1000 + ts.tv_nsec / 1000000;
}

/* caller holds g_lock */
static void enqueue(Item *it, int delayMs)
{
    Item **p = &g_queue;
    it->due = now_ms() + delayMs;
    while (*p && (*p)->due <= it->due)
        p = &(*p)->next;
    it->next = *p;
    *p = it;
    pthread_cond_signal(&g_cond);
}

void post_event(uint8_t type, const uint16_t *wpText, const char *wpAnsi, intptr_t wpNum, const char *lpAnsi, intptr_t lpNum, int delayMs)
{
    Item *it = calloc(1, sizeof *it);
    it->action = ACT_EVENT;
    it->type = type;
    it->wpNum = wpNum;
    it->lpNum = lpNum;
    if (wpText) {
        int i = 0;
        for (; wpText[i] && i < 127; i++) it->wpText[i] = wpText[i];
        it->wpKind = 1;
    } else if (wpAnsi) {
        strncpy(it->wpAnsi, wpAnsi, ID_LEN);
        it->wpKind = 2;
    }
    if (lpAnsi) {
        strncpy(it->lpAnsi, lpAnsi, ID_LEN);
        it->lpKind = 2;
    }
    enqueue(it, delayMs);
}

static void post_action(int action, int devIndex, int delayMs)
{
    Item *it = calloc(1, sizeof *it);
    it->action = action;
    it->devIndex = devIndex;
    enqueue(it, delayMs);
}

static void to_utf16(uint16_t *out, const char *in)
{
    int i = 0;
    for (; in[i] && i < 127; i++) out[i] = (uint8_t)in[i];
    out[i] = 0;
}

static void post_text_event(uint8_t type, const char *text, const char *lpAnsi, intptr_t lpNum, int delayMs)
{
    uint16_t w[128];
    to_utf16(w, text);
    post_event(type, w, NULL, 0, lpAnsi, lpNum, delayMs);
}

void start_device_upload(Device *d, int delayMs)
{
    d->uploadState = 1;
    post_action(ACT_UPLOAD, (int)(d - g_seg.dev), delayMs);
}

/* the stack reads the device's blocks once the host allows it (isDeviceUploadAllowed callback) */
static void run_upload(int devIndex)
{
    char id[ID_LEN + 1], text[96];
    uint8_t na;
    UploadAllowedCallback allowed;
    pthread_mutex_lock(&g_lock);
    Device *d = &g_seg.dev[devIndex];
    if (!g_seg.open || !d->present || !d->live) { pthread_mutex_unlock(&g_lock); return; }
    memcpy(id, d->id, sizeof id);
    na = d->na;
    allowed = g_seg.uploadAllowed;
    pthread_mutex_unlock(&g_lock);

    int ok = allowed ? allowed(id, na) : 1;

    pthread_mutex_lock(&g_lock);
    if (ok) {
        d->uploadState = 2;
        snprintf(text, sizeof text, "Upload of %s complete", d->tag);
        post_text_event(EV_NEW_UPLOAD_STATE, text, NULL, 100, 0);
        post_event(EV_DEVICE_UPLOAD_COMPLETE, NULL, id, 0, NULL, 0, 0);
    } else {
        d->uploadState = 3;
        post_text_event(EV_DEVICE_UPLOAD_ABORTED, "FflibEcDeviceUploadNotAllowed", id, 0, 0);
    }
    pthread_mutex_unlock(&g_lock);
}

/* background static-revision watch (Dragon_FI_StartStopFunctionBlockDataChangeMonitor) */
static void check_monitors(void)
{
    for (int i = 0; i < MAX_DEVICES; i++) {
        Device *d = &g_seg.dev[i];
        if (!d->present || !d->live) continue;
        for (int b = 0; b < d->nblocks; b++) {
            Block *blk = &d->blocks[b];
            uint16_t rev = st_rev(blk);
            if (blk->monitor && rev != blk->seenStRev) {
                blk->seenStRev = rev;
                post_event(blk->monitorReread ? EV_BLOCK_STATIC_DATA_CHANGED_AND_REREAD : EV_BLOCK_STATIC_DATA_CHANGED,
                           NULL, NULL, b, d->id, 0, 0);
            }
        }
    }
}

static void *worker(void *arg)
{
    (void)arg;
    pthread_mutex_lock(&g_lock);
    while (g_running) {
        check_monitors();
        if (g_queue && g_queue->due <= now_ms()) {
            Item *it = g_queue;
            g_queue = it->next;
            EventCallback cb = g_seg.cb;
            pthread_mutex_unlock(&g_lock);
            if (it->action == ACT_UPLOAD) {
                run_upload(it->devIndex);
            } else if (it->action == ACT_SM_DONE) {
                pthread_mutex_lock(&g_lock);
                g_seg.smPending = 0;
                g_seg.smWhich[0] = 0;
                pthread_mutex_unlock(&g_lock);
            } else if (cb) {
                void *wp = it->wpKind == 1 ? (void *)it->wpText : it->wpKind == 2 ? (void *)it->wpAnsi : (void *)it->wpNum;
                void *lp = it->lpKind == 2 ? (void *)it->lpAnsi : (void *)it->lpNum;
                cb(it->type, wp, lp);
            }
            free(it);
            pthread_mutex_lock(&g_lock);
            continue;
        }
        struct timespec ts;
        clock_gettime(CLOCK_REALTIME, &ts);
        ts.tv_nsec += 10 * 1000000;
        if (ts.tv_nsec >= 1000000000) { ts.tv_sec++; ts.tv_nsec -= 1000000000; }
        pthread_cond_timedwait(&g_cond, &g_lock, &ts);
    }
    pthread_mutex_unlock(&g_lock);
    return NULL;
}

static void add_device(int i, uint8_t na, const char *tag, uint32_t mfg, uint16_t type, uint8_t rev, int lm, unsigned serial)
{
    Device *d = &g_seg.dev[i];
    memset(d, 0, sizeof *d);
    d->present = d->live = 1;
    d->na = na;
    strncpy(d->tag, tag, TAG_LEN);
    snprintf(d->id, sizeof d->id, "%06X%04X-SIM-%017u", mfg, type, serial);
    d->linkMasterCapable = lm;
    od_build_device(d, mfg, type, rev);
}

Device *find_device(const uint8_t *devId)
{
    if (!devId) return NULL;
    for (int i = 0; i < MAX_DEVICES; i++)
        if (g_seg.dev[i].present && strncmp(g_seg.dev[i].id, (const char *)devId, ID_LEN) == 0)
            return &g_seg.dev[i];
    return NULL;
}

Device *find_device_at(uint8_t na)
{
    for (int i = 0; i < MAX_DEVICES; i++)
        if (g_seg.dev[i].present && g_seg.dev[i].live && g_seg.dev[i].na == na)
            return &g_seg.dev[i];
    return NULL;
}

void Dragon_FI_Open(EventCallback eventCallback, uint8_t na, const char *tag, const char *devid,
                    NetworkManagement nmp, uint8_t comPort, UploadAllowedCallback pfIsDeviceUploadAllowed,
                    NodeCallback pfIsFreeVcrOverwriteAllowed, NodeCallback pfIsAn013VcrCfgEnabled)
{
    (void)pfIsFreeVcrOverwriteAllowed;
    (void)pfIsAn013VcrCfgEnabled;
    pthread_mutex_lock(&g_lock);
    if (g_seg.open) { pthread_mutex_unlock(&g_lock); return; }
    memset(&g_seg, 0, sizeof g_seg);
    g_seg.open = 1;
    g_seg.hostNa = na;
    strncpy(g_seg.hostTag, tag ? tag : "", TAG_LEN);
    strncpy(g_seg.hostId, devid ? devid : "", ID_LEN);
    g_seg.nmp = nmp;
    g_seg.comPort = comPort;
    g_seg.cb = eventCallback;
    g_seg.uploadAllowed = pfIsDeviceUploadAllowed;
    add_device(0, 0x20, "PT-101", 0x001151, 0x0007, 3, 0, 1001);
    add_device(1, 0x21, "TT-201", 0x000302, 0x0C01, 2, 1, 2002);

    /* the handheld claims the LAS role, finds the live nodes and reads them */
    post_event(EV_NEW_LAS, NULL, NULL, na, NULL, 1, 5);
    post_event(EV_NEW_NODE, NULL, NULL, na, NULL, NODE_HOST_LIVE_AND_AWAKE, 5);
    post_event(EV_HOST_UPLOAD_COMPLETE, NULL, NULL, 0, NULL, 0, 5);
    for (int i = 0; i < MAX_DEVICES; i++)
        if (g_seg.dev[i].present)
            post_event(EV_NEW_NODE, NULL, NULL, g_seg.dev[i].na, NULL, NODE_LIVE_AND_AWAKE, 10);
    post_event(EV_NEW_LIVE_LIST, NULL, NULL, 0, NULL, 0, 10);
    for (int i = 0; i < MAX_DEVICES; i++)
        if (g_seg.dev[i].present)
            start_device_upload(&g_seg.dev[i], 15);

    g_running = 1;
    pthread_create(&g_thread, NULL, worker, NULL);
    pthread_mutex_unlock(&g_lock);
}

void Dragon_FI_Close(void)
{
    pthread_mutex_lock(&g_lock);
    if (!g_seg.open) { pthread_mutex_unlock(&g_lock); return; }
    g_running = 0;
    g_seg.open = 0;
    pthread_cond_signal(&g_cond);
    pthread_mutex_unlock(&g_lock);
    pthread_join(g_thread, NULL);
    pthread_mutex_lock(&g_lock);
    while (g_queue) { Item *it = g_queue; g_queue = it->next; free(it); }
    g_seg.cb = NULL;
    pthread_mutex_unlock(&g_lock);
}

static void fill_entry(LiveListEntry *e, uint8_t na, const char *tag, const char *id)
{
    memset(e, 0, sizeof *e);
    e->nA = na;
    memcpy(e->Tag, tag, strnlen(tag, TAG_LEN));
    memcpy(e->DevId, id, strnlen(id, ID_LEN));
}

uint32_t Dragon_FI_GetHostInfo(LiveListEntry **out)
{
    pthread_mutex_lock(&g_lock);
    *out = malloc(sizeof(LiveListEntry));   /* freed by the caller (FreeCoTaskMem) */
    fill_entry(*out, g_seg.hostNa, g_seg.hostTag, g_seg.hostId);
    uint32_t rc = g_seg.open ? EC_SUCCESS : EC_STACK_CLOSED;
    pthread_mutex_unlock(&g_lock);
    return rc;
}

uint32_t Dragon_FI_GetDeviceList(uint32_t *count, LiveListEntry **out)
{
    pthread_mutex_lock(&g_lock);
    uint32_t n = 0;
    *out = malloc(sizeof(LiveListEntry) * MAX_DEVICES);
    if (g_seg.open)
        for (int na = 0; na < 256; na++) {     /* live list in node address order */
            Device *d = find_device_at((uint8_t)na);
            if (d) fill_entry(&(*out)[n++], d->na, d->tag, d->id);
        }
    *count = n;
    uint32_t rc = g_seg.open ? EC_SUCCESS : EC_STACK_CLOSED;
    pthread_mutex_unlock(&g_lock);
    return rc;
}

/* common checks for a request aimed at a field device; returns 0 and the device, or an error code */
uint32_t device_for_request(const uint8_t *devId, Device **out)
{
    *out = NULL;
    if (!g_seg.open) return EC_STACK_CLOSED;
    if (!devId) return EC_ILLEGAL_OPERATION_TO_HOST_STACK;
    if (strncmp((const char *)devId, g_seg.hostId, ID_LEN) == 0) return EC_ILLEGAL_OPERATION_TO_HOST_STACK;
    Device *d = find_device(devId);
    if (!d || !d->live) return EC_DEVICE_ID_NOT_FOUND;
    *out = d;
    return EC_SUCCESS;
}

static const char *upload_state_text(int s)
{
    return s == 2 ? "Upload complete" : s == 1 ? "Upload running" : s == 3 ? "Upload aborted" : "Upload not started";
}

uint32_t Dragon_FI_IsDeviceUploadComplete(const uint8_t *devId, int32_t *complete, int32_t *running, char *state)
{
    pthread_mutex_lock(&g_lock);
    Device *d;
    uint32_t rc = device_for_request(devId, &d);
    *complete = d && d->uploadState == 2;
    *running = d && d->uploadState == 1;
    strcpy(state, d ? upload_state_text(d->uploadState) : "");
    pthread_mutex_unlock(&g_lock);
    return rc;
}

uint32_t Dragon_FI_IsSmRequestPending(const uint8_t *devId, int32_t *pending, char *which, char *state)
{
    (void)devId;
    pthread_mutex_lock(&g_lock);
    *pending = g_seg.smPending;
    strcpy(which, g_seg.smPending ? g_seg.smWhich : "");
    strcpy(state, g_seg.smPending ? "Running" : "Idle");
    uint32_t rc = g_seg.open ? EC_SUCCESS : EC_STACK_CLOSED;
    pthread_mutex_unlock(&g_lock);
    return rc;
}

/* system management: find the device by its address, PD tag and id */
static uint32_t sm_device(uint8_t curNa, const uint8_t *pdTag, const uint8_t *devId, uint8_t override, Device **out)
{
    uint32_t rc = device_for_request(devId, out);
    if (rc) return rc;
    if ((*out)->na != curNa || (pdTag && strncmp((const char *)pdTag, (*out)->tag, TAG_LEN) != 0))
        return EC_DEVICE_ID_NOT_FOUND;
    if (g_seg.smPending && !override) return EC_SM_OPERATION_ALREADY_PENDING;
    return EC_SUCCESS;
}

static int tag_blank(const char *t)
{
    for (; *t; t++) if (*t != ' ') return 0;
    return 1;
}

uint32_t Dragon_FI_SetDeviceAddress(uint8_t newNa, uint8_t curNa, const uint8_t *pdTag, const uint8_t *devId, uint8_t override)
{
    pthread_mutex_lock(&g_lock);
    Device *d;
    uint32_t rc = sm_device(curNa, pdTag, devId, override, &d);
    if (!rc) {
        if (newNa == g_seg.hostNa) rc = EC_CANNOT_SET_ADDRESS_TO_HOST_ADDRESS;
        else if (newNa >= 0xF8 && newNa <= 0xFB) rc = EC_CANNOT_SET_ADDRESS_TO_VISITOR_ADDRESS;
        else if (newNa >= 0xFC) rc = EC_CANNOT_SET_ADDRESS_TO_STANDARD_ADDRESS;
        else if (find_device_at(newNa)) rc = EC_PERMANENT_ADDRESS_ALREADY_IN_USE;
        else if (tag_blank(d->tag)) rc = EC_MUST_SET_TAG_BEFORE_SETTING_ADDRESS;
    }
    if (!rc) {
        uint8_t old = d->na;
        g_seg.smPending = 1;
        snprintf(g_seg.smWhich, sizeof g_seg.smWhich, "SetAddress %d->%d", old, newNa);
        d->na = newNa;
        post_event(EV_NEW_NODE, NULL, NULL, old, NULL, NODE_DEAD, 5);
        post_event(EV_NEW_NODE, NULL, NULL, newNa, NULL, NODE_LIVE_AND_AWAKE, 10);
        post_event(EV_NEW_LIVE_LIST, NULL, NULL, 0, NULL, 0, 10);
        post_action(ACT_SM_DONE, 0, 10);
    }
    pthread_mutex_unlock(&g_lock);
    return rc;
}

uint32_t Dragon_FI_SetDeviceTag(const char *newTag, uint8_t curNa, const uint8_t *pdTag, const uint8_t *devId, uint8_t override)
{
    pthread_mutex_lock(&g_lock);
    Device *d;
    uint32_t rc = sm_device(curNa, pdTag, devId, override, &d);
    if (!rc && (!newTag || strlen(newTag) > TAG_LEN)) rc = EC_PTR_OR_LENGTH;
    if (!rc) {
        g_seg.smPending = 1;
        snprintf(g_seg.smWhich, sizeof g_seg.smWhich, "SetPdTag %s", newTag);
        memset(d->tag, 0, sizeof d->tag);
        strncpy(d->tag, newTag, TAG_LEN);
        post_event(EV_NEW_LIVE_LIST, NULL, NULL, 0, NULL, 0, 5);
        post_action(ACT_SM_DONE, 0, 5);
    }
    pthread_mutex_unlock(&g_lock);
    return rc;
}

uint32_t Dragon_FI_SetPollingRange(const uint8_t *devId, uint8_t first, uint8_t num, uint16_t slotTime, FmsResponse **resp)
{
    (void)devId;   /* always the host's own link settings */
    pthread_mutex_lock(&g_lock);
    fms_clear(*resp);
    uint32_t rc = g_seg.open ? EC_SUCCESS : EC_STACK_CLOSED;
    if (!rc) {
        g_seg.nmp.UcFirstUnpolledNodeId = first;
        g_seg.nmp.UcNumConsecUnpolledNodeId = num;
        g_seg.nmp.UiSlotTime = slotTime;
        (*resp)->eConfirmPduType = CNF_WRITE_POSITIVE;
    }
    pthread_mutex_unlock(&g_lock);
    return rc;
}
