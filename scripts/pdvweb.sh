#!/usr/bin/env bash
# The PDV web server (056): starts the local MariaDB, builds build/PelnoDex.PDV.Web (which assembles the
# site folder with bin/) and serves it with nginx + fastcgi-mono-server4 on localhost.
#   bash scripts/pdvweb.sh start [PORT]    (default 8989; the site's config.json names the database)
#   bash scripts/pdvweb.sh stop [PORT]
set -eu
cd "$(dirname "$0")/.."
cmd=${1:-start}
port=${2:-8989}
if [ "$cmd" = stop ]; then
  bash scripts/site.sh stop "$port"
  exit 0
fi
bash scripts/mariadb.sh
mysql -uroot -e "CREATE DATABASE IF NOT EXISTS pelnodex"
dotnet build build/PelnoDex.PDV.Web/PelnoDex.PDV.Web.csproj -c Release -nologo -v q
bash scripts/site.sh start build/PelnoDex.PDV.Web/bin/Release/net48/site "$port"
