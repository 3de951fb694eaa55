/*
 * Runs a web form that creates, edits or views a transport fiscal note (NotaFiscalTransporteVO)
 * and its product items. Page_Load binds every lookup field, button and grid event on each
 * request. On the first request it either loads an existing note from the decrypted PrimaryKey
 * query value or leaves the items panel disabled. btnIniciarNota_Click checks a minimal header,
 * creates the note through NotaFiscalTransporteBusiness and stores its key parts in hidden fields,
 * which later postbacks use to find the note again. Items are added, edited, viewed and deleted
 * through windowProduto and the grid, and saves and deletes recompute totals through
 * CalcularTotais. btnConfirmar_Click runs the full validation and saves the note as Gerada.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.NFe.Util.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Transporte;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Fiscal.Enums;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Transporte
{
    public partial class FrmNotaFiscalTransporteOperacao : WPGenerica
    {
        /// <summary>
        /// Set only on the first request, from the encrypted OperacaoTipo query value. It is an
        /// ordinary page property, so on postbacks it holds the enum's default value.
        /// </summary>
        public OperacaoTipoEnum OperacaoTipo { get; set; }

        /// <summary>
        /// The note being worked on. A new page object serves each request, so this holds only what
        /// the current request's code assigned. The note's identity across postbacks lives in
        /// hiddenNotaPrimaryKey, and several handlers rebuild this object from that key before they
        /// use it.
        /// </summary>
        protected NotaFiscalTransporteVO NotaFiscalTransporte { get; set; }

        /// <summary>
        /// Sets up the locking grid view during PreInit, after the base page's own PreInit has run.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// Runs on every request. It reads the query options, binds all fields and server handlers,
        /// and then, on the first request only, loads or prepares the note and applies the
        /// operation type.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The note key arrives encrypted in the query string. Decrypting it into the hidden
            // field makes it available to the first-load branch below, and handlers read it back
            // from there on later postbacks.
            if (Request.QueryString["PrimaryKey"] != null)
            {
                hiddenNotaPrimaryKey.StatelessValue = Veltatec.Base.Utils.EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
            }

            // Detail mode from the query string disables the item buttons, hides Confirm and
            // Cancel, and shows Back wired to close the hosting container. This check runs on
            // every request, unlike the OperacaoTipo check near the end of the method.
            if (Request.QueryString["Detalhar"] != null)
            {
                btnIncluirProduto.Disabled = true;
                btnEditarProduto.Disabled = true;
                btnExcluirProduto.Disabled = true;
                btnConfirmar.Hidden = true;
                btnCancelar.Hidden = true;
                btnVoltar.Hidden = false;
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
            }
            // Server handlers are attached on every request, postback or not. The page object is
            // new each time, and a direct event only reaches a handler that is attached during
            // that same request.
            this.btnIniciarNota.DirectClick += new ComponentDirectEvent.DirectEventHandler(btnIniciarNota_Click);

            // This instance is used only inside the lambdas passed to SetDataColumn, where it
            // names the property each header field binds to.
            NotaFiscalTransporteVO fiscalTransporte = new NotaFiscalTransporteVO();
            // Each lookup field below follows the same pattern. It binds a column, names the
            // control that shows the description, sets the search page the trigger opens, and
            // routes trigger clicks and special keys to the shared consultation handlers.
            this.txtPessoa.SetDataColumn(() => fiscalTransporte.Pessoa);
            this.txtPessoa.DefaultTextControl = this.txtPessoaDescricao;
            this.txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            this.txtPessoa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtPessoa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // The consignee and redespacho fields bind to the same Pessoa column as txtPessoa, so
            // all three search person records. Their values are read separately with GetEntity
            // when the note is started or confirmed.
            this.txtConsignatario.SetDataColumn(() => fiscalTransporte.Pessoa);
            this.txtConsignatario.DefaultTextControl = this.txtConsignatarioDescricao;
            this.txtConsignatario.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            this.txtConsignatario.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtConsignatario.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtRedespacho.SetDataColumn(() => fiscalTransporte.Pessoa);
            this.txtRedespacho.DefaultTextControl = this.txtRedespachoDescricao;
            this.txtRedespacho.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            this.txtRedespacho.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtRedespacho.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtModelo.SetDataColumn(() => fiscalTransporte.Modelo);
            this.txtModelo.DefaultTextControl = this.txtModeloDescricao;
            this.txtModelo.ConsultaUrl = "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalModelo.aspx";
            this.txtModelo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtModelo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // When a model search completes, VerificaModelo enables or clears the key field.
            // btnVerificaModelo is set as the after-search button, and its click handler calls
            // VerificaModelo as well, so both paths apply the same rule.
            this.txtModelo.SearchComplete += VerificaModelo;
            this.txtModelo.BtnAfterSearch = this.btnVerificaModelo;
            this.btnVerificaModelo.DirectClick += new ComponentDirectEvent.DirectEventHandler(btnVerificaModelo_Click);

            this.txtTipoFreteTransporte.SetDataColumn(() => fiscalTransporte.TipoFreteTransporte);
            this.txtTipoFreteTransporte.DefaultTextControl = this.txtTipoFreteTransporteDescricao;
            this.txtTipoFreteTransporte.ConsultaUrl = "~/Cadastros/NotaFiscal/Transporte/Tabelas/FrmCad_TransporteTipoFrete.aspx";
            this.txtTipoFreteTransporte.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtTipoFreteTransporte.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtTipoCteTransporte.SetDataColumn(() => fiscalTransporte.TipoCteTransporte);
            this.txtTipoCteTransporte.DefaultTextControl = this.txtTipoCteTransporteDescricao;
            this.txtTipoCteTransporte.ConsultaUrl = "~/Cadastros/NotaFiscal/Transporte/Tabelas/FrmCad_TransporteTipoCte.aspx";
            this.txtTipoCteTransporte.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtTipoCteTransporte.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtTipoRedespachoTransporte.SetDataColumn(() => fiscalTransporte.TipoRedespachoTransporte);
            this.txtTipoRedespachoTransporte.DefaultTextControl = this.txtTipoRedespachoTransporteDescricao;
            this.txtTipoRedespachoTransporte.ConsultaUrl = "~/Cadastros/NotaFiscal/Transporte/Tabelas/FrmCad_TransporteTipoRedespacho.aspx";
            this.txtTipoRedespachoTransporte.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtTipoRedespachoTransporte.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtMunicipioOrigem.SetDataColumn(() => fiscalTransporte.MunicipioOrigem);
            this.txtMunicipioOrigem.DefaultTextControl = this.txtMunicipioOrigemNome;
            this.txtMunicipioOrigem.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Municipio.aspx";
            this.txtMunicipioOrigem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtMunicipioOrigem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtMunicipioDestino.SetDataColumn(() => fiscalTransporte.MunicipioDestino);
            this.txtMunicipioDestino.DefaultTextControl = this.txtMunicipioDestinoNome;
            this.txtMunicipioDestino.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Municipio.aspx";
            this.txtMunicipioDestino.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtMunicipioDestino.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Series, number, key, plate, plate state and notes are plain inputs, with no search
            // page or description control.
            this.txtSerie.SetDataColumn(() => fiscalTransporte.Serie);
            
            this.txtNumero.SetDataColumn(() => fiscalTransporte.Numero);

            this.txtChave.SetDataColumn(() => fiscalTransporte.Chave);

            this.txtPlacaVeiculo.SetDataColumn(() => fiscalTransporte.PlacaVeiculo);

            this.txtPlacaVeiculoUf.SetDataColumn(() => fiscalTransporte.PlacaVeiculoUf);

            this.txtObservacoes.SetDataColumn(() => fiscalTransporte.Observacoes);

            EfdCfopVO cfop = new EfdCfopVO();
            this.txtCfop.SetDataColumn(() => fiscalTransporte.Cfop);
            // Only CFOP records with IsEntrada true are offered. The same pre-filter is applied to
            // the item CFOP field further down.
            this.txtCfop.AddPreFilter(() => cfop.IsEntrada, true);
            this.txtCfop.DefaultTextControl = this.txtCfopDescricao;
            this.txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            this.txtCfop.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtCfop.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtContaContabil.SetDataColumn(() => fiscalTransporte.ContaContabil);
            this.txtContaContabil.DefaultTextControl = this.txtContaContabilDescricao;
            this.txtContaContabil.ConsultaUrl = "~/Cadastros/EFD/FrmCad_ContaContabil.aspx";
            this.txtContaContabil.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtContaContabil.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // The two dates are bound here and read back with GetDateTime. Both must be filled in
            // before a note can be started or confirmed.
            this.txtDataEmissao.SetDataColumn(() => fiscalTransporte.DataEmissao);

            this.txtDataLancamento.SetDataColumn(() => fiscalTransporte.DataLancamento);

            // Despacho, coleta and pedágio are header charges. CalcularTotais reads them straight
            // from these fields, so an edit counts in the total before it is saved.
            this.txtDespachoValor.SetDataColumn(() => fiscalTransporte.DespachoValor);

            this.txtColetaValor.SetDataColumn(() => fiscalTransporte.ColetaValor);

            this.txtPedagioValor.SetDataColumn(() => fiscalTransporte.PedagioValor);

            // The item fields bind to columns of NotaFiscalTransporteProdutoItemVO through this
            // instance, in the same way the header fields use fiscalTransporte.
            NotaFiscalTransporteProdutoItemVO produtoTransporteItens = new NotaFiscalTransporteProdutoItemVO();
            this.txtProdutoTransporte.SetDataColumn(() => produtoTransporteItens.TransporteProduto);
            this.txtProdutoTransporte.DefaultTextControl = this.txtProdutoTransporteDescricao;
            this.txtProdutoTransporte.ConsultaUrl = "~/Cadastros/NotaFiscal/Transporte/Tabelas/FrmCad_TransporteProduto.aspx";
            this.txtProdutoTransporte.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoTransporte.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // Choosing a transport product fills CFOP, unit, price, CST codes and rates from that
            // product through CarregarTributos. CarregarTributos runs either on SearchComplete or
            // from the after-search button's click handler.
            this.txtProdutoTransporte.SearchComplete += CarregarTributos;
            this.txtProdutoTransporte.BtnAfterSearch = this.btnProdutoCarregarTributos;
            this.btnProdutoCarregarTributos.DirectClick += new ComponentDirectEvent.DirectEventHandler(btnProdutoCarregarTributos_Click);
            
            // This field binds to the whole cfop instance rather than to one of its properties. It
            // shares that instance with the IsEntrada pre-filter on the next line.
            this.txtProdutoCfop.SetDataColumn(() => cfop);
            this.txtProdutoCfop.AddPreFilter(() => cfop.IsEntrada, true);
            this.txtProdutoCfop.DefaultTextControl = this.txtProdutoCfopDescricao;
            this.txtProdutoCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            this.txtProdutoCfop.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoCfop.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Quantity, price, net value and discount fields are read with ToDecimalPTBR when the
            // item is saved, so they are parsed as pt-BR numbers.
            this.txtProdutoQuantidade.SetDataColumn(() => produtoTransporteItens.Quantidade);

            this.txtProdutoUnidade.SetDataColumn(() => produtoTransporteItens.ProdutoUnidade);
            this.txtProdutoUnidade.DefaultTextControl = this.txtProdutoUnidadeDescricao;
            this.txtProdutoUnidade.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoUnidade.aspx";
            this.txtProdutoUnidade.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoUnidade.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // The item account field is bound through the header's ContaContabil column. On save
            // its value is read with GetEntityOnlyWithKeys, not GetEntity.
            this.txtProdutoContaContabil.SetDataColumn(() => fiscalTransporte.ContaContabil);
            this.txtProdutoContaContabil.DefaultTextControl = this.txtProdutoContaContabilDescricao;
            this.txtProdutoContaContabil.ConsultaUrl = "~/Cadastros/EFD/FrmCad_ContaContabil.aspx";
            this.txtProdutoContaContabil.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoContaContabil.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtProdutoPreco.SetDataColumn(() => produtoTransporteItens.ValorUnitarioBruto);

            this.txtProdutoPrecoLiquido.SetDataColumn(() => produtoTransporteItens.ValorTotalLiquido);

            this.txtProdutoDescontoPercentual.SetDataColumn(() => produtoTransporteItens.DescontoPercentual);

            this.txtProdutoDescontoValor.SetDataColumn(() => produtoTransporteItens.DescontoValor);

            // Each tax has a CST lookup followed by base, rate and value fields. The value fields
            // are recalculated on the client when the base or the rate loses focus.
            this.txtProdutoIcms.SetDataColumn(() => produtoTransporteItens.CstIcms);
            this.txtProdutoIcms.DefaultTextControl = this.txtProdutoIcmsDescricao;
            this.txtProdutoIcms.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ICMS.aspx";
            this.txtProdutoIcms.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoIcms.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtProdutoBaseCalculoIcms.SetDataColumn(() => produtoTransporteItens.BaseCalculoIcms);

            this.txtProdutoIcmsPercentual.SetDataColumn(() => produtoTransporteItens.IcmsPercentual);

            this.txtProdutoIcmsValor.SetDataColumn(() => produtoTransporteItens.IcmsValor);

            this.txtProdutoPis.SetDataColumn(() => produtoTransporteItens.CstPis);
            this.txtProdutoPis.DefaultTextControl = this.txtProdutoPisDescricao;
            this.txtProdutoPis.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_PIS.aspx";
            this.txtProdutoPis.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoPis.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtProdutoBaseCalculoPis.SetDataColumn(() => produtoTransporteItens.BaseCalculoPis);

            this.txtProdutoPisPercentual.SetDataColumn(() => produtoTransporteItens.PisPercentual);

            this.txtProdutoPisValor.SetDataColumn(() => produtoTransporteItens.PisValor);

            this.txtProdutoCofins.SetDataColumn(() => produtoTransporteItens.CstCofins);
            this.txtProdutoCofins.DefaultTextControl = this.txtProdutoCofinsDescricao;
            this.txtProdutoCofins.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_COFINS.aspx";
            this.txtProdutoCofins.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoCofins.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtProdutoBaseCalculoCofins.SetDataColumn(() => produtoTransporteItens.BaseCalculoCofins);

            this.txtProdutoCofinsPercentual.SetDataColumn(() => produtoTransporteItens.CofinsPercentual);

            this.txtProdutoCofinsValor.SetDataColumn(() => produtoTransporteItens.CofinsValor);

            // The grid builds its columns in gridProdutos_FrmLoad and limits its rows to the
            // current note in gridProdutos_PrepareGridFilters. HiddenPreFilters is given the
            // page's hidden pre-filter control.
            this.gridProduto.PrepareGrid += gridProdutos_FrmLoad;
            this.gridProduto.HiddenPreFilters = this.gridProdutosHiddenPreFilters;
            this.gridProduto.PrepareGridFilters += gridProdutos_PrepareGridFilters;

            // Blur handlers are attached after the fields are bound.
            // InitializeProdutoControlBlurEvents splits the recalculations between client script
            // and server postbacks.
            InitializeProdutoControlBlurEvents();

            // The item buttons drive windowProduto. Include clears it, Edit and Detail fill it
            // from the selected row, Confirm saves, and Cancel and Back close it.
            this.btnIncluirProduto.DirectEvents.Click.Event += btnIncluirProduto_Click;
            this.btnEditarProduto.DirectEvents.Click.Event += this.btnEditarProduto_Click;
            this.btnConfirmarProduto.DirectClick += this.btnConfirmarProduto_Click;
            this.btnCancelarProduto.DirectClick += this.btnCancelarProduto_Click;
            this.btnExcluirProduto.DirectEvents.Click.Event += this.btnExcluirProduto_Click;
            // When Delete is clicked, the client evaluates confirmaExclusao with the grid's client
            // id and sends the result, because Raw mode passes the expression rather than literal
            // text. btnExcluirProduto_Click reads that result as a boolean.
            this.btnExcluirProduto.DirectEvents.Click.ExtraParams.Add(new Parameter("confirmaExclusao", "confirmaExclusao('" + this.gridProduto.ClientID + "')", ParameterMode.Raw));
            this.btnDetalharProduto.DirectEvents.Click.Event += this.btnDetalharProduto_Click;
            this.btnVoltarProduto.DirectEvents.Click.Event += this.btnVoltarProduto_Click;

            // First-request setup only. On postbacks the controls keep the state they already
            // carry.
            if (!IsPostBack)
            {
                tabPanel.ActiveIndex = 0;
                // The freight nature combo is filled from the NaturezaFreteContribuicoes enum. An
                // item may leave it empty, in which case btnConfirmarProduto_Click stores null.
                cmbProdutoNaturezaFrete.FillFromEnumNull<NaturezaFreteContribuicoes>();

                // Cancel gets the script that closes the hosting container. It is added only on
                // the first request, unlike Back in detail mode.
                this.btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                // With a key, the note is loaded and its key fields are locked. Without a key, the
                // items panel stays disabled until btnIniciarNota_Click creates the note and
                // enables the panel.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
                {
                    LoadNotaFiscal(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue));
                }
                else
                {
                    EnablePanels(false);
                }

                if (Request.QueryString["OperacaoTipo"] != null)
                {
                    // The decrypted text is matched to an OperacaoTipoEnum member by name. Only
                    // Detalhar changes the page, by locking all header fields and item buttons
                    // through BlockEdit.
                    OperacaoTipo = EnumUtils.GetEnumByName<OperacaoTipoEnum>(Veltatec.Base.Utils.EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]));

                    if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
                    {
                        this.BlockEdit(true);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the selected item read-only. FillWindowProduto loads and shows the item, then
        /// WindowProdutosBlock(true) disables the fields and swaps Confirm and Cancel for Back.
        /// With no row selected, FillWindowProduto throws and the message box shows the error.
        /// </summary>
        private void btnDetalharProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.FillWindowProduto();
                WindowProdutosBlock(true);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }


        /// <summary>
        /// Hides the window, restores its editable layout and clears every field in it.
        /// </summary>
        private void btnVoltarProduto_Click(object sender, DirectEventArgs e)
        {
            this.windowProduto.Hide();
            WindowProdutosBlock(false);
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
        }

        /// <summary>
        /// true puts windowProduto in read-only mode: Confirm and Cancel are hidden, Back is shown
        /// and the item inputs are disabled. false reverses all of it. txtProdutoContaContabil is
        /// not in this list, so its state is left as it is.
        /// </summary>
        private void WindowProdutosBlock(bool value)
        {
            this.btnConfirmarProduto.Hidden = value;
            this.btnCancelarProduto.Hidden = value;
            this.btnVoltarProduto.Hidden = !value;
            this.txtProdutoTransporte.Disabled = value;
            this.txtProdutoCfop.Disabled = value;
            this.txtProdutoNaturezaBaseCalculo.Disabled = value;
            this.cmbProdutoNaturezaFrete.Disabled = value;
            this.txtProdutoQuantidade.Disabled = value;
            this.txtProdutoUnidade.Disabled = value;
            this.txtProdutoPreco.Disabled = value;
            this.txtProdutoPrecoLiquido.Disabled = value;
            this.txtProdutoDescontoValor.Disabled = value;
            this.txtProdutoIcms.Disabled = value;
            this.txtProdutoIcmsPercentual.Disabled = value;
            this.txtProdutoBaseCalculoIcms.Disabled = value;
            this.txtProdutoIcmsValor.Disabled = value;
            this.txtProdutoBaseCalculoPis.Disabled = value;
            this.txtProdutoPis.Disabled = value;
            this.txtProdutoPisPercentual.Disabled = value;
            this.txtProdutoPisValor.Disabled = value;
            this.txtProdutoBaseCalculoCofins.Disabled = value;
            this.txtProdutoCofins.Disabled = value;
            this.txtProdutoCofinsPercentual.Disabled = value;
            this.txtProdutoCofinsValor.Disabled = value;
            this.txtProdutoDescontoPercentual.Disabled = value;

        }

        /// <summary>
        /// Locks (true) or unlocks (false) the header fields, the final Confirm button and the item
        /// add, edit and delete buttons. Page_Load calls it with true when OperacaoTipo is
        /// Detalhar.
        /// </summary>
        public void BlockEdit(bool value)
        {
            this.btnConfirmar.Disabled = value;
            this.txtPessoa.Disabled = value;
            this.txtModelo.Disabled = value;
            this.txtSerie.Disabled = value;
            this.txtNumero.Disabled = value;
            this.txtObservacoes.Disabled = value;
            this.txtCfop.Disabled = value;
            this.txtContaContabil.Disabled = value;
            this.txtDataEmissao.Disabled = value;
            this.txtDataLancamento.Disabled = value;
            this.txtTipoFreteTransporte.Disabled = value;
            this.txtTipoCteTransporte.Disabled = value;
            this.txtTipoRedespachoTransporte.Disabled = value;
            this.txtMunicipioOrigem.Disabled = value;
            this.txtMunicipioDestino.Disabled = value;
            this.txtPlacaVeiculo.Disabled = value;
            this.txtPlacaVeiculoUf.Disabled = value;
            this.txtDespachoValor.Disabled = value;
            this.txtColetaValor.Disabled = value;
            this.txtPedagioValor.Disabled = value;
            this.btnIncluirProduto.Disabled = value;
            this.btnEditarProduto.Disabled = value;
            this.btnExcluirProduto.Disabled = value;
            
        }

        /// <summary>
        /// Prepares the window for a new item. It clears the fields, unlocks them and empties the
        /// item key.
        /// </summary>
        private void btnIncluirProduto_Click(object sender, DirectEventArgs e)
        {

            ControlUtils.LimpaTodosOsCamposNoContainer(this.windowProduto);
            WindowProdutosBlock(false);
            
            // An empty item key is what makes btnConfirmarProduto_Click save a new item, because
            // that method sets a key on the item only when this field is not empty.
            this.hiddenProdutoPrimaryKey.StatelessValue = "";
            this.windowProduto.Show();
        }

        /// <summary>
        /// Server side of the model check, run when the after-search button is clicked. Errors are
        /// shown as a message box.
        /// </summary>
        private void btnVerificaModelo_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.VerificaModelo();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Server side of loading item defaults after a product search, run when
        /// btnProdutoCarregarTributos is clicked.
        /// </summary>
        private void btnProdutoCarregarTributos_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.CarregarTributos();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        /// <summary>
        /// The entity argument is never read. It lets this method serve as the SearchComplete
        /// handler and also be called with no argument.
        /// </summary>
        private void VerificaModelo(IEntity entity = null)
        {
            // Only the model code "57" keeps txtChave editable. Any other text disables it and
            // empties it, which satisfies the rule in both validators that other models carry no
            // key.
            if (this.txtModelo.Text == "57")
            {
                this.txtChave.Disabled = false;
            }
            else
            {
                this.txtChave.Disabled = true;
                this.txtChave.Text = "";
            }
        }

        /// <summary>
        /// Copies the chosen product's CFOP, unit, unit price and the CST and rate for ICMS, PIS
        /// and COFINS into the item window. Each reference is loaded with FillEntity before
        /// SearchEntity, so the description controls show text. Any exception, including one raised
        /// when no product is chosen, is shown as a message box, and fields set before it keep
        /// their values.
        /// </summary>
        private void CarregarTributos(IEntity entity = null)
        {
            try
            {
                TransporteProdutoVO transporteProduto = this.txtProdutoTransporte.GetEntity<TransporteProdutoVO>();

                this.txtProdutoCfop.SearchEntity(EntityUtils.FillEntity(transporteProduto.Cfop));

                this.txtProdutoUnidade.SearchEntity(EntityUtils.FillEntity(transporteProduto.ProdutoUnidade));

                this.txtProdutoPreco.SetTextValue(ConvertibleUtils.ToDoublePTBR(transporteProduto.ValorUnitario));

                this.txtProdutoIcms.SearchEntity(EntityUtils.FillEntity(transporteProduto.CstIcms));

                this.txtProdutoIcmsPercentual.SetTextValue(transporteProduto.AliquotaIcms);

                this.txtProdutoPis.SearchEntity(EntityUtils.FillEntity(transporteProduto.CstPis));

                this.txtProdutoPisPercentual.SetTextValue(transporteProduto.AliquotaPis);

                this.txtProdutoCofins.SearchEntity(EntityUtils.FillEntity(transporteProduto.CstCofins));

                this.txtProdutoCofinsPercentual.SetTextValue(transporteProduto.AliquotaCofins);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Full header validation, used by btnConfirmar_Click. Checks run in a fixed order, and the
        /// first failure throws with a message for the user, so the method never returns false. On
        /// success the out parameters carry the entities and texts the caller saves.
        /// </summary>
        public bool ValidarNota(out PessoaVO pessoa, out NotaFiscalModeloVO modelo, out TipoFreteTransporteVO tipoFreteTransporte, out TipoCteTransporteVO tipoCteTransporte, out TipoRedespachoTransporteVO tipoRedespachoTransporte, out MunicipioVO municipioOrigemTransporte, out MunicipioVO municipioDestinoTransporte, out EfdCfopVO cfop, out string serie, out string numero)
        {
            pessoa = this.txtPessoa.GetEntity<PessoaVO>();

            if (pessoa == null)
            {
                throw new Exception("Selecione uma pessoa para a nota.");
            }

            modelo = this.txtModelo.GetEntity<NotaFiscalModeloVO>();

            if (modelo == null)
            {
                throw new Exception("Selecione um modelo para a nota.");
            }

            tipoFreteTransporte = this.txtTipoFreteTransporte.GetEntity<TipoFreteTransporteVO>();

            if (tipoFreteTransporte == null)
            {
                // A missing freight type, CT-e type, redespacho type or municipality first
                // switches tabPanel to tab 0. The other checks throw without changing the tab.
                tabPanel.ActiveTabIndex = 0;
                throw new Exception("Selecione um Tipo de Frete para a nota.");
            }

            tipoCteTransporte = this.txtTipoCteTransporte.GetEntity<TipoCteTransporteVO>();

            if (tipoCteTransporte == null)
            {
                tabPanel.ActiveTabIndex = 0;
                throw new Exception("Selecione um Tipo de CTe para a nota.");
            }

            tipoRedespachoTransporte = this.txtTipoRedespachoTransporte.GetEntity<TipoRedespachoTransporteVO>();

            if (tipoRedespachoTransporte == null)
            {
                tabPanel.ActiveTabIndex = 0;
                throw new Exception("Selecione um Tipo de Redespacho para a nota.");
            }

            municipioOrigemTransporte = this.txtMunicipioOrigem.GetEntity<MunicipioVO>();

            if (municipioOrigemTransporte == null)
            {
                tabPanel.ActiveTabIndex = 0;
                throw new Exception("Selecione uma Cidade de Origem.");
            }

            municipioDestinoTransporte = this.txtMunicipioDestino.GetEntity<MunicipioVO>();

            if (municipioDestinoTransporte == null)
            {
                tabPanel.ActiveTabIndex = 0;
                throw new Exception("Selecione uma Cidade de Destino.");
            }

            cfop = this.txtCfop.GetEntity<EfdCfopVO>();

            if (cfop == null)
            {
                throw new Exception("Selecione um CFOP para a nota.");
            }

            // Series and number are checked only for being empty. Their text is returned through
            // the out parameters as entered.
            serie = this.txtSerie.Text;
            if (StringUtils.IsEmpty(serie))
            {
                throw new Exception("Insira a série da nota.");
            }

            numero = this.txtNumero.Text;
            if (StringUtils.IsEmpty(numero))
            {
                throw new Exception("Insira o número da nota.");
            }

            if (StringUtils.IsEmpty(this.txtDataEmissao.Text))
            {
                throw new Exception("Insira a Data de Emissão da nota.");
            }

            if (StringUtils.IsEmpty(this.txtDataLancamento.Text))
            {
                throw new Exception("Insira a Data de Lançamento da nota.");
            }

            // For model "57", the key must be exactly 44 characters, and the CNPJ that
            // NFeUtils.GetCnpjFromChave takes from it must equal the person's CpfCnpj. For
            // example, a 43-character key fails the length check before the CNPJ is compared. Any
            // other model must have an empty key.
            if (modelo.Id == "57")
            {
                if (this.txtChave.Text.Length != 44)
                {
                    throw new Exception("Insira uma chave correta.");
                }

                if (pessoa.CpfCnpj != NFeUtils.GetCnpjFromChave(this.txtChave.Text))
                {
                    throw new Exception("A Chave lançada não corresponde ao CNPJ do Emitente.");
                }

            }
            else
            {
                if (this.txtChave.Text.Length != 0)
                {
                    throw new Exception("Modelo CFOP não possue chave.");
                }
            }
            return true;
        }

        /// <summary>
        /// Lighter check used to start a note. It has the same person, model, CFOP, series, number,
        /// date and key-length rules as ValidarNota, but drops the transport type and municipality
        /// checks and the CNPJ match. A note can therefore be started before those are filled in,
        /// and ValidarNota still requires them at confirmation.
        /// </summary>
        public bool ValidarInicioNota(out PessoaVO pessoa, out NotaFiscalModeloVO modelo, out EfdCfopVO cfop, out string serie, out string numero)
        {
            pessoa = this.txtPessoa.GetEntity<PessoaVO>();

            if (pessoa == null)
            {
                throw new Exception("Selecione uma pessoa para a nota.");
            }

            modelo = this.txtModelo.GetEntity<NotaFiscalModeloVO>();

            if (modelo == null)
            {
                throw new Exception("Selecione um modelo para a nota.");
            }

            cfop = this.txtCfop.GetEntity<EfdCfopVO>();

            if (cfop == null)
            {
                throw new Exception("Selecione um CFOP para a nota.");
            }

            serie = this.txtSerie.Text;
            if (StringUtils.IsEmpty(serie))
            {
                throw new Exception("Insira a série da nota.");
            }

            numero = this.txtNumero.Text;
            if (StringUtils.IsEmpty(numero))
            {
                throw new Exception("Insira o número da nota.");
            }

            if (StringUtils.IsEmpty(this.txtDataEmissao.Text))
            {
                throw new Exception("Insira a Data de Emissão da nota.");
            }

            if (StringUtils.IsEmpty(this.txtDataLancamento.Text))
            {
                throw new Exception("Insira a Data de Lançamento da nota.");
            }

            if (modelo.Id == "57")
            {
                if (this.txtChave.Text.Length != 44)
                {
                    throw new Exception("Insira uma chave correta.");
                }

            }
            else
            {
                if (this.txtChave.Text.Length != 0)
                {
                    throw new Exception("Modelo CFOP não possue chave.");
                }
            }
            return true;
        }

        /// <summary>
        /// Checks the minimal header and creates the note through
        /// NotaFiscalTransporteBusiness.IniciarNotaTransporte. It passes every header field,
        /// including optional ones read straight from their controls. Any failure, from validation
        /// or from creation, is shown as a message box and nothing on the page changes.
        /// </summary>
        private void btnIniciarNota_Click(object sender, DirectEventArgs e)
        {
            try
            {
                PessoaVO pessoa;
                NotaFiscalModeloVO modelo;
                EfdCfopVO cfop;
                string serie;
                string numero;

                if (this.ValidarInicioNota(out pessoa, out modelo, out cfop, out serie, out numero))
                {
                    this.NotaFiscalTransporte = NotaFiscalTransporteBusiness.IniciarNotaTransporte(new NotaFiscalTransporteArgs
                    {
                        Empresa = PageUtils.GetEmpresaLogada(Page),
                        Usuario = PageUtils.GetUsuarioLogado(Page),
                        Cfop = cfop,
                        ContaContabil = this.txtContaContabil.GetEntity<ContaContabilVO>(),
                        DataEmissao = this.txtDataEmissao.GetDateTime(),
                        DataLancamento = this.txtDataLancamento.GetDateTime(),
                        Modelo = modelo,
                        Numero = ConvertibleUtils.ToDouble(numero),
                        Chave = this.txtChave.Text,
                        Pessoa = pessoa,
                        Consignatario = this.txtConsignatario.GetEntity<PessoaVO>(),
                        Redespacho = this.txtRedespacho.GetEntity<PessoaVO>(),
                        Serie = serie,
                        TipoFreteTransporte = this.txtTipoFreteTransporte.GetEntity<TipoFreteTransporteVO>(),
                        TipoCteTransporte = this.txtTipoCteTransporte.GetEntity<TipoCteTransporteVO>(),
                        TipoRedespacho = this.txtTipoRedespachoTransporte.GetEntity<TipoRedespachoTransporteVO>(),
                        MunicipioOrigem = this.txtMunicipioOrigem.GetEntity<MunicipioVO>(),
                        MunicipioDestino = this.txtMunicipioDestino.GetEntity<MunicipioVO>(),
                        PlacaVeiculo = this.txtPlacaVeiculo.Text,
                        PlacaVeiculoUf = this.txtPlacaVeiculoUf.Text,
                        Observacoes = this.txtObservacoes.Text,
                        DespachoValor = this.txtDespachoValor.GetDecimalValue(),
                        ColetaValor = this.txtColetaValor.GetDecimalValue(),
                        PedagioValor = this.txtPedagioValor.GetDecimalValue(),
                        OutrasDespesasValor = this.txtOutrasDespesasValor.GetDecimalValue(),
                    });

                    // These six values identify the note on later postbacks, because the page
                    // property does not survive the request. Empresa, Pessoa, Modelo, Serie and
                    // Numero are also the values the item grid filters on.
                    hiddenNotaPrimaryKey.StatelessValue = NotaFiscalTransporte.PrimaryKey;
                    hiddenEmpresa.StatelessValue = NotaFiscalTransporte.Empresa.Id;
                    hiddenPessoa.StatelessValue = NotaFiscalTransporte.Pessoa.Id;
                    hiddenModelo.StatelessValue = NotaFiscalTransporte.Modelo.Id;
                    hiddenSerie.StatelessValue = NotaFiscalTransporte.Serie;
                    hiddenNumero.StatelessValue = NotaFiscalTransporte.Numero;

                    // After the note exists, its key fields are locked, the items panel is enabled
                    // and tab 1 is shown.
                    DisablePrimaryControls();
                    EnablePanels(true);
                    tabPanel.ActiveTabIndex = 1;
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Locks the start button and the fields that identify the note (person, model, series,
        /// number), so the identity cannot change once the note exists. It also enables the final
        /// Confirm button.
        /// </summary>
        private void DisablePrimaryControls()
        {
            btnIniciarNota.Disabled = true;
            txtPessoa.Disabled = true;
            txtModelo.Disabled = true;
            txtSerie.Disabled = true;
            txtNumero.Disabled = true;
            btnConfirmar.Disabled = false;
        }

        /// <summary>
        /// Opens the selected item for editing. The window is unlocked first, then
        /// FillWindowProduto loads the item, sets hiddenProdutoPrimaryKey so the next confirm saves
        /// over that item, and shows the window.
        /// </summary>
        public void btnEditarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.WindowProdutosBlock(false);
                this.FillWindowProduto();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Loads the grid's selected item and copies it into the window, then shows the window.
        /// </summary>
        private void FillWindowProduto()
        {
            RowSelectionModel selectionView = this.gridProduto.RowSelecionModel;

            // With no selection (SelectedIndex below 0), the window is hidden and an exception is
            // raised for the caller's catch to show.
            if (selectionView.SelectedIndex < 0)
            {
                windowProduto.Hide();
                throw new Exception("É necessário selecionar uma linha do grid!");
            }

            NotaFiscalTransporteProdutoItemVO entity = new NotaFiscalTransporteProdutoItemVO();

            // Only the listed columns are fetched.
            entity = EntityUtils.FillEntity(entity, selectionView.SelectedRecordID, ExpressionList.New(
                    () => entity.Id,
                    () => entity.TransporteProduto.Id,
                    () => entity.TransporteProduto.Descricao,
                    () => entity.Cfop.Id,
                    () => entity.Cfop.Descricao,
                    () => entity.NaturezaBaseCalculo,
                    () => entity.NaturezaFreteContribuicoes,
                    () => entity.Quantidade,
                    () => entity.ProdutoUnidade.Id,
                    () => entity.ProdutoUnidade.Descricao,
                    () => entity.ProdutoUnidade.Sigla,
                    () => entity.ContaContabil.Id,
                    () => entity.ContaContabil.CodigoConta,
                    () => entity.ContaContabil.NomeConta,
                    () => entity.ValorUnitarioBruto,
                    () => entity.ValorTotalLiquido,
                    () => entity.DescontoValor,
                    () => entity.DescontoPercentual,
                    () => entity.CstIcms.Id,
                    () => entity.CstIcms.Descricao,
                    () => entity.IcmsPercentual,
                    () => entity.BaseCalculoIcms,
                    () => entity.IcmsValor,
                    () => entity.CstPis.Id,
                    () => entity.CstPis.Descricao,
                    () => entity.PisPercentual,
                    () => entity.BaseCalculoPis,
                    () => entity.PisValor,
                    () => entity.CstCofins.Id,
                    () => entity.CstCofins.Descricao,
                    () => entity.CofinsPercentual,
                    () => entity.BaseCalculoCofins,
                    () => entity.CofinsValor));

            // Storing the item key marks the window as holding an existing item.
            // btnConfirmarProduto_Click sets this key on the item it saves.
            this.hiddenProdutoPrimaryKey.StatelessValue = entity.PrimaryKey;

            // Reference fields are set with SearchEntity using the columns fetched above, and
            // numeric fields are set with SetTextValue.
            this.txtProdutoTransporte.SearchEntity(entity.TransporteProduto);

            this.txtProdutoCfop.SearchEntity(entity.Cfop);

            this.txtProdutoNaturezaBaseCalculo.SetTextValue(entity.NaturezaBaseCalculo);

            cmbProdutoNaturezaFrete.SetValueAndFireSelect(entity.NaturezaFreteContribuicoes);

            txtProdutoQuantidade.SetTextValue(entity.Quantidade);

            this.txtProdutoUnidade.SearchEntity(entity.ProdutoUnidade);

            this.txtProdutoContaContabil.SearchEntity(entity.ContaContabil);

            this.txtProdutoPreco.SetTextValue(entity.ValorUnitarioBruto);

            this.txtProdutoPrecoLiquido.SetTextValue(entity.ValorTotalLiquido);

            this.txtProdutoDescontoValor.SetTextValue(entity.DescontoValor);

            this.txtProdutoDescontoPercentual.SetTextValue(entity.DescontoPercentual);

            this.txtProdutoIcms.SearchEntity(entity.CstIcms);

            this.txtProdutoIcmsPercentual.SetTextValue(entity.IcmsPercentual);

            this.txtProdutoBaseCalculoIcms.SetTextValue(entity.BaseCalculoIcms);

            this.txtProdutoIcmsValor.SetTextValue(entity.IcmsValor);

            this.txtProdutoPis.SearchEntity(entity.CstPis);

            this.txtProdutoPisPercentual.SetTextValue(entity.PisPercentual);

            this.txtProdutoBaseCalculoPis.SetTextValue(entity.BaseCalculoPis);

            this.txtProdutoPisValor.SetTextValue(entity.PisValor);

            this.txtProdutoCofins.SearchEntity(entity.CstCofins);

            this.txtProdutoCofinsPercentual.SetTextValue(entity.CofinsPercentual);

            this.txtProdutoBaseCalculoCofins.SetTextValue(entity.BaseCalculoCofins);

            this.txtProdutoCofinsValor.SetTextValue(entity.CofinsValor);

            // The window is shown only after every field is filled.
            this.windowProduto.Show();
        }

        /// <summary>
        /// Deletes the selected item after the client-side confirmation, inside its own
        /// transaction. A failure rolls back and is rethrown, so the outer catch shows it as an
        /// application error.
        /// </summary>
        private void btnExcluirProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // A false result ends the handler with nothing changed.
                bool confirmaExclusao = Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]);

                if (!confirmaExclusao)
                {
                    return;
                }

                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();
                        // The item to delete is read from the grid's selection inside the
                        // transaction.
                        var entity = this.gridProduto.GetSelectedEntity<NotaFiscalTransporteProdutoItemVO>();

                        em.Delete(entity);
                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // After the delete, the note key is set again from the hidden field, and totals
                // are recomputed from the remaining items and shown in the labels. The totals are
                // not saved here; btnConfirmar_Click recomputes them before it saves the note.
                ManagedEntityUtils.SetPrimaryKey(NotaFiscalTransporte, FormaterUtils.FormatString(this.hiddenNotaPrimaryKey.StatelessValue));

                CalcularTotais(NotaFiscalTransporte);

                this.gridProduto.Reload();

                ControlUtils.ShowMessageBox("Item excluido com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        /// <summary>
        /// Validates the item window and saves one item. Checks run in order and stop at the first
        /// failure: product, CFOP, non-zero quantity, unit, non-zero price, then each CST with its
        /// rate. The item is saved in a transaction, and the note's totals are recomputed and saved
        /// in a separate operation after the commit. Every failure is shown as a message box and
        /// the window stays open.
        /// </summary>
        private void btnConfirmarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                TransporteProdutoVO transporteProduto = this.txtProdutoTransporte.GetEntity<TransporteProdutoVO>();

                if (transporteProduto == null)
                {
                    throw new Exception("Selecione um Produto");
                }

                EfdCfopVO cfop = this.txtProdutoCfop.GetEntity<EfdCfopVO>();

                if (cfop == null)
                {
                    throw new Exception("Selecione um CFOP.");
                }

                decimal quantidade = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoQuantidade.Text);
                // Text that ToDecimalPTBR turns into zero, such as "0,00", is refused. The price
                // below follows the same rule.
                if (quantidade == decimal.Zero)
                {
                    throw new Exception("A Quantidade deve ser maior que zero.");
                }

                ProdutoUnidadeVO unidade = this.txtProdutoUnidade.GetEntity<ProdutoUnidadeVO>();

                if (unidade == null)
                {
                    throw new Exception("Selecione a Unidade do Produto.");
                }

                decimal preco = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoPreco.Text);
                if (preco == decimal.Zero)
                {
                    throw new Exception("O preço do produto deve ser maior que zero.");
                }

                EfdCstIcmsVO cstIcms = this.txtProdutoIcms.GetEntity<EfdCstIcmsVO>();

                if (cstIcms == null)
                {
                    throw new Exception("Selecione um CST ICMS.");
                }
                else
                {
                    // A taxed CST needs a non-zero rate, while a non-taxed CST accepts zero. For
                    // example, a CST ICMS with IsTributada true and rate 0 throws, and rate 12
                    // passes. PIS and COFINS below follow the same rule.
                    if (this.txtProdutoIcmsPercentual.GetDecimalValue() == decimal.Zero && cstIcms.IsTributada)
                    {
                        throw new Exception("O CST ICMS é tributado, a alíquota do ICMS não pode ser 0.");
                    }
                }

                EfdCstPisVO cstPis = this.txtProdutoPis.GetEntity<EfdCstPisVO>();

                if (cstPis == null)
                {
                    throw new Exception("Selecione um CST PIS.");
                }
                else
                {
                    if (this.txtProdutoPisPercentual.GetDecimalValue() == decimal.Zero && cstPis.IsTributada)
                    {
                        throw new Exception("O CST PIS é tributado, a alíquota do PIS não pode ser 0.");
                    }
                }

                EfdCstCofinsVO cstCofins = this.txtProdutoCofins.GetEntity<EfdCstCofinsVO>();

                if (cstCofins == null)
                {
                    throw new Exception("Selecione um CST COFINS.");
                }
                else
                {
                    if (this.txtProdutoCofinsPercentual.GetDecimalValue() == decimal.Zero && cstCofins.IsTributada)
                    {
                        throw new Exception("O CST COFINS é tributado, a alíquota do COFINS não pode ser 0.");
                    }
                }

                // The using statement owns the entity manager for the save. A failure inside the
                // try rolls back and rethrows to the outer catch.
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                    try
                    {
                        em.BeginTransaction();

                        // The note is rebuilt from the hidden key and loaded with FillEntity. This
                        // gives the item a note to reference and gives CalcularTotais a full note
                        // to update.
                        this.NotaFiscalTransporte = new NotaFiscalTransporteVO();
                        var itemTransporte = new NotaFiscalTransporteProdutoItemVO();

                        ManagedEntityUtils.SetPrimaryKey(this.NotaFiscalTransporte, FormaterUtils.FormatString(this.hiddenNotaPrimaryKey.StatelessValue));
                        this.NotaFiscalTransporte = EntityUtils.FillEntity(NotaFiscalTransporte);

                        // Stays null when the combo has no value, so the item's freight nature is
                        // stored as null. Otherwise the enum value is stored as an int.
                        int? naturezaFrete = null;

                        if (this.cmbProdutoNaturezaFrete.GetValue<NaturezaFreteContribuicoes?>().HasValue)
                            naturezaFrete = (int)cmbProdutoNaturezaFrete.GetValue<NaturezaFreteContribuicoes>();

                        #region Preenchendo o Item da Nota

                        itemTransporte.NotaFiscalTransporte = this.NotaFiscalTransporte;
                        itemTransporte.TransporteProduto = transporteProduto;
                        itemTransporte.Cfop = cfop;

                        itemTransporte.NaturezaBaseCalculo = this.txtProdutoNaturezaBaseCalculo.Text;
                        itemTransporte.NaturezaFreteContribuicoes = naturezaFrete;

                        // The item description is copied from the transport product at save time.
                        itemTransporte.Descricao = transporteProduto.Descricao;
                        itemTransporte.Quantidade = quantidade;
                        itemTransporte.ProdutoUnidade = unidade;

                        itemTransporte.ValorUnitarioBruto = preco;
                        // The gross total is price times quantity, for example 2,50 × 100 =
                        // 250,00. The net total is not derived here; it is read from
                        // txtProdutoPrecoLiquido, whose blur runs the client-side calcularTotal,
                        // as quantity and price do.
                        itemTransporte.ValorTotalBruto = preco * quantidade;
                        itemTransporte.ValorTotalLiquido = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoPrecoLiquido.Text);
                        itemTransporte.DescontoPercentual = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoDescontoPercentual.Text);
                        itemTransporte.DescontoValor = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoDescontoValor.Text);

                        itemTransporte.ContaContabil = this.txtProdutoContaContabil.GetEntityOnlyWithKeys<ContaContabilVO>();

                        itemTransporte.CstIcms = cstIcms;
                        // The tax bases, rates and values are saved exactly as the fields show
                        // them, after pt-BR parsing. The server does not recompute them here.
                        itemTransporte.IcmsPercentual = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoIcmsPercentual.Text);
                        itemTransporte.BaseCalculoIcms = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoBaseCalculoIcms.Text);
                        itemTransporte.IcmsValor = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoIcmsValor.Text);

                        itemTransporte.CstPis = cstPis;
                        itemTransporte.BaseCalculoPis = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoBaseCalculoPis.Text);
                        itemTransporte.PisPercentual = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoPisPercentual.Text);
                        itemTransporte.PisValor = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoPisValor.Text);

                        itemTransporte.CstCofins = cstCofins;
                        itemTransporte.BaseCalculoCofins = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoBaseCalculoCofins.Text);
                        itemTransporte.CofinsPercentual = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoCofinsPercentual.Text);
                        itemTransporte.CofinsValor = ConvertibleUtils.ToDecimalPTBR(this.txtProdutoCofinsValor.Text);

                        itemTransporte.Persisted = true;

                        // When an item key is present, because Edit or Detail set it, the item
                        // gets that key and is marked loaded, so em.Save treats it as the existing
                        // item. With no key, it is saved as a new item.
                        if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenProdutoPrimaryKey.StatelessValue)))
                        {
                            ManagedEntityUtils.SetPrimaryKey(itemTransporte, FormaterUtils.FormatString(hiddenProdutoPrimaryKey.StatelessValue));
                            itemTransporte.MakeLoaded();
                        }

                        #endregion

                        em.Save(itemTransporte);

                        em.CommitTransaction();

                        // The grid is reloaded after the commit so it shows the saved item. Totals
                        // are then recomputed from the stored items, and the note is saved outside
                        // this transaction through SaveSingleOperation.
                        this.gridProduto.Reload();

                        CalcularTotais(NotaFiscalTransporte);
                        EntityUtils.SaveSingleOperation(NotaFiscalTransporte);

                        // Clearing the item key means the next use of the window starts as a new
                        // item unless Edit sets a key again.
                        hiddenProdutoPrimaryKey.StatelessValue = null;
                        this.windowProduto.Hide();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Closes the item window and clears its fields without saving anything.
        /// </summary>
        private void btnCancelarProduto_Click(object sender, DirectEventArgs e)
        {
            this.windowProduto.Hide();
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
        }

        /// <summary>
        /// Loads an existing note by key and fills the whole header from it. Each referenced entity
        /// is loaded with FillEntity before SearchEntity, so the description controls show text.
        /// The hidden fields receive the same key parts that btnIniciarNota_Click stores.
        /// </summary>
        private void LoadNotaFiscal(string primaryKey)
        {
            NotaFiscalTransporte = new NotaFiscalTransporteVO();
            NotaFiscalTransporte = EntityUtils.FillEntity(NotaFiscalTransporte, primaryKey);

            hiddenNotaPrimaryKey.StatelessValue = NotaFiscalTransporte.PrimaryKey;
            hiddenEmpresa.StatelessValue = NotaFiscalTransporte.Empresa.Id;
            hiddenPessoa.StatelessValue = NotaFiscalTransporte.Pessoa.Id;
            hiddenModelo.StatelessValue = NotaFiscalTransporte.Modelo.Id;
            hiddenSerie.StatelessValue = NotaFiscalTransporte.Serie;
            hiddenNumero.StatelessValue = NotaFiscalTransporte.Numero;

            txtChave.SetTextValue(NotaFiscalTransporte.Chave);
            txtNumero.SetTextValue(NotaFiscalTransporte.Numero);

            txtPessoa.SearchEntity(EntityUtils.FillEntity(NotaFiscalTransporte.Pessoa));

            txtConsignatario.SearchEntity(EntityUtils.FillEntity(NotaFiscalTransporte.ConsignatarioPessoa));

            txtRedespacho.SearchEntity(EntityUtils.FillEntity(NotaFiscalTransporte.RedespachoPessoa));

            txtModelo.SearchEntity(EntityUtils.FillEntity(NotaFiscalTransporte.Modelo));

            txtSerie.SetTextValue(NotaFiscalTransporte.Serie);

            txtTipoFreteTransporte.SearchEntity(EntityUtils.FillEntity(NotaFiscalTransporte.TipoFreteTransporte));

            txtTipoCteTransporte.SearchEntity(EntityUtils.FillEntity(NotaFiscalTransporte.TipoCteTransporte));

            txtTipoRedespachoTransporte.SearchEntity(EntityUtils.FillEntity(NotaFiscalTransporte.TipoRedespachoTransporte));

            txtMunicipioOrigem.SearchEntity(EntityUtils.FillEntity(NotaFiscalTransporte.MunicipioOrigem));

            txtMunicipioDestino.SearchEntity(EntityUtils.FillEntity(NotaFiscalTransporte.MunicipioDestino));

            txtObservacoes.SetTextValue(NotaFiscalTransporte.Observacoes);

            txtCfop.SearchEntity(EntityUtils.FillEntity(NotaFiscalTransporte.Cfop));

            txtContaContabil.SearchEntity(EntityUtils.FillEntity(NotaFiscalTransporte.ContaContabil));

            txtDataEmissao.SetValue(NotaFiscalTransporte.DataEmissao);

            txtDataLancamento.SetValue(NotaFiscalTransporte.DataLancamento);

            txtPlacaVeiculo.SetValue(NotaFiscalTransporte.PlacaVeiculo);

            txtPlacaVeiculoUf.SetValue(NotaFiscalTransporte.PlacaVeiculoUf);

            txtDespachoValor.SetTextValue(NotaFiscalTransporte.DespachoValor);

            txtColetaValor.SetTextValue(NotaFiscalTransporte.ColetaValor);

            txtPedagioValor.SetTextValue(NotaFiscalTransporte.PedagioValor);

            txtOutrasDespesasValor.SetTextValue(NotaFiscalTransporte.OutrasDespesasValor);

            // A loaded note already exists, so its key fields are locked just as after starting a
            // note.
            DisablePrimaryControls();

            // The summary labels show the totals stored on the note, not values recomputed from
            // the items.
            lblBaseCalculoIcms.SetTextValue(NotaFiscalTransporte.BaseCalculoIcmsValor);
            lblValorIcms.SetTextValue(NotaFiscalTransporte.IcmsValor);
            lblValorProdutos.SetTextValue(NotaFiscalTransporte.TotalProdutosValor);
            lblValorDesconto.SetTextValue(NotaFiscalTransporte.DescontoValor);
            lblValorOutrasDespesas.SetTextValue(NotaFiscalTransporte.OutrasDespesasValor);
            // The PIS and COFINS bases are not read from stored fields.
            // NotaFiscalTransporteBusiness computes them, as CalcularTotais also does.
            lblBaseCalculoPis.SetTextValue(NotaFiscalTransporteBusiness.GetTotalBasePis(NotaFiscalTransporte));
            lblValorPis.SetTextValue(NotaFiscalTransporte.PisValor);
            lblBaseCalculoCofins.SetTextValue(NotaFiscalTransporteBusiness.GetTotalBaseCofins(NotaFiscalTransporte));
            lblValorCofins.SetTextValue(NotaFiscalTransporte.CofinsValor);
            lblValorTotal.SetTextValue(NotaFiscalTransporte.TotalNotaValor);

            // The grid has AutoLoad off, so this call is what lists the loaded note's items.
            this.gridProduto.Reload();
        }

        /// <summary>
        /// true enables the items panel and false disables it. It is disabled on a first load
        /// without a note and enabled once a note is started.
        /// </summary>
        public void EnablePanels(bool value)
        {
            this.pnlProdutos.Disabled = !value;
        }

        /// <summary>
        /// Final confirmation. It requires a started note and a full ValidarNota pass, reloads the
        /// note, recomputes totals, refuses a note with no items, copies the header fields, marks
        /// the note Gerada and saves it.
        /// </summary>
        public void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // A note must exist first. The hidden key is set only by starting or loading a
                // note.
                if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
                {
                    throw new Exception("Nota não Inicializada.");
                }

                PessoaVO pessoa;
                NotaFiscalModeloVO modelo;

                TipoFreteTransporteVO tipoFreteTransporte;
                TipoCteTransporteVO tipoCteTransporte;
                TipoRedespachoTransporteVO tipoRedespachoTransporte;
                MunicipioVO municipioOrigemTransporte;
                MunicipioVO municipioDestinoTransporte;

                EfdCfopVO cfop;
                string serie;
                string numero;

                // Any failure here throws before anything is loaded or saved.
                this.ValidarNota(out pessoa, out modelo, out tipoFreteTransporte, out tipoCteTransporte, out tipoRedespachoTransporte, out municipioOrigemTransporte, out municipioDestinoTransporte, out cfop, out serie, out numero);

                // The stored note is reloaded and its totals recomputed before the item count is
                // checked, so the saved totals match the items present at this moment.
                NotaFiscalTransporte = new NotaFiscalTransporteVO();
                ManagedEntityUtils.SetPrimaryKey(NotaFiscalTransporte, FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue));
                NotaFiscalTransporte = EntityUtils.FillEntity(NotaFiscalTransporte);

                CalcularTotais(NotaFiscalTransporte);

                if (NotaFiscalTransporteBusiness.GetProdutosCount(NotaFiscalTransporte) == 0)
                {
                    // Tab 1 is selected before the error is shown.
                    this.tabPanel.ActiveTabIndex = 1;
                    throw new Exception("Não é possível concluir uma nota fiscal sem produtos.");
                }

                NotaFiscalTransporte.Pessoa = pessoa;
                NotaFiscalTransporte.ConsignatarioPessoa = this.txtConsignatario.GetEntity<PessoaVO>();
                NotaFiscalTransporte.RedespachoPessoa = this.txtRedespacho.GetEntity<PessoaVO>();
                NotaFiscalTransporte.Modelo = modelo;
                // Empresa and Operacao are not taken from controls. Their stored references are
                // loaded in full and put back.
                NotaFiscalTransporte.Empresa = EntityUtils.FillEntity(NotaFiscalTransporte.Empresa);
                NotaFiscalTransporte.Operacao = EntityUtils.FillEntity(NotaFiscalTransporte.Operacao);
                NotaFiscalTransporte.TipoFreteTransporte = tipoFreteTransporte;
                NotaFiscalTransporte.TipoCteTransporte = tipoCteTransporte;
                NotaFiscalTransporte.TipoRedespachoTransporte = tipoRedespachoTransporte;
                NotaFiscalTransporte.MunicipioOrigem = municipioOrigemTransporte;
                NotaFiscalTransporte.MunicipioDestino = municipioDestinoTransporte;
                NotaFiscalTransporte.Cfop = cfop;
                NotaFiscalTransporte.ContaContabil = this.txtContaContabil.GetEntity<ContaContabilVO>();
                NotaFiscalTransporte.Observacoes = this.txtObservacoes.Text;
                NotaFiscalTransporte.PlacaVeiculo = this.txtPlacaVeiculo.Text;
                NotaFiscalTransporte.PlacaVeiculoUf = this.txtPlacaVeiculoUf.Text;
                NotaFiscalTransporte.Chave = this.txtChave.Text;
                NotaFiscalTransporte.DespachoValor = this.txtDespachoValor.GetDecimalValue();
                NotaFiscalTransporte.ColetaValor = this.txtColetaValor.GetDecimalValue();
                NotaFiscalTransporte.PedagioValor = this.txtPedagioValor.GetDecimalValue();
                // The dates are converted with ConvertibleUtils.ToDateTime from the date fields.
                // Both were required by ValidarNota.
                NotaFiscalTransporte.DataEmissao = ConvertibleUtils.ToDateTime(txtDataEmissao.GetDateTime());
                NotaFiscalTransporte.DataLancamento = ConvertibleUtils.ToDateTime(txtDataLancamento.GetDateTime());

                NotaFiscalTransporte.Estado = NotaFiscalTransporteEstado.Gerada;

                // The header, totals and state are written in one save. The items were already
                // saved one by one in btnConfirmarProduto_Click.
                EntityUtils.SaveSingleOperation(NotaFiscalTransporte);

                ControlUtils.ShowMessageBox("Nota de Transporte concluída com sucesso.");

                // After a successful save, the hosting container is closed with the same script
                // used by Cancel and Back.
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Limits grid rows to the current note. The filters read Numero, Serie, Modelo.Id,
        /// Pessoa.Id and Empresa.Id right after only the primary key is set, with no load in
        /// between. This also replaces the page's NotaFiscalTransporte with that key-only object.
        /// With no key, no filter is added here.
        /// </summary>
        private void gridProdutos_PrepareGridFilters()
        {
            NotaFiscalTransporteProdutoItemVO entityInstance = new NotaFiscalTransporteProdutoItemVO();

            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
            {
                this.NotaFiscalTransporte = new NotaFiscalTransporteVO();
                ManagedEntityUtils.SetPrimaryKey(NotaFiscalTransporte, FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue));

                this.gridProduto.AddPreFilter(() => entityInstance.NotaFiscalTransporte.Numero, NotaFiscalTransporte.Numero, true);
                this.gridProduto.AddPreFilter(() => entityInstance.NotaFiscalTransporte.Serie, NotaFiscalTransporte.Serie, true);
                this.gridProduto.AddPreFilter(() => entityInstance.NotaFiscalTransporte.Modelo.Id, NotaFiscalTransporte.Modelo.Id, true);
                this.gridProduto.AddPreFilter(() => entityInstance.NotaFiscalTransporte.Pessoa.Id, NotaFiscalTransporte.Pessoa.Id, true);
                this.gridProduto.AddPreFilter(() => entityInstance.NotaFiscalTransporte.Empresa.Id, NotaFiscalTransporte.Empresa.Id, true);
            }
        }

        /// <summary>
        /// Configures the item grid. AutoLoad is off, so rows come only from Reload calls after
        /// loading, saving or deleting. There is no pagination or footer, rows are ordered by item
        /// Id, and six columns are added.
        /// </summary>
        private void gridProdutos_FrmLoad(ConsultaEventArgs args)
        {
            NotaFiscalTransporteProdutoItemVO entityInstance = new NotaFiscalTransporteProdutoItemVO();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
            args.GridPanel.FooterToolBar.Visible = false;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData
            {
                Sortable = true,
                Header = "Código",
                Width = 60,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.TransporteProduto.Descricao, new ColumnMetaData
            {
                Sortable = true,
                Header = "Descrição",
                Width = 200,
                Renderer = new TextRenderer()
            });

            // The Unidade column reads the unit of the transport product record, not the
            // ProdutoUnidade stored on the item.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.TransporteProduto.ProdutoUnidade.Descricao, new ColumnMetaData
            {
                Sortable = true,
                Header = "Unidade",
                Width = 150,
                Renderer = new TextRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Header = "Quantidade",
                Width = 100,
                Renderer = new DoubleRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioBruto, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Sortable = true,
                Header = "Valor Unitário",
                Width = 100,
                Renderer = new DecimalFlexRenderer()
            });

            // The Valor Total column shows the net total saved from txtProdutoPrecoLiquido, not
            // price times quantity.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalLiquido, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Sortable = true,
                Header = "Valor Total",
                Width = 150,
                Renderer = new DoubleRenderer()
            });
        }

        /// <summary>
        /// Recomputes the note's totals and refreshes the summary labels. Tax and product totals
        /// come from NotaFiscalTransporteBusiness, while despacho, coleta, pedágio and other
        /// expenses come from the header fields, so unsaved edits in those fields count. Nothing is
        /// saved here; callers save when they need to.
        /// </summary>
        private void CalcularTotais(NotaFiscalTransporteVO notaFiscalTransporte)
        {
            notaFiscalTransporte.BaseCalculoIcmsValor = NotaFiscalTransporteBusiness.GetTotalBaseIcms(notaFiscalTransporte);
            notaFiscalTransporte.IcmsValor = NotaFiscalTransporteBusiness.GetTotalIcms(notaFiscalTransporte);
            notaFiscalTransporte.PisValor = NotaFiscalTransporteBusiness.GetTotalPis(notaFiscalTransporte);
            notaFiscalTransporte.CofinsValor = NotaFiscalTransporteBusiness.GetTotalCofins(notaFiscalTransporte);
            notaFiscalTransporte.TotalProdutosValor = NotaFiscalTransporteBusiness.GetTotalProdutos(notaFiscalTransporte);
            notaFiscalTransporte.DescontoValor = NotaFiscalTransporteBusiness.GetTotalDesconto(notaFiscalTransporte);
            notaFiscalTransporte.DespachoValor = this.txtDespachoValor.GetDecimalValue();
            notaFiscalTransporte.ColetaValor = this.txtColetaValor.GetDecimalValue();
            notaFiscalTransporte.PedagioValor = this.txtPedagioValor.GetDecimalValue();
            // OutrasDespesasValor is written to the page property rather than the parameter. In
            // every call shown, the argument is that same property, so both names refer to one
            // object.
            this.NotaFiscalTransporte.OutrasDespesasValor = this.txtOutrasDespesasValor.GetDecimalValue();

            // Total = products + other expenses − discount + non-taxed + despacho + coleta +
            // pedágio. For example, 1000 + 50 − 100 + 0 + 20 + 10 + 5 = 985. NaoTributadoValor is
            // not computed here; the value already on the note is used.
            notaFiscalTransporte.TotalNotaValor = notaFiscalTransporte.TotalProdutosValor + notaFiscalTransporte.OutrasDespesasValor - notaFiscalTransporte.DescontoValor + notaFiscalTransporte.NaoTributadoValor + notaFiscalTransporte.DespachoValor + notaFiscalTransporte.ColetaValor + notaFiscalTransporte.PedagioValor;

            this.lblBaseCalculoIcms.SetTextValue(notaFiscalTransporte.BaseCalculoIcmsValor);
            this.lblValorIcms.SetTextValue(notaFiscalTransporte.IcmsValor);
            this.lblValorProdutos.SetTextValue(notaFiscalTransporte.TotalProdutosValor);
            this.lblValorDesconto.SetTextValue(notaFiscalTransporte.DescontoValor);
            this.lblValorOutrasDespesas.SetTextValue(notaFiscalTransporte.OutrasDespesasValor);
            // The label bases for PIS and COFINS are computed again through the business layer and
            // are not stored on the note by this method.
            this.lblBaseCalculoPis.SetTextValue(NotaFiscalTransporteBusiness.GetTotalBasePis(notaFiscalTransporte));
            this.lblValorPis.SetTextValue(notaFiscalTransporte.PisValor);
            this.lblBaseCalculoCofins.SetTextValue(NotaFiscalTransporteBusiness.GetTotalBaseCofins(notaFiscalTransporte));
            this.lblValorCofins.SetTextValue(notaFiscalTransporte.CofinsValor);
            this.lblValorTotal.SetTextValue(notaFiscalTransporte.TotalNotaValor);
        }

        /// <summary>
        /// Item-window recalculations run on the client, through script names assigned as blur
        /// handlers that replace any earlier handler text. The four header charge fields instead
        /// post back on blur, so CalcularTotais updates the totals on the server.
        /// </summary>
        private void InitializeProdutoControlBlurEvents()
        {
            // Discount percentage and discount value feed each other. Leaving the percentage runs
            // calculaDesconto, and leaving the value runs calculaDescontoPercentual.
            this.txtProdutoDescontoPercentual.Listeners.Blur.Handler = "calculaDesconto();";
            this.txtProdutoDescontoValor.Listeners.Blur.Handler = "calculaDescontoPercentual();";
            this.txtProdutoQuantidade.Listeners.Blur.Handler = "calcularTotal();";
            this.txtProdutoPreco.Listeners.Blur.Handler = "calcularTotal();";
            this.txtProdutoPrecoLiquido.Listeners.Blur.Handler = "calcularTotal();";
            this.txtOutrasDespesasValor.AddBlur(txtOutrasDespesasValor_Blur);
            this.txtDespachoValor.AddBlur(this.txtProdutoDespacho_Blur);
            this.txtColetaValor.AddBlur(this.txtProdutoColeta_Blur);
            this.txtPedagioValor.AddBlur(this.txtProdutoPedagio_Blur);

            // Each tax value is recalculated on the client when its base or its rate loses focus.
            this.txtProdutoIcmsPercentual.Listeners.Blur.Handler = "calcularValorIcms();";
            this.txtProdutoBaseCalculoIcms.Listeners.Blur.Handler = "calcularValorIcms();";
            this.txtProdutoBaseCalculoPis.Listeners.Blur.Handler = "calcularValorPis();";
            this.txtProdutoPisPercentual.Listeners.Blur.Handler = "calcularValorPis();";
            this.txtProdutoBaseCalculoCofins.Listeners.Blur.Handler = "calcularValorCofins();";
            this.txtProdutoCofinsPercentual.Listeners.Blur.Handler = "calcularValorCofins();";
        }

        /// <summary>
        /// Server blur handlers for the four header charges. Each one only recomputes the totals of
        /// the page's current note and does not save.
        /// </summary>
        private void txtOutrasDespesasValor_Blur(object sender, EventArgs e)
        {
            CalcularTotais(NotaFiscalTransporte);
        }

        private void txtProdutoDespacho_Blur(object sender, DirectEventArgs e)
        {
            CalcularTotais(NotaFiscalTransporte);
        }
        private void txtProdutoColeta_Blur(object sender, DirectEventArgs e)
        {
            CalcularTotais(NotaFiscalTransporte);
        }
        private void txtProdutoPedagio_Blur(object sender, DirectEventArgs e)
        {
            CalcularTotais(NotaFiscalTransporte);
        }

        /// <summary>
        /// Gives the page typed access to its master page as WMGenericBase. The cast throws if the
        /// master is of another type.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }
    }
}
