#!/usr/bin/env bash
# Builds the program, the stand-ins and the tests, starts the portal replacement, runs the tests
# under mono inside xvfb-run, and ends with the line "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
dotnet build stubs/Portal/Portal.csproj -v q -nologo || exit 1
dotnet build tests/VelvoDor.Tests.csproj -v q -nologo || exit 1
export VELVODOR_PORTAL=http://127.0.0.1:8765 MONO_BROWSER_ENGINE=webkit MONO_IOMAP=all
dotnet stubs/Portal/bin/Debug/net10.0/Portal.dll stubs/Portal/sample-data.json 8765 > tests/bin/portal.log 2>&1 &
portal=$!
trap 'kill $portal 2>/dev/null' EXIT
sleep 2
xvfb-run -a mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe \
  tests/bin/Debug/net48/VelvoDor.Tests.dll -parallel none -noshadow "$@" | tee tests/bin/xunit.log
n() { grep -Eo "$1: [0-9]+" tests/bin/xunit.log | tail -n 1 | grep -Eo '[0-9]+' || echo 0; }
total=$(n Total); failed=$(( $(n Failed) + $(n Errors) )); skipped=$(n Skipped)
echo "$(( total - $(n Failed) - skipped )) passed, $failed failed"
[ "$failed" -eq 0 ] && [ "$total" -gt 0 ]
