/*
 * Runs the screen for creating, editing or viewing a grade, which has a description, a column
 * name, a row name and lists of named columns and rows. OnInit copies the decrypted grade key from
 * the query string into hiddenGradePrimaryKey. That hidden field is the shared state: every later
 * handler rebuilds the Grade property from it, because the page object does not survive between
 * requests. Until "Lançar Grade" creates the grade and stores its key there, the column and row
 * grids stay disabled. Column and row windows insert or edit entries, and deletes clear product
 * packaging links. The confirm button then saves the header and closes the page.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Cadastros.Grade;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Grade;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Linq.Expressions;
using System.Web;

namespace PelnoDex.Web.Cadastros.Grade
{
    public class FrmCad_GradeOperacao : WPGenerica
    {
        protected Ext.Net.Viewport Viewport1;
        protected PWindow windowColuna;
        protected PPanel PPanel2;
        protected Ext.Net.Toolbar WindowToolbar;
        protected PButton btnConfirmarColuna;
        protected PButton btnCancelarColuna;
        /// <summary>
        /// Key of the column open in the column window. When it is non-empty, ConfirmarColuna edits
        /// that column instead of inserting one, and it is set back to null after a successful
        /// commit.
        /// </summary>
        protected PHidden hiddenColunaPrimaryKey;
        protected PTextBox txtColunaDescricao;
        protected PWindow windowLinha;
        protected PPanel PPanel3;
        protected Ext.Net.Toolbar Toolbar2;
        protected PButton btnConfirmarLinha;
        protected PButton btnCancelarLinha;
        /// <summary>
        /// Key of the row open in the row window. When it is non-empty, ConfirmarLinha edits that
        /// row instead of inserting one, and it is set back to null after a successful commit.
        /// </summary>
        protected PHidden hiddenLinhaPrimaryKey;
        protected PTextBox txtLinhaDescricao;
        protected PPanel pnlGrade;
        protected PButton btnConfirmar;
        protected PButton btnVoltar;
        protected PPanel PPanel1;
        protected Ext.Net.ColumnLayout ColumnLayout2;
        protected PPanel PPanel;
        /// <summary>
        /// Carries the grade key across requests. It is filled by OnInit from the query string, by
        /// LoadGrade, or after launching. When it is empty, the grade has not been launched yet.
        /// </summary>
        protected PHidden hiddenGradePrimaryKey;
        protected PTextBox txtCodigo;
        protected PTextBox txtDescricao;
        protected PPanel PPanel7;
        protected PButton btnLancarGrade;
        protected PPanel PPanel4;
        protected Ext.Net.ColumnLayout ColumnLayout1;
        protected PPanel pnlColuna;
        protected Ext.Net.Toolbar toolBarPesquisa;
        protected PButton btnAcoesColuna;
        protected Ext.Net.Menu menuAcoesColuna;
        protected PMenuItem btnIncluirColuna;
        protected PMenuItem btnDetalharColuna;
        protected PMenuItem btnEditarColuna;
        protected PMenuItem btnExcluirColuna;
        /// <summary>
        /// Assigned to the column grid's HiddenPreFilters in Page_Load, so the grid has a field in
        /// which to carry its prefilters.
        /// </summary>
        protected PHidden gridGradeColunaHiddenPreFilters;
        protected PPanel PPanel6;
        protected PTextBox txtColunaNome;
        protected PPanel PPanel8;
        protected UcGridPanel gridGradeColuna;
        protected PPanel pnlLinha;
        protected Ext.Net.Toolbar toolBar1;
        protected PButton btnAcoesLinha;
        protected Ext.Net.Menu menuAcoesLinha;
        protected PMenuItem btnIncluirLinha;
        protected PMenuItem btnDetalharLinha;
        protected PMenuItem btnEditarLinha;
        protected PMenuItem btnExcluirLinha;
        /// <summary>
        /// Assigned to the row grid's HiddenPreFilters in Page_Load, in the same way as the column
        /// grid's field.
        /// </summary>
        protected PHidden gridGradeLinhaHiddenPreFilters;
        protected PPanel PPanel10;
        protected PTextBox txtLinhaNome;
        protected PHidden gridGradeMontadaHiddenPreFilters;
        protected PPanel PPanel9;
        protected UcGridPanel gridGradeLinha;

        public string PrimaryKey { get; set; }

        /// <summary>
        /// Decoded again on every Page_Load from the encrypted "OperacaoTipo" query value. Detalhar
        /// locks the page, and the value is written to the audit log when the grade is confirmed.
        /// </summary>
        public OperacaoTipoEnum OperacaoTipo { get; set; }

        /// <summary>
        /// Current grade entity. It is rebuilt inside each handler from hiddenGradePrimaryKey
        /// before use, because its value does not persist from one request to the next.
        /// </summary>
        protected GradeVO Grade { get; set; }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // The locking grid view is registered in PreInit, before the UcGridPanel controls are
            // initialised in OnInit.
            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // GetDecryptedQueryString returns null when the query has no PrimaryKey, which is the
            // "new grade" case.
            string primaryKey = GetDecryptedQueryString(Request, "PrimaryKey");

            if (primaryKey != null)
            {
                // The query value is written only into an empty hidden field, so a key the hidden
                // field already carries is not overwritten.
                if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenGradePrimaryKey.StatelessValue)))
                {
                    hiddenGradePrimaryKey.StatelessValue = primaryKey;
                }
            }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The mode is read by enum name after decrypting. This runs on postbacks too, because
            // the property is set again on each new page instance.
            OperacaoTipo = EnumUtils.GetEnumByName<OperacaoTipoEnum>(EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]));

            string primaryKey = GetDecryptedQueryString(Request, "PrimaryKey");

            if (primaryKey == null && !StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenGradePrimaryKey.StatelessValue)))
                primaryKey = (string)hiddenGradePrimaryKey.StatelessValue;

            // Grid events are attached on every request, including postbacks, because
            // subscriptions live only on the current page instance. PrepareGrid defines the
            // columns, and PrepareGridFilters limits the rows to the current grade.
            gridGradeColuna.PrepareGrid += new ConsultaEventHandler(gridGradeColuna_FrmLoad);
            gridGradeColuna.HiddenPreFilters = gridGradeColunaHiddenPreFilters;
            gridGradeColuna.PrepareGridFilters += new Action(gridGradeColuna_PrepareGridFilters);

            gridGradeLinha.PrepareGrid += new ConsultaEventHandler(gridGradeLinha_FrmLoad);
            gridGradeLinha.HiddenPreFilters = gridGradeLinhaHiddenPreFilters;
            gridGradeLinha.PrepareGridFilters += new Action(gridGradeLinha_PrepareGridFilters);

            // Botões das Guias
            btnIncluirColuna.DirectEvents.Click.Event += btnIncluirColuna_Click;
            btnEditarColuna.DirectEvents.Click.Event += btnEditarColuna_Click;
            btnDetalharColuna.DirectEvents.Click.Event += btnDetalharColuna_Click;
            // The confirm buttons use DirectClick, while the menu items use
            // DirectEvents.Click.Event. Both reach server handlers within the request that
            // attaches them.
            btnConfirmarColuna.DirectClick += btnConfirmarColuna_Click;

            btnIncluirLinha.DirectEvents.Click.Event += btnIncluirLinha_Click;
            btnEditarLinha.DirectEvents.Click.Event += btnEditarLinha_Click;
            btnDetalharLinha.DirectEvents.Click.Event += btnDetalharLinha_Click;
            btnConfirmarLinha.DirectClick += btnConfirmarLinha_Click;

            // Botão de Confirmar & Botão de Lançar Grade
            btnConfirmar.DirectClick += new ComponentDirectEvent.DirectEventHandler(btnConfirmar_Click);
            btnLancarGrade.DirectClick += new ComponentDirectEvent.DirectEventHandler(btnLancarGrade_Click);


            // Focus order, client listeners and the initial load run only on the first render. The
            // Handler strings are appended with +=, so the listeners are not added a second time
            // on postbacks.
            if (!IsPostBack)
            {
                // Focus chain: column name, then row name, then the launch button. Each window's
                // description box leads to that window's confirm button.
                txtColunaNome.NextComponentFocus = txtLinhaNome;
                txtLinhaNome.NextComponentFocus = btnLancarGrade;
                txtColunaDescricao.NextComponentFocus = btnConfirmarColuna;
                txtLinhaDescricao.NextComponentFocus = btnConfirmarLinha;

                // Confirmação de exclusão para a coluna
                btnExcluirColuna.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente excluir esta Coluna? Todas as embalagens configuradas para ela serão removidas de suas grades.", btnExcluirColuna_Click);

                // Botão Cancelar da Coluna
                btnCancelarColuna.Listeners.Click.Handler += ExtHelper.Hide(windowColuna);

                // The confirmation dialog passes the user's yes/no answer to the
                // btnExcluirLinha_Click direct method, which is why that method takes a bool.
                btnExcluirLinha.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente excluir esta Linha? Todas as embalagens configuradas para ela serão removidas de suas grades.", btnExcluirLinha_Click);

                // Botão Cancelar da Linha
                btnCancelarLinha.Listeners.Click.Handler += ExtHelper.Hide(windowLinha);

                // Voltar
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                // OnInit has already copied the query key into this field. If a key is present,
                // the existing grade is loaded. Otherwise the grids stay disabled, because columns
                // and rows need a grade key.
                string primaryKeyGrade = FormaterUtils.FormatString(hiddenGradePrimaryKey.StatelessValue);
                if (!StringUtils.IsEmpty(primaryKeyGrade))
                {
                    CarregarGrade();
                }
                else
                {
                    EnablePanels(false);
                }

                // Opening in Detalhar mode disables the header fields, both action menus and both
                // grids.
                if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
                {
                    BlockEdit(true, true);
                }
            }
        }

        /// <summary>
        /// A true value disables the description, column name and row name boxes. The menus and
        /// grids change only when isDetalhar is set, so BlockEdit(true) alone leaves them as they
        /// are.
        /// </summary>
        public void BlockEdit(bool value, bool isDetalhar = false)
        {
            txtDescricao.Disabled = value;
            txtColunaNome.Disabled = value;
            txtLinhaNome.Disabled = value;

            if (isDetalhar)
            {
                btnAcoesColuna.Disabled = value;
                btnAcoesLinha.Disabled = value;
                gridGradeColuna.Disabled = value;
                gridGradeLinha.Disabled = value;
            }
        }

        /// <summary>
        /// Returns null when the key is absent, and otherwise the decrypted value. Callers test for
        /// null to tell a new grade from an existing one.
        /// </summary>
        private string GetDecryptedQueryString(HttpRequest request, string key)
        {
            string queryString = request.QueryString[key];

            return queryString == null ? queryString : EncryptUtils.Decrypt(queryString);
        }

        /// <summary>
        /// Reads Id, Descricao, Coluna and Linha for the key in hiddenGradePrimaryKey and stores
        /// the result in the Grade property. The local variable named Grade shadows the property,
        /// so the lambdas select fields of the new instance.
        /// </summary>
        private void LoadGrade()
        {
            string primaryKey = FormaterUtils.FormatString(hiddenGradePrimaryKey.StatelessValue);
            GradeVO Grade = new GradeVO();

            this.Grade = EntityUtils.FillEntity(Grade, primaryKey, ExpressionList.New(() => Grade.Id,
                                                                                      () => Grade.Descricao,
                                                                                      () => Grade.Coluna,
                                                                                      () => Grade.Linha));

            // Writes the loaded entity's key back, so the hidden field holds the loaded entity's
            // key.
            hiddenGradePrimaryKey.StatelessValue = this.Grade.PrimaryKey;
        }

        /// <summary>
        /// Used on first render for an existing grade. It loads the entity, switches the buttons to
        /// the "already launched" state and copies the four fields into the form.
        /// </summary>
        private void CarregarGrade()
        {
            LoadGrade();
            DisablePrimaryControls();

            txtCodigo.SetValue(Grade.Id);
            txtDescricao.SetValue(Grade.Descricao);
            txtColunaNome.SetValue(Grade.Coluna);
            txtLinhaNome.SetValue(Grade.Linha);
        }

        /// <summary>
        /// Once a grade exists, launching again is blocked and confirming is allowed.
        /// </summary>
        private void DisablePrimaryControls()
        {
            btnLancarGrade.Disabled = true;
            btnConfirmar.Disabled = false;
        }

        /// <summary>
        /// The parameter is inverted for the controls: EnablePanels(false) disables both action
        /// menus and both grids, and EnablePanels(true) enables them.
        /// </summary>
        public void EnablePanels(bool value)
        {
            btnAcoesColuna.Disabled = !value;
            gridGradeColuna.Disabled = !value;

            btnAcoesLinha.Disabled = !value;
            gridGradeLinha.Disabled = !value;
        }

        /// <summary>
        /// Checks the description, the column name and the row name, in that order. The first empty
        /// field gets focus, and an exception carries the message that callers show. The method
        /// never returns false, so whenever it returns, all three out values are set. Example: with
        /// a description but no column name, focus moves to txtColunaNome and the row name is not
        /// checked.
        /// </summary>
        private bool ValidarGrade(out string descricao, out string colunaNome, out string linhaNome)
        {
            if (StringUtils.IsEmpty(txtDescricao.Text))
            {
                txtDescricao.Focus();
                throw new Exception("O campo descrição deve ser preenchido.");
            }
            descricao = txtDescricao.Text;

            if (StringUtils.IsEmpty(txtColunaNome.Text))
            {
                txtColunaNome.Focus();
                throw new Exception("O campo Nome da Coluna deve ser preenchido.");
            }
            colunaNome = txtColunaNome.Text;

            if (StringUtils.IsEmpty(txtLinhaNome.Text))
            {
                txtLinhaNome.Focus();
                throw new Exception("O campo Nome da Linha deve ser preenchido.");
            }
            linhaNome = txtLinhaNome.Text;

            return true;
        }

        /// <summary>
        /// On success the page closes itself through the parent-destroy script. On any exception
        /// the message is shown and the page stays open.
        /// </summary>
        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ConfirmarGrade();
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Order matters here. First the grade must have been launched, then the business check
        /// runs, then the entity is reloaded and the three header fields are validated. Only after
        /// that is anything written, so any failure before the transaction leaves the database
        /// untouched.
        /// </summary>
        private void ConfirmarGrade()
        {
            try
            {
                // An empty key means "Lançar Grade" never succeeded. Focus moves to the launch
                // button, and the message tells the user the grade was not launched.
                if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenGradePrimaryKey.StatelessValue)))
                {
                    btnLancarGrade.Focus();
                    throw new Exception("A Grade ainda não foi lançada.");
                }

                // The business check on the grade's row and column counts runs before any save.
                // Any exception it throws stops the confirmation and is shown by
                // btnConfirmar_Click.
                GradeBusiness.CheckGradeLinhaColunaQtd(Grade);
                // Reloads the entity, so Grade is current before the three edited fields are
                // overwritten.
                LoadGrade();

                string descricao;
                string colunaNome;
                string linhaNome;
                ValidarGrade(out descricao, out colunaNome, out linhaNome);

                // The header update and the audit log entry commit together. On any failure both
                // are rolled back, and the exception is rethrown for the caller to display.
                using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();

                        Grade.Descricao = descricao;
                        Grade.Coluna = colunaNome;
                        Grade.Linha = linhaNome;

                        // Only Descricao, Coluna and Linha are written, and the entity's other
                        // fields are not included in the save.
                        manager.Save(Grade, () => Grade.Descricao, () => Grade.Coluna, () => Grade.Linha);

                        EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(Page);
                        UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(Page);
                        // The log uses the page's OperacaoTipo, so a confirmation is recorded with
                        // the mode the page was opened in.
                        WMCadastroOperacao.SaveOperacaoLog(manager, empresaLogada, usuarioLogado, Grade, ConvertibleUtils.ToInteger(MenuId), OperacaoTipo);

                        manager.CommitTransaction();

                        ControlUtils.ShowMessageBox("Grade confirmada com sucesso.");
                    }
                    catch
                    {
                        manager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Creates the grade through the business layer from the validated header fields. Its key
        /// is then stored in the hidden field, which is what later requests rely on. After that the
        /// launch button is disabled and the grids are enabled. If validation throws, no key is
        /// stored and the grids stay disabled.
        /// </summary>
        private void btnLancarGrade_Click(object sender, DirectEventArgs e)
        {
            try
            {
                string descricao;
                string colunaNome;
                string linhaNome;

                if (ValidarGrade(out descricao, out colunaNome, out linhaNome))
                {
                    Grade = GradeBusiness.LancarGrade(new GradeArgs() 
                    {
                        Descricao = descricao,
                        ColunaNome = colunaNome,
                        LinhaNome = linhaNome
                    });
                }

                // Without this, later direct events would see an empty key and treat the grade as
                // not launched.
                hiddenGradePrimaryKey.StatelessValue = Grade.PrimaryKey;

                DisablePrimaryControls();
                EnablePanels(true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        // Faz o controle do Botão "Incluir" do grid.
        private void btnIncluirLinha_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Unlocks the window first, because a previous Detalhar may have left it
                // read-only. The window is then cleared so values from an earlier row do not show.
                WindowLinhaBlock(false);

                ControlUtils.LimpaTodosOsCamposNoContainer(windowLinha);
                windowLinha.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        // Faz o controle do Botão "Editar" do grid.
        public void btnEditarLinha_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // FillWindowLinha throws when no row is selected. In that case the window is not
                // shown and the exception is displayed.
                WindowLinhaBlock(false);
                FillWindowLinha();

                windowLinha.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        private void btnDetalharLinha_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Filling happens before locking, so the window opens with the selected row's
                // description and no way to save.
                FillWindowLinha();
                WindowLinhaBlock(true);

                windowLinha.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Called from the client by the confirmation dialog. A false result means the user
        /// answered no, and nothing is changed.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Cadastros.Grade", ShowMask = true)]
        public void btnExcluirLinha_Click(bool result)
        {
            try
            {
                if (!result)
                    return;

                using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();

                        UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);

                        GradeLinhaVO gradeLinhaVO = new GradeLinhaVO();
                        // The key comes from the grid's current selection. The row entity is not
                        // read from the database: only its key and the inactive fields below take
                        // part in the save.
                        gradeLinhaVO.SetPrimaryKey(gridGradeLinha.RowSelecionModel.SelectedRecordID);
                        gradeLinhaVO.MakeLoaded();

                        // This instance is only a template for the bulk update. Its values become
                        // the SET values: the column, row and base-grade links are cleared, and
                        // the current time and user are stamped.
                        ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
                        produtoEmbalagem.GradeColuna = null;
                        produtoEmbalagem.GradeLinha = null;
                        produtoEmbalagem.ProdutoEmbalagemGradeBase = null;
                        produtoEmbalagem.DataGrade = DateTime.Now;
                        produtoEmbalagem.UsuarioGrade = usuario;

                        // One UPDATE touches every product packaging that points to this row. Each
                        // matching packaging therefore loses both its row and its column link,
                        // along with its base-grade link.
                        UpdateCommand update = UpdateCommand.Update(manager, produtoEmbalagem, true)
                                    .Set(ExpressionList.NewArray(() => produtoEmbalagem.GradeColuna,
                                                                 () => produtoEmbalagem.GradeLinha,
                                                                 () => produtoEmbalagem.DataGrade,
                                                                 () => produtoEmbalagem.ProdutoEmbalagemGradeBase,
                                                                 () => produtoEmbalagem.UsuarioGrade))
                                    .Where(DetachedCriteria.New(() => produtoEmbalagem.GradeLinha.Id == gradeLinhaVO.Id));
                        update.Execute();

                        // The row is marked inactive rather than removed. The grid prefilter
                        // IsInativo == false then hides it.
                        gradeLinhaVO.UsuarioInativo = usuario;
                        gradeLinhaVO.DataInativo = DateTime.Now;
                        gradeLinhaVO.IsInativo = true;

                        manager.Save(gradeLinhaVO, () => gradeLinhaVO.UsuarioInativo,
                                                   () => gradeLinhaVO.DataInativo,
                                                   () => gradeLinhaVO.IsInativo);

                        // The packaging update and the inactivation commit together, or roll back
                        // together if either fails.
                        manager.CommitTransaction();
                    }
                    catch
                    {
                        manager.RollbackTransaction();
                        throw;
                    }
                }

                Grade.SetPrimaryKey(FormaterUtils.FormatString(hiddenGradePrimaryKey.StatelessValue));

                // The selection is cleared after reloading, so the id of the deleted row is not
                // reused by Editar or Detalhar.
                gridGradeLinha.Reload();
                gridGradeLinha.RowSelecionModel.ClearSelections();

                ControlUtils.ShowMessageBox("Linha excluída com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// SelectedIndex below zero means nothing is selected. The window is hidden and an
        /// exception is thrown for the caller to show.
        /// </summary>
        private void FillWindowLinha()
        {
            RowSelectionModel row = gridGradeLinha.RowSelecionModel;

            if (row.SelectedIndex < 0)
            {
                windowLinha.Hide();
                throw new Exception("É necessário selecionar uma linha do grid!");
            }

            GradeLinhaVO GradeLinha = new GradeLinhaVO();

            // Loads only Id and Descricao. Storing the key in hiddenLinhaPrimaryKey makes the next
            // ConfirmarLinha update this row instead of inserting one.
            GradeLinha = EntityUtils.FillEntity(GradeLinha, row.SelectedRecordID, ExpressionList.New(() => GradeLinha.Id,
                                                                                                     () => GradeLinha.Descricao));
            hiddenLinhaPrimaryKey.StatelessValue = GradeLinha.PrimaryKey;

            txtLinhaDescricao.SetTextValue(GradeLinha.Descricao);
        }

        /// <summary>
        /// For rows, read-only mode hides the confirm and cancel buttons. The column window instead
        /// disables its buttons.
        /// </summary>
        private void WindowLinhaBlock(bool value)
        {
            btnConfirmarLinha.Hidden = value;
            btnCancelarLinha.Hidden = value;
            txtLinhaDescricao.Disabled = value;
        }

        // Faz o controle do Botão "Incluir" do grid.
        private void btnIncluirColuna_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Unlocks the window first, because a previous Detalhar may have left it
                // read-only. The window is then cleared so values from an earlier column do not
                // show.
                WindowColunaBlock(false);

                ControlUtils.LimpaTodosOsCamposNoContainer(windowColuna);
                windowColuna.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        private void btnDetalharColuna_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Filling happens before locking, so the window opens with the selected column's
                // description and disabled buttons.
                FillWindowColuna();
                WindowColunaBlock(true);

                windowColuna.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Called from the client by the confirmation dialog set up in Page_Load. A false result
        /// leaves everything unchanged.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Cadastros.Grade", ShowMask = true)]
        public void btnExcluirColuna_Click(bool result)
        {
            try
            {
                if (!result)
                    return;

                using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();

                        UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);

                        GradeColunaVO gradeColunaVO = new GradeColunaVO();
                        gradeColunaVO.SetPrimaryKey(gridGradeColuna.RowSelecionModel.SelectedRecordID);
                        gradeColunaVO.MakeLoaded();

                        ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
                        produtoEmbalagem.GradeColuna = null;
                        produtoEmbalagem.GradeLinha = null;
                        produtoEmbalagem.ProdutoEmbalagemGradeBase = null;
                        produtoEmbalagem.DataGrade = DateTime.Now;
                        produtoEmbalagem.UsuarioGrade = usuario;

                        // One UPDATE touches every product packaging linked to this column. Each
                        // one loses its column, row and base-grade links and gets the current time
                        // and user.
                        UpdateCommand update = UpdateCommand.Update(manager, produtoEmbalagem, true)
                                    .Set(ExpressionList.NewArray(() => produtoEmbalagem.GradeColuna,
                                                                 () => produtoEmbalagem.GradeLinha,
                                                                 () => produtoEmbalagem.DataGrade,
                                                                 () => produtoEmbalagem.ProdutoEmbalagemGradeBase,
                                                                 () => produtoEmbalagem.UsuarioGrade))
                                    .Where(DetachedCriteria.New(() => produtoEmbalagem.GradeColuna.Id == gradeColunaVO.Id));
                        update.Execute();

                        // The column is marked inactive rather than removed, and the column grid's
                        // prefilter hides inactive entries.
                        gradeColunaVO.UsuarioInativo = usuario;
                        gradeColunaVO.DataInativo = DateTime.Now;
                        gradeColunaVO.IsInativo = true;

                        manager.Save(gradeColunaVO, () => gradeColunaVO.UsuarioInativo,
                                                    () => gradeColunaVO.DataInativo,
                                                    () => gradeColunaVO.IsInativo);

                        manager.CommitTransaction();
                    }
                    catch
                    {
                        manager.RollbackTransaction();
                        throw;
                    }
                }

                Grade.SetPrimaryKey(FormaterUtils.FormatString(hiddenGradePrimaryKey.StatelessValue));

                // The selection is cleared after reloading, so the deleted column's id is not
                // reused.
                gridGradeColuna.Reload();
                gridGradeColuna.RowSelecionModel.ClearSelections();

                ControlUtils.ShowMessageBox("Coluna excluída com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        // Faz o controle do Botão "Editar" do grid.
        public void btnEditarColuna_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The window is unlocked and then filled. If nothing is selected, FillWindowColuna
                // hides the window and throws.
                WindowColunaBlock(false);
                FillWindowColuna();

                windowColuna.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Works like FillWindowLinha. Storing the key in hiddenColunaPrimaryKey switches
        /// ConfirmarColuna into edit mode.
        /// </summary>
        private void FillWindowColuna()
        {
            RowSelectionModel row = gridGradeColuna.RowSelecionModel;

            if (row.SelectedIndex < 0)
            {
                windowColuna.Hide();
                throw new Exception("É necessário selecionar uma linha do grid!");
            }
            GradeColunaVO GradeColuna = new GradeColunaVO();

            GradeColuna = EntityUtils.FillEntity(GradeColuna, row.SelectedRecordID, ExpressionList.New(() => GradeColuna.Id,
                                                                                                        () => GradeColuna.Descricao));
            hiddenColunaPrimaryKey.StatelessValue = GradeColuna.PrimaryKey;

            txtColunaDescricao.SetTextValue(GradeColuna.Descricao);
        }

        /// <summary>
        /// For columns, read-only mode disables the confirm and cancel buttons and the description
        /// box.
        /// </summary>
        private void WindowColunaBlock(bool value)
        {
            btnConfirmarColuna.Disabled = value;
            btnCancelarColuna.Disabled = value;
            txtColunaDescricao.Disabled = value;
        }

        /// <summary>
        /// On success the window is hidden and cleared. On failure, for example a duplicate
        /// description, the window stays open with the user's input so it can be corrected.
        /// </summary>
        private void btnConfirmarColuna_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ConfirmarColuna();

                windowColuna.Hide();
                ControlUtils.LimpaTodosOsCamposNoContainer(windowColuna);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds Grade from the hidden key and reloads it before saving, because the column's
        /// Grade link must point to the current grade.
        /// </summary>
        private void ConfirmarColuna()
        {
            UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);

            string descricaoColuna = txtColunaDescricao.Text;
            Grade = new GradeVO();
            GradeColunaVO gradeColuna = new GradeColunaVO();

            Grade.SetPrimaryKey(FormaterUtils.FormatString(hiddenGradePrimaryKey.StatelessValue));

            LoadGrade();

            using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    manager.BeginTransaction();

                    bool controleIsEditar = false;

                    gradeColuna.Grade = Grade;
                    gradeColuna.Descricao = descricaoColuna;
                    gradeColuna.Usuario = usuario;
                    gradeColuna.DataHora = DateTime.Now;

                    // A non-empty hidden key means edit mode. The controleIsEditar flag then
                    // selects Editar instead of Incluir for the audit log.
                    if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenColunaPrimaryKey.StatelessValue)))
                    {
                        gradeColuna.SetPrimaryKey(FormaterUtils.FormatString(hiddenColunaPrimaryKey.StatelessValue));
                        gradeColuna.MakeLoaded();

                        controleIsEditar = true;
                    }

                    // Looks for another column of the same grade with the same description. The
                    // query has no IsInativo condition, so an inactivated column also blocks the
                    // name. Example: if column 5 is "P", saving column 5 as "P" passes because its
                    // own Id is excluded, but a new column "P" fails.
                    GradeColunaVO gradeColunaValidacao = new GradeColunaVO();
                    gradeColunaValidacao = EntityUtils.GetEntityByCriteria(manager, gradeColunaValidacao,
                        ExpressionList.New(() => gradeColunaValidacao.Id),
                        DetachedCriteria.New(() => gradeColunaValidacao.Id != gradeColuna.Id,
                                             () => gradeColunaValidacao.Grade.Id == Grade.Id,
                                             () => gradeColunaValidacao.Descricao == descricaoColuna));

                    if (gradeColunaValidacao != null)
                    {
                        txtColunaDescricao.Focus();
                        throw new Exception("Já existe uma Coluna com esta descrição.");
                    }

                    // Saves the grade link, the description, the user and the timestamp. The user
                    // and timestamp are replaced on every edit.
                    manager.Save(gradeColuna, () => gradeColuna.Grade,
                                              () => gradeColuna.Descricao,
                                              () => gradeColuna.Usuario,
                                              () => gradeColuna.DataHora);

                    EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(Page);
                    WMCadastroOperacao.SaveOperacaoLog(manager, empresaLogada, usuario, gradeColuna, ConvertibleUtils.ToInteger(MenuId),
                                                            (controleIsEditar) ? OperacaoTipoEnum.Editar : OperacaoTipoEnum.Incluir);

                    manager.CommitTransaction();
                    // The edit key is cleared only after a successful commit, so the next confirm
                    // inserts a new column unless Editar is used again.
                    hiddenColunaPrimaryKey.SetValueCall(null);

                    gridGradeColuna.Reload();

                    // For edits the window is hidden here. btnConfirmarColuna_Click also hides and
                    // clears it after this method returns.
                    if (controleIsEditar)
                    {
                        windowColuna.Hide();
                    }
                }
                catch
                {
                    manager.RollbackTransaction();
                    throw;
                }
            }
        }

        private void btnConfirmarLinha_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ConfirmarLinha();

                windowLinha.Hide();
                ControlUtils.LimpaTodosOsCamposNoContainer(windowLinha);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Works like ConfirmarColuna but for rows. It checks for duplicate descriptions within the
        /// grade, saves, logs the action as Incluir or Editar, clears hiddenLinhaPrimaryKey and
        /// reloads the row grid.
        /// </summary>
        private void ConfirmarLinha()
        {
            UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);

            string descricaoLinha = txtLinhaDescricao.Text;
            Grade = new GradeVO();
            GradeLinhaVO gradeLinha = new GradeLinhaVO();

            Grade.SetPrimaryKey(FormaterUtils.FormatString(hiddenGradePrimaryKey.StatelessValue));

            LoadGrade();

            using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    manager.BeginTransaction();

                    bool controleIsEditar = false;

                    gradeLinha.Grade = Grade;
                    gradeLinha.Descricao = descricaoLinha;
                    gradeLinha.Usuario = usuario;
                    gradeLinha.DataHora = DateTime.Now;

                    if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenLinhaPrimaryKey.StatelessValue)))
                    {
                        gradeLinha.SetPrimaryKey(FormaterUtils.FormatString(hiddenLinhaPrimaryKey.StatelessValue));
                        gradeLinha.MakeLoaded();

                        controleIsEditar = true;
                    }

                    GradeLinhaVO gradeLinhaValidacao = new GradeLinhaVO();
                    // A row of the same grade with the same description and a different Id blocks
                    // the save. Inactive rows count too, because the query has no IsInativo
                    // condition.
                    gradeLinhaValidacao = EntityUtils.GetEntityByCriteria(manager, gradeLinhaValidacao, 
                        ExpressionList.New(() => gradeLinhaValidacao.Id),
                        DetachedCriteria.New(() => gradeLinhaValidacao.Id != gradeLinha.Id,
                                             () => gradeLinhaValidacao.Grade.Id == Grade.Id,
                                             () => gradeLinhaValidacao.Descricao == descricaoLinha));

                    if (gradeLinhaValidacao != null)
                    {
                        txtLinhaDescricao.Focus();
                        throw new Exception("Já existe uma Linha com esta descrição.");
                    }

                    manager.Save(gradeLinha, () => gradeLinha.Grade,
                                             () => gradeLinha.Descricao,
                                             () => gradeLinha.Usuario,
                                             () => gradeLinha.DataHora);

                    EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(Page);
                    WMCadastroOperacao.SaveOperacaoLog(manager, empresaLogada, usuario, gradeLinha, ConvertibleUtils.ToInteger(MenuId),
                                                            (controleIsEditar) ? OperacaoTipoEnum.Editar : OperacaoTipoEnum.Incluir);

                    manager.CommitTransaction();
                    // Clearing the key after commit makes the next confirm insert a new row.
                    hiddenLinhaPrimaryKey.SetValueCall(null);

                    gridGradeLinha.Reload();

                    if (controleIsEditar)
                    {
                        windowLinha.Hide();
                    }
                }
                catch
                {
                    manager.RollbackTransaction();
                    throw;
                }
            }
        }


        /// <summary>
        /// The grid receives two prefilters: one on the grade key read from the hidden field, and
        /// one that keeps only active columns.
        /// </summary>
        void gridGradeColuna_PrepareGridFilters()
        {
            GradeColunaVO EntityInstance = new GradeColunaVO();

            // O Primary Key começa no form_load pq quando não existe o campo "código" na página, ele não põe nenhum valor, e o form_load consegue capturar, porém esta função não.
            this.Grade = new GradeVO();
            Grade.SetPrimaryKey(FormaterUtils.FormatString(hiddenGradePrimaryKey.StatelessValue));

            // Restricts the column grid to columns whose Grade.Id matches the current grade key.
            gridGradeColuna.AddPreFilter(() => EntityInstance.Grade.Id, Grade.Id, true);
            // Hides columns that a delete has marked inactive.
            gridGradeColuna.AddPreFilter(() => EntityInstance.IsInativo, false, true);
        }

        /// <summary>
        /// Configures the column grid. It loads automatically, has no paging, hides its footer and
        /// orders by Id. It shows two non-sortable columns, and the code column is fixed in width.
        /// </summary>
        void gridGradeColuna_FrmLoad(ConsultaEventArgs args)
        {
            GradeColunaVO entityInstance = new GradeColunaVO();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Hidden = true;

            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = false, Header = "Código", Width = 100, Fixed = true, Alignment = Alignment.Right, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = false, Header = "Coluna", Width = 200, Renderer = new TextRenderer() });

        }

        /// <summary>
        /// Prefilters the row grid in the same way: the grade key from the hidden field, and only
        /// active rows.
        /// </summary>
        void gridGradeLinha_PrepareGridFilters()
        {
            GradeLinhaVO entityInstance = new GradeLinhaVO();

            // O Primary Key começa no form_load pq quando não existe o campo "código" na página, ele não põe nenhum valor, e o form_load consegue capturar, porém esta função não.
            this.Grade = new GradeVO();
            Grade.SetPrimaryKey(FormaterUtils.FormatString(hiddenGradePrimaryKey.StatelessValue));

            // Restricts the row grid to rows whose Grade.Id matches the current grade key.
            gridGradeLinha.AddPreFilter(() => entityInstance.Grade.Id, Grade.Id, true);
            gridGradeLinha.AddPreFilter(() => entityInstance.IsInativo, false, true);
        }

        /// <summary>
        /// Configures the row grid like the column grid. Its code column is not marked as fixed.
        /// </summary>
        void gridGradeLinha_FrmLoad(ConsultaEventArgs args)
        {
            GradeLinhaVO entityInstance = new GradeLinhaVO();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Hidden = true;

            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = false, Header = "Código", Width = 100, Alignment = Alignment.Right, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = false, Header = "Linha", Width = 200, Renderer = new TextRenderer() });
        }

        /// <summary>
        /// Casts the base Master to WMGenericBase. If the page uses a master of another type, the
        /// cast throws InvalidCastException.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }
    }
}
