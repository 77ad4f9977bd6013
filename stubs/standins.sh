#!/usr/bin/env bash
# Starts the stand-ins on loopback (the SQL Server stand-in with the schema and sample
# settings), runs the command in ROOT, the folder the program runs in, then stops them.
# Usage: stubs/standins.sh ROOT COMMAND...
set -u
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$1" && pwd)
shift
rm -rf "$root/sqldata"
python3 "$here/sqlserver.py" --data "$root/sqldata" --root "$root" \
    --load GoogleDrive="$here/../src/Schema.sql" --load GoogleDrive="$here/sample.sql" &
pids=$!
trap 'kill $pids 2>/dev/null' EXIT
for port in 11433; do
    for i in $(seq 100); do (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
done
cd "$root" && "$@"
