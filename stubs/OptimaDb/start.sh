#!/usr/bin/env bash
# Stand-in for Optima's company database: starts the local PostgreSQL server and loads optima.sql
# anew into database optima (role optima, password optima) on 127.0.0.1:5432.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)

if ! command -v pg_ctlcluster >/dev/null; then
    apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
read -r version cluster < <(pg_lsclusters -h | awk '$3 == 5432 { print $1, $2 }')
pg_ctlcluster "$version" "$cluster" start 2>/dev/null || pg_ctlcluster "$version" "$cluster" status >/dev/null

cd /tmp
export PGOPTIONS="-c client_min_messages=warning"
su postgres -c "psql -q -v ON_ERROR_STOP=1" <<'SQL'
SELECT 'CREATE ROLE optima LOGIN PASSWORD ''optima''' WHERE NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = 'optima')\gexec
DROP DATABASE IF EXISTS optima WITH (FORCE);
CREATE DATABASE optima OWNER optima;
SQL
PGPASSWORD=optima psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U optima -d optima -f "$here/optima.sql"
