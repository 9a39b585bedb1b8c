/* Stand-in for libHartCommStk.so, the handheld's HART master stack ("Avenger") that sends HART frames
   through the SPI HART modem. Here the loop holds the simulated HART field devices of
   stubs/native/shared/hart_device.c (PT-301 and LT-2140). SendHartMsg queues the frame; the stack's own thread puts it on the
   loop, taking the time a 1200 baud line takes (11 bits a byte, the request, the device's turnaround, the
   reply with its preambles), and reports the device's reply through the registered event callback:
   type 3 (slave to secondary master) or 1 (slave to primary master), after the master bit of the reply's
   address. A frame no device answers gives no event (the caller's timeout runs); the logging callback is
   told of it as a warning. */
#include <pthread.h>
#include <stdint.h>
#include <string.h>
#include <time.h>

#include "../shared/hart_device.h"

typedef void (*event_callback)(uint8_t type, const uint8_t *data, uint16_t length);
typedef void (*logging_callback)(uint8_t type, const char *message);

/* AvengerDriver.AvengerErrorCodes */
enum { ERR_SUCCESS = 0, ERR_AVENGER_CONFIG = 7, ERR_OVERFLOW = 9, ERR_NOT_INITIALIZED = 12 };
/* AvengerDriver.HartMessageTypes */
enum { MSG_SLAVE_TO_PRIMARY = 1, MSG_SLAVE_TO_SECONDARY = 3 };
/* System.Diagnostics.TraceEventType, as the logging callback reads the type */
enum { LOG_WARNING = 4 };

#define QUEUE_LEN 8
#define MAX_FRAME 300
#define PREAMBLES_FROM_SLAVE 5
#define TURNAROUND_MS 20

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t cond = PTHREAD_COND_INITIALIZER;
static pthread_t worker;
static int initialized, stopping;
static uint32_t last_error = ERR_NOT_INITIALIZED;
static event_callback on_event;
static logging_callback on_log;

static struct { uint8_t frame[MAX_FRAME]; uint16_t len; } queue[QUEUE_LEN];
static int q_head, q_count;

static void line_time(size_t bytes, unsigned extra_ms)
{
    long ns = (long)(bytes * 11 * 1000000000LL / 1200) + extra_ms * 1000000L;
    struct timespec ts = { ns / 1000000000L, ns % 1000000000L };
    nanosleep(&ts, NULL);
}

static void *run(void *arg)
{
    uint8_t frame[MAX_FRAME], reply[MAX_FRAME];
    uint16_t len;
    size_t n;
    (void)arg;

    for (;;) {
        pthread_mutex_lock(&lock);
        while (!stopping && q_count == 0)
            pthread_cond_wait(&cond, &lock);
        if (stopping) {
            pthread_mutex_unlock(&lock);
            return NULL;
        }
        len = queue[q_head].len;
        memcpy(frame, queue[q_head].frame, len);
        q_head = (q_head + 1) % QUEUE_LEN;
        q_count--;
        pthread_mutex_unlock(&lock);

        line_time(len, 0);
        n = hart_device_transact(frame, len, reply, sizeof reply);
        if (n == 0) {
            if (on_log)
                on_log(LOG_WARNING, "HART stack: no slave response");
            continue;
        }
        line_time(PREAMBLES_FROM_SLAVE + n, TURNAROUND_MS);
        /* the reply's first address byte carries the master bit of the master it answers */
        pthread_mutex_lock(&lock);
        if (!stopping && on_event)
            on_event((reply[1] & 0x80) ? MSG_SLAVE_TO_PRIMARY : MSG_SLAVE_TO_SECONDARY, reply, (uint16_t)n);
        pthread_mutex_unlock(&lock);
    }
}

int InitializeAvenger(event_callback eventCallback, const char *spiDevice, uint8_t spiChannelSelect, logging_callback loggingCallback)
{
    (void)spiChannelSelect;
    pthread_mutex_lock(&lock);
    if (initialized) {
        pthread_mutex_unlock(&lock);
        return 1;
    }
    if (eventCallback == NULL || spiDevice == NULL || spiDevice[0] == '\0') {
        last_error = ERR_AVENGER_CONFIG;
        pthread_mutex_unlock(&lock);
        return 0;
    }
    on_event = eventCallback;
    on_log = loggingCallback;
    stopping = 0;
    q_head = q_count = 0;
    if (pthread_create(&worker, NULL, run, NULL) != 0) {
        last_error = ERR_AVENGER_CONFIG;
        pthread_mutex_unlock(&lock);
        return 0;
    }
    initialized = 1;
    last_error = ERR_SUCCESS;
    pthread_mutex_unlock(&lock);
    return 1;
}

int SendHartMsg(const uint8_t *hartRequestMsg, uint16_t size, uint8_t numRetries)
{
    int slot;
    (void)numRetries;                           /* the simulated loop never garbles a frame */
    pthread_mutex_lock(&lock);
    if (!initialized) {
        last_error = ERR_NOT_INITIALIZED;
        pthread_mutex_unlock(&lock);
        return 0;
    }
    if (hartRequestMsg == NULL || size == 0 || size > MAX_FRAME || q_count == QUEUE_LEN) {
        last_error = ERR_OVERFLOW;
        pthread_mutex_unlock(&lock);
        return 0;
    }
    slot = (q_head + q_count) % QUEUE_LEN;
    memcpy(queue[slot].frame, hartRequestMsg, size);
    queue[slot].len = size;
    q_count++;
    last_error = ERR_SUCCESS;
    pthread_cond_signal(&cond);
    pthread_mutex_unlock(&lock);
    return 1;
}

void ShutdownAvenger(void)
{
    pthread_mutex_lock(&lock);
    if (!initialized) {
        pthread_mutex_unlock(&lock);
        return;
    }
    stopping = 1;
    pthread_cond_signal(&cond);
    pthread_mutex_unlock(&lock);
    pthread_join(worker, NULL);
    pthread_mutex_lock(&lock);
    initialized = 0;
    on_event = NULL;
    on_log = NULL;
    last_error = ERR_NOT_INITIALIZED;
    pthread_mutex_unlock(&lock);
}

uint32_t GetLastAvengerError(void)
{
    uint32_t e;
    pthread_mutex_lock(&lock);
    e = last_error;
    pthread_mutex_unlock(&lock);
    return e;
}
