#!/bin/sh
# run-bus.sh - starts the stand-in for the car's I-Bus serial device.
# Builds libfakeserial.so (LD_PRELOAD library that lets Mono's SerialPort open a pty) if
# needed, links the first free /dev/ttyUSB<n> to a new pty (needs root), and runs the
# feeder on its bus side. Prints how to start the program on it.
# usage: stubs/serial/run-bus.sh [FRAMES_FILE]   (frames from stdin if no file is given)
set -e
here=$(cd "$(dirname "$0")" && pwd)
so=$here/libfakeserial.so
if [ ! -f "$so" ] || [ "$here/fakeserial.c" -nt "$so" ]; then
    gcc -shared -fPIC -O2 -Wall -o "$so" "$here/fakeserial.c" -ldl
fi
n=0
while [ -e /dev/ttyUSB$n ] || [ -L /dev/ttyUSB$n ]; do n=$((n + 1)); done
state=${TMPDIR:-/tmp}/fakeserial-ttyUSB$n.state
echo "Start the program on this bus with:"
echo "  LD_PRELOAD=$so FAKESERIAL_STATE=$state xvfb-run -a mono out/MelmeZo.exe"
exec python3 "$here/feeder.py" /dev/ttyUSB$n "$state" "$@"
