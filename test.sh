#!/usr/bin/env bash
# Prepares what the tests need where it is missing, builds the solution and runs every test.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v mono >/dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete >/dev/null
fi

dotnet build BelteTix.NIR.sln
dotnet test BelteTix.NIR.sln --no-build
