/*
 * Edit form for a report record that fills and saves the entity by hand. Form load turns off
 * automatic fill and save and loads the menu combo; OnManualFillForm copies the report into the
 * controls, and OnManualSaveEntity copies them back and saves. The combo is matched by its "Nivel
 * - Descricao" text, so both handlers depend on that format staying the same. A save with an
 * uploaded file stores it under ~/Rpt and saves the whole entity, while a save with no upload
 * keeps the stored file and writes only the edited fields.
 */
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;

namespace PelnoDex.Web.Cadastros.Sistema.Relatorio
{
    public partial class FrmCad_RelatorioOperacao : WPGenerica
    {
        #region [ Eventos ]
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnManualFillForm += Master_OnManualFillForm;
            Master.OnManualSaveEntity += Master_OnManualSaveEntity;
        }

        #endregion

        #region [ Métodos Private ]

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // With both automatic fills off and manual save on, the two handlers below move the
            // data between the entity and the controls.
            args.IsAutomaticallyFillEntity = false;
            args.IsAutomaticallyFillForm = false;
            args.IsManualSave = true;

            MenuVO menuVO = new MenuVO();
            // Only menu entries that have no page linked and have IsMenu set are offered.
            var menus = Veltatec.Data.Utils.EntityUtils.GetAll(menuVO, () => menuVO.Page == null, () => menuVO.IsMenu == true);
            foreach (MenuVO menu in menus) 
            {
                var item = new Ext.Net.ListItem();

                // The text is "Nivel - Descricao", the same format the fill handler rebuilds to
                // find the current menu; Value holds the menu's primary key, which is read back on
                // save.
                item.Text = string.Format("{0} - {1}", menu.Nivel, menu.Descricao);
                item.Value = menu.PrimaryKey;

                cmbMenu.Items.Add(item);
            }
        }

        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            RelatorioVO relatorio = (RelatorioVO)args.EntityInstance;

            this.txtTitulo.Text = relatorio.Titulo;
            this.txtDescricao.Text = relatorio.Descricao;
            this.chkPersonalizado.Checked = relatorio.IsPersonalizado;
            this.chkIsMatricial.Checked = relatorio.IsMatricial;

            if (relatorio.Menu != null)
            {
                var menuText = string.Format("{0} - {1}", relatorio.Menu.Nivel, relatorio.Menu.Descricao);
                // The first item with matching text wins; if none matches, the combo keeps its
                // current selection.
                foreach (var item in cmbMenu.Items)
                {
                    if (item.Text == menuText)
                    {
                        cmbMenu.SelectedItem.Text = menuText;
                        cmbMenu.SelectedItem.Value = item.Value;
                        break;
                    }
                }
            }
        }

        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            try
            {
                RelatorioVO relatorio = (RelatorioVO)args.EntityInstance;
                
                // The menu is reloaded by the key held in the selected combo item's value.
                relatorio.Menu = Veltatec.Data.Utils.EntityUtils.GetEntityByKeys(new MenuVO(), this.cmbMenu.SelectedItem.Value);
                relatorio.Titulo = this.txtTitulo.Text;
                relatorio.Descricao = this.txtDescricao.Text;
                relatorio.IsPersonalizado = this.chkPersonalizado.Checked;
                relatorio.IsMatricial = this.chkIsMatricial.Checked;

                if (this.txtRelatorioFileUpload.HasFile)
                {
                    // Only the content types application/octet-stream and application/frx, as sent
                    // with the upload, are accepted.
                    if ((this.txtRelatorioFileUpload.PostedFile.ContentType == "application/octet-stream" ||
                         this.txtRelatorioFileUpload.PostedFile.ContentType == "application/frx"))
                    {
                        try
                        {
                            // An existing file named by the stored Path is deleted before the new
                            // upload is written.
                            if (!string.IsNullOrEmpty(relatorio.Path))
                            {
                                string rootDir = System.IO.Path.Combine(Server.MapPath("~"), "Rpt");
                                if (!System.IO.Directory.Exists(rootDir))
                                {
                                    System.IO.Directory.CreateDirectory(rootDir);
                                }

                                if (System.IO.File.Exists(Server.MapPath(string.Format("~/{0}/{1}", "Rpt", relatorio.Path))))
                                {
                                    System.IO.File.Delete(Server.MapPath(string.Format("~/{0}/{1}", "Rpt", relatorio.Path)));
                                }
                            }

                            // The file is named from the report Id; a new record without an Id yet
                            // gets a unique name instead. A new upload always
                            // replaces the file with the same name.
                            string fileName = Master.OperacaoTipoEnum == OperacaoTipoEnum.Incluir
                                ? Guid.NewGuid().ToString("N") + ".frx"
                                : Veltatec.Base.Utils.FormaterUtils.FormatInteger(relatorio.Id) + ".frx";
                            string physicalPath = Server.MapPath(string.Format("~/{0}/{1}", "Rpt", fileName));

                            this.txtRelatorioFileUpload.PostedFile.SaveAs(physicalPath);

                            // Path stores only the bare file name, and this class always resolves
                            // it under ~/Rpt.
                            relatorio.Path = System.IO.Path.GetFileName(physicalPath);

                            // The whole entity is saved here, including the new Path, and
                            // IsOperationOk is set only after that save returns.
                            args.EntityManager.Save(relatorio);
                            args.IsOperationOk = true;
                        }
                        catch (Exception ex)
                        {
                            // Errors here are shown, and the method returns without setting
                            // IsOperationOk.
                            ControlUtils.ShowApplicationError("Não foi possível salvar o relatório.\n\n" + ex.Message);
                            return;
                        }
                    }
                    else
                    {
                        // Any other content type is refused and nothing is saved.
                        ControlUtils.ShowApplicationError("O arquivo não é um relatorio.");
                        return;
                    }
                }
                else
                {
                    // In Incluir mode a report needs a file, so a save without an upload stops
                    // here.
                    if (Master.OperacaoTipoEnum == OperacaoTipoEnum.Incluir)
                    {
                        ControlUtils.ShowApplicationError("É necessário selecionar um relatório.");
                        return;
                    }
                    args.IsOperationOk = true;
                    // Without an upload only these five properties are written, leaving Path and
                    // the stored file as they were.
                    args.EntityManager.Save(relatorio, () => relatorio.Menu, () => relatorio.Titulo, () => relatorio.Descricao, () => relatorio.IsPersonalizado, () => relatorio.IsMatricial);
                }
            }
            catch
            {
                throw;
            }

        }
        #endregion

        #region [ Atributos ]

        /// <summary>
        /// Typed Master; the cast throws InvalidCastException if the page is placed under another
        /// master type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao Master { get { return (PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao)base.Master; } }

        #endregion
    }
}
