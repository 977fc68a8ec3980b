#!/bin/bash
# Builds everything and runs the tests under Mono (the README's one test command).
set -e
cd "$(dirname "$0")"
dotnet build DockingApp.sln
# Device stand-ins: the USB camera library (built with gcc) and the dock (sshd in a private namespace).
[ -f stubs/NvUSB/build.sh ] && bash stubs/NvUSB/build.sh
run=()
[ -f stubs/dock/run.sh ] && run=(bash stubs/dock/run.sh)
set +e
"${run[@]}" dotnet test DockingApp.sln --no-build -m:1 2>&1 | tee /tmp/dockingapp-test.log
rc=${PIPESTATUS[0]}
set -e
# One closing line with the totals of all test assemblies.
awk '/(Passed|Failed)!/ { for (i = 1; i <= NF; i++) { if ($i == "Failed:") f += $(i+1); if ($i == "Passed:") p += $(i+1) } }
     END { printf "%d passed, %d failed\n", p, f }' /tmp/dockingapp-test.log
exit $rc
