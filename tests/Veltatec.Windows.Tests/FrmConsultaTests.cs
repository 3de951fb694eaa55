/*
 * Tests the FrmConsulta lookup with a form over a client table whose columns filter on the typed
 * text, whose prefilter keeps active clients only, and whose rows are ordered by name. Before each
 * test, the constructor reseeds the database, and on first use it registers "test_windows" and
 * makes it current.
 */
using System.Linq;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using Tests.Shared;
using Veltatec.Data;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Enum;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Win.UI.Gui.Forms;
using Xunit;

namespace Veltatec.Windows.Tests
{
    [Table(Name = "TbTst_Cliente", Description = "Clientes de teste")]
    public class ClienteTeste : Entity
    {
        /// <summary>
        /// Header gives the grid column its title.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cCliente", Header = "Código")]
        public int? Id { get; set; }

        [Column(Name = "Nome", Header = "Nome", IsNullable = false, Length = 60)]
        public string Nome { get; set; }

        [Column(Name = "Ativo")]
        public bool Ativo { get; set; }
    }

    /// <summary>
    /// Lookup of the active clients by code or name, as the PDV's lookups are set up.
    /// </summary>
    public class FrmClienteTeste : FrmConsulta<ClienteTeste>
    {
        public FrmClienteTeste()
        {
            var entity = Entity;

            // The typed text is matched against this column and Nome.
            AddColumnWithFilter(() => entity.Id);
            // Fill lets the name column take the remaining grid width.
            AddColumnWithFilter(() => entity.Nome, DataGridViewAutoSizeColumnMode.Fill);
            // Applied on every query, whatever text is typed, so client 3 never shows.
            AddPreFilter(() => entity.Ativo, true);
            // Ordering by name puts client 4 before client 1.
            SetOrder(() => entity.Nome);
        }
    }

    public class FrmConsultaTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the table is recreated every time. The
        /// registry is static, so the configuration is added and made current only once.
        /// </summary>
        public FrmConsultaTests()
        {
            MariaDb.Recreate("test_veltatec_windows",
                "CREATE TABLE TbTst_Cliente (cCliente INT NOT NULL PRIMARY KEY, Nome VARCHAR(60) NOT NULL, Ativo BIT NOT NULL)",
                "INSERT INTO TbTst_Cliente VALUES (1, 'MARIO', 1), (2, 'JOAO', 1), (3, 'MARTA', 0), (4, 'MARCIA', 1)");

            if (!ConfigurationEnvironment.Configurations.ContainsKey("test_windows"))
            {
                EntityManagerHelper.AddConfiguration("test_windows", typeof(ClienteTeste).Assembly, MariaDb.Server, "test_veltatec_windows",
                    DatabaseTypeEnum.MySql, MySqlClientFactory.Instance, MariaDb.User, MariaDb.Password);
                EntityManagerHelper.SetCurrentConfiguration("test_windows");
            }
        }

        [Fact]
        public void TypedTextAndPreFilterNarrowTheList()
        {
            using (var form = new FrmClienteTeste())
            {
                // Show runs the form's loading before the search fields are used.
                form.Show();
                form.TxtPesquisa.Text = "MAR";
                form.EfetuarConsulta(0);

                var nomes = form.DataGrid.GetDataSource<ClienteTeste>().Select(c => c.Nome).ToArray();

                // Client 2 lacks the typed text and client 3 is inactive, which leaves clients 4
                // and 1 in name order.
                Assert.Equal(new[] { "MARCIA", "MARIO" }, nomes);
                // The pagination count equals the two rows shown here.
                Assert.Equal(2, form.DataGridPagination.TotalCount);
            }
        }
    }
}
