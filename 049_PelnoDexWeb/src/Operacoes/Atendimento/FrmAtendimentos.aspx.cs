/*
 * Runs the attendance consultation page: on init it builds the main grid's action menu, a south
 * tab panel with product and service item grids, and a row of six payment labels.
 * Order-of-service, restaurant and CRM entries are added only when the logged company has the
 * permission or the module. On load it wires grid preparation, the filter events, the vendor and
 * comanda search fields and the supervisor release control. The consult panel stays hidden until a
 * vendor is confirmed, either by password in the vendor window or automatically from the user's
 * preference. Menu handlers resolve the single selected row through GetAtendimentoSelecionado,
 * check its state, then cancel, justify, print, change comanda or move an order of service, and
 * reload the grid. Cloning is split in two: VerificarLiberacoes registers the releases the control
 * must approve, and LiberacaoAceita builds the copy and opens it in a new tab through
 * AbrirAtendimento.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.OrdemServico;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.CRM;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Controls.Operacao.CRM;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Master.Pages.Sistema;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmAtendimentos : Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Casts the page's master to WMGenericDefault, so the cast throws if the page is ever
        /// hosted under a different master type. Page_Load hands this master's own Master on to
        /// GridConsulta.
        /// </summary>
        public WMGenericDefault Master
        {
            get { return (WMGenericDefault)Page.Master; }
        }

        /// <summary>
        /// Created and added to panelConsulta in OnInit, where its PreencherDadosLiberacao event is
        /// bound. Its LiberacaoAceita and VerificarLiberacoes events are bound later in Page_Load.
        /// The clone flow depends on both sets of subscriptions.
        /// </summary>
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }

        /// <summary>
        /// Assigned a new, empty AtendimentoVW on every Page_Load, so it never holds a loaded
        /// record when a handler reads it.
        /// </summary>
        private AtendimentoVW Atendimento { get; set; }

        /// <summary>
        /// One name serves four roles: the vendor filter's name and caption, the key into
        /// SearchConfig.FiltersByName, the extra parameter sent by btnConfirmarAcesso, and the
        /// vendor column header. Renaming it changes all four together, which keeps the lookup in
        /// DoConfirmarAcessoClick matching the filter added in GridConsultaPrepareGridFilters.
        /// </summary>
        private const string VENDEDOR_FILTER_NAME = "Vendedor";

        /// <summary>
        /// Reason dialog used both for cancelling and for justifying. When it finishes it raises
        /// FinalizarCancelar or FinalizarJustificar, which are subscribed in OnInit.
        /// </summary>
        protected UcDesistenciaMotivo ucDesistenciaMotivo { get; set; }

        /// <summary>
        /// Holds the Produtos and Serviços tabs under the main grid. On a first render Page_Load
        /// hides the Serviços tab strip.
        /// </summary>
        public PTabPanel TabPanelGridInfo { get; set; }

        /// <summary>
        /// Product items grid. Its columns come from GridAtendimentoItens_PrepareGrid, and it
        /// fetches rows from a REST endpoint instead of auto-loading.
        /// </summary>
        public UcGridPanel UcGridAtendimentoItens { get; set; }

        public PHidden AtendimentoSelecionadoHiddenField { get; set; }

        /// <summary>
        /// Given to the product grid as its HiddenPreFilters in Page_Load. SouthLayout creates it
        /// during OnInit, so it already exists when Page_Load runs.
        /// </summary>
        public PHidden GridAtendimentoItensHiddenPreFilters { get; set; }

        public PPanel PnlAtendimentoItem { get; set; }

        /// <summary>
        /// Services grid, built the same way as the product grid but fed from the services endpoint
        /// by GridServicoItens_PrepareGrid.
        /// </summary>
        public UcGridPanel UcGridServicoItens { get; set; }

        public PHidden ServicoSelecionadoHiddenField { get; set; }

        /// <summary>
        /// Given to the services grid as its HiddenPreFilters in Page_Load, after SouthLayout has
        /// created it in OnInit.
        /// </summary>
        public PHidden GridServicoItensHiddenPreFilters { get; set; }

        public PPanel PnlServicoItem { get; set; }

        /// <summary>
        /// PreInit runs before Init, so SetLockingGridView is applied to the request context before
        /// any UcGridPanel on this page is built in OnInit or SouthLayout.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// Dynamic controls are created in Init and given fixed IDs. ASP.NET rebuilds them the same
        /// way on every request, so postbacks and direct events can find the menu items, dialogs
        /// and grids by ID.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The logged company decides which optional menu entries are built below, through the
            // permission check and the module lookups.
            EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);
            UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);

            // The release control lives inside panelConsulta. Each release object it asks about is
            // filled by PreencherDadosLiberacao.
            OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;
            panelConsulta.Controls.Add(OperacaoLiberacaoControl);
            
            // Both completion events of the reason dialog are bound here, before the control joins
            // the tree, so they are in place on every request.
            ucDesistenciaMotivo = new UcDesistenciaMotivo();
            ucDesistenciaMotivo.ID = "ucDesistenciaMotivo";
            ucDesistenciaMotivo.FinalizarCancelamentoAtendimento += FinalizarCancelar;
            ucDesistenciaMotivo.FinalizarJustificarAtendimentoCancelado += FinalizarJustificar;            
            panelConsulta.Controls.Add(ucDesistenciaMotivo);

            // Continuar and Novo Atendimento use Listeners.Click.Fn, which names a client-side
            // JavaScript function. No server code on this page runs for these two entries.
            var menuContinuarAtendimento = new PMenuItem();
            menuContinuarAtendimento.ID = "menuContinuarAtendimento";
            menuContinuarAtendimento.Text = "Continuar Atendimento";
            menuContinuarAtendimento.IconCls = "css-class-icon-continuar-atendimento";
            menuContinuarAtendimento.Listeners.Click.Fn = "menuContinuarAtendimento_Click";
            GridConsulta.AddMenuItemAcoes(menuContinuarAtendimento);

            var menuNovoAtendimentoBalcao = new PMenuItem();
            menuNovoAtendimentoBalcao.ID = "menuNovoAtendimento";
            menuNovoAtendimentoBalcao.Text = "Novo Atendimento";
            menuNovoAtendimentoBalcao.IconCls = "css-class-icon-atendimento";
            menuNovoAtendimentoBalcao.Listeners.Click.Fn = "menuNovoAtendimento_Click";
            GridConsulta.AddMenuItemAcoes(menuNovoAtendimentoBalcao);

            // Order-of-service entries appear only when HasPermission(empresa, true) is true. The
            // same check gates the Tipo and O S Estado filters and the OS columns, so the menu,
            // filters and columns stay in step.
            if (OrdemServicoBusiness.HasPermission(empresa, true))
            {
                var menuNovoServico = new PMenuItem();
                menuNovoServico.ID = "menuNovoServico";
                menuNovoServico.Text = "Nova Ordem de Serviço";
                menuNovoServico.IconCls = "css-class-btnOrdemServico";
                // A DirectEvent, so a click posts back and runs menuNovoServico_Click on the
                // server.
                menuNovoServico.DirectEvents.Click.Event += menuNovoServico_Click;
                GridConsulta.AddMenuItemAcoes(menuNovoServico);

                var menuLiberarOrdemServico = new PMenuItem();
                menuLiberarOrdemServico.ID = "menuLiberarOrdemServico";
                menuLiberarOrdemServico.Text = "Liberar Ordem de Servico";
                menuLiberarOrdemServico.IconCls = "css-class-btnOrdemServicoLiberar ";
                // The confirmation handler is appended with +=. The user's answer reaches the
                // [DirectMethod] menuLiberarOrdemServico_Click as a bool, and that method does
                // nothing when the answer is false.
                menuLiberarOrdemServico.Listeners.Click.Handler +=
                    MessageUtils.ConfirmYesNullActionOnNoConfigure("Atenção", "Deseja realmente liberar a ordem de serviço?", menuLiberarOrdemServico_Click, icon: MessageBox.Icon.QUESTION);
                GridConsulta.AddMenuItemAcoes(menuLiberarOrdemServico);

                var menuConcluirOrdemServico = new PMenuItem();
                menuConcluirOrdemServico.ID = "menuConcluirOrdemServico";
                menuConcluirOrdemServico.Text = "Concluir Ordem de Servico";
                menuConcluirOrdemServico.IconCls = "css-class-btnOrdemServicoConcluir";
                // Same confirmation pattern as Liberar, routed to menuConcluirOrdemServico_Click.
                menuConcluirOrdemServico.Listeners.Click.Handler +=
                    MessageUtils.ConfirmYesNullActionOnNoConfigure("Atenção", "Deseja realmente concluir a ordem de serviço?", menuConcluirOrdemServico_Click, icon: MessageBox.Icon.QUESTION);
                GridConsulta.AddMenuItemAcoes(menuConcluirOrdemServico);
            }

            var menuDuplicarAtendimento = new PMenuItem();
            menuDuplicarAtendimento.ID = "menuDuplicarAtendimento";
            menuDuplicarAtendimento.Text = "Clonar Atendimento";
            menuDuplicarAtendimento.IconCls = "css-class-icon-atendimento";
            // The clone confirmation does not clone anything. It calls
            // menuDuplicarAtendimento_Click, which only starts the supervisor release check; the
            // copy is made later in LiberacaoAceita.
            menuDuplicarAtendimento.Listeners.Click.Handler = MessageUtils.ConfirmYesNullActionOnNoConfigure("Atenção", "Deseja realmente clonar o atendimento?", menuDuplicarAtendimento_Click, icon: MessageBox.Icon.QUESTION);
            GridConsulta.AddMenuItemAcoes(menuDuplicarAtendimento);

            // Alterar Comanda is offered only when the module list for the company's primary key
            // contains "Restaurante".
            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("Restaurante"))
            {
                var menuAlterarComanda = new PMenuItem();
                menuAlterarComanda.ID = "menuAlterarComanda";
                menuAlterarComanda.Text = "Alterar Comanda";
                menuAlterarComanda.IconCls = "css-class-icon-Atualizar";
                menuAlterarComanda.DirectEvents.Click.Event += menuAlterarComanda_Click;
                GridConsulta.AddMenuItemAcoes(menuAlterarComanda);
            }

            // Cancelar is always offered. Whether an attendance may actually be cancelled is
            // decided in menuCancelar_Click by its state.
            var menuCancelar = new PMenuItem();
            menuCancelar.ID = "menuCancelar";
            menuCancelar.Text = "Cancelar Atendimento";
            menuCancelar.IconCls = "css-class-btnCancelar";
            menuCancelar.DirectEvents.Click.Event += menuCancelar_Click;
            GridConsulta.AddMenuItemAcoes(menuCancelar);

            // Justificar is offered only with the CRM module, which is the same condition used for
            // the CRM filters and columns.
            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("CRM"))
            {
                var menuJustificar = new PMenuItem();
                menuJustificar.ID = "menuJustificar";
                menuJustificar.Text = "Justificar Cancelamento";
                menuJustificar.IconCls = "css-class-justificar";
                menuJustificar.DirectEvents.Click.Event += menuJustificar_Click;
                GridConsulta.AddMenuItemAcoes(menuJustificar);
            }

            var menuImprimirAtendimento = new PMenuItem();
            menuImprimirAtendimento.ID = "menuImprimirAtendimento";
            menuImprimirAtendimento.Text = "Imprimir Atendimento";
            menuImprimirAtendimento.IconCls = "css-class-icon-print";
            menuImprimirAtendimento.DirectEvents.Click.Event += menuImprimirAtendimento_Click;
            GridConsulta.AddMenuItemAcoes(menuImprimirAtendimento);

            GridConsulta.SetMenuUpload();

            // SouthLayout creates the item grids and hidden fields that Page_Load wires up. It
            // must therefore run in OnInit, before Page_Load touches UcGridAtendimentoItens or
            // UcGridServicoItens.
            SouthLayout();
            
            ConfigureFaturamentoInfo();
        }

        /// <summary>
        /// Gives every release object the control passes in the same fixed observation text. It
        /// does not check which release the object belongs to.
        /// </summary>
        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            operacaoLiberacao.Observacao = "Operação sobre Atendimento com Desconto";
        }

        /// <summary>
        /// Builds the area under the main grid: a tab panel with two FitLayout tabs, each holding a
        /// 220-pixel UcGridPanel with two hidden fields inside it. DeferredRender is false, so both
        /// tabs render at once and the services grid exists even while its tab strip is hidden.
        /// </summary>
        private void SouthLayout()
        {            
            TabPanelGridInfo = new PTabPanel();
            TabPanelGridInfo.ID = "tabGridInfo";
            TabPanelGridInfo.ActiveTabIndex = 0;
            TabPanelGridInfo.Plain = true;
            TabPanelGridInfo.Border = false;
            TabPanelGridInfo.Margins = "0, 0, 0, 0";
            TabPanelGridInfo.DeferredRender = false;
            TabPanelGridInfo.LayoutOnTabChange = true;
            // The height is 220, the same as both item grids, so a grid fills its tab without
            // scrolling the panel.
            TabPanelGridInfo.Height = 220;
            // Placed in GridConsulta's south panel, which puts the item tabs below the attendance
            // list.
            GridConsulta.PanelSouth.ContentControls.Add(TabPanelGridInfo);
                        
            PnlAtendimentoItem = new PPanel();
            PnlAtendimentoItem.ID = "pnlAtendimentoItem";
            PnlAtendimentoItem.Title = "Produtos";
            PnlAtendimentoItem.Layout = "FitLayout";
            PnlAtendimentoItem.Padding = 0;
            TabPanelGridInfo.Items.Add(PnlAtendimentoItem);

            UcGridAtendimentoItens = new UcGridPanel();
            UcGridAtendimentoItens.ID = "gridAtendimentoItens";
            UcGridAtendimentoItens.Height = 220;
            UcGridAtendimentoItens.Layout = "FitLayout";
            UcGridAtendimentoItens.HeaderBorder = false;
            PnlAtendimentoItem.ContentControls.Add(UcGridAtendimentoItens);

            AtendimentoSelecionadoHiddenField = new PHidden();
            AtendimentoSelecionadoHiddenField.ID = "atendimentoSelecionadoHiddenField";
            GridAtendimentoItensHiddenPreFilters = new PHidden();
            GridAtendimentoItensHiddenPreFilters.ID = "gridAtendimentoItensHiddenPreFilters";

            // The hidden fields sit inside the grid's content, so they render with the product
            // grid.
            UcGridAtendimentoItens.ContentControls.Add(AtendimentoSelecionadoHiddenField);
            UcGridAtendimentoItens.ContentControls.Add(GridAtendimentoItensHiddenPreFilters);

            PnlServicoItem = new PPanel();
            PnlServicoItem.ID = "pnlServicoItem";
            PnlServicoItem.Title = "Serviços";
            PnlServicoItem.Layout = "FitLayout";
            PnlServicoItem.Padding = 0;
            TabPanelGridInfo.Items.Add(PnlServicoItem);

            UcGridServicoItens = new UcGridPanel();
            UcGridServicoItens.ID = "gridServicoItens";
            UcGridServicoItens.Height = 220;
            UcGridServicoItens.Layout = "FitLayout";
            // Unlike the product grid, HeaderBorder is left at its default here.
            PnlServicoItem.ContentControls.Add(UcGridServicoItens);

            ServicoSelecionadoHiddenField = new PHidden();
            ServicoSelecionadoHiddenField.ID = "servicoSelecionadoHiddenField";
            GridServicoItensHiddenPreFilters = new PHidden();
            GridServicoItensHiddenPreFilters.ID = "gridServicoItensHiddenPreFilters";

            UcGridServicoItens.ContentControls.Add(ServicoSelecionadoHiddenField);
            UcGridServicoItens.ContentControls.Add(GridServicoItensHiddenPreFilters);
        }

        public PDynamicLabel LblDinheiro { get; set; }

        public PDynamicLabel LblCartao { get; set; }

        public PDynamicLabel LblPrazo { get; set; }

        public PDynamicLabel LblCheque { get; set; }

        public PDynamicLabel LblCredito { get; set; }

        public PDynamicLabel LblPix { get; set; }

        /// <summary>
        /// Creates six payment labels, each starting at "0,00", and puts them in a six-column table
        /// inside the grid's PanelPreConfig. Label widths range from 40 to 55 to fit each caption,
        /// and the text width is 40 for all of them. No code on this page changes the values; the
        /// fixed IDs such as lblDinheiro are what other code must use to reach them.
        /// </summary>
        private void ConfigureFaturamentoInfo()
        {
            LblDinheiro = new PDynamicLabel();
            LblDinheiro.ID = "lblDinheiro";
            LblDinheiro.LabelCls = "";
            LblDinheiro.TextCls = "";
            LblDinheiro.LabelWidth = 55;
            LblDinheiro.TextWidth = 40;
            LblDinheiro.Label = "Dinheiro:";
            LblDinheiro.Text = "0,00";
            LblDinheiro.IsColor = true;
            LblDinheiro.TextAlignment = Alignment.Left;

            LblCartao = new PDynamicLabel();
            LblCartao.ID = "lblCartao";
            LblCartao.LabelCls = "";
            LblCartao.TextCls = "";
            LblCartao.LabelWidth = 45;
            LblCartao.TextWidth = 40;
            LblCartao.Label = "Cartão:";
            LblCartao.Text = "0,00";
            LblCartao.IsColor = true;
            LblCartao.TextAlignment = Alignment.Left;

            LblPrazo = new PDynamicLabel();
            LblPrazo.ID = "lblPrazo";
            LblPrazo.LabelCls = "";
            LblPrazo.TextCls = "";
            LblPrazo.LabelWidth = 40;
            LblPrazo.TextWidth = 40;
            LblPrazo.Label = "Prazo:";
            LblPrazo.Text = "0,00";
            LblPrazo.IsColor = true;
            LblPrazo.TextAlignment = Alignment.Left;

            LblCheque = new PDynamicLabel();
            LblCheque.ID = "lblCheque";
            LblCheque.LabelCls = "";
            LblCheque.TextCls = "";
            LblCheque.LabelWidth = 50;
            LblCheque.TextWidth = 40;
            LblCheque.Label = "Cheque:";
            LblCheque.Text = "0,00";
            LblCheque.IsColor = true;
            LblCheque.TextAlignment = Alignment.Left;

            LblCredito = new PDynamicLabel();
            LblCredito.ID = "lblCredito";
            LblCredito.LabelCls = "";
            LblCredito.TextCls = "";
            LblCredito.LabelWidth = 50;
            LblCredito.TextWidth = 40;
            LblCredito.Label = "Crédito:";
            LblCredito.Text = "0,00";
            LblCredito.IsColor = true;
            LblCredito.TextAlignment = Alignment.Left;

            LblPix = new PDynamicLabel();
            LblPix.ID = "lblPix";
            LblPix.LabelCls = "";
            LblPix.TextCls = "";
            LblPix.LabelWidth = 50;
            LblPix.TextWidth = 40;
            LblPix.Label = "Pix:";
            LblPix.Text = "0,00";
            LblPix.IsColor = true;
            LblPix.TextAlignment = Alignment.Left;

            // Columns = 6 matches the six cells, so all labels sit on one row. A seventh cell
            // added without raising Columns would wrap to a second row.
            var table = new TableLayout();
            table.Columns = 6;
            table.Cls = "css-cell-table";

            var cell1 = new Cell();
            cell1.CellCls = "css-cell-dinheiro";
            cell1.Items.Add(LblDinheiro);

            var cell2 = new Cell();
            cell2.CellCls = "css-cell-cartao";
            cell2.Items.Add(LblCartao);

            var cell3 = new Cell();
            cell3.CellCls = "css-cell-prazo";
            cell3.Items.Add(LblPrazo);

            var cell4 = new Cell();
            cell4.CellCls = "css-cell-cheque";
            cell4.Items.Add(LblCheque);

            var cell5 = new Cell();
            cell5.CellCls = "css-cell-credito";
            cell5.Items.Add(LblCredito);

            var cell6 = new Cell();
            cell6.CellCls = "css-cell-pix";
            cell6.Items.Add(LblPix);

            table.Cells.Add(cell1);
            table.Cells.Add(cell2);
            table.Cells.Add(cell3);
            table.Cells.Add(cell4);
            table.Cells.Add(cell5);
            table.Cells.Add(cell6);

            // The table goes into PanelPreConfig of the consult grid rather than into the south
            // tab panel.
            GridConsulta.PanelPreConfig.ContentControls.Add(table);
        }

        /// <summary>
        /// A [DirectMethod] called by the client confirmation with the user's answer, and ShowMask
        /// masks the page while it runs. It loads id, company, state, type and OS state of the
        /// selected attendance, passes that object with the logged user to ConcluirOrdemServico,
        /// then reloads the grid. Any exception, including one from the business layer, ends as an
        /// error notification.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Atendimento", ShowMask = true)]
        public void menuConcluirOrdemServico_Click(bool value)
        {
            try
            {
                if (!value)
                {
                    return;
                }

                // The atendimentoVO instance only serves as a template. The property paths in its
                // lambdas tell GetAtendimentoSelecionado which fields to load.
                var atendimentoVO = new AtendimentoVO();
                AtendimentoVO atendimento = GetAtendimentoSelecionado(ExpressionList.New(
                        () => atendimentoVO.Id,
                        () => atendimentoVO.Empresa.Id,
                        () => atendimentoVO.Estado,
                        () => atendimentoVO.Tipo,
                        () => atendimentoVO.OrdemServicoEstado
                    ));

                OrdemServicoBusiness.ConcluirOrdemServico(atendimento, PageUtils.GetUsuarioLogado(Page));
                ControlUtils.ShowNotification("Ordem de serviço liberada.", icon: Icon.Accept, hideDelay: 3500);
                GridConsulta.ReloadGrid();
            }
            catch (Exception e)
            {
                ControlUtils.ShowNotificationError(e.Message);
            }
        }

        /// <summary>
        /// Mirrors menuConcluirOrdemServico_Click with the same loaded fields, but calls
        /// LiberarOrdemServico. A false answer to the confirmation returns before anything is read.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Atendimento", ShowMask = true)]
        public void menuLiberarOrdemServico_Click(bool value)
        {
            try
            {
                if (!value)
                {
                    return;
                }

                var atendimentoVO = new AtendimentoVO();
                AtendimentoVO atendimento = GetAtendimentoSelecionado(ExpressionList.New(
                        () => atendimentoVO.Id,
                        () => atendimentoVO.Empresa.Id,
                        () => atendimentoVO.Estado,
                        () => atendimentoVO.Tipo,
                        () => atendimentoVO.OrdemServicoEstado
                    ));

                OrdemServicoBusiness.LiberarOrdemServico(atendimento, PageUtils.GetUsuarioLogado(Page));
                ControlUtils.ShowNotification("Ordem de serviço liberada.", icon: Icon.Accept, hideDelay: 3500);
                GridConsulta.ReloadGrid();
            }
            catch (Exception e)
            {
                ControlUtils.ShowNotificationError(e.Message);
            }
        }

        /// <summary>
        /// Starts a new attendance of type OrdemServico for the logged company and user and the
        /// vendor in txtVendedor, then opens it in Incluir mode. AbrirAtendimento throws unless the
        /// returned attendance is open, and that message is shown as an application error.
        /// </summary>
        private void menuNovoServico_Click(object sender, DirectEventArgs e)
        {
            try
            {
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
                EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);
                var vendedor = new VendedorVO();
                // Only the vendor id is requested. The variable is overwritten by whatever
                // GetEntity returns.
                vendedor = txtVendedor.GetEntity<VendedorVO>(ExpressionList.New(() => vendedor.Id));

                // The boolean argument is passed as false, the same value LiberacaoAceita passes
                // to DuplicarAtendimento.
                AtendimentoVO atendimento = AtendimentoBusiness.IniciarAtendimento(
                    empresa,
                    usuario,
                    vendedor,
                    false,
                    AtendimentoTipoEnum.OrdemServico
                );

                AbrirAtendimento(atendimento, OperacaoTipoEnum.Incluir);
            }
            catch (Exception eX)
            {
                ControlUtils.ShowApplicationError(eX.Message);
            }
        }

        /// <summary>
        /// Requires exactly one selected row. It loads that row's comanda and state from the view
        /// by the selected record id and opens windowComanda with the current comanda filled in,
        /// but only for an open attendance. The change itself is saved in
        /// btnConfirmarAlterarComanda_Click.
        /// </summary>
        private void menuAlterarComanda_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The cast uses as, so a selection model of another type would yield null here,
                // and the next line would fail with a null reference that is caught below.
                var rowSelectionModel = GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (rowSelectionModel.SelectedRows.Count != 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");
                }

                var atendimento = new AtendimentoVW();
                // DetachedCriteria.NewFromKeys builds the lookup from the row's SelectedRecordID
                // instead of from separate id and company values.
                atendimento = EntityUtils.GetEntityByCriteria(atendimento, ExpressionList.New(
                        () => atendimento.Comanda.Id,
                        () => atendimento.Comanda.Descricao,
                        () => atendimento.Estado
                        ), DetachedCriteria.NewFromKeys(atendimento, rowSelectionModel.SelectedRecordID));

                if (atendimento.Estado != AtendimentoEstadoEnum.Aberto)
                {
                    throw new Exception("Não é possível alterar a comanda de um atendimento que não está aberto.");
                }

                txtComanda.SearchEntity(atendimento.Comanda);
                windowComanda.Show();
                txtComanda.Focus();
            }
            catch (Exception eX)
            {
                ControlUtils.ShowApplicationError(eX.Message);
            }
        }

        /// <summary>
        /// Checks that the selection resolves to an attendance and that it is Aberto. It then opens
        /// the reason dialog in cancel mode with the attendance's primary key. The actual
        /// cancellation happens later, in FinalizarCancelar, when the dialog finishes.
        /// </summary>
        private void menuCancelar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                AtendimentoVO atendimento = GetAtendimentoSelecionado();
                if (atendimento == null)
                {
                    throw new Exception("É necessário selecionar um atendimento.");
                }

                if (atendimento.Estado != AtendimentoEstadoEnum.Aberto)
                {
                    throw new Exception("Não é possível cancelar um atendimento que não está aberto.");
                }

                ucDesistenciaMotivo.ShowAtendimento(atendimento.PrimaryKey, TipoOperacaoDesistenciaMotivoEnum.CancelamentoAtendimento);
            }
            catch (Exception eX)
            {
                ControlUtils.ShowApplicationError(eX.Message);
            }
        }

        /// <summary>
        /// Justification is allowed only in the Cancelado and CanceladoSemConclusao states; any
        /// other state, Aberto included, throws. Unlike the cancel handler, errors go to a
        /// notification built from the exception object.
        /// </summary>
        private void menuJustificar_Click(object sender, DirectEventArgs directEventArgs)
        {
            try
            {
                AtendimentoVO atendimento = GetAtendimentoSelecionado();
                if (atendimento == null)
                {
                    throw new Exception("É necessário selecionar um atendimento.");
                }

                if (atendimento.Estado != AtendimentoEstadoEnum.Cancelado && atendimento.Estado != AtendimentoEstadoEnum.CanceladoSemConclusao)
                {
                    throw new Exception("Só é possível justificar um atendimento Cancelado.");
                }

                ucDesistenciaMotivo.ShowAtendimento(atendimento.PrimaryKey, TipoOperacaoDesistenciaMotivoEnum.JustificarAtendimento);
            }
            catch (Exception e)
            {
                ControlUtils.ShowNotificationError(e);
            }
        }

        /// <summary>
        /// Chooses the print path by state. Aberto or Condicional prints the attendance itself in a
        /// tab of GridConsulta. Any other state looks up the linked sale and opens the sale
        /// impressions page. For example, an attendance in another state whose sale is Cancelada
        /// stops with "Esta venda está cancelada.", and one with no sale stops earlier with the
        /// "não possui venda" message.
        /// </summary>
        private void menuImprimirAtendimento_Click(object sender, DirectEventArgs e)
        {
            try
            {
                AtendimentoVO atendimento = GetAtendimentoSelecionado();

                if (atendimento == null)
                {
                    throw new Exception("É necessário selecionar um atendimento.");
                }

                if (atendimento.Estado == AtendimentoEstadoEnum.Aberto || atendimento.Estado == AtendimentoEstadoEnum.Condicional)
                {
                    PelnoDex.Web.Relatorios.Operacoes.Atendimento.AtendimentoReportUtils.PrintAtendimentoTab(
                        Page,
                        GridConsulta.TabPanel.ClientID,
                        atendimento
                    );
                }
                else
                {
                    var venda = new VendaVO();

                    // The sale is matched on the attendance id together with the attendance's
                    // company id, the same pair GetAtendimentoSelecionado uses to identify an
                    // attendance.
                    venda = EntityUtils.GetEntityByCriteria(venda, ExpressionList.New(
                            () => venda.Id,
                            () => venda.Atendimento.Id,
                            () => venda.Empresa.Id,
                            () => venda.Estado
                        ), DetachedCriteria.New(
                            () => venda.Atendimento.Id == atendimento.Id,
                            () => venda.Atendimento.Empresa.Id == atendimento.Empresa.Id
                        ));
                    if (venda == null)
                    {
                        throw new Exception("O atendimento não esta aberto e não possui venda.");
                    }

                    if (venda.Estado == VendaEstadoEnum.Cancelada)
                    {
                        throw new Exception("Esta venda está cancelada.");
                    }

                    string pageUrl = "~/Operacoes/Impressoes/Atendimento/FrmVendaImpressoes.aspx";
                    // Both the sale's primary key and the "True" flag are passed through
                    // EncryptUtils.Encrypt before they go into the query string of the impressions
                    // page.
                    QueryStringArray queryString = QueryStringArray.New(
                        QueryString.New("VendaPrimaryKey", EncryptUtils.Encrypt(venda.PrimaryKey)),
                        QueryString.New("ExibirApenasImpressoes", EncryptUtils.Encrypt(true.ToString()))
                    );

                    WMImpressoes.AbrirPaginaImpressoes(Page, "Impressões de Venda", GridConsulta.TabPanel.ClientID, pageUrl, queryString);
                }
            }
            catch (Exception eX)
            {
                // Errors here are shown in a message box built from the exception, while most
                // other handlers show a notification or an application error.
                ControlUtils.ShowMessageBox(eX);
            }
        }

        /// <summary>
        /// Callback for the clone confirmation. A false answer returns; otherwise exactly one row
        /// must be selected, with separate messages for none and for several. It then clears the
        /// release control and starts its verification. The page's VerificarLiberacoes and
        /// LiberacaoAceita handlers, bound in Page_Load, add the releases and build the copy.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Atendimento")]
        public void menuDuplicarAtendimento_Click(bool result)
        {
            try
            {
                if (!result)
                {
                    return;
                }

                // The same one-row check is repeated in LiberacaoAceita because that handler runs
                // in a later request, after the releases are answered.
                if (GridConsulta.GetSelectedCount < 1)
                {
                    throw new Exception("É necessário selecionar um linha do grid!");
                }

                if (GridConsulta.GetSelectedCount > 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");
                }


                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception eX)
            {
                ControlUtils.ShowNotificationError(eX, null);
            }
        }

        /// <summary>
        /// Runs on every request, postbacks included. Event subscriptions do not survive between
        /// requests in ASP.NET, so each one here is attached again every time, and the grids raise
        /// their preparation events against these handlers.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // These two subscriptions drive the clone flow: verification adds the releases, and
            // acceptance performs the duplication.
            OperacaoLiberacaoControl.LiberacaoAceita += LiberacaoAceita;
            OperacaoLiberacaoControl.VerificarLiberacoes += VerificarLiberacoes;
            // Hidden fields declared in the markup are given to the release control, for its keys
            // and for its grid's pre-filters.
            OperacaoLiberacaoControl.HiddenLiberacaoKey = hiddenLiberacaoKeys;
            OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = hiddenLiberacaoPreFilters;

            this.Atendimento = new AtendimentoVW();
            // GridConsulta is given the outer master, the Master of WMGenericDefault, not
            // WMGenericDefault itself.
            GridConsulta.Master = Master.Master;
            GridConsulta.PrepareGrid += GridConsultaPrepareGrid;
            // The main grid pages 50 rows at a time. The item grids below turn pagination off.
            GridConsulta.GridPanel.SetPageLimit(50);
            GridConsulta.PrepareGridFilters += GridConsultaPrepareGridFilters;
            GridConsulta.GridPanel.HiddenPreFilters = HiddenPreFilters;

            var vendedor = new VendedorVO();
            // The vendor search shows its name in txtVendedorNome and opens the vendor
            // registration page for lookups. Its TextKey is later passed to the balcão tab by
            // AbrirAtendimento.
            txtVendedor.SetDataColumn(() => vendedor);
            txtVendedor.DefaultTextControl = txtVendedorNome;
            txtVendedor.ConsultaUrl = "~/Cadastros/Atendimento/FrmCad_Vendedor.aspx";
            txtVendedor.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtVendedor.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // The key extra parameter is added so key-down events carry the pressed key, and focus
            // then moves on to btnConfirmarAcesso.
            txtSenha.DirectEvents.KeyDown.ExtraParams.Add(ControlUtils.GetKeyExtraParameter());
            txtSenha.NextComponentFocus = btnConfirmarAcesso;

            var comanda = new ComandaVW();
            txtComanda.SetDataColumn(() => comanda);
            // Only Id and Descricao are requested when a comanda is picked. The confirm handler
            // asks again for Atendimento.Id so it can test whether the comanda is free.
            txtComanda.ExpressionList = ExpressionList.New(
                    () => comanda.Id,
                    () => comanda.Descricao
                );
            // A null pre-filter is placed on Atendimento. The confirm handler still rejects any
            // comanda whose Atendimento is not null, so a taken comanda is refused even if it is
            // chosen.
            txtComanda.AddPreFilter(() => comanda.Atendimento, null);
            txtComanda.DefaultTextControl = txtComandaDescricao;
            txtComanda.ConsultaUrl = "~/Cadastros/Atendimento/FrmCad_Comanda.aspx";
            txtComanda.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtComanda.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            txtComanda.NextComponentFocus = btnConfirmarAlterarComanda;

            btnConfirmarAlterarComanda.DirectClick += btnConfirmarAlterarComanda_Click;
            // Voltar hides windowComanda on the client without a server round trip.
            btnVoltarAlterarComanda.Listeners.Click.Handler += ExtHelper.Hide(windowComanda);

            //Produtos    
            GridConsulta.GetOperacaoVO += GetOperacaoVO;
            // Both item grids get their preparation handlers and hidden pre-filter fields on every
            // request, just like the main grid.
            UcGridAtendimentoItens.PrepareGrid += GridAtendimentoItens_PrepareGrid;
            UcGridAtendimentoItens.HiddenPreFilters = GridAtendimentoItensHiddenPreFilters;
            UcGridAtendimentoItens.HasPageId = false;

            //Serviços
            UcGridServicoItens.PrepareGrid += GridServicoItens_PrepareGrid;
            UcGridServicoItens.HiddenPreFilters = GridServicoItensHiddenPreFilters;
            UcGridServicoItens.HasPageId = false;

            // On the first render the consult panel stays hidden until a vendor is confirmed, and
            // DoConfirmarAcessoClick is what shows it. The Serviços tab strip is hidden as well.
            if (!IsPostBack)
            {
                panelConsulta.Hide();                
                TabPanelGridInfo.HideTabStripItem(PnlServicoItem);
            }
        }

        /// <summary>
        /// Supplies GridConsulta with the operation of the single selected row. With no rows,
        /// several rows or any load failure, it shows a message box and returns null instead of
        /// throwing, so callers receive null rather than an exception.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            OperacaoVO operacao;

            try
            {
                var rowSelectionModel = GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (rowSelectionModel.SelectedRows.Count < 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                if (rowSelectionModel.SelectedRows.Count > 1)
                {
                    throw new Exception("Selecione apenas uma linha do grid.");
                }

                var atendimentoVW = new AtendimentoVW();
                // Only the Operacao property is loaded from the view, keyed by the selected record
                // id.
                AtendimentoVW atendimento = EntityUtils.GetEntityByCriteria(atendimentoVW,
                    ExpressionList.New(
                        () => atendimentoVW.Operacao
                        ),
                    DetachedCriteria.NewFromKeys(atendimentoVW, rowSelectionModel.SelectedRecordID)
                );

                operacao = atendimento.Operacao;
            }
            catch (Exception eX)
            {
                ControlUtils.ShowMessageBox(eX.Message);
                operacao = null;
            }

            return operacao;
        }

        /// <summary>
        /// Checks that a comanda was chosen and that it is free, focusing the field on either
        /// failure. It then re-reads the selected attendance and checks again that it is Aberto,
        /// because its state may have changed since the window opened in an earlier request. Only
        /// the Comanda property is saved, then the grid reloads and the window closes.
        /// </summary>
        private void btnConfirmarAlterarComanda_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var comanda = new ComandaVW();
                comanda = txtComanda.GetEntity<ComandaVW>(ExpressionList.New(
                        () => comanda.Id,
                        () => comanda.Atendimento.Id
                        ));

                if (comanda == null)
                {
                    txtComanda.Focus();
                    throw new Exception("É necessário selecionar uma comanda.");
                }

                if (comanda.Atendimento != null)
                {
                    txtComanda.Focus();
                    throw new Exception("É necessário selecionar uma comanda livre.");
                }

                var atendimento = new AtendimentoVO();
                AtendimentoVO atendimentoCliente = GetAtendimentoSelecionado(ExpressionList.New(
                        () => atendimento.Id,
                        () => atendimento.Empresa.Id,
                        () => atendimento.Comanda.Id,
                        () => atendimento.Estado
                        ));

                if (atendimentoCliente.Estado != AtendimentoEstadoEnum.Aberto)
                {
                    throw new Exception("Não é possível alterar a comanda de um atendimento que não está aberto.");
                }

                atendimentoCliente.Comanda = comanda;
                // SaveSingleOperation is given just the Comanda expression, so only that field is
                // written for this attendance.
                EntityUtils.SaveSingleOperation(atendimentoCliente, () => atendimentoCliente.Comanda);
                GridConsulta.ReloadGrid();
                windowComanda.Hide();
            }
            catch (Exception eX)
            {
                ControlUtils.ShowApplicationError(eX.Message);
            }
        }

        /// <summary>
        /// Loads the vendor's id, password and name from txtVendedor and checks the typed password
        /// with VendedorBusiness.IsVendedorAutenticado. On success it applies the vendor scoping
        /// and reloads the grid. Otherwise the window stays open and focus returns to the password
        /// box. The DirectEventArgs are passed on so DoConfirmarAcessoClick can read the vendor
        /// filter's client value.
        /// </summary>
        public void btnConfirmarAcesso_Click(object sender, DirectEventArgs e)
        {
            UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
            var vendedor = new VendedorVO();
            
            vendedor = txtVendedor.GetEntity<VendedorVO>(ExpressionList.New(
                    () => vendedor.Id,
                    () => vendedor.Senha,
                    () => vendedor.PessoaFisica.Pessoa.NomeRazao
                ));

            string senha = txtSenha.Text;
            
            AtendimentoVW atendimento = Atendimento;

            if (VendedorBusiness.IsVendedorAutenticado(vendedor, senha))
            {
                DoConfirmarAcessoClick(usuario, vendedor, e);

                GridConsulta.ReloadGrid();
            }
            else
            {
                txtSenha.Focus();
                ControlUtils.ShowApplicationError("Vendedor não autenticado, senha incorreta.");
            }
        }

        /// <summary>
        /// Hides the vendor window, scopes the grid to the vendor and shows panelConsulta. Users
        /// without the "any vendor" preference get a fixed pre-filter on Vendedor.Id. Users with it
        /// get the editable Vendedor filter filled in: after a button click this happens only when
        /// the filter sent an empty key, so a vendor already chosen there is kept. When e is null,
        /// on the first-load preference path, the filter is always filled in.
        /// </summary>
        private void DoConfirmarAcessoClick(UsuarioVO usuario, VendedorVO vendedor, DirectEventArgs e = null)
        {
            windowVendedor.Hide();

            if (!PreferenciaUsuarioAtendimentoBusiness.IsVisualizarAtendimentoDeQualquerVendedor(PageUtils.GetEmpresaLogada(Page), usuario))
            {
                var atendimento = new AtendimentoVW();
                GridConsulta.AddPreFilter(() => atendimento.Vendedor.Id, vendedor.Id);
            }
            else
            {
                // The lookup depends on GridConsultaPrepareGridFilters having added this filter
                // under the same preference condition. Both branches call
                // IsVisualizarAtendimentoDeQualquerVendedor with the same company and user.
                Filter filter = GridConsulta.GridPanel.SearchConfig.FiltersByName[VENDEDOR_FILTER_NAME];

                if (e != null)
                {
                    // The value comes from the raw client expression "<filter
                    // id>.Entity.DefaultId", attached to btnConfirmarAcesso in
                    // GridConsultaPrepareGridFilters.
                    string stringVendedorKey = e.ExtraParams[VENDEDOR_FILTER_NAME];

                    if (StringUtils.IsEmpty(stringVendedorKey))
                    {
                        filter.Control.Cast<PEntitySearchField>().SearchEntity(vendedor);
                        // The filter value becomes a one-element string array holding the
                        // formatted vendor id. That element is also added as an initial base
                        // parameter under the filter's key, so the very first load is already
                        // filtered by the vendor.
                        filter.Value = new string[] { FormaterUtils.FormatInteger(vendedor.Id) };
                        GridConsulta.GridPanel.InitialBaseParam.Add(new Parameter(filter.FilterKey, FormaterUtils.FormatString(((object[]) filter.Value).First())));
                    }
                }
                else
                {
                    filter.Control.Cast<PEntitySearchField>().SearchEntity(vendedor);
                    filter.Value = new string[] { FormaterUtils.FormatInteger(vendedor.Id) };
                    GridConsulta.GridPanel.InitialBaseParam.Add(new Parameter(filter.FilterKey, FormaterUtils.FormatString(((object[]) filter.Value).First())));
                }
            }
            panelConsulta.Show();
        }

        /// <summary>
        /// Called when the reason dialog finishes a cancellation. It re-reads the selected
        /// attendance, cancels its linked sale first if one exists (matched by attendance id and
        /// company), then marks the attendance Cancelado with the current time and user. Only those
        /// three fields are saved, and the grid is reloaded.
        /// </summary>
        private void FinalizarCancelar(TipoOperacaoDesistenciaMotivoEnum tipoOperacaoDesistenciaMotivo)
        {
            UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
            AtendimentoVO atendimento = GetAtendimentoSelecionado();

            var venda = new VendaVO();
            // The sale is loaded with its operation, its own invoice number and state,
            // IsRetirarItem and date, and that object is passed to VendaBusiness.CancelarVenda.
            venda = EntityUtils.GetEntityByCriteria(venda, ExpressionList.New(
                    () => venda.Id,
                    () => venda.Empresa.Id,
                    () => venda.Atendimento.Id,
                    () => venda.Atendimento.Empresa.Id,
                    () => venda.Atendimento.IsRetirarItem,
                    () => venda.Operacao.Id,
                    () => venda.Operacao.Empresa.Id,
                    () => venda.NotaFiscalPropria.Numero,
                    () => venda.NotaFiscalPropria.Estado,
                    () => venda.Estado,
                    () => venda.Data
                ), DetachedCriteria.New(
                    () => venda.Atendimento.Id == atendimento.Id,
                    () => venda.Atendimento.Empresa.Id == atendimento.Empresa.Id
                ));

            if (venda != null)
            {
                VendaBusiness.CancelarVenda(usuario, venda);
            }

            atendimento.Estado = AtendimentoEstadoEnum.Cancelado;
            // DateTime.Now records the server's local time, not UTC.
            atendimento.DataHoraCancelamento = DateTime.Now;
            atendimento.UsuarioCancelamento = usuario;

            EntityUtils.SaveSingleOperation(atendimento, () => atendimento.Estado, () => atendimento.DataHoraCancelamento, () => atendimento.UsuarioCancelamento);

            ControlUtils.ShowNotification("Atendimento Cancelado com sucesso", icon: Icon.Accept, hideDelay: 3500);
            GridConsulta.ReloadGrid();
        }

        /// <summary>
        /// Only notifies and reloads the grid. No record is written in this handler.
        /// </summary>
        private void FinalizarJustificar(TipoOperacaoDesistenciaMotivoEnum tipoOperacaoDesistenciaMotivo)
        {
            ControlUtils.ShowNotification("Atendimento Justificado com sucesso", icon: Icon.Accept, hideDelay: 3500);
            GridConsulta.ReloadGrid();
        }

        /// <summary>
        /// Handler for the release control's verification. It always adds the duplicate-attendance
        /// release for the selected attendance, and adds a second discount release with action
        /// "Clonar" only when DescontoValorTotal is above zero. For example, a total discount of
        /// 5.00 yields two releases, and a total of 0 yields one.
        /// </summary>
        private void VerificarLiberacoes()
        {
            var atendimentoVO = new AtendimentoVO();
            // The fields loaded include both discount values, the net total and the date and time.
            // These are what the release business methods receive.
            AtendimentoVO atendimentoCliente = GetAtendimentoSelecionado(ExpressionList.New(
                    () => atendimentoVO.Id,
                    () => atendimentoVO.Empresa.Id,
                    () => atendimentoVO.DescontoValor,
                    () => atendimentoVO.DescontoProdutoValor,
                    () => atendimentoVO.ValorTotalLiquido,
                    () => atendimentoVO.DataHora
                ));

            OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.DuplicarAtendimento(atendimentoCliente));

            if (atendimentoCliente != null && atendimentoCliente.DescontoValorTotal > 0)
            {
                OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.OperacaoSobreAtendimentoComDesconto(atendimentoCliente, "Clonar"));
            }
        }

        /// <summary>
        /// Runs once the releases are accepted. It checks again for one selected row, loads the
        /// source attendance's id, company, client, vendor and type, and requires the company's
        /// general consumer client. It then duplicates the attendance for the current vendor in
        /// txtVendedor and opens the copy in Editar mode, so the copy must come back open or
        /// AbrirAtendimento throws.
        /// </summary>
        private void LiberacaoAceita()
        {
            try
            {
                if (GridConsulta.GetSelectedCount < 1)
                {
                    throw new Exception("É necessário selecionar um linha do grid!");
                }

                if (GridConsulta.GetSelectedCount > 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");
                }

                var atendimentoVO = new AtendimentoVO();
                AtendimentoVO atendimentoCliente = GetAtendimentoSelecionado(ExpressionList.New(
                        () => atendimentoVO.Id,
                        () => atendimentoVO.Empresa.Id,
                        () => atendimentoVO.Cliente.Id,
                        () => atendimentoVO.Vendedor.Id,
                        () => atendimentoVO.Tipo
                    ));
                
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
                EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);
                // Without a general consumer client configured for the company, the clone stops
                // here with a configuration message.
                ClienteVW clienteConsumidor = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(empresa);

                if (clienteConsumidor == null)
                {
                    throw new Exception("É necessário configurar um Cliente Consumidor para iniciar atendimentos.");
                }

                // GetEntity is called without an expression list here, unlike the other vendor
                // reads on this page.
                VendedorVO vendedor = txtVendedor.GetEntity<VendedorVO>();

                AtendimentoVO atendimento = AtendimentoBusiness.DuplicarAtendimento(empresa, usuario, clienteConsumidor, vendedor, atendimentoCliente, false);

                AbrirAtendimento(atendimento, OperacaoTipoEnum.Editar);
            }
            catch (Exception eX)
            {
                ControlUtils.ShowApplicationError(eX.Message);
            }
        }

        /// <summary>
        /// Refuses a null or non-open attendance, then builds a client call to addTabById that
        /// opens FrmAtendimentoBalcao.aspx in GridConsulta's tab panel. The placeholders are: {0}
        /// tab panel client id, {1} attendance id used in the tab id and title, {2} vendor TextKey,
        /// {3} attendance primary key, {4} an empty status label id, {5} grid client id, and {6}
        /// the operation type as a string. Doubled braces emit the literal braces of the object.
        /// For example, id 1523 gives tab id 'atendimento:1523' and title 'Atendimento - 1523'.
        /// </summary>
        private void AbrirAtendimento(AtendimentoVO atendimento, OperacaoTipoEnum operacaoTipo = OperacaoTipoEnum.Editar)
        {
            if (atendimento == null)
            {
                throw new Exception("É necessário selecionar um atendimento.");
            }

            if (atendimento.Estado != AtendimentoEstadoEnum.Aberto)
            {
                throw new Exception("O atendimento não esta aberto.");
            }

            string script = string.Format("addTabById('{0}', 'atendimento:{1}', 'Atendimento - {1}', 'FrmAtendimentoBalcao.aspx', true, false, {{ TabId : '{0}', VendedorKeys:'{2}', AtendimentoKeys:'{3}', LblStatusId:'{4}', GridId : '{5}', OperacaoTipo : '{6}' }});", GridConsulta.TabPanel.ClientID, atendimento.Id, txtVendedor.TextKey, atendimento.PrimaryKey, "", GridConsulta.GridPanel.ClientID, EnumUtils.GetValueAsString(operacaoTipo));
            ControlUtils.Call(script);
        }

        /// <summary>
        /// Reads the selection in two steps. First it takes the id and company id of the grid's
        /// selected row from the view. Then it loads the AtendimentoVO with that pair, fetching
        /// only the requested fields, which by default are id, company and state. Callers pass
        /// their own field lists so each action loads just what it uses.
        /// </summary>
        private AtendimentoVO GetAtendimentoSelecionado(ICollection<Expression<Func<object>>> expressionList = null)
        {
            var atendimentoVW = new AtendimentoVW();
            atendimentoVW = GridConsulta.GetSelectedEntity<AtendimentoVW>(ExpressionList.New(
                    () => atendimentoVW.Id,
                    () => atendimentoVW.Empresa.Id
                ));
            var atendimentoVO = new AtendimentoVO();

            if (expressionList == null)
            {
                expressionList = ExpressionList.New(
                        () => atendimentoVO.Id,
                        () => atendimentoVO.Empresa.Id,
                        () => atendimentoVO.Estado
                    );
            }

            // The criteria match on both id and company id, so the same id under another company
            // is never picked up.
            AtendimentoVO atendimentoCliente = EntityUtils.GetEntityByCriteria(atendimentoVO, expressionList, DetachedCriteria.New(
                    () => atendimentoVO.Id == atendimentoVW.Id,
                    () => atendimentoVO.Empresa.Id == atendimentoVW.Empresa.Id
                ));

            return atendimentoCliente;
        }

        /// <summary>
        /// Defines the main grid's filters. A hidden pre-filter fixes the company to the logged
        /// one, and the visible filters follow, some only with the Entrega, CRM or Mobile modules
        /// or with order-of-service permission. On a first load, if the user's preference names a
        /// default vendor, that vendor fills txtVendedor and is applied through
        /// DoConfirmarAcessoClick without a password, and the grid reloads when ready.
        /// </summary>
        private void GridConsultaPrepareGridFilters()
        {
            var atendimento = new AtendimentoVW();

            GridConsulta.GridPanel.InitFilters(atendimento, false);

            EmpresaVW empresa = PageUtils.GetEmpresaVWLogada(Page);
            UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);

            //Form Filters
            GridConsulta.GridPanel.AddPreFilter(() => atendimento.Empresa.Id, empresa.Id, true);
            GridConsulta.GridPanel.AddFilter(() => atendimento.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            GridConsulta.GridPanel.AddFilter(() => atendimento.Id, "Atendimento", true);

            if (PreferenciaUsuarioAtendimentoBusiness.IsVisualizarAtendimentoDeQualquerVendedor(PageUtils.GetEmpresaLogada(Page), usuario))
            {
                // The vendor filter exists only for users who may see every vendor's attendances,
                // which is the same condition DoConfirmarAcessoClick tests before looking it up by
                // name.
                Filter filter = GridConsulta.GridPanel.AddFilter(() => atendimento.Vendedor, VENDEDOR_FILTER_NAME, true, null, VENDEDOR_FILTER_NAME, false, null, true);
                if (!IsPostBack)
                {
                    string key = filter.Control.Cast<PEntitySearchField>().ClientID;
                    // ParameterMode.Raw sends the string as a JavaScript expression evaluated on
                    // the client, so btnConfirmarAcesso posts whatever vendor is currently chosen
                    // in the filter field. The parameter is attached only on the first render.
                    btnConfirmarAcesso.DirectEvents.Click.ExtraParams.Add(new Parameter(VENDEDOR_FILTER_NAME, string.Format("{0}.Entity.DefaultId", key), ParameterMode.Raw));
                }
            }

            GridConsulta.GridPanel.AddFilter(() => atendimento.Cliente, "Cliente", true);
            GridConsulta.GridPanel.AddFilter(() => atendimento.Cliente.Pessoa.NomeRazao, "Nome/Razão", true);
            GridConsulta.GridPanel.AddFilter(() => atendimento.Comprador, "Comprador", true);

            // Delivery filters are extra filters and appear only when the company's modules
            // include "Entrega".
            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("Entrega"))
            {
                GridConsulta.GridPanel.AddFilterExtra(() => atendimento.Entregador, "Entregador", true);
                GridConsulta.GridPanel.AddFilterExtra(() => atendimento.Veiculo, "Veículo", true, null, null, false, false);
                GridConsulta.GridPanel.AddFilterExtra(() => atendimento.HasEntrega, "Entrega?", false);
            }

            //CRM
            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("CRM"))
            {
                GridConsulta.GridPanel.AddFilterExtra(() => atendimento.CanalVenda, "Canal de Venda", true);
            }

            GridConsulta.GridPanel.AddFilter(() => atendimento.DataHora, OperatorEnum.Between, "Data");            
            // The Estado filter starts at Aberto, so the list first shows open attendances.
            GridConsulta.GridPanel.AddFilter(() => atendimento.Estado, "Estado", false, new object[] { AtendimentoEstadoEnum.Aberto });

            // The same permission check as the menu and the columns, so OS filters appear only
            // alongside the OS columns.
            if (OrdemServicoBusiness.HasPermission(empresa, true))
            {
                GridConsulta.GridPanel.AddFilter(() => atendimento.Tipo, "Tipo", false);
                GridConsulta.GridPanel.AddFilterExtra(() => atendimento.OrdemServicoEstado, "O S Estado", false);

                // Each of the 15 custom OS fields becomes an extra filter only when its
                // AtivoCampoN flag is true, captioned with its DescricaoCampoN. A null
                // configuration adds none. The same flags decide the OS columns in
                // GridConsultaPrepareGrid.
                OrdemServicoCampoVO ordemServicoCampo = OrdemServicoBusiness.GetOrdemServicoCampo(empresa);

                if (ordemServicoCampo != null)
                {
                    if (ordemServicoCampo.AtivoCampo1)
                    {
                        GridConsulta.GridPanel.AddFilterExtra(() => atendimento.OsCampo1, ordemServicoCampo.DescricaoCampo1, false);
                    }

                    if (ordemServicoCampo.AtivoCampo2)
                    {
                        GridConsulta.GridPanel.AddFilterExtra(() => atendimento.OsCampo2, ordemServicoCampo.DescricaoCampo2, false);
                    }

                    if (ordemServicoCampo.AtivoCampo3)
                    {
                        GridConsulta.GridPanel.AddFilterExtra(() => atendimento.OsCampo3, ordemServicoCampo.DescricaoCampo3, false);
                    }

                    if (ordemServicoCampo.AtivoCampo4)
                    {
                        GridConsulta.GridPanel.AddFilterExtra(() => atendimento.OsCampo4, ordemServicoCampo.DescricaoCampo4, false);
                    }

                    if (ordemServicoCampo.AtivoCampo5)
                    {
                        GridConsulta.GridPanel.AddFilterExtra(() => atendimento.OsCampo5, ordemServicoCampo.DescricaoCampo5, false);
                    }

                    if (ordemServicoCampo.AtivoCampo6)
                    {
                        GridConsulta.GridPanel.AddFilterExtra(() => atendimento.OsCampo6, ordemServicoCampo.DescricaoCampo6, false);
                    }

                    if (ordemServicoCampo.AtivoCampo7)
                    {
                        GridConsulta.GridPanel.AddFilterExtra(() => atendimento.OsCampo7, ordemServicoCampo.DescricaoCampo7, false);
                    }

                    if (ordemServicoCampo.AtivoCampo8)
                    {
                        GridConsulta.GridPanel.AddFilterExtra(() => atendimento.OsCampo8, ordemServicoCampo.DescricaoCampo8, false);
                    }

                    if (ordemServicoCampo.AtivoCampo9)
                    {
                        GridConsulta.GridPanel.AddFilterExtra(() => atendimento.OsCampo9, ordemServicoCampo.DescricaoCampo9, false);
                    }

                    if (ordemServicoCampo.AtivoCampo10)
                    {
                        GridConsulta.GridPanel.AddFilterExtra(() => atendimento.OsCampo10, ordemServicoCampo.DescricaoCampo10, false);
                    }

                    if (ordemServicoCampo.AtivoCampo11)
                    {
                        GridConsulta.GridPanel.AddFilterExtra(() => atendimento.OsCampo11, ordemServicoCampo.DescricaoCampo11, false);
                    }

                    if (ordemServicoCampo.AtivoCampo12)
                    {
                        GridConsulta.GridPanel.AddFilterExtra(() => atendimento.OsCampo12, ordemServicoCampo.DescricaoCampo12, false);
                    }

                    if (ordemServicoCampo.AtivoCampo13)
                    {
                        GridConsulta.GridPanel.AddFilterExtra(() => atendimento.OsCampo13, ordemServicoCampo.DescricaoCampo13, false);
                    }

                    if (ordemServicoCampo.AtivoCampo14)
                    {
                        GridConsulta.GridPanel.AddFilterExtra(() => atendimento.OsCampo14, ordemServicoCampo.DescricaoCampo14, false);
                    }

                    if (ordemServicoCampo.AtivoCampo15)
                    {
                        GridConsulta.GridPanel.AddFilterExtra(() => atendimento.OsCampo15, ordemServicoCampo.DescricaoCampo15, false);
                    }
                }
            }

            // With CRM, the situation and its observation become extra filters through the
            // AtendimentoSituacaoLog path.
            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("CRM"))
            {
                GridConsulta.GridPanel.AddFilterExtra(() => atendimento.AtendimentoSituacaoLog.AtendimentoSituacao, "Situação");
                GridConsulta.GridPanel.AddFilterExtra(() => atendimento.AtendimentoSituacaoLog.Observacao, "Situação Obs");
            }

            // The Mobile filters match the Mobile Cod column added in GridConsultaPrepareGrid
            // under the same module check.
            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("Mobile"))
            {
                GridConsulta.GridPanel.AddFilter(() => atendimento.IdOrigemMobile, "Mobile Cod", false);
                GridConsulta.GridPanel.AddFilter(() => atendimento.IsMobile, "Mobile?", false);
            }

            EmpresaUtils.ControleGridUsuarioPorEmpresa(GridConsulta.GridPanel);

            // The preference vendor is applied only on a first load. On postbacks the vendor
            // scoping stays as it was set in earlier requests.
            if (!IsPostBack)
            {
                panelConsulta.Hide();

                VendedorVO vendedorVO = PreferenciaUsuarioAtendimentoBusiness.GetAtendimentoVendedor(PageUtils.GetEmpresaLogada(Page), usuario);
                if (vendedorVO != null)
                {
                    txtVendedor.SearchEntity(vendedorVO);

                    DoConfirmarAcessoClick(usuario, vendedorVO);

                    // The store's AutoLoad is false, set in GridConsultaPrepareGrid, so the grid
                    // loads only when asked. This requests that load for the preference vendor.
                    GridConsulta.GridPanel.ReloadOnReadyEnd();
                }
            }
        }

        /// <summary>
        /// Builds the main grid on AtendimentoVW: ordered by Id descending, paginated, not
        /// auto-loaded, rendered client-side, with a selection-change hook named
        /// "atendimentoSelect". Icon columns for delivery, partial billing, returned, attachments
        /// and cancel justification use conditional image renderers. The module and permission
        /// checks repeat those in the filters, so every optional filter has its column.
        /// </summary>
        private void GridConsultaPrepareGrid(ConsultaEventArgs args)
        {
            var atendimento = new AtendimentoVW();

            EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);

            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => atendimento.Id);
            args.GridPanel.HasPagination = true;
            // With AutoLoad off, nothing is fetched until a vendor is confirmed or a reload is
            // requested, which keeps the grid empty while panelConsulta is hidden.
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.SearchConfig.UseClientSideRenderer = true;
            args.GridPanel.SetMultiSelectionSelectionChange("atendimentoSelect");

            bool permissaoOrdenServico = OrdemServicoBusiness.HasPermission(empresa, true);

            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("Entrega"))
            {
                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => atendimento.HasEntrega, new ColumnMetaData
                {
                    Sortable = true,
                    Header = "",
                    ConfigLabel = "Entrega?",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-DeliveryGrid"))
                });
            }

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => atendimento.FaturamentoParcial, new ColumnMetaData
            {
                Sortable = false,
                ConfigLabel = "Faturamento Parcial",
                Header = "",
                Width = 25,
                Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-confirmar-faturamento"))
            });

            // The Retornado icon is driven by UsuarioRetornado.Id rather than by a flag.
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => atendimento.UsuarioRetornado.Id, new ColumnMetaData
            {
                Sortable = false,
                ConfigLabel = "Retornado",
                Header = "",
                Width = 25,
                Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-Return"))
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => atendimento.Empresa.Id, new ColumnMetaData
            {
                Alignment = Alignment.Center,
                Header = "Empresa",
                Width = 75,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => atendimento.Id, new ColumnMetaData
            {
                Alignment = Alignment.Center,
                Header = "Atendimento",
                Width = 120,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => atendimento.Tipo, new ColumnMetaData
            {
                Header = "Tipo",
                Width = 110,
                Renderer = new EnumRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => atendimento.Vendedor.Id, new ColumnMetaData
            {
                Alignment = Alignment.Center,
                Width = 100,
                Header = VENDEDOR_FILTER_NAME,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => atendimento.Estado, new ColumnMetaData
            {
                Header = "Estado",
                Width = 100,
                Renderer = new EnumRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => atendimento.Cliente.Id, new ColumnMetaData
            {
                Alignment = Alignment.Center,
                Width = 90,
                Header = "Cliente",
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => atendimento.Cliente.Pessoa.NomeRazao, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Width = 285,
                Header = "Nome",
                Renderer = new TextRenderer()
            });

            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("Mobile"))
            {
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => atendimento.IdOrigemMobile, new ColumnMetaData
                {
                    Alignment = Alignment.Center,
                    Header = "Mobile Cod",
                    Width = 100
                });
            }

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => atendimento.Comprador, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Width = 200,
                Header = "Comprador",
                Renderer = new TextRenderer()
            });

            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("CRM"))
            {
                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => atendimento.CanalVenda.Descricao, new ColumnMetaData
                {
                    Width = 150,
                    Header = "Canal Venda",
                    Renderer = new TextRenderer()
                });
            }

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => atendimento.Comanda.Id, new ColumnMetaData
            {
                Alignment = Alignment.Center,
                Header = "Comanda",
                Width = 100,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => atendimento.DataHora, new ColumnMetaData
            {
                Alignment = Alignment.Center,
                Header = "Data",
                Width = 80,
                Renderer = new DateRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => atendimento.Hora, new ColumnMetaData
            {
                Alignment = Alignment.Center,
                Header = "Hora",
                Width = 80,
                Renderer = new TimeRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => atendimento.ValorTotalLiquido, new ColumnMetaData
            {
                Alignment = Alignment.Center,
                Header = "Valor",
                Width = 100,
                Renderer = new DoubleRenderer()
            });

            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("CRM"))
            {
                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => atendimento.AtendimentoSituacaoLog.AtendimentoSituacao.Descricao, new ColumnMetaData
                {
                    Header = "Situação",
                    Width = 100,
                    Renderer = new TextRenderer(),
                });
            }

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => atendimento.PrimeiroAnexo, new ColumnMetaData
            {
                Sortable = false,
                ConfigLabel = "Anexos",
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-Camera"))
            });

            // The justification icon carries a custom tooltipService entry,
            // "DesistenciaMotivoAtendimento", passed as a plain value.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => atendimento.JustificativaCancelamento, new ColumnMetaData
            {
                Sortable = false,
                ConfigLabel = "Just. Cancelamento",
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-justificar")),
                CustomConfig = new List<ConfigItem>
                {
                    new ConfigItem("tooltipService", "DesistenciaMotivoAtendimento", ParameterMode.Value)
                }
            });

            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("CRM"))
            {
                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => atendimento.AtendimentoSituacaoLog.Observacao, new ColumnMetaData
                {
                    Header = "Situação Obs.",
                    Width = 300,
                    Renderer = new TextRenderer()
                });
            }

            // The flag computed at the top of the method gates the OS state column and the custom
            // OS columns.
            if (permissaoOrdenServico)
            {
                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => atendimento.OrdemServicoEstado, new ColumnMetaData
                {
                    Alignment = Alignment.Center,
                    Header = "O S Estado",
                    Width = 95,
                    Renderer = new EnumRenderer()
                });

                // Each active custom OS field gets a 150-wide text column headed by its configured
                // description. Inactive fields and a null configuration add nothing.
                OrdemServicoCampoVO ordemServicoCampo = OrdemServicoBusiness.GetOrdemServicoCampo(empresa);
                if (ordemServicoCampo != null)
                {
                    if (ordemServicoCampo.AtivoCampo1)
                    {
                        ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => atendimento.OsCampo1, new ColumnMetaData
                        {
                            Header = ordemServicoCampo.DescricaoCampo1,
                            Width = 150,
                            Renderer = new TextRenderer()
                        });
                    }

                    if (ordemServicoCampo.AtivoCampo2)
                    {
                        ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => atendimento.OsCampo2, new ColumnMetaData
                        {
                            Header = ordemServicoCampo.DescricaoCampo2,
                            Width = 150,
                            Renderer = new TextRenderer()
                        });
                    }

                    if (ordemServicoCampo.AtivoCampo3)
                    {
                        ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => atendimento.OsCampo3, new ColumnMetaData
                        {
                            Header = ordemServicoCampo.DescricaoCampo3,
                            Width = 150,
                            Renderer = new TextRenderer()
                        });
                    }

                    if (ordemServicoCampo.AtivoCampo4)
                    {
                        ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => atendimento.OsCampo4, new ColumnMetaData
                        {
                            Header = ordemServicoCampo.DescricaoCampo4,
                            Width = 150,
                            Renderer = new TextRenderer()
                        });
                    }

                    if (ordemServicoCampo.AtivoCampo5)
                    {
                        ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => atendimento.OsCampo5, new ColumnMetaData
                        {
                            Header = ordemServicoCampo.DescricaoCampo5,
                            Width = 150,
                            Renderer = new TextRenderer()
                        });
                    }

                    if (ordemServicoCampo.AtivoCampo6)
                    {
                        ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => atendimento.OsCampo6, new ColumnMetaData
                        {
                            Header = ordemServicoCampo.DescricaoCampo6,
                            Width = 150,
                            Renderer = new TextRenderer()
                        });
                    }

                    if (ordemServicoCampo.AtivoCampo7)
                    {
                        ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => atendimento.OsCampo7, new ColumnMetaData
                        {
                            Header = ordemServicoCampo.DescricaoCampo7,
                            Width = 150,
                            Renderer = new TextRenderer()
                        });
                    }

                    if (ordemServicoCampo.AtivoCampo8)
                    {
                        ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => atendimento.OsCampo8, new ColumnMetaData
                        {
                            Header = ordemServicoCampo.DescricaoCampo8,
                            Width = 150,
                            Renderer = new TextRenderer()
                        });
                    }

                    if (ordemServicoCampo.AtivoCampo9)
                    {
                        ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => atendimento.OsCampo9, new ColumnMetaData
                        {
                            Header = ordemServicoCampo.DescricaoCampo9,
                            Width = 150,
                            Renderer = new TextRenderer()
                        });
                    }

                    if (ordemServicoCampo.AtivoCampo10)
                    {
                        ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => atendimento.OsCampo10, new ColumnMetaData
                        {
                            Header = ordemServicoCampo.DescricaoCampo10,
                            Width = 150,
                            Renderer = new TextRenderer()
                        });
                    }

                    if (ordemServicoCampo.AtivoCampo11)
                    {
                        ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => atendimento.OsCampo11, new ColumnMetaData
                        {
                            Header = ordemServicoCampo.DescricaoCampo11,
                            Width = 150,
                            Renderer = new TextRenderer()
                        });
                    }

                    if (ordemServicoCampo.AtivoCampo12)
                    {
                        ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => atendimento.OsCampo12, new ColumnMetaData
                        {
                            Header = ordemServicoCampo.DescricaoCampo12,
                            Width = 150,
                            Renderer = new TextRenderer()
                        });
                    }

                    if (ordemServicoCampo.AtivoCampo13)
                    {
                        ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => atendimento.OsCampo13, new ColumnMetaData
                        {
                            Header = ordemServicoCampo.DescricaoCampo13,
                            Width = 150,
                            Renderer = new TextRenderer()
                        });
                    }

                    if (ordemServicoCampo.AtivoCampo14)
                    {
                        ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => atendimento.OsCampo14, new ColumnMetaData
                        {
                            Header = ordemServicoCampo.DescricaoCampo14,
                            Width = 150,
                            Renderer = new TextRenderer()
                        });
                    }

                    if (ordemServicoCampo.AtivoCampo15)
                    {
                        ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => atendimento.OsCampo15, new ColumnMetaData
                        {
                            Header = ordemServicoCampo.DescricaoCampo15,
                            Width = 150,
                            Renderer = new TextRenderer()
                        });
                    }
                }
            }

            // Estado is added to the extra expressions fetched for each row, on top of its visible
            // column.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => atendimento.Estado);
            args.GridPanel.SearchConfig.EntityInstance = atendimento;
            args.GridPanel.EntityType = atendimento.GetType();
            // The master page title is taken from the grid's SearchConfig title once the grid is
            // set up.
            Master.Title = args.GridPanel.SearchConfig.Title;
        }

        /// <summary>
        /// Sets up the product items grid on AtendimentoItemVO: no pagination, no footer, no
        /// auto-load, client-side rendering. Rows come from
        /// /api/Atendimento/GetAtendimentoItensGridData, through a data function built by
        /// ExtHelper.GetGridDataSendSelectedId from this grid and the main grid. The delivery icon
        /// column is added only with the Entrega module.
        /// </summary>
        private void GridAtendimentoItens_PrepareGrid(ConsultaEventArgs args)
        {
            var atendimentoItemVO = new AtendimentoItemVO();

            args.GridPanel.StorePrimary.AutoLoad = false;

            args.GridPanel.SearchConfig.EntityInstance = atendimentoItemVO;
            args.GridPanel.EntityType = atendimentoItemVO.GetType();
            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Visible = false;
            args.GridPanel.SearchConfig.UseClientSideRenderer = true;
            args.GridPanel.SearchConfig.GetGridDataFn = ExtHelper.GetGridDataSendSelectedId(args.GridPanel, GridConsulta.GridPanel);
            args.GridPanel.SearchConfig.RestUrl = "/api/Atendimento/GetAtendimentoItensGridData";

            EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);
            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("Entrega"))
            {
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => atendimentoItemVO.IsEntrega, new ColumnMetaData
                {
                    Sortable = false,
                    Header = "",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-DeliveryGrid"))
                });
            }

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => atendimentoItemVO.ProdutoEmbalagem.Id, new ColumnMetaData
            {
                Alignment = Alignment.Center,
                Header = "Embalagem",
                Width = 110,
                Renderer = new IntegerRenderer()
            });

            // The EAN is shown with an IntegerRenderer, the same renderer used for the embalagem
            // id.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => atendimentoItemVO.ProdutoEmbalagem.Ean, new ColumnMetaData
            {
                Alignment = Alignment.Center,
                Header = "Ean",
                Width = 120,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => atendimentoItemVO.ProdutoEmbalagem.Descricao, new ColumnMetaData
            {
                Header = "Descrição",
                Width = 200
            });

            // Money and quantity columns use DecimalFlexRenderer and are centred.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => atendimentoItemVO.ValorUnitarioBruto, new ColumnMetaData
            {
                Header = "Valor Un",
                Width = 100,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Center
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => atendimentoItemVO.Quantidade, new ColumnMetaData
            {
                Header = "Qtd",
                Width = 100,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Center
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => atendimentoItemVO.DescontoValorTotal, new ColumnMetaData
            {
                Header = "Desc(R$)",
                Width = 100,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Center
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => atendimentoItemVO.ValorTotalLiquido, new ColumnMetaData
            {
                Header = "Total",
                Width = 100,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Center
            });

            // The two discount parts are fetched without columns, next to the visible total
            // discount.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => atendimentoItemVO.DescontoValor);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => atendimentoItemVO.DescontoProdutoValor);

        }

        /// <summary>
        /// Same setup as the product grid but on ServicoItemVO, fed from
        /// /api/Atendimento/GetAtendimentoServicosGridData with the main grid as the source of the
        /// selection. It has no module-dependent columns.
        /// </summary>
        private void GridServicoItens_PrepareGrid(ConsultaEventArgs args)
        {
            var servicoItemVO = new ServicoItemVO();

            args.GridPanel.StorePrimary.AutoLoad = false;

            args.GridPanel.SearchConfig.EntityInstance = servicoItemVO;
            args.GridPanel.EntityType = servicoItemVO.GetType();
            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Visible = false;
            args.GridPanel.SearchConfig.UseClientSideRenderer = true;
            args.GridPanel.SearchConfig.GetGridDataFn = ExtHelper.GetGridDataSendSelectedId(args.GridPanel, GridConsulta.GridPanel);
            args.GridPanel.SearchConfig.RestUrl = "/api/Atendimento/GetAtendimentoServicosGridData";

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => servicoItemVO.Servico.Id, new ColumnMetaData
            {
                Alignment = Alignment.Center,
                Header = "Serviço",
                Width = 100,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => servicoItemVO.Servico.Descricao, new ColumnMetaData
            {
                Header = "Descrição",
                Width = 200
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => servicoItemVO.ValorUnitarioBruto, new ColumnMetaData
            {
                Header = "Valor Un",
                Width = 100,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Center
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => servicoItemVO.Quantidade, new ColumnMetaData
            {
                Header = "Qtd",
                Width = 100,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Center
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => servicoItemVO.DescontoValorTotal, new ColumnMetaData
            {
                Header = "Desc(R$)",
                Width = 100,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Center
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => servicoItemVO.ValorTotalLiquido, new ColumnMetaData
            {
                Header = "Total",
                Width = 100,
                Renderer = new DecimalFlexRenderer(),
                Alignment = Alignment.Center
            });

            // As in the product grid, both discount parts are fetched as extra expressions with no
            // column of their own.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => servicoItemVO.DescontoValor);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => servicoItemVO.DescontoProdutoValor);

        }
    }
}
