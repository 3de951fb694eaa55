#!/usr/bin/env bash
# The ERP web site (049): starts MariaDB, builds build/PelnoDex.Web (its assemblies go to
# 049_PelnoDexWeb/src/bin), creates or updates the ERP schema in the database that
# 049_PelnoDexWeb/src/config.json names with the database updater (007), starts the vendor API stand-in
# (the release service among them) and serves 049_PelnoDexWeb/src with nginx + fastcgi-mono-server4.
# Login page: http://127.0.0.1:PORT/Sistema/FrmLogin.aspx
#   bash scripts/erpweb.sh start [PORT]    (default 8990; the API stand-in listens on 8085)
#   bash scripts/erpweb.sh stop [PORT]
#   bash scripts/erpweb.sh schema [DATABASE]    (only the schema, by default in config.json's database)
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
site=049_PelnoDexWeb/src
config() { sed -n "s/.*\"$1\": *\"\([^\"]*\)\".*/\1/p" $site/config.json; }
schema() {
  local db=$1 server=$(config ServerName) user=$(config User) password=$(config Password)
  dotnet build build/PelnoDex.Update.Database/PelnoDex.Update.Database.csproj -c Release -nologo -v q
  mysql -uroot -e "CREATE DATABASE IF NOT EXISTS \`$db\`"
  # The ERP schema as an installation gets it: the updater's DatabaseUpdater over the ERP entities.
  (cd build/PelnoDex.Update.Database/bin/Release/net48 && csharp -r:PelnoDex.Update.Database.exe -r:PelnoDex.Domain.dll \
    -r:Veltatec.dll -r:MySql.Data.dll <<CS
class Erros : Veltatec.Base.Logger.ILogWriter {
  public void WriteLog(Veltatec.Base.Logger.ILogItem log) { }
  public void WriteWarning(Veltatec.Base.Logger.ILogItem log) { }
  public void WriteError(Veltatec.Base.Logger.ILogItem log) { System.Console.WriteLine(log.LogMessage + " " + log.Command); }
  public void WriteError(string log) { System.Console.WriteLine(log); }
  public void Clear() { }
}
var assembly = typeof(PelnoDex.Domain.Contracts.PelnoDexEntity).Assembly;
var configuration = Veltatec.Data.EntityManagerHelper.AddConfiguration(assembly.GetName().Name, assembly, "$server", "$db",
  Veltatec.Data.Framework.Enum.DatabaseTypeEnum.MySql, MySql.Data.MySqlClient.MySqlClientFactory.Instance, "$user", "$password");
PelnoDex.Update.Database.Forms.Config.UpdaterConfig.Assembly = assembly;
new PelnoDex.Update.Database.Updaters.DatabaseUpdater(new Erros()).Update().Wait();
CS
  )
}
bash scripts/mariadb.sh
if [ "$cmd" = schema ]; then
  schema "${2:-$(config DataBaseName)}"
  exit 0
fi
mkdir -p $run
dotnet build build/PelnoDex.Web/PelnoDex.Web.csproj -c Release -nologo -v q
dotnet build stubs/ApiServers/ApiServers.csproj -c Release -nologo -v q
schema "$(config DataBaseName)"
if ! curl -s -o /dev/null http://127.0.0.1:8085/; then
  nohup mono stubs/ApiServers/bin/Release/net48/ApiServers.exe 8085 > $run/api.log 2>&1 &
  echo $! > $run/api.pid
fi
bash scripts/site.sh start $site "$port"
