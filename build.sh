#!/usr/bin/env bash
# Builds everything: installs Mono (and what the runs need) when missing, the native stand-ins, then All.sln.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null 2>&1 || ! command -v xvfb-run >/dev/null 2>&1; then
  apt-get update && apt-get install -y mono-complete xvfb xauth libgdiplus
fi
command -v gcc >/dev/null 2>&1 || { apt-get update && apt-get install -y gcc; }
if [ -f stubs/rdk/build.sh ]; then bash stubs/rdk/build.sh; fi
dotnet build All.sln -c Debug -nologo -v minimal
