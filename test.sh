#!/usr/bin/env bash
# Builds every project and runs the tests. Unless PGHOST is set, a throwaway PostgreSQL server is
# started on 127.0.0.1 and a free port (as the postgres user when run as root) and stopped on exit.
set -euo pipefail
cd "$(dirname "$0")"

as_postgres() {
  if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi
}

if [ -z "${PGHOST:-}" ]; then
  pg_ctl=$(command -v pg_ctl || ls /usr/lib/postgresql/*/bin/pg_ctl | sort -V | tail -n 1)
  bindir=$(dirname "$(readlink -f "$pg_ctl")")
  port=55432
  while (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do port=$((port + 1)); done
  data=$(mktemp -d)
  [ "$(id -u)" = 0 ] && chown postgres "$data"
  trap 'as_postgres "$bindir/pg_ctl" -D "$data" -m fast stop >/dev/null || true; rm -rf "$data"' EXIT
  as_postgres "$bindir/initdb" -D "$data" -U postgres --auth=trust -E UTF8 >/dev/null
  as_postgres "$bindir/pg_ctl" -D "$data" -l "$data/server.log" -w \
    -o "-c listen_addresses=127.0.0.1 -p $port -k $data" start >/dev/null
  export PGHOST=127.0.0.1 PGPORT=$port PGUSER=postgres
fi

dotnet build 001_LorveTec/src/LorveTec.csproj
dotnet build 002_WonkyOctoCat/example
dotnet test tests/WonkyOctoCat.Tests
dotnet test tests/LorveTec.Tests
