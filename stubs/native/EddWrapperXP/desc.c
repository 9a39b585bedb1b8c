/* Stand-in for the EDD engine (EddWrapperXP.CApi.Windows.dll): reads the stand-in's device
   description, a plain text format (its grammar heads hart_device.desc), and translates the
   multi-language "|en|...|de|..." texts. */
#define _GNU_SOURCE
#include <ctype.h>
#include <errno.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "edd.h"

#define MAXF 64

typedef struct { const char *name; uint64_t value; } Name;

static const Name TYPES[] = {
    {"integer", 2}, {"unsigned", 3}, {"float", 4}, {"double", 5}, {"enumerated", 6},
    {"bitenumerated", 7}, {"index", 8}, {"ascii", 9}, {"packedascii", 10}, {"password", 11},
    {"bitstring", 12}, {"date", 13}, {"time", 14}, {"dateandtime", 15}, {"duration", 16},
    {"euc", 17}, {"octetstring", 18}, {"visiblestring", 19}, {"timevalue", 20}, {"boolean", 22}, {0, 0}};
static const Name CODE_TYPES[] = {
    {"success", 0}, {"misc_warning", 1}, {"data_entry_warning", 2}, {"data_entry_error", 3},
    {"mode_error", 4}, {"process_error", 5}, {"misc_error", 6}, {0, 0}};
static const Name OPERATIONS[] = {{"command", 0}, {"read", 1}, {"write", 2}, {"dataexchange", 3}, {0, 0}};
static const Name BLOCK_TYPES[] = {{"resource", 0}, {"transducer", 1}, {"function", 2}, {0, 0}};
static const Name QUALIFIERS[] = {
    {"readonly", 0x1}, {"display", 0x2}, {"review", 0x4}, {"nolabel", 0x8}, {"nounit", 0x10},
    {"inline", 0x20}, {"hidden", 0x40}, {0, 0}};
static const Name STYLES[] = {
    {"window", 0}, {"dialog", 1}, {"page", 2}, {"group", 3}, {"menu", 4}, {"table", 5}, {0, 0}};
static const Name HANDLINGS[] = {{"r", 1}, {"w", 2}, {"rw", 3}, {0, 0}};
static const Name CLASSES[] = {
    {"diagnostic", 0x1}, {"dynamic", 0x2}, {"service", 0x4}, {"correction", 0x8}, {"computation", 0x10},
    {"analog_input", 0x20}, {"analog_output", 0x40}, {"hart", 0x80}, {"local_display", 0x100},
    {"device", 0x800}, {"input", 0x2000}, {"operate", 0x4000}, {"alarm", 0x8000}, {"contained", 0x20000},
    {"output", 0x800000}, {"mode", 0x8000000}, {"range", 0x10000000}, {"optional", 0x20000000},
    {"temporary", 0x40000000}, {"factory", 0x80000000ULL}, {0, 0}};

static int lookup(const Name *t, const char *s, uint64_t *out)
{
    for (; t->name; t++)
        if (strcmp(t->name, s) == 0) { *out = t->value; return 1; }
    return 0;
}

int split_fields(const char *line, char **out, int max)
{
    int n = 0;
    const char *p = line;
    while (*p && n < max) {
        while (isspace((unsigned char)*p)) p++;
        if (!*p) break;
        size_t cap = strlen(p) + 1, len = 0;
        char *f = malloc(cap);
        int quoted = 0;
        while (*p && (quoted || !isspace((unsigned char)*p))) {
            if (*p == '"') quoted = !quoted;
            f[len++] = *p++;
        }
        f[len] = 0;
        out[n++] = f;
    }
    return n;
}

void free_fields(char **f, int n)
{
    for (int i = 0; i < n; i++) free(f[i]);
}

/* A raw field is "key=value" when '=' comes before any quote. */
static char *unquote(const char *s)
{
    char *r = malloc(strlen(s) + 1), *q = r;
    for (; *s; s++) if (*s != '"') *q++ = *s;
    *q = 0;
    return r;
}

static const char *key_of(const char *field, char *key, size_t keylen)
{
    const char *eq = strchr(field, '='), *qt = strchr(field, '"');
    if (!eq || (qt && qt < eq) || (size_t)(eq - field) >= keylen) return NULL;
    memcpy(key, field, eq - field);
    key[eq - field] = 0;
    return eq + 1;
}

typedef struct { char *line; int lineNo; char *err; size_t errlen; int failed; Item *lastTemplate; } Ctx;

static void fail(Ctx *c, const char *fmt, ...)
{
    if (c->failed) return;
    c->failed = 1;
    int n = c->lineNo ? snprintf(c->err, c->errlen, "line %d: ", c->lineNo) : 0;
    va_list ap;
    va_start(ap, fmt);
    if ((size_t)n < c->errlen) vsnprintf(c->err + n, c->errlen - n, fmt, ap);
    va_end(ap);
}

static uint32_t num(Ctx *c, const char *s)
{
    char *end;
    errno = 0;
    unsigned long long v = strtoull(s, &end, 0);
    if (*s == 0 || *end || errno) fail(c, "not a number: %s", s);
    return (uint32_t)v;
}

static void bound(Ctx *c, const char *s, Bound *b)
{
    if (s[0] == '@') { b->isRef = 1; b->refSym = strdup(s + 1); return; }
    char *end;
    b->value = strtod(s, &end);
    if (*s == 0 || *end) fail(c, "not a number: %s", s);
}

static uint64_t named(Ctx *c, const Name *t, const char *s, const char *what)
{
    uint64_t v = 0;
    if (!lookup(t, s, &v)) fail(c, "unknown %s: %s", what, s);
    return v;
}

/* Values joined with '+' (classes, menu qualifiers). */
static uint64_t named_set(Ctx *c, const Name *t, const char *s, const char *what)
{
    uint64_t v = 0;
    char *copy = strdup(s), *save = NULL;
    for (char *tok = strtok_r(copy, "+", &save); tok; tok = strtok_r(NULL, "+", &save)) v |= named(c, t, tok, what);
    free(copy);
    return v;
}

#define GROW(arr, n) ((arr) = realloc((arr), sizeof *(arr) * ((n) + 1)), &(arr)[(n)++])

static Item *new_item(Ctx *c, Desc *d, char **pos, int npos, int need, int itemType)
{
    if (npos < need) { fail(c, "too few fields"); return NULL; }
    Item *it = calloc(1, sizeof *it);
    it->id = num(c, pos[1]);
    it->symbol = strdup(pos[2]);
    it->itemType = itemType;
    if (it->id == 0) fail(c, "item id 0");
    for (int i = 0; i < d->nitems; i++)
        if (d->items[i]->id == it->id || strcmp(d->items[i]->symbol, it->symbol) == 0) fail(c, "%s defined twice", it->symbol);
    *GROW(d->items, d->nitems) = it;
    return it;
}

static void data_items(Ctx *c, char **pos, int npos, DataItem **arr, int *n)
{
    for (int i = 1; i < npos; i++) {
        DataItem *di = GROW(*arr, *n);
        memset(di, 0, sizeof *di);
        char *s = strdup(pos[i]), *colon = strchr(s, ':'), *amp = strchr(s, '&');
        if (colon) {
            *colon = 0;
            if (strcmp(colon + 1, "info") == 0) di->flags |= 0x1;
            else if (strcmp(colon + 1, "index") == 0) di->flags |= 0x2;
            else fail(c, "unknown data item flag: %s", colon + 1);
        }
        if (amp) { *amp = 0; di->mask = num(c, amp + 1); }
        if (s[0] == '#') { di->isConst = 1; di->constant = num(c, s + 1); }
        else di->sym = strdup(s);   /* resolved after the whole file is read */
        free(s);
    }
}

static void parse_line(Ctx *c, Desc *d, Item **lastCmd, Item **lastMethod, Item **lastBlock)
{
    char *raw[MAXF], *pos[MAXF], key[32];
    int n = split_fields(c->line, raw, MAXF), npos = 0;
    if (n == MAXF) fail(c, "more than %d fields", MAXF - 1);
    struct { char key[32]; char *val; } kv[MAXF];
    int nkv = 0;
    for (int i = 0; i < n; i++) {
        const char *v = key_of(raw[i], key, sizeof key);
        if (v) { strcpy(kv[nkv].key, key); kv[nkv++].val = unquote(v); }
        else pos[npos++] = unquote(raw[i]);
    }
#define KV(name) ({ char *_v = NULL; for (int _i = 0; _i < nkv; _i++) if (strcmp(kv[_i].key, name) == 0) _v = kv[_i].val; _v; })
    const char *kind = npos ? pos[0] : "";
    Item *it = NULL;
    if (strcmp(kind, "device") == 0) {
        if (npos < 2) fail(c, "device needs HART, FF or GPE");
        else d->protocol = strcmp(pos[1], "HART") == 0 ? 1 : strcmp(pos[1], "FF") == 0 ? 0 : strcmp(pos[1], "GPE") == 0 ? 5
                         : (fail(c, "unknown protocol %s", pos[1]), -1);
        const char *keys[] = {"mfr", "type", "rev", "ddrev", "major", "minor", "release"};
        uint32_t *dst[] = {&d->mfr, &d->devType, &d->devRev, &d->ddRev, &d->major, &d->minor, &d->release};
        for (int i = 0; i < 7; i++) { char *v = KV(keys[i]); if (v) *dst[i] = num(c, v); }
    } else if (strcmp(kind, "variable") == 0) {
        if ((it = new_item(c, d, pos, npos, 5, IT_VARIABLE))) {
            it->ptype = (int)named(c, TYPES, pos[3], "type");
            it->size = (int)num(c, pos[4]);
            it->critical = npos > 5 && strcmp(pos[5], "critical") == 0;
            char *v;
            if ((v = KV("label"))) it->label = strdup(v);
            if ((v = KV("help"))) it->help = strdup(v);
            if ((v = KV("unit"))) it->unit = strdup(v);
            if ((v = KV("format"))) it->format = strdup(v);
            if ((v = KV("default"))) it->dflt = strdup(v);
            if ((v = KV("min"))) { it->hasMin = 1; bound(c, v, &it->min); }
            if ((v = KV("max"))) { it->hasMax = 1; bound(c, v, &it->max); }
            if ((v = KV("handling"))) it->handling = (uint32_t)named(c, HANDLINGS, v, "handling");
            if ((v = KV("class"))) it->cls = named_set(c, CLASSES, v, "class");
        }
    } else if (strcmp(kind, "value") == 0) {
        Item *var = npos >= 4 ? desc_by_symbol(d, pos[1]) : NULL;
        if (!var) fail(c, "value needs a variable defined above, a number and a text");
        else {
            EnumValue *ev = GROW(var->values, var->nvalues);
            ev->value = num(c, pos[2]);
            ev->text = strdup(pos[3]);
            ev->help = npos > 4 ? strdup(pos[4]) : NULL;
        }
    } else if (strcmp(kind, "unit") == 0) {
        if ((it = new_item(c, d, pos, npos, 5, IT_UNIT))) {
            it->unitSym = strdup(pos[3]);
            for (int i = 4; i < npos; i++) *GROW(it->depSyms, it->ndeps) = strdup(pos[i]);
        }
    } else if (strcmp(kind, "command") == 0) {
        if ((it = new_item(c, d, pos, npos, 3, IT_COMMAND))) {
            char *v = KV("number"), *op = KV("operation");
            if (!v || !op) fail(c, "command needs number= and operation=");
            else { it->number = num(c, v); it->operation = (int)named(c, OPERATIONS, op, "operation"); }
            *lastCmd = it;
        }
    } else if (strcmp(kind, "request") == 0 || strcmp(kind, "reply") == 0) {
        if (!*lastCmd) fail(c, "%s before any command", kind);
        else if (kind[2] == 'q') data_items(c, pos, npos, &(*lastCmd)->req, &(*lastCmd)->nreq);
        else data_items(c, pos, npos, &(*lastCmd)->rep, &(*lastCmd)->nrep);
    } else if (strcmp(kind, "header") == 0) {
        const char *body = strstr(c->line, "header") + 6;   /* the rest of the line, quotes kept */
        while (isspace((unsigned char)*body)) body++;
        if (!*lastCmd || !*body) fail(c, "header needs a command above and a text");
        else {
            free((*lastCmd)->header);
            (*lastCmd)->header = strdup(body);
        }
    } else if (strcmp(kind, "code") == 0) {
        if (!*lastCmd || npos < 4) fail(c, "code needs a command above, a number, a type and a text");
        else {
            RespCode *rc = GROW((*lastCmd)->codes, (*lastCmd)->ncodes);
            rc->code = num(c, pos[1]);
            rc->type = (int)named(c, CODE_TYPES, pos[2], "response code type");
            rc->text = strdup(pos[3]);
        }
    } else if (strcmp(kind, "menu") == 0) {
        if ((it = new_item(c, d, pos, npos, 3, IT_MENU))) {
            char *v;
            if ((v = KV("label"))) it->label = strdup(v);
            if ((v = KV("help"))) it->help = strdup(v);
            if ((v = KV("block"))) it->blockSym = strdup(v);
            it->style = (v = KV("style")) ? (int)named(c, STYLES, v, "menu style") : STYLE_NONE;
            if ((v = KV("items"))) {
                char *copy = strdup(v), *save = NULL;
                for (char *tok = strtok_r(copy, ",", &save); tok; tok = strtok_r(NULL, ",", &save)) {
                    MenuEntry *me = GROW(it->entries, it->nentries);
                    memset(me, 0, sizeof *me);
                    char *colon = strchr(tok, ':');
                    if (colon) { *colon = 0; me->qualifiers = (uint32_t)named_set(c, QUALIFIERS, colon + 1, "menu qualifier"); }
                    me->sym = strdup(tok);
                }
                free(copy);
            }
        }
    } else if (strcmp(kind, "method") == 0) {
        if ((it = new_item(c, d, pos, npos, 3, IT_METHOD))) {
            char *v;
            if ((v = KV("label"))) it->label = strdup(v);
            if ((v = KV("help"))) it->help = strdup(v);
            it->definition = strdup("");
            *lastMethod = it;
        }
    } else if (strcmp(kind, "step") == 0) {
        if (!*lastMethod) fail(c, "step before any method");
        else {
            const char *body = strstr(c->line, "step") + 4;
            while (isspace((unsigned char)*body)) body++;
            char *def = NULL;
            if (asprintf(&def, "%s%s%s", (*lastMethod)->definition, *(*lastMethod)->definition ? "\n" : "", body) < 0) def = NULL;
            free((*lastMethod)->definition);
            (*lastMethod)->definition = def;
        }
    } else if (strcmp(kind, "block") == 0) {
        if ((it = new_item(c, d, pos, npos, 4, IT_BLOCK))) {
            it->blockType = (int)named(c, BLOCK_TYPES, pos[3], "block type");
            char *v;
            if ((v = KV("profile"))) it->profile = num(c, v);
            if ((v = KV("label"))) it->label = strdup(v);
            if ((v = KV("help"))) it->help = strdup(v);
            *lastBlock = it;
        }
    } else if (strcmp(kind, "parameter") == 0) {
        if (!*lastBlock || npos < 4) fail(c, "parameter needs a block above, a member name, a variable and an offset");
        else {
            BlockParam *bp = GROW((*lastBlock)->params, (*lastBlock)->nparams);
            bp->member = strdup(pos[1]);
            bp->varSym = strdup(pos[2]);
            bp->var = NULL;
            bp->offset = (uint16_t)num(c, pos[3]);
        }
    } else if (strcmp(kind, "plugin") == 0) {
        if ((it = new_item(c, d, pos, npos, 3, IT_PLUGIN))) {
            char *v;
            if (!(v = KV("uuid"))) fail(c, "plugin needs uuid=");
            else it->uuid = strdup(v);
            if ((v = KV("label"))) it->label = strdup(v);
            if ((v = KV("help"))) it->help = strdup(v);
        }
    } else if (strcmp(kind, "template") == 0) {
        if ((it = new_item(c, d, pos, npos, 3, IT_TEMPLATE))) {
            char *v;
            if ((v = KV("label"))) it->label = strdup(v);
            if ((v = KV("help"))) it->help = strdup(v);
            c->lastTemplate = it;
        }
    } else if (strcmp(kind, "default") == 0) {
        if (!c->lastTemplate || npos < 3) fail(c, "default needs a template above, a variable and a value");
        else {
            TemplateDefault *td = GROW(c->lastTemplate->defaults, c->lastTemplate->ndefaults);
            td->var = NULL;
            td->varSym = strdup(pos[1]);
            td->value = strdup(pos[2]);
        }
    } else if (npos) {
        fail(c, "unknown record %s", kind);
    }
#undef KV
    for (int i = 0; i < npos; i++) free(pos[i]);
    for (int i = 0; i < nkv; i++) free(kv[i].val);
    free_fields(raw, n);
}

static Item *resolve(Ctx *c, Desc *d, const Item *user, const char *sym, int itemType)
{
    Item *it = desc_by_symbol(d, sym);
    if (!it || (itemType && it->itemType != itemType))
        fail(c, "%s names %s, which is not defined%s", user->symbol, sym, itemType == IT_VARIABLE ? " as a variable" : "");
    return it;
}

static void resolve_all(Ctx *c, Desc *d)
{
    for (int i = 0; i < d->nitems && !c->failed; i++) {
        Item *it = d->items[i];
        Bound *b[] = {&it->min, &it->max};
        for (int k = 0; k < 2; k++) if (b[k]->isRef) b[k]->ref = resolve(c, d, it, b[k]->refSym, IT_VARIABLE);
        DataItem *lists[] = {it->req, it->rep};
        int counts[] = {it->nreq, it->nrep};
        for (int k = 0; k < 2; k++)
            for (int j = 0; j < counts[k]; j++)
                if (!lists[k][j].isConst) lists[k][j].var = resolve(c, d, it, lists[k][j].sym, IT_VARIABLE);
        for (int j = 0; j < it->nentries; j++) it->entries[j].item = resolve(c, d, it, it->entries[j].sym, 0);
        if (it->blockSym) it->block = resolve(c, d, it, it->blockSym, IT_BLOCK);
        for (int j = 0; j < it->nparams; j++) it->params[j].var = resolve(c, d, it, it->params[j].varSym, IT_VARIABLE);
        for (int j = 0; j < it->ndefaults; j++) it->defaults[j].var = resolve(c, d, it, it->defaults[j].varSym, IT_VARIABLE);
        if (it->unitSym) {
            it->unitVar = resolve(c, d, it, it->unitSym, IT_VARIABLE);
            it->deps = calloc(it->ndeps, sizeof *it->deps);
            for (int j = 0; j < it->ndeps; j++) it->deps[j] = resolve(c, d, it, it->depSyms[j], IT_VARIABLE);
        }
    }
}

Desc *desc_load(const char *path, char *err, size_t errlen)
{
    FILE *f = fopen(path ? path : "", "r");
    if (!f) { snprintf(err, errlen, "cannot open %s: %s", path ? path : "(null)", strerror(errno)); return NULL; }
    Desc *d = calloc(1, sizeof *d);
    d->protocol = -1;
    Ctx c = {0};
    c.err = err; c.errlen = errlen;
    Item *lastCmd = NULL, *lastMethod = NULL, *lastBlock = NULL;
    size_t cap = 0;
    ssize_t len;
    while (!c.failed && (len = getline(&c.line, &cap, f)) >= 0) {
        c.lineNo++;
        while (len > 0 && (c.line[len - 1] == '\n' || c.line[len - 1] == '\r')) c.line[--len] = 0;
        const char *p = c.line;
        while (isspace((unsigned char)*p)) p++;
        if (*p == '#' || *p == 0) continue;
        parse_line(&c, d, &lastCmd, &lastMethod, &lastBlock);
    }
    free(c.line);
    fclose(f);
    c.lineNo = 0;
    if (!c.failed && d->protocol < 0) fail(&c, "no device record");
    if (!c.failed) resolve_all(&c, d);
    if (c.failed) { desc_free(d); return NULL; }
    return d;
}

void desc_free(Desc *d)
{
    if (!d) return;
    for (int i = 0; i < d->nitems; i++) {
        Item *it = d->items[i];
        free(it->symbol); free(it->label); free(it->help); free(it->unit); free(it->format); free(it->dflt);
        free(it->min.refSym); free(it->max.refSym);
        for (int j = 0; j < it->nvalues; j++) { free(it->values[j].text); free(it->values[j].help); }
        free(it->values);
        for (int j = 0; j < it->nreq; j++) free(it->req[j].sym);
        for (int j = 0; j < it->nrep; j++) free(it->rep[j].sym);
        free(it->req); free(it->rep);
        for (int j = 0; j < it->ncodes; j++) free(it->codes[j].text);
        free(it->codes);
        for (int j = 0; j < it->nentries; j++) free(it->entries[j].sym);
        free(it->entries); free(it->blockSym); free(it->definition); free(it->header);
        for (int j = 0; j < it->nparams; j++) { free(it->params[j].member); free(it->params[j].varSym); }
        free(it->params); free(it->unitSym);
        for (int j = 0; j < it->ndeps; j++) free(it->depSyms[j]);
        free(it->depSyms); free(it->deps);
        for (int j = 0; j < it->ndefaults; j++) { free(it->defaults[j].varSym); free(it->defaults[j].value); }
        free(it->defaults);
        free(it->uuid);
        free(it);
    }
    free(d->items);
    free(d);
}

Item *desc_by_id(const Desc *d, uint32_t id)
{
    for (int i = 0; d && i < d->nitems; i++) if (d->items[i]->id == id) return d->items[i];
    return NULL;
}

Item *desc_by_symbol(const Desc *d, const char *sym)
{
    for (int i = 0; d && sym && i < d->nitems; i++) if (strcmp(d->items[i]->symbol, sym) == 0) return d->items[i];
    return NULL;
}

/* A language marker is |xx| with 2 to 5 lower-case letters; returns its length or 0. */
static int marker(const char *p, char *code)
{
    if (*p != '|') return 0;
    int n = 0;
    while (p[1 + n] >= 'a' && p[1 + n] <= 'z' && n < 5) { code[n] = p[1 + n]; n++; }
    code[n] = 0;
    return (n >= 2 && p[1 + n] == '|') ? n + 2 : 0;
}

char *translate(const char *text, const char *lang)
{
    if (!text) return strdup("");
    char want[8] = "", code[8];
    const char *l = lang ? lang : "";
    while (*l == '|' || *l == ' ') l++;
    for (int n = 0; n < 5 && isalpha((unsigned char)l[n]); n++) { want[n] = (char)tolower((unsigned char)l[n]); want[n + 1] = 0; }
    if (!want[0]) strcpy(want, "en");
    /* segments: the part before the first marker (the default), then one per marker */
    const char *best = NULL, *english = NULL, *first = NULL, *dflt = NULL;
    size_t bestLen = 0, enLen = 0, firstLen = 0, dfltLen = 0;
    const char *p = text, *segStart = text;
    char segCode[8] = "";
    int m;
    for (;;) {
        m = *p ? marker(p, code) : 0;
        if (m || !*p) {
            size_t segLen = (size_t)(p - segStart);
            if (!segCode[0]) { if (segLen) { dflt = segStart; dfltLen = segLen; } }
            else {
                if (!first) { first = segStart; firstLen = segLen; }
                if (strcmp(segCode, want) == 0 && !best) { best = segStart; bestLen = segLen; }
                if (strcmp(segCode, "en") == 0 && !english) { english = segStart; enLen = segLen; }
            }
            if (!*p) break;
            strcpy(segCode, code);
            p += m;
            segStart = p;
            continue;
        }
        p++;
    }
    if (!best) { best = english; bestLen = enLen; }
    if (!best) { best = dflt; bestLen = dfltLen; }
    if (!best) { best = first; bestLen = firstLen; }
    return best ? strndup(best, bestLen) : strdup("");
}
