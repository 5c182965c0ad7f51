#!/usr/bin/env bash
# Builds the program, the stand-ins and the tests, starts the portal replacement, runs the tests
# under mono inside xvfb-run, and ends with the line "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
dotnet build stubs/Portal/Portal.csproj -v q -nologo || exit 1
dotnet build tests/VelvoDor.Tests.csproj -v q -nologo || exit 1
# the amounts are parsed with the current culture, as in the program: the tests expect a dot as decimal mark
export VELVODOR_PORTAL=http://127.0.0.1:8765 MONO_BROWSER_ENGINE=webkit MONO_IOMAP=all LANG=C.UTF-8
dotnet stubs/Portal/bin/Debug/net10.0/Portal.dll stubs/Portal/sample-data.json 8765 > tests/bin/portal.log 2>&1 &
portal=$!
trap 'kill $portal 2>/dev/null' EXIT
for i in $(seq 1 100); do (echo > /dev/tcp/127.0.0.1/8765) 2>/dev/null && break; sleep 0.2; done
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/bin/Debug/net48/VelvoDor.Tests.dll -parallel none -noshadow "$@" | tee tests/bin/xunit.log
n() { grep -Eo "$1: [0-9]+" tests/bin/xunit.log | tail -n 1 | grep -Eo '[0-9]+' || echo 0; }
total=$(n Total); failed=$(( $(n Failed) + $(n Errors) )); skipped=$(n Skipped)
echo "$(( total - $(n Failed) - skipped )) passed, $failed failed"
[ "$failed" -eq 0 ] && [ "$total" -gt 0 ]
