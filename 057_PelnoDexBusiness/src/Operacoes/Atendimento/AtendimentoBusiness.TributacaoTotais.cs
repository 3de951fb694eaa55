/*
 * Computes and saves one attendance item's profit, commission, functional cost, Simples and
 * product-tax figures, and sums the gross and net totals of an attendance's service and product
 * items. The item calculation first reads the price formation for the item's packaging and price
 * table. It then settles on a tax rule and hands the tax math to
 * TributacaoBusiness.CalcularValores before saving the assigned properties. Each total runs one
 * SQL aggregate filtered by attendance id, company id and valid state, with an empty sum turned
 * into zero. Overloads without an entity manager open and dispose their own; overloads taking one
 * reuse the caller's.
 */
using System;
using System.Linq.Expressions;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Enums.Atendimento;
using Veltatec.Data.SqlBuilder;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    /// <summary>
    /// Business de Atendimento
    /// </summary>
    public static partial class AtendimentoBusiness
    {
        /// <summary>Descrição de atendimento business: recarrega percentuais de despesas e impostos no item com base na tabela de preço, produto e regra tributária.</summary>
        /// <param name="em">Gerenciador de entidades</param>
        /// <param name="atendimento">ERP Atendimento</param>
        /// <param name="atendimentoItem">ERP Atendimento Item</param>
        /// <param name="regraTributaria">Regra tributária do atendimento (Opcional)</param>
        public static void CalcularDespesasLucroImpostosAtendimentoItem(IEntityManager em, AtendimentoVO atendimento, AtendimentoItemVO atendimentoItem, RegraTributariaVO regraTributaria = null)
        {
            // The matching catch rethrows with a bare throw, so every failure below reaches the
            // caller unchanged, stack trace included.
            try
            {
                //
                // Recarrega percentuais de despesas e impostos (Lucro, Comissão, Funcional e Simples)
                //
                FormacaoPrecoVO formacaoPreco = new FormacaoPrecoVO();
                // Only the five listed columns are loaded, for the row whose packaging id and
                // price table id equal the item's; the result replaces the empty instance and is
                // null when no row matches. The item's ProdutoEmbalagem must not be null, because
                // its Id is read here.
                formacaoPreco =
                    em.GetEntityByCriteria(formacaoPreco,
                        ExpressionList.New(
                            () => formacaoPreco.LucroAtacadoPercentual
                            , () => formacaoPreco.LucroPercentual
                            , () => formacaoPreco.ComissaoSaidaPercentual
                            , () => formacaoPreco.CustoFuncionalPercentual
                            , () => formacaoPreco.AliquotaSimplesSaidaPercentual
                            ),
                        DetachedCriteria.New(
                            () => formacaoPreco.ProdutoEmbalagem.Id == atendimentoItem.ProdutoEmbalagem.Id,
                            () => formacaoPreco.TabelaPreco.Id == atendimentoItem.IdTabelaPreco));
                // A missing price formation stops the calculation before any property of the item
                // has been assigned.
                if (formacaoPreco == null)
                {
                    throw new Exception(string.Format("A Formação de Preço da Tablea[{0:0} para a Embalagem[{1:0} - {2}] não existe.", atendimentoItem.IdTabelaPreco, atendimentoItem.ProdutoEmbalagem.Id, atendimentoItem.ProdutoEmbalagem.Descricao));
                }

                //
                // Lucro
                //
                // Varejo
                atendimentoItem.LucroPercentual = formacaoPreco.LucroPercentual;
                // Percentages are stored as whole numbers, so dividing by 100 turns them into
                // fractions; for example LucroPercentual 25 with ValorTotalLiquido 200 gives
                // LucroValor 0.25 × 200 = 50.
                atendimentoItem.LucroValor = (formacaoPreco.LucroPercentual / 100) * atendimentoItem.ValorTotalLiquido;
                // Atacado
                atendimentoItem.LucroAtacadoPercentual = formacaoPreco.LucroAtacadoPercentual;
                // Wholesale profit uses the same net total as retail profit; with
                // LucroAtacadoPercentual 10 and a net total of 200, LucroAtacadoValor is 20.
                atendimentoItem.LucroAtacadoValor = (formacaoPreco.LucroAtacadoPercentual / 100) * atendimentoItem.ValorTotalLiquido;

                //
                // Comissão
                //
                atendimentoItem.ComissaoPrecoPercentual = formacaoPreco.ComissaoSaidaPercentual;
                // Commission follows the same rule; 5 percent of a net total of 200 gives
                // ComissaoPrecoValor 10.
                atendimentoItem.ComissaoPrecoValor = (formacaoPreco.ComissaoSaidaPercentual / 100) * atendimentoItem.ValorTotalLiquido;

                //
                // Funcional
                //
                atendimentoItem.CustoFuncionalPercentual = formacaoPreco.CustoFuncionalPercentual;
                // Functional cost is also a share of the item's net total; 3 percent of 200 gives
                // 6.
                atendimentoItem.CustoFuncionalValor = (formacaoPreco.CustoFuncionalPercentual / 100) * atendimentoItem.ValorTotalLiquido;

                #region Zera Impostos Sobre Lucro

                //
                // Imposto de Renda
                //
                atendimentoItem.ImpostoRendaPercentual = decimal.Zero;
                // Income tax, CSLL and CPP are reset to zero on every call and saved as zero
                // below, so any earlier values on the item are overwritten.
                atendimentoItem.ImpostoRendaValor = decimal.Zero;

                //
                // CSLL
                //
                atendimentoItem.CsllPercentual = 0;
                atendimentoItem.CsllValor = 0;

                //
                // CPP
                //
                atendimentoItem.CppPercentual = 0;
                atendimentoItem.CppValor = 0;

                #endregion

                //
                // Simples
                //
                #region Regra Tributária
                // Carrega Regra Tributária de Saída
                if (regraTributaria == null)
                {
                    // When the caller passes no rule, the rule attached to the item's packaging is
                    // used; passing one lets the caller choose a different rule for this
                    // calculation.
                    regraTributaria = atendimentoItem.ProdutoEmbalagem.RegraTributaria;
                }
                if (regraTributaria == null)
                {
                    // This is raised after profit, commission and functional cost have already
                    // been assigned in memory, but before anything is saved.
                    throw new Exception(string.Format("Embalagem [{0} - {1}] sem regra tributária configurada.", atendimentoItem.ProdutoEmbalagem.Id, atendimentoItem.ProdutoEmbalagem.Descricao));
                }
                // A null CstPisSaida is taken to mean the rule was loaded without its tax columns.
                // FillEntity then loads the fields in RegraTributariaExpressionList, and the
                // returned instance is used from here on.
                if (regraTributaria.CstPisSaida == null)
                {
                    regraTributaria = regraTributaria.FillEntity(em, Business.Cadastros.Produto.TributacaoBusiness.RegraTributariaExpressionList);
                }
                #endregion

                // The Simples percentage comes from the tax rule's outbound rate; the item's
                // Simples value is that rate applied to its net total.
                atendimentoItem.SimplesPercentual = regraTributaria.AliquotaSimplesNacionalSaida;
                // For example, AliquotaSimplesNacionalSaida 4 with ValorTotalLiquido 200 gives
                // SimplesValor 0.04 × 200 = 8.
                atendimentoItem.SimplesValor = (atendimentoItem.SimplesPercentual / 100) * atendimentoItem.ValorTotalLiquido;

                //
                // Impostos sobre Produto
                //
                #region Tributação
                Business.Cadastros.Produto.TributacaoArgs tributacaoArgs = new Business.Cadastros.Produto.TributacaoArgs();
                // The regime id comes from the company's EFD preferences. The result's Id is read
                // directly, so atendimento.Empresa must be set for this lookup.
                tributacaoArgs.RegimeFiscal = Preferencias.Empresa.EFD.PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(em, atendimento.Empresa, false).Id;
                // The tax calculation starts from the gross unit price and quantity, not from the
                // item's net total used for profit and Simples above.
                tributacaoArgs.PrecoInicial = atendimentoItem.ValorUnitarioBruto;
                tributacaoArgs.Quantidade = atendimentoItem.Quantidade;
                // No freight is passed, so freight never adds to the tax bases computed for an
                // attendance item.
                tributacaoArgs.ImpostoFreteValor = decimal.Zero;
                tributacaoArgs.ImpostoFretePercentual = decimal.Zero;
                // Other expenses and discounts are passed as both a value and a percentage, taken
                // from the item as they stand.
                tributacaoArgs.ImpostoOutrasDespesasValor = atendimentoItem.OutrasDespesasValorTotal;
                tributacaoArgs.ImpostoOutrasDespesasPercentual = atendimentoItem.OutrasDespesasPercentual;
                tributacaoArgs.ImpostoDescontosValor = atendimentoItem.DescontoValorTotal;
                tributacaoArgs.ImpostoDescontosPercentual = atendimentoItem.DescontoPercentual;
                // Every rate and base parameter below comes from the rule's outbound fields, so
                // the whole calculation follows that one rule.
                tributacaoArgs.ImpostoIcmsPercentual = regraTributaria.AliquotaIcmsSaida;
                tributacaoArgs.ImpostoReducaoIcmsStPercentual = regraTributaria.AliquotaReducaoIcmsSaida;
                tributacaoArgs.ImpostoIcmsCreditoStPercentual = regraTributaria.AliquotaIcmsStCreditoSaida;
                tributacaoArgs.ImpostoIcmsStPercentual = regraTributaria.AliquotaIcmsStSaida;
                tributacaoArgs.ImpostoMvaStPercentual = regraTributaria.MvaSaida;
                tributacaoArgs.ImpostoPautaValor = regraTributaria.PautaSaida;
                tributacaoArgs.ImpostoIpiPercentual = regraTributaria.AliquotaIpiSaida;
                tributacaoArgs.ImpostoPisPercentual = regraTributaria.AliquotaPisSaida;
                tributacaoArgs.ImpostoCofinsPercentual = regraTributaria.AliquotaCofinsSaida;
                // These two flags from the rule change how the calculation treats other expenses
                // in the base and ICMS credit against ST.
                tributacaoArgs.IsSomaOutrasDespesasBaseCalculoEntrada = regraTributaria.IsSomaOutrasDespesasBaseCalculoEntrada;
                tributacaoArgs.IsUsarIcmsComoCreditoIcmsStZerarIcmsSaida = regraTributaria.IsUsarIcmsComoCreditoIcmsStZerarIcmsSaida;
                // Whether ICMS is removed from the PIS/COFINS base is a company preference, read
                // separately from the tax rule.
                tributacaoArgs.IsExcluirIcmsDaBaseCalculoPisCofins = Preferencias.Empresa.EFD.PreferenciaEmpresaEFDBusiness.IsExcluirIcmsDaBaseCalculoPisCofins(em, atendimento.Empresa);
                // Every tax base and value assigned below comes from this single call; CSTs, ST
                // modality, MVA and pauta are copied from the rule instead.
                Business.Cadastros.Produto.TributacaoResult tributacaoResult = Business.Cadastros.Produto.TributacaoBusiness.CalcularValores(tributacaoArgs);
                // ICMS
                atendimentoItem.CstIcms = regraTributaria.CstIcmsSaida;
                // The ICMS percentage is the one returned by the calculation. The IPI, PIS and
                // COFINS percentages further down are copied straight from the rule.
                atendimentoItem.IcmsPercentual = tributacaoResult.ImpostoIcmsPercentual;
                atendimentoItem.ReducaoIcmsPercentual = regraTributaria.AliquotaReducaoIcmsSaida;
                atendimentoItem.BaseCalculoIcms = tributacaoResult.ImpostoBaseCalculoIcms;
                atendimentoItem.IcmsValor = tributacaoResult.ImpostoIcmsValor;
                // ICMS ST
                atendimentoItem.ModalidadeSt = regraTributaria.ModalidadeStSaida;
                // MVA, pauta and the ST rate are copied from the rule, while the ST base and value
                // come from the calculation result.
                atendimentoItem.MvaPercentual = regraTributaria.MvaSaida;
                atendimentoItem.PautaValor = regraTributaria.PautaSaida;
                atendimentoItem.IcmsStPercentual = regraTributaria.AliquotaIcmsStSaida;
                // The ST reduction stored on the item is the rule's outbound ICMS reduction, the
                // same field that fed ImpostoReducaoIcmsStPercentual above.
                atendimentoItem.ReducaoIcmsStPercentual = regraTributaria.AliquotaReducaoIcmsSaida;
                atendimentoItem.BaseCalculoIcmsSt = tributacaoResult.ImpostoBaseCalculoIcmsSt;
                atendimentoItem.IcmsStValor = tributacaoResult.ImpostoIcmsStValor;
                // IPI
                atendimentoItem.CstIpi = regraTributaria.CstIpiSaida;
                // The IPI base and value come from the calculation, and the rate from the rule.
                atendimentoItem.BaseCalculoIpi = tributacaoResult.ImpostoBaseCalculoIpi;
                atendimentoItem.IpiPercentual = regraTributaria.AliquotaIpiSaida;
                atendimentoItem.IpiValor = tributacaoResult.ImpostoIpiValor;
                // PIS
                atendimentoItem.CstPis = regraTributaria.CstPisSaida;
                // PIS and COFINS follow the same split; their bases are where the company
                // preference on excluding ICMS takes effect.
                atendimentoItem.BaseCalculoPis = tributacaoResult.ImpostoBaseCalculoPis;
                atendimentoItem.PisPercentual = regraTributaria.AliquotaPisSaida;
                atendimentoItem.PisValor = tributacaoResult.ImpostoPisValor;
                // COFINS
                atendimentoItem.CstCofins = regraTributaria.CstCofinsSaida;
                atendimentoItem.BaseCalculoCofins = tributacaoResult.ImpostoBaseCalculoCofins;
                atendimentoItem.CofinsPercentual = regraTributaria.AliquotaCofinsSaida;
                // The save call that follows passes a selector for every property assigned above,
                // from profit through COFINS, so a property added here also needs its own selector
                // there.
                atendimentoItem.CofinsValor = tributacaoResult.ImpostoCofinsValor;
                #endregion

                //
                // Salva os dados
                //
                em.Save(
                    atendimentoItem,
                    () => atendimentoItem.LucroPercentual, () => atendimentoItem.LucroValor, () => atendimentoItem.LucroAtacadoPercentual, () => atendimentoItem.LucroAtacadoValor,
                    () => atendimentoItem.ComissaoPrecoPercentual, () => atendimentoItem.ComissaoPrecoValor, () => atendimentoItem.CustoFuncionalPercentual, () => atendimentoItem.CustoFuncionalValor,
                    () => atendimentoItem.SimplesPercentual, () => atendimentoItem.SimplesValor,
                    () => atendimentoItem.ImpostoRendaPercentual, () => atendimentoItem.ImpostoRendaValor,
                    () => atendimentoItem.CsllPercentual, () => atendimentoItem.CsllValor,
                    () => atendimentoItem.CppPercentual, () => atendimentoItem.CppValor,
                    () => atendimentoItem.CstIcms, () => atendimentoItem.IcmsPercentual, () => atendimentoItem.ReducaoIcmsPercentual, () => atendimentoItem.BaseCalculoIcms, () => atendimentoItem.IcmsValor,
                    () => atendimentoItem.ModalidadeSt, () => atendimentoItem.MvaPercentual, () => atendimentoItem.PautaValor, () => atendimentoItem.IcmsStPercentual, () => atendimentoItem.ReducaoIcmsStPercentual, () => atendimentoItem.BaseCalculoIcmsSt, () => atendimentoItem.IcmsStValor,
                    () => atendimentoItem.CstIpi, () => atendimentoItem.BaseCalculoIpi, () => atendimentoItem.IpiPercentual, () => atendimentoItem.IpiValor,
                    () => atendimentoItem.CstPis, () => atendimentoItem.BaseCalculoPis, () => atendimentoItem.PisPercentual, () => atendimentoItem.PisValor,
                    () => atendimentoItem.CstCofins, () => atendimentoItem.BaseCalculoCofins, () => atendimentoItem.CofinsPercentual, () => atendimentoItem.CofinsValor);
            }
            catch
            {
                // A bare throw keeps the original exception and stack trace.
                throw;
            }
        }

        /// <summary>Soma de todos os itens de serviço e todos os itens de produto do atendimento (valor bruto).</summary>
        /// <param name="atendimento">Atendimento.</param>
        /// <returns>Valor total bruto.</returns>
        public static decimal GetValorTotalBruto(AtendimentoVO atendimento)
        {
            // Each call opens its own entity manager, which the using block disposes after the sum
            // returns.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                // Runs the combined service-plus-product total on the manager just opened.
                return GetValorTotalBruto(em, atendimento);
            }
        }

        /// <summary>Soma de todos os itens de serviço e todos os itens de produto do atendimento (valor bruto, API). Chame com <paramref name="em"/> já aberto para reutilizar a conexão.</summary>
        /// <param name="em">Entity Manager.</param>
        /// <param name="atendimento">Atendimento.</param>
        /// <returns>Valor total bruto.</returns>
        public static decimal GetValorTotalBruto(IEntityManager em, AtendimentoVO atendimento)
        {
            // The two sums run as separate queries on the same manager; services 150 plus products
            // 350 give 500.
            return GetValorTotalBrutoServico(em, atendimento) + GetValorTotalBrutoProduto(em, atendimento);
        }

        /// <summary>Soma dos itens de serviço do atendimento.</summary>
        /// <param name="em">Entity Manager.</param>
        /// <param name="atendimento">Atendimento.</param>
        /// <returns>Valor total bruto de serviço.</returns>
        public static decimal GetValorTotalBrutoServico(IEntityManager em, AtendimentoVO atendimento)
        {
            // The new instance serves only as a template for the table name and field expressions;
            // its property values are never read.
            ServicoItemVO servicoItem = new ServicoItemVO();

            // SUM is wrapped in ISNULL with zero, so an attendance with no matching service item
            // returns 0 instead of null. Rows must match the attendance id, the attendance's
            // company id and the Valido state, so items in any other state are left out.
            DBSelectQuery qryTotalBruto = DBQuery
                .Select()
                .Field(
                    DBFunction.Function(
                        Function.ISNULL,
                        DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => servicoItem.ValorTotalBruto)),
                        DBConst.Decimal(decimal.Zero)))
                .From(servicoItem)
                .WhereField(servicoItem.TableAttribute.Name, () => servicoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
                .AndWhere(servicoItem.TableAttribute.Name, () => servicoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
                .AndWhere(servicoItem.TableAttribute.Name, () => servicoItem.Estado, Compare.Equal, DBConst.Int32(ServicoItemEstadoEnum.Valido));

            // The query is rendered as SQL for the database behind the given manager.
            string sql = qryTotalBruto.ToSQLString(em.DatabaseSqlBuilder(), false);

            // The query returns exactly one row with one column, which is read as a decimal.
            return em.ExecuteScalar<decimal>(sql);
        }

        /// <summary>Soma dos itens de serviço do atendimento (valor bruto).</summary>
        /// <param name="atendimento">Atendimento.</param>
        /// <returns>Valor total bruto de serviço.</returns>
        public static decimal GetValorTotalBrutoServico(AtendimentoVO atendimento)
        {
            // Opens and disposes a manager just for this one service sum.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetValorTotalBrutoServico(em, atendimento);
            }
        }

        /// <summary>Soma dos itens de produto do atendimento.</summary>
        /// <param name="em">Entity Manager.</param>
        /// <param name="atendimento">Atendimento.</param>
        /// <returns>Valor total bruto de produto.</returns>
        public static decimal GetValorTotalBrutoProduto(IEntityManager em, AtendimentoVO atendimento)
        {
            // Used only as a template for the attendance item table and its fields.
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();

            // Sums the stored ValorTotalBruto of product items in the Valido state for this
            // attendance and company; ISNULL turns an empty set into 0.
            DBSelectQuery qryTotalBruto = DBQuery
                .Select()
                .Field(
                    DBFunction.Function(
                        Function.ISNULL,
                        DBAggregate.Aggregate(AggregateFunction.SUM, DBField.Field(() => atendimentoItem.ValorTotalBruto)),
                        DBConst.Decimal(decimal.Zero)))
                .From(atendimentoItem)
                .WhereField(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
                .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
                .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Estado, Compare.Equal, DBConst.Int32(AtendimentoItemEstadoEnum.Valido));

            // Rendered for the database of the manager that will run it.
            string sql = qryTotalBruto.ToSQLString(em.DatabaseSqlBuilder(), false);

            // Returns the single aggregate value as a decimal.
            return em.ExecuteScalar<decimal>(sql);
        }

        /// <summary>Soma dos itens de produto do atendimento (valor bruto).</summary>
        /// <param name="atendimento">Atendimento.</param>
        /// <returns>Valor total bruto de produto.</returns>
        public static decimal GetValorTotalBrutoProduto(AtendimentoVO atendimento)
        {
            // Opens and disposes a manager just for this one product sum.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetValorTotalBrutoProduto(em, atendimento);
            }
        }

        /// <summary>Soma de todos os itens de serviço e todos os itens de produto do atendimento (valor líquido).</summary>
        /// <param name="atendimento">Atendimento.</param>
        /// <returns>Valor total líquido.</returns>
        public static decimal GetValorTotalLiquido(AtendimentoVO atendimento)
        {
            // Opens a manager for the combined net total and disposes it once the sum returns.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetValorTotalLiquido(em, atendimento);
            }
        }

        /// <summary>Soma de todos os itens de serviço e todos os itens de produto do atendimento (valor líquido, API). Chame com <paramref name="em"/> já aberto para reutilizar a conexão.</summary>
        /// <param name="em">Entity Manager.</param>
        /// <param name="atendimento">Atendimento.</param>
        /// <returns>Valor total líquido.</returns>
        public static decimal GetValorTotalLiquido(IEntityManager em, AtendimentoVO atendimento)
        {
            // Net services plus net products; for example 120 + 300 = 420.
            return GetValorTotalLiquidoServico(em, atendimento) + GetValorTotalLiquidoProduto(em, atendimento);
        }

        /// <summary>Soma dos itens de serviço do atendimento (valor líquido).</summary>
        /// <param name="atendimento">Atendimento.</param>
        /// <returns>Valor total líquido de serviço.</returns>
        public static decimal GetValorTotalLiquidoServico(AtendimentoVO atendimento)
        {
            // Opens and disposes a manager for the net service sum only.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetValorTotalLiquidoServico(em, atendimento);
            }
        }

        /// <summary>Soma dos itens de serviço do atendimento (valor líquido, API). Chame com <paramref name="em"/> já aberto para reutilizar a conexão.</summary>
        /// <param name="em">Entity Manager.</param>
        /// <param name="atendimento">Atendimento.</param>
        /// <returns>Valor total líquido de serviço.</returns>
        public static decimal GetValorTotalLiquidoServico(IEntityManager em, AtendimentoVO atendimento)
        {
            // Template instance; only its table and field mappings are used.
            ServicoItemVO servicoItem = new ServicoItemVO();

            // COALESCE around SUM gives the same result as the ISNULL form in the gross queries: 0
            // when no valid service item matches the attendance and company.
            DBSelectQuery qryTotalLiquido = DBQuery
                .Select()
                .Field(
                    DBFunction.Coalesce(
                        DBAggregate.Sum(DBField.Field(() => servicoItem.ValorTotalLiquido)),
                        DBConst.Decimal(decimal.Zero)))
                .From(servicoItem)
                .WhereField(servicoItem.TableAttribute.Name, () => servicoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
                .AndWhere(servicoItem.TableAttribute.Name, () => servicoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
                .AndWhere(servicoItem.TableAttribute.Name, () => servicoItem.Estado, Compare.Equal, DBConst.Int32(ServicoItemEstadoEnum.Valido));

            // Rendered for the database of the given manager.
            string sql = qryTotalLiquido.ToSQLString(em.DatabaseSqlBuilder(), false);

            // Read as a single decimal value.
            return em.ExecuteScalar<decimal>(sql);
        }

        /// <summary>Soma dos itens de produto do atendimento (valor líquido).</summary>
        /// <param name="atendimento">Atendimento.</param>
        /// <returns>Valor total líquido de produto.</returns>
        public static decimal GetValorTotalLiquidoProduto(AtendimentoVO atendimento)
        {
            // Opens and disposes a manager for the net product sum only.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                return GetValorTotalLiquidoProduto(em, atendimento);
            }
        }

        /// <summary>Soma dos itens de produto do atendimento (valor líquido).</summary>
        /// <param name="em">Entity Manager.</param>
        /// <param name="atendimento">Atendimento.</param>
        /// <returns>Valor total líquido de produto.</returns>
        public static decimal GetValorTotalLiquidoProduto(IEntityManager em, AtendimentoVO atendimento)
        {
            // Template instance for the attendance item table.
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();

            // Sums the stored ValorTotalLiquido of valid product items; the values
            // CalcularDespesasLucroImpostosAtendimentoItem bases its percentages on are the
            // per-item figures behind this sum.
            DBSelectQuery qryTotalLiquido = DBQuery
                .Select()
                .Field(
                    DBFunction.Coalesce(
                        DBAggregate.Sum(DBField.Field(() => atendimentoItem.ValorTotalLiquido)),
                        DBConst.Decimal(decimal.Zero)))
                .From(atendimentoItem)
                .WhereField(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Id, Compare.Equal, DBConst.Int32(atendimento.Id))
                .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento.Empresa.Id, Compare.Equal, DBConst.Int32(atendimento.Empresa.Id))
                .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Estado, Compare.Equal, DBConst.Int32(AtendimentoItemEstadoEnum.Valido));

            // Rendered for the database of the given manager.
            string sql = qryTotalLiquido.ToSQLString(em.DatabaseSqlBuilder(), false);

            // Returns the net product total, 0 when no row matches.
            return em.ExecuteScalar<decimal>(sql);
        }
    }
}
