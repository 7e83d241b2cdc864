#!/usr/bin/env bash
# Builds the native render-kit stand-in into stubs/rdk/librdk.so (found through LD_LIBRARY_PATH, env.sh).
set -euo pipefail
cd "$(dirname "$0")"
gcc -shared -fPIC -O2 -Wall -o librdk.so rdk.c
