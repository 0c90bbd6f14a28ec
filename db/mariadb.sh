#!/usr/bin/env bash
# Starts a private MariaDB on 127.0.0.1:$DB_PORT (default 3307) with its data under run/mariadb,
# unless one already answers there, and creates database essrcb (user elderio) from db/schema.sql
# and the seed tests/seed.sql when it is missing, or always with --fresh.
set -eu
cd "$(dirname "$0")/.."
PORT=${DB_PORT:-3307}
DATA=$PWD/run/mariadb
SOCK=$PWD/run/mariadb.sock
mkdir -p run
sql() { mariadb --protocol=TCP -h 127.0.0.1 -P "$PORT" -u root "$@"; }
if ! sql -e "SELECT 1" >/dev/null 2>&1; then
  if [ ! -d "$DATA/mysql" ]; then
    mkdir -p "$DATA"
    mariadb-install-db --datadir="$DATA" --user="$(id -un)" --auth-root-authentication-method=normal >/dev/null 2>&1
  fi
  mariadbd --no-defaults --datadir="$DATA" --socket="$SOCK" --port="$PORT" --bind-address=127.0.0.1 \
    --user="$(id -un)" --pid-file="$PWD/run/mariadb.pid" --log-error="$PWD/run/mariadb.log" \
    --lower-case-table-names=0 >/dev/null 2>&1 &
  for i in $(seq 1 60); do sql -e "SELECT 1" >/dev/null 2>&1 && break; sleep 1; done
  sql -e "SELECT 1" >/dev/null
fi
if [ "${1:-}" = "--fresh" ] || ! sql -e "USE essrcb" >/dev/null 2>&1; then
  sql -e "DROP DATABASE IF EXISTS essrcb; CREATE DATABASE essrcb CHARACTER SET utf8mb4;
    CREATE USER IF NOT EXISTS 'elderio'@'127.0.0.1' IDENTIFIED BY 'elderio';
    GRANT ALL ON essrcb.* TO 'elderio'@'127.0.0.1';"
  sql essrcb < db/schema.sql
  [ -f tests/seed.sql ] && sql essrcb < tests/seed.sql
fi
echo "MariaDB ready on 127.0.0.1:$PORT (database essrcb)"
