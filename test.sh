#!/usr/bin/env bash
# Prepares what the tests need where it is missing, builds the solution and runs every test.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v mono >/dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete >/dev/null
fi

# PostgreSQL stands in for SQL Server in the database tests: install, start, and give them a
# role and database nir_test (password nir_test) on 127.0.0.1:5432 (NIR_TEST_DB overrides).
if ! ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
pgver=$(ls /usr/lib/postgresql | sort -n | tail -1)
pg_lsclusters -h | grep -q "^$pgver main " || pg_createcluster "$pgver" main >/dev/null
pg_ctlcluster "$pgver" main status >/dev/null 2>&1 || pg_ctlcluster "$pgver" main start
pgsql() { (cd / && runuser -u postgres -- psql -qtAc "$1"); }
[ "$(pgsql "SELECT 1 FROM pg_roles WHERE rolname = 'nir_test'")" = 1 ] || pgsql "CREATE ROLE nir_test LOGIN PASSWORD 'nir_test'"
[ "$(pgsql "SELECT 1 FROM pg_database WHERE datname = 'nir_test'")" = 1 ] || pgsql "CREATE DATABASE nir_test OWNER nir_test"

dotnet build BelteTix.NIR.sln
dotnet test BelteTix.NIR.sln --no-build
