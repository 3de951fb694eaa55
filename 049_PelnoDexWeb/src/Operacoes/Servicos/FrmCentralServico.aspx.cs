/*
 * A settings page where a user switches the system's automatic jobs on or off and views a log of
 * the errors those jobs raised. Page_Load attaches the server handlers on every request, but reads
 * saved state only on the first load: LoadChecks ticks each box from its stored settings row and
 * VerificaPermissoes reveals the panels the user may see. Each check handler follows the same
 * path. It tests the company's module where one is required, then the user's menu right, then
 * either saves the flag and starts or stops the job, or opens the job's preferences tab when no
 * settings row exists. The UcConsulta grid lists ServicoErrorLogVO rows, newest first.
 */
using System;
using System.Linq;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Servico;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Recursos.EnvioEmail;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Entity;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Enums;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Rendering;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Email;
using PelnoDex.Domain.Entities.Operacao.Ralbeto;
using PelnoDex.Domain.Entities.Operacao.Servico.Aniversario;
using PelnoDex.Domain.Entities.Operacao.Servico.ContasReceber;
using PelnoDex.Business.Operacoes.Servicos.Backup;
using PelnoDex.Domain.Entities.Operacao.Backup;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Servico.Comanda;
using PelnoDex.Domain.Entities.Operacao.Servico.Promocao;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using PelnoDex.Core;
using PelnoDex.Web.Recursos;
using PelnoDex.Web.Recursos.Aniversario;
using PelnoDex.Web.Recursos.Contracts;
using PelnoDex.Web.Recursos.Backup;
using PelnoDex.Web.Recursos.Comanda;
using PelnoDex.Web.Recursos.ContasReceber;
using PelnoDex.Web.Recursos.EnvioRalbeto;
using PelnoDex.Web.Recursos.Promocao;
using PelnoDex.Web.Recursos.TerminalComandaGertec;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Gui.Master.Pages;

namespace PelnoDex.Web.Operacoes.Servicos
{
    /// <summary>
    /// The page derives from WPGenerica, whose Page_Load this class overrides. Every job handled
    /// here has a menu id constant, a panel, a check box, a preferences button and a check handler,
    /// so adding a job means adding all five and wiring them in Page_Load, LoadChecks and
    /// VerificaPermissoes.
    /// </summary>
    public class FrmCentralServico : WPGenerica
    {
        #region Const ID

        /// <summary>
        /// Menu ids, each used in two ways: as the Menu.Id that UsuarioAcessoMenuVO rows are
        /// matched against when checking the user's right, and as the key into Repository.Menus
        /// when ButtonPreferencesClick opens the job's preferences. Changing one value changes both
        /// the access check and the tab that opens.
        /// </summary>
        private const double AtivarEnvioEmailMenuId = 369d;
        private const double AtivarEnvioRalbetoMenuId = 373d;
        private const double AtivarAniversarioMenuId = 370d;
        private const double AtivarContasReceberVenceHojeMenuId = 371d;
        private const double AtivarEncerramentoPromocaoMenuId = 384d;
        private const double ImpressaoComandaAutomaticoMenuId = 408d;
        private const double AtivarBackupMenuId = 421d;

        /// <summary>
        /// This id works like the ones above, for both the access check and the preferences tab.
        /// Its handler starts and stops the terminal through TerminalComandaGertecAssistent rather
        /// than VeltatecServiceManager.
        /// </summary>
        private const double TerminalComandaId = 453d;

        #endregion

        #region Controls

        protected Viewport viewPortPrincipal;
        protected PButton btnVoltar;
        protected PPanel pnlPrincipal;
        /// <summary>
        /// The panels that wrap each job are made visible only by VerificarUsuarioAcesso, which
        /// sets Hidden to false and never back to true. A panel for which no access row is found
        /// keeps whatever visibility the markup gave it.
        /// </summary>
        protected PPanel pnlAtivarEnvioEmail;
        protected PCheckBox chkAtivarEnvioEmail;
        protected PButton btnAtivarEnvioEmail;
        protected PPanel pnlAtivarEnvioRalbeto;
        protected PCheckBox chkAtivarEnvioRalbeto;
        protected PButton btnAtivarEnvioRalbeto;
        protected PPanel pnlAtivarAniversario;
        protected PCheckBox chkAtivarAniversario;
        /// <summary>
        /// These channel boxes exist only for the birthday and receivables-due jobs. Their handlers
        /// save them together with the general box and run the job only when the general box and at
        /// least one channel are on.
        /// </summary>
        protected PCheckBox chkAtivarAniversarioEmail;
        protected PCheckBox chkAtivarAniversarioRalbeto;
        protected PButton btnAtivarAniversario;
        protected PPanel pnlImpressaoComandaAutomatico;
        protected PCheckBox chkImpressaoComandaAutomatico;
        protected PButton btnImpressaoComandaAutomatico;
        protected PPanel pnlAtivarEncerramentoPromocao;
        protected PCheckBox chkAtivarEncerramentoPromocao;
        protected PButton btnAtivarEncerramentoPromocao;
        protected PPanel pnlAtivarBackup;
        protected PCheckBox chkAtivarBackup;
        protected PButton btnAtivarBackup;
        protected PPanel pnlAtivarContasReceberVenceHoje;
        protected PCheckBox chkAtivarContasReceberVenceHoje;
        protected PCheckBox chkAtivarContasReceberVenceHojeEmail;
        protected PCheckBox chkAtivarContasReceberVenceHojeRalbeto;
        protected PButton btnAtivarContasReceberVenceHoje;
        protected PPanel pnlTerminalComanda;
        protected PCheckBox chkTerminalComanda;
        protected PButton btnTerminalComanda;
        /// <summary>
        /// Assigned in Page_Load as the grid's HiddenPreFilters, so the grid reads its pre-filters
        /// from this hidden field.
        /// </summary>
        protected PHidden HiddenFilters;
        /// <summary>
        /// The query control whose grid shows the ServicoErrorLogVO log. Its columns and filters
        /// are supplied through the PrepareGrid and PrepareGridFilters events wired in Page_Load.
        /// </summary>
        protected UcConsulta consulta;

        #endregion

        #region Properties

        /// <summary>
        /// Master
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            // This hides the base Master with a typed version. The explicit cast throws
            // InvalidCastException if the page is hosted in a master that is not a WMGenericBase.
            get
            {
                return (WMGenericBase) base.Master;
            }
        }    

        #endregion

        #region Evento Page_Load

        /// <summary>
        /// Evento Page_Load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base page runs first, so whatever it sets up is in place before the handlers
            // below are attached.
            base.Page_Load(sender, e);

            // Each preferences button gets the same three parts: a Before script that blocks the
            // screen, a server click that opens the job's menu, and a Complete script that
            // unblocks it. The handlers are attached on every request, before the IsPostBack
            // return, because a DirectEvent coming back from the browser can only be dispatched to
            // a handler that has been attached during that request.
            btnAtivarEnvioEmail.DirectEvents.Click.Before += ExtHelper.BlockScreen();
            // The lambda closes over the job's menu id constant, so a click opens that menu's tab
            // through ButtonPreferencesClick, using the TabId from the current query string.
            btnAtivarEnvioEmail.DirectClick += (o, args) => ButtonPreferencesClick(AtivarEnvioEmailMenuId);
            btnAtivarEnvioEmail.DirectEvents.Click.Complete += ExtHelper.UnblockScreen();

            btnAtivarEnvioRalbeto.DirectEvents.Click.Before += ExtHelper.BlockScreen();
            btnAtivarEnvioRalbeto.DirectClick += (o, args) => ButtonPreferencesClick(AtivarEnvioRalbetoMenuId);
            btnAtivarEnvioRalbeto.DirectEvents.Click.Complete += ExtHelper.UnblockScreen();

            btnAtivarAniversario.DirectEvents.Click.Before += ExtHelper.BlockScreen();
            btnAtivarAniversario.DirectClick += (o, args) => ButtonPreferencesClick(AtivarAniversarioMenuId);
            btnAtivarAniversario.DirectEvents.Click.Complete += ExtHelper.UnblockScreen();

            btnAtivarContasReceberVenceHoje.DirectEvents.Click.Before += ExtHelper.BlockScreen();
            btnAtivarContasReceberVenceHoje.DirectClick += (o, args) => ButtonPreferencesClick(AtivarContasReceberVenceHojeMenuId);
            btnAtivarContasReceberVenceHoje.DirectEvents.Click.Complete += ExtHelper.UnblockScreen();

            btnAtivarEncerramentoPromocao.DirectEvents.Click.Before += ExtHelper.BlockScreen();
            btnAtivarEncerramentoPromocao.DirectClick += (o, args) => ButtonPreferencesClick(AtivarEncerramentoPromocaoMenuId);
            btnAtivarEncerramentoPromocao.DirectEvents.Click.Complete += ExtHelper.UnblockScreen();

            btnImpressaoComandaAutomatico.DirectEvents.Click.Before += ExtHelper.BlockScreen();
            btnImpressaoComandaAutomatico.DirectClick += (o, args) => ButtonPreferencesClick(ImpressaoComandaAutomaticoMenuId);
            btnImpressaoComandaAutomatico.DirectEvents.Click.Complete += ExtHelper.UnblockScreen();

            btnAtivarBackup.DirectEvents.Click.Before += ExtHelper.BlockScreen();
            btnAtivarBackup.DirectClick += (o, args) => ButtonPreferencesClick(AtivarBackupMenuId);
            btnAtivarBackup.DirectEvents.Click.Complete += ExtHelper.UnblockScreen();

            btnTerminalComanda.DirectEvents.Click.Before += ExtHelper.BlockScreen();
            btnTerminalComanda.DirectClick += (o, args) => ButtonPreferencesClick(TerminalComandaId);
            btnTerminalComanda.DirectEvents.Click.Complete += ExtHelper.UnblockScreen();

            // The check handlers are wrapped the same way. The box's new state travels with the
            // DirectEvent, so inside the handler Checked reflects what the user just chose.
            chkAtivarEnvioEmail.DirectEvents.Check.Before += ExtHelper.BlockScreen();
            chkAtivarEnvioEmail.DirectEvents.Check.Event += chkAtivarEnvioEmail_Check;
            chkAtivarEnvioEmail.DirectEvents.Check.Complete += ExtHelper.UnblockScreen();

            chkAtivarEnvioRalbeto.DirectEvents.Check.Before += ExtHelper.BlockScreen();
            chkAtivarEnvioRalbeto.DirectEvents.Check.Event += chkAtivarEnvioRalbeto_Check;
            chkAtivarEnvioRalbeto.DirectEvents.Check.Complete += ExtHelper.UnblockScreen();

            // For the birthday job, the general, e-mail and RALBETO boxes share one handler. It reads
            // the three boxes together and saves all three.
            chkAtivarAniversario.DirectEvents.Check.Before += ExtHelper.BlockScreen();
            chkAtivarAniversario.DirectEvents.Check.Event += chkAtivarAniversarioRalbeto_Check;
            chkAtivarAniversario.DirectEvents.Check.Complete += ExtHelper.UnblockScreen();

            chkAtivarAniversarioEmail.DirectEvents.Check.Before += ExtHelper.BlockScreen();
            chkAtivarAniversarioEmail.DirectEvents.Check.Event += chkAtivarAniversarioRalbeto_Check;
            chkAtivarAniversarioEmail.DirectEvents.Check.Complete += ExtHelper.UnblockScreen();

            chkAtivarAniversarioRalbeto.DirectEvents.Check.Before += ExtHelper.BlockScreen();
            chkAtivarAniversarioRalbeto.DirectEvents.Check.Event += chkAtivarAniversarioRalbeto_Check;
            chkAtivarAniversarioRalbeto.DirectEvents.Check.Complete += ExtHelper.UnblockScreen();

            chkAtivarEncerramentoPromocao.DirectEvents.Check.Before += ExtHelper.BlockScreen();
            chkAtivarEncerramentoPromocao.DirectEvents.Check.Event += chkAtivarEncerramentoPromocao_Check;
            chkAtivarEncerramentoPromocao.DirectEvents.Check.Complete += ExtHelper.UnblockScreen();

            chkImpressaoComandaAutomatico.DirectEvents.Check.Before += ExtHelper.BlockScreen();
            chkImpressaoComandaAutomatico.DirectEvents.Check.Event += chkImpressaoComandaAutomatico_Check;
            chkImpressaoComandaAutomatico.DirectEvents.Check.Complete += ExtHelper.UnblockScreen();

            chkAtivarBackup.DirectEvents.Check.Before += ExtHelper.BlockScreen();
            chkAtivarBackup.DirectEvents.Check.Event += chkAtivarBackup_Check;
            chkAtivarBackup.DirectEvents.Check.Complete += ExtHelper.UnblockScreen();

            chkAtivarContasReceberVenceHoje.DirectEvents.Check.Before += ExtHelper.BlockScreen();
            chkAtivarContasReceberVenceHoje.DirectEvents.Check.Event += chkAtivarContasReceberVenceHoje_Check;
            chkAtivarContasReceberVenceHoje.DirectEvents.Check.Complete += ExtHelper.UnblockScreen();

            chkTerminalComanda.DirectEvents.Check.Before += ExtHelper.BlockScreen();
            chkTerminalComanda.DirectEvents.Check.Event += chkTerminalComanda_Check;
            chkTerminalComanda.DirectEvents.Check.Complete += ExtHelper.UnblockScreen();

            // The grid's events and pre-filter field are wired on every request, like the buttons,
            // so paging and filtering postbacks still find ConsultaFrmLoad and
            // ConsultaPrepareGridFilters.
            consulta.PrepareGrid += ConsultaFrmLoad;
            consulta.GridPanel.HiddenPreFilters = HiddenFilters;
            consulta.PrepareGridFilters += ConsultaPrepareGridFilters;
            // The grid's actions button is hidden, so the grid only lists log rows here.
            consulta.btnAcoes.Visible = false;

            // Everything below runs only on the first GET. On postbacks the check boxes and panels
            // are not re-read from the database.
            if (Page.IsPostBack) return;

            // The back button has only a client listener that destroys the parent control, not a
            // DirectEvent. No Complete script follows to unblock the screen, so blocking is
            // switched off for it.
            btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
            btnVoltar.IsBlockScreen = false;

            // LoadChecks ticks the boxes from the stored rows and VerificaPermissoes reveals the
            // panels. Each of them runs its own access query per job through
            // VerificarUsuarioAcesso.
            LoadChecks();
            VerificaPermissoes();
        }

        #endregion

        #region Check_Changed

        /// <summary>
        /// Switches the e-mail job. Nothing happens unless the company has the Fiscalizador module
        /// and the user has the job's menu right; either test failing leaves the database and the
        /// job untouched, with no message. With a settings row, the flag is saved and the job is
        /// started or stopped to match. Without one, checking opens preferences, and unchecking
        /// does nothing at all. Any exception is shown as a notification, not rethrown.
        /// </summary>
        private void chkAtivarEnvioEmail_Check(object sender, DirectEventArgs e)
        {
            try
            {
                var empresaLogada = PageUtils.GetEmpresaLogada(Page);

                // The module list for the logged-in company comes from
                // Repository.ModulosPorEmpresa, keyed by the company's PrimaryKey. This indexer
                // runs before the try body does any work, so a company missing from it ends in the
                // catch below.
                if (Repository.ModulosPorEmpresa[empresaLogada.PrimaryKey].Contains("Fiscalizador"))
                {
                    var usuarioLogado = PageUtils.GetUsuarioLogado(Page);

                    if (VerificarUsuarioAcesso(usuarioLogado, AtivarEnvioEmailMenuId))
                    {
                        var servico = new EmailServicoAutomaticoVO();

                        // Only Id is loaded from the first row; FirstOrDefault yields null when
                        // the table has none. IsAtivo is then set from the box and saved on its
                        // own, so no other column is touched.
                        servico = EntityUtils.GetAll(servico, ExpressionList.New(() => servico.Id), 1)
                            .FirstOrDefault();

                        // With no settings row there is nothing to save, so checking the box sends
                        // the user to the preferences tab to create one. The box stays checked in
                        // the browser even though nothing was stored.
                        if (servico == null)
                        {
                            if (chkAtivarEnvioEmail.Checked)
                            {
                                ButtonPreferencesClick(AtivarEnvioEmailMenuId);
                            }
                        }
                        else
                        {
                            // SaveSingleOperation is given just the IsAtivo expression, so only
                            // that field is written for this row.
                            servico.IsAtivo = chkAtivarEnvioEmail.Checked;
                            servico.SaveSingleOperation(() => servico.IsAtivo);

                            // The running job is fetched from VeltatecServiceManager by its type
                            // and started or stopped after the save. If the save throws, the job's
                            // state is left unchanged.
                            IServicoAutomatico servicoAut = VeltatecServiceManager.Get<EmailServicoAutomatico>();

                            if (chkAtivarEnvioEmail.Checked)
                            {
                                servicoAut.Executar();
                            }
                            else
                            {
                                servicoAut.Parar();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ShowNotificationError();
            }
        }

        /// <summary>
        /// This handler switches the RALBETO job and follows the same rules as the e-mail one: the
        /// Fiscalizador module, the menu right, and a settings row. Without a row, checking the box
        /// opens preferences instead of saving.
        /// </summary>
        private void chkAtivarEnvioRalbeto_Check(object sender, DirectEventArgs e)
        {
            try
            {
                var empresaLogada = PageUtils.GetEmpresaLogada(Page);

                if (Repository.ModulosPorEmpresa[empresaLogada.PrimaryKey].Contains("Fiscalizador"))
                {
                    var usuarioLogado = PageUtils.GetUsuarioLogado(Page);

                    if (VerificarUsuarioAcesso(usuarioLogado, AtivarEnvioRalbetoMenuId))
                    {
                        var servico = new RalbetoServicoAutomaticoVO();

                        servico = EntityUtils.GetAll(servico, ExpressionList.New(() => servico.Id), 1)
                            .FirstOrDefault();

                        if (servico == null)
                        {
                            if (chkAtivarEnvioRalbeto.Checked)
                            {
                                ButtonPreferencesClick(AtivarEnvioRalbetoMenuId);
                            }
                        }
                        else
                        {
                            servico.IsAtivo = chkAtivarEnvioRalbeto.Checked;
                            servico.SaveSingleOperation(() => servico.IsAtivo);

                            // The start and stop decision uses the same box as the saved flag, so
                            // the stored IsAtivo and the job's running state are set together.
                            IServicoAutomatico servicoAut = VeltatecServiceManager.Get<RalbetoServicoAutomatico>();

                            if (chkAtivarEnvioRalbeto.Checked)
                            {
                                servicoAut.Executar();
                            }
                            else
                            {
                                servicoAut.Parar();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ShowNotificationError();
            }
        }

        /// <summary>
        /// The birthday job runs only when the general box and at least one channel are on. For
        /// example, general on with e-mail off and RALBETO on starts it, while general on with both
        /// channels off stops it. The same rule decides whether a missing settings row sends the
        /// user to preferences.
        /// </summary>
        private void chkAtivarAniversarioRalbeto_Check(object sender, DirectEventArgs e)
        {
            try
            {
                var empresaLogada = PageUtils.GetEmpresaLogada(Page);

                if (Repository.ModulosPorEmpresa[empresaLogada.PrimaryKey].Contains("Fiscalizador"))
                {
                    var usuarioLogado = PageUtils.GetUsuarioLogado(Page);

                    if (VerificarUsuarioAcesso(usuarioLogado, AtivarAniversarioMenuId))
                    {
                        var servico = new AniversarioServicoAutomaticoVO();

                        servico = EntityUtils.GetAll(servico, ExpressionList.New(() => servico.Id), 1)
                            .FirstOrDefault();

                        if (servico == null)
                        {
                            if (chkAtivarAniversario.Checked && (chkAtivarAniversarioEmail.Checked || chkAtivarAniversarioRalbeto.Checked))
                            {
                                ButtonPreferencesClick(AtivarAniversarioMenuId);
                            }
                        }
                        else
                        {
                            // All three flags are stored as the user left them, even when the job
                            // will be stopped. For example, general off with e-mail on saves
                            // IsAtivo false and IsAtivoEmail true, and LoadChecks later shows
                            // e-mail still ticked.
                            servico.IsAtivo = chkAtivarAniversario.Checked;
                            servico.IsAtivoEmail = chkAtivarAniversarioEmail.Checked;
                            servico.IsAtivoRalbeto = chkAtivarAniversarioRalbeto.Checked;
                            servico.SaveSingleOperation(() => servico.IsAtivo, () => servico.IsAtivoEmail, () => servico.IsAtivoRalbeto);

                            IServicoAutomatico servicoAut = VeltatecServiceManager.Get<AniversarioServicoAutomatico>();

                            if (chkAtivarAniversario.Checked && (chkAtivarAniversarioEmail.Checked || chkAtivarAniversarioRalbeto.Checked))
                            {
                                servicoAut.Executar();
                            }
                            else
                            {
                                servicoAut.Parar();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ShowNotificationError();
            }
        }

        /// <summary>
        /// Switches the promotion-closing job. Unlike the e-mail handler, it has no module test:
        /// only the user's menu right is checked before the row is read. The rest follows the same
        /// save, then start or stop, path.
        /// </summary>
        private void chkAtivarEncerramentoPromocao_Check(object sender, DirectEventArgs e)
        {
            try
            {
                var usuarioLogado = PageUtils.GetUsuarioLogado(Page);

                if (VerificarUsuarioAcesso(usuarioLogado, AtivarEncerramentoPromocaoMenuId))
                {
                    var servico = new EncerrarPromocaoServicoAutomaticoVO();

                    servico = EntityUtils.GetAll(servico, ExpressionList.New(() => servico.Id), 1)
                        .FirstOrDefault();

                    if (servico == null)
                    {
                        if (chkAtivarEncerramentoPromocao.Checked)
                        {
                            ButtonPreferencesClick(AtivarEncerramentoPromocaoMenuId);
                        }

                    }
                    else
                    {
                        servico.IsAtivo = chkAtivarEncerramentoPromocao.Checked;
                        servico.SaveSingleOperation(() => servico.IsAtivo);

                        IServicoAutomatico servicoAut = VeltatecServiceManager.Get<EncerrarPromocaoServicoAutomatico>();

                        if (chkAtivarEncerramentoPromocao.Checked)
                        {
                            servicoAut.Executar();
                        }
                        else
                        {
                            servicoAut.Parar();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ShowNotificationError();
            }
        }

        /// <summary>
        /// Switches automatic ticket printing. It is gated on the Restaurante module rather than
        /// Fiscalizador, then on the menu right, and follows the same missing-row and start or stop
        /// rules.
        /// </summary>
        private void chkImpressaoComandaAutomatico_Check(object sender, DirectEventArgs e)
        {
            try
            {
                var empresaLogada = PageUtils.GetEmpresaLogada(Page);

                if (Repository.ModulosPorEmpresa[empresaLogada.PrimaryKey].Contains("Restaurante"))
                {
                    var usuarioLogado = PageUtils.GetUsuarioLogado(Page);

                    if (VerificarUsuarioAcesso(usuarioLogado, ImpressaoComandaAutomaticoMenuId))
                    {
                        var servico = new ImpressaoComandaAutomaticoVO();

                        // This reads the first row, loading Id and IsAtivo. The record is then saved
                        // back with just that field.
                        servico = EntityUtils.GetAll(servico, ExpressionList.New(() => servico.Id, () => servico.IsAtivo), 1).FirstOrDefault();

                        if (servico == null)
                        {
                            if (chkImpressaoComandaAutomatico.Checked)
                            {
                                ButtonPreferencesClick(ImpressaoComandaAutomaticoMenuId);
                            }
                        }
                        else
                        {
                            servico.IsAtivo = chkImpressaoComandaAutomatico.Checked;
                            servico.SaveSingleOperation(() => servico.IsAtivo);

                            // The job is resolved by its ImpressaoComandaAutomatico type. Executar
                            // or Parar is called after IsAtivo has been stored.
                            IServicoAutomatico servicoAut = VeltatecServiceManager.Get<ImpressaoComandaAutomatico>();

                            if (chkImpressaoComandaAutomatico.Checked)
                            {
                                servicoAut.Executar();
                            }
                            else
                            {
                                servicoAut.Parar();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ShowNotificationError();
            }
        }
            
        /// <summary>
        /// Switches the backup job, gated only on the user's menu right. Besides IsAtivo it records
        /// who changed the setting and when.
        /// </summary>
        private void chkAtivarBackup_Check(object sender, DirectEventArgs e)
        {
            try
            {
                var usuarioLogado = PageUtils.GetUsuarioLogado(Page);

                if (VerificarUsuarioAcesso(usuarioLogado, AtivarBackupMenuId))
                {
                    var backupServicoAutomatico = new BackupServicoAutomaticoVO();

                    // The fields to load come from
                    // BackupBusiness.BackupServicoAutomaticoExpressionList rather than a local
                    // list, so this read loads whatever that list names.
                    backupServicoAutomatico = EntityUtils.GetAll(backupServicoAutomatico, BackupBusiness.BackupServicoAutomaticoExpressionList, 1)
                        .FirstOrDefault();

                    if (backupServicoAutomatico == null)
                    {
                        if (chkAtivarBackup.Checked)
                        {
                            ButtonPreferencesClick(AtivarBackupMenuId);
                        }
                    }
                    else
                    {
                        backupServicoAutomatico.IsAtivo = chkAtivarBackup.Checked;
                        // The logged-in user and DateTime.Now stamp the change. All three fields
                        // are then passed to SaveSingleOperation, so the audit columns are written
                        // in the same call as the flag.
                        backupServicoAutomatico.UsuarioAlteracao = PageUtils.GetUsuarioLogado(Page);
                        backupServicoAutomatico.DataAlteracao = DateTime.Now;
                        backupServicoAutomatico.SaveSingleOperation
                            (() => backupServicoAutomatico.IsAtivo, () => backupServicoAutomatico.UsuarioAlteracao, () => backupServicoAutomatico.DataAlteracao);

                        IServicoAutomatico servicoAut = VeltatecServiceManager.Get<BackupServicoAutomatico>();

                        if (chkAtivarBackup.Checked)
                        {
                            servicoAut.Executar();
                        }
                        else
                        {
                            servicoAut.Parar();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ShowNotificationError();
            }
        }

        /// <summary>
        /// The receivables-due job follows the birthday rule: the general box and at least one of
        /// e-mail or RALBETO must be on for it to run.
        /// </summary>
        private void chkAtivarContasReceberVenceHoje_Check(object sender, DirectEventArgs e)
        {
            try
            {
                var empresaLogada = PageUtils.GetEmpresaLogada(Page);

                if (Repository.ModulosPorEmpresa[empresaLogada.PrimaryKey].Contains("Fiscalizador"))
                {
                    var usuarioLogado = PageUtils.GetUsuarioLogado(Page);

                    if (VerificarUsuarioAcesso(usuarioLogado, AtivarContasReceberVenceHojeMenuId))
                    {
                        var servico = new ContasReceberVenceHojeServicoAutomaticoVO();

                        servico = EntityUtils.GetAll(servico, ExpressionList.New(() => servico.Id), 1)
                            .FirstOrDefault();

                        if (servico == null)
                        {
                            if (chkAtivarContasReceberVenceHoje.Checked && (chkAtivarContasReceberVenceHojeEmail.Checked || chkAtivarContasReceberVenceHojeRalbeto.Checked))
                            {
                                ButtonPreferencesClick(AtivarContasReceberVenceHojeMenuId);
                            }
                        }
                        else
                        {
                            // These are saved exactly like the birthday flags: all three are
                            // stored even when the combination stops the job.
                            servico.IsAtivo = chkAtivarContasReceberVenceHoje.Checked;
                            servico.IsAtivoEmail = chkAtivarContasReceberVenceHojeEmail.Checked;
                            servico.IsAtivoRalbeto = chkAtivarContasReceberVenceHojeRalbeto.Checked;
                            servico.SaveSingleOperation(() => servico.IsAtivo, () => servico.IsAtivoEmail, () => servico.IsAtivoRalbeto);

                            IServicoAutomatico servicoAut = VeltatecServiceManager.Get<ContasReceberVenceHojeServicoAutomatico>();

                            if (chkAtivarContasReceberVenceHoje.Checked && (chkAtivarContasReceberVenceHojeEmail.Checked || chkAtivarContasReceberVenceHojeRalbeto.Checked))
                            {
                                servicoAut.Executar();
                            }
                            else
                            {
                                servicoAut.Parar();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ShowNotificationError();
            }
        }

        /// <summary>
        /// Switches the ticket terminal, gated on the Restaurante module and the TerminalComandaId
        /// right. With a row, IsAtivo is saved and the terminal is started or stopped; without one,
        /// checking opens preferences.
        /// </summary>
        private void chkTerminalComanda_Check(object sender, DirectEventArgs e)
        {
            try
            {
                var empresaLogada = PageUtils.GetEmpresaLogada(Page);

                if (Repository.ModulosPorEmpresa[empresaLogada.PrimaryKey].Contains("Restaurante"))
                {
                    var usuarioLogado = PageUtils.GetUsuarioLogado(Page);

                    if (VerificarUsuarioAcesso(usuarioLogado, TerminalComandaId))
                    {
                        var terminalComanda = new TerminalComandaVO();

                        // Id and IsAtivo of the first TerminalComandaVO row are loaded; null means
                        // no terminal has been configured yet.
                        terminalComanda = EntityUtils.GetAll(terminalComanda, ExpressionList.New
                            (() => terminalComanda.Id, () => terminalComanda.IsAtivo), 1).FirstOrDefault();

                        if (terminalComanda == null)
                        {
                            if(chkTerminalComanda.Checked)
                            {
                                ButtonPreferencesClick(TerminalComandaId);
                            }
                        }
                        else
                        {
                            terminalComanda.IsAtivo = chkTerminalComanda.Checked;
                            terminalComanda.SaveSingleOperation(() => terminalComanda.IsAtivo);

                            // The terminal is driven through the static
                            // TerminalComandaGertecAssistent, not through an IServicoAutomatico
                            // taken from VeltatecServiceManager.
                            if(chkTerminalComanda.Checked)
                            {
                                TerminalComandaGertecAssistent.Executar();
                            }
                            else
                            {
                                TerminalComandaGertecAssistent.Parar();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ShowNotificationError();
            }
        }

        #endregion

        #region Carregar

        /// <summary>
        /// Verificar se o usuario logado tem acesso ao menu do serviço
        /// </summary>
        private void VerificaPermissoes()
        {
            // Each call reveals one panel when the user has its menu right. The promotion and
            // backup panels are not passed to any access check here, so their visibility comes
            // only from the markup.
            EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(Page);
            UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(Page);

            // The e-mail, RALBETO, birthday and receivables panels are shown only for Fiscalizador
            // companies. A user with the right but no module does not see them.
            if (Repository.ModulosPorEmpresa[empresaLogada.PrimaryKey].Contains("Fiscalizador"))
            {
                VerificarUsuarioAcesso(usuarioLogado, AtivarEnvioEmailMenuId, pnlAtivarEnvioEmail);

                VerificarUsuarioAcesso(usuarioLogado, AtivarEnvioRalbetoMenuId, pnlAtivarEnvioRalbeto);

                VerificarUsuarioAcesso(usuarioLogado, AtivarAniversarioMenuId, pnlAtivarAniversario);

                VerificarUsuarioAcesso(usuarioLogado, AtivarContasReceberVenceHojeMenuId, pnlAtivarContasReceberVenceHoje);
            }

            // The ticket printing and terminal panels depend on the Restaurante module instead. A
            // company with both modules gets both groups tested.
            if (Repository.ModulosPorEmpresa[empresaLogada.PrimaryKey].Contains("Restaurante"))
            {
                VerificarUsuarioAcesso(usuarioLogado, ImpressaoComandaAutomaticoMenuId, pnlImpressaoComandaAutomatico);

                VerificarUsuarioAcesso(usuarioLogado, TerminalComandaId, pnlTerminalComanda);
            }
        }

        /// <summary>
        /// Realiza a verificação se o usuário tem acesso ao link e ativa o acesso na tela
        /// </summary>
        /// <param name="usuario"></param>
        /// <param name="menuId"></param>
        /// <param name="component"></param>
        private bool VerificarUsuarioAcesso(UsuarioVO usuario, double menuId, Component component = null)
        {
            // Returns true when a UsuarioAcessoMenuVO row links this user to this menu id, and in
            // that case unhides the optional component. The handlers call it without a component
            // as a plain test, while VerificaPermissoes passes a panel to reveal. It never hides
            // anything.
            var usuarioAcMenuVO = new UsuarioAcessoMenuVO();

            // The criteria match both the menu id and the user's Id. Only Menu.Id is loaded,
            // because the method needs to know only whether a row exists.
            usuarioAcMenuVO = EntityUtils.GetEntityByCriteria(usuarioAcMenuVO, ExpressionList.New(() => usuarioAcMenuVO.Menu.Id),
                DetachedCriteria.New(() => usuarioAcMenuVO.Menu.Id == menuId, () => usuarioAcMenuVO.Usuario.Id == usuario.Id));

            if (usuarioAcMenuVO != null)
            {
                // Only a found row changes visibility. A false result leaves the component as it
                // was, so calling this twice for different menus can only reveal.
                if (component != null) component.Hidden = false;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Realiza a chamada do link do serviço
        /// </summary>
        /// <param name="menuPreference"></param>
        public void ButtonPreferencesClick(double menuPreference)
        {
            try
            {
                // Looks up the menu by the id passed from a button or a handler. Any failure here,
                // such as an id the repository does not hold, lands in the catch and is shown as a
                // notification rather than escaping the DirectEvent.
                var menu = Repository.Menus[menuPreference];
                // The TabId from the current request is passed on so the new tab is opened on the
                // same main tab panel this page lives in.
                string tabId = Request.QueryString["TabId"];

                ControlUtils.AddTabOnTabPanelPrincipal(Page.Request, menu, null, tabId);
            }
            catch (Exception ex)
            {
                ex.ShowNotificationError();
            }
        }

        /// <summary>
        /// Verificar se os checkbox devem ser marcados
        /// </summary>
        private void LoadChecks()
        {
            // Ticks each box whose stored flag is true. Boxes are only ever set to true, so they
            // rely on starting unchecked and are never cleared here. Jobs the user has no right to
            // are skipped entirely.
            EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(Page);
            UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(Page);

            // One entity manager and one transaction cover every read below. It commits after the
            // last read, and any exception rolls it back and shows a notification, leaving
            // whichever boxes were already ticked.
            using (IEntityManager gestor = EntityManagerHelper.CreateEntityManager(typeof (PelnoDexEntity)))
            {
                gestor.BeginTransaction();

                try
                {
                    if (Repository.ModulosPorEmpresa[empresaLogada.PrimaryKey].Contains("Fiscalizador"))
                    {
                        if (VerificarUsuarioAcesso(usuarioLogado, AtivarEnvioEmailMenuId))
                        {
                            var emailServicoAutomatico = new EmailServicoAutomaticoVO();

                            emailServicoAutomatico = gestor.GetAllList(emailServicoAutomatico, ExpressionList.New
                                (() => emailServicoAutomatico.IsAtivo), 1).FirstOrDefault();

                            // A missing row and a stored false both leave the box unchecked. The
                            // null test comes first, so a missing row never reaches IsAtivo.
                            if (emailServicoAutomatico != null && emailServicoAutomatico.IsAtivo)
                            {
                                chkAtivarEnvioEmail.Checked = true;
                            }
                        }

                        if (VerificarUsuarioAcesso(usuarioLogado, AtivarEnvioRalbetoMenuId))
                        {
                            var ralbetoServicoAutomatico = new RalbetoServicoAutomaticoVO();

                            ralbetoServicoAutomatico = gestor.GetAllList(ralbetoServicoAutomatico, ExpressionList.New
                                (() => ralbetoServicoAutomatico.IsAtivo), 1).FirstOrDefault();

                            if (ralbetoServicoAutomatico != null && ralbetoServicoAutomatico.IsAtivo)
                            {
                                chkAtivarEnvioRalbeto.Checked = true;
                            }
                        }

                        if (VerificarUsuarioAcesso(usuarioLogado, AtivarAniversarioMenuId))
                        {
                            var aniversarioServicoAutomatico = new AniversarioServicoAutomaticoVO();

                            // The three flags are read together and applied one by one, so each
                            // channel box reflects its own stored value regardless of the general
                            // flag.
                            aniversarioServicoAutomatico = gestor.GetAllList(aniversarioServicoAutomatico, ExpressionList.New
                                (() => aniversarioServicoAutomatico.IsAtivo, () => aniversarioServicoAutomatico.IsAtivoEmail, () => aniversarioServicoAutomatico.IsAtivoRalbeto), 1).FirstOrDefault();

                            if (aniversarioServicoAutomatico != null && aniversarioServicoAutomatico.IsAtivo)
                            {
                                chkAtivarAniversario.Checked = true;
                            }

                            if (aniversarioServicoAutomatico != null && aniversarioServicoAutomatico.IsAtivoEmail)
                            {
                                chkAtivarAniversarioEmail.Checked = true;
                            }

                            if (aniversarioServicoAutomatico != null && aniversarioServicoAutomatico.IsAtivoRalbeto)
                            {
                                chkAtivarAniversarioRalbeto.Checked = true;
                            }
                        }

                        if (VerificarUsuarioAcesso(usuarioLogado, AtivarContasReceberVenceHojeMenuId))
                        {
                            var contasReceberVenceHojeServicoAutomatico = new ContasReceberVenceHojeServicoAutomaticoVO();

                            contasReceberVenceHojeServicoAutomatico = gestor.GetAllList(contasReceberVenceHojeServicoAutomatico, ExpressionList.New
                                (() => contasReceberVenceHojeServicoAutomatico.IsAtivo, () => contasReceberVenceHojeServicoAutomatico.IsAtivoEmail, () => contasReceberVenceHojeServicoAutomatico.IsAtivoRalbeto), 1).FirstOrDefault();

                            if (contasReceberVenceHojeServicoAutomatico != null && contasReceberVenceHojeServicoAutomatico.IsAtivo)
                            {
                                chkAtivarContasReceberVenceHoje.Checked = true;
                            }

                            if (contasReceberVenceHojeServicoAutomatico != null && contasReceberVenceHojeServicoAutomatico.IsAtivoEmail)
                            {
                                chkAtivarContasReceberVenceHojeEmail.Checked = true;
                            }

                            if (contasReceberVenceHojeServicoAutomatico != null && contasReceberVenceHojeServicoAutomatico.IsAtivoRalbeto)
                            {
                                chkAtivarContasReceberVenceHojeRalbeto.Checked = true;
                            }
                        }
                    }

                    // Only the ticket printing job sits inside the Restaurante test here.
                    if (Repository.ModulosPorEmpresa[empresaLogada.PrimaryKey].Contains("Restaurante"))
                    {
                        if (VerificarUsuarioAcesso(usuarioLogado, ImpressaoComandaAutomaticoMenuId))
                        {
                            var impressaoComandaAutomatico = new ImpressaoComandaAutomaticoVO();

                            impressaoComandaAutomatico = gestor.GetAllList(impressaoComandaAutomatico, ExpressionList.New
                                (() => impressaoComandaAutomatico.IsAtivo), 1).FirstOrDefault();

                            if (impressaoComandaAutomatico != null && impressaoComandaAutomatico.IsAtivo)
                            {
                                chkImpressaoComandaAutomatico.Checked = true;
                            }
                        }
                    }

                    // The promotion, backup and terminal checks sit outside the module tests, so
                    // they run for any company where the user has the menu right.
                    if (VerificarUsuarioAcesso(usuarioLogado, AtivarEncerramentoPromocaoMenuId))
                    {
                        var encerrarPromocaoServicoAutomatico = new EncerrarPromocaoServicoAutomaticoVO();

                        encerrarPromocaoServicoAutomatico = gestor.GetAllList(encerrarPromocaoServicoAutomatico, ExpressionList.New
                            (() => encerrarPromocaoServicoAutomatico.IsAtivo), 1).FirstOrDefault();

                        if (encerrarPromocaoServicoAutomatico != null && encerrarPromocaoServicoAutomatico.IsAtivo)
                        {
                            chkAtivarEncerramentoPromocao.Checked = true;
                        }
                    }
                     
                    if (VerificarUsuarioAcesso(usuarioLogado, AtivarBackupMenuId))
                    {
                        var backupServicoAutomatico = new BackupServicoAutomaticoVO();

                        backupServicoAutomatico = gestor.GetAllList(backupServicoAutomatico, ExpressionList.New
                            (() => backupServicoAutomatico.IsAtivo), 1).FirstOrDefault();

                        if(backupServicoAutomatico != null && backupServicoAutomatico.IsAtivo)
                        {
                            chkAtivarBackup.Checked = true;
                        }
                    }

                    if (VerificarUsuarioAcesso(usuarioLogado, TerminalComandaId))
                    {
                        var terminalComanda = new TerminalComandaVO();

                        terminalComanda = gestor.GetAllList(terminalComanda, ExpressionList.New
                            (() => terminalComanda.IsAtivo), 1).FirstOrDefault();

                        if (terminalComanda != null && terminalComanda.IsAtivo)
                        {
                            chkTerminalComanda.Checked = true;
                        }
                    }

                    // Reached only when every read above succeeded.
                    gestor.CommitTransaction();
                }
                catch (Exception ex)
                {
                    // Rolled back before the notification is shown, and the exception is not
                    // rethrown, so the page still renders with the boxes set so far.
                    gestor.RollbackTransaction();
                    ex.ShowNotificationError();
                }
            }
        }

        #endregion

        #region ConsultaPadrao

        /// <summary>
        /// Sets up the grid's filter panel on ServicoErrorLogVO. The service filter is labelled
        /// "Serviço", and the error date filter starts with today's date, taken from
        /// DateTime.Now.Date, under the Equal operator.
        /// </summary>
        private void ConsultaPrepareGridFilters()
        {
            var entityInstance = new ServicoErrorLogVO();

            consulta.GridPanel.InitFilters(entityInstance);

            consulta.GridPanel.AddFilter(() => entityInstance.ServicoId, "Serviço", true);

            // The default value is built when the filters are prepared, so it is the server's date
            // at that moment, with a time of midnight. The last argument names the filter
            // "Emissao".
            consulta.GridPanel.AddFilter(() => entityInstance.DataError,
                                        OperatorEnum.Equal,
                                        "Emissão",
                                        false,
                                        new object[] { DateTime.Now.Date }, "Emissao");
        }

        /// <summary>
        /// Configures the log grid whenever the query control prepares it. The same
        /// ServicoErrorLogVO instance supplies the entity type, the sort order and every column
        /// expression.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            var entityInstance = new ServicoErrorLogVO();

            // Define o título da grade
            args.GridPanel.SearchConfig.Title = "Log de Erros dos Seviços";

            // Objeto que será utilizado para compor os filtros da consulta, seu campos também formará as colunas da grade
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            // The grid's entity type is taken from the instance, so it always matches the
            // SearchConfig's EntityInstance set just above.
            args.GridPanel.EntityType = entityInstance.GetType();

            // AutoLoad makes the store fetch rows as soon as the grid is rendered, without waiting
            // for a search.
            args.GridPanel.StorePrimary.AutoLoad = true;

            // Habilita a paginação
            args.GridPanel.HasPagination = true;

            // Adiciona odenação
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.DataError);

            // Adiciona as colunas na grade
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.Id,
                                   new ColumnMetaData
                                   {
                                       Alignment = Alignment.Left,
                                       Sortable = true,
                                       Header = "Código",
                                       Fixed = true,
                                       Width = 100,
                                       Renderer = new IntegerRenderer()
                                   });
            
            // Shows the company as its numeric Id through IntegerRenderer, not as a name.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.Empresa.Id,
                                   new ColumnMetaData
                                   {
                                       Alignment = Alignment.Left,
                                       Sortable = true,
                                       Header = "Empresa",
                                       Fixed = true,
                                       Width = 100,
                                       Renderer = new IntegerRenderer()
                                   });

            // The date column shows the time to the second, since several errors can share a day
            // and the grid sorts on this field, newest first.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.DataError,
                                   new ColumnMetaData
                                   {
                                       Sortable = true,
                                       Header = "Data",
                                       Fixed = true,
                                       Width = 140,
                                       Renderer = new DateRenderer("dd/MM/yyyy HH:mm:ss")
                                   });

            // ServicoId is shown through EnumRenderer, which turns the stored value into the
            // enum's display text. The same field is offered as the "Serviço" filter.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.ServicoId,
                                   new ColumnMetaData
                                   {
                                       Width = 30,
                                       Header = "Serviço",
                                       Renderer = new EnumRenderer()
                                   });

            // Observacao holds the text logged with the error and is rendered as plain text in the
            // last column.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                                   () => entityInstance.Observacao,
                                   new ColumnMetaData
                                   {
                                       Width = 70,
                                       Header = "Observação",
                                       Renderer = new TextRenderer()
                                   });
        }

        #endregion
    }
}
