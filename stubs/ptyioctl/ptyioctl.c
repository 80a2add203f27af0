/* Stand-in for the modem lines of a real serial port, so that Mono's SerialPort can open a pseudo-terminal
 * (a socat link such as /dev/ttyUSBCOM0). Loaded with LD_PRELOAD: ioctl() goes to the real call first; only when
 * that fails with ENOTTY on one of the four modem-line requests (TIOCMGET, TIOCMSET, TIOCMBIS, TIOCMBIC), which a
 * pty refuses, does it answer with success, keeping the lines set (DTR, RTS) in one value per process. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int modem_lines;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int result;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result != -1 || errno != ENOTTY || arg == 0)
        return result;

    switch (request) {
    case TIOCMGET: *(int *)arg = modem_lines; break;
    case TIOCMSET: modem_lines = *(int *)arg; break;
    case TIOCMBIS: modem_lines |= *(int *)arg; break;
    case TIOCMBIC: modem_lines &= ~*(int *)arg; break;
    default: return result;
    }
    errno = 0;
    return 0;
}
