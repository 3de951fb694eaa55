/*
 * Backs a page that lists and edits the situation records of one received cheque, whose encrypted
 * key arrives in the query string and is kept in hiddenChequePrimaryKey. OnInit builds the action
 * menu, and Page_Load binds the form fields and grid callbacks on every request. The include, edit
 * and detail actions all open windowOperacao, and hiddenChequeSituacaoPrimaryKey tells
 * btnConfirmar_Click whether to insert or update. An insert creates an Operacao and the situation
 * row, then calls GerarEstornoFinanceiro, all in one transaction. If the cheque's parcel was
 * liquidated, that call reopens the parcel and posts a negative movement to exactly one cash
 * register, treasury or bank account.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Linq.Expressions;
using System.Web.UI;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Cheque
{
    public partial class FrmChequeSituacao : WPGenerica
    {
        /// <summary>
        /// Holds the situation being edited during the current request only. Each request builds a
        /// new page instance, so LoadChequeSituacao and btnConfirmar_Click each start it afresh.
        /// </summary>
        protected ChequeSituacaoVO ChequeSituacao
        {
            get;
            set;
        }

        /// <summary>
        /// Builds the grid's action menu in a fixed order: Incluir, then optionally Editar and
        /// Excluir, then Detalhar. Items are added during init so they exist before their direct
        /// events are processed later in the request.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            {
                var menu = new PMenuItem() { ID = "menuIncluir", Text = "Incluir", IconCls = "css-class-btnIncluir" };
                menu.DirectEvents.Click.Event += menuIncluir_Click;
                consulta.AddMenuItemAcoes(menu);
            }

            // Editar and Excluir appear only when the logged-in user's financial preference allows
            // editing or deleting cheque devolutions. menuExcluir_Click repeats the same check on
            // the server.
            if (PreferenciaUsuarioFinanceiroBusiness.IsEditarExcluirDevolucoesCheque(PageUtils.GetEmpresaLogada(Page), this.GetUsuarioLogado()))
            {
                var menuEditar = new PMenuItem() { ID = "menuEditar", Text = "Editar", IconCls = "css-class-btnEditar" };
                menuEditar.DirectEvents.Click.Event += menuEditar_Click;
                consulta.AddMenuItemAcoes(menuEditar);

                var menuExcluir = new PMenuItem() { ID = "menuExcluir", Text = "Excluir", IconCls = "css-class-btnExcluir" };
                // Excluir has no direct event. The client shows a yes/no confirmation, and the
                // confirmation then calls the menuExcluir_Click direct method.
                menuExcluir.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente excluir o registro?", menuExcluir_Click);
                consulta.AddMenuItemAcoes(menuExcluir);
            }

            {
                var menu = new PMenuItem() { ID = "menuDetalhar", Text = "Detalhar", IconCls = "css-class-btnDetalhar" };
                menu.DirectEvents.Click.Event += menuDetalhar_Click;
                consulta.AddMenuItemAcoes(menu);
            }

            consulta.SetMenuUpload();
        }

        /// <summary>
        /// Runs on every request, including direct events. It rebinds the controls and reattaches
        /// the server-side handlers, because handlers attached in code do not survive from one page
        /// instance to the next.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // The cheque key is only present in the URL on the page's first request. Later
                // requests rely on the value kept in the stateless hidden field.
                if (Request.QueryString["PrimaryKey"] != null)
                {
                    hiddenChequePrimaryKey.StatelessValue = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
                }

                // This instance and the local VOs below serve only as anchors for the binding
                // expressions. No data is loaded into them.
                ChequeSituacaoVO EntityInstance = new ChequeSituacaoVO();

                #region PEntitySearchField

                // Binds the situation-type lookup to ChequeTipoSituacao and shows the chosen
                // record's description in the companion text box. The trigger button and special
                // keys open the lookup page at ConsultaUrl.
                txtTipoSituacao.SetDataColumn(() => EntityInstance.ChequeTipoSituacao);
                txtTipoSituacao.DefaultTextControl = txtTipoSituacaoDescricao;
                txtTipoSituacao.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroChequeTipoSituacao.aspx";
                txtTipoSituacao.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtTipoSituacao.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // The register, treasury, bank-account and cost-centre lookups are not columns of
                // the situation. They only feed GerarEstornoFinanceiro when a new situation is
                // inserted.
                FinanceiroRegistradoraVO registradora = new FinanceiroRegistradoraVO();
                txtRegistradora.SetDataColumn(() => registradora);
                txtRegistradora.DefaultTextControl = txtRegistradoraDescricao;
                txtRegistradora.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroRegistradora.aspx";
                // The pre-filter keeps the lookup to records whose Ativo is true. Treasury and
                // bank account below get the same filter, and the cost centre does not.
                txtRegistradora.AddPreFilter(() => registradora.Ativo, true);
                txtRegistradora.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtRegistradora.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                FinanceiroTesourariaVO tesouraria = new FinanceiroTesourariaVO();
                txtTesouraria.SetDataColumn(() => tesouraria);
                txtTesouraria.DefaultTextControl = txtTesourariaDescricao;
                txtTesouraria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroTesouraria.aspx";
                txtTesouraria.AddPreFilter(() => tesouraria.Ativo, true);
                txtTesouraria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtTesouraria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                FinanceiroContaBancariaVO contaBancaria = new FinanceiroContaBancariaVO();
                txtContaBancaria.SetDataColumn(() => contaBancaria);
                txtContaBancaria.DefaultTextControl = txtContaBancariaDescricao;
                txtContaBancaria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancaria.aspx";
                txtContaBancaria.AddPreFilter(() => contaBancaria.Ativo, true);
                txtContaBancaria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtContaBancaria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                txtCentroCusto.SetDataColumn(() => centroCusto);
                txtCentroCusto.DefaultTextControl = txtCentroCustoDescricao;
                txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                txtCentroCusto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCentroCusto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                #endregion PEntitySearchField

                #region PDateBox

                txtDataDevolucao.SetDataColumn(() => EntityInstance.DataDevolucao);

                #endregion PDateBox

                #region PTextArea

                txtObservacao.SetDataColumn(() => EntityInstance.Observacao);

                #endregion PTextArea

                // The grid control receives the master of this page's master page, not the typed
                // Master property declared at the end of the class.
                consulta.Master = (System.Web.UI.MasterPage)this.Master.Master;
                // Wires the grid callbacks: ConsultaFrmLoad defines the columns,
                // consulta_PrepareGridFilters restricts the rows to this cheque, and GetOperacaoVO
                // supplies the selected row's operation.
                consulta.PrepareGrid += new ConsultaEventHandler(ConsultaFrmLoad);
                consulta.PrepareGridFilters += consulta_PrepareGridFilters;
                consulta.GridPanel.HiddenPreFilters = HiddenPreFilters;
                consulta.GetOperacaoVO += GetOperacaoVO;
                btnConfirmarOperacao.DirectClick += btnConfirmar_Click;
                // After the observation field, focus moves to the confirm button.
                txtObservacao.SetNextFocusComponent(btnConfirmarOperacao);

                // Client-side listeners that close the window or the parent container are attached
                // only on the first, non-postback request.
                if (!IsPostBack)
                {
                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
                    btnCancelarOperacao.Listeners.Click.Handler += ExtHelper.Hide(windowOperacao);
                    btnVoltarOperacao.Listeners.Click.Handler += ExtHelper.Hide(windowOperacao);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Prepares windowOperacao for a new situation. It clears the fields and empties
        /// hiddenChequeSituacaoPrimaryKey so btnConfirmar_Click takes the insert branch. It also
        /// shows the cheque parcel's liquidated value.
        /// </summary>
        private void menuIncluir_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                ControlUtils.LimpaTodosOsCamposNoContainer(windowOperacao);

                hiddenChequeSituacaoPrimaryKey.SetValueCall(string.Empty);

                // Passing false shows the confirm and cancel buttons, hides the back button, and
                // enables the editable fields.
                DisableComponentes(false);

                var chequeVO = new ChequeParcelaReceberVO();
                chequeVO.SetPrimaryKey(hiddenChequePrimaryKey.StatelessValue.FormatString());
                // Loads only the parcel's Liquidado flag and ValorLiquidado for the cheque key.
                // For example, a parcel liquidated at 150.00 shows 150.00 in lblValor.
                chequeVO = chequeVO.FillEntity(ExpressionList.New(
                    () => chequeVO.DocumentoParcelaReceber.Situacao.Liquidado,
                    () => chequeVO.DocumentoParcelaReceber.ValorLiquidado
                ));
                lblValor.Text = chequeVO.DocumentoParcelaReceber.ValorLiquidado.FormatDecimal();

                // For a parcel that is not liquidated, GerarEstornoFinanceiro returns without
                // reading the financial destination fields. Those fields are disabled so nothing
                // is chosen for them.
                if (!chequeVO.DocumentoParcelaReceber.Situacao.Liquidado)
                {
                    txtCentroCusto.Disabled = true;
                    txtRegistradora.Disabled = true;
                    txtTesouraria.Disabled = true;
                    txtContaBancaria.Disabled = true;
                }

                windowOperacao.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        private void menuEditar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            menuEditarDetalhar(false);
        }

        /// <summary>
        /// Exposed as an Ext.Net direct method under the page's namespace so the client
        /// confirmation built in OnInit can call it. ShowMask shows a loading mask while the call
        /// runs.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Cheque", ShowMask = true)]
        public void menuExcluir_Click(bool result)
        {
            // The permission check and the deletion share one transaction. Any exception,
            // including the permission and selection checks, rolls it back and reaches the user as
            // an error notification.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    if (!PreferenciaUsuarioFinanceiroBusiness.IsEditarExcluirDevolucoesCheque(em, PageUtils.GetEmpresaLogada(Page), this.GetUsuarioLogado()))
                    {
                        throw new Exception("Usuário sem permissão para excluir o registro.");
                    }


                    // The grid's first selection model is taken to be a row model.
                    // SelectedRecordID is the key of the selected situation row.
                    Ext.Net.RowSelectionModel RowSelectionModel1 = consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;
                    if (RowSelectionModel1.SelectedRows.Count < 1)
                    {
                        throw new Exception("É necessário selecionar uma linha do grid!");
                    }

                    ChequeSituacaoVO situacao = new ChequeSituacaoVO();
                    situacao.SetPrimaryKey(RowSelectionModel1.SelectedRecordID);
                    // The entity is built from its key alone and marked loaded before Delete. The
                    // update branch of btnConfirmar_Click does the same before its column-limited
                    // Save, while inserts save a fresh instance.
                    situacao.MakeLoaded();
                    em.Delete(situacao);

                    em.CommitTransaction();
                    ControlUtils.ShowNotification("Situação Excluida Com Sucesso!");
                    // The grid is reloaded only after a successful commit, so the removed row
                    // disappears from the list.
                    consulta.ReloadGrid();
                }
                catch (Exception ex)
                {
                    em.RollbackTransaction();
                    ControlUtils.ShowNotificationError(ex);
                }
            }
        }

        private void menuDetalhar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            menuEditarDetalhar(true);
        }

        /// <summary>
        /// Shared by Editar and Detalhar. Both need a selected row, load that situation into the
        /// window, and differ only in IsDetalhar: true makes the window read-only with just a back
        /// button.
        /// </summary>
        private void menuEditarDetalhar(bool IsDetalhar)
        {
            try
            {
                Ext.Net.RowSelectionModel RowSelectionModel1 = consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;
                if (RowSelectionModel1.SelectedRows.Count < 1)
                {
                    // With no selection, a message box is shown and the window stays closed. This
                    // differs from the delete and operation paths, which throw instead.
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                DisableComponentes(IsDetalhar);

                LoadChequeSituacao(RowSelectionModel1.SelectedRecordID);

                windowOperacao.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Toggles the window between edit mode (false) and read-only detail mode (true). For true,
        /// confirm and cancel are hidden, back is shown, and type, date and observation are
        /// disabled. The financial destination fields are not touched here.
        /// </summary>
        private void DisableComponentes(bool value)
        {
            btnConfirmarOperacao.Hidden = value;
            btnCancelarOperacao.Hidden = value;
            btnVoltarOperacao.Hidden = !value;

            txtTipoSituacao.Disabled = value;
            txtDataDevolucao.Disabled = value;
            txtObservacao.Disabled = value;
        }

        /// <summary>
        /// Callback for the grid control's GetOperacaoVO event. It requires exactly one selected
        /// row and returns the Operacao referenced by that situation. Zero or several rows show a
        /// message box and return null.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            try
            {
                Ext.Net.RowSelectionModel RowSelectionModel1 = consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;
                if (RowSelectionModel1.SelectedRows.Count < 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                if (RowSelectionModel1.SelectedRows.Count > 1)
                {
                    throw new Exception("Selecione apenas uma linha do grid.");
                }

                var chequeVO = new ChequeSituacaoVO();
                // Fetches the situation by the selected key, loading only its Operacao reference.
                chequeVO = chequeVO.GetEntityByCriteria<ChequeSituacaoVO>(
                    ExpressionList.New(() => chequeVO.Operacao),
                    DetachedCriteria.NewFromKeys(chequeVO, RowSelectionModel1.SelectedRecordID)
                );

                return chequeVO.Operacao;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Fills the window from an existing situation. Storing the key in
        /// hiddenChequeSituacaoPrimaryKey first makes the next confirm take the update branch
        /// instead of inserting.
        /// </summary>
        private void LoadChequeSituacao(string primaryKey)
        {
            hiddenChequeSituacaoPrimaryKey.SetValueCall(primaryKey);

            // chequeVO only anchors the expressions naming the columns to load. The values are
            // read into ChequeSituacao.
            var chequeVO = new ChequeSituacaoVO();

            ChequeSituacao = new ChequeSituacaoVO();
            ChequeSituacao = ChequeSituacao.FillEntity(primaryKey, ExpressionList.New(
                () => chequeVO.ChequeTipoSituacao.Id,
                () => chequeVO.DataDevolucao,
                () => chequeVO.Observacao
            ));

            var chequeTipoSituacaoVO = new ChequeTipoSituacaoVO();
            // The situation only carries the type's Id, so the type is filled again with its Id
            // and Descricao. It is then pushed into the lookup, which also fills
            // txtTipoSituacaoDescricao.
            txtTipoSituacao.SearchEntity(ChequeSituacao.ChequeTipoSituacao.FillEntity(ExpressionList.New(() => chequeTipoSituacaoVO.Id,
                                                                                        () => chequeTipoSituacaoVO.Descricao)));

            txtDataDevolucao.SetTextValue(ChequeSituacao.DataDevolucao);
            txtObservacao.SetTextValue(ChequeSituacao.Observacao);
        }

        /// <summary>
        /// Reverses the receipt of a liquidated cheque parcel inside the caller's transaction. It
        /// reopens the parcel and posts the liquidated value as a negative movement to the one
        /// chosen register, treasury or bank account. Any exception propagates, so
        /// btnConfirmar_Click rolls back the situation and operation it has already saved.
        /// </summary>
        private void GerarEstornoFinanceiro(IEntityManager em, OperacaoVO operacao)
        {
            try
            {
                var chequeParcelaReceberVO = new ChequeParcelaReceberVO();
                chequeParcelaReceberVO.SetPrimaryKey(hiddenChequePrimaryKey.StatelessValue.FormatString());

                Expression<Func<Object>>[] expressions = {
                    () => chequeParcelaReceberVO.DocumentoParcelaReceber.ValorLiquidado,
                    () => chequeParcelaReceberVO.DocumentoParcelaReceber.ValorCapitalTotal,
                    () => chequeParcelaReceberVO.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.Id,
                    () => chequeParcelaReceberVO.DocumentoParcelaReceber.Situacao.Liquidado,
                    () => chequeParcelaReceberVO.DocumentoParcelaReceber.DocumentoRecebimento.IsRenegociacao
                };
                // Loads, through the same entity manager, the parcel values this method needs:
                // liquidated and capital totals, the client's person, the Liquidado flag and the
                // receipt's renegotiation flag.
                chequeParcelaReceberVO = chequeParcelaReceberVO.FillEntity(em, ExpressionList.New(expressions));

                // A parcel that is not liquidated has nothing to reverse. The situation is still
                // saved by the caller, and the destination fields are never read.
                if (!chequeParcelaReceberVO.DocumentoParcelaReceber.Situacao.Liquidado)
                {
                    return;
                }

                // The amount to reverse is the whole liquidated value, captured before the parcel
                // is reset to zero below.
                decimal ValorDevolucao = chequeParcelaReceberVO.DocumentoParcelaReceber.ValorLiquidado;


                FinanceiroCentroCustoVO centroCustoVO = new FinanceiroCentroCustoVO();
                // A cost centre is mandatory for the movement. An empty lookup yields null and
                // aborts the whole insert.
                centroCustoVO = txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>(em, ExpressionList.NewArray(() => centroCustoVO.Id));

                if (centroCustoVO == null)
                {
                    txtCentroCusto.Focus();
                    throw new Exception("Selecione um centro de custo.");
                }

                FinanceiroRegistradoraVO registradoraVo = new FinanceiroRegistradoraVO();
                // Each destination loads its Id and its Empresa Id. The company Id is compared
                // with the logged-in company before posting.
                registradoraVo = txtRegistradora.GetEntity<FinanceiroRegistradoraVO>(em, ExpressionList.NewArray(() => registradoraVo.Id, () => registradoraVo.Empresa.Id));

                FinanceiroTesourariaVO tesourariaVo = new FinanceiroTesourariaVO();
                tesourariaVo = txtTesouraria.GetEntity<FinanceiroTesourariaVO>(em, ExpressionList.NewArray(() => tesourariaVo.Id, () => tesourariaVo.Empresa.Id));

                FinanceiroContaBancariaVO contaBancariaVo = new FinanceiroContaBancariaVO();
                contaBancariaVo = txtContaBancaria.GetEntity<FinanceiroContaBancariaVO>(em, ExpressionList.NewArray(() => contaBancariaVo.Id, () => contaBancariaVo.Empresa.Id));

                // Exactly one destination must be filled. For example, register plus treasury
                // counts 2, and nothing chosen counts 0; both throw, and only 1 continues.
                int contFormasPagamento = 0;
                if (registradoraVo != null) contFormasPagamento++;
                if (tesourariaVo != null) contFormasPagamento++;
                if (contaBancariaVo != null) contFormasPagamento++;

                if (contFormasPagamento != 1)
                {
                    txtRegistradora.Focus();
                    throw new Exception("Escolha uma(apenas) opção financeira: registradora, tesouraria ou conta bancária.");
                }

                var empresaVO = this.GetEmpresaLogada();
                var usuarioVO = this.GetUsuarioLogado();

                // Devolve o valor liquidado ao documento.
                string OperacaoDescricao = $"Devolução do Cheque[{chequeParcelaReceberVO.DocumentoParcelaReceber.Id:0}] - {operacao.Data:dd/MM/yyyy} " + txtObservacao.Text;
                // The client's person of the parcel's contract is recorded as the counterpart on
                // the movement.
                PessoaVO PessoaVO = chequeParcelaReceberVO.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa;

                DocumentoParcelaReceberVO parcela = chequeParcelaReceberVO.DocumentoParcelaReceber;
                // Resets the parcel to the open state. The receipt link, date and time are
                // cleared, the restant value goes back to the full capital and the liquidated
                // value to zero. For example, capital 200.00 liquidated at 150.00 ends with
                // ValorRestante 200.00 and ValorLiquidado 0.
                DocumentoSituacaoVO DocumentoSituacaoVO = DocumentoSituacaoBusiness.GetDocumentoSituacao(DocumentoSituacaoEnum.Aberto);

                parcela.DocumentoRecebimento = null;
                parcela.DataRecebimento = null;
                parcela.HoraRecebimento = null;
                parcela.Situacao = DocumentoSituacaoVO;
                parcela.ValorRestante = parcela.ValorCapitalTotal;
                parcela.IsRenegociacao = false;
                parcela.ValorLiquidado = 0;
                // Saves only the listed columns of the parcel, leaving its other columns as they
                // are.
                em.Save(parcela,
                    () => parcela.DocumentoRecebimento,
                    () => parcela.DataRecebimento,
                    () => parcela.HoraRecebimento,
                    () => parcela.Situacao,
                    () => parcela.ValorRestante,
                    () => parcela.ValorLiquidado,
                    () => parcela.IsRenegociacao,
                    () => parcela.DocumentoRecebimento.IsRenegociacao
                );

                // The chosen destination must belong to the logged-in company, or the method
                // throws. These checks run after the parcel save, but the caller's rollback undoes
                // that save as well.
                if (registradoraVo != null)
                {
                    if (empresaVO.Id != registradoraVo.Empresa.Id) throw new Exception("Não é possível realizar uma inclusão em uma registradora de outra empresa.");

                    // A register only accepts the movement while it has an opening. Without one,
                    // the method throws and nothing is posted.
                    RegistradoraAberturaVO registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(em, registradoraVo);

                    if (registradoraAbertura != null)
                    {
                        // The value is passed negated, so a liquidated 150.00 becomes a movement
                        // of -150.00 tied to the new operation, cost centre and description.
                        RegistradoraMovimentacaoEspecieVO registradoraMovimentacao = RegistradoraBusiness.InserirMovimentacaoEspecie(
                            em, empresaVO, usuarioVO, operacao, PessoaVO, registradoraAbertura, -ValorDevolucao, 0, centroCustoVO, OperacaoDescricao);
                        em.Save(registradoraMovimentacao);
                    }
                    else
                    {
                        throw new Exception("Esta registradora não está aberta.");
                    }
                }
                else if (tesourariaVo != null)
                {
                    if (empresaVO.Id != tesourariaVo.Empresa.Id) throw new Exception("Não é possível realizar uma inclusão em uma tesouraria de outra empresa.");

                    // The treasury and bank-account branches post the same negated value with the
                    // same operation, person, cost centre and description. They have no opening
                    // check.
                    TesourariaMovimentacaoEspecieVO tesourariMovimentacao = TesourariaBusiness.InserirMovimentacaoEspecie(
                        em, empresaVO, usuarioVO, operacao, PessoaVO, tesourariaVo, -ValorDevolucao, centroCustoVO, OperacaoDescricao);
                    em.Save(tesourariMovimentacao);
                }
                else if (contaBancariaVo != null)
                {
                    if (empresaVO.Id != contaBancariaVo.Empresa.Id) throw new Exception("Não é possível realizar uma inclusão em uma conta bancária de outra empresa.");

                    ContaBancariaMovimentacaoEspecieVO contaBancariMovimentacao = ContaBancariaBusiness.InserirMovimentacaoEspecie(
                        em, empresaVO, usuarioVO, operacao, PessoaVO, contaBancariaVo, -ValorDevolucao, centroCustoVO, OperacaoDescricao);
                    em.Save(contaBancariMovimentacao);
                }

                // Reports the reversed amount with two decimals, for example 150.00, before the
                // caller commits.
                ControlUtils.ShowMessageBox(string.Format("O valor liquidado(R${0:0.00}) do cheque foi estornado.", ValorDevolucao));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Saves the window's situation in one transaction. A non-empty
        /// hiddenChequeSituacaoPrimaryKey updates type, date and observation of that situation. An
        /// empty one inserts a new situation with its own Operacao and then runs the financial
        /// reversal.
        /// </summary>
        private void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    ChequeSituacao = new ChequeSituacaoVO();

                    string Mensagem;

                    // A missing situation type stops the save with a notification and moves focus
                    // to that field. The window stays open.
                    ChequeTipoSituacaoVO chequeTipoSituacaoVO = txtTipoSituacao.GetEntity<ChequeTipoSituacaoVO>();
                    if (chequeTipoSituacaoVO == null)
                    {
                        ControlUtils.ShowNotificationError("Selecione um Tipo de Situação.");
                        txtTipoSituacao.Focus();

                        return;
                    }

                    // Any devolution date before the fixed cutoff constructed here is rejected,
                    // and focus moves to the date field.
                    DateTime DataDevol = txtDataDevolucao.GetDateTime().ToDateTime();
                    if (DataDevol < new DateTime(2010, 1, 1))
                    {
                        ControlUtils.ShowNotificationError("Insira a Data de Devolução Válida.");
                        txtDataDevolucao.Focus();

                        return;
                    }

                    ChequeSituacao.ChequeTipoSituacao = chequeTipoSituacaoVO;
                    ChequeSituacao.DataDevolucao = DataDevol;
                    ChequeSituacao.Observacao = txtObservacao.Text;

                    // Update branch: the key comes from LoadChequeSituacao, and only the three
                    // edited columns are written. The operation and the cheque link stay
                    // unchanged, and no reversal is posted.
                    if (!hiddenChequeSituacaoPrimaryKey.StatelessValue.FormatString().IsEmpty())
                    {
                        ChequeSituacao.SetPrimaryKey(hiddenChequeSituacaoPrimaryKey.StatelessValue.FormatString());
                        ChequeSituacao.MakeLoaded();

                        em.Save(ChequeSituacao,
                            () => ChequeSituacao.ChequeTipoSituacao,
                            () => ChequeSituacao.DataDevolucao,
                            () => ChequeSituacao.Observacao
                        );

                        Mensagem = "Situação Alterada.";
                    }
                    else
                    {
                        // Insert branch: links the situation to the cheque whose key came from the
                        // query string.
                        ChequeSituacao.ChequeParcelaReceber = new ChequeParcelaReceberVO();
                        ChequeSituacao.ChequeParcelaReceber.SetPrimaryKey(hiddenChequePrimaryKey.StatelessValue.FormatString());

                        // The new operation is saved first, so the situation can reference it.
                        // GerarEstornoFinanceiro later uses the same operation for the movement
                        // and its description date.
                        OperacaoVO operacao = OperacaoBusiness.GerarOperacao(this.GetEmpresaLogada(), this.GetUsuarioLogado(), true);
                        operacao.Descricao = $"Nova Situação[{chequeTipoSituacaoVO.Id:0}] do ChequeParcela[{ChequeSituacao.ChequeParcelaReceber.DocumentoParcelaReceber.Id:0}]";
                        em.Save(operacao);

                        ChequeSituacao.Operacao = operacao;
                        em.Save(ChequeSituacao);

                        Mensagem = "Nova Situação Inserida.";

                        // The reversal runs last in the transaction. If it throws, for example for
                        // no destination or a closed register, the catch rolls back the operation
                        // and situation too.
                        GerarEstornoFinanceiro(em, operacao);
                    }

                    em.CommitTransaction();
                    ControlUtils.ShowNotification(Mensagem);

                    // Fecha a janela de operação.
                    ControlUtils.Call(ExtHelper.Hide(windowOperacao));

                    consulta.ReloadGrid();
                }
                catch (Exception ex)
                {
                    em.RollbackTransaction();
                    ControlUtils.ShowNotificationError(ex);
                }
            }
        }

        #region Consulta Implementation Procedures

        /// <summary>
        /// Builds the grid filters. When a cheque key is present, rows are pre-filtered to
        /// situations whose parcel Id equals that key. Users can then also filter by situation type
        /// and devolution date.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            #region Prepare Filters
            ChequeSituacaoVO EntityInstance = new ChequeSituacaoVO();
            consulta.GridPanel.InitFilters(EntityInstance);

            if (!hiddenChequePrimaryKey.StatelessValue.FormatString().IsEmpty())
            {
                var ChequeParcelaReceberVO = new DocumentoParcelaReceberVO();
                ChequeParcelaReceberVO.SetPrimaryKey(hiddenChequePrimaryKey.StatelessValue.FormatString());

                // The pre-filter is built from a parcel entity keyed with the cheque key, so its
                // Id is the value compared against each situation's parcel Id.
                consulta.GridPanel.AddPreFilter(() => EntityInstance.ChequeParcelaReceber.DocumentoParcelaReceber.Id, ChequeParcelaReceberVO.Id, true);
            }

            consulta.GridPanel.AddFilter(() => EntityInstance.ChequeTipoSituacao, "Situação", true);
            consulta.GridPanel.AddFilter(() => EntityInstance.DataDevolucao, "Dt. Devolução", true);
            #endregion
        }

        /// <summary>
        /// Configures the grid's query and columns. It loads automatically, shows every row with no
        /// pagination, and orders by devolution date with the newest first.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            ChequeSituacaoVO EntityInstance = new ChequeSituacaoVO();

            args.GridPanel.SearchConfig.Title = "Cheque Situação";
            args.GridPanel.SearchConfig.EntityInstance = EntityInstance;
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => EntityInstance.DataDevolucao);

            #region AddColumn
            // A narrow fixed column shows a camera icon when the situation has a first attachment,
            // and stays empty when PrimeiroAnexo is null.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => EntityInstance.PrimeiroAnexo, new ColumnMetaData
            {
                Sortable = false,
                Header = string.Empty,
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalRenderer(
                    trueRenderer: new ImageRenderer() { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() },
                    falseRenderer: new EmptyRenderer(),
                    conditionDelegate: x => x != null
                )
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => EntityInstance.Id, new ColumnMetaData
            {
                Sortable = true,
                Header = "Código",
                Width = 10,
                Renderer = new IntegerRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => EntityInstance.ChequeParcelaReceber.DocumentoParcelaReceber.Id, new ColumnMetaData
            {
                Sortable = true,
                Header = "Código Cheque",
                Width = 10,
                Renderer = new IntegerRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => EntityInstance.DataDevolucao, new ColumnMetaData
            {
                Width = 20,
                Header = "Dt. Devolução",
                Renderer = new DateRenderer()
            });

            #region Tipo Situação
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => EntityInstance.ChequeTipoSituacao.Id, new ColumnMetaData
            {
                Sortable = true,
                Header = "Código Situação",
                Width = 10,
                Renderer = new IntegerRenderer()
            });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => EntityInstance.ChequeTipoSituacao.Descricao, new ColumnMetaData
            {
                Sortable = true,
                Header = "Situação Desc.",
                Width = 30
            });
            #endregion

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => EntityInstance.Observacao, new ColumnMetaData
            {
                Sortable = false,
                Header = "Observação",
                Width = 30
            });
            #endregion

            // Uses the typed Master property to show the grid title as the page title.
            Master.Title = args.GridPanel.SearchConfig.Title;
        }

        #endregion Consulta Implementation Procedures

        /// <summary>
        /// Replaces the inherited Master with a typed cast to the default generic master. The cast
        /// throws if the page runs under a different master.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master => (PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)base.Master;
    }
}
