#!/usr/bin/env bash
# Starts the app: builds, starts the resource server stand-in on a free loopback port with the sample data,
# points VELDAREX_SERVER at it and runs the player, which reads commands from this terminal.
# Usage: ./run.sh [scene]    (scene: StartNull (default), Main, SlamDemo)
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Veldarex.sln -nologo -v q >/dev/null
log=$(mktemp)
sleep infinity | dotnet stubs/ResourceServer/bin/Debug/net10.0/ResourceServer.dll --data stubs/ResourceServer/data >"$log" &
server=$!
trap 'pkill -P $$ sleep 2>/dev/null; kill $server 2>/dev/null; rm -f "$log"' EXIT
for _ in $(seq 100); do grep -q "listening on" "$log" && break; sleep 0.1; done
export VELDAREX_SERVER=$(sed -n 's/.*listening on //p' "$log")
export PLAYER_DATA=${PLAYER_DATA:-$PWD/player-data}
echo "resource server: $VELDAREX_SERVER, device storage: $PLAYER_DATA"
dotnet stubs/Player/bin/Debug/net10.0/Player.dll "$@"
