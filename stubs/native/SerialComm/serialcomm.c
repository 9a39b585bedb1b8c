/* Stand-in for libSerialComm, the handheld's native serial-link framework (framed, acknowledged
 * messages over /dev/ttymxcN between the i.MX host and the CDB measurement board).
 *
 * Instead of a UART this library carries the link to a simulated CDB board (cdbboard.c) that runs on
 * a worker thread: OpenSerialComm brings the link up (LinkEstablished), each XmitReq is handed to
 * the board, and the board's answer comes back through MsgRspPos (a confirmation message) or
 * MsgRspNeg (unique id + link status). The board also pushes unsolicited messages (status
 * indications) through MsgRcvInd. CloseSerialComm takes the link down (LinkBroken). */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include "cdbboard.h"

#define MAX_CLIENTS 8

/* ESerialCommStatus */
#define SC_SUCCESS 0x00
#define SC_FAILURE 0x01
#define SC_XMIT_QUEUE_FULL 0x02
#define SC_XMIT_PORT_CLOSED 0x03
#define SC_UNDEFINED_SERVICE 0x0B

typedef void (*cb_void)(void);
typedef void (*cb_msg)(void *pData, void *pUserId, uint16_t len);
typedef void (*cb_neg)(uint8_t uid, uint64_t status);
typedef uint8_t (*cb_pos)(void);
typedef void (*cb_log)(uint8_t prio, const uint16_t *tag, const uint16_t *text);

typedef struct {
    int created;
    int open;
    uint8_t port;
    uint32_t baud;
    cb_void linkBroken, linkEstablished;
    cb_msg msgRcvInd, msgRspPos;
    cb_neg msgRspNeg;
    cb_pos getUniqueIdPos, getMsgTypePos;
    cb_log log;
} client_t;

typedef enum { EV_REQ, EV_LINK_UP, EV_LINK_DOWN } ev_kind;

typedef struct event {
    ev_kind kind;
    uint8_t client;
    uint8_t uid;
    int rspExpected;
    uint16_t len;
    uint8_t *data;
    struct event *next;
} event_t;

#define QUEUE_MAX 256

static client_t clients[MAX_CLIENTS];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t cond = PTHREAD_COND_INITIALIZER;
static event_t *head, *tail;
static int queued;
static int worker_started;
static pthread_t worker;

static void to_utf16(const char *s, uint16_t *out, size_t n)
{
    size_t i;
    for (i = 0; i + 1 < n && s[i]; i++) out[i] = (uint8_t)s[i];
    out[i] = 0;
}

static void log_line(client_t *c, uint8_t prio, const char *text)
{
    uint16_t tag[16], msg[128];
    if (!c->log) return;
    to_utf16("SerialComm", tag, 16);
    to_utf16(text, msg, 128);
    c->log(prio, tag, msg);
}

/* Called by the board (on the worker thread) for an unsolicited message. */
void sc_push_indication(uint8_t client, const uint8_t *msg, uint16_t len)
{
    client_t *c;
    uint8_t *copy;
    if (client >= MAX_CLIENTS) return;
    c = &clients[client];
    if (!c->open || !c->msgRcvInd) return;
    copy = malloc(len);
    memcpy(copy, msg, len);
    c->msgRcvInd(copy, NULL, len);
    free(copy);
}

static void handle(event_t *ev)
{
    client_t *c = &clients[ev->client];
    uint8_t rsp[CDB_MAX_MSG];
    int rspLen, stateChanged = 0;
    uint8_t typePos = c->getMsgTypePos ? c->getMsgTypePos() : 0;
    uint8_t uidPos = c->getUniqueIdPos ? c->getUniqueIdPos() : 2;

    switch (ev->kind) {
    case EV_LINK_UP:
        cdb_board_link_up(ev->client);
        log_line(c, 4, "link established");
        if (c->linkEstablished) c->linkEstablished();
        cdb_board_announce(ev->client);
        break;
    case EV_LINK_DOWN:
        log_line(c, 4, "link broken");
        if (c->linkBroken) c->linkBroken();
        break;
    case EV_REQ:
        if (ev->len <= typePos || ev->len <= uidPos) {
            if (ev->rspExpected && c->msgRspNeg) c->msgRspNeg(ev->uid, SC_FAILURE);
            break;
        }
        rspLen = cdb_board_request(ev->client, ev->data, ev->len, typePos, rsp, sizeof rsp, &stateChanged);
        if (!ev->rspExpected) {
            if (stateChanged) cdb_board_announce(ev->client);
            break;
        }
        if (rspLen <= 0) {
            if (c->msgRspNeg) c->msgRspNeg(ev->uid, SC_UNDEFINED_SERVICE);
        } else {
            rsp[uidPos] = ev->uid;
            if (c->msgRspPos) c->msgRspPos(rsp, NULL, (uint16_t)rspLen);
        }
        if (stateChanged) cdb_board_announce(ev->client);
        break;
    }
}

/* The worker lives while there is work: it ends after 200 ms without events, so no native thread
 * is left behind in the host process (the next event starts a new one). */
static void *run(void *arg)
{
    (void)arg;
    for (;;) {
        event_t *ev;
        pthread_mutex_lock(&lock);
        while (!head) {
            struct timespec until;
            clock_gettime(CLOCK_REALTIME, &until);
            until.tv_nsec += 200 * 1000000L;
            if (until.tv_nsec >= 1000000000L) { until.tv_sec++; until.tv_nsec -= 1000000000L; }
            if (pthread_cond_timedwait(&cond, &lock, &until) != 0 && !head) {
                worker_started = 0;
                pthread_mutex_unlock(&lock);
                return NULL;
            }
        }
        ev = head;
        head = ev->next;
        if (!head) tail = NULL;
        queued--;
        pthread_mutex_unlock(&lock);
        handle(ev);
        free(ev->data);
        free(ev);
    }
    return NULL;
}

static int post(event_t *ev)
{
    pthread_mutex_lock(&lock);
    if (queued >= QUEUE_MAX) {
        pthread_mutex_unlock(&lock);
        free(ev->data);
        free(ev);
        return SC_XMIT_QUEUE_FULL;
    }
    if (!worker_started) {
        pthread_attr_t attr;
        pthread_attr_init(&attr);
        pthread_attr_setdetachstate(&attr, PTHREAD_CREATE_DETACHED);
        pthread_create(&worker, &attr, run, NULL);
        pthread_attr_destroy(&attr);
        worker_started = 1;
    }
    ev->next = NULL;
    if (tail) tail->next = ev; else head = ev;
    tail = ev;
    queued++;
    pthread_cond_signal(&cond);
    pthread_mutex_unlock(&lock);
    return SC_SUCCESS;
}

static event_t *new_event(ev_kind kind, uint8_t client)
{
    event_t *ev = calloc(1, sizeof *ev);
    ev->kind = kind;
    ev->client = client;
    return ev;
}

void ScClientBc_Create(uint8_t client)
{
    if (client >= MAX_CLIENTS) return;
    pthread_mutex_lock(&lock);
    memset(&clients[client], 0, sizeof clients[client]);
    clients[client].created = 1;
    pthread_mutex_unlock(&lock);
}

void ScClientBc_Dispose(uint8_t client)
{
    if (client >= MAX_CLIENTS) return;
    pthread_mutex_lock(&lock);
    clients[client].created = 0;
    clients[client].open = 0;
    pthread_mutex_unlock(&lock);
}

void ScClientBcCallbacks_Register(uint8_t client, void *linkBroken, void *linkEstablished,
    void *msgRcvInd, void *msgRspNeg, void *msgRspPos, void *getUniqueId, void *getMsgType, void *log)
{
    client_t *c;
    if (client >= MAX_CLIENTS) return;
    c = &clients[client];
    c->linkBroken = (cb_void)linkBroken;
    c->linkEstablished = (cb_void)linkEstablished;
    c->msgRcvInd = (cb_msg)msgRcvInd;
    c->msgRspNeg = (cb_neg)msgRspNeg;
    c->msgRspPos = (cb_msg)msgRspPos;
    c->getUniqueIdPos = (cb_pos)getUniqueId;
    c->getMsgTypePos = (cb_pos)getMsgType;
    c->log = (cb_log)log;
}

/* EPortId 0..7 are /dev/ttymxc0..7, 8 is the USB port; EBaudRate is the bit rate. */
void ScClientBc_OpenSerialComm(uint8_t client, uint8_t port, uint32_t baud, uint8_t chan)
{
    (void)chan;
    if (client >= MAX_CLIENTS || !clients[client].created || port > 8) return;
    if (baud != 19200 && baud != 38400 && baud != 57600 && baud != 115200) return;
    clients[client].port = port;
    clients[client].baud = baud;
    clients[client].open = 1;
    post(new_event(EV_LINK_UP, client));
}

void ScClientBc_CloseSerialComm(uint8_t client)
{
    if (client >= MAX_CLIENTS || !clients[client].open) return;
    clients[client].open = 0;
    post(new_event(EV_LINK_DOWN, client));
}

/* C# bool parameters arrive as 4-byte BOOLs. */
uint32_t ScClientBc_XmitReq(uint8_t client, uint8_t uid, void *data, uint16_t len, int32_t rspExpected,
    int32_t prependUid)
{
    event_t *ev;
    if (client >= MAX_CLIENTS || !clients[client].created) return SC_FAILURE;
    if (!clients[client].open) return SC_XMIT_PORT_CLOSED;
    if (data == NULL || len == 0 || len > CDB_MAX_MSG - 1) return SC_FAILURE;
    ev = new_event(EV_REQ, client);
    ev->uid = uid;
    ev->rspExpected = rspExpected != 0;
    if (prependUid) {
        ev->data = malloc(len + 1u);
        ev->data[0] = uid;
        memcpy(ev->data + 1, data, len);
        ev->len = (uint16_t)(len + 1);
    } else {
        ev->data = malloc(len);
        memcpy(ev->data, data, len);
        ev->len = len;
    }
    return (uint32_t)post(ev);
}
