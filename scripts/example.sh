#!/usr/bin/env bash
# Runs the example program (it plays the web front end) under Mono against a fresh database.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/mono.sh
bash scripts/db.sh
dotnet build example/Example.csproj -nologo -v q
mono example/bin/Debug/net48/Example.exe
