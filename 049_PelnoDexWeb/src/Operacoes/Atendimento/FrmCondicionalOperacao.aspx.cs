/*
 * Declares the server controls and per-request state for a Web Forms page built on WPGenerica, and
 * builds part of its control tree during page startup. The protected fields are the page's
 * controls: three windows with product, description and quantity inputs, a header with client,
 * seller and dates, a tabbed grid with an actions menu, address inputs, and labels for item and
 * balance totals. Hidden fields carry keys and filters, and the auto-properties hold in-memory
 * state. During PreInit the grid infrastructure is configured, and then during Init two user
 * controls are created, given fixed IDs and added under pnlPrincipal.
 */
namespace PelnoDex.Web.Operacoes.Atendimento
{
    #region Namespaces 

    using PelnoDex.Domain.Entities.Operacao.Atendimento;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.UI.Entity.Controls.Grids;
    using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
    using PelnoDex.Web.Gui.Web.Pages;
    using System;
    using PelnoDex.Web.Gui.Controls.Operacao.CRM;
    #endregion

    /// <summary>
    /// Tela de operacoes
    /// </summary>
    public partial class FrmCondicionalOperacao : WPGenerica
    {
        /// <summary>
        /// In Web Forms code-behind, these fields are assigned by the page framework from markup
        /// controls whose IDs match the field names. Renaming a field without also renaming the
        /// markup ID leaves the field null at runtime.
        /// </summary>
        protected global::Ext.Net.Viewport Viewport1;
        protected PelnoDex.Web.UI.Entity.Controls.PWindow windowConfirmacao;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel10;
        protected global::Ext.Net.Toolbar Toolbar2;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarConfirmacao;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarConfirmacao;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel11;
        protected global::Ext.Net.CompositeField CpfProdutoEmbalagem;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoEmbalagem;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoEmbalagemDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtQuantidadeDevolucao;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtQuantidadeConfirmacao;
        protected PelnoDex.Web.UI.Entity.Controls.PWindow windowConfirmacaoUnitaria;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel20;
        protected global::Ext.Net.Toolbar Toolbar22;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarConfirmacaoUnitaria;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarConfirmacaoUnitaria;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel21;
        protected global::Ext.Net.CompositeField CpfProdutoEmbalagemUnitaria;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoEmbalagemUnitario;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoEmbalagemUnitarioDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PFormButton btnProdutoEmbalagemUnitario;
        protected PelnoDex.Web.UI.Entity.Controls.PWindow windowAtendimentoItem;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected global::Ext.Net.Toolbar Toolbar3;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarAtendimentoItem;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarAtendimentoItem;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel7;
        protected global::Ext.Net.CompositeField CpfProdutoEmbalagemAtendimentoItem;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoEmbalagemAtendimentoItem;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoEmbalagemAtendimentoItemDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtQuantidadeProdutoEmbalagemAtendimentoItem;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlWindowAtendimentoLabels;
        protected PelnoDex.Web.UI.Entity.Controls.PDisplayField spacer;
        protected PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblQuantidade;
        protected PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblQuantidadeRestante;
        /// <summary>
        /// Hidden fields store values in the rendered page so they come back on each postback and
        /// can be read on the server. Auto-properties do not do this.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenQuantidadeRestante;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
        protected global::Ext.Net.Toolbar Toolbar1;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnCancelar;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        /// <summary>
        /// The two hidden values here, and the hidden primary key fields further down, are the only
        /// fields in this block that keep values across requests by themselves.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoKeys;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoPreFilters;
        protected global::Ext.Net.ColumnLayout ColumnLayout1;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel5;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodCondicional;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodAtendimento;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenAtendimentoItemOperacao;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenCondicionalPrimaryKey;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenAtendimentoItemPrimaryKey;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenCondicionalDevolucaoPrimaryKey;
        protected global::Ext.Net.CompositeField CpfCliente;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCliente;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtClienteDescricao;
        protected global::Ext.Net.CompositeField CpfVendedor;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtVendedor;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtVendedorDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel6;
        protected PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataCondicional;
        protected PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataRetorno;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel17;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtEstado;
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkFinalizarCondicional;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
        protected global::Ext.Net.TabPanel tabPanel;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlVisaoGeral;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden gridVisaoGeralHiddenPreFilters;
        protected global::Ext.Net.BorderLayout BorderLayout1;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel16;
        protected global::Ext.Net.Toolbar toolBarPesquisa;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnAcoes;
        protected global::Ext.Net.Menu menuAcoes;
        protected PelnoDex.Web.UI.Entity.Controls.PMenuItem btnConfirmarProduto;
        protected PelnoDex.Web.UI.Entity.Controls.PMenuItem btnEditarProduto;
        protected PelnoDex.Web.UI.Entity.Controls.PMenuItem btnIncluirAtendimentoItem;
        protected PelnoDex.Web.UI.Entity.Controls.PMenuItem btnEditarAtendimentoItem;
        protected PelnoDex.Web.UI.Entity.Controls.PMenuItem btnExcluirAtendimentoItem;
        protected PelnoDex.Web.UI.Entity.Controls.PMenuItem btnDevolverTodos;
        protected PelnoDex.Web.UI.Entity.Controls.PMenuItem btnCancelarProduto;
        protected PelnoDex.Web.UI.Entity.Controls.PMenuItem btnCancelarTodosProdutos;
        protected PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridVisaoGeral;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel15;
        protected PelnoDex.Web.UI.Entity.Controls.PTriggerField txtCep;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtEndereco;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumero;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtComplemento;
        protected global::Ext.Net.CompositeField cpfBairro;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtBairro;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtBairroDescricao;
        protected global::Ext.Net.CompositeField cpfMunicipio;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtMunicipio;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtMunicipioNome;
        protected global::Ext.Net.DisplayField DisplayField1;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtFone;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlInformacoes;
        protected global::Ext.Net.ColumnLayout ColumnLayout2;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblRed;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblBlue;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblVerde;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlItensAtuais;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblItemDevolvidoAtual;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblItemConfirmadoAtual;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblItemTotalAtual;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlSaldoAtual;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblSaldoDevolvidoAtual;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblSaldoConfirmadoAtual;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblSaldoTotalAtual;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblItemDevolvidoTotal;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblItemConfirmadoTotal;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblItemTotal;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblItemRestantes;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblSaldoDevolvidoTotal;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblSaldoConfirmadoTotal;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblSaldoTotal;
        protected PelnoDex.Web.UI.Entity.Controls.PLabel lblSaldoRestante;
        /// <summary>
        /// The page creates this control in OnInit, not in markup, so it is exposed as a property
        /// and not as a framework-bound field.
        /// </summary>
        protected PelnoDex.Web.Gui.Controls.Operacao.Supervisao.UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }
        /// <summary>
        /// This is the only public member here, so code outside the page can set or read the
        /// operation type. Its value lasts only for the current page instance.
        /// </summary>
        public PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum OperacaoTipo { get; set; }
        /// <summary>
        /// These auto-properties live only for a single request, because a new page instance is
        /// created for each one. Anything that must survive a postback has to be reloaded or kept
        /// in the hidden fields.
        /// </summary>
        protected CondicionalVO Condicional { get; set; }
        protected CondicionalDevolucaoVO CondicionalDevolucao { get; set; }
        /// <summary>
        /// This property is set in OnInit on every request. It is not null from Init onward, but it
        /// is null during PreInit.
        /// </summary>
        protected UcDesistenciaMotivo ucDesistenciaMotivo { get; set; }
        protected AtendimentoVO Atendimento { get; set; }
        protected string TabId { get; set; }
        #region Events

        /// <summary>
        /// Override do método OnPreInit
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreInit(EventArgs e)
        {
            // The base pre-init runs first so WPGenerica's setup is finished before the grid
            // configuration below.
            base.OnPreInit(e);
            // PreInit runs before any control's Init, so this setting, which receives the current
            // HttpContext, is in place before gridVisaoGeral initializes. Moving it to OnInit or
            // later could make it take effect too late for the grid.
            UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// Override do método OnInit
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            // Init runs child controls first, so the markup controls, including pnlPrincipal, are
            // already created when this point is reached. That is what allows the Add calls below.
            base.OnInit(e);

            // Dynamically created controls must be recreated on every request, including
            // postbacks. If this ran only on the first load, the control's view state and the
            // events it raises would be lost on the next postback.
            ucDesistenciaMotivo = new UcDesistenciaMotivo();
            // The ID must be the same on every request so that posted values and events find this
            // control. Changing it, or leaving it unset, breaks postback routing to it.
            ucDesistenciaMotivo.ID = "ucDesistenciaMotivo";
            // The handler is subscribed on every request, because subscriptions do not persist
            // across requests. Without it, the FinalizarCancelamentoAtendimento event raised by
            // this control would reach nothing on this page.
            ucDesistenciaMotivo.FinalizarCancelamentoAtendimento += FinalizarCancelar;
            // Adding the control to a live container makes it catch up on the lifecycle stages
            // already reached. The order of the two Add calls should stay the same across
            // requests, because position in Controls can affect how view state is matched.
            pnlPrincipal.Controls.Add(ucDesistenciaMotivo);

            // This control is created the same way as the one above, but it is stored in the
            // property so other page code can reach it. No event handler is attached to it here.
            OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            // The control is added after ucDesistenciaMotivo, and that relative position should
            // stay the same on every request.
            pnlPrincipal.Controls.Add(OperacaoLiberacaoControl);
        }

        #endregion
    }

}
