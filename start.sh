#!/usr/bin/env bash
# Builds the program and the stand-ins, starts the portal replacement on 127.0.0.1:8765 with the
# sample data (or the data file given as $1), then starts the program on the browser-engine stand-in.
set -u
cd "$(dirname "$0")"
dotnet build stubs/Portal/Portal.csproj -v q -nologo > /dev/null || exit 1
dotnet build src/VelvoDor.csproj -v q -nologo > /dev/null || exit 1
dotnet stubs/Portal/bin/Debug/net10.0/Portal.dll "${1:-stubs/Portal/sample-data.json}" 8765 &
portal=$!
trap 'kill $portal 2>/dev/null' EXIT
for i in $(seq 1 100); do (echo > /dev/tcp/127.0.0.1/8765) 2>/dev/null && break; sleep 0.2; done
export VELVODOR_PORTAL=http://127.0.0.1:8765 MONO_BROWSER_ENGINE=webkit MONO_IOMAP=all
mono src/bin/Debug/net48/VelvoDor.exe
