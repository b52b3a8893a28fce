#!/usr/bin/env bash
# Installs PostgreSQL 15 if it is absent, starts it, creates the role and database that the
# settings files name, and loads db/schema.sql (then db/sample.sql where it exists).
# Run as root; safe to run again.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
DB_NAME=${DB_NAME:-zaldenix}
DB_USER=${DB_USER:-zaldenix}
DB_PASSWORD=${DB_PASSWORD:-zaldenix}

if ! command -v pg_ctlcluster >/dev/null 2>&1 || [ ! -x /usr/lib/postgresql/15/bin/postgres ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql-15 postgresql-client-15
fi
if ! pg_lsclusters -h | grep -q '^15 \+main '; then
    pg_createcluster 15 main
fi
pg_ctlcluster 15 main start 2>/dev/null || true
for i in $(seq 1 30); do
    pg_isready -q -h localhost -p 5432 && break
    sleep 1
done

psql_su() { su postgres -c "psql -v ON_ERROR_STOP=1 -q $*"; }
psql_su "-c \"DO \\\$\\\$BEGIN IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = '$DB_USER') THEN CREATE ROLE $DB_USER LOGIN PASSWORD '$DB_PASSWORD'; END IF; END\\\$\\\$;\""
if [ -z "$(su postgres -c "psql -tAc \"SELECT 1 FROM pg_database WHERE datname = '$DB_NAME'\"")" ]; then
    su postgres -c "createdb -O $DB_USER $DB_NAME"
fi
export PGPASSWORD=$DB_PASSWORD
for f in "$here/schema.sql" "$here/sample.sql"; do
    [ -f "$f" ] && psql -v ON_ERROR_STOP=1 -q -h localhost -U "$DB_USER" -d "$DB_NAME" -f "$f"
done
echo "PostgreSQL is up: database $DB_NAME, role $DB_USER, schema loaded."
