/*
 * Sums one money column over a supplier invoice's item rows to give invoice totals (other
 * expenses, insurance, IPI, PIS, COFINS and net total), and deletes the item rows of cancelled
 * returns linked to that invoice. Most totals come in pairs: the overload that takes only the
 * invoice opens its own entity manager, calls the overload that takes a manager, and disposes the
 * manager afterwards. The manager overload builds a SELECT with the query builder, renders it to
 * SQL text with the manager's SQL builder and runs it as a scalar. Items are matched to the
 * invoice by five keys (number, series, model id, person id and company id), so Modelo, Pessoa and
 * Empresa must not be null before any call. The delete method uses hand-written SQL run through
 * Dapper on the caller's connection and transaction.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Enums.NotaFiscal;
using System;


namespace PelnoDex.Business.Operacoes.NotaFiscal
{
	public static partial class NotaFiscalFornecedorBusiness
	{
		#region Funções Globais

		/// <summary>
		/// Returns the sum of OutrasDespesas over the invoice's items. It has no overload that
		/// opens its own manager, so the caller must supply one. IfNull turns the NULL that SUM
		/// gives for an invoice with no items into 0.00, so zero items yield 0 and never null.
		/// </summary>
		public static decimal GetTotalOutrasDespesas(IEntityManager entityManager, NotaFiscalFornecedorVO notaFiscalFornecedor)
		{
			// This empty item instance only tells the lambdas below which table and columns to
			// use. None of its property values are read.
			NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
			// All five filters are combined with AND, so only items whose number, series, model,
			// person and company all match are summed. Reading Modelo.Id, Pessoa.Id or Empresa.Id
			// throws a NullReferenceException if that reference on the invoice is null.
			DBSelectQuery select = DBQuery
				.Select()
				.Field(DBFunction
					.Function
					(
						Function.IfNull,
						DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalFornecedorItem.OutrasDespesas)),
						DBConst.Decimal(0.00M)
					)
				)
				.From(notaFiscalFornecedorItem)
				.WhereField(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Numero))
				.AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, Compare.Equal, DBConst.String(notaFiscalFornecedor.Serie))
				.AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, Compare.Equal, DBConst.String(notaFiscalFornecedor.Modelo.Id))
				.AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Pessoa.Id))
				.AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Empresa.Id));

			// The query is turned into SQL text for the database dialect of this manager's
			// builder, and that text is executed as it is.
			var queryTest = select.ToSQLString(entityManager.DatabaseSqlBuilder());

			// The single value is read as a decimal. Because of the IfNull wrapper it is never
			// DBNull, even when no rows match.
			return DataUtils.ExecuteScalar<decimal>(entityManager, queryTest);
		}

		/// <summary>
		/// Recupera o valor total do seguro presente nos itens.
		/// </summary>
		public static decimal GetTotalSeguro(NotaFiscalFornecedorVO notaFiscalFornecedor)
		{
			// The manager is opened just for this query and disposed by the using block once the
			// total has been read, whether the query succeeds or throws.
			using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return NotaFiscalFornecedorBusiness.GetTotalSeguro(entityManager, notaFiscalFornecedor);
			}
		}

		/// <summary>
		/// Recupera o valor total do seguro presente nos itens.
		/// </summary>
		public static decimal GetTotalSeguro(IEntityManager entityManager, NotaFiscalFornecedorVO notaFiscalFornecedor)
		{
			// Same pattern as the other totals, summing SeguroValor. For example, items with
			// insurance values 10.00 and 5.50 give 15.50, and an invoice with no items gives 0.00.
			NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
			DBSelectQuery select = DBQuery
				.Select()
				.Field
				(
					DBFunction
						.Function
						(
							Function.IfNull,
							DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalFornecedorItem.SeguroValor)),
							DBConst.Decimal(0.00M)
						)
				)
				.From(notaFiscalFornecedorItem)
				.WhereField(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Numero))
				.AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, Compare.Equal, DBConst.String(notaFiscalFornecedor.Serie))
				.AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, Compare.Equal, DBConst.String(notaFiscalFornecedor.Modelo.Id))
				.AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Pessoa.Id))
				.AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Empresa.Id));

			// The SQL is rendered with this manager's builder, so the text matches the database
			// behind the manager passed in.
			var queryTest = select.ToSQLString(entityManager.DatabaseSqlBuilder());

			return DataUtils.ExecuteScalar<decimal>(entityManager, queryTest);
		}

		/// <summary>
		/// Recupera o valor total do IPI presente nos itens.
		/// </summary>
		public static decimal GetTotalIpi(NotaFiscalFornecedorVO notaFiscalFornecedor)
		{
			// Opens a short-lived manager and hands it to the overload that takes a manager. The
			// result is returned before the manager is disposed.
			using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return NotaFiscalFornecedorBusiness.GetTotalIpi(entityManager, notaFiscalFornecedor);
			}
		}

		/// <summary>
		/// Recupera o valor total do IPI presente nos itens.
		/// </summary>
		public static decimal GetTotalIpi(IEntityManager entityManager, NotaFiscalFornecedorVO notaFiscalFornecedor)
		{
			// Sums IpiValor over the matching items. An empty set of items gives 0.00 through the
			// IfNull fallback.
			NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
			DBSelectQuery select = DBQuery
				.Select()
				.Field
				(
					DBFunction
						.Function
						(
							Function.IfNull,
							DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalFornecedorItem.IpiValor)),
							DBConst.Decimal(0.00M)
						)
				)
				.From(notaFiscalFornecedorItem)
				.WhereField(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Numero))
				.AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, Compare.Equal, DBConst.String(notaFiscalFornecedor.Serie))
				.AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, Compare.Equal, DBConst.String(notaFiscalFornecedor.Modelo.Id))
				.AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Pessoa.Id))
				.AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Empresa.Id));

			// Rendering needs the same manager that later runs the query, so both calls use
			// entityManager.
			var queryTest = select.ToSQLString(entityManager.DatabaseSqlBuilder());

			return DataUtils.ExecuteScalar<decimal>(entityManager, queryTest);
		}

		/// <summary>
		/// Recupera o valor total das PIS presente nos itens.
		/// </summary>
		public static decimal GetTotalPis(NotaFiscalFornecedorVO notaFiscalFornecedor)
		{
			// Wrapper for callers without a manager. It runs the PIS sum in a manager of its own
			// rather than one supplied by the caller.
			using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return NotaFiscalFornecedorBusiness.GetTotalPis(entityManager, notaFiscalFornecedor);
			}
		}

		/// <summary>
		/// Recupera o valor total das PIS presente nos itens.
		/// </summary>
		public static decimal GetTotalPis(IEntityManager em, NotaFiscalFornecedorVO notaFiscalFornecedor)
		{
			// Sums PisValor. The manager parameter is named em here, but the steps are the same as
			// in the other totals.
			NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
			DBSelectQuery select = DBQuery
				.Select()
				.Field
				(
					DBFunction
						.Function
						(
							Function.IfNull,
							DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalFornecedorItem.PisValor)),
							DBConst.Decimal(0.00M)
						)
				)
				.From(notaFiscalFornecedorItem)
				.WhereField(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Numero))
				.AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, Compare.Equal, DBConst.String(notaFiscalFornecedor.Serie))
				.AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, Compare.Equal, DBConst.String(notaFiscalFornecedor.Modelo.Id))
				.AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Pessoa.Id))
				.AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Empresa.Id));

			// The rendered text must come from em's builder because em is the manager that
			// executes it.
			var queryTest = select.ToSQLString(em.DatabaseSqlBuilder());

			return DataUtils.ExecuteScalar<decimal>(em, queryTest);
		}

		/// <summary>
		/// Recupera o valor total das COFINS presente nos itens.
		/// </summary>
		public static decimal GetTotalCofins(NotaFiscalFornecedorVO notaFiscalFornecedor)
		{
			// Wrapper that opens and disposes its own manager for the COFINS sum.
			using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return NotaFiscalFornecedorBusiness.GetTotalCofins(entityManager, notaFiscalFornecedor);
			}
		}

		/// <summary>
		/// Recupera o valor total das COFINS presente nos itens.
		/// </summary>
		public static decimal GetTotalCofins(IEntityManager em, NotaFiscalFornecedorVO notaFiscalFornecedor)
		{
			// Sums CofinsValor over the items that match all five invoice keys, with 0.00 when
			// none match.
			NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
			DBSelectQuery select = DBQuery
				.Select()
				.Field
				(
					DBFunction
						.Function
						(
							Function.IfNull,
							DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalFornecedorItem.CofinsValor)),
							DBConst.Decimal(0.00M)
						)
				)
				.From(notaFiscalFornecedorItem)
				.WhereField(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Numero))
				.AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, Compare.Equal, DBConst.String(notaFiscalFornecedor.Serie))
				.AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, Compare.Equal, DBConst.String(notaFiscalFornecedor.Modelo.Id))
				.AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Pessoa.Id))
				.AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Empresa.Id));

			// Renders the select with the same manager that runs it in the next step.
			var queryTest = select.ToSQLString(em.DatabaseSqlBuilder());

			return DataUtils.ExecuteScalar<decimal>(em, queryTest);
		}

		/// <summary>
		/// Recupera o valor total da nota presente nos itens.
		/// </summary>
		public static decimal GetTotalNota(NotaFiscalFornecedorVO notaFiscalFornecedor)
		{
			// Calls the manager overload without the class prefix. This resolves to the same
			// method as the prefixed calls in the other wrappers.
			using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return GetTotalNota(entityManager, notaFiscalFornecedor);
			}
		}

		/// <summary>
		/// Recupera o valor total da nota presente nos itens.
		/// </summary>
		public static decimal GetTotalNota(IEntityManager em, NotaFiscalFornecedorVO notaFiscalFornecedor)
		{
			// Adds up each item's ValorTotalLiquido. The total is built from the item rows and not
			// read from a field on the invoice itself.
			NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
			DBSelectQuery select = DBQuery
				.Select()
				.Field
				(
					DBFunction
						.Function
						(
							Function.IfNull,
							DBAggregate.Aggregate(AggregateFunction.Sum, DBField.Field(() => notaFiscalFornecedorItem.ValorTotalLiquido)),
							DBConst.Decimal(0.00M)
						)
				)
				.From(notaFiscalFornecedorItem)
				.WhereField(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Numero, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Numero))
				.AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Serie, Compare.Equal, DBConst.String(notaFiscalFornecedor.Serie))
				.AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id, Compare.Equal, DBConst.String(notaFiscalFornecedor.Modelo.Id))
				.AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Pessoa.Id))
				.AndWhere(notaFiscalFornecedorItem.TableAttribute.Name, () => notaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalFornecedor.Empresa.Id));

			// Like the other totals, this renders SQL text for em's dialect and then runs it as a
			// scalar.
			var queryTest = select.ToSQLString(em.DatabaseSqlBuilder());

			return DataUtils.ExecuteScalar<decimal>(em, queryTest);
		}
		/// <summary>
		/// Deletes only the item rows of returns in the Cancelado state that point to this invoice;
		/// the return header rows stay. It returns the number of rows affected, as given by
		/// Dapper's Execute, so 0 means nothing matched.
		/// </summary>
		public static int DeletarItensDeTodasDevolucoesCanceladas(IEntityManager em, NotaFiscalFornecedorVO notaFiscalFornecedor)
		{
			var devolucaoNotafiscal = new NotaFiscalFornecedorDevolucaoVO();
			var devolucaoNotaItem = new NotaFiscalFornecedorDevolucaoItemVO();

			// Table names are taken from each entity's TableAttribute, while every value is passed
			// as a named parameter. WHERE 1=1 lets each filter start with AND. Items are joined to
			// their return header on both cOperacao and cEmpresa, so an item of another company
			// with the same operation code is not deleted.
			string sqlDelete =
				$"DELETE NDI FROM {devolucaoNotaItem.TableAttribute.Name} NDI\r\n" +
									$"INNER JOIN {devolucaoNotafiscal.TableAttribute.Name} ND ON\r\n" +
										"ND.cOperacao = NDI.cOperacao\r\n" +
										"AND ND.cEmpresa = NDI.cEmpresa\r\n" +
									"WHERE 1=1\r\n" +
										"AND ND.cEmpresa = @cEmpresa\r\n" +
										"AND ND.cPessoa = @cPessoa\r\n" +
										"AND ND.cNotaFiscalModelo = @cNotaFiscalModelo\r\n" +
										"AND ND.Serie = @Serie\r\n" +
										"AND ND.Numero = @Numero\r\n" +
										"AND ND.Estado = @Estado";
			// Dapper binds each property of this anonymous object to the SQL parameter with the
			// same name. The @ prefix is C# verbatim-identifier syntax, so the property names are
			// cEmpresa, cPessoa and so on. Dapper passes Estado as the enum's underlying numeric
			// value.
			var dynamicParametersDevolicoes = new
			{
				@cEmpresa = notaFiscalFornecedor.Empresa.Id,
				@cPessoa = notaFiscalFornecedor.Pessoa.Id,
				@cNotaFiscalModelo = notaFiscalFornecedor.Modelo.Id,
				@Serie = notaFiscalFornecedor.Serie,
				@Numero = notaFiscalFornecedor.Numero,
				@Estado = DevolucaoEstadoEnum.Cancelado,
			};
			// Runs on the caller's connection and inside em.Transaction, so the delete is
			// committed or rolled back together with the caller's other work. The caller must keep
			// the connection open.
			var deleteDevolucao = Dapper.SqlMapper.Execute(em.Connection, sqlDelete, dynamicParametersDevolicoes, em.Transaction);
			return deleteDevolucao;

		}
		#endregion
	}
}
