/*
 * Drives a web form for recording one telecommunication invoice and its item lines, all on a
 * single page that is rebuilt on every request. Page_Load binds each field and lookup to an entity
 * column and wires every handler; the note is first created through the Iniciar button, which
 * stores its key in hiddenNotaPrimaryKey. Item handlers then add, edit, view or delete lines in a
 * pop-up window. After each item change they reload the note from that key, recompute its totals
 * and save it. Confirming the note requires at least one item, sets the state to Gerada and closes
 * the page's container.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Telecomunicacao;
using PelnoDex.Domain.Enums.NotaFiscal;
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

namespace PelnoDex.Web.Operacoes.NotaFiscal.Telecomunicacao
{
    public partial class FrmNotaFiscalTelecomunicacaoOperacao : WPGenerica
    {
        /// <summary>
        /// Set from the decrypted OperacaoTipo query value only on the first request. ASP.NET
        /// creates a new page object per request, so later postbacks see the default value.
        /// </summary>
        public OperacaoTipoEnum OperacaoTipo { get; set; }

        /// <summary>
        /// Holds the note only for the current request. Each handler that needs it rebuilds it from
        /// hiddenNotaPrimaryKey instead of relying on an earlier request.
        /// </summary>
        protected NotaFiscalTelecomunicacaoVO NotaFiscalTelecomunicacao { get; set; }

        /// <summary>
        /// Runs in PreInit, ahead of Page_Load, so the grid setting derived from the current HTTP
        /// context is in place before the controls are set up.
        /// </summary>
        protected override void OnPreInit( EventArgs e )
        {
            base.OnPreInit( e );
            UcGridPanel.SetLockingGridView( this.Context );
        }

        /// <summary>
        /// Runs on first load and on every postback or direct event. Bindings and handlers are
        /// therefore registered again each time, while the block guarded by IsPostBack runs only on
        /// the first request.
        /// </summary>
        protected override void Page_Load( object sender, EventArgs e )
        {
            base.Page_Load( sender, e );

            // The key arrives encrypted in the query string. Its decrypted form goes into the
            // hidden field so that later direct events, which have no query value of their own,
            // can find the note.
            if ( this.Request.QueryString["PrimaryKey"] != null )
                hiddenNotaPrimaryKey.StatelessValue = EncryptUtils.Decrypt( this.Request.QueryString["PrimaryKey"] );

            // Detail mode: the item buttons are disabled, Confirm and Cancel are hidden, and only
            // Voltar stays visible, wired to script that destroys the parent container.
            if ( this.Request.QueryString["Detalhar"] != null )
            {
                btnIncluirProduto.Disabled = true;
                btnEditarProduto.Disabled = true;
                btnExcluirProduto.Disabled = true;
                btnConfirmar.Hidden = true;
                btnCancelar.Hidden = true;
                btnVoltar.Hidden = false;
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl( string.Empty );
            }

            btnIniciarNota.DirectClick += btnIniciarNota_Click;

            // This instance only serves as the object named in the column-selecting lambdas below;
            // the form never reads its values.
            NotaFiscalTelecomunicacaoVO vo = new NotaFiscalTelecomunicacaoVO();

            // Each lookup follows the same setup: the bound column, a companion text control for
            // the description, the search page used by the trigger, and the shared handlers for
            // the trigger click and special keys.
            txtPessoa.SetDataColumn( () => vo.Pessoa );
            txtPessoa.DefaultTextControl = txtPessoaDescricao;
            txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            txtPessoa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtPessoa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtModelo.SetDataColumn( () => vo.Modelo );
            txtModelo.DefaultTextControl = txtModeloDescricao;
            txtModelo.ConsultaUrl = "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalModelo.aspx";
            txtModelo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtModelo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtTipoAssinanteTelecomunicacao.SetDataColumn( () => vo.TipoAssinanteTelecomunicacao );
            txtTipoAssinanteTelecomunicacao.DefaultTextControl = txtTipoAssinanteTelecomunicacaoDescricao;
            txtTipoAssinanteTelecomunicacao.ConsultaUrl = "~/Cadastros/NotaFiscal/Telecomunicacao/Tabelas/FrmCad_TelecomunicacaoTipoAssinante.aspx";
            txtTipoAssinanteTelecomunicacao.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtTipoAssinanteTelecomunicacao.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtSerie.SetDataColumn( () => vo.Serie );
            txtNumero.SetDataColumn( () => vo.Numero );
            txtObservacoes.SetDataColumn( () => vo.Observacoes );
            txtNumeroCliente.SetDataColumn( () => vo.NumeroCliente );

            // The cfop instance supplies the IsEntrada property for the pre-filter, so both CFOP
            // lookups list only records whose IsEntrada equals true.
            EfdCfopVO cfop = new EfdCfopVO();
            txtCfop.SetDataColumn( () => vo.Cfop );
            txtCfop.AddPreFilter( () => cfop.IsEntrada, true );
            txtCfop.DefaultTextControl = txtCfopDescricao;
            txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            txtCfop.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtCfop.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtDataEmissao.SetDataColumn( () => vo.DataEmissao );
            txtDataLancamento.SetDataColumn( () => vo.DataLancamento );

            // Template instance for the item window; its lambdas bind the window fields to item
            // columns.
            NotaFiscalTelecomunicacaoProdutoItemVO produtoTelecomunicacaoItens = new NotaFiscalTelecomunicacaoProdutoItemVO();

            txtProdutoTelecomunicacao.SetDataColumn( () => produtoTelecomunicacaoItens.TelecomunicacaoProduto );
            txtProdutoTelecomunicacao.DefaultTextControl = txtProdutoTelecomunicacaoDescricao;
            txtProdutoTelecomunicacao.ConsultaUrl = "~/Cadastros/NotaFiscal/Telecomunicacao/Tabelas/FrmCad_TelecomunicacaoProduto.aspx";
            txtProdutoTelecomunicacao.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoTelecomunicacao.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // When a product search completes, the product's tax data is copied into the window.
            // The same loading is reachable through btnProdutoCarregarTributos, which is linked as
            // the control's after-search button.
            txtProdutoTelecomunicacao.SearchComplete += CarregarTributos;
            txtProdutoTelecomunicacao.BtnAfterSearch = btnProdutoCarregarTributos;
            btnProdutoCarregarTributos.DirectClick += btnProdutoCarregarTributos_Click;

            // Unlike the other lookups, this one binds to the cfop object itself rather than to a
            // property of the item template.
            txtProdutoCfop.SetDataColumn( () => cfop );
            txtProdutoCfop.AddPreFilter( () => cfop.IsEntrada, true );
            txtProdutoCfop.DefaultTextControl = txtProdutoCfopDescricao;
            txtProdutoCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            txtProdutoCfop.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoCfop.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtProdutoQuantidade.SetDataColumn( () => produtoTelecomunicacaoItens.Quantidade );

            txtProdutoUnidade.SetDataColumn( () => produtoTelecomunicacaoItens.ProdutoUnidade );
            txtProdutoUnidade.DefaultTextControl = txtProdutoUnidadeDescricao;
            txtProdutoUnidade.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoUnidade.aspx";
            txtProdutoUnidade.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoUnidade.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtContaContabil.SetDataColumn( () => produtoTelecomunicacaoItens.ContaContabil );
            txtContaContabil.DefaultTextControl = txtContaContabilDescricao;
            txtContaContabil.ConsultaUrl = "~/Cadastros/EFD/FrmCad_ContaContabil.aspx";
            txtContaContabil.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtContaContabil.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtProdutoPreco.SetDataColumn( () => produtoTelecomunicacaoItens.ValorUnitarioBruto );
            txtProdutoPrecoLiquido.SetDataColumn( () => produtoTelecomunicacaoItens.ValorTotalLiquido );

            txtProdutoOutrasDespesasPercentual.SetDataColumn( () => produtoTelecomunicacaoItens.OutrasDespesasPercentual );
            txtProdutoOutrasDespesasValor.SetDataColumn( () => produtoTelecomunicacaoItens.OutrasDespesas );
            txtProdutoDescontoPercentual.SetDataColumn( () => produtoTelecomunicacaoItens.DescontoPercentual );
            txtProdutoDescontoValor.SetDataColumn( () => produtoTelecomunicacaoItens.DescontoValor );

            txtProdutoIcms.SetDataColumn( () => produtoTelecomunicacaoItens.CstIcms );
            txtProdutoIcms.DefaultTextControl = txtProdutoIcmsDescricao;
            txtProdutoIcms.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ICMS.aspx";
            txtProdutoIcms.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoIcms.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtProdutoBaseCalculoIcms.SetDataColumn( () => produtoTelecomunicacaoItens.BaseCalculoIcms );
            txtProdutoIcmsPercentual.SetDataColumn( () => produtoTelecomunicacaoItens.IcmsPercentual );
            txtProdutoIcmsValor.SetDataColumn( () => produtoTelecomunicacaoItens.IcmsValor );

            txtProdutoPis.SetDataColumn( () => produtoTelecomunicacaoItens.CstPis );
            txtProdutoPis.DefaultTextControl = txtProdutoPisDescricao;
            txtProdutoPis.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_PIS.aspx";
            txtProdutoPis.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoPis.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtProdutoBaseCalculoPis.SetDataColumn( () => produtoTelecomunicacaoItens.BaseCalculoPis );
            txtProdutoPisPercentual.SetDataColumn( () => produtoTelecomunicacaoItens.PisPercentual );
            txtProdutoPisValor.SetDataColumn( () => produtoTelecomunicacaoItens.PisValor );

            txtProdutoCofins.SetDataColumn( () => produtoTelecomunicacaoItens.CstCofins );
            txtProdutoCofins.DefaultTextControl = txtProdutoCofinsDescricao;
            txtProdutoCofins.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_COFINS.aspx";
            txtProdutoCofins.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoCofins.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtProdutoBaseCalculoCofins.SetDataColumn( () => produtoTelecomunicacaoItens.BaseCalculoCofins );
            txtProdutoCofinsPercentual.SetDataColumn( () => produtoTelecomunicacaoItens.CofinsPercentual );
            txtProdutoCofinsValor.SetDataColumn( () => produtoTelecomunicacaoItens.CofinsValor );

            // PrepareGrid builds the columns and settings, and PrepareGridFilters restricts the
            // rows to the current note's items.
            gridProduto.PrepareGrid += gridProdutos_FrmLoad;
            gridProduto.HiddenPreFilters = gridProdutosHiddenPreFilters;
            gridProduto.PrepareGridFilters += gridProdutos_PrepareGridFilters;

            // Attaches browser-side recalculation to the item value fields; see
            // InitializeProdutoControlBlurEvents.
            InitializeProdutoControlBlurEvents();

            btnIncluirProduto.DirectEvents.Click.Event += btnIncluirProduto_Click;

            btnEditarProduto.DirectEvents.Click.Event += btnEditarProduto_Click;

            btnConfirmarProduto.DirectClick += btnConfirmarProduto_Click;

            btnCancelarProduto.DirectClick += btnCancelarProduto_Click;

            btnExcluirProduto.DirectEvents.Click.Event += btnExcluirProduto_Click;
            // The parameter is a raw JavaScript call evaluated in the browser with the grid's
            // client id. Its result is sent with the click and read as a boolean by
            // btnExcluirProduto_Click.
            btnExcluirProduto.DirectEvents.Click.ExtraParams.Add( new Parameter( "confirmaExclusao", string.Format( "confirmaExclusao('{0}')", gridProduto.ClientID ), ParameterMode.Raw ) );

            btnDetalharProduto.DirectEvents.Click.Event += btnDetalharProduto_Click;

            btnVoltarProduto.DirectEvents.Click.Event += btnVoltarProduto_Click;

            // First request only. Postbacks keep the client-side state set up here.
            if ( !this.IsPostBack )
            {
                tabPanel.ActiveIndex = 0;

                btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl( string.Empty );

                // With a key, the existing note is loaded into the form. Without one, the item
                // panel stays disabled until Iniciar creates the note.
                if ( !StringUtils.IsEmpty( hiddenNotaPrimaryKey.StatelessValue.FormatString() ) )
                {
                    this.LoadNotaFiscal( hiddenNotaPrimaryKey.StatelessValue.FormatString() );
                }
                else
                    this.EnablePanels( false );

                // This check is separate from the Detalhar query value above. It locks the header
                // fields and buttons through BlockEdit when the decrypted name maps to Detalhar.
                if ( this.Request.QueryString["OperacaoTipo"] != null )
                {
                    this.OperacaoTipo = EncryptUtils.Decrypt( this.Request.QueryString["OperacaoTipo"] ).GetEnumByName<OperacaoTipoEnum>();

                    if ( this.OperacaoTipo == OperacaoTipoEnum.Detalhar )
                    {
                        this.BlockEdit( true );
                    }
                }
            }
        }

        /// <summary>
        /// Shows the selected item read-only. If no row is selected, FillWindowProduto throws
        /// before the lock is applied, and the message is shown.
        /// </summary>
        private void btnDetalharProduto_Click( object sender, DirectEventArgs e )
        {
            try
            {
                FillWindowProduto();

                WindowProdutosBlock( true );
            }
            catch ( Exception ex )
            {
                ControlUtils.ShowMessageBox( ex );
            }
        }

        /// <summary>
        /// Restores the edit state (WindowProdutosBlock(false)) as well as hiding and clearing, so
        /// that the next include or edit opens with editable fields.
        /// </summary>
        private void btnVoltarProduto_Click( object sender, DirectEventArgs e )
        {
            windowProduto.Hide();
            WindowProdutosBlock( false );
            ControlUtils.LimpaTodosOsCamposNoContainer( windowProduto );
        }

        /// <summary>
        /// True puts the item window in view mode: Confirm and Cancel are hidden, Voltar is shown
        /// and the listed fields are disabled. False reverses every one of these settings.
        /// </summary>
        private void WindowProdutosBlock( bool value )
        {
            btnConfirmarProduto.Hidden = value;
            btnCancelarProduto.Hidden = value;
            btnVoltarProduto.Hidden = !value;
            txtProdutoTelecomunicacao.Disabled = value;
            txtProdutoCfop.Disabled = value;
            txtProdutoQuantidade.Disabled = value;
            txtProdutoUnidade.Disabled = value;
            txtProdutoPreco.Disabled = value;
            txtProdutoPrecoLiquido.Disabled = value;
            txtProdutoOutrasDespesasValor.Disabled = value;
            txtProdutoOutrasDespesasPercentual.Disabled = value;
            txtProdutoDescontoValor.Disabled = value;
            txtProdutoIcms.Disabled = value;
            txtProdutoIcmsPercentual.Disabled = value;
            txtProdutoBaseCalculoIcms.Disabled = value;
            txtProdutoIcmsValor.Disabled = value;
            txtProdutoBaseCalculoPis.Disabled = value;
            txtProdutoPis.Disabled = value;
            txtProdutoPisPercentual.Disabled = value;
            txtProdutoPisValor.Disabled = value;
            txtProdutoBaseCalculoCofins.Disabled = value;
            txtProdutoCofins.Disabled = value;
            txtProdutoCofinsPercentual.Disabled = value;
            txtProdutoCofinsValor.Disabled = value;
            txtProdutoDescontoPercentual.Disabled = value;
        }

        /// <summary>
        /// Locks or unlocks the note header fields and every button that changes the note or its
        /// items. It is called with true for detail mode.
        /// </summary>
        public void BlockEdit( bool value )
        {
            btnConfirmar.Disabled = value;
            txtPessoa.Disabled = value;
            txtModelo.Disabled = value;
            txtSerie.Disabled = value;
            txtNumero.Disabled = value;
            txtObservacoes.Disabled = value;
            txtNumeroCliente.Disabled = value;
            txtCfop.Disabled = value;
            txtDataEmissao.Disabled = value;
            txtDataLancamento.Disabled = value;
            txtTipoAssinanteTelecomunicacao.Disabled = value;
            btnIniciarNota.Disabled = value;
            btnIncluirProduto.Disabled = value;
            btnEditarProduto.Disabled = value;
            btnExcluirProduto.Disabled = value;
        }

        /// <summary>
        /// Clearing hiddenProdutoPrimaryKey is what makes btnConfirmarProduto_Click save a new item
        /// instead of updating an existing one.
        /// </summary>
        private void btnIncluirProduto_Click( object sender, DirectEventArgs e )
        {
            ControlUtils.LimpaTodosOsCamposNoContainer( windowProduto );
            WindowProdutosBlock( false );
            hiddenProdutoPrimaryKey.StatelessValue = "";
            windowProduto.Show();
        }

        /// <summary>
        /// Manual trigger for the same tax loading that runs after a product search. Any error
        /// surfaces only as a message box.
        /// </summary>
        private void btnProdutoCarregarTributos_Click( object sender, DirectEventArgs e )
        {
            try
            {
                CarregarTributos();
            }
            catch ( Exception ex )
            {
                ControlUtils.ShowMessageBox( ex.Message );
            }
        }

        /// <summary>
        /// Copies the selected telecommunication product's CFOP, unit, unit price, and CST codes
        /// and rates for ICMS, PIS and COFINS into the item window. The entity parameter exists to
        /// match the SearchComplete signature and is ignored; the product is always read back from
        /// the lookup. If the lookup yields null, the first member access throws and the catch
        /// shows the message.
        /// </summary>
        private void CarregarTributos( IEntity entity = null )
        {
            try
            {
                TelecomunicacaoProdutoVO telecomunicacaoProduto = txtProdutoTelecomunicacao.GetEntity<TelecomunicacaoProdutoVO>();

                // Each related reference is passed through FillEntity before it is placed in its
                // lookup, so the lookup receives a loaded record rather than the bare reference
                // held by the product.
                txtProdutoCfop.SearchEntity( telecomunicacaoProduto.Cfop.FillEntity<EfdCfopVO>() );
                txtProdutoUnidade.SearchEntity( telecomunicacaoProduto.ProdutoUnidade.FillEntity<ProdutoUnidadeVO>() );

                txtProdutoPreco.SetTextValue( telecomunicacaoProduto.ValorUnitario.ToDoublePTBR() );

                txtProdutoIcms.SearchEntity( telecomunicacaoProduto.CstIcms.FillEntity<EfdCstIcmsVO>() );
                // Only the rates are filled here. The bases and tax values are computed in the
                // browser by the blur handlers once the user leaves those fields.
                txtProdutoIcmsPercentual.SetTextValue( telecomunicacaoProduto.AliquotaIcms );

                txtProdutoPis.SearchEntity( telecomunicacaoProduto.CstPis.FillEntity<EfdCstPisVO>() );
                txtProdutoPisPercentual.SetTextValue( telecomunicacaoProduto.AliquotaPis );

                txtProdutoCofins.SearchEntity( telecomunicacaoProduto.CstCofins.FillEntity<EfdCstCofinsVO>() );
                txtProdutoCofinsPercentual.SetTextValue( telecomunicacaoProduto.AliquotaCofins );
            }
            catch ( Exception ex )
            {
                ControlUtils.ShowMessageBox( ex.Message );
            }
        }

        /// <summary>
        /// Checks the header fields needed to finish the note, in order: pessoa, modelo, tipo de
        /// assinante, CFOP, série, número and both dates. It throws on the first missing one, so it
        /// returns true or throws and never returns false. The dates are only checked for non-empty
        /// text, not parsed.
        /// </summary>
        public bool ValidarNota( out PessoaVO pessoa, out NotaFiscalModeloVO modelo, out TipoAssinanteTelecomunicacaoVO tipoAssinanteTelecomunicacao, out EfdCfopVO cfop, out String serie, out String numero )
        {
            pessoa = txtPessoa.GetEntity<PessoaVO>();

            if ( pessoa == null )
            {
                throw new Exception( "Selecione uma pessoa para a nota." );
            }

            modelo = txtModelo.GetEntity<NotaFiscalModeloVO>();

            if ( modelo == null )
            {
                throw new Exception( "Selecione um modelo para a nota." );
            }

            tipoAssinanteTelecomunicacao = txtTipoAssinanteTelecomunicacao.GetEntity<TipoAssinanteTelecomunicacaoVO>();

            if ( tipoAssinanteTelecomunicacao == null )
            {
                throw new Exception( "Selecione um Tipo de Assinante para a nota." );
            }

            cfop = txtCfop.GetEntity<EfdCfopVO>();

            if ( cfop == null )
            {
                throw new Exception( "Selecione um CFOP para a nota." );
            }

            // Série and número are returned as raw text; the caller decides how to convert them.
            serie = txtSerie.Text;
            if ( StringUtils.IsEmpty( serie ) )
            {
                throw new Exception( "Insira a série da nota." );
            }

            numero = txtNumero.Text;
            if ( StringUtils.IsEmpty( numero ) )
            {
                throw new Exception( "Insira o número da nota." );
            }

            if ( StringUtils.IsEmpty( txtDataEmissao.Text ) )
            {
                throw new Exception( "Insira a Data de Emissão da nota." );
            }

            if ( StringUtils.IsEmpty( txtDataLancamento.Text ) )
            {
                throw new Exception( "Insira a Data de Lançamento da nota." );
            }

            return true;
        }

        /// <summary>
        /// Same checks as ValidarNota except the tipo de assinante, so a note can be started
        /// without one. The Iniciar handler then passes whatever the lookup yields, possibly null,
        /// to the business call.
        /// </summary>
        public bool ValidarInicioNota( out PessoaVO pessoa, out NotaFiscalModeloVO modelo, out EfdCfopVO cfop, out String serie, out String numero )
        {
            pessoa = txtPessoa.GetEntity<PessoaVO>();

            if ( pessoa == null )
            {
                throw new Exception( "Selecione uma pessoa para a nota." );
            }

            modelo = txtModelo.GetEntity<NotaFiscalModeloVO>();

            if ( modelo == null )
            {
                throw new Exception( "Selecione um modelo para a nota." );
            }

            cfop = txtCfop.GetEntity<EfdCfopVO>();

            if ( cfop == null )
            {
                throw new Exception( "Selecione um CFOP para a nota." );
            }

            serie = txtSerie.Text;
            if ( StringUtils.IsEmpty( serie ) )
            {
                throw new Exception( "Insira a série da nota." );
            }

            numero = txtNumero.Text;
            if ( StringUtils.IsEmpty( numero ) )
            {
                throw new Exception( "Insira o número da nota." );
            }

            if ( StringUtils.IsEmpty( txtDataEmissao.Text ) )
            {
                throw new Exception( "Insira a Data de Emissão da nota." );
            }

            if ( StringUtils.IsEmpty( txtDataLancamento.Text ) )
            {
                throw new Exception( "Insira a Data de Lançamento da nota." );
            }

            return true;
        }

        /// <summary>
        /// Creates the note record through the business layer and switches the page from header
        /// entry to item entry. On success the note's key and identity values go into hidden
        /// fields, the identity fields are locked and the item panel is enabled. Validation or
        /// creation errors are shown as a message and leave the form unchanged.
        /// </summary>
        private void btnIniciarNota_Click( object sender, DirectEventArgs e )
        {
            try
            {
                PessoaVO pessoa;
                NotaFiscalModeloVO modelo;
                EfdCfopVO cfop;
                String serie;
                String numero;

                if ( ValidarInicioNota( out pessoa, out modelo, out cfop, out serie, out numero ) )
                {
                    NotaFiscalTelecomunicacaoArgs args = new NotaFiscalTelecomunicacaoArgs()
                    {
                        Empresa = PageUtils.GetEmpresaLogada( this.Page ),
                        Usuario = PageUtils.GetUsuarioLogado( this.Page ),
                        Cfop = cfop,
                        DataEmissao = txtDataEmissao.GetDateTime(),
                        DataLancamento = txtDataLancamento.GetDateTime(),
                        Pessoa = pessoa,
                        Modelo = modelo,
                        Numero = numero.ToDouble(),
                        Serie = serie,
                        TipoAssinanteTelecomunicacao = txtTipoAssinanteTelecomunicacao.GetEntity<TipoAssinanteTelecomunicacaoVO>(),
                        Observacoes = txtObservacoes.Text,
                        NumeroCliente = txtNumeroCliente.Text
                    };

                    // Of the hidden fields written below, hiddenNotaPrimaryKey is the one this
                    // page reads back to reload the note on later requests.
                    this.NotaFiscalTelecomunicacao = NotaFiscalTelecomunicacaoBusiness.IniciarNotaTelecomunicacao( args );

                    hiddenNotaPrimaryKey.StatelessValue = this.NotaFiscalTelecomunicacao.PrimaryKey;
                    hiddenEmpresa.StatelessValue = this.NotaFiscalTelecomunicacao.Empresa.Id;
                    hiddenPessoa.StatelessValue = this.NotaFiscalTelecomunicacao.Pessoa.Id;
                    hiddenModelo.StatelessValue = this.NotaFiscalTelecomunicacao.Modelo.Id;
                    hiddenSerie.StatelessValue = this.NotaFiscalTelecomunicacao.Serie;
                    hiddenNumero.StatelessValue = this.NotaFiscalTelecomunicacao.Numero;

                    // Pessoa, modelo, série and número are locked once the record exists, so the
                    // note's identity cannot change while items refer to it.
                    DisablePrimaryControls();

                    this.EnablePanels( true );

                    this.tabPanel.ActiveTabIndex = 0;
                }
            }
            catch ( Exception ex )
            {
                ControlUtils.ShowMessageBox( ex.Message );
            }
        }

        /// <summary>
        /// Locks only the identity fields and Iniciar, and enables Confirm. CFOP, dates, tipo de
        /// assinante, observações and número do cliente stay editable and are written when the note
        /// is confirmed.
        /// </summary>
        private void DisablePrimaryControls()
        {
            this.btnIniciarNota.Disabled = true;

            this.txtPessoa.Disabled = true;
            this.txtModelo.Disabled = true;
            this.txtSerie.Disabled = true;
            this.txtNumero.Disabled = true;

            this.btnConfirmar.Disabled = false;
        }

        /// <summary>
        /// Unlocks the window first, then fills it. FillWindowProduto also shows the window and
        /// sets the item key, so Confirm updates the selected item.
        /// </summary>
        public void btnEditarProduto_Click( object sender, DirectEventArgs e )
        {
            try
            {
                WindowProdutosBlock( false );
                FillWindowProduto();
            }
            catch ( Exception ex )
            {
                ControlUtils.ShowMessageBox( ex );
            }
        }

        /// <summary>
        /// Loads the grid's selected item by its record id and copies every stored value into the
        /// window, then shows it. It is shared by the edit and detail handlers, which differ only
        /// in the lock applied around it.
        /// </summary>
        private void FillWindowProduto()
        {
            RowSelectionModel row = gridProduto.RowSelecionModel;

            // A negative index means no row is selected. The window is hidden before throwing, so
            // it is not left open with stale data.
            if ( row.SelectedIndex < 0 )
            {
                windowProduto.Hide();
                throw new Exception( "É necessário selecionar uma linha do grid!" );
            }

            NotaFiscalTelecomunicacaoProdutoItemVO itemNota = new NotaFiscalTelecomunicacaoProdutoItemVO();
            itemNota = itemNota.FillEntity<NotaFiscalTelecomunicacaoProdutoItemVO>( row.SelectedRecordID );

            // Storing the item key is what routes the next Confirm to the update path.
            hiddenProdutoPrimaryKey.StatelessValue = itemNota.PrimaryKey;
            txtProdutoTelecomunicacao.SearchEntity( itemNota.TelecomunicacaoProduto.FillEntity<TelecomunicacaoProdutoVO>() );
            txtProdutoCfop.SearchEntity( itemNota.Cfop.FillEntity<EfdCfopVO>() );
            txtProdutoNaturezaBaseCalculo.SetTextValue( itemNota.NaturezaBaseCalculo );
            txtProdutoQuantidade.SetTextValue( itemNota.Quantidade );
            txtProdutoUnidade.SearchEntity( itemNota.ProdutoUnidade.FillEntity<ProdutoUnidadeVO>() );
            // The accounting account is the only reference checked for null. A null CFOP, unit or
            // CST on the item would throw inside the calls below.
            if ( itemNota.ContaContabil != null )
                txtContaContabil.SearchEntity( itemNota.ContaContabil.FillEntity<ContaContabilVO>() );
            txtProdutoPreco.SetTextValue( itemNota.ValorUnitarioBruto );
            txtProdutoPrecoLiquido.SetTextValue( itemNota.ValorTotalLiquido );
            txtProdutoOutrasDespesasValor.SetTextValue( itemNota.OutrasDespesas );
            txtProdutoOutrasDespesasPercentual.SetTextValue( itemNota.OutrasDespesasPercentual );
            txtProdutoDescontoValor.SetTextValue( itemNota.DescontoValor );
            txtProdutoDescontoPercentual.SetTextValue( itemNota.DescontoPercentual );
            txtProdutoIcms.SearchEntity( itemNota.CstIcms.FillEntity<EfdCstIcmsVO>() );
            txtProdutoIcmsPercentual.SetTextValue( itemNota.IcmsPercentual );
            txtProdutoBaseCalculoIcms.SetTextValue( itemNota.BaseCalculoIcms );
            txtProdutoIcmsValor.SetTextValue( itemNota.IcmsValor );
            txtProdutoBaseCalculoPis.SetTextValue( itemNota.BaseCalculoPis );
            txtProdutoPis.SearchEntity( itemNota.CstPis.FillEntity<EfdCstPisVO>() );
            txtProdutoPisPercentual.SetTextValue( itemNota.PisPercentual );
            txtProdutoPisValor.SetTextValue( itemNota.PisValor );
            txtProdutoBaseCalculoCofins.SetTextValue( itemNota.BaseCalculoCofins );
            txtProdutoCofins.SearchEntity( itemNota.CstCofins.FillEntity<EfdCstCofinsVO>() );
            txtProdutoCofinsPercentual.SetTextValue( itemNota.CofinsPercentual );
            txtProdutoCofinsValor.SetTextValue( itemNota.CofinsValor );
            windowProduto.Show();
        }

        /// <summary>
        /// Deletes the selected item only when the browser confirmation returned true; a false
        /// answer returns without any message. After the delete commits, the note is reloaded, its
        /// totals are recomputed and saved, and the grid is refreshed.
        /// </summary>
        private void btnExcluirProduto_Click( object sender, DirectEventArgs e )
        {
            try
            {
                // Convert.ToBoolean on a string accepts "true" or "false" in any letter case. Any
                // other text throws FormatException, which the outer catch reports as an
                // application error.
                bool result = Convert.ToBoolean( e.ExtraParams["confirmaExclusao"] );

                if ( !result )
                    return;

                // The delete runs in its own transaction. On failure it is rolled back and the
                // exception is rethrown to the outer catch.
                using ( var session = EntityManagerHelper.CreateEntityManager( typeof( PelnoDexEntity ), null ) )
                {
                    try
                    {
                        session.BeginTransaction();
                        NotaFiscalTelecomunicacaoProdutoItemVO itemNota = gridProduto.GetSelectedEntity<NotaFiscalTelecomunicacaoProdutoItemVO>();
                        session.Delete( itemNota );
                        session.CommitTransaction();
                    }
                    catch
                    {
                        session.RollbackTransaction();
                        throw;
                    }
                }

                // The totals are recomputed only after the delete has committed, working from a
                // note freshly loaded by its hidden key.
                this.NotaFiscalTelecomunicacao = new NotaFiscalTelecomunicacaoVO();
                this.NotaFiscalTelecomunicacao.SetPrimaryKey( hiddenNotaPrimaryKey.StatelessValue.FormatString() );
                this.NotaFiscalTelecomunicacao = this.NotaFiscalTelecomunicacao.FillEntity<NotaFiscalTelecomunicacaoVO>();
                this.CalcularTotais( NotaFiscalTelecomunicacao );
                this.NotaFiscalTelecomunicacao.SaveSingleOperation();

                this.gridProduto.Reload();
                ControlUtils.ShowMessageBox( "Item excluido com sucesso." );
            }
            catch ( Exception ex )
            {
                ControlUtils.ShowApplicationError( ex.Message );
            }
        }

        /// <summary>
        /// Validates the item window, then saves the item inside a transaction as either a new line
        /// or an update to the line whose key is in hiddenProdutoPrimaryKey. After the commit it
        /// refreshes the grid, recomputes and saves the note totals, and closes the window. The
        /// first failed check throws, and its message is shown.
        /// </summary>
        private void btnConfirmarProduto_Click( object sender, DirectEventArgs e )
        {
            try
            {
                TelecomunicacaoProdutoVO produtoTelecomunicacao = txtProdutoTelecomunicacao.GetEntity<TelecomunicacaoProdutoVO>();

                if ( produtoTelecomunicacao == null )
                {
                    throw new Exception( "Selecione um Produto" );
                }

                EfdCfopVO cfop = txtProdutoCfop.GetEntity<EfdCfopVO>();

                if ( cfop == null )
                {
                    throw new Exception( "Selecione um CFOP." );
                }

                // Only a parsed value of exactly zero is rejected here. Empty text is treated as
                // zero by the same check only if ToDecimalPTBR returns zero for it.
                decimal quantidade = txtProdutoQuantidade.Text.ToDecimalPTBR();

                if ( quantidade == 0 )
                {
                    throw new Exception( "A Quantidade deve ser maior que zero." );
                }

                ProdutoUnidadeVO produtoUnidade = txtProdutoUnidade.GetEntity<ProdutoUnidadeVO>();

                if ( produtoUnidade == null )
                {
                    throw new Exception( "Selecione a Unidade do Produto." );
                }

                decimal preco = txtProdutoPreco.Text.ToDecimalPTBR();

                if ( preco == 0 )
                {
                    throw new Exception( "O preço do produto deve ser maior que zero." );
                }

                EfdCstIcmsVO cstIcms = txtProdutoIcms.GetEntity<EfdCstIcmsVO>();

                if ( cstIcms == null )
                {
                    throw new Exception( "Selecione um CST ICMS." );
                }

                // A zero rate is refused only when the CST is taxed. For example, a taxed CST ICMS
                // with rate 0 fails, while an untaxed CST with rate 0 passes. PIS and COFINS below
                // follow the same rule.
                if ( txtProdutoIcmsPercentual.GetDecimalValue() == 0 && cstIcms.IsTributada )
                {
                    throw new Exception( "O CST ICMS é tributado, a alíquota do ICMS não pode ser 0." );
                }

                EfdCstPisVO cstPis = txtProdutoPis.GetEntity<EfdCstPisVO>();

                if ( cstPis == null )
                {
                    throw new Exception( "Selecione um CST PIS." );
                }

                if ( txtProdutoPisPercentual.GetDecimalValue() == 0 && cstPis.IsTributada )
                {
                    throw new Exception( "O CST PIS é tributado, a alíquota do PIS não pode ser 0." );
                }

                EfdCstCofinsVO cstCofins = txtProdutoCofins.GetEntity<EfdCstCofinsVO>();

                if ( cstCofins == null )
                {
                    throw new Exception( "Selecione um CST COFINS." );
                }

                if ( txtProdutoCofinsPercentual.GetDecimalValue() == 0 && cstCofins.IsTributada )
                {
                    throw new Exception( "O CST COFINS é tributado, a alíquota do COFINS não pode ser 0." );
                }

                using ( var session = EntityManagerHelper.CreateEntityManager( typeof( PelnoDexEntity ), null ) )
                {
                    try
                    {
                        session.BeginTransaction();

                        // The note is reloaded from the hidden key inside the transaction so that
                        // the item refers to the stored record.
                        this.NotaFiscalTelecomunicacao = new NotaFiscalTelecomunicacaoVO();
                        NotaFiscalTelecomunicacaoProdutoItemVO itemNota = new NotaFiscalTelecomunicacaoProdutoItemVO();

                        this.NotaFiscalTelecomunicacao.SetPrimaryKey( hiddenNotaPrimaryKey.StatelessValue.FormatString() );
                        this.NotaFiscalTelecomunicacao = this.NotaFiscalTelecomunicacao.FillEntity<NotaFiscalTelecomunicacaoVO>();

                        itemNota.NotaFiscalTelecomunicacao = this.NotaFiscalTelecomunicacao;

                        itemNota.TelecomunicacaoProduto = produtoTelecomunicacao;
                        itemNota.Cfop = cfop;
                        itemNota.NaturezaBaseCalculo = txtProdutoNaturezaBaseCalculo.Text;
                        // The item description is copied from the product at save time, not typed
                        // in the window.
                        itemNota.Descricao = produtoTelecomunicacao.Descricao;
                        itemNota.Quantidade = quantidade;

                        itemNota.ProdutoUnidade = produtoUnidade;
                        EmpresaVO empresa = PageUtils.GetEmpresaLogada( this.Page );

                        // The lookup is read through the open session with only the Id column
                        // requested. If the user chose no account, a default is obtained from the
                        // business layer using the logged-in company and the item's CFOP.
                        ContaContabilVO contaContabil = new ContaContabilVO();
                        contaContabil = txtContaContabil.GetEntity<ContaContabilVO>( session, ExpressionList.NewArray( () => contaContabil.Id ) );

                        if ( contaContabil == null )
                        {
                            itemNota.ContaContabil = TributacaoBusiness.GetContaContabil( session, empresa, itemNota.Cfop );
                        }
                        else
                        {
                            itemNota.ContaContabil = contaContabil;
                        }
                        itemNota.ValorUnitarioBruto = preco;
                        // The gross total is computed here from the validated values; for example,
                        // a quantity of 3 at 50 gives 150. The net total, discount, other expenses
                        // and all tax figures are taken as they stand in the fields, after the
                        // browser-side recalculation.
                        itemNota.ValorTotalBruto = preco * quantidade;

                        itemNota.ValorTotalLiquido = txtProdutoPrecoLiquido.Text.ToDecimalPTBR();
                        itemNota.OutrasDespesasPercentual = txtProdutoOutrasDespesasPercentual.Text.ToDecimalPTBR();
                        itemNota.OutrasDespesas = txtProdutoOutrasDespesasValor.Text.ToDecimalPTBR();
                        itemNota.DescontoPercentual = txtProdutoDescontoPercentual.Text.ToDecimalPTBR();
                        itemNota.DescontoValor = txtProdutoDescontoValor.Text.ToDecimalPTBR();

                        itemNota.CstIcms = cstIcms;
                        itemNota.IcmsPercentual = txtProdutoIcmsPercentual.Text.ToDecimalPTBR();
                        itemNota.BaseCalculoIcms = txtProdutoBaseCalculoIcms.Text.ToDecimalPTBR();
                        itemNota.IcmsValor = txtProdutoIcmsValor.Text.ToDecimalPTBR();

                        itemNota.CstPis = cstPis;
                        itemNota.BaseCalculoPis = txtProdutoBaseCalculoPis.Text.ToDecimalPTBR();
                        itemNota.PisPercentual = txtProdutoPisPercentual.Text.ToDecimalPTBR();
                        itemNota.PisValor = txtProdutoPisValor.Text.ToDecimalPTBR();

                        itemNota.CstCofins = cstCofins;
                        itemNota.BaseCalculoCofins = txtProdutoBaseCalculoCofins.Text.ToDecimalPTBR();
                        itemNota.CofinsPercentual = txtProdutoCofinsPercentual.Text.ToDecimalPTBR();
                        itemNota.CofinsValor = txtProdutoCofinsValor.Text.ToDecimalPTBR();

                        itemNota.Persisted = true;

                        // On the edit path the stored key is applied and the item is marked loaded
                        // before Save. On the include path the key is empty and neither step runs.
                        if ( !StringUtils.IsEmpty( hiddenProdutoPrimaryKey.StatelessValue.FormatString() ) )
                        {
                            itemNota.SetPrimaryKey( hiddenProdutoPrimaryKey.StatelessValue.FormatString() );
                            itemNota.MakeLoaded();
                        }

                        session.Save( itemNota );
                        session.CommitTransaction();

                        // These steps come after the commit, so the refreshed grid and the
                        // recomputed totals include the saved item.
                        gridProduto.Reload();
                        CalcularTotais( NotaFiscalTelecomunicacao );
                        this.NotaFiscalTelecomunicacao.SaveSingleOperation();

                        // Cleared so that the next Confirm does not update this same item again.
                        hiddenProdutoPrimaryKey.StatelessValue = null;

                        windowProduto.Hide();
                    }
                    catch
                    {
                        session.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch ( Exception ex )
            {
                ControlUtils.ShowMessageBox( ex.Message );
            }
        }

        /// <summary>
        /// Hides and clears the window but leaves its lock state as it is; the include and edit
        /// handlers set that state themselves.
        /// </summary>
        private void btnCancelarProduto_Click( object sender, DirectEventArgs e )
        {
            windowProduto.Hide();
            ControlUtils.LimpaTodosOsCamposNoContainer( windowProduto );
        }

        /// <summary>
        /// Fills the page from an existing note: the hidden key and identity fields, the header
        /// lookups and text, the stored totals in the labels, then the item grid. Identity fields
        /// are locked just as they are after Iniciar, and the item panel is not enabled here.
        /// </summary>
        private void LoadNotaFiscal( String primaryKey )
        {
            NotaFiscalTelecomunicacaoVO vo = new NotaFiscalTelecomunicacaoVO();
            this.NotaFiscalTelecomunicacao = vo.FillEntity<NotaFiscalTelecomunicacaoVO>( primaryKey );

            hiddenNotaPrimaryKey.StatelessValue = this.NotaFiscalTelecomunicacao.PrimaryKey;
            hiddenEmpresa.StatelessValue = this.NotaFiscalTelecomunicacao.Empresa.Id;
            hiddenPessoa.StatelessValue = this.NotaFiscalTelecomunicacao.Pessoa.Id;
            hiddenModelo.StatelessValue = this.NotaFiscalTelecomunicacao.Modelo.Id;
            hiddenSerie.StatelessValue = this.NotaFiscalTelecomunicacao.Serie;
            hiddenNumero.StatelessValue = this.NotaFiscalTelecomunicacao.Numero;

            txtNumero.SetTextValue( this.NotaFiscalTelecomunicacao.Numero );
            // Related references are passed through FillEntity before they are placed in their
            // lookups, so each lookup receives the loaded record.
            txtPessoa.SearchEntity( this.NotaFiscalTelecomunicacao.Pessoa.FillEntity<PessoaVO>() );
            txtModelo.SearchEntity( this.NotaFiscalTelecomunicacao.Modelo.FillEntity<NotaFiscalModeloVO>() );
            txtSerie.SetTextValue( this.NotaFiscalTelecomunicacao.Serie );
            txtTipoAssinanteTelecomunicacao.SearchEntity( this.NotaFiscalTelecomunicacao.TipoAssinanteTelecomunicacao.FillEntity<TipoAssinanteTelecomunicacaoVO>() );
            txtObservacoes.SetTextValue( this.NotaFiscalTelecomunicacao.Observacoes );
            txtNumeroCliente.SetTextValue( this.NotaFiscalTelecomunicacao.NumeroCliente );
            txtCfop.SearchEntity( this.NotaFiscalTelecomunicacao.Cfop.FillEntity<EfdCfopVO>() );
            txtDataEmissao.SetValue( this.NotaFiscalTelecomunicacao.DataEmissao );
            txtDataLancamento.SetValue( this.NotaFiscalTelecomunicacao.DataLancamento );

            this.DisablePrimaryControls();

            lblBaseCalculoIcms.SetTextValue( this.NotaFiscalTelecomunicacao.BaseCalculoIcmsValor );
            lblValorIcms.SetTextValue( this.NotaFiscalTelecomunicacao.IcmsValor );
            lblValorProdutos.SetTextValue( this.NotaFiscalTelecomunicacao.TotalProdutosValor );
            lblValorDesconto.SetTextValue( this.NotaFiscalTelecomunicacao.DescontoValor );
            lblValorOutrasDespesas.SetTextValue( this.NotaFiscalTelecomunicacao.OutrasDespesasValor );
            // The PIS and COFINS bases shown in the labels come from business calls, while the
            // other labels show values stored on the note.
            lblBaseCalculoPis.SetTextValue( NotaFiscalTelecomunicacaoBusiness.GetTotalBasePis( this.NotaFiscalTelecomunicacao ) );
            lblValorPis.SetTextValue( this.NotaFiscalTelecomunicacao.PisValor );
            lblBaseCalculoCofins.SetTextValue( NotaFiscalTelecomunicacaoBusiness.GetTotalBaseCofins( this.NotaFiscalTelecomunicacao ) );
            lblValorCofins.SetTextValue( this.NotaFiscalTelecomunicacao.CofinsValor );
            lblValorTotal.SetTextValue( this.NotaFiscalTelecomunicacao.TotalNotaValor );
            gridProduto.Reload();
        }

        /// <summary>
        /// Only the item panel is affected. False disables it, which is the state before a note
        /// exists.
        /// </summary>
        public void EnablePanels( bool value )
        {
            pnlProdutos.Disabled = !value;
        }

        /// <summary>
        /// Hides the base Master property with a typed cast. If the master page is of another type,
        /// the cast throws InvalidCastException.
        /// </summary>
        public Gui.Master.Pages.WMGenericBase Master
        {
            get { return ( (WMGenericBase)base.Master ); }
        }

        /// <summary>
        /// Finishes the note. It requires a started note and a valid header, reloads the note,
        /// recomputes its totals, and refuses to finish a note with zero items. Then it copies the
        /// editable header values onto the note and saves it.
        /// </summary>
        public void btnConfirmar_Click( object sender, DirectEventArgs e )
        {
            try
            {
                if ( StringUtils.IsEmpty( hiddenNotaPrimaryKey.StatelessValue.FormatString() ) )
                {
                    throw new Exception( "Nota não Inicializada." );
                }

                PessoaVO pessoa;
                NotaFiscalModeloVO modelo;
                TipoAssinanteTelecomunicacaoVO tipoAssinanteTelecomunicacao;
                EfdCfopVO cfop;
                string serie, numero;

                this.ValidarNota( out pessoa, out modelo, out tipoAssinanteTelecomunicacao, out cfop, out serie, out numero );

                this.NotaFiscalTelecomunicacao = new NotaFiscalTelecomunicacaoVO();
                this.NotaFiscalTelecomunicacao.SetPrimaryKey( hiddenNotaPrimaryKey.StatelessValue.FormatString() );
                this.NotaFiscalTelecomunicacao = this.NotaFiscalTelecomunicacao.FillEntity<NotaFiscalTelecomunicacaoVO>();

                // The totals and labels are refreshed before the item count check, so they are
                // updated even when the note is rejected for having no items.
                this.CalcularTotais( NotaFiscalTelecomunicacao );

                if ( NotaFiscalTelecomunicacaoBusiness.GetProdutosCount( NotaFiscalTelecomunicacao ) == 0 )
                {
                    // Switches to the first tab before throwing, so the user sees where items are
                    // added.
                    tabPanel.ActiveTabIndex = 0;
                    throw new Exception( "Não é possível concluir uma nota fiscal sem produtos." );
                }

                this.NotaFiscalTelecomunicacao.Pessoa = pessoa;
                this.NotaFiscalTelecomunicacao.Modelo = modelo;
                this.NotaFiscalTelecomunicacao.DataEmissao = txtDataEmissao.GetDateTime().ToDateTime();
                this.NotaFiscalTelecomunicacao.DataLancamento = txtDataLancamento.GetDateTime().ToDateTime();
                // Empresa and Operacao are passed through FillEntity and reassigned before the
                // save, so the note carries loaded records for both.
                this.NotaFiscalTelecomunicacao.Empresa = NotaFiscalTelecomunicacao.Empresa.FillEntity<EmpresaVO>();
                this.NotaFiscalTelecomunicacao.Operacao = NotaFiscalTelecomunicacao.Operacao.FillEntity<OperacaoVO>();
                this.NotaFiscalTelecomunicacao.TipoAssinanteTelecomunicacao = tipoAssinanteTelecomunicacao;

                this.NotaFiscalTelecomunicacao.Cfop = cfop;
                this.NotaFiscalTelecomunicacao.Observacoes = txtObservacoes.Text;
                this.NotaFiscalTelecomunicacao.NumeroCliente = txtNumeroCliente.Text;
                // Setting the state to Gerada is what marks the note as finished. The window
                // closes after the message.
                this.NotaFiscalTelecomunicacao.Estado = NotaFiscalTelecomunicacaoEstado.Gerada;

                this.NotaFiscalTelecomunicacao.SaveSingleOperation();

                ControlUtils.ShowMessageBox( "Nota de Telecomunicação concluída com sucesso." );

                ControlUtils.Call( ControlUtils.GetDestroyParentControl( String.Empty ) );
            }
            catch ( Exception ex )
            {
                ControlUtils.ShowMessageBox( ex.Message );
            }
        }

        /// <summary>
        /// Limits the grid to the current note's items by the note's numero, série, modelo, pessoa
        /// and empresa. The note here has only SetPrimaryKey applied, so these filters depend on
        /// that call filling those members from the key string. With no key, no filter is added.
        /// </summary>
        private void gridProdutos_PrepareGridFilters()
        {
            NotaFiscalTelecomunicacaoProdutoItemVO entityInstance = new NotaFiscalTelecomunicacaoProdutoItemVO();

            if ( !StringUtils.IsEmpty( hiddenNotaPrimaryKey.StatelessValue.FormatString() ) )
            {
                this.NotaFiscalTelecomunicacao = new NotaFiscalTelecomunicacaoVO();
                this.NotaFiscalTelecomunicacao.SetPrimaryKey( hiddenNotaPrimaryKey.StatelessValue.FormatString() );
                gridProduto.AddPreFilter( () => entityInstance.NotaFiscalTelecomunicacao.Numero, this.NotaFiscalTelecomunicacao.Numero, true );
                gridProduto.AddPreFilter( () => entityInstance.NotaFiscalTelecomunicacao.Serie, this.NotaFiscalTelecomunicacao.Serie, true );
                gridProduto.AddPreFilter( () => entityInstance.NotaFiscalTelecomunicacao.Modelo.Id, this.NotaFiscalTelecomunicacao.Modelo.Id, true );
                gridProduto.AddPreFilter( () => entityInstance.NotaFiscalTelecomunicacao.Pessoa.Id, this.NotaFiscalTelecomunicacao.Pessoa.Id, true );
                gridProduto.AddPreFilter( () => entityInstance.NotaFiscalTelecomunicacao.Empresa.Id, this.NotaFiscalTelecomunicacao.Empresa.Id, true );
            }
        }

        /// <summary>
        /// Sets up the item grid: no automatic load, no pagination, a hidden footer, rows ordered
        /// by Id, and six display columns.
        /// </summary>
        private void gridProdutos_FrmLoad( PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args )
        {
            NotaFiscalTelecomunicacaoProdutoItemVO entityInstance = new NotaFiscalTelecomunicacaoProdutoItemVO();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            // With AutoLoad off, rows appear only through the explicit Reload calls made after
            // loading a note and after each item save or delete.
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList( () => entityInstance.Id );

            args.GridPanel.FooterToolBar.Visible = false;

            args.GridPanel.SearchConfig.AddColumn( () => entityInstance.Id, new ColumnMetaData
            {
                Sortable = true,
                Header = "Código",
                Width = 60,
                Renderer = new IntegerRenderer()
            } );

            args.GridPanel.SearchConfig.AddColumn( () => entityInstance.TelecomunicacaoProduto.Descricao, new ColumnMetaData
            {
                Sortable = true,
                Header = "Descrição",
                Width = 200,
                Renderer = new TextRenderer()
            } );

            args.GridPanel.SearchConfig.AddColumn( () => entityInstance.TelecomunicacaoProduto.ProdutoUnidade.Descricao, new ColumnMetaData
            {
                Sortable = true,
                Header = "Unidade",
                Width = 150,
                Renderer = new TextRenderer()
            } );

            args.GridPanel.SearchConfig.AddColumn( () => entityInstance.Quantidade, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Header = "Quantidade",
                Width = 100,
                Renderer = new DoubleRenderer()
            } );

            args.GridPanel.SearchConfig.AddColumn( () => entityInstance.ValorUnitarioBruto, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Sortable = true,
                Header = "Valor Unitário",
                Width = 100,
                Renderer = new DecimalFlexRenderer()
            } );

            args.GridPanel.SearchConfig.AddColumn( () => entityInstance.ValorTotalLiquido, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Sortable = true,
                Header = "Valor Total",
                Width = 150,
                Renderer = new DoubleRenderer()
            } );
        }

        /// <summary>
        /// Recomputes every note total through the business layer and writes them to the note and
        /// the labels, but does not save; callers call SaveSingleOperation afterwards. The note
        /// total is products plus other expenses minus discount; for example, 1000 + 50 − 100 =
        /// 950.
        /// </summary>
        private void CalcularTotais( NotaFiscalTelecomunicacaoVO notaFiscalTelecomunicacao )
        {
            notaFiscalTelecomunicacao.BaseCalculoIcmsValor = NotaFiscalTelecomunicacaoBusiness.GetTotalBaseIcms( notaFiscalTelecomunicacao );
            notaFiscalTelecomunicacao.IcmsValor = NotaFiscalTelecomunicacaoBusiness.GetTotalIcms( notaFiscalTelecomunicacao );
            notaFiscalTelecomunicacao.PisValor = NotaFiscalTelecomunicacaoBusiness.GetTotalPis( notaFiscalTelecomunicacao );
            notaFiscalTelecomunicacao.CofinsValor = NotaFiscalTelecomunicacaoBusiness.GetTotalCofins( notaFiscalTelecomunicacao );

            notaFiscalTelecomunicacao.TotalProdutosValor = NotaFiscalTelecomunicacaoBusiness.GetTotalProdutos( notaFiscalTelecomunicacao );
            notaFiscalTelecomunicacao.DescontoValor = NotaFiscalTelecomunicacaoBusiness.GetTotalDesconto( notaFiscalTelecomunicacao );
            notaFiscalTelecomunicacao.OutrasDespesasValor = NotaFiscalTelecomunicacaoBusiness.GetTotalOutrasDespesas( notaFiscalTelecomunicacao );
            notaFiscalTelecomunicacao.TotalNotaValor = ( notaFiscalTelecomunicacao.TotalProdutosValor + notaFiscalTelecomunicacao.OutrasDespesasValor ) - notaFiscalTelecomunicacao.DescontoValor;

            /*** Labels ***/
            lblBaseCalculoIcms.SetTextValue( notaFiscalTelecomunicacao.BaseCalculoIcmsValor );
            lblValorIcms.SetTextValue( notaFiscalTelecomunicacao.IcmsValor );
            lblValorProdutos.SetTextValue( notaFiscalTelecomunicacao.TotalProdutosValor );
            lblValorDesconto.SetTextValue( notaFiscalTelecomunicacao.DescontoValor );
            lblValorOutrasDespesas.SetTextValue( notaFiscalTelecomunicacao.OutrasDespesasValor );
            // The PIS and COFINS bases are only displayed; no note member is set for them here.
            lblBaseCalculoPis.SetTextValue( NotaFiscalTelecomunicacaoBusiness.GetTotalBasePis( notaFiscalTelecomunicacao ) );
            lblValorPis.SetTextValue( notaFiscalTelecomunicacao.PisValor );
            lblBaseCalculoCofins.SetTextValue( NotaFiscalTelecomunicacaoBusiness.GetTotalBaseCofins( notaFiscalTelecomunicacao ) );
            lblValorCofins.SetTextValue( notaFiscalTelecomunicacao.CofinsValor );
            lblValorTotal.SetTextValue( notaFiscalTelecomunicacao.TotalNotaValor );
        }

        /// <summary>
        /// These are JavaScript calls that run in the browser when a field loses focus. Percentage
        /// and value fields are paired: leaving one recomputes the other, so both hold consistent
        /// figures by the time Confirm reads them on the server.
        /// </summary>
        private void InitializeProdutoControlBlurEvents()
        {
            txtProdutoDescontoPercentual.Listeners.Blur.Handler = "calculaDesconto();";
            txtProdutoDescontoValor.Listeners.Blur.Handler = "calculaDescontoPercentual();";

            txtProdutoOutrasDespesasPercentual.Listeners.Blur.Handler = "calculaOutrasDespesas();";
            txtProdutoOutrasDespesasValor.Listeners.Blur.Handler = "calculaOutrasDespesasPercentual();";

            // Quantity, unit price and net price all trigger the same total recalculation.
            txtProdutoQuantidade.Listeners.Blur.Handler = "calcularTotal();";
            txtProdutoPreco.Listeners.Blur.Handler = "calcularTotal();";
            txtProdutoPrecoLiquido.Listeners.Blur.Handler = "calcularTotal();";

            txtProdutoIcmsPercentual.Listeners.Blur.Handler = "calcularValorIcms();";
            txtProdutoBaseCalculoIcms.Listeners.Blur.Handler = "calcularValorIcms();";

            txtProdutoBaseCalculoPis.Listeners.Blur.Handler = "calcularValorPis();";
            txtProdutoPisPercentual.Listeners.Blur.Handler = "calcularValorPis();";

            txtProdutoBaseCalculoCofins.Listeners.Blur.Handler = "calcularValorCofins();";
            txtProdutoCofinsPercentual.Listeners.Blur.Handler = "calcularValorCofins();";
        }
    }
}
