#!/bin/bash
# Starts the service as it runs here: builds, starts the DMS stand-in on 127.0.0.1:8090 and
# FaxConnectorSvc.exe under mono-service (in Xvfb) with the fax server stand-in's sample data.
#   ./service.sh start | stop
set -e
cd "$(dirname "$0")"
root=$PWD
run=$root/run
service=$root/Meldanix/src/FaxConnectorSvc/bin/Debug/net48
dms=$root/stubs/DmsServer/bin/Debug/net48

case "$1" in
start)
    dotnet build FaxConnector.sln -v q -nologo
    mkdir -p "$run/eventlog"
    [ -d "$run/faxserver" ] || cp -r stubs/RightFax/sample "$run/faxserver"
    nohup mono "$dms/DmsServer.exe" 8090 "$dms/dms.xml" "$run/dms" > "$run/dms.log" 2>&1 &
    echo $! > "$run/dms.pid"
    cd "$service"
    FAXSERVER_STUB_DATA="$run/faxserver" MONO_EVENTLOG_TYPE="local:$run/eventlog" MONO_IOMAP=all MONO_THREADS_PER_CPU=20 \
        nohup xvfb-run -a mono-service --no-daemon -l:"$run/service.lock" -d:"$service" FaxConnectorSvc.exe > "$run/service.log" 2>&1 &
    echo "Service starting: net.tcp://localhost:8008/FaxConfigurationSvc (DMS stand-in: http://127.0.0.1:8090/)"
    ;;
stop)
    [ -f "$run/service.lock" ] && kill "$(cat "$run/service.lock")" || true
    [ -f "$run/dms.pid" ] && kill "$(cat "$run/dms.pid")" && rm "$run/dms.pid" || true
    ;;
*)
    echo "usage: ./service.sh start | stop"
    ;;
esac
