#!/usr/bin/env bash
# Builds, starts the stand-in ERP server on 127.0.0.1:8090, runs the tests against it and stops it.
# The stand-in's output goes to erpserver.log.
set -e
cd "$(dirname "$0")"
dotnet build stubs/ErpServer
dotnet build Kingdee.BOS.WebApi.Client.Test
dotnet stubs/ErpServer/bin/Debug/net10.0/ErpServer.dll > erpserver.log 2>&1 &
server=$!
trap 'kill $server' EXIT
for i in $(seq 60); do
    (echo > /dev/tcp/127.0.0.1/8090) 2> /dev/null && break
    sleep 1
done
dotnet test Kingdee.BOS.WebApi.Client.Test --no-build
