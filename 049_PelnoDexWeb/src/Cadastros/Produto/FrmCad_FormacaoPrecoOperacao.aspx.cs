/*
 * Lets a user build, calculate and save the price formation of one product package in one price
 * table. Page_Load subscribes the server handlers on every request. On first load it either opens
 * a saved formation from an encrypted key or starts a new one from an encrypted product id, then
 * fills the package combo and the price table. Picking a package or a table runs
 * ProcessarCarregamentoPrecoCompleto, which loads the saved formation or the tax rule's rates.
 * Values are recalculated in the browser by the registered calcularFormacaoPreco script or on the
 * server by CalcularValores through TributacaoBusiness, and a hidden 0/1 flag shared by both paths
 * and by the change listeners gates saving. Each SaveFormacaoPreco call, also used for cloning
 * into other tables, writes the formation, a history record and package updates in one
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.Util;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Business.Cadastros.Produto;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Business.Cadastros.Financeiro;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using Veltatec.Serialization.Serializers;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Util;

namespace PelnoDex.Web.Cadastros.Produto
{
    public partial class FrmCad_FormacaoPrecoOperacao : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        #region EVENTOS E PROPRIEDADES
        /// <summary>
        /// Casts the page's master to WMGenericBase so members of that master type can be reached
        /// here; the cast throws InvalidCastException if the page is placed under a master of
        /// another type.
        /// </summary>
        public PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master => (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)base.Master;
        /// <summary>
        /// Read from the OperacaoTipo query string on every request; when that key is absent the
        /// property keeps the enum's default value.
        /// </summary>
        protected PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum OperacaoTipo { get; set; }

        /// <summary>
        /// Client call attached to the blur event of the computed fields; it invokes the function
        /// of the same name that ConfigureBlurListeners registers as a startup script, so the
        /// constant and the script must keep that name in step.
        /// </summary>
        private const string BlurGenericListener = "calcularFormacaoPreco();";

        #region ** EVENTOS FORM **
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            if (Request.QueryString["OperacaoTipo"] != null)
            {
                // Enum.Parse matches a member name or numeric string and throws ArgumentException
                // for an unknown one; nothing here catches it, so a bad value aborts the page
                // load.
                OperacaoTipo = (PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum)Enum.Parse(typeof(PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum), Request.QueryString["OperacaoTipo"]);
            }

            // ASP.NET does not keep server-side handler subscriptions across postbacks, so every
            // DirectClick, DirectSelect and SearchComplete subscription below sits outside the
            // IsPostBack check and is repeated on each request; moving one inside that check would
            // leave postbacks without that handler.
            btnCalcularValores.DirectClick += BtnCalcularValores_Click;

            // Blank instances that act as roots for the binding lambdas below; in the edit branch
            // formacaoPreco is replaced by the loaded record, and the DataAlteracao check near the
            // end reads whichever instance is current at that point.
            var formacaoPreco = new FormacaoPrecoVO();
            var produto = new ProdutoVO();

            txtProduto.SetDataColumn(() => produto);
            txtProduto.Template = PelnoDex.Web.Util.RepositoryUtils.Template.ProdutoMarca;
            txtProduto.DefaultTextControl = txtProdutoDescricao;
            txtProduto.ConsultaUrl = "~/Cadastros/Produto/FrmCad_Produto.aspx";
            // Trigger click and special key both go to the shared consultation handlers with the
            // ConsultaUrl set above; the price table and tax rule fields get the same pair of
            // handlers.
            txtProduto.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProduto.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // After a search the field uses btnProdutoSearchComplete as its follow-up button; its
            // click handler and txtProduto_SearchComplete both end in CarregarEmbalagens, so the
            // package list always follows the chosen product.
            txtProduto.BtnAfterSearch = btnProdutoSearchComplete;
            txtProduto.SearchComplete += txtProduto_SearchComplete;
            btnProdutoSearchComplete.DirectClick += btnProdutoSearchComplete_Click;

            if (!IsPostBack)
            {
                // Client hook set once on first load: clearing the product field empties the
                // package combo's store, so packages of the previous product cannot stay
                // selectable.
                ControlUtils.Call(txtProduto.ClientID + ".afterClearEntity = function () { " + cmbEmbalagens.ClientID + ".store.removeAll(); }");
            }

            // Selecting a package posts back to cmbEmbalagens_Select, which reloads the saved
            // formation or, when there is none, the package's tax rule for the table currently
            // chosen.
            cmbEmbalagens.DirectSelect += cmbEmbalagens_Select;
            cmbEmbalagens.AddEventBlockScreen(cmbEmbalagens.DirectEvents.Select);
            // inicialização dos campos de  taela de preço
            txtTabelaPreco.SetDataColumn(() => formacaoPreco.TabelaPreco);
            // The price table lookup is wired the same way as the product one; its search event
            // and btnTabelaPrecoAtualizar both run ProcessarCarregamentoPrecoCompleto for the
            // package already selected in the combo.
            txtTabelaPreco.DefaultTextControl = txtTabelaPrecoDescricao;
            txtTabelaPreco.ConsultaUrl = "~/Cadastros/Produto/FrmCad_TabelaPreco.aspx";
            txtTabelaPreco.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtTabelaPreco.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            txtTabelaPreco.BtnAfterSearch = btnTabelaPrecoAtualizar;
            txtTabelaPreco.SearchComplete += txtTabelaPreco_SearchComplete;
            btnTabelaPrecoAtualizar.DirectClick += btnTabelaPrecoAtualizar_Click;

            // Bound through formacaoPreco.ProdutoEmbalagem.RegraTributaria; a search here or a
            // click on btnRegraTributariaAtualizar runs CarregarTributos for the selected package,
            // which copies the rule's rates into the rate boxes and then triggers the client
            // calculation.
            txtRegraTributaria.SetDataColumn(() => formacaoPreco.ProdutoEmbalagem.RegraTributaria);
            txtRegraTributaria.DefaultTextControl = txtRegraTributariaDescricao;
            txtRegraTributaria.ConsultaUrl = "~/Cadastros/EFD/FrmCad_RegraTributaria.aspx";
            txtRegraTributaria.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtRegraTributaria.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            txtRegraTributaria.BtnAfterSearch = btnRegraTributariaAtualizar;
            txtRegraTributaria.SearchComplete += txtRegraTributaria_SearchComplete;
            btnRegraTributariaAtualizar.DirectClick += btnAtualizarTributos_Click;
            // Each tooltip gets an ID built from its button's ID so it has a fixed ClientID; both
            // the client script and CalcularValores reach it as ToolTips[0], so it has to stay the
            // first tooltip added to its button.
            var tt_desc_icms_entrada = new Ext.Net.ToolTip();
            tt_desc_icms_entrada.ID = btnDescricaoIcmsEntrada.ID + "_tooltip";
            tt_desc_icms_entrada.DismissDelay = 0; // exibe infinitamente
            btnDescricaoIcmsEntrada.ToolTips.Add(tt_desc_icms_entrada);

            var tt_desc_icmsst_entrada = new Ext.Net.ToolTip();
            tt_desc_icmsst_entrada.ID = btnDescricaoIcmsStEntrada.ID + "_tooltip";
            tt_desc_icmsst_entrada.DismissDelay = 0; // exibe infinitamente
            btnDescricaoIcmsStEntrada.ToolTips.Add(tt_desc_icmsst_entrada);

            var tt_desc_icms_saida = new Ext.Net.ToolTip();
            tt_desc_icms_saida.ID = btnDescricaoIcmsSaida.ID + "_tooltip";
            tt_desc_icms_saida.DismissDelay = 0; // exibe infinitamente
            btnDescricaoIcmsSaida.ToolTips.Add(tt_desc_icms_saida);

            // Percentuais entrada
            txtPrecoCompra.Listeners.Change.Handler = TxtOnChangeHandler();
            // The purchase price, the four entry percentages and the profit inputs get
            // TxtOnChangeHandler, so any edit to them puts hiddenIsValoresCalculados back to 0 and
            // ValidateFormFields rejects a save until values are calculated again.
            txtFreteEntradaPercentual.Listeners.Change.Handler = TxtOnChangeHandler();
            txtOutrasDespesasEntradaPercentual.Listeners.Change.Handler = TxtOnChangeHandler();
            txtDescontoEntradaPercentual.Listeners.Change.Handler = TxtOnChangeHandler();

            // Demais valores
            txtCustoFuncionalPercentual.Listeners.Change.Handler = TxtOnChangeHandler();
            txtComissaoPercentual.Listeners.Change.Handler = TxtOnChangeHandler();
            txtLucroPercentual.Listeners.Change.Handler = TxtOnChangeHandler();
            // The suggested sale price is in this group too, so typing a target price also
            // invalidates the last calculation.
            txtPrecoVendaSugerido.Listeners.Change.Handler = TxtOnChangeHandler();
            
            // Appends the client script from GetDestroyParentControl to the click listener; the
            // back button has no server handler.
            btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");

            // These three buttons drive the clone window whose checkboxes
            // CarregaWindowClonaFormacaoPreco builds at the end of Page_Load.
            btnClonarFormacaoPreco.DirectClick += BtnClonarFormacaoPreco_DirectClick;
            btnConfirmarCloneFormacaoPreco.DirectClick += BtnConfirmarCloneFormacaoPreco_DirectClick;
            btnCancelarCloneFormacaoPreco.DirectClick += BtnCancelarCloneFormacaoPreco_DirectClick;

            // Both values arrive encrypted and are decrypted on every request, but only the
            // first-load branch below uses them; a missing query key leaves the variable null.
            Int32? produtoId = null;
            string produtoEmbalagemPrimaryKey = null;

            if (Request.QueryString["Produto"] != null)
            {
                // The decrypted text is converted with ToInteger and later used to find a package
                // belonging to that product.
                produtoId = EncryptUtils.Decrypt(Request.QueryString["Produto"]).ToInteger();
            }

            if (Request.QueryString["ProdutoEmbalagemPrimaryKey"] != null)
            {
                // Key of the package to preselect in the new-formation path; null there means the
                // first package in the combo.
                produtoEmbalagemPrimaryKey = EncryptUtils.Decrypt(Request.QueryString["ProdutoEmbalagemPrimaryKey"]);
            }
            
            // First-load setup only; on postbacks the controls keep their state, and only the
            // handlers above and the clone window are rebuilt.
            if (!IsPostBack)
            {
                // Sets keyboard flow: leaving the tax rule moves to the purchase price, and
                // leaving the wholesale price moves to Confirm.
                txtRegraTributaria.NextComponentFocus = txtPrecoCompra;
                txtPrecoAtacado.NextComponentFocus = btnConfirmar;

                // Starts as not calculated. Convert.ToInt32(false) is 0 and Convert.ToInt32(true)
                // is 1, the same 0/1 values that the client script and TxtOnChangeHandler write
                // into this hidden field.
                hiddenIsValoresCalculados.StatelessValue = Convert.ToInt32(false);

                #region ** EDIÇÃO DE PREÇO **
                // Edit path. A PrimaryKey query value wins over Produto: the formation is loaded
                // with its table, package, product and unit, and the lookup fields are filled from
                // it without firing their search events.
                if (Request.QueryString["PrimaryKey"] != null)
                {
                    var primaryKey = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);

                    // Fetches only the listed columns for the record whose key matches the
                    // decrypted PrimaryKey.
                    formacaoPreco = EntityUtils.GetEntityByCriteria(
                        formacaoPreco,
                        ExpressionList.New(
                            () => formacaoPreco,
                            () => formacaoPreco.TabelaPreco.Id,
                            () => formacaoPreco.TabelaPreco.Descricao,
                            () => formacaoPreco.ProdutoEmbalagem,
                            () => formacaoPreco.ProdutoEmbalagem.Produto.Id,
                            () => formacaoPreco.ProdutoEmbalagem.Produto.Descricao,
                            () => formacaoPreco.ProdutoEmbalagem.ProdutoUnidade.Sigla
                            ),
                        DetachedCriteria.NewFromKeys(formacaoPreco, primaryKey)
                    );

                    // SearchEntityWithoutSearch fills the lookup fields from entities already in
                    // memory, so no search round trip or SearchComplete handler is involved.
                    txtTabelaPreco.SearchEntityWithoutSearch(formacaoPreco.TabelaPreco);
                    txtProduto.SearchEntityWithoutSearch(formacaoPreco.ProdutoEmbalagem.Produto);

                    // Fills the combo with the formation's own package preselected; that ends in
                    // ProcessarCarregamentoPrecoCompleto, which loads this same formation into the
                    // numeric fields through CarregarFormacaoPreco.
                    CarregarEmbalagens(formacaoPreco.ProdutoEmbalagem.PrimaryKey);

                    // The product is locked in both load paths, so on this screen only the package
                    // and the price table can change.
                    txtProduto.Disabled = true;
                }
                #endregion

                #region ** NOVA FORMAÇÃO DE PREÇO **
                else if (produtoId != null)
                {
                    // New-formation path, taken only when PrimaryKey is absent and Produto was
                    // given: one package of the product is fetched, limited to one row, just to
                    // obtain the product's id and description.
                    var produtoEmbalagem = new ProdutoEmbalagemVO();
                    produtoEmbalagem = EntityUtils.GetAll(
                            produtoEmbalagem,
                            ExpressionList.New(
                                () => produtoEmbalagem.Produto.Id,
                                () => produtoEmbalagem.Produto.Descricao
                            ),
                            DetachedCriteria.New(
                                () => produtoEmbalagem.Produto.Id == produtoId
                            ),
                            1 // limite
                        )
                        .FirstOrDefault();

                    #region ** Tabela de Preço **
                    // Throws when the company has no default price table, and Page_Load does not
                    // catch it. It has to run before CarregarEmbalagens, because loading the
                    // package reads the price table field to decide between a saved formation and
                    // the rule.
                    CarregarTabelaPrecoPadrao();
                    #endregion
                    #region ** Produto **
                    // When the product has no package the lookup yields null and the
                    // null-conditional passes null to the field.
                    txtProduto.SearchEntityWithoutSearch(produtoEmbalagem?.Produto);
                    #endregion
                    #region ** Embalagens **
                    // A null ProdutoEmbalagemPrimaryKey selects the first package in the combo;
                    // otherwise the package named in the query string is selected.
                    CarregarEmbalagens(produtoEmbalagemPrimaryKey);
                    #endregion
                    txtProduto.Disabled = true;
                }
                #endregion
                #region ** MODO DETALHAR **
                // Detail mode is view only: Confirm, rule refresh and server calculation are
                // disabled and every field inside pnlFormacaoPreco is disabled as well.
                if (OperacaoTipo == PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum.Detalhar)
                {
                    btnConfirmar.Disabled = true;
                    btnRegraTributariaAtualizar.Disabled = true;
                    btnCalcularValores.Disabled = true;

                    ControlUtils.HabilitaTodosOsCamposNoContainer(pnlFormacaoPreco, false);
                }
                #endregion
                #region ** MODO EDITAR **
                if (OperacaoTipo == PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum.Editar)
                {
                    // A saved formation being edited counts as already calculated, so it can be
                    // confirmed again without recalculating; any change listener puts the flag
                    // back to 0.
                    hiddenIsValoresCalculados.StatelessValue = Convert.ToInt32(true);
                }
                #endregion
                #region ** ALTERAÇÃO DE PREÇO **
                // Only the edit path loads a record, so for a new formation DataAlteracao stays
                // null on the blank instance and the panel keeps its title; otherwise the title
                // shows the date as day/month/year.
                if (formacaoPreco.DataAlteracao != null)
                {
                    pnlFormacaoPreco.Title = $"Preço alterado em {formacaoPreco.DataAlteracao.Value.ToString("dd/MM/yyyy")}";
                }
                #endregion

                // Blur recalculation and the calcularFormacaoPreco script are registered once, on
                // first load; postbacks use what is already in the browser.
                ConfigureBlurListeners();
            }

            // Runs on every request, first load or postback, because the clone checkboxes are
            // added dynamically and must exist again before ASP.NET can read their posted checked
            // state.
            CarregaWindowClonaFormacaoPreco();
        }
        #endregion

        #region ** EVENTOS CAMPOS **

        /// <summary>
        /// Adds BlurGenericListener to the purchase price, the value fields and the profit and
        /// result fields, so leaving any of them recalculates in the browser. It then links four
        /// percentage/value pairs to the purchase price and registers the calcularFormacaoPreco
        /// function, which gathers the inputs into a TributacaoArgs object, passes it to the client
        /// CalcularValores, writes the results into the fields and tooltips, and sets the
        /// calculated flag to 1.
        /// </summary>
        private void ConfigureBlurListeners()
        {
            txtPrecoCompra.AddBlurListener(BlurGenericListener);
            txtFreteEntradaValor.AddBlurListener(BlurGenericListener);
            txtOutrasDespesasEntradaValor.AddBlurListener(BlurGenericListener);

            txtDescontoEntradaValor.AddBlurListener(BlurGenericListener);
            txtAliquotaIcmsEntradaValor.AddBlurListener(BlurGenericListener);
            txtIcmsDesoneradoEntradaValor.AddBlurListener(BlurGenericListener);
            txtAliquotaReducaoIcmsEntradaValor.AddBlurListener(BlurGenericListener);
            txtAliquotaReducaoIcmsStEntradaValor.AddBlurListener(BlurGenericListener);
            txtAliquotaIcmsStEntradaValor.AddBlurListener(BlurGenericListener);
            txtMvaEntradaValor.AddBlurListener(BlurGenericListener);
            txtPautaEntradaValor.AddBlurListener(BlurGenericListener);
            txtFcpStEntradaValor.AddBlurListener(BlurGenericListener);
            txtAliquotaIpiEntradaValor.AddBlurListener(BlurGenericListener);
            txtAliquotaPisEntradaValor.AddBlurListener(BlurGenericListener);
            txtAliquotaCofinsEntradaValor.AddBlurListener(BlurGenericListener);
            txtPrecoEfetivoDeCompra.AddBlurListener(BlurGenericListener);
            txtPrecoCusto.AddBlurListener(BlurGenericListener);

            txtAliquotaSimplesSaidaValor.AddBlurListener(BlurGenericListener);
            txtImpostoRendaValor.AddBlurListener(BlurGenericListener);
            txtAliquotaCsllValor.AddBlurListener(BlurGenericListener);
            txtAliquotaCppValor.AddBlurListener(BlurGenericListener);
            txtAliquotaIcmsSaidaValor.AddBlurListener(BlurGenericListener);
            txtAliquotaReducaoIcmsSaidaValor.AddBlurListener(BlurGenericListener);
            txtAliquotaIpiSaidaValor.AddBlurListener(BlurGenericListener);
            txtAliquotaPisSaidaValor.AddBlurListener(BlurGenericListener);
            txtAliquotaCofinsSaidaValor.AddBlurListener(BlurGenericListener);

            txtFreteFaturamentoEntradaValor.AddBlurListener(BlurGenericListener);
            txtImpostosFaturamentoEntradaValor.AddBlurListener(BlurGenericListener);
            txtOutrosFaturamentoEntradaValor.AddBlurListener(BlurGenericListener);

            txtCustoFuncionalValor.AddBlurListener(BlurGenericListener);
            txtCustoFuncionalPercentual.AddBlurListener(BlurGenericListener);
            txtComissaoValor.AddBlurListener(BlurGenericListener);
            txtComissaoPercentual.AddBlurListener(BlurGenericListener);
            txtLucroValor.AddBlurListener(BlurGenericListener);
            txtLucroPercentual.AddBlurListener(BlurGenericListener);
            txtLucroAtacadoValor.AddBlurListener(BlurGenericListener);
            txtLucroAtacadoPercentual.AddBlurListener(BlurGenericListener);

            txtPrecoEquilibrioFiscal.AddBlurListener(BlurGenericListener);
            txtPrecoEquilibrio.AddBlurListener(BlurGenericListener);
            txtMarkUp.AddBlurListener(BlurGenericListener);
            txtPrecoVenda.AddBlurListener(BlurGenericListener);
            txtPrecoVendaSugerido.AddBlurListener(BlurGenericListener);
            txtPrecoAtacado.AddBlurListener(BlurGenericListener);
            txtPrecoAtacadoSugerido.AddBlurListener(BlurGenericListener);


            // textBoxVincularPorcentagem is called with the purchase price, a percentage box and
            // its value box for freight, other expenses, discount and desonerated ICMS; these are
            // the value boxes that the script reads back as inputs.
            ControlUtils.Call($@"
                textBoxVincularPorcentagem({txtPrecoCompra.ClientID}, {txtFreteEntradaPercentual.ClientID},{txtFreteEntradaValor.ClientID});
                textBoxVincularPorcentagem({txtPrecoCompra.ClientID}, {txtOutrasDespesasEntradaPercentual.ClientID},{txtOutrasDespesasEntradaValor.ClientID});
                textBoxVincularPorcentagem({txtPrecoCompra.ClientID}, {txtDescontoEntradaPercentual.ClientID},{txtDescontoEntradaValor.ClientID});
                textBoxVincularPorcentagem({txtPrecoCompra.ClientID}, {txtIcmsDesoneradoEntradaPercentual.ClientID},{txtIcmsDesoneradoEntradaValor.ClientID});
            ");

            // C# interpolation embeds each control's ClientID, so the script refers to the
            // rendered components directly; doubled braces produce the literal JavaScript braces.
            // RegimeFiscal is evaluated on the server while the string is built, so a change to
            // the company's fiscal regime reaches the browser only after the page is loaded again.
            // SaidaCstIcms reads the CstIcmsSaida property that CarregarFormacaoPreco sets on the
            // rule field, not a text box.
            var script = $@"
                    var calcularFormacaoPreco = function () {{
                        var formacaoPrecoArgs = new TributacaoArgs({{
                                PrecoInicial : {txtPrecoCompra.ClientID}.getDecimalValue(),
                                PrecoVendaSugerido : {txtPrecoVendaSugerido.ClientID}.getDecimalValue(),
                                PrecoAtacadoSugerido : {txtPrecoAtacadoSugerido.ClientID}.getDecimalValue(),

                                //PERCENTUAIS ENTRADA
                                EntradaFreteValor : {txtFreteEntradaValor.ClientID}.getDecimalValue(),
                                EntradaOutrasDespesasValor : {txtOutrasDespesasEntradaValor.ClientID}.getDecimalValue(),
                                EntradaDescontosValor : {txtDescontoEntradaValor.ClientID}.getDecimalValue(),
                                EntradaIcmsPercentual : {txtAliquotaIcmsEntradaPercentual.ClientID}.getDecimalValue(),
                                EntradaIcmsDesoneradoValor : {txtIcmsDesoneradoEntradaValor.ClientID}.getDecimalValue(),
                                EntradaIcmsCreditoStPercentual : {txtAliquotaIcmsStCreditoEntradaPercentual.ClientID}.getDecimalValue(),
                                EntradaReducaoIcmsPercentual : {txtAliquotaReducaoIcmsEntradaPercentual.ClientID}.getDecimalValue(),
                                EntradaReducaoIcmsStPercentual : {txtAliquotaReducaoIcmsStEntradaPercentual.ClientID}.getDecimalValue(),
                                EntradaIcmsStPercentual : {txtAliquotaIcmsStEntradaPercentual.ClientID}.getDecimalValue(),
                                EntradaIcmsStValor : {txtAliquotaIcmsStEntradaValor.ClientID}.getDecimalValue(),
                                EntradaFcpStValor : {txtFcpStEntradaValor.ClientID}.getDecimalValue(),
                                EntradaMvaStPercentual : {txtMvaEntradaPercentual.ClientID}.getDecimalValue(),
                                EntradaPautaValor : {txtPautaEntradaValor.ClientID}.getDecimalValue(),
                                EntradaIpiPercentual : {txtAliquotaIpiEntradaPercentual.ClientID}.getDecimalValue(),
                                EntradaPisPercentual : {txtAliquotaPisEntradaPercentual.ClientID}.getDecimalValue(),
                                EntradaCofinsPercentual : {txtAliquotaCofinsEntradaPercentual.ClientID}.getDecimalValue(),
                                EntradaFreteFaturamentoValor : {txtFreteFaturamentoEntradaValor.ClientID}.getDecimalValue(),
                                EntradaImpostosFaturamentoValor : {txtImpostosFaturamentoEntradaValor.ClientID}.getDecimalValue(),
                                EntradaOutrosFaturamentoValor : {txtOutrosFaturamentoEntradaValor.ClientID}.getDecimalValue(),
                                
                                //PERCENTUAIS SAIDA
                                SaidaAliquotaSimples : {txtAliquotaSimplesSaidaPercentual.ClientID}.getDecimalValue(),
                                ImpostoRendaPercentual : {txtImpostoRendaPercentual.ClientID}.getDecimalValue(),
                                CsllPercentual : {txtAliquotaCsllPercentual.ClientID}.getDecimalValue(),
                                CppPercentual : {txtAliquotaCppPercentual.ClientID}.getDecimalValue(),
                                SaidaCstIcms : {txtRegraTributaria.ClientID}.CstIcmsSaida,
                                SaidaIcmsPercentual : {txtAliquotaIcmsSaidaPercentual.ClientID}.getDecimalValue(),
                                SaidaReducaoIcmsPercentual : {txtAliquotaReducaoIcmsSaidaPercentual.ClientID}.getDecimalValue(),
                                SaidaReducaoIcmsStPercentual : {txtAliquotaReducaoIcmsStSaidaPercentual.ClientID}.getDecimalValue(),
                                SaidaIcmsCreditoStPercentual : {txtAliquotaIcmsStCreditoSaidaPercentual.ClientID}.getDecimalValue(),
                                SaidaIcmsStPercentual : {txtAliquotaIcmsStSaidaPercentual.ClientID}.getDecimalValue(),
                                SaidaMvaStPercentual : {txtMvaSaidaPercentual.ClientID}.getDecimalValue(),
                                SaidaPautaValor : {txtPautaSaidaValor.ClientID}.getDecimalValue(),
                                SaidaIpiPercentual : {txtAliquotaIpiSaidaPercentual.ClientID}.getDecimalValue(),
                                SaidaPisPercentual : {txtAliquotaPisSaidaPercentual.ClientID}.getDecimalValue(),
                                SaidaCofinsPercentual : {txtAliquotaCofinsSaidaPercentual.ClientID}.getDecimalValue(),

                                //PERCENTUAIS LUCRO/APURACAO
                                CustoFuncionalPercentual : {txtCustoFuncionalPercentual.ClientID}.getDecimalValue(),
                                ComissaoPercentual : {txtComissaoPercentual.ClientID}.getDecimalValue(),
                                LucroPercentual : {txtLucroPercentual.ClientID}.getDecimalValue(),
                                LucroAtacadoPercentual : {txtLucroAtacadoPercentual.ClientID}.getDecimalValue(),
                                RegimeFiscal : {PelnoDex.Business.Preferencias.Empresa.EFD.PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(PageUtils.GetEmpresaLogada(Page)).Id.ToInteger()}
                        }});

                        var tributacaoResult = CalcularValores(formacaoPrecoArgs);

                        //ATRIBUICAO VALORES ENTRADA
                        {txtFreteEntradaValor.ClientID}.setDecimalValue(tributacaoResult.EntradaFreteValor);
                        {txtOutrasDespesasEntradaValor.ClientID}.setDecimalValue(tributacaoResult.EntradaOutrasDespesasValor);
                        {txtDescontoEntradaValor.ClientID}.setDecimalValue(tributacaoResult.EntradaDescontosValor);
                        {txtAliquotaIcmsEntradaValor.ClientID}.setDecimalValue(tributacaoResult.EntradaIcmsValor);
                        {txtIcmsDesoneradoEntradaValor.ClientID}.setDecimalValue(tributacaoResult.EntradaIcmsDesoneradoValor);
                        {txtAliquotaReducaoIcmsEntradaValor.ClientID}.setDecimalValue(tributacaoResult.EntradaReducaoIcmsValor);
                        {txtIcmsDesoneradoEntradaPercentual.ClientID}.setDecimalValue(tributacaoResult.EntradaIcmsDesoneradoPercentual);

                        {txtAliquotaReducaoIcmsStEntradaValor.ClientID}.setDecimalValue(tributacaoResult.EntradaReducaoIcmsStValor);
                        {txtMvaEntradaValor.ClientID}.setDecimalValue(tributacaoResult.EntradaMvaStValor);
                        {txtPautaEntradaValor.ClientID}.setDecimalValue(formacaoPrecoArgs.EntradaPautaValor);
                        {txtAliquotaIcmsStEntradaValor.ClientID}.setDecimalValue(tributacaoResult.EntradaIcmsStValor);

                        {txtFcpStEntradaValor.ClientID}.setDecimalValue(formacaoPrecoArgs.EntradaFcpStValor);
                        {txtAliquotaIpiEntradaValor.ClientID}.setDecimalValue(tributacaoResult.EntradaIpiValor);
                        {txtAliquotaPisEntradaValor.ClientID}.setDecimalValue(tributacaoResult.EntradaPisValor);
                        {txtAliquotaCofinsEntradaValor.ClientID}.setDecimalValue(tributacaoResult.EntradaCofinsValor);

                        {txtPrecoEfetivoDeCompra.ClientID}.setDecimalValue(tributacaoResult.PrecoEfetivoDeCompra);
                        {txtPrecoCusto.ClientID}.setDecimalValue(tributacaoResult.PrecoCusto);

                        //ATRIBUICAO VALORES SAIDA
                        {txtAliquotaSimplesSaidaValor.ClientID}.setDecimalValue(tributacaoResult.SaidaSimplesValor);
                        {txtImpostoRendaValor.ClientID}.setDecimalValue(tributacaoResult.ImpostoRendaValor);
                        {txtAliquotaCsllValor.ClientID}.setDecimalValue(tributacaoResult.CsllValor);
                        {txtAliquotaCppValor.ClientID}.setDecimalValue(tributacaoResult.CppValor);
                        {txtAliquotaIcmsSaidaValor.ClientID}.setDecimalValue(tributacaoResult.SaidaIcmsValor);
                        {txtAliquotaReducaoIcmsSaidaValor.ClientID}.setDecimalValue(tributacaoResult.SaidaReducaoIcmsValor);
                        {txtAliquotaIpiSaidaValor.ClientID}.setDecimalValue(tributacaoResult.SaidaIpiValor);
                        {txtAliquotaPisSaidaValor.ClientID}.setDecimalValue(tributacaoResult.SaidaPisValor);
                        {txtAliquotaCofinsSaidaValor.ClientID}.setDecimalValue(tributacaoResult.SaidaCofinsValor);

                        //ATRIBUICAO VALORES LUCRO/APURAÇÃO
                        {txtCustoFuncionalValor.ClientID}.setDecimalValue(tributacaoResult.CustoFuncionalValor);
                        {txtComissaoValor.ClientID}.setDecimalValue(tributacaoResult.ComissaoValor);

                        //LUCRO
                        {txtLucroValor.ClientID}.setDecimalValue(tributacaoResult.LucroValor);
                        {txtLucroPercentual.ClientID}.setDecimalValue(tributacaoResult.LucroPercentual);
                        //LUCRO ATACADO
                        {txtLucroAtacadoValor.ClientID}.setDecimalValue(tributacaoResult.LucroAtacadoValor);
                        {txtLucroAtacadoPercentual.ClientID}.setDecimalValue(tributacaoResult.LucroAtacadoPercentual);

                        //DEMONSTRACAO
                        {txtPrecoEquilibrioFiscal.ClientID}.setDecimalValue(tributacaoResult.PrecoEquilibrioFiscal);
                        {txtPrecoEquilibrio.ClientID}.setDecimalValue(tributacaoResult.PrecoEquilibrio);
                        {txtMarkUp.ClientID}.setDecimalValue(tributacaoResult.MarkUp);
                        {txtMarkUpPrecoCompra.ClientID}.setDecimalValue(tributacaoResult.MarkUpPrecoCompra);

                        {txtPrecoVenda.ClientID}.setDecimalValue(tributacaoResult.PrecoVenda);
                        {txtPrecoAtacado.ClientID}.setDecimalValue(tributacaoResult.PrecoAtacado);

                        SetTooltip({btnDescricaoIcmsEntrada.ToolTips[0].ClientID}, tributacaoResult.EntradaDescricaoIcms);
                        SetTooltip({btnDescricaoIcmsStEntrada.ToolTips[0].ClientID}, tributacaoResult.EntradaDescricaoIcmsSt);
                        SetTooltip({btnDescricaoIcmsSaida.ToolTips[0].ClientID}, tributacaoResult.SaidaDescricaoIcms);

                        {hiddenIsValoresCalculados.ClientID}.setValue(1);
                    }}
                ";

            // Registered under the key calcularFormacaoPreco for this page type and wrapped in
            // script tags by the final true argument; a second registration with the same type and
            // key in one request is ignored by ClientScriptManager.
            Page.ClientScript.RegisterStartupScript(GetType(), "calcularFormacaoPreco", script, true);
        }

        /// <summary>
        /// Builds the list of other price tables the formation can be cloned into. On first load,
        /// or when the hidden list is empty, it queries every table except the selected one, adds a
        /// checkbox per table and stores the list as zipped Base64 JSON in hiddenTabelasClonagem.
        /// On later postbacks it rebuilds the same checkboxes from that field without querying.
        /// </summary>
        private void CarregaWindowClonaFormacaoPreco()
        {
            if (!IsPostBack || String.IsNullOrEmpty(hiddenTabelasClonagem.StatelessValue.FormatString()))
            {
                // The clone button stays hidden unless at least one other table is found.
                btnClonarFormacaoPreco.Hidden = true; 
                // Runs after the load branches of Page_Load, so in the edit and new paths the
                // table field is already filled. The field text is read as a number and a value of
                // 0 stops here. Example: with table 3 selected and tables 1, 3 and 7 existing,
                // checkboxes are built for 1 and 7.
                Double tabelaPrecoId = ConvertibleUtils.ToDouble(txtTabelaPreco.Text);
                if (tabelaPrecoId == 0)
                    return;

                var tabelaPrecoVO = new TabelaPrecoVO();
                IList<TabelaPrecoVO> tabelasPreco = EntityUtils.GetAll(
                    tabelaPrecoVO,
                    ExpressionList.New(
                        () => tabelaPrecoVO.Id,
                        () => tabelaPrecoVO.Descricao
                    ),
                    DetachedCriteria.New(
                        () => tabelaPrecoVO.Id != tabelaPrecoId
                    )
                );

                // With no other table the hidden field stays empty, so the query runs again on the
                // next postback.
                if (tabelasPreco.Count == 0)
                    return;
                btnClonarFormacaoPreco.Hidden = false;
                var lst = new List<TabelaPrecoClone>();
                foreach (var tabelaPreco in tabelasPreco)
                {
                    // The id is kept as Double in both the struct and the checkbox ID, the same
                    // type the stored list restores on postbacks.
                    var id = Convert.ToDouble(tabelaPreco.Id);
                    AddTabelaClonar(tabelaPreco.PrimaryKey, id, tabelaPreco.Descricao);

                    lst.Add(new TabelaPrecoClone() { Id = id, Descricao = tabelaPreco.Descricao, PrimaryKey = tabelaPreco.PrimaryKey});
                }

                // Storing the list lets postbacks recreate the checkboxes with identical IDs,
                // texts and keys without another query.
                hiddenTabelasClonagem.StatelessValue = JsonSerializer.ToJson(lst).ZipToBase64String();

            }
            else
            {
                // Reverse of the first-load branch: unzip, deserialize and add one checkbox per
                // stored table, in the stored order.
                var lstjsonzip = hiddenTabelasClonagem.StatelessValue.FormatString().UnZipFromBase64String();
                foreach (var tabelaPreco in JsonSerializer.ToObject<IList<TabelaPrecoClone>>(lstjsonzip))
                {
                    AddTabelaClonar(tabelaPreco.PrimaryKey, tabelaPreco.Id, tabelaPreco.Descricao);
                }
            }
        }
        /// <summary>
        /// Serialized form of one clone target kept in hiddenTabelasClonagem between requests: the
        /// id shown in the checkbox, its description, and the primary key later used to load the
        /// table.
        /// </summary>
        private struct TabelaPrecoClone
        {
            public Double Id { get; set; }
            public String Descricao { get; set; }
            public String PrimaryKey { get; set; }
        }
        /// <summary>
        /// Adds one checkbox to the clone window. The Tag carries the table's primary key, read
        /// back when cloning is confirmed. The ID is built from the id, so the checkbox recreated
        /// on a postback gets the same ID and ASP.NET restores its checked state. Example: id 7
        /// gives ID chkTabela_7 and text "7 - " followed by the description.
        /// </summary>
        private void AddTabelaClonar(String pPrimaryKey, Double pId, String pDescricao)
        {
            var items = pnlClonaFormacaoPrecoContent.Items;
            var chk = new PelnoDex.Web.UI.Entity.Controls.PCheckBox
            {
                Text = $"{pId} - {pDescricao}"
            };
            chk.Tag = pPrimaryKey;
            chk.ID = $"chkTabela_{pId}";
            items.Add(chk);
            if (!IsPostBack)
            {
                // The window grows by 20 per checkbox only on first load, where the checkboxes are
                // first added. Example: three other tables add 60 to the height.
                windowClonaFormacaoPreco.Height = new Unit(windowClonaFormacaoPreco.Height.Value + 20);
            }
        }
        #endregion
        #endregion

        #region EMBALAGENS
        /// <summary>
        /// Reloads the chosen package for the current price table; any exception is shown in a
        /// message box instead of breaking the direct event.
        /// </summary>
        private void cmbEmbalagens_Select(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                ProcessarCarregamentoPrecoCompleto();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        /// <summary>
        /// Fills the package combo with every package of the product in txtProduto, then selects
        /// one and loads it. Each item's text is unit, id without decimals, EAN and description,
        /// and its value is the package primary key used later as a lookup key. Example: unit UN,
        /// id 12, EAN 123 and description Caixa give "UN - 12 - 123 - Caixa".
        /// </summary>
        private void CarregarEmbalagens(string primaryKey = null)
        {
            var produto = new ProdutoVO();
            // A product holding only the key from the field's TextKey, enough to use its Id in the
            // criteria below.
            produto.SetPrimaryKey(txtProduto.TextKey);

            var produtoEmbalagem = new ProdutoEmbalagemVO();
            var embalagens = EntityUtils.GetAll(
                produtoEmbalagem,
                ExpressionList.New(
                    () => produtoEmbalagem.Id,
                    () => produtoEmbalagem.Descricao,
                    () => produtoEmbalagem.Ean,
                    () => produtoEmbalagem.ProdutoUnidade.Sigla
                ),
                DetachedCriteria.New(
                    () => produtoEmbalagem.Produto.Id == produto.Id
                )
            );

            // Existing items are removed first, so switching product never mixes packages. On a
            // postback the combo is already rendered and AddItem is called besides adding to
            // Items; on first load adding to Items is enough because the combo renders with them.
            cmbEmbalagens.Items.Clear();
            foreach (var embalagem in embalagens)
            {
                var nome = $"{embalagem.ProdutoUnidade.Sigla} - {embalagem.Id:0} - {embalagem.Ean} - {embalagem.Descricao}";
                var value = embalagem.PrimaryKey;
                if (IsPostBack)
                {
                    cmbEmbalagens.AddItem(nome, value);
                    cmbEmbalagens.Items.Add(new Ext.Net.ListItem { Text = nome, Value = value });
                }
                else
                {
                    cmbEmbalagens.Items.Add(new Ext.Net.ListItem { Text = nome, Value = value });
                }
            }

            // Selection comes after the list is built because the fallback picks the first item.
            SelecionarPrimeiraEmbalagem(primaryKey);
        }

        /// <summary>
        /// Sets the combo to the given key, or to the first item when the key is null, then loads
        /// that package. First() throws InvalidOperationException when the product has no packages;
        /// the product search handlers catch and show it, while the Page_Load paths do not catch
        /// it.
        /// </summary>
        private void SelecionarPrimeiraEmbalagem(string primaryKey = null)
        {
            cmbEmbalagens.Value = primaryKey ?? cmbEmbalagens.Items.First().Value;
            ProcessarCarregamentoPrecoCompleto();
        }

        /// <summary>
        /// Central reload used by package selection, the price table search and refresh, and the
        /// initial load. It fetches the selected package with its product and both tax rules. With
        /// no price table selected it only loads the rule; otherwise it looks up the formation for
        /// this package and table, clears the boxes, and then loads the saved formation or, when
        /// there is none, the rule.
        /// </summary>
        private void ProcessarCarregamentoPrecoCompleto()
        {
            var embalagemSelecionada = new ProdutoEmbalagemVO();
            embalagemSelecionada = EntityUtils.GetEntityByCriteria(
                embalagemSelecionada,
                ExpressionList.New(
                    () => embalagemSelecionada.Id,
                    () => embalagemSelecionada.QtdeEmbalagem,
                    () => embalagemSelecionada.Comissao,
                    () => embalagemSelecionada.Produto.Descricao,
                    () => embalagemSelecionada.ProdutoUnidade.Sigla,
                    () => embalagemSelecionada.Produto.ComissaoNaVendaPercentual,
                    () => embalagemSelecionada.RegraTributaria.Id,
                    () => embalagemSelecionada.RegraTributaria.Descricao,
                    () => embalagemSelecionada.RegraTributaria.CalreLiaRegraTributaria.Id,
                    () => embalagemSelecionada.RegraTributariaModuloCalreLia.Id,
                    () => embalagemSelecionada.RegraTributariaModuloCalreLia.Descricao,
                    () => embalagemSelecionada.RegraTributariaModuloCalreLia.CalreLiaRegraTributaria.Id
                ),
                DetachedCriteria.NewFromKeys(embalagemSelecionada, cmbEmbalagens.SelectedItem.Value)
            );

            // A key that matches no package ends here; this return is before the try, so focus is
            // not moved.
            if (embalagemSelecionada == null)
                return;

            try
            {
                // The CalreLia module rule takes precedence over the package's own rule. The same
                // choice is made in CarregarTributos and CarregarFormacaoPreco.
                var regraTributaria = embalagemSelecionada.RegraTributariaModuloCalreLia ?? embalagemSelecionada.RegraTributaria;

                var tabelaPreco = new TabelaPrecoVO();
                // Builds the table from the field's current value without a search; null means no
                // table is selected.
                tabelaPreco = txtTabelaPreco.GetEntityWithoutSearch<TabelaPrecoVO>(ExpressionList.New(() => tabelaPreco));
                if (tabelaPreco == null)
                {
                    CarregarRegraTributaria(regraTributaria);
                    return;
                }

                var formacaoPreco = new FormacaoPrecoVO();
                // Looked up by the package and table pair; SaveFormacaoPreco uses the same pair to
                // decide between updating and creating.
                formacaoPreco = EntityUtils.GetEntityByCriteria(
                        formacaoPreco,
                        ExpressionList.New(
                            () => formacaoPreco,
                            () => formacaoPreco.TabelaPreco.Descricao
                        ),
                        DetachedCriteria.New(
                            () => formacaoPreco.TabelaPreco.Id == tabelaPreco.Id,
                            () => formacaoPreco.ProdutoEmbalagem.Id == embalagemSelecionada.Id
                        )
                    );

                // Clearing comes after the lookup and before both branches, so a package without a
                // saved formation starts from zeros instead of the previous package's numbers.
                LimparFormacaoPreco();

                if (formacaoPreco == null)
                {
                    CarregarRegraTributaria(regraTributaria);
                    return;
                }
                else
                {
                    CarregarFormacaoPreco(formacaoPreco);
                }
            }
            finally
            {
                // Runs on every exit from the try block, including both early returns and
                // exceptions, so focus ends on the tax rule field.
                txtRegraTributaria.Focus();
            }
        }
        #endregion

        #region ** TABELAS DE PRECO **

        /// <summary>
        /// Puts the rule into the tax rule field, through the field's search or, when withoutSearch
        /// is true, directly from the entity given. CarregarTributos and CarregarFormacaoPreco pass
        /// true because they already hold a loaded rule; ProcessarCarregamentoPrecoCompleto uses
        /// the default false.
        /// </summary>
        private void CarregarRegraTributaria(RegraTributariaVO pRegraTributaria, bool withoutSearch = false)
        {
            if (withoutSearch)
            {
                txtRegraTributaria.SearchEntityWithoutSearch(pRegraTributaria);
            }
            else
            {
                txtRegraTributaria.SearchEntity(pRegraTributaria);
            }

            // Rules that ProdutoBusiness treats as CalreLia lock the tax-rule field, so the user
            // cannot swap them from this screen.
            var isCalreLia = ProdutoBusiness.IsCalreLia(pRegraTributaria);
            txtRegraTributaria.Disabled = isCalreLia;
        }

        /// <summary>
        /// Fills the price table field with the company's default table only when the field is
        /// empty; a missing default throws an exception asking for one to be configured. When the
        /// field already has a value it is read back without search and the field is left as it is.
        /// </summary>
        private void CarregarTabelaPrecoPadrao()
        {
            var tabelaPreco = new TabelaPrecoVO();
            if (StringUtils.IsEmpty(txtTabelaPreco.Text))
            {
                var empresaVW = PageUtils.GetEmpresaVWLogada(Page);
                tabelaPreco = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresaVW);
                if (tabelaPreco == null)
                {
                    throw new Exception("Configure uma tabela de preço padrão.");
                }

                txtTabelaPreco.SearchEntityWithoutSearch(tabelaPreco);
                return;
            }

            tabelaPreco = txtTabelaPreco.GetEntityWithoutSearch(tabelaPreco, ExpressionList.New(() => tabelaPreco));
        }

        /// <summary>
        /// Purchase price as saved in the formation; SaveFormacaoPreco also writes it to the
        /// package after saving.
        /// </summary>
        private decimal GetPrecoCompra()
        {
            return txtPrecoCompra.GetDecimalValue();
        }

        #endregion

        #region EVENTS TRIGGER CLICK
        /// <summary>
        /// Picking a table through search reruns the full reload, so the boxes show the formation
        /// for that table or the rule's rates.
        /// </summary>
        private void txtTabelaPreco_SearchComplete(IEntity entity)
        {
            try
            {
                ProcessarCarregamentoPrecoCompleto();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        /// <summary>
        /// Same reload as the search event, for the button set as the table field's BtnAfterSearch.
        /// </summary>
        private void btnTabelaPrecoAtualizar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                ProcessarCarregamentoPrecoCompleto();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        /// <summary>
        /// Changing product rebuilds the package list without a preselected key, which selects the
        /// first package and loads it.
        /// </summary>
        private void txtProduto_SearchComplete(IEntity entity)
        {
            try
            {
                CarregarEmbalagens();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        private void btnProdutoSearchComplete_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                CarregarEmbalagens();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        /// <summary>
        /// Passes isSearchProduto false, so CarregarTributos takes the rule as it stands in the
        /// field and does not look up a saved formation before applying the rates.
        /// </summary>
        private void btnAtualizarTributos_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                CarregarTributos(cmbEmbalagens.Value.FormatString(), false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        /// <summary>
        /// A rule chosen through search has its rates copied the same way as a refresh.
        /// </summary>
        private void txtRegraTributaria_SearchComplete(IEntity entity)
        {
            try
            {
                CarregarTributos(cmbEmbalagens.Value.FormatString(), false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        /// <summary>
        /// Server-side recalculation: it returns without calculating when
        /// IsCampoObrigatorioNoContainerWithNotification reports a required field in pnlValores,
        /// and otherwise runs CalcularValores; errors from either are shown in a message box.
        /// </summary>
        private void BtnCalcularValores_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                if (ControlUtils.IsCampoObrigatorioNoContainerWithNotification(pnlValores, new PelnoDex.Web.UI.Validation.ValidationNotification()))
                    return;

                CalcularValores();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        #endregion

        #region EVENTS CAMPOS TABELA

        /// <summary>
        /// Returns client code that sets the hidden calculated flag to 0; Ext.getCmp returns null
        /// when no component has that id, hence the null guard before setValue.
        /// </summary>
        private string TxtOnChangeHandler()
        {
            return String.Format(
                "var hidden = Ext.getCmp('{0}'); if (hidden != null) hidden.setValue(0);",
                hiddenIsValoresCalculados.ClientID);
        }
        #endregion

        /// <summary>
        /// Copies a tax rule's rates, and the price table's default percentages where the table
        /// allows it, into the rate boxes for the given package, then asks the browser to
        /// recalculate. With isSearchProduto false the rule comes from the field; with true it
        /// comes from the package, CalreLia rule first, falling back to the field, and a saved
        /// formation for the package and table is loaded or the boxes are cleared. Errors are
        /// caught here and shown.
        /// </summary>
        public void CarregarTributos(string produtoEmbalagemPrimaryKey, bool isSearchProduto)
        {
            try
            {
                bool isLoadWithExistsFormacaoPreco = false;

                var tabelaPreco = new TabelaPrecoVO();
                tabelaPreco = txtTabelaPreco.GetEntityWithoutSearch<TabelaPrecoVO>(ExpressionList.New(() => tabelaPreco));
                // On a postback without a table it stops with a notification; on first load it
                // continues with a null table. Every later use of tabelaPreco is guarded either by
                // a null check or by IsPostBack, so a null table is not dereferenced.
                if (tabelaPreco == null)
                {
                    if (IsPostBack)
                    {
                        ControlUtils.ShowNotificationError("Por favor, selecione uma tabela de preço.");
                        txtTabelaPreco.Focus();
                        return;
                    }
                }

                var produtoEmbalagem = new ProdutoEmbalagemVO();
                produtoEmbalagem = EntityUtils.GetEntityByCriteria(
                    produtoEmbalagem,
                    ExpressionList.New(
                        () => produtoEmbalagem.Id,
                        () => produtoEmbalagem.Produto.Id,
                        () => produtoEmbalagem.PrecoCompra,
                        () => produtoEmbalagem.RegraTributaria,
                        () => produtoEmbalagem.RegraTributariaModuloCalreLia
                    ),
                    DetachedCriteria.NewFromKeys(produtoEmbalagem, produtoEmbalagemPrimaryKey)
                );

                // A key matching no package yields null; the product field is cleared and focused
                // so the user starts again from the product.
                if (produtoEmbalagem == null)
                {
                    ControlUtils.ShowNotificationError("Selecione um produto.");
                    txtProduto.ClearTexts();
                    txtProduto.Focus();
                    return;
                }

                RegraTributariaVO regraTributaria = null;
                // Source of the rule depends on the caller: the field as it stands, or the
                // package's own rules with the field as fallback when loading from a product.
                if (!isSearchProduto)
                {
                    regraTributaria = txtRegraTributaria.GetEntityWithoutSearch<RegraTributariaVO>(TributacaoBusiness.RegraTributariaExpressionList);
                }
                else
                {
                    regraTributaria = produtoEmbalagem.RegraTributariaModuloCalreLia ?? produtoEmbalagem.RegraTributaria;
                    if (regraTributaria == null)
                    {
                        regraTributaria = txtRegraTributaria.GetEntityWithoutSearch<RegraTributariaVO>(TributacaoBusiness.RegraTributariaExpressionList);
                    }
                }

                // Whichever source was used, a missing rule stops here with the rule field cleared
                // and focused.
                if (regraTributaria == null)
                {
                    ControlUtils.ShowNotificationError("Não há uma regra tributária válida cadastrada para este produto.");
                    txtRegraTributaria.ClearTexts();
                    txtRegraTributaria.Focus();
                    return;
                }

                // Only a product-driven call looks up the formation for this package and table; a
                // saved one fills the boxes and counts as an existing load, otherwise the boxes
                // are zeroed.
                if (isSearchProduto)
                {
                    if (tabelaPreco != null)
                    {
                        var formacaoPreco = new FormacaoPrecoVO();
                        formacaoPreco = EntityUtils.GetEntityByCriteria(
                                formacaoPreco,
                                ExpressionList.New(
                                    () => formacaoPreco,
                                    () => formacaoPreco.TabelaPreco.Descricao
                                ),
                                DetachedCriteria.New(
                                    () => formacaoPreco.ProdutoEmbalagem.Id == produtoEmbalagem.Id,
                                    () => formacaoPreco.TabelaPreco.Id == tabelaPreco.Id
                                )
                            );

                        if (formacaoPreco != null)
                        {
                            CarregarFormacaoPreco(formacaoPreco);
                            isLoadWithExistsFormacaoPreco = true;
                        }
                        else
                        {
                            LimparFormacaoPreco();
                        }
                    }
                }

                // An encrypted PrimaryKey in the query string means the page was opened to edit a
                // formation, which also counts as an existing load.
                var primaryKey = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
                if (!StringUtils.IsEmpty(primaryKey))
                {
                    isLoadWithExistsFormacaoPreco = true;
                }

                // The package's purchase price is copied only for a fresh formation, so a loaded
                // or edited one keeps its stored purchase price. Example: package price 15.50 with
                // no saved formation and no PrimaryKey puts 15.50 in the purchase price box.
                if (!isLoadWithExistsFormacaoPreco)
                {
                    txtPrecoCompra.SetTextValue(produtoEmbalagem.PrecoCompra);
                }

                // Rates are written only on postbacks; the rule is set into its field without
                // search because it is already loaded here.
                if (IsPostBack)
                {
                    CarregarRegraTributaria(regraTributaria, true);

                    var isCalreLia = ProdutoBusiness.IsCalreLia(regraTributaria);
                    // For CalreLia rules the entry rates are left as they are on screen, and only
                    // the output rates are taken from the rule.
                    if (!isCalreLia)
                    {
                        txtAliquotaIcmsEntradaPercentual.SetTextValue(regraTributaria.AliquotaIcmsEntrada);
                        txtAliquotaReducaoIcmsEntradaPercentual.SetTextValue(regraTributaria.AliquotaReducaoIcmsEntrada);
                        txtAliquotaReducaoIcmsStEntradaPercentual.SetTextValue(regraTributaria.AliquotaReducaoIcmsStEntrada);
                        txtAliquotaIcmsStCreditoEntradaPercentual.SetTextValue(regraTributaria.AliquotaIcmsStCreditoEntrada);
                        txtAliquotaIcmsStEntradaPercentual.SetTextValue(regraTributaria.AliquotaIcmsStEntrada);
                        txtMvaEntradaPercentual.SetTextValue(regraTributaria.MvaEntrada);
                        txtPautaEntradaValor.SetTextValue(regraTributaria.PautaEntrada);
                        txtAliquotaIpiEntradaPercentual.SetTextValue(regraTributaria.AliquotaIpiEntrada);
                        txtAliquotaPisEntradaPercentual.SetTextValue(regraTributaria.AliquotaPisEntrada);
                        txtAliquotaCofinsEntradaPercentual.SetTextValue(regraTributaria.AliquotaCofinsEntrada);
                    }

                    // Output rates and the output pauta are copied from the rule in both the
                    // CalreLia and the non-CalreLia case.
                    txtAliquotaSimplesSaidaPercentual.SetTextValue(regraTributaria.AliquotaSimplesNacionalSaida);
                    txtImpostoRendaPercentual.SetTextValue(regraTributaria.AliquotaImpostoRendaSaida);
                    txtAliquotaCsllPercentual.SetTextValue(regraTributaria.AliquotaCsllSaida);
                    txtAliquotaCppPercentual.SetTextValue(regraTributaria.AliquotaCppSaida);
                    txtAliquotaIcmsSaidaPercentual.SetTextValue(regraTributaria.AliquotaIcmsSaida);
                    txtAliquotaReducaoIcmsSaidaPercentual.SetTextValue(regraTributaria.AliquotaReducaoIcmsSaida);
                    txtAliquotaReducaoIcmsStSaidaPercentual.SetTextValue(regraTributaria.AliquotaReducaoIcmsStSaida);
                    txtAliquotaIcmsStCreditoSaidaPercentual.SetTextValue(regraTributaria.AliquotaIcmsStCreditoSaida);
                    txtAliquotaIcmsStSaidaPercentual.SetTextValue(regraTributaria.AliquotaIcmsStSaida);
                    txtMvaSaidaPercentual.SetTextValue(regraTributaria.MvaSaida);
                    txtPautaSaidaValor.SetTextValue(regraTributaria.PautaSaida);
                    txtAliquotaIpiSaidaPercentual.SetTextValue(regraTributaria.AliquotaIpiSaida);
                    txtAliquotaPisSaidaPercentual.SetTextValue(regraTributaria.AliquotaPisSaida);
                    txtAliquotaCofinsSaidaPercentual.SetTextValue(regraTributaria.AliquotaCofinsSaida);

                    // Each table flag decides whether its percentage overwrites the screen; with a
                    // flag off, the cost, commission or profit percentage on screen is kept.
                    // Example: LucroPercentual 30 with its flag on sets the profit box to 30.
                    if (tabelaPreco.IsAtualizarCustoFuncionalPercentualAoFormarPreco)
                    {
                        txtCustoFuncionalPercentual.SetTextValue(tabelaPreco.CustoFuncionalPercentual);
                    }

                    if (tabelaPreco.IsAtualizarComissaoPercentualAoFormarPreco)
                    {
                        txtComissaoPercentual.SetTextValue(tabelaPreco.ComissaoPercentual);
                    }

                    if (tabelaPreco.IsAtualizarLucroPercentualAoFormarPreco)
                    {
                        txtLucroPercentual.SetTextValue(tabelaPreco.LucroPercentual);
                    }

                    // Queues a call to calcularFormacaoPreco for the browser, so the new rates
                    // feed the client calculation without a manual click.
                    ControlUtils.Call("calcularFormacaoPreco()");
                }

                // Reached on first load and on postback alike; the server sets the hidden flag to
                // 0 on this path.
                hiddenIsValoresCalculados.StatelessValue = Convert.ToInt32(false);
            }
            catch (Exception ex)
            {
                // On failure during a product-driven load the product field is cleared too; in
                // every failure the flag is set to 0 before the message box is shown.
                if (isSearchProduto)
                {
                    txtProduto.ClearTexts();
                    txtProduto.Focus();
                }
                hiddenIsValoresCalculados.StatelessValue = Convert.ToInt32(false);

                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Server-side counterpart of the client calcularFormacaoPreco: it reads the input boxes
        /// into TributacaoArgs, runs TributacaoBusiness.CalcularValores, writes the results back
        /// and sets the calculated flag to 1. The server names use Imposto for entry and Preco for
        /// output where the client script uses Entrada and Saida, so a field added to one path has
        /// to be mapped under its own name in the other.
        /// </summary>
        private void CalcularValores()
        {
            // Reads the rule with GetEntity rather than GetEntityWithoutSearch; a null result
            // clears the field and stops before any argument is built.
            var regraTributaria = txtRegraTributaria.GetEntity<RegraTributariaVO>(TributacaoBusiness.RegraTributariaExpressionList);
            if (regraTributaria == null)
            {
                ControlUtils.ShowNotificationError("Selecione uma regra tributária.");
                txtRegraTributaria.ClearTexts();
                txtRegraTributaria.Focus();
                return;
            }

            #region ** PARSEAR VALORES DO FRONT **
            var tributacaoArgs = new TributacaoArgs();
            tributacaoArgs.PrecoInicial = txtPrecoCompra.GetDecimalValue();
            tributacaoArgs.PrecoVendaSugerido = txtPrecoVendaSugerido.GetDecimalValue();
            tributacaoArgs.PrecoAtacadoSugerido = txtPrecoAtacadoSugerido.GetDecimalValue();

            // Percentuais entrada
            tributacaoArgs.ImpostoFreteValor = txtFreteEntradaValor.GetDecimalValue();
            tributacaoArgs.ImpostoOutrasDespesasValor = txtOutrasDespesasEntradaValor.GetDecimalValue();
            tributacaoArgs.ImpostoDescontosValor = txtDescontoEntradaValor.GetDecimalValue();
            tributacaoArgs.ImpostoIcmsPercentual = txtAliquotaIcmsEntradaPercentual.GetDecimalValue();
            tributacaoArgs.ImpostoIcmsDesoneradoValor = txtIcmsDesoneradoEntradaValor.GetDecimalValue();
            tributacaoArgs.ImpostoReducaoIcmsPercentual = txtAliquotaReducaoIcmsEntradaPercentual.GetDecimalValue();
            tributacaoArgs.ImpostoReducaoIcmsStPercentual = txtAliquotaReducaoIcmsStEntradaPercentual.GetDecimalValue();
            tributacaoArgs.ImpostoIcmsCreditoStPercentual = txtAliquotaIcmsStCreditoEntradaPercentual.GetDecimalValue();
            tributacaoArgs.ImpostoIcmsStPercentual = txtAliquotaIcmsStEntradaPercentual.GetDecimalValue();
            tributacaoArgs.ImpostoIcmsStValor = txtAliquotaIcmsStEntradaValor.GetDecimalValue();
            tributacaoArgs.ImpostoFcpStValor = txtFcpStEntradaValor.GetDecimalValue();
            tributacaoArgs.ImpostoMvaStPercentual = txtMvaEntradaPercentual.GetDecimalValue();
            tributacaoArgs.ImpostoPautaValor = txtPautaEntradaValor.GetDecimalValue();
            tributacaoArgs.ImpostoIpiPercentual = txtAliquotaIpiEntradaPercentual.GetDecimalValue();
            tributacaoArgs.ImpostoPisPercentual = txtAliquotaPisEntradaPercentual.GetDecimalValue();
            tributacaoArgs.ImpostoCofinsPercentual = txtAliquotaCofinsEntradaPercentual.GetDecimalValue();
            tributacaoArgs.ImpostoFreteFaturamentoValor = txtFreteFaturamentoEntradaValor.GetDecimalValue();
            tributacaoArgs.ImpostoImpostosFaturamentoValor = txtImpostosFaturamentoEntradaValor.GetDecimalValue();
            tributacaoArgs.ImpostoOutrosFaturamentoValor = txtOutrosFaturamentoEntradaValor.GetDecimalValue();

            // Percentuais saida
            tributacaoArgs.PrecoAliquotaSimples = txtAliquotaSimplesSaidaPercentual.GetDecimalValue();
            tributacaoArgs.PrecoImpostoRendaPercentual = txtImpostoRendaPercentual.GetDecimalValue();
            tributacaoArgs.PrecoCsllPercentual = txtAliquotaCsllPercentual.GetDecimalValue();
            tributacaoArgs.PrecoCppPercentual = txtAliquotaCppPercentual.GetDecimalValue();
            // The output CST comes from the rule's CstIcmsSaida here, while the client script
            // takes it from the CstIcmsSaida property CarregarFormacaoPreco sets on the rule
            // field.
            tributacaoArgs.PrecoCstIcms = regraTributaria.CstIcmsSaida.Id;
            tributacaoArgs.PrecoIcmsPercentual = txtAliquotaIcmsSaidaPercentual.GetDecimalValue();
            tributacaoArgs.PrecoReducaoIcmsPercentual = txtAliquotaReducaoIcmsSaidaPercentual.GetDecimalValue();
            tributacaoArgs.PrecoReducaoIcmsStPercentual = txtAliquotaReducaoIcmsStSaidaPercentual.GetDecimalValue();
            tributacaoArgs.PrecoIcmsCreditoStPercentual = txtAliquotaIcmsStCreditoSaidaPercentual.GetDecimalValue();
            tributacaoArgs.PrecoIcmsStPercentual = txtAliquotaIcmsStSaidaPercentual.GetDecimalValue();
            tributacaoArgs.PrecoMvaStPercentual = txtMvaSaidaPercentual.GetDecimalValue();
            tributacaoArgs.PrecoPautaValor = txtPautaSaidaValor.GetDecimalValue();
            tributacaoArgs.PrecoIpiPercentual = txtAliquotaIpiSaidaPercentual.GetDecimalValue();
            tributacaoArgs.PrecoPisPercentual = txtAliquotaPisSaidaPercentual.GetDecimalValue();
            tributacaoArgs.PrecoCofinsPercentual = txtAliquotaCofinsSaidaPercentual.GetDecimalValue();

            // Percentuais Lucro/Apuração
            tributacaoArgs.PrecoCustoFuncionalPercentual = txtCustoFuncionalPercentual.GetDecimalValue();
            tributacaoArgs.PrecoComissaoPercentual = txtComissaoPercentual.GetDecimalValue();
            tributacaoArgs.PrecoLucroPercentual = txtLucroPercentual.GetDecimalValue();
            tributacaoArgs.PrecoLucroAtacadoPercentual = txtLucroAtacadoPercentual.GetDecimalValue();

            // The fiscal regime is read from the company preferences on every calculation.
            tributacaoArgs.RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(PageUtils.GetEmpresaLogada(Page)).Id;

            #endregion

            // An exception here propagates to BtnCalcularValores_Click, which shows it; the boxes
            // and the flag are then left as they were.
            var tributacaoResult = TributacaoBusiness.CalcularValores(tributacaoArgs);

            #region ** PARSEAR VALORES DE RETORNO PARA A TELA **
            // Tooltips receive the description strings from the result; only the two entry
            // description buttons are shown afterwards.
            btnDescricaoIcmsEntrada.ToolTips[0].Html = tributacaoResult.ImpostoDescricaoIcms;
            btnDescricaoIcmsStEntrada.ToolTips[0].Html = tributacaoResult.ImpostoDescricaoIcmsSt;
            btnDescricaoIcmsSaida.ToolTips[0].Html = tributacaoResult.PrecoDescricaoIcms;
            btnDescricaoIcmsEntrada.Show();
            btnDescricaoIcmsStEntrada.Show();

            // Only value boxes and results are written back; percentage inputs keep what was
            // typed, except the desonerated ICMS percentage and the two profit percentages, which
            // come from the result.
            txtFreteEntradaValor.SetTextValue(tributacaoResult.ImpostoFreteValor);
            txtOutrasDespesasEntradaValor.SetTextValue(tributacaoResult.ImpostoOutrasDespesasValor);
            txtDescontoEntradaValor.SetTextValue(tributacaoResult.ImpostoDescontosValor);
            txtAliquotaIcmsEntradaValor.SetTextValue(tributacaoResult.ImpostoIcmsValor);
            txtIcmsDesoneradoEntradaPercentual.SetTextValue(tributacaoResult.ImpostoIcmsDesoneradoPercentual);
            txtIcmsDesoneradoEntradaValor.SetTextValue(tributacaoResult.ImpostoIcmsDesoneradoValor);
            txtAliquotaReducaoIcmsEntradaValor.SetTextValue(tributacaoResult.ImpostoReducaoIcmsValor);
            txtAliquotaReducaoIcmsStEntradaValor.SetTextValue(tributacaoResult.ImpostoReducaoIcmsStValor);
            txtAliquotaIcmsStEntradaValor.SetTextValue(tributacaoResult.ImpostoIcmsStValor);
            txtMvaEntradaValor.SetTextValue(tributacaoResult.ImpostoMvaStValor);
            // As in the client script, pauta and FCP-ST are echoed from the arguments instead of
            // the result.
            txtPautaEntradaValor.SetTextValue(tributacaoArgs.ImpostoPautaValor);
            txtFcpStEntradaValor.SetTextValue(tributacaoArgs.ImpostoFcpStValor);
            txtAliquotaIpiEntradaValor.SetTextValue(tributacaoResult.ImpostoIpiValor);
            txtAliquotaPisEntradaValor.SetTextValue(tributacaoResult.ImpostoPisValor);
            txtAliquotaCofinsEntradaValor.SetTextValue(tributacaoResult.ImpostoCofinsValor);
            txtPrecoEfetivoDeCompra.SetTextValue(tributacaoResult.PrecoEfetivoDeCompra);
            txtPrecoCusto.SetTextValue(tributacaoResult.PrecoCusto);

            // VALORES SAIDA
            txtAliquotaSimplesSaidaValor.SetTextValue(tributacaoResult.PrecoSimplesValor);
            txtImpostoRendaValor.SetTextValue(tributacaoResult.ImpostoRendaValor);
            txtAliquotaCsllValor.SetTextValue(tributacaoResult.CsllValor);
            txtAliquotaCppValor.SetTextValue(tributacaoResult.CppValor);
            txtAliquotaIcmsSaidaValor.SetTextValue(tributacaoResult.PrecoIcmsValor);
            txtAliquotaReducaoIcmsSaidaValor.SetTextValue(tributacaoResult.PrecoReducaoIcmsValor);
            txtAliquotaIpiSaidaValor.SetTextValue(tributacaoResult.PrecoIpiValor);
            txtAliquotaPisSaidaValor.SetTextValue(tributacaoResult.PrecoPisValor);
            txtAliquotaCofinsSaidaValor.SetTextValue(tributacaoResult.PrecoCofinsValor);
            txtCustoFuncionalValor.SetTextValue(tributacaoResult.CustoFuncionalValor);
            txtComissaoValor.SetTextValue(tributacaoResult.ComissaoValor);
            txtLucroValor.SetTextValue(tributacaoResult.LucroValor);
            txtLucroPercentual.SetTextValue(tributacaoResult.LucroPercentual);
            txtLucroAtacadoValor.SetTextValue(tributacaoResult.LucroAtacadoValor);
            txtLucroAtacadoPercentual.SetTextValue(tributacaoResult.LucroAtacadoPercentual);
            txtPrecoEquilibrioFiscal.SetTextValue(tributacaoResult.PrecoEquilibrioFiscal);
            txtPrecoEquilibrio.SetTextValue(tributacaoResult.PrecoEquilibrio);
            txtMarkUp.SetTextValue(tributacaoResult.MarkUp);
            txtMarkUpPrecoCompra.SetTextValue(tributacaoResult.MarkUpPrecoCompra);
            txtPrecoVenda.SetTextValue(tributacaoResult.PrecoVenda);
            txtPrecoAtacado.SetTextValue(tributacaoResult.PrecoAtacado);
            #endregion

            // Setting 1 lets ValidateFormFields accept a save until a change listener puts the
            // flag back to 0.
            hiddenIsValoresCalculados.StatelessValue = Convert.ToInt32(true);
        }
        /// <summary>
        /// Fills the screen from a saved formation: it completes the package and its tax rule,
        /// CalreLia rule first, sets the table, product and rule fields without search, gives the
        /// rule field the client properties the script reads, and copies each stored percentage and
        /// value into its box.
        /// </summary>
        private void CarregarFormacaoPreco(FormacaoPrecoVO formacaoPreco)
        {
            var produtoEmbalagem = new ProdutoEmbalagemVO();
            produtoEmbalagem = EntityUtils.FillEntity(formacaoPreco.ProdutoEmbalagem, ExpressionList.New(
                () => produtoEmbalagem.Produto.Id,
                () => produtoEmbalagem.Produto.Descricao,
                () => produtoEmbalagem.RegraTributaria.Id,
                () => produtoEmbalagem.RegraTributaria.CalreLiaRegraTributaria.Id,
                () => produtoEmbalagem.RegraTributariaModuloCalreLia.Id,
                () => produtoEmbalagem.RegraTributariaModuloCalreLia.CalreLiaRegraTributaria.Id,
                () => produtoEmbalagem.PrecoCompra
                ));

            // Same precedence as the other loaders; the chosen rule is then completed with
            // TributacaoBusiness.RegraTributariaExpressionList, the column list CarregarTributos
            // and CalcularValores also use.
            var regraTributaria = produtoEmbalagem.RegraTributariaModuloCalreLia ?? produtoEmbalagem.RegraTributaria;
            if (regraTributaria != null)
            {
                regraTributaria = EntityUtils.FillEntity(regraTributaria, TributacaoBusiness.RegraTributariaExpressionList);
            }

            // Without a rule nothing else is loaded; because ProcessarCarregamentoPrecoCompleto
            // clears the boxes before calling here, the screen shows zeros with the notification.
            if (regraTributaria == null)
            {
                ControlUtils.ShowNotificationError("É necessário vincular a embalagem a uma regra tributária.");
                return;
            }

            var tabelaPreco = formacaoPreco.TabelaPreco;
            
            // INICIALIZA TABELAS DE PRECO
            txtTabelaPreco.Text = StringUtils.OnlyNumericChars(tabelaPreco.FirstKey);
            // The table and product fields receive the numeric characters of the entity's first
            // key and its default text directly, without going through a search.
            txtTabelaPreco.DefaultTextControl.Text = tabelaPreco.DefaultText;
            txtProduto.Text = StringUtils.OnlyNumericChars(produtoEmbalagem.Produto.FirstKey);
            txtProduto.DefaultTextControl.Text = produtoEmbalagem.Produto.DefaultText;
            
            CarregarRegraTributaria(regraTributaria, true);

            // The script reads txtRegraTributaria.CstIcmsSaida as SaidaCstIcms; these calls set
            // that property and the rule id on the client component, with the CST quoted so it
            // stays a string.
            ControlUtils.Call($"{txtRegraTributaria.ClientID}.RegraTributariaId = {regraTributaria.Id.ToInteger()};");
            ControlUtils.Call($"{txtRegraTributaria.ClientID}.CstIcmsSaida = '{regraTributaria.CstIcmsSaida.Id}';");

            #region ** SETAR TEXTO DOS PERCENTUAIS **
            // A stored purchase price of 0 falls back to the package's current price. Example:
            // stored 0 and package 15.50 show 15.50; stored 14.00 shows 14.00.
            if (formacaoPreco.PrecoCompra == 0)
            {
                txtPrecoCompra.SetTextValue(produtoEmbalagem.PrecoCompra);
            }
            else
            {
                txtPrecoCompra.SetTextValue(formacaoPreco.PrecoCompra);
            }

            // Each stored percentage goes back into its box; SaveFormacaoPreco reads these same
            // boxes on the next save.
            txtFreteEntradaPercentual.SetTextValue(formacaoPreco.FreteValorEntradaPercentual);
            txtOutrasDespesasEntradaPercentual.SetTextValue(formacaoPreco.OutrasDespesasEntradaPercentual);
            txtDescontoEntradaPercentual.SetTextValue(formacaoPreco.DescontoValorEntradaPercentual);
            txtAliquotaIcmsEntradaPercentual.SetTextValue(formacaoPreco.AliquotaIcmsEntradaPercentual);
            txtIcmsDesoneradoEntradaPercentual.SetTextValue(formacaoPreco.IcmsDesoneradoEntradaPercentual);
            txtAliquotaReducaoIcmsEntradaPercentual.SetTextValue(formacaoPreco.AliquotaReducaoIcmsEntradaPercentual);
            txtAliquotaReducaoIcmsStEntradaPercentual.SetTextValue(formacaoPreco.AliquotaReducaoIcmsStEntradaPercentual);
            txtAliquotaIcmsStEntradaPercentual.SetTextValue(formacaoPreco.AliquotaIcmsStEntradaPercentual);
            txtMvaEntradaPercentual.SetTextValue(formacaoPreco.MvaEntradaPercentual);
            txtAliquotaIpiEntradaPercentual.SetTextValue(formacaoPreco.AliquotaIpiEntradaPercentual);
            txtAliquotaPisEntradaPercentual.SetTextValue(formacaoPreco.AliquotaPisEntradaPercentual);
            txtAliquotaCofinsEntradaPercentual.SetTextValue(formacaoPreco.AliquotaCofinsEntradaPercentual);
            txtAliquotaSimplesSaidaPercentual.SetTextValue(formacaoPreco.AliquotaSimplesSaidaPercentual);
            txtImpostoRendaPercentual.SetTextValue(formacaoPreco.ImpostoRendaSaidaPercentual);
            txtAliquotaCsllPercentual.SetTextValue(formacaoPreco.AliquotaCsllSaidaPercentual);
            txtAliquotaCppPercentual.SetTextValue(formacaoPreco.AliquotaCppSaidaPercentual);
            txtAliquotaIcmsSaidaPercentual.SetTextValue(formacaoPreco.AliquotaIcmsSaidaPercentual);
            txtAliquotaReducaoIcmsSaidaPercentual.SetTextValue(formacaoPreco.AliquotaReducaoIcmsSaidaPercentual);
            txtAliquotaReducaoIcmsStSaidaPercentual.SetTextValue(formacaoPreco.AliquotaReducaoIcmsStSaidaPercentual);
            txtAliquotaIcmsStSaidaPercentual.SetTextValue(formacaoPreco.AliquotaIcmsStSaidaPercentual);
            txtMvaSaidaPercentual.SetTextValue(formacaoPreco.MvaSaidaPercentual);
            txtAliquotaIpiSaidaPercentual.SetTextValue(formacaoPreco.AliquotaIpiSaidaPercentual);
            txtAliquotaPisSaidaPercentual.SetTextValue(formacaoPreco.AliquotaPisSaidaPercentual);
            txtAliquotaCofinsSaidaPercentual.SetTextValue(formacaoPreco.AliquotaCofinsSaidaPercentual);

            txtCustoFuncionalPercentual.SetTextValue(formacaoPreco.CustoFuncionalPercentual);
            txtComissaoPercentual.SetTextValue(formacaoPreco.ComissaoSaidaPercentual);
            txtLucroPercentual.SetTextValue(formacaoPreco.LucroPercentual);
            txtLucroAtacadoPercentual.SetTextValue(formacaoPreco.LucroAtacadoPercentual);
            #endregion

            #region ** SETAR TEXTO DOS VALORES **
            // Stored computed values are shown as saved, without recalculation; on an edit first
            // load the Editar flag of 1 lets them be saved again unchanged.
            txtFreteEntradaValor.SetTextValue(formacaoPreco.FreteValorEntradaValor);
            txtOutrasDespesasEntradaValor.SetTextValue(formacaoPreco.OutrasDespesasEntradaValor);
            txtDescontoEntradaValor.SetTextValue(formacaoPreco.DescontoValorEntradaValor);
            txtAliquotaIcmsEntradaValor.SetTextValue(formacaoPreco.AliquotaIcmsEntradaValor);
            txtIcmsDesoneradoEntradaValor.SetTextValue(formacaoPreco.IcmsDesoneradoEntradaValor);
            txtAliquotaReducaoIcmsEntradaValor.SetTextValue(formacaoPreco.AliquotaReducaoIcmsEntradaValor);
            txtAliquotaReducaoIcmsStEntradaValor.SetTextValue(formacaoPreco.AliquotaReducaoIcmsStEntradaValor);
            txtAliquotaIcmsStEntradaValor.SetTextValue(formacaoPreco.AliquotaIcmsStEntradaValor);
            txtMvaEntradaValor.SetTextValue(formacaoPreco.MvaEntradaValor);
            txtPautaEntradaValor.SetTextValue(formacaoPreco.PautaEntradaValor);
            txtFcpStEntradaValor.SetTextValue(formacaoPreco.FcpStEntradaValor);
            txtAliquotaIpiEntradaValor.SetTextValue(formacaoPreco.AliquotaIpiEntradaValor);
            txtAliquotaPisEntradaValor.SetTextValue(formacaoPreco.AliquotaPisEntradaValor);
            txtAliquotaCofinsEntradaValor.SetTextValue(formacaoPreco.AliquotaCofinsEntradaValor);
            txtFreteFaturamentoEntradaValor.SetTextValue(formacaoPreco.FreteFaturamentoEntradaValor);
            txtImpostosFaturamentoEntradaValor.SetTextValue(formacaoPreco.ImpostosFaturamentoEntradaValor);
            txtOutrosFaturamentoEntradaValor.SetTextValue(formacaoPreco.OutrosFaturamentoEntradaValor);
            txtPrecoEfetivoDeCompra.SetTextValue(formacaoPreco.PrecoEfetivoDeCompra);
            txtPrecoCusto.SetTextValue(formacaoPreco.PrecoCusto);
            txtAliquotaSimplesSaidaValor.SetTextValue(formacaoPreco.AliquotaSimplesSaidaValor);
            txtImpostoRendaValor.SetTextValue(formacaoPreco.ImpostoRendaSaidaValor);
            txtAliquotaCsllValor.SetTextValue(formacaoPreco.AliquotaCsllSaidaValor);
            txtAliquotaCppValor.SetTextValue(formacaoPreco.AliquotaCppSaidaValor);
            txtAliquotaIcmsSaidaValor.SetTextValue(formacaoPreco.AliquotaIcmsSaidaValor);
            txtAliquotaReducaoIcmsSaidaValor.SetTextValue(formacaoPreco.AliquotaReducaoIcmsSaidaValor);
            txtAliquotaReducaoIcmsStSaidaValor.SetTextValue(formacaoPreco.AliquotaReducaoIcmsStSaidaValor);
            txtAliquotaIcmsStSaidaValor.SetTextValue(formacaoPreco.AliquotaIcmsStSaidaValor);
            txtMvaSaidaValor.SetTextValue(formacaoPreco.MvaSaidaValor);
            txtPautaSaidaValor.SetTextValue(formacaoPreco.PautaSaidaValor);
            txtAliquotaIpiSaidaValor.SetTextValue(formacaoPreco.AliquotaIpiSaidaValor);
            txtAliquotaPisSaidaValor.SetTextValue(formacaoPreco.AliquotaPisSaidaValor);
            txtAliquotaCofinsSaidaValor.SetTextValue(formacaoPreco.AliquotaCofinsSaidaValor);
            txtCustoFuncionalValor.SetTextValue(formacaoPreco.CustoFuncionalValor);
            txtComissaoValor.SetTextValue(formacaoPreco.ComissaoSaidaValor);
            txtLucroValor.SetTextValue(formacaoPreco.LucroValor);
            txtLucroAtacadoValor.SetTextValue(formacaoPreco.LucroAtacadoValor);
            txtPrecoVenda.SetTextValue(formacaoPreco.PrecoVenda);
            // The suggested sale and wholesale boxes start at the stored final prices, so the next
            // calculation receives those prices as its suggested ones.
            txtPrecoVendaSugerido.SetTextValue(formacaoPreco.PrecoVenda);
            txtQtdeMinimaPrecoAtacado.SetTextValue(formacaoPreco.QtdeMinimaPrecoAtacado);
            txtPrecoAtacado.SetTextValue(formacaoPreco.PrecoAtacado);
            txtPrecoAtacadoSugerido.SetTextValue(formacaoPreco.PrecoAtacado);
            txtPrecoEquilibrio.SetTextValue(formacaoPreco.PrecoEquilibrio);
            txtPrecoEquilibrioFiscal.SetTextValue(formacaoPreco.PrecoEquilibrioFiscal);
            txtMarkUp.SetTextValue(formacaoPreco.MarkUpPercentual);
            txtMarkUpPrecoCompra.SetTextValue(formacaoPreco.MarkUpPrecoCompraPercentual);
            #endregion
        }

        /// <summary>
        /// Sets the input, value and result boxes to zero before a formation is loaded or a rule's
        /// rates are applied. The wholesale price, suggested wholesale price and minimum wholesale
        /// quantity are not in this list and keep what was on screen.
        /// </summary>
        private void LimparFormacaoPreco()
        {
            // PRIMEIRA COLUNA
            txtPrecoCompra.SetTextValue(0);
            txtFreteEntradaPercentual.SetTextValue(0);
            txtOutrasDespesasEntradaPercentual.SetTextValue(0);
            txtDescontoEntradaPercentual.SetTextValue(0);
            txtAliquotaIcmsEntradaPercentual.SetTextValue(0);
            txtIcmsDesoneradoEntradaPercentual.SetTextValue(0);
            txtAliquotaReducaoIcmsEntradaPercentual.SetTextValue(0);
            txtAliquotaIcmsStEntradaPercentual.SetTextValue(0);
            txtMvaEntradaPercentual.SetTextValue(0);
            txtPautaEntradaValor.SetTextValue(0);
            txtAliquotaIpiEntradaPercentual.SetTextValue(0);
            txtAliquotaPisEntradaPercentual.SetTextValue(0);
            txtAliquotaCofinsEntradaPercentual.SetTextValue(0);
            txtFreteFaturamentoEntradaValor.SetTextValue(0);
            txtImpostosFaturamentoEntradaValor.SetTextValue(0);
            txtOutrosFaturamentoEntradaValor.SetTextValue(0);
            txtPrecoEfetivoDeCompra.SetTextValue(0);
            txtPrecoCusto.SetTextValue(0);
            txtAliquotaSimplesSaidaPercentual.SetTextValue(0);
            txtImpostoRendaPercentual.SetTextValue(0);
            txtAliquotaCsllPercentual.SetTextValue(0);
            txtAliquotaCppPercentual.SetTextValue(0);
            txtAliquotaIcmsSaidaPercentual.SetTextValue(0);
            txtAliquotaReducaoIcmsSaidaPercentual.SetTextValue(0);
            txtAliquotaIcmsStSaidaPercentual.SetTextValue(0);
            txtMvaSaidaPercentual.SetTextValue(0);
            txtPautaSaidaValor.SetTextValue(0);
            txtAliquotaIpiSaidaPercentual.SetTextValue(0);
            txtAliquotaPisSaidaPercentual.SetTextValue(0);
            txtAliquotaCofinsSaidaPercentual.SetTextValue(0);

            // SEGUNDA COLUNA
            txtCustoFuncionalPercentual.SetTextValue(0);
            txtComissaoPercentual.SetTextValue(0);
            txtLucroPercentual.SetTextValue(0);
            txtLucroAtacadoPercentual.SetTextValue(0);
            txtFreteEntradaValor.SetTextValue(0);
            txtOutrasDespesasEntradaValor.SetTextValue(0);
            txtDescontoEntradaValor.SetTextValue(0);
            txtAliquotaIcmsEntradaValor.SetTextValue(0);
            txtIcmsDesoneradoEntradaValor.SetTextValue(0);
            txtAliquotaReducaoIcmsEntradaValor.SetTextValue(0);
            txtAliquotaReducaoIcmsStEntradaValor.SetTextValue(0);
            txtAliquotaIcmsStEntradaValor.SetTextValue(0);
            txtMvaEntradaValor.SetTextValue(0);
            txtPautaEntradaValor.SetTextValue(0);
            txtFcpStEntradaValor.SetTextValue(0);
            txtAliquotaIpiEntradaValor.SetTextValue(0);
            txtAliquotaPisEntradaValor.SetTextValue(0);
            txtAliquotaCofinsEntradaValor.SetTextValue(0);
            txtPrecoEfetivoDeCompra.SetTextValue(0);
            txtPrecoCusto.SetTextValue(0);
            txtAliquotaSimplesSaidaValor.SetTextValue(0);
            txtImpostoRendaValor.SetTextValue(0);
            txtAliquotaCsllValor.SetTextValue(0);
            txtAliquotaCppValor.SetTextValue(0);
            txtAliquotaIcmsSaidaValor.SetTextValue(0);
            txtAliquotaReducaoIcmsSaidaValor.SetTextValue(0);
            txtAliquotaReducaoIcmsStSaidaValor.SetTextValue(0);
            txtAliquotaIcmsStSaidaValor.SetTextValue(0);
            txtMvaSaidaValor.SetTextValue(0);
            txtPautaSaidaValor.SetTextValue(0);
            txtAliquotaIpiSaidaValor.SetTextValue(0);
            txtAliquotaPisSaidaValor.SetTextValue(0);
            txtAliquotaCofinsSaidaValor.SetTextValue(0);
            txtCustoFuncionalValor.SetTextValue(0);
            txtComissaoValor.SetTextValue(0);
            txtLucroValor.SetTextValue(0);
            txtLucroAtacadoValor.SetTextValue(0);

            // TERCEIRA COLUNA
            txtPrecoVenda.SetTextValue(0);
            txtPrecoVendaSugerido.SetTextValue(0);
            txtPrecoEquilibrio.SetTextValue(0);
            txtPrecoEquilibrioFiscal.SetTextValue(0);

            txtMarkUp.SetTextValue(0);
            txtMarkUpPrecoCompra.SetTextValue(0);
        }

        /// <summary>
        /// Checks, in order, the user's permission to form prices, the tax rule, the price table
        /// and the calculated flag, throwing an Exception whose message the caller shows. It runs
        /// inside SaveFormacaoPreco's transaction, so a failure rolls back before anything is
        /// written.
        /// </summary>
        private void ValidateFormFields(IEntityManager em, RegraTributariaVO regraTributaria, TabelaPrecoVO tabelaPreco)
        {
            var usuario = PageUtils.GetUsuarioLogado(Page);
            // Permission comes from the user's stock preferences for the logged company, read
            // through the same entity manager as the save.
            var isFormarPreco = PreferenciaUsuarioEstoqueBusiness.IsFormarPreco(em, PageUtils.GetEmpresaLogada(Page), usuario);
            if (!isFormarPreco)
            {
                throw new Exception("Este usuário não possui permissão para alterar formações de preço.");
            }

            if (regraTributaria == null)
            {
                throw new Exception("É necessário vincular o produto a uma regra tributária.");
            }

            if (tabelaPreco == null)
            {
                throw new Exception("É necessário selecionar uma tabela de preço.");
            }

            bool isValoresCalculados;
            try
            {
                // The flag is stored as 0 or 1 and anything that cannot be converted counts as not
                // calculated. Example: 1 gives true, 0 gives false, and a value that throws during
                // conversion gives false.
                isValoresCalculados = Convert.ToBoolean(hiddenIsValoresCalculados.StatelessValue.ToInteger());
            }
            catch
            {
                isValoresCalculados = false;
            }

            if (!isValoresCalculados)
            {
                throw new Exception("É necessário calcular os valores.");
            }
        }

        /// <summary>
        /// Writes the on-screen formation for the selected package into a price table: the one
        /// passed in when cloning, otherwise the table in the field. Reads and writes share one
        /// entity manager and transaction. The formation is updated when one exists for the package
        /// and table and created otherwise; then history, the package's tax rule and purchase
        /// price, and the tributable unit of products are updated before commit.
        /// </summary>
        private void SaveFormacaoPreco(TabelaPrecoVO tabelaPreco = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    var regraTributaria = new RegraTributariaVO();
                    // Rule loaded with only id, CalreLia link and company, enough for validation
                    // and for AtualizarRegraTributavelProdutoEmbalagem.
                    regraTributaria = txtRegraTributaria.GetEntity<RegraTributariaVO>(em, ExpressionList.New(() => regraTributaria.Id, () => regraTributaria.CalreLiaRegraTributaria.Id, () => regraTributaria.Empresa.Id).ToArray());
                    // Null only on a normal confirm; cloning passes the target table, so the same
                    // screen values go into each chosen table.
                    if (tabelaPreco == null)
                    {
                        tabelaPreco = new TabelaPrecoVO();
                        tabelaPreco = txtTabelaPreco.GetEntity<TabelaPrecoVO>(em, ExpressionList.New(() => tabelaPreco).ToArray());
                    }

                    ValidateFormFields(em, regraTributaria, tabelaPreco);

                    var produtoEmbalagem = new ProdutoEmbalagemVW();
                    // Read as ProdutoEmbalagemVW to get the promotion state together with the id,
                    // keyed by the combo's current value.
                    produtoEmbalagem = EntityUtils.GetEntityByCriteria(em, produtoEmbalagem,
                        ExpressionList.New(
                            () => produtoEmbalagem.Id,
                            () => produtoEmbalagem.IsPromocaoAtiva,
                            () => produtoEmbalagem.PromocaoItemId),
                        DetachedCriteria.NewFromKeys(produtoEmbalagem, cmbEmbalagens.Value.FormatString())
                    );

                    var formacaoPreco = new FormacaoPrecoVO();
                    // Looked up by package and table id inside the transaction, the same pair the
                    // loaders use.
                    formacaoPreco = EntityUtils.GetEntityByCriteria(
                        em,
                        formacaoPreco,
                        ExpressionList.New(() => formacaoPreco),
                        DetachedCriteria.New(
                            () => formacaoPreco.ProdutoEmbalagem.Id == produtoEmbalagem.Id,
                            () => formacaoPreco.TabelaPreco.Id == tabelaPreco.Id
                        )
                    );

                    // With no formation yet for this package and table a new instance is prepared
                    // and filled below; otherwise the loaded record is overwritten field by field.
                    if (formacaoPreco == null)
                    {
                        formacaoPreco = new FormacaoPrecoVO();
                        formacaoPreco.MakeUnloaded();
                    }

                    formacaoPreco.TabelaPreco = tabelaPreco;
                    formacaoPreco.ProdutoEmbalagem = produtoEmbalagem;
                    // Audit fields take the logged user and the server's local time.
                    var usuario = PageUtils.GetUsuarioLogado(Page);
                    formacaoPreco.UsuarioUltimaAlteracao = usuario;
                    formacaoPreco.DataUltimaAlteracao = DateTime.Now;

                    // This purchase price is also pushed to the package by
                    // AtualizarPrecoCompraProdutoEmbalagem after the save.
                    formacaoPreco.PrecoCompra = GetPrecoCompra();

                    //PERCENTUAIS ENTRADA
                    formacaoPreco.FreteValorEntradaPercentual = txtFreteEntradaPercentual.GetDecimalValue();
                    formacaoPreco.OutrasDespesasEntradaPercentual = txtOutrasDespesasEntradaPercentual.GetDecimalValue();
                    formacaoPreco.DescontoValorEntradaPercentual = txtDescontoEntradaPercentual.GetDecimalValue();
                    formacaoPreco.AliquotaIcmsEntradaPercentual = txtAliquotaIcmsEntradaPercentual.GetDecimalValue();
                    formacaoPreco.IcmsDesoneradoEntradaPercentual = txtIcmsDesoneradoEntradaPercentual.GetDecimalValue();
                    formacaoPreco.AliquotaReducaoIcmsEntradaPercentual = txtAliquotaReducaoIcmsEntradaPercentual.GetDecimalValue();
                    formacaoPreco.AliquotaReducaoIcmsStEntradaPercentual = txtAliquotaReducaoIcmsStEntradaPercentual.GetDecimalValue();
                    formacaoPreco.AliquotaIcmsStEntradaPercentual = txtAliquotaIcmsStEntradaPercentual.GetDecimalValue();
                    formacaoPreco.MvaEntradaPercentual = txtMvaEntradaPercentual.GetDecimalValue();
                    formacaoPreco.PautaEntradaValor = txtPautaEntradaValor.GetDecimalValue();
                    formacaoPreco.AliquotaIpiEntradaPercentual = txtAliquotaIpiEntradaPercentual.GetDecimalValue();
                    formacaoPreco.AliquotaPisEntradaPercentual = txtAliquotaPisEntradaPercentual.GetDecimalValue();
                    formacaoPreco.AliquotaCofinsEntradaPercentual = txtAliquotaCofinsEntradaPercentual.GetDecimalValue();

                    //PERCENTUAIS SAIDA
                    formacaoPreco.AliquotaSimplesSaidaPercentual = txtAliquotaSimplesSaidaPercentual.GetDecimalValue();
                    formacaoPreco.ImpostoRendaSaidaPercentual = txtImpostoRendaPercentual.GetDecimalValue();
                    formacaoPreco.AliquotaCsllSaidaPercentual = txtAliquotaCsllPercentual.GetDecimalValue();
                    formacaoPreco.AliquotaCppSaidaPercentual = txtAliquotaCppPercentual.GetDecimalValue();
                    formacaoPreco.AliquotaIcmsSaidaPercentual = txtAliquotaIcmsSaidaPercentual.GetDecimalValue();
                    formacaoPreco.AliquotaReducaoIcmsSaidaPercentual = txtAliquotaReducaoIcmsSaidaPercentual.GetDecimalValue();
                    formacaoPreco.AliquotaReducaoIcmsStSaidaPercentual = txtAliquotaReducaoIcmsStSaidaPercentual.GetDecimalValue();
                    formacaoPreco.AliquotaIcmsStSaidaPercentual = txtAliquotaIcmsStSaidaPercentual.GetDecimalValue();
                    formacaoPreco.MvaSaidaPercentual = txtMvaSaidaPercentual.GetDecimalValue();
                    formacaoPreco.AliquotaIpiSaidaPercentual = txtAliquotaIpiSaidaPercentual.GetDecimalValue();
                    formacaoPreco.AliquotaPisSaidaPercentual = txtAliquotaPisSaidaPercentual.GetDecimalValue();
                    formacaoPreco.AliquotaCofinsSaidaPercentual = txtAliquotaCofinsSaidaPercentual.GetDecimalValue();
                    formacaoPreco.CustoFuncionalPercentual = txtCustoFuncionalPercentual.GetDecimalValue();
                    formacaoPreco.ComissaoSaidaPercentual = txtComissaoPercentual.GetDecimalValue();
                    formacaoPreco.LucroPercentual = txtLucroPercentual.GetDecimalValue();
                    formacaoPreco.LucroAtacadoPercentual = txtLucroAtacadoPercentual.GetDecimalValue();

                    //VALORES ENTRADA
                    formacaoPreco.FreteValorEntradaValor = txtFreteEntradaValor.GetDecimalValue();
                    formacaoPreco.OutrasDespesasEntradaValor = txtOutrasDespesasEntradaValor.GetDecimalValue();
                    formacaoPreco.DescontoValorEntradaValor = txtDescontoEntradaValor.GetDecimalValue();
                    formacaoPreco.AliquotaIcmsEntradaValor = txtAliquotaIcmsEntradaValor.GetDecimalValue();
                    formacaoPreco.IcmsDesoneradoEntradaValor = txtIcmsDesoneradoEntradaValor.GetDecimalValue();
                    formacaoPreco.AliquotaReducaoIcmsEntradaValor = txtAliquotaReducaoIcmsEntradaValor.GetDecimalValue();
                    formacaoPreco.AliquotaReducaoIcmsStEntradaValor = txtAliquotaReducaoIcmsStEntradaValor.GetDecimalValue();
                    formacaoPreco.AliquotaIcmsStEntradaValor = txtAliquotaIcmsStEntradaValor.GetDecimalValue();
                    formacaoPreco.MvaEntradaValor = txtMvaEntradaValor.GetDecimalValue();
                    formacaoPreco.PautaEntradaValor = txtPautaEntradaValor.GetDecimalValue();
                    formacaoPreco.FcpStEntradaValor = txtFcpStEntradaValor.GetDecimalValue();
                    formacaoPreco.AliquotaIpiEntradaValor = txtAliquotaIpiEntradaValor.GetDecimalValue();
                    formacaoPreco.AliquotaPisEntradaValor = txtAliquotaPisEntradaValor.GetDecimalValue();
                    formacaoPreco.AliquotaCofinsEntradaValor = txtAliquotaCofinsEntradaValor.GetDecimalValue();
                    formacaoPreco.FreteFaturamentoEntradaValor = txtFreteFaturamentoEntradaValor.GetDecimalValue();
                    formacaoPreco.ImpostosFaturamentoEntradaValor = txtImpostosFaturamentoEntradaValor.GetDecimalValue();
                    formacaoPreco.OutrosFaturamentoEntradaValor = txtOutrosFaturamentoEntradaValor.GetDecimalValue();
                    formacaoPreco.PrecoEfetivoDeCompra = txtPrecoEfetivoDeCompra.GetDecimalValue();
                    formacaoPreco.PrecoCusto = txtPrecoCusto.GetDecimalValue();

                    //VALORES SAIDA
                    formacaoPreco.AliquotaSimplesSaidaValor = txtAliquotaSimplesSaidaValor.GetDecimalValue();
                    formacaoPreco.ImpostoRendaSaidaValor = txtImpostoRendaValor.GetDecimalValue();
                    formacaoPreco.AliquotaCsllSaidaValor = txtAliquotaCsllValor.GetDecimalValue();
                    formacaoPreco.AliquotaCppSaidaValor = txtAliquotaCppValor.GetDecimalValue();
                    formacaoPreco.AliquotaIcmsSaidaValor = txtAliquotaIcmsSaidaValor.GetDecimalValue();
                    formacaoPreco.AliquotaReducaoIcmsSaidaValor = txtAliquotaReducaoIcmsSaidaValor.GetDecimalValue();
                    formacaoPreco.AliquotaReducaoIcmsStSaidaValor = txtAliquotaReducaoIcmsStSaidaValor.GetDecimalValue();
                    formacaoPreco.AliquotaIcmsStSaidaValor = txtAliquotaIcmsStSaidaValor.GetDecimalValue();
                    formacaoPreco.MvaSaidaValor = txtMvaSaidaValor.GetDecimalValue();
                    formacaoPreco.PautaSaidaValor = txtPautaSaidaValor.GetDecimalValue();
                    formacaoPreco.AliquotaIpiSaidaValor = txtAliquotaIpiSaidaValor.GetDecimalValue();
                    formacaoPreco.AliquotaPisSaidaValor = txtAliquotaPisSaidaValor.GetDecimalValue();
                    formacaoPreco.AliquotaCofinsSaidaValor = txtAliquotaCofinsSaidaValor.GetDecimalValue();
                    formacaoPreco.CustoFuncionalValor = txtCustoFuncionalValor.GetDecimalValue();
                    formacaoPreco.ComissaoSaidaValor = txtComissaoValor.GetDecimalValue();
                    formacaoPreco.LucroValor = txtLucroValor.GetDecimalValue();
                    formacaoPreco.LucroAtacadoValor = txtLucroAtacadoValor.GetDecimalValue();

                    //PRECO
                    var precoVenda = txtPrecoVenda.GetDecimalValue();

                    //se o produto de embalagem estiver com promocão ativa e estiver trocando os preços
                    if (produtoEmbalagem.IsPromocaoAtiva)
                    {
                        // For a package on an active promotion, the screen's sale price becomes
                        // the promotion item's original price, and a promotional price above zero
                        // replaces the sale price stored in the formation. Example: screen 12.00
                        // and promotion 9.90 give ValorOriginal 12.00 and PrecoVenda 9.90;
                        // promotion null or 0 gives PrecoVenda 12.00.
                        var promocaoItem = new PromocaoItemVO();
                        promocaoItem = EntityUtils.GetEntityByCriteria(em, promocaoItem, ExpressionList.New(() => promocaoItem.Id, () => promocaoItem.ValorOriginal, () => promocaoItem.ValorPromocao),
                            DetachedCriteria.New(() => promocaoItem.Id == produtoEmbalagem.PromocaoItemId));

                        if (promocaoItem != null) //atualizar preço original da promoção
                        {
                            promocaoItem.ValorOriginal = precoVenda;

                            if ((promocaoItem.ValorPromocao ?? 0) > 0) //verifica se já não existe um preço de promocao cadastrado, se existir, não deve trocar o preço enviado pela tela.
                                precoVenda = promocaoItem.ValorPromocao.Value;

                            // Only ValorOriginal is saved on the promotion item, within the same
                            // transaction.
                            em.Save(promocaoItem, () => promocaoItem.ValorOriginal);
                        }
                    }
                    // Stored sale price is the screen price unless a promotional price replaced it
                    // above; the wholesale price is stored as entered.
                    formacaoPreco.PrecoVenda = precoVenda;
                    formacaoPreco.PrecoEquilibrio = txtPrecoEquilibrio.GetDecimalValue();
                    formacaoPreco.PrecoEquilibrioFiscal = txtPrecoEquilibrioFiscal.GetDecimalValue();
                    formacaoPreco.MarkUpPercentual = txtMarkUp.GetDecimalValue();
                    formacaoPreco.MarkUpPrecoCompraPercentual = txtMarkUpPrecoCompra.GetDecimalValue();
                    formacaoPreco.QtdeMinimaPrecoAtacado = txtQtdeMinimaPrecoAtacado.GetDecimalValue();
                    formacaoPreco.PrecoAtacado = txtPrecoAtacado.GetDecimalValue();

                    // DataAlteracao is what Page_Load shows in the panel title the next time this
                    // formation is opened for editing.
                    formacaoPreco.DataAlteracao = DateTime.Now;

                    em.Save(formacaoPreco);

                    // History is built from the formation just saved and written in the same
                    // transaction.
                    var historico = FormacaoPrecoBusiness.GerarFormacaoPrecoHistorico(usuario, formacaoPreco);
                    em.Save(historico);

                    // Reloads the package as a ProdutoEmbalagemVO with its current rule; the
                    // update methods receive it with the rule from the field and the saved
                    // purchase price.
                    var produtoEmbalagem2 = new ProdutoEmbalagemVO();
                    produtoEmbalagem2 = EntityUtils.GetEntityByCriteria(em, produtoEmbalagem2,
                        ExpressionList.New(
                            () => produtoEmbalagem2.RegraTributaria.Id,
                            () => produtoEmbalagem2.RegraTributaria.CalreLiaRegraTributaria.Id
                            ),
                        DetachedCriteria.New(() => produtoEmbalagem2.Id == formacaoPreco.ProdutoEmbalagem.Id)
                    );

                    ProdutoBusiness.AtualizarRegraTributavelProdutoEmbalagem(em, produtoEmbalagem2, regraTributaria);
                    ProdutoBusiness.AtualizarPrecoCompraProdutoEmbalagem(em, produtoEmbalagem2, formacaoPreco.PrecoCompra);
                    ProdutoBusiness.AtualizarUnidadeTributavelProdutos(em);

                    // Commit happens only after the formation, history and package updates all
                    // succeed.
                    em.CommitTransaction();

                }
                catch
                {
                    // Any failure, validation included, rolls back everything since
                    // BeginTransaction and is rethrown so the click handler shows the message.
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Saves into the table in the field and names the package by the combo's selected text in
        /// the success notification; errors are shown in a message box.
        /// </summary>
        public void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs args)
        {
            try
            {
                SaveFormacaoPreco();
                ControlUtils.ShowNotification($"Formação de Preço [Embalagem: {cmbEmbalagens.SelectedItem.Text}] confirmada com sucesso.", icon: Ext.Net.Icon.Accept);
                cmbEmbalagens.Focus();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        #region ** CLONAGEM TABELA DE PRECO **
        /// <summary>
        /// Opens the clone window and clears its fields with LimpaTodosOsCamposNoContainer.
        /// </summary>
        private void BtnClonarFormacaoPreco_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                windowClonaFormacaoPreco.Show();
                ControlUtils.LimpaTodosOsCamposNoContainer(windowClonaFormacaoPreco);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Saves the current screen into every ticked table. Each table is loaded by the primary
        /// key held in its checkbox Tag and saved with its own SaveFormacaoPreco call, so each has
        /// its own transaction: if the third of four tables fails, the first two stay saved and the
        /// message is shown. Each save also requires the calculated flag, as a normal confirm does.
        /// </summary>
        private void BtnConfirmarCloneFormacaoPreco_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // Only controls whose exact type is PCheckBox are taken from the panel, and of
                // those only the ticked ones.
                var listaItensMarcados = pnlClonaFormacaoPrecoContent.Controls.Cast<object>()
                                                                              .Where(c => c.GetType() == typeof(PelnoDex.Web.UI.Entity.Controls.PCheckBox))
                                                                              .Cast<PelnoDex.Web.UI.Entity.Controls.PCheckBox>()
                                                                              .Where(c => c.Checked)
                                                                              .ToArray();
                if (listaItensMarcados.Length == 0)
                {
                    // Nothing ticked: a message is shown and no table is touched.
                    ControlUtils.ShowMessageBox("É necessário selecionar pelo menos uma tabela de preço.");
                    return;
                }
                // The Tag holds the primary key string set in AddTabelaClonar, whether the
                // checkbox was built from the query or from the stored list.
                foreach (var tabelaPrecoPrimaryKey in listaItensMarcados.Select(x => x.Tag.ToString()))
                {
                    var tabelaPreco = new TabelaPrecoVO();
                    tabelaPreco = EntityUtils.GetEntityByCriteria(
                        tabelaPreco,
                        DetachedCriteria.NewFromKeys(tabelaPreco, tabelaPrecoPrimaryKey)
                    );

                    // A key that no longer matches a table stops the loop with an exception;
                    // tables saved in earlier iterations remain saved.
                    if (tabelaPreco == null)
                    {
                        throw new Exception($"Tabela de preço '{tabelaPrecoPrimaryKey}' inválida.");
                    }

                    SaveFormacaoPreco(tabelaPreco);

                    // Clearing the stored list makes the next request query the tables again and
                    // rebuild the checkboxes.
                    hiddenTabelasClonagem.StatelessValue = null;

                    ControlUtils.ShowNotification($"Formação de Preço [Tabela: {tabelaPreco.Id} - {tabelaPreco.DefaultText}] clonada com sucesso.", icon: Ext.Net.Icon.Accept);
                    windowClonaFormacaoPreco.Hide();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Cancel hides the window and clears its fields; the stored list stays, so the same
        /// checkboxes are rebuilt on the next request.
        /// </summary>
        private void BtnCancelarCloneFormacaoPreco_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                windowClonaFormacaoPreco.Hide();
                ControlUtils.LimpaTodosOsCamposNoContainer(windowClonaFormacaoPreco);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        #endregion
    }
}
