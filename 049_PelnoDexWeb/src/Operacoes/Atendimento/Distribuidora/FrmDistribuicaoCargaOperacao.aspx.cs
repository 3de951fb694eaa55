/*
 * Creates and maintains a cargo distribution: the user picks a driver, a vehicle and a date,
 * starts the distribution, attaches or removes sales through a pop-up window and a grid, then
 * saves or finalizes it. The record's key lives in hiddenDistribuicaoCargaPrimaryKey. It is
 * decrypted from the query string or set right after creation, and each handler reloads the entity
 * from that key inside its own entity manager and transaction. After every insert or delete, the
 * quantity and value labels are recomputed in the same transaction, and the grid is reloaded.
 * Finalizing also opens the print page for the saved distribution.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Atendimento.Distribuidora;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Veiculo;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento.Distribuidora;
using PelnoDex.Domain.Enums.Atendimento.Distribuidora;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Master.Pages.Sistema;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;

namespace PelnoDex.Web.Operacoes.Atendimento.Distribuidora
{
    public partial class FrmDistribuicaoCargaOperacao : WPGenerica
    {
        /*—————  PROPRIEDADES  —————*/
        public string TabId;
        /// <summary>
        /// Read from the encrypted query string only on the first load; the value Detalhar puts the
        /// whole screen into read-only mode through BlockEdit.
        /// </summary>
        public OperacaoTipoEnum OperacaoTipo { get; set; }

        /// <summary>
        /// Holds the entity only for the current request, because each request builds a new page
        /// instance; handlers reassign it from the hidden key before they use it.
        /// </summary>
        private DistribuicaoCargaVO DistribuicaoCarga { get; set; }

        public new WMGenericBase Master => (WMGenericBase)base.Master;

        /*—————  CICLO DE VIDA  —————*/
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Runs in PreInit, which comes before any control initialisation in the page
            // lifecycle.
            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // — captura de chave
            if (Request.QueryString["PrimaryKey"] != null)
                hiddenDistribuicaoCargaPrimaryKey.StatelessValue = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);

            // TabId is a plain field on a fresh page instance, so in practice it is decrypted from
            // the query string on every request; it is later handed to AbrirTelaImpressao to find
            // the tab that hosts the print page.
            if (StringUtils.IsEmpty(TabId))
                TabId = EncryptUtils.Decrypt(Request.QueryString["TabId"]);

            /* ---------- LIGAÇÃO DE EVENTOS ---------- */
            btnIniciarDistribuicao.DirectClick += btnIniciarDistribuicao_Click;
            // Handlers are attached on every request, postbacks included, so the new page instance
            // can route the direct events that come back from the browser.
            btnSalvar.DirectClick += btnSalvar_Click;

            // motorista
            var distEntity = new DistribuicaoCargaVO();
            // The distEntity instance only supplies property expressions that bind each field to a
            // column; its values are never read here.
            txtCodigo.SetDataColumn(() => distEntity.Id);
            txtMotorista.SetDataColumn(() => distEntity.Entregador);
            // The lookup shows the chosen driver's description in txtMotoristaDescricao and opens
            // the driver register page when a search is requested.
            txtMotorista.DefaultTextControl = txtMotoristaDescricao;
            txtMotorista.ConsultaUrl = "~/Cadastros/Atendimento/FrmCad_Entregador.aspx";
            // The trigger click and the special key both go through the shared consultation
            // handlers, the same pair used by the vehicle and sale lookups.
            txtMotorista.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtMotorista.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // veículo
            txtVeiculo.SetDataColumn(() => distEntity.Veiculo);
            // Same lookup pattern as the driver, with the description in txtVeiculoDescricao and
            // searches on the vehicle register page.
            txtVeiculo.DefaultTextControl = txtVeiculoDescricao;
            txtVeiculo.ConsultaUrl = "~/Cadastros/Veiculo/FrmCad_Veiculo.aspx";
            txtVeiculo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtVeiculo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // data / observação
            txtData.SetDataColumn(() => distEntity.Data);
            txtObservacao.SetDataColumn(() => distEntity.Observacao);

            /* ---------- GRID & JANELA DE VENDAS ---------- */
            var vendaItemEntity = new DistribuicaoCargaItemVO();
            // The logged company is used to prefilter sale searches, so the lookup only offers
            // sales of that company.
            var empresaLogada   = PageUtils.GetEmpresaLogada(Page);

            var vendaEntity = new VendaVO();
            // Binds the whole VendaVO rather than one property. The key text of this field is
            // later concatenated with the logged company Id to form the Id plus Empresa.Id key
            // passed to NewFromKeys.
            txtVenda.SetDataColumn(() => vendaEntity);
            txtVenda.DefaultTextControl = txtVendaDescricao;
            txtVenda.ConsultaUrl = "~/Consultas/Atendimento/FrmConsulta_Venda.aspx";
            txtVenda.AddUniqueKeyExpression(() => vendaEntity.Id);
            // Adds the company restriction to the sale search.
            txtVenda.AddPreFilter(() => vendaEntity.Empresa.Id, empresaLogada.Id);
            txtVenda.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtVenda.DirectEvents.SpecialKey.Event   += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // After a search, the hidden button btnVendaSearchComplete is triggered, and its
            // handler calls CarregarVenda with no entity, so the info labels are refilled from the
            // typed key.
            txtVenda.BtnAfterSearch = btnVendaSearchComplete;
            // SearchComplete also calls CarregarVenda, but with the found entity; on that path
            // CarregarVenda does not touch the labels.
            txtVenda.SearchComplete += CarregarVenda;
            btnVendaSearchComplete.DirectClick += btnVendaSearchComplete_Click;

            // grid
            gridVenda.PrepareGrid += gridVenda_FrmLoad;
            // The grid keeps its prefilters in a hidden field; gridVenda_PrepareGridFilters
            // rebuilds them from the hidden distribution key each time.
            gridVenda.HiddenPreFilters = gridVendaHiddenPreFilters;
            gridVenda.PrepareGridFilters += gridVenda_PrepareGridFilters;

            // botões janela e menu
            btnConfirmarItem.DirectEvents.Click.Event += btnSalvarVenda_Click;
            // Cancel and back only hide the window on the client, with no server round trip.
            btnCancelarItem.Listeners.Click.Handler  += ExtHelper.Hide(windowItem);
            btnVoltarItem.Listeners.Click.Handler    += ExtHelper.Hide(windowItem);

            // Opens the window empty for a new sale.
            btnIncluirVenda.DirectEvents.Click.Event += btnIncluirVenda_Click;
            // Asks for confirmation on the client, then calls the direct method
            // btnExcluirVenda_Click with true for yes and false for no.
            btnExcluirVenda.Listeners.Click.Handler  += MessageUtils.ConfirmYesNoConfigure(
                                                           "Confirmação",
                                                           "Deseja excluir a venda selecionada?",
                                                           btnExcluirVenda_Click,
                                                           null,
                                                           MessageBox.Icon.QUESTION);

            // After a sale is chosen, focus moves to the confirm button.
            txtVenda.SetNextFocusComponent(btnConfirmarItem);

            /* ---------- PRIMEIRO CARREGAMENTO ---------- */
            if (!IsPostBack)
            {
                // The back button closes the container that hosts this page.
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                // With a key, the existing distribution is loaded and shown; without one, the
                // centre panel stays disabled until btnIniciarDistribuicao_Click creates the
                // record.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenDistribuicaoCargaPrimaryKey.StatelessValue)))
                    LoadDistribuicaoCarga(FormaterUtils.FormatString(hiddenDistribuicaoCargaPrimaryKey.StatelessValue));
                else
                    EnablePanels(false);

                // tipo de operação
                if (Request.QueryString["OperacaoTipo"] != null)
                {
                    // The query string carries the enum member's name encrypted; it is decrypted
                    // and parsed by name.
                    OperacaoTipo = (OperacaoTipoEnum)EnumUtils.GetEnumByName<OperacaoTipoEnum>(EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]));

                    // Detalhar is the only value here that changes the screen.
                    if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
                        BlockEdit(true);
                }
            }
        }

        /*—————  EVENTOS  —————*/
        private void btnIncluirVenda_Click(object sender, DirectEventArgs e)
        {
            // Clears the window fields and the two info labels left from the previous use.
            ControlUtils.LimpaTodosOsCamposNoContainer(windowItem);
            lblVendaQtdInfo.SetTextValue("");
            lblVendaVlrInfo.SetTextValue("");
            // False shows confirm and cancel, hides back, and enables the sale lookup.
            WindowProdutosBlock(false);
            windowItem.Show();
        }

        /// <summary>
        /// Exposed as a direct method under this namespace so that the confirmation callback in
        /// client script can call it by name; ShowMask covers the page while it runs.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Atendimento.Distribuidora", ShowMask = true)]
        public void btnExcluirVenda_Click(bool value)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    // A "no" answer returns before any transaction begins; the using block still
                    // disposes the manager.
                    if (!value) return;
                    em.BeginTransaction();

                    /* remove item da venda + total */
                    var vendaItemEntity = new DistribuicaoCargaItemVO();
                    // The selected grid row is read by its Id and Empresa.Id, which form the key
                    // needed for the delete.
                    var item = gridVenda.GetSelectedEntity<DistribuicaoCargaItemVO>(ExpressionList.New(
                                                                             () => vendaItemEntity.Id,
                                                                             () => vendaItemEntity.Empresa.Id));
                    em.Delete(item);

                    /* atualiza DistribuicaoCarga */
                    var distEntity = new DistribuicaoCargaVO();
                    // The distribution is reloaded through the same manager, so the totals
                    // computed below see the delete before it is committed.
                    DistribuicaoCarga = EntityUtils.GetEntityByCriteria(em,
                        distEntity,
                        ExpressionList.New(() => distEntity.Id, () => distEntity.Empresa.Id),
                        DetachedCriteria.NewFromKeys(distEntity, FormaterUtils.FormatString(hiddenDistribuicaoCargaPrimaryKey.StatelessValue)));

                    // Totals are computed inside the transaction; if anything fails, the catch
                    // rolls back both the delete and this step, and the grid is not reloaded.
                    CalcularTotais(em, DistribuicaoCarga);
                    em.CommitTransaction();
                    gridVenda.Reload();
                    ControlUtils.ShowNotification("Item excluido com sucesso.", Icon.Accept, 3500);
                }
                catch (Exception ex)
                {
                    em.RollbackTransaction();
                    ControlUtils.ShowApplicationError(ex.Message);
                }
            }
        }

        /// <summary>
        /// Handler for the window's confirm button. It loads the distribution and the selected
        /// sale, lets DistribuidoraBusiness link them for the logged user, and recomputes totals
        /// before the commit.
        /// </summary>
        public void btnSalvarVenda_Click(object sender, DirectEventArgs e)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    /* obtém distribuição */
                    var distEntity = new DistribuicaoCargaVO();
                    // Reloaded from the hidden key because DistribuicaoCarga does not survive
                    // between requests.
                    DistribuicaoCarga = EntityUtils.GetEntityByCriteria(em,
                        distEntity,
                        ExpressionList.New(() => distEntity.Id, () => distEntity.Empresa.Id),
                        DetachedCriteria.NewFromKeys(distEntity, FormaterUtils.FormatString(hiddenDistribuicaoCargaPrimaryKey.StatelessValue)));

                    // Thrown inside the try, so this case ends up in the catch below: rollback,
                    // cleared lookup and a message box.
                    if (StringUtils.IsEmpty(txtVenda.TextFullKey))
                        throw new Exception("Selecione uma Venda.");

                    /* obtém venda selecionada */
                    var vendaEntity = new VendaVO();
                    // Builds the composite key text expected by NewFromKeys for VendaVO, from the
                    // lookup key plus the logged company Id.
                    var vendaKey = txtVenda.TextFullKey +
                                   PageUtils.GetEmpresaLogada(Page).Id.ToString();

                    VendaVO vendaSelecionada = EntityUtils.GetEntityByCriteria(em,
                                                vendaEntity,
                                                ExpressionList.New(() => vendaEntity.Id,
                                                                    () => vendaEntity.Empresa.Id),
                                                DetachedCriteria.NewFromKeys(vendaEntity, vendaKey));

                    /* chama business */
                    DistribuidoraBusiness.InserirDistribuicaoCargaItem(em,
                                                                       vendaSelecionada,
                                                                       DistribuicaoCarga,
                                                                       PageUtils.GetUsuarioLogado(Page));

                    // The counts include the new item, since they run on the same uncommitted
                    // transaction.
                    CalcularTotais(em, DistribuicaoCarga);
                    em.CommitTransaction();

                    gridVenda.Reload();
                    windowItem.Hide();
                    ControlUtils.ShowNotification("Venda inserida com sucesso.", Icon.Accept, 3500);
                }
                catch (Exception ex)
                {
                    // On failure the lookup is cleared and focused so the user can pick another
                    // sale; the window stays open.
                    txtVenda.Clear();
                    txtVendaDescricao.Clear();
                    txtVenda.Focus();
                    em.RollbackTransaction();
                    ControlUtils.ShowMessageBox(ex.Message);
                }
            }
        }

        /// <summary>
        /// Fills the window's quantity and value labels for the typed sale. Only the null-entity
        /// path does any work: an empty key returns at once, and a key with no match leaves the
        /// labels unchanged. Errors are shown, not thrown.
        /// </summary>
        private void CarregarVenda(IEntity entity = null)
        {
            try
            {
                if (entity == null)
                {
                    if (StringUtils.IsEmpty(txtVenda.TextFullKey)) return;

                    var vendaKey = txtVenda.TextFullKey +
                                   PageUtils.GetEmpresaLogada(Page).Id.ToString();

                    /* recarrega se necessário */
                    var vendaEntity = new VendaVO();
                    // Uses no entity manager passed in. The expression list also loads the sale's
                    // Atendimento Id, company and ValorTotalLiquido, which the labels below need.
                    entity = EntityUtils.GetEntityByCriteria(vendaEntity,
                                                ExpressionList.New(() => vendaEntity.Id,
                                                                   () => vendaEntity.Empresa.Id,
                                                                   () => vendaEntity.Atendimento.Id,
                                                                   () => vendaEntity.Atendimento.Empresa.Id,
                                                                   () => vendaEntity.Atendimento.ValorTotalLiquido),
                                                DetachedCriteria.NewFromKeys(vendaEntity, vendaKey));

                    if (entity != null)
                    {
                        var vendaEntitySel = (VendaVO)entity;
                        // The quantity comes from the sale's Atendimento, counted by
                        // AtendimentoBusiness.
                        lblVendaQtdInfo.SetTextValue(AtendimentoBusiness.GetCountQuantidadeItems(vendaEntitySel.Atendimento));
                        lblVendaVlrInfo.SetTextValue(vendaEntitySel.Atendimento.ValorTotalLiquido);
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /*—————  EVENTOS ADICIONAIS (venda)  —————*/
        private void btnVendaSearchComplete_Click(object sender, DirectEventArgs e)
        {
            // CarregarVenda already catches its own errors; this catch only covers anything raised
            // outside it.
            try { CarregarVenda(); }
            catch (Exception ex) { ControlUtils.ShowMessageBox(ex.Message); }
        }

        /*—————  FUNÇÕES DE NEGÓCIO  —————*/
        private void btnSalvar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Saving requires a distribution that has already been started, which is signalled
                // by a non-empty hidden key.
                if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenDistribuicaoCargaPrimaryKey.StatelessValue)))
                    throw new Exception("Distribuição de carga não inicializada.");

                // The inner catch rolls back and rethrows, and the outer catch turns every
                // failure, including the missing key, into a message box.
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        // ValidarDistribuicaoCarga throws instead of returning false, so reaching
                        // the body means a driver, a vehicle and a date are all set.
                        if (ValidarDistribuicaoCarga(out EntregadorVO motorista, out VeiculoVO veiculo))
                        {
                            var distEntity = new DistribuicaoCargaVO();
                            DistribuicaoCarga = EntityUtils.GetEntityByCriteria(em,
                                distEntity,
                                ExpressionList.New(() => distEntity.Id, () => distEntity.Empresa.Id),
                                DetachedCriteria.NewFromKeys(distEntity, FormaterUtils.FormatString(hiddenDistribuicaoCargaPrimaryKey.StatelessValue)));

                            // A distribution must hold at least one sale, whether it is being
                            // finalized or kept open.
                            if (DistribuidoraBusiness.GetCountVendas(em, DistribuicaoCarga) == 0)
                                throw new Exception("Não é possível concluir uma distribuição de carga sem vendas.");

                            // Finalizing also requires that none of the attached sales is
                            // cancelled.
                            if (chkFinalizar.Checked && DistribuidoraBusiness.GetCountVendasCanceladas(em, DistribuicaoCarga) > 0)
                                throw new Exception("Não é possível finalizar uma distribuição de carga com vendas canceladas.");

                            DistribuicaoCarga.Veiculo   = veiculo;
                            DistribuicaoCarga.Entregador = motorista;
                            DistribuicaoCarga.Observacao = txtObservacao.Text;
                            DistribuicaoCarga.Data       = ConvertibleUtils.ToDateTime(txtData.GetDateTime());

                            // Checked marks the distribution Finalizada; unchecked keeps it
                            // Aberto, so it can be reopened and edited later.
                            DistribuicaoCarga.Estado = chkFinalizar.Checked
                                                     ? DistribuicaoCargaEstadoEnum.Finalizada
                                                     : DistribuicaoCargaEstadoEnum.Aberto;

                            // Only the five listed properties are passed to Save, so the other
                            // fields of the record, such as the operation and the creation date
                            // and time, are not part of this update.
                            em.Save(DistribuicaoCarga,
                                    () => DistribuicaoCarga.Veiculo,
                                    () => DistribuicaoCarga.Entregador,
                                    () => DistribuicaoCarga.Observacao,
                                    () => DistribuicaoCarga.Estado,
                                    () => DistribuicaoCarga.Data);
                        }
                        em.CommitTransaction();

                        // The print page is opened only after the commit, with the entity that was
                        // just saved.
                        if (chkFinalizar.Checked)
                            AbrirTelaImpressao(this, TabId, DistribuicaoCarga);

                        // Closes the hosting container after a successful save.
                        ControlUtils.Call(ControlUtils.GetDestroyParentControl());
                    }
                    catch (Exception ex) { em.RollbackTransaction(); throw ex; }
                }
            }
            catch (Exception ex) { ControlUtils.ShowMessageBox(ex.Message); }
        }

        /// <summary>
        /// Validates the header fields, creates a new Operacao and a distribution in state Aberto,
        /// and after the commit switches the screen into sale-editing mode.
        /// </summary>
        private void btnIniciarDistribuicao_Click(object sender, DirectEventArgs e)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    if (ValidarDistribuicaoCarga(out EntregadorVO motorista, out VeiculoVO veiculo))
                    {
                        EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);
                        UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);

                        // The transaction begins only after validation has passed.
                        em.BeginTransaction();

                        var distribuicao = new DistribuicaoCargaVO();
                        distribuicao.Empresa = empresa;
                        // GerarOperacao builds the operation for the logged company and user; its
                        // description is then fixed as "Distribuição de Carga".
                        distribuicao.Operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                        distribuicao.Operacao.Descricao = "Distribuição de Carga";
                        distribuicao.Estado = DistribuicaoCargaEstadoEnum.Aberto;
                        distribuicao.Veiculo = veiculo;
                        distribuicao.Entregador = motorista;
                        distribuicao.Data = txtData.GetDateTime();
                        // The distribution date and time come from the server clock, separately
                        // from the user-entered Data.
                        distribuicao.DataDistribuicao = DateTime.Now.Date;
                        distribuicao.HoraDistribuicao = DateTime.Now.TimeOfDay;
                        distribuicao.UsuarioDistribuicao = usuario;
                        distribuicao.Observacao = txtObservacao.Text;

                        // The operation is saved first, so it exists before the distribution that
                        // references it is saved.
                        em.Save(distribuicao.Operacao);
                        em.Save(distribuicao);
                        em.CommitTransaction();

                        // From here on every request finds the record through this hidden key.
                        hiddenDistribuicaoCargaPrimaryKey.StatelessValue = distribuicao.PrimaryKey;
                        txtCodigo.SetValue(distribuicao.Id);
                        // Locks the driver and vehicle, enables saving, and unlocks the panel with
                        // the sales grid.
                        DisablePrimaryControls();
                        EnablePanels(true);
                    }
                }
                catch (Exception ex)
                {
                    em.RollbackTransaction();
                    ControlUtils.ShowMessageBox(ex.Message);
                }
            }
        }

        /// <summary>Bloqueia ou libera controles da janela de venda</summary>
        private void WindowProdutosBlock(bool value)
        {
            // True gives a view-only window, with back shown and confirm, cancel and the lookup
            // locked; false is the editing layout used by btnIncluirVenda_Click.
            btnConfirmarItem.Hidden = value;
            btnCancelarItem.Hidden  = value;
            btnVoltarItem.Hidden    = !value;
            txtVenda.Disabled       = value;
        }

        /// <summary>Desabilita toda a tela quando operação == detalhar</summary>
        public void BlockEdit(bool value)
        {
            // Most controls follow value, but txtData is set disabled and btnSalvar hidden
            // whatever value is passed.
            btnSalvar.Disabled          = value;
            txtMotorista.Disabled       = value;
            txtVeiculo.Disabled         = value;
            txtObservacao.Disabled      = value;
            txtData.Disabled            = true;
            btnIniciarDistribuicao.Disabled = value;
            btnSalvar.Hidden            = true;
            btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
            btnIncluirVenda.Disabled    = value;
            btnExcluirVenda.Disabled    = value;
        }

        /// <summary>Valida dados essenciais da distribuição</summary>
        private bool ValidarDistribuicaoCarga(out EntregadorVO motorista, out VeiculoVO veiculo)
        {
            // GetEntity returns null when nothing has been chosen. The checks run in the order
            // driver, vehicle, date, and the first missing one is reported.
            motorista = txtMotorista.GetEntity<EntregadorVO>();
            if (motorista == null)
                throw new Exception("Selecione um motorista para a distribuição de carga.");

            veiculo = txtVeiculo.GetEntity<VeiculoVO>();
            if (veiculo == null)
                throw new Exception("Selecione um veículo para a distribuição de carga.");

            if (txtData.GetDateTime() == null)
                throw new Exception("Insira a data da distribuição de carga.");

            return true;
        }

        /// <summary>Desabilita controles principais após iniciar</summary>
        private void DisablePrimaryControls()
        {
            // Date and observation stay editable after the start, so btnSalvar_Click can still
            // change them.
            btnIniciarDistribuicao.Disabled = true;
            txtMotorista.Disabled           = true;
            txtVeiculo.Disabled             = true;
            btnSalvar.Disabled              = false;
        }

        /// <summary>Carrega objeto DistribuicaoCarga e preenche tela</summary>
        private void LoadDistribuicaoCarga(string primaryKey)
        {
            DistribuicaoCarga = new DistribuicaoCargaVO();
            // FillEntity loads the record for the given key.
            DistribuicaoCarga = EntityUtils.FillEntity(DistribuicaoCarga, primaryKey);

            // The hidden field is rewritten with the entity's own PrimaryKey, replacing the
            // decrypted query-string value.
            hiddenDistribuicaoCargaPrimaryKey.StatelessValue = DistribuicaoCarga.PrimaryKey;

            txtCodigo.SetTextValue(DistribuicaoCarga.Id);
            // SearchEntity fills each lookup and its description from the related entity that
            // FillEntity loads.
            txtMotorista.SearchEntity(EntityUtils.FillEntity(DistribuicaoCarga.Entregador));
            txtVeiculo.SearchEntity(EntityUtils.FillEntity(DistribuicaoCarga.Veiculo));
            txtData.SetValue(DistribuicaoCarga.Data);
            txtObservacao.SetTextValue(DistribuicaoCarga.Observacao);

            DisablePrimaryControls();
            // This overload opens its own manager, since no transaction is open during the load.
            CalcularTotais(DistribuicaoCarga);
            // Reloading runs gridVenda_PrepareGridFilters, which filters the rows by the hidden
            // key that was just set.
            gridVenda.Reload();
        }

        /// <summary>Habilita/desabilita painel principal</summary>
        private void EnablePanels(bool value)
        {
            pnlPrincipalCenter.Disabled = !value;
        }

        /// <summary>Atualiza labels de totais</summary>
        private void CalcularTotais(DistribuicaoCargaVO distribuicaoCarga)
        {
            // Wraps the shared totals calculation in its own manager and transaction for callers
            // that have none; errors are shown, not thrown.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    CalcularTotais(em, DistribuicaoCarga);
                    em.CommitTransaction();
                }
                catch (Exception ex)
                {
                    em.RollbackTransaction();
                    ControlUtils.ShowMessageBox(ex.Message);
                }
            }
        }

        /// <summary>
        /// Runs on the caller's manager, so inside an open transaction the counts and the value
        /// total include changes that are not yet committed.
        /// </summary>
        private void CalcularTotais(IEntityManager em, DistribuicaoCargaVO distribuicaoCarga)
        {
            lblQtdVenda.SetTextValue  (DistribuidoraBusiness.GetCountVendas(em, distribuicaoCarga));
            lblQtdItens.SetTextValue  (DistribuidoraBusiness.GetCountVendasItems(em, distribuicaoCarga));
            lblTotal.SetTextValue     (DistribuidoraBusiness.GetValorTotalVendas(em, distribuicaoCarga));
        }

        /// <summary>Abre WP de impressões da distribuição de carga</summary>
        public static void AbrirTelaImpressao(Page page, string tabIdParam, DistribuicaoCargaVO distribuicaoCarga)
        {
            try
            {
                const string nomePage = "~/Operacoes/Impressoes/Distribuidora/FrmDistribuicaoCargaImpressoes.aspx";
                // The key is encrypted, matching the way this page reads its own PrimaryKey from
                // the query string.
                var queries = QueryStringArray.New(
                    QueryString.New("DistribuicaoCargaPrimaryKey",
                                    EncryptUtils.Encrypt(distribuicaoCarga.PrimaryKey)));

                // Guarantees exactly one "parent." prefix: "tab1" becomes "parent.tab1", while
                // "parent.tab1" is kept as it is.
                var tabView = tabIdParam.StartsWith("parent.")
                            ? tabIdParam
                            : "parent." + tabIdParam;

                WMImpressoes.AbrirPaginaImpressoes(page,
                                                   "Impressões de Venda",
                                                   tabView,
                                                   nomePage,
                                                   queries,
                                                   false,
                                                   true);
            }
            catch (Exception ex)
            {
                // Failures appear as a notification instead of interrupting the caller.
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>Define pré-filtro da grid de vendas</summary>
        void gridVenda_PrepareGridFilters()
        {
            var vendaItemEntity = new DistribuicaoCargaItemVO();

            // Before a distribution exists, the grid is filtered on a DistribuicaoCarga Id of -1,
            // which keeps it empty.
            if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenDistribuicaoCargaPrimaryKey.StatelessValue)))
            {
                gridVenda.AddPreFilter(() => vendaItemEntity.DistribuicaoCarga.Id, -1, true);
            }
            else
            {
                var distEntity = new DistribuicaoCargaVO();
                // Loads the distribution to get its Id and company, and the grid is filtered on
                // both, since together they form the key.
                DistribuicaoCarga = EntityUtils.GetEntityByCriteria(
                    distEntity,
                    ExpressionList.New(() => distEntity.Id, () => distEntity.Empresa.Id),
                    DetachedCriteria.NewFromKeys(distEntity,
                        FormaterUtils.FormatString(hiddenDistribuicaoCargaPrimaryKey.StatelessValue)));

                gridVenda.AddPreFilter(() => vendaItemEntity.DistribuicaoCarga.Id,
                                       DistribuicaoCarga.Id, true);

                gridVenda.AddPreFilter(() => vendaItemEntity.DistribuicaoCarga.Empresa.Id,
                                       DistribuicaoCarga.Empresa.Id, true);
            }
        }

        /// <summary>Preenche GridPanel de vendas</summary>
        void gridVenda_FrmLoad(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            var vendaItemEntity = new DistribuicaoCargaItemVO();

            args.GridPanel.SearchConfig.Title =  "";
            args.GridPanel.SearchConfig.EntityInstance = vendaItemEntity;
            args.GridPanel.EntityType = vendaItemEntity.GetType();

            // With AutoLoad off and no pagination, rows appear only when Reload is called after a
            // load, an insert or a delete, and every matching row shows at once, ordered by item
            // Id.
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(
                () => vendaItemEntity.Id);

            args.GridPanel.FooterToolBar.Visible = false;

            // Each column is bound through a property path from the item to its sale, and from the
            // sale to its Atendimento and Cliente.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => vendaItemEntity.Id, new ColumnMetaData()
            {
                Sortable = true,
                Header   = "Código",
                Width    = 70,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => vendaItemEntity.Venda.Id, new ColumnMetaData()
            {
                Sortable = true,
                Header   = "Venda",
                Width    = 70,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => vendaItemEntity.Venda.Estado, new ColumnMetaData()
            {
                Sortable = true,
                Header   = "Estado",
                Width    = 100,
                Renderer = new EnumRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => vendaItemEntity.Venda.Empresa.Id, new ColumnMetaData()
            {
                Sortable = true,
                Header   = "Empresa",
                Width    = 70,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => vendaItemEntity.Venda.Atendimento.Cliente.Id, new ColumnMetaData()
            {
                Sortable = true,
                Header   = "Cliente",
                Width    = 70,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => vendaItemEntity.Venda.Atendimento.Cliente.Pessoa.NomeRazao, new ColumnMetaData()
            {
                Sortable = true,
                Header   = "Nome",
                Width    = 300,
                Renderer = new TextRenderer()
            });

            // Shows the same Atendimento net total that lblVendaVlrInfo displays in the window.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => vendaItemEntity.Venda.Atendimento.ValorTotalLiquido, new ColumnMetaData()
            {
                Sortable = true,
                Header   = "Valor",
                Width    = 120,
                Renderer = new DoubleRenderer()
            });
        }
    }
}
