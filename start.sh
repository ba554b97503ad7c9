#!/usr/bin/env bash
# Starts the program: builds if needed, creates run/vault.db from db/schema.sql when it is missing,
# starts the local SMTP sink (127.0.0.1:2525, messages in run/smtp.log) and the vendor order web service
# stand-in (127.0.0.1:8089, orders in run/vendor-orders.json), and runs the program under Mono.
set -e
top=$(cd "$(dirname "$0")" && pwd)
exe="$top/src/bin/Debug/net48/VaultIntegrationProcessor.exe"
dotnet build "$top/src/VaultIntegrationProcessor.csproj" -v q -nologo >/dev/null || { echo "build failed"; exit 1; }
mkdir -p "$top/run"
cd "$top/run"
[ -f vault.db ] || sqlite3 vault.db < "$top/db/schema.sql"
if ! (echo > /dev/tcp/127.0.0.1/2525) 2>/dev/null; then
  nohup /usr/bin/python3 -m smtpd -n -c DebuggingServer 127.0.0.1:2525 >> smtp.log 2>&1 &
fi
[ -f vendor-orders.json ] || echo '{"orders": []}' > vendor-orders.json
if ! (echo > /dev/tcp/127.0.0.1/8089) 2>/dev/null; then
  nohup /usr/bin/python3 "$top/stubs/VendorWebService/vendor_service.py" 8089 vendor-orders.json >> vendor-service.log 2>&1 &
fi
export MONO_IOMAP=all
if [ -z "$DISPLAY" ]; then exec xvfb-run -a mono "$exe" "$@"; else exec mono "$exe" "$@"; fi
