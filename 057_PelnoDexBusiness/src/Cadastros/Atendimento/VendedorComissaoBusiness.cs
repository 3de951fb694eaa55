/*
 * Creates VendedorComissaoVO records and counts other records that clash with one of them. Each
 * operation comes in two overloads: one opens its own entity manager and disposes it afterwards,
 * and the other takes an IEntityManager so the work joins the caller's session. Only the
 * self-managed LancarVendedorComissao also wraps its save in a transaction.
 * GetCountValidarVendedor builds its check as SQL through the query builder and runs it as a
 * scalar, so the filtering happens in the database rather than in memory.
 */
namespace PelnoDex.Business.Cadastros.Atendimento
{
    using Veltatec.Base.Utils;
    using Veltatec.Data;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.Data.SqlBuilder;
    using Veltatec.Data.SqlBuilder.Query;
    using Veltatec.Data.Utils;
    using PelnoDex.Business.Extensions;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Cadastro.Atendimento;
    using PelnoDex.Domain.Entities.Cadastro.Tabelas;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class VendedorComissaoBusiness
    {
        public static ICollection<System.Linq.Expressions.Expression<Func<object>>> VendedorComissaoExpressionList
        {
            get
            {
                // A fresh VO is built on each get only so the lambdas have a target; its values
                // are never read. The expressions just name the fields to load: the id, the
                // company with its person's id and NomeRazao, Descricao and the two period dates.
                VendedorComissaoVO vendedorComissao = new VendedorComissaoVO();
                return ExpressionList.New
                    (
                         () => vendedorComissao.Id,
                        () => vendedorComissao.Empresa.Id,
                        () => vendedorComissao.Empresa.PessoaJuridica.Pessoa.Id,
                        () => vendedorComissao.Empresa.PessoaJuridica.Pessoa.NomeRazao,
                        () => vendedorComissao.Descricao,
                        () => vendedorComissao.DataInicial,
                        () => vendedorComissao.DataFinal
                    );
            }
        }

        /// <summary>
        /// Opens a manager, runs the em overload inside a transaction and commits only after the
        /// save has returned.
        /// </summary>
        public static VendedorComissaoVO LancarVendedorComissao(VendedorComissaoArgs args)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    var vendedorComissao = LancarVendedorComissao(em, args);
                    em.CommitTransaction();
                    return vendedorComissao;
                }
                catch
                {
                    // On any exception the transaction is rolled back and the same exception is
                    // rethrown with its stack, so nothing partial is committed.
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Opens no transaction, so the caller's manager decides when the save is committed. Only
        /// Empresa is required; Descricao and the dates are copied as given, with no check that
        /// DataInicial comes before DataFinal.
        /// </summary>
        public static VendedorComissaoVO LancarVendedorComissao(IEntityManager em, VendedorComissaoArgs args)
        {
            try
            {
                if (args.Empresa == null) throw new Exception("Empresa não informada.");

                VendedorComissaoVO vendedorComissaoVO = new VendedorComissaoVO();

                // This empty instance exists only as the target of the projection lambdas below;
                // it is replaced by what GetEmpresa returns.
                var empresaResult = new EmpresaVW();
                // Reloads the company by its id, converted to double, with person, address and
                // phone fields, rather than storing args.Empresa as passed.
                empresaResult = PelnoDex.Business.Cadastros.Sistema.EmpresaBusiness.GetEmpresa(
                    ConvertibleUtils.ToDouble(args.Empresa.Id),
                            ExpressionList.New
                            (
                                    () => empresaResult.Id,
                                    () => empresaResult.PessoaJuridica.Pessoa.ApelidoFantasia,
                                    () => empresaResult.PessoaJuridica.Pessoa.NomeRazao,
                                    () => empresaResult.PessoaJuridica.Pessoa.CpfCnpj,
                                    () => empresaResult.PessoaJuridica.Pessoa.RgIe,
                                    () => empresaResult.Endereco.Descricao,
                                    () => empresaResult.Endereco.Complemento,
                                    () => empresaResult.Endereco.Numero,
                                    () => empresaResult.Endereco.Cep,
                                    () => empresaResult.Endereco.Bairro.Nome,
                                    () => empresaResult.Endereco.Municipio.Id,
                                    () => empresaResult.Endereco.Municipio.Nome,
                                    () => empresaResult.Endereco.Municipio.Sigla,
                                    () => empresaResult.Fone.Fone
                            )
                        );

                vendedorComissaoVO.Empresa = empresaResult;
                vendedorComissaoVO.Descricao = args.Descricao;
                vendedorComissaoVO.DataInicial = args.DataInicial;
                vendedorComissaoVO.DataFinal = args.DataFinal;

                // Saved through the passed manager, so in the self-managed overload the record
                // becomes permanent only at CommitTransaction.
                em.Save(vendedorComissaoVO);

                return vendedorComissaoVO;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Opens a short-lived manager without a transaction, since the count only reads.
        /// </summary>
        public static int GetCountValidarVendedor(VendedorComissaoVO vendedorComissao, DateTime? dataInicial, DateTime? dataFinal,
            IList<VendedorVO> listaVendedor = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetCountValidarVendedor(em, vendedorComissao, dataInicial, dataFinal, listaVendedor);
            }
        }

        /// <summary>
        /// Counts other commission records of the same company that share at least one seller with
        /// vendedorComissao and whose period overlaps the window from dataInicial to dataFinal.
        /// vendedorComissao and its Empresa must be set, because their ids are read as constants in
        /// the filter. A result above zero means such an overlap was found.
        /// </summary>
        public static int GetCountValidarVendedor(IEntityManager em, VendedorComissaoVO vendedorComissao, DateTime? dataInicial, DateTime? dataFinal,
            IList<VendedorVO> listaVendedor = null)
        {
            try
            {
                // dataPadrao is the floor used both for a missing dataInicial and, through
                // Coalesce, for null DataInicial columns. A missing dataFinal becomes
                // DateTime.MaxValue, so an open end never closes the window.
                DateTime dataPadrao = "1753.01.01".ToDateTime();
                var dataIni = dataInicial.GetValueOrDefault(dataPadrao);
                var dataFim = dataFinal != null ? dataFinal.GetValueOrDefault() : DateTime.MaxValue;

                // This empty instance is used only to name the list table and its columns in the
                // query.
                var vendedorComissaoLista = new VendedorComissaoListaVO();

                // A seller list from the caller takes precedence, which lets the check use sellers
                // that are not stored in the list rows. Only when it is null are the sellers
                // loaded from the list rows tied to vendedorComissao.Id.
                IEnumerable<VendedorVO> vendedorComissaoListaResult =
                    listaVendedor ??
                   em.GetAllList(vendedorComissaoLista,
                   ExpressionList.New
                   (
                     () => vendedorComissaoLista.Vendedor.Id
                   ),
                   DetachedCriteria.New
                   (
                     () => vendedorComissaoLista.VendedorComissao.Id == vendedorComissao.Id
                   )).Select(x => x.Vendedor);

                // The seller ids become the constants of the In filter. That filter tests the
                // left-joined list column, so commission records with no list rows drop out,
                // because a null seller id matches nothing. Records whose DataInicial and
                // DataFinal are both null are excluded by a separate condition.
                var lista = vendedorComissaoListaResult.Select(vendedor => (double?)vendedor.Id).ToList();

                // The inner query keeps one row per other record id (GroupBy) of the same company
                // that overlaps the window in one of three ways, with a null DataInicial read as
                // dataPadrao and a null DataFinal read as MaxValue: dataIni falls inside the
                // record's period, dataFim does, or the window encloses the whole period. Example
                // with a window of 10 to 20 March: a record starting 15 March with no end passes
                // the second test (20 March is at least 15 March and at most MaxValue), while one
                // from 1 to 5 March passes none. The outer Count then gives the number of matching
                // records.
                DBSelectQuery queryLista =
                  DBQuery
                  .Select().Count()
                  .From(
                         DBQuery.Select(true)
                        .Field(() => vendedorComissao.Id)
                        .From(vendedorComissao)
                        .LeftJoin(vendedorComissaoLista.TableAttribute.Name)
                        .On
                        (
                         DBField.Field(() => vendedorComissaoLista.VendedorComissao.Id, vendedorComissaoLista.TableAttribute.Name),
                          Compare.Equal, DBField.Field(() => vendedorComissao.Id, vendedorComissao.TableAttribute.Name)
                        )
                        .Where
                        (
                            DBComparison.All
                            (
                              DBComparison.Compare(DBField.Field(() => vendedorComissao.Empresa.Id, vendedorComissao), Compare.Equal, DBConst.Double(vendedorComissao.Empresa.Id.ToDouble())),
                              DBComparison.Compare(DBField.Field(() => vendedorComissao.Id, vendedorComissao), Compare.NotEqual, DBConst.Double(vendedorComissao.Id.ToDouble())),
                              DBComparison.In(DBField.Field(() => vendedorComissaoLista.Vendedor.Id, vendedorComissaoLista), lista.Select(x => DBConst.Int32(x)).ToArray()),
                              DBComparison.Not(DBComparison.All
                               (
                                    DBComparison.Compare(DBField.Field(() => vendedorComissao.DataInicial, vendedorComissao),
                                    Compare.Is, DBConst.Null()),
                                    DBComparison.Compare(DBField.Field(() => vendedorComissao.DataFinal, vendedorComissao),
                                    Compare.Is, DBConst.Null())
                                )
                              ),
                              DBComparison.Any
                              (
                                DBComparison.All
                                (
                                  DBComparison.Compare(DBConst.Date(dataIni), Compare.GreaterEqual, DBFunction.Coalesce
                                  (
                                    DBField.Field(() => vendedorComissao.DataInicial, vendedorComissao),
                                    DBConst.Date(dataPadrao) //DataIncial = null, entao considera como 01/01/1753
                                  )),
                                  DBComparison.Compare(DBConst.Date(dataIni), Compare.LessEqual, DBFunction.Coalesce
                                  (
                                    DBField.Field(() => vendedorComissao.DataFinal, vendedorComissao),
                                    DBConst.Date(DateTime.MaxValue) //DataFinal = null, entao considera como se fosse o final da virada do DateTime
                                    ))
                                ),
                                DBComparison.All
                                (
                                  DBComparison.Compare(DBConst.Date(dataFim), Compare.GreaterEqual, DBFunction.Coalesce
                                  (
                                    DBField.Field(() => vendedorComissao.DataInicial, vendedorComissao),
                                    DBConst.Date(dataPadrao) //DataIncial = null, entao considera como 01/01/1753
                                  )),
                                  DBComparison.Compare(DBConst.Date(dataFim), Compare.LessEqual, DBFunction.Coalesce
                                  (
                                    DBField.Field(() => vendedorComissao.DataFinal, vendedorComissao),
                                    DBConst.Date(DateTime.MaxValue) //DataFinal = null, entao considera como se fosse o final da virada do DateTime
                                  ))
                                ),
                                DBComparison.All
                                (
                                  DBComparison.Compare(DBConst.Date(dataIni), Compare.LessEqual, DBFunction.Coalesce
                                  (
                                    DBField.Field(() => vendedorComissao.DataInicial, vendedorComissao),
                                    DBConst.Date(dataPadrao) //DataIncial = null, entao considera como 01/01/1753
                                  )),
                                  DBComparison.Compare(DBConst.Date(dataFim), Compare.GreaterEqual, DBFunction.Coalesce
                                  (
                                    DBField.Field(() => vendedorComissao.DataFinal, vendedorComissao),
                                    DBConst.Date(DateTime.MaxValue) //DataFinal = null, entao considera como se fosse o final da virada do DateTime
                                  ))
                                )
                              )
                            )
                        )
                        .GroupBy(DBField.Field(() => vendedorComissao.Id, vendedorComissao))
                )
                .As("Q");

                // Rendered with the manager's own SQL builder so that the text fits its database.
                var sql = queryLista.ToSQLString(em.DatabaseSqlBuilder());

                // The outer query returns a single count, which is read as an int.
                return em.ExecuteScalar<int>(sql);
            }
            catch
            {
                throw;
            }
        }
    }
}
