/*
 * Stand-in for the modem control lines (DTR, RTS, CTS...) of a serial port, for a pseudo-terminal
 * used as the serial cable (socat pty pair). Mono's SerialPort.Open sets DTR and RTS, and a pty
 * refuses those requests (ENOTTY), so the open fails. Loaded with LD_PRELOAD, this library lets
 * the line requests succeed on such a device (no line raised); every other request goes through.
 * Build: gcc -shared -fPIC -o serial_lines.so serial_lines.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*next_ioctl)(int, unsigned long, void *);
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);
    if (!next_ioctl)
        next_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    int result = next_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return result;
}
