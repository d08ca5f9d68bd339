#!/bin/sh
# Builds the native stand-ins into $1: LedHost.dll and LedWin.dll (the display device and its window, ELF files under
# their Windows names) and kernel32.dll.so (Windows' loader). Their exports are exactly the names the C# wrappers map
# in $2/LedHostCS.cs and $2/LedWinCS.cs: one name table; a name mapped there and missing here fails the link.
set -e
out=$1
cs=$2
src=$(dirname "$0")
mkdir -p "$out"
for lib in LedHost:vxl_ LedWin:lw_; do
    name=${lib%%:*}
    prefix=${lib#*:}
    { echo "{ global:"; grep -o "\"$prefix[a-z0-9_]*\"" "$cs/${name}CS.cs" | tr -d '"' | sed 's/$/;/'; echo "local: *; };"; } > "$out/$name.map"
    gcc -shared -fPIC -O2 -Wall -o "$out/$name.dll" "$src/$name.c" -lm -Wl,--version-script="$out/$name.map" -Wl,--no-undefined-version
done
gcc -shared -fPIC -O2 -Wall -o "$out/kernel32.dll.so" "$src/kernel32.c" -ldl
