#!/usr/bin/env bash
# The PDV web server (056): builds build/PelnoDex.PDV.Web (which assembles the site folder with bin/), starts
# the local MariaDB with the login the site's config.json names, creates or updates the ERP schema in the
# database it names with the database updater (007), and serves the site with nginx + fastcgi-mono-server4 on localhost.
#   bash scripts/pdvweb.sh start [PORT] [VDIR]    (default 8989; VDIR, e.g. PDVWeb, serves it under /VDIR/,
#     the IIS application the PDV's web-service URL names: http://localhost:8989/PDVWeb/Services/PDVService.asmx)
#   bash scripts/pdvweb.sh stop [PORT]
set -eu
cd "$(dirname "$0")/.."
cmd=${1:-start}
port=${2:-8989}
if [ "$cmd" = stop ]; then
  bash scripts/site.sh stop "$port"
  exit 0
fi
site=build/PelnoDex.PDV.Web/bin/Release/net48/site
dotnet build build/PelnoDex.PDV.Web/PelnoDex.PDV.Web.csproj -c Release -nologo -v q
dotnet build build/PelnoDex.Update.Database/PelnoDex.Update.Database.csproj -c Release -nologo -v q
config() { sed -n "s/.*\"$1\": *\"\([^\"]*\)\".*/\1/p" $site/config.json; }
db=$(config DataBaseName) server=$(config ServerName) user=$(config Username) password=$(config Password)
# The site's database login is made as the project's: the PDV's support password, which the site checks,
# is derived from the database password, and the PDV's is fixed in its code (root).
DB_USER=$user DB_PASSWORD=$password bash scripts/mariadb.sh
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
bash scripts/site.sh start $site "$port" "${3:-}"
