/* Stand-in for MonoPosixHelper's set_signal (Mono's System.IO.Ports.SerialPortStream), so that a
 * pseudo terminal can serve as a serial line: Mono opens a serial port by setting DTR and RTS
 * through TIOCMGET/TIOCMSET, a pty has no modem lines, Linux answers ENOTTY, and Mono 6.8 (which
 * only accepts EINVAL there) refuses to open it. This version does the same work on real serial
 * lines and treats a line without modem control as set. The library is linked against
 * libMonoPosixHelper.so, so every other function resolves there; ModbusDevice.PtyPair maps
 * "MonoPosixHelper" to this library in-process. */
#include <errno.h>
#include <sys/ioctl.h>
#include <termios.h>

/* Mono's SerialSignal values */
enum { SIGNAL_NONE = 0, SIGNAL_CD = 1, SIGNAL_CTS = 2, SIGNAL_DSR = 4, SIGNAL_DTR = 8, SIGNAL_RTS = 16 };

static int signal_code(int signal)
{
    switch (signal) {
    case SIGNAL_CD: return TIOCM_CAR;
    case SIGNAL_CTS: return TIOCM_CTS;
    case SIGNAL_DSR: return TIOCM_DSR;
    case SIGNAL_DTR: return TIOCM_DTR;
    case SIGNAL_RTS: return TIOCM_RTS;
    default: return 0;
    }
}

int set_signal(int fd, int signal, int value)
{
    int signals;
    int expected = signal_code(signal);

    if (ioctl(fd, TIOCMGET, &signals) == -1) {
        /* no modem lines (pseudo terminal) */
        if (errno == EINVAL || errno == ENOTTY)
            return 1;
        return -1;
    }
    if (((signals & expected) != 0) == (value != 0))
        return 1;
    if (value)
        signals |= expected;
    else
        signals &= ~expected;
    if (ioctl(fd, TIOCMSET, &signals) == -1)
        return -1;
    return 1;
}
