#!/usr/bin/env bash
# Starts MariaDB (the stand-in for SQL Server) on 127.0.0.1:3306 with a data folder of its own,
# creates the database (ipobl, or $IPOBL_DB_NAME) and its user, and loads db/*.sql afresh in file-name order.
set -euo pipefail
cd "$(dirname "$0")/.."
DATA=${IPOBL_DB_DIR:-/tmp/ipobl-mariadb}
SOCK=$DATA/mysqld.sock
DB=${IPOBL_DB_NAME:-ipobl}
if ! command -v mariadbd >/dev/null; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi
if ! mariadb-admin --socket="$SOCK" ping >/dev/null 2>&1; then
    if [ ! -d "$DATA/data/mysql" ]; then
        mkdir -p "$DATA"
        mariadb-install-db --user=root --datadir="$DATA/data" --auth-root-authentication-method=socket >/dev/null
    fi
    nohup mariadbd --user=root --datadir="$DATA/data" --socket="$SOCK" --port=3306 --bind-address=127.0.0.1 \
        --pid-file="$DATA/mysqld.pid" --log-error="$DATA/error.log" --sql-mode="" \
        --character-set-server=utf8mb4 --local-infile=1 >/dev/null 2>&1 &
    for _ in $(seq 60); do mariadb-admin --socket="$SOCK" ping >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb --socket="$SOCK" <<SQL
DELETE FROM mysql.global_priv WHERE User = '';
-- SQL Server's default isolation: no gap locks, so bids placed at the same time don't deadlock
SET GLOBAL TRANSACTION ISOLATION LEVEL READ COMMITTED;
FLUSH PRIVILEGES;
DROP DATABASE IF EXISTS $DB;
CREATE DATABASE $DB CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'ipobl'@'127.0.0.1' IDENTIFIED BY 'ipobl';
CREATE USER IF NOT EXISTS 'ipobl'@'localhost' IDENTIFIED BY 'ipobl';
GRANT ALL ON \`ipobl%\`.* TO 'ipobl'@'127.0.0.1';
GRANT ALL ON \`ipobl%\`.* TO 'ipobl'@'localhost';
GRANT SELECT ON mysql.proc TO 'ipobl'@'127.0.0.1';
SQL
for f in db/*.sql; do
    mariadb --socket="$SOCK" --init-command="SET SESSION sql_mode=''" "$DB" < "$f"
done
echo "MariaDB ready on 127.0.0.1:3306, database $DB"
