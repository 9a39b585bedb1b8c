/* Stand-in for AmsHartDriverInterface.dll, the HART modem's vendor library (Windows): hart_open, hart_configure,
 * hart_subscribe, hart_register, hart_write, hart_read and hart_close on the simulated HART field devices
 * (shared/hart_device.c).
 * - hart_open("HART<n>") opens the modem on COM<n> when that is the port HKLM\HARDWARE\DEVICEMAP\SERIALCOMM
 *   maps the modem's serial device to (shared/hart_modem.h; read from Mono's registry store: MONO_REGISTRY_PATH,
 *   else /etc/mono/registry); any other name gives HDRV_INVALID_NAME. The id it gives names the open modem.
 * - hart_configure takes master type (0x80 primary, 0 secondary), baud rate code (384, 192, 96, 48, 24, 12, 6
 *   or 3, hundreds of baud), retries and preambles; another master type or baud rate gives HDRV_INVALID_PARAM.
 * - hart_subscribe takes the kinds of message wanted: 0x01 the responses to this master's requests.
 * - hart_register takes the window that is told of each received message and the message number posted to it.
 * - hart_write queues a request frame (with its caller's id) for the modem's own thread, which puts it on the
 *   loop, taking the time a 1200 baud line takes (11 bits a byte, the request, the device's turnaround, the
 *   reply with its preambles). The device's reply is the response to this master when its address carries
 *   this master's bit; it becomes a message with the request's id, type delimiter & 7 (6) and status 0.
 *   A request no reply to this master answers is sent again as often as the retries say, then ends as a
 *   message with the request's id, no frame and status HDRV_FAILURE (-1).
 *   A subscribed message is queued for hart_read and announced by posting the registered message number
 *   (wParam: the modem's id) to the registered window (windowpost.c).
 * - hart_read gives the oldest queued message, HDRV_EMPTY when none is queued; hart_close ends the id.
 * Messages are laid out as the caller's struct: 284 frame bytes, then size, type, id and status (16 bits each). */
#define _GNU_SOURCE
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>

#include "../shared/hart_device.h"
#include "../shared/hart_modem.h"
#include "hartdriver.h"

enum { HDRV_SUCCESS = 0, HDRV_FAILURE = -1, HDRV_INVALID_NAME = -2, HDRV_INVALID_HANDLE = -3,
       HDRV_INVALID_PARAM = -4, HDRV_FULL = -5, HDRV_EMPTY = -6 };

#define PAYLOAD 284
#define MAX_MODEMS 16
#define MAX_QUEUED 32
#define SUBSCRIBE_RESPONSES 0x01
#define PRIMARY_MASTER 0x80
#define PREAMBLES_FROM_SLAVE 5
#define TURNAROUND_MS 20
#define REPLY_TIMEOUT_MS 300

typedef struct { uint16_t master_type, baud_rate, num_retries, num_preambles; } HartConfig;
typedef struct { void *window; uint32_t message, mask, options; } HartRegistration;
typedef struct { uint8_t data[PAYLOAD]; int16_t size, type, id, status; } HartMsg;

typedef struct
{
    short id;                   /* 0: slot free */
    HartConfig config;
    uint8_t subscribed;
    void *window, *domain;
    uint32_t message;
    HartMsg received[MAX_QUEUED];
    int first, count;
} Modem;

typedef struct { short modem; HartMsg request; } Request;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t queued = PTHREAD_COND_INITIALIZER;
static Modem modems[MAX_MODEMS];
static short last_id;
static Request requests[MAX_QUEUED];
static int req_first, req_count, worker_started;

static Modem *find(short id)
{
    int i;
    for (i = 0; id > 0 && i < MAX_MODEMS; i++)
        if (modems[i].id == id)
            return &modems[i];
    return NULL;
}

/* The COM port SERIALCOMM maps the modem's serial device to (values.xml of the key in Mono's store). */
static int modem_port(char *port, size_t cap)
{
    const char *store = getenv("MONO_REGISTRY_PATH");
    char path[1024], text[8192], *p, *end;
    size_t n;
    FILE *f;

    snprintf(path, sizeof path, "%s/LocalMachine/hardware/devicemap/serialcomm/values.xml",
             store != NULL && *store != '\0' ? store : "/etc/mono/registry");
    if ((f = fopen(path, "rb")) == NULL)
        return 0;
    n = fread(text, 1, sizeof text - 1, f);
    fclose(f);
    text[n] = '\0';
    for (p = text; (p = strcasestr(p, "name=\"" HART_MODEM_SERIAL_DEVICE "\"")) != NULL; p++)
    {
        char *tag_end = strchr(p, '>');
        if (tag_end == NULL || tag_end[-1] == '/' || (end = strstr(tag_end, "</value>")) == NULL)
            return 0;
        n = (size_t)(end - tag_end - 1) < cap - 1 ? (size_t)(end - tag_end - 1) : cap - 1;
        memcpy(port, tag_end + 1, n);
        port[n] = '\0';
        return 1;
    }
    return 0;
}

static void line_time(size_t bytes, unsigned extra_ms)
{
    long ns = (long)(bytes * 11 * 1000000000LL / 1200) + extra_ms * 1000000L;
    struct timespec ts = { ns / 1000000000L, ns % 1000000000L };
    nanosleep(&ts, NULL);
}

/* One request on the loop, with its retries; the message that ends it. */
static void transact(const Request *r, uint8_t master_type, int retries, HartMsg *out)
{
    uint8_t reply[PAYLOAD];
    size_t n = 0;
    int attempt;

    memset(out, 0, sizeof *out);
    out->id = r->request.id;
    out->type = 6;
    out->status = HDRV_FAILURE;
    for (attempt = 0; attempt <= retries; attempt++)
    {
        line_time((size_t)r->request.size, 0);
        n = hart_device_transact(r->request.data, (size_t)r->request.size, reply, sizeof reply);
        if (n > 1 && (reply[1] & PRIMARY_MASTER) == master_type)
        {
            line_time(PREAMBLES_FROM_SLAVE + n, TURNAROUND_MS);
            memcpy(out->data, reply, n);
            out->size = (int16_t)n;
            out->type = reply[0] & 7;
            out->status = HDRV_SUCCESS;
            return;
        }
        line_time(0, REPLY_TIMEOUT_MS);
    }
}

static void *run(void *unused)
{
    (void)unused;
    for (;;)
    {
        Request r;
        HartMsg message;
        Modem *m;
        void *window = NULL, *domain = NULL;
        uint32_t number = 0;

        pthread_mutex_lock(&lock);
        while (req_count == 0)
            pthread_cond_wait(&queued, &lock);
        r = requests[req_first];
        req_first = (req_first + 1) % MAX_QUEUED;
        req_count--;
        m = find(r.modem);
        uint8_t master_type = m ? (uint8_t)m->config.master_type : 0;
        int retries = m ? m->config.num_retries : 0;
        pthread_mutex_unlock(&lock);
        if (m == NULL)
            continue;

        transact(&r, master_type, retries, &message);

        pthread_mutex_lock(&lock);
        if ((m = find(r.modem)) != NULL && (m->subscribed & SUBSCRIBE_RESPONSES) && m->count < MAX_QUEUED)
        {
            m->received[(m->first + m->count++) % MAX_QUEUED] = message;
            window = m->window;
            domain = m->domain;
            number = m->message;
        }
        pthread_mutex_unlock(&lock);
        if (window != NULL)
            post_window_message(domain, window, number, r.modem, 0);
    }
    return NULL;
}

int hart_open(const char *name, short *id)
{
    char port[32], wanted[32];
    const char *digits;
    int i, result = HDRV_FULL;

    if (name == NULL || id == NULL)
        return HDRV_INVALID_PARAM;
    if (strncasecmp(name, "HART", 4) != 0 || name[4] == '\0' || strlen(name) > 8)
        return HDRV_INVALID_NAME;
    for (digits = name + 4; *digits >= '0' && *digits <= '9'; digits++)
        ;
    snprintf(wanted, sizeof wanted, "COM%s", name + 4);
    if (*digits != '\0' || !modem_port(port, sizeof port) || strcasecmp(port, wanted) != 0)
        return HDRV_INVALID_NAME;
    pthread_mutex_lock(&lock);
    for (i = 0; i < MAX_MODEMS; i++)
        if (modems[i].id == 0)
        {
            memset(&modems[i], 0, sizeof modems[i]);
            last_id = last_id == 32767 ? 1 : last_id + 1;
            *id = modems[i].id = last_id;
            result = HDRV_SUCCESS;
            break;
        }
    pthread_mutex_unlock(&lock);
    return result;
}

int hart_configure(short id, const HartConfig *config)
{
    static const uint16_t bauds[] = { 384, 192, 96, 48, 24, 12, 6, 3 };
    Modem *m;
    int result = HDRV_INVALID_PARAM;
    size_t i;

    pthread_mutex_lock(&lock);
    if ((m = find(id)) == NULL)
        result = HDRV_INVALID_HANDLE;
    else if (config != NULL && (config->master_type == PRIMARY_MASTER || config->master_type == 0))
        for (i = 0; i < sizeof bauds / sizeof bauds[0]; i++)
            if (config->baud_rate == bauds[i])
            {
                m->config = *config;
                result = HDRV_SUCCESS;
            }
    pthread_mutex_unlock(&lock);
    return result;
}

int hart_subscribe(short id, uint8_t bits)
{
    Modem *m;
    pthread_mutex_lock(&lock);
    if ((m = find(id)) != NULL)
        m->subscribed = bits;
    pthread_mutex_unlock(&lock);
    return m ? HDRV_SUCCESS : HDRV_INVALID_HANDLE;
}

int hart_register(short id, const HartRegistration *registration)
{
    void *domain = window_domain();
    Modem *m;
    int result = HDRV_INVALID_HANDLE;

    pthread_mutex_lock(&lock);
    if ((m = find(id)) != NULL && registration == NULL)
        result = HDRV_INVALID_PARAM;
    else if (m != NULL)
    {
        m->window = registration->window;
        m->message = registration->message;
        m->domain = domain;
        result = HDRV_SUCCESS;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

int hart_write(short id, const HartMsg *message)
{
    pthread_t thread;
    int result = HDRV_SUCCESS;

    pthread_mutex_lock(&lock);
    if (find(id) == NULL)
        result = HDRV_INVALID_HANDLE;
    else if (message == NULL || message->size <= 0 || message->size > PAYLOAD)
        result = HDRV_INVALID_PARAM;
    else if (req_count == MAX_QUEUED)
        result = HDRV_FULL;
    else
    {
        Request *r = &requests[(req_first + req_count++) % MAX_QUEUED];
        r->modem = id;
        r->request = *message;
        if (!worker_started && pthread_create(&thread, NULL, run, NULL) == 0)
        {
            pthread_detach(thread);
            worker_started = 1;
        }
        pthread_cond_signal(&queued);
    }
    pthread_mutex_unlock(&lock);
    return result;
}

int hart_read(short id, HartMsg *message)
{
    Modem *m;
    int result = HDRV_SUCCESS;

    pthread_mutex_lock(&lock);
    if ((m = find(id)) == NULL)
        result = HDRV_INVALID_HANDLE;
    else if (message == NULL)
        result = HDRV_INVALID_PARAM;
    else if (m->count == 0)
        result = HDRV_EMPTY;
    else
    {
        *message = m->received[m->first];
        m->first = (m->first + 1) % MAX_QUEUED;
        m->count--;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

int hart_close(short id)
{
    Modem *m;
    pthread_mutex_lock(&lock);
    if ((m = find(id)) != NULL)
        m->id = 0;
    pthread_mutex_unlock(&lock);
    return m ? HDRV_SUCCESS : HDRV_INVALID_HANDLE;
}
