/* The simulated HART modem as Windows knows it, shared by the stand-ins of the libraries that reach it
   (setupapi enumerates its function driver, kernel32 opens it): the device interface of its function
   driver and the name of its serial device, which HKLM\HARDWARE\DEVICEMAP\SERIALCOMM maps to the
   modem's COM port. */
#ifndef HART_MODEM_H
#define HART_MODEM_H

/* Device interface class of the modem's function driver, {DD2540C5-808A-4461-89FE-9CCE766B8E77}. */
#define HART_MODEM_FDO_GUID_BYTES 0xC5, 0x40, 0x25, 0xDD, 0x8A, 0x80, 0x61, 0x44, 0x89, 0xFE, 0x9C, 0xCE, 0x76, 0x6B, 0x8E, 0x77

/* Path of the one present interface of that class. */
#define HART_MODEM_FDO_PATH "\\\\?\\root#hartmodem#0000#{dd2540c5-808a-4461-89fe-9cce766b8e77}"

/* The modem's serial device, as a value name under SERIALCOMM. */
#define HART_MODEM_SERIAL_DEVICE "\\Device\\HartModem0"

#endif
