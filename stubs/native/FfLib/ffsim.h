/* Stand-in for the native fieldbus host stack libFfLib.so (Dragon_FI_* entry points called by
   Velledex.CdbServices.FfLib.PInvoke / .Implementation). It simulates one H1 segment: the handheld
   as host and LAS, a few field devices with blocks and object dictionaries, system management,
   and the events the stack posts through the registered callback. Every answer is computed from
   this simulated state. */
#ifndef FFSIM_H
#define FFSIM_H

#include <stdint.h>
#include <pthread.h>

/* FflibErrorCodes (Velledex.CdbServices.FfLib.Interfaces) */
enum {
    EC_SUCCESS = 0, EC_PTR_OR_LENGTH = 1, EC_FMS_ERROR = 5, EC_BAD_DEVICE_ID = 6,
    EC_DEVICE_UPLOAD_NOT_COMPLETE = 7, EC_DEVICE_ID_NOT_FOUND = 26, EC_FB_OUT_OF_RANGE = 27,
    EC_ILLEGAL_OPERATION_TO_HOST_STACK = 30, EC_SM_OPERATION_ALREADY_PENDING = 33,
    EC_MUST_SET_TAG_BEFORE_SETTING_ADDRESS = 34, EC_CANNOT_SET_ADDRESS_TO_VISITOR_ADDRESS = 38,
    EC_CANNOT_SET_ADDRESS_TO_STANDARD_ADDRESS = 39, EC_PERMANENT_ADDRESS_ALREADY_IN_USE = 40,
    EC_STACK_CLOSED = 44, EC_MORE_SCHED_THAN_DEVICE_SUPPORTS = 46,
    EC_CANNOT_SET_ADDRESS_TO_HOST_ADDRESS = 67
};

/* ConfimPdu */
enum { CNF_ERROR = 0, CNF_READ_POSITIVE = 1, CNF_WRITE_POSITIVE = 2, CNF_GET_OD_POSITIVE = 3 };

/* FfEventTypes (Velledex.CdbServices.FfLib.Implementation) */
enum {
    EV_HOST_UPLOAD_COMPLETE = 1, EV_HOST_UPLOAD_ABORTED, EV_NEW_LAS, EV_NEW_LIVE_LIST, EV_NEW_NODE,
    EV_DEVICE_UPLOAD_COMPLETE, EV_DEVICE_UPLOAD_ABORTED, EV_LINK_BROKEN, EV_NEW_UPLOAD_STATE,
    EV_BLOCK_STATIC_DATA_CHANGED, EV_BLOCK_STATIC_DATA_CHANGED_AND_REREAD, EV_NEW_MIB_VALUES, EV_SM_ERROR
};

/* FfNodeEvents */
enum { NODE_DEAD = 1, NODE_LIVE_AND_AWAKE = 3, NODE_HOST_LIVE_AND_AWAKE = 15 };

/* VfdEnum */
enum { VFD_NM = 0, VFD_FB = 1 };

/* FMS error classes */
enum { FMS_CLASS_SERVICE = 5, FMS_CLASS_ACCESS = 6, FMS_CLASS_OTHER = 8 };
enum { FMS_ACC_OBJECT_ACCESS_DENIED = 3, FMS_ACC_OBJECT_NON_EXISTENT = 7, FMS_ACC_TYPE_CONFLICT = 8,
       FMS_ACC_ACCESS_TO_ELEMENT_UNSUPPORTED = 10, FMS_SRV_ILLEGAL_PARAMETER = 5,
       FMS_OTHER_EXCEEDS_PARAMETER_LIMITS = 2 };

#define ID_LEN 32
#define TAG_LEN 32
#define MAX_DEVICES 8
#define MAX_BLOCKS 4
#define MAX_PARAMS 12
#define MAX_SCHEDULES 8
#define MSI_LAST 14

#pragma pack(push, 1)
typedef struct { uint8_t nA; uint8_t Tag[33]; uint8_t DevId[33]; } LiveListEntry;
#pragma pack(pop)

typedef struct {
    uint8_t rawResponse[128];
    uint8_t numBytes;
    uint32_t eConfirmPduType;
    uint32_t eSerialCommStatus;
    uint8_t ucErrorClass;
    uint8_t ucErrorCode;
    uint32_t eHaveAdditionalCode;
    uint16_t usAdditionalCode;
} FmsResponse;

typedef struct { uint32_t uBlockStartingIndex; uint8_t BlockTag[33]; uint16_t Profile; } BlockListEntry;

typedef struct {
    uint16_t UiSlotTime; uint8_t UcPerDlpduPhlOverhead; uint8_t UcMaxResponseDelay;
    uint8_t UcFirstUnpolledNodeId; uint16_t UiThisLink; uint8_t UcMinInterPduDelay;
    uint8_t UcNumConsecUnpolledNodeId; uint8_t UcPreambleExtension; uint8_t UcPostTransGapExtension;
    uint8_t UcMaxInterChanSignalSkew; uint8_t UcTimeSyncClass;
} NetworkManagement;

typedef struct { uint8_t BlockNumber; uint32_t BlockStartTimeOffset; int32_t SetBlockModeToAuto; } FbSchedule;

/* One object dictionary entry of a block: relative index, size, writable, static (bumps ST_REV). */
typedef struct { uint8_t rel; uint8_t size; uint8_t writable; uint8_t isStatic; uint8_t value[32]; uint8_t deflt[32]; } Param;

typedef struct {
    char tag[TAG_LEN + 1];
    uint32_t start;          /* starting OD index in the FB VFD */
    uint16_t profile;
    int nparams;
    Param params[MAX_PARAMS];
    int monitor, monitorReread; /* background static-revision watch */
    uint16_t seenStRev;
} Block;

typedef struct {
    int present, live;
    uint8_t na;
    char tag[TAG_LEN + 1];
    char id[ID_LEN + 1];
    int linkMasterCapable;
    int uploadState;         /* 0 not started, 1 running, 2 complete, 3 aborted */
    int nblocks;
    Block blocks[MAX_BLOCKS];
    int primaryLinkMaster;   /* link master section of the NM VFD */
    uint8_t bootClass;
    int nsched;
    FbSchedule sched[MAX_SCHEDULES];
    uint32_t macrocycle;
} Device;

typedef void (*EventCallback)(uint8_t type, void *wp, void *lp);
typedef int (*UploadAllowedCallback)(void *pDevId, uint8_t na);
typedef int (*NodeCallback)(uint8_t na);

typedef struct {
    int open;
    uint8_t hostNa;
    char hostTag[TAG_LEN + 1];
    char hostId[ID_LEN + 1];
    NetworkManagement nmp;
    uint8_t comPort;
    EventCallback cb;
    UploadAllowedCallback uploadAllowed;
    Device dev[MAX_DEVICES];
    int smPending;           /* an SM request (address/tag change) is in progress */
    char smWhich[64];
} Segment;

extern Segment g_seg;
extern pthread_mutex_t g_lock;

/* ffstack.c */
void post_event(uint8_t type, const uint16_t *wpText, const char *wpAnsi, intptr_t wpNum, const char *lpAnsi, intptr_t lpNum, int delayMs);
Device *find_device(const uint8_t *devId);
Device *find_device_at(uint8_t na);
void start_device_upload(Device *d, int delayMs);

/* ffod.c */
void od_build_device(Device *d, uint32_t mfg, uint16_t type, uint8_t rev);
Param *od_find(Device *d, uint16_t index, Block **blockOut);
uint16_t st_rev(Block *b);
uint16_t msi_base(Device *d, uint8_t msi);
uint32_t device_for_request(const uint8_t *devId, Device **out);
void fms_clear(FmsResponse *r);
uint32_t fms_error(FmsResponse *r, uint8_t cls, uint8_t code, int haveAdd, uint16_t add);
#endif
