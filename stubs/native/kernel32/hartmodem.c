/* Stand-in for the HART modem's Windows kernel driver as the code reaches it through kernel32.dll:
 * CreateFileW, DeviceIoControl, WriteFile, ReadFile, ReadFileEx, GetOverlappedResult and CancelIoEx.
 * Two kinds of device object are opened with CreateFileW:
 * - the modem's function driver, at the device interface path SetupAPI enumerates (shared/hart_modem.h),
 *   which takes the link control 0x9C400E6C (COM port name + serial device name, UTF-16 with their byte
 *   lengths): accepted when the serial device is the modem's and the port is the one
 *   HKLM\HARDWARE\DEVICEMAP\SERIALCOMM maps it to;
 * - the modem's HART channel, \\.\{76F2EE18-E6E6-437E-A495-DDAD2DA743EA}_HART<n>, present when COM<n> is the
 *   port SERIALCOMM maps the modem's serial device to (read from Mono's registry store: MONO_REGISTRY_PATH,
 *   else /etc/mono/registry); any other path gives ERROR_FILE_NOT_FOUND. Each open channel has its own
 *   protocol settings (0x9C400E40 get / 0x9C400E44 set: master type, mode, retries, a byte each) and read
 *   mask (0x9C400E4C get / 0x9C400E50 set, one byte: 0x02 responses to this master, 0x01 bursts).
 * WriteFile sends a request frame to the simulated field device (shared/hart_device.c); its reply (an ACK
 * frame, delimiter & 7 == 6) is the response to the channel that wrote, received there when its mask has
 * 0x02 (bursts, delimiter & 7 == 1, would need 0x01; the device sends none); a device that stays silent
 * gives no frame. The master type is kept for the get control only. ReadFile, ReadFileEx and GetOverlappedResult give the
 * received frames whole, oldest first, to the reads in the order they were posted. CancelIoEx ends the
 * channel's pending reads (those with the given OVERLAPPED, or all when it is NULL) as cancelled, no bytes;
 * GetOverlappedResult then fails with ERROR_OPERATION_ABORTED.
 * A channel opened with FILE_FLAG_OVERLAPPED works overlapped (WriteFile and ReadFile return FALSE with
 * ERROR_IO_PENDING and finish later, the event or completion routine through completion.c); one opened
 * without it works synchronously (ReadFile waits for a frame and returns TRUE).
 * Handles are closed by Mono's SafeFileHandle, which doesn't call into this library, so a handle stays
 * known here after its close; its pending reads never complete, as nothing writes to it any more.
 * Errors are the Windows codes, kept per thread as Windows keeps them and handed to Mono through errno
 * (Mono takes errno as the last Win32 error after each call declared with SetLastError). */
#include <errno.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#include "../shared/hart_device.h"
#include "../shared/hart_modem.h"
#include "hartmodem.h"

#define STATUS_SUCCESS 0
#define STATUS_PENDING 0x103
#define STATUS_CANCELLED 0xC0000120u
#define ERROR_INVALID_FUNCTION 1
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_OPERATION_ABORTED 995
#define ERROR_IO_INCOMPLETE 996
#define ERROR_IO_PENDING 997
#define ERROR_NOT_FOUND 1168
#define FILE_FLAG_OVERLAPPED 0x40000000u

#define IOCTL_GET_PROTOCOL 0x9C400E40u
#define IOCTL_SET_PROTOCOL 0x9C400E44u
#define IOCTL_GET_READ_MASK 0x9C400E4Cu
#define IOCTL_SET_READ_MASK 0x9C400E50u
#define IOCTL_LINK_PORT 0x9C400E6Cu

#define MASK_BURSTS 0x01
#define MASK_RESPONSES 0x02

#define CHANNEL_PREFIX "\\\\.\\{76f2ee18-e6e6-437e-a495-ddad2da743ea}_HART"
#define MAX_HANDLES 256
#define HANDLE_BASE 0x70000
#define FRAME_MAX 300
#define LINK_NAME_CHARS 256

enum { FUNCTION_DRIVER = 1, CHANNEL };

typedef struct Frame
{
    struct Frame *next;
    size_t length;
    unsigned char bytes[FRAME_MAX];
} Frame;

typedef struct Read
{
    struct Read *next;
    unsigned char *buffer;
    DWORD length;
    OVERLAPPED *overlapped;
    CompletionRoutine routine;
    ThreadError *issuer;
} Read;

typedef struct
{
    int kind;
    int overlapped;
    unsigned char protocol[3];  /* master type, mode, retries */
    unsigned char mask;
    Frame *frames, **frames_tail;
    Read *reads, **reads_tail;
} Handle;

/* The link control's buffer. */
typedef struct
{
    uint16_t port[LINK_NAME_CHARS];
    DWORD port_length;
    uint16_t device[LINK_NAME_CHARS];
    DWORD device_length;
} LinkInfo;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t changed = PTHREAD_COND_INITIALIZER;
static Handle *handles[MAX_HANDLES];

static void set_error(DWORD error)
{
    thread_error()->value = error;
}

/* Every exported call ends here: Mono reads the thread's last error from errno. */
static int finish(int result)
{
    errno = (int)thread_error()->value;
    return result;
}

static int fail(DWORD error)
{
    set_error(error);
    return finish(0);
}

static Handle *lookup(void *handle)
{
    uintptr_t value = (uintptr_t)handle;
    if (value < HANDLE_BASE || (value - HANDLE_BASE) % 4 != 0 || (value - HANDLE_BASE) / 4 >= MAX_HANDLES)
        return NULL;
    return handles[(value - HANDLE_BASE) / 4];
}

/* UTF-16 to a narrow string; characters outside ASCII become '?'. */
static void narrow(const uint16_t *text, size_t count, char *out, size_t cap)
{
    size_t i;
    for (i = 0; i + 1 < cap && i < count && text[i] != 0; i++)
        out[i] = text[i] < 0x80 ? (char)text[i] : '?';
    out[i] = '\0';
}

static void xml_unescape(const char *start, const char *end, char *out, size_t cap)
{
    static const struct { const char *entity; char c; } entities[] = {
        { "&lt;", '<' }, { "&gt;", '>' }, { "&amp;", '&' }, { "&quot;", '"' }, { "&apos;", '\'' } };
    size_t n = 0, k;
    while (start < end && n + 1 < cap)
    {
        char c = *start++;
        if (c == '&')
            for (k = 0; k < sizeof entities / sizeof entities[0]; k++)
                if (strncmp(start - 1, entities[k].entity, strlen(entities[k].entity)) == 0)
                {
                    c = entities[k].c;
                    start += strlen(entities[k].entity) - 1;
                    break;
                }
        out[n++] = c;
    }
    out[n] = '\0';
}

/* Value of attribute name in the tag [tag, end), unescaped into out; 0 when it is missing. */
static int attribute(const char *tag, const char *end, const char *name, char *out, size_t cap)
{
    char key[32];
    const char *s, *e;
    snprintf(key, sizeof key, "%s=\"", name);
    s = strstr(tag, key);
    if (s == NULL || s >= end)
        return 0;
    s += strlen(key);
    e = memchr(s, '"', (size_t)(end - s));
    if (e == NULL)
        return 0;
    xml_unescape(s, e, out, cap);
    return 1;
}

/* The COM port HKLM\HARDWARE\DEVICEMAP\SERIALCOMM maps the modem's serial device to, from Mono's registry
   store (values.xml of the key); 0 when the key or the value is missing. */
static int modem_port(char *port, size_t cap)
{
    const char *store = getenv("MONO_REGISTRY_PATH");
    char path[1024], name[256], type[32], *text = NULL, *p;
    FILE *f;
    long size;
    int found = 0;

    if (store == NULL || *store == '\0')
        store = "/etc/mono/registry";
    snprintf(path, sizeof path, "%s/LocalMachine/hardware/devicemap/serialcomm/values.xml", store);
    if ((f = fopen(path, "rb")) == NULL)
        return 0;
    fseek(f, 0, SEEK_END);
    size = ftell(f);
    fseek(f, 0, SEEK_SET);
    if (size > 0 && (text = malloc((size_t)size + 1)) != NULL)
    {
        text[fread(text, 1, (size_t)size, f)] = '\0';
        for (p = strstr(text, "<value"); p != NULL && !found; p = strstr(p + 1, "<value"))
        {
            char *tag_end = strchr(p, '>'), *close;
            if (tag_end == NULL)
                break;
            if (!attribute(p, tag_end, "name", name, sizeof name) || !attribute(p, tag_end, "type", type, sizeof type))
                continue;
            if (strcasecmp(name, HART_MODEM_SERIAL_DEVICE) != 0 || strcmp(type, "string") != 0 || tag_end[-1] == '/')
                continue;
            if ((close = strstr(tag_end, "</value>")) == NULL)
                break;
            xml_unescape(tag_end + 1, close, port, cap);
            found = 1;
        }
        free(text);
    }
    fclose(f);
    return found;
}

static void *open_handle(int kind, int overlapped)
{
    int i;
    for (i = 0; i < MAX_HANDLES; i++)
        if (handles[i] == NULL)
        {
            Handle *h = calloc(1, sizeof *h);
            h->kind = kind;
            h->overlapped = overlapped;
            h->frames_tail = &h->frames;
            h->reads_tail = &h->reads;
            handles[i] = h;
            return (void *)(uintptr_t)(HANDLE_BASE + 4 * i);
        }
    return NULL;
}

void *CreateFileW(const uint16_t *file_name, DWORD access, DWORD share, void *security, DWORD disposition, DWORD flags, void *template_file)
{
    char path[512], port[32], wanted[32];
    size_t prefix = strlen(CHANNEL_PREFIX), i;
    void *handle = NULL;
    int kind = 0;

    (void)access; (void)share; (void)security; (void)disposition; (void)template_file;
    if (file_name == NULL)
    {
        fail(ERROR_INVALID_PARAMETER);
        return (void *)(intptr_t)-1;
    }
    narrow(file_name, sizeof path, path, sizeof path);
    if (strcasecmp(path, HART_MODEM_FDO_PATH) == 0)
        kind = FUNCTION_DRIVER;
    else if (strncasecmp(path, CHANNEL_PREFIX, prefix) == 0 && path[prefix] != '\0' && strlen(path + prefix) < 8)
    {
        for (i = prefix; path[i] >= '0' && path[i] <= '9'; i++)
            ;
        snprintf(wanted, sizeof wanted, "COM%s", path + prefix);
        if (path[i] == '\0' && modem_port(port, sizeof port) && strcasecmp(port, wanted) == 0)
            kind = CHANNEL;
    }
    if (kind == 0)
    {
        fail(ERROR_FILE_NOT_FOUND);
        return (void *)(intptr_t)-1;
    }
    pthread_mutex_lock(&lock);
    handle = open_handle(kind, (flags & FILE_FLAG_OVERLAPPED) != 0);
    pthread_mutex_unlock(&lock);
    if (handle == NULL)
    {
        fail(ERROR_INVALID_HANDLE);
        return (void *)(intptr_t)-1;
    }
    set_error(0);
    finish(1);
    return handle;
}

/* Hands received frames to the posted reads, oldest to oldest. Called with the lock held. */
static void match(Handle *h)
{
    while (h->reads != NULL && h->frames != NULL)
    {
        Read *r = h->reads;
        Frame *f = h->frames;
        DWORD count = f->length < r->length ? (DWORD)f->length : r->length;

        if ((h->reads = r->next) == NULL)
            h->reads_tail = &h->reads;
        if ((h->frames = f->next) == NULL)
            h->frames_tail = &h->frames;
        memcpy(r->buffer, f->bytes, count);
        r->overlapped->InternalHigh = count;
        r->overlapped->Internal = STATUS_SUCCESS;
        queue_completion(r->routine, r->issuer, r->overlapped, count, r->routine == NULL ? r->overlapped->hEvent : NULL);
        free(f);
        free(r);
    }
    pthread_cond_broadcast(&changed);
}

/* The response to a request written on the channel, or a burst, reaches it when its read mask takes it.
   Called with the lock held. */
static void receive(Handle *h, const unsigned char *bytes, size_t length)
{
    int response = (bytes[0] & 0x07) == 0x06;
    int burst = (bytes[0] & 0x07) == 0x01;
    Frame *f;

    if (!(response && (h->mask & MASK_RESPONSES)) && !(burst && (h->mask & MASK_BURSTS)))
        return;
    f = calloc(1, sizeof *f);
    f->length = length;
    memcpy(f->bytes, bytes, length);
    *h->frames_tail = f;
    h->frames_tail = &f->next;
    match(h);
}

static int link_port(const LinkInfo *info)
{
    char port[LINK_NAME_CHARS], device[LINK_NAME_CHARS], mapped[32];
    size_t port_chars, device_chars;

    narrow(info->port, LINK_NAME_CHARS, port, sizeof port);
    narrow(info->device, LINK_NAME_CHARS, device, sizeof device);
    for (port_chars = 0; port_chars < LINK_NAME_CHARS && info->port[port_chars] != 0; port_chars++)
        ;
    for (device_chars = 0; device_chars < LINK_NAME_CHARS && info->device[device_chars] != 0; device_chars++)
        ;
    if (info->port_length != (port_chars + 1) * 2 || info->device_length != (device_chars + 1) * 2)
        return fail(ERROR_INVALID_PARAMETER);
    if (strcasecmp(device, HART_MODEM_SERIAL_DEVICE) != 0 || !modem_port(mapped, sizeof mapped) || strcasecmp(mapped, port) != 0)
        return fail(ERROR_FILE_NOT_FOUND);
    return finish(1);
}

int DeviceIoControl(void *handle, DWORD code, void *in, DWORD in_size, void *out, DWORD out_size, DWORD *returned, OVERLAPPED *overlapped)
{
    Handle *h;
    int result;

    (void)overlapped;
    pthread_mutex_lock(&lock);
    h = lookup(handle);
    if (returned != NULL)
        *returned = 0;
    if (h == NULL)
        result = fail(ERROR_INVALID_HANDLE);
    else if (code == IOCTL_LINK_PORT)
        result = h->kind != FUNCTION_DRIVER ? fail(ERROR_INVALID_FUNCTION)
               : (in == NULL || in_size < sizeof(LinkInfo)) ? fail(ERROR_INSUFFICIENT_BUFFER)
               : link_port(in);
    else if (code != IOCTL_GET_PROTOCOL && code != IOCTL_SET_PROTOCOL && code != IOCTL_GET_READ_MASK && code != IOCTL_SET_READ_MASK)
        result = fail(ERROR_INVALID_FUNCTION);
    else if (h->kind != CHANNEL)
        result = fail(ERROR_INVALID_FUNCTION);
    else
    {
        int protocol = code == IOCTL_GET_PROTOCOL || code == IOCTL_SET_PROTOCOL;
        int set = code == IOCTL_SET_PROTOCOL || code == IOCTL_SET_READ_MASK;
        unsigned char *settings = protocol ? h->protocol : &h->mask;
        DWORD size = protocol ? sizeof h->protocol : 1;

        if ((set && (in == NULL || in_size < size)) || (!set && (out == NULL || out_size < size)))
            result = fail(ERROR_INSUFFICIENT_BUFFER);
        else
        {
            if (set)
                memcpy(settings, in, size);
            if (out != NULL && out_size >= size)
            {
                memcpy(out, settings, size);
                if (returned != NULL)
                    *returned = size;
            }
            result = finish(1);
        }
    }
    pthread_mutex_unlock(&lock);
    return result;
}

int WriteFile(void *handle, const unsigned char *buffer, DWORD length, DWORD *written, OVERLAPPED *overlapped)
{
    unsigned char reply[FRAME_MAX];
    size_t reply_length;
    Handle *h;
    int result;

    pthread_mutex_lock(&lock);
    h = lookup(handle);
    if (written != NULL)
        *written = 0;
    if (h == NULL)
        result = fail(ERROR_INVALID_HANDLE);
    else if (h->kind != CHANNEL)
        result = fail(ERROR_INVALID_FUNCTION);
    else if (buffer == NULL || (h->overlapped && overlapped == NULL))
        result = fail(ERROR_INVALID_PARAMETER);
    else
    {
        /* the write is done once the frame is on the loop; its error is set before the reply can complete a read */
        if (h->overlapped)
        {
            overlapped->InternalHigh = length;
            overlapped->Internal = STATUS_SUCCESS;
            set_error(ERROR_IO_PENDING);
            if (overlapped->hEvent != NULL)
                queue_completion(NULL, NULL, overlapped, length, overlapped->hEvent);
        }
        else if (written != NULL)
            *written = length;
        reply_length = hart_device_transact(buffer, length, reply, sizeof reply);
        if (reply_length > 0)
            receive(h, reply, reply_length);
        pthread_cond_broadcast(&changed);
        result = finish(!h->overlapped);
    }
    pthread_mutex_unlock(&lock);
    return result;
}

static int post_read(void *handle, unsigned char *buffer, DWORD length, DWORD *read, OVERLAPPED *overlapped, CompletionRoutine routine)
{
    Handle *h;
    Read *r;
    int result;

    pthread_mutex_lock(&lock);
    h = lookup(handle);
    if (read != NULL)
        *read = 0;
    if (h == NULL)
        result = fail(ERROR_INVALID_HANDLE);
    else if (h->kind != CHANNEL)
        result = fail(ERROR_INVALID_FUNCTION);
    else if (buffer == NULL || (h->overlapped && overlapped == NULL) || (routine != NULL && !h->overlapped))
        result = fail(ERROR_INVALID_PARAMETER);
    else if (!h->overlapped)
    {
        /* synchronous: wait for a frame and take it here */
        Frame *f;
        DWORD count;
        while (h->frames == NULL)
            pthread_cond_wait(&changed, &lock);
        f = h->frames;
        if ((h->frames = f->next) == NULL)
            h->frames_tail = &h->frames;
        count = f->length < length ? (DWORD)f->length : length;
        memcpy(buffer, f->bytes, count);
        free(f);
        if (read != NULL)
            *read = count;
        if (overlapped != NULL)
        {
            overlapped->InternalHigh = count;
            overlapped->Internal = STATUS_SUCCESS;
            if (overlapped->hEvent != NULL)
                queue_completion(NULL, NULL, overlapped, count, overlapped->hEvent);
        }
        result = finish(1);
    }
    else
    {
        r = calloc(1, sizeof *r);
        r->buffer = buffer;
        r->length = length;
        r->overlapped = overlapped;
        r->routine = routine;
        r->issuer = thread_error();
        overlapped->InternalHigh = 0;
        overlapped->Internal = STATUS_PENDING;
        *h->reads_tail = r;
        h->reads_tail = &r->next;
        /* ReadFile reports the pending read as ERROR_IO_PENDING; ReadFileEx succeeds with ERROR_SUCCESS */
        set_error(routine == NULL ? ERROR_IO_PENDING : 0);
        match(h);
        result = finish(routine != NULL);
    }
    pthread_mutex_unlock(&lock);
    return result;
}

int ReadFile(void *handle, unsigned char *buffer, DWORD length, DWORD *read, OVERLAPPED *overlapped)
{
    return post_read(handle, buffer, length, read, overlapped, NULL);
}

int ReadFileEx(void *handle, unsigned char *buffer, DWORD length, OVERLAPPED *overlapped, CompletionRoutine routine)
{
    if (routine == NULL)
        return fail(ERROR_INVALID_PARAMETER);
    return post_read(handle, buffer, length, NULL, overlapped, routine);
}

int GetOverlappedResult(void *handle, OVERLAPPED *overlapped, DWORD *transferred, int wait)
{
    int result;

    pthread_mutex_lock(&lock);
    if (lookup(handle) == NULL)
        result = fail(ERROR_INVALID_HANDLE);
    else if (overlapped == NULL)
        result = fail(ERROR_INVALID_PARAMETER);
    else
    {
        while (wait && overlapped->Internal == STATUS_PENDING)
            pthread_cond_wait(&changed, &lock);
        if (overlapped->Internal == STATUS_PENDING)
            result = fail(ERROR_IO_INCOMPLETE);
        else if (overlapped->Internal == STATUS_CANCELLED)
        {
            if (transferred != NULL)
                *transferred = 0;
            result = fail(ERROR_OPERATION_ABORTED);
        }
        else
        {
            if (transferred != NULL)
                *transferred = (DWORD)overlapped->InternalHigh;
            result = finish(1);
        }
    }
    pthread_mutex_unlock(&lock);
    return result;
}

int CancelIoEx(void *handle, OVERLAPPED *overlapped)
{
    Handle *h;
    Read **link, *r;
    int cancelled = 0, result;

    pthread_mutex_lock(&lock);
    if ((h = lookup(handle)) == NULL)
        result = fail(ERROR_INVALID_HANDLE);
    else
    {
        for (link = &h->reads; (r = *link) != NULL;)
        {
            if (overlapped != NULL && r->overlapped != overlapped)
            {
                link = &r->next;
                continue;
            }
            *link = r->next;
            r->overlapped->InternalHigh = 0;
            r->overlapped->Internal = STATUS_CANCELLED;
            queue_completion(r->routine, r->issuer, r->overlapped, 0, r->routine == NULL ? r->overlapped->hEvent : NULL);
            free(r);
            cancelled = 1;
        }
        h->reads_tail = link;
        pthread_cond_broadcast(&changed);
        if (cancelled)
            set_error(0);
        result = cancelled ? finish(1) : fail(ERROR_NOT_FOUND);
    }
    pthread_mutex_unlock(&lock);
    return result;
}
