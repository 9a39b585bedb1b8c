/* Stand-in for AmsHartDriverInterface.dll (Windows): what its driver side (hartdriver.c) and its window side (windowpost.c) share. */
#ifndef AMSHARTDRIVER_H
#define AMSHARTDRIVER_H

#include <stdint.h>

/* Mono's application domain of the calling (managed) thread, where the window it registers lives;
   NULL outside Mono. */
void *window_domain(void);

/* Posts message (wparam, lparam) to a Windows Forms window of that domain; 0 when it can't be posted. */
int post_window_message(void *domain, void *window, uint32_t message, intptr_t wparam, intptr_t lparam);

#endif
