#!/usr/bin/env bash
# Serves SQLdm Mobile at http://127.0.0.1:15200/ with the Newsfeed platform-service replacement
# (stubs/PulsePlatformService, on 15201 as web.config's NewsServiceEndpoint names; its state in
# $PULSE_STATE_DIR, by default ./state), fastcgi-mono-server4 (15202) and nginx. Build first:
#   dotnet build 005_MelretroSQLdmMobile/Melretro.SQLdm.Mobile.csproj && dotnet build stubs/PulsePlatformService/PulsePlatformService.csproj
# Runs until stopped (Ctrl-C or SIGTERM), then stops all three.
set -euo pipefail
app="$(cd "$(dirname "$0")/.." && pwd)"
port=15200 pulseport=15201 fastcgiport=15202
run="$(mktemp -d /tmp/sqldm-mobile.XXXXXX)"
mkdir -p "$run/temp"
sed -e "s/@PORT@/$port/; s/@FASTCGIPORT@/$fastcgiport/" "$app/host/nginx.conf" > "$run/nginx.conf"

pids=()
stop() { kill "${pids[@]}" 2>/dev/null || true; wait; rm -rf "$run"; }
trap stop EXIT
trap 'exit 0' INT TERM

mono "$app/../stubs/PulsePlatformService/bin/Debug/net48/PulsePlatformService.exe" "$pulseport" & pids+=($!)
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$app" /socket=tcp:127.0.0.1:$fastcgiport & pids+=($!)
nginx -p "$run" -c "$run/nginx.conf" -g "pid $run/nginx.pid;" & pids+=($!)
echo "SQLdm Mobile: http://127.0.0.1:$port/"
wait
