/*
 * Runs the web page for creating, editing, viewing and confirming a non-fiscal purchase that
 * enters stock. The header (supplier, entry type, issue date) is validated and started first. Item
 * lines are then added, edited or deleted in a popup window. Each such change is committed,
 * followed by a stock recalculation for the affected packaging and a refresh of the purchase
 * totals. A final discount can be spread over all lines, and saving any line first cancels it. The
 * encrypted purchase key in HiddenCompraNaoFiscal carries the purchase between requests. Final
 * confirmation goes through a supervision release control, which checks whether the entry type
 * needs approval; on acceptance the purchase is confirmed, costed and printed.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Operacoes.Compra;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor.Views;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Relatorios.Operacoes.Compra;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using PelnoDex.Domain.Enums.Compra;

namespace PelnoDex.Web.Operacoes.Compra
{
    public partial class FrmCompraNaoFiscalOperacao : WPGenerica
    {
        /// <summary>
        /// Marker values for MensagemDesconto. btnAplicarDescontoCompraNaoFiscal_Click compares
        /// against them to pick its closing message. Any other value, such as the empty string set
        /// by btnConfirmarProduto_Click, shows no message.
        /// </summary>
        private const string ANULADO = "anulado";
        private const string APLICADO = "aplicado";

        /// <summary>
        /// Starts as APLICADO on each page instance, so a direct click on the discount button
        /// reports success. btnConfirmarProduto_Click overwrites it before reusing the discount
        /// routine.
        /// </summary>
        string MensagemDesconto = APLICADO;

        /// <summary>
        /// Current purchase header. It is not kept between requests: handlers rebuild it from the
        /// encrypted key in HiddenCompraNaoFiscal, often with only a few columns loaded. Code that
        /// reads it must know which columns the last load fetched.
        /// </summary>
        protected CompraNaoFiscalVO CompraNaoFiscal { get; set; }

        /// <summary>
        /// Sum of line quantities from CompraNaoFiscalBusiness, set by CalcularTotais and used only
        /// for the summary label.
        /// </summary>
        private decimal QtdItens { get; set; }

        /// <summary>
        /// Number of product lines from CompraNaoFiscalBusiness, set by CalcularTotais and used
        /// only for the summary label.
        /// </summary>
        private decimal QtdProdutos { get; set; }

        /// <summary>
        /// Parsed from the OperacaoTipo query parameter. Editar reopens a stored purchase and
        /// Detalhar makes the page read-only.
        /// </summary>
        protected OperacaoTipoEnum OperacaoTipo { get; set; }

        /// <summary>
        /// Supervision release control through which the final confirmation passes, via
        /// VerificarLiberacoes and LiberarEntradaEstoque.
        /// </summary>
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }

        #region Overrides

        /// <summary>
        /// Builds the release control during OnInit so it is in the control tree early in every
        /// request, in time for view state and postback event handling.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            this.OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            this.OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            // Three callbacks are wired. PreencherDadosLiberacao fills the release record's
            // observation, VerificarLiberacoes decides whether supervision is needed, and
            // LiberacaoAceita leads to LiberarEntradaEstoque, which finishes the entry.
            this.OperacaoLiberacaoControl.PreencherDadosLiberacao += this.PreencherDadosLiberacao;
            this.OperacaoLiberacaoControl.LiberacaoAceita += this.LiberarEntradaEstoque;
            this.OperacaoLiberacaoControl.VerificarLiberacoes += this.VerificarLiberacoes;

            // Added to pnlPrincipal so it renders inside the page's main panel.
            this.pnlPrincipal.Controls.Add(this.OperacaoLiberacaoControl);
        }

        /// <summary>
        /// Sets the fixed observation text that the release control stores with each
        /// supervised-entry request.
        /// </summary>
        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            operacaoLiberacao.Observacao = "Entrada Diversa de Estoque Supervisionada";
        }

        /// <summary>
        /// Runs on every request and wires lookups, grid and button events each time. Only on the
        /// first request does it load an existing purchase, or lock the page until a new one is
        /// started.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // An existing purchase arrives as an already encrypted key in the query string. It is
            // stored as-is because every handler decrypts HiddenCompraNaoFiscal before use.
            if (Request.QueryString["PrimaryKey"] != null)
            {
                this.HiddenCompraNaoFiscal.StatelessValue = Request.QueryString["PrimaryKey"];
            }
          
            // The control keeps its release keys and grid pre-filters in hidden fields of this
            // page, so they are handed over again on each request.
            this.OperacaoLiberacaoControl.HiddenLiberacaoKey = this.hiddenLiberacaoKeys;
            this.OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = this.hiddenLiberacaoPreFilters;

            // The query value is read as an integer and mapped to the enum member with that value.
            this.OperacaoTipo = this.Request.QueryString["OperacaoTipo"].ToInteger().GetEnumByValue<OperacaoTipoEnum>();

            EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(this.Page);

            CompraNaoFiscalVO compraNaoFiscal = new CompraNaoFiscalVO();

            #region Fornecedor

            FornecedorVW fornecedorVW = new FornecedorVW();

            // Binds the supplier lookup to the view entity. The prefilter below limits searches to
            // suppliers not marked inactive.
            this.txtFornecedor.SetDataColumn(() => fornecedorVW);
            this.txtFornecedor.DefaultTextControl = this.txtFornecedorDescricao;
            this.txtFornecedor.ConsultaUrl = "~/Consultas/Fornecedor/FrmCad_FornecedorConsulta.aspx";
            this.txtFornecedor.AddPreFilter(() => fornecedorVW.Inativo == false);

            this.txtFornecedor.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtFornecedor.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            #endregion

            #region Tipo Entrada

            // Entry type lookup bound to the purchase's TipoEntrada. Its IsUtilizarPrecoVenda and
            // IsSupervisionado flags later drive item pricing and supervision.
            this.txtTipoEntrada.SetDataColumn(() => compraNaoFiscal.TipoEntrada);
            this.txtTipoEntrada.DefaultTextControl = this.txtTipoEntradaDescricao;
            this.txtTipoEntrada.ConsultaUrl = "~/Cadastros/Estoque/FrmCad_TipoEntradaDiversaEstoque.aspx";

            this.txtTipoEntrada.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtTipoEntrada.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            #endregion

            this.txtObservacoes.SetDataColumn(() => compraNaoFiscal.Observacoes);

            #region Produto Embalagem

            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();

            this.txtProdutoEmbalagem.SetDataColumn(() => produtoEmbalagem);
            this.txtProdutoEmbalagem.DefaultTextControl = this.txtProdutoEmbalagemDescricao;
            this.txtProdutoEmbalagem.Template = RepositoryUtils.Template.ProdutoEmbalagemConsultaMarca;
            // Two unique keys let the packaging field resolve a typed value either by packaging Id
            // or by EAN, which is what a barcode reader enters.
            this.txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
            this.txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
            // Only packagings of active products that are not themselves inactive can be found.
            this.txtProdutoEmbalagem.AddPreFilter(() => produtoEmbalagem.Produto.Ativo, true, false);
            this.txtProdutoEmbalagem.AddPreFilter(() => produtoEmbalagem.IsInativo, false, false);
            this.txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";

            this.txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            #endregion
            
            // Once a packaging is resolved, txtProdutoEmbalagem_SearchComplete pre-fills price and
            // quantity and, in scanner mode, may add the item at once.
            this.txtProdutoEmbalagem.AddSearchComplete(produtoEmbalagem, (Action<IEntity>)this.txtProdutoEmbalagem_SearchComplete);

            // When this company preference is on, packaging searches also match the product
            // reference through ProdutoBusiness.Produto_CriteriaAddReferencia.
            if (PreferenciaEmpresaEstoqueBusiness.IsUtilizaReferenciaBusca(empresaLogada))
            {
                this.txtProdutoEmbalagem.AlterCriteriaGeneric += ProdutoBusiness.Produto_CriteriaAddReferencia;
            }

            #region Grid Produto

            // PrepareGrid defines the columns and PrepareGridFilters restricts rows to the current
            // purchase; both handlers are at the end of the class.
            this.gridProdutos.PrepareGrid += this.gridProdutos_FrmLoad;
            this.gridProdutos.HiddenPreFilters = this.gridProdutosHiddenPreFilters;
            this.gridProdutos.PrepareGridFilters += this.gridProdutos_PrepareGridFilters;

            this.btnIncluirProduto.DirectEvents.Click.Event += this.btnIncluirProduto_Click;
            this.btnEditarProduto.DirectEvents.Click.Event += this.btnEditarProduto_Click;
            // Deletion starts client side: the yes/no dialog calls the btnExcluirProduto_Click
            // direct method with the user's answer.
            this.btnExcluirProduto.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente excluir o produto?", this.btnExcluirProduto_Click);

            this.btnConfirmarProduto.DirectClick += this.btnConfirmarProduto_Click;
            this.btnCancelarProduto.DirectClick += this.btnCancelarProduto_Click;

            #endregion

            // Client blur scripts keep each item's discount, freight and net price in step, while
            // the final discount fields get server blur events.
            this.InitializeProdutoControlBlurEvents();

            this.btnAplicarDesconto.DirectClick += this.btnAplicarDescontoCompraNaoFiscal_Click;

            #region Eventos de Teclado

            // After the net price, keyboard focus moves to the confirm button, so an item can be
            // entered and confirmed without the mouse.
            this.txtProdutoPrecoLiquido.NextComponentFocus = this.btnConfirmarProduto;

            #endregion

            #region Buttons

            this.btnIniciarEntradaEstoque.DirectEvents.Click.Event += this.btnIniciarEntradaEstoque_Click;

            this.btnConfirmar.DirectEvents.Click.Event += this.btnConfirmar_Click;
            #endregion
            
            // Initial state is set only on the first request; later direct events keep what the
            // client already shows.
            if (!IsPostBack)
            {
                #region Foco

                this.txtNumeroPedido.Focus();

                #endregion

                #region Buttons

                this.btnVoltar.Listeners.Click.Handler = ControlUtils.GetDestroyParentControl();

                #endregion

                // With a key, the purchase already exists, so its header, totals, grid and final
                // discount are loaded. Without one, editing stays locked until
                // btnIniciarEntradaEstoque_Click creates it.
                if (this.HiddenCompraNaoFiscal.StatelessValue != null)
                {
                    // Only the listed columns are fetched, and the following lines read nothing
                    // else from CompraNaoFiscal.
                    CompraNaoFiscalVO compraNaoFiscal2 = new CompraNaoFiscalVO();

                    this.LoadCompraNaoFiscal(ExpressionList.New<CompraNaoFiscalVO>(
                        () => compraNaoFiscal2.Id,
                        () => compraNaoFiscal2.Empresa.Id,
                        () => compraNaoFiscal2.NumeroPedido,
                        () => compraNaoFiscal2.Observacoes,

                        //Fornecedor
                        () => compraNaoFiscal2.Fornecedor.Id,
                        () => compraNaoFiscal2.Fornecedor.Pessoa.NomeRazao,

                        //Tipo Entrada
                        () => compraNaoFiscal2.TipoEntrada.Id,
                        () => compraNaoFiscal2.TipoEntrada.Descricao,

                        //Data Pedido
                        () => compraNaoFiscal2.Data));

                    this.txtCodigo.SetTextValue(this.CompraNaoFiscal.Id);
                    this.txtNumeroPedido.SetTextValue(this.CompraNaoFiscal.NumeroPedido);
                    this.txtObservacoes.SetTextValue(this.CompraNaoFiscal.Observacoes);
                    this.txtFornecedor.SearchEntity(this.CompraNaoFiscal.Fornecedor);
                    this.txtTipoEntrada.SearchEntity(this.CompraNaoFiscal.TipoEntrada);
                    this.txtDataEmissao.SetTextValue(this.CompraNaoFiscal.Data);

                    // Summary labels and header totals are refreshed from the stored lines before
                    // the grid reloads.
                    this.CalcularTotais(this.CompraNaoFiscal);

                    this.CompraNaoFiscal.MakeLoaded();

                    this.gridProdutos.Reload();

                    // The final discount is shown as a value and, derived below, as a percentage
                    // of the net product total; for example 15.00 on 300.00 shows 5.
                    var totalDescontoFinal = CompraNaoFiscalBusiness.GetTotalDescontoFinal(this.CompraNaoFiscal);

                    this.txtDescontoValor.SetTextValue(totalDescontoFinal);

                    var totalLiquidoProdutos = CompraNaoFiscalBusiness.GetValorTotalLiquidoProduto(this.CompraNaoFiscal);

                    // The guard avoids dividing by zero when there are no lines or the net total
                    // is zero.
                    if (totalLiquidoProdutos > 0)
                    {
                        this.txtDescontoPercentual.SetTextValue((totalDescontoFinal * 100) / totalLiquidoProdutos);
                    }

                    // Editing reopens the purchase. State goes back to Aberta with stock
                    // unconfirmed, and only those two columns are saved. Stock is then
                    // recalculated for each distinct packaging on the purchase, dated with the
                    // purchase date.
                    if (OperacaoTipo == OperacaoTipoEnum.Editar)
                    {
                        CompraNaoFiscal.Estado = CompraNaoFiscalEstadoEnum.Aberta;
                        this.CompraNaoFiscal.IsEstoqueConfirmado = false;

                        EntityUtils.SaveSingleOperation(this.CompraNaoFiscal,
                            () => CompraNaoFiscal.Estado,
                            () => CompraNaoFiscal.IsEstoqueConfirmado);

                        // Only packaging ids are fetched, and Distinct keeps a packaging that
                        // appears on several lines from being passed twice.
                        CompraNaoFiscalItemVO compraNaoFiscalItem = new CompraNaoFiscalItemVO();

                        IList<CompraNaoFiscalItemVO> compraNaoFiscalItemList =
                            EntityUtils.GetAll<CompraNaoFiscalItemVO>(compraNaoFiscalItem,
                                ExpressionList.New<CompraNaoFiscalItemVO>(() => compraNaoFiscalItem.ProdutoEmbalagem.Id),
                                DetachedCriteria.New<CompraNaoFiscalItemVO>(() => compraNaoFiscalItem.CompraNaoFiscal.Id == this.CompraNaoFiscal.Id &&
                                                                                  compraNaoFiscalItem.CompraNaoFiscal.Empresa.Id == this.CompraNaoFiscal.Empresa.Id));

                        EstoqueBusiness.ExecuteProcedureCalcularEstoque(this.CompraNaoFiscal.Empresa, this.CompraNaoFiscal.Id,
                        compraNaoFiscalItemList.Select(x => x.ProdutoEmbalagem.Id).Distinct(),
                        new[] { TipoOperacaoEstoqueEnum.CompraNaoFiscal }, null, this.CompraNaoFiscal.Data);
                    }

                    // Detail mode hides the editing actions and disables every field in the main
                    // column.
                    if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
                    {
                        this.BloquearControles(true);
                        ControlUtils.HabilitaTodosOsCamposNoContainer(this.colunaPrincipal, false);
                    }

                    // The header is already stored, so starting it again is blocked.
                    this.btnIniciarEntradaEstoque.Disabled = true;
                }
                else
                {
                    // Nothing is started yet, so item, discount and confirm actions stay hidden.
                    this.BloquearControles(true);
                }
            }
        }

        /// <summary>
        /// After a purchase is started, its start button is disabled and the final confirm button
        /// enabled.
        /// </summary>
        private void DisablePrimaryControls()
        {
            this.btnIniciarEntradaEstoque.Disabled = true;
            this.btnConfirmar.Disabled = false;
        }

        /// <summary>
        /// true hides the item, discount and confirm actions and disables the discount panel; false
        /// shows and enables them. DoLayout re-flows the products panel after toolbar visibility
        /// changes.
        /// </summary>
        private void BloquearControles(bool value)
        {
            ControlUtils.HabilitaTodosOsCamposNoContainer(this.pnlDesconto, !value);

            if (value)
            {
                this.btnAcoes.Hide();
                this.btnConfirmar.Hide();
                this.btnAplicarDesconto.Hide();
                this.toolBarProdutos.Hide();

                this.pnlProdutos.DoLayout();
            }
            else
            {
                this.btnAcoes.Show();
                this.btnConfirmar.Show();
                this.btnAplicarDesconto.Show();
                this.toolBarProdutos.Show();

                this.pnlProdutos.DoLayout();
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Spreads the final discount over the lines in one transaction, then saves the purchase
        /// totals and reloads the grid. With a zero value it clears every line's final discount.
        /// This is how btnConfirmarProduto_Click cancels a discount after any item change.
        /// </summary>
        private void btnAplicarDescontoCompraNaoFiscal_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // When called from btnConfirmarProduto_Click the purchase may not be loaded yet.
                // Only Id, company and date are fetched, which is enough for the line query and
                // SaveCalculosCompraNaoFiscal.
                if (this.CompraNaoFiscal == null)
                {
                    var compraNaoFiscal = new CompraNaoFiscalVO();

                    this.LoadCompraNaoFiscal(ExpressionList.New<CompraNaoFiscalVO>(
                        () => compraNaoFiscal.Id,
                        () => compraNaoFiscal.Empresa.Id,
                        () => compraNaoFiscal.Data
                        ));
                }

                var compraNaoFiscalItemVO = new CompraNaoFiscalItemVO();

                // Only these columns are loaded. Gross total, product discount and quantity are
                // what the loop below rebuilds each net total from.
                var compraNaoFiscalItemList = this.GetCompraNaoFiscalItemList(this.CompraNaoFiscal,
                    () => compraNaoFiscalItemVO.ProdutoEmbalagem.Produto.Id,
                    () => compraNaoFiscalItemVO.ProdutoEmbalagem.Produto.DescontoMaximoNaVendaPercentual,
                    () => compraNaoFiscalItemVO.ValorTotalBruto,
                    () => compraNaoFiscalItemVO.ValorTotalLiquido,
                    () => compraNaoFiscalItemVO.DescontoProdutoValor,
                    () => compraNaoFiscalItemVO.Quantidade);

                // With no lines there is nothing to distribute: no totals are saved and no closing
                // message appears.
                if (compraNaoFiscalItemList.Count == 0)
                {
                    return;
                }

                // Both fields are read. The percentage sets each line's share, and the value is
                // the target those shares add up to.
                var descontoPercentual = this.txtDescontoPercentual.GetDecimalValue();

                var descontoValorDisponivelTotal = compraNaoFiscalItemList.Sum(x => x.DescontoValorDisponivel);

                var descontoValor = this.txtDescontoValor.GetDecimalValue();

                decimal descontoRestante = descontoValor;

                // Above 100% the fields are zeroed and focused before the throw. The outer catch
                // shows the message, and no line has been touched yet.
                if (descontoPercentual > 100)
                {
                    this.txtDescontoPercentual.SetValue(0d);
                    this.txtDescontoValor.SetValue(0d);
                    this.txtDescontoPercentual.Focus();
                    throw new Exception("Não é possível aplicar desconto maior que 100%.");
                }

                // Every line update and the rounding adjustment commit together. Any exception
                // rolls all of them back and is rethrown to the outer catch.
                using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        decimal descontoTotal = 0;

                        foreach (var compraNaoFiscalItem in compraNaoFiscalItemList)
                        {
                            // The net total is first reset to gross minus product discount,
                            // dropping any final discount from an earlier run, so repeated
                            // applications do not stack.
                            compraNaoFiscalItem.ValorTotalLiquido = compraNaoFiscalItem.ValorTotalBruto - compraNaoFiscalItem.DescontoProdutoValor;

                            decimal valorDesconto = 0;

                            // A zero value clears the line's final discount. Otherwise each line
                            // gets its share from FinancialsUtils.GetRealValue on its net total
                            // and the percentage, until the running total reaches the typed value.
                            // The same steps run whether or not that value exceeds the summed
                            // DescontoValorDisponivel. Lines after the break are not rewritten.
                            if (descontoValor == 0)
                            {
                                compraNaoFiscalItem.DescontoValor = 0;
                            }
                            else if (descontoValor > descontoValorDisponivelTotal)
                            {
                                if (descontoTotal >= descontoValor)
                                {
                                    break;
                                }

                                valorDesconto = FinancialsUtils.GetRealValue(compraNaoFiscalItem.ValorTotalLiquido, descontoPercentual);
                                compraNaoFiscalItem.DescontoValor = valorDesconto;
                                descontoTotal += valorDesconto;
                            }
                            else
                            {
                                if (descontoTotal >= descontoValor)
                                {
                                    break;
                                }

                                valorDesconto = FinancialsUtils.GetRealValue(compraNaoFiscalItem.ValorTotalLiquido, descontoPercentual);
                                compraNaoFiscalItem.DescontoValor = valorDesconto;
                                descontoTotal += valorDesconto;
                            }

                            // descontoRestante tracks what the shares have not yet covered. It
                            // stays at zero when the typed value is zero.
                            descontoRestante -= valorDesconto;

                            compraNaoFiscalItem.ValorTotalLiquido -= valorDesconto;
                            // The unit net price is recomputed from the discounted total. The
                            // quantity is positive because btnConfirmarProduto_Click rejects zero
                            // or negative quantities.
                            compraNaoFiscalItem.ValorUnitarioLiquido = compraNaoFiscalItem.ValorTotalLiquido / compraNaoFiscalItem.Quantidade;
                           
                            // Only the final discount, net total and unit net price columns are
                            // written.
                            entityManager.Save(compraNaoFiscalItem,
                                () => compraNaoFiscalItem.DescontoValor,
                                () => compraNaoFiscalItem.ValorTotalLiquido,
                                () => compraNaoFiscalItem.ValorUnitarioLiquido);
                        }

                        // The rounding residue goes to the last line whose own final discount is
                        // at least that residue. For example, a typed 10.00 whose shares add to
                        // 9.99 leaves 0.01, which is added; shares adding to 10.01 leave -0.01,
                        // which is subtracted. If no line qualifies, the whole transaction is
                        // rolled back.
                        if (descontoRestante != 0)
                        {
                            var compraNaoFiscalItem = compraNaoFiscalItemList.LastOrDefault(x => x.DescontoValor >= descontoRestante);

                            if (compraNaoFiscalItem == null)
                            {
                                throw new Exception("Arrendondamento de desconto inválido.");
                            }

                            compraNaoFiscalItem.DescontoValor += descontoRestante;
                            compraNaoFiscalItem.ValorTotalLiquido -= descontoRestante;
                            compraNaoFiscalItem.ValorUnitarioLiquido = compraNaoFiscalItem.ValorTotalLiquido / compraNaoFiscalItem.Quantidade;

                            entityManager.Save(compraNaoFiscalItem,
                              () => compraNaoFiscalItem.DescontoValor,
                              () => compraNaoFiscalItem.ValorTotalLiquido,
                              () => compraNaoFiscalItem.ValorUnitarioLiquido);
                        }

                        // Totals are saved only after the commit, so they are computed from the
                        // updated lines; the reload then shows the new values.
                        entityManager.CommitTransaction();

                        this.SaveCalculosCompraNaoFiscal();

                        this.gridProdutos.Reload();
                    }
                    catch
                    {
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }

                // ANULADO means btnConfirmarProduto_Click cleared an active discount. APLICADO
                // comes from a direct click on the discount button. The empty marker shows
                // nothing.
                if (this.MensagemDesconto == ANULADO)
                {
                    ControlUtils.ShowMessageBox("Desconto Final foi anulado.");
                }
                else if (this.MensagemDesconto == APLICADO)
                {
                    ControlUtils.ShowMessageBox("Desconto aplicado com sucesso.");
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the over-100% check and a rolled-back transaction, ends
                // as a message box.
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Returns the lines of the given purchase, filtered by both purchase and company id and
        /// loading only the requested columns. The purchase must have Id and Empresa.Id set.
        /// </summary>
        private IList<CompraNaoFiscalItemVO> GetCompraNaoFiscalItemList(CompraNaoFiscalVO compraNaoFiscal, params Expression<Func<object>>[] expressions)
        {
            CompraNaoFiscalItemVO compraNaoFiscalItem = new CompraNaoFiscalItemVO();

            var compraNaoFiscalItemList = EntityUtils.GetAll<CompraNaoFiscalItemVO>(compraNaoFiscalItem,
                  expressions,
                  DetachedCriteria.New<CompraNaoFiscalItemVO>(() => compraNaoFiscalItem.CompraNaoFiscal.Id == compraNaoFiscal.Id &&
                                                                    compraNaoFiscalItem.CompraNaoFiscal.Empresa.Id == compraNaoFiscal.Empresa.Id));

            return compraNaoFiscalItemList;
        }

        /// <summary>
        /// Reads the packaging the lookup already resolved, without a new search. It loads the
        /// columns needed for pricing, expiry handling and the tax-rule check.
        /// </summary>
        private ProdutoEmbalagemVO GetProdutoEmbalagem()
        {
            var produtoEmbalagem = new ProdutoEmbalagemVO();

            return this.txtProdutoEmbalagem.GetEntityWithoutSearch<ProdutoEmbalagemVO>(
                ExpressionList.New<ProdutoEmbalagemVO>(() => produtoEmbalagem.Id,
                                                      () => produtoEmbalagem.PrecoCompra,
                                                      () => produtoEmbalagem.IsControlaDataVencimento,
                                                      () => produtoEmbalagem.ProdutoUnidade,
                                                      () => produtoEmbalagem.RegraTributaria.Id,
                                                      () => produtoEmbalagem.Produto.Id,
                                                      () => produtoEmbalagem.Produto.NCM));
        }

        /// <summary>
        /// Runs when the packaging lookup completes. It checks the tax rule, picks a unit price and
        /// resets quantity, discount and freight. It shows the expiry field when needed and, in
        /// scanner mode, confirms packagings without expiry at once.
        /// </summary>
        private void txtProdutoEmbalagem_SearchComplete(IEntity entity = null)
        {
            try
            {
                CompraNaoFiscalVO compraNaoFiscal = new CompraNaoFiscalVO();

                // The company comes from the decrypted purchase key, which carries the company id
                // alongside the purchase id (gridProdutos_PrepareGridFilters relies on the same).
                // The company is needed for the default price table.
                compraNaoFiscal.SetPrimaryKey(EncryptUtils.Decrypt(this.HiddenCompraNaoFiscal.StatelessValue.FormatString()));

                EmpresaVO empresa = compraNaoFiscal.Empresa;

                var produtoEmbalagem = this.GetProdutoEmbalagem();

                RegraTributariaVO regraTributaria = produtoEmbalagem.RegraTributaria;

                // A packaging without a tax rule cannot be used: the field is cleared, and the
                // catch below resets the other item fields.
                if (regraTributaria == null)
                {
                    this.txtProdutoEmbalagem.Clear();
                    throw new Exception(string.Format("Produto sem regra tributária. Produto {0:0}.", produtoEmbalagem.Produto.Id));
                }

                TipoEntradaDiversaEstoqueVO tipoEntrada = new TipoEntradaDiversaEstoqueVO();

                tipoEntrada = this.txtTipoEntrada.GetEntity<TipoEntradaDiversaEstoqueVO>(ExpressionList.New<TipoEntradaDiversaEstoqueVO>(() => tipoEntrada.IsUtilizarPrecoVenda));

                // Entry types flagged IsUtilizarPrecoVenda price lines at the sale price from the
                // company's default price table, or 0 when that table has no price for the
                // packaging. Otherwise the packaging's purchase price is used.
                if (tipoEntrada.IsUtilizarPrecoVenda)
                {
                    TabelaPrecoVO tabelaPrecoPadrao = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresa);

                    var formacaoPrecoProdutoEmbalagem = new FormacaoPrecoVO();

                    formacaoPrecoProdutoEmbalagem = EntityUtils.GetEntityByCriteria<FormacaoPrecoVO>(formacaoPrecoProdutoEmbalagem,
                        ExpressionList.New<FormacaoPrecoVO>(() => formacaoPrecoProdutoEmbalagem.PrecoVenda),
                        DetachedCriteria.New<FormacaoPrecoVO>(() => formacaoPrecoProdutoEmbalagem.TabelaPreco.Id == tabelaPrecoPadrao.Id &&
                                                                   formacaoPrecoProdutoEmbalagem.ProdutoEmbalagem.Id == produtoEmbalagem.Id));

                    this.txtProdutoPreco.SetTextValue(formacaoPrecoProdutoEmbalagem?.PrecoVenda ?? 0);
                }
                else
                {
                    this.txtProdutoPreco.SetTextValue(produtoEmbalagem.PrecoCompra);
                }

                //Seta valores analisados pelo produto
                this.txtProdutoQuantidade.SetTextValue(1);
                this.txtProdutoPrecoLiquido.SetTextValue(this.GetPrecoLiquido());
                this.txtProdutoDescontoPercentual.SetTextValue(0);
                this.txtProdutoDescontoValor.SetTextValue(0);
                this.txtProdutoFretePercentual.SetTextValue(0);
                this.txtProdutoFreteValor.SetTextValue(0);

                // Packagings with expiry control need a date, so the window grows by 20 and shows
                // the date field. The else branch re-applies the current height and hides the
                // field.
                if (produtoEmbalagem.IsControlaDataVencimento)
                {
                    this.windowProduto.Height = (windowProduto.Height.Value.ToInteger() + 20);
                    this.txtProdutoDataVencimento.Show();
                }
                else
                {
                    this.windowProduto.Height = (windowProduto.Height.Value.ToInteger());
                    this.txtProdutoDataVencimento.Hide();

                    // In scanner mode a packaging without expiry is confirmed straight away, so
                    // each scan adds it with no further input.
                    if (this.chkLeitor.Checked)
                    {
                        this.btnConfirmarProduto_Click(null, null);
                    }
                }

                // Focus returns to the packaging field, ready for the next code or scan.
                ControlUtils.Call(this.txtProdutoEmbalagem.SetFocus());
            }
            catch (Exception ex)
            {
                // On failure the item fields are reset and the message is shown, leaving the
                // window ready for another packaging.
                this.LimparValoresTributos();
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Clears the packaging and zeroes every item value field, then focuses the packaging
        /// field. Used after an error and after a new line is saved.
        /// </summary>
        private void LimparValoresTributos()
        {
            this.txtProdutoEmbalagem.Clear();

            this.txtProdutoQuantidade.SetTextValue(0);
            this.txtProdutoPreco.SetTextValue(0);
            this.txtProdutoDescontoPercentual.SetTextValue(0);
            this.txtProdutoDescontoValor.SetTextValue(0);
            this.txtProdutoFretePercentual.SetTextValue(0);
            this.txtProdutoFreteValor.SetTextValue(0);
            this.txtProdutoPrecoLiquido.SetTextValue(0);

            this.txtProdutoEmbalagem.Focus();
        }
      
        /// <summary>
        /// Appends client blur scripts (+= keeps any handler already present) that recompute
        /// derived item fields in the browser through script functions such as getDescontoValor,
        /// getFreteValor and getValorLiquido. Quantity and price change the base, so both discount
        /// and freight values and the net price are refreshed. Each percentage/value pair updates
        /// its counterpart and the net price.
        /// </summary>
        private void InitializeProdutoControlBlurEvents()
        {
            #region BlurEventHandlers

            var txtProdutoQuantidadeBlurHandler = $@"
                {this.txtProdutoDescontoValor.ClientID}.setDecimalValue(getDescontoValor());
                {this.txtProdutoFreteValor.ClientID}.setDecimalValue(getFreteValor());
                {this.txtProdutoPrecoLiquido.ClientID}.setDecimalValue(getValorLiquido());
                ";

            this.txtProdutoQuantidade.Listeners.Blur.Handler += txtProdutoQuantidadeBlurHandler;

            var txtProdutoPrecoBlurHandler = $@"
                {this.txtProdutoDescontoValor.ClientID}.setDecimalValue(getDescontoValor());
                {this.txtProdutoFreteValor.ClientID}.setDecimalValue(getFreteValor());
                {this.txtProdutoPrecoLiquido.ClientID}.setDecimalValue(getValorLiquido());
                ";

            this.txtProdutoPreco.Listeners.Blur.Handler += txtProdutoPrecoBlurHandler;

            var txtProdutoDescontoPercentualBlurHandler = $@"
                {this.txtProdutoDescontoValor.ClientID}.setDecimalValue(getDescontoValor());
                {this.txtProdutoPrecoLiquido.ClientID}.setDecimalValue(getValorLiquido());
                ";

            this.txtProdutoDescontoPercentual.Listeners.Blur.Handler += txtProdutoDescontoPercentualBlurHandler;

            var txtProdutoDescontoValorBlurHandler = $@"
                {this.txtProdutoDescontoPercentual.ClientID}.setDecimalValue(getDescontoPercentual());
                {this.txtProdutoPrecoLiquido.ClientID}.setDecimalValue(getValorLiquido());
                ";

            this.txtProdutoDescontoValor.Listeners.Blur.Handler += txtProdutoDescontoValorBlurHandler;

            var txtProdutoFretePercentualBlurHandler = $@"
                {this.txtProdutoFreteValor.ClientID}.setDecimalValue(getFreteValor());
                {this.txtProdutoPrecoLiquido.ClientID}.setDecimalValue(getValorLiquido());
                ";

            this.txtProdutoFretePercentual.Listeners.Blur.Handler += txtProdutoFretePercentualBlurHandler;

            var txtProdutoFreteValorBlurHandler = $@"
                {this.txtProdutoFretePercentual.ClientID}.setDecimalValue(getFretePercentual());
                {this.txtProdutoPrecoLiquido.ClientID}.setDecimalValue(getValorLiquido());
                ";

            this.txtProdutoFreteValor.Listeners.Blur.Handler += txtProdutoFreteValorBlurHandler;

            // Leaving the net price field hands control to the client function
            // DescontoPeloPrecoLiquido.
            var txtProdutoPrecoLiquidoHandler = "DescontoPeloPrecoLiquido();";

            this.txtProdutoPrecoLiquido.Listeners.Blur.Handler += txtProdutoPrecoLiquidoHandler;

            #endregion

            #region BlurDirectEvents

            // The final discount fields need the purchase's net total from the database, so they
            // use server direct events instead of client scripts.
            this.txtDescontoPercentual.DirectEvents.Blur.Event += this.txtDescontoPercentual_Blur;
            this.txtDescontoValor.DirectEvents.Blur.Event += this.txtDescontoValor_Blur;

            #endregion
        }
       
        /// <summary>
        /// Net total of the item being entered: the gross total from GetPrecoBruto minus the
        /// discount value field. A passed quantity overrides the quantity field, as scanner mode
        /// does with an accumulated quantity. For example, price 3.50 and quantity 2 with no
        /// discount gives 7.00.
        /// </summary>
        private decimal GetPrecoLiquido(decimal? quantidade = null)
        {
            return this.GetPrecoBruto(quantidade) - this.txtProdutoDescontoValor.GetDecimalValue();
        }

        private decimal GetPrecoBruto(decimal? quantidade = null)
        {
            return this.txtProdutoPreco.GetDecimalValue() * (quantidade ?? this.txtProdutoQuantidade.GetDecimalValue());
        }

        /// <summary>
        /// Converts the typed percentage into a value over the purchase's net product total; for
        /// example 5 on 200.00 gives 10.00. The purchase is first reloaded by the keys in the
        /// hidden field.
        /// </summary>
        private void txtDescontoPercentual_Blur(object sender, DirectEventArgs e)
        {
            this.CompraNaoFiscal = EntityUtils.GetEntityByKeys(CompraNaoFiscal, EncryptUtils.Decrypt((string)this.HiddenCompraNaoFiscal.StatelessValue));

            var totalLiquidoProdutos = CompraNaoFiscalBusiness.GetValorTotalLiquidoProduto(this.CompraNaoFiscal);

            this.txtDescontoValor.SetTextValue(totalLiquidoProdutos * (this.txtDescontoPercentual.GetDecimalValue() / 100));
        }

        /// <summary>
        /// Inverse of txtDescontoPercentual_Blur: 10.00 on 200.00 gives 5. With a zero total the
        /// percentage is left as it is.
        /// </summary>
        private void txtDescontoValor_Blur(object sender, DirectEventArgs e)
        {
            this.CompraNaoFiscal = EntityUtils.GetEntityByKeys(CompraNaoFiscal, EncryptUtils.Decrypt((string)this.HiddenCompraNaoFiscal.StatelessValue));

            var totalLiquidoProdutos = CompraNaoFiscalBusiness.GetValorTotalLiquidoProduto(this.CompraNaoFiscal);

            if (totalLiquidoProdutos > 0)
            {
                this.txtDescontoPercentual.SetTextValue(this.txtDescontoValor.GetDecimalValue() * 100 / totalLiquidoProdutos);
            }
        }

        /// <summary>
        /// Opens the item window for a new line. It clears the fields and the edit key so
        /// btnConfirmarProduto_Click inserts, hides the expiry field, and sets scanner mode from
        /// the company preference.
        /// </summary>
        private void btnIncluirProduto_Click(object sender, DirectEventArgs e)
        {
            ControlUtils.LimpaTodosOsCamposNoContainer(this.windowProduto);

            this.hiddenProdutoPrimaryKey.SetValueCall(string.Empty);

            this.windowProduto.Height = (windowProduto.Height.Value.ToInteger());
            this.txtProdutoDataVencimento.Hide();

            //Válida se a empresa esta marcada para realizar a inserção com o leitor de códigos de barras
            if (PreferenciaEmpresaAtendimentoBusiness.IsInserirProdutoAtendimentoLeitorCodigoBarras(PageUtils.GetEmpresaLogada(this.Page)))
            {
                this.chkLeitor.Checked = true;
            }
            else
            {
                this.chkLeitor.Checked = false;
            }

            this.windowProduto.Show();
        }

        /// <summary>
        /// Loads the selected line into the item window. Its encrypted key goes into
        /// hiddenProdutoPrimaryKey, which makes btnConfirmarProduto_Click update that line and
        /// replace its quantity rather than add to it.
        /// </summary>
        private void btnEditarProduto_Click(object sender, DirectEventArgs e)
        {
            var selectionModel = this.gridProdutos.RowSelecionModel;

            if (selectionModel.SelectedIndex < 0)
            {
                ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                return;
            }

            CompraNaoFiscalItemVO compraNaoFiscalItem = new CompraNaoFiscalItemVO();

            // The line is filled from the grid's selected record id, with only these columns.
            compraNaoFiscalItem = EntityUtils.FillEntity<CompraNaoFiscalItemVO>(compraNaoFiscalItem,
                    selectionModel.SelectedRecordID,
                    ExpressionList.New<CompraNaoFiscalItemVO>(() => compraNaoFiscalItem.Id,
                                                              () => compraNaoFiscalItem.CodigoProduto,
                                                              () => compraNaoFiscalItem.Quantidade,
                                                              () => compraNaoFiscalItem.ValorUnitarioBruto,
                                                              () => compraNaoFiscalItem.DescontoProdutoPercentual,
                                                              () => compraNaoFiscalItem.DescontoProdutoValor,
                                                              () => compraNaoFiscalItem.ValorTotalLiquido,
                                                              () => compraNaoFiscalItem.FreteValor,
                                                              () => compraNaoFiscalItem.FretePercentual,
                                                              () => compraNaoFiscalItem.CompraNaoFiscal.Id,
                                                              () => compraNaoFiscalItem.CompraNaoFiscal.Empresa.Id,
                                                              () => compraNaoFiscalItem.DataVencimento,
                                                              () => compraNaoFiscalItem.ProdutoEmbalagem.Id,
                                                              () => compraNaoFiscalItem.ProdutoEmbalagem.Descricao,
                                                              () => compraNaoFiscalItem.ProdutoEmbalagem.IsControlaDataVencimento));

            this.hiddenProdutoPrimaryKey.SetValueCall(EncryptUtils.Encrypt(compraNaoFiscalItem.PrimaryKey));

            #region Produto Embalagem

            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();

            // The packaging is read again with its description and unit abbreviation so the lookup
            // shows the same text as after a search.
            produtoEmbalagem = EntityUtils.GetEntityByCriteria<ProdutoEmbalagemVO>(produtoEmbalagem,
                ExpressionList.New<ProdutoEmbalagemVO>(() => produtoEmbalagem.Id, () => produtoEmbalagem.Descricao, () => produtoEmbalagem.ProdutoUnidade.Sigla),
                DetachedCriteria.New<ProdutoEmbalagemVO>(() => produtoEmbalagem.Id == compraNaoFiscalItem.ProdutoEmbalagem.Id));

            this.txtProdutoEmbalagem.SearchEntity(produtoEmbalagem);

            #endregion

            this.txtProdutoDataVencimento.SetTextValue(compraNaoFiscalItem.DataVencimento);

            // The expiry field is shown when the line already has a date or its packaging requires
            // one.
            if (compraNaoFiscalItem.DataVencimento.HasValue || compraNaoFiscalItem.ProdutoEmbalagem.IsControlaDataVencimento)
            {
                this.windowProduto.Height = (windowProduto.Height.Value.ToInteger() + 20);
                this.txtProdutoDataVencimento.Show();
            }
            else
            {
                this.windowProduto.Height = (windowProduto.Height.Value.ToInteger());
                this.txtProdutoDataVencimento.Hide();
            }

            this.txtProdutoReferencia.SetTextValue(compraNaoFiscalItem.CodigoProduto);
            this.txtProdutoQuantidade.SetTextValue(compraNaoFiscalItem.Quantidade);
            this.txtProdutoPreco.SetTextValue(compraNaoFiscalItem.ValorUnitarioBruto);
            this.txtProdutoDescontoPercentual.SetTextValue(compraNaoFiscalItem.DescontoProdutoPercentual);
            this.txtProdutoDescontoValor.SetTextValue(compraNaoFiscalItem.DescontoProdutoValor);
            this.txtProdutoPrecoLiquido.SetTextValue(compraNaoFiscalItem.ValorTotalLiquido);
            this.txtProdutoFreteValor.SetTextValue(compraNaoFiscalItem.FreteValor);
            this.txtProdutoFretePercentual.SetTextValue(compraNaoFiscalItem.FretePercentual);
            // Scanner mode is turned off so confirming cannot auto-add or merge lines while
            // editing.
            this.chkLeitor.Checked = false;

            // Shows the window and sets focus in a single client script call.
            ControlUtils.Call(
                ExtHelper.Show(this.windowProduto) +
                this.txtProdutoEmbalagem.SetFocus());
        }

        /// <summary>
        /// Exposed as a direct method under this namespace so the confirm dialog built in Page_Load
        /// can call it; value is the user's yes/no answer.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Compra", ShowMask = true)]
        public void btnExcluirProduto_Click(bool value)
        {
            if (!value)
            {
                return;
            }

            try
            {
                var selectionModel = this.gridProdutos.RowSelecionModel;

                if (selectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                // The line's purchase, company, packaging and date are loaded because the stock
                // recalculation after deletion needs them.
                CompraNaoFiscalItemVO CompraNaoFiscalItem = new CompraNaoFiscalItemVO();

                CompraNaoFiscalItem = this.gridProdutos.GetSelectedEntity<CompraNaoFiscalItemVO>(
                    ExpressionList.New<CompraNaoFiscalItemVO>(
                            () => CompraNaoFiscalItem.Id,
                            () => CompraNaoFiscalItem.CompraNaoFiscal.Id,
                            () => CompraNaoFiscalItem.CompraNaoFiscal.Empresa.Id,
                            () => CompraNaoFiscalItem.ProdutoEmbalagem.Id,
                            () => CompraNaoFiscalItem.CompraNaoFiscal.Data));

                // The delete commits on its own, and stock is then recalculated only for the
                // deleted line's packaging.
                using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        entityManager.Delete(CompraNaoFiscalItem);

                        entityManager.CommitTransaction();
                    }
                    catch
                    {
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }

                EstoqueBusiness.ExecuteProcedureCalcularEstoque(CompraNaoFiscalItem.CompraNaoFiscal.Empresa, CompraNaoFiscalItem.CompraNaoFiscal.Id,
                        new double?[] { CompraNaoFiscalItem.ProdutoEmbalagem.Id },
                        new[] { TipoOperacaoEstoqueEnum.CompraNaoFiscal }, null, CompraNaoFiscalItem.CompraNaoFiscal.Data);

                this.hiddenProdutoPrimaryKey.SetValueCall(string.Empty);

               CompraNaoFiscalVO compraNaoFiscal = new CompraNaoFiscalVO();

                // Makes sure the purchase id and company are loaded before
                // SaveCalculosCompraNaoFiscal recomputes totals without the deleted line.
                if (this.CompraNaoFiscal == null)
                {
                    this.LoadCompraNaoFiscal(ExpressionList.New<CompraNaoFiscalVO>(
                        () => compraNaoFiscal.Id,
                        () => compraNaoFiscal.Empresa.Id
                    ));
                }

                this.SaveCalculosCompraNaoFiscal();

                this.gridProdutos.Reload();
                ControlUtils.ShowMessageBox("Item excluido com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Saves the line in the item window. It first cancels any final discount by zeroing both
        /// fields and running the discount routine. It then updates the edited line, merges a
        /// scanned packaging into its existing line, or inserts a new one. Finally it recalculates
        /// stock, reloads the grid and saves the totals.
        /// </summary>
        private void btnConfirmarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Remembers whether a final discount was active, so the discount routine reports
                // that it was cancelled; with none, no message is shown.
                if (this.txtDescontoPercentual.GetDecimalValue() != 0 || this.txtDescontoValor.GetDecimalValue() != 0)
                {
                    this.MensagemDesconto = ANULADO;
                }
                else
                {
                    this.MensagemDesconto = string.Empty;
                }

                this.txtDescontoPercentual.SetTextValue(0);
                this.txtDescontoValor.SetTextValue(0);

                // Runs before the transaction below. With a zero value it clears every line's
                // final discount, and it loads CompraNaoFiscal if it was not loaded.
                this.btnAplicarDescontoCompraNaoFiscal_Click(null, null);

                using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        // Fallback that loads the purchase and its date from the hidden key when
                        // it is still not set.
                        if (this.CompraNaoFiscal == null)
                        {
                            CompraNaoFiscalVO compraNaoFiscal = new CompraNaoFiscalVO();

                            compraNaoFiscal.SetPrimaryKey(EncryptUtils.Decrypt(this.HiddenCompraNaoFiscal.StatelessValue.FormatString()));

                            this.CompraNaoFiscal = EntityUtils.FillEntity<CompraNaoFiscalVO>(compraNaoFiscal, ExpressionList.New<CompraNaoFiscalVO>(() => compraNaoFiscal.Data));
                        }

                        var produtoEmbalagemVO = new ProdutoEmbalagemVO();

                        // The packaging is read through this transaction's entity manager.
                        var produtoEmbalagem = this.txtProdutoEmbalagem.GetEntity<ProdutoEmbalagemVO>(entityManager,
                            () => produtoEmbalagemVO.Id,
                            () => produtoEmbalagemVO.IsControlaDataVencimento,
                            () => produtoEmbalagemVO.Descricao,
                            () => produtoEmbalagemVO.Ean);

                        // Without a packaging, or with a quantity of zero or less, nothing is
                        // saved and the offending field is focused.
                        if (produtoEmbalagem == null)
                        {
                            ControlUtils.ShowNotificationError("Selecione uma embalagem.", null, 0);
                            this.txtProdutoEmbalagem.Focus();
                            return;
                        }

                        var quantidade = this.txtProdutoQuantidade.GetDecimalValue();

                        if (quantidade <= 0)
                        {
                            ControlUtils.ShowNotificationError("A quantidade deve ser maior que zero.", null, 0);
                            this.txtProdutoQuantidade.Focus();
                            return;
                        }

                        var compraNaoFiscalItem = new CompraNaoFiscalItemVO();
                        bool isEditing = false;

                        // Three cases. A key in hiddenProdutoPrimaryKey means an edit of that
                        // line. In scanner mode, an existing line for the same packaging in this
                        // purchase is reused. Otherwise, or when no such line exists, the
                        // null-coalescing below creates a new line.
                        if ((!Veltatec.Base.Utils.StringUtils.IsEmpty(EncryptUtils.Decrypt(this.hiddenProdutoPrimaryKey.StatelessValue.FormatString()))))
                        {
                            compraNaoFiscalItem.SetPrimaryKey(EncryptUtils.Decrypt(this.hiddenProdutoPrimaryKey.StatelessValue.FormatString()));
                            compraNaoFiscalItem.MakeLoaded();
                            isEditing = true;
                        }
                        else if (this.chkLeitor.Checked)
                        {
                            CompraNaoFiscalItemVO compraNaoFiscalItemVO = new CompraNaoFiscalItemVO();

                            compraNaoFiscalItem = entityManager.GetAllList<CompraNaoFiscalItemVO>(compraNaoFiscalItemVO, 
                                ExpressionList.New<CompraNaoFiscalItemVO>(
                                                                                () => compraNaoFiscalItemVO.Id,
                                                                                () => compraNaoFiscalItemVO.Descricao,
                                                                                () => compraNaoFiscalItemVO.Quantidade),
                                DetachedCriteria.New<CompraNaoFiscalItemVO>(() => compraNaoFiscalItemVO.ProdutoEmbalagem.Id == produtoEmbalagem.Id &&
                                                                          compraNaoFiscalItemVO.CompraNaoFiscal.Id == this.CompraNaoFiscal.Id &&
                                                                          compraNaoFiscalItemVO.CompraNaoFiscal.Empresa.Id == this.CompraNaoFiscal.Empresa.Id)).FirstOrDefault();
                        }

                        compraNaoFiscalItem = compraNaoFiscalItem ?? new CompraNaoFiscalItemVO();

                        // Editing replaces the quantity; otherwise it is added. A new line starts
                        // from 0, and a scanned packaging already present grows by the typed
                        // quantity, for example 2 + 1 = 3.
                        if (isEditing)
                        {
                            compraNaoFiscalItem.Quantidade = this.txtProdutoQuantidade.GetDecimalValue();
                        }
                        else
                        {
                            compraNaoFiscalItem.Quantidade += this.txtProdutoQuantidade.GetDecimalValue();
                        }

                        compraNaoFiscalItem.CompraNaoFiscal = this.CompraNaoFiscal;
                        compraNaoFiscalItem.ProdutoEmbalagem = produtoEmbalagem;
                        compraNaoFiscalItem.Ncm = "00";

                        if (compraNaoFiscalItem.ProdutoEmbalagem.IsControlaDataVencimento)
                        {
                            compraNaoFiscalItem.DataVencimento = this.txtProdutoDataVencimento.GetDateTime();
                        }

                        compraNaoFiscalItem.CodigoProduto = this.txtProdutoReferencia.Text;
                        compraNaoFiscalItem.Descricao = compraNaoFiscalItem.ProdutoEmbalagem.Descricao;
                        compraNaoFiscalItem.Ean = compraNaoFiscalItem.ProdutoEmbalagem.Ean;
                        compraNaoFiscalItem.ValorUnitarioBruto = this.txtProdutoPreco.GetDecimalValue();
                        compraNaoFiscalItem.DescontoProdutoPercentual = this.txtProdutoDescontoPercentual.GetDecimalValue();
                        compraNaoFiscalItem.DescontoProdutoValor = this.txtProdutoDescontoValor.GetDecimalValue();
                        // The gross total is unit price times quantity, rounded to 2 decimals.
                        compraNaoFiscalItem.ValorTotalBruto = (compraNaoFiscalItem.ValorUnitarioBruto * compraNaoFiscalItem.Quantidade).RoundD(2);

                        // In scanner mode the net total is recomputed for the accumulated
                        // quantity, since the net field only reflects the latest scan. Otherwise
                        // the net price field, possibly edited by the user, is used as is.
                        if (this.chkLeitor.Checked)
                        {
                            compraNaoFiscalItem.ValorTotalLiquido = this.GetPrecoLiquido(compraNaoFiscalItem.Quantidade);
                        }
                        else
                        {
                            compraNaoFiscalItem.ValorTotalLiquido = this.txtProdutoPrecoLiquido.GetDecimalValue();
                        }

                        // Unit net price from total and quantity, which is positive at this point.
                        compraNaoFiscalItem.ValorUnitarioLiquido = compraNaoFiscalItem.ValorTotalLiquido / compraNaoFiscalItem.Quantidade;
                        compraNaoFiscalItem.FreteValor = this.txtProdutoFreteValor.GetDecimalValue();
                        compraNaoFiscalItem.FretePercentual = this.txtProdutoFretePercentual.GetDecimalValue();

                        //De acordo o Íntegra saída
                        compraNaoFiscalItem.Persisted = true;

                        entityManager.Save(compraNaoFiscalItem);

                        entityManager.CommitTransaction();

                        // After the commit, stock is recalculated only for this packaging, dated
                        // with the purchase date.
                        EstoqueBusiness.ExecuteProcedureCalcularEstoque(this.CompraNaoFiscal.Empresa, this.CompraNaoFiscal.Id,
                        new double?[] { compraNaoFiscalItem.ProdutoEmbalagem.Id },
                        new[] { TipoOperacaoEstoqueEnum.CompraNaoFiscal }, null, this.CompraNaoFiscal.Data);

                        this.gridProdutos.Reload();

                        // Totals are refreshed from the stored lines and saved on the purchase
                        // header.
                        this.SaveCalculosCompraNaoFiscal();

                        this.hiddenProdutoPrimaryKey.SetValueCall(string.Empty);

                        // New lines clear the window for the next entry and keep it open; an edit
                        // closes it.
                        if (!isEditing)
                        {
                            this.LimparValoresTributos();
                        }
                        else
                        {
                            this.windowProduto.Hide();
                        }
                    }
                    catch
                    {
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        private void btnCancelarProduto_Click(object sender, DirectEventArgs e)
        {
            this.windowProduto.Hide();
        }

        /// <summary>
        /// Validates supplier, entry type and issue date, then creates the purchase through
        /// CompraNaoFiscalBusiness.IniciarCompraNaoFiscal. The encrypted key, company id and
        /// supplier id go into hidden fields so later requests can rebuild it. The item and
        /// discount actions are then unlocked.
        /// </summary>
        private void btnIniciarEntradaEstoque_Click(object sender, DirectEventArgs e)
        {
            try
            {
                FornecedorVO fornecedor;
                TipoEntradaDiversaEstoqueVO tipoEntrada;
                DateTime? dataEmissao;

                // ValidarCompraNaoFiscal throws instead of returning false, so the catch below
                // shows the reason.
                if (this.ValidarCompraNaoFiscal(out fornecedor, out tipoEntrada, out dataEmissao))
                {
                    this.CompraNaoFiscal = CompraNaoFiscalBusiness.IniciarCompraNaoFiscal(
                        new CompraNaoFiscalArgs()
                        {
                            Empresa = PageUtils.GetEmpresaLogada(this.Page),
                            Usuario = PageUtils.GetUsuarioLogado(this.Page),
                            Fornecedor = fornecedor,
                            TipoEntrada = tipoEntrada,
                            Data = dataEmissao.ToDateTime(),
                            NumeroPedido = this.txtNumeroPedido.Text,
                            Observacoes = this.txtObservacoes.Text,
                        });

                    this.HiddenCompraNaoFiscal.StatelessValue = EncryptUtils.Encrypt(this.CompraNaoFiscal.PrimaryKey);
                    this.hiddenEmpresa.StatelessValue = this.CompraNaoFiscal.Empresa.Id;
                    this.hiddenFornecedor.StatelessValue = this.CompraNaoFiscal.Fornecedor.Id;

                    this.txtCodigo.SetTextValue(this.CompraNaoFiscal.Id);
                    this.DisablePrimaryControls();
                    this.BloquearControles(false);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Replaces CompraNaoFiscal with the purchase found by the decrypted keys in
        /// HiddenCompraNaoFiscal, loading only the given columns.
        /// </summary>
        private void LoadCompraNaoFiscal(IEnumerable<Expression<Func<object>>> expressions)
        {
            this.CompraNaoFiscal = new CompraNaoFiscalVO();

            this.CompraNaoFiscal = EntityUtils.GetEntityByCriteria<CompraNaoFiscalVO>(this.CompraNaoFiscal,
                expressions,
                DetachedCriteria.NewFromKeys<CompraNaoFiscalVO>(this.CompraNaoFiscal,
                EncryptUtils.Decrypt((string)this.HiddenCompraNaoFiscal.StatelessValue)));
        }

        /// <summary>
        /// Recomputes totals and writes only the four total columns of the header. CompraNaoFiscal
        /// must already hold its keys, as each caller arranges.
        /// </summary>
        private void SaveCalculosCompraNaoFiscal()
        {
            this.CalcularTotais(this.CompraNaoFiscal);

            this.CompraNaoFiscal.MakeLoaded();

            EntityUtils.SaveSingleOperation(this.CompraNaoFiscal, () => this.CompraNaoFiscal.ValorTotalBruto,
                                                          () => this.CompraNaoFiscal.ValorTotalLiquido,
                                                          () => this.CompraNaoFiscal.DescontoProdutoValor,
                                                          () => this.CompraNaoFiscal.DescontoProdutoPercentual);
        }

        /// <summary>
        /// Copies totals from CompraNaoFiscalBusiness into the entity and the summary labels. The
        /// product discount percentage comes from gross total and discount, rounded to 2. It is
        /// forced to 0 when gross is 0, to avoid dividing by zero.
        /// </summary>
        private void CalcularTotais(CompraNaoFiscalVO compraNaoFiscal)
        {
            compraNaoFiscal.ValorTotalBruto = CompraNaoFiscalBusiness.GetValorTotalBruto(compraNaoFiscal);
            compraNaoFiscal.ValorTotalLiquido = CompraNaoFiscalBusiness.GetValorTotalLiquido(compraNaoFiscal);
            compraNaoFiscal.DescontoProdutoValor = CompraNaoFiscalBusiness.GetTotalDesconto(compraNaoFiscal);

            if (compraNaoFiscal.ValorTotalBruto > 0)
            {
                compraNaoFiscal.DescontoProdutoPercentual = FinancialsUtils.GetPercentualValue(compraNaoFiscal.ValorTotalBruto, compraNaoFiscal.DescontoProdutoValor).RoundD(2);
            }
            else
            {
                compraNaoFiscal.DescontoProdutoPercentual = 0;
            }

            this.QtdProdutos = CompraNaoFiscalBusiness.GetCountProdutos(compraNaoFiscal);
            this.QtdItens = CompraNaoFiscalBusiness.GetCountQuantidadeItems(compraNaoFiscal);

            this.lblDescontoValor.Text = compraNaoFiscal.DescontoProdutoValor.FormatDecimal();
            this.lblDescontoPercentual.Text = compraNaoFiscal.DescontoProdutoPercentual.FormatDecimal();
            this.lblQtdItens.Text = this.QtdItens.FormatDecimal();
            this.lblQtdProdutos.Text = this.QtdProdutos.FormatDecimal();
            this.lblTotal.Text = compraNaoFiscal.ValorTotalLiquido.FormatDecimal();
        }

        /// <summary>
        /// Reads supplier, entry type and issue date from the header fields, in that order. A
        /// missing value focuses its field and throws, so the method only ever returns true.
        /// </summary>
        public bool ValidarCompraNaoFiscal(out FornecedorVO fornecedor, out TipoEntradaDiversaEstoqueVO tipoEntrada, out DateTime? dataEmissao)
        {
            FornecedorVO fornecedorVO = new FornecedorVO();

            fornecedor = this.txtFornecedor.GetEntity<FornecedorVO>(ExpressionList.New<FornecedorVO>(() => fornecedorVO.Id));

            if (fornecedor == null)
            {
                this.txtFornecedor.Focus();
                throw new Exception("Selecione uma fornecedor para a entrada de estoque.");
            }

            TipoEntradaDiversaEstoqueVO tipoEntradaDiversaEstoqueVO = new TipoEntradaDiversaEstoqueVO();

            tipoEntrada = this.txtTipoEntrada.GetEntity<TipoEntradaDiversaEstoqueVO>(ExpressionList.New<TipoEntradaDiversaEstoqueVO>(() => tipoEntradaDiversaEstoqueVO.Id));

            if (tipoEntrada == null)
            {
                this.txtTipoEntrada.Focus();
                throw new Exception("Selecione um tipo de entrada de estoque.");
            }

            dataEmissao = this.txtDataEmissao.GetDateTime();

            if (!dataEmissao.HasValue)
            {
                this.txtDataEmissao.Focus();
                throw new Exception("Defina a data de emissão.");
            }

            return true;
        }

        /// <summary>
        /// Raised by the release control. It reads the entry type and, when that type is
        /// supervised, builds a supervised-entry release for this purchase and adds it to the
        /// control. Throws when no entry type is selected.
        /// </summary>
        private void VerificarLiberacoes()
        {
            TipoEntradaDiversaEstoqueVO tipoEntradaDiversaEstoqueVO = new TipoEntradaDiversaEstoqueVO();

            var tipoEntrada = this.txtTipoEntrada.GetEntity<TipoEntradaDiversaEstoqueVO>(
                ExpressionList.New<TipoEntradaDiversaEstoqueVO>(
                    () => tipoEntradaDiversaEstoqueVO.Id,
                    () => tipoEntradaDiversaEstoqueVO.Descricao,
                    () => tipoEntradaDiversaEstoqueVO.IsSupervisionado));

            if (tipoEntrada == null)
            {
                this.txtTipoEntrada.Focus();
                throw new Exception("Selecione um tipo de entrada");
            }

            if (tipoEntrada.IsSupervisionado)
            {
                CompraNaoFiscalVO compraNaoFiscalVO = new CompraNaoFiscalVO();

                // Only the net total is loaded. The entry type from the form is attached so the
                // release reflects the current selection.
                CompraNaoFiscalVO compraNaoFiscal = EntityUtils.FillEntity<CompraNaoFiscalVO>(compraNaoFiscalVO,
                    EncryptUtils.Decrypt(this.HiddenCompraNaoFiscal.StatelessValue.FormatString()),
                    ExpressionList.New<CompraNaoFiscalVO>(() => compraNaoFiscalVO.ValorTotalLiquido));

                compraNaoFiscal.TipoEntrada = tipoEntrada;

                this.OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.EntradaEstoqueSupervisionada(compraNaoFiscal));
            }
        }

        /// <summary>
        /// Final confirmation: clears releases from earlier attempts, then has the control raise
        /// its VerificarLiberacoes event, handled by VerificarLiberacoes.
        /// </summary>
        public void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                this.OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Completes the entry once the release control accepts. It requires a started purchase, a
        /// valid header, at least one product and a positive net total. It then saves the header as
        /// Confirmada, computes expenses, profit and taxes, prints the purchase and closes the tab.
        /// </summary>
        public void LiberarEntradaEstoque()
        {
            try
            {
                if (Veltatec.Base.Utils.StringUtils.IsEmpty(this.HiddenCompraNaoFiscal.StatelessValue.FormatString()))
                {
                    throw new Exception("Entrada de estoque não iniciada.");
                }

                FornecedorVO fornecedor;
                TipoEntradaDiversaEstoqueVO tipoEntrada;
                DateTime? dataEmissao;

                ValidarCompraNaoFiscal(out fornecedor, out tipoEntrada, out dataEmissao);

                this.CompraNaoFiscal = new CompraNaoFiscalVO();

                this.CompraNaoFiscal.SetPrimaryKey(EncryptUtils.Decrypt(this.HiddenCompraNaoFiscal.StatelessValue.FormatString()));

                // Loaded here without a column list, because the entity is saved as a whole below.
                this.CompraNaoFiscal = EntityUtils.FillEntity<CompraNaoFiscalVO>(this.CompraNaoFiscal);

                if (CompraNaoFiscalBusiness.GetCountProdutos(this.CompraNaoFiscal) == 0)
                {
                    throw new Exception("Não é possível concluir uma entrada de estoque sem produtos.");
                }

                if (CompraNaoFiscal.ValorTotalLiquido <= 0)
                {
                    throw new Exception("Não é possível concluir uma entrada de estoque com valor total menor ou igual à R$0,00.");
                }

                // Supplier, entry type and dates are copied from the form only while
                // CompraNaoFiscalBusiness.IsFaturada is false. Data and DataHora both get the
                // issue date, and Hora gets its time of day.
                if (!CompraNaoFiscalBusiness.IsFaturada(this.CompraNaoFiscal))
                {
                    CompraNaoFiscal.Fornecedor = fornecedor;
                    CompraNaoFiscal.TipoEntrada = tipoEntrada;
                    CompraNaoFiscal.DataHora = dataEmissao.ToDateTime();
                    CompraNaoFiscal.Data = CompraNaoFiscal.DataHora;
                    CompraNaoFiscal.Hora = CompraNaoFiscal.DataHora.TimeOfDay;
                }

                // The order number is normalised through its integer value before saving.
                CompraNaoFiscal.NumeroPedido = this.txtNumeroPedido.GetIntegerValue().FormatInteger();
                CompraNaoFiscal.Observacoes = this.txtObservacoes.Text;
                CompraNaoFiscal.Estado = CompraNaoFiscalEstadoEnum.Confirmada;
                EntityUtils.SaveSingleOperation(this.CompraNaoFiscal);

                // Runs only after the confirmed header has been saved.
                CompraNaoFiscalBusiness.CalcularDespesasLucroImpostos(this.CompraNaoFiscal);

                ControlUtils.ShowMessageBox("Entrada de estoque concluída com sucesso.");

                // The report goes to the parent tab named by the TabId request value. That value
                // is encoded as a quoted JavaScript string so it can be embedded in the script.
                CompraNaoFiscalReportUtils.PrintCompraNaoFiscalTab(this.Page, "parent[" + System.Web.HttpUtility.JavaScriptStringEncode(Request["TabId"], true) + "]", CompraNaoFiscal);

                // Closes the hosting tab once everything is done.
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        #endregion

        #region Dados Produto

        /// <summary>
        /// When the hidden key is set, restricts the grid to this purchase's lines by purchase and
        /// company id, both taken from the decrypted key. CompraNaoFiscal is left holding only that
        /// key.
        /// </summary>
        private void gridProdutos_PrepareGridFilters()
        {
            CompraNaoFiscalItemVW compraNaoFiscalItem = new CompraNaoFiscalItemVW();

            if (!Veltatec.Base.Utils.StringUtils.IsEmpty(this.HiddenCompraNaoFiscal.StatelessValue.FormatString()))
            {
                this.CompraNaoFiscal = new CompraNaoFiscalVO();
                this.CompraNaoFiscal.SetPrimaryKey(EncryptUtils.Decrypt(this.HiddenCompraNaoFiscal.StatelessValue.FormatString()));

                this.gridProdutos.AddPreFilter(() => compraNaoFiscalItem.CompraNaoFiscal.Id, this.CompraNaoFiscal.Id);
                this.gridProdutos.AddPreFilter(() => compraNaoFiscalItem.CompraNaoFiscal.Empresa.Id, this.CompraNaoFiscal.Empresa.Id);
            }
        }

        /// <summary>
        /// Defines the line grid: no paging, ordered by line id, and loaded only on an explicit
        /// Reload because AutoLoad is off. Columns cover codes, description, unit value, product
        /// and final discounts, quantity with four decimals, and total.
        /// </summary>
        private void gridProdutos_FrmLoad(ConsultaEventArgs args)
        {
            CompraNaoFiscalItemVW compraNaoFiscalItemVW = new CompraNaoFiscalItemVW();
            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = compraNaoFiscalItemVW;
            args.GridPanel.EntityType = compraNaoFiscalItemVW.GetType();
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => compraNaoFiscalItemVW.Id);
            args.GridPanel.FooterToolBar.Visible = false;

            args.GridPanel.SearchConfig.AddColumn(() => compraNaoFiscalItemVW.Id, new ColumnMetaData() { Sortable = true, Header = "Código", Width = 15, Renderer = new IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => compraNaoFiscalItemVW.Ean, new ColumnMetaData() { Sortable = true, Header = "Ean", Width = 15, Renderer = new TextRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => compraNaoFiscalItemVW.ProdutoEmbalagem.Id, new ColumnMetaData() { Sortable = true, Header = "Embalagem", Width = 15, Renderer = new IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => compraNaoFiscalItemVW.Descricao, new ColumnMetaData() { Sortable = true, Header = "Descrição", Width = 35, Renderer = new TextRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => compraNaoFiscalItemVW.ValorUnitarioBruto, new ColumnMetaData() { Header = "Valor Un.", Width = 20, Renderer = new DoubleRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => compraNaoFiscalItemVW.DescontoProdutoValor, new ColumnMetaData() { Header = "Desconto", Width = 20, Renderer = new DoubleRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => compraNaoFiscalItemVW.DescontoValor, new ColumnMetaData() { Header = "Desc. Final", Width = 20, Renderer = new DoubleRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => compraNaoFiscalItemVW.Quantidade, new ColumnMetaData() { Sortable = true, Header = "Qtde", Width = 15, Renderer = new DoubleRenderer("0.0000") });
            args.GridPanel.SearchConfig.AddColumn(() => compraNaoFiscalItemVW.ValorTotalLiquido, new ColumnMetaData() { Sortable = true, Header = "Total", Width = 15 });
        }
        #endregion

        #region Propriedade Master
        /// <summary>
        /// Typed access to the master page; the cast throws an InvalidCastException if the master
        /// is of another type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return (WMGenericBase)base.Master;
            }
        }

        #endregion
    }
}
