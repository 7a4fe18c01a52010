#!/usr/bin/env bash
# Starts a throwaway MariaDB on 127.0.0.1 in a temporary data folder, runs the given command with its
# connection string in MARIADB_CONNECTION, then stops that server. Installs mariadb-server when missing.
set -euo pipefail

if ! command -v mariadbd >/dev/null && [ ! -x /usr/sbin/mariadbd ]; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q mariadb-server
fi
PATH="$PATH:/usr/sbin"

dir=$(mktemp -d)
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
mariadb-install-db --no-defaults --datadir="$dir/data" --user=root --auth-root-authentication-method=socket >"$dir/install.log" 2>&1
mariadbd --no-defaults --datadir="$dir/data" --socket="$dir/sock" --pid-file="$dir/pid" --user=root \
    --bind-address=127.0.0.1 --port="$port" --skip-name-resolve >"$dir/server.log" 2>&1 &
server=$!
stop() { kill "$server" 2>/dev/null && wait "$server" 2>/dev/null; rm -rf "$dir"; }
trap stop EXIT

for _ in $(seq 60); do
    mariadb-admin --no-defaults --socket="$dir/sock" -uroot ping >/dev/null 2>&1 && break
    kill -0 "$server" 2>/dev/null || { cat "$dir/server.log"; exit 1; }
    sleep 1
done
mariadb --no-defaults --socket="$dir/sock" -uroot \
    -e "CREATE USER 'test'@'127.0.0.1' IDENTIFIED BY 'test'; GRANT ALL ON *.* TO 'test'@'127.0.0.1';"

export MARIADB_CONNECTION="Server=127.0.0.1;Port=$port;User ID=test;Password=test"
"$@"
