#!/usr/bin/env bash
# Sourced by test.sh and start.sh: installs what this machine lacks, builds the solution, starts
# PostgreSQL with the database made afresh from the schema, and the SQL Server stand-in.
set -euo pipefail
ROOT="$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)"
RUN="$ROOT/.run"
mkdir -p "$RUN"
export MONO_IOMAP=all
STANDIN_PORT=1433

# Packages from Debian: Mono, the web host and PostgreSQL.
missing=()
command -v mono >/dev/null || missing+=(mono-complete)
command -v fastcgi-mono-server4 >/dev/null || missing+=(mono-fastcgi-server4)
command -v nginx >/dev/null || missing+=(nginx-light)
command -v pg_ctlcluster >/dev/null || missing+=(postgresql)
if [ ${#missing[@]} -gt 0 ]; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q "${missing[@]}"
fi

wait_port() {
    for _ in $(seq 1 60); do
        (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
        sleep 1
    done
    echo "nothing listens on port $1" >&2
    return 1
}

# PostgreSQL, and the database made afresh from the schema file.
PG_VERSION="$(ls /usr/lib/postgresql | sort -n | tail -1)"
pg_lsclusters -h | grep -q "^$PG_VERSION main" || pg_createcluster "$PG_VERSION" main
pg_lsclusters -h | grep -q "^$PG_VERSION main.*online" || pg_ctlcluster "$PG_VERSION" main start
wait_port 5432
(cd /tmp && su postgres -c "psql -v ON_ERROR_STOP=1 -q") <<'SQL'
DROP DATABASE IF EXISTS cpool WITH (FORCE);
DO $$BEGIN IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'cpool') THEN
    CREATE ROLE cpool LOGIN PASSWORD 'cpool'; END IF; END$$;
CREATE DATABASE cpool OWNER cpool;
SQL
PGPASSWORD=cpool psql -h 127.0.0.1 -U cpool -d cpool -v ON_ERROR_STOP=1 -q -f "$ROOT/CPool/App_Data/CPool.sql"

dotnet build "$ROOT/CPool.sln" -nologo -v q

# The SQL Server stand-in.
if [ -f "$RUN/standin.pid" ]; then kill "$(cat "$RUN/standin.pid")" 2>/dev/null || true; fi
nohup dotnet "$ROOT/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll" "$STANDIN_PORT" >"$RUN/standin.log" 2>&1 &
echo $! >"$RUN/standin.pid"
wait_port "$STANDIN_PORT"
