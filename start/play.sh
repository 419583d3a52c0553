#!/usr/bin/env bash
# Builds the game if needed, starts the game's server stand-in on a loopback port with the example
# message, points http_proxy at it and plays the game on the console. Usage: start/play.sh [DATA_FOLDER]
set -e
cd "$(dirname "$0")/.."
dotnet build start/Start.csproj -nologo -v q >&2
dotnet build stubs/GameServer/GameServer.csproj -nologo -v q >&2
port=${PORT:-18765}
mono stubs/GameServer/bin/Debug/net48/GameServer.exe "$port" start/message.json >/dev/null &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 100); do (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.1; done
http_proxy=http://127.0.0.1:$port mono start/bin/Debug/net48/Start.exe "${1:-save}"
