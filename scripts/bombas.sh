#!/usr/bin/env bash
# Starts the fuel-pump monitor (002) under Xvfb against the pump-controller stand-in and MariaDB.
#   bash scripts/bombas.sh [--abastecer BICO:LITROS[:CARTAO] ...]   (deliveries made at the stand-in's start)
set -eu
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
bash scripts/mariadb.sh
mysql -h127.0.0.1 -u"${DB_USER:-pelnodex}" -p"${DB_PASSWORD:-pelnodex}" -e "DROP DATABASE IF EXISTS pdv_bombas; CREATE DATABASE pdv_bombas"
mysql -h127.0.0.1 -u"${DB_USER:-pelnodex}" -p"${DB_PASSWORD:-pelnodex}" pdv_bombas < build/Veltatec.Bombas.Monitor/pdv-bombas.sql
dotnet build PelnoDex.slnx -c Release -v q -nologo
mono stubs/PumpControllers/bin/Release/net48/PumpControllers.exe "$@" < /dev/null &
stand_in=$!
trap 'kill $stand_in 2>/dev/null' EXIT
xvfb-run -a mono build/Veltatec.Bombas.Monitor/bin/Release/net48/Veltatec.Bombas.Monitor.exe
