#!/usr/bin/env bash
# Builds everything and runs all the tests, with PostgreSQL and the game server started first.
set -euo pipefail
cd "$(dirname "$0")/.."
bash scripts/services.sh start
dotnet test Game.slnx -nologo
