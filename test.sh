#!/usr/bin/env bash
# Builds, starts the services on a fresh database, runs the tests against them as a client, stops
# the services and exits with the tests' status.
set -uo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
cd "$ROOT"
dotnet build tests/Tests.csproj -nologo -v q || exit 1
FRESH=1 setsid ./start.sh > /dev/null 2>&1 &
server=$!
for i in $(seq 1 120); do
    curl -s -o /dev/null -m 5 http://127.0.0.1:8099/Authentication/Authentication.svc && break
    sleep 1
done
dotnet test tests/Tests.csproj --no-build
status=$?
kill -TERM -- -$server 2>/dev/null
wait $server
exit $status
