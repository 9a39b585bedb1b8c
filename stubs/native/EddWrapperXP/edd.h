/* Stand-in for the native EDD engine EddWrapperXP.CApi.Windows.dll (an interpreter of device
   descriptions) that 038's PInvokeSignatures imports: libEddWrapperXP.so answers every call from a
   small device description in a plain text format of its own (see desc.c and the *.desc files
   beside this header), with requests and responses in the protobuf messages of EddWrapperXP.proto
   (generated with protoc-c into EddWrapperXP.pb-c.c/.h). */
#ifndef EDD_H
#define EDD_H

#include <stddef.h>
#include <stdint.h>
#include <pthread.h>
#include "EddWrapperXP.pb-c.h"

/* ---- interop structures, laid out as 038's managed declarations ---- */
typedef void (*Deleter)(void *p);
typedef struct { void *pData; size_t ulSize; Deleter deleter; } ProtoArg;        /* ProtoWrapperArgument */
typedef struct { int32_t erType; int32_t ercode; } ErrStruct;                     /* EddWrapperErrorStruct */
typedef struct { int32_t BlockInstance; uint32_t callHandle; uint32_t wsMaxAge; } WsInfo;
typedef struct { void *self, *GetResolvedItemType, *GetReferenceKeyCount, *GetReferenceKeyRow,
                 *GetFeatureRowCount, *GetFeatureRow, *GetFeature; } RefInterop;
typedef struct { void *self, *GetArgumentType; } ValueArgInterop;
typedef struct { void *self, *GetArgumentCount, *GetArgument, *SetArgument; } ArgListInterop;
typedef struct { void *self, *BuiltinAcknowledgement; } UiResponseInterop;
typedef struct { void *self, *GetEndResult, *GetAsyncState, *GetActionValue, *SetActionValue,
                 *HasActionValue; } AsyncResultInterop;

/* callbacks the managed side hands to CreateEx and Begin*ActionEx */
typedef int32_t (*ParamValueCb)(RefInterop ref, WsInfo *ws, int32_t *type, uint16_t *size, ProtoArg *value, int32_t *erCode);
typedef int32_t (*BuiltinCb)(uint32_t callHandle, int32_t builtin, ArgListInterop *args);
typedef int32_t (*ShouldLogCb)(ProtoArg *msg, int32_t level);
typedef void (*LogCb)(ProtoArg *msg, int32_t level);
typedef void (*MethodDoneCb)(AsyncResultInterop *result);

/* ---- codes ---- */
enum { ERT_NONE = 0, ERT_WRAPPER = 1, ERT_ENGINE = 2 };                 /* ErrorType */
enum { ER_OK = 0, ER_GENERIC = 1, ER_INVALID_PARAMETER = 8, ER_UNABLE_TO_CREATE = 12,
       ER_RESPONSE_CODE_NOT_DEFINED = 15, ER_ITEM_NOT_FOUND = -1708, ER_SYMBOL_NOT_FOUND = -932,
       ER_NO_UNIT_RELATION = -1735, ER_INVALID_ATTRIBUTE_FOR_ITEM = 5 };  /* EddWrapperErCode */
enum { LOG_ERROR = 1, LOG_INFO = 2 };                                     /* WrapperTraceEventTypeEnum */

/* menu styles (WrapperMenuStyleEnumerations): window dialog page group menu table, then none */
enum { STYLE_NONE = 6 };

/* ItemType numbers used here */
enum { IT_VARIABLE = 1, IT_COMMAND = 2, IT_MENU = 3, IT_METHOD = 5, IT_UNIT = 7, IT_BLOCK = 13,
       IT_PLUGIN = 30, IT_TEMPLATE = 31, IT_CONST = 47, IT_ITEMS = 152, IT_ENUMERATION = 154, IT_MINMAX = 155,
       IT_DOMINANT = 185, IT_DEPENDENT = 186 };

/* ---- the device description ---- */
typedef struct Item Item;

typedef struct { int isRef; double value; char *refSym; Item *ref; } Bound;  /* number or @variable */
typedef struct { uint32_t value; char *text, *help; } EnumValue;
typedef struct { Item *var; char *sym; uint32_t constant; int isConst; uint32_t mask; uint32_t flags; } DataItem;
typedef struct { uint32_t code; int type; char *text; } RespCode;
typedef struct { Item *item; char *sym; uint32_t qualifiers; } MenuEntry;
typedef struct { char *member; Item *var; char *varSym; uint16_t offset; } BlockParam;
typedef struct { Item *var; char *varSym; char *value; } TemplateDefault;   /* a value a template sets */

struct Item {
    uint32_t id;
    char *symbol;
    int itemType;                 /* proto ItemType */
    char *label, *help;
    /* variable */
    int ptype, size;              /* proto ParamType, bytes */
    char *unit, *format, *dflt;
    Bound min, max;
    int hasMin, hasMax, critical;
    uint32_t handling;            /* 1 read, 2 write */
    uint64_t cls;
    EnumValue *values; int nvalues;
    /* command */
    uint32_t number; int operation;  /* WrapperCommandOperation */
    char *header;                 /* GPE: the request header the channel reads (FUNCTION="3" ...) */
    DataItem *req, *rep; int nreq, nrep;
    RespCode *codes; int ncodes;
    /* menu */
    MenuEntry *entries; int nentries;
    char *blockSym; Item *block;
    int style;                    /* WrapperMenuStyleEnumerations; STYLE_NONE when the menu states none */
    /* method: its steps, one a line, as its definition */
    char *definition;
    /* block */
    int blockType; uint32_t profile;
    BlockParam *params; int nparams;
    /* unit relation */
    char *unitSym; Item *unitVar;
    char **depSyms; Item **deps; int ndeps;
    /* template */
    TemplateDefault *defaults; int ndefaults;
    /* plugin: the UUID of the UIP it names */
    char *uuid;
};

typedef struct {
    int protocol;                 /* CommProtocol: FF 0, HART 1, GPE 5 */
    uint32_t mfr, devType, devRev, ddRev, major, minor, release;
    Item **items; int nitems;
} Desc;

Desc *desc_load(const char *path, char *err, size_t errlen);
void desc_free(Desc *d);
Item *desc_by_id(const Desc *d, uint32_t id);
Item *desc_by_symbol(const Desc *d, const char *sym);
/* Copies the text of a "|en|...|de|..." string in the language ("en", "|de|", "de-DE"...). */
char *translate(const char *text, const char *lang);
/* Splits a line into fields (blanks separate, "..." quotes); returns the count. */
int split_fields(const char *line, char **out, int max);
void free_fields(char **f, int n);

/* ---- one engine instance ---- */
typedef struct Action Action;
typedef struct { int instance; Item *block; uint32_t blockIndex; char *tag; } BlockInstance;

typedef struct Engine {
    Desc *desc;
    ParamValueCb paramValue;
    BuiltinCb builtin;
    ShouldLogCb shouldLog;
    LogCb log;
    pthread_mutex_t lock;
    BlockInstance *blocks; int nblocks;
    Action *actions;
} Engine;

void engine_log(Engine *e, int level, const char *fmt, ...);
/* Asks the managed parameter-value callback for a variable's value; 0 when it gave one.
   The value is freed with edd_wrapper_xproto__wrapper_value_argument__free_unpacked. */
int engine_param_value(Engine *e, Item *var, const WsInfo *ws, EddWrapperXProto__WrapperValueArgument **out);
int variant_to_double(const EddWrapperXProto__VariantXP *v, double *out);
/* A reference handed to the managed side as a function table (self points at the holder). */
typedef struct { uint32_t id; int type; } RefHolder;
void ref_interop(RefInterop *r, RefHolder *holder);

/* method.c */
int action_begin(Engine *e, int blockInstance, const char *definition, const char *lang, uint32_t callHandle,
                 const uint8_t *state, size_t stateLen, const uint8_t *value, size_t valueLen,
                 MethodDoneCb done, AsyncResultInterop *out);
/* The action whose result table is self, else the latest one not yet ended. */
Action *action_find(Engine *e, void *self);
int action_end_result(Action *a);     /* WrapperEndMethodEnumerations; marks the action ended once done */
void action_cancel(Action *a);
void actions_dispose(Engine *e);

/* helpers shared by api.c and method.c */
void pack_to(ProtoArg *out, const ProtobufCMessage *m);
void edd_free_buffer(void *p);
char *text_with_values(Engine *e, const char *text, const char *lang, const WsInfo *ws);

#endif
