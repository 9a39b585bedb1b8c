/* The simulated HART field device behind the HART modem library stand-in (hartdriver.c). */
#include "../shared/hart_device.c"
