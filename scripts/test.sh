#!/usr/bin/env bash
# The test command: sets everything up (setup.sh) with the web host (start-web.sh), runs every
# test, and stops what it started.
source "$(dirname "${BASH_SOURCE[0]}")/setup.sh"
trap 'bash "$ROOT/scripts/stop.sh"' EXIT
source "$ROOT/scripts/start-web.sh"

set +e
dotnet test "$ROOT/CPool.sln" --no-build -nologo 2>&1 | tee "$RUN/test.log"
status=${PIPESTATUS[0]}
count() { grep -oE "$1: +[0-9]+" "$RUN/test.log" | awk '{ n += $2 } END { print n + 0 }'; }
echo "tests: $(count Passed) passed, $(count Failed) failed"
exit $status
