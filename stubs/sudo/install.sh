#!/bin/sh
# install.sh - plugs the sudo stand-in (stubs/sudo/sudo) in at /usr/bin/sudo, only where this
# machine has no sudo of its own (an earlier copy of the stand-in is replaced). Needs root.
# The stand-in then logs each command line to $MELMEZO_SUDO_LOG or /tmp/melmezo-sudo.log.
set -e
here=$(cd "$(dirname "$0")" && pwd)
if [ -e /usr/bin/sudo ] && ! grep -q "MelmeZo's stand-in" /usr/bin/sudo 2>/dev/null; then
	echo "install.sh: /usr/bin/sudo is a real sudo; the stand-in is not plugged in" >&2
	exit 0
fi
if command -v sudo >/dev/null && [ "$(command -v sudo)" != /usr/bin/sudo ]; then
	echo "install.sh: $(command -v sudo) is a sudo of this machine; the stand-in is not plugged in" >&2
	exit 0
fi
install -m 755 "$here/sudo" /usr/bin/sudo
echo "sudo stand-in at /usr/bin/sudo, logging to ${MELMEZO_SUDO_LOG:-/tmp/melmezo-sudo.log}"
