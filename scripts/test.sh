#!/usr/bin/env bash
# Builds the library and runs the tests under Mono against a fresh database.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/mono.sh
bash scripts/db.sh
dotnet test tests/IPOBL.Tests/IPOBL.Tests.csproj --logger "console;verbosity=normal" "$@"
