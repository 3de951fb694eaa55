/*
 * Registers a pump record and then manages the seal records that belong to it on a single Ext.Net
 * page. The pump's key is kept in hiddenBombaPrimaryKey between requests; it is filled either from
 * the encrypted query string or after btnIniciar saves a new pump. Until that key exists, the seal
 * panel stays disabled. The seal grid is filtered by the pump and fed by a popup window that adds,
 * edits, shows or deletes one seal, with hiddenLacrePrimaryKey telling an insert from an update.
 * btnConfirmar_Click saves the edited pump fields back to that same stored key.
 */
using System;
using System.Data.SqlTypes;
using PelnoDex.Domain;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.PostoCombustivel;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Util;
using System.Linq.Expressions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;

namespace PelnoDex.Web.Cadastros.PostoCombustivel
{
    public partial class FrmCad_PostoCombustivelBombaOperacao : WPGenerica
    {
        #region Public Objects

        /// <summary>
        /// Working copy of the pump for the current request only; an auto-property on the page does
        /// not survive a postback, so handlers rebuild it from hiddenBombaPrimaryKey.
        /// </summary>
        protected PostoCombustivelBombaVO PostoCombustivelBomba
        {
            get;
            set;
        }
        #endregion

        #region Auxiliares

        /// <summary>
        /// Hides the inherited Master with a version cast to WMGenericBase, so callers get its
        /// members without casting.
        /// </summary>
        public WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }
        #endregion

        #region Load

        /// <summary>
        /// Runs on every request, postbacks included, because direct-event handlers and data-column
        /// bindings are attached to the controls here and must exist before the events fire; only
        /// the initial load of data is limited to the first request.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The key arrives encrypted and is decrypted before it is stored, so everything after
            // this point works with the plain key.
            if (Request.QueryString["PrimaryKey"] != null)
            {
                hiddenBombaPrimaryKey.StatelessValue = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
            }

            // A "Detalhar" parameter turns the page into read-only viewing: edits are blocked, the
            // save and cancel buttons are swapped for "back", and only the seal detail button is
            // shown.
            if (Request.QueryString["Detalhar"] != null)
            {
                txtCodigo.Disabled = true;
                txtDescricao.Disabled = true;
                txtFabricante.Disabled = true;
                txtModelo.Disabled = true;
                txtSerie.Disabled = true;
                txtMedicao.Disabled = true;
                btnIncluirLacre.Disabled = true;
                btnEditarLacre.Disabled = true;
                btnExcluirLacre.Disabled = true;
                btnDetalharLacre.Visible = true;
                btnConfirmar.Hidden = true;
                btnCancelar.Hidden = true;
                btnVoltar.Hidden = false;
                // The back button closes the enclosing container through client script rather than
                // posting back.
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
            }

            btnIniciar.DirectClick += BtnIniciarBombaClick;

            // These instances exist only as targets for the lambda expressions, which tell each
            // control which entity property it maps to; their values are never read.
            PostoCombustivelBombaVO bomba = new PostoCombustivelBombaVO();
            
            txtCodigo.SetDataColumn(() => bomba.Id);
            txtDescricao.SetDataColumn(() => bomba.Descricao);
            txtFabricante.SetDataColumn(() => bomba.Fabricante);
            txtModelo.SetDataColumn(() => bomba.Modelo);
            txtSerie.SetDataColumn(() => bomba.Serie);
            txtMedicao.SetDataColumn(() => bomba.TipoMedicao);
            txtEmpresa.SetDataColumn(() => bomba.Empresa);
            
            // The search field for the company shows the found record's text in
            // txtEmpresaDescricao, and its trigger or special key opens the company lookup page
            // given below.
            txtEmpresa.DefaultTextControl = txtEmpresaDescricao;
            
            txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
            txtEmpresa.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtEmpresa.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

            PostoCombustivelBombaLacreVO bombaLacre = new PostoCombustivelBombaLacreVO();

            txtLacre.SetDataColumn(() => bombaLacre.Lacre);
            txtData.SetDataColumn(() => bombaLacre.Data);

            // Grid setup is deferred: PrepareGrid builds the columns in GridLacreFrmLoad, and
            // PrepareGridFilters adds the pump filter each time the grid needs it.
            gridLacre.PrepareGrid += GridLacreFrmLoad;
            gridLacre.HiddenPreFilters = gridLacresHiddenPreFilters;
            gridLacre.PrepareGridFilters += GridLacresPrepareGridFilters;

            btnIncluirLacre.DirectClick += btnIncluirLacre_Click;
            btnEditarLacre.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnEditarLacre_Click);
            btnConfirmarLacre.DirectClick += BtnConfirmarLacreClick;
            btnCancelarLacre.DirectClick += BtnCancelarLacreClick;
            btnExcluirLacre.DirectClick += menuExcluirLacre_Click;
            // The delete request carries an extra parameter whose value is the client-side result
            // of confirmaExclusao for this grid; menuExcluirLacre_Click reads it to decide whether
            // to proceed.
            btnExcluirLacre.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("confirmaExclusao", string.Format("confirmaExclusao('{0}')", gridLacre.ClientID)));
            btnVoltarLacre.DirectClick += BtnCancelarLacreClick;
            btnDetalharLacre.DirectClick += menuDetalharLacre_Click;

            // Loading happens only on the first request, so values typed by the user are not
            // overwritten on postback.
            if (!this.IsPostBack)
            {
                btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                // With a key, the existing pump is loaded and the seal panel remains usable;
                // without one (a new pump), the seal panel stays disabled until btnIniciar saves
                // the pump.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenBombaPrimaryKey.StatelessValue)))
                {
                    LoadBomba(FormaterUtils.FormatString(hiddenBombaPrimaryKey.StatelessValue));
                }
                else
                {
                    EnablePanels(false);
                }
            }
        }

        /// <summary>
        /// Opens the seal window read-only for the selected grid row, using the same fill-in steps
        /// as editing.
        /// </summary>
        private void menuDetalharLacre_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            Ext.Net.RowSelectionModel selectionModel = this.gridLacre.RowSelecionModel;
            // SelectedIndex is negative when no row is selected; the window is hidden so no stale
            // record stays on screen.
            if (selectionModel.SelectedIndex < 0)
            {
                ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                windowLacre.Hide();
            }
            else
            {
                PostoCombustivelBombaLacreVO bombaLacre = new PostoCombustivelBombaLacreVO();
                // The selected record id is passed to FillEntity, and the returned entity replaces
                // the blank one.
                bombaLacre = EntityUtils.FillEntity(bombaLacre, selectionModel.SelectedRecordID);
                hiddenLacrePrimaryKey.StatelessValue = bombaLacre.PrimaryKey;
                txtcPostoBombaLacre.SetTextValue(bombaLacre.Id);
                txtLacre.SetTextValue(bombaLacre.Lacre);
                txtData.SetTextValue(bombaLacre.Data);
                // Unlike the edit path, the fields and the confirm/cancel buttons are locked here.
                // They stay locked only until something else changes them again.
                txtLacre.Disabled = true;
                txtData.Disabled = true;
                btnConfirmarLacre.Hidden = true;
                btnCancelarLacre.Hidden = true;
                btnVoltarLacre.Hidden = false;
                windowLacre.Show();
            }
        }

        /// <summary>
        /// Starts a new seal. Clearing the container and blanking hiddenLacrePrimaryKey makes
        /// BtnConfirmarLacreClick insert rather than update.
        /// </summary>
        private void btnIncluirLacre_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            ControlUtils.LimpaTodosOsCamposNoContainer(this.windowLacre);
            hiddenLacrePrimaryKey.StatelessValue = "";
            this.windowLacre.Show();
        }

        /// <summary>
        /// Creates the pump for the first time so that seals have a parent. On success it stores
        /// the new key, shows the generated code, and enables the seal panel.
        /// </summary>
        private void BtnIniciarBombaClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                EmpresaVO empresa;
                // ValidarBomba throws instead of returning false, so a missing field jumps
                // straight to the outer catch and is shown as a message.
                if (ValidarBomba(out empresa))
                {
                    PostoCombustivelBombaVO bomba = new PostoCombustivelBombaVO();
                    bomba.Descricao = (txtDescricao.Text);
                    bomba.Fabricante = (txtFabricante.Text);
                    bomba.Modelo = (txtModelo.Text);
                    bomba.Serie = (txtSerie.Text);
                    bomba.TipoMedicao = txtMedicao.GetIntegerValue();
                    bomba.Empresa = (empresa);

                    using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    {
                        try
                        {
                            manager.BeginTransaction();
                            manager.Save(bomba);

                            manager.CommitTransaction();

                            // The key is read only after the commit, because it comes from the
                            // save; storing it is what lets later seal and update requests find
                            // this pump.
                            hiddenBombaPrimaryKey.StatelessValue = bomba.PrimaryKey;
                            DisablePrimaryControls();
                            this.txtCodigo.SetTextValue(bomba.Id);
                            EnablePanels(true);
                        }
                        catch (Exception ex)
                        {
                            // A save or commit failure is only reported here; the key is not
                            // stored and the seal panel stays disabled.
                            ControlUtils.ShowMessageBox(ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Loads the selected seal into the window for editing. Setting hiddenLacrePrimaryKey is
        /// what later routes the confirm button to an update of this row.
        /// </summary>
        public void btnEditarLacre_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            Ext.Net.RowSelectionModel selectionModel = this.gridLacre.RowSelecionModel;
            if (selectionModel.SelectedIndex < 0)
            {
                ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                windowLacre.Hide();
            }
            else
            {
                PostoCombustivelBombaLacreVO bombaLacre = new PostoCombustivelBombaLacreVO();
                bombaLacre = EntityUtils.FillEntity(bombaLacre, selectionModel.SelectedRecordID);
                hiddenLacrePrimaryKey.StatelessValue = bombaLacre.PrimaryKey;
                txtcPostoBombaLacre.SetTextValue(bombaLacre.Id);
                txtLacre.SetTextValue(bombaLacre.Lacre);
                txtData.SetTextValue(bombaLacre.Data);
                this.windowLacre.Show();
            }
        }

        /// <summary>
        /// Deletes the selected seal once the client confirmed, then refreshes the grid.
        /// </summary>
        protected void menuExcluirLacre_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // The value of the client confirmation is converted to a bool; a false value
                // leaves the method before any database work is done.
                bool confirmaExclusao = Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]);

                if (!confirmaExclusao)
                {
                    return;
                }

                using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();

                        // The selected row is read inside the transaction; with no selection the
                        // thrown exception goes to the rollback below.
                        PostoCombustivelBombaLacreVO bombaLacre = gridLacre.GetSelectedEntity<PostoCombustivelBombaLacreVO>();
                        if (bombaLacre == null)
                        {
                            throw new Exception("Selecione Uma Alteração.");
                        }

                        manager.Delete(bombaLacre);
                        manager.CommitTransaction();
                    }
                    catch
                    {
                        // Rolls back and rethrows, so the outer catch shows the message as an
                        // application error and the grid is not reloaded.
                        manager.RollbackTransaction();
                        throw;
                    }
                }

                // The selection is cleared before reloading, so it does not point at the deleted
                // row.
                this.gridLacre.RowSelecionModel.ClearSelections();
                this.gridLacre.Reload();
                ControlUtils.ShowMessageBox("Alteração cancelada com sucesso.");
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Checks the required pump fields in a fixed order and throws on the first empty one. For
        /// example, with a company chosen but Descrição and Série both empty, only "Campo Descrição
        /// Vazio" is reported. It returns true only when every check passes, and the company found
        /// is handed back through the out parameter.
        /// </summary>
        public bool ValidarBomba(out EmpresaVO empresa)
        {
            // The company comes from the search field's selected entity, not from its text, so a
            // typed but unresolved value counts as empty.
            empresa = txtEmpresa.GetEntity<EmpresaVO>();

            if (empresa == null)
            {
                throw new Exception("Campo Empresa Vazio");
            }
            else if (StringUtils.IsEmpty(txtDescricao.Text))
            {
                throw new Exception("Campo Descrição Vazio");
            }
            else if (StringUtils.IsEmpty(txtFabricante.Text))
            {
                throw new Exception("Campo Fabricante Vazio");
            }
            else if (StringUtils.IsEmpty(txtModelo.Text))
            {
                throw new Exception("Campo Modelo Vazio");
            }
            else if (StringUtils.IsEmpty(txtSerie.Text))
            {
                throw new Exception("Campo Série Vazio");
            }
            else if (StringUtils.IsEmpty(txtMedicao.Text))
            {
                throw new Exception("Campo Medição Vazio");
            }

            return true;
        }
        #endregion

        #region Eventos

        /// <summary>
        /// Botão de Confirmar Lacre
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnConfirmarLacreClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {

                // Both seal fields are required; the exceptions go to the notification handler at
                // the end of the method.
                if (StringUtils.IsEmpty(txtLacre.Text))
                {
                    throw new Exception("Campo Lacre Vazio");
                }
                
                if (StringUtils.IsEmpty(txtData.Text))
                {
                    throw new Exception("Campo Data Vazio");
                }

                // The pump is rebuilt from the stored key and filled from the database, so the
                // seal references the saved pump.
                PostoCombustivelBomba = new PostoCombustivelBombaVO();
                ManagedEntityUtils.SetPrimaryKey<PostoCombustivelBombaVO>(PostoCombustivelBomba, FormaterUtils.FormatString(hiddenBombaPrimaryKey.StatelessValue));
                PostoCombustivelBomba = EntityUtils.FillEntity(PostoCombustivelBomba);

                using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();

                        PostoCombustivelBombaLacreVO bombaLacre = new PostoCombustivelBombaLacreVO();
                        bombaLacre.PostoCombustivelBomba = PostoCombustivelBomba;
                        bombaLacre.Lacre = txtLacre.Text;
                        // The date text is converted to DateTime before saving.
                        bombaLacre.Data = ConvertibleUtils.ToDateTime(txtData.Text);

                        // A filled hiddenLacrePrimaryKey means the window was opened by edit. The
                        // key is put on the new entity and it is marked as loaded before Save. An
                        // empty key, as set by btnIncluirLacre_Click, leaves the entity as a new
                        // one.
                        if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenLacrePrimaryKey.StatelessValue)))
                        {
                            ManagedEntityUtils.SetPrimaryKey<PostoCombustivelBombaLacreVO>(bombaLacre, FormaterUtils.FormatString(hiddenLacrePrimaryKey.StatelessValue));
                            bombaLacre.MakeLoaded();
                        }

                        manager.Save(bombaLacre);
                        manager.CommitTransaction();

                        // The grid is refreshed and the window closed only after a successful
                        // commit; on error the window stays open with the user's input.
                        this.gridLacre.Reload();
                        this.windowLacre.Hide();
                    }
                    catch
                    {
                        // Rolls back and rethrows, so the outer catch shows a notification.
                        manager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Botão de Cancelar Lacre
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCancelarLacreClick(object sender, Ext.Net.DirectEventArgs e)
        {
            // Hides the seal window and clears its fields, so the next inclusion starts blank; the
            // back button after viewing reuses this handler.
            this.windowLacre.Hide();

            ControlUtils.LimpaTodosOsCamposNoContainer(this.windowLacre);
        }
        #endregion

        #region Metodos

        /// <summary>
        /// Loads the pump by key, copies its fields into the controls, and selects its company in
        /// the search field. It then switches the page to post-creation state and reloads the seal
        /// grid, which applies the pump filter.
        /// </summary>
        private void LoadBomba(string primaryKey)
        {
            this.PostoCombustivelBomba = new PostoCombustivelBombaVO();
            this.PostoCombustivelBomba = EntityUtils.FillEntity(this.PostoCombustivelBomba, primaryKey);

            // The key is taken back from the loaded entity, so the hidden field matches the record
            // actually found.
            hiddenBombaPrimaryKey.StatelessValue = this.PostoCombustivelBomba.PrimaryKey;
            txtCodigo.SetTextValue(this.PostoCombustivelBomba.Id);
            txtDescricao.SetTextValue(this.PostoCombustivelBomba.Descricao);
            txtFabricante.SetTextValue(this.PostoCombustivelBomba.Fabricante);
            txtModelo.SetTextValue(this.PostoCombustivelBomba.Modelo);
            txtSerie.SetTextValue(this.PostoCombustivelBomba.Serie);
            txtMedicao.SetTextValue(this.PostoCombustivelBomba.TipoMedicao);
            txtEmpresa.SearchEntity<EmpresaVO>(this.PostoCombustivelBomba.Empresa);

            this.DisablePrimaryControls();

            this.gridLacre.Reload();
        }

        /// <summary>
        /// The value is inverted for the Disabled flag: EnablePanels(true) sets pnlLacres.Disabled
        /// to false.
        /// </summary>
        public void EnablePanels(bool value)
        {
            pnlLacres.Disabled = !value;
        }

        /// <summary>
        /// Moves the form to the state after the pump exists: the create button is disabled, while
        /// the data fields and the confirm button are enabled.
        /// </summary>
        private void DisablePrimaryControls() 
        {
             btnIniciar.Disabled = true;
             txtDescricao.Disabled = false;
             txtFabricante.Disabled = false;
             txtModelo.Disabled = false;
             txtSerie.Disabled = false;
             txtMedicao.Disabled = false;
             this.btnConfirmar.Disabled = false;
        }
        #endregion

        #region Eventos

        /// <summary>
        /// Restricts the seal grid to the current pump. When the hidden key is empty, no filter is
        /// added.
        /// </summary>
        private void GridLacresPrepareGridFilters()
        {
            PostoCombustivelBombaLacreVO bombaLacre = new PostoCombustivelBombaLacreVO();

            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenBombaPrimaryKey.StatelessValue)))
            {
                this.PostoCombustivelBomba = new PostoCombustivelBombaVO();
                ManagedEntityUtils.SetPrimaryKey<PostoCombustivelBombaVO>(this.PostoCombustivelBomba, FormaterUtils.FormatString(hiddenBombaPrimaryKey.StatelessValue));

                // The filter compares the seal's pump Id with the Id of an entity that has only
                // its primary key set from the hidden field.
                gridLacre.AddPreFilter(() => bombaLacre.PostoCombustivelBomba.Id, this.PostoCombustivelBomba.Id, true);
            }
        }

        /// <summary>
        /// Saves changes to an already created pump. It refuses to run before btnIniciar or
        /// LoadBomba has stored a key.
        /// </summary>
        public void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenBombaPrimaryKey.StatelessValue)))
                {
                    throw new Exception("Bomba não adicionada.");
                }

                // The description is checked here and again inside ValidarBomba. Both checks throw
                // the same kind of message, differing only in the final period.
                if (StringUtils.IsEmpty(txtDescricao.Text))
                {
                    throw new Exception("Campo Descrição Vazio.");
                }

                EmpresaVO empresa;
                if(ValidarBomba(out empresa))
                {
                    this.PostoCombustivelBomba = new PostoCombustivelBombaVO();
                    ManagedEntityUtils.SetPrimaryKey<PostoCombustivelBombaVO>(this.PostoCombustivelBomba, FormaterUtils.FormatString(hiddenBombaPrimaryKey.StatelessValue));
                    // The stored record is filled from the database first, so only the fields
                    // assigned below change on the saved entity.
                    this.PostoCombustivelBomba = EntityUtils.FillEntity(this.PostoCombustivelBomba);

                    this.PostoCombustivelBomba.Descricao = (txtDescricao.Text);
                    this.PostoCombustivelBomba.Fabricante = (txtFabricante.Text);
                    this.PostoCombustivelBomba.Modelo = (txtModelo.Text);
                    this.PostoCombustivelBomba.Serie = (txtSerie.Text);
                    this.PostoCombustivelBomba.TipoMedicao = txtMedicao.GetIntegerValue();
                    this.PostoCombustivelBomba.Empresa = (empresa);
                    
                    // Unlike the seal handlers, this save runs through the single-operation helper
                    // instead of an explicit manager transaction.
                    EntityUtils.SaveSingleOperation(this.PostoCombustivelBomba);

                    ControlUtils.ShowMessageBox("Registro de Bomba concluído com sucesso.");
                    // After the success message, the enclosing container is closed through client
                    // script.
                    ControlUtils.Call(ControlUtils.GetDestroyParentControl());
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        #endregion

        #region Delegates

        /// <summary>
        /// Configures the seal grid. There is no automatic store load and no pagination, and rows
        /// are ordered by Id. The Lacre and Data columns are sortable, and the date column uses a
        /// date renderer.
        /// </summary>
        private void GridLacreFrmLoad(ConsultaEventArgs args)
        {
            PostoCombustivelBombaLacreVO bombaLacre = new PostoCombustivelBombaLacreVO();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = bombaLacre;
            args.GridPanel.EntityType = bombaLacre.GetType();

            // AutoLoad is off, so the grid holds no rows until an explicit Reload, such as the one
            // in LoadBomba or after a seal is saved or deleted.
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => bombaLacre.Id);
            args.GridPanel.FooterToolBar.Visible = false;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => bombaLacre.Lacre, new ColumnMetaData { Sortable = true, Header = "Lacre", Width = 15, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => bombaLacre.Data, new ColumnMetaData { Sortable = true, Header = "Data", Width = 15, Renderer = new DateRenderer() });
        }
        #endregion
    }
}
