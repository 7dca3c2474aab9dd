#!/bin/sh
# Builds the stand-ins in stubs/ and every part, then runs the tests under Mono, with the
# stand-ins found on LD_LIBRARY_PATH and PATH.
set -e
cd "$(dirname "$0")"
stubs/build.sh
dotnet build VelneTro.sln
MONO_IOMAP=all LD_LIBRARY_PATH="$PWD/stubs/out${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}" PATH="$PWD/stubs/out:$PATH" \
    dotnet test tests/PMHelperTests.csproj --no-build "$@"
