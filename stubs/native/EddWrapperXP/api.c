/* Stand-in for the EDD engine EddWrapperXP.CApi.Windows.dll: the exported functions that 038's
   PInvokeSignatures imports. Each decodes its protobuf request, answers from the loaded device
   description (desc.c) and encodes the protobuf response, which the caller frees with
   EddWrapperXP_Free (or the deleter in the response). */
#define _GNU_SOURCE
#include <float.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "edd.h"

#define P(fn) edd_wrapper_xproto__##fn
typedef EddWrapperXProto__VariantXP Variant;
typedef EddWrapperXProto__ReferenceMember RefMember;
typedef EddWrapperXProto__WrapperReferenceList RefList;

/* ---- memory of one response: everything is freed after packing ---- */
typedef struct { void **p; int n, cap; } Arena;

static void *aalloc(Arena *a, size_t size)
{
    if (a->n == a->cap) { a->cap = a->cap ? a->cap * 2 : 64; a->p = realloc(a->p, sizeof *a->p * a->cap); }
    return a->p[a->n++] = calloc(1, size ? size : 1);
}

static char *akeep(Arena *a, char *s)          /* takes a malloc'ed string */
{
    if (a->n == a->cap) { a->cap = a->cap ? a->cap * 2 : 64; a->p = realloc(a->p, sizeof *a->p * a->cap); }
    return a->p[a->n++] = s;
}

static void afree(Arena *a)
{
    for (int i = 0; i < a->n; i++) free(a->p[i]);
    free(a->p);
}

#define NEW(a, T, fn) ({ EddWrapperXProto__##T *_m = aalloc(a, sizeof *_m); P(fn##__init)(_m); _m; })

void edd_free_buffer(void *p) { free(p); }

void pack_to(ProtoArg *out, const ProtobufCMessage *m)
{
    size_t len = protobuf_c_message_get_packed_size(m);
    out->pData = malloc(len ? len : 1);
    out->ulSize = protobuf_c_message_pack(m, out->pData);
    out->deleter = edd_free_buffer;
}

/* ---- variants ---- */
static Variant *v_new(Arena *a, int kase) { Variant *v = NEW(a, VariantXP, variant_xp); v->oneof_vt_case = kase; return v; }
static Variant *v_str(Arena *a, char *owned) { Variant *v = v_new(a, EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_STRING); v->vt_string = akeep(a, owned); return v; }
static Variant *v_i32(Arena *a, int32_t x) { Variant *v = v_new(a, EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_INT32); v->vt_int32 = x; return v; }
static Variant *v_u32(Arena *a, uint32_t x) { Variant *v = v_new(a, EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_UINT32); v->vt_uint32 = x; return v; }
static Variant *v_dbl(Arena *a, double x) { Variant *v = v_new(a, EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_DOUBLE); v->vt_double = x; return v; }
static Variant *v_bool(Arena *a, int x) { Variant *v = v_new(a, EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_BOOL); v->vt_bool = x != 0; return v; }
static Variant *v_none(Arena *a)
{
    Variant *v = v_new(a, EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT__NO_VALUE);
    v->vt_novalue = NEW(a, VariantXPNoValue, variant_xp__no_value);
    return v;
}

/* A number or text of the description in the variable's value type. */
static Variant *v_typed(Arena *a, const Item *var, const char *text)
{
    switch (var->ptype) {
    case 4: { Variant *v = v_new(a, EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_FLOAT); v->vt_float = strtof(text, NULL); return v; }
    case 5: return v_dbl(a, strtod(text, NULL));
    case 2: { Variant *v = v_new(a, EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_INT64); v->vt_int64 = strtoll(text, NULL, 0); return v; }
    case 3: case 6: case 7: case 8: case 12: { Variant *v = v_new(a, EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_UINT64); v->vt_uint64 = strtoull(text, NULL, 0); return v; }
    case 22: return v_bool(a, strcmp(text, "true") == 0 || strcmp(text, "1") == 0);
    default: return v_str(a, strdup(text));
    }
}

int variant_to_double(const Variant *v, double *out)
{
    if (!v) return -1;
    switch (v->oneof_vt_case) {
    case EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_DOUBLE: *out = v->vt_double; return 0;
    case EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_FLOAT: *out = v->vt_float; return 0;
    case EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_INT32: *out = v->vt_int32; return 0;
    case EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_INT64: *out = (double)v->vt_int64; return 0;
    case EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_UINT32: *out = v->vt_uint32; return 0;
    case EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_UINT64: *out = (double)v->vt_uint64; return 0;
    case EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_BOOL: *out = v->vt_bool; return 0;
    case EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_STRING: { char *end; *out = strtod(v->vt_string, &end); return *end ? -1 : 0; }
    default: return -1;
    }
}

/* ---- the managed side's view of a reference (for the parameter-value callback) ---- */
static int32_t ref_type(void *self) { return ((RefHolder *)self)->type; }
static uint32_t ref_key_count(void *self) { (void)self; return 1; }
static int32_t ref_key_row(void *self, uint32_t i, uint32_t *id, int32_t *type)
{
    (void)i;
    *id = ((RefHolder *)self)->id;
    *type = ((RefHolder *)self)->type;
    return 0;
}
static uint32_t ref_feature_count(void *self) { (void)self; return 0; }
static int32_t value_arg_type(void *self) { (void)self; return 0; }
static int32_t ref_feature_row(void *self, uint32_t i, int32_t *ft, ValueArgInterop *v, int32_t *defined)
{
    (void)i;
    *ft = 0; *defined = 0;
    v->self = self; v->GetArgumentType = (void *)value_arg_type;
    return 0;
}
static int32_t ref_feature(void *self, int32_t ft, ValueArgInterop *v, int32_t *defined)
{
    (void)ft;
    *defined = 0;
    v->self = self; v->GetArgumentType = (void *)value_arg_type;
    return 0;
}

void ref_interop(RefInterop *r, RefHolder *h)
{
    r->self = h;
    r->GetResolvedItemType = (void *)ref_type;
    r->GetReferenceKeyCount = (void *)ref_key_count;
    r->GetReferenceKeyRow = (void *)ref_key_row;
    r->GetFeatureRowCount = (void *)ref_feature_count;
    r->GetFeatureRow = (void *)ref_feature_row;
    r->GetFeature = (void *)ref_feature;
}

int engine_param_value(Engine *e, Item *var, const WsInfo *ws, EddWrapperXProto__WrapperValueArgument **out)
{
    *out = NULL;
    if (!e->paramValue) return ER_GENERIC;
    RefHolder h = {var->id, var->itemType};
    RefInterop r;
    ref_interop(&r, &h);
    WsInfo w = *ws;
    int32_t type = 0, erCode = 0;
    uint16_t size = 0;
    ProtoArg value = {0};
    int32_t rc = e->paramValue(r, &w, &type, &size, &value, &erCode);
    if (rc == 0 && value.pData && value.ulSize) {
        *out = P(wrapper_value_argument__unpack)(NULL, value.ulSize, value.pData);
        if (*out && !(*out)->_value) { P(wrapper_value_argument__free_unpacked)(*out, NULL); *out = NULL; }
    }
    if (value.pData && value.deleter) value.deleter(value.pData);
    engine_log(e, LOG_INFO, "parameter value of %s asked (call handle %u): %s", var->symbol, ws->callHandle, *out ? "given" : "none");
    return rc ? rc : *out ? 0 : ER_GENERIC;
}

static void keep_buffer(void *p) { (void)p; }

void engine_log(Engine *e, int level, const char *fmt, ...)
{
    if (!e->log) return;
    char *text = NULL;
    va_list ap;
    va_start(ap, fmt);
    if (vasprintf(&text, fmt, ap) < 0) text = NULL;
    va_end(ap);
    if (!text) return;
    EddWrapperXProto__LogMessagePack m = EDD_WRAPPER_XPROTO__LOG_MESSAGE_PACK__INIT;
    m.message = text;
    m.category = "EddWrapperXP";
    ProtoArg arg;
    pack_to(&arg, &m.base);
    /* the engine frees the buffer after the calls; the managed side makes a delegate of the
       deleter, so it is a function that leaves the buffer alone rather than zero */
    arg.deleter = keep_buffer;
    if (!e->shouldLog || e->shouldLog(&arg, level)) e->log(&arg, level);
    free(arg.pData);
    free(text);
}

/* "%{symbol}" in a text shows that variable's value, asked of the managed side. */
char *text_with_values(Engine *e, const char *text, const char *lang, const WsInfo *ws)
{
    char *t = translate(text, lang), *out = NULL;
    size_t len = 0;
    FILE *f = open_memstream(&out, &len);
    for (const char *p = t; *p; p++) {
        const char *end;
        if (p[0] == '%' && p[1] == '{' && (end = strchr(p, '}'))) {
            char *sym = strndup(p + 2, end - p - 2);
            Item *var = desc_by_symbol(e->desc, sym);
            EddWrapperXProto__WrapperValueArgument *v = NULL;
            double d;
            if (var && engine_param_value(e, var, ws, &v) == 0) {
                const Variant *x = v->_value;
                const char *enumText = NULL;
                if (var->nvalues && variant_to_double(x, &d) == 0)
                    for (int i = 0; i < var->nvalues; i++) if (var->values[i].value == (uint32_t)d) enumText = var->values[i].text;
                if (enumText) { char *s = translate(enumText, lang); fputs(s, f); free(s); }
                else if (x->oneof_vt_case == EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_STRING) fputs(x->vt_string, f);
                else if (variant_to_double(x, &d) == 0) fprintf(f, "%g", d);
                P(wrapper_value_argument__free_unpacked)(v, NULL);
            } else {
                fputs("?", f);
            }
            free(sym);
            p = end;
        } else {
            fputc(*p, f);
        }
    }
    fclose(f);
    free(t);
    return out;
}

/* ---- helpers for the exports ---- */
static void set_err(ErrStruct *err, int32_t *pErCode, int code)
{
    if (err) { err->ercode = code; err->erType = code == 0 ? ERT_NONE : code < 0 ? ERT_ENGINE : ERT_WRAPPER; }
    if (pErCode) *pErCode = code;
}

static const uint8_t EMPTY[1];
#define REQ(fn, arg) P(fn##__unpack)(NULL, (arg) && (arg)->pData ? (arg)->ulSize : 0, (arg) && (arg)->pData ? (const uint8_t *)(arg)->pData : EMPTY)
#define FREE(fn, m) P(fn##__free_unpacked)((m), NULL)

static RefMember *ref_new(Arena *a, int type, int maxKeys, int maxFeatures)
{
    RefMember *r = NEW(a, ReferenceMember, reference_member);
    r->_resolveditemtype = type;
    r->_listofkeymembers = aalloc(a, sizeof(void *) * (maxKeys + 1));
    r->_listoffeaturemembers = aalloc(a, sizeof(void *) * (maxFeatures + 1));
    return r;
}

static void ref_key(Arena *a, RefMember *r, uint32_t id, int type)
{
    EddWrapperXProto__KeyRowMember *k = NEW(a, KeyRowMember, key_row_member);
    k->_itemid = id;
    k->_itemtype = type;
    r->_listofkeymembers[r->n__listofkeymembers++] = k;
}

static void ref_feature_add(Arena *a, RefMember *r, int type, Variant *v, int defined)
{
    EddWrapperXProto__FeatureRowMember *f = NEW(a, FeatureRowMember, feature_row_member);
    f->_featuretype = type;
    f->_featurevalue = v;
    f->_featuredefined = defined;
    f->_featurevaluetype = EDD_WRAPPER_XPROTO__WRAPPER_ARGUMENT_TYPE_ENUMERATIONS__WrapperArgumentTypeVariant;
    r->_listoffeaturemembers[r->n__listoffeaturemembers++] = f;
}

enum { F_SYMBOL = 1, F_DESCRIPTION = 2, F_HELP = 3, F_INDEX = 4, F_VALUE = 5, F_MENU_QUAL = 6,
       F_MEMBER_NAME = 7, F_MIN = 10, F_MAX = 11, F_MASK = 12, F_WIDTH = 13, F_FLAG = 14 };

static RefMember *item_ref(Arena *a, const Item *it)
{
    RefMember *r = ref_new(a, it->itemType, 1, 4);
    ref_key(a, r, it->id, it->itemType);
    ref_feature_add(a, r, F_SYMBOL, v_str(a, strdup(it->symbol)), 1);
    return r;
}

static RefList *list_new(Arena *a, int cap)
{
    RefList *l = NEW(a, WrapperReferenceList, wrapper_reference_list);
    l->_listofchildren = aalloc(a, sizeof(void *) * (cap + 1));
    return l;
}

static void list_add(RefList *l, RefMember *r) { l->_listofchildren[l->n__listofchildren++] = r; }

/* The item a request's reference names: its last key row the description knows. */
static Item *ref_item(const Engine *e, const EddWrapperXProto__WrapperReference *wr)
{
    const RefMember *r = wr ? wr->_referencemember : NULL;
    for (size_t i = r ? r->n__listofkeymembers : 0; i-- > 0;) {
        Item *it = desc_by_id(e->desc, r->_listofkeymembers[i]->_itemid);
        if (it) return it;
    }
    return NULL;
}

static BlockInstance *block_instance(Engine *e, int instance)
{
    for (int i = 0; i < e->nblocks; i++) if (e->blocks[i].instance == instance) return &e->blocks[i];
    return NULL;
}

/* Responses that are one reference list in field 1 share one wire form (GetXxxSetExResponse). */
static void respond_list(ProtoArg *response, RefList *l)
{
    EddWrapperXProto__GetXxxSetExResponse m = EDD_WRAPPER_XPROTO__GET_XXX_SET_EX_RESPONSE__INIT;
    m.wrapperreferencelist = l;
    pack_to(response, &m.base);
}

#define ENGINE(self, err, pErCode) \
    Engine *e = (Engine *)(self); \
    if (!e || !e->desc) { set_err(err, pErCode, ER_GENERIC); return; }
#define BAD_REQUEST(req, err, pErCode) if (!(req)) { set_err(err, pErCode, ER_INVALID_PARAMETER); return; }

/* ---- instance ---- */
void *EddWrapperXP_EddWrapperObject_CreateInstance(void)
{
    Engine *e = calloc(1, sizeof *e);
    pthread_mutex_init(&e->lock, NULL);
    return e;
}

void EddWrapperXP_EddWrapperObject_DisposeInstance(void *self)
{
    Engine *e = self;
    if (!e) return;
    actions_dispose(e);
    for (int i = 0; i < e->nblocks; i++) free(e->blocks[i].tag);
    free(e->blocks);
    desc_free(e->desc);
    pthread_mutex_destroy(&e->lock);
    free(e);
}

void EddWrapperXP_Free(void *p) { free(p); }

/* Loads the description at binPath; the protocol must be the description's. */
void EddWrapperXP_CreateEx(void *self, int32_t protocol, ParamValueCb paramValue, BuiltinCb builtin,
                           ShouldLogCb shouldLog, LogCb log, ProtoArg *request, ErrStruct *err, int32_t *pErCode)
{
    Engine *e = self;
    if (!e || e->desc) { set_err(err, pErCode, ER_UNABLE_TO_CREATE); return; }
    e->paramValue = paramValue; e->builtin = builtin; e->shouldLog = shouldLog; e->log = log;
    EddWrapperXProto__EddCreateArgs *req = REQ(edd_create_args, request);
    BAD_REQUEST(req, err, pErCode);
    char msg[512];
    Desc *d = desc_load(req->binpath, msg, sizeof msg);
    if (d && d->protocol != protocol) {
        snprintf(msg, sizeof msg, "%s describes a device of protocol %d, not %d", req->binpath, d->protocol, protocol);
        desc_free(d);
        d = NULL;
    }
    if (!d) {
        engine_log(e, LOG_ERROR, "EddWrapperXP_CreateEx: %s", msg);
        set_err(err, pErCode, ER_UNABLE_TO_CREATE);
    } else {
        e->desc = d;
        engine_log(e, LOG_INFO, "EddWrapperXP_CreateEx: %s loaded, %d items", req->binpath, d->nitems);
        set_err(err, pErCode, ER_OK);
    }
    FREE(edd_create_args, req);
}

/* ---- items ---- */
void EddWrapperXP_GetItemIdFromSymbolNameEx(void *self, ProtoArg *request, ProtoArg *response, ErrStruct *err, int32_t *pErCode)
{
    ENGINE(self, err, pErCode);
    EddWrapperXProto__SymbolName *req = REQ(symbol_name, request);
    BAD_REQUEST(req, err, pErCode);
    Item *it = desc_by_symbol(e->desc, req->symbolname);
    EddWrapperXProto__ItemID m = EDD_WRAPPER_XPROTO__ITEM_ID__INIT;
    m.itemid = it ? it->id : 0;
    pack_to(response, &m.base);
    set_err(err, pErCode, it ? ER_OK : ER_SYMBOL_NOT_FOUND);
    FREE(symbol_name, req);
}

void EddWrapperXP_GetSymbolNameFromItemIdEx(void *self, ProtoArg *request, ProtoArg *response, ErrStruct *err, int32_t *pErCode)
{
    ENGINE(self, err, pErCode);
    EddWrapperXProto__ItemID *req = REQ(item_id, request);
    BAD_REQUEST(req, err, pErCode);
    Item *it = desc_by_id(e->desc, req->itemid);
    EddWrapperXProto__SymbolName m = EDD_WRAPPER_XPROTO__SYMBOL_NAME__INIT;
    m.symbolname = it ? it->symbol : "";
    pack_to(response, &m.base);
    set_err(err, pErCode, it ? ER_OK : ER_ITEM_NOT_FOUND);
    FREE(item_id, req);
}

void EddWrapperXP_DoesItemExist(void *self, uint32_t itemId, int32_t *exist, ErrStruct *err, int32_t *pErCode)
{
    ENGINE(self, err, pErCode);
    *exist = desc_by_id(e->desc, itemId) != NULL;
    set_err(err, pErCode, ER_OK);
}

void EddWrapperXP_DoItemsExistEx(void *self, ProtoArg *request, ProtoArg *response, ErrStruct *err, int32_t *pErCode)
{
    ENGINE(self, err, pErCode);
    EddWrapperXProto__DoItemsExistExRequest *req = REQ(do_items_exist_ex_request, request);
    BAD_REQUEST(req, err, pErCode);
    EddWrapperXProto__DoItemsExistExResponse m = EDD_WRAPPER_XPROTO__DO_ITEMS_EXIST_EX_RESPONSE__INIT;
    m.n_existlistsafearray = req->n_idlistsafearray;
    m.existlistsafearray = calloc(req->n_idlistsafearray + 1, sizeof(uint32_t));
    for (size_t i = 0; i < req->n_idlistsafearray; i++) m.existlistsafearray[i] = desc_by_id(e->desc, req->idlistsafearray[i]) != NULL;
    pack_to(response, &m.base);
    free(m.existlistsafearray);
    set_err(err, pErCode, ER_OK);
    FREE(do_items_exist_ex_request, req);
}

void EddWrapperXP_GetItemByIdEx(void *self, ProtoArg *request, ProtoArg *response, ErrStruct *err, int32_t *pErCode)
{
    ENGINE(self, err, pErCode);
    EddWrapperXProto__GetItemByItemIdExRequest *req = REQ(get_item_by_item_id_ex_request, request);
    BAD_REQUEST(req, err, pErCode);
    Item *it = desc_by_id(e->desc, req->itemid);
    if (it) {
        Arena a = {0};
        EddWrapperXProto__GetItemByItemIdExResponse m = EDD_WRAPPER_XPROTO__GET_ITEM_BY_ITEM_ID_EX_RESPONSE__INIT;
        m.wrapperreference = NEW(&a, WrapperReference, wrapper_reference);
        m.wrapperreference->_referencemember = item_ref(&a, it);
        pack_to(response, &m.base);
        afree(&a);
    }
    set_err(err, pErCode, it ? ER_OK : ER_ITEM_NOT_FOUND);
    FREE(get_item_by_item_id_ex_request, req);
}

/* The range of a variable as numbers; a bound naming another variable is asked of the managed side. */
static int eval_bound(Engine *e, const Bound *b, const WsInfo *ws, double *out)
{
    if (!b->isRef) { *out = b->value; return 0; }
    EddWrapperXProto__WrapperValueArgument *v = NULL;
    int rc = engine_param_value(e, b->ref, ws, &v);
    if (rc == 0) { rc = variant_to_double(v->_value, out) ? ER_GENERIC : 0; P(wrapper_value_argument__free_unpacked)(v, NULL); }
    return rc;
}

/* A bound a numeric variable has without MIN/MAX: that of its type and size (1 when it has one). */
static int type_bound(const Item *var, int upper, double *v)
{
    double span = var->size >= 8 ? 18446744073709549568.0 : (double)(UINT64_C(1) << (var->size * 8));   /* 2^bits, below 2^64 */
    switch (var->ptype) {
    case 2: *v = upper ? span / 2 - 1 : -span / 2; return 1;    /* integer */
    case 3: *v = upper ? span - 1 : 0; return 1;                /* unsigned */
    case 4: *v = upper ? FLT_MAX : -FLT_MAX; return 1;          /* float */
    case 5: *v = upper ? DBL_MAX : -DBL_MAX; return 1;          /* double */
    }
    return 0;
}

static RefMember *minmax_ref(Arena *a, Engine *e, const Item *var, const WsInfo *ws)
{
    RefMember *r = ref_new(a, IT_MINMAX, 2, 2);
    ref_key(a, r, var->id, IT_VARIABLE);
    ref_key(a, r, 0, IT_MINMAX);
    double v;
    int ok = var->hasMin ? eval_bound(e, &var->min, ws, &v) == 0 : type_bound(var, 0, &v);
    ref_feature_add(a, r, F_MIN, ok ? v_dbl(a, v) : v_none(a), ok);
    ok = var->hasMax ? eval_bound(e, &var->max, ws, &v) == 0 : type_bound(var, 1, &v);
    ref_feature_add(a, r, F_MAX, ok ? v_dbl(a, v) : v_none(a), ok);
    return r;
}

static void add_enumerations(Arena *a, RefList *l, const Item *var, const char *lang)
{
    for (int i = 0; i < var->nvalues; i++) {
        RefMember *r = ref_new(a, IT_ENUMERATION, 2, 3);
        ref_key(a, r, var->id, IT_VARIABLE);
        ref_key(a, r, var->values[i].value, IT_ENUMERATION);
        ref_feature_add(a, r, F_VALUE, v_u32(a, var->values[i].value), 1);
        ref_feature_add(a, r, F_DESCRIPTION, v_str(a, translate(var->values[i].text, lang)), 1);
        if (var->values[i].help) ref_feature_add(a, r, F_HELP, v_str(a, translate(var->values[i].help, lang)), 1);
        list_add(l, r);
    }
}

enum { A_SYMBOL = 1, A_LABEL = 2, A_HELP = 3, A_VALIDITY = 4, A_STYLE = 5, A_CLASS = 6, A_DEFAULT = 7, A_TYPE = 8,
       A_SCALING_FACTOR = 9, A_SIZE = 10, A_TIME_SCALE = 19, A_HANDLING = 16, A_UNITS = 18, A_DISPLAY_FORMAT = 21, A_EDIT_FORMAT = 22,
       A_DEFINITION = 23, A_KEYWORDS = 200, A_MENU_ITEMS = 201, A_MEMBERS = 202, A_ENUMERATIONS = 204, A_MIN_MAX = 205,
       A_DOMINANT = 253, A_DEPENDENT = 254, A_VISIBILITY = 255, A_GUID = 257 };

void EddWrapperXP_GetChildrenEx(void *self, ProtoArg *request, ProtoArg *response, ErrStruct *err, int32_t *pErCode)
{
    ENGINE(self, err, pErCode);
    EddWrapperXProto__GetChildrenExRequest *req = REQ(get_children_ex_request, request);
    BAD_REQUEST(req, err, pErCode);
    Item *it = req->item ? desc_by_id(e->desc, req->item->_itemid) : NULL;
    if (!it) { set_err(err, pErCode, ER_ITEM_NOT_FOUND); FREE(get_children_ex_request, req); return; }
    Arena a = {0};
    WsInfo ws = {req->blockinstance, req->callhandle, 0};
    int kind = req->attrenum;
    if ((int)req->item->_itemtype == IT_MINMAX) kind = A_MIN_MAX;
    else if ((int)req->item->_itemtype == IT_ENUMERATION) kind = A_ENUMERATIONS;
    else if (kind <= A_KEYWORDS)   /* no keyword named: the item's own list (a menu's or a unit relation's: its keywords); other keywords the description holds nothing for give none */
        kind = it->itemType == IT_MENU || it->itemType == IT_UNIT ? A_KEYWORDS : it->itemType == IT_BLOCK ? A_MEMBERS
             : it->nvalues ? A_ENUMERATIONS : (it->hasMin || it->hasMax) ? A_MIN_MAX : 0;
    RefList *l = list_new(&a, it->nentries + it->nparams + it->nvalues + it->ndeps + 1);
    if (kind == A_KEYWORDS) {
        /* a menu's keyword child ITEMS (keyword element 0); its children, asked for with the menu-items keyword, are the menu's items.
           A unit relation's keyword children are its dominant (the unit variable) and dependent parameters. */
        int kw[] = {IT_ITEMS, IT_DOMINANT, IT_DEPENDENT}, unit = it->itemType == IT_UNIT;
        for (int k = unit; k <= 2 * unit; k++) {
            RefMember *r = ref_new(&a, kw[k], 1, 0);
            ref_key(&a, r, 0, kw[k]);
            list_add(l, r);
        }
    } else if (kind == A_DOMINANT && it->unitVar) {
        list_add(l, item_ref(&a, it->unitVar));
    } else if (kind == A_DEPENDENT) {
        for (int i = 0; i < it->ndeps; i++) list_add(l, item_ref(&a, it->deps[i]));
    } else if (kind == A_MENU_ITEMS) {
        for (int i = 0; i < it->nentries; i++) {
            RefMember *r = item_ref(&a, it->entries[i].item);
            ref_feature_add(&a, r, F_MENU_QUAL, v_i32(&a, (int32_t)it->entries[i].qualifiers), 1);
            ref_feature_add(&a, r, F_INDEX, v_u32(&a, (uint32_t)i), 1);
            list_add(l, r);
        }
    } else if (kind == A_MEMBERS) {
        for (int i = 0; i < it->nparams; i++) {
            RefMember *r = item_ref(&a, it->params[i].var);
            ref_feature_add(&a, r, F_MEMBER_NAME, v_str(&a, strdup(it->params[i].member)), 1);
            ref_feature_add(&a, r, F_INDEX, v_u32(&a, it->params[i].offset), 1);
            list_add(l, r);
        }
    } else if (kind == A_ENUMERATIONS) {
        add_enumerations(&a, l, it, req->languagename);
    } else if (kind == A_MIN_MAX && (it->hasMin || it->hasMax || (it->itemType == IT_VARIABLE && type_bound(it, 0, &(double){0})))) {
        list_add(l, minmax_ref(&a, e, it, &ws));
    }
    respond_list(response, l);
    afree(&a);
    set_err(err, pErCode, ER_OK);
    FREE(get_children_ex_request, req);
}

/* One attribute of an item; returns 0 or the error that goes into the row. */
static int attribute(Arena *a, Engine *e, const Item *it, int attr, const char *lang, const WsInfo *ws, Variant **out)
{
    int isVar = it->itemType == IT_VARIABLE;
    switch (attr) {
    case A_SYMBOL: *out = v_str(a, strdup(it->symbol)); return 0;
    case A_LABEL: *out = v_str(a, translate(it->label ? it->label : it->symbol, lang)); return 0;
    case A_HELP: *out = v_str(a, translate(it->help ? it->help : "", lang)); return 0;
    case A_VALIDITY: case A_VISIBILITY: *out = v_bool(a, 1); return 0;
    case A_CLASS: if (!isVar) break; *out = v_new(a, EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_UINT64); (*out)->vt_uint64 = it->cls; return 0;
    case A_DEFAULT: if (!isVar) break; *out = it->dflt ? v_typed(a, it, it->dflt) : v_none(a); return 0;   /* none: no default */
    /* the item holding an enumerated variable's enumerations: the variable itself */
    case A_ENUMERATIONS: if (!isVar || !it->nvalues) break; *out = v_u32(a, it->id); return 0;
    /* enumerated attributes (type, handling, style) are the engine's int enums */
    case A_TYPE: if (!isVar) break; *out = v_i32(a, it->ptype); return 0;
    case A_SIZE: if (!isVar) break; *out = v_u32(a, (uint32_t)it->size); return 0;
    /* the description gives neither: the defaults, a factor of 1 and no time scale */
    case A_SCALING_FACTOR: if (!isVar) break; *out = v_dbl(a, 1.0); return 0;
    case A_TIME_SCALE: if (!isVar) break; *out = v_i32(a, 0); return 0;
    case A_HANDLING: if (!isVar) break; *out = v_i32(a, (int32_t)it->handling); return 0;
    case A_STYLE: if (it->itemType != IT_MENU) break; *out = v_i32(a, it->style); return 0;
    case A_UNITS: if (!it->unit) break; *out = v_str(a, translate(it->unit, lang)); return 0;
    case A_DISPLAY_FORMAT: case A_EDIT_FORMAT: if (!it->format) break; *out = v_str(a, strdup(it->format)); return 0;
    case A_DEFINITION: if (!it->definition) break; *out = v_str(a, strdup(it->definition)); return 0;
    case A_GUID: if (!it->uuid) break; *out = v_str(a, strdup(it->uuid)); return 0;   /* a plugin's UUID */
    case A_MIN_MAX: {
        if (!it->hasMin || !it->hasMax) break;
        double lo, hi;
        int rc = eval_bound(e, &it->min, ws, &lo);
        if (!rc) rc = eval_bound(e, &it->max, ws, &hi);
        if (rc) return rc;
        /* one pair of VT_R8, little-endian */
        EddWrapperXProto__SafeArrayXP *sa = NEW(a, SafeArrayXP, safe_array_xp);
        sa->vartype = 5; sa->vartypesize = 8; sa->numberofelements = 2;
        sa->data.len = 16;
        sa->data.data = aalloc(a, 16);
        double pair[2] = {lo, hi};
        for (int k = 0; k < 2; k++) {
            uint64_t bits;
            memcpy(&bits, &pair[k], 8);
            for (int j = 0; j < 8; j++) sa->data.data[k * 8 + j] = (uint8_t)(bits >> (8 * j));
        }
        *out = v_new(a, EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_SAFE_ARRAY);
        (*out)->vt_safe_array = sa;
        return 0;
    }
    }
    return ER_INVALID_ATTRIBUTE_FOR_ITEM;
}

void EddWrapperXP_GetAttributesEx(void *self, ProtoArg *request, ProtoArg *response, int32_t *pErCode)
{
    ENGINE(self, NULL, pErCode);
    EddWrapperXProto__GetAttributesExRequest2 *req = REQ(get_attributes_ex_request2, request);
    BAD_REQUEST(req, NULL, pErCode);
    Item *it = req->item ? desc_by_id(e->desc, req->item->_itemid) : NULL;
    Arena a = {0};
    WsInfo ws = {0};
    if (req->wsinfo) { ws.BlockInstance = req->wsinfo->blockinstance; ws.callHandle = req->wsinfo->callhandle; ws.wsMaxAge = req->wsinfo->wsmaxage; }
    EddWrapperXProto__GetAttributesExResponse m = EDD_WRAPPER_XPROTO__GET_ATTRIBUTES_EX_RESPONSE__INIT;
    EddWrapperXProto__WrapperAttributeResponse *ar = m.attributetypes = NEW(&a, WrapperAttributeResponse, wrapper_attribute_response);
    ar->_requesterr = NEW(&a, EddWrapperErrorStruct, edd_wrapper_error_struct);
    if (!it) {
        ar->_requesterr->ertype = ERT_ENGINE;
        ar->_requesterr->ercode = ER_ITEM_NOT_FOUND;
    } else {
        ar->_listofattrrequestmembers = aalloc(&a, sizeof(void *) * (req->n_attributetypes + 1));
        for (size_t i = 0; i < req->n_attributetypes; i++) {
            EddWrapperXProto__AttributeRowMember *row = NEW(&a, AttributeRowMember, attribute_row_member);
            row->_attrenum = req->attributetypes[i];
            row->_attrerr = NEW(&a, EddWrapperErrorStruct, edd_wrapper_error_struct);
            row->_valuetype = EDD_WRAPPER_XPROTO__WRAPPER_ARGUMENT_TYPE_ENUMERATIONS__WrapperArgumentTypeVariant;
            Variant *v = NULL;
            int rc = attribute(&a, e, it, req->attributetypes[i], req->languagename, &ws, &v);
            row->_attrvalue = rc ? v_none(&a) : v;
            row->_attrerr->ercode = rc;
            row->_attrerr->ertype = rc == 0 ? ERT_NONE : rc == ER_INVALID_ATTRIBUTE_FOR_ITEM ? ERT_WRAPPER : ERT_ENGINE;
            ar->_listofattrrequestmembers[ar->n__listofattrrequestmembers++] = row;
        }
    }
    pack_to(response, &m.base);
    afree(&a);
    set_err(NULL, pErCode, it ? ER_OK : ER_ITEM_NOT_FOUND);
    FREE(get_attributes_ex_request2, req);
}

/* ---- sets ---- */
enum { S_PARAMETERS, S_CRITICAL, S_METHODS, S_BLOCKS, S_UNIT_RELATIONS, S_TEMPLATES, S_NONE };

/* All set requests carry blockInstance in field 1 (the method set's request is a superset). */
static void set_of(void *self, ProtoArg *request, ProtoArg *response, ErrStruct *err, int32_t *pErCode, int which)
{
    ENGINE(self, err, pErCode);
    EddWrapperXProto__GetMethodSetExRequest *req = REQ(get_method_set_ex_request, request);
    BAD_REQUEST(req, err, pErCode);
    BlockInstance *bi = block_instance(e, req->blockinstance);
    if (req->blockinstance && !bi && which != S_BLOCKS) { set_err(err, pErCode, ER_ITEM_NOT_FOUND); FREE(get_method_set_ex_request, req); return; }
    Arena a = {0};
    RefList *l = list_new(&a, e->desc->nitems);
    if (which == S_PARAMETERS && bi) {
        for (int i = 0; i < bi->block->nparams; i++) {
            RefMember *r = item_ref(&a, bi->block->params[i].var);
            ref_feature_add(&a, r, F_MEMBER_NAME, v_str(&a, strdup(bi->block->params[i].member)), 1);
            list_add(l, r);
        }
    } else {
        for (int i = 0; i < e->desc->nitems; i++) {
            Item *it = e->desc->items[i];
            int in = which == S_PARAMETERS ? it->itemType == IT_VARIABLE
                   : which == S_CRITICAL ? it->itemType == IT_VARIABLE && it->critical
                   : which == S_METHODS ? it->itemType == IT_METHOD
                   : which == S_BLOCKS ? it->itemType == IT_BLOCK
                   : which == S_UNIT_RELATIONS ? it->itemType == IT_UNIT
                   : which == S_TEMPLATES ? it->itemType == IT_TEMPLATE : 0;
            if (in) list_add(l, item_ref(&a, it));
        }
    }
    respond_list(response, l);
    afree(&a);
    set_err(err, pErCode, ER_OK);
    FREE(get_method_set_ex_request, req);
}

#define SET_EXPORT(name, which) \
    void EddWrapperXP_##name(void *self, ProtoArg *request, ProtoArg *response, ErrStruct *err, int32_t *pErCode) \
    { set_of(self, request, response, err, pErCode, which); }
SET_EXPORT(GetParameterSetEx, S_PARAMETERS)
SET_EXPORT(GetCriticalParameterSetEx, S_CRITICAL)
SET_EXPORT(GetMethodSetEx, S_METHODS)
SET_EXPORT(GetBlockSetEx, S_BLOCKS)
SET_EXPORT(GetUnitRelationSetEx, S_UNIT_RELATIONS)
SET_EXPORT(GetTemplateSetEx, S_TEMPLATES)
/* The description holds no write-as-one groups, reference arrays, collections, files,
   lists, refresh relations or parameter lists: those sets are empty. */
SET_EXPORT(GetWriteAsOneSetEx, S_NONE)
SET_EXPORT(GetReferenceArraySetEx, S_NONE)
SET_EXPORT(GetCollectionSetEx, S_NONE)
SET_EXPORT(GetFileSetEx, S_NONE)
SET_EXPORT(GetListSetEx, S_NONE)
SET_EXPORT(GetRefreshRelationSetEx, S_NONE)
SET_EXPORT(GetParameterListSetEx, S_NONE)

/* ---- relations ---- */
static int depends_on(const Item *it, const Item *other)
{
    if ((it->min.isRef && it->min.ref == other) || (it->max.isRef && it->max.ref == other)) return 1;
    return 0;
}

static const Item *unit_relation_of(const Desc *d, const Item *var)
{
    for (int i = 0; i < d->nitems; i++)
        for (int j = 0; d->items[i]->itemType == IT_UNIT && j < d->items[i]->ndeps; j++)
            if (d->items[i]->deps[j] == var) return d->items[i];
    return NULL;
}

/* watch: the variables an item's attributes depend on; update: those depending on it. */
static void relation_ids(void *self, ProtoArg *request, ProtoArg *response, ErrStruct *err, int32_t *pErCode, int watch)
{
    ENGINE(self, err, pErCode);
    EddWrapperXProto__GetUpdateParameterIdsExRequest *req = REQ(get_update_parameter_ids_ex_request, request);
    BAD_REQUEST(req, err, pErCode);
    Item *it = ref_item(e, req->watchreference);
    if (!it) { set_err(err, pErCode, ER_ITEM_NOT_FOUND); FREE(get_update_parameter_ids_ex_request, req); return; }
    Arena a = {0};
    RefList *l = list_new(&a, e->desc->nitems);
    const Desc *d = e->desc;
    for (int i = 0; i < d->nitems; i++) {
        Item *o = d->items[i];
        if (o->itemType != IT_VARIABLE) continue;
        const Item *rel = unit_relation_of(d, watch ? it : o);
        int in = watch ? depends_on(it, o) || (rel && rel->unitVar == o) : depends_on(o, it) || (rel && rel->unitVar == it);
        if (in) list_add(l, item_ref(&a, o));
    }
    respond_list(response, l);
    afree(&a);
    set_err(err, pErCode, ER_OK);
    FREE(get_update_parameter_ids_ex_request, req);
}

/* Both requests: a reference in field 1, blockInstance 2, callHandle 3, languageName 4. */
void EddWrapperXP_GetRelationWatchParameterIdsEx(void *self, ProtoArg *request, ProtoArg *response, ErrStruct *err, int32_t *pErCode)
{ relation_ids(self, request, response, err, pErCode, 1); }
void EddWrapperXP_GetUpdateParameterIdsEx(void *self, ProtoArg *request, ProtoArg *response, ErrStruct *err, int32_t *pErCode)
{ relation_ids(self, request, response, err, pErCode, 0); }

void EddWrapperXP_GetUnitsIdEx(void *self, ProtoArg *request, ProtoArg *response, ErrStruct *err, int32_t *pErCode)
{
    ENGINE(self, err, pErCode);
    EddWrapperXProto__GetUnitsIdExRequest *req = REQ(get_units_id_ex_request, request);
    BAD_REQUEST(req, err, pErCode);
    Item *it = ref_item(e, req->itemreference);
    const Item *rel = it ? unit_relation_of(e->desc, it) : NULL;
    if (rel) {
        Arena a = {0};
        EddWrapperXProto__GetUnitsIdExResponse m = EDD_WRAPPER_XPROTO__GET_UNITS_ID_EX_RESPONSE__INIT;
        m.wrapperunitreference = NEW(&a, WrapperReference, wrapper_reference);
        m.wrapperunitreference->_referencemember = item_ref(&a, rel->unitVar);
        pack_to(response, &m.base);
        afree(&a);
    }
    set_err(err, pErCode, !it ? ER_ITEM_NOT_FOUND : rel ? ER_OK : ER_NO_UNIT_RELATION);
    FREE(get_units_id_ex_request, req);
}

/* ---- parameters ---- */
void EddWrapperXP_GetParamTypeAndSizeEx(void *self, ProtoArg *request, ProtoArg *response, ErrStruct *err, int32_t *pErCode)
{
    ENGINE(self, err, pErCode);
    EddWrapperXProto__GetParamTypeAndSizeExRequest *req = REQ(get_param_type_and_size_ex_request, request);
    BAD_REQUEST(req, err, pErCode);
    Item *it = ref_item(e, req->watchreference);
    if (it && it->itemType == IT_VARIABLE) {
        EddWrapperXProto__GetParamTypeAndSizeExResponse m = EDD_WRAPPER_XPROTO__GET_PARAM_TYPE_AND_SIZE_EX_RESPONSE__INIT;
        m.type = it->ptype;
        m.size = (uint32_t)it->size;
        pack_to(response, &m.base);
        set_err(err, pErCode, ER_OK);
    } else {
        set_err(err, pErCode, ER_ITEM_NOT_FOUND);
    }
    FREE(get_param_type_and_size_ex_request, req);
}

static BlockParam *block_param(Engine *e, int instance, uint32_t itemId)
{
    BlockInstance *bi = block_instance(e, instance);
    for (int i = 0; bi && i < bi->block->nparams; i++)
        if (bi->block->params[i].var->id == itemId) return &bi->block->params[i];
    return NULL;
}

void EddWrapperXP_GetParamOffsetEx(void *self, int32_t blockInstance, uint32_t itemId, WsInfo *ws, const void *languageName,
                                   uint16_t *offset, ErrStruct *err, int32_t *pErCode)
{
    (void)ws; (void)languageName;
    ENGINE(self, err, pErCode);
    BlockParam *bp = block_param(e, blockInstance, itemId);
    *offset = bp ? bp->offset : 0;
    set_err(err, pErCode, bp ? ER_OK : ER_ITEM_NOT_FOUND);
}

void EddWrapperXP_GetParameterMemberNameByParamIdEx(void *self, ProtoArg *request, ProtoArg *response, ErrStruct *err, int32_t *pErCode)
{
    ENGINE(self, err, pErCode);
    EddWrapperXProto__GetParameterMemberNameByParamIdExRequest *req = REQ(get_parameter_member_name_by_param_id_ex_request, request);
    BAD_REQUEST(req, err, pErCode);
    BlockParam *bp = block_param(e, req->blockinstance, req->paramid);
    /* a variable outside any block (block instance 0) is its own member: its symbol */
    Item *var = !bp && !req->blockinstance ? desc_by_id(e->desc, req->paramid) : NULL;
    if (var && var->itemType != IT_VARIABLE) var = NULL;
    if (bp || var) {
        EddWrapperXProto__GetParameterMemberNameByParamIdExResponse m = EDD_WRAPPER_XPROTO__GET_PARAMETER_MEMBER_NAME_BY_PARAM_ID_EX_RESPONSE__INIT;
        m.membername = bp ? bp->member : var->symbol;
        pack_to(response, &m.base);
    }
    set_err(err, pErCode, bp || var ? ER_OK : ER_ITEM_NOT_FOUND);
    FREE(get_parameter_member_name_by_param_id_ex_request, req);
}

/* ---- commands ---- */
static Item *command_by_number(const Desc *d, uint32_t number)
{
    for (int i = 0; i < d->nitems; i++)
        if (d->items[i]->itemType == IT_COMMAND && d->items[i]->number == number) return d->items[i];
    return NULL;
}

void EddWrapperXP_GetCommandItemIdByNumberEx(void *self, ProtoArg *request, ProtoArg *response, ErrStruct *err, int32_t *pErCode)
{
    ENGINE(self, err, pErCode);
    EddWrapperXProto__GetCommandItemIdByNumberExRequest *req = REQ(get_command_item_id_by_number_ex_request, request);
    BAD_REQUEST(req, err, pErCode);
    Item *c = command_by_number(e->desc, req->commandnumber);
    EddWrapperXProto__GetCommandItemIdByNumberExResponse m = EDD_WRAPPER_XPROTO__GET_COMMAND_ITEM_ID_BY_NUMBER_EX_RESPONSE__INIT;
    m.commanditemid = c ? c->id : 0;
    pack_to(response, &m.base);
    set_err(err, pErCode, c ? ER_OK : ER_ITEM_NOT_FOUND);
    FREE(get_command_item_id_by_number_ex_request, req);
}

/* The commands that read (reply) or write (request) a variable, fewest other data items first;
   command_id is the command's item id, transaction 0. */
void EddWrapperXP_GetCommandListEx(void *self, ProtoArg *request, ProtoArg *response, ErrStruct *err, int32_t *pErCode)
{
    ENGINE(self, err, pErCode);
    EddWrapperXProto__GetCommandListExRequest *req = REQ(get_command_list_ex_request, request);
    BAD_REQUEST(req, err, pErCode);
    Item *var = ref_item(e, req->parameterrefid);
    if (!var || var->itemType != IT_VARIABLE) { set_err(err, pErCode, ER_ITEM_NOT_FOUND); FREE(get_command_list_ex_request, req); return; }
    int write = req->wrappercommandtype == EDD_WRAPPER_XPROTO__WRAPPER_COMMAND_TYPE__FDI_WRITE_COMMAND;
    Arena a = {0};
    EddWrapperXProto__WrapperCommandList *cl = NEW(&a, WrapperCommandList, wrapper_command_list);
    cl->_commandlist = aalloc(&a, sizeof(void *) * (e->desc->nitems + 1));
    for (int i = 0; i < e->desc->nitems; i++) {
        Item *c = e->desc->items[i];
        if (c->itemType != IT_COMMAND || c->operation != (write ? 2 : 1)) continue;
        DataItem *items = write ? c->req : c->rep;
        int n = write ? c->nreq : c->nrep, found = 0, weight = 0;
        for (int j = 0; j < n; j++) {
            if (items[j].var == var) found = 1;
            if (!items[j].isConst && !(items[j].flags & 0x1)) weight++;
        }
        if (!found) continue;
        EddWrapperXProto__WrapperCommandListElement *el = NEW(&a, WrapperCommandListElement, wrapper_command_list_element);
        el->commandelement = NEW(&a, COMMANDELEM, command__elem);
        el->commandelement->command_id = c->id;
        el->commandelement->transaction = 0;
        el->commandelement->weight = (uint32_t)weight;
        size_t k = cl->n__commandlist++;
        while (k > 0 && cl->_commandlist[k - 1]->commandelement->weight > (uint32_t)weight) { cl->_commandlist[k] = cl->_commandlist[k - 1]; k--; }
        cl->_commandlist[k] = el;
    }
    EddWrapperXProto__GetCommandListExResponse m = EDD_WRAPPER_XPROTO__GET_COMMAND_LIST_EX_RESPONSE__INIT;
    m.commandlist = cl;
    pack_to(response, &m.base);
    afree(&a);
    set_err(err, pErCode, ER_OK);
    FREE(get_command_list_ex_request, req);
}

static RefList *data_item_list(Arena *a, const DataItem *items, int n)
{
    RefList *l = list_new(a, n);
    for (int i = 0; i < n; i++) {
        RefMember *r;
        if (items[i].isConst) {
            r = ref_new(a, IT_CONST, 0, 1);
            ref_feature_add(a, r, F_VALUE, v_u32(a, items[i].constant), 1);
        } else {
            r = ref_new(a, IT_VARIABLE, 1, 2);
            ref_key(a, r, items[i].var->id, IT_VARIABLE);
            /* a masked item takes as many bits of the reply as its mask has (width present, 0x8000) */
            ref_feature_add(a, r, F_FLAG, v_u32(a, items[i].flags | (items[i].mask ? 0x8000u : 0)), 1);
            if (items[i].mask) ref_feature_add(a, r, F_MASK, v_u32(a, items[i].mask), 1);
            if (items[i].mask) ref_feature_add(a, r, F_WIDTH, v_u32(a, (uint32_t)__builtin_popcount(items[i].mask)), 1);
        }
        list_add(l, r);
    }
    return l;
}

static Item *command_of(Engine *e, const EddWrapperXProto__ItemSpec *spec, uint32_t transaction)
{
    Item *c = spec ? desc_by_id(e->desc, spec->_itemid) : NULL;
    return c && c->itemType == IT_COMMAND && transaction == 0 ? c : NULL;
}

void EddWrapperXP_GetCommandTransactionEx(void *self, ProtoArg *request, ProtoArg *response, ErrStruct *err, int32_t *pErCode)
{
    ENGINE(self, err, pErCode);
    EddWrapperXProto__GetCommandTransactionExRequest *req = REQ(get_command_transaction_ex_request, request);
    BAD_REQUEST(req, err, pErCode);
    Item *c = command_of(e, req->item, req->transactionnumber);
    if (c) {
        Arena a = {0};
        EddWrapperXProto__GetCommandTransactionExResponse m = EDD_WRAPPER_XPROTO__GET_COMMAND_TRANSACTION_EX_RESPONSE__INIT;
        EddWrapperXProto__WrapperCommandTransaction *t = m.wrappercommandtransaction = NEW(&a, WrapperCommandTransaction, wrapper_command_transaction);
        if (e->desc->protocol == EDD_WRAPPER_XPROTO__COMM_PROTOCOL__GPE) {
            t->commandtype = EDD_WRAPPER_XPROTO__WRAPPER_COMMAND_TRANSACTION_TYPE__GPE_COMMAND;
            if (c->header) t->commandheader = c->header;
        } else
            t->commandtype = EDD_WRAPPER_XPROTO__WRAPPER_COMMAND_TRANSACTION_TYPE__HART_COMMAND;
        t->commandidentifier = c->number;
        t->commandoperation = c->operation;
        t->requestdatareferences = data_item_list(&a, c->req, c->nreq);
        t->replydatareferences = data_item_list(&a, c->rep, c->nrep);
        pack_to(response, &m.base);
        afree(&a);
    }
    set_err(err, pErCode, c ? ER_OK : ER_ITEM_NOT_FOUND);
    FREE(get_command_transaction_ex_request, req);
}

void EddWrapperXP_GetCmdTransactionResponseCodeDefinitionEx(void *self, ProtoArg *request, ProtoArg *response, ErrStruct *err, int32_t *pErCode)
{
    ENGINE(self, err, pErCode);
    EddWrapperXProto__GetCmdTransactionResponseCodeDefinitionExRequest *req = REQ(get_cmd_transaction_response_code_definition_ex_request, request);
    BAD_REQUEST(req, err, pErCode);
    Item *c = command_of(e, req->item, req->transactionnumber);
    RespCode *rc = NULL;
    for (int i = 0; c && i < c->ncodes; i++) if (c->codes[i].code == req->code) rc = &c->codes[i];
    if (rc) {
        EddWrapperXProto__GetCmdTransactionResponseCodeDefinitionExResponse m = EDD_WRAPPER_XPROTO__GET_CMD_TRANSACTION_RESPONSE_CODE_DEFINITION_EX_RESPONSE__INIT;
        EddWrapperXProto__WrapperResponseCode code = EDD_WRAPPER_XPROTO__WRAPPER_RESPONSE_CODE__INIT;
        code.value = rc->code;
        code.type = rc->type;
        m.responsecode = &code;
        m.desc = translate(rc->text, "en");   /* the request names no language */
        m.help = "";
        pack_to(response, &m.base);
        free(m.desc);
    }
    set_err(err, pErCode, !c ? ER_ITEM_NOT_FOUND : rc ? ER_OK : ER_RESPONSE_CODE_NOT_DEFINED);
    FREE(get_cmd_transaction_response_code_definition_ex_request, req);
}

/* ---- FF blocks ---- */
/* Each block is matched to a block of the description by DD item id, else profile, else block
   type; an unmatched block gets instance 0. */
void EddWrapperXP_AddFFBlocksEx(void *self, ProtoArg *request, ProtoArg *response, ErrStruct *err, int32_t *pErCode)
{
    ENGINE(self, err, pErCode);
    EddWrapperXProto__AddFFBlocksExRequest *req = REQ(add_ffblocks_ex_request, request);
    BAD_REQUEST(req, err, pErCode);
    size_t n = req->blocklist ? req->blocklist->n_listofchildren : 0;
    EddWrapperXProto__AddFFBlocksExResponse m = EDD_WRAPPER_XPROTO__ADD_FFBLOCKS_EX_RESPONSE__INIT;
    m.instancearray = calloc(n + 1, sizeof(uint32_t));
    m.n_instancearray = n;
    pthread_mutex_lock(&e->lock);
    for (size_t i = 0; i < n; i++) {
        EddWrapperXProto__BlockReference *br = req->blocklist->listofchildren[i];
        EddWrapperXProto__CharacteristicsRecord *cr = br->charrecord;
        Item *match = NULL;
        for (int pass = 0; pass < 3 && !match; pass++)
            for (int j = 0; j < e->desc->nitems && !match; j++) {
                Item *b = e->desc->items[j];
                if (b->itemType != IT_BLOCK) continue;
                if ((pass == 0 && cr && cr->dditemid && cr->dditemid == b->id) ||
                    (pass == 1 && cr && cr->profile && cr->profile == b->profile) ||
                    (pass == 2 && (int)br->blocktype == b->blockType))
                    match = b;
            }
        if (!match) continue;
        e->blocks = realloc(e->blocks, sizeof *e->blocks * (e->nblocks + 1));
        BlockInstance *bi = &e->blocks[e->nblocks];
        bi->instance = e->nblocks + 1;
        e->nblocks++;
        bi->block = match;
        bi->blockIndex = br->blockindex;
        bi->tag = strdup(cr && cr->tag ? cr->tag : "");
        m.instancearray[i] = (uint32_t)bi->instance;
        engine_log(e, LOG_INFO, "block %u (%s) added as instance %d of %s", br->blockindex, bi->tag, bi->instance, match->symbol);
    }
    pthread_mutex_unlock(&e->lock);
    pack_to(response, &m.base);
    free(m.instancearray);
    set_err(err, pErCode, ER_OK);
    FREE(add_ffblocks_ex_request, req);
}

void EddWrapperXP_GetFFTopLevelMenus(void *self, ProtoArg *request, ProtoArg *response, ErrStruct *err, int32_t *pErCode)
{
    ENGINE(self, err, pErCode);
    EddWrapperXProto__GetFFTopLevelMenusExRequest *req = REQ(get_fftop_level_menus_ex_request, request);
    BAD_REQUEST(req, err, pErCode);
    BlockInstance *bi = block_instance(e, req->blockinstance);
    if (bi) {
        Arena a = {0};
        RefList *l = list_new(&a, e->desc->nitems);
        for (int i = 0; i < e->desc->nitems; i++)
            if (e->desc->items[i]->itemType == IT_MENU && e->desc->items[i]->block == bi->block) list_add(l, item_ref(&a, e->desc->items[i]));
        respond_list(response, l);
        afree(&a);
    }
    set_err(err, pErCode, bi ? ER_OK : ER_ITEM_NOT_FOUND);
    FREE(get_fftop_level_menus_ex_request, req);
}

/* The description has no characteristics records: the lookup finds none. */
void EddWrapperXP_GetCharacteristicsItemIdByBlockEx(void *self, ProtoArg *request, ProtoArg *response, ErrStruct *err, int32_t *pErCode)
{
    (void)response;
    ENGINE(self, err, pErCode);
    (void)e;
    EddWrapperXProto__GetCharacteristicsItemIdByBlockExRequest *req = REQ(get_characteristics_item_id_by_block_ex_request, request);
    BAD_REQUEST(req, err, pErCode);
    set_err(err, pErCode, ER_ITEM_NOT_FOUND);
    FREE(get_characteristics_item_id_by_block_ex_request, req);
}

/* ---- items of kinds the description does not hold (images, grids, templates, axes, lists,
   variable lists): the item named in the request is looked up and is never of that kind ---- */
#define NOT_OF_KIND(name, Type, fn, idexpr) \
    void EddWrapperXP_##name(void *self, ProtoArg *request, ProtoArg *response, ErrStruct *err, int32_t *pErCode) \
    { \
        (void)response; \
        ENGINE(self, err, pErCode); \
        EddWrapperXProto__##Type *req = REQ(fn, request); \
        BAD_REQUEST(req, err, pErCode); \
        (void)desc_by_id(e->desc, idexpr); \
        set_err(err, pErCode, ER_ITEM_NOT_FOUND); \
        FREE(fn, req); \
    }
NOT_OF_KIND(GetImageDataEx, GetImageDataExRequest, get_image_data_ex_request, req->item ? req->item->_itemid : 0)
NOT_OF_KIND(GetGridVectorsEx, GetGridVectorsExRequest, get_grid_vectors_ex_request, req->itemspec ? req->itemspec->_itemid : 0)
NOT_OF_KIND(GetAxisMinMaxEx, GetAxisMinMaxExRequest, get_axis_min_max_ex_request, req->itemid)
NOT_OF_KIND(GetListCountEx, GetListCountExRequest, get_list_count_ex_request, req->itemid)
NOT_OF_KIND(GetVariableListById, GetVariableListByIdExRequest, get_variable_list_by_id_ex_request, req->variablelistid)

/* ---- header, strings ---- */
void EddWrapperXP_GetHeaderInformationEx(void *self, ProtoArg *request, ProtoArg *response, ErrStruct *err, int32_t *pErCode)
{
    (void)request;
    ENGINE(self, err, pErCode);
    const Desc *d = e->desc;
    EddWrapperXProto__WrapperHeaderInfo h = EDD_WRAPPER_XPROTO__WRAPPER_HEADER_INFO__INIT;
    h.mfrid = d->mfr; h.devicetype = d->devType; h.devicerev = d->devRev; h.ddrev = d->ddRev;
    h.majorrev = d->major; h.minorrev = d->minor; h.toolrelease = d->release;
    h.eddprofile = d->protocol == 1 ? EDD_WRAPPER_XPROTO__WRAPPER_EDD_PROFILE__ProfileHart
                 : d->protocol == EDD_WRAPPER_XPROTO__COMM_PROTOCOL__GPE ? EDD_WRAPPER_XPROTO__WRAPPER_EDD_PROFILE__ProfileGenericProtocolExtension
                 : EDD_WRAPPER_XPROTO__WRAPPER_EDD_PROFILE__ProfileFoundationFieldbus;
    EddWrapperXProto__GetHeaderInformationExResponse m = EDD_WRAPPER_XPROTO__GET_HEADER_INFORMATION_EX_RESPONSE__INIT;
    m._wrapperheaderinfo = &h;
    pack_to(response, &m.base);
    set_err(err, pErCode, ER_OK);
}

void EddWrapperXP_GetStringTranslationEx(void *self, ProtoArg *request, ProtoArg *response, ErrStruct *err, int32_t *pErCode)
{
    (void)self;
    EddWrapperXProto__GetStringTranslationExRequest *req = REQ(get_string_translation_ex_request, request);
    BAD_REQUEST(req, err, pErCode);
    EddWrapperXProto__GetStringTranslationExResponse m = EDD_WRAPPER_XPROTO__GET_STRING_TRANSLATION_EX_RESPONSE__INIT;
    m.outbuf = translate(req->input, req->languagename);
    pack_to(response, &m.base);
    free(m.outbuf);
    set_err(err, pErCode, ER_OK);
    FREE(get_string_translation_ex_request, req);
}

/* ---- methods ---- */
static void copy_packed(const ProtobufCMessage *m, uint8_t **out, size_t *len)
{
    *out = NULL; *len = 0;
    if (!m) return;
    *len = protobuf_c_message_get_packed_size(m);
    *out = malloc(*len ? *len : 1);
    protobuf_c_message_pack(m, *out);
}

static void begin(void *self, const char *definition, const char *lang, int32_t blockInstance, uint32_t callHandle,
                  const ProtobufCMessage *state, const ProtobufCMessage *value, MethodDoneCb done,
                  AsyncResultInterop *result, int32_t *pErCode)
{
    uint8_t *s, *v;
    size_t sl, vl;
    copy_packed(state, &s, &sl);
    copy_packed(value, &v, &vl);
    *pErCode = action_begin((Engine *)self, blockInstance, definition, lang, callHandle, s, sl, v, vl, done, result);
    free(s);
    free(v);
}

void EddWrapperXP_BeginInvokeActionEx(void *self, ProtoArg *request, MethodDoneCb done, AsyncResultInterop *result, int32_t *pErCode)
{
    ENGINE(self, NULL, pErCode);
    (void)e;
    EddWrapperXProto__BeginInvokeActionExRequest *req = REQ(begin_invoke_action_ex_request, request);
    BAD_REQUEST(req, NULL, pErCode);
    begin(self, req->definition, req->languagename, req->blockinstance, req->callhandle,
          req->asyncstate ? &req->asyncstate->base : NULL, NULL, done, result, pErCode);
    FREE(begin_invoke_action_ex_request, req);
}

void EddWrapperXP_BeginInvokeVariableActionEx(void *self, ProtoArg *request, MethodDoneCb done, AsyncResultInterop *result, int32_t *pErCode)
{
    ENGINE(self, NULL, pErCode);
    (void)e;
    EddWrapperXProto__BeginInvokeVariableActionExRequest *req = REQ(begin_invoke_variable_action_ex_request, request);
    BAD_REQUEST(req, NULL, pErCode);
    begin(self, req->definition, req->languagename, req->blockinstance, req->callhandle,
          req->asyncstate ? &req->asyncstate->base : NULL, req->pactionvalue ? &req->pactionvalue->base : NULL,
          done, result, pErCode);
    FREE(begin_invoke_variable_action_ex_request, req);
}

void EddWrapperXP_EndActionEx(void *self, ProtoArg *request, ProtoArg *response, AsyncResultInterop *result, int32_t *pErCode)
{
    (void)request;
    ENGINE(self, NULL, pErCode);
    Action *a = action_find(e, result ? result->self : NULL);
    if (!a) { set_err(NULL, pErCode, ER_INVALID_PARAMETER); return; }
    EddWrapperXProto__EndActionExResponse m = EDD_WRAPPER_XPROTO__END_ACTION_EX_RESPONSE__INIT;
    m.endmethodresult = action_end_result(a);
    pack_to(response, &m.base);
    set_err(NULL, pErCode, ER_OK);
}

void EddWrapperXP_CancelActionEx(void *self, ProtoArg *request, AsyncResultInterop *result, int32_t *pErCode)
{
    (void)request;
    ENGINE(self, NULL, pErCode);
    Action *a = action_find(e, result ? result->self : NULL);
    if (!a) { set_err(NULL, pErCode, ER_INVALID_PARAMETER); return; }
    action_cancel(a);
    set_err(NULL, pErCode, ER_OK);
}

/* The values a template of the description sets: each default's variable and its value in the
   variable's type, as a variable's default= is answered. */
void EddWrapperXP_GetTemplateDefaultValuesEx(void *self, ProtoArg *request, ProtoArg *response, ErrStruct *err, int32_t *pErCode)
{
    ENGINE(self, err, pErCode);
    EddWrapperXProto__GetTemplateDefaultValuesExRequest *req = REQ(get_template_default_values_ex_request, request);
    BAD_REQUEST(req, err, pErCode);
    Item *t = req->itemspec ? desc_by_id(e->desc, req->itemspec->_itemid) : NULL;
    if (!t || t->itemType != IT_TEMPLATE) { set_err(err, pErCode, ER_ITEM_NOT_FOUND); FREE(get_template_default_values_ex_request, req); return; }
    Arena a = {0};
    EddWrapperXProto__GetTemplateDefaultValuesExResponse m = EDD_WRAPPER_XPROTO__GET_TEMPLATE_DEFAULT_VALUES_EX_RESPONSE__INIT;
    EddWrapperXProto__WrapperDefaultValues *c = m.defaultvaluescontainer = NEW(&a, WrapperDefaultValues, wrapper_default_values);
    c->_defaultvalues = aalloc(&a, sizeof(void *) * (t->ndefaults + 1));
    for (int i = 0; i < t->ndefaults; i++) {
        EddWrapperXProto__WrapperDefaultValue *dv = NEW(&a, WrapperDefaultValue, wrapper_default_value);
        dv->referencemember = item_ref(&a, t->defaults[i].var);
        dv->_value = v_typed(&a, t->defaults[i].var, t->defaults[i].value);
        c->_defaultvalues[c->n__defaultvalues++] = dv;
    }
    pack_to(response, &m.base);
    afree(&a);
    set_err(err, pErCode, ER_OK);
    FREE(get_template_default_values_ex_request, req);
}
