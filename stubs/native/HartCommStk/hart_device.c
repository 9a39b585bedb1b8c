/* The simulated HART field device, compiled into this stand-in library (see ../shared/hart_device.h). */
#include "../shared/hart_device.c"
