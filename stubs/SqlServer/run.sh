#!/usr/bin/env bash
# Starts/stops the SQL Server STAND-IN (not the real server): a throw-away PostgreSQL 15 cluster
# loaded with db/schema.sql, and the TDS front (this folder) on 127.0.0.1:1433 in front of it.
#   bash stubs/SqlServer/run.sh start     fresh cluster in $STATE (default /tmp/comercial-pg), port 5433
#   bash stubs/SqlServer/run.sh stop      stops both and removes $STATE
# Environment: TDS_PORT (1433), PG_PORT (5433), STATE, TDS_LOG=1 (log every rewritten statement).
set -u
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/../.." && pwd)
STATE=${STATE:-/tmp/comercial-pg}
PG_PORT=${PG_PORT:-5433}
TDS_PORT=${TDS_PORT:-1433}
PGBIN=${PGBIN:-/usr/lib/postgresql/15/bin}
DB=comercial
as_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }

stop() {
  if [ -f "$STATE/tds.pid" ]; then kill "$(cat "$STATE/tds.pid")" 2>/dev/null; rm -f "$STATE/tds.pid"; fi
  if [ -f "$STATE/data/postmaster.pid" ]; then
    as_pg "$PGBIN/pg_ctl" -D "$STATE/data" -m immediate -w stop > /dev/null 2>&1 ||
      kill -9 "$(head -1 "$STATE/data/postmaster.pid")" 2>/dev/null
  fi
  rm -rf "$STATE"
}

start() {
  stop
  mkdir -p "$STATE" && chmod 755 "$STATE"
  [ "$(id -u)" = 0 ] && chown postgres "$STATE"
  as_pg "$PGBIN/initdb" -D "$STATE/data" -U postgres -A trust -E UTF8 --locale=C.UTF-8 > "$STATE/initdb.log" 2>&1 ||
    { cat "$STATE/initdb.log" >&2; return 1; }
  as_pg "$PGBIN/pg_ctl" -D "$STATE/data" -l "$STATE/pg.log" -w \
    -o "-p $PG_PORT -k $STATE -c listen_addresses='' -c fsync=off -c DateStyle='ISO, MDY'" start > /dev/null ||
    { cat "$STATE/pg.log" >&2; return 1; }
  psql -h "$STATE" -p "$PG_PORT" -U postgres -q -c "CREATE DATABASE $DB" postgres || return 1
  psql -h "$STATE" -p "$PG_PORT" -U postgres -q -v ON_ERROR_STOP=1 -d $DB -f "$root/db/schema.sql" > "$STATE/schema.log" 2>&1 ||
    { cat "$STATE/schema.log" >&2; return 1; }
  dotnet build "$here/SqlServer.csproj" -c Release -nologo -v q > "$STATE/build.log" 2>&1 ||
    { cat "$STATE/build.log" >&2; return 1; }
  local log=""; [ -n "${TDS_LOG:-}" ] && log=--log
  nohup dotnet "$here/bin/Release/net10.0/SqlServer.dll" --port "$TDS_PORT" --schema "$root/db/schema.sql" \
    --pg "Host=$STATE;Port=$PG_PORT;Username=postgres;Database=$DB" $log > "$STATE/tds.log" 2>&1 &
  echo $! > "$STATE/tds.pid"
  for _ in $(seq 1 120); do
    (echo > /dev/tcp/127.0.0.1/$TDS_PORT) 2>/dev/null && return 0
    kill -0 "$(cat "$STATE/tds.pid")" 2>/dev/null || break
    sleep 0.5
  done
  echo "TDS stand-in did not start, see $STATE/tds.log:" >&2; cat "$STATE/tds.log" >&2; return 1
}

case "${1:-}" in
  start) start ;;
  stop) stop ;;
  *) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
