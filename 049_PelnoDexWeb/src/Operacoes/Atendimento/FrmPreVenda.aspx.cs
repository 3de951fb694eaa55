/*
 * Shows pre-sales and sale reversals in two search grids, each with an item grid and a row of
 * payment totals, and runs actions on the selected rows from the grids' action menus. OnInit
 * builds the totals labels, the helper controls and the menus, and Page_Load wires the grid events
 * on every request. Selecting one row fills the totals, stores its key in a hidden field and
 * reloads the item grid, whose AlterCriteria filters by that field. Returning or cloning a
 * pre-sale stores the operation in hiddenLiberacaoOperacao, lets VerificarLiberacoes add
 * supervisor releases and runs the operation in LiberacaoAceita. Cancelling and justifying finish
 * through the withdrawal-reason control's events.
 */
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

using Veltatec.Business;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Base.Utils;

using Ext.Net;

using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Operacoes.FaturamentoPagar;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.CRM;
using PelnoDex.Domain.Enums.Estoque;
using EstornoEstadoEnum = PelnoDex.Domain.Enums.Atendimento.EstornoEstadoEnum;
using PelnoDex.Web.Gui.Controls.Operacao.CRM;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Relatorios.Operacoes.Atendimento;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.Util;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    /// <summary>
    /// Page class for the pre-sale and reversal screen. Dynamic controls are rebuilt in OnInit and
    /// event wiring is redone in Page_Load on each request. The selected row keys and the pending
    /// release operation travel between requests in hidden fields.
    /// </summary>
    public class FrmPreVenda : Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Markers written into hiddenLiberacaoOperacao to say which operation the pending
        /// supervisor release belongs to. VerificarLiberacoes and LiberacaoAceita compare the
        /// field's text against these exact strings. Any other text makes both methods skip their
        /// operation-specific branch.
        /// </summary>
        public const string OPERACAO_RETORNAR_PREVENDA = "operacao_retornar_prevenda";
        public const string OPERACAO_DUPLICAR_ATENDIMENTO = "operacao_duplicar_atendimento";

        #region Controles da Página

        protected BorderLayout layoutPrincipal;
        protected TabPanel tabPanel;
        protected PPanel panelConsulta;
        /// <summary>
        /// Search grid of pre-sales. Its action menu receives the pre-sale items built in OnInit,
        /// and most handlers read the selected row from it through GetPreVendaSelecionado.
        /// </summary>
        protected Web.UI.Entity.Controls.Grids.UcConsulta GridConsultaPreVenda;
        protected PHidden HiddenPreFilters;
        protected PPanel pnlItensPreVenda;
        protected PTabPanel tabGrid;
        protected PPanel tabAtendimentoItem;
        protected Web.UI.Entity.Controls.Grids.UcGridPanel gridAtendimentoItens;
        /// <summary>
        /// Holds the primary key of the atendimento behind the single selected pre-sale row.
        /// GridConsultaPreVenda_RowSelect sets it. The confirm-billing action and both item-grid
        /// AlterCriteria handlers clear it, and an empty value makes both item grids filter on an
        /// atendimento Id of -1.
        /// </summary>
        protected PHidden atendimentoSelecionadoHiddenField;
        protected PHidden gridAtendimentoItensHiddenPreFilters;
        protected PPanel tabServicoItem;
        protected Web.UI.Entity.Controls.Grids.UcGridPanel gridServicoItens;
        protected PHidden ServicoSelecionadoHiddenField;
        protected PHidden gridServicoItensHiddenPreFilters;
        protected PPanel panelConsultaEstorno;
        /// <summary>
        /// Search grid of sale reversals. The reversal handlers read its first selection model
        /// directly instead of going through a helper like GetPreVendaSelecionado.
        /// </summary>
        protected Web.UI.Entity.Controls.Grids.UcConsulta GridConsultaEstorno;
        protected PHidden HiddenEstornoPreFilters;
        protected PPanel pnlItensEstorno;
        /// <summary>
        /// Holds the Operacao primary key of the selected reversal, set by
        /// GridConsultaEstorno_RowSelect. UcGridEstornoItens_AlterCriteria turns it back into a
        /// filter and clears it when the selection is not exactly one row.
        /// </summary>
        protected PHidden estornoSelecionadoHiddenField;
        protected PHidden gridEstornoItensHiddenPreFilters;
        protected PHidden hiddenLiberacaoKeys;
        protected PHidden hiddenLiberacaoPreFilters;
        /// <summary>
        /// Carries OPERACAO_RETORNAR_PREVENDA or OPERACAO_DUPLICAR_ATENDIMENTO from the menu
        /// handler to the release callbacks, and is reset to empty at the end of LiberacaoAceita.
        /// </summary>
        protected PHidden hiddenLiberacaoOperacao;
        protected Web.UI.Entity.Controls.Grids.UcGridPanel gridEstornoItens;

        #endregion

        #region Labels Faturamento

        /// <summary>
        /// Payment totals of the selected pre-sale, built in ConfigureFaturamentoInfo and written
        /// by CalculaFaturamentoPreVenda. The Prazo label shows boleto plus duplicata, and the
        /// Crédito label shows credit plus vale.
        /// </summary>
        public PDynamicLabel LblDinheiroPreVenda { get; set; }
        public PDynamicLabel LblCartaoPreVenda { get; set; }
        public PDynamicLabel LblPrazoPreVenda { get; set; }
        public PDynamicLabel LblChequePreVenda { get; set; }
        public PDynamicLabel LblCreditoPreVenda { get; set; }
        public PDynamicLabel LblPixPreVenda { get; set; }
        /// <summary>
        /// Same totals for the selected reversal, written by CalculaFaturamentoEstorno from the
        /// reversal's Operacao instead of from an atendimento.
        /// </summary>
        public PDynamicLabel LblDinheiroEstorno { get; set; }
        public PDynamicLabel LblCartaoEstorno { get; set; }
        public PDynamicLabel LblPrazoEstorno { get; set; }
        public PDynamicLabel LblChequeEstorno { get; set; }
        public PDynamicLabel LblCreditoEstorno { get; set; }
        public PDynamicLabel LblPixEstorno { get; set; }

        #endregion

        /// <summary>
        /// Typed view of the page's master. The cast throws InvalidCastException if the page runs
        /// under a different master type. The PrepareGrid handlers copy each search title into its
        /// Title.
        /// </summary>
        public Gui.Master.Pages.WMGenericDefault Master
        {
            get
            {
                return (Gui.Master.Pages.WMGenericDefault)Page.Master;
            }
        }

        #region Types Auxiliares
        /// <summary>
        /// Set to new empty instances at each Page_Load.
        /// </summary>
        private PreVendaVO PreVenda { get; set; }
        private VendaEstornoVO VendaEstorno { get; set; }
        /// <summary>
        /// Set in Page_Load to the name of the Credito billing type followed by a pipe.
        /// menuConfirmarFaturamentoEstorno_Click encrypts it into the Tipo query-string value for
        /// the reversal billing page.
        /// </summary>
        private string TipoPagamento { get; set; }
        #endregion

        #region Controles

        /// <summary>
        /// Supervisor release control, created in OnInit and added to panelConsulta. Page_Load
        /// attaches LiberacaoAceita and VerificarLiberacoes and hands it the hidden key and
        /// pre-filter fields, so it must exist before Page_Load runs.
        /// </summary>
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }
        /// <summary>
        /// Withdrawal-reason dialog. OnInit wires its two completion events to FinalizarCancelar
        /// and FinalizarJustificar, and menuCancelar_Click and menuJustificar_Click open it with
        /// different modes.
        /// </summary>
        protected UcDesistenciaMotivo ucDesistenciaMotivo { get; set; }

        #endregion

        /// <summary>
        /// Calls SetLockingGridView with the current HTTP context at PreInit. PreInit runs before
        /// OnInit builds the grid menus and before Page_Load configures the grids.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            Web.UI.Entity.Controls.Grids.UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// Creates the dynamic controls and menu items during Init so they are rebuilt on every
        /// request, postbacks included. ASP.NET routes events and posted values only to controls
        /// that exist with the same IDs while the request is processed. Two menu items depend on
        /// the session: Cancelar appears only when the user preference allows cancelling pre-sales,
        /// and Justificar Cancelamento only when the company has the CRM module.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // usuario feeds the cancel-permission check below, and empresa feeds the module
            // lookup.
            UsuarioVO usuario = Web.UI.Utils.PageUtils.GetUsuarioLogado(this.Page);
            EmpresaVO empresa = Web.UI.Utils.PageUtils.GetEmpresaLogada(this.Page);

            // Adds the totals tables to each grid's PanelPreConfig, so it runs here while the
            // grids are being set up.
            ConfigureFaturamentoInfo();

            OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            // PreencherDadosLiberacao fills in the observation text of the release this control
            // passes to it.
            OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;
            this.panelConsulta.Controls.Add(OperacaoLiberacaoControl);

            ucDesistenciaMotivo = new UcDesistenciaMotivo();
            ucDesistenciaMotivo.ID = "ucDesistenciaMotivo";
            // Both completion events of the dialog come back to this page. Cancelling calls
            // FinalizarCancelar, which runs the transaction. Justifying calls FinalizarJustificar,
            // which only notifies and reloads.
            ucDesistenciaMotivo.FinalizarCancelamentoAtendimento += FinalizarCancelar;
            ucDesistenciaMotivo.FinalizarJustificarAtendimentoCancelado += FinalizarJustificar;
            this.panelConsulta.Controls.Add(ucDesistenciaMotivo);

            #region Menu Acoes Pre-Venda

            var menuConfirmarFaturamento = new PMenuItem();
            menuConfirmarFaturamento.ID = "menuConfirmarFaturamento";
            menuConfirmarFaturamento.Text = "Confirmar Faturamento";
            menuConfirmarFaturamento.IconCls = "css-class-icon-confirmar-faturamento";
            // Server event handled by menuConfirmarFaturamento_Click. No confirmation is asked
            // before the billing tab opens.
            menuConfirmarFaturamento.DirectEvents.Click.Event += this.menuConfirmarFaturamento_Click;
            this.GridConsultaPreVenda.AddMenuItemAcoes(menuConfirmarFaturamento);

            var menuImprimir = new PMenuItem();
            menuImprimir.ID = "menuImprimir";
            menuImprimir.Text = "Imprimir";
            menuImprimir.IconCls = "css-class-icon-print";
            menuImprimir.DirectEvents.Click.Event += menuImprimir_Click;
            this.GridConsultaPreVenda.AddMenuItemAcoes(menuImprimir);
            
            // The item is added only when the preference returns true, so users without it do not
            // see the Cancelar action.
            if (PreferenciaUsuarioAtendimentoBusiness.IsCancelarPreVenda(PageUtils.GetEmpresaLogada(Page), usuario))
            {
                var menuCancelar = new PMenuItem();
                menuCancelar.ID = "menuCancelar";
                menuCancelar.Text = "Cancelar";
                menuCancelar.IconCls = "css-class-btnCancelar";
                menuCancelar.DirectEvents.Click.Event += this.menuCancelar_Click;
                this.GridConsultaPreVenda.AddMenuItemAcoes(menuCancelar);
            }

            var menuEstornarPreVenda = new PMenuItem();
            menuEstornarPreVenda.ID = "menuEstornarPreVenda";
            menuEstornarPreVenda.Text = "Retornar Pré-Venda";
            menuEstornarPreVenda.IconCls = "css-class-menu-Return";
            // Uses a client-side listener instead of a DirectEvent. The yes/no dialog built by
            // ConfirmYesNoConfigure calls the direct method menuRetornarPreVenda_Click with the
            // answer, which is why that handler is public, carries DirectMethod and takes a bool.
            menuEstornarPreVenda.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure(
                    "Confirmação", "Deseja realmente retornar a Pré-Venda?", menuRetornarPreVenda_Click);
            this.GridConsultaPreVenda.AddMenuItemAcoes(menuEstornarPreVenda);

            var menuMesclarPreVendas = new PMenuItem();
            menuMesclarPreVendas.ID = "menuMesclarPreVendas";
            menuMesclarPreVendas.Text = "Mesclar Pré-Vendas";
            menuMesclarPreVendas.IconCls = "css-class-btnMerge";
            // The Confirmacao parameter is raw JavaScript, so the confirm() prompt runs in the
            // browser when the item is clicked and its true or false result is posted with the
            // event. menuMesclarPreVendas_Click reads it back with Convert.ToBoolean.
            menuMesclarPreVendas.DirectEvents.Click.ExtraParams.Add(new Parameter("Confirmacao", "confirmar('Deseja realmente Mesclar as Pré-Vendas?')", ParameterMode.Raw));
            menuMesclarPreVendas.DirectEvents.Click.Event += this.menuMesclarPreVendas_Click;
            this.GridConsultaPreVenda.AddMenuItemAcoes(menuMesclarPreVendas);

            var menuDuplicarAtendimento = new PMenuItem();
            menuDuplicarAtendimento.ID = "menuDuplicarAtendimento";
            menuDuplicarAtendimento.Text = "Clonar Atendimento";
            menuDuplicarAtendimento.IconCls = "css-class-icon-atendimento";
            // Same yes/no dialog pattern as Retornar Pré-Venda. Here the dialog calls the direct
            // method menuDuplicarAtendimento_Click with the answer.
            menuDuplicarAtendimento.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure(
                    "Atenção", "Deseja realmente clonar o atendimento?", menuDuplicarAtendimento_Click);
            this.GridConsultaPreVenda.AddMenuItemAcoes(menuDuplicarAtendimento);

            // Repository.ModulosPorEmpresa is indexed by the company primary key and checked for
            // module names. The same CRM, Entrega and Mobile lookups recur in the grid setup
            // methods below.
            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("CRM"))
            {
                var menuJustificar = new PMenuItem();
                menuJustificar.ID = "menuJustificar";
                menuJustificar.Text = "Justificar Cancelamento";
                menuJustificar.IconCls = "css-class-justificar";
                menuJustificar.DirectEvents.Click.Event += this.menuJustificar_Click;
                this.GridConsultaPreVenda.AddMenuItemAcoes(menuJustificar);
            }

            #endregion

            #region Menu Acoes Estorno

            // Reversal actions go on GridConsultaEstorno's menu. The confirm-billing item posts
            // directly, while the cancel item asks yes/no first and then calls the direct method
            // menuCancelarEstorno_Click.
            var menuConfirmarFaturamentoEstorno = new PMenuItem();
            menuConfirmarFaturamentoEstorno.ID = "menuConfirmarFaturamentoEstorno";
            menuConfirmarFaturamentoEstorno.Text = "Confirmar Faturamento Estorno";
            menuConfirmarFaturamentoEstorno.IconCls = "css-class-icon-confirmar-faturamento";
            menuConfirmarFaturamentoEstorno.DirectEvents.Click.Event += this.menuConfirmarFaturamentoEstorno_Click;
            this.GridConsultaEstorno.AddMenuItemAcoes(menuConfirmarFaturamentoEstorno);

            var menuCancelarEstorno = new PMenuItem();
            menuCancelarEstorno.ID = "menuCancelarEstorno";
            menuCancelarEstorno.Text = "Cancelar Estorno";
            menuCancelarEstorno.IconCls = "css-class-btnCancelar";
            menuCancelarEstorno.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção!", "Deseja realmente cancelar o estorno?", menuCancelarEstorno_Click);
            this.GridConsultaEstorno.AddMenuItemAcoes(menuCancelarEstorno);

            #endregion

            // Enables the upload menu on both search grids once their action items are in place.
            this.GridConsultaPreVenda.SetMenuUpload();
            this.GridConsultaEstorno.SetMenuUpload();
        }

        /// <summary>
        /// Builds twelve totals labels, one per payment group for pre-sales and one per group for
        /// reversals. Each starts at "0,00" with IsColor set, and they are placed in two table
        /// layouts inside the grids' PanelPreConfig areas. Label widths differ only to fit each
        /// caption. The pre-sale labels keep unsuffixed IDs such as lblDinheiro, while the reversal
        /// ones end in Estorno, so all twelve IDs stay distinct.
        /// </summary>
        private void ConfigureFaturamentoInfo()
        {
            this.LblDinheiroPreVenda = new PDynamicLabel();
            this.LblDinheiroPreVenda.ID = "lblDinheiro";
            this.LblDinheiroPreVenda.LabelCls = "";
            this.LblDinheiroPreVenda.TextCls = "";
            this.LblDinheiroPreVenda.LabelWidth = 55;
            this.LblDinheiroPreVenda.TextWidth = 40;
            this.LblDinheiroPreVenda.Label = "Dinheiro:";
            this.LblDinheiroPreVenda.Text = "0,00";
            this.LblDinheiroPreVenda.IsColor = true;

            this.LblDinheiroEstorno = new PDynamicLabel();
            this.LblDinheiroEstorno.ID = "lblDinheiroEstorno";
            this.LblDinheiroEstorno.LabelCls = "";
            this.LblDinheiroEstorno.TextCls = "";
            this.LblDinheiroEstorno.LabelWidth = 55;
            this.LblDinheiroEstorno.TextWidth = 40;
            this.LblDinheiroEstorno.Label = "Dinheiro:";
            this.LblDinheiroEstorno.Text = "0,00";
            this.LblDinheiroEstorno.IsColor = true;

            this.LblCartaoPreVenda = new PDynamicLabel();
            this.LblCartaoPreVenda.ID = "lblCartao";
            this.LblCartaoPreVenda.LabelCls = "";
            this.LblCartaoPreVenda.TextCls = "";
            this.LblCartaoPreVenda.LabelWidth = 45;
            this.LblCartaoPreVenda.TextWidth = 40;
            this.LblCartaoPreVenda.Label = "Cartão:";
            this.LblCartaoPreVenda.Text = "0,00";
            this.LblCartaoPreVenda.IsColor = true;

            this.LblCartaoEstorno = new PDynamicLabel();
            this.LblCartaoEstorno.ID = "lblCartaoEstorno";
            this.LblCartaoEstorno.LabelCls = "";
            this.LblCartaoEstorno.TextCls = "";
            this.LblCartaoEstorno.LabelWidth = 45;
            this.LblCartaoEstorno.TextWidth = 40;
            this.LblCartaoEstorno.Label = "Cartão:";
            this.LblCartaoEstorno.Text = "0,00";
            this.LblCartaoEstorno.IsColor = true;

            this.LblPrazoPreVenda = new PDynamicLabel();
            this.LblPrazoPreVenda.ID = "lblPrazo";
            this.LblPrazoPreVenda.LabelCls = "";
            this.LblPrazoPreVenda.TextCls = "";
            this.LblPrazoPreVenda.LabelWidth = 40;
            this.LblPrazoPreVenda.TextWidth = 40;
            this.LblPrazoPreVenda.Label = "Prazo:";
            this.LblPrazoPreVenda.Text = "0,00";
            this.LblPrazoPreVenda.IsColor = true;

            this.LblPrazoEstorno = new PDynamicLabel();
            this.LblPrazoEstorno.ID = "lblPrazoEstorno";
            this.LblPrazoEstorno.LabelCls = "";
            this.LblPrazoEstorno.TextCls = "";
            this.LblPrazoEstorno.LabelWidth = 40;
            this.LblPrazoEstorno.TextWidth = 40;
            this.LblPrazoEstorno.Label = "Prazo:";
            this.LblPrazoEstorno.Text = "0,00";
            this.LblPrazoEstorno.IsColor = true;

            this.LblChequePreVenda = new PDynamicLabel();
            this.LblChequePreVenda.ID = "lblCheque";
            this.LblChequePreVenda.LabelCls = "";
            this.LblChequePreVenda.TextCls = "";
            this.LblChequePreVenda.LabelWidth = 50;
            this.LblChequePreVenda.TextWidth = 40;
            this.LblChequePreVenda.Label = "Cheque:";
            this.LblChequePreVenda.Text = "0,00";
            this.LblChequePreVenda.IsColor = true;

            this.LblChequeEstorno = new PDynamicLabel();
            this.LblChequeEstorno.ID = "lblChequeEstorno";
            this.LblChequeEstorno.LabelCls = "";
            this.LblChequeEstorno.TextCls = "";
            this.LblChequeEstorno.LabelWidth = 50;
            this.LblChequeEstorno.TextWidth = 40;
            this.LblChequeEstorno.Label = "Cheque:";
            this.LblChequeEstorno.Text = "0,00";
            this.LblChequeEstorno.IsColor = true;

            this.LblCreditoPreVenda = new PDynamicLabel();
            this.LblCreditoPreVenda.ID = "lblCredito";
            this.LblCreditoPreVenda.LabelCls = "";
            this.LblCreditoPreVenda.TextCls = "";
            this.LblCreditoPreVenda.LabelWidth = 50;
            this.LblCreditoPreVenda.TextWidth = 40;
            this.LblCreditoPreVenda.Label = "Crédito:";
            this.LblCreditoPreVenda.Text = "0,00";
            this.LblCreditoPreVenda.IsColor = true;

            this.LblCreditoEstorno = new PDynamicLabel();
            this.LblCreditoEstorno.ID = "lblCreditoEstorno";
            this.LblCreditoEstorno.LabelCls = "";
            this.LblCreditoEstorno.TextCls = "";
            this.LblCreditoEstorno.LabelWidth = 50;
            this.LblCreditoEstorno.TextWidth = 40;
            this.LblCreditoEstorno.Label = "Crédito:";
            this.LblCreditoEstorno.Text = "0,00";
            this.LblCreditoEstorno.IsColor = true;

            this.LblPixPreVenda = new PDynamicLabel();
            this.LblPixPreVenda.ID = "lblPix";
            this.LblPixPreVenda.LabelCls = "";
            this.LblPixPreVenda.TextCls = "";
            this.LblPixPreVenda.LabelWidth = 50;
            this.LblPixPreVenda.TextWidth = 40;
            this.LblPixPreVenda.Label = "Pix:";
            this.LblPixPreVenda.Text = "0,00";
            this.LblPixPreVenda.IsColor = true;

            this.LblPixEstorno = new PDynamicLabel();
            this.LblPixEstorno.ID = "lblPixEstorno";
            this.LblPixEstorno.LabelCls = "";
            this.LblPixEstorno.TextCls = "";
            this.LblPixEstorno.LabelWidth = 50;
            this.LblPixEstorno.TextWidth = 40;
            this.LblPixEstorno.Label = "Pix:";
            this.LblPixEstorno.Text = "0,00";
            this.LblPixEstorno.IsColor = true;

            // Both layouts receive six cells. With Columns set to 7 and 6, each layout fills a
            // single row.
            TableLayout tlPreVenda = new TableLayout();
            tlPreVenda.Columns = 7;
            tlPreVenda.Cls = "css-cell-table";

            TableLayout tlEstorno = new TableLayout();
            tlEstorno.Columns = 6;
            tlEstorno.Cls = "css-cell-table";

            Cell cellDinheiro = new Cell();
            cellDinheiro.CellCls = "css-cell-dinheiro";
            cellDinheiro.Items.Add(this.LblDinheiroPreVenda);

            Cell cellDinheiroEstorno = new Cell();
            cellDinheiroEstorno.CellCls = "css-cell-dinheiro";
            cellDinheiroEstorno.Items.Add(this.LblDinheiroEstorno);

            Cell cellCartao = new Cell();
            cellCartao.CellCls = "css-cell-cartao";
            cellCartao.Items.Add(this.LblCartaoPreVenda);

            Cell cellEstornoCartao = new Cell();
            cellEstornoCartao.CellCls = "css-cell-cartao";
            cellEstornoCartao.Items.Add(this.LblCartaoEstorno);

            Cell cellPrazo = new Cell();
            cellPrazo.CellCls = "css-cell-prazo";
            cellPrazo.Items.Add(this.LblPrazoPreVenda);

            Cell cellEstornoPrazo = new Cell();
            cellEstornoPrazo.CellCls = "css-cell-prazo";
            cellEstornoPrazo.Items.Add(this.LblPrazoEstorno);

            Cell cellCheque = new Cell();
            cellCheque.CellCls = "css-cell-cheque";
            cellCheque.Items.Add(this.LblChequePreVenda);

            Cell cellEstornoCheque = new Cell();
            cellEstornoCheque.CellCls = "css-cell-cheque";
            cellEstornoCheque.Items.Add(this.LblChequeEstorno);

            Cell cellCredito = new Cell();
            cellCredito.CellCls = "css-cell-credito";
            cellCredito.Items.Add(this.LblCreditoPreVenda);

            Cell cellEstornoCredito = new Cell();
            cellEstornoCredito.CellCls = "css-cell-credito";
            cellEstornoCredito.Items.Add(this.LblCreditoEstorno);

            Cell cellPix = new Cell();
            cellPix.CellCls = "css-cell-pix";
            cellPix.Items.Add(this.LblPixPreVenda);

            Cell cellEstornoPix = new Cell();
            cellEstornoPix.CellCls = "css-cell-pix";
            cellEstornoPix.Items.Add(this.LblPixEstorno);

            // Cells are added alternately to the two layouts. Within each layout the add order
            // gives the left-to-right order Dinheiro, Cartão, Prazo, Cheque, Crédito, Pix.
            tlPreVenda.Cells.Add(cellDinheiro);
            tlEstorno.Cells.Add(cellDinheiroEstorno);
            tlPreVenda.Cells.Add(cellCartao);
            tlEstorno.Cells.Add(cellEstornoCartao);
            tlPreVenda.Cells.Add(cellPrazo);
            tlEstorno.Cells.Add(cellEstornoPrazo);
            tlPreVenda.Cells.Add(cellCheque);
            tlEstorno.Cells.Add(cellEstornoCheque);
            tlPreVenda.Cells.Add(cellCredito);
            tlEstorno.Cells.Add(cellEstornoCredito);
            tlPreVenda.Cells.Add(cellPix);
            tlEstorno.Cells.Add(cellEstornoPix);

            // Each totals row goes into the content of its own grid's PanelPreConfig.
            this.GridConsultaPreVenda.PanelPreConfig.ContentControls.Add(tlPreVenda);
            this.GridConsultaEstorno.PanelPreConfig.ContentControls.Add(tlEstorno);
        }

        /// <summary>
        /// Opens the billing confirmation page for the single selected pre-sale in a new tab.
        /// Selecting two rows fails the first check; selecting none passes it and fails the null
        /// check. Any state other than Pendente is refused. The new tab's query string carries this
        /// page's tab panel ID, the atendimento and pre-sale keys, and the client IDs of the
        /// pre-sale grid and the item grid, each encrypted, so the billing page can refer back to
        /// them.
        /// </summary>
        private void menuConfirmarFaturamento_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (this.GridConsultaPreVenda.GetSelectedCount > 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");
                }

                PreVendaVO preVenda = this.GetPreVendaSelecionado();
                if (preVenda == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }
                // Only Pendente pre-sales can be billed here, so ConcluidoVenda and Cancelado are
                // both refused.
                if (preVenda.Estado != PreVendaEstadoEnum.Pendente)
                {
                    throw new Exception("Esta pré-venda não está pendente.");
                }

                string urlTab = QueryStringArray.New(
                    QueryString.New("TabId", EncryptUtils.Encrypt(this.tabPanel.ClientID)),
                    QueryString.New("Operacao", EncryptUtils.Encrypt(preVenda.Atendimento.PrimaryKey)),
                    QueryString.New("PreVenda", EncryptUtils.Encrypt(preVenda.PrimaryKey)),
                    QueryString.New("GridPreVenda", EncryptUtils.Encrypt(this.GridConsultaPreVenda.GridPanel.ClientID)),
                    QueryString.New("GridItens", EncryptUtils.Encrypt(this.gridAtendimentoItens.ClientID))
                ).Url("~/Operacoes/Atendimento/Faturamento/FrmPreVendaConfirmarFaturamento.aspx", false);

                // The tab title appends the pre-sale Id; for example, Id 57 gives "Faturamento -
                // Pré-Venda 57".
                ControlUtils.ShowTabCadOperacao(this.tabPanel.ClientID, null, "Faturamento - Pré-Venda " + preVenda.Id, this.Page, urlTab);

                // Clears the selected atendimento key, so on the next item reload
                // UcGridAtendimentoItens_AlterCriteria takes its Id -1 branch.
                this.atendimentoSelecionadoHiddenField.SetValueCall("");
            }
            catch (Exception ex)
            {
                // Validation failures are raised as exceptions, and only their text is shown in a
                // message box.
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Prints according to the pre-sale state. A Pendente pre-sale prints its atendimento
        /// directly in a tab. A ConcluidoVenda one opens the sale printing page for the VendaVO
        /// created from that atendimento. Any other state is refused with an error message.
        /// </summary>
        private void menuImprimir_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (this.GridConsultaPreVenda.GetSelectedCount > 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");
                }

                PreVendaVO preVenda = this.GetPreVendaSelecionado();
                if (preVenda == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                if (preVenda.Estado == PreVendaEstadoEnum.Pendente)
                {
                    // The report receives the atendimento, so the pre-sale's Empresa object is put
                    // on it first.
                    preVenda.Atendimento.Empresa = preVenda.Empresa;
                    AtendimentoReportUtils.PrintAtendimentoTab(this.Page, this.tabPanel.ClientID, preVenda.Atendimento);
                }
                else if (preVenda.Estado == PreVendaEstadoEnum.ConcluidoVenda)
                {
                    VendaVO venda = new VendaVO();
                    // Finds the sale by atendimento Id and company Id, selecting only the sale Id.
                    venda = EntityUtils.GetEntityByCriteria(venda, ExpressionList.New(() => venda.Id),
                        DetachedCriteria.New(() => venda.Atendimento.Id == preVenda.Atendimento.Id,
                            () => venda.Empresa.Id == preVenda.Empresa.Id));

                    // Looks up the printing page by virtual path in Repository.Paginas. Its
                    // numeric Id goes into the query string under QUERY_STRING_PAGE_ID as a plain
                    // formatted integer, while the tab ID and sale key are encrypted.
                    PageVO impressoes = Repository.Paginas["~/Operacoes/Impressoes/Atendimento/FrmVendaImpressoes.aspx"];
                    string urlTab = QueryStringArray.New(
                        QueryString.New("TabId", EncryptUtils.Encrypt(this.tabPanel.ClientID)),
                        QueryString.New(QUERY_STRING_PAGE_ID, FormaterUtils.FormatInteger(impressoes.Id)),
                        QueryString.New("VendaPrimaryKey", EncryptUtils.Encrypt(venda.PrimaryKey))
                    ).Url(impressoes.Url, false);

                    ControlUtils.ShowTabCadOperacao(this.tabPanel.ClientID, null, "Impressão de Venda", this.Page,
                        urlTab);
                }
                else
                {
                    throw new Exception("Esta pré-venda não é uma venda.");
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Checks the selection like the other single-row actions and requires Pendente, then only
        /// opens the withdrawal-reason dialog in cancellation mode; nothing is changed here. The
        /// cancellation itself happens in FinalizarCancelar once the dialog raises
        /// FinalizarCancelamentoAtendimento, and that method repeats these checks.
        /// </summary>
        private void menuCancelar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (this.GridConsultaPreVenda.GetSelectedCount > 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");
                }

                PreVendaVO preVenda = this.GetPreVendaSelecionado();
                if (preVenda == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }
                if (preVenda.Estado != PreVendaEstadoEnum.Pendente)
                {
                    throw new Exception("Esta pré-venda não está pendente para ser cancelada.");
                }

                ucDesistenciaMotivo.ShowAtendimento(preVenda.Atendimento.PrimaryKey, TipoOperacaoDesistenciaMotivoEnum.CancelamentoAtendimento);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Merges two or more pending pre-sales into one atendimento and opens it for editing. Each
        /// selected row is loaded and checked in turn: same client and atendimento type as the
        /// first row, same company as the login, no launched payments, and state Pendente. The
        /// first failing row aborts with an error before MesclarPreVenda is reached, so nothing is
        /// merged. For example, with rows A, B and C where C has another client, A and B pass and C
        /// throws. Errors go to ShowApplicationError rather than a message box.
        /// </summary>
        private void menuMesclarPreVendas_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // A null selected Id means no row is selected. The count test below then requires
                // at least two rows.
                string id = this.GridConsultaPreVenda.GetSelectedId;
                if (id == null)
                {
                    throw new Exception("É necessário selecionar uma venda.");
                }
                if (this.GridConsultaPreVenda.GetSelectedCount < 2)
                {
                    throw new Exception("É necessário selecionar duas ou mais linhas do grid!");
                }
                // The posted Confirmacao value is the result of the browser's confirm(). A
                // cancelled prompt ends the handler quietly, after the selection checks have
                // already passed.
                bool confirmacao = Convert.ToBoolean(e.ExtraParams["Confirmacao"]);
                if (confirmacao == false)
                {
                    return;
                }

                EmpresaVO empresa = Web.UI.Utils.PageUtils.GetEmpresaLogada(this.Page);
                List<PreVendaVO> preVendas = new List<PreVendaVO>();

                foreach (SelectedRow item in GridConsultaPreVenda.GridPanel.RowSelecionModel.SelectedRows)
                {
                    PreVendaVO preVenda = new PreVendaVO();
                    preVenda = EntityUtils.GetEntityByCriteria(preVenda,
                        ExpressionList.New(
                            () => preVenda.Id,
                            () => preVenda.Estado,
                            () => preVenda.Empresa.Id,
                            () => preVenda.Atendimento.Id,
                            () => preVenda.Atendimento.Empresa.Id,
                            () => preVenda.Atendimento.Vendedor.Id,
                            () => preVenda.Atendimento.Cliente.Id,
                            () => preVenda.Atendimento.Tipo
                        ),
                        DetachedCriteria.NewFromKeys(preVenda, item.RecordID)
                    );

                    // Client and type are compared only from the second row on, each time against
                    // the first loaded row, which sets the group.
                    if (preVendas.Count > 0)
                    {
                        if (preVenda.Atendimento.Cliente.Id != preVendas.First().Atendimento.Cliente.Id)
                        {
                            throw new Exception("Todas as Pré-Vendas devem ser do mesmo cliente.");
                        }
                        if (preVenda.Atendimento.Tipo != preVendas.First().Atendimento.Tipo)
                        {
                            throw new Exception("Todas as Pré-Vendas devem ser do mesmo tipo.");
                        }
                    }
                    // Company is compared with the logged-in company for every row, the first
                    // included.
                    if (preVenda.Empresa.Id != empresa.Id)
                    {
                        throw new Exception("Todas as Pré-Vendas devem ser da mesma empresa em que foi efetuado o login.");
                    }
                    // Any launched payment on one row blocks the whole merge.
                    if (AtendimentoFaturamentoBusiness.CountLancamentosGerados(preVenda.Atendimento) > 0)
                    {
                        throw new Exception("Esta pré-venda possui lançamentos gerados e não pode ser cancelada.");
                    }
                    // State is checked last, after the payment count has already been queried for
                    // the row.
                    if (preVenda.Estado != PreVendaEstadoEnum.Pendente)
                    {
                        throw new Exception("Todas as Pré-Vendas devem estar com o estado Pendende.");
                    }

                    preVendas.Add(preVenda);
                }

                // Receives all validated pre-sales with the user and company, and returns the
                // atendimento that the tab below opens.
                AtendimentoVO atendimento = PreVendaBusiness.MesclarPreVenda(preVendas,
                    Web.UI.Utils.PageUtils.GetUsuarioLogado(this.Page), empresa);

                // Builds the client call to addTabById; doubled braces emit the literal braces of
                // the JavaScript options object. {1} fills both the tab key and the title, so
                // atendimento 812 gives 'atendimento:812' and 'Atendimento - 812'. LblStatusId is
                // passed empty.
                string url = string.Format("addTabById('{0}', 'atendimento:{1}', 'Atendimento - {1}', 'FrmAtendimentoBalcao.aspx', true, false, {{ TabId : '{0}', VendedorKeys:'{2}', AtendimentoKeys:'{3}', LblStatusId:'{4}', GridId : '{5}', OperacaoTipo : '{6}' }});",
                                            this.tabPanel.ClientID, atendimento.Id, atendimento.Vendedor.PrimaryKey, atendimento.PrimaryKey, "", this.GridConsultaPreVenda.GridPanel.ClientID,
                                            EnumUtils.GetValueAsString(OperacaoTipoEnum.Editar));
                ControlUtils.Call(url);                
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the withdrawal-reason dialog in justification mode for a single cancelled
        /// pre-sale; only Cancelado is accepted. When the dialog finishes, FinalizarJustificar
        /// shows a notification and reloads the grid.
        /// </summary>
        private void menuJustificar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (this.GridConsultaPreVenda.GetSelectedCount > 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");
                }

                PreVendaVO preVenda = this.GetPreVendaSelecionado();
                if (preVenda == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }
                if (preVenda.Estado != PreVendaEstadoEnum.Cancelado)
                {
                    throw new Exception("Esta pré-venda não está cancelada para ser justificada.");
                }

                ucDesistenciaMotivo.ShowAtendimento(preVenda.Atendimento.PrimaryKey, TipoOperacaoDesistenciaMotivoEnum.JustificarAtendimento);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Direct method called from the browser's yes/no dialog with the answer; a No answer
        /// returns before any work. It validates a single Pendente pre-sale, records
        /// OPERACAO_RETORNAR_PREVENDA, clears the release control and asks it to verify releases.
        /// The pre-sale is returned only later, in LiberacaoAceita.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Atendimento")]
        public void menuRetornarPreVenda_Click(bool result)
        {
            if (result == false)
            {
                return;
            }

            try
            {
                if (this.GridConsultaPreVenda.GetSelectedCount > 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");
                }

                // preVendaVO serves only as the target of the expression lambdas. The returned
                // entity is a separate object created in GetPreVendaSelecionado.
                PreVendaVO preVendaVO = new PreVendaVO();
                PreVendaVO preVenda = this.GetPreVendaSelecionado(ExpressionList.New(
                    () => preVendaVO.Id,
                    () => preVendaVO.Empresa.Id,
                    () => preVendaVO.Estado,
                    () => preVendaVO.Atendimento.Id,
                    () => preVendaVO.Atendimento.Empresa.Id,
                    () => preVendaVO.Atendimento.Cliente.Id,
                    () => preVendaVO.Atendimento.Vendedor.Id
                    ));

                if (preVenda == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }
                if (preVenda.Estado != PreVendaEstadoEnum.Pendente)
                {
                    throw new Exception("Esta pré-venda não está pendente para ser retornada.");
                }


                // The marker is stored and earlier releases are cleared before verification
                // starts, because VerificarLiberacoes and LiberacaoAceita choose their branch from
                // this marker.
                this.hiddenLiberacaoOperacao.SetValueCall(OPERACAO_RETORNAR_PREVENDA);
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();                
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Direct method for cloning, called with the dialog answer. Only the selection count is
        /// checked here; the pre-sale itself is loaded later by the release callbacks. It starts
        /// the same release flow as returning, with OPERACAO_DUPLICAR_ATENDIMENTO as the marker,
        /// and shows errors as a notification.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Atendimento")]
        public void menuDuplicarAtendimento_Click(bool result)
        {
            try
            {
                if (result == false)
                {
                    return;
                }
                // Zero and many selections are checked separately so each gets its own message.
                if (this.GridConsultaPreVenda.GetSelectedCount < 1)
                {
                    throw new Exception("É necessário selecionar um linha do grid!");
                }
                if (this.GridConsultaPreVenda.GetSelectedCount > 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");
                }

                this.hiddenLiberacaoOperacao.SetValueCall(OPERACAO_DUPLICAR_ATENDIMENTO);
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Opens the reversal billing page for the selected reversal. The first selection model of
        /// the reversal grid is read as a RowSelectionModel, and its SelectedRecordID loads the
        /// reversal's person, operation, state and refunded total. A missing row, or a state of
        /// Faturado or FaturadoNfe, is refused.
        /// </summary>
        private void menuConfirmarFaturamentoEstorno_Click(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = this.GridConsultaEstorno.GridPanel.SelectionModel[0] as RowSelectionModel;

                VendaEstornoVO vendaEstornoVO = new VendaEstornoVO();
                VendaEstornoVO vendaEstorno = EntityUtils.GetEntityByCriteria(vendaEstornoVO,
                    ExpressionList.New(
                        () => vendaEstornoVO.Pessoa.Id,
                        () => vendaEstornoVO.Operacao.Id,
                        () => vendaEstornoVO.Estado,
                        () => vendaEstornoVO.ValorTotalDevolvido
                    ), DetachedCriteria.NewFromKeys(vendaEstornoVO, sm.SelectedRecordID));
                if (vendaEstorno == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }
                if (vendaEstorno.Estado == EstornoEstadoEnum.Faturado || vendaEstorno.Estado == EstornoEstadoEnum.FaturadoNfe)
                {
                    throw new Exception("Este estorno já foi faturado.");
                }

                // TabPrincipalId re-encrypts the TabId this page received in its own query string,
                // while TabId is the reversal grid's tab panel. ValorTotal is the refunded total
                // formatted as text before encryption, and Tipo is TipoPagamento.
                string urlTab = QueryStringArray.New(
                    QueryString.New("TabId", EncryptUtils.Encrypt(this.GridConsultaEstorno.TabPanel.ClientID)),
                    QueryString.New("TabPrincipalId", EncryptUtils.Encrypt(this.Request.QueryString["TabId"])),
                    QueryString.New("Operacao", EncryptUtils.Encrypt(vendaEstorno.Operacao.PrimaryKey)),
                    QueryString.New("ValorTotal", EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(vendaEstorno.ValorTotalDevolvido))),
                    QueryString.New("Pessoa", EncryptUtils.Encrypt(vendaEstorno.Pessoa.PrimaryKey)),
                    QueryString.New("Tipo", EncryptUtils.Encrypt(this.TipoPagamento))
                ).Url("~/Operacoes/Estorno/Faturamento/FrmEstornoRealizarFaturamentoPagar.aspx", false);

                ControlUtils.ShowTabCadOperacao(this.GridConsultaEstorno.TabPanel.ClientID, null,
                        "Faturamento - Estorno " + vendaEstorno.Operacao.Id, this.Page, urlTab);

                // Clears the selected reversal key, so the next item-grid load takes the Id -1
                // branch of UcGridEstornoItens_AlterCriteria.
                this.estornoSelecionadoHiddenField.SetValueCall("");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Direct method run after the yes/no dialog. A No answer, or a negative SelectedIndex (no
        /// row), stops it, and an already cancelled reversal only produces a message. Otherwise
        /// CancelarVendaEstorno runs with the user and the application's physical root path, the
        /// grid reloads and messages are shown. Stock is then recalculated for the product packages
        /// involved, taken from the generated invoice's items when one exists and from the
        /// reversal's own items otherwise.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Atendimento")]
        public void menuCancelarEstorno_Click(bool resposta)
        {
            try
            {
                if (!resposta)
                {
                    return;
                }

                RowSelectionModel sm = this.GridConsultaEstorno.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (sm.SelectedIndex < 0)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                VendaEstornoVO vendaEstornoVO = new VendaEstornoVO();
                // Loads the reversal's operation, sale and generated-invoice keys plus
                // DataFaturamento. The invoice fields feed the item query, and DataFaturamento
                // feeds the stock recalculation below.
                VendaEstornoVO vendaEstorno = EntityUtils.GetEntityByCriteria(vendaEstornoVO, ExpressionList.New(
                                                                        () => vendaEstornoVO.Operacao.Id,
                                                                        () => vendaEstornoVO.Operacao.Empresa.Id,
                                                                        () => vendaEstornoVO.Estado,
                                                                        () => vendaEstornoVO.Venda.Id,
                                                                        () => vendaEstornoVO.Venda.Empresa.Id,
                                                                        () => vendaEstornoVO.NotaFiscalPropriaGerada.Numero,
                                                                        () => vendaEstornoVO.NotaFiscalPropriaGerada.Empresa.Id,
                                                                        () => vendaEstornoVO.NotaFiscalPropriaGerada.Modelo.Id,
                                                                        () => vendaEstornoVO.NotaFiscalPropriaGerada.Serie,
                                                                        () => vendaEstornoVO.NotaFiscalPropriaGerada.Chave,
                                                                        () => vendaEstornoVO.NotaFiscalPropriaGerada.Operacao.Id,
                                                                        () => vendaEstornoVO.NotaFiscalPropriaGerada.Operacao.Empresa.Id,
                                                                        () => vendaEstornoVO.DataFaturamento
                                                                    ),
                                                                    DetachedCriteria.NewFromKeys(vendaEstornoVO, sm.SelectedRecordID));

                // A cancelled reversal is reported without any stock recalculation.
                if (vendaEstorno.Estado == EstornoEstadoEnum.Cancelado)
                {
                    ControlUtils.ShowMessageBox("Esta devolução já está cancelada.");
                }
                else
                {
                    UsuarioVO usuario = Web.UI.Utils.PageUtils.GetUsuarioLogado(this.Page);
                    // Server.MapPath("~") gives the physical root of the web application. The
                    // returned text is shown to the user only when it is not empty.
                    string SomaComprovantesCartao = VendaEstornoBusiness.CancelarVendaEstorno(usuario, vendaEstorno, this.Server.MapPath("~") );

                    this.GridConsultaEstorno.ReloadGrid();

                    if (!StringUtils.IsEmpty(SomaComprovantesCartao)) ControlUtils.ShowMessageBox(SomaComprovantesCartao);

                    ControlUtils.ShowMessageBox("Estorno cancelado com sucesso.");

                    List<ProdutoEmbalagemVO> produtos;

                    TipoOperacaoEstoqueEnum[] tipo;
                    // A generated invoice switches both the product source and the stock operation
                    // types. Invoice items are matched on company, model, series and number, and
                    // two operation types are recalculated. Without an invoice, reversal items are
                    // matched on the reversal's operation and company, and only VendaEstorno is
                    // recalculated.
                    if (vendaEstorno.NotaFiscalPropriaGerada != null)
                    {
                        NotaFiscalPropriaItemVO notaFiscalPropriaItemVO = new NotaFiscalPropriaItemVO();
                        var itens = EntityUtils.GetAll(notaFiscalPropriaItemVO, ExpressionList.New(() => notaFiscalPropriaItemVO.ProdutoEmbalagem.Id),
                            DetachedCriteria.New(() => notaFiscalPropriaItemVO.NotaFiscalPropria.Empresa.Id == vendaEstorno.NotaFiscalPropriaGerada.Empresa.Id,
                                () => notaFiscalPropriaItemVO.NotaFiscalPropria.Modelo.Id == vendaEstorno.NotaFiscalPropriaGerada.Modelo.Id,
                                () => notaFiscalPropriaItemVO.NotaFiscalPropria.Serie == vendaEstorno.NotaFiscalPropriaGerada.Serie,
                                () => notaFiscalPropriaItemVO.NotaFiscalPropria.Numero == vendaEstorno.NotaFiscalPropriaGerada.Numero));

                        // Only the package reference of each invoice item is used.
                        produtos = itens.Select(x => x.ProdutoEmbalagem).ToList();

                        //Caso exista uma nota gerada, precisa retornar os itens que foram descarregados da atendimento e também a nfe dada entrada
                        tipo = new[] { TipoOperacaoEstoqueEnum.EntradaPropriaNFe, TipoOperacaoEstoqueEnum.VendaEstorno };
                    }
                    else
                    {
                        VendaEstornoItemVO vendaEstornoItem = new VendaEstornoItemVO();

                        var itens = EntityUtils.GetAll(vendaEstornoItem, ExpressionList.New(
                                                                               () => vendaEstornoItem.AtendimentoItem.ProdutoEmbalagem.Id),
                                                                           DetachedCriteria.New(
                                                                               () => vendaEstornoItem.VendaEstorno.Operacao.Id == vendaEstorno.Operacao.Id,
                                                                               () => vendaEstornoItem.VendaEstorno.Operacao.Empresa.Id == vendaEstorno.Operacao.Empresa.Id
                                                                               ));

                        // The package comes from the atendimento item that each reversal item
                        // points to.
                        produtos = itens.Select(x => x.AtendimentoItem.ProdutoEmbalagem).ToList();

                        tipo = new[] { TipoOperacaoEstoqueEnum.VendaEstorno };
                    }

                    // Each package Id is recalculated once because Distinct drops repeats; items
                    // with package Ids 10, 10 and 12 pass {10, 12}. The operation's company and
                    // Id, the chosen operation types and the reversal's DataFaturamento go with
                    // them, and the fifth argument is null.
                    EstoqueBusiness.ExecuteProcedureCalcularEstoque(vendaEstorno.Operacao.Empresa, vendaEstorno.Operacao.Id,
                        produtos.Select(x => x.Id).Distinct(),
                        tipo, null, vendaEstorno.DataFaturamento);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from CancelarVendaEstorno or the stock procedure,
                // ends as an application error showing the exception text.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #region Page_Events

        /// <summary>
        /// Runs on every request after OnInit has created the dynamic controls. It attaches the
        /// release-control callbacks and hidden fields, registers the prepare handlers of both
        /// search grids, configures the selection-change events with their client scripts, and sets
        /// up the three item grids. Event subscriptions are not kept between requests, so they are
        /// re-added here each time for the grids and the release control to call back into this
        /// page.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The menu handlers start verification with OnVerificarLiberacoes. These two
            // subscriptions connect the control back to VerificarLiberacoes and LiberacaoAceita on
            // this page.
            this.OperacaoLiberacaoControl.LiberacaoAceita += LiberacaoAceita;
            this.OperacaoLiberacaoControl.VerificarLiberacoes += VerificarLiberacoes;
            this.OperacaoLiberacaoControl.HiddenLiberacaoKey = this.hiddenLiberacaoKeys;
            this.OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = this.hiddenLiberacaoPreFilters;

            #region Pré Venda

            this.PreVenda = new PreVendaVO();

            // Hands the grid the master page of this page's master, one level up.
            this.GridConsultaPreVenda.Master = Master.Master;
            this.GridConsultaPreVenda.PrepareGrid += GridConsultaPreVendaPrepareGrid;
            this.GridConsultaPreVenda.PrepareGridFilters += GridConsultaPreVendaPrepareGridFilters;
            this.GridConsultaPreVenda.GridPanel.HiddenPreFilters = this.HiddenPreFilters;
            // On selection change, the first script blocks the screen, empties both item stores
            // and calls the client function GridConsultaPreVendaRowDeselect; the second script
            // unblocks the screen. GridConsultaPreVendaPrepareGrid repeats this setup with the
            // same scripts.
            this.GridConsultaPreVenda.GridPanel.ConfigMultiSelectionSelectionChange(
                 this.GridConsultaPreVenda.GridPanel.RowSelecionModel
                , new ComponentDirectEvent.DirectEventHandler(this.GridConsultaPreVenda_RowSelect)
                , "blockScreen();" + ExtHelper.StoreRemoveAll(this.gridAtendimentoItens.StorePrimary) + ExtHelper.StoreRemoveAll(this.gridServicoItens.StorePrimary) + "GridConsultaPreVendaRowDeselect();"
                , "unblockScreen();"
                );

            this.gridAtendimentoItens.PrepareGrid += GridAtendimentoItens_PrepareGrid;
            this.gridAtendimentoItens.HiddenPreFilters = this.gridAtendimentoItensHiddenPreFilters;
            this.gridAtendimentoItens.AlterCriteria += this.UcGridAtendimentoItens_AlterCriteria;
            // The item grids list one atendimento at a time, so paging and the page Id are turned
            // off.
            this.gridAtendimentoItens.HasPageId = false;
            this.gridAtendimentoItens.HasPagination = false;

            this.gridServicoItens.PrepareGrid += GridServicoItens_PrepareGrid;
            this.gridServicoItens.HiddenPreFilters = this.gridServicoItensHiddenPreFilters;
            this.gridServicoItens.AlterCriteria += this.UcGridServicoItens_AlterCriteria;
            this.gridServicoItens.HasPageId = false;
            this.gridServicoItens.HasPagination = false;
            // The service item grid is also marked non-customisable, unlike the product item grid.
            this.gridServicoItens.IsNotCostumizableGrid = true;

            #endregion

            #region Estorno

            this.VendaEstorno = new VendaEstornoVO();

            this.GridConsultaEstorno.Master = Master.Master;
            this.GridConsultaEstorno.PrepareGrid += GridConsultaEstornoPrepareGrid;
            this.GridConsultaEstorno.PrepareGridFilters += GridConsultaEstornoPrepareGridFilters;
            this.GridConsultaEstorno.GridPanel.HiddenPreFilters = this.HiddenEstornoPreFilters;
            // The reversal grid is non-customisable and ignores grid profiles.
            this.GridConsultaEstorno.IsNotCostumizableGrid = true;
            this.GridConsultaEstorno.GridPanel.IsIgnoreGridPerfis = true;
            this.GridConsultaEstorno.GridPanel.ConfigMultiSelectionSelectionChange(this.GridConsultaEstorno.GridPanel.RowSelecionModel
                , new ComponentDirectEvent.DirectEventHandler(this.GridConsultaEstorno_RowSelect),
                  "blockScreen();" + ExtHelper.StoreRemoveAll(this.gridEstornoItens.StorePrimary) + "GridConsultaEstornoRowDeselect();",
                  "unblockScreen();"
            );

            this.gridEstornoItens.PrepareGrid += GridEstornoItens_PrepareGrid;
            this.gridEstornoItens.HiddenPreFilters = this.gridEstornoItensHiddenPreFilters;
            this.gridEstornoItens.AlterCriteria += this.UcGridEstornoItens_AlterCriteria;
            this.gridEstornoItens.HasPageId = false;
            this.gridEstornoItens.HasPagination = false;
            this.gridEstornoItens.IsNotCostumizableGrid = true;

            #endregion

            // Both search grids call back for the OperacaoVO of their selected row. The pre-sale
            // callback accepts only ConcluidoVenda, and the reversal callback refuses billed
            // reversals; each returns null after showing an error.
            this.GridConsultaPreVenda.GetOperacaoVO += GetOperacaoVO;
            this.GridConsultaEstorno.GetOperacaoVO += GetOperacaoEstornoVO;

            // The Credito enum name followed by a pipe, used only as the Tipo value for the
            // reversal billing page.
            this.TipoPagamento = PelnoDex.Domain.Enums.Financeiro.FaturamentoTipoEnum.Credito.ToString() + "|" ;

            // These width calls are queued on every load, postbacks included, and resize the
            // reversal item grid and its bottom-bar container to automatic width.
            ControlUtils.Call(string.Format("{0}.setWidth('auto');", this.gridEstornoItens.ClientID)); //coluna estorno
            ControlUtils.Call(string.Format("{0}.fbar.container.setWidth('auto');", this.gridEstornoItens.ClientID)); //total lancamentos

            // The service item tab starts hidden on the first load. GridConsultaPreVenda_RowSelect
            // shows it only for service-order atendimentos.
            if (!IsPostBack)
            {
                this.tabGrid.HideTabStripItem(this.tabServicoItem);
            }
        }

        /// <summary>
        /// Supplies the reversal grid with the Operacao of its selected row. A missing row, or a
        /// state of Faturado or FaturadoNfe, shows a message and returns null instead of throwing,
        /// so the caller receives null for refused rows.
        /// </summary>
        private OperacaoVO GetOperacaoEstornoVO()
        {
            try
            {
                RowSelectionModel sm = this.GridConsultaEstorno.GridPanel.SelectionModel[0] as RowSelectionModel;

                VendaEstornoVO vendaEstornoVO = new VendaEstornoVO();
                VendaEstornoVO vendaEstorno = EntityUtils.GetEntityByCriteria(vendaEstornoVO, ExpressionList.New(
                                                                                () => vendaEstornoVO.Operacao),
                                                                             DetachedCriteria.NewFromKeys(vendaEstornoVO, sm.SelectedRecordID));
                if (vendaEstorno == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }
                if (vendaEstorno.Estado == EstornoEstadoEnum.Faturado || vendaEstorno.Estado == EstornoEstadoEnum.FaturadoNfe)
                {
                    throw new Exception("Este estorno já foi faturado.");
                }

                return vendaEstorno.Operacao;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);

                return null;
            }
        }

        /// <summary>
        /// Supplies the pre-sale grid with the Operacao of the selected pre-sale, loading only the
        /// Id, the operation keys and the state. No selection, or a row that is not ConcluidoVenda,
        /// shows an application error and yields null.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            try
            {
                PreVendaVO preVendaVO = new PreVendaVO();
                PreVendaVO preVenda = this.GetPreVendaSelecionado(ExpressionList.New(
                                                                    () => preVendaVO.Id,
                                                                    () => preVendaVO.Operacao.Id,
                                                                    () => preVendaVO.Operacao.Empresa.Id,
                                                                    () => preVendaVO.Estado));
                if (preVenda == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }
                if (preVenda.Estado != PreVendaEstadoEnum.ConcluidoVenda)
                {
                    throw new Exception("Esta pré-venda não é uma venda.");
                }

                return preVenda.Operacao;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);

                return null;
            }
        }

        /// <summary>
        /// Raised by the withdrawal-reason dialog when a cancellation completes. It repeats the
        /// single-row and Pendente checks. Then, in one transaction, it cancels the linked sale if
        /// one exists, marks the pre-sale and its atendimento Cancelado with the user and time, and
        /// commits. Validation exceptions are thrown before the transaction opens; any failure
        /// inside it rolls back and is rethrown to the dialog, since this method has no outer
        /// catch.
        /// </summary>
        private void FinalizarCancelar(TipoOperacaoDesistenciaMotivoEnum tipoOperacaoDesistenciaMotivo)
        {
            if (this.GridConsultaPreVenda.GetSelectedCount > 1)
            {
                throw new Exception("É necessário selecionar apenas uma linha do grid!");
            }

            PreVendaVO preVenda = this.GetPreVendaSelecionado();
            if (preVenda == null)
            {
                throw new Exception("É necessário selecionar uma linha do grid!");
            }
            if (preVenda.Estado != PreVendaEstadoEnum.Pendente)
            {
                throw new Exception("Esta pré-venda não está pendente para ser cancelada.");
            }

            UsuarioVO usuario = Web.UI.Utils.PageUtils.GetUsuarioLogado(this.Page);

            // The entity manager is created for PelnoDexEntity and disposed by the using block.
            // The sale lookup, the sale cancellation and both saves share it, so they commit or
            // roll back together.
            using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    VendaVO venda = new VendaVO();
                    venda = EntityUtils.GetEntityByCriteria(em, venda, ExpressionList.New(
                                                                   () => venda.Id,
                                                                   () => venda.Empresa.Id,
                                                                   () => venda.Atendimento.Id,
                                                                   () => venda.Atendimento.Empresa.Id,
                                                                   () => venda.Operacao.Id,
                                                                   () => venda.Operacao.Empresa.Id,
                                                                   () => venda.NotaFiscalPropria.Numero,
                                                                   () => venda.NotaFiscalPropria.Estado,
                                                                   () => venda.Estado
                                                                ),
                                                           DetachedCriteria.New(
                                                                () => venda.Atendimento.Id == preVenda.Atendimento.Id,
                                                                () => venda.Atendimento.Empresa.Id == preVenda.Atendimento.Empresa.Id)
                                                            );
                    // A pre-sale may have no sale yet, so the sale is cancelled only when the
                    // lookup by atendimento and company finds one.
                    if (venda != null)
                    {
                        VendaBusiness.CancelarVenda(em, usuario, venda);
                    }

                    // Each timestamp comes from its own DateTime.Now call in local time, so the
                    // pre-sale and atendimento times can differ slightly.
                    preVenda.Estado = PreVendaEstadoEnum.Cancelado;
                    preVenda.UsuarioCancelamento = usuario;
                    preVenda.DataHoraCancelamento = DateTime.Now;
                    // Save receives only the three properties changed above.
                    em.Save(preVenda,
                        () => preVenda.Estado,
                        () => preVenda.UsuarioCancelamento,
                        () => preVenda.DataHoraCancelamento);

                    // This atendimento is the one loaded inside the pre-sale, carrying the keys
                    // from the default expression list of GetPreVendaSelecionado plus the three
                    // fields set here.
                    AtendimentoVO atendimento = preVenda.Atendimento;
                    atendimento.Estado = AtendimentoEstadoEnum.Cancelado;
                    atendimento.DataHoraCancelamento = DateTime.Now;
                    atendimento.UsuarioCancelamento = usuario;

                    em.Save(atendimento,
                        () => atendimento.Estado,
                        () => atendimento.DataHoraCancelamento,
                        () => atendimento.UsuarioCancelamento);

                    // Commit follows both saves, and the success message is shown only after it.
                    em.CommitTransaction();

                    ControlUtils.ShowMessageBox("Pré-venda cancelada com sucesso.");
                }
                catch (Exception)
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Only notifies and reloads the pre-sale grid; no entity is changed here.
        /// </summary>
        private void FinalizarJustificar(TipoOperacaoDesistenciaMotivoEnum tipoOperacaoDesistenciaMotivo)
        {
            ControlUtils.ShowNotification("Pré-Venda Justificada com sucesso", Icon.Information);
            this.GridConsultaPreVenda.ReloadGrid();
        }

        /// <summary>
        /// Sets the observation on the release the control passes in. The text is fixed and does
        /// not depend on the operation.
        /// </summary>
        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            operacaoLiberacao.Observacao = "Operação sobre Atendimento com Desconto";
        }

        /// <summary>
        /// Lists the supervisor releases the pending operation needs, using the selected pre-sale's
        /// atendimento keys, discounts, net total and date. A return is refused when payments have
        /// been launched. A return or clone release is then added according to
        /// hiddenLiberacaoOperacao, plus a discount release when DescontoValorTotal is above zero.
        /// For example, returning a pre-sale with a 5,00 discount adds two releases, with no
        /// discount only one, and an empty marker adds at most the discount release.
        /// </summary>
        private void VerificarLiberacoes()
        {
            PreVendaVO preVendaVO = new PreVendaVO();
            PreVendaVO preVenda = this.GetPreVendaSelecionado(ExpressionList.New(
                                                        () => preVendaVO.Atendimento.Id,
                                                        () => preVendaVO.Atendimento.Empresa.Id,
                                                        () => preVendaVO.Atendimento.DescontoValor,
                                                        () => preVendaVO.Atendimento.DescontoProdutoValor,
                                                        () => preVendaVO.Atendimento.ValorTotalLiquido,
                                                        () => preVendaVO.Atendimento.DataHora
                                                    ));

            // The launched-payment check applies only to returns; a clone of the same pre-sale
            // passes it.
            if (AtendimentoFaturamentoBusiness.CountLancamentosGerados(preVenda.Atendimento) > 0
                && this.hiddenLiberacaoOperacao.StatelessValue.ToString() == OPERACAO_RETORNAR_PREVENDA)
            {
                throw new Exception("Esta pré-venda possui lançamentos gerados e não pode ser retornada.");
            }

            if (this.hiddenLiberacaoOperacao.StatelessValue != null
                    && !(StringUtils.IsEmpty(this.hiddenLiberacaoOperacao.StatelessValue.ToString())))
            {
                if (this.hiddenLiberacaoOperacao.StatelessValue.ToString() == OPERACAO_RETORNAR_PREVENDA)
                {
                    OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.RetornarAtendimento(preVenda.Atendimento));
                }
                else if (this.hiddenLiberacaoOperacao.StatelessValue.ToString() == OPERACAO_DUPLICAR_ATENDIMENTO)
                {
                    OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.DuplicarAtendimento(preVenda.Atendimento));
                }
            }

            if (preVenda != null)
            {
                // The discount release is added whatever the marker, always with the text
                // "Retornar DAV".
                if (preVenda.Atendimento.DescontoValorTotal > 0)
                {
                    OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.OperacaoSobreAtendimentoComDesconto(preVenda.Atendimento, "Retornar DAV"));
                }
            }
        }

        /// <summary>
        /// Runs the pending operation once the release control reports the releases accepted. For a
        /// return, it rechecks Pendente and calls RetornarPreVenda. For a clone, it needs the
        /// company's consumer client, duplicates the atendimento with the original seller and opens
        /// the copy. The grid reloads on success and errors go to a message box; either way the
        /// marker is then cleared, so a later release does not rerun the operation.
        /// </summary>
        public void LiberacaoAceita()
        {
            try
            {
                PreVendaVO preVendaVO = new PreVendaVO();
                // Loads client, seller and atendimento type in addition to the keys and state,
                // because the clone needs the seller.
                PreVendaVO preVenda = this.GetPreVendaSelecionado(ExpressionList.New(
                    () => preVendaVO.Id,
                    () => preVendaVO.Empresa.Id,
                    () => preVendaVO.Estado,
                    () => preVendaVO.Atendimento.Id,
                    () => preVendaVO.Atendimento.Empresa.Id,
                    () => preVendaVO.Atendimento.Cliente.Id,
                    () => preVendaVO.Atendimento.Vendedor.Id,
                    () => preVendaVO.Atendimento.Tipo
                    ));

                var usuario = Web.UI.Utils.PageUtils.GetUsuarioLogado(this.Page);
                var empresa = Web.UI.Utils.PageUtils.GetEmpresaLogada(this.Page);

                if (this.hiddenLiberacaoOperacao.StatelessValue.ToString() == OPERACAO_RETORNAR_PREVENDA)
                {
                    if (preVenda.Estado != PreVendaEstadoEnum.Pendente)
                    {
                        throw new Exception("Esta pré-venda não está pendente para ser retornada.");
                    }

                    PreVendaBusiness.RetornarPreVenda(preVenda, usuario, empresa);

                    ControlUtils.ShowMessageBox("Pré-venda retornada com sucesso.");
                }
                else if (this.hiddenLiberacaoOperacao.StatelessValue.ToString() == OPERACAO_DUPLICAR_ATENDIMENTO)
                {
                    // Without a configured consumer client the clone is refused. The client is
                    // passed to DuplicarAtendimento together with the original seller and
                    // atendimento, with false as the last argument.
                    ClienteVW cliente = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(empresa);
                    if (cliente == null)
                    {
                        throw new Exception("É necessário configurar um Cliente Consumidor para iniciar atendimentos.");
                    }

                    AtendimentoVO atendimento = AtendimentoBusiness.DuplicarAtendimento(empresa, usuario, cliente,
                        preVenda.Atendimento.Vendedor, preVenda.Atendimento, false);

                    // AbrirAtendimento also rejects a copy that is not Aberto, and the catch below
                    // reports that.
                    AbrirAtendimento(atendimento);
                }

                // The grid reloads for either operation, and also when the marker matches neither.
                this.GridConsultaPreVenda.ReloadGrid();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }

            // Runs after both success and a handled failure.
            this.hiddenLiberacaoOperacao.SetValueCall(string.Empty);
        }

        /// <summary>
        /// Opens an atendimento in a tab of the main tab panel through the client function
        /// addOnTabPrincipalById, in Editar mode by default. A null or non-Aberto atendimento
        /// throws. The page URL is made absolute from the request's scheme and authority plus the
        /// resolved application path of FrmAtendimentoBalcao.aspx, so the main panel receives a
        /// full URL.
        /// </summary>
        public void AbrirAtendimento(AtendimentoVO atendimento, OperacaoTipoEnum operacaoTipo = OperacaoTipoEnum.Editar)
        {
            if (atendimento == null)
            {
                throw new Exception("É necessário selecionar um atendimento.");
            }
            if (atendimento.Estado != AtendimentoEstadoEnum.Aberto)
            {
                throw new Exception("O atendimento não esta aberto.");
            }

            string url = this.Page.Request.Url.Scheme + "://" + this.Page.Request.Url.Authority 
                + this.ResolveUrl("~/Operacoes/Atendimento/FrmAtendimentoBalcao.aspx");

            // Doubled braces emit the JavaScript object literal. {1} fills both the tab key and
            // the title, {4} sends an empty LblStatusId, {5} is the operation type as its string
            // value, and {6} is the absolute URL.
            string call = string.Format("addOnTabPrincipalById('atendimento:{1}', 'Atendimento - {1}', '{6}', true, false, {{ TabId : '{0}', VendedorKeys:'{2}', AtendimentoKeys:'{3}', LblStatusId:'{4}', OperacaoTipo : '{5}' }});",
                                        this.GridConsultaPreVenda.TabPanel.ClientID, atendimento.Id,
                                        atendimento.Vendedor.PrimaryKey, atendimento.PrimaryKey, "",
                                        EnumUtils.GetValueAsString(operacaoTipo), url);
            ControlUtils.Call(call);
        }

        /// <summary>
        /// Resolves the selected pre-sale in two steps. First the grid returns its selected row as
        /// a PreVendaVW with only Id and Empresa.Id; then the PreVendaVO with those keys is loaded
        /// using the given expressions. It returns null when no row is selected. Without an
        /// expression list it loads Id, company, atendimento keys and state, so callers that read
        /// more, such as discounts or client, pass their own list.
        /// </summary>
        private PreVendaVO GetPreVendaSelecionado(ICollection<System.Linq.Expressions.Expression<System.Func<object>>> expressionList = null)
        {
            PreVendaVW preVendaVW = new PreVendaVW();
            preVendaVW = this.GridConsultaPreVenda.GetSelectedEntity<PreVendaVW>(ExpressionList.New(
                                                                            () => preVendaVW.Id,
                                                                            () => preVendaVW.Empresa.Id
                                                                        ));
            if (preVendaVW == null)
            {
                return null;
            }

            PreVendaVO preVendaVO = new PreVendaVO();
            if (expressionList == null)
            {
                expressionList = ExpressionList.New(
                                                    () => preVendaVO.Id,
                                                    () => preVendaVO.Empresa.Id,
                                                    () => preVendaVO.Atendimento.Id,
                                                    () => preVendaVO.Atendimento.Empresa.Id,
                                                    () => preVendaVO.Estado
                                                );
            }

            // The criteria match both Id and company from the grid row, so pre-sales with the same
            // Id in different companies stay distinct.
            PreVendaVO preVenda = EntityUtils.GetEntityByCriteria(preVendaVO, expressionList,
                DetachedCriteria.New(() => preVendaVO.Id == preVendaVW.Id,
                                        () => preVendaVO.Empresa.Id == preVendaVW.Empresa.Id)
                );

            return preVenda;
        }

        /// <summary>
        /// Declares the filters of the pre-sale grid against a PreVendaVW. The Estado filter starts
        /// with Pendente as its value. Module-specific filters are added only when the company has
        /// Entrega, CRM or Mobile. ControleGridUsuarioPorEmpresa runs last, after every filter is
        /// declared.
        /// </summary>
        private void GridConsultaPreVendaPrepareGridFilters()
        {
            PreVendaVW entityInstance = new PreVendaVW();

            EmpresaVO empresa = Web.UI.Utils.PageUtils.GetEmpresaLogada(this.Page);

            GridConsultaPreVenda.GridPanel.InitFilters(entityInstance);
            GridConsultaPreVenda.GridPanel.HideTxtFiltroTodos();
            GridConsultaPreVenda.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", false, null, "Empresa", false, null, true);
            GridConsultaPreVenda.GridPanel.AddFilter(() => entityInstance.Id, "Pré-Venda", true);
            GridConsultaPreVenda.GridPanel.AddFilter(() => entityInstance.Atendimento.Id, "Atendimento", true);
            GridConsultaPreVenda.GridPanel.AddFilter(() => entityInstance.Atendimento.Vendedor, "Vendedor", false);
            GridConsultaPreVenda.GridPanel.AddFilter(() => entityInstance.Atendimento.Cliente, "Cliente", true);
            GridConsultaPreVenda.GridPanel.AddFilter(() => entityInstance.Atendimento.Cliente.Pessoa.NomeRazao, "Nome/Razão", true);
            GridConsultaPreVenda.GridPanel.AddFilter(() => entityInstance.Atendimento.Comprador, "Comprador", false);
            GridConsultaPreVenda.GridPanel.AddFilter(() => entityInstance.Atendimento.Observacoes, "Observação", false);

            // The Entrega filters are extra filters, added only for companies with that module.
            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("Entrega"))
            {
                GridConsultaPreVenda.GridPanel.AddFilterExtra(() => entityInstance.Atendimento.Entregador, "Entregador", true);
                GridConsultaPreVenda.GridPanel.AddFilterExtra(() => entityInstance.Atendimento.Veiculo, "Veículo", true);
                GridConsultaPreVenda.GridPanel.AddFilterExtra(() => entityInstance.HasEntrega, "Entrega?", false);
            }
            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("CRM"))
            {
                GridConsultaPreVenda.GridPanel.AddFilterExtra(() => entityInstance.Atendimento.CanalVenda, "Canal de Venda", false);
            }

            GridConsultaPreVenda.GridPanel.AddFilter(() => entityInstance.Atendimento.DataHora, OperatorEnum.BetweenDates, "Data");
            // Pendente is passed as the filter's initial value.
            GridConsultaPreVenda.GridPanel.AddFilter(() => entityInstance.Estado, "Estado", false, new object[] { PreVendaEstadoEnum.Pendente });
            
            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("CRM"))
            {
                GridConsultaPreVenda.GridPanel.AddFilterExtra(() => entityInstance.Atendimento.AtendimentoSituacaoLog.AtendimentoSituacao, "Situação", false);
                GridConsultaPreVenda.GridPanel.AddFilterExtra(() => entityInstance.Atendimento.AtendimentoSituacaoLog.Observacao, "Situação Obs", false);
            }
            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("Mobile"))
            {
                GridConsultaPreVenda.GridPanel.AddFilter(() => entityInstance.Atendimento.IdOrigemMobile, "Mobile Cod", false);
                GridConsultaPreVenda.GridPanel.AddFilter(() => entityInstance.Atendimento.IsMobile, "Mobile?", false);
            }

            Util.EmpresaUtils.ControleGridUsuarioPorEmpresa(GridConsultaPreVenda.GridPanel);
        }

        /// <summary>
        /// Defines the pre-sale grid: paging on, highest Id first, and the selection-change
        /// scripts. Icon columns for attachments, delivery and cancellation justification come
        /// first, then keys, state, client, dates, value, seller and notes, with extra columns for
        /// the Entrega, Mobile and CRM modules. The entity instance and type are set after the
        /// columns, and the master title is taken from the resulting search title.
        /// </summary>
        private void GridConsultaPreVendaPrepareGrid(Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            PreVendaVW entityInstance = new PreVendaVW();

            EmpresaVO empresa = Web.UI.Utils.PageUtils.GetEmpresaLogada(this.Page);

            args.GridPanel.HasPagination = true;
            // OrderByDesc on Id lists the highest Id first, so 120 comes before 119.
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.Id);
            // Repeats the selection-change setup from Page_Load through
            // SetMultiSelectionSelectionChange with the same scripts.
            args.GridPanel.SetMultiSelectionSelectionChange((ComponentDirectEvent.DirectEventHandler)GridConsultaPreVenda_RowSelect
            , "blockScreen();" + ExtHelper.StoreRemoveAll(this.gridAtendimentoItens.StorePrimary) + ExtHelper.StoreRemoveAll(this.gridServicoItens.StorePrimary) + "GridConsultaPreVendaRowDeselect();"
            , "unblockScreen();");

            // ConditionalRenderer shows the camera icon when the row has a first attachment and
            // renders nothing when the value is null.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrimeiroAnexo,
            new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Sortable = false,
                Header = "",
                ConfigLabel = "Anexos",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalRenderer(new ImageRenderer()
                {
                    ImageClass = "css-class-icon-Camera",
                    Renderer = new EmptyRenderer()
                },
                new EmptyRenderer(),
                x => x != null)
            });
            // The delivery flag is cast to bool in the renderer condition: true gives the delivery
            // icon, and false gives an image renderer without a class.
            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("Entrega"))
            {
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.HasEntrega,
                new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
                {
                    Sortable = true,
                    Header = "",
                    ConfigLabel = "Entrega?",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalRenderer(new ImageRenderer()
                    {
                        ImageClass = "css-class-icon-DeliveryGrid",
                        Renderer = new EmptyRenderer()
                    },
                    new ImageRenderer
                    {
                        Renderer = new EmptyRenderer()
                    },
                    x => (bool)x)
                });
            }

            // Shows the justification icon when the atendimento has a cancellation justification.
            // The tooltipService config names DesistenciaMotivoPreVenda for the tooltip.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Atendimento.JustificativaCancelamento, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Sortable = false
                ,
                Header = ""
                ,
                ConfigLabel = "Just. Cancelamento"
                ,
                Fixed = true
                ,
                Width = 25
                ,
                Renderer = new ConditionalRenderer(new ImageRenderer()
                {
                    ImageClass = "css-class-icon-justificar",
                    Renderer = new EmptyRenderer()
                },
                new EmptyRenderer(), x => x != null)
                ,
                CustomConfig = new List<ConfigItem>() { new ConfigItem("tooltipService", "DesistenciaMotivoPreVenda", ParameterMode.Value) }
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Empresa.Id, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Header = "Empresa"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.IntegerRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Header = "Pré-Venda"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.IntegerRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Atendimento.Id, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Header = "Atendimento"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.IntegerRenderer()
            });
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.Atendimento.Tipo, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Header = "Tipo"
                ,
                Width = 110
                ,
                Renderer = new Web.UI.Rendering.EnumRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Header = "Estado"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.EnumRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Atendimento.Cliente.Id, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Width = 100
                ,
                Header = "Cliente"
                ,
                Renderer = new Web.UI.Rendering.IntegerRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Atendimento.Cliente.Pessoa.NomeRazao, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Left
                ,
                Width = 300
                ,
                Header = "Nome"
                ,
                Renderer = new Web.UI.Rendering.TextRenderer()
            });

            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("Mobile"))
            {
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Atendimento.IdOrigemMobile,
                    new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
                    {
                        Alignment = Alignment.Center,
                        Header = "Mobile Cod",
                        Width = 100
                    });
            }

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.Atendimento.Comprador, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Left
                ,
                Width = 200
                ,
                Header = "Comprador"
                ,
                Renderer = new Web.UI.Rendering.TextRenderer()
            });

            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("CRM"))
            {
                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.Atendimento.CanalVenda.Descricao,
                    new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
                    {
                        Width = 150
                        ,
                        Header = "Canal Venda"
                        ,
                        Renderer = new Web.UI.Rendering.TextRenderer()
                    });
            }

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataHora, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Header = "Data"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.DateRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Hora, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Header = "Hora"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.TimeRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Atendimento.ValorTotalLiquido, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Header = "Valor"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.DoubleRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Atendimento.Vendedor.Id, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Width = 100
                ,
                Header = "Vendedor"
                ,
                Renderer = new Web.UI.Rendering.IntegerRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Atendimento.Vendedor.PessoaFisica.Pessoa.NomeRazao,
                new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
                {
                    Alignment = Alignment.Left,
                    Width = 300,
                    Header = "Nome",
                    Renderer = new Web.UI.Rendering.TextRenderer()
                });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Atendimento.Observacoes, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Header = "Observação"
                ,
                Width = 300
                ,
                Renderer = new Web.UI.Rendering.TextRenderer()
            });

            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("CRM"))
            {
                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.Atendimento.AtendimentoSituacaoLog.AtendimentoSituacao.Descricao,
                    new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
                    {
                        Header = "Situação"
                        ,
                        Width = 100
                        ,
                        Renderer = new Web.UI.Rendering.TextRenderer()
                    });
                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.Atendimento.AtendimentoSituacaoLog.Observacao,
                    new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
                    {
                        Header = "Observação Log"
                        ,
                        Width = 300
                        ,
                        Renderer = new Web.UI.Rendering.TextRenderer()
                    });
            }

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            // The title is read after the grid is configured.
            Master.Title = args.GridPanel.SearchConfig.Title;
        }

        /// <summary>
        /// Runs when the selection changes but does nothing unless exactly one row is selected,
        /// which leaves the item stores emptied by the client script. For one row, it loads the
        /// atendimento keys and type, fills the totals, stores the atendimento key and reloads the
        /// item grids. The service tab is shown and reloaded only for OrdemServico atendimentos and
        /// hidden otherwise.
        /// </summary>
        private void GridConsultaPreVenda_RowSelect(object sender, DirectEventArgs e)
        {
            try
            {
                // RowSelecionModel is read directly here, while the AlterCriteria handlers read
                // SelectionModel[0].
                RowSelectionModel sm = GridConsultaPreVenda.GridPanel.RowSelecionModel as RowSelectionModel;
                if (sm.SelectedRows.Count != 1)
                {
                    return;
                }

                PreVendaVO preVenda = new PreVendaVO();
                preVenda = EntityUtils.GetEntityByCriteria(preVenda,
                                                            ExpressionList.New(
                                                                () => preVenda.Atendimento.Id,
                                                                () => preVenda.Atendimento.Empresa.Id,
                                                                () => preVenda.Atendimento.Tipo),
                                                            DetachedCriteria.NewFromKeys(preVenda, sm.SelectedRows.First().RecordID)
                );
               
                CalculaFaturamentoPreVenda(preVenda);
                // Set before the ReloadSync calls, because both item grids' AlterCriteria build
                // their filter from this hidden field.
                this.atendimentoSelecionadoHiddenField.SetValueCall(preVenda.Atendimento.PrimaryKey);

                if (preVenda.Atendimento.Tipo == AtendimentoTipoEnum.OrdemServico)
                {
                    // UnhideTabStripItem reveals the service tab, and ReloadSync fills its grid
                    // before the product grid reloads.
                    this.tabGrid.UnhideTabStripItem(this.tabServicoItem);
                    this.gridServicoItens.ReloadSync();
                }
                else
                {
                    this.tabGrid.HideTabStripItem(this.tabServicoItem);
                }

                this.gridAtendimentoItens.ReloadSync();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Reads the launched totals of the atendimento per payment method and writes them into the
        /// pre-sale labels. Two labels combine methods: Prazo is boleto plus duplicata, and Crédito
        /// is credit plus vale. For example, boleto 100,00 and duplicata 50,00 show 150,00.
        /// </summary>
        private void CalculaFaturamentoPreVenda(PreVendaVO preVenda)
        {
            decimal dinheiro = AtendimentoFaturamentoBusiness.GetTotalLancadoDinheiro(preVenda.Atendimento);
            decimal cartao = AtendimentoFaturamentoBusiness.GetTotalLancadoCartao(preVenda.Atendimento);
            decimal boleto = AtendimentoFaturamentoBusiness.GetTotalLancadoBoleto(preVenda.Atendimento)
                        + AtendimentoFaturamentoBusiness.GetTotalLancadoDuplicata(preVenda.Atendimento);
            decimal cheque = AtendimentoFaturamentoBusiness.GetTotalLancadoCheque(preVenda.Atendimento);
            decimal credito = AtendimentoFaturamentoBusiness.GetTotalLancadoCredito(preVenda.Atendimento) +
                        AtendimentoFaturamentoBusiness.GetTotalLancadoVale(preVenda.Atendimento);
            decimal pix = AtendimentoFaturamentoBusiness.GetTotalLancadoPix(preVenda.Atendimento);

            this.LblDinheiroPreVenda.SetTextValue(dinheiro);
            this.LblCartaoPreVenda.SetTextValue(cartao);
            this.LblPrazoPreVenda.SetTextValue(boleto);
            this.LblChequePreVenda.SetTextValue(cheque);
            this.LblCreditoPreVenda.SetTextValue(credito);
            this.LblPixPreVenda.SetTextValue(pix);
        }

        /// <summary>
        /// Restricts the product item grid to the valid items of the selected atendimento. The key
        /// is taken from the hidden field and applied with SetPrimaryKey, which fills the Id and
        /// Empresa.Id used in the criteria. When the selection is not exactly one row or the field
        /// is empty, the field is cleared and the criteria require atendimento Id -1.
        /// </summary>
        private void UcGridAtendimentoItens_AlterCriteria(IEntityManager em, DetachedCriteria criteria,
            Web.UI.Entity.Controls.Grids.PaginationConfig paginationConfig)
        {
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();

            RowSelectionModel sm = this.GridConsultaPreVenda.GridPanel.SelectionModel[0] as RowSelectionModel;

            if (sm.SelectedRows.Count() == 1
                && this.atendimentoSelecionadoHiddenField.StatelessValue != null
                && !(StringUtils.IsEmpty(this.atendimentoSelecionadoHiddenField.StatelessValue.ToString()))
                )
            {
                var atendimento = new AtendimentoVO();
                ManagedEntityUtils.SetPrimaryKey(atendimento, this.atendimentoSelecionadoHiddenField.StatelessValue.ToString());
                criteria.Conjunction.Add(
                    () => atendimentoItem.Estado == AtendimentoItemEstadoEnum.Valido
                    , () => atendimentoItem.Atendimento.Id == atendimento.Id
                    , () => atendimentoItem.Atendimento.Empresa.Id == atendimento.Empresa.Id
                );
            }
            else
            {
                this.atendimentoSelecionadoHiddenField.SetValueCall("");
                criteria.Conjunction.Add(() => atendimentoItem.Atendimento.Id == -1);
            }
        }

        /// <summary>
        /// Configures the product item grid. AutoLoad is off, so the store loads only when
        /// GridConsultaPreVenda_RowSelect calls ReloadSync. DescontoValor and DescontoProdutoValor
        /// are added as extra expressions without columns of their own. The delivery icon column
        /// appears only with the Entrega module.
        /// </summary>
        private void GridAtendimentoItens_PrepareGrid(Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            AtendimentoItemVO entityInstance = new AtendimentoItemVO();

            args.GridPanel.StorePrimary.AutoLoad = false;

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            EmpresaVO empresa = Web.UI.Utils.PageUtils.GetEmpresaLogada(this.Page);

            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("Entrega"))
            {
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsEntrega, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
                {
                    Sortable = false,
                    Header = "",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalRenderer(new ImageRenderer()
                    {
                        ImageClass = "css-class-icon-DeliveryGrid",
                        Renderer = new EmptyRenderer()
                    },
                    new ImageRenderer
                    {
                        Renderer = new EmptyRenderer()
                    },
                    x => (bool)x)
                });
            }
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Header = "Embalagem"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.IntegerRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Ean, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Header = "Ean"
                ,
                Width = 120
                ,
                Renderer = new Web.UI.Rendering.IntegerRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Descricao, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Header = "Descrição"
                ,
                Width = 200
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioBruto, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Header = "Valor Un"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.DecimalFlexRenderer()
                ,
                Alignment = Alignment.Center
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Header = "Qtd"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.DecimalFlexRenderer()
                ,
                Alignment = Alignment.Center
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DescontoValorTotal, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Header = "Desc(R$)"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.DecimalFlexRenderer()
                ,
                Alignment = Alignment.Center
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalLiquido, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Header = "Total"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.DecimalFlexRenderer()
                ,
                Alignment = Alignment.Center
            });

            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.DescontoValor);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.DescontoProdutoValor);
        }

        /// <summary>
        /// Applies the same filtering as UcGridAtendimentoItens_AlterCriteria to service items,
        /// reading and clearing the same atendimento hidden field.
        /// </summary>
        private void UcGridServicoItens_AlterCriteria(IEntityManager em, DetachedCriteria criteria, Web.UI.Entity.Controls.Grids.PaginationConfig paginationConfig)
        {
            ServicoItemVO servicoItem = new ServicoItemVO();

            RowSelectionModel sm = this.GridConsultaPreVenda.GridPanel.SelectionModel[0] as RowSelectionModel;

            if (sm.SelectedRows.Count() == 1
                && this.atendimentoSelecionadoHiddenField.StatelessValue != null
                && !(StringUtils.IsEmpty(this.atendimentoSelecionadoHiddenField.StatelessValue.ToString()))
            )
            {
                var atendimento = new AtendimentoVO();
                ManagedEntityUtils.SetPrimaryKey(atendimento, this.atendimentoSelecionadoHiddenField.StatelessValue.ToString());
                criteria.Conjunction.Add(
                    () => servicoItem.Estado == ServicoItemEstadoEnum.Valido
                    , () => servicoItem.Atendimento.Id == atendimento.Id
                    , () => servicoItem.Atendimento.Empresa.Id == atendimento.Empresa.Id
                );
            }
            else
            {
                this.atendimentoSelecionadoHiddenField.SetValueCall("");
                criteria.Conjunction.Add(() => servicoItem.Atendimento.Id == -1);
            }
        }

        /// <summary>
        /// Configures the service item grid with AutoLoad off, so it loads only when a selected row
        /// is a service order. Its columns mirror the product grid with the service in place of the
        /// package, and the same two discount fields are extra expressions.
        /// </summary>
        private void GridServicoItens_PrepareGrid(Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            ServicoItemVO entityInstance = new ServicoItemVO();

            args.GridPanel.StorePrimary.AutoLoad = false;

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Servico.Id, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Header = "Serviço"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.IntegerRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Servico.Descricao, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Header = "Descrição"
                ,
                Width = 200
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioBruto, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Header = "Valor Un"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.DecimalFlexRenderer()
                ,
                Alignment = Alignment.Center
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Header = "Qtd"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.DecimalFlexRenderer()
                ,
                Alignment = Alignment.Center
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DescontoValorTotal, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Header = "Desc(R$)"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.DecimalFlexRenderer()
                ,
                Alignment = Alignment.Center
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalLiquido, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Header = "Total"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.DecimalFlexRenderer()
                ,
                Alignment = Alignment.Center
            });

            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.DescontoValor);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.DescontoProdutoValor);
        }

        #region Estorno

        /// <summary>
        /// Declares the reversal grid filters against VendaEstornoVO: a pre-filter on state Aberto,
        /// then filters on the sale's company, Id, seller, client, name and date.
        /// ControleGridUsuarioPorEmpresa runs last.
        /// </summary>
        private void GridConsultaEstornoPrepareGridFilters()
        {
            VendaEstornoVO entityInstance = new VendaEstornoVO();

            GridConsultaEstorno.GridPanel.InitFilters(entityInstance);
            GridConsultaEstorno.GridPanel.HideTxtFiltroTodos();
            // AddPreFilter sets Estado to Aberto, with true as the third argument.
            GridConsultaEstorno.GridPanel.AddPreFilter(() => entityInstance.Estado,EstornoEstadoEnum.Aberto, true);
            GridConsultaEstorno.GridPanel.AddFilter(() => entityInstance.Venda.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            GridConsultaEstorno.GridPanel.AddFilter(() => entityInstance.Venda.Id, "Venda", true);
            GridConsultaEstorno.GridPanel.AddFilter(() => entityInstance.Venda.Atendimento.Vendedor, "Vendedor", true);
            GridConsultaEstorno.GridPanel.AddFilter(() => entityInstance.Venda.Atendimento.Cliente, "Cliente", true);
            GridConsultaEstorno.GridPanel.AddFilter(() => entityInstance.Venda.Atendimento.Cliente.Pessoa.NomeRazao, "Nome/Razão", true);
            GridConsultaEstorno.GridPanel.AddFilter(() => entityInstance.Venda.Atendimento.DataHora, OperatorEnum.BetweenDates, "Data");

            Util.EmpresaUtils.ControleGridUsuarioPorEmpresa(GridConsultaEstorno.GridPanel);
        }

        /// <summary>
        /// Defines the reversal grid: paging on, most recently changed first, the selection-change
        /// scripts and an attachment icon. Then come company, reversal and sale Ids, person,
        /// reversal date and time, refunded value, sale date and time, and the atendimento net
        /// value.
        /// </summary>
        private void GridConsultaEstornoPrepareGrid(Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            VendaEstornoVO entityInstance = new VendaEstornoVO();

            args.GridPanel.HasPagination = true;
            // Most recently changed reversals come first, ordered by DataUltimaAlteracao.
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.DataUltimaAlteracao);
            args.GridPanel.SetMultiSelectionSelectionChange((ComponentDirectEvent.DirectEventHandler)GridConsultaEstorno_RowSelect,
                             "blockScreen();" + ExtHelper.StoreRemoveAll(this.gridEstornoItens.StorePrimary) + "GridConsultaEstornoRowDeselect();",
                             "unblockScreen();");

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrimeiroAnexo,
             new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
             {
                 Sortable = false,
                 Header = "",
                 Fixed = true,
                 Width = 25,
                 Renderer = new ConditionalRenderer(new ImageRenderer()
                 {
                     ImageClass = "css-class-icon-Camera",
                     Renderer = new EmptyRenderer()
                 },
                 new EmptyRenderer(),
                 x => x != null)
             });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Venda.Empresa.Id, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Header = "Empresa"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.IntegerRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Operacao.Id, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Header = "Estorno"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.IntegerRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Venda.Id, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Header = "Venda"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.IntegerRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.Id, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Width = 100
                ,
                Header = "Pessoa"
                ,
                Renderer = new Web.UI.Rendering.IntegerRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.NomeRazao, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Left
                ,
                Width = 300
                ,
                Header = "Nome"
                ,
                Renderer = new Web.UI.Rendering.TextRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Operacao.Data, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Header = "Data Estorno"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.DateRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Operacao.Hora, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Header = "Hora Estorno"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.TimeRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalDevolvido, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Header = "Valor Estornado"
                ,
                Width = 130
                ,
                Renderer = new Web.UI.Rendering.DoubleRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Venda.DataHora, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Header = "Data Venda"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.DateRenderer()
            });
            // Data Venda and Hora Venda both read Venda.DataHora; the DateRenderer and
            // TimeRenderer show its date and time parts.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Venda.DataHora, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Header = "Hora Venda"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.TimeRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Venda.Atendimento.ValorTotalLiquido, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Header = "Valor"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.DoubleRenderer()
            });

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            Master.Title = args.GridPanel.SearchConfig.Title;
        }

        /// <summary>
        /// Acts only when exactly one reversal is selected. It loads the reversal's operation keys,
        /// fills the reversal totals, stores the operation key in estornoSelecionadoHiddenField and
        /// reloads the reversal item grid. It uses Reload here, while the pre-sale handler uses
        /// ReloadSync.
        /// </summary>
        private void GridConsultaEstorno_RowSelect(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = GridConsultaEstorno.GridPanel.RowSelecionModel as RowSelectionModel;
                if (sm.SelectedRows.Count != 1)
                {
                    return;
                }

                VendaEstornoVO vendaEstornoVO = new VendaEstornoVO();
                vendaEstornoVO = EntityUtils.GetEntityByCriteria(vendaEstornoVO,
                                        ExpressionList.New(
                                            () => vendaEstornoVO.Operacao.Id,
                                            () => vendaEstornoVO.Operacao.Empresa.Id
                                        ),
                                        DetachedCriteria.NewFromKeys(vendaEstornoVO, sm.SelectedRows.First().RecordID));

                CalculaFaturamentoEstorno(vendaEstornoVO);
                this.estornoSelecionadoHiddenField.SetValueCall(vendaEstornoVO.Operacao.PrimaryKey);

                this.gridEstornoItens.Reload();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Computes the same totals as CalculaFaturamentoPreVenda, read from the reversal's
        /// Operacao through OperacaoFaturamentoPagarBusiness. Prazo is boleto plus duplicata, and
        /// Crédito is credit plus vale.
        /// </summary>
        private void CalculaFaturamentoEstorno(VendaEstornoVO vendaEstorno)
        {
            decimal dinheiro = OperacaoFaturamentoPagarBusiness.GetTotalLancadoDinheiro(vendaEstorno.Operacao);
            decimal cartao = OperacaoFaturamentoPagarBusiness.GetTotalLancadoCartao(vendaEstorno.Operacao);
            decimal boleto = OperacaoFaturamentoPagarBusiness.GetTotalLancadoBoleto(vendaEstorno.Operacao)
                        + OperacaoFaturamentoPagarBusiness.GetTotalLancadoDuplicata(vendaEstorno.Operacao);
            decimal cheque = OperacaoFaturamentoPagarBusiness.GetTotalLancadoCheque(vendaEstorno.Operacao);
            decimal credito = OperacaoFaturamentoPagarBusiness.GetTotalLancadoCredito(vendaEstorno.Operacao)
                              + OperacaoFaturamentoPagarBusiness.GetTotalLancadoVale(vendaEstorno.Operacao);
            decimal pix = OperacaoFaturamentoPagarBusiness.GetTotalLancadoPix(vendaEstorno.Operacao);

            LblDinheiroEstorno.SetTextValue(dinheiro);
            LblCartaoEstorno.SetTextValue(cartao);
            LblPrazoEstorno.SetTextValue(boleto);
            LblChequeEstorno.SetTextValue(cheque);
            LblCreditoEstorno.SetTextValue(credito);
            LblPixEstorno.SetTextValue(pix);
        }

        /// <summary>
        /// Restricts the reversal item grid to the items of the selected reversal. The hidden field
        /// holds the Operacao key, which is set as the primary key of a VendaEstornoVO. The
        /// criteria then read Operacao.Id and Operacao.Empresa.Id from it, so they rely on that key
        /// filling the operation's ids. Without a single selection, or with an empty field, the
        /// field is cleared and the grid filters on operation Id -1.
        /// </summary>
        private void UcGridEstornoItens_AlterCriteria(IEntityManager em, DetachedCriteria criteria, Web.UI.Entity.Controls.Grids.PaginationConfig paginationConfig)
        {
            VendaEstornoItemVO VendaEstornoItem = new VendaEstornoItemVO();

            RowSelectionModel sm = this.GridConsultaEstorno.GridPanel.SelectionModel[0] as RowSelectionModel;

            if (sm.SelectedRows.Count() == 1
                && this.estornoSelecionadoHiddenField.StatelessValue != null
                && !(StringUtils.IsEmpty(this.estornoSelecionadoHiddenField.StatelessValue.ToString()))
                )
            {
                var vendaEstorno = new VendaEstornoVO();
                ManagedEntityUtils.SetPrimaryKey(vendaEstorno, this.estornoSelecionadoHiddenField.StatelessValue.ToString());
                criteria.Conjunction.Add(
                    () => VendaEstornoItem.VendaEstorno.Operacao.Id == vendaEstorno.Operacao.Id,
                    () => VendaEstornoItem.VendaEstorno.Operacao.Empresa.Id == vendaEstorno.Operacao.Empresa.Id
                );
            }
            else
            {
                this.estornoSelecionadoHiddenField.SetValueCall("");
                criteria.Conjunction.Add(() => VendaEstornoItem.VendaEstorno.Operacao.Id == -1);
            }
        }

        /// <summary>
        /// Configures the reversal item grid. Unlike the pre-sale item grids, AutoLoad is on, so
        /// the store loads when the page renders and takes the Id -1 branch of its AlterCriteria
        /// until a reversal is selected. Product columns come from the original AtendimentoItem,
        /// while Qtd and Total are the reversal item's own quantity and net value. The two discount
        /// fields are extra expressions.
        /// </summary>
        private void GridEstornoItens_PrepareGrid(Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            VendaEstornoItemVO EntityInstance = new VendaEstornoItemVO();

            args.GridPanel.StorePrimary.AutoLoad = true;

            args.GridPanel.SearchConfig.EntityInstance = EntityInstance;
            args.GridPanel.EntityType = EntityInstance.GetType();

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => EntityInstance.AtendimentoItem.ProdutoEmbalagem.Id, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Header = "Embalagem"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.IntegerRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => EntityInstance.AtendimentoItem.ProdutoEmbalagem.Ean, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Header = "Ean"
                ,
                Width = 120
                ,
                Renderer = new Web.UI.Rendering.IntegerRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => EntityInstance.AtendimentoItem.ProdutoEmbalagem.Descricao, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Header = "Descrição"
                ,
                Width = 200
                ,
                Renderer = new Web.UI.Rendering.TextRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => EntityInstance.AtendimentoItem.ValorUnitarioBruto, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Header = "Valor Un"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.DecimalFlexRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => EntityInstance.Quantidade, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Header = "Qtd"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.DecimalFlexRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => EntityInstance.AtendimentoItem.DescontoValorTotal, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Header = "Desc(R$)"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.DecimalFlexRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => EntityInstance.ValorTotalLiquido, new Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Alignment = Alignment.Center
                ,
                Header = "Total"
                ,
                Width = 100
                ,
                Renderer = new Web.UI.Rendering.DecimalFlexRenderer()
            });

            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => EntityInstance.AtendimentoItem.DescontoValor);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => EntityInstance.AtendimentoItem.DescontoProdutoValor);
        }

        #endregion

        #endregion
    }
}
