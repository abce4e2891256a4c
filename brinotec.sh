#!/usr/bin/env bash
# Builds, starts, stops and tests Brinotec: the host (Brinotec.Host) under Debian's fastcgi-mono-server4 behind
# nginx on 127.0.0.1, over the PostgreSQL stand-in of stubs/database. Run files and logs go to .run/.
#   ./brinotec.sh start   build, start the database and the host, print the address
#   ./brinotec.sh stop    stop the host and the database
#   ./brinotec.sh test    build, start, run every test project of Brinotec.sln, stop; ends with "N passed, N failed"
set -euo pipefail

repo="$(cd "$(dirname "$0")" && pwd)"
run="$repo/.run"
app="$repo/Brinotec.Host"
port=55480          # nginx (Brinotec.Host/nginx.conf)
fastcgi_port=55490  # fastcgi-mono-server4, reached by nginx only
export BRINOTEC_URL="http://127.0.0.1:$port/"
export BRINOTEC_LOG="$run/brinotec.log"

build() {
    dotnet build "$repo/Brinotec.sln" -nologo -v q
}

alive() { [ -s "$1" ] && kill -0 "$(cat "$1" 2>/dev/null)" 2>/dev/null; }

stop_pid() {
    if alive "$1"; then
        kill "$(cat "$1")"
        for _ in $(seq 50); do alive "$1" || break; sleep 0.2; done
        alive "$1" && kill -9 "$(cat "$1")"
    fi
    rm -f "$1"
}

stop_host() {
    stop_pid "$run/nginx/nginx.pid"
    stop_pid "$run/fastcgi.pid"
}

stop() {
    stop_host
    "$repo/stubs/database/stop.sh"
    echo "host stopped"
}

start() {
    stop_host
    mkdir -p "$run/nginx"
    "$repo/stubs/database/start.sh"

    (cd "$app" && exec nohup fastcgi-mono-server4 /applications=/:"$app" /socket=tcp:127.0.0.1:$fastcgi_port \
        </dev/null >"$run/fastcgi.log" 2>&1) &
    echo $! >"$run/fastcgi.pid"
    nginx -p "$run/nginx/" -c "$app/nginx.conf" -e "$run/nginx/error.log"

    # The first request starts the application (WebActivator, kernel, module configuration).
    for _ in $(seq 60); do
        if [ "$(curl -s --max-time 120 "${BRINOTEC_URL}KeepAlive" || true)" = true ]; then
            echo "Brinotec host on $BRINOTEC_URL (log: $BRINOTEC_LOG)"
            return 0
        fi
        alive "$run/fastcgi.pid" || break
        sleep 2
    done
    echo "the host did not answer ${BRINOTEC_URL}KeepAlive; see $run/fastcgi.log and $BRINOTEC_LOG" >&2
    stop >/dev/null
    return 1
}

run_tests() {
    build
    start
    rm -rf "$run/TestResults"
    set +e
    # xunit runs each test assembly in the test host's own application domain: Mono now and then fails to load
    # assemblies into, or crashes unloading, the extra domain xunit would make.
    dotnet test "$repo/Brinotec.sln" --no-build -nologo --logger trx --results-directory "$run/TestResults" \
        -- xUnit.AppDomain=denied
    status=$?
    set -e
    stop
    passed=0 failed=0
    for trx in "$run"/TestResults/*.trx; do
        [ -f "$trx" ] || continue
        counters="$(grep -o '<Counters [^>]*>' "$trx")"
        passed=$((passed + $(sed 's/.* passed="\([0-9]*\)".*/\1/' <<<"$counters")))
        failed=$((failed + $(sed 's/.* failed="\([0-9]*\)".*/\1/' <<<"$counters")))
    done
    [ "$status" = 0 ] || [ "$failed" != 0 ] || failed=1
    echo "$passed passed, $failed failed"
    [ "$failed" = 0 ]
}

case "${1:-}" in
    start) build && start ;;
    stop) stop ;;
    test) run_tests ;;
    *) echo "usage: $0 start|stop|test" >&2; exit 2 ;;
esac
