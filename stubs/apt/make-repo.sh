#!/bin/sh
# make-repo.sh - MelmeZo's stand-in for the program's package source (an apt server).
# Builds two tiny packages with dpkg-deb (melmezo-demo, which has a conffile, and
# melmezo-extras) into a local file-based apt repository at ROOT/melmezo/unstable, points
# apt at it with /etc/apt/sources.list.d/melmezo.list (the file Config's Tools and
# MelmeZo.Environment.Ubuntu read) and lets apt read it. apt itself is the real Debian one.
# Needs root and dpkg-dev. The packages only install a text file each.
# usage: stubs/apt/make-repo.sh [ROOT]   (default /var/local/melmezo-apt)
set -e
root=${1:-/var/local/melmezo-apt}
repo=$root/melmezo/unstable
list=/etc/apt/sources.list.d/melmezo.list
work=$(mktemp -d)
trap 'rm -rf "$work"' EXIT
mkdir -p "$repo"

# package NAME VERSION DESCRIPTION [CONFFILE]
package() {
	d=$work/$1
	mkdir -p "$d/DEBIAN" "$d/usr/share/doc/$1"
	echo "$3" > "$d/usr/share/doc/$1/README"
	if [ -n "$4" ]; then
		mkdir -p "$d$(dirname "$4")"
		echo "# $1 settings" > "$d$4"
		echo "$4" > "$d/DEBIAN/conffiles"
	fi
	cat > "$d/DEBIAN/control" <<CONTROL
Package: $1
Version: $2
Section: misc
Priority: optional
Architecture: all
Maintainer: MelmeZo Team <team@melmezo.example>
Description: $3
 A tiny package of MelmeZo's stand-in package source.
CONTROL
	dpkg-deb --root-owner-group --build "$d" "$repo/${1}_${2}_all.deb" >/dev/null
}

package melmezo-demo 1.0 "MelmeZo demo add-in" /etc/melmezo-demo.conf
package melmezo-extras 1.0 "MelmeZo extra skins"

(cd "$repo" && dpkg-scanpackages --multiversion . /dev/null > Packages 2>/dev/null && gzip -9kf Packages)
echo "deb [trusted=yes] file:$repo ./" > "$list"
# Reads only this source, so no network is needed.
apt-get update -o Dir::Etc::sourcelist="$list" -o Dir::Etc::sourceparts=- -o APT::Get::List-Cleanup=0 >/dev/null
echo "package source $repo, listed in $list"
