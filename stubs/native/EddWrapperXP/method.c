/* Stand-in for the EDD engine (EddWrapperXP.CApi.Windows.dll): runs a method on a thread of its
   own. The method's definition is its step lines (see hart_device.desc):
     acknowledge <text>          builtin AcknowledgementRequest, waits for the host's answer
     input <variable> <text>     builtin ParameterInputRequest, waits for the host's answer
     send <command number>       builtin SendCommand (given the command's item id); an error response code of that command ends it
   Each builtin goes to the managed builtin callback with the method's callHandle; the completion
   callback gets the action's result table at the end (aborted when a builtin fails, the host
   aborts or the action is cancelled). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "edd.h"

enum { B_ACKNOWLEDGEMENT = 11, B_PARAMETER_INPUT = 13, B_SEND_COMMAND = 18 };   /* WrapperBuiltinEnumerations */
enum { ARG_NONE = 0, ARG_VARIANT = 1, ARG_REFERENCE = 2, ARG_CALLBACK = 3 };
enum { END_ABORTED = 0, END_SUCCESS = 1, END_RUNNING = 2 };

typedef struct { char *kind, *a, *b; Item *var; uint32_t number; } Step;   /* var: the variable, or the command sent */

struct Action {
    Engine *e;
    Action *next;
    AsyncResultInterop table;
    Step *steps; int nsteps;
    char *lang;
    int blockInstance;
    uint32_t callHandle;
    uint8_t *state, *value; size_t stateLen, valueLen;
    MethodDoneCb done;
    pthread_t thread;
    pthread_mutex_t m;
    pthread_cond_t cv;
    int started, answered, answer, cancelled, finished, result, ended;
};

/* ---- arguments of one builtin call; each value is a packed WrapperValueArgument ---- */
typedef struct { int type; uint8_t *bytes; size_t len; RefHolder ref; } Arg;
typedef struct { Arg args[4]; int n; Action *action; void **handed; int nhanded; } ArgList;

static void arg_variant(ArgList *l, EddWrapperXProto__VariantXP *v)
{
    EddWrapperXProto__WrapperValueArgument m = EDD_WRAPPER_XPROTO__WRAPPER_VALUE_ARGUMENT__INIT;
    m._argumenttypeenumeration = ARG_VARIANT;
    m._value = v;
    Arg *a = &l->args[l->n++];
    a->type = ARG_VARIANT;
    a->len = protobuf_c_message_get_packed_size(&m.base);
    a->bytes = malloc(a->len ? a->len : 1);
    protobuf_c_message_pack(&m.base, a->bytes);
}

static void arg_plain(ArgList *l, int type, const Item *var)
{
    EddWrapperXProto__WrapperValueArgument m = EDD_WRAPPER_XPROTO__WRAPPER_VALUE_ARGUMENT__INIT;
    m._argumenttypeenumeration = type;
    Arg *a = &l->args[l->n++];
    a->type = type;
    a->len = protobuf_c_message_get_packed_size(&m.base);
    a->bytes = malloc(a->len ? a->len : 1);
    protobuf_c_message_pack(&m.base, a->bytes);
    if (var) { a->ref.id = var->id; a->ref.type = var->itemType; }
}

static uint32_t list_count(void *self) { return (uint32_t)((ArgList *)self)->n; }

static void ack(void *self, int32_t state, ProtoArg *value)
{
    (void)value;
    Action *a = self;
    pthread_mutex_lock(&a->m);
    a->answered = 1;
    a->answer = state;
    pthread_cond_broadcast(&a->cv);
    pthread_mutex_unlock(&a->m);
}

static void list_get(void *self, uint32_t i, ProtoArg *value, RefInterop *ref, UiResponseInterop *cb)
{
    ArgList *l = self;
    memset(value, 0, sizeof *value);
    if (i >= (uint32_t)l->n) return;
    Arg *a = &l->args[i];
    /* the buffer stays with the list (freed after the call), so no deleter is given */
    value->pData = malloc(a->len ? a->len : 1);
    memcpy(value->pData, a->bytes, a->len);
    value->ulSize = a->len;
    l->handed = realloc(l->handed, sizeof *l->handed * (l->nhanded + 1));
    l->handed[l->nhanded++] = value->pData;
    if (a->type == ARG_REFERENCE && ref) ref_interop(ref, &a->ref);
    if (a->type == ARG_CALLBACK && cb) { cb->self = l->action; cb->BuiltinAcknowledgement = (void *)ack; }
}

static void list_set(void *self, uint32_t i, ProtoArg *value)
{
    ArgList *l = self;
    if (i >= (uint32_t)l->n || !value || !value->pData) return;
    Arg *a = &l->args[i];
    free(a->bytes);
    a->len = value->ulSize;
    a->bytes = malloc(a->len ? a->len : 1);
    memcpy(a->bytes, value->pData, a->len);
}

static void list_free(ArgList *l)
{
    for (int i = 0; i < l->n; i++) free(l->args[i].bytes);
    for (int i = 0; i < l->nhanded; i++) free(l->handed[i]);
    free(l->handed);
}

static int call_builtin(Action *a, int builtin, ArgList *l)
{
    ArgListInterop t = {l, (void *)list_count, (void *)list_get, (void *)list_set};
    pthread_mutex_lock(&a->m);
    a->answered = 0;
    pthread_mutex_unlock(&a->m);
    int rc = a->e->builtin ? a->e->builtin(a->callHandle, builtin, &t) : 1;
    engine_log(a->e, LOG_INFO, "builtin %d (call handle %u) returned %d", builtin, a->callHandle, rc);
    return rc;
}

/* Waits for the host's answer to a user-interface builtin; 1 when it said continue. */
static int wait_answer(Action *a)
{
    pthread_mutex_lock(&a->m);
    while (!a->answered && !a->cancelled) pthread_cond_wait(&a->cv, &a->m);
    int go = a->answered && !a->cancelled && a->answer == 0;
    pthread_mutex_unlock(&a->m);
    return go;
}

static EddWrapperXProto__VariantXP *variant(EddWrapperXProto__VariantXP *v, int kase)
{
    edd_wrapper_xproto__variant_xp__init(v);
    v->oneof_vt_case = kase;
    return v;
}

static int run_step(Action *a, Step *s)
{
    Engine *e = a->e;
    WsInfo ws = {a->blockInstance, a->callHandle, 0};
    ArgList l = {0};
    l.action = a;
    EddWrapperXProto__VariantXP v1, v2;
    int ok = 0;
    if (strcmp(s->kind, "acknowledge") == 0) {
        char *text = text_with_values(e, s->a, a->lang, &ws);
        variant(&v1, EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_STRING)->vt_string = text;
        arg_variant(&l, &v1);
        arg_plain(&l, ARG_CALLBACK, NULL);
        ok = call_builtin(a, B_ACKNOWLEDGEMENT, &l) == 0 && wait_answer(a);
        free(text);
    } else if (strcmp(s->kind, "input") == 0) {
        char *text = text_with_values(e, s->b, a->lang, &ws);
        variant(&v1, EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_STRING)->vt_string = text;
        arg_variant(&l, &v1);
        /* the block instance the variable's reference is resolved in (137's ParameterInputRequestBuiltin) */
        variant(&v2, EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_INT32)->vt_int32 = a->blockInstance;
        arg_variant(&l, &v2);
        arg_plain(&l, ARG_REFERENCE, s->var);
        arg_plain(&l, ARG_CALLBACK, NULL);
        ok = call_builtin(a, B_PARAMETER_INPUT, &l) == 0 && wait_answer(a);
        free(text);
    } else {   /* send */
        variant(&v1, EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_UINT32)->vt_uint32 = s->var->id;   /* the command's item id */
        arg_variant(&l, &v1);
        variant(&v2, EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_INT32)->vt_int32 = 0;
        arg_variant(&l, &v2);
        ok = call_builtin(a, B_SEND_COMMAND, &l) == 0;
        if (ok) {
            /* the status the host wrote back: the command's response code */
            EddWrapperXProto__WrapperValueArgument *st = edd_wrapper_xproto__wrapper_value_argument__unpack(NULL, l.args[1].len, l.args[1].bytes);
            double code = 0;
            if (st && variant_to_double(st->_value, &code) == 0)
                for (int i = 0; i < s->var->ncodes; i++)
                    if (s->var->codes[i].code == (uint32_t)code && s->var->codes[i].type >= 3) ok = 0;   /* an error type */
            if (st) edd_wrapper_xproto__wrapper_value_argument__free_unpacked(st, NULL);
            engine_log(e, LOG_INFO, "command %u sent, response code %g", s->number, code);
        }
    }
    list_free(&l);
    return ok;
}

static void *run(void *p)
{
    Action *a = p;
    int ok = 1;
    for (int i = 0; i < a->nsteps && ok; i++) {
        pthread_mutex_lock(&a->m);
        int cancelled = a->cancelled;
        pthread_mutex_unlock(&a->m);
        ok = !cancelled && run_step(a, &a->steps[i]);
    }
    pthread_mutex_lock(&a->m);
    a->result = ok && !a->cancelled ? END_SUCCESS : END_ABORTED;
    a->finished = 1;
    pthread_mutex_unlock(&a->m);
    engine_log(a->e, LOG_INFO, "method (call handle %u) ended: %s", a->callHandle, a->result == END_SUCCESS ? "success" : "aborted");
    if (a->done) {
        AsyncResultInterop t = a->table;
        a->done(&t);
    }
    return NULL;
}

/* ---- the result table handed to the managed side ---- */
static void put(ProtoArg *out, const ProtobufCMessage *m) { if (out) pack_to(out, m); }

static EddWrapperXProto__VariantXP *unpack_variant(const uint8_t *b, size_t len)
{
    return b ? edd_wrapper_xproto__variant_xp__unpack(NULL, len, b) : NULL;
}

static void ar_end_result(void *self, ProtoArg *out)
{
    Action *a = self;
    EddWrapperXProto__VariantXP v;
    pthread_mutex_lock(&a->m);
    variant(&v, EDD_WRAPPER_XPROTO__VARIANT_XP__ONEOF_VT_VT_INT32)->vt_int32 = a->finished ? a->result : END_RUNNING;
    pthread_mutex_unlock(&a->m);
    EddWrapperXProto__WrapperMethodAsyncResultGetEndResult m = EDD_WRAPPER_XPROTO__WRAPPER_METHOD_ASYNC_RESULT__GET_END_RESULT__INIT;
    m._endresult = &v;
    put(out, &m.base);
}

static void ar_async_state(void *self, ProtoArg *out)
{
    Action *a = self;
    EddWrapperXProto__WrapperMethodAsyncResultGetAsyncState m = EDD_WRAPPER_XPROTO__WRAPPER_METHOD_ASYNC_RESULT__GET_ASYNC_STATE__INIT;
    m._asyncstate = unpack_variant(a->state, a->stateLen);
    put(out, &m.base);
    if (m._asyncstate) edd_wrapper_xproto__variant_xp__free_unpacked(m._asyncstate, NULL);
}

static void ar_action_value(void *self, ProtoArg *out)
{
    Action *a = self;
    EddWrapperXProto__WrapperMethodAsyncResultGetActionValue m = EDD_WRAPPER_XPROTO__WRAPPER_METHOD_ASYNC_RESULT__GET_ACTION_VALUE__INIT;
    pthread_mutex_lock(&a->m);
    EddWrapperXProto__WrapperValueArgument *v = a->value ? edd_wrapper_xproto__wrapper_value_argument__unpack(NULL, a->valueLen, a->value) : NULL;
    pthread_mutex_unlock(&a->m);
    if (v) { m._actionvalue = v->_value; m._argumenttype = v->_argumenttypeenumeration; }
    put(out, &m.base);
    if (v) edd_wrapper_xproto__wrapper_value_argument__free_unpacked(v, NULL);
}

static void ar_set_action_value(void *self, ProtoArg *in)
{
    Action *a = self;
    if (!in || !in->pData) return;
    EddWrapperXProto__WrapperMethodAsyncResultSetActionValue *m = edd_wrapper_xproto__wrapper_method_async_result__set_action_value__unpack(NULL, in->ulSize, in->pData);
    if (!m) return;
    EddWrapperXProto__WrapperValueArgument v = EDD_WRAPPER_XPROTO__WRAPPER_VALUE_ARGUMENT__INIT;
    v._argumenttypeenumeration = m->_argumenttype;
    v._value = m->_actionvalue;
    pthread_mutex_lock(&a->m);
    free(a->value);
    a->valueLen = protobuf_c_message_get_packed_size(&v.base);
    a->value = malloc(a->valueLen ? a->valueLen : 1);
    protobuf_c_message_pack(&v.base, a->value);
    pthread_mutex_unlock(&a->m);
    edd_wrapper_xproto__wrapper_method_async_result__set_action_value__free_unpacked(m, NULL);
}

static int32_t ar_has_action_value(void *self)
{
    Action *a = self;
    pthread_mutex_lock(&a->m);
    int has = a->value != NULL;
    pthread_mutex_unlock(&a->m);
    return has;
}

/* ---- actions ---- */
static void free_action(Action *a)
{
    for (int i = 0; i < a->nsteps; i++) { free(a->steps[i].kind); free(a->steps[i].a); free(a->steps[i].b); }
    free(a->steps);
    free(a->lang);
    free(a->state);
    free(a->value);
    pthread_mutex_destroy(&a->m);
    pthread_cond_destroy(&a->cv);
    free(a);
}

/* Reads the definition's step lines; 0 when each names a known step and what it needs. */
static int parse_steps(Action *a, const Desc *d, const char *definition)
{
    char *copy = strdup(definition ? definition : ""), *save = NULL;
    int ok = 1;
    for (char *line = strtok_r(copy, "\n", &save); line && ok; line = strtok_r(NULL, "\n", &save)) {
        char *f[4] = {0};
        int n = split_fields(line, f, 4);
        if (n == 0) continue;
        for (int i = 0; i < n; i++) {    /* drop the quotes */
            char *q = f[i], *w = f[i];
            for (; *q; q++) if (*q != '"') *w++ = *q;
            *w = 0;
        }
        a->steps = realloc(a->steps, sizeof *a->steps * (a->nsteps + 1));
        Step *s = &a->steps[a->nsteps++];
        memset(s, 0, sizeof *s);
        s->kind = f[0]; s->a = f[1]; s->b = f[2];
        free(f[3]);
        if (strcmp(s->kind, "acknowledge") == 0) ok = n == 2;
        else if (strcmp(s->kind, "input") == 0) ok = n == 3 && (s->var = desc_by_symbol(d, s->a)) && s->var->itemType == IT_VARIABLE;
        else if (strcmp(s->kind, "send") == 0) {
            ok = n == 2;
            s->number = ok ? (uint32_t)strtoul(s->a, NULL, 0) : 0;
            s->var = NULL;
            for (int i = 0; ok && i < d->nitems && !s->var; i++)
                if (d->items[i]->itemType == IT_COMMAND && d->items[i]->number == s->number) s->var = d->items[i];
            ok = ok && s->var;
        } else ok = 0;
    }
    free(copy);
    return ok && a->nsteps > 0;
}

int action_begin(Engine *e, int blockInstance, const char *definition, const char *lang, uint32_t callHandle,
                 const uint8_t *state, size_t stateLen, const uint8_t *value, size_t valueLen,
                 MethodDoneCb done, AsyncResultInterop *out)
{
    Action *a = calloc(1, sizeof *a);
    a->e = e;
    pthread_mutex_init(&a->m, NULL);
    pthread_cond_init(&a->cv, NULL);
    if (!parse_steps(a, e->desc, definition)) {
        engine_log(e, LOG_ERROR, "method definition not understood: %s", definition ? definition : "(none)");
        free_action(a);
        return ER_INVALID_PARAMETER;
    }
    a->lang = strdup(lang ? lang : "");
    a->blockInstance = blockInstance;
    a->callHandle = callHandle;
    if (state) { a->state = malloc(stateLen ? stateLen : 1); memcpy(a->state, state, stateLen); a->stateLen = stateLen; }
    if (value) { a->value = malloc(valueLen ? valueLen : 1); memcpy(a->value, value, valueLen); a->valueLen = valueLen; }
    a->done = done;
    a->table = (AsyncResultInterop){a, (void *)ar_end_result, (void *)ar_async_state, (void *)ar_action_value,
                                    (void *)ar_set_action_value, (void *)ar_has_action_value};
    if (out) *out = a->table;
    pthread_mutex_lock(&e->lock);
    a->next = e->actions;
    e->actions = a;
    pthread_mutex_unlock(&e->lock);
    engine_log(e, LOG_INFO, "method started (call handle %u, %d steps)", callHandle, a->nsteps);
    a->started = pthread_create(&a->thread, NULL, run, a) == 0;
    if (!a->started) {
        a->finished = 1;
        a->result = END_ABORTED;
        return ER_GENERIC;
    }
    return ER_OK;
}

Action *action_find(Engine *e, void *self)
{
    pthread_mutex_lock(&e->lock);
    Action *found = NULL, *open = NULL;
    for (Action *a = e->actions; a; a = a->next) {
        if (a == self) found = a;
        if (!open && !a->ended) open = a;   /* the list is newest first */
    }
    pthread_mutex_unlock(&e->lock);
    return found ? found : open;
}

int action_end_result(Action *a)
{
    pthread_mutex_lock(&a->m);
    int r = a->finished ? a->result : END_RUNNING;
    if (a->finished) a->ended = 1;
    pthread_mutex_unlock(&a->m);
    return r;
}

void action_cancel(Action *a)
{
    pthread_mutex_lock(&a->m);
    a->cancelled = 1;
    pthread_cond_broadcast(&a->cv);
    pthread_mutex_unlock(&a->m);
    engine_log(a->e, LOG_INFO, "method (call handle %u) cancelled", a->callHandle);
}

void actions_dispose(Engine *e)
{
    pthread_mutex_lock(&e->lock);
    Action *list = e->actions;
    e->actions = NULL;
    pthread_mutex_unlock(&e->lock);
    while (list) {
        Action *next = list->next;
        pthread_mutex_lock(&list->m);
        list->cancelled = 1;
        pthread_cond_broadcast(&list->cv);
        pthread_mutex_unlock(&list->m);
        if (list->started && !pthread_equal(list->thread, pthread_self())) pthread_join(list->thread, NULL);
        free_action(list);
        list = next;
    }
}
