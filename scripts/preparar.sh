#!/usr/bin/env bash
# Installs what is missing (Mono with mcs, unixODBC and the PostgreSQL ODBC driver, PostgreSQL),
# starts PostgreSQL and creates the example's external database (ejemplo/esquema.sql) when it
# is absent. Run as root, from anywhere.
set -e
raiz=$(cd "$(dirname "$0")/.." && pwd)

faltan=""
command -v mcs >/dev/null || faltan="$faltan mono-devel"
odbcinst -q -d 2>/dev/null | grep -q "PostgreSQL Unicode" || faltan="$faltan unixodbc odbc-postgresql"
command -v pg_ctlcluster >/dev/null || faltan="$faltan postgresql"
if [ -n "$faltan" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $faltan
fi

read -r version cluster _ < <(pg_lsclusters -h | head -n 1)
pg_ctlcluster "$version" "$cluster" status >/dev/null || pg_ctlcluster "$version" "$cluster" start
pg_isready -h localhost -t 30 >/dev/null

como_postgres() { runuser -u postgres -- psql -qtAc "$1"; }
[ "$(como_postgres "SELECT 1 FROM pg_roles WHERE rolname = 'backend'")" = 1 ] ||
    como_postgres "CREATE ROLE backend LOGIN PASSWORD 'backend'"
[ "$(como_postgres "SELECT 1 FROM pg_database WHERE datname = 'backend'")" = 1 ] ||
    como_postgres "CREATE DATABASE backend OWNER backend"
PGPASSWORD=backend PGOPTIONS="-c client_min_messages=warning" psql -q -h localhost -U backend -d backend -f "$raiz/ejemplo/esquema.sql"
