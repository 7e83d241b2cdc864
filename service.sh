#!/usr/bin/env bash
# Starts stubs/UpdateServer over its sample folder (or $UPDATE_SERVER_ROOT) and the update service
# in the foreground; Enter or Ctrl+C stops both. Run bash build.sh first.
set -uo pipefail
cd "$(dirname "$0")"
. ./env.sh
root="${UPDATE_SERVER_ROOT:-$(pwd)/stubs/UpdateServer/sample}"
mono stubs/UpdateServer/bin/Debug/UpdateServer.exe "$root" 47806 &
server=$!; trap 'kill $server 2>/dev/null' EXIT
export http_proxy=http://127.0.0.1:47806
mono 003_DorriMex/bin/Debug/DorriMex.exe --console
