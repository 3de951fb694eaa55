/*
 * Sums tax columns over the item rows of one own-issued nota fiscal, finds the highest
 * correction-letter Id, adds up the note total from header values, looks up model and CFOP
 * records, and builds the SEFAZ service client for a company. Every item query filters by the same
 * four keys taken from the note: Numero, Serie, Modelo.Id and Empresa.Id. Those keys must be set,
 * and Modelo and Empresa must be non-null, before any of these methods is called. Methods with an
 * optional IEntityManager create their own when none is given and dispose only that one, so
 * several totals can run on one caller-owned manager. The GetTotalFcp and GetTotalFcpSt pairs
 * split the same ownership rule: a using wrapper, and an overload that never disposes.
 */
#region Headers

using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Model.Servicos;
using Veltatec.NFe.Util;
using Veltatec.NFe.Url;
using PelnoDex.Business.Extensions;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Web.UI;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing.Printing;
using System.Web;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;

#endregion

namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    /// <summary>
    /// Regras de negócio para Nota Fiscal Própria.
    /// </summary>
    public static partial class NotaFiscalPropriaBusiness
    {
        /// <summary>
        /// Returns the sum of PisValor over the note's items. ISNULL turns the NULL that SUM yields
        /// for a note without items into 0, so the result is 0 rather than a null scalar. For
        /// example, items with 1.65 and 3.30 give 4.95.
        /// </summary>
        public static decimal GetTotalPis(NotaFiscalPropriaVO notaFiscalPropria, IEntityManager em = null)
        {
            // disposeEm records ownership before em is replaced. It is true only when this method
            // creates the manager, so the finally block never disposes a manager the caller passed
            // in.
            bool disposeEm = em == null;
            em = em ?? EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));

            // The item instance is never loaded. It only supplies the table for From, the table
            // name for each condition and the field expressions inside the lambdas.
            NotaFiscalPropriaItemVO notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();

            // Builds ISNULL(SUM(PisValor), 0) over the item table, with the four key conditions
            // joined by AND. A note that matches nothing on any one key gives 0.
            DBSelectQuery query = DBQuery.Select()
                .Field(
                    DBFunction.Function(
                        Function.IsNull,
                        DBAggregate.Aggregate(
                            AggregateFunction.Sum,
                            DBField.Field(() => notaFiscalPropriaItem.PisValor)),
                        DBConst.Decimal(0)))
                .From(notaFiscalPropriaItem)
                .WhereField(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Numero, Compare.Equal, DBConst.Int32(notaFiscalPropria.Numero))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Serie, Compare.Equal, DBConst.String(notaFiscalPropria.Serie))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Modelo.Id))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Empresa.Id));

            try
            {
                // The query becomes SQL text through the manager's own builder, so rendering needs
                // em and runs inside the try that guards its disposal.
                string sql = query.ToSQLString(em.DatabaseSqlBuilder());

                return em.ExecuteScalar<decimal>(sql);
            }
            finally
            {
                if (disposeEm) em.Dispose();
            }
        }

        /// <summary>
        /// Uses the same query and ownership pattern as GetTotalPis, summing BaseCalculoCofins
        /// instead. A note without items yields 0.
        /// </summary>
        public static decimal GetTotalBaseCofins(NotaFiscalPropriaVO notaFiscalPropria, IEntityManager em = null)
        {
            bool disposeEm = em == null;
            em = em ?? EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));

            NotaFiscalPropriaItemVO notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();

            DBSelectQuery query = DBQuery.Select()
                .Field(
                    DBFunction.Function(
                        Function.IsNull,
                        DBAggregate.Aggregate(
                            AggregateFunction.Sum,
                            DBField.Field(() => notaFiscalPropriaItem.BaseCalculoCofins)),
                        DBConst.Decimal(0)))
                .From(notaFiscalPropriaItem)
                .WhereField(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Numero, Compare.Equal, DBConst.Int32(notaFiscalPropria.Numero))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Serie, Compare.Equal, DBConst.String(notaFiscalPropria.Serie))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Modelo.Id))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Empresa.Id));

            try
            {
                string sql = query.ToSQLString(em.DatabaseSqlBuilder());

                return em.ExecuteScalar<decimal>(sql);
            }
            finally
            {
                if (disposeEm) em.Dispose();
            }
        }

        /// <summary>
        /// Uses the same pattern, summing CofinsValor. Because em can be passed in, a caller can
        /// compute base and value on one manager, e.g. GetTotalBaseCofins(nota, em) followed by
        /// GetTotalCofins(nota, em).
        /// </summary>
        public static decimal GetTotalCofins(NotaFiscalPropriaVO notaFiscalPropria, IEntityManager em = null)
        {
            bool disposeEm = em == null;
            em = em ?? EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));

            NotaFiscalPropriaItemVO notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();

            DBSelectQuery query = DBQuery.Select()
                .Field(
                    DBFunction.Function(
                        Function.IsNull,
                        DBAggregate.Aggregate(
                            AggregateFunction.Sum,
                            DBField.Field(() => notaFiscalPropriaItem.CofinsValor)),
                        DBConst.Decimal(0)))
                .From(notaFiscalPropriaItem)
                .WhereField(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Numero, Compare.Equal, DBConst.Int32(notaFiscalPropria.Numero))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Serie, Compare.Equal, DBConst.String(notaFiscalPropria.Serie))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Modelo.Id))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Empresa.Id));

            try
            {
                string sql = query.ToSQLString(em.DatabaseSqlBuilder());

                return em.ExecuteScalar<decimal>(sql);
            }
            finally
            {
                if (disposeEm) em.Dispose();
            }
        }

        /// <summary>
        /// Creates a manager, delegates to the overload below and disposes the manager when the
        /// using block ends, including when the query throws.
        /// </summary>
        public static decimal GetTotalFcp(NotaFiscalPropriaVO notaFiscalPropria)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalFcp(em, notaFiscalPropria);
            }
        }

        /// <summary>
        /// Sums FcpValor over the note's items, returning 0 when there are none. em is used but
        /// never disposed here, so the caller keeps ownership of it.
        /// </summary>
        public static decimal GetTotalFcp(IEntityManager em, NotaFiscalPropriaVO notaFiscalPropria)
        {
            NotaFiscalPropriaItemVO notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();

            DBSelectQuery query = DBQuery.Select()
                .Field(
                    DBFunction.Function(
                        Function.IsNull,
                        DBAggregate.Aggregate(
                            AggregateFunction.Sum,
                            DBField.Field(() => notaFiscalPropriaItem.FcpValor)),
                        DBConst.Decimal(0)))
                .From(notaFiscalPropriaItem)
                .WhereField(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Numero, Compare.Equal, DBConst.Int32(notaFiscalPropria.Numero))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Serie, Compare.Equal, DBConst.String(notaFiscalPropria.Serie))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Modelo.Id))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Empresa.Id));

            string sql = query.ToSQLString(em.DatabaseSqlBuilder());

            return em.ExecuteScalar<decimal>(sql);
        }

        /// <summary>
        /// Works as the same wrapper as GetTotalFcp, for FcpStValor: it creates, passes on and then
        /// disposes its own manager.
        /// </summary>
        public static decimal GetTotalFcpSt(NotaFiscalPropriaVO notaFiscalPropria)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetTotalFcpSt(em, notaFiscalPropria);
            }
        }

        /// <summary>
        /// Sums FcpStValor with the same four-key filter and an ISNULL default of 0, and leaves em
        /// open.
        /// </summary>
        public static decimal GetTotalFcpSt(IEntityManager em, NotaFiscalPropriaVO notaFiscalPropria)
        {
            NotaFiscalPropriaItemVO notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();

            DBSelectQuery query = DBQuery.Select()
                .Field(
                    DBFunction.Function(
                        Function.IsNull,
                        DBAggregate.Aggregate(
                            AggregateFunction.Sum,
                            DBField.Field(() => notaFiscalPropriaItem.FcpStValor)),
                        DBConst.Decimal(0)))
                .From(notaFiscalPropriaItem)
                .WhereField(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Numero, Compare.Equal, DBConst.Int32(notaFiscalPropria.Numero))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Serie, Compare.Equal, DBConst.String(notaFiscalPropria.Serie))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Modelo.Id))
                    .AndWhere(notaFiscalPropriaItem.TableAttribute.Name, () => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Empresa.Id));

            string sql = query.ToSQLString(em.DatabaseSqlBuilder());

            return em.ExecuteScalar<decimal>(sql);
        }

        /// <summary>
        /// Returns the highest Id among the correction letters stored for the note, or 0 when it
        /// has none; e.g. letters with Ids 1 and 2 give 2. The em ownership rule is the same as for
        /// the PIS and COFINS totals.
        /// </summary>
        public static int GetCartaCorrecaoMaxSequencia(NotaFiscalPropriaVO notaFiscalPropria, IEntityManager em = null)
        {
            bool disposeEm = em == null;
            em = em ?? EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity));

            NotaFiscalPropriaCartaCorrecaoVO notaFiscalPropriaCartaCorrecao = new NotaFiscalPropriaCartaCorrecaoVO();

            // Uses MAX instead of SUM, and the ISNULL default is Int32 0, so a note without
            // letters returns 0 rather than null.
            DBSelectQuery query = DBQuery.Select()
                .Field(
                    DBFunction.Function(
                        Function.IsNull,
                        DBAggregate.Aggregate(
                            AggregateFunction.Max,
                            DBField.Field(() => notaFiscalPropriaCartaCorrecao.Id)),
                        DBConst.Int32(0)))
                .From(notaFiscalPropriaCartaCorrecao)
                .WhereField(notaFiscalPropriaCartaCorrecao.TableAttribute.Name, () => notaFiscalPropriaCartaCorrecao.NotaFiscalPropria.Numero, Compare.Equal, DBConst.Int32(notaFiscalPropria.Numero))
                    .AndWhere(notaFiscalPropriaCartaCorrecao.TableAttribute.Name, () => notaFiscalPropriaCartaCorrecao.NotaFiscalPropria.Serie, Compare.Equal, DBConst.String(notaFiscalPropria.Serie))
                    .AndWhere(notaFiscalPropriaCartaCorrecao.TableAttribute.Name, () => notaFiscalPropriaCartaCorrecao.NotaFiscalPropria.Modelo.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Modelo.Id))
                    .AndWhere(notaFiscalPropriaCartaCorrecao.TableAttribute.Name, () => notaFiscalPropriaCartaCorrecao.NotaFiscalPropria.Empresa.Id, Compare.Equal, DBConst.Int32(notaFiscalPropria.Empresa.Id));

            try
            {
                string sql = query.ToSQLString(em.DatabaseSqlBuilder());

                // The scalar is read as decimal and then cast to int, and that cast truncates any
                // fractional part toward zero.
                return (int)em.ExecuteScalar<decimal>(sql);
            }
            finally
            {
                if (disposeEm) em.Dispose();
            }
        }

        /// <summary>
        /// Computes the total from header values: products + freight + insurance + other expenses +
        /// ICMS ST − discount + IPI + FCP ST. For example, 1000 + 50 + 10 + 5 + 20 − 30 + 15 + 2 =
        /// 1072. Nothing here reads the items, so the header fields must already hold their totals.
        /// </summary>
        public static decimal GetTotalNotaValor(NotaFiscalPropriaVO notaFiscalPropria)
        {
            return notaFiscalPropria.TotalProdutosValor
                + notaFiscalPropria.FreteValor
                + notaFiscalPropria.SeguroValor
                + notaFiscalPropria.OutrasDespesasValor
                + notaFiscalPropria.IcmsStValor
                - notaFiscalPropria.DescontoValor
                + notaFiscalPropria.IpiValor
                + notaFiscalPropria.FcpStValor;
        }

        /// <summary>
        /// Computes the same sum but starts from the given products value and does not subtract
        /// DescontoValor. Passing 970 with the other values from the example above also gives 1072.
        /// To match the first overload, the argument must already have the discount taken out.
        /// </summary>
        public static decimal GetTotalNotaValor(NotaFiscalPropriaVO notaFiscalPropria, decimal totalProdutosValorLiquido)
        {
            return totalProdutosValorLiquido
                + notaFiscalPropria.FreteValor
                + notaFiscalPropria.SeguroValor
                + notaFiscalPropria.OutrasDespesasValor
                + notaFiscalPropria.IcmsStValor
                + notaFiscalPropria.IpiValor
                + notaFiscalPropria.FcpStValor;
        }

        /// <summary>
        /// Loads the model whose Id equals the given string. The fresh instance only serves to
        /// build the criteria and is replaced by whatever GetEntityByCriteria returns.
        /// </summary>
        public static NotaFiscalModeloVO GetModelo(string modelo)
        {
            NotaFiscalModeloVO notaFiscalModelo = new NotaFiscalModeloVO();

            notaFiscalModelo = notaFiscalModelo.GetEntityByCriteria(DetachedCriteria.New(() => notaFiscalModelo.Id == modelo));

            return notaFiscalModelo;
        }

        /// <summary>
        /// The CFOP Id is compared as a double, so the text is converted first; for example, "5102"
        /// is compared as 5102.0.
        /// </summary>
        public static EfdCfopVO GetCfop(string cfop)
        {
            EfdCfopVO efdCfop = new EfdCfopVO();

            double cfopDouble = ConvertibleUtils.ToDouble(cfop);

            efdCfop = efdCfop.GetEntityByCriteria(DetachedCriteria.New(() => efdCfop.Id == cfopDouble));

            return efdCfop;
        }

        /// <summary>
        /// Builds the SEFAZ client from the company's state and its NF-e preferences. The release
        /// package, environment and log flag are all read through em, and serverPath is passed
        /// through unchanged.
        /// </summary>
        public static ISefazServico CreateNFeService(IEntityManager em, EmpresaVW empresa, string serverPath)
        {
            // The null-conditional yields null when the company has no address, as well as when UF
            // itself is null. Both cases stop here with an exception before any preference is
            // read.
            UnidadeFederativaVO unidadeFederativaVO = empresa.Endereco?.Municipio.UF;
            if (unidadeFederativaVO == null)
            {
                throw new Exception("Unidade federativa da empresa não informada.");
            }
           
            int pacoteLiberacao = PreferenciaEmpresaEFDBusiness.GetPacoteLiberacaoNFe(em, empresa);
            int versaoAmbiente = PreferenciaEmpresaEFDBusiness.GetAmbienteNFe(em, empresa);
            
            // The chain is dereferenced without ?. here because the check above has already
            // ensured that Endereco and UF are non-null.
            string UfEmpresa = empresa.Endereco.Municipio.UF.Sigla;
            
            bool gerarArquivoLog = PreferenciaEmpresaEFDBusiness.IsGerarArquivoLogServicoNFe(em, empresa);
                       
            // The factory takes positional arguments in this order: package, environment, state
            // abbreviation, server path, log flag. Swapping the two int values would not be caught
            // by the compiler.
            return SefazServicoFactory.CreateService(pacoteLiberacao, versaoAmbiente, UfEmpresa, serverPath, gerarArquivoLog);
        }
    }
}
