#!/bin/sh
# Builds everything, stubs included, and runs the tests under Xvfb.
set -e
cd "$(dirname "$0")"
gcc -shared -fPIC -I/usr/include/mono-2.0 -o stubs/ole32/libole32.so stubs/ole32/ole32.c
dotnet build tests
export LD_LIBRARY_PATH="$PWD/stubs/ole32" MONO_PATH="$PWD/stubs/AddOnServer/bin"
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Tests.dll -parallel none
