/* Stand-in for the modem lines of a real serial port (part of the device stand-in, see device.sh).
   A pty has no DTR/RTS/CTS lines, so Mono's SerialPort.Open fails there with "Inappropriate ioctl for device"
   when it sets DTR and RTS. Preloaded (LD_PRELOAD) into mono, this lets the modem-line ioctls succeed on a
   pty: setting lines does nothing, reading them reports none set. Every other ioctl is passed on unchanged. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    void *arg;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    int result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY) {
        switch (request) {
        case TIOCMGET:
            *(int *)arg = 0;
            return 0;
        case TIOCMSET:
        case TIOCMBIS:
        case TIOCMBIC:
            return 0;
        }
    }
    return result;
}
