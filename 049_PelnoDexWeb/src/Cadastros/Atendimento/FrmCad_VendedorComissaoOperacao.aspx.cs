/*
 * Maintains a vendor commission plan made of a header (company, description, date range), a grid
 * of levels that each pair a value with a commission rate, and a grid of the vendors the plan
 * covers. A new plan is first launched from the header fields through VendedorComissaoBusiness,
 * which gives it a primary key. That key is kept in hiddenVendedorComissaoPrimaryKey, and handlers
 * rebuild the VendedorComissao property from it when they need it, because page properties do not
 * survive between requests. The level and vendor panels are enabled only after launching, and each
 * add, edit or delete of a level or vendor row runs in its own transaction. Final confirmation
 * requires at least one level, at least one vendor and no conflicting plan in the period before it
 * saves the header fields. Opening the page with an encrypted PrimaryKey loads an existing plan,
 * and the Detalhar operation type locks every field and both grids.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Data;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Business.Cadastros.Atendimento;
using PelnoDex.Domain.Contracts;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Veltatec.Base.Utils;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Web.UI.Entity.Utils;

namespace PelnoDex.Web.Cadastros.Atendimento
{
    public partial class FrmCad_VendedorComissaoOperacao : WPGenerica
    {
        #region Properties

        public String PrimaryKey { get; set; }
        /// <summary>
        /// Set only on the first request, from the encrypted OperacaoTipo query-string value; when
        /// it is Detalhar, Page_Load locks the form.
        /// </summary>
        public OperacaoTipoEnum OperacaoTipo { get; set; }
        /// <summary>
        /// Working copy of the plan that most handlers read and reassign. It is rebuilt in each
        /// request, either fully through LoadVendedorComissao or as a bare instance carrying only
        /// the key from hiddenVendedorComissaoPrimaryKey, so code that reads VendedorComissao.Id
        /// must run after one of these.
        /// </summary>
        protected VendedorComissaoVO VendedorComissao { get; set; }

        #endregion

        #region Page Events

        /// <summary>
        /// Runs on every request, including direct events, so all handler and data-column wiring
        /// below is redone each time; only the block guarded by IsPostBack sets initial state.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The plan key arrives encrypted in the query string. When present, it is copied into
            // the hidden field, which is what later requests read instead of the query string.
            string primaryKey = GetDecryptedQueryString(Request, "PrimaryKey");
            if (primaryKey != null)
            {
                hiddenVendedorComissaoPrimaryKey.StatelessValue = primaryKey;
            }

            // PrepareGrid configures the level grid's columns and PrepareGridFilters restricts its
            // rows to the current plan; HiddenPreFilters is passed through from the page as it
            // stands.
            gridNivelVendedorComissao.PrepareGrid += gridNivelVendedorComissao_FrmLoad;
            gridNivelVendedorComissao.HiddenPreFilters = this.gridNivelVendedorComissaoHiddenPreFilters;
            gridNivelVendedorComissao.PrepareGridFilters += gridNivelVendedorComissao_PrepareGridFilters;

            gridVendedorComissao.PrepareGrid += gridVendedorComissao_FrmLoad;
            gridVendedorComissao.HiddenPreFilters = this.gridVendedorComissaoHiddenPreFilters;
            gridVendedorComissao.PrepareGridFilters += gridVendedorComissao_PrepareGridFilters;

            btnConfirmarNivel.DirectClick += btnConfirmarNivel_Click;
            // Cancel only hides the window on the client, with no server round trip, so any typed
            // values stay in the fields until the next Incluir clears them.
            btnCancelarNivel.Listeners.Click.Handler += ExtHelper.Hide(windowNivel);
            btnConfirmarVendedor.DirectClick += btnConfirmarVendedor_Click;
            btnCancelarVendedor.Listeners.Click.Handler += ExtHelper.Hide(windowVendedor);

            btnIncluirNivel.DirectEvents.Click.Event += btnIncluirNivel_Click;
            btnEditarNivel.DirectEvents.Click.Event += btnEditarNivel_Click;
            btnDetalharNivel.DirectEvents.Click.Event += btnDetalharNivel_Click;
            // Deletes go through a client-side Yes/No confirmation that calls the DirectMethod
            // btnExcluirNivel_Click with the answer as a bool; the two vendor delete buttons below
            // use the same pattern.
            btnExcluirNivel.Listeners.Click.Handler += PelnoDex.Web.UI.Entity.Controls.Utils.MessageUtils.ConfirmYesNoConfigure("Atenção",
                "Deseja realmente excluir este Nível?", btnExcluirNivel_Click, null,
                Ext.Net.MessageBox.Icon.QUESTION);

            btnIncluirVendedor.DirectEvents.Click.Event += btnIncluirVendedor_Click;
            btnIncluirTodosVendedor.DirectEvents.Click.Event += btnIncluirTodosVendedor_Click;
            btnExcluirVendedor.Listeners.Click.Handler += PelnoDex.Web.UI.Entity.Controls.Utils.MessageUtils.ConfirmYesNoConfigure("Atenção",
                "Deseja realmente excluir este Vendedor?", btnExcluirVendedor_Click, null,
                Ext.Net.MessageBox.Icon.QUESTION);
            btnExcluirTodosVendedor.Listeners.Click.Handler += PelnoDex.Web.UI.Entity.Controls.Utils.MessageUtils.ConfirmYesNoConfigure("Atenção",
                "Deseja realmente excluir todos os Vendedores?", btnExcluirTodosVendedor_Click, null,
                Ext.Net.MessageBox.Icon.QUESTION);

            // The instance only serves as the target of the expressions that bind each header
            // field to its entity column; its values are never read.
            VendedorComissaoVO entityInstance = new VendedorComissaoVO();

            txtEmpresa.SetDataColumn(() => entityInstance.Empresa);
            txtEmpresa.DefaultTextControl = txtEmpresaDescricao;
            txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
            // The trigger button and special keys on the company field open the FrmCad_Empresa
            // lookup through shared extension handlers, and the chosen description is shown in
            // txtEmpresaDescricao.
            txtEmpresa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtEmpresa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtCodigo.SetDataColumn(() => entityInstance.Id);
            txtDescricao.SetDataColumn(() => entityInstance.Descricao);
            txtDataInicial.SetDataColumn(() => entityInstance.DataInicial);
            txtDataFinal.SetDataColumn(() => entityInstance.DataFinal);

            // Same binding-only role as entityInstance, here for the vendor field of the list
            // window.
            VendedorComissaoListaVO vendedorLista = new VendedorComissaoListaVO();

            txtVendedor.SetDataColumn(() => vendedorLista.Vendedor);
            txtVendedor.DefaultTextControl = txtListaVendedorDescricao;
            txtVendedor.ConsultaUrl = "~/Cadastros/Atendimento/FrmCad_Vendedor.aspx";
            txtVendedor.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtVendedor.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            btnLancarComissao.DirectClick += btnLancarComissao_Click;

            // After the last field of each window, focus moves to that window's confirm button.
            txtNivelComissao.NextComponentFocus = btnConfirmarNivel;
            txtVendedor.NextComponentFocus = btnConfirmarVendedor;

            if (!IsPostBack)
            {
                // Back destroys the parent container from the client side, closing the page in
                // whatever hosts it.
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");

                // With a key, the existing plan is loaded and the launch button locked. Without
                // one, the level and vendor panels stay disabled until btnLancarComissao_Click
                // creates the plan.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenVendedorComissaoPrimaryKey.StatelessValue)))
                {
                    CarregarVendedorComissao();
                }
                else
                {
                    EnablePanels(false);
                }

                OperacaoTipo = EnumUtils.GetEnumByName<OperacaoTipoEnum>(Veltatec.Base.Utils.EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]));

                if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
                {
                    BlockEdit(true, true);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Header fields follow value on every call. The action menus and both grids change only
        /// when isDetalhar is true, so a call with isDetalhar false leaves level and vendor
        /// maintenance as it was.
        /// </summary>
        public void BlockEdit(bool value, bool isDetalhar = false)
        {
            txtEmpresa.Disabled = value;
            txtDescricao.Disabled = value;
            txtDataInicial.Disabled = value;
            txtDataFinal.Disabled = value;

            if (isDetalhar)
            {
                btnAcoesNivel.Disabled = value;
                btnAcoesLista.Disabled = value;
                gridNivelVendedorComissao.Disabled = value;
                gridVendedorComissao.Disabled = value;
            }
        }

        /// <summary>
        /// Returns null when the key is absent from the query string; otherwise it returns the
        /// decrypted value.
        /// </summary>
        private string GetDecryptedQueryString(HttpRequest request, string key)
        {
            string qsValue = request.QueryString[key];
            return qsValue != null ? Veltatec.Base.Utils.EncryptUtils.Decrypt(qsValue) : qsValue;
        }

        /// <summary>
        /// Reads the plan from the database using the key in the hidden field and the column list
        /// defined by VendedorComissaoBusiness. It then writes the entity's own PrimaryKey back
        /// into the hidden field, so the field holds the key as the entity formats it.
        /// </summary>
        private void LoadVendedorComissao()
        {
            string primaryKey = FormaterUtils.FormatString(hiddenVendedorComissaoPrimaryKey.StatelessValue);
            VendedorComissaoVO sourceEntity = new VendedorComissaoVO();
            VendedorComissao = EntityUtils.FillEntity(sourceEntity, primaryKey, VendedorComissaoBusiness.VendedorComissaoExpressionList);
            hiddenVendedorComissaoPrimaryKey.StatelessValue = VendedorComissao.PrimaryKey;
        }

        /// <summary>
        /// Used only on the first request for an existing plan. It loads the plan, switches the
        /// buttons to the confirm state, and copies the stored values into the header fields. The
        /// company goes through SearchEntity so that its lookup field is filled as well.
        /// </summary>
        private void CarregarVendedorComissao()
        {
            LoadVendedorComissao();
            DisablePrimaryControls();

            txtCodigo.SetValue(VendedorComissao.Id);
            txtEmpresa.SearchEntity<EmpresaVO>(VendedorComissao.Empresa);
            txtDescricao.SetValue(VendedorComissao.Descricao);
            txtDataInicial.SetValue(VendedorComissao.DataInicial);
            txtDataFinal.SetValue(VendedorComissao.DataFinal);
        }

        /// <summary>
        /// Once a plan exists, launching is blocked so that no second plan is created from the same
        /// page, and confirmation is allowed.
        /// </summary>
        private void DisablePrimaryControls()
        {
            btnLancarComissao.Disabled = true;
            btnConfirmar.Disabled = false;
        }

        public void EnablePanels(bool value)
        {
            // The parameter means enabled, so it is inverted before being assigned to Disabled.
            pnlNivel.Disabled = !value;
            pnlLista.Disabled = !value;
        }

        /// <summary>
        /// Returns true or throws; it never returns false. Each failure moves focus to the
        /// offending field before throwing, and the message is shown by the calling handler.
        /// </summary>
        private bool ValidarVendedorComissao(out EmpresaVO empresa, out string descricao, out DateTime? dataInicial, out DateTime? dataFinal)
        {
            EmpresaVO empresaVO = new EmpresaVO();
            // Only the company Id is fetched; a null result means no company was chosen or the
            // typed code matched none.
            empresa = txtEmpresa.GetEntity<EmpresaVO>(ExpressionList.New(() => empresaVO.Id));
            if (empresa == null)
            {
                txtEmpresa.Focus();
                throw new Exception("Selecione uma empresa para a Comissão.");
            }

            if (StringUtils.IsEmpty(txtDescricao.Text))
            {
                txtDescricao.Focus();
                throw new Exception("O campo descrição deve ser preenchido.");
            }
            descricao = txtDescricao.Text;

            // Both dates may be null. A lifted comparison involving null is false in C#, so an
            // open start or end date passes. Only two filled dates with the start later than the
            // end fail, for example a start on day 10 and an end on day 1 of the same month.
            dataInicial = txtDataInicial.GetDateTime();
            dataFinal = txtDataFinal.GetDateTime();
            if (dataInicial > dataFinal)
            {
                txtDataInicial.Focus();
                throw new Exception("A Data Inicial não pode ser maior que a Data Final.");
            }

            return true;
        }

        /// <summary>
        /// On success the hosting container is closed. Any validation or save error leaves the page
        /// open and shows the message.
        /// </summary>
        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ConfirmarVendedorComissao();
                ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// The checks run in a fixed order: plan launched, at least one level, at least one vendor,
        /// valid header fields, no conflicting plan in the period. Only then are the header fields
        /// saved. A failed check throws before the transaction opens, so nothing is written.
        /// </summary>
        private void ConfirmarVendedorComissao()
        {
            try
            {
                if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenVendedorComissaoPrimaryKey.StatelessValue)))
                {
                    btnLancarComissao.Focus();
                    throw new Exception("Comissão de Vendedor não Lançada.");
                }

                VendedorComissaoNivelVO nivelVO = new VendedorComissaoNivelVO();
                // Counts use VendedorComissao.Id, so the plan is loaded from the hidden key first;
                // the hidden-key check above is what guarantees a plan was launched.
                LoadVendedorComissao();
                int countNivel = EntityUtils.Count(nivelVO,
                    ExpressionList.New(() => nivelVO.Id)
                    , DetachedCriteria.New(() => nivelVO.VendedorComissao.Id == VendedorComissao.Id)
                    );

                if (countNivel == 0)
                {
                    throw new Exception("Não é possível salvar uma Comissão sem Níveis.");
                }

                VendedorComissaoListaVO listaVendedorVO = new VendedorComissaoListaVO();
                int countLista = EntityUtils.Count(listaVendedorVO,
                    ExpressionList.New(() => listaVendedorVO.Id)
                    , DetachedCriteria.New(() => listaVendedorVO.VendedorComissao.Id == VendedorComissao.Id)
                    );

                if (countLista == 0)
                {
                    throw new Exception("Não é possível salvar uma Comissão sem Vendedores.");
                }

                LoadVendedorComissao();

                EmpresaVO empresa;
                string descricao;
                DateTime? dataInicial;
                DateTime? dataFinal;
                
                ValidarVendedorComissao(out empresa, out descricao, out dataInicial, out dataFinal);

                // Unlike the other callers, this one passes null rather than an explicit vendor
                // list, and it uses the dates currently typed in the header rather than the stored
                // ones.
                int countValidarVendedor = VendedorComissaoBusiness
                    .GetCountValidarVendedor(VendedorComissao, dataInicial, dataFinal, null);

                if (countValidarVendedor > 0)
                {
                    throw new Exception("Já existe uma comissão nesse período para esse Vendedor.");
                }

                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    try
                    {
                        em.BeginTransaction();

                        // The header values are copied onto the loaded plan here, inside the
                        // transaction, after every check has passed.
                        VendedorComissao.Empresa = empresa;
                        VendedorComissao.Descricao = descricao;
                        VendedorComissao.DataInicial = dataInicial;
                        VendedorComissao.DataFinal = dataFinal;

                        // The save lists exactly the four header properties that were just edited.
                        em.Save(VendedorComissao,
                            () => VendedorComissao.Empresa,
                            () => VendedorComissao.Descricao,
                            () => VendedorComissao.DataInicial,
                            () => VendedorComissao.DataFinal
                            );

                        em.CommitTransaction();

                        ControlUtils.ShowMessageBox("Comissão de Vendedor concluída com sucesso.");
                    }
                    catch (Exception ex)
                    {
                        em.RollbackTransaction();
                        throw ex;
                    }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Validation fills the out values that become the launch arguments. The business call
        /// creates the plan and returns it with its key.
        /// </summary>
        private void btnLancarComissao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                EmpresaVO empresa;
                string descricao;
                DateTime? dataInicial;
                DateTime? dataFinal;

                if (ValidarVendedorComissao(out empresa, out descricao, out dataInicial, out dataFinal))
                {
                    VendedorComissao = VendedorComissaoBusiness.LancarVendedorComissao(
                        new VendedorComissaoArgs()
                            {
                                Empresa = empresa,
                                Descricao = descricao,
                                DataInicial = dataInicial,
                                DataFinal = dataFinal
                            }
                        );
                }

                // Storing the new key in the hidden field is what lets every later handler in this
                // page find the plan.
                hiddenVendedorComissaoPrimaryKey.StatelessValue = VendedorComissao.PrimaryKey;

                DisablePrimaryControls();
                // Level and vendor maintenance becomes available only after this point, because
                // those rows need the plan's Id.
                EnablePanels(true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        private void btnIncluirVendedor_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The window is unlocked first, so the Confirm and Cancel buttons and the vendor
                // field are visible and editable again.
                WindowListaBlock(false);
                ControlUtils.LimpaTodosOsCamposNoContainer(windowVendedor);

                windowVendedor.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Replaces the plan's vendor list with every vendor in the database, then reloads the grid
        /// so the user sees the result.
        /// </summary>
        private void btnIncluirTodosVendedor_Click(object sender, DirectEventArgs e)
        {
            try
            {
                IncluirTodosVendedores();
                gridVendedorComissao.Reload();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// The client confirmation dialog calls this with the user's answer; false means the user
        /// declined, and nothing happens.
        /// </summary>
        [Ext.Net.DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Cadastros.Atendimento")]
        public void btnExcluirTodosVendedor_Click(bool result)
        {
            try
            {
                if (!result)
                {
                    return;
                }

                ExcluirTodosVendedores();
                gridVendedorComissao.Reload();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Gets all vendors with Id only and checks them for period conflicts against the dates
        /// currently typed in the header. If any vendor conflicts, it throws before anything is
        /// deleted.
        /// </summary>
        private void IncluirTodosVendedores()
        {
            VendedorVO vendedorVO = new VendedorVO();
            IList<VendedorVO> listVendedor = EntityUtils.GetAll(vendedorVO, ExpressionList.New(() => vendedorVO.Id));

            DateTime? dataInicial = txtDataInicial.GetDateTime();
            DateTime? dataFinal = txtDataFinal.GetDateTime();

            // The plan must be loaded before the conflict check and the delete criteria, because
            // both use VendedorComissao.
            LoadVendedorComissao();

            int countValidarVendedor = VendedorComissaoBusiness
                    .GetCountValidarVendedor(VendedorComissao, dataInicial, dataFinal, listVendedor);

            if (countValidarVendedor > 0)
            {
                throw new Exception("Já existe uma comissão nesse período para esse Vendedor.");
            }

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                try
                {
                    em.BeginTransaction();

                    // Existing rows are deleted first, in the same transaction as the inserts.
                    // This keeps a vendor that is already on the list from being added twice, and
                    // a failed insert rolls the delete back too.
                    ExcluirTodosVendedores(em);

                    foreach (VendedorVO vendedor in listVendedor)
                    {
                        VendedorComissaoListaVO entity = new VendedorComissaoListaVO();

                        entity.VendedorComissao = VendedorComissao;
                        entity.Vendedor = vendedor;

                        em.Save(entity);
                    }

                    em.CommitTransaction();
                }
                catch (Exception ex)
                {
                    em.RollbackTransaction();
                    throw ex;
                }
        }

        /// <summary>
        /// Standalone variant: it loads the plan for its Id and wraps the bulk delete in its own
        /// transaction.
        /// </summary>
        private void ExcluirTodosVendedores()
        {
            LoadVendedorComissao();

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                try
                {
                    em.BeginTransaction();

                    ExcluirTodosVendedores(em);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
        }

        /// <summary>
        /// Deletes every list row whose plan Id equals VendedorComissao.Id. The caller must have
        /// loaded VendedorComissao and owns the transaction, including commit and rollback.
        /// </summary>
        private void ExcluirTodosVendedores(IEntityManager em)
        {
            VendedorComissaoListaVO vendedorComissaoLista = new VendedorComissaoListaVO();
            em.Delete(vendedorComissaoLista, DetachedCriteria.New(
                () => vendedorComissaoLista.VendedorComissao.Id == VendedorComissao.Id));
        }

        [Ext.Net.DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Cadastros.Atendimento")]
        public void btnExcluirVendedor_Click(bool result)
        {
            try
            {
                if (!result)
                {
                    return;
                }

                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        VendedorComissaoListaVO vendedorComissaoLista = new VendedorComissaoListaVO();

                        // The selected grid row is fetched with its Id only, which is enough for
                        // the delete.
                        vendedorComissaoLista = gridVendedorComissao.GetSelectedEntity<VendedorComissaoListaVO>(
                            ExpressionList.New(() => vendedorComissaoLista.Id));

                        em.Delete(vendedorComissaoLista);

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // Afterwards the page property holds a bare plan that carries only the key from
                // the hidden field.
                VendedorComissao = new VendedorComissaoVO();
                ManagedEntityUtils.SetPrimaryKey(VendedorComissao,
                    FormaterUtils.FormatString(hiddenVendedorComissaoPrimaryKey.StatelessValue));

                gridVendedorComissao.Reload();
                gridVendedorComissao.RowSelecionModel.ClearSelections();
                ControlUtils.ShowMessageBox("Vendedor excluído com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// The window closes and is cleared only when ConfirmarVendedor succeeds; on error it stays
        /// open with its entries.
        /// </summary>
        private void btnConfirmarVendedor_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ConfirmarVendedor();

                windowVendedor.Hide();
                ControlUtils.LimpaTodosOsCamposNoContainer(windowVendedor);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Adds the chosen vendor to the plan, or updates a row when the hidden list key holds a
        /// value. It rejects a vendor already on this plan and a vendor that conflicts with another
        /// plan in the typed period. Both checks run before the transaction opens.
        /// </summary>
        private void ConfirmarVendedor()
        {
            VendedorVO vendedor = new VendedorVO();
            vendedor = txtVendedor.GetEntity<VendedorVO>(ExpressionList.New(() => vendedor.Id));

            LoadVendedorComissao();

            VendedorComissaoListaVO vendedorComissaoLista = new VendedorComissaoListaVO();

            VendedorComissaoListaVO vendedorComissaoListaValidacao = new VendedorComissaoListaVO();

            // A non-null result means a row already links this vendor to this plan.
            vendedorComissaoListaValidacao = EntityUtils.GetEntityByCriteria(vendedorComissaoListaValidacao,
                ExpressionList.New(() => vendedorComissaoListaValidacao.Vendedor.Id),
                DetachedCriteria.New(() => vendedorComissaoListaValidacao.VendedorComissao.Id == VendedorComissao.Id
                    , () => vendedorComissaoListaValidacao.Vendedor.Id == vendedor.Id)
                );

            if (vendedorComissaoListaValidacao != null)
            {
                txtVendedor.Focus();
                throw new Exception("Este Vendedor já esta na lista de Vendedores para essa Comissão.");
            }

            DateTime? dataInicial = txtDataInicial.GetDateTime();
            DateTime? dataFinal = txtDataFinal.GetDateTime();

            int countValidarVendedor = VendedorComissaoBusiness
                    .GetCountValidarVendedor(VendedorComissao, dataInicial, dataFinal, new List<VendedorVO> { vendedor });

            if (countValidarVendedor > 0)
            {
                throw new Exception("Já existe uma comissão nesse período para esse Vendedor.");
            }

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    Boolean isUpdate = false;

                    vendedorComissaoLista.VendedorComissao = VendedorComissao;
                    vendedorComissaoLista.Vendedor = vendedor;

                    // A non-empty hidden list key switches the save to an update: the key is set
                    // and the entity is marked as loaded.
                    if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenVendedorComissaoListaPrimaryKey.StatelessValue)))
                    {
                        ManagedEntityUtils.SetPrimaryKey(vendedorComissaoLista,
                        FormaterUtils.FormatString(hiddenVendedorComissaoListaPrimaryKey.StatelessValue));

                        vendedorComissaoLista.MakeLoaded();
                        isUpdate = true;
                    }

                    // The plan is saved in the same transaction as the list row, so both are
                    // committed or rolled back together.
                    em.Save(VendedorComissao);

                    em.Save(vendedorComissaoLista);

                    em.CommitTransaction();

                    // Clearing the hidden list key after commit makes the next confirm insert a
                    // new row instead of updating this one.
                    hiddenVendedorComissaoListaPrimaryKey.SetValueCall(null);

                    gridVendedorComissao.Reload();

                    // On an insert the window is left open at this point;
                    // btnConfirmarVendedor_Click hides and clears it afterwards either way.
                    if (isUpdate)
                    {
                        windowVendedor.Hide();
                    }
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }
        /// <summary>
        /// Bloqueia os campos da window do vendedor.
        /// </summary>
        /// <param name="value">true: disabled, false: enabled</param>
        private void WindowListaBlock(Boolean value)
        {
            // Here the Confirm and Cancel buttons are hidden rather than disabled, unlike in
            // WindowNivelBlock.
            btnConfirmarVendedor.Hidden = value;
            btnCancelarVendedor.Hidden = value;
            txtVendedor.Disabled = value;
        }

        /// <summary>
        /// Runs before the vendor grid queries. It rebuilds a bare plan from the hidden key and
        /// filters the grid to rows whose plan Id matches, so only this plan's vendors are listed.
        /// </summary>
        private void gridVendedorComissao_PrepareGridFilters()
        {
            VendedorComissaoListaVO entity = new VendedorComissaoListaVO();

            VendedorComissao = new VendedorComissaoVO();
            ManagedEntityUtils.SetPrimaryKey(VendedorComissao, FormaterUtils.FormatString(hiddenVendedorComissaoPrimaryKey.StatelessValue));

            gridVendedorComissao.AddPreFilter(() => entity.VendedorComissao.Id, VendedorComissao.Id);
        }

        private void gridVendedorComissao_FrmLoad(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            VendedorComissaoListaVO entity = new VendedorComissaoListaVO();

            // The grid loads up to 1000 rows per page, sorted by list row Id. It shows the vendor
            // code and the name reached through the path PessoaFisica.Pessoa.NomeRazao.
            args.GridPanel.SetPageLimit(1000);
            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entity;
            args.GridPanel.EntityType = entity.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = true;
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(
                () => entity.Id);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.Vendedor.Id, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Sortable = false,
                Header = "Código",
                Width = 70,
                Fixed = true,
                Alignment = Alignment.Left,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.Vendedor.PessoaFisica.Pessoa.NomeRazao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Sortable = false,
                Header = "Vendedor",
                Width = 50,
                Renderer = new TextRenderer()
            });
        }

        /// <summary>
        /// Apaga os dados do formulário e abre a Window para um novo nível
        /// </summary>
        private void btnIncluirNivel_Click(object sender, DirectEventArgs e)
        {
            // The window is unlocked first, because btnDetalharNivel_Click may have left its
            // fields and buttons disabled.
            try
            {
                WindowNivelBlock(false);
                ControlUtils.LimpaTodosOsCamposNoContainer(windowNivel);

                windowNivel.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// The window is filled before it is locked and shown. With no row selected,
        /// FillWindowNivel throws and the window is never opened. Here, and in
        /// btnEditarNivel_Click, the whole exception is passed to ShowMessageBox rather than its
        /// Message.
        /// </summary>
        private void btnDetalharNivel_Click(object sender, DirectEventArgs e)
        {
            try
            {
                FillWindowNivel();
                WindowNivelBlock(true);

                windowNivel.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        [Ext.Net.DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Cadastros.Atendimento")]
        public void btnExcluirNivel_Click(bool result)
        {
            try
            {
                if (!result)
                {
                    return;
                }

                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        VendedorComissaoNivelVO vendedorComissaoNivel = new VendedorComissaoNivelVO();

                        // The selected level is fetched with its Id only, which is enough for the
                        // delete.
                        vendedorComissaoNivel = gridNivelVendedorComissao.GetSelectedEntity<VendedorComissaoNivelVO>(
                            ExpressionList.New(() => vendedorComissaoNivel.Id));

                        em.Delete(vendedorComissaoNivel);

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // Afterwards the page property holds a bare plan that carries only the key from
                // the hidden field.
                VendedorComissao = new VendedorComissaoVO();
                ManagedEntityUtils.SetPrimaryKey(VendedorComissao,
                    FormaterUtils.FormatString(hiddenVendedorComissaoPrimaryKey.StatelessValue));

                gridNivelVendedorComissao.Reload();
                gridNivelVendedorComissao.RowSelecionModel.ClearSelections();
                ControlUtils.ShowMessageBox("Nível excluído com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        /// <summary>
        /// Verifica o item selecionado do grid, preenche o form e abre a Window
        /// </summary>
        public void btnEditarNivel_Click(object sender, DirectEventArgs e)
        {
            // Unlocking comes first, so an edit opened after a detail view is editable again.
            try
            {
                WindowNivelBlock(false);
                FillWindowNivel();

                windowNivel.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Throws when no grid row is selected. Otherwise it loads the selected level by its record
        /// ID and copies its fields into the window. Setting hiddenNivelVendedorComissaoPrimaryKey
        /// here is what makes ConfirmarNivel update this level instead of inserting a new one.
        /// </summary>
        private void FillWindowNivel()
        {
            RowSelectionModel selectedItem = gridNivelVendedorComissao.RowSelecionModel;

            if (selectedItem.SelectedIndex < 0)
            {
                windowNivel.Hide();
                throw new Exception("É necessário selecionar uma linha do grid!");
            }

            VendedorComissaoNivelVO vendedorComissaoNivel = new VendedorComissaoNivelVO();

            vendedorComissaoNivel = EntityUtils.FillEntity(vendedorComissaoNivel,
                selectedItem.SelectedRecordID,
                ExpressionList.New(() => vendedorComissaoNivel.Id,
                    () => vendedorComissaoNivel.Descricao,
                    () => vendedorComissaoNivel.Valor,
                    () => vendedorComissaoNivel.Comissao));

            hiddenNivelVendedorComissaoPrimaryKey.StatelessValue = vendedorComissaoNivel.PrimaryKey;
            txtNivelDescricao.SetTextValue(vendedorComissaoNivel.Descricao);
            txtNivelValor.SetTextValue(vendedorComissaoNivel.Valor);
            txtNivelComissao.SetTextValue(vendedorComissaoNivel.Comissao);
        }
        /// <summary>
        /// Bloqueia os campos da window do nivel.
        /// </summary>
        /// <param name="value">true: disabled, false: enabled</param>
        private void WindowNivelBlock(Boolean value)
        {
            // Disabling Confirm and Cancel as well makes the window read-only for the detail view.
            btnConfirmarNivel.Disabled = value;
            btnCancelarNivel.Disabled = value;
            txtNivelDescricao.Disabled = value;
            txtNivelValor.Disabled = value;
            txtNivelComissao.Disabled = value;
        }

        /// <summary>
        /// The window closes and is cleared only when ConfirmarNivel succeeds; on error it stays
        /// open with the typed values.
        /// </summary>
        private void btnConfirmarNivel_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ConfirmarNivel();

                windowNivel.Hide();
                ControlUtils.LimpaTodosOsCamposNoContainer(windowNivel);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Builds the level from the window fields, links it to the plan loaded from the hidden
        /// key, and inserts or updates it depending on the hidden level key. Values are read before
        /// the transaction, so a non-numeric entry fails in the input conversion.
        /// </summary>
        private void ConfirmarNivel()
        {
            Decimal comissao = txtNivelComissao.GetDecimalValue();
            String descricao = txtNivelDescricao.Text;
            Decimal valorNivel = this.txtNivelValor.GetDecimalValue();

            // The bare plan with its key is replaced right away by the full entity loaded from the
            // same hidden key.
            VendedorComissao = new VendedorComissaoVO();

            VendedorComissaoNivelVO vendedorComissaoNivel = new VendedorComissaoNivelVO();
            ManagedEntityUtils.SetPrimaryKey(VendedorComissao, FormaterUtils.FormatString(hiddenVendedorComissaoPrimaryKey.StatelessValue));
            LoadVendedorComissao();

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    Boolean isUpdate = false;

                    vendedorComissaoNivel.VendedorComissao = VendedorComissao;
                    vendedorComissaoNivel.Descricao = descricao;
                    vendedorComissaoNivel.Valor = valorNivel;
                    vendedorComissaoNivel.Comissao = comissao;

                    if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNivelVendedorComissaoPrimaryKey.StatelessValue)))
                    {
                        ManagedEntityUtils.SetPrimaryKey(vendedorComissaoNivel, FormaterUtils.FormatString(hiddenNivelVendedorComissaoPrimaryKey.StatelessValue));
                        vendedorComissaoNivel.MakeLoaded();
                        isUpdate = true;
                    }

                    VendedorComissaoNivelVO vendedorComissaoNivelValidacao = new VendedorComissaoNivelVO();
                    // Within the plan, each level must have a distinct Valor; the query runs on
                    // the open transaction. It excludes the level's own Id, so with levels at 1000
                    // and 5000, adding another 5000 throws, while editing the 5000 level and
                    // keeping 5000 passes.
                    vendedorComissaoNivelValidacao = EntityUtils.GetEntityByCriteria(em, vendedorComissaoNivelValidacao,
                        ExpressionList.New(() => vendedorComissaoNivelValidacao.Valor),
                        DetachedCriteria.New(() => vendedorComissaoNivelValidacao.Id != vendedorComissaoNivel.Id, () => vendedorComissaoNivelValidacao.VendedorComissao.Id == VendedorComissao.Id,
                            () => vendedorComissaoNivelValidacao.Valor == valorNivel));
                    if (vendedorComissaoNivelValidacao != null)
                    {
                        txtNivelValor.Focus();
                        // This throw happens inside the transaction, so the catch below rolls back
                        // before rethrowing, and the window stays open with focus on Valor.
                        throw new Exception("Já existe um Nível de Comissão com este valor de Valor.");
                    }

                    em.Save(VendedorComissao);

                    em.Save(vendedorComissaoNivel);

                    em.CommitTransaction();

                    // Clearing the hidden level key after commit makes the next confirm insert a
                    // new level.
                    hiddenNivelVendedorComissaoPrimaryKey.SetValueCall(null);
                    gridNivelVendedorComissao.Reload();

                    if (isUpdate)
                    {
                        windowNivel.Hide();
                    }
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs before the level grid queries. It rebuilds a bare plan from the hidden key and
        /// restricts the grid to levels with that plan Id.
        /// </summary>
        private void gridNivelVendedorComissao_PrepareGridFilters()
        {
            VendedorComissaoNivelVO entity = new VendedorComissaoNivelVO();

            VendedorComissao = new VendedorComissaoVO();
            ManagedEntityUtils.SetPrimaryKey(VendedorComissao, FormaterUtils.FormatString(hiddenVendedorComissaoPrimaryKey.StatelessValue));

            gridNivelVendedorComissao.AddPreFilter(() => entity.VendedorComissao.Id, VendedorComissao.Id);
        }

        /// <summary>
        /// Método para carregar o grid de níveis.
        /// </summary>
        /// <param name="args"></param>
        private void gridNivelVendedorComissao_FrmLoad(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            VendedorComissaoNivelVO entity = new VendedorComissaoNivelVO();

            // Up to 1000 levels per page, sorted by level Id. The four columns are code,
            // description, value and a commission column labelled as a percentage.
            args.GridPanel.SetPageLimit(1000);
            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entity;
            args.GridPanel.EntityType = entity.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = true;
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(
                () => entity.Id);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.Id, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Sortable = false,
                Header = "Código",
                Width = 70,
                Fixed = true,
                Alignment = Alignment.Left,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.Descricao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Sortable = false,
                Header = "Descrição",
                Width = 25,
                Renderer = new TextRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.Valor, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Sortable = false,
                Header = "Valor",
                Width = 100,
                Fixed = true,
                Alignment = Alignment.Left,
                Renderer = new DecimalFlexRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.Comissao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            {
                Sortable = false,
                Header = "Comissão(%)",
                Width = 100,
                Fixed = true,
                Alignment = Alignment.Left,
                Renderer = new DecimalFlexRenderer()
            });
        }

        #endregion

        #region Types and Variables

        /// <summary>
        /// Gets the current Master as WMGenericBase.
        /// </summary>
        public WMGenericBase Master
        {
            // The cast throws InvalidCastException if the page runs under a master page that is
            // not a WMGenericBase.
            get { return (WMGenericBase)base.Master; }
        }
        #endregion
    }
}
