/*
 * Links a supplier invoice line that has no registered product to a chosen product packaging, for
 * a given quantity. The one method reloads the invoice header from the key in a hidden field and
 * stores it in this.NotaFiscalFornecedor. It builds a new invoice item from the pending line and
 * overrides its CFOP and taxes from the tax rule found for the company, packaging, CFOP and
 * supplier. It then saves the item, recalculates the invoice totals and reloads both product
 * grids. Finally it deletes the pending line, records a supplier product reference if none exists
 * and clears the hidden pending-line key.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using System;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    using Veltatec.Base.Utils;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.Data.Utils;
    using PelnoDex.Business.Cadastros.Pessoa;
    using PelnoDex.Business.Cadastros.Produto;
    using PelnoDex.Business.Cadastros.Sistema;
    using PelnoDex.Business.Operacoes.NotaFiscal;
    using PelnoDex.Business.Preferencias.Empresa.EFD;
    using PelnoDex.Business.Preferencias.Sistema;
    using PelnoDex.Domain.Entities.Cadastro.Produto;
    using PelnoDex.Domain.Entities.Cadastro.Tabelas;
    using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
    using PelnoDex.Web.Gui.Web.Pages;
    using System;
    using System.Linq.Expressions;
    using System.Web.UI.WebControls;

    public partial class FrmNotaFiscalFornecedorOperacao : WPGenerica
    {
        /// <summary>
        /// Returns the saved item. args carries the pending line and the quantity to link, and em
        /// must be the manager used for every load, save and delete here.
        /// </summary>
        public NotaFiscalFornecedorItemVO VincularProdutoNaoCadastrado(IEntityManager em, CadastrarProdutoNotaFiscalFornecedorArgs args, ProdutoEmbalagemVO produtoEmbalagem)
        {
            NotaFiscalFornecedorVO nota = new NotaFiscalFornecedorVO();
            // The invoice is loaded only with the listed fields. Later steps read the company id,
            // supplier, supplier IE indicator, model, series, number and issuer UF from it, so a
            // new read of the header needs its field added to this list.
            nota.SetPrimaryKey(hiddenNotaPrimaryKey.StatelessValue.FormatString());
            this.NotaFiscalFornecedor = EntityUtils.FillEntity(nota, em, ExpressionList.New(() => nota.Empresa.Id, () => nota.Pessoa.Id, () => nota.Pessoa.IndicadorIe, () => nota.Modelo.Id,
                () => nota.Serie, () => nota.Numero, () => nota.EmitenteUF));

            EmpresaVW empresa = new EmpresaVW();
            // Only the company municipality name and code are loaded. The code is compared with
            // the invoice's issuer UF to choose the CFOP.
            empresa = EmpresaBusiness.GetEmpresa(this.NotaFiscalFornecedor.Empresa.Id.ToDouble(), em, ExpressionList.New(
                    () => empresa.Endereco.Municipio.Nome, () => empresa.Endereco.Municipio.Sigla));

            NotaFiscalFornecedorItemNaoCadastradoVO item = args.NotaFiscalItemNaoCadastrado;
            // quantidadeTotal is the pending line's full quantity and quantidade is the part being
            // linked; together they scale every money value copied below.
            decimal quantidadeTotal = item.Quantidade, quantidade = args.Quantidade;
            // Each money field is passed through MathUtils.Proporcional with the full and the
            // linked quantity, while CSTs, percentages and the gross unit value are copied
            // unchanged. The net unit value is the scaled net total divided by quantidade and
            // rounded to 2 places, for example 50.00 over 3 gives 16.67; it is 0 when quantidade
            // is not positive, so there is no division by zero.
            NotaFiscalFornecedorItemVO itemNovo = new NotaFiscalFornecedorItemVO()
            {
                nItem = item.nItem,
                ProdutoEmbalagem = produtoEmbalagem,
                Ean = produtoEmbalagem.Ean,
                NotaFiscalFornecedor = this.NotaFiscalFornecedor,
                Cfop = item.Cfop,
                Descricao = item.Descricao,
                CodigoProduto = item.CodigoProduto,
                Unidade = item.Unidade,
                Ncm = item.Ncm,
                Quantidade = quantidade,
                DescontoValor = MathUtils.Proporcional(quantidadeTotal, quantidade, item.DescontoValor),
                ValorTotalLiquido = MathUtils.Proporcional(quantidadeTotal, quantidade, item.ValorTotalLiquido),
                ValorTotalBruto = MathUtils.Proporcional(quantidadeTotal, quantidade, item.ValorTotalBruto),
                FreteValor = MathUtils.Proporcional(quantidadeTotal, quantidade, item.FreteValor),
                SeguroValor = MathUtils.Proporcional(quantidadeTotal, quantidade, item.SeguroValor),
                OutrasDespesas = MathUtils.Proporcional(quantidadeTotal, quantidade, item.OutrasDespesas),
                ValorUnitarioBruto = item.ValorUnitarioBruto,
                ValorUnitarioLiquido = quantidade > 0 ? MathUtils.Round(MathUtils.Proporcional(quantidadeTotal, quantidade, item.ValorTotalLiquido) / quantidade, 2) : 0,
                // Icms
                CstIcms = item.CstIcms,
                IcmsPercentual = item.IcmsPercentual,
                ReducaoIcmsPercentual = item.ReducaoIcmsPercentual,
                BaseCalculoIcms = MathUtils.Proporcional(quantidadeTotal, quantidade, item.BaseCalculoIcms),
                IcmsValor = MathUtils.Proporcional(quantidadeTotal, quantidade, item.IcmsValor),
                IcmsDesoneradoValor = MathUtils.Proporcional(quantidadeTotal, quantidade, item.IcmsDesoneradoValor),
                IcmsStCreditoPercentual = item.IcmsStCreditoPercentual,
                IcmsStCreditoValor = MathUtils.Proporcional(quantidadeTotal, quantidade, item.IcmsStCreditoValor),
                MvaPercentual = item.MvaPercentual,
                IcmsStPercentual = item.IcmsStPercentual,
                ReducaoIcmsStPercentual = item.ReducaoIcmsStPercentual,
                BaseCalculoIcmsSt = MathUtils.Proporcional(quantidadeTotal, quantidade, item.BaseCalculoIcmsSt),
                IcmsStValor = MathUtils.Proporcional(quantidadeTotal, quantidade, item.IcmsStValor),
                FcpPercentual = item.FcpPercentual,
                FcpValor = MathUtils.Proporcional(quantidadeTotal, quantidade, item.FcpValor),
                FcpStPercentual = item.FcpStPercentual,
                FcpStValor = MathUtils.Proporcional(quantidadeTotal, quantidade, item.FcpStValor),
                // Ipi
                BaseCalculoIpi = MathUtils.Proporcional(quantidadeTotal, quantidade, item.BaseCalculoIpi),
                CstIpi = item.CstIpi,
                IpiPercentual = item.IpiPercentual,
                IpiValor = MathUtils.Proporcional(quantidadeTotal, quantidade, item.IpiValor),
                // Pis
                BaseCalculoPis = MathUtils.Proporcional(quantidadeTotal, quantidade, item.BaseCalculoPis),
                CstPis = item.CstPis,
                PisPercentual = item.PisPercentual,
                PisValor = MathUtils.Proporcional(quantidadeTotal, quantidade, item.PisValor),
                // Cofins
                BaseCalculoCofins = MathUtils.Proporcional(quantidadeTotal, quantidade, item.BaseCalculoCofins),
                CstCofins = item.CstCofins,
                CofinsPercentual = item.CofinsPercentual,
                CofinsValor = MathUtils.Proporcional(quantidadeTotal, quantidade, item.CofinsValor),
            };

            // The rule is matched on the CFOP copied from the note, so this lookup must run before
            // that CFOP is replaced below.
            Domain.Entities.Cadastro.EFD.RegraTributariaVO regra = TributacaoBusiness.GetRegraTributariaCorretaImportacaoNFeFornecedor(empresa, produtoEmbalagem, itemNovo.Cfop, NotaFiscalFornecedor.Pessoa);
            // The (object) cast makes this a reference null check. The outside-state entry CFOP is
            // used only when the issuer UF differs from the company's state code and the rule has
            // one. Every other case, including a matching state, takes the normal entry CFOP.
            if (NotaFiscalFornecedor.EmitenteUF != empresa.Endereco.Municipio.Sigla && (object)regra.CfopEntradaFora != null)
            {
                itemNovo.Cfop = regra.CfopEntradaFora;
            }
            else
            {
                itemNovo.Cfop = regra.CfopEntrada;
            }


            // The tax base starts from the scaled net total plus the scaled freight and other
            // expenses, with discounts passed as zero. All rates come from the rule's entry rates,
            // and the company's fiscal regime is read each time.
            TributacaoArgs tributacaoArgs = new TributacaoArgs()
            {
                PrecoInicial = itemNovo.ValorTotalLiquido,
                ImpostoFreteValor = itemNovo.FreteValor,
                ImpostoOutrasDespesasValor = itemNovo.OutrasDespesas,
                ImpostoDescontosValor = Decimal.Zero,
                ImpostoIcmsPercentual = regra.AliquotaIcmsEntrada,
                ImpostoReducaoIcmsPercentual = regra.AliquotaReducaoIcmsEntrada,
                ImpostoIcmsCreditoStPercentual = regra.AliquotaIcmsStCreditoEntrada,
                ImpostoIcmsStPercentual = regra.AliquotaIcmsStEntrada,
                ImpostoMvaStPercentual = regra.MvaEntrada,
                ImpostoReducaoIcmsStPercentual = regra.AliquotaReducaoIcmsStEntrada,
                ImpostoIpiPercentual = regra.AliquotaIpiEntrada,
                ImpostoPisPercentual = regra.AliquotaPisEntrada,
                ImpostoCofinsPercentual = regra.AliquotaCofinsEntrada,
                RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(em, empresa, false).Id
            };

            TributacaoResult impostos = TributacaoBusiness.CalcularValores(tributacaoArgs);

            itemNovo.RegraTributaria = regra;
            // The rule's ICMS CST wins, and the note's CST stays only when the rule has none.
            itemNovo.CstIcms = regra.CstIcmsEntrada ?? item.CstIcms;
            // When the rule does not keep the note's ICMS, the rate and reduction come from the
            // rule and the base and value from the calculation. Otherwise the scaled note values
            // set above remain.
            if (!regra.IsUsarIcmsNotaEntrada)
            {
                itemNovo.IcmsPercentual = regra.AliquotaIcmsEntrada;
                itemNovo.ReducaoIcmsPercentual = regra.AliquotaReducaoIcmsEntrada;
                itemNovo.BaseCalculoIcms = impostos.ImpostoBaseCalculoIcms;
                itemNovo.IcmsValor = impostos.ImpostoIcmsValor;
            }
            // The same choice applies to the ICMS ST group, including the ST credit and MVA.
            if (!regra.IsUsarIcmsStNotaEntrada)
            {
                itemNovo.IcmsStCreditoPercentual = regra.AliquotaIcmsStCreditoEntrada;
                itemNovo.IcmsStCreditoValor = impostos.ImpostoCreditoIcmsStValor;
                itemNovo.MvaPercentual = regra.MvaEntrada;
                itemNovo.IcmsStPercentual = regra.AliquotaIcmsStEntrada;
                itemNovo.ReducaoIcmsStPercentual = regra.AliquotaReducaoIcmsStEntrada;
                itemNovo.BaseCalculoIcmsSt = impostos.ImpostoBaseCalculoIcmsSt;
                itemNovo.IcmsStValor = impostos.ImpostoIcmsStValor;
            }
            // Other expenses are overwritten with the calculated value here. The ST and IPI
            // additions below must stay after this line or they would be lost.
            itemNovo.OutrasDespesas = impostos.ImpostoOutrasDespesasValor;

            // With this flag the note's scaled ST value is moved into other expenses and every ST
            // field is zeroed. This holds even when the ST fields were calculated from the rule
            // above.
            if (regra.IsUsarStComoOutrasDespesasEntrada)
            {
                itemNovo.IcmsStValor = MathUtils.Proporcional(quantidadeTotal, quantidade, item.IcmsStValor);
                itemNovo.OutrasDespesas += itemNovo.IcmsStValor;
                itemNovo.IcmsStCreditoPercentual = Decimal.Zero;
                itemNovo.IcmsStCreditoValor = Decimal.Zero;
                itemNovo.IcmsStValor = Decimal.Zero;
                itemNovo.MvaPercentual = Decimal.Zero;
                itemNovo.IcmsStPercentual = Decimal.Zero;
                itemNovo.ReducaoIcmsStPercentual = Decimal.Zero;
                itemNovo.BaseCalculoIcmsSt = Decimal.Zero;
                itemNovo.IcmsStValor = Decimal.Zero;
            }

            // PIS, COFINS and IPI always take their CST, rate, base and value from the rule and
            // the calculation. The flags below only change IPI.
            itemNovo.CstPis = regra.CstPisEntrada;
            itemNovo.BaseCalculoPis = impostos.ImpostoBaseCalculoPis;
            itemNovo.PisPercentual = regra.AliquotaPisEntrada;
            itemNovo.PisValor = impostos.ImpostoPisValor;

            itemNovo.CstCofins = regra.CstCofinsEntrada;
            itemNovo.BaseCalculoCofins = impostos.ImpostoBaseCalculoCofins;
            itemNovo.CofinsPercentual = regra.AliquotaCofinsEntrada;
            itemNovo.CofinsValor = impostos.ImpostoCofinsValor;

            itemNovo.CstIpi = regra.CstIpiEntrada;
            itemNovo.BaseCalculoIpi = impostos.ImpostoBaseCalculoIpi;
            itemNovo.IpiPercentual = regra.AliquotaIpiEntrada;
            itemNovo.IpiValor = impostos.ImpostoIpiValor;
            // Importing the note's IPI replaces the calculated base, rate and value with the
            // scaled note figures, but keeps the rule's IPI CST.
            if (regra.IsImportarIpiNotaEntrada)
            {
                itemNovo.BaseCalculoIpi = MathUtils.Proporcional(quantidadeTotal, quantidade, item.BaseCalculoIpi);
                itemNovo.IpiPercentual = item.IpiPercentual;
                itemNovo.IpiValor = MathUtils.Proporcional(quantidadeTotal, quantidade, item.IpiValor);
            }
            // This runs after the import step, so whichever IPI value is in place at that point is
            // added to other expenses. Its rate and value are then zeroed, and the IPI base and
            // CST are left as they are.
            if (regra.IsSomaIpiOutrasDespesasEntrada)
            {
                itemNovo.OutrasDespesas += itemNovo.IpiValor;
                itemNovo.IpiPercentual = Decimal.Zero;
                itemNovo.IpiValor = Decimal.Zero;
            }

            // The ledger account is chosen by the final CFOP, so it must come after the CFOP
            // override.
            itemNovo.ContaContabil = TributacaoBusiness.GetContaContabil(em, empresa, itemNovo.Cfop);

            itemNovo.Persisted = true;
            em.Save(itemNovo);

            // Totals are recalculated after the save so that they include the new item, and they
            // use the invoice loaded at the start of this method.
            this.CalcularTotais(em, this.NotaFiscalFornecedor);

            this.gridProdutos.Reload();
            this.gridProdutosNaoCadastrados.Reload();

            // The pending line is removed only after the new item has been saved and the totals
            // recalculated.
            em.Delete(item);

            // Existing references are looked up by company, supplier and the supplier's product
            // code, using the SubstituirReferenciasVincular setting. A new reference to this
            // packaging's product is created only when the lookup returns none, so an existing
            // reference is not added again.
            ProdutoReferenciaVO[] referencias = ProdutoBusiness.GetProdutoReferencia(em, this.NotaFiscalFornecedor.Empresa, this.NotaFiscalFornecedor.Pessoa, itemNovo.CodigoProduto, this.SubstituirReferenciasVincular);
            if (referencias.Length == 0)
            {
                ProdutoBusiness.CadastrarProdutoReferencia(em, produtoEmbalagem.Produto, this.NotaFiscalFornecedor.Pessoa, produtoEmbalagem, itemNovo.CodigoProduto, this.SubstituirReferenciasVincular);
            }

            // Clearing this hidden field drops the selection of the pending line that has just
            // been linked and deleted.
            hiddenProdutoNaoCadastradoPrimaryKey.StatelessValue = null;
            return itemNovo;
        }
    }
}
