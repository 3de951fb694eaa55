#!/usr/bin/env bash
# The ERP web site (049): starts MariaDB, builds build/PelnoDex.Web (its assemblies go to
# 049_PelnoDexWeb/src/bin), creates the ERP schema in the database that 049_PelnoDexWeb/src/config.json
# names, starts the vendor API stand-in (the release service among them) and serves 049_PelnoDexWeb/src
# with nginx + fastcgi-mono-server4. Login page: http://127.0.0.1:PORT/Sistema/FrmLogin.aspx
#   bash scripts/erpweb.sh start [PORT]    (default 8990; the API stand-in listens on 8085)
#   bash scripts/erpweb.sh stop [PORT]
set -eu
cd "$(dirname "$0")/.."
cmd=${1:-start}
port=${2:-8990}
run=/tmp/pelnodex-erpweb
if [ "$cmd" = stop ]; then
  bash scripts/site.sh stop "$port"
  [ -f $run/api.pid ] && kill "$(cat $run/api.pid)" 2>/dev/null || true
  exit 0
fi
mkdir -p $run
bash scripts/mariadb.sh
db=$(sed -n 's/.*"DataBaseName": *"\([^"]*\)".*/\1/p' 049_PelnoDexWeb/src/config.json)
mysql -uroot -e "CREATE DATABASE IF NOT EXISTS \`$db\`"
dotnet build build/PelnoDex.Web/PelnoDex.Web.csproj -c Release -nologo -v q
dotnet build stubs/ApiServers/ApiServers.csproj -c Release -nologo -v q
if ! curl -s -o /dev/null http://127.0.0.1:8085/api/status; then
  nohup mono stubs/ApiServers/bin/Release/net48/ApiServers.exe 8085 > $run/api.log 2>&1 &
  echo $! > $run/api.pid
fi
bash scripts/site.sh start 049_PelnoDexWeb/src "$port"
