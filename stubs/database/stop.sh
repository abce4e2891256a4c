#!/usr/bin/env bash
# Stand-in for the Caché database server: stops the project's PostgreSQL cluster in <repo>/.run/pg (data kept).
set -euo pipefail

here="$(cd "$(dirname "$0")" && pwd)"
data="$(cd "$here/../.." && pwd)/.run/pg"
run() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }

if [ -s "$data/PG_VERSION" ] && run /usr/lib/postgresql/15/bin/pg_ctl -D "$data" status >/dev/null 2>&1; then
    run /usr/lib/postgresql/15/bin/pg_ctl -D "$data" -m fast -w stop >/dev/null
    echo "database stopped"
fi
