#!/bin/bash
# Installs MariaDB from Debian's packages when missing, starts it, and loads the app's backend
# database (sql/zenrelia.sql) and a game server's database (sql/mta.sql). Safe to run again.
set -e
cd "$(dirname "$0")"
if ! command -v mariadbd >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi
if ! mariadb-admin ping --silent >/dev/null 2>&1; then
  mkdir -p /run/mysqld
  chown mysql:mysql /run/mysqld
  (mysqld_safe >/dev/null 2>&1 &)
  for i in $(seq 60); do
    mariadb-admin ping --silent >/dev/null 2>&1 && break
    sleep 1
  done
fi
mariadb < sql/zenrelia.sql
mariadb < sql/mta.sql
echo "MariaDB is up: databases ZenreLia and mta loaded"
