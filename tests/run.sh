#!/usr/bin/env bash
# Builds both programs, the licence API stand-in and the tests, then runs every test: the app's
# and the engine's under Mono and Xvfb, the service's under dotnet. Ends with "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")/.."
export SOLDANO_API_URL=http://127.0.0.1:5099 SOLDANO_PING_HOST=127.0.0.1 MONO_IOMAP=all

for project in src/SOLDANO src/RennoLin stubs/LicenseApiStub tests/SOLDANO.Tests tests/RennoLin.Tests; do
    dotnet build "$project" -nologo -v q || exit 1
done

out=$(mktemp -d)
packages=$(dotnet nuget locals global-packages -l | sed 's/^[^:]*: *//')
(cd tests/SOLDANO.Tests/bin/Debug/net48 &&
    timeout 900 xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" SOLDANO.Tests.dll) | tee "$out/app.txt"
app_rc=${PIPESTATUS[0]}
timeout 900 dotnet test tests/RennoLin.Tests --no-build -nologo | tee "$out/service.txt"
service_rc=${PIPESTATUS[0]}

count() { grep -o "$1:[[:space:]]*[0-9]*" "$2" | tail -1 | grep -o '[0-9]*$' || echo 0; }
total=$(( $(count Total "$out/app.txt") + $(count Total "$out/service.txt") ))
failed=$(( $(count Failed "$out/app.txt") + $(count Errors "$out/app.txt") + $(count Failed "$out/service.txt") ))
skipped=$(( $(count Skipped "$out/app.txt") + $(count Skipped "$out/service.txt") ))
if [ "$app_rc" -ne 0 ] || [ "$service_rc" -ne 0 ]; then [ "$failed" -eq 0 ] && failed=1; fi
echo "$((total - failed - skipped)) passed, $failed failed, $skipped skipped"
[ "$failed" -eq 0 ] && [ "$total" -gt 0 ]
