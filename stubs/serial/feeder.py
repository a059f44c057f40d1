#!/usr/bin/env python3
"""feeder.py - bus side of the stand-in for the car's I-Bus serial device.

Owns the master side of a pty whose slave is linked as LINK (e.g. /dev/ttyUSB0), so the
program's port auto-search finds it. Writes the frames the user gives it to the bus, one
frame per line in hex (e.g. "50 04 68 32 11 1F"); a "|" between bytes splits the frame
into two writes 0.2 s apart (e.g. "50 04 68 | 32 11 1F"). Frames are written as given:
the checksum is not filled in or checked. Text after "#" and blank lines are ignored.
Prints "<<" and the bytes in hex the program sends (its probe is CC 04 AC 00 01 65), and
the RTS/DTR/CTS lines each time they change in STATEFILE, where libfakeserial.so keeps them.

usage: feeder.py LINK STATEFILE [FRAMES_FILE]   (frames from stdin if no file is given)
Normally started by run-bus.sh.
"""
import os, select, signal, sys, threading, time, tty

GAP = 0.2  # seconds after each write, so separate lines arrive as separate reads


def log(text):
    print(time.strftime("%H:%M:%S ") + text, flush=True)


def parse(line):
    """Returns the frame's parts (lists of bytes) or raises ValueError."""
    parts = [[int(tok, 16) for tok in part.split()] for part in line.split("|")]
    if any(not p for p in parts) or any(b > 0xFF or b < 0 for p in parts for b in p):
        raise ValueError("need hex bytes 00-FF, '|' only between bytes")
    return parts


def feed(master, source):
    for line in source:
        line = line.split("#", 1)[0].strip()
        if not line:
            continue
        try:
            parts = parse(line)
        except ValueError as e:
            log("!! not a frame (%s): %s" % (e, line))
            continue
        for part in parts:
            os.write(master, bytes(part))
            time.sleep(GAP)
        log(">> " + " | ".join(" ".join("%02X" % b for b in p) for p in parts))
    log("-- end of input; still serving the bus, stop with Ctrl-C")


def main():
    if len(sys.argv) not in (3, 4):
        sys.exit(__doc__)
    link, state = sys.argv[1], sys.argv[2]
    master, slave = os.openpty()
    tty.setraw(slave)  # no echo or line editing before the program sets the port up
    # the slave stays open here, so bytes fed while the program has the port closed
    # wait in the pty until it opens it again
    os.symlink(os.ttyname(slave), link)
    with open(state, "w") as f:  # the lines start low, as on a device just plugged in
        f.write("RTS=0 DTR=0 CTS=0\n")

    def stop(*_):
        if os.path.islink(link) and os.readlink(link) == os.ttyname(slave):
            os.remove(link)
        sys.exit(0)
    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)
    signal.signal(signal.SIGHUP, stop)

    log("bus on %s -> %s, lines in %s" % (link, os.ttyname(slave), state))
    source = open(sys.argv[3]) if len(sys.argv) == 4 else sys.stdin
    threading.Thread(target=feed, args=(master, source), daemon=True).start()

    seen = ""
    while True:
        if select.select([master], [], [], 0.1)[0]:
            data = os.read(master, 4096)
            log("<< " + " ".join("%02X" % b for b in data))
        try:
            with open(state) as f:
                now = f.read().strip()
        except FileNotFoundError:
            now = ""
        if now and now != seen:
            log("lines: " + now)
            seen = now


if __name__ == "__main__":
    main()
