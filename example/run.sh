#!/bin/sh
# The start: builds the game, runs the time server stand-in (stubs/TimeServer) on a free loopback
# port beside it, then the game, which reads its commands from standard input. The server stops
# when the game ends. Saves go to $UNITY_PERSISTENT_DATA_PATH (default: ./save).
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$root/example/Example.csproj" -nologo -v q -clp:ErrorsOnly >&2
dotnet build "$root/stubs/TimeServer/TimeServer.csproj" -nologo -v q -clp:ErrorsOnly >&2
address=$(mktemp)
dotnet "$root/stubs/TimeServer/bin/Debug/net10.0/TimeServer.dll" 0 > "$address" &
server=$!
trap 'kill $server 2>/dev/null; rm -f "$address"' EXIT
while [ ! -s "$address" ]; do sleep 0.1; done
export TIME_SERVER_URL="$(head -n 1 "$address")"
export UNITY_PERSISTENT_DATA_PATH="${UNITY_PERSISTENT_DATA_PATH:-$root/save}"
dotnet "$root/example/bin/Debug/net10.0/Example.dll"
