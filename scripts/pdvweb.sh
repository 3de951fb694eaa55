#!/usr/bin/env bash
# The PDV web server (056): builds build/PelnoDex.PDV.Web (which assembles the site folder with bin/), starts
# the local MariaDB with the login the site's config.json names, creates or updates the ERP schema in the
# database it names with the database updater (007), and serves the site with nginx + fastcgi-mono-server4 on localhost.
#   bash scripts/pdvweb.sh start [PORT] [VDIR]    (default 8989; VDIR, e.g. PDVWeb, serves it under /VDIR/,
#     the IIS application the PDV's web-service URL names: http://localhost:8989/PDVWeb/Services/PDVService.asmx)
#   bash scripts/pdvweb.sh stop [PORT]
#   bash scripts/pdvweb.sh start-safe [PORT] [VDIR]    (the same on the second back office, Safe: the site's config.json
#     gets "ApplicationType": "Safe" and the database safe, its stand-in, made when it does not exist yet; start builds
#     the ERP's config.json back)
#   bash scripts/pdvweb.sh safe [DATABASE]    (makes the Safe database stand-in anew, by default safe, from 044's mappings)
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
if [ "$cmd" = start-safe ]; then
  sed -i 's/"ApplicationType": *"[^"]*"/"ApplicationType": "Safe"/; s/"DataBaseName": *"[^"]*"/"DataBaseName": "safe"/' $site/config.json
fi
config() { sed -n "s/.*\"$1\": *\"\([^\"]*\)\".*/\1/p" $site/config.json; }
db=$(config DataBaseName) server=$(config ServerName) user=$(config Username) password=$(config Password)
# The site's database login is made as the project's: the PDV's support password, which the site checks,
# is derived from the database password, and the PDV's is fixed in its code (root).
DB_USER=$user DB_PASSWORD=$password bash scripts/mariadb.sh
[ "$cmd" = safe ] && db=${2:-safe} && mysql -uroot -e "DROP DATABASE IF EXISTS \`$db\`"
# The ERP's entities, or the second back office's (Safe), whose stand-in is made once.
entity=PelnoDex.Domain.Contracts.PelnoDexEntity
if [ "$cmd" = safe ] || [ "$(config ApplicationType)" = Safe ]; then
  entity=Safe.Domain.Contracts.SafeEntity
  if [ -n "$(mysql -uroot -N -e "SHOW DATABASES LIKE '$db'")" ]; then
    bash scripts/site.sh start $site "$port" "${3:-}"
    exit 0
  fi
fi
mysql -uroot -e "CREATE DATABASE IF NOT EXISTS \`$db\`"
# The schema as an installation gets it: the updater's DatabaseUpdater over the entities. Its steps that write the ERP's
# catalogue (pages, menus, reports, parameters, tax regimes, version) refuse another assembly: Safe has none of them.
(cd build/PelnoDex.Update.Database/bin/Release/net48 && csharp -r:PelnoDex.Update.Database.exe -r:PelnoDex.Domain.dll \
  -r:"$OLDPWD/$site/bin/Safe.Domain.dll" -r:Veltatec.dll -r:MySql.Data.dll <<CS
class Erros : Veltatec.Base.Logger.ILogWriter {
  public void WriteLog(Veltatec.Base.Logger.ILogItem log) { }
  public void WriteWarning(Veltatec.Base.Logger.ILogItem log) { }
  public void WriteError(Veltatec.Base.Logger.ILogItem log) { if (!log.LogMessage.EndsWith("Wrong assembly setted.")) System.Console.WriteLine(log.LogMessage + " " + log.Command); }
  public void WriteError(string log) { System.Console.WriteLine(log); }
  public void Clear() { }
}
var assembly = typeof($entity).Assembly;
var configuration = Veltatec.Data.EntityManagerHelper.AddConfiguration(assembly.GetName().Name, assembly, "$server", "$db",
  Veltatec.Data.Framework.Enum.DatabaseTypeEnum.MySql, MySql.Data.MySqlClient.MySqlClientFactory.Instance, "$user", "$password");
PelnoDex.Update.Database.Forms.Config.UpdaterConfig.Assembly = assembly;
new PelnoDex.Update.Database.Updaters.DatabaseUpdater(new Erros()).Update().Wait();
CS
)
if [ "$entity" = Safe.Domain.Contracts.SafeEntity ]; then
  # What the engine can't script: the Safe's mappings were written to read its database, not to make it, and give most
  # columns neither nullability, default nor size (NOT NULL, 60 characters). The stand-in takes every column outside the
  # primary key as nullable, and the 60-character texts that no index holds as long texts.
  mysql -uroot -N "$db" -e "SELECT CONCAT('ALTER TABLE \`', c.TABLE_NAME, '\` MODIFY \`', c.COLUMN_NAME, '\` ',
    IF(c.COLUMN_TYPE = 'varchar(60)' AND c.COLUMN_KEY = '', 'LONGTEXT', c.COLUMN_TYPE), ' NULL',
    IF(c.COLUMN_DEFAULT IS NULL, '', CONCAT(' DEFAULT ', c.COLUMN_DEFAULT)), ';') FROM information_schema.COLUMNS c
    JOIN information_schema.TABLES t USING (TABLE_SCHEMA, TABLE_NAME) WHERE c.TABLE_SCHEMA = DATABASE() AND t.TABLE_TYPE = 'BASE TABLE'
    AND c.COLUMN_KEY <> 'PRI'" | (echo 'SET SESSION innodb_strict_mode = OFF;'; cat) | mysql -uroot "$db"
fi
if [ "$cmd" = safe ]; then
  echo "Safe database stand-in: $db"
  exit 0
fi
bash scripts/site.sh start $site "$port" "${3:-}"
