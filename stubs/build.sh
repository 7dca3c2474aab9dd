#!/bin/sh
# Builds the stand-ins into stubs/out/: every stubs/*.c into one shared library, which the
# DllImports find on LD_LIBRARY_PATH under each name the code imports (powrprof.dll finds
# libpowrprof.so; POWRPROF.DLL and kernel32 need their own names), and powercfg.exe for PATH.
set -e
cd "$(dirname "$0")"
mkdir -p out
gcc -shared -fPIC -O2 -Wall -o out/libpowrprof.so ./*.c
ln -sf libpowrprof.so out/POWRPROF.DLL
ln -sf libpowrprof.so out/libkernel32.so
install -m 755 powercfg.exe out/powercfg.exe
