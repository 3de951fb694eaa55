/*
 * Drives the page that edits and confirms the return (estorno) of one sale. It loads a
 * VendaEstornoVO by an encrypted key and lists the sale's not-yet-returned items next to the items
 * already on this return. The user adds, edits or deletes returned quantities through a quantity
 * popup. VendaEstorno is not kept between requests, so most handlers rebuild it from
 * hiddenVendaPrimaryKey through FillVendaEstorno, and hidden fields carry the popup's item keys
 * and mode from the request that opens it to the one that confirms it. Items with a pending
 * pickup, and the final confirmation, pass through the UcOperacaoLiberacao control, whose
 * LiberacaoAceita event runs ConfirmarEstorno; that method reads hiddenTipoLiberacao to resume the
 * right flow. Each path that changes returned items then recomputes the return's quantity and
 * value totals, and final confirmation requires the billing launched in the embedded payment page
 * to cover that value.
 */
using System;
using System.Collections.Generic;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.FaturamentoPagar;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Business.Cadastros.Sistema;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;

namespace PelnoDex.Web.Operacoes.Estorno
{
    public class FrmVendaEstornoOperacao : Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Hides the base Master property with a typed version, so page code can use WMGenericBase
        /// members without casting each time.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)Page.Master; }
        }

        /// <summary>
        /// Set from VendaEstorno.Operacao inside ConfirmarEstorno and read by ValidaFaturamento, so
        /// ConfirmarEstorno must assign it before that validation runs.
        /// </summary>
        private OperacaoVO Operacao;
        /// <summary>
        /// Assigned Estorno on every Page_Load.
        /// </summary>
        private TipoOperacaoFinanceiraEnum TipoOperacaoFinanceira { get; set; }
        public OperacaoTipoEnum OperacaoTipo { get; set; }
        /// <summary>
        /// The return being edited. It is filled by FillVendaEstorno and lives only for the current
        /// request, which is why handlers that run on a later request check it for null and reload
        /// it from hiddenVendaPrimaryKey.
        /// </summary>
        protected VendaEstornoVO VendaEstorno { get; set; }
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }
        protected string TipoPagamento { get; set; }
        /// <summary>
        /// These three markers are written to hiddenTipoLiberacao before a supervisor release is
        /// requested. ConfirmarEstorno compares against them to tell a single-item release, an
        /// all-items release and the final confirmation apart.
        /// </summary>
        private const string ItemRetirarPendenteStr = "ItemRetirarPendente";
        private const string TodosItemRetirarPendenteStr = "TodosItemRetirarPendente";
        private const string ConfirmarStr = "Confirmar";

        protected Viewport Viewport1;
        protected PPanel pnlGenerico;
        protected Toolbar Toobar1;
        protected PButton btnConfirmar;
        protected PButton btnCancelar;
        protected PButton btnVoltar;
        protected PHidden hiddenLiberacaoKeys;
        protected PHidden hiddenLiberacaoPreFilters;
        protected PHidden hiddenTipoLiberacao;
        protected PPanel pnl1;
        protected ColumnLayout ColumnLayout1;
        protected PPanel PPanel3;
        protected PTextBox txtCodigoVenda;
        protected CompositeField cpfVendedor;
        protected PEntitySearchField txtVendedor;
        protected PTextBox txtVendedorDescricao;
        protected CompositeField cpfPessoa;
        protected PEntitySearchField txtPessoa;
        protected PTextBox txtPessoaDescricao;
        protected PHidden hiddenVendaPrimaryKey;
        protected PHidden hiddenOperacao;
        protected PPanel PPanel1;
        protected PTextBox txtCodigoEstorno;
        protected PDateBox txtDataEstorno;
        protected PDateBox txtDataFaturamento;
        protected PPanel PPanel4;
        protected PDateBox txtDataVenda;
        protected PTextBox txtDescontoVenda;
        protected PTextBox txtValorTotalVenda;
        protected PPanel PPanel9;
        protected CompositeField cpfCfop;
        protected PEntitySearchField txtCfop;
        protected PTextBox txtCfopDescricao;
        protected PTextBox txtChaveDevolucaoEmitidaPeloCliente;
        protected PCheckBox chkNotaDevolucaoFoiEmitidaPeloCliente;
        protected PButton btnDevolverTodos;
        protected PPanel pnlDanger;
        protected PPanel PPanel2;
        protected TabPanel tabPanel;
        protected PPanel pnlProdutos;
        protected PHidden gridProdutosHiddenPreFilters;
        protected BorderLayout BorderLayout1;
        protected PPanel PPanel16;
        protected Toolbar toolBarPesquisa;
        protected PButton btnAcoes;
        protected Menu menuAcoes;
        protected PMenuItem menuEstorno;
        protected PMenuItem menuEstornarTodos;
        protected UcGridPanel gridProdutos;
        protected PPanel pnlDevolucoes;
        protected PHidden gridDevolucoesHiddenPreFilters;
        protected BorderLayout BorderLayout2;
        protected PPanel PPanel17;
        protected Toolbar toolBarPesquisaDevolucoes;
        protected PButton btnAcoesEstorno;
        protected Menu menuAcoesEstorno;
        protected PMenuItem menuEditarItem;
        protected PMenuItem menuExcluirItem;
        protected PMenuItem menuExcluirTodosItem;
        protected UcGridPanel gridDevolucoes;
        protected PPanel pnlFaturamento;
        protected PWindow windowEstorno;
        protected PPanel PPanel10;
        protected Toolbar Toolbar2;
        protected PButton btnConfirmarEstorno;
        protected PButton btnCancelarEstorno;
        protected PPanel PPanel11;
        protected PTextBox txtQuantidadeEstorno;
        protected PHidden hiddenAtendimentoItem;
        protected PHidden hiddenVendaEstornoItem;
        protected PHidden hiddenOperacaoTipo;

        #region OnPreInit OnInit Page_Load

        /// <summary>
        /// Calls the grid helper in PreInit, ahead of OnInit and Page_Load, where both grids are
        /// wired.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The release control is created in code on every request with the same fixed ID. A
            // dynamically added control must be rebuilt identically each time, or the events that
            // come back for it cannot be routed to it.
            OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            // Subscribed here in OnInit, while LiberacaoAceita and WindowHide are subscribed in
            // Page_Load. Both run on every request, so the handlers exist whenever a release event
            // is raised.
            OperacaoLiberacaoControl.VerificarLiberacoes += new Action(VerificarLiberacoes);
            pnlGenerico.Controls.Add(OperacaoLiberacaoControl);
        }

        /// <summary>
        /// Empty handler, attached in Page_Load to the release window's hide event; hiding that
        /// window therefore has no page-side effect.
        /// </summary>
        private void OperacaoLiberacaoControl_WindowHide(object sender, DirectEventArgs e)
        {
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            OperacaoLiberacaoControl.WindowHide += new Ext.Net.ComponentDirectEvent.DirectEventHandler(OperacaoLiberacaoControl_WindowHide);
            // When a supervisor accepts a release, control comes back through ConfirmarEstorno,
            // which dispatches on hiddenTipoLiberacao. The confirm button, the single-item popup
            // and the all-items action therefore share this one entry point.
            OperacaoLiberacaoControl.LiberacaoAceita += new Action(ConfirmarEstorno);
            TipoOperacaoFinanceira = TipoOperacaoFinanceiraEnum.Estorno;
            OperacaoLiberacaoControl.HiddenLiberacaoKey = hiddenLiberacaoKeys;
            OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = hiddenLiberacaoPreFilters;

            pnlFaturamento.DirectEvents.Activate.Event += pnlFaturamento_Activate;
            // The yes/no dialog passes the user's answer to btnConfirmar_Click. That method is a
            // DirectMethod taking a bool, and it returns at once when the answer is no.
            btnConfirmar.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Confirmacao", "Deseja realmente confirmar o estorno ?", new Action<bool>(btnConfirmar_Click), null, MessageBox.Icon.QUESTION);

            // The query-string key arrives encrypted and is stored as-is. It is decrypted when the
            // return is loaded, and every later request recovers the return from this hidden
            // field.
            if (Request.QueryString["PrimaryKey"] != null)
            {
                hiddenVendaPrimaryKey.StatelessValue = Request.QueryString["PrimaryKey"];
            }

            #region Venda
            // These throwaway instances only give the data-column lambdas a typed target; no
            // record is read into them.
            var venda = new VendaVO();
            txtCodigoVenda.SetDataColumn(() => venda.Id);

            txtVendedor.SetDataColumn(() => venda.Atendimento.Vendedor);
            txtVendedor.DefaultTextControl = txtVendedorDescricao;
            txtVendedor.ConsultaUrl = "~/Cadastros/Atendimento/FrmCad_Vendedor.aspx";
            txtVendedor.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtVendedor.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            var pessoa = new PessoaVO();
            txtPessoa.SetDataColumn(() => pessoa);
            txtPessoa.DefaultTextControl = txtPessoaDescricao;
            txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            txtPessoa.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtPessoa.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            var cfop = new EfdCfopVO();
            txtCfop.SetDataColumn(() => cfop);
            // Restricts the CFOP search to codes flagged as both entry and return, the only kind a
            // sale return may carry.
            txtCfop.AddPreFilter(() => cfop.IsEntrada, true);
            txtCfop.AddPreFilter(() => cfop.IsDevolucao, true);
            txtCfop.DefaultTextControl = txtCfopDescricao;
            txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            txtCfop.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtCfop.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            txtDataVenda.SetDataColumn(() => venda.DataHora);
            txtDescontoVenda.SetDataColumn(() => venda.Atendimento.DescontoValor);
            txtValorTotalVenda.SetDataColumn(() => venda.Atendimento.ValorTotalLiquido);
            #endregion

            #region Popup de geração de itens de ajuste

            // menuEstorno opens the popup directly, while the destructive actions (return all,
            // delete one, delete all) first ask for confirmation and receive the answer as the
            // bool argument of their DirectMethods.
            menuEstorno.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuEstorno_Click);
            menuEstornarTodos.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente estornar todos os itens?", new Action<bool>(menuEstornarTodos_Click), null, MessageBox.Icon.QUESTION);

            menuEditarItem.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuEditarItem_Click);
            menuExcluirItem.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente excluir a devolução?", new Action<bool>(menuExcluirItem_Click), null, MessageBox.Icon.QUESTION);
            menuExcluirTodosItem.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente excluir todas as devoluções?", new Action<bool>(menuExcluirTodosItem_Click), null, MessageBox.Icon.QUESTION);
            btnConfirmarEstorno.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(btnConfirmarEstornoItem_Click);
            btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");

            #endregion
            // PrepareGrid sets up columns and entity type, and PrepareGridFilters adds the
            // per-return pre-filters. Both grids have AutoLoad off, so rows appear only when code
            // calls Reload.
            gridProdutos.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(gridProdutos_FrmLoad);
            gridProdutos.HiddenPreFilters = gridProdutosHiddenPreFilters;
            gridProdutos.PrepareGridFilters += new Action(gridProdutos_PrepareGridFilters);
            gridDevolucoes.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(GridDevolucoesFrmLoad);
            gridDevolucoes.HiddenPreFilters = gridDevolucoesHiddenPreFilters;
            gridDevolucoes.PrepareGridFilters += new Action(GridDevolucoesPrepareGridFilters);


            txtQuantidadeEstorno.SetNextFocusComponent(btnConfirmarEstorno);

            // Loading the return and applying view rules happens only on the first request. Later
            // DirectEvent requests rely on hidden fields and lazy reloads instead.
            if (!IsPostBack)
            {
                btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
                btnCancelarEstorno.Listeners.Click.Handler = ExtHelper.Hide(windowEstorno);

                // With no key in the hidden field nothing is loaded, and VendaEstorno stays null
                // for the checks below.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenVendaPrimaryKey.StatelessValue)))
                {
                    LoadVendaEstorno(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenVendaPrimaryKey.StatelessValue)));
                }
                // The customer-issued return note fields appear only for a sale with its own
                // invoice and a 14-character CpfCnpj, the length of a CNPJ rather than an 11-digit
                // CPF.
                if (VendaDoEstornoTemNotaEClienteCnpj(VendaEstorno))
                {
                    chkNotaDevolucaoFoiEmitidaPeloCliente.Hidden = false;
                    txtChaveDevolucaoEmitidaPeloCliente.Hidden = false;
                }
                else
                {
                    chkNotaDevolucaoFoiEmitidaPeloCliente.Hidden = true;
                    txtChaveDevolucaoEmitidaPeloCliente.Hidden = true;
                }
                // The CFOP field is shown when the sale has its own invoice or is in the
                // EmitidaNFe state. These are the same conditions under which ConfirmarEstorno
                // demands a return CFOP.
                if (VendaEstorno.Venda.NotaFiscalPropria != null || VendaEstorno.Venda.Estado == VendaEstadoEnum.EmitidaNFe)
                {
                    cpfCfop.Hidden = false;
                }
                // The mode defaults to "Editar". A decrypted OperacaoTipo from the query string
                // replaces it, and Detalhar additionally locks the form read-only.
                hiddenOperacaoTipo.StatelessValue = "Editar";
                if (Request.QueryString["OperacaoTipo"] != null)
                {
                    hiddenOperacaoTipo.StatelessValue = EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]);
                    OperacaoTipo = EnumUtils.GetEnumByName<OperacaoTipoEnum>(EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]));
                    if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
                    {
                        BlockEdit(true);
                    }
                }
            }
        }

        /// <summary>
        /// The null-conditional chain returns false rather than throwing when the return, its sale
        /// or its person is missing. Example: a CpfCnpj of 14 characters gives true, while one of
        /// 11 characters, or a sale without NotaFiscalPropria, gives false.
        /// </summary>
        private bool VendaDoEstornoTemNotaEClienteCnpj(VendaEstornoVO vendaEstorno)
        {
            if (vendaEstorno?.Venda?.NotaFiscalPropria != null &&
                vendaEstorno?.Pessoa?.CpfCnpj?.Length == 14)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Switches the form between editable and read-only. With value true, the confirm and
        /// cancel buttons are hidden and disabled, the back button is shown, and the CFOP,
        /// customer, return-key fields and every grid action menu are disabled.
        /// </summary>
        private void BlockEdit(bool value)
        {
            btnConfirmar.Hidden = value;
            btnCancelar.Hidden = value;
            btnVoltar.Hidden = !value;

            txtCfop.Disabled = value;
            txtChaveDevolucaoEmitidaPeloCliente.Disabled = value;
            chkNotaDevolucaoFoiEmitidaPeloCliente.Disabled = value;
            txtPessoa.Disabled = value;

            btnConfirmar.Disabled = value;
            btnCancelar.Disabled = value;

            menuEstorno.Disabled = value;
            menuEstornarTodos.Disabled = value;
            menuEditarItem.Disabled = value;
            menuExcluirItem.Disabled = value;
            menuExcluirTodosItem.Disabled = value;
        }


        /// <summary>
        /// Fills the header fields from the loaded return and then reloads both grids. The reload
        /// triggers the grids' filter handlers, which find VendaEstorno already set and use its
        /// ids.
        /// </summary>
        private void LoadVendaEstorno(string primaryKey)
        {
            FillVendaEstorno(primaryKey);

            // Re-encrypts the key taken from the loaded entity, so the hidden field always holds
            // an encrypted key for later decryption.
            hiddenVendaPrimaryKey.StatelessValue = EncryptUtils.Encrypt(VendaEstorno.PrimaryKey);

            txtCodigoVenda.SetTextValue(VendaEstorno.Venda.Id, false);
            txtVendedor.SearchEntity<VendedorVO>(VendaEstorno.Venda.Atendimento.Vendedor);
            txtPessoa.SearchEntity<PessoaVO>(VendaEstorno.Pessoa);
            txtDataVenda.SetTextValue(VendaEstorno.Venda.Atendimento.DataHora);
            txtDescontoVenda.SetTextValue(VendaEstorno.Venda.Atendimento.DescontoValor, false);
            txtValorTotalVenda.SetTextValue(VendaEstorno.Venda.Atendimento.ValorTotalLiquido, false);
            txtCfop.SearchEntity<EfdCfopVO>(VendaEstorno.Cfop);
            txtCodigoEstorno.SetTextValue(VendaEstorno.Operacao.Id, false);
            txtDataEstorno.SetTextValue(VendaEstorno.Operacao.Data);
            txtDataFaturamento.SetTextValue(VendaEstorno.DataFaturamento);

            chkNotaDevolucaoFoiEmitidaPeloCliente.Checked = VendaEstorno.NotaDevolucaoFoiEmitidaPeloCliente;
            txtChaveDevolucaoEmitidaPeloCliente.SetTextValue(VendaEstorno.ChaveDevolucaoEmitidaPeloCliente, false);

            // A sale with items still to be picked up gets a warning banner, and the outer panel
            // is enlarged to 195 to fit it.
            if (VendaEstorno.Venda.Atendimento.IsRetirarItem)
            {
                pnlDanger.Show();
                pnlDanger.Html = "Essa venda possui itens à retirar.";
                pnlGenerico.Height = 195;
            }

            gridProdutos.Reload();
            gridDevolucoes.Reload();
        }

        /// <summary>
        /// Reads the return by primary key, fetching only the listed columns. Later code should
        /// read only these paths from VendaEstorno on a request where it was loaded here, so a new
        /// field used elsewhere must be added to this list.
        /// </summary>
        private void FillVendaEstorno(string primaryKey)
        {
            var vendaEstornoVO = new VendaEstornoVO();
            VendaEstorno = EntityUtils.GetEntityByCriteria<VendaEstornoVO>(vendaEstornoVO, ExpressionList.New
            (
                () => vendaEstornoVO.Operacao.Id,
                () => vendaEstornoVO.Operacao.Data,
                () => vendaEstornoVO.Venda.Id,
                () => vendaEstornoVO.Venda.Empresa.Id,
                () => vendaEstornoVO.Venda.Operacao.Id,
                () => vendaEstornoVO.Venda.Atendimento.Id,
                () => vendaEstornoVO.Venda.Atendimento.Empresa.Id,
                () => vendaEstornoVO.Venda.Atendimento.Vendedor.PessoaFisica.Pessoa.Id,
                () => vendaEstornoVO.Venda.Atendimento.Vendedor.PessoaFisica.Pessoa.NomeRazao,
                () => vendaEstornoVO.Venda.Atendimento.DataHora,
                () => vendaEstornoVO.Venda.Atendimento.DescontoValor,
                () => vendaEstornoVO.Venda.Atendimento.ValorTotalLiquido,
                () => vendaEstornoVO.Venda.Atendimento.Cliente.Pessoa.Id,
                () => vendaEstornoVO.Venda.NotaFiscalPropria.Chave,
                () => vendaEstornoVO.Venda.Estado,
                () => vendaEstornoVO.Pessoa.Id,
                () => vendaEstornoVO.Pessoa.NomeRazao,
                () => vendaEstornoVO.Pessoa.TipoPessoa,
                () => vendaEstornoVO.Pessoa.CpfCnpj,
                () => vendaEstornoVO.UsuarioUltimaAlteracao.Id,
                () => vendaEstornoVO.DataUltimaAlteracao,
                () => vendaEstornoVO.UsuarioFaturamento.Id,
                () => vendaEstornoVO.DataFaturamento,
                () => vendaEstornoVO.QuantidadeTotalDevolvida,
                () => vendaEstornoVO.ValorTotalDevolvido,
                () => vendaEstornoVO.Estado,
                () => vendaEstornoVO.Cfop.Id,
                () => vendaEstornoVO.Cfop.Descricao,
                () => vendaEstornoVO.Venda.Atendimento.IsRetirarItem,
                () => vendaEstornoVO.NotaDevolucaoFoiEmitidaPeloCliente,
                () => vendaEstornoVO.ChaveDevolucaoEmitidaPeloCliente
            ),
            DetachedCriteria.NewFromKeys(vendaEstornoVO, primaryKey));
        }

        #endregion

        #region Popup Geração de Itens de Ajuste


        /// <summary>
        /// Prepares the quantity popup for adding a return of the selected sale item. It proposes
        /// the item's whole remaining quantity and records, in hidden fields, which return item and
        /// sale item the confirmation will touch.
        /// </summary>
        private void menuEstorno_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var rowSelect = gridProdutos.RowSelecionModel;
                // A negative SelectedIndex means no row is selected; the user is told and nothing
                // else happens.
                if (rowSelect.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var vendaEstornoItemNaoDevolvidoVW = new VendaEstornoItemNaoDevolvidoVW();
                // Reads the selected row again from the view to get its current
                // QuantidadeNaoDevolvida, rather than trusting what the grid shows.
                var vendaEstornoItemNaoDevolvido = EntityUtils.GetEntityByCriteria<VendaEstornoItemNaoDevolvidoVW>(vendaEstornoItemNaoDevolvidoVW,
                        ExpressionList.New
                        (
                            () => vendaEstornoItemNaoDevolvidoVW.Id,
                            () => vendaEstornoItemNaoDevolvidoVW.QuantidadeNaoDevolvida
                        ),
                        DetachedCriteria.NewFromKeys(vendaEstornoItemNaoDevolvidoVW, rowSelect.SelectedRecordID)
                    );

                var vendaEstornoItemVO = new VendaEstornoItemVO();
                // Looks for a return item already tied to this sale item in this same return. The
                // match requires equal sale item id, operation id, service id and company id.
                var vendaEstornoItem = EntityUtils.GetEntityByCriteria<VendaEstornoItemVO>(vendaEstornoItemVO,
                    ExpressionList.New
                    (
                        () => vendaEstornoItemVO.Id,
                        () => vendaEstornoItemVO.AtendimentoItemPrimaryKey
                    ),
                    DetachedCriteria.New
                    (
                        () => vendaEstornoItemVO.AtendimentoItem.Id == vendaEstornoItemNaoDevolvido.Id,
                        () => vendaEstornoItemVO.VendaEstorno.Operacao.Id == VendaEstorno.Operacao.Id,
                        () => vendaEstornoItemVO.VendaEstorno.Venda.Atendimento.Id == VendaEstorno.Venda.Atendimento.Id,
                        () => vendaEstornoItemVO.VendaEstorno.Venda.Atendimento.Empresa.Id == VendaEstorno.Venda.Atendimento.Empresa.Id
                    )
                );

                txtQuantidadeEstorno.SetTextValue(vendaEstornoItemNaoDevolvido.QuantidadeNaoDevolvida, false);
                // When a return item exists, its key is stored so the confirmation adds to it.
                // Otherwise the empty key makes ConfirmarEstornoItem create a new item, and the
                // view row's key is then used to load the sale item.
                if (vendaEstornoItem != null)
                {
                    hiddenVendaEstornoItem.StatelessValue = vendaEstornoItem.PrimaryKey;
                    hiddenAtendimentoItem.StatelessValue = vendaEstornoItem.AtendimentoItemPrimaryKey;
                }
                else
                {
                    hiddenVendaEstornoItem.StatelessValue = "";
                    hiddenAtendimentoItem.StatelessValue = vendaEstornoItemNaoDevolvido.PrimaryKey;
                }
                // Marks the popup as an add. ConfirmarEstornoItem then checks the typed quantity
                // against the remaining amount and adds it to any existing quantity.
                hiddenOperacao.StatelessValue = ConvertibleUtils.ToInteger(OperacaoTipoEnum.Incluir);
                windowEstorno.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        /// <summary>
        /// Returns every remaining valid item of the sale in one step. If any item has a pickup
        /// pending, no write is done; instead a release is requested per such item, and the return
        /// happens later in LiberacaoAceitaTodosItemRetirarPendente.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Estorno", ShowMask = true)]
        public void menuEstornarTodos_Click(bool value)
        {
            if (value)
            {
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();
                        if (VendaEstorno == null)
                        {
                            FillVendaEstorno(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenVendaPrimaryKey.StatelessValue)));
                        }
                        var vendaEstornoItemNaoDevolvidoVW = new VendaEstornoItemNaoDevolvidoVW();
                        var vendaEstornoItemNaoDevolvidoList = em.GetAllList<VendaEstornoItemNaoDevolvidoVW>(vendaEstornoItemNaoDevolvidoVW,
                            ExpressionList.New
                            (
                                () => vendaEstornoItemNaoDevolvidoVW.Id,
                                () => vendaEstornoItemNaoDevolvidoVW.QuantidadeNaoDevolvida,
                                () => vendaEstornoItemNaoDevolvidoVW.ValorUnitarioLiquido,
                                () => vendaEstornoItemNaoDevolvidoVW.ValorTotalLiquido,
                                () => vendaEstornoItemNaoDevolvidoVW.Quantidade,
                                () => vendaEstornoItemNaoDevolvidoVW.Descricao,
                                () => vendaEstornoItemNaoDevolvidoVW.ProdutoEmbalagem.Id,
                                () => vendaEstornoItemNaoDevolvidoVW.Atendimento.Cliente.Pessoa.Id,
                                () => vendaEstornoItemNaoDevolvidoVW.Atendimento.Cliente.Pessoa.NomeRazao
                            ),
                            DetachedCriteria.New
                            (
                                () => vendaEstornoItemNaoDevolvidoVW.Atendimento.Id == VendaEstorno.Venda.Atendimento.Id,
                                () => vendaEstornoItemNaoDevolvidoVW.Atendimento.Empresa.Id == VendaEstorno.Venda.Atendimento.Empresa.Id,
                                () => vendaEstornoItemNaoDevolvidoVW.Estado == AtendimentoItemEstadoEnum.Valido
                            )
                        );

                        var possuiLiberacao = false;
                        // Clears earlier releases so that only the items found in this pass are
                        // presented for approval.
                        OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                        foreach (var itemNaoDevolvido in vendaEstornoItemNaoDevolvidoList)
                        {
                            var liberar = VendaEstornoBusiness.HasRetirarPendente(VendaEstorno.Venda, itemNaoDevolvido.ProdutoEmbalagem);
                            if (liberar)
                            {
                                OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.ProdutoRetirarPendente(itemNaoDevolvido));
                                possuiLiberacao = true;
                            }
                        }
                        // Marks the release as the all-items kind, so ConfirmarEstorno routes the
                        // accepted release to LiberacaoAceitaTodosItemRetirarPendente. The method
                        // returns before EstornarTodos and the commit.
                        if (possuiLiberacao)
                        {
                            hiddenTipoLiberacao.StatelessValue = TodosItemRetirarPendenteStr;
                            OperacaoLiberacaoControl.OnVerificarLiberacoes();
                            return;
                        }
                        EstornarTodos(em, vendaEstornoItemNaoDevolvidoList);
                        em.CommitTransaction();
                        // Totals are recomputed after the commit, in a separate entity manager, so
                        // they include the items just written.
                        CorrigeTotais();
                    }
                    catch (Exception ex)
                    {
                        em.RollbackTransaction();
                        ControlUtils.ShowApplicationError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Adds each listed remaining quantity to this return. An existing return item has its
        /// quantity increased, and a new return item is created otherwise. The caller owns the
        /// transaction on em.
        /// </summary>
        public void EstornarTodos(IEntityManager em, IList<VendaEstornoItemNaoDevolvidoVW> vendaEstornoItemNaoDevolvidoList)
        {
            if (VendaEstorno == null)
            {
                FillVendaEstorno(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenVendaPrimaryKey.StatelessValue)));
            }
            foreach (var estornoItemNaoDevolvidoVW in vendaEstornoItemNaoDevolvidoList)
            {
                var vendaEstornoItemVO = new VendaEstornoItemVO();
                var vendaEstornoItem = EntityUtils.GetEntityByCriteria<VendaEstornoItemVO>(em, vendaEstornoItemVO,
                        ExpressionList.New
                        (
                            () => vendaEstornoItemVO.Id,
                            () => vendaEstornoItemVO.Quantidade
                        ),
                        DetachedCriteria.New
                        (
                            () => vendaEstornoItemVO.AtendimentoItem.Id == estornoItemNaoDevolvidoVW.Id,
                            () => vendaEstornoItemVO.VendaEstorno.Operacao.Id == VendaEstorno.Operacao.Id,
                            () => vendaEstornoItemVO.VendaEstorno.Venda.Atendimento.Id == VendaEstorno.Venda.Atendimento.Id,
                            () => vendaEstornoItemVO.VendaEstorno.Venda.Atendimento.Empresa.Id == VendaEstorno.Venda.Atendimento.Empresa.Id
                        )
                    );
                // Existing item: its quantity grows by the remaining amount. Example: sold 5 for a
                // net total of 47.50, already returned 2, remaining 3; the quantity becomes 5,
                // equals the sold quantity, and the total is set to 47.50 instead of 5 times the
                // unit price.
                if (vendaEstornoItem != null)
                {
                    vendaEstornoItem.MakeLoaded();
                    vendaEstornoItem.Quantidade += estornoItemNaoDevolvidoVW.QuantidadeNaoDevolvida;
                    vendaEstornoItem.DataUltimaAlteracao = DateTime.Now;
                    vendaEstornoItem.UsuarioUltimaAlteracao = PageUtils.GetUsuarioLogado(Page);
                    if (vendaEstornoItem.Quantidade == estornoItemNaoDevolvidoVW.Quantidade)
                    {
                        vendaEstornoItem.ValorTotalLiquido = estornoItemNaoDevolvidoVW.ValorTotalLiquido;
                    }
                    else
                    {
                        // Partial quantity: total = unit net price times quantity, e.g. 2 × 9.50 =
                        // 19.00. Only the four listed columns are saved, so the stored unit price
                        // of an existing item is left as it was.
                        vendaEstornoItem.ValorTotalLiquido = estornoItemNaoDevolvidoVW.ValorUnitarioLiquido * vendaEstornoItem.Quantidade;
                    }
                    em.Save(vendaEstornoItem, () => vendaEstornoItem.Quantidade,
                                              () => vendaEstornoItem.DataUltimaAlteracao,
                                              () => vendaEstornoItem.UsuarioUltimaAlteracao,
                                              () => vendaEstornoItem.ValorTotalLiquido);
                }
                else
                {
                    vendaEstornoItem = new VendaEstornoItemVO();

                    vendaEstornoItem.VendaEstorno = VendaEstorno;
                    vendaEstornoItem.AtendimentoItem = estornoItemNaoDevolvidoVW;
                    vendaEstornoItem.Quantidade = estornoItemNaoDevolvidoVW.QuantidadeNaoDevolvida;
                    vendaEstornoItem.AtendimentoItemPrimaryKey = estornoItemNaoDevolvidoVW.PrimaryKey;
                    if (vendaEstornoItem.Quantidade == estornoItemNaoDevolvidoVW.Quantidade)
                    {
                        // A full return divides the sale's net total by the quantity to get the
                        // unit price and copies the total itself. The returned value thus matches
                        // the sale exactly even when the stored unit price is rounded, e.g. 3 sold
                        // for 10.00 gives 10.00, not 3 × 3.33.
                        vendaEstornoItem.ValorUnitarioLiquido = (estornoItemNaoDevolvidoVW.ValorTotalLiquido / vendaEstornoItem.Quantidade);
                        vendaEstornoItem.ValorTotalLiquido = estornoItemNaoDevolvidoVW.ValorTotalLiquido;
                    }
                    else
                    {
                        vendaEstornoItem.ValorUnitarioLiquido = estornoItemNaoDevolvidoVW.ValorUnitarioLiquido;
                        vendaEstornoItem.ValorTotalLiquido = estornoItemNaoDevolvidoVW.ValorUnitarioLiquido * vendaEstornoItem.Quantidade;
                    }

                    vendaEstornoItem.UsuarioUltimaAlteracao = PageUtils.GetUsuarioLogado(Page);
                    vendaEstornoItem.DataUltimaAlteracao = DateTime.Now;
                    em.Save(vendaEstornoItem);
                }
            }
        }

        /// <summary>
        /// Recomputes the return's total quantity and value from its items and saves only those two
        /// columns in its own transaction. A failure only shows a notification. Both grids reload
        /// in every case because the reload sits outside the try.
        /// </summary>
        private void CorrigeTotais()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    VendaEstorno.MakeLoaded();
                    VendaEstorno.QuantidadeTotalDevolvida = VendaEstornoBusiness.GetQuantidadeTotalEstorno(VendaEstorno);
                    VendaEstorno.ValorTotalDevolvido = VendaEstornoBusiness.GetValorTotalEstorno(VendaEstorno);
                    em.BeginTransaction();
                    em.Save(VendaEstorno, () => VendaEstorno.QuantidadeTotalDevolvida,
                                          () => VendaEstorno.ValorTotalDevolvido);
                    em.CommitTransaction();
                }
                catch (Exception ex)
                {
                    em.RollbackTransaction();
                    ControlUtils.ShowNotificationError("Erro ao gerar Quantidade e Valor Total do Estorno. Erro: " + ex.Message);
                }

                gridDevolucoes.Reload();
                gridProdutos.Reload();
            }
        }

        #endregion
        #region Popup Edição de Ajustes

        /// <summary>
        /// Prepares the popup for editing the selected return item. It loads the item's current
        /// quantity into the field and sets edit mode, so the confirmation replaces the quantity
        /// rather than adding to it.
        /// </summary>
        private void menuEditarItem_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var rowSelect = gridDevolucoes.RowSelecionModel;
                if (rowSelect.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }
                var vendaEstornoItemVO = new VendaEstornoItemVO();
                var vendaEstornoItem = EntityUtils.GetEntityByCriteria<VendaEstornoItemVO>(vendaEstornoItemVO,
                        ExpressionList.New
                        (
                            () => vendaEstornoItemVO.Id,
                            () => vendaEstornoItemVO.AtendimentoItemPrimaryKey,
                            () => vendaEstornoItemVO.Quantidade
                        ),
                        DetachedCriteria.NewFromKeys(vendaEstornoItemVO, rowSelect.SelectedRecordID)
                    );

                hiddenVendaEstornoItem.StatelessValue = vendaEstornoItem.PrimaryKey;
                hiddenAtendimentoItem.StatelessValue = vendaEstornoItem.AtendimentoItemPrimaryKey;
                // The quantity is converted with the pt-BR conversion before being shown, so the
                // field's decimal format matches what GetDecimalValue reads back.
                txtQuantidadeEstorno.SetTextValue(ConvertibleUtils.ToDoublePTBR(vendaEstornoItem.Quantidade), false);
                hiddenOperacao.StatelessValue = ConvertibleUtils.ToInteger(OperacaoTipoEnum.Editar);
                windowEstorno.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        /// <summary>
        /// The selection check comes before the answer check, so a missing selection is reported
        /// even when the user answered no.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Estorno", ShowMask = true)]
        public void menuExcluirItem_Click(bool value)
        {
            try
            {
                var rowSelect = gridDevolucoes.RowSelecionModel;
                if (rowSelect.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }
                if (!value)
                {
                    return;
                }
                var vendaEstornoItemVO = new VendaEstornoItemVO();
                var vendaEstornoItem = EntityUtils.GetEntityByCriteria<VendaEstornoItemVO>(vendaEstornoItemVO,
                        ExpressionList.New
                        (
                            () => vendaEstornoItemVO.Id
                        ),
                        DetachedCriteria.NewFromKeys(vendaEstornoItemVO, rowSelect.SelectedRecordID)
                    );

                // Deletes the single return item in its own operation. The hidden popup keys and
                // the grid selection are then cleared so no later confirmation points at the
                // deleted row.
                EntityUtils.DeleteSingleOperation(vendaEstornoItem);

                hiddenVendaEstornoItem.StatelessValue = "";
                hiddenAtendimentoItem.StatelessValue = "";
                rowSelect.ClearSelections();
                CorrigeTotais();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        /// <summary>
        /// Deletes every item of this return, matched by operation id and operation company id, in
        /// one transaction, then recomputes totals. Answering no returns before a transaction is
        /// opened.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Estorno", ShowMask = true)]
        public void menuExcluirTodosItem_Click(bool value)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    if (!value)
                    {
                        return;
                    }
                    em.BeginTransaction();
                    if (VendaEstorno == null)
                    {
                        FillVendaEstorno(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenVendaPrimaryKey.StatelessValue)));
                    }
                    var vendaEstornoItemVO = new VendaEstornoItemVO();
                    em.Delete(vendaEstornoItemVO, DetachedCriteria.New
                        (
                            () => vendaEstornoItemVO.VendaEstorno.Operacao.Id == VendaEstorno.Operacao.Id,
                            () => vendaEstornoItemVO.VendaEstorno.Operacao.Empresa.Id == VendaEstorno.Operacao.Empresa.Id
                        )
                    );
                    em.CommitTransaction();
                    CorrigeTotais();
                }
                catch (Exception ex)
                {
                    em.RollbackTransaction();
                    ControlUtils.ShowApplicationError(ex);
                }
            }
        }

        /// <summary>
        /// Confirms the popup. It loads the sale item named in hiddenAtendimentoItem and, if that
        /// product has a pickup pending, asks for a supervisor release instead of saving. The
        /// hidden popup fields are left untouched so the accepted release can finish the same
        /// change.
        /// </summary>
        private void btnConfirmarEstornoItem_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (VendaEstorno == null)
                {
                    FillVendaEstorno(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenVendaPrimaryKey.StatelessValue)));
                }
                var vendaEstorno = VendaEstorno;
                var atendimentoItem = new AtendimentoItemVO();
                // With an empty key, an unsaved AtendimentoItemVO is used, so the pending-pickup
                // check and ConfirmarEstornoItem see an item with no loaded data.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenAtendimentoItem.StatelessValue)))
                {
                    var atendimentoItemVO = new AtendimentoItemVO();
                    atendimentoItem = EntityUtils.GetEntityByCriteria<AtendimentoItemVO>(atendimentoItemVO,
                        ExpressionList.New
                        (
                            () => atendimentoItemVO,
                            () => atendimentoItemVO.ValorUnitarioLiquido,
                            () => atendimentoItemVO.Descricao,
                            () => atendimentoItemVO.ProdutoEmbalagem.Id,
                            () => atendimentoItemVO.Atendimento.Cliente.Pessoa.Id,
                            () => atendimentoItemVO.Atendimento.Cliente.Pessoa.NomeRazao
                        ),
                        DetachedCriteria.NewFromKeys(atendimentoItemVO, FormaterUtils.FormatString(hiddenAtendimentoItem.StatelessValue)));
                }
                var liberar = VendaEstornoBusiness.HasRetirarPendente(vendaEstorno.Venda, atendimentoItem.ProdutoEmbalagem);
                if (liberar)
                {
                    hiddenTipoLiberacao.StatelessValue = ItemRetirarPendenteStr;
                    OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                    OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.ProdutoRetirarPendente(atendimentoItem));
                    OperacaoLiberacaoControl.OnVerificarLiberacoes();
                    return;
                }
                ConfirmarEstornoItem(atendimentoItem, vendaEstorno);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        /// <summary>
        /// Finishes a single-item return after a supervisor accepted the release. It rereads the
        /// sale item from the still-populated hidden field and skips the pending-pickup check,
        /// since approval has been given.
        /// </summary>
        private void LiberacaoAceitaItemRetirarPendente()
        {
            try
            {
                if (VendaEstorno == null)
                {
                    FillVendaEstorno(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenVendaPrimaryKey.StatelessValue)));
                }
                var atendimentoItem = new AtendimentoItemVO();
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenAtendimentoItem.StatelessValue)))
                {
                    var atendimentoItemVO = new AtendimentoItemVO();
                    atendimentoItem = EntityUtils.GetEntityByCriteria<AtendimentoItemVO>(atendimentoItemVO,
                       ExpressionList.New
                        (
                            () => atendimentoItemVO,
                            () => atendimentoItemVO.ValorUnitarioLiquido,
                            () => atendimentoItemVO.ProdutoEmbalagem.Id
                        ),
                       DetachedCriteria.NewFromKeys(atendimentoItemVO, FormaterUtils.FormatString(hiddenAtendimentoItem.StatelessValue)));
                }
                ConfirmarEstornoItem(atendimentoItem, VendaEstorno);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        /// <summary>
        /// Finishes the return-all flow after the release was accepted. It rereads the remaining
        /// valid items and runs EstornarTodos without the pending-pickup check, commits, and
        /// recomputes totals.
        /// </summary>
        private void LiberacaoAceitaTodosItemRetirarPendente()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();
                    if (VendaEstorno == null)
                    {
                        FillVendaEstorno(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenVendaPrimaryKey.StatelessValue)));
                    }
                    var vendaEstornoItemNaoDevolvidoVW = new VendaEstornoItemNaoDevolvidoVW();
                    var vendaEstornoItemNaoDevolvidoList = EntityUtils.GetAll<VendaEstornoItemNaoDevolvidoVW>(vendaEstornoItemNaoDevolvidoVW,
                        ExpressionList.New
                        (
                            () => vendaEstornoItemNaoDevolvidoVW.Id,
                            () => vendaEstornoItemNaoDevolvidoVW.QuantidadeNaoDevolvida,
                            () => vendaEstornoItemNaoDevolvidoVW.ValorUnitarioLiquido,
                            () => vendaEstornoItemNaoDevolvidoVW.ValorTotalLiquido,
                            () => vendaEstornoItemNaoDevolvidoVW.Quantidade
                        ),
                        DetachedCriteria.New
                        (
                            () => vendaEstornoItemNaoDevolvidoVW.Atendimento.Id == VendaEstorno.Venda.Atendimento.Id,
                            () => vendaEstornoItemNaoDevolvidoVW.Atendimento.Empresa.Id == VendaEstorno.Venda.Atendimento.Empresa.Id,
                            () => vendaEstornoItemNaoDevolvidoVW.Estado == AtendimentoItemEstadoEnum.Valido
                        )
                    );

                    EstornarTodos(em, vendaEstornoItemNaoDevolvidoList);


                    em.CommitTransaction();
                    CorrigeTotais();
                }
                catch (Exception ex)
                {
                    em.RollbackTransaction();
                    ControlUtils.ShowNotificationError(ex.Message);
                }
            }
        }


        /// <summary>
        /// Validates the popup quantity and writes one return item. In edit mode the typed value
        /// replaces the item's quantity; in add mode it is added. Prices are then derived from the
        /// sale item and the item is saved.
        /// </summary>
        private void ConfirmarEstornoItem(AtendimentoItemVO atendimentoItem, VendaEstornoVO vendaEstorno)
        {
            // A zero quantity is rejected before any lookup.
            if (txtQuantidadeEstorno.GetDecimalValue() == decimal.Zero)
            {
                throw new Exception("A quantidade não pode ser 0");
            }

            var vendaEstornoItem = new VendaEstornoItemVO();
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenVendaEstornoItem.StatelessValue)))
            {
                var vendaEstornoItemVO = new VendaEstornoItemVO();
                vendaEstornoItem = EntityUtils.GetEntityByCriteria<VendaEstornoItemVO>(vendaEstornoItemVO,
                    ExpressionList.New
                    (
                        () => vendaEstornoItemVO,
                        () => vendaEstornoItemVO.AtendimentoItem,
                        () => vendaEstornoItemVO.Quantidade
                    ),
                    DetachedCriteria.NewFromKeys(vendaEstornoItemVO, FormaterUtils.FormatString(hiddenVendaEstornoItem.StatelessValue)));
                vendaEstornoItem.MakeLoaded();
            }

            // Remaining returnable quantity of this sale item for this return, as computed by the
            // business layer; both branches below check the typed value against it.
            var quantidadeReal = VendaEstornoBusiness.ItensRestantes(atendimentoItem, VendaEstorno);

            if (ConvertibleUtils.ToInteger(FormaterUtils.FormatString(hiddenOperacao.StatelessValue)) == ConvertibleUtils.ToInteger((OperacaoTipoEnum.Editar)))
            {
                // In edit mode the item's own current quantity is added back to the limit.
                // Example: remaining 2 and item at 3 give a limit of 5, so typing 4 succeeds and
                // typing 6 fails showing 5.
                if (ConvertibleUtils.ToDecimal(quantidadeReal + vendaEstornoItem.Quantidade) < txtQuantidadeEstorno.GetDecimalValue())
                {
                    txtQuantidadeEstorno.Focus();
                    throw new Exception("A quantidade para estorno excede a quantidade da Venda.\n (Quantidade Venda: " + FormaterUtils.FormatDoubleOrLong(quantidadeReal + vendaEstornoItem.Quantidade, 4) + ")");
                }
                vendaEstornoItem.Quantidade = txtQuantidadeEstorno.GetDecimalValue();
            }
            else
            {
                // In add mode only the remaining quantity is available. Example: remaining 2 and
                // typing 3 fails, showing 2; typing 1 on an item already at 3 stores 4.
                if (quantidadeReal < txtQuantidadeEstorno.GetDecimalValue())
                {
                    txtQuantidadeEstorno.Focus();
                    throw new Exception("A quantidade para estorno excede a quantidade restante.\n (Quantidade restante: " + FormaterUtils.FormatDoubleOrLong(quantidadeReal, 4) + ")");
                }
                vendaEstornoItem.Quantidade += txtQuantidadeEstorno.GetDecimalValue();
            }

            vendaEstornoItem.UsuarioUltimaAlteracao = PageUtils.GetUsuarioLogado(Page);
            vendaEstornoItem.DataUltimaAlteracao = DateTime.Now;

            vendaEstornoItem.VendaEstorno = vendaEstorno;
            vendaEstornoItem.AtendimentoItem = atendimentoItem;
            vendaEstornoItem.AtendimentoItemPrimaryKey = atendimentoItem.PrimaryKey;
            // Same pricing rule as EstornarTodos: when the returned quantity equals the sold
            // quantity, the sale's net total is copied and the unit price is derived from it;
            // otherwise unit price times quantity is used.
            if (vendaEstornoItem.Quantidade == atendimentoItem.Quantidade)
            {
                vendaEstornoItem.ValorUnitarioLiquido = (atendimentoItem.ValorTotalLiquido / vendaEstornoItem.Quantidade);
                vendaEstornoItem.ValorTotalLiquido = atendimentoItem.ValorTotalLiquido;
            }
            else
            {
                vendaEstornoItem.ValorUnitarioLiquido = atendimentoItem.ValorUnitarioLiquido;
                vendaEstornoItem.ValorTotalLiquido = atendimentoItem.ValorUnitarioLiquido * vendaEstornoItem.Quantidade;
            }
            // The window is hidden only after a successful save. A thrown error leaves the popup
            // open for correction, with its hidden keys intact.
            SaveVendaEstornoItem(vendaEstornoItem);
            var rowSelect = gridProdutos.RowSelecionModel;
            rowSelect.ClearSelections();
            rowSelect = gridDevolucoes.RowSelecionModel;
            rowSelect.ClearSelections();
            ControlUtils.ShowMessageBox("Estorno de Item da venda incluida.");
            windowEstorno.Hide();
        }

        /// <summary>
        /// Saves the return item and the return's recomputed totals in one transaction. On any
        /// failure it rolls back and rethrows, so the caller's catch shows the message.
        /// </summary>
        private void SaveVendaEstornoItem(VendaEstornoItemVO estornoItem)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();
                    // An item found by its key goes through MakeLoaded before Save; a new item is
                    // saved as built.
                    var itemForEdit = VendaEstornoBusiness.GetVendaEstornoItem(em, estornoItem.PrimaryKey, null);
                    if (itemForEdit != null)
                    {
                        estornoItem.MakeLoaded();
                    }
                    em.Save(estornoItem);
                    // Flushes the item write before the totals are recomputed, so that the recount
                    // follows the save in this transaction.
                    em.FlushTransaction();
                    // A failed recount only shows a notification. The return is still saved and
                    // committed, keeping the totals it had before.
                    try
                    {
                        VendaEstorno.QuantidadeTotalDevolvida = VendaEstornoBusiness.GetQuantidadeTotalEstorno(VendaEstorno);
                        VendaEstorno.ValorTotalDevolvido = VendaEstornoBusiness.GetValorTotalEstorno(VendaEstorno);
                    }
                    catch
                    {
                        ControlUtils.ShowNotificationError("Erro ao gerar Quantidade e Valor Total do Estorno.");
                    }
                    VendaEstorno.MakeLoaded();
                    // The whole return entity is saved here, unlike CorrigeTotais, which limits
                    // the save to the two total columns.
                    em.Save(VendaEstorno);
                    em.CommitTransaction();
                    gridDevolucoes.Reload();
                    gridProdutos.Reload();
                    // The popup state is cleared only after the commit, so a failed save keeps the
                    // keys for a retry.
                    hiddenVendaEstornoItem.StatelessValue = "";
                    hiddenAtendimentoItem.StatelessValue = "";
                    hiddenOperacao.StatelessValue = "";
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }
        #endregion

        #region Faturamento a pagar
        /// <summary>
        /// Runs when the billing tab is activated. It builds the allowed payment types and loads
        /// the payment page into the panel. Example: a named customer gets "Dinheiro|Credito|Vale",
        /// and the configured general consumer gets "Dinheiro|Vale".
        /// </summary>
        private void pnlFaturamento_Activate(object sender, DirectEventArgs e)
        {
            try
            {
                TipoPagamento = FaturamentoTipoEnum.Dinheiro.ToString();
                // A company without a configured general consumer cannot open billing; the error
                // is caught below.
                var clienteConsumidor = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(PageUtils.GetEmpresaLogada(Page));
                if (clienteConsumidor == null)
                {
                    throw new Exception("Cliente consumidor não configurado");
                }
                var pessoaVO = new PessoaVO();
                var cliente = txtPessoa.GetEntity<PessoaVO>(ExpressionList.New
                (
                    () => pessoaVO.Id
                ));
                if (cliente == null)
                {
                    throw new Exception("Cliente não selecionado");
                }
                if (cliente.Id != clienteConsumidor.Pessoa.Id)
                {
                    // Credit is offered only when the selected customer is not the general
                    // consumer.
                    TipoPagamento = TipoPagamento + "|" + FaturamentoTipoEnum.Credito.ToString();
                }
                TipoPagamento = TipoPagamento + "|" + FaturamentoTipoEnum.Vale.ToString();
                // The panel is cleared before loading, so each activation replaces the previous
                // payment page rather than stacking another.
                pnlFaturamento.ClearContent();
                ControlUtils.LoadPage(pnlFaturamento, "~/Operacoes/FaturamentoPagar/FrmOperacaoFaturamentoPagar.aspx",
                    QueryStringArray.New
                    (
                            QueryString.New("Operacao", EncryptUtils.Encrypt(VendaEstorno.Operacao.PrimaryKey)),
                            QueryString.New("ValorTotal", EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(VendaEstorno.ValorTotalDevolvido))),
                            QueryString.New("TipoOperacaoFinanceira", hiddenOperacaoTipo.StatelessValue.ToString()),
                            QueryString.New("Tipo", EncryptUtils.Encrypt(TipoPagamento))
                    )
                );
            }
            catch (Exception ex)
            {
                // On any failure the products tab is made active again, so the user is not left on
                // an empty billing tab.
                tabPanel.SetActiveTab(pnlProdutos);
                ControlUtils.ShowNotificationError(ex);
            }
        }
        #endregion
        /// <summary>
        /// First step of the final confirmation. It refuses a return with no items, marks the
        /// release as the confirmation kind and hands control to the release control.
        /// ConfirmarEstorno runs when that control raises LiberacaoAceita.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Estorno", ShowMask = true)]
        public void btnConfirmar_Click(bool retorno)
        {
            try
            {
                if (!retorno)
                {
                    return;
                }
                hiddenTipoLiberacao.StatelessValue = ConfirmarStr;
                VerificarEstorno();
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// The total is recomputed from the items by the business layer rather than read from the
        /// stored field. For example, a return whose item quantities sum to zero is rejected.
        /// </summary>
        private void VerificarEstorno()
        {
            decimal quantidadeTotal = VendaEstornoBusiness.GetQuantidadeTotalEstorno(VendaEstorno);

            if (quantidadeTotal == decimal.Zero)
            {
                throw new Exception("Não é possível confirmar um estorno sem produtos.");
            }
        }

        /// <summary>
        /// Single handler for accepted releases. The item and all-items markers resume their
        /// interrupted flows. Any other value, including Confirmar, runs the final validation and
        /// moves the return to EmFaturamento.
        /// </summary>
        private void ConfirmarEstorno()
        {
            try
            {
                if (!StringUtils.IsEmpty(hiddenTipoLiberacao.StatelessValue.ToString()))
                {
                    if (hiddenTipoLiberacao.StatelessValue.ToString() == ItemRetirarPendenteStr)
                    {
                        LiberacaoAceitaItemRetirarPendente();
                        return;
                    }

                    if (hiddenTipoLiberacao.StatelessValue.ToString() == TodosItemRetirarPendenteStr)
                    {
                        LiberacaoAceitaTodosItemRetirarPendente();
                        return;
                    }
                }
                // Operacao is assigned here because ValidaFaturamento, called further down, reads
                // it.
                Operacao = VendaEstorno.Operacao;
                var cliente = txtPessoa.GetEntity<PessoaVO>();
                var vendaVO = new VendaVO();
                // The sale's invoice state and sale state are read fresh here, since
                // FillVendaEstorno does not load the invoice state.
                var venda = EntityUtils.GetEntityByCriteria<VendaVO>(vendaVO, ExpressionList.New
                    (
                        () => vendaVO.NotaFiscalPropria.Estado,
                        () => vendaVO.Estado
                    ),
                    DetachedCriteria.New
                    (
                        () => vendaVO.Id == VendaEstorno.Venda.Id,
                        () => vendaVO.Empresa.Id == VendaEstorno.Venda.Empresa.Id
                    )
                );
                if (Operacao == null)
                {
                    throw new Exception("Operação inválida.");
                }

                // The two branches are exclusive: without a customer-issued return note the CFOP
                // rules below may apply, and with one only the customer's note key is checked.
                if (!chkNotaDevolucaoFoiEmitidaPeloCliente.Checked)
                {
                    // A return tax code and a named customer are required only when the sale has
                    // an authorised invoice of its own, or the sale is in the EmitidaNFe state.
                    if ((venda.NotaFiscalPropria != null && venda.NotaFiscalPropria.Estado == NotaFiscalPropriaEstado.Autorizada) || venda.Estado == VendaEstadoEnum.EmitidaNFe)
                    {
                        // Under an authorised invoice the return cannot go to the general
                        // consumer; a specific customer must be chosen.
                        if (cliente.Id == PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(PageUtils.GetEmpresaLogada(Page)).Pessoa.Id)
                        {
                            throw new Exception("Selecione um Cliente. \nNão é possível realizar estorno para uma venda com Nota Fiscal Autorizada para um Consumidor Padrão");
                        }

                        var cfopVO = new EfdCfopVO();
                        var cfop = txtCfop.GetEntity<EfdCfopVO>(ExpressionList.New
                        (
                            () => cfopVO.IsForaUF
                        )
                        );
                        if (cfop == null)
                        {
                            txtCfop.Focus();
                            throw new Exception("Selecione um CFOP de devolução.");
                        }

                        // The state check compares the Municipio.Sigla of the customer's default
                        // address with the company's. If the customer has no default address or
                        // municipality, the check is skipped and any return CFOP is accepted.
                        var pessoaEndereco = PessoaBusiness.GetEnderecoPadrao(cliente);
                        var empresaVW = new EmpresaVW();
                        empresaVW = EmpresaBusiness.GetEmpresa(ConvertibleUtils.ToDouble(PageUtils.GetEmpresaLogada(Page).Id),
                            ExpressionList.New
                            (
                               () => empresaVW.Endereco.Municipio.Sigla
                           )
                        );


                        if (pessoaEndereco != null && pessoaEndereco.Municipio != null)
                        {
                            if (pessoaEndereco.Municipio.Sigla != empresaVW.Endereco.Municipio.Sigla && !cfop.IsForaUF)
                            {
                                throw new Exception("É necessário usar um CFOP para operações fora do Estado.");
                            }
                            if (pessoaEndereco.Municipio.Sigla == empresaVW.Endereco.Municipio.Sigla && cfop.IsForaUF)
                            {
                                throw new Exception("É necessário usar um CFOP para operações dentro do Estado.");
                            }
                        }
                        // The chosen CFOP is set on the return only in this branch; the save below
                        // writes the Cfop column in every case.
                        VendaEstorno.Cfop = cfop;
                    }
                }
                else
                {
                    // An empty key is accepted; a filled one must be 44 characters, the length of
                    // an electronic invoice access key.
                    if (!StringUtils.IsEmpty(txtChaveDevolucaoEmitidaPeloCliente.Text))
                    {
                        if (!(txtChaveDevolucaoEmitidaPeloCliente.Text.Length == 44))
                        {
                            throw new Exception("A chave da NF do cliente é inválida.");
                        }
                        string chaveDevolucaoEmitidaPeloCliente = txtChaveDevolucaoEmitidaPeloCliente.Text;
                        var notaFiscalFornecedorDevolucaoCliente = new NotaFiscalFornecedorVO();
                        // The key must match the Chave of an existing supplier invoice exactly, or
                        // confirmation stops.
                        notaFiscalFornecedorDevolucaoCliente = EntityUtils.GetEntityByCriteria<NotaFiscalFornecedorVO>(notaFiscalFornecedorDevolucaoCliente,
                             ExpressionList.New
                             (
                                () => notaFiscalFornecedorDevolucaoCliente.Chave
                            ),
                             DetachedCriteria.New
                             (
                                 () => notaFiscalFornecedorDevolucaoCliente.Chave == chaveDevolucaoEmitidaPeloCliente
                             )
                         );
                        if (notaFiscalFornecedorDevolucaoCliente == null)
                        {
                            throw new Exception("Não existe nota de fornecedor com a chave " + chaveDevolucaoEmitidaPeloCliente + ".\nInsira uma chave existente.");
                        }
                        VendaEstorno.ChaveDevolucaoEmitidaPeloCliente = chaveDevolucaoEmitidaPeloCliente;
                    }

                }

                // Billing is checked after the fiscal checks and before any change to
                // VendaEstorno, so a shortfall leaves the return unchanged.
                ValidaFaturamento();

                VendaEstorno.Pessoa = cliente;
                VendaEstorno.Estado = EstornoEstadoEnum.EmFaturamento;
                VendaEstorno.UsuarioUltimaAlteracao = PageUtils.GetUsuarioLogado(Page);
                VendaEstorno.DataUltimaAlteracao = DateTime.Now;
                VendaEstorno.NotaDevolucaoFoiEmitidaPeloCliente = chkNotaDevolucaoFoiEmitidaPeloCliente.Checked;
                VendaEstorno.MakeLoaded();
                // Only the listed columns are written, so the quantity and value totals kept by
                // the item handlers are not overwritten here.
                EntityUtils.SaveSingleOperation(VendaEstorno, () => VendaEstorno.Pessoa,
                                                                    () => VendaEstorno.Estado,
                                                                    () => VendaEstorno.UsuarioUltimaAlteracao,
                                                                    () => VendaEstorno.DataUltimaAlteracao,
                                                                    () => VendaEstorno.Cfop,
                                                                    () => VendaEstorno.NotaDevolucaoFoiEmitidaPeloCliente,
                                                                    () => VendaEstorno.ChaveDevolucaoEmitidaPeloCliente);


                ControlUtils.ShowMessageBox("Estorno realizado com sucesso.");
                // After the success message, the page's parent container is destroyed, closing the
                // form.
                ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Requires the billing already launched for the operation to cover the returned value.
        /// Example: returned 150.00 and launched 100.00 makes the message show 50.00 remaining. The
        /// tab panel is switched to index 2 before throwing.
        /// </summary>
        private void ValidaFaturamento()
        {
            decimal totalLancado = OperacaoFaturamentoPagarBusiness.GetTotalLancado(Operacao);
            if (totalLancado < VendaEstorno.ValorTotalDevolvido)
            {
                tabPanel.SetActiveTab(2);
                throw new Exception(string.Format("É necessário lançar faturamento até que atinja valor total do estorno.\n Valor Total Estorno: R${0}.\n Valor Total Faturado: R${1}.\n Valor Restante à Faturar: R${2}. ", VendaEstorno.ValorTotalDevolvido, totalLancado, (VendaEstorno.ValorTotalDevolvido - totalLancado)));
            }
        }
        /// <summary>
        /// Empty handler for the control's VerificarLiberacoes event, subscribed in OnInit; raising
        /// that event runs no page-side work.
        /// </summary>
        private void VerificarLiberacoes()
        {
        }

        #region Eventos de BeforeSearch GridPanel
        /// <summary>
        /// Adds the pre-filters for the products grid: valid items of this sale's service and
        /// company only. Without a stored key no pre-filters are added. VendaEstorno is reloaded
        /// here when a later request left it null.
        /// </summary>
        private void gridProdutos_PrepareGridFilters()
        {
            var entityInstance = new VendaEstornoItemNaoDevolvidoVW();
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenVendaPrimaryKey.StatelessValue)))
            {
                if (VendaEstorno == null)
                {
                    FillVendaEstorno(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenVendaPrimaryKey.StatelessValue)));
                }

                gridProdutos.AddPreFilter(() => entityInstance.Estado, AtendimentoItemEstadoEnum.Valido, true);
                gridProdutos.AddPreFilter(() => entityInstance.Atendimento.Id, VendaEstorno.Venda.Atendimento.Id, true);
                gridProdutos.AddPreFilter(() => entityInstance.Atendimento.Empresa.Id, VendaEstorno.Venda.Atendimento.Empresa.Id, true);
            }
        }

        /// <summary>
        /// Configures the products grid over the not-returned view, ordered by id, with no paging
        /// or footer. "Qtde Restante" is the column menuEstorno proposes as the quantity to return.
        /// </summary>
        private void gridProdutos_FrmLoad(ConsultaEventArgs args)
        {
            var entityInstance = new VendaEstornoItemNaoDevolvidoVW();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
            args.GridPanel.FooterToolBar.Visible = false;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id,
                new ColumnMetaData { Sortable = true, Header = "Código", Width = 100, Alignment = Alignment.Right, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Ean,
                new ColumnMetaData { Sortable = true, Header = "Ean", Width = 105, Alignment = Alignment.Right, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id,
                new ColumnMetaData { Sortable = true, Header = "Embalagem", Width = 100, Alignment = Alignment.Right, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Produto.Descricao,
                new ColumnMetaData { Sortable = true, Header = "Descrição", Width = 300, Alignment = Alignment.Left, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.QuantidadeNaoDevolvida,
                new ColumnMetaData { Sortable = true, Header = "Qtde Restante", Width = 100, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Right });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioBruto,
                new ColumnMetaData { Header = "Vlr Unitário", Width = 90, Renderer = new DoubleRenderer(), Alignment = Alignment.Right });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade,
                new ColumnMetaData { Header = "Qtde Venda", Width = 95, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Right });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalLiquido,
                new ColumnMetaData { Header = "Vlr Total Liquido", Width = 120, Renderer = new DoubleRenderer(), Alignment = Alignment.Right });
        }

        /// <summary>
        /// Limits the returns grid to items of this return, matched by operation id, service id and
        /// company id. These are the same keys menuEstorno and EstornarTodos use to find an
        /// existing return item.
        /// </summary>
        private void GridDevolucoesPrepareGridFilters()
        {
            var entityInstance = new VendaEstornoItemVO();
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenVendaPrimaryKey.StatelessValue)))
            {
                if (VendaEstorno == null)
                {
                    FillVendaEstorno(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenVendaPrimaryKey.StatelessValue)));
                }
                gridDevolucoes.AddPreFilter(() => entityInstance.VendaEstorno.Operacao.Id, VendaEstorno.Operacao.Id, true);
                gridDevolucoes.AddPreFilter(() => entityInstance.VendaEstorno.Venda.Atendimento.Id, VendaEstorno.Venda.Atendimento.Id, true);
                gridDevolucoes.AddPreFilter(() => entityInstance.VendaEstorno.Venda.Atendimento.Empresa.Id, VendaEstorno.Venda.Atendimento.Empresa.Id, true);
            }
        }

        /// <summary>
        /// Configures the returns grid over the return items, with no paging or footer. Unlike the
        /// products grid it sets no explicit order.
        /// </summary>
        private void GridDevolucoesFrmLoad(ConsultaEventArgs args)
        {
            var entityInstance = new VendaEstornoItemVO();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Visible = false;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.AtendimentoItem.ProdutoEmbalagem.Id,
                new ColumnMetaData { Sortable = true, Header = "Embalagem", Width = 100, Alignment = Alignment.Right, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.AtendimentoItem.ProdutoEmbalagem.Ean,
                new ColumnMetaData { Sortable = true, Header = "Ean", Width = 105, Alignment = Alignment.Right, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.AtendimentoItem.ProdutoEmbalagem.Produto.Descricao,
                new ColumnMetaData { Sortable = true, Header = "Descrição", Width = 300, Alignment = Alignment.Left, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioLiquido,
                new ColumnMetaData { Sortable = true, Header = "Valor Unitário Liq.", Width = 115, Alignment = Alignment.Right, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade,
                new ColumnMetaData { Sortable = true, Header = "Quantidade Devolução", Width = 160, Alignment = Alignment.Right, Renderer = new DecimalFlexRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalLiquido,
                new ColumnMetaData { Sortable = true, Header = "Valor Total Liq.", Width = 110, Alignment = Alignment.Right, Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.AtendimentoItem.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                new ColumnMetaData { Sortable = true, Header = "UN", Width = 45, Alignment = Alignment.Right, Renderer = new IntegerRenderer() });
        }
        #endregion
    }
}
