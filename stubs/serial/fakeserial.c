/*
 * fakeserial.c - LD_PRELOAD part of the stand-in for the car's I-Bus serial device.
 *
 * Mono 6.8's SerialPort (libMonoPosixHelper.so) cannot drive a pseudo-terminal:
 *  - ioctl TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC fail with ENOTTY on a pty;
 *  - glibc's tcsetattr reports EINVAL when the pty drops the even-parity bit (PARENB).
 * This library answers those calls on a pty slave as a serial port would: it keeps the
 * RTS/DTR lines it is given (CTS follows RTS) and accepts the termios without the parity
 * bits. The lines are kept as "RTS=x DTR=x CTS=x" in the file named by FAKESERIAL_STATE
 * (in memory if it is unset), so they outlive one open of the port, as a device's would,
 * and the feeder (feeder.py) prints each change. Other fds and calls are passed through.
 * Built by run-bus.sh: gcc -shared -fPIC -o libfakeserial.so fakeserial.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <termios.h>
#include <unistd.h>

static int lines; /* TIOCM_RTS | TIOCM_DTR | TIOCM_CTS, used when FAKESERIAL_STATE is unset */

/* Unix98 pty slaves (/dev/pts/N) have majors 136-143 on Linux. */
static int is_pty_slave(int fd)
{
    struct stat st;
    if (fstat(fd, &st) != 0 || !S_ISCHR(st.st_mode)) return 0;
    return major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

static int get_lines(void)
{
    const char *path = getenv("FAKESERIAL_STATE");
    int rts = 0, dtr = 0, cts = 0;
    FILE *f;

    if (!path || !*path || !(f = fopen(path, "r"))) return lines;
    if (fscanf(f, "RTS=%d DTR=%d CTS=%d", &rts, &dtr, &cts) == 3)
        lines = (rts ? TIOCM_RTS : 0) | (dtr ? TIOCM_DTR : 0) | (cts ? TIOCM_CTS : 0);
    fclose(f);
    return lines;
}

static void set_lines(int v)
{
    const char *path = getenv("FAKESERIAL_STATE");
    char tmp[4096], text[64];
    int fd, n;

    v &= TIOCM_RTS | TIOCM_DTR;
    if (v & TIOCM_RTS) v |= TIOCM_CTS; /* CTS follows RTS */
    lines = v;
    if (!path || !*path) return;
    /* write then rename, so the feeder never reads a half-written file */
    snprintf(tmp, sizeof tmp, "%s.tmp", path);
    n = snprintf(text, sizeof text, "RTS=%d DTR=%d CTS=%d\n",
                 !!(v & TIOCM_RTS), !!(v & TIOCM_DTR), !!(v & TIOCM_CTS));
    fd = open(tmp, O_WRONLY | O_CREAT | O_TRUNC, 0644);
    if (fd < 0) return;
    if (write(fd, text, n) == n) { close(fd); rename(tmp, path); }
    else close(fd);
}

int ioctl(int fd, unsigned long req, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int r, saved;

    va_start(ap, req);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl) real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    r = real_ioctl(fd, req, arg);
    if (r != -1 || (errno != ENOTTY && errno != EINVAL)) return r;
    if (req != TIOCMGET && req != TIOCMSET && req != TIOCMBIS && req != TIOCMBIC) return r;
    saved = errno;
    if (!arg || !is_pty_slave(fd)) { errno = saved; return r; }

    switch (req) {
    case TIOCMGET: *(int *)arg = get_lines(); break;
    case TIOCMSET: set_lines(*(int *)arg); break;
    case TIOCMBIS: set_lines(get_lines() | *(int *)arg); break;
    case TIOCMBIC: set_lines(get_lines() & ~*(int *)arg); break;
    }
    return 0;
}

int tcsetattr(int fd, int act, const struct termios *t)
{
    static int (*real_tcsetattr)(int, int, const struct termios *);
    struct termios nopar;
    int r;

    if (!real_tcsetattr) real_tcsetattr = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");

    r = real_tcsetattr(fd, act, t);
    if (r == 0 || errno != EINVAL || !t || !is_pty_slave(fd)) return r;
    /* a pty carries no parity: set the rest and report success */
    nopar = *t;
    nopar.c_cflag &= ~(PARENB | PARODD | CMSPAR);
    return real_tcsetattr(fd, act, &nopar);
}
