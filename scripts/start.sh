#!/usr/bin/env bash
# Starts the game: PostgreSQL and the game server first when they are not running, then the host,
# which runs the player loop from the boot scene. Arguments go to the host (--seconds N to stop after N seconds).
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/services.sh start
export http_proxy="${http_proxy:-http://127.0.0.1:${GAME_SERVER_PORT:-8765}}"
exec dotnet run --project host/Host.csproj -- "$@"
