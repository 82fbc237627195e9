#!/usr/bin/env bash
# Starts (start) or stops (stop) PostgreSQL and the game server stand-in, for the tests and the game.
# Settings: GAME_SERVER_PORT (default 8765), GAME_DB (the server's connection string; the password
# below is set for the local user postgres).
set -euo pipefail
cd "$(dirname "$0")/.."
port="${GAME_SERVER_PORT:-8765}"
pidfile="${TMPDIR:-/tmp}/game-server-$port.pid"

listening() { (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; }

start() {
    if ! command -v pg_lsclusters >/dev/null 2>&1; then
        apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
    fi
    read -r pgver pgname _ < <(pg_lsclusters -h | head -1)
    if ! listening 5432; then pg_ctlcluster "$pgver" "$pgname" start; fi
    for _ in $(seq 30); do listening 5432 && break; sleep 1; done
    su postgres -c "psql -q -c \"alter user postgres password 'postgres'\"" >/dev/null
    su postgres -c "psql -tAc \"select 1 from pg_database where datname = 'game'\"" | grep -q 1 || su postgres -c "createdb game"
    su postgres -c "PGOPTIONS='-c client_min_messages=warning' psql -q -v ON_ERROR_STOP=1 -d game" < stubs/GameServer/schema.sql >/dev/null
    if ! listening "$port"; then
        dotnet build -nologo -v q stubs/GameServer/GameServer.csproj >/dev/null
        GAME_SERVER_PORT="$port" nohup dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll >"${TMPDIR:-/tmp}/game-server-$port.log" 2>&1 &
        echo $! > "$pidfile"
        for _ in $(seq 60); do listening "$port" && break; sleep 0.5; done
    fi
    listening "$port" || { echo "game server did not start" >&2; exit 1; }
    echo "PostgreSQL and the game server (127.0.0.1:$port) are running"
}

stop() {
    if [ -f "$pidfile" ]; then kill "$(cat "$pidfile")" 2>/dev/null || true; rm -f "$pidfile"; fi
    if command -v pg_lsclusters >/dev/null 2>&1; then
        read -r pgver pgname _ < <(pg_lsclusters -h | head -1)
        pg_ctlcluster "$pgver" "$pgname" stop 2>/dev/null || true
    fi
}

"${1:-start}"
