#!/usr/bin/env bash
# Starts the stand-in server (stubs/HRServer) and the app in its host (host/CardScanner.Host) together;
# the server stops when the host exits. From the repository root:
#   bash host/start.sh [--device phone|datalogic] [--data DIR] [--camera allow|deny]
# Env: HRSERVER_URL (default https://127.0.0.1:5443), HRSERVER_CERT_FILE, CARDSCANNER_DATA, CARDSCANNER_DEVICE.
set -euo pipefail
cd "$(dirname "$0")/.."
tmp="${TMPDIR:-/tmp}"
export HRSERVER_URL="${HRSERVER_URL:-https://127.0.0.1:5443}"
export HRSERVER_CERT_FILE="${HRSERVER_CERT_FILE:-$tmp/cardscanner-hrserver.pem}"
log="$tmp/cardscanner-hrserver.log"

for project in stubs/HRServer/HRServer.csproj host/CardScanner.Host/CardScanner.Host.csproj; do
    dotnet build "$project" -nologo -v q >"$tmp/cardscanner-build.log" 2>&1 || { grep -E "error" "$tmp/cardscanner-build.log" >&2; echo "build of $project failed" >&2; exit 1; }
done

dotnet stubs/HRServer/bin/Debug/net10.0/HRServer.dll >"$log" 2>&1 &
server=$!
trap 'kill $server ${otp:-} ${host:-} 2>/dev/null || true' EXIT
for _ in $(seq 120); do
    grep -q "listening on" "$log" && break
    kill -0 $server 2>/dev/null || { cat "$log" >&2; exit 1; }
    sleep 0.5
done
echo "stand-in server: $HRSERVER_URL (log: $log)"
# The one-time codes the server "sends" by mail are shown here.
tail -n +1 --pid=$server -f "$log" | grep --line-buffered "OTP for" >&2 &
otp=$!

SSL_CERT_FILE="$HRSERVER_CERT_FILE" dotnet host/CardScanner.Host/bin/Debug/net10.0/CardScanner.Host.dll "$@" <&0 &
host=$!
wait $host
