#!/bin/sh
# install.sh - plugs the pacmd and amixer stand-ins in at /usr/bin, each only where the machine
# has no such program (the code calls /usr/bin/pacmd and /usr/bin/amixer by full path), and
# puts the example card description at /var/lib/melmezo/sound-cards if none is there.
# Needs root. usage: stubs/sound/install.sh
set -e
here=$(cd "$(dirname "$0")" && pwd)
for tool in pacmd amixer; do
	# A link left by an earlier run from another clone is renewed.
	case "$(readlink "/usr/bin/$tool" 2>/dev/null)" in
	*/stubs/sound/$tool) ln -sfn "$here/$tool" "/usr/bin/$tool" ;;
	*) [ -e "/usr/bin/$tool" ] || ln -s "$here/$tool" "/usr/bin/$tool" ;;
	esac
done
if [ ! -e /var/lib/melmezo/sound-cards ]; then
	mkdir -p /var/lib/melmezo
	cp "$here/cards.example" /var/lib/melmezo/sound-cards
fi
