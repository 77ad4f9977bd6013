#!/usr/bin/env bash
# Starts the stand-ins on loopback (the SQL Server stand-in with the schema and sample
# settings, the vendor's web service, and moto's server for S3 with the bucket of
# App.config), runs the command in ROOT, the folder the program runs in, then stops them.
# Usage: stubs/standins.sh ROOT COMMAND...
set -u
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$1" && pwd)
shift
rm -rf "$root/sqldata"
python3 "$here/sqlserver.py" --data "$root/sqldata" --root "$root" \
    --load GoogleDrive="$here/../src/Schema.sql" --load GoogleDrive="$here/sample.sql" &
pids=$!
python3 "$here/vendor.py" --port 18080 &
pids="$pids $!"
moto_server -H 127.0.0.1 -p 19000 > /dev/null 2>&1 &
pids="$pids $!"
trap 'kill $pids 2>/dev/null' EXIT
for port in 11433 18080 19000; do
    for i in $(seq 100); do (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
done
AWS_ACCESS_KEY_ID=backup AWS_SECRET_ACCESS_KEY=backup AWS_DEFAULT_REGION=us-east-1 \
    aws --endpoint-url http://127.0.0.1:19000 s3 mb s3://onlinebackup > /dev/null
cd "$root" && "$@"
