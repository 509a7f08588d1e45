/* Test aid, not part of the program: an LD_PRELOAD library for running Scanalyzer under Mono against
 * the scanner stand-in (scanner_standin.py). Mono's SerialPort reads and sets the modem lines when it
 * opens a port; on a pseudo-terminal Linux answers those ioctls with ENOTTY, so Open fails. Where the
 * kernel refuses them, this library answers TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC from a per-descriptor
 * copy of the lines instead. Every other call passes through unchanged.
 * Build: gcc -shared -fPIC -O2 -o stubs/libptyshim.so stubs/ptyshim.c -ldl
 * Use:   LD_PRELOAD=$PWD/stubs/libptyshim.so mono src/bin/Debug/net48/Scanalyzer.exe */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int lines[4096];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    int rc = real_ioctl(fd, request, arg);
    if (rc == 0 || (errno != ENOTTY && errno != EINVAL) || fd < 0 || fd >= 4096)
        return rc;
    int *bits = (int *)arg;
    switch (request)
    {
    case TIOCMGET: *bits = lines[fd]; return 0;
    case TIOCMSET: lines[fd] = *bits; return 0;
    case TIOCMBIS: lines[fd] |= *bits; return 0;
    case TIOCMBIC: lines[fd] &= ~*bits; return 0;
    }
    return rc;
}
