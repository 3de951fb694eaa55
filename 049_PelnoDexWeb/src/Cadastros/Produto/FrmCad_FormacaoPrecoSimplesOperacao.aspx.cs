/*
 * Code-behind for an edit form that works out a sale price from a purchase price, a markup
 * percentage and a suggested sale price, then saves it with its package price and a history
 * record. Page_Load subscribes handlers to the master page and binds the two search fields, and
 * the master then drives the flow. OnFrmLoad hands filling and saving to the manual handlers,
 * OnManualFillForm copies the loaded entity into the fields, OnValidateFormFields blocks saving
 * until values are calculated, and OnManualSaveEntity writes the records. Calculation runs either
 * in the browser, on blur of the price fields, or on the server, through the calculate button.
 * Both paths set hiddenIsValoresCalculados, the flag that validation reads.
 */
namespace PelnoDex.Web.Cadastros.Produto
{
    using Veltatec.Base.Utils;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.Data.Utils;
    using PelnoDex.Business.Cadastros.Produto;
    using PelnoDex.Business.Preferencias.Empresa.EFD;
    using PelnoDex.Domain.Entities.Cadastro.Produto;
    using PelnoDex.Web.Arguments;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.UI.Entity.Extensions;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Utils;
    using System;
    using System.Web.UI;

    public partial class FrmCad_FormacaoPrecoSimplesOperacao : WPGenerica
    {
        /// <summary>
        /// Client call attached to each price field's blur; it must match the function name defined
        /// by the script in ConfigureBlurListeners.
        /// </summary>
        private const string BlurGenericListener = "calcularFormacaoPrecoSimples();";
        /// <summary>
        /// Entity cached for GetCustomEntity; null until first requested, and since a page instance
        /// serves one request, the cache lasts one request.
        /// </summary>
        private FormacaoPrecoVO FormacaoPreco;


        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Template instance used only inside the expressions below to name bound properties.
            FormacaoPrecoVO formacaoPreco = new FormacaoPrecoVO();

            // Subscriptions are made on every request, postbacks included, because event handlers
            // on a page instance do not carry over between requests.
            this.Master.OnFrmLoad += new PelnoDex.Web.Delegates.FrmLoadEventHandler(this.Master_OnFrmLoad);
            this.Master.OnManualFillForm += new PelnoDex.Web.Delegates.ManualOperationEventHandler(this.Master_OnManualFillForm);
            this.Master.OnValidateFormFields += new PelnoDex.Web.Delegates.ValidateFormFieldsEventHandler(this.Master_OnValidateFormFields);
            this.Master.OnManualSaveEntity += new PelnoDex.Web.Delegates.ManualOperationEventHandler(this.Master_OnManualSaveEntity);
            // A delegate assignment rather than an event, so it replaces any earlier loader with
            // Master_GetCustomEntity.
            this.Master.GetCustomEntity = new Func<string, PelnoDex.Domain.Contracts.PelnoDexEntity>(this.Master_GetCustomEntity);

            this.btnCalcularValores.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.btnCalcularValores_Click);

            // Template used only to name Id and Ean as the keys the search field looks up by.
            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
            this.txtProdutoEmbalagem.SetDataColumn(() => formacaoPreco.ProdutoEmbalagem);

            //coluna de consulta
            this.txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
            this.txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
            this.txtProdutoEmbalagem.DefaultTextControl = this.txtProdutoEmbalagemDescricao;
            // The lookup button opens the package query page, whose selection fills this field and
            // the description box.
            this.txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
            this.txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtTabelaPreco.SetDataColumn(() => formacaoPreco.TabelaPreco);
            this.txtTabelaPreco.DefaultTextControl = this.txtTabelaPrecoDescricao;
            // This lookup points to the price table registration page rather than a query page.
            this.txtTabelaPreco.ConsultaUrl = "~/Cadastros/Produto/FrmCad_TabelaPreco.aspx";
            this.txtTabelaPreco.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtTabelaPreco.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            
            // First load only: the flag starts cleared and the client script is registered.
            if (!IsPostBack)
            {
                // Cleared means the validator refuses to save until a calculation runs;
                // Master_OnFrmLoad sets it to true for the Editar operation.
                this.hiddenIsValoresCalculados.StatelessValue = ConvertibleUtils.ToInteger(false);
                this.ConfigureBlurListeners();
            }
        }

        /// <summary>
        /// Hides the base Master with a cast; the page throws InvalidCastException if placed under
        /// a master of another type.
        /// </summary>
        public WMCadastroOperacao Master => (WMCadastroOperacao)base.Master;

        /// <summary>
        /// Wires the four price fields to the client function and registers that function as a
        /// startup script.
        /// </summary>
        private void ConfigureBlurListeners()
        {
            txtPrecoCompra.AddBlurListener(BlurGenericListener);
            txtMarkUpPercentual.AddBlurListener(BlurGenericListener);
            txtPrecoVenda.AddBlurListener(BlurGenericListener);
            txtPrecoVendaSugerido.AddBlurListener(BlurGenericListener);

            // Each control's ClientID is interpolated so the JavaScript reaches the components by
            // id; doubled braces are literal braces. The fiscal regime id is read on the server
            // while the script is built and embedded as a constant. Unlike the server path, this
            // function writes the markup fields whatever the result.
            string script = $@"
                    var calcularFormacaoPrecoSimples = function () {{
                        var formacaoPrecoArgs = new TributacaoArgs({{
                                IsCalcularPorMarkUp : true,
                                PrecoInicial : {txtPrecoCompra.ClientID}.getDecimalValue(),
                                PrecoVendaSugerido : {txtPrecoVendaSugerido.ClientID}.getDecimalValue(),
                                MarkUpPercentual : {txtMarkUpPercentual.ClientID}.getDecimalValue(),
                                RegimeFiscal : {ConvertibleUtils.ToInteger(PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(PageUtils.GetEmpresaLogada(Page), false).Id).ToString()}
                        }});

                        var tributacaoResult = CalcularValores(formacaoPrecoArgs);

                        {txtMarkUpPercentual.ClientID}.setDecimalValue(tributacaoResult.MarkUp);
                        {txtMarkUpValor.ClientID}.setDecimalValue(tributacaoResult.MarkUpValor);
                        {txtPrecoVenda.ClientID}.setDecimalValue(tributacaoResult.PrecoVenda);
                        {hiddenIsValoresCalculados.ClientID}.setValue(1);
                    }}
                ";

            // The true argument makes ASP.NET add the script tags. Registering the same type and
            // key again adds it only once.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "calcularFormacaoPrecoSimples", script, true);
        }

        /// <summary>
        /// Opens an entity manager just for this lookup and disposes it once the entity has been
        /// loaded and returned.
        /// </summary>
        private PelnoDex.Domain.Contracts.PelnoDexEntity Master_GetCustomEntity(string primaryKey)
        {
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
            {
                return GetFormacaoPreco(em, primaryKey);
            }
        }

        private PelnoDex.Domain.Contracts.PelnoDexEntity GetFormacaoPreco(IEntityManager em, string primaryKey)
        {
            try
            {
                // Once the cached entity reports IsLoaded, later calls return it whatever
                // primaryKey they pass; otherwise it is queried by key with the columns in
                // FormacaoPrecoExpressionList.
                this.FormacaoPreco = this.FormacaoPreco ?? new FormacaoPrecoVO();
                if (!this.FormacaoPreco.IsLoaded)
                    this.FormacaoPreco = EntityUtils.GetEntityByCriteria<FormacaoPrecoVO>(em, this.FormacaoPreco, FormacaoPrecoBusiness.FormacaoPrecoExpressionList, Veltatec.Data.Framework.Criteria.DetachedCriteria.NewFromKeys(this.FormacaoPreco, primaryKey));
                return this.FormacaoPreco;
            }
            catch
            {
                throw;
            }
        }

        private void btnCalcularValores_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            CalcularValores();
        }

        private void CalcularValores_Blur(object sender, Ext.Net.DirectEventArgs e)
        {
            CalcularValores();
        }

        /// <summary>
        /// Server-side counterpart of the client script: reads the three inputs, calls
        /// TributacaoBusiness.CalcularValoresSimples and writes the results back.
        /// </summary>
        private void CalcularValores()
        {
            try
            {
                var tributacaoArgs = new TributacaoArgs();
                tributacaoArgs.IsCalcularPrecoPorMarkUp = true;
                tributacaoArgs.PrecoInicial = this.txtPrecoCompra.GetDecimalValue();
                tributacaoArgs.PrecoVendaSugerido = this.txtPrecoVendaSugerido.GetDecimalValue();
                tributacaoArgs.PrecoMarkUpPercentual = this.txtMarkUpPercentual.GetDecimalValue();

                var tributacaoResult = TributacaoBusiness.CalcularValoresSimples(tributacaoArgs);

                // Markup fields are overwritten only for a positive result. For example, if MarkUp
                // comes back as 0, the typed percentage and the old markup value stay, but the
                // sale price below is still replaced.
                if (tributacaoResult.MarkUp > decimal.Zero)
                {
                    this.txtMarkUpPercentual.SetTextValue(tributacaoResult.MarkUp);
                    this.txtMarkUpValor.SetTextValue(tributacaoResult.MarkUpValor);
                }

                this.txtPrecoVenda.SetTextValue(tributacaoResult.PrecoVenda);
                // Marks the calculation as done so Master_OnValidateFormFields lets the save
                // through.
                this.hiddenIsValoresCalculados.StatelessValue = ConvertibleUtils.ToInteger(true);
            }
            catch
            {
                throw;
            }
        }

        #region eventos de master

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // With automatic fill and save turned off, the entity is moved to and from the fields
            // only by Master_OnManualFillForm and Master_OnManualSaveEntity.
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true;

            this.txtPrecoVendaSugerido.NextComponentFocus = this.Master.BtnConfirmar;
            // The Detalhar view only displays values, so recalculation is disabled there.
            this.btnCalcularValores.Disabled = args.Operation == PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum.Detalhar;

            // A record opened for editing counts as already calculated, so it can be saved
            // unchanged without pressing calculate.
            if (!IsPostBack && args.Operation == PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum.Editar)
            {
                this.hiddenIsValoresCalculados.StatelessValue = ConvertibleUtils.ToInteger(true);
            }
        }

        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            try
            {
                var formacaoPreco = (FormacaoPrecoVO)args.EntityInstance;

                var produtoEmbalagem = new ProdutoEmbalagemVO();
                // Copies only Id, Descricao and PrecoCompra of the related package into a fresh
                // object for the search field to show; the price table gets Id and Descricao.
                produtoEmbalagem = EntityUtils.FillEntity<ProdutoEmbalagemVO>(formacaoPreco.ProdutoEmbalagem, ExpressionList.New(() => produtoEmbalagem.Id, () => produtoEmbalagem.Descricao, () => produtoEmbalagem.PrecoCompra));

                var tabelaPreco = new TabelaPrecoVO();
                tabelaPreco = EntityUtils.FillEntity<TabelaPrecoVO>(formacaoPreco.TabelaPreco, ExpressionList.New(() => tabelaPreco.Id, () => tabelaPreco.Descricao));

                //campos white de tela detalhar
                this.txtTabelaPreco.SetTextValue(tabelaPreco);
                this.txtProdutoEmbalagem.SetTextValue(produtoEmbalagem);
                this.txtPrecoCompra.SetTextValue(formacaoPreco.PrecoCompra);
                this.txtPrecoVenda.SetTextValue(formacaoPreco.PrecoVenda);
                // The markup value and the suggested price are not filled from the entity; they
                // stay empty until a calculation runs.
                this.txtMarkUpPercentual.SetTextValue(formacaoPreco.MarkUpPercentual);
            }
            catch
            {
                throw;
            }           
        }

        private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
        {
            try
            {
                // Any flag value that converts to false, including the initial one, cancels the
                // save with a notification.
                if (!this.hiddenIsValoresCalculados.StatelessValue.ToInteger().ToBoolean())
                {
                    ControlUtils.ShowNotificationError("É necessário calcular os valores!");
                    args.IsCanceled = true;
                }
            }
            catch (Exception ex)
            {
                // A failure while checking also cancels the save, showing the exception message.
                ControlUtils.ShowApplicationError(ex.Message);
                args.IsCanceled = true;
            }
        }

        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            try
            {
                var formacaoPreco = (FormacaoPrecoVO)args.EntityInstance;

                var tabelaPreco = new TabelaPrecoVO();
                // The related entities are rebuilt from the search fields with the same column
                // lists used when filling the form.
                formacaoPreco.TabelaPreco = this.txtTabelaPreco.GetEntity<TabelaPrecoVO>(ExpressionList.New(() => tabelaPreco.Id, () => tabelaPreco.Descricao));

                var produtoEmbalagem = new ProdutoEmbalagemVO();
                formacaoPreco.ProdutoEmbalagem = this.txtProdutoEmbalagem.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagem.Id, () => produtoEmbalagem.Descricao, () => produtoEmbalagem.PrecoCompra));
                formacaoPreco.UsuarioUltimaAlteracao = PageUtils.GetUsuarioLogado(this.Page);
                formacaoPreco.DataUltimaAlteracao = DateTime.Now;
                // The typed purchase price is written to the package, to the price formation and,
                // through the package, to PrecoCusto, so all three hold the same value.
                formacaoPreco.ProdutoEmbalagem.PrecoCompra = this.txtPrecoCompra.GetDecimalValue();
                formacaoPreco.PrecoCompra = this.txtPrecoCompra.GetDecimalValue();
                formacaoPreco.PrecoCusto = formacaoPreco.ProdutoEmbalagem.PrecoCompra;
                formacaoPreco.PrecoVenda = this.txtPrecoVenda.GetDecimalValue();
                formacaoPreco.MarkUpPercentual = this.txtMarkUpPercentual.GetDecimalValue();

                // Order of writes on args.EntityManager: the price formation, then only the
                // package's PrecoCompra column, then a history record built from the just-updated
                // entity, then the product tributable-unit update.
                args.EntityManager.Save(formacaoPreco);

                //atualiza preco da embalagem (custo)
                args.EntityManager.Save(formacaoPreco.ProdutoEmbalagem, () => produtoEmbalagem.PrecoCompra);

                var usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);
                var formacaoPrecoHistorico = FormacaoPrecoBusiness.GerarFormacaoPrecoHistorico(usuarioLogado, formacaoPreco);
                args.EntityManager.Save(formacaoPrecoHistorico);

                // Receives only the entity manager and no product, so it is not limited to the
                // product saved here.
                ProdutoBusiness.AtualizarUnidadeTributavelProdutos(args.EntityManager);

                // Reached only if every save succeeded; any exception skips it and propagates to
                // the master.
                args.IsOperationOk = true;
            }
            catch
            {
                throw;
            }
        }

        #endregion
    }
}
