/*
 * Integration tests that build SQL with the query builder, run it on a MariaDB database seeded
 * with two groups and five sales, and check the rows that come back. The fixture creates that
 * database, shares the "test_df" configuration through the static registry, and hands out a new
 * entity manager on the database for each use. It drops the database when the class is done. The
 * Rows helper renders each query with the manager's own SQL builder, and the last test renders SQL
 * Server text without any connection.
 */
using System;
using System.Data;
using System.Linq;
using MySql.Data.MySqlClient;
using PelnoDex.Business.Extensions;
using Tests.Shared;
using Veltatec.Data;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Xunit;

// The data framework keeps its configurations in static registries (one per assembly), which the
// fixtures of this project fill: the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Veltatec.Tests
{
    /// <summary>
    /// The fixture creates this table with cGrupo as a plain INT key, and the seed inserts explicit
    /// keys.
    /// </summary>
    [Table(Name = "TbSqb_Grupo")]
    public class GrupoSqb : Entity
    {
        [IncrementalKey]
        [Column(Name = "cGrupo")]
        public int? Id { get; set; }

        [Column(Name = "Descricao", Length = 60)]
        public string Descricao { get; set; }
    }

    [Table(Name = "TbSqb_Venda")]
    public class VendaSqb : Entity
    {
        [IncrementalKey]
        [Column(Name = "cVenda")]
        public int? Id { get; set; }

        /// <summary>
        /// The relation lives in the sale's cGrupoVenda column and points at the group's cGrupo, so
        /// venda.Grupo.Id names cGrupoVenda in the queries below.
        /// </summary>
        [BelongsTo(Name = "cGrupoVenda", ForeignKey = "cGrupo")]
        public GrupoSqb Grupo { get; set; }

        /// <summary>
        /// Nullable because the seed leaves sale 5 without a client, which the OR IS NULL test
        /// depends on.
        /// </summary>
        [Column(Name = "Cliente", Length = 60, IsNullable = true)]
        public string Cliente { get; set; }

        [Column(Name = "Valor")]
        public decimal Valor { get; set; }

        /// <summary>
        /// Sales 2 and 5 are seeded with a NULL discount.
        /// </summary>
        [Column(Name = "Desconto", IsNullable = true)]
        public decimal? Desconto { get; set; }

        [Column(Name = "Data")]
        public DateTime Data { get; set; }
    }

    /// <summary>
    /// Two groups and five sales in a database of their own, dropped at the end, mapped by the test
    /// assembly's configuration.
    /// </summary>
    public class SqlBuilderFixture : IDisposable
    {
        /// <summary>
        /// The same name is used to create the database, in NewEm's connection string and in the
        /// DROP in Dispose.
        /// </summary>
        public const string Database = "test_veltatec_sqlbuilder";

        public Configuration Configuration { get; }

        public SqlBuilderFixture()
        {
            // Seed sums worked below: group 1 holds sales 1, 2 and 5 (10.00 + 25.50 + 3.00 =
            // 38.50), and group 2 holds sales 3 and 4 (7.25 + 40.00 = 47.25).
            MariaDb.Recreate(Database,
                "CREATE TABLE TbSqb_Grupo (cGrupo INT NOT NULL PRIMARY KEY, Descricao VARCHAR(60) NOT NULL)",
                "CREATE TABLE TbSqb_Venda (cVenda INT NOT NULL PRIMARY KEY, cGrupoVenda INT NOT NULL, Cliente VARCHAR(60) NULL, " +
                "Valor DECIMAL(15,2) NOT NULL, Desconto DECIMAL(15,2) NULL, Data DATETIME NOT NULL)",
                "INSERT INTO TbSqb_Grupo VALUES (1, 'Bebidas'), (2, 'Frios')",
                "INSERT INTO TbSqb_Venda VALUES (1, 1, 'Ana', 10.00, 1.00, '2024-01-05 10:30:00'), (2, 1, 'Bia', 25.50, NULL, '2024-01-20 08:00:00'), " +
                "(3, 2, 'Caio', 7.25, 0.25, '2024-02-01 12:00:00'), (4, 2, 'Duda', 40.00, 5.00, '2024-02-10 18:45:00'), (5, 1, NULL, 3.00, NULL, '2024-03-01 00:00:00')");
            // The registry is static and keyed by name, so another fixture of the assembly may
            // already have added "test_df". Adding it twice is avoided by reusing the entry.
            Configuration = ConfigurationEnvironment.Configurations.ContainsKey("test_df")
                ? ConfigurationEnvironment.Configurations["test_df"]
                : EntityManagerHelper.AddConfiguration("test_df", typeof(GrupoSqb).Assembly, MariaDb.Server, "test_veltatec_df",
                    DatabaseTypeEnum.MySql, MySqlClientFactory.Instance, MariaDb.User, MariaDb.Password);
        }

        public IEntityManager NewEm()
        {
            // The connection string points the manager at this fixture's database, whatever
            // database the shared configuration names. Each call returns a new manager that the
            // caller disposes.
            return EntityManagerHelper.CreateEntityManager(typeof(VendaSqb), $"Server={MariaDb.Server}; Database={Database}; Uid={MariaDb.User}; Pwd={MariaDb.Password}");
        }

        public void Dispose()
        {
            using (var em = NewEm())
            {
                // The connection must be open before the statement runs.
                em.OpenConnection();
                em.ExecuteStatement($"DROP DATABASE `{Database}`");
            }
        }
    }

    /// <summary>
    /// One fixture instance serves every test in the class, so the seed is written once. The test
    /// that writes rolls its change back.
    /// </summary>
    public class SqlBuilderTests : IClassFixture<SqlBuilderFixture>
    {
        private readonly SqlBuilderFixture fixture;
        /// <summary>
        /// Empty instances that the lambdas and TableAttribute reads use to name tables and
        /// columns.
        /// </summary>
        private readonly VendaSqb venda = new VendaSqb();
        private readonly GrupoSqb grupo = new GrupoSqb();

        public SqlBuilderTests(SqlBuilderFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Renders the query for the manager's database and runs it. DBNull cells are turned into
        /// null so the asserts can compare them directly.
        /// </summary>
        private object[][] Rows(DBSelectQuery query)
        {
            using (var em = fixture.NewEm())
            {
                DataTable table = em.ExecuteSelectStatement(query.ToSQLString(em.DatabaseSqlBuilder()));
                return table.Rows.Cast<DataRow>().Select(row => row.ItemArray.Select(v => v is DBNull ? null : v).ToArray()).ToArray();
            }
        }

        /// <summary>
        /// Trace: (Valor &gt;= 7.25 AND group 1) OR Cliente IS NULL keeps sales 1, 2 and 5.
        /// Ordering by value gives 5 (3.00), then 1, then 2, and TopN(2) keeps the first two. If
        /// the OR were grouped first, sale 5 would drop out.
        /// </summary>
        [Fact]
        public void SelectFiltersWithAndOrThenOrdersAndLimits()
        {
            DBSelectQuery query = DBQuery.Select()
                .Field(DBField.Field(() => venda.Cliente))
                .From(venda)
                .WhereField(() => venda.Valor, Compare.GreaterEqual, DBConst.Decimal(7.25m))
                .AndWhere(venda.TableAttribute.Name, () => venda.Grupo.Id, Compare.Equal, DBConst.Int32(1))
                .OrWhere(venda.TableAttribute.Name, () => venda.Cliente, Compare.Is, DBConst.Null())
                .OrderBy(DBField.Field(() => venda.Valor))
                .TopN(2);

            Assert.Equal(new[] { null, "Ana" }, Rows(query).Select(row => (string)row[0]).ToArray());
        }

        /// <summary>
        /// The group filter keeps group 2 only, so the join yields sales 3 and 4 in Id order.
        /// </summary>
        [Fact]
        public void InnerJoinOnTheForeignKeyColumn()
        {
            DBSelectQuery query = DBQuery.Select()
                .Field(DBField.Field(() => venda.Cliente))
                .Field(DBField.Field(() => grupo.Descricao))
                .From(venda)
                .InnerJoin(grupo.TableAttribute.Name)
                .On(DBField.Field(() => grupo.Id), Compare.Equal, DBField.Field(() => venda.Grupo.Id))
                .WhereField(() => grupo.Descricao, Compare.Equal, DBConst.String("Frios"))
                .OrderBy(DBField.Field(() => venda.Id));

            Assert.Equal(new[] { "Caio Frios", "Duda Frios" }, Rows(query).Select(row => row[0] + " " + row[1]).ToArray());
        }

        /// <summary>
        /// The Field after GroupBy adds the year to the GROUP BY. All seed dates share one year, so
        /// there is still one row per group, with the sum, count, latest date and year traced in
        /// the asserts.
        /// </summary>
        [Fact]
        public void AggregatesPerGroupAndFieldsAfterGroupByGroup()
        {
            DBSelectQuery query = DBQuery.Select()
                .Field(DBField.Field(() => venda.Grupo.Id))
                .Field(DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => venda.Valor)))
                .Field(DBAggregate.Aggregate(AggregateFunction.Count, DBField.Field(() => venda.Id)))
                .Field(DBAggregate.Aggregate(AggregateFunction.Max, DBField.Field(() => venda.Data)))
                .Field(DBFunction.Year(DBField.Field(() => venda.Data)))
                .From(venda)
                .GroupBy(DBField.Field(() => venda.Grupo.Id))
                .Field(DBFunction.Year(DBField.Field(() => venda.Data)))
                .OrderBy(DBField.Field(() => venda.Grupo.Id));

            object[][] rows = Rows(query);
            // COUNT comes back as a 64-bit integer, hence 3L, and the grouped year comes back as
            // an int.
            Assert.Equal(new object[] { 1, 38.50m, 3L, new DateTime(2024, 3, 1), 2024 }, rows[0]);
            Assert.Equal(new object[] { 2, 47.25m, 2L, new DateTime(2024, 2, 10, 18, 45, 0), 2024 }, rows[1]);
        }

        /// <summary>
        /// No sale falls after the filter date, so SUM over zero rows is NULL, and IsNull replaces
        /// it with 0.
        /// </summary>
        [Fact]
        public void IsNullTurnsTheEmptySumIntoZero()
        {
            DBSelectQuery query = DBQuery.Select()
                .Field(DBFunction.Function(Function.IsNull, DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => venda.Desconto)), DBConst.Decimal(0)))
                .From(venda)
                .WhereField(() => venda.Data, Compare.Greater, DBConst.Date(new DateTime(2024, 12, 31)));

            using (var em = fixture.NewEm())
            {
                // The update test below passes true and gets its constant in Parameters. Here
                // false is passed, and ExecuteScalar receives only the SQL text.
                Assert.Equal(0m, DataUtils.ExecuteScalar<decimal>(em, query.ToSQLString(em.DatabaseSqlBuilder(), false)));
            }
        }

        /// <summary>
        /// Sale 1 is seeded at 10:30 on the 5th, and the constant is the 15th of the same month.
        /// The result of 10 is positive because the earlier date is the first argument.
        /// </summary>
        [Fact]
        public void DateDiffCountsDaysFromTheFirstDateToTheSecond()
        {
            DBSelectQuery query = DBQuery.Select()
                .Field(DBFunction.DateDiff(DBConst.Day(), DBField.Field(() => venda.Data), DBConst.Date(new DateTime(2024, 1, 15))))
                .From(venda)
                .WhereField(() => venda.Id, Compare.Equal, DBConst.Int32(1));

            Assert.Equal(10L, Convert.ToInt64(Rows(query)[0][0]));
        }

        /// <summary>
        /// For sale 4, (40.00 - 5.00) * 2 = 70. Without grouping the subtraction, the result would
        /// be 40 - 5 * 2 = 30.
        /// </summary>
        [Fact]
        public void CalcExpressionsNest()
        {
            DBSelectQuery query = DBQuery.Select()
                .Field(DBCalc.Times(DBCalc.Minus(DBField.Field(() => venda.Valor), DBField.Field(() => venda.Desconto)), DBConst.Decimal(2)))
                .From(venda)
                .WhereField(() => venda.Id, Compare.Equal, DBConst.Int32(4));

            Assert.Equal(70m, Convert.ToDecimal(Rows(query)[0][0]));
        }

        /// <summary>
        /// The value holds a single quote and a backslash, which MySQL treats specially inside
        /// quoted literals.
        /// </summary>
        [Fact]
        public void ConstantsGoAsParametersOrAsQuotedLiterals()
        {
            const string cliente = "D'Ávila \\ Cia";
            using (var em = fixture.NewEm())
            {
                // The work runs inside a transaction that is rolled back, so sale 3 keeps its
                // seeded client for the other tests.
                em.BeginTransaction();
                DBUpdateQuery update = DBQuery.Update(venda.TableAttribute.Name)
                    .Set(DBField.Field(() => venda.Cliente), DBConst.String(cliente))
                    .Where(DBField.Field(() => venda.Id), Compare.Equal, DBConst.Int32(3));
                // With true, the constant goes into update.Parameters instead of the text, so the
                // text lacks it, and the statement reports one affected row.
                string sql = update.ToSQLString(em.DatabaseSqlBuilder(), true);
                Assert.DoesNotContain("Ávila", sql);
                Assert.Equal(1, em.ExecuteStatement(sql, update.Parameters));

                DBSelectQuery query = DBQuery.Select()
                    .Field(DBField.Field(() => venda.Id))
                    .From(venda)
                    .WhereField(() => venda.Cliente, Compare.Equal, DBConst.String(cliente));
                // The select renders the same value as a literal. It finds sale 3 only if the
                // quote and backslash are escaped to match the stored value.
                Assert.Equal(3, DataUtils.ExecuteScalar<int>(em, query.ToSQLString(em.DatabaseSqlBuilder())));
                em.RollbackTransaction();
            }
        }

        [Fact]
        public void ResolverJoinsTheTablesTheCriteriaNames()
        {
            // The criteria name the group's column, a table the query does not select from.
            var criteria = DetachedCriteria.New(() => venda.Grupo.Descricao == "Bebidas");
            DetachedCriteria.SetPrintTableNameAsAlias(criteria);
            DBSelectQuery query = DBQuery.Select()
                .Field(DBAggregate.Sum(DBField.Field(() => venda.Valor)))
                .From(venda)
                .WhereField(() => venda.Valor, Compare.Greater, DBConst.Decimal(5));

            using (var em = fixture.NewEm())
            {
                // The manager is set before ToSqlString is called.
                criteria.SetEntityManager(em);
                // Resolve adds the inner join to the group table that the criteria need.
                query = DBInnerJoinResolver.Resolve(query, em.Configuration, criteria, venda);
                // Appending " AND ..." relies on the rendered query ending with its WHERE clause,
                // with no ORDER BY or GROUP BY after it. Trace: Bebidas sales above 5 are 10.00
                // and 25.50, which sum to 35.50.
                string sql = query.ToSQLString(em.DatabaseSqlBuilder()) + string.Format(" AND {0}", criteria.ToSqlString());
                Assert.Equal(35.50m, DataUtils.ExecuteScalar<decimal>(em, sql));
            }
        }

        /// <summary>
        /// No connection is opened. TOP 1 is written ahead of the fields even though TopN is called
        /// first, identifiers get brackets, and the date becomes a compact quoted literal.
        /// </summary>
        [Fact]
        public void SqlServerFormIsTheDefault()
        {
            DBSelectQuery query = DBQuery.Select()
                .TopN(1)
                .Field(DBFunction.Function(Function.IsNull, DBField.Field(() => venda.Cliente), DBConst.String("-")))
                .Field(DBFunction.GetDate())
                .From(venda)
                .WhereField(() => venda.Data, Compare.Less, DBConst.Date(new DateTime(2024, 2, 1)));

            Assert.Equal("SELECT TOP 1 ISNULL([TbSqb_Venda].[Cliente], '-'), GETDATE() FROM [TbSqb_Venda] WHERE [TbSqb_Venda].[Data] < '20240201'",
                query.ToSQLString(DBDatabase.Create("sqlserver", null, null, "System.Data.SqlClient")));
        }
    }
}
