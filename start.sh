#!/usr/bin/env bash
# Starts the server stand-in on 127.0.0.1 and then the device with the app. The device prints the
# screen and reads commands from standard input; the data of both lie in .device/ (DEVICE_DATA).
set -euo pipefail
export LANG=en_US.UTF-8
cd "$(dirname "$0")"
dotnet build SyraRix.sln -nologo -v q >/dev/null
data="${DEVICE_DATA:-$PWD/.device}"
port="${PORT:-8085}"
mkdir -p "$data/home" "$data/server"
mono stubs/RenreLioServer/bin/Debug/net48/RenreLioServer.exe "$port" "$data/server" > "$data/server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for _ in $(seq 50); do grep -q listening "$data/server.log" 2>/dev/null && break; sleep 0.1; done
HOME="$data/home" mono stubs/Android/Device/bin/Debug/net48/device.exe "$@"
