/* The simulated HART field device behind the HART modem's kernel driver stand-in (hartmodem.c). */
#include "../shared/hart_device.c"
