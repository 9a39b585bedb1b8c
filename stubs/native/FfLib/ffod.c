/* Stand-in for libFfLib.so: blocks and object dictionaries of the simulated field devices,
   FMS read/write/get-OD, MIB sections, schedules (see ffsim.h). */
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include "ffsim.h"

/* relative indexes of the block parameters */
enum { P_ST_REV = 1, P_TAG_DESC = 2, P_STRATEGY = 3, P_ALERT_KEY = 4, P_MODE_BLK = 5, P_OUT = 8,
       P_MANUFAC_ID = 10, P_DEV_TYPE = 11, P_DEV_REV = 12, P_RESTART = 16 };
enum { MODE_OOS = 0x80, MODE_MAN = 0x10, MODE_AUTO = 0x08 };
enum { MSI_DLME_BASIC = 2, MSI_DLME_LINK_MASTER = 4, MSI_DLME_BRIDGE = 12 };

static Param *add_param(Block *b, uint8_t rel, uint8_t size, int writable, int isStatic, const uint8_t *value)
{
    Param *p = &b->params[b->nparams++];
    memset(p, 0, sizeof *p);
    p->rel = rel; p->size = size; p->writable = (uint8_t)writable; p->isStatic = (uint8_t)isStatic;
    if (value) memcpy(p->value, value, size);
    memcpy(p->deflt, p->value, size);
    return p;
}

static void be(uint8_t *out, uint32_t v, int n)
{
    for (int i = n - 1; i >= 0; i--) { out[i] = (uint8_t)v; v >>= 8; }
}

static void build_block(Block *b, const char *tag, uint32_t start, uint16_t profile, uint8_t permitted)
{
    uint8_t v[32];
    memset(b, 0, sizeof *b);
    snprintf(b->tag, sizeof b->tag, "%-32s", tag);
    b->start = start;
    b->profile = profile;
    be(v, 1, 2);                           add_param(b, P_ST_REV, 2, 0, 0, v);
    memset(v, ' ', 32);                    add_param(b, P_TAG_DESC, 32, 1, 1, v);
    be(v, 0, 2);                           add_param(b, P_STRATEGY, 2, 1, 1, v);
    v[0] = 0;                              add_param(b, P_ALERT_KEY, 1, 1, 1, v);
    v[0] = MODE_AUTO; v[1] = MODE_AUTO; v[2] = permitted; v[3] = MODE_AUTO;
                                           add_param(b, P_MODE_BLK, 4, 1, 0, v);
}

void od_build_device(Device *d, uint32_t mfg, uint16_t type, uint8_t rev)
{
    uint8_t v[32];
    Block *rb = &d->blocks[0], *tb = &d->blocks[1], *ai = &d->blocks[2];
    d->nblocks = 3;
    build_block(rb, "RESOURCE", 1000, 0x0133, MODE_OOS | MODE_AUTO);
    be(v, mfg, 4); add_param(rb, P_MANUFAC_ID, 4, 0, 0, v);
    be(v, type, 2); add_param(rb, P_DEV_TYPE, 2, 0, 0, v);
    v[0] = rev;    add_param(rb, P_DEV_REV, 1, 0, 0, v);
    v[0] = 1;      add_param(rb, P_RESTART, 1, 1, 0, v);
    build_block(tb, "TRANSDUCER", 1100, 0x8001, MODE_OOS | MODE_AUTO);
    build_block(ai, "AI", 1200, 0x0101, MODE_OOS | MODE_MAN | MODE_AUTO);
    v[0] = 0x80; v[1] = 0x41; v[2] = 0xC8; v[3] = 0; v[4] = 0;   /* status good, 25.0 */
    add_param(ai, P_OUT, 5, 0, 0, v);
    for (int i = 0; i < d->nblocks; i++) d->blocks[i].seenStRev = st_rev(&d->blocks[i]);
    d->bootClass = d->linkMasterCapable ? 2 : 1;
}

Param *od_find(Device *d, uint16_t index, Block **blockOut)
{
    for (int b = 0; b < d->nblocks; b++) {
        Block *blk = &d->blocks[b];
        for (int i = 0; i < blk->nparams; i++)
            if (blk->start + blk->params[i].rel == index) {
                if (blockOut) *blockOut = blk;
                return &blk->params[i];
            }
    }
    return NULL;
}

static Param *block_param(Block *b, uint8_t rel)
{
    for (int i = 0; i < b->nparams; i++) if (b->params[i].rel == rel) return &b->params[i];
    return NULL;
}

uint16_t st_rev(Block *b)
{
    Param *p = block_param(b, P_ST_REV);
    return (uint16_t)(p->value[0] << 8 | p->value[1]);
}

static void bump_st_rev(Block *b)
{
    uint16_t r = (uint16_t)(st_rev(b) + 1);
    Param *p = block_param(b, P_ST_REV);
    p->value[0] = (uint8_t)(r >> 8); p->value[1] = (uint8_t)r;
}

uint16_t msi_base(Device *d, uint8_t msi)
{
    if (msi >= MSI_LAST || msi == MSI_DLME_BRIDGE) return 0;
    if (msi == MSI_DLME_LINK_MASTER && !d->linkMasterCapable) return 0;
    return (uint16_t)(0x100 * (msi + 1));
}

void fms_clear(FmsResponse *r)
{
    memset(r, 0, sizeof *r);
}

uint32_t fms_error(FmsResponse *r, uint8_t cls, uint8_t code, int haveAdd, uint16_t add)
{
    r->eConfirmPduType = CNF_ERROR;
    r->ucErrorClass = cls;
    r->ucErrorCode = code;
    r->eHaveAdditionalCode = (uint32_t)haveAdd;
    r->usAdditionalCode = add;
    return EC_FMS_ERROR;
}

/* object of the NM VFD: the DLME basic record and, on link masters, the link master record */
static int nm_record(Device *d, uint16_t index, uint8_t *out)
{
    if (index == msi_base(d, MSI_DLME_BASIC)) {
        be(out, g_seg.nmp.UiSlotTime, 2);
        out[2] = g_seg.nmp.UcPerDlpduPhlOverhead; out[3] = g_seg.nmp.UcMaxResponseDelay;
        out[4] = d->na; out[5] = g_seg.nmp.UcMinInterPduDelay; out[6] = g_seg.nmp.UcTimeSyncClass;
        return 7;
    }
    if (d->linkMasterCapable && index == msi_base(d, MSI_DLME_LINK_MASTER)) {
        memset(out, 0, 7);
        out[0] = 1; out[1] = (uint8_t)d->primaryLinkMaster; out[2] = d->bootClass;
        return 7;
    }
    return 0;
}

uint32_t Dragon_FI_ReadIndexAndReturnResponse(const uint8_t *devId, uint8_t vfd, uint16_t index, uint8_t sub, FmsResponse **resp)
{
    pthread_mutex_lock(&g_lock);
    FmsResponse *r = *resp;
    fms_clear(r);
    Device *d;
    uint32_t rc = device_for_request(devId, &d);
    if (!rc) {
        uint8_t rec[8];
        int n = vfd == VFD_NM ? nm_record(d, index, rec) : 0;
        Param *p = vfd == VFD_FB ? od_find(d, index, NULL) : NULL;
        if (n && sub == 0) {
            memcpy(r->rawResponse, rec, n); r->numBytes = (uint8_t)n;
        } else if (p && sub == 0) {
            memcpy(r->rawResponse, p->value, p->size); r->numBytes = p->size;
        } else if (p && p->rel == P_MODE_BLK && sub >= 1 && sub <= 4) {
            r->rawResponse[0] = p->value[sub - 1]; r->numBytes = 1;
        } else if (p || n) {
            rc = fms_error(r, FMS_CLASS_ACCESS, FMS_ACC_ACCESS_TO_ELEMENT_UNSUPPORTED, 0, 0);
        } else {
            rc = fms_error(r, FMS_CLASS_ACCESS, FMS_ACC_OBJECT_NON_EXISTENT, 0, 0);
        }
        if (!rc) r->eConfirmPduType = CNF_READ_POSITIVE;
    }
    pthread_mutex_unlock(&g_lock);
    return rc;
}

static int valid_target_mode(uint8_t target, uint8_t permitted)
{
    return target && !(target & (target - 1)) && (target & permitted) == target;
}

/* a restart of the resource block: the device leaves the live list and comes back */
static void restart_device(Device *d, uint8_t type)
{
    if (type == 3)
        for (int b = 0; b < d->nblocks; b++) {
            int changed = 0;
            for (int i = 0; i < d->blocks[b].nparams; i++) {
                Param *p = &d->blocks[b].params[i];
                if (p->writable && memcmp(p->value, p->deflt, p->size)) {
                    memcpy(p->value, p->deflt, p->size);
                    changed |= p->isStatic;
                }
            }
            if (changed) bump_st_rev(&d->blocks[b]);
        }
    post_event(EV_NEW_NODE, NULL, NULL, d->na, NULL, NODE_DEAD, 5);
    post_event(EV_NEW_NODE, NULL, NULL, d->na, NULL, NODE_LIVE_AND_AWAKE, 20);
    post_event(EV_NEW_LIVE_LIST, NULL, NULL, 0, NULL, 0, 20);
    start_device_upload(d, 25);
}

uint32_t Dragon_FI_WriteIndexAndReturnResponse(const uint8_t *devId, uint8_t vfd, uint16_t index, uint8_t sub,
                                               const uint8_t *data, uint8_t len, FmsResponse **resp)
{
    pthread_mutex_lock(&g_lock);
    FmsResponse *r = *resp;
    fms_clear(r);
    Device *d;
    Block *b = NULL;
    uint32_t rc = device_for_request(devId, &d);
    if (!rc) {
        uint8_t rec[8];
        Param *p = vfd == VFD_FB ? od_find(d, index, &b) : NULL;
        if (!p)
            rc = (vfd == VFD_NM && nm_record(d, index, rec))
                ? fms_error(r, FMS_CLASS_ACCESS, FMS_ACC_OBJECT_ACCESS_DENIED, 0, 0)
                : fms_error(r, FMS_CLASS_ACCESS, FMS_ACC_OBJECT_NON_EXISTENT, 0, 0);
        else if (!p->writable || (sub > 1 && p->rel == P_MODE_BLK))
            rc = fms_error(r, FMS_CLASS_ACCESS, FMS_ACC_OBJECT_ACCESS_DENIED, 0, 0);
        else if (sub > 0 && p->rel != P_MODE_BLK)
            rc = fms_error(r, FMS_CLASS_ACCESS, FMS_ACC_ACCESS_TO_ELEMENT_UNSUPPORTED, 0, 0);
        else if (!data || len != (sub ? 1 : p->size))
            rc = fms_error(r, FMS_CLASS_ACCESS, FMS_ACC_TYPE_CONFLICT, 0, 0);
        else if (p->rel == P_MODE_BLK && !valid_target_mode(data[0], p->value[2]))
            rc = fms_error(r, FMS_CLASS_OTHER, 0, 1, FMS_OTHER_EXCEEDS_PARAMETER_LIMITS);
        else if (p->rel == P_RESTART && (data[0] < 1 || data[0] > 4))
            rc = fms_error(r, FMS_CLASS_OTHER, 0, 1, FMS_OTHER_EXCEEDS_PARAMETER_LIMITS);
        else if (p->rel == P_MODE_BLK) {
            p->value[0] = p->value[1] = data[0];    /* the actual mode follows the target */
        } else if (p->rel == P_RESTART) {
            if (data[0] != 1) restart_device(d, data[0]);
        } else {
            memcpy(p->value, data, len);
            if (p->isStatic) bump_st_rev(b);
        }
        if (!rc) r->eConfirmPduType = CNF_WRITE_POSITIVE;
    }
    pthread_mutex_unlock(&g_lock);
    return rc;
}

/* the description of the FB VFD's object dictionary itself (index 0, the OD header): the static OD spans
   the blocks' parameters; no dynamic lists, no names, no access protection, addresses unused */
static int od_header(Device *d, uint8_t *out)
{
    uint32_t first = 0xFFFF, last = 0;
    for (int b = 0; b < d->nblocks; b++)
        for (int i = 0; i < d->blocks[b].nparams; i++) {
            uint32_t index = d->blocks[b].start + d->blocks[b].params[i].rel;
            if (d->blocks[b].start < first) first = d->blocks[b].start;
            if (index > last) last = index;
        }
    memset(out, 0, 37);
    out[2] = 1;                          /* ROM/RAM flag */
    be(out + 5, 1, 2);                   /* OD version */
    be(out + 7, 0xFFFFFFFF, 4);          /* address of the OD description */
    be(out + 13, first, 2);              /* first index of the static OD */
    be(out + 15, 0xFFFFFFFF, 4);
    be(out + 19, last - first + 1, 2);   /* its length */
    be(out + 23, 0xFFFFFFFF, 4);         /* dynamic variable list OD: empty */
    be(out + 31, 0xFFFFFFFF, 4);         /* dynamic program list OD: empty */
    return 37;
}

/* object description: index, object code (7 variable, 9 record), data type, length, access (1 read, 2 write);
   index 0 of the FB VFD gives the OD header */
uint32_t Dragon_FI_GetOdIndexAndReturnResponse(const uint8_t *devId, uint8_t vfd, uint16_t index, uint8_t readMulti, FmsResponse **resp)
{
    (void)readMulti;
    pthread_mutex_lock(&g_lock);
    FmsResponse *r = *resp;
    fms_clear(r);
    Device *d;
    uint32_t rc = device_for_request(devId, &d);
    if (!rc) {
        uint8_t rec[8];
        int n = vfd == VFD_NM ? nm_record(d, index, rec) : 0;
        Param *p = vfd == VFD_FB ? od_find(d, index, NULL) : NULL;
        if (vfd == VFD_FB && index == 0) {
            r->numBytes = (uint8_t)od_header(d, r->rawResponse);
            r->eConfirmPduType = CNF_GET_OD_POSITIVE;
        } else if (!n && !p) {
            rc = fms_error(r, FMS_CLASS_ACCESS, FMS_ACC_OBJECT_NON_EXISTENT, 0, 0);
        } else {
            uint8_t size = p ? p->size : (uint8_t)n;
            int record = !p || p->rel == P_MODE_BLK || p->rel == P_OUT;
            be(r->rawResponse, index, 2);
            r->rawResponse[2] = record ? 9 : 7;
            r->rawResponse[3] = record ? 0 : size == 1 ? 5 : size == 2 ? 6 : size == 4 ? 7 : 10;
            r->rawResponse[4] = size;
            r->rawResponse[5] = (uint8_t)(0x01 | (p && p->writable ? 0x02 : 0));
            r->numBytes = 6;
            r->eConfirmPduType = CNF_GET_OD_POSITIVE;
        }
    }
    pthread_mutex_unlock(&g_lock);
    return rc;
}

uint32_t Dragon_FI_GetDeviceTypeInfo(const uint8_t *devId, uint32_t *mfg, uint16_t *type, uint8_t *rev)
{
    pthread_mutex_lock(&g_lock);
    Device *d;
    uint32_t rc = device_for_request(devId, &d);
    *mfg = 0; *type = 0; *rev = 0;
    if (!rc) {
        Block *rb = &d->blocks[0];
        uint8_t *m = block_param(rb, P_MANUFAC_ID)->value, *t = block_param(rb, P_DEV_TYPE)->value;
        *mfg = (uint32_t)m[0] << 24 | (uint32_t)m[1] << 16 | (uint32_t)m[2] << 8 | m[3];
        *type = (uint16_t)(t[0] << 8 | t[1]);
        *rev = block_param(rb, P_DEV_REV)->value[0];
    }
    pthread_mutex_unlock(&g_lock);
    return rc;
}

uint32_t Dragon_FI_GetFBList(const uint8_t *devId, uint32_t *numBlocks, uint32_t *numTransducerBlocks, uint8_t reRead, BlockListEntry **out)
{
    (void)reRead;
    pthread_mutex_lock(&g_lock);
    Device *d;
    uint32_t rc = device_for_request(devId, &d);
    if (!rc && d->uploadState != 2) rc = EC_DEVICE_UPLOAD_NOT_COMPLETE;
    *numBlocks = 0; *numTransducerBlocks = 0;
    *out = calloc(MAX_BLOCKS, sizeof(BlockListEntry));   /* freed by the caller (FreeCoTaskMem) */
    if (!rc)
        for (int b = 0; b < d->nblocks; b++) {
            BlockListEntry *e = &(*out)[(*numBlocks)++];
            e->uBlockStartingIndex = d->blocks[b].start;
            memcpy(e->BlockTag, d->blocks[b].tag, 32);
            e->Profile = d->blocks[b].profile;
            if (d->blocks[b].profile >= 0x8000) (*numTransducerBlocks)++;
        }
    pthread_mutex_unlock(&g_lock);
    return rc;
}

uint32_t Dragon_FI_GetMibSectionBase(const uint8_t *devId, uint8_t msi, uint16_t *index)
{
    pthread_mutex_lock(&g_lock);
    Device *d;
    uint32_t rc = device_for_request(devId, &d);
    *index = 0;
    if (!rc && msi >= MSI_LAST) rc = EC_PTR_OR_LENGTH;
    if (!rc) *index = msi_base(d, msi);
    pthread_mutex_unlock(&g_lock);
    return rc;
}

uint32_t Dragon_FI_WritePrimaryLinkMasterFlag(const uint8_t *devId, uint8_t flag, FmsResponse **resp)
{
    pthread_mutex_lock(&g_lock);
    fms_clear(*resp);
    Device *d;
    uint32_t rc = device_for_request(devId, &d);
    if (!rc && !d->linkMasterCapable) rc = fms_error(*resp, FMS_CLASS_ACCESS, FMS_ACC_OBJECT_NON_EXISTENT, 0, 0);
    else if (!rc) { d->primaryLinkMaster = flag != 0; (*resp)->eConfirmPduType = CNF_WRITE_POSITIVE; }
    pthread_mutex_unlock(&g_lock);
    return rc;
}

uint32_t Dragon_FI_WriteBootOperFunctionalClass(const uint8_t *devId, uint8_t cls, FmsResponse **resp)
{
    pthread_mutex_lock(&g_lock);
    fms_clear(*resp);
    Device *d;
    uint32_t rc = device_for_request(devId, &d);
    if (!rc && (cls < 1 || cls > 2 || (cls == 2 && !d->linkMasterCapable)))
        rc = fms_error(*resp, FMS_CLASS_SERVICE, FMS_SRV_ILLEGAL_PARAMETER, 0, 0);
    else if (!rc) { d->bootClass = cls; (*resp)->eConfirmPduType = CNF_WRITE_POSITIVE; }
    pthread_mutex_unlock(&g_lock);
    return rc;
}

uint32_t Dragon_FI_WriteFBSchedule(const uint8_t *devId, uint32_t macrocycle, int32_t autoSchedule, uint32_t pad,
                                   uint8_t num, int32_t absolute, const FbSchedule *list, FmsResponse **resp)
{
    (void)absolute;
    pthread_mutex_lock(&g_lock);
    fms_clear(*resp);
    Device *d;
    uint32_t rc = device_for_request(devId, &d);
    if (!rc && num > MAX_SCHEDULES) rc = EC_MORE_SCHED_THAN_DEVICE_SUPPORTS;
    for (int i = 0; !rc && i < num; i++)
        if (list[i].BlockNumber >= d->nblocks) rc = EC_FB_OUT_OF_RANGE;
    if (!rc) {
        uint32_t offset = 0;
        for (int i = 0; i < num; i++) {
            d->sched[i] = list[i];
            if (autoSchedule) { d->sched[i].BlockStartTimeOffset = offset; offset += pad + 1; }
            if (list[i].SetBlockModeToAuto) {
                Param *m = block_param(&d->blocks[list[i].BlockNumber], P_MODE_BLK);
                if (m->value[2] & MODE_AUTO) m->value[0] = m->value[1] = MODE_AUTO;
            }
        }
        d->nsched = num;
        d->macrocycle = macrocycle;
        (*resp)->eConfirmPduType = CNF_WRITE_POSITIVE;
    }
    pthread_mutex_unlock(&g_lock);
    return rc;
}

uint32_t Dragon_FI_StartStopFunctionBlockDataChangeMonitor(const uint8_t *devId, uint8_t block, int32_t run,
                                                           int32_t readIfChanged, uint32_t rateMs)
{
    (void)rateMs;
    pthread_mutex_lock(&g_lock);
    Device *d;
    uint32_t rc = device_for_request(devId, &d);
    if (!rc && block >= d->nblocks) rc = EC_FB_OUT_OF_RANGE;
    if (!rc) {
        Block *b = &d->blocks[block];
        b->monitor = run != 0;
        b->monitorReread = readIfChanged != 0;
        b->seenStRev = st_rev(b);
    }
    pthread_mutex_unlock(&g_lock);
    return rc;
}
