#!/usr/bin/env bash
# Stand-in for the Caché database server: starts the project's PostgreSQL 15 cluster in <repo>/.run/pg on
# 127.0.0.1:55432 and recreates one database per <Server> of the host's Config/Facilities.xml (Namespace =
# database, UserName/Password = its owner) from the NN-*.sql files of this folder, in name order.
# Safe to run again: the cluster is kept, the databases are dropped and loaded anew.
set -euo pipefail

here="$(cd "$(dirname "$0")" && pwd)"
repo="$(cd "$here/../.." && pwd)"
bin=/usr/lib/postgresql/15/bin
data="$repo/.run/pg"
port=55432
facilities="$repo/Brinotec.Host/Config/Facilities.xml"

# PostgreSQL refuses to run as root, so root runs the cluster as the postgres user.
run() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }
sql() { PGOPTIONS="-c client_min_messages=warning" run "$bin/psql" -X -q -h "$data" -p "$port" -v ON_ERROR_STOP=1 "$@"; }

if [ ! -s "$data/PG_VERSION" ]; then
    mkdir -p "$data"
    [ "$(id -u)" = 0 ] && chown postgres: "$data"
    chmod 700 "$data"
    run "$bin/initdb" -D "$data" -E UTF8 --locale=C.UTF-8 --auth-local=peer --auth-host=scram-sha-256 >/dev/null
    cat >>"$data/postgresql.conf" <<EOF
listen_addresses = '127.0.0.1'
port = $port
unix_socket_directories = '$data'
EOF
fi

if ! run "$bin/pg_ctl" -D "$data" status >/dev/null 2>&1; then
    run "$bin/pg_ctl" -D "$data" -l "$data/server.log" -w start >/dev/null
fi

# One database per <Server>: its Namespace, UserName and Password, in document order.
names=(brinotec) users=(brinotec) passwords=(brinotec)
if [ -f "$facilities" ]; then
    mapfile -t names < <(sed -n 's:.*<Namespace>\(.*\)</Namespace>.*:\1:p' "$facilities")
    mapfile -t users < <(sed -n 's:.*<UserName>\(.*\)</UserName>.*:\1:p' "$facilities")
    mapfile -t passwords < <(sed -n 's:.*<Password>\(.*\)</Password>.*:\1:p' "$facilities")
fi

for i in "${!names[@]}"; do
    db="${names[$i]}" user="${users[$i]}" password="${passwords[$i]}"
    sql -d postgres -v db="$db" -v user="$user" -v password="$password" <<'EOF'
select format('create role %I', :'user') where not exists (select from pg_roles where rolname = :'user') \gexec
alter role :"user" with login password :'password';
drop database if exists :"db" with (force);
create database :"db" owner :"user";
EOF
    for file in $(cd "$here" && LC_ALL=C ls [0-9][0-9]-*.sql); do
        sql -d "$db" -c "set role \"$user\"" -f "$here/$file"
    done
    echo "database $db ready on 127.0.0.1:$port (user $user)"
done
