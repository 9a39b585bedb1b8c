/* Stand-in for kernel32's INI-file functions (Windows): GetPrivateProfileString, WritePrivateProfileString and
 * GetPrivateProfileSectionNames, reading and writing the named file on every call, with Windows semantics:
 * section and key names compare case-insensitively, the first section of a name and the first key of a name count,
 * values are trimmed and lose one pair of enclosing quotes, ';' lines are comments, name lists are NUL-separated
 * and end with an extra NUL, and answers that do not fit the buffer are truncated as Windows truncates them. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef struct
{
    char *text;      /* the whole file, NUL-terminated */
    size_t length;
} IniText;

static int ini_load(const char *path, IniText *ini)
{
    FILE *f;
    long size;

    ini->text = NULL;
    ini->length = 0;
    if (path == NULL || (f = fopen(path, "rb")) == NULL)
        return 0;
    fseek(f, 0, SEEK_END);
    size = ftell(f);
    fseek(f, 0, SEEK_SET);
    if (size < 0)
        size = 0;
    ini->text = malloc((size_t)size + 1);
    if (ini->text == NULL)
    {
        fclose(f);
        return 0;
    }
    ini->length = fread(ini->text, 1, (size_t)size, f);
    ini->text[ini->length] = '\0';
    fclose(f);
    return 1;
}

static int is_blank(char c)
{
    return c == ' ' || c == '\t' || c == '\r' || c == '\n';
}

/* One line of the file: [start, end) is the raw line without its terminator, next is the start of the next line. */
typedef struct
{
    const char *start;
    const char *end;
    const char *next;
} IniLine;

static int next_line(const char *text, const char *limit, const char **pos, IniLine *line)
{
    const char *p = *pos;
    const char *e;

    if (p >= limit)
        return 0;
    e = memchr(p, '\n', (size_t)(limit - p));
    line->start = p;
    if (e == NULL)
    {
        line->end = limit;
        line->next = limit;
    }
    else
    {
        line->end = e;
        line->next = e + 1;
    }
    (void)text;
    *pos = line->next;
    return 1;
}

/* Trimmed content of a line: [*s, *e). */
static void trim(const char **s, const char **e)
{
    while (*s < *e && is_blank(**s))
        (*s)++;
    while (*e > *s && is_blank((*e)[-1]))
        (*e)--;
}

/* Section header: returns 1 and the name span when the line is "[name]" (the name runs to the last ']'). */
static int section_name(const IniLine *line, const char **ns, const char **ne)
{
    const char *s = line->start, *e = line->end, *close;

    trim(&s, &e);
    if (s == e || *s != '[')
        return 0;
    s++;
    close = e;
    while (close > s && close[-1] != ']')
        close--;
    *ns = s;
    *ne = (close > s) ? close - 1 : e;
    return 1;
}

/* Key line: returns 1 with trimmed key and value spans for "key = value"; comments and lines without '=' are not keys. */
static int key_value(const IniLine *line, const char **ks, const char **ke, const char **vs, const char **ve)
{
    const char *s = line->start, *e = line->end, *eq;

    trim(&s, &e);
    if (s == e || *s == ';' || *s == '[')
        return 0;
    eq = memchr(s, '=', (size_t)(e - s));
    if (eq == NULL)
        return 0;
    *ks = s;
    *ke = eq;
    trim(ks, ke);
    *vs = eq + 1;
    *ve = e;
    trim(vs, ve);
    return 1;
}

static int same_name(const char *s, const char *e, const char *name)
{
    size_t n = strlen(name);
    return (size_t)(e - s) == n && strncasecmp(s, name, n) == 0;
}

/* Appends one name to a NUL-separated list the way Windows fills it; returns 0 once the buffer is full. */
static int list_add(char *buffer, int size, int *used, const char *s, size_t n)
{
    int room = size - 1 - *used;    /* one char stays for the closing NUL */

    if ((int)n + 1 > room)
    {
        if (room > 0)
        {
            memcpy(buffer + *used, s, (size_t)(room - 1));
            buffer[*used + room - 1] = '\0';
        }
        buffer[size - 1] = '\0';
        *used = size - 2;
        return 0;
    }
    memcpy(buffer + *used, s, n);
    buffer[*used + (int)n] = '\0';
    *used += (int)n + 1;
    return 1;
}

/* Section names (section == NULL) or the key names of one section, as a double-NUL-terminated list. */
static int list_names(const IniText *ini, const char *section, char *buffer, int size)
{
    const char *pos, *limit, *ns, *ne, *ks, *ke, *vs, *ve;
    IniLine line;
    int used = 0, in_section = 0, seen = 0;

    if (buffer == NULL || size <= 0)
        return 0;
    if (size == 1)
    {
        buffer[0] = '\0';
        return 0;
    }
    buffer[0] = '\0';
    buffer[1] = '\0';
    if (ini->text == NULL)
        return 0;
    pos = ini->text;
    limit = ini->text + ini->length;
    while (next_line(ini->text, limit, &pos, &line))
    {
        if (section_name(&line, &ns, &ne))
        {
            if (section == NULL)
            {
                if (!list_add(buffer, size, &used, ns, (size_t)(ne - ns)))
                    return used;
                continue;
            }
            if (seen)
                break;
            in_section = same_name(ns, ne, section);
            seen = in_section;
            continue;
        }
        if (section != NULL && in_section && key_value(&line, &ks, &ke, &vs, &ve))
        {
            if (!list_add(buffer, size, &used, ks, (size_t)(ke - ks)))
                return used;
        }
    }
    buffer[used] = '\0';
    return used;
}

/* Finds the value of key in the first section named section; returns 1 with its span. */
static int find_value(const IniText *ini, const char *section, const char *key, const char **vs, const char **ve)
{
    const char *pos, *limit, *ns, *ne, *ks, *ke;
    IniLine line;
    int in_section = 0, seen = 0;

    if (ini->text == NULL)
        return 0;
    pos = ini->text;
    limit = ini->text + ini->length;
    while (next_line(ini->text, limit, &pos, &line))
    {
        if (section_name(&line, &ns, &ne))
        {
            if (seen)
                return 0;
            in_section = same_name(ns, ne, section);
            seen = in_section;
            continue;
        }
        if (in_section && key_value(&line, &ks, &ke, vs, ve) && same_name(ks, ke, key))
            return 1;
    }
    return 0;
}

static int copy_string(char *buffer, int size, const char *s, size_t n)
{
    if (buffer == NULL || size <= 0)
        return 0;
    if ((int)n > size - 1)
        n = (size_t)(size - 1);
    memcpy(buffer, s, n);
    buffer[n] = '\0';
    return (int)n;
}

int GetPrivateProfileString(const char *section, const char *key, const char *defaultValue,
                            char *buffer, int size, const char *path)
{
    IniText ini;
    const char *vs, *ve;
    int result;

    ini_load(path, &ini);
    if (section == NULL || key == NULL)
    {
        result = list_names(&ini, section, buffer, size);
    }
    else if (find_value(&ini, section, key, &vs, &ve))
    {
        if (ve - vs >= 2 && (*vs == '"' || *vs == '\'') && ve[-1] == *vs)
        {
            vs++;
            ve--;
        }
        result = copy_string(buffer, size, vs, (size_t)(ve - vs));
    }
    else
    {
        /* Windows drops the default's trailing blanks. */
        const char *d = defaultValue ? defaultValue : "";
        size_t n = strlen(d);
        while (n > 0 && d[n - 1] == ' ')
            n--;
        result = copy_string(buffer, size, d, n);
    }
    free(ini.text);
    return result;
}

int GetPrivateProfileSectionNames(char *buffer, int size, const char *path)
{
    IniText ini;
    int result;

    ini_load(path, &ini);
    result = list_names(&ini, NULL, buffer, size);
    free(ini.text);
    return result;
}

/* Writes [a, b) to f. */
static void put(FILE *f, const char *a, const char *b)
{
    if (b > a)
        fwrite(a, 1, (size_t)(b - a), f);
}

/* key NULL deletes the section, value NULL deletes the key, otherwise the key is set (added at the end of its
 * section, or in a new section at the end of the file). The file is created when missing. */
int64_t WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    IniText ini;
    const char *pos, *limit, *ns, *ne, *ks, *ke, *vs, *ve;
    const char *sec_start = NULL, *sec_end = NULL, *body_end = NULL, *key_start = NULL, *key_end = NULL;
    IniLine line;
    int in_section = 0;
    FILE *f;

    if (section == NULL || path == NULL)
        return 0;
    ini_load(path, &ini);
    if (ini.text == NULL)
    {
        ini.text = calloc(1, 1);
        ini.length = 0;
        if (ini.text == NULL)
            return 0;
    }
    pos = ini.text;
    limit = ini.text + ini.length;
    while (next_line(ini.text, limit, &pos, &line))
    {
        if (section_name(&line, &ns, &ne))
        {
            if (in_section)
            {
                sec_end = line.start;
                break;
            }
            if (sec_start == NULL && same_name(ns, ne, section))
            {
                in_section = 1;
                sec_start = line.start;
                body_end = line.next;
            }
            continue;
        }
        if (!in_section)
            continue;
        {
            const char *s = line.start, *e = line.end;
            trim(&s, &e);
            if (s != e)
                body_end = line.next;    /* after the section's last non-blank line */
        }
        if (key != NULL && key_start == NULL && key_value(&line, &ks, &ke, &vs, &ve) && same_name(ks, ke, key))
        {
            key_start = line.start;
            key_end = line.next;
        }
    }
    if (in_section && sec_end == NULL)
        sec_end = limit;

    if (key == NULL && sec_start == NULL)
    {
        free(ini.text);
        return 1;
    }
    if (key != NULL && value == NULL && key_start == NULL)
    {
        free(ini.text);
        return 1;
    }

    f = fopen(path, "wb");
    if (f == NULL)
    {
        free(ini.text);
        return 0;
    }
    if (key == NULL)
    {
        put(f, ini.text, sec_start);
        put(f, sec_end, limit);
    }
    else if (value == NULL)
    {
        put(f, ini.text, key_start);
        put(f, key_end, limit);
    }
    else if (key_start != NULL)
    {
        put(f, ini.text, key_start);
        fprintf(f, "%s=%s\r\n", key, value);
        put(f, key_end, limit);
    }
    else if (sec_start != NULL)
    {
        put(f, ini.text, body_end);
        if (body_end > ini.text && body_end[-1] != '\n')
            fputs("\r\n", f);
        fprintf(f, "%s=%s\r\n", key, value);
        put(f, body_end, limit);
    }
    else
    {
        put(f, ini.text, limit);
        if (ini.length > 0 && limit[-1] != '\n')
            fputs("\r\n", f);
        fprintf(f, "[%s]\r\n%s=%s\r\n", section, key, value);
    }
    fclose(f);
    free(ini.text);
    return 1;
}
