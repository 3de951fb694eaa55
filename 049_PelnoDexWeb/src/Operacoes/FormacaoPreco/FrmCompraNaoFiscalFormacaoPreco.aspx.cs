/*
 * Backs a price-formation page whose source is a non-fiscal purchase, and plugs its data access
 * into the master page rather than running the workflow itself. OnInit assigns this page's methods
 * to the master's delegate slots and adds handlers to the master's two grids, so the master
 * decides when each method runs. The origin operation key is shared through the master's hidden
 * field: grid filters and GetOperacaoOrigem decrypt it themselves, while the other methods get a
 * key string from their caller. Purchase items are loaded, turned into a FormacaoPrecoBaseVO with
 * per-unit entry values and sale tax rates, and shown beside saved price formations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Ext.Net;

using Veltatec.Base;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;

using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Rendering;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.GenericPages.PagesUtil.Pages;

namespace PelnoDex.Web.Operacoes.FormacaoPreco
{
    public partial class FrmCompraNaoFiscalFormacaoPreco : WPFormacaoPreco
    {
        #region Overrides

        /// <summary>
        /// Hands the base page the layout holder declared on this page, so shared base code can
        /// place its layout items inside it.
        /// </summary>
        protected override UcLayoutItemHolder UcLayoutItemHolder
        {
            get { return this.ucLayoutItemHolder; }
        }

        #endregion
        
        /// <summary>
        /// Set only by LoadOperacaoNested and null until it runs; it holds just the operation,
        /// order number and supplier id named in that query.
        /// </summary>
        public CompraNaoFiscalVO CompraNaoFiscal { get; set; }

        #region Events

        /// <summary>
        /// Base pre-init runs first, then the grid view is switched to its locking form for this
        /// request's context, before any control is initialized.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(this.Context);
        }

        /// <summary>
        /// Runs base init first so the master and its grids exist before anything is attached to
        /// them.
        /// </summary>
        protected override void OnInit(EventArgs e){            
            base.OnInit(e);

            // Grid hooks use +=, so they add to any handlers already on the master's grids:
            // PrepareGrid builds columns and PrepareGridFilters adds the operation pre-filters.
            this.Master.GridProdutos.PrepareGrid += gridProdutos_FrmLoad;
            this.Master.GridProdutos.PrepareGridFilters += gridProdutos_PrepareGridFilters;
            this.Master.GridFormacoesPreco.PrepareGrid += gridFormacoesPreco_FrmLoad;
            this.Master.GridFormacoesPreco.PrepareGridFilters += gridFormacoesPreco_PrepareGridFilters;
          
            // These are plain assignments, so each replaces whatever delegate the master held; the
            // master calls back into this page through them.
            this.Master.LoadOperacaoNested = this.LoadOperacaoNested;
            this.Master.GetOperacaoOrigem = this.GetOperacaoOrigem;
            this.Master.GetItemOrigemList = this.GetItemOrigemList;
            this.Master.GetFormacaoPrecoBaseNested = this.GetFormacaoPrecoBaseNested;
            this.Master.GetItemOrigem = this.GetItemOrigem;
            this.Master.GetFormacaoPrecoItemList = this.GetFormacaoPrecoItemList;
            this.Master.GetFormacaoPrecoItemOrigemSemFormacaoPrecoList = this.GetFormacaoPrecoItemOrigemSemFormacaoPrecoList;
            this.Master.GetNextFormacaoPrecoItemOrigemSemFormacaoPreco = this.GetNextFormacaoPrecoItemOrigemSemFormacaoPreco;
            this.Master.ProcessarCarregamentoPrecoCompletoDadosExtras = this.ProcessarCarregamentoPrecoCompletoDadosExtras;

            //CONFIGURA CAMPOS NO FORM
            var fornecedor = new FornecedorVO();
            // The local fornecedor is never filled; it only gives the lambdas a typed path for the
            // bound column and the pre-filter.
            this.txtFornecedor.SetDataColumn(() => fornecedor);
            this.txtFornecedor.DefaultTextControl = this.txtFornecedorDescricao;
            this.txtFornecedor.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            // Limits the supplier search to records whose Inativo flag is false.
            this.txtFornecedor.AddPreFilter(() => fornecedor.Inativo, false);
            
            // Clicking the trigger and pressing a special key both use the shared lookup handlers
            // from UserControlsExtension.
            this.txtFornecedor.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtFornecedor.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
        }

        #endregion Events

        #region Functions

        /// <summary>
        /// Builds a key-only operation from the hidden field: its value is formatted to a string,
        /// decrypted, and set as the primary key; no other field is loaded.
        /// </summary>
        public OperacaoVO GetOperacaoOrigem()
        {
            var operacao = new OperacaoVO();

            operacao.SetPrimaryKey(EncryptUtils.Decrypt(FormaterUtils.FormatString(this.Master.HiddenOperacaoPrimaryKey.StatelessValue)));

            return operacao;
        }

        /// <summary>
        /// Uses operacaoPrimaryKey as given, with no decryption here, unlike the grid filters that
        /// decrypt the hidden field themselves.
        /// </summary>
        public void LoadOperacaoNested(string operacaoPrimaryKey)
        {
            CompraNaoFiscalVO entityOperacao = new CompraNaoFiscalVO();
            entityOperacao.Operacao = new OperacaoVO();
            entityOperacao.Operacao.SetPrimaryKey(operacaoPrimaryKey);

            // The filters take Empresa.Id and Id from the key set above, so the query is narrowed
            // to that company and operation; only the operation, order number and supplier id are
            // selected.
            this.CompraNaoFiscal = EntityUtils.GetEntityByCriteria<CompraNaoFiscalVO>(entityOperacao, ExpressionList.New(
                                                                                   () => entityOperacao.Operacao,
                                                                                   () => entityOperacao.NumeroPedido,
                                                                                   () => entityOperacao.Fornecedor.Id),
                                                                                 DetachedCriteria.New(
                                                                                    () => entityOperacao.Operacao.Empresa.Id == entityOperacao.Operacao.Empresa.Id,
                                                                                    () => entityOperacao.Operacao.Id == entityOperacao.Operacao.Id));

            // Only the supplier id came back from the query, so FillEntity loads the supplier
            // record before SearchEntity shows it in the lookup field.
            this.txtCodigo.SetTextValue(CompraNaoFiscal.Id);
            this.txtNumeroPedido.SetTextValue(CompraNaoFiscal.NumeroPedido);
            this.txtFornecedor.SearchEntity(EntityUtils.FillEntity(CompraNaoFiscal.Fornecedor));
        }

        /// <summary>
        /// Loads one purchase item by its key with the packaging, unit, product and both full
        /// tax-rule objects that GetFormacaoPrecoBaseNested reads later.
        /// </summary>
        public IFormacaoPrecoItemOrigem GetItemOrigem(string itemPrimaryKey)
        {
            var notaFiscalItem = new CompraNaoFiscalItemVO();

            // The new instance serves only as the template for the expression paths; FillEntity's
            // result replaces it.
            notaFiscalItem = EntityUtils.FillEntity<CompraNaoFiscalItemVO>(notaFiscalItem, itemPrimaryKey, ExpressionList.New
                                                      (() => notaFiscalItem,
                                                       () => notaFiscalItem.ProdutoEmbalagem.Id,
                                                       () => notaFiscalItem.ProdutoEmbalagem.Descricao,
                                                       () => notaFiscalItem.ProdutoEmbalagem.Ean,
                                                       () => notaFiscalItem.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                                                       () => notaFiscalItem.ProdutoEmbalagem.Produto.Id,
                                                       () => notaFiscalItem.ProdutoEmbalagem.Produto.Descricao,
                                                       () => notaFiscalItem.ProdutoEmbalagem.QtdeEmbalagem,
                                                       () => notaFiscalItem.ProdutoEmbalagem.RegraTributaria,
                                                       () => notaFiscalItem.ProdutoEmbalagem.RegraTributariaModuloCalreLia));            

            return notaFiscalItem;
        }

        /// <summary>
        /// Reads the view of this operation's items that have no price formation yet, ordered by Id
        /// ascending. Each tax rule is named by its Id only, whereas GetItemOrigem names the whole
        /// rule objects, and IsPromocaoAtiva is selected here for the promotion flag.
        /// </summary>
        public IList<IFormacaoPrecoItemOrigem> GetFormacaoPrecoItemOrigemSemFormacaoPrecoList(string operacaoOrigemPrimaryKey)
        {
            CompraNaoFiscalVO entityOperacao = new CompraNaoFiscalVO();
            entityOperacao.Operacao = new OperacaoVO();
            entityOperacao.Operacao.SetPrimaryKey(operacaoOrigemPrimaryKey);

            var operacaoFormacaoPrecoItemSemFormacaoPrecoVW = new CompraNaoFiscalItemSemFormacaoPrecoVW();

            return EntityUtils.GetAll<IFormacaoPrecoItemOrigem>(operacaoFormacaoPrecoItemSemFormacaoPrecoVW, OrderBy.NewArray(() => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.Id), ExpressionList.New
                                                        (() => operacaoFormacaoPrecoItemSemFormacaoPrecoVW,
                                                            () => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.ProdutoEmbalagem.Id,
                                                            () => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.ProdutoEmbalagem.Descricao,
                                                            () => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.ProdutoEmbalagem.Ean,
                                                            () => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                                                            () => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.ProdutoEmbalagem.Produto.Id,
                                                            () => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.ProdutoEmbalagem.Produto.Descricao,
                                                            () => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.Id,
                                                            () => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.ProdutoEmbalagem.RegraTributariaModuloCalreLia.Id,
                                                            () => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.ProdutoEmbalagem.QtdeEmbalagem,
                                                            () => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.IsPromocaoAtiva),
                                                        DetachedCriteria.New(() => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.CompraNaoFiscal.Operacao.Id == entityOperacao.Operacao.Id,
                                                                             () => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.CompraNaoFiscal.Operacao.Empresa.Id == entityOperacao.Operacao.Empresa.Id));
        }

        /// <summary>
        /// Runs the same view query as the list method but with a trailing 1 passed after the
        /// OrderBy; FirstOrDefault then yields the first pending item by Id, or null when the query
        /// returns no row. IsPromocaoAtiva is not selected here.
        /// </summary>
        public IFormacaoPrecoItemOrigem GetNextFormacaoPrecoItemOrigemSemFormacaoPreco(string operacaoOrigemPrimaryKey)
        {
            CompraNaoFiscalVO entityOperacao = new CompraNaoFiscalVO();
            entityOperacao.Operacao = new OperacaoVO();
            entityOperacao.Operacao.SetPrimaryKey(operacaoOrigemPrimaryKey);

            var operacaoFormacaoPrecoItemSemFormacaoPrecoVW = new CompraNaoFiscalItemSemFormacaoPrecoVW();
            operacaoFormacaoPrecoItemSemFormacaoPrecoVW = EntityUtils.GetAll<CompraNaoFiscalItemSemFormacaoPrecoVW>(operacaoFormacaoPrecoItemSemFormacaoPrecoVW, ExpressionList.New
                                                        (() => operacaoFormacaoPrecoItemSemFormacaoPrecoVW,
                                                        () => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.ProdutoEmbalagem.Id,
                                                        () => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.ProdutoEmbalagem.Descricao,
                                                        () => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.ProdutoEmbalagem.Ean,
                                                        () => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                                                        () => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.ProdutoEmbalagem.Produto.Id,
                                                        () => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.ProdutoEmbalagem.Produto.Descricao,
                                                        () => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.ProdutoEmbalagem.RegraTributaria.Id,
                                                        () => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.ProdutoEmbalagem.RegraTributariaModuloCalreLia.Id,
                                                        () => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.ProdutoEmbalagem.QtdeEmbalagem),
                                                        DetachedCriteria.New(() => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.CompraNaoFiscal.Operacao.Id == entityOperacao.Operacao.Id,
                                                                             () => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.CompraNaoFiscal.Operacao.Empresa.Id == entityOperacao.Operacao.Empresa.Id),
                                                        OrderBy.NewArray(() => operacaoFormacaoPrecoItemSemFormacaoPrecoVW.Id),
                                                        1)
                                                        .FirstOrDefault();
            // The view type is returned directly as the interface, so it must implement
            // IFormacaoPrecoItemOrigem.
            return operacaoFormacaoPrecoItemSemFormacaoPrecoVW;
        }

        /// <summary>
        /// Returns every item of the purchase, with or without a price formation, and with no
        /// ordering; it selects only packaging id, both tax rules, pack quantity and product id, so
        /// descriptions, EAN and unit are not loaded.
        /// </summary>
        public IList<IFormacaoPrecoItemOrigem> GetItemOrigemList(string operacaoOrigemPrimaryKey)
        {
            CompraNaoFiscalVO entityOperacao = new CompraNaoFiscalVO();
            entityOperacao.Operacao = new OperacaoVO();
            entityOperacao.Operacao.SetPrimaryKey(operacaoOrigemPrimaryKey);

            var compraNaoFiscalItem = new CompraNaoFiscalItemVO();

            return EntityUtils.GetAll<IFormacaoPrecoItemOrigem>(compraNaoFiscalItem, ExpressionList.New
                                                       (() => compraNaoFiscalItem,
                                                        () => compraNaoFiscalItem.ProdutoEmbalagem.Id,                                                       
                                                        () => compraNaoFiscalItem.ProdutoEmbalagem.RegraTributaria,
                                                        () => compraNaoFiscalItem.ProdutoEmbalagem.RegraTributariaModuloCalreLia,
                                                        () => compraNaoFiscalItem.ProdutoEmbalagem.QtdeEmbalagem,
                                                        () => compraNaoFiscalItem.ProdutoEmbalagem.Produto.Id),
                                                       DetachedCriteria.New(() => compraNaoFiscalItem.CompraNaoFiscal.Operacao.Id == entityOperacao.Operacao.Id,
                                                                            () => compraNaoFiscalItem.CompraNaoFiscal.Operacao.Empresa.Id == entityOperacao.Operacao.Empresa.Id));            
        }        

        /// <summary>
        /// The direct cast throws InvalidCastException when itemOrigem is not a
        /// CompraNaoFiscalItemVO or a subtype of it, so only items of that type can come through
        /// here.
        /// </summary>
        public FormacaoPrecoBaseVO GetFormacaoPrecoBaseNested(IFormacaoPrecoItemOrigem itemOrigem)
        {
            var compraNaoFiscalItem = (CompraNaoFiscalItemVO)itemOrigem;

            // The CalreLia module rule wins when present, and the product's own tax rule is the
            // fallback. The null-conditional guards only a missing ProdutoEmbalagem. The exception
            // message below still reads ProdutoEmbalagem.Ean, so a null ProdutoEmbalagem ends in a
            // NullReferenceException there, not in this message.
            var regraTributaria = (compraNaoFiscalItem.ProdutoEmbalagem?.RegraTributariaModuloCalreLia ?? compraNaoFiscalItem.ProdutoEmbalagem?.RegraTributaria);

            if (regraTributaria == null)
            {
                throw new Exception($"Embalagem {compraNaoFiscalItem.ProdutoEmbalagem.Ean} sem regra tributária.");
            }

            // Entry percentages are copied as stored on the purchase item; sale rates come from
            // the chosen tax rule further down.
            FormacaoPrecoBaseVO formacaoPrecoBase = new FormacaoPrecoBaseVO();

            formacaoPrecoBase.ProdutoEmbalagem = compraNaoFiscalItem.ProdutoEmbalagem;
            formacaoPrecoBase.PrecoCompra = compraNaoFiscalItem.ValorUnitarioBruto;
            formacaoPrecoBase.AliquotaReducaoIcmsEntradaPercentual = compraNaoFiscalItem.ReducaoIcmsPercentual;
            formacaoPrecoBase.AliquotaIcmsEntradaPercentual = compraNaoFiscalItem.IcmsPercentual;
            formacaoPrecoBase.AliquotaIcmsStCreditoEntradaPercentual = compraNaoFiscalItem.IcmsStCreditoPercentual;
            formacaoPrecoBase.AliquotaReducaoIcmsStEntradaPercentual = compraNaoFiscalItem.ReducaoIcmsStPercentual;
            formacaoPrecoBase.AliquotaIcmsStEntradaPercentual = compraNaoFiscalItem.IcmsStPercentual;
            formacaoPrecoBase.MvaEntradaPercentual = compraNaoFiscalItem.MvaPercentual;
            formacaoPrecoBase.AliquotaIpiEntradaPercentual = compraNaoFiscalItem.IpiPercentual;
            formacaoPrecoBase.AliquotaPisEntradaPercentual = compraNaoFiscalItem.PisPercentual;
            formacaoPrecoBase.AliquotaCofinsEntradaPercentual = compraNaoFiscalItem.CofinsPercentual;

            // Income tax, CSLL and CPP on the sale side start at zero for this source.
            formacaoPrecoBase.ImpostoRendaSaidaPercentual = decimal.Zero;
            formacaoPrecoBase.AliquotaCsllSaidaPercentual = decimal.Zero;
            formacaoPrecoBase.AliquotaCppSaidaPercentual = decimal.Zero;

            // Each sale-side rate is taken from the rule picked above, so a CalreLia module rule
            // overrides the packaging's own rule field by field for all seven values.
            formacaoPrecoBase.AliquotaIcmsSaidaPercentual = regraTributaria.AliquotaIcmsSaida;
            formacaoPrecoBase.AliquotaReducaoIcmsSaidaPercentual = regraTributaria.AliquotaReducaoIcmsSaida;
            formacaoPrecoBase.AliquotaIcmsStSaidaPercentual = regraTributaria.AliquotaIcmsStSaida;
            formacaoPrecoBase.MvaSaidaPercentual = regraTributaria.MvaSaida;
            formacaoPrecoBase.AliquotaIpiSaidaPercentual = regraTributaria.AliquotaIpiSaida;
            formacaoPrecoBase.AliquotaPisSaidaPercentual = regraTributaria.AliquotaPisSaida;
            formacaoPrecoBase.AliquotaCofinsSaidaPercentual = regraTributaria.AliquotaCofinsSaida;

            // Operating cost, commission and both profit margins also start at zero; nothing in
            // this method fills them.
            formacaoPrecoBase.CustoFuncionalPercentual = decimal.Zero;
            formacaoPrecoBase.ComissaoSaidaPercentual = decimal.Zero;            
            formacaoPrecoBase.LucroPercentual = decimal.Zero;
            formacaoPrecoBase.LucroAtacadoPercentual = decimal.Zero;

            // Item totals are spread per unit and rounded to two decimals, then expressed against
            // the gross unit price. Example: FreteValor 10.00 with Quantidade 3 gives 3.333...,
            // stored as 3.33, and that rounded 3.33 is what GetPercentualValue receives with
            // ValorUnitarioBruto.
            formacaoPrecoBase.FreteValorEntradaValor = MathUtils.RoundD(compraNaoFiscalItem.FreteValor / compraNaoFiscalItem.Quantidade, 2);
            formacaoPrecoBase.FreteValorEntradaPercentual = FinancialsUtils.GetPercentualValue(compraNaoFiscalItem.ValorUnitarioBruto, formacaoPrecoBase.FreteValorEntradaValor);

            // Other expenses and the discount follow the same per-unit, round, then percentage
            // pattern as freight.
            formacaoPrecoBase.OutrasDespesasEntradaValor = MathUtils.RoundD(compraNaoFiscalItem.OutrasDespesas / compraNaoFiscalItem.Quantidade, 2);
            formacaoPrecoBase.OutrasDespesasEntradaPercentual = FinancialsUtils.GetPercentualValue(compraNaoFiscalItem.ValorUnitarioBruto, formacaoPrecoBase.OutrasDespesasEntradaValor);

            formacaoPrecoBase.DescontoValorEntradaValor = MathUtils.RoundD(compraNaoFiscalItem.DescontoValorTotal / compraNaoFiscalItem.Quantidade, 2);
            formacaoPrecoBase.DescontoValorEntradaPercentual = FinancialsUtils.GetPercentualValue(compraNaoFiscalItem.ValorUnitarioBruto, formacaoPrecoBase.DescontoValorEntradaValor);

            // The ICMS entry percentage was already copied from IcmsPercentual, so only its
            // per-unit value is derived here; the waived ICMS gets both value and percentage.
            formacaoPrecoBase.AliquotaIcmsEntradaValor = MathUtils.RoundD(compraNaoFiscalItem.IcmsValor / compraNaoFiscalItem.Quantidade, 2);
            formacaoPrecoBase.IcmsDesoneradoEntradaValor = MathUtils.RoundD(compraNaoFiscalItem.IcmsDesoneradoValor / compraNaoFiscalItem.Quantidade, 2);
            formacaoPrecoBase.IcmsDesoneradoEntradaPercentual = FinancialsUtils.GetPercentualValue(compraNaoFiscalItem.ValorUnitarioBruto, formacaoPrecoBase.IcmsDesoneradoEntradaValor);

            // The ST credit, ST, pauta, IPI, PIS and COFINS get per-unit values only, each total
            // divided by Quantidade and rounded to two decimals; their percentages, where set,
            // came straight from the item above.
            formacaoPrecoBase.AliquotaIcmsStCreditoEntradaValor = MathUtils.RoundD(compraNaoFiscalItem.IcmsStCreditoValor / compraNaoFiscalItem.Quantidade, 2);
            formacaoPrecoBase.AliquotaIcmsStEntradaValor = MathUtils.RoundD(compraNaoFiscalItem.IcmsStValor / compraNaoFiscalItem.Quantidade, 2);
            formacaoPrecoBase.PautaEntradaValor = MathUtils.RoundD(compraNaoFiscalItem.PautaValor / compraNaoFiscalItem.Quantidade, 2);
            formacaoPrecoBase.AliquotaIpiEntradaValor = MathUtils.RoundD(compraNaoFiscalItem.IpiValor / compraNaoFiscalItem.Quantidade, 2);
            formacaoPrecoBase.AliquotaPisEntradaValor = MathUtils.RoundD(compraNaoFiscalItem.PisValor / compraNaoFiscalItem.Quantidade, 2);
            formacaoPrecoBase.AliquotaCofinsEntradaValor = MathUtils.RoundD(compraNaoFiscalItem.CofinsValor / compraNaoFiscalItem.Quantidade, 2); 

            return formacaoPrecoBase;
        }

        /// <summary>
        /// Loads the price-formation items already saved for this origin operation, filtered by the
        /// origin's company and id, with the packaging description added to the selected fields,
        /// and typed as FormacaoPrecoBaseVO.
        /// </summary>
        public IList<FormacaoPrecoBaseVO> GetFormacaoPrecoItemList(string operacaoOrigemPrimaryKey)
        {
            CompraNaoFiscalVO entityOperacao = new CompraNaoFiscalVO();
            entityOperacao.Operacao = new OperacaoVO();
            entityOperacao.Operacao.SetPrimaryKey(operacaoOrigemPrimaryKey);

            var operacaoFormacaoPrecoItem = new OperacaoFormacaoPrecoItemVO();

            return EntityUtils.GetAll<FormacaoPrecoBaseVO>(operacaoFormacaoPrecoItem, ExpressionList.New
                                                         (() => operacaoFormacaoPrecoItem,
                                                          () => operacaoFormacaoPrecoItem.ProdutoEmbalagem.Descricao),
                                                         DetachedCriteria.New(() => operacaoFormacaoPrecoItem.OperacaoFormacaoPreco.OperacaoOrigem.Empresa.Id == entityOperacao.Operacao.Empresa.Id,
                                                                              () => operacaoFormacaoPrecoItem.OperacaoFormacaoPreco.OperacaoOrigem.Id == entityOperacao.Operacao.Id));
        }

        /// <summary>
        /// A null itemOrigem casts to null and leaves the master's fields untouched; a non-null
        /// item of another type throws InvalidCastException before the check.
        /// </summary>
        public void ProcessarCarregamentoPrecoCompletoDadosExtras(IFormacaoPrecoItemOrigem itemOrigem)
        {
            var compraNaoFiscalItemVO = (CompraNaoFiscalItemVO)itemOrigem;

            if (compraNaoFiscalItemVO != null)
            {
                // Copies the purchased quantity and the item's expiry date into the master's
                // product fields.
                this.Master.txtProdutoQtdNota.SetTextValue(compraNaoFiscalItemVO.Quantidade);
                this.Master.txtProdutoDataVencimentoNovo.SetTextValue(compraNaoFiscalItemVO.DataVencimento);
            }
        }

        #endregion Functions

        #region Grids

        /// <summary>
        /// Adds pre-filters only when the hidden field holds a key; with an empty field this method
        /// adds no filter.
        /// </summary>
        void gridProdutos_PrepareGridFilters()
        {
            var entityConsulta = new CompraNaoFiscalItemSemFormacaoPrecoVW();

            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.Master.HiddenOperacaoPrimaryKey.StatelessValue)))
            {                
                var entityOperacao = new CompraNaoFiscalVO();
                entityOperacao.Operacao = new OperacaoVO();
                // The hidden value is encrypted, so it is decrypted before being set as the key,
                // the same way GetOperacaoOrigem does.
                entityOperacao.Operacao.SetPrimaryKey(EncryptUtils.Decrypt(FormaterUtils.FormatString(this.Master.HiddenOperacaoPrimaryKey.StatelessValue)));

                // Both pre-filters pass true as the third argument and restrict the pending-items
                // view to the operation's company and id.
                this.Master.GridProdutos.AddPreFilter(() => entityConsulta.CompraNaoFiscal.Operacao.Empresa.Id, entityOperacao.Operacao.Empresa.Id, true);
                this.Master.GridProdutos.AddPreFilter(() => entityConsulta.CompraNaoFiscal.Operacao.Id, entityOperacao.Operacao.Id, true);
            }            
        }

        /// <summary>
        /// Configures the products grid over the pending-items view: the store does not load on its
        /// own, pagination and footer are off, rows are ordered by Id, and columns appear in the
        /// order they are added.
        /// </summary>
        void gridProdutos_FrmLoad(ConsultaEventArgs args)
        {
            var entityInstance = new CompraNaoFiscalItemSemFormacaoPrecoVW();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = (IEntity)entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
            args.GridPanel.FooterToolBar.Visible = false;
            
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Item", Width = 45, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CodigoProduto, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Ref.", Width = 60, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Ean, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Ean", Width = 120, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Embal.", Width = 80, Renderer = new IntegerRenderer() });            
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Descricao, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Descrição", Width = 200, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.ProdutoUnidade.Sigla, new ColumnMetaData { Sortable = true, Fixed = true, Header = "UN", Width = 50, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Qtd", Width = 60, Renderer = new DoubleRenderer("0.####"), Alignment = Alignment.Right });
            // This value column leaves Sortable unset, unlike its neighbours, and the Total column
            // below sets no renderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioLiquido, new ColumnMetaData { Fixed = true, Header = "Vlr", Width = 60, Renderer = new DoubleRenderer(), Alignment = Alignment.Right});
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalLiquido, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Total", Width = 80, Alignment = Alignment.Right });
            // The predicate casts each cell value to bool; true shows the sales icon, false shows
            // an empty cell.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsPromocaoAtiva, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Promoção?", Width = 80, Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-Sales", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => (bool)x) });
        }

        /// <summary>
        /// Same pattern as the products filter, applied to saved price-formation items through
        /// their origin operation's company and id.
        /// </summary>
        void gridFormacoesPreco_PrepareGridFilters()
        {
            var entityInstance = new OperacaoFormacaoPrecoItemVO();

            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.Master.HiddenOperacaoPrimaryKey.StatelessValue)))
            {
                var entityOperacao = new CompraNaoFiscalVO();
                entityOperacao.Operacao = new OperacaoVO();
                entityOperacao.Operacao.SetPrimaryKey(EncryptUtils.Decrypt(FormaterUtils.FormatString(this.Master.HiddenOperacaoPrimaryKey.StatelessValue)));

                this.Master.GridFormacoesPreco.AddPreFilter(() => entityInstance.OperacaoFormacaoPreco.OperacaoOrigem.Empresa.Id, entityOperacao.Operacao.Empresa.Id, true);
                this.Master.GridFormacoesPreco.AddPreFilter(() => entityInstance.OperacaoFormacaoPreco.OperacaoOrigem.Id, entityOperacao.Operacao.Id, true);
            }
        }

        /// <summary>
        /// Configures the saved price-formation grid like the products grid, except that no sort
        /// order is set here.
        /// </summary>
        void gridFormacoesPreco_FrmLoad(ConsultaEventArgs args)
        {
            var entityInstance = new OperacaoFormacaoPrecoItemVO();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = (IEntity)entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;            
            args.GridPanel.FooterToolBar.Visible = false;            
            
            // Binds the whole entity rather than one field, so the master's StatusPrecoRenderer
            // receives each OperacaoFormacaoPrecoItemVO to draw the status column.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance, new ColumnMetaData { Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = new DelegateRenderer<OperacaoFormacaoPrecoItemVO>(Master.StatusPrecoRenderer)});
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Embalagem", Width = 80, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Ean, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Ean", Width = 120, Renderer = new IntegerRenderer() });            
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Descricao, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Descrição", Width = 200, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.ProdutoUnidade.Sigla, new ColumnMetaData { Sortable = true, Fixed = true, Header = "UN", Width = 50, Renderer = new IntegerRenderer() });
            // Previous sale, purchase, cost and new sale prices sit side by side, each
            // right-aligned with the same double renderer, followed by the last-change date.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoVendaAnterior, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Anterior", Width = 80, Renderer = new DoubleRenderer(), Alignment = Alignment.Right });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoCompra, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Compra", Width = 80, Renderer = new DoubleRenderer(), Alignment = Alignment.Right });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoCusto, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Custo", Width = 80, Renderer = new DoubleRenderer(), Alignment = Alignment.Right });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoVenda, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Venda", Width = 80, Renderer = new DoubleRenderer(), Alignment = Alignment.Right });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataUltimaAlteracao, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Data", Width = 80, Renderer = new DateRenderer() });
        }

        #endregion

    }
}
