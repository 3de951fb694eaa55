#!/usr/bin/env bash
# Starts the database updater (007) under Xvfb for the ERP folder ZENTEBEX_PATH (default /tmp/zentebex).
# The updater connects as "sa" (the user its code sets): this creates that MariaDB user with the password
# DB_SA_PASSWORD (default pelnodex), and the database zentebex. The first start opens the configuration
# form (server 127.0.0.1, database zentebex, type MySql, that password, an application name), which writes
# config.json, the password file and the IIS stand-in's applicationHost.config into the ERP folder.
set -eu
cd "$(dirname "$0")/.."
repo=$(pwd)
erp=${ZENTEBEX_PATH:-/tmp/zentebex}
export MONO_IOMAP=all APPLICATIONHOST_CONFIG="$erp/applicationHost.config"
bash scripts/mariadb.sh
mysql -uroot <<SQL
CREATE USER IF NOT EXISTS 'sa'@'localhost' IDENTIFIED BY '${DB_SA_PASSWORD:-pelnodex}';
CREATE USER IF NOT EXISTS 'sa'@'127.0.0.1' IDENTIFIED BY '${DB_SA_PASSWORD:-pelnodex}';
GRANT ALL PRIVILEGES ON *.* TO 'sa'@'localhost';
GRANT ALL PRIVILEGES ON *.* TO 'sa'@'127.0.0.1';
CREATE DATABASE IF NOT EXISTS zentebex;
SQL
dotnet build build/PelnoDex.Update.Database/PelnoDex.Update.Database.csproj -c Release -v q -nologo
# The updater takes the folder above its working folder as the ERP folder (ERPPath).
mkdir -p "$erp/updater"
cd "$erp/updater"
xvfb-run -a mono "$repo/build/PelnoDex.Update.Database/bin/Release/net48/PelnoDex.Update.Database.exe"
