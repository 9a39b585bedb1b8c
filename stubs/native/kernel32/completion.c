/* Stand-in for the completion side of kernel32's overlapped I/O (Windows), used by the HART modem driver
 * stand-in (hartmodem.c): per-thread last errors, and a completion thread that sets the OVERLAPPED's event
 * of a finished ReadFile/WriteFile and runs the completion routine of a finished ReadFileEx.
 * On Windows the routine runs as an APC on the thread that called ReadFileEx, once that thread waits
 * alertably. Under Mono the code's waits are Mono's own, not Windows' alertable waits, so the routine runs
 * on the completion thread instead, with Marshal's last error set to the issuing thread's last error (what
 * GetLastWin32Error gives inside the routine on Windows); a routine whose thread has ended is dropped, as
 * Windows drops the APCs of an ended thread. The events are Mono's own wait handles: they are set through
 * Mono's embedding API (System.Threading.NativeEventCalls.SetEvent_internal), found in the running process
 * with dlsym; the completion thread is attached to Mono only while it completes. */
#include <dlfcn.h>
#include <pthread.h>
#include <stdlib.h>

#include "hartmodem.h"

static pthread_key_t error_key;
static pthread_once_t error_once = PTHREAD_ONCE_INIT;
static __thread ThreadError *current_error;

static void thread_ended(void *record)
{
    ((ThreadError *)record)->alive = 0;
}

static void make_error_key(void)
{
    pthread_key_create(&error_key, thread_ended);
}

ThreadError *thread_error(void)
{
    if (current_error == NULL)
    {
        pthread_once(&error_once, make_error_key);
        current_error = calloc(1, sizeof *current_error);
        current_error->alive = 1;
        pthread_setspecific(error_key, current_error);
    }
    return current_error;
}

/* The few Mono embedding functions the completion thread needs. */
static struct
{
    int bound;
    void *(*get_root_domain)(void);
    void *(*thread_attach)(void *domain);
    void (*thread_detach)(void *thread);
    void *(*get_corlib)(void);
    void *(*class_from_name)(void *image, const char *name_space, const char *name);
    void *(*method_from_name)(void *klass, const char *name, int param_count);
    void *(*runtime_invoke)(void *method, void *obj, void **params, void **exc);
    void *set_event;       /* System.Threading.NativeEventCalls.SetEvent_internal(IntPtr) */
    void *set_last_error;  /* System.Runtime.InteropServices.Marshal.SetLastWin32Error(int) */
} mono;

/* Looks up the embedding functions the completion thread attaches with. */
static int find_mono(void)
{
    if (mono.runtime_invoke == NULL)
    {
        *(void **)&mono.get_root_domain = dlsym(RTLD_DEFAULT, "mono_get_root_domain");
        *(void **)&mono.thread_attach = dlsym(RTLD_DEFAULT, "mono_thread_attach");
        *(void **)&mono.thread_detach = dlsym(RTLD_DEFAULT, "mono_thread_detach");
        *(void **)&mono.get_corlib = dlsym(RTLD_DEFAULT, "mono_get_corlib");
        *(void **)&mono.class_from_name = dlsym(RTLD_DEFAULT, "mono_class_from_name");
        *(void **)&mono.method_from_name = dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
        *(void **)&mono.runtime_invoke = dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
    }
    return mono.get_root_domain && mono.thread_attach && mono.thread_detach && mono.get_corlib
        && mono.class_from_name && mono.method_from_name && mono.runtime_invoke;
}

/* Looks up the two methods once, on a thread attached to Mono. */
static int bind_mono(void)
{
    if (mono.bound)
        return mono.bound > 0;
    mono.bound = -1;
    void *events = mono.class_from_name(mono.get_corlib(), "System.Threading", "NativeEventCalls");
    void *marshal = mono.class_from_name(mono.get_corlib(), "System.Runtime.InteropServices", "Marshal");
    if (events == NULL || marshal == NULL)
        return 0;
    mono.set_event = mono.method_from_name(events, "SetEvent_internal", 1);
    mono.set_last_error = mono.method_from_name(marshal, "SetLastWin32Error", 1);
    if (mono.set_event == NULL || mono.set_last_error == NULL)
        return 0;
    mono.bound = 1;
    return 1;
}

typedef struct Completion
{
    struct Completion *next;
    CompletionRoutine routine;
    ThreadError *issuer;
    OVERLAPPED *overlapped;
    DWORD transferred;
    void *event;
} Completion;

static pthread_mutex_t queue_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t queue_filled = PTHREAD_COND_INITIALIZER;
static Completion *queue_head, **queue_tail = &queue_head;
static int worker_started;

static void complete(Completion *c)
{
    void *exc = NULL;

    if (c->routine != NULL)
    {
        if (!c->issuer->alive)
            return;
        if (mono.bound > 0)
        {
            int error = (int)c->issuer->value;
            void *args[1] = { &error };
            mono.runtime_invoke(mono.set_last_error, NULL, args, &exc);
        }
        /* a read ended by CancelIoEx (STATUS_CANCELLED) reports ERROR_OPERATION_ABORTED */
        c->routine(c->overlapped->Internal == 0xC0000120u ? 995 : 0, c->transferred, c->overlapped);
    }
    else if (c->event != NULL && mono.bound > 0)
    {
        void *args[1] = { &c->event };
        mono.runtime_invoke(mono.set_event, NULL, args, &exc);
    }
}

static void *completion_thread(void *unused)
{
    (void)unused;
    pthread_mutex_lock(&queue_lock);
    for (;;)
    {
        while (queue_head == NULL)
            pthread_cond_wait(&queue_filled, &queue_lock);
        Completion *batch = queue_head;
        queue_head = NULL;
        queue_tail = &queue_head;
        pthread_mutex_unlock(&queue_lock);

        void *attached = find_mono() ? mono.thread_attach(mono.get_root_domain()) : NULL;
        if (attached != NULL)
            bind_mono();
        while (batch != NULL)
        {
            Completion *next = batch->next;
            complete(batch);
            free(batch);
            batch = next;
        }
        if (attached != NULL)
            mono.thread_detach(attached);

        pthread_mutex_lock(&queue_lock);
    }
    return NULL;
}

void queue_completion(CompletionRoutine routine, ThreadError *issuer, OVERLAPPED *overlapped, DWORD transferred, void *event)
{
    Completion *c = calloc(1, sizeof *c);
    pthread_t thread;

    c->routine = routine;
    c->issuer = issuer;
    c->overlapped = overlapped;
    c->transferred = transferred;
    c->event = event;
    pthread_mutex_lock(&queue_lock);
    *queue_tail = c;
    queue_tail = &c->next;
    if (!worker_started && pthread_create(&thread, NULL, completion_thread, NULL) == 0)
    {
        pthread_detach(thread);
        worker_started = 1;
    }
    pthread_cond_signal(&queue_filled);
    pthread_mutex_unlock(&queue_lock);
}
