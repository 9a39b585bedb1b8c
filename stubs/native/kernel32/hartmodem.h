/* Shared by the HART modem kernel driver stand-in (hartmodem.c) and its completion side (completion.c). */
#ifndef KERNEL32_HARTMODEM_H
#define KERNEL32_HARTMODEM_H

#include <stdint.h>

typedef uint32_t DWORD;

/* Windows' OVERLAPPED (the layout of .NET's NativeOverlapped). */
typedef struct
{
    uintptr_t Internal;      /* NTSTATUS of the operation, STATUS_PENDING while it runs */
    uintptr_t InternalHigh;  /* bytes transferred */
    DWORD Offset;
    DWORD OffsetHigh;
    void *hEvent;
} OVERLAPPED;

typedef void (*CompletionRoutine)(DWORD error, DWORD transferred, OVERLAPPED *overlapped);

/* Windows keeps one last error per thread; this is the calling thread's. Its record stays valid after the
   thread ends (alive is then 0), so a completion routine queued for the thread can still look at it. */
typedef struct
{
    DWORD value;
    volatile int alive;
} ThreadError;

ThreadError *thread_error(void);

/* Queues the completion of an overlapped operation: a completion routine to run as the issuing thread's
   APC would (with that thread's last error), or an event to set. Runs on the completion thread. */
void queue_completion(CompletionRoutine routine, ThreadError *issuer, OVERLAPPED *overlapped, DWORD transferred, void *event);

#endif
