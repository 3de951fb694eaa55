#!/usr/bin/env bash
# The point-of-sale program (026) on this machine, under Xvfb:
#   bash scripts/pdv.sh [screenshot.png] [program arguments...]
# The program signs in to its database as root/root (fixed in its code) and, when that server is
# on loopback, starts it as a Windows service; so it gets a MariaDB of its own, on this machine's
# network address (port 3306), holding the PDV local database made by the MySQL scripts of 006
# (scripts/pdvdb.cs). config.json points at it. The vendor API and the SEFAZ stand-ins run on
# localhost (VeltatecApiHost, Veltatec.NFe.SefazUrl). After 20 s a screenshot of the display is
# taken (default /tmp/pdv-run/pdv.png); the program then keeps running until it is closed, or is
# stopped right away when PDV_STOP is set. The MariaDB of the PDV stays up for the next run.
# The print server stand-in (stubs/Cups) runs on localhost too, the program's printer (CUPS_SERVER);
# what it printed is kept in /tmp/pdv-run/impressora (the documents, and their text).
set -eu
cd "$(dirname "$0")/.."
repo=$(pwd)
run=/tmp/pdv-run
shot=${1:-$run/pdv.png}
shift || true
ip=$(hostname -I | tr ' ' '\n' | grep -E '^[0-9]+\.' | grep -v '^127\.' | head -1)
mkdir -p "$run"

dotnet build build/PelnoDex.PDV/PelnoDex.PDV.csproj -c Release -nologo -v q
dotnet build stubs/ApiServers/ApiServers.csproj -c Release -nologo -v q
dotnet build stubs/Sefaz/Sefaz.csproj -c Release -nologo -v q
dotnet build stubs/Cups/Cups.csproj -c Release -nologo -v q
bin=$repo/build/PelnoDex.PDV/bin/Release/net48

# The PDV's own MariaDB.
if ! mysqladmin -h "$ip" -uroot -proot ping --silent 2>/dev/null; then
  if [ ! -d "$run/db/mysql" ]; then
    mkdir -p "$run/db" && chown mysql:mysql "$run/db"
    mariadb-install-db --user=mysql --datadir="$run/db" --auth-root-authentication-method=normal >"$run/install-db.log"
    fresh=1
  fi
  (mysqld --user=mysql --datadir="$run/db" --socket="$run/db/mysqld.sock" --pid-file="$run/db/mysqld.pid" \
     --bind-address="$ip" --port=3306 --lower-case-table-names=1 --skip-name-resolve >"$run/mysqld.log" 2>&1 &)
  for i in $(seq 1 60); do mysqladmin -S "$run/db/mysqld.sock" -uroot ping --silent 2>/dev/null && break; \
    mysqladmin -S "$run/db/mysqld.sock" -uroot -proot ping --silent 2>/dev/null && break; sleep 1; done
  if [ "${fresh:-0}" = 1 ]; then
    mysql -S "$run/db/mysqld.sock" -uroot <<SQL
CREATE USER 'root'@'$ip' IDENTIFIED BY 'root';
GRANT ALL PRIVILEGES ON *.* TO 'root'@'$ip' WITH GRANT OPTION;
FLUSH PRIVILEGES;
SQL
  fi
fi
PDV_DB_SERVER=$ip PDV_DB_NAME=PDV MONO_PATH=$bin csharp \
  $(for a in MySql.Data Veltatec PelnoDex.PDV.Core; do printf -- '-r:%s/%s.dll ' "$bin" "$a"; done) scripts/pdvdb.cs

cat > "$bin/config.json" <<JSON
{ "ServerName": "$ip", "DataBaseName": "PDV", "DatabaseType": "MySql", "GravarLog": false }
JSON

# Vendor API and SEFAZ stand-ins, stopped when the program ends.
(cd stubs/ApiServers/bin/Release/net48 && exec mono ApiServers.exe 8085 >"$run/apiservers.log" 2>&1) &
api=$!
rm -f "$run/sefaz.in" && mkfifo "$run/sefaz.in" && exec 3<>"$run/sefaz.in"
(cd stubs/Sefaz/bin/Release/net48 && exec mono Sefaz.exe 18543 <"$run/sefaz.in" >"$run/sefaz.log" 2>&1) &
sefaz=$!
(cd stubs/Cups/bin/Release/net48 && exec mono Cups.exe 6310 "$run/impressora" >"$run/cups.log" 2>&1) &
cups=$!
trap 'kill $api $sefaz $cups 2>/dev/null' EXIT

cd "$bin"
export MONO_IOMAP=all
env VeltatecApiHost=http://127.0.0.1:8085 "Veltatec.NFe.SefazUrl=http://127.0.0.1:18543" \
  CUPS_SERVER=127.0.0.1:6310 "FastReport.TextFolder=$run/impressora" \
  xvfb-run -a -s "-screen 0 1280x1024x24" bash -c '
    mono PelnoDex.PDV.exe "$@" >"'"$run"'/pdv.log" 2>&1 &
    pid=$!
    sleep 20
    import -window root "'"$shot"'"
    echo "screenshot: '"$shot"'"
    [ -n "${PDV_STOP:-}" ] && kill $pid
    wait $pid' _ "$@" || true
