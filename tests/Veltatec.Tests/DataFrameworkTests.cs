/*
 * Exercises the attribute-mapped data framework against a local MariaDB database. GrupoTeste and
 * ProdutoTeste map to two tables, and ProdutoTeste links to GrupoTeste through a nullable
 * BelongsTo column. The fixture recreates the database and registers a configuration once per test
 * class, and the test class constructor, run before every test, empties both tables in a
 * transaction. Each test opens its own entity manager and inserts inside a transaction. The tests
 * then check key generation, criteria, joins through the link, paging and ordering, rollback,
 * duplicate-key errors, the sequential serializer and the SQL produced by other dialects.
 */
using System.Linq;
using MySql.Data.MySqlClient;
using Tests.Shared;
using Veltatec.Data;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Dialect;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Serialization.Enums;
using Veltatec.Serialization.Serializers;
using Xunit;

namespace Veltatec.Tests
{
    [Table(Name = "TbTst_Grupo", Description = "Grupos de teste")]
    public class GrupoTeste : Entity
    {
        /// <summary>
        /// Default key generation: the cGrupo column has no AUTO_INCREMENT, so the framework
        /// supplies the value itself, and the insert test expects two inserts in a row to get
        /// consecutive keys.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cGrupo")]
        public int? Id { get; set; }

        [Column(Name = "Descricao", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }
    }

    [Table(Name = "TbTst_Produto", Description = "Produtos de teste")]
    public class ProdutoTeste : Entity
    {
        /// <summary>
        /// Identity generation matches the AUTO_INCREMENT column; after Insert the key assigned by
        /// the database is expected in Id.
        /// </summary>
        [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.Identity)]
        [Column(Name = "cProduto")]
        public int? Id { get; set; }

        /// <summary>
        /// The table declares Codigo UNIQUE, which the duplicate-key test relies on.
        /// </summary>
        [Column(Name = "Codigo", IsNullable = false, Length = 20)]
        public string Codigo { get; set; }

        [Column(Name = "Preco")]
        public decimal Preco { get; set; }

        /// <summary>
        /// The nullable decimal maps to the NULL column Estoque, and its create script must not
        /// contain NOT NULL.
        /// </summary>
        [Column(Name = "Estoque")]
        public decimal? Estoque { get; set; }

        /// <summary>
        /// The nullable link is stored in column cGrupo. Several tests insert products with no
        /// group, and the table has no foreign key constraint on that column.
        /// </summary>
        [BelongsTo(Name = "cGrupo", ForeignKey = "cGrupo", IsNullable = true)]
        public GrupoTeste Grupo { get; set; }
    }

    /// <summary>
    /// The data framework on the local MariaDB, registered through EntityManagerHelper as the programs do.
    /// </summary>
    public class DataFrameworkFixture
    {
        public Configuration Configuration { get; }

        public DataFrameworkFixture()
        {
            MariaDb.Recreate("test_veltatec_df",
                "CREATE TABLE TbTst_Grupo (cGrupo INT NOT NULL PRIMARY KEY, Descricao VARCHAR(60) NOT NULL)",
                "CREATE TABLE TbTst_Produto (cProduto INT AUTO_INCREMENT PRIMARY KEY, Codigo VARCHAR(20) NOT NULL UNIQUE, " +
                "Preco DECIMAL(15,2) NOT NULL, Estoque DECIMAL(15,2) NULL, cGrupo INT NULL)");
            // Registrations live in the process-wide ConfigurationEnvironment under a name, so an
            // existing test_df entry is reused instead of being added again.
            Configuration = ConfigurationEnvironment.Configurations.ContainsKey("test_df")
                ? ConfigurationEnvironment.Configurations["test_df"]
                : EntityManagerHelper.AddConfiguration("test_df", typeof(GrupoTeste).Assembly, MariaDb.Server, "test_veltatec_df",
                    DatabaseTypeEnum.MySql, MySqlClientFactory.Instance, MariaDb.User, MariaDb.Password);
        }
    }

    public class DataFrameworkTests : IClassFixture<DataFrameworkFixture>
    {
        private readonly DataFrameworkFixture fixture;

        public DataFrameworkTests(DataFrameworkFixture fixture)
        {
            this.fixture = fixture;
            // xUnit creates the class anew for every test, so each test starts from empty tables.
            // Products are deleted before the groups they refer to.
            using (var em = NewEm())
            {
                em.BeginTransaction();
                em.ExecuteStatement("DELETE FROM TbTst_Produto");
                em.ExecuteStatement("DELETE FROM TbTst_Grupo");
                em.CommitTransaction();
            }
        }

        /// <summary>
        /// Each call returns a new manager, which the using block in each test disposes.
        /// </summary>
        private IEntityManager NewEm() => EntityManagerHelper.CreateEntityManager(fixture.Configuration);

        private static GrupoTeste NovoGrupo(IEntityManager em, string descricao)
        {
            var grupo = new GrupoTeste { Descricao = descricao };
            em.Insert(grupo);
            return grupo;
        }

        private static ProdutoTeste NovoProduto(IEntityManager em, string codigo, decimal preco, GrupoTeste grupo = null)
        {
            var produto = new ProdutoTeste { Codigo = codigo, Preco = preco, Grupo = grupo };
            em.Insert(produto);
            return produto;
        }

        [Fact]
        public void InsertReturnsTheKeyThenGetUpdateAndDelete()
        {
            using (var em = NewEm())
            {
                em.BeginTransaction();
                var g1 = NovoGrupo(em, "Bebidas");
                var g2 = NovoGrupo(em, "Frios");
                // The framework generates the GrupoTeste keys, and the test expects them to follow
                // each other by one.
                Assert.Equal(g1.Id + 1, g2.Id);

                var produto = NovoProduto(em, "P1", 10.5m, g1);
                Assert.True(produto.Id > 0);
                var p = new ProdutoTeste();
                var id = produto.Id;
                // p is an empty instance that is passed as the entity and named in the criteria
                // lambda; id holds the key that Insert wrote into produto.
                Assert.Equal(10.5m, ((ProdutoTeste)em.GetByPrimaryKey(p, DetachedCriteria.New(() => p.Id == id))).Preco);

                produto.Preco = 12m;
                em.Update(produto);
                Assert.Equal(12m, ((ProdutoTeste)em.GetAll(p, DetachedCriteria.New(() => p.Id == id)).Single()).Preco);

                em.Delete(produto);
                em.CommitTransaction();
                // The delete was committed, so the same query now finds nothing.
                Assert.Empty(em.GetAll(p, DetachedCriteria.New(() => p.Id == id)));
            }
        }

        [Fact]
        public void GetAllFiltersWithRestrictions()
        {
            using (var em = NewEm())
            {
                em.BeginTransaction();
                NovoProduto(em, "A1", 1m);
                NovoProduto(em, "A2", 5m);
                NovoProduto(em, "B1", 9m);
                em.CommitTransaction();
                var p = new ProdutoTeste();
                // Sorting the codes makes each assertion independent of row order.
                string[] Codigos(DetachedCriteria c) => em.GetAll(p, c).Cast<ProdutoTeste>().Select(x => x.Codigo).OrderBy(x => x).ToArray();

                Assert.Equal(new[] { "A2" }, Codigos(DetachedCriteria.New(() => p.Codigo == "A2")));
                // MatchMode.Start turns A into a prefix match, while the later IsLike("A%") spells
                // the wildcard out.
                Assert.Equal(new[] { "A1", "A2" }, Codigos(DetachedCriteria.New(() => p.Codigo.IsLike("A", MatchMode.Start))));
                // Prices are 1, 5 and 9, so Between 2 and 10 keeps A2 and B1. In the || check, A1
                // matches by code and B1 by price, since 9 > 8.
                Assert.Equal(new[] { "A2", "B1" }, Codigos(DetachedCriteria.New(() => RestrictionExtensions.Between(p.Preco, 2m, 10m))));
                Assert.Equal(new[] { "A1", "B1" }, Codigos(DetachedCriteria.New(() => RestrictionExtensions.In(p.Codigo, "A1", "B1"))));
                Assert.Equal(new[] { "B1" }, Codigos(DetachedCriteria.New(() => p.Codigo.IsNotLike("A", MatchMode.Start))));
                Assert.Equal(new[] { "A2" }, Codigos(DetachedCriteria.New(() => p.Codigo.IsLike("A%") && p.Preco > 2m)));
                Assert.Equal(new[] { "A1", "B1" }, Codigos(DetachedCriteria.New(() => p.Codigo == "A1" || p.Preco > 8m)));
            }
        }

        [Fact]
        public void OrOverALinkJoinsTheLink()
        {
            using (var em = NewEm())
            {
                em.BeginTransaction();
                NovoProduto(em, "G1", 1m, NovoGrupo(em, "Frios"));
                NovoProduto(em, "G2", 9m);
                NovoProduto(em, "G3", 2m);
                em.CommitTransaction();

                var p = new ProdutoTeste();
                // Only Codigo is selected. G2 has no group but must be returned for its price of
                // 9, so the link to GrupoTeste has to be joined in a way that keeps products
                // without a group. G3 matches neither side.
                var produtos = em.GetAll(p, ExpressionList.New(() => p.Codigo), DetachedCriteria.New(() => p.Grupo.Descricao == "Frios" || p.Preco > 8m));
                Assert.Equal(new[] { "G1", "G2" }, produtos.Cast<ProdutoTeste>().Select(x => x.Codigo).OrderBy(x => x).ToArray());
            }
        }

        [Fact]
        public void QueryJoinsThroughBelongsToCountsPagesAndOrders()
        {
            using (var em = NewEm())
            {
                em.BeginTransaction();
                var bebidas = NovoGrupo(em, "Bebidas");
                var frios = NovoGrupo(em, "Frios");
                NovoProduto(em, "C1", 3m, bebidas);
                NovoProduto(em, "C2", 1m, bebidas);
                NovoProduto(em, "C3", 2m, bebidas);
                NovoProduto(em, "C4", 4m, frios);
                em.CommitTransaction();

                var p = new ProdutoTeste();
                // The query selects the code and the linked group's description, filters on that
                // description, orders by price, skips 1 and takes 2. Bebidas holds C2 at 1, C3 at
                // 2 and C1 at 3, so the page is C3 then C1.
                var query = em.Query(p, ExpressionList.New(() => p.Codigo, () => p.Grupo.Descricao),
                    DetachedCriteria.New(() => p.Grupo.Descricao == "Bebidas"), OrderBy.New(() => p.Preco), 1, 2);

                // The connection is opened before Count and ToList run the query. Count is
                // expected to return 3, every Bebidas product, regardless of the page bounds.
                em.OpenConnection();
                Assert.Equal(3, em.Count(query));
                var pagina = query.ToList<ProdutoTeste>();
                Assert.Equal(new[] { "C3", "C1" }, pagina.Select(x => x.Codigo).ToArray());
                // Each row comes back with Grupo filled from the joined description.
                Assert.All(pagina, x => Assert.Equal("Bebidas", x.Grupo.Descricao));
            }
        }

        [Fact]
        public void GetPagesInTheGivenOrder()
        {
            using (var em = NewEm())
            {
                em.BeginTransaction();
                var bebidas = NovoGrupo(em, "Bebidas");
                NovoProduto(em, "E1", 3m, bebidas);
                NovoProduto(em, "E2", 1m, bebidas);
                NovoProduto(em, "E3", 2m, bebidas);
                em.CommitTransaction();

                var p = new ProdutoTeste();
                // Same paging through Get: prices 3, 1 and 2 sorted give E2, E3, E1, and skipping
                // one leaves E3 then E1. The assertion does not sort, so it also checks the order.
                var pagina = em.Get(p, DetachedCriteria.New(() => p.Grupo.Descricao == "Bebidas"), OrderBy.New(() => p.Preco), 1, 2);

                Assert.Equal(new[] { "E3", "E1" }, pagina.Cast<ProdutoTeste>().Select(x => x.Codigo).ToArray());
            }
        }

        [Fact]
        public void GetAllComparesALinkWithAnEntity()
        {
            using (var em = NewEm())
            {
                em.BeginTransaction();
                var bebidas = NovoGrupo(em, "Bebidas");
                var frios = NovoGrupo(em, "Frios");
                NovoProduto(em, "F1", 1m, bebidas);
                NovoProduto(em, "F2", 2m, frios);
                em.CommitTransaction();

                var p = new ProdutoTeste();
                // Comparing the link with the inserted frios entity, which holds its generated
                // key, matches F2 only.
                Assert.Equal(new[] { "F2" }, em.GetAll(p, DetachedCriteria.New(() => p.Grupo == frios)).Cast<ProdutoTeste>().Select(x => x.Codigo).ToArray());
            }
        }

        [Fact]
        public void SequentialSerializerRoundTripsAnEntity()
        {
            var serializer = SerializerFactory.CreateSerializer(SerializationType.Sequential);
            // Serializes and reads back in one step; both the key and the description must
            // survive.
            var lido = serializer.Deserialize<GrupoTeste>(serializer.Serialize(new GrupoTeste { Id = 4, Descricao = "Frios" }));
            Assert.Equal((4, "Frios"), (lido.Id, lido.Descricao));
        }

        [Fact]
        public void RolledBackTransactionLeavesNoRow()
        {
            using (var em = NewEm())
            {
                em.BeginTransaction();
                NovoProduto(em, "T1", 1m);
                // Rolling back undoes the uncommitted insert, so T1 is not found.
                em.RollbackTransaction();
                var p = new ProdutoTeste();
                Assert.Empty(em.GetAll(p, DetachedCriteria.New(() => p.Codigo == "T1")));
            }
        }

        [Fact]
        public void DuplicateKeyIsReportedAsConflictingKeys()
        {
            using (var em = NewEm())
            {
                em.BeginTransaction();
                NovoProduto(em, "D1", 1m);
                // The second D1 breaks the UNIQUE constraint on Codigo, which must surface as
                // ConflictingKeysException; the rollback then discards the first D1.
                Assert.Throws<ConflictingKeysException>(() => NovoProduto(em, "D1", 2m));
                em.RollbackTransaction();
            }
        }

        [Fact]
        public void NullableValuePropertyIsScriptedNull()
        {
            // Mappings is keyed by entity type and PropertyNameToColumn by property name. The
            // script is requested with a null argument.
            var estoque = fixture.Configuration.Mappings[typeof(ProdutoTeste)].PropertyNameToColumn["Estoque"];
            Assert.DoesNotContain("NOT NULL", estoque.GetColumnCreateScript(null));
        }

        [Fact]
        public void MsSql2008SkipsAndLimitsWithoutOrdering()
        {
            using (var em = NewEm())
            {
                // Skip 1 and Max 2 are set with no OrderBy, and ToSqlString runs before the
                // dialect builds its statement. The row-number window starts after 1 and ends at 1
                // + 2 = 3.
                var query = QueryCommand.Of(em, new GrupoTeste()).Skip(1).Max(2);
                query.ToSqlString();
                var sql = new MsSql2008Dialect().QueryStructure(query);
                Assert.Contains("[ROWNUMBER] > 1", sql);
                Assert.Contains("[ROWNUMBER] <= 3", sql);
            }
        }

        [Fact]
        public void SQLiteCountOfAPageCountsEveryRow()
        {
            using (var em = NewEm())
            {
                var query = QueryCommand.Of(em, new GrupoTeste()).Skip(1).Max(2);
                query.ToSqlString();
                // The count of a paged query must not carry the OFFSET, so it counts every row the
                // query matches rather than only the page.
                Assert.DoesNotContain("OFFSET", new SQLiteDialect().CountCommand(query));
            }
        }
    }
}
