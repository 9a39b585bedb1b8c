/* The simulated HART field devices shared by the HART stand-ins (the handheld's HART stack libHartCommStk,
   the HART modem's kernel driver inside the kernel32 stand-in, the modem library AmsHartDriverInterface):
   two slaves on one loop (PT-301 and LT-2140), each with its own state, answering master frames from that
   state. Each stand-in library compiles hart_device.c into itself (a one-line C file in its folder:
   #include "../shared/hart_device.c"), so each library has its own devices. The folder "shared" is not a
   library of its own. */
#ifndef HART_DEVICE_H
#define HART_DEVICE_H

#include <stddef.h>

/* Answers one frame a master sends: request/len is the whole frame (0xFF preambles allowed, then the
   delimiter, the short or long address, the command, the byte count, the data and the check byte).
   The reply frame (delimiter first, no preambles, correct check byte) is written to reply (room for
   cap bytes, 300 are enough) and its length returned; 0 when no device answers (a frame for no device's
   address, a bad check byte, a frame that is not a master's request). Thread-safe. */
size_t hart_device_transact(const unsigned char *request, size_t len, unsigned char *reply, size_t cap);

#endif
