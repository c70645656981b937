#!/usr/bin/env bash
# Builds the solution and runs every test. Starts Debian's redis-server on 127.0.0.1 when none
# answers there, and stops it again at the end.
set -eu
cd "$(dirname "$0")"
if ! redis-cli -h 127.0.0.1 ping >/dev/null 2>&1; then
  redis-server --bind 127.0.0.1 --port 6379 --save '' --appendonly no --daemonize yes >/dev/null
  trap 'redis-cli -h 127.0.0.1 shutdown nosave >/dev/null 2>&1 || true' EXIT
  for i in $(seq 50); do redis-cli -h 127.0.0.1 ping >/dev/null 2>&1 && break; sleep 0.1; done
fi
export REDIS_CONNECTION="${REDIS_CONNECTION:-127.0.0.1:6379}"
dotnet test TravelWXLib.slnx
