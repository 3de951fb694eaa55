/*
 * Copies access rights and preferences from an origin user to a destination user. Page_Load binds
 * two user search fields to a user lookup page, and btnConfirmar_Click does the copy. The click
 * handler checks the selections first. Then, inside one transaction, it reads the origin user's
 * rows for every checked category. Only after all reads are done does it replace the destination
 * user's rows of those categories with copies. Any failure rolls the whole import back and shows
 * the exception message; otherwise a completion message is shown.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Collections.Generic;

namespace PelnoDex.Web.Operacoes.ImportarAcesso
{
    public partial class FrmImportarAcesso : WPGenerica
    {
        /// <summary>
        /// Sets up the two lookup fields on every load. The base Page_Load runs first, so the
        /// generic page setup is in place before these controls are configured.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // Each search field gets its own UsuarioVO through the SetDataColumn lambda, so
                // the destination and origin selections are bound to separate entity instances.
                var usuarioDestino = new UsuarioVO();
                this.txtUsuarioDestino.SetDataColumn(() => usuarioDestino);
                // Pairs the search field with its description textbox and points lookups at the
                // user registration page. The same setup is repeated for the origin field below.
                this.txtUsuarioDestino.DefaultTextControl = txtUsuarioDescricaoDestino;
                this.txtUsuarioDestino.ConsultaUrl = "~/Cadastros/Seguranca/FrmCad_Usuario.aspx";
                // The trigger click and the special-key event both use the shared handlers from
                // UserControlsExtension, the same pair attached to the origin field.
                this.txtUsuarioDestino.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtUsuarioDestino.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                var usuarioOrigem = new UsuarioVO();
                this.txtUsuarioOrigem.SetDataColumn(() => usuarioOrigem);
                this.txtUsuarioOrigem.DefaultTextControl = txtUsuarioDescricaoOrigem;
                this.txtUsuarioOrigem.ConsultaUrl = "~/Cadastros/Seguranca/FrmCad_Usuario.aspx";
                this.txtUsuarioOrigem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtUsuarioOrigem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            }
            catch (Exception ex)
            {
                // A setup failure is only reported to the user. The page keeps loading, and the
                // back button below is still wired.
                ControlUtils.ShowMessageBox(ex.Message);
            }

            // This line sits outside the try block, so the back button gets its close handler even
            // when the lookup setup threw.
            btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
        }

        /// <summary>
        /// Validates the form, then runs the whole import in one transaction on one entity manager.
        /// </summary>
        protected void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // GetEntity gives null when nothing is selected, which the checks below rely on.
                UsuarioVO usuarioDestino = txtUsuarioDestino.GetEntity<UsuarioVO>();
                UsuarioVO usuarioOrigem = txtUsuarioOrigem.GetEntity<UsuarioVO>();

                // The checks run in order: destination, origin, identical Id, then at least one
                // category. The first failure shows its message and returns before any database
                // work starts.
                if (usuarioDestino == null)
                {
                    ControlUtils.ShowMessageBox("Usuario de Destino não selecionado");
                    return;
                }
                else if (usuarioOrigem == null)
                {
                    ControlUtils.ShowMessageBox("Usuario de Origem não selecionado");
                    return;
                }
                else if (usuarioDestino.Id == usuarioOrigem.Id)
                {
                    ControlUtils.ShowMessageBox("Usuario de Destino e de Origem não podem ser o mesmo");
                    return;
                }
                else if (!chAcessoMenu.Checked
                    && !chAcessoMenuMobile.Checked
                    && !chAcessoRelatorio.Checked
                    && !chAcessoWidget.Checked
                    && !chPreferenciasUsuario.Checked)
                {
                    ControlUtils.ShowMessageBox("Selecione o que deseja importar");
                    return;
                }

                // A list stays null for every category that is not checked, and later steps test
                // for null before copying.
                IList<UsuarioAcessoMenuVO> lstUsuarioAcessoMenu = null;
                IList<UsuarioAcessoRelatorioVO> lstUsuarioAcessoRelatorio = null;
                IList<UsuarioAcessoWidgetVO> lstUsuarioAcessoWidget = null;
                IList<UsuarioAcessoMenuMobileVO> lstUsuarioAcessoMenuMobile = null;
                IList<UsuarioParametroConfigVO> lstUsuarioParametroConfigVO = null;

                // The using block disposes the manager whether the transaction commits or rolls
                // back.
                using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        // Every read, delete and save below shares this transaction, so a partial
                        // import is never committed.
                        manager.BeginTransaction();

                        // All origin rows are loaded here, before any delete runs. The five read
                        // blocks each filter on Usuario.Id equal to the origin user's Id.
                        if (chAcessoMenu.Checked)
                        {
                            var usuarioAcessoMenu = new UsuarioAcessoMenuVO();

                            // The fresh UsuarioAcessoMenuVO serves as the entity type and the
                            // property path for the criteria lambda. Its own values are not part
                            // of the filter.
                            lstUsuarioAcessoMenu = manager.GetAllList(usuarioAcessoMenu, DetachedCriteria.New(() => usuarioAcessoMenu.Usuario.Id == usuarioOrigem.Id));
                        }

                        if (chAcessoRelatorio.Checked)
                        {
                            var usuarioAcessoRelatorio = new UsuarioAcessoRelatorioVO();

                            lstUsuarioAcessoRelatorio = manager.GetAllList(usuarioAcessoRelatorio, DetachedCriteria.New(() => usuarioAcessoRelatorio.Usuario.Id == usuarioOrigem.Id));
                        }

                        if (chAcessoWidget.Checked)
                        {
                            var usuarioAcessoWidget = new UsuarioAcessoWidgetVO();

                            lstUsuarioAcessoWidget = manager.GetAllList(usuarioAcessoWidget, DetachedCriteria.New(() => usuarioAcessoWidget.Usuario.Id == usuarioOrigem.Id));
                        }

                        if (chAcessoMenuMobile.Checked)
                        {
                            var usuarioAcessoMenuMobile = new UsuarioAcessoMenuMobileVO();

                            lstUsuarioAcessoMenuMobile = manager.GetAllList(usuarioAcessoMenuMobile, DetachedCriteria.New(() => usuarioAcessoMenuMobile.Usuario.Id == usuarioOrigem.Id));
                        }

                        if (chPreferenciasUsuario.Checked)
                        {
                            var usuarioParametroConfigVO = new UsuarioParametroConfigVO();

                            lstUsuarioParametroConfigVO = manager.GetAllList(usuarioParametroConfigVO, DetachedCriteria.New(() => usuarioParametroConfigVO.Usuario.Id == usuarioOrigem.Id));
                        }

                        // The destination's menu access is replaced, not merged. For example, if
                        // the origin has 3 menu rows and the destination has 5, the destination
                        // ends with exactly 3 copies once the transaction commits.
                        if (chAcessoMenu.Checked)
                        {
                            var usuarioAcessoMenu = new UsuarioAcessoMenuVO();

                            manager.Delete(usuarioAcessoMenu, DetachedCriteria.New(() => usuarioAcessoMenu.Usuario.Id == usuarioDestino.Id));

                            if (lstUsuarioAcessoMenu != null)
                            {
                                foreach (var usuarioAcessoMenuAdd in lstUsuarioAcessoMenu)
                                {
                                    // A new object is built with only the menu and the permission
                                    // taken from the source row, and is assigned to the
                                    // destination user. The read rows stay linked to the origin
                                    // user.
                                    var add = new UsuarioAcessoMenuVO
                                    {
                                        Usuario = usuarioDestino,
                                        Menu = usuarioAcessoMenuAdd.Menu,
                                        Permissao = usuarioAcessoMenuAdd.Permissao
                                    };

                                    manager.Save(add);
                                }
                            }
                        }

                        if (chAcessoRelatorio.Checked)
                        {
                            var usuarioAcessoRelatorio = new UsuarioAcessoRelatorioVO();

                            manager.Delete(usuarioAcessoRelatorio, DetachedCriteria.New(() => usuarioAcessoRelatorio.Usuario.Id == usuarioDestino.Id));

                            if (lstUsuarioAcessoRelatorio != null)
                            {
                                foreach (var usuarioAcessoRelatorioAdd in lstUsuarioAcessoRelatorio)
                                {
                                    var add = new UsuarioAcessoRelatorioVO
                                    {
                                        Usuario = usuarioDestino,
                                        Relatorio = usuarioAcessoRelatorioAdd.Relatorio,
                                        Permissao = usuarioAcessoRelatorioAdd.Permissao
                                    };

                                    manager.Save(add);
                                }
                            }
                        }

                        if (chAcessoWidget.Checked)
                        {
                            // Destination widget config rows are deleted before the widget access
                            // rows, because the config criteria reach the user through
                            // UsuarioConfigWidgetVO.UsuarioAcessoWidget.
                            var usuarioConfigWidget = new UsuarioConfigWidgetVO();
                            var usuarioAcessoWidget = new UsuarioAcessoWidgetVO();

                            manager.Delete(usuarioConfigWidget, EntityUtils.GetCriteria(() => usuarioConfigWidget.UsuarioAcessoWidget.Usuario.Id == usuarioDestino.Id));
                            manager.Delete(usuarioAcessoWidget, EntityUtils.GetCriteria(() => usuarioAcessoWidget.Usuario.Id == usuarioDestino.Id));

                            if (lstUsuarioAcessoWidget != null)
                            {
                                foreach (var usuarioAcessoWidgetAdd in lstUsuarioAcessoWidget)
                                {
                                    var add = new UsuarioAcessoWidgetVO
                                    {
                                        Usuario = usuarioDestino,
                                        Widget = usuarioAcessoWidgetAdd.Widget,
                                        Permissao = usuarioAcessoWidgetAdd.Permissao
                                    };
                                    // The new access row is saved first, so the copied config
                                    // created below can point at it.
                                    manager.Save(add);

                                    // Loads only Exibir, ColumnIndex, Position and ConfigJson from
                                    // the origin user's config for this same widget Id. The result
                                    // is null when the origin has no config for that widget.
                                    var usuarioConfigWidgetCopy = EntityUtils.GetEntityByCriteria(manager, usuarioConfigWidget,
                                        new List<System.Linq.Expressions.Expression<Func<object>>>(ExpressionList.New(() => usuarioConfigWidget.Exibir, () => usuarioConfigWidget.ColumnIndex, () => usuarioConfigWidget.Position, () => usuarioConfigWidget.ConfigJson)),
                                        DetachedCriteria.New(() => usuarioConfigWidget.UsuarioAcessoWidget.Widget.Id == usuarioAcessoWidgetAdd.Widget.Id,
                                                             () => usuarioConfigWidget.UsuarioAcessoWidget.Usuario.Id == usuarioOrigem.Id));

                                    // A widget with no origin config gets only its access row
                                    // copied.
                                    if (usuarioConfigWidgetCopy != null)
                                    {
                                        // The copied layout values are attached to the
                                        // destination's new access row, not to the origin's access
                                        // row.
                                        var add2 = new UsuarioConfigWidgetVO
                                        {
                                            UsuarioAcessoWidget = add,
                                            Exibir = usuarioConfigWidgetCopy.Exibir,
                                            ColumnIndex = usuarioConfigWidgetCopy.ColumnIndex,
                                            Position = usuarioConfigWidgetCopy.Position,
                                            ConfigJson = usuarioConfigWidgetCopy.ConfigJson
                                        };
                                        manager.Save(add2);
                                    }
                                }
                            }
                        }

                        if (chAcessoMenuMobile.Checked)
                        {
                            var usuarioAcessoMenuMobile = new UsuarioAcessoMenuMobileVO();

                            manager.Delete(usuarioAcessoMenuMobile, DetachedCriteria.New(() => usuarioAcessoMenuMobile.Usuario.Id == usuarioDestino.Id));

                            if (lstUsuarioAcessoMenuMobile != null)
                            {
                                foreach (var usuarioAcessoMenuMobileAdd in lstUsuarioAcessoMenuMobile)
                                {
                                    var add = new UsuarioAcessoMenuMobileVO
                                    {
                                        Usuario = usuarioDestino,
                                        Menu = usuarioAcessoMenuMobileAdd.Menu,
                                        Permissao = usuarioAcessoMenuMobileAdd.Permissao
                                    };

                                    manager.Save(add);
                                }
                            }
                        }

                        // User preferences follow the same delete-then-copy pattern: each
                        // parameter value is copied to the destination user.
                        if (chPreferenciasUsuario.Checked)
                        {
                            var usuarioParametroConfig = new UsuarioParametroConfigVO();

                            manager.Delete(usuarioParametroConfig, DetachedCriteria.New(() => usuarioParametroConfig.Usuario.Id == usuarioDestino.Id));

                            if (lstUsuarioParametroConfigVO != null)
                            {
                                foreach (var usuarioParametroConfigVO in lstUsuarioParametroConfigVO)
                                {
                                    var add = new UsuarioParametroConfigVO
                                    {
                                        UsuarioParametro = usuarioParametroConfigVO.UsuarioParametro,
                                        Usuario = usuarioDestino,
                                        Value = usuarioParametroConfigVO.Value
                                    };

                                    manager.Save(add);
                                }
                            }
                        }

                        // The commit happens only after every checked category has been processed.
                        manager.CommitTransaction();
                    }
                    catch
                    {
                        // Rolls back everything done in this transaction, then rethrows. The outer
                        // catch shows the error message, and the success message is skipped.
                        manager.RollbackTransaction();
                        throw;
                    }
                }

                // This message is reached only after a successful commit.
                ControlUtils.ShowMessageBox("Importação Concluida");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
    }
}
