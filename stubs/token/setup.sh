#!/bin/sh
# Stand-in for a smart card (PKCS#11 token) and its Windows host: builds the kernel32 shim
# (libkernel32.dll.so, stands in for kernel32.dll) and the ABI adapter (libp11adapter.so,
# stands in for the vendor's PKCS#11 DLL, forwarding to SoftHSM2), and initialises a fresh
# SoftHSM2 token with a user PIN and an SO PIN in a folder of its own.
# Usage: setup.sh [OUT_DIR]   (default: ${TMPDIR:-/tmp}/security-token)
# Needs: gcc, softhsm2 (softhsm2-util, libsofthsm2.so).
# Afterwards: card-library setting = OUT_DIR/libp11adapter.so; libkernel32.dll.so must be where
# .NET probes for kernel32.dll (next to Security.dll, or on LD_LIBRARY_PATH).
set -e
HERE=$(cd "$(dirname "$0")" && pwd)
OUT=${1:-${TMPDIR:-/tmp}/security-token}
LABEL=${TOKEN_LABEL:-SecurityTest}
USER_PIN=${TOKEN_USER_PIN:-123456}
SO_PIN=${TOKEN_SO_PIN:-12345678}

mkdir -p "$OUT"
OUT=$(cd "$OUT" && pwd)
gcc -shared -fPIC -O2 -o "$OUT/libkernel32.dll.so" "$HERE/kernel32_shim.c" -ldl
gcc -shared -fPIC -O2 -o "$OUT/libp11adapter.so" "$HERE/p11adapter.c" -ldl

rm -rf "$OUT/tokens"
mkdir -p "$OUT/tokens"
cat > "$OUT/softhsm2.conf" <<CONF
directories.tokendir = $OUT/tokens
objectstore.backend = file
log.level = ERROR
slots.removable = false
CONF
SOFTHSM2_CONF="$OUT/softhsm2.conf" softhsm2-util --init-token --free --label "$LABEL" \
    --so-pin "$SO_PIN" --pin "$USER_PIN" >/dev/null
echo "$OUT"
