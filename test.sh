#!/usr/bin/env bash
# Builds, then runs the xunit tests under Mono and Xvfb; the last line is "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
bash build.sh || exit 1
RUN_SCRATCH="$(mktemp -d)"; export RUN_SCRATCH
. ./env.sh
# The update-server stand-in, reached through http_proxy (README).
export UPDATE_SERVER_ROOT="$RUN_SCRATCH/www"; mkdir -p "$UPDATE_SERVER_ROOT"
mono stubs/UpdateServer/bin/Debug/UpdateServer.exe "$UPDATE_SERVER_ROOT" 47806 > "$RUN_SCRATCH/updateserver.log" 2>&1 &
server=$!; trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/47806) 2>/dev/null && break; sleep 0.2; done
export http_proxy=http://127.0.0.1:47806
runner=$(ls -d ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
timeout 1800 xvfb-run -a mono "$runner" tests/bin/Debug/Tests.dll -noshadow -parallel none -xml "$RUN_SCRATCH/results.xml" 2>&1 | tee "$RUN_SCRATCH/out.txt"
python3 - "$RUN_SCRATCH/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    r = ET.parse(sys.argv[1]).getroot().find("assembly")
    p, f, s = int(r.get("passed")), int(r.get("failed")) + int(r.get("errors", "0")), int(r.get("skipped"))
except Exception:
    p, f, s = 0, 1, 0
print(f"{p} passed, {f} failed" + (f", {s} skipped" if s else ""))
sys.exit(0 if f == 0 and p > 0 else 1)
PY
