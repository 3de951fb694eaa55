using System;
using System.Linq;
using Veltatec.Data.Framework.Cfg;
using PelnoDex.Domain.Contracts;
using PelnoDex.Update.Database.Forms.Config;
using PelnoDex.Update.Database.Updaters;
using Xunit;

namespace PelnoDex.Update.Database.Tests
{
    /// <summary>
    /// One update of an empty database from the ERP's entities.
    /// </summary>
    public class ErpSchemaFixture : IDisposable
    {
        public Configuration Configuration { get; }

        public ErpSchemaFixture()
        {
            Configuration = Updater.NewDatabase(Updater.ERP_DATABASE, typeof(PelnoDexEntity).Assembly);
            Updater.Run();
        }

        public void Dispose()
        {
            Updater.DropDatabase(Updater.ERP_DATABASE);
        }
    }

    public class ErpSchemaTests : IClassFixture<ErpSchemaFixture>
    {
        private readonly ErpSchemaFixture fixture;

        public ErpSchemaTests(ErpSchemaFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void UpdateCreatesEveryTableAndViewOfTheErp()
        {
            var created = Updater.Query(fixture.Configuration,
                "SELECT UPPER(TABLE_NAME), TABLE_TYPE FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE()");
            var mapped = fixture.Configuration.TableMappings.Values
                .Select(x => x.Table.Name.ToUpper() + "|" + (x.Table.IsView ? "VIEW" : "BASE TABLE"));

            Assert.Empty(mapped.Where(x => !created.Contains(x)));
        }

        [Fact]
        public void SecondRunChangesNothing()
        {
            UpdaterConfig.Assembly = fixture.Configuration.Assembly;
            var updater = new DatabaseUpdater(new ErrorLogWriter());
            updater.GenerateScripts(false);

            Assert.False(updater.IsFirstRun);
            Assert.Empty(updater.VerificarBancoDeDados().Rows.Cast<System.Data.DataRow>().Select(x => x["Tipo"] + " " + x["Tabela"] + " " + x["Campo"]));
        }
    }
}
