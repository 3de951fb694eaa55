/*
 * Lists ContratoCalsalioVO records in the `consulta` grid and adds contract actions to its menu.
 * The actions are launch, edit, download and, depending on the user's preferences, send and sign.
 * OnInit builds the menu items, and Page_Load connects the grid's setup callbacks and the
 * GetOperacaoVO delegate. The send, sign and download handlers all start the same way: they take
 * the selected row and ask ContratoCalsalioBusiness.GetContratoAdicaoValido for its addition. Each
 * then saves an audit record inside its own transaction. Send and sign also flip a flag on the
 * addition, and download writes the addition's ContratoKey back to the browser as a file.
 */
using System;
using System.Web.UI;

using PelnoDex.Business.Operacoes.Calsalio;
using PelnoDex.Business.Preferencias.Usuario.Calsalio;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Calsalio;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;

using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;

using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Operacoes.Calsalio
{
    public partial class FrmContratoCalsalio : WPGenerica
    {
        /// <summary>
        /// Builds the consulta action menu on every request. The launch, edit and download items
        /// are always added. The send and sign items are added only when
        /// PreferenciaUsuarioCalsalioBusiness allows them for the logged-in company and user.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            PMenuItem menu = new PMenuItem();
            menu.ID = "menuLancarContrato";
            menu.Text = "Lançar Contrato";
            menu.IconCls = "css-class-btnIncluir";
            menu.DirectEvents.Click.Event += menuLancarContrato_DirectClick;
            consulta.AddMenuItemAcoes(menu);

            PMenuItem edit = new PMenuItem();
            edit.ID = "menuEditarContrato";
            edit.Text = "Editar Contrato";
            edit.IconCls = "css-class-btnEditar";
            edit.DirectEvents.Click.Event += menuEditarContrato_DirectClick;
            consulta.AddMenuItemAcoes(edit);

            PMenuItem download = new PMenuItem();
            download.ID = "menuDownloadContrato";
            download.Text = "Download Contrato";
            download.IconCls = "css-class-btnDownload";
            download.DirectEvents.Click.Event += menuDownloadContrato_DirectClick;
            // IsUpload makes the click post as a form upload, so the browser can receive the bytes
            // written by menuDownloadContrato_DirectClick as a file download.
            download.DirectEvents.Click.IsUpload = true;
            consulta.AddMenuItemAcoes(download);

            UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);

            if (PreferenciaUsuarioCalsalioBusiness.IsEnviarContratoCalsalio(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
            {
                PMenuItem enviar = new PMenuItem();
                enviar.ID = "menuEnviarContrato";
                // The handler toggles IsEnviado, so this single item both marks a contract as sent
                // and undoes that mark.
                enviar.Text = "Contrato Enviado";
                enviar.IconCls = "css-class-btnEnviar";
                enviar.DirectEvents.Click.Event += menuEnviarContrato_DirectClick;
                consulta.AddMenuItemAcoes(enviar);
            }

            if (PreferenciaUsuarioCalsalioBusiness.IsAssinarContratoCalsalio(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
            {
                PMenuItem assinar = new PMenuItem();
                assinar.ID = "menuAssinarContrato";
                assinar.Text = "Contrato Assinado";
                assinar.IconCls = "css-class-btnAssinar";
                assinar.DirectEvents.Click.Event += menuAssinarContrato_DirectClick;
                consulta.AddMenuItemAcoes(assinar);
            }

            consulta.SetMenuUpload();
        }

        /// <summary>
        /// Handed to consulta as a delegate in Page_Load. It requires exactly one selected row and
        /// loads that ContratoCalsalioVO by key, then returns its Operacao. On any failure it shows
        /// the message and returns null.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            try
            {
                // Zero or several selected rows both fail here. The null check that follows covers
                // a single selection that has no id.
                if (consulta.GetSelectedCount != 1)
                    throw new Exception("É necessário selecionar apenas uma linha do grid.");

                string idContrato = consulta.GetSelectedId;

                if (idContrato == null)
                    throw new Exception("É necessário selecionar uma linha do grid.");

                ContratoCalsalioVO contrato = new ContratoCalsalioVO();

                // Operacao is named in the ExpressionList so that the association is loaded with
                // the entity fetched by idContrato.
                contrato = EntityUtils.GetEntityByCriteria(contrato, ExpressionList.New(() => contrato.Operacao), DetachedCriteria.NewFromKeys(contrato, idContrato));

                return contrato.Operacao;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);

                return null;
            }
        }

        #region [DirectMethods]

        /// <summary>
        /// Flips IsEnviado on the valid addition of the selected contract and records who did it
        /// and when. The audit row and the flag are saved in one transaction. If either save fails,
        /// both are rolled back and the error reaches the outer catch, which shows it.
        /// </summary>
        private void menuEnviarContrato_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                if (consulta.GetSelectedId == null)
                    throw new Exception("É necessário selecionar uma linha do grid.");

                ContratoCalsalioVO contrato = consulta.GetSelectedEntity<ContratoCalsalioVO>();
                ContratoAdicaoCalsalioVO contratoAdditivo = ContratoCalsalioBusiness.GetContratoAdicaoValido(contrato);


                if (contratoAdditivo == null)
                    throw new Exception("Este contrato não está disponível para envio.");

                using (var entityManager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        ContratoAuditoriaEnvioVO audit = new ContratoAuditoriaEnvioVO();
                        audit.ContratoAdicao = contratoAdditivo;
                        audit.Data = DateTime.Now;
                        audit.Usuario = PageUtils.GetUsuarioLogado(this.Page);
                        // This is computed before the flag flips, so the audit stores the state
                        // after the toggle. For example, a false flag writes an audit value of
                        // true and then sets the flag to true.
                        audit.IsEnviado = !contratoAdditivo.IsEnviado;

                        entityManager.Save(audit);

                        contratoAdditivo.IsEnviado = !contratoAdditivo.IsEnviado;

                        // IsEnviado is passed as the member to save on the addition.
                        entityManager.Save(contratoAdditivo, () => contratoAdditivo.IsEnviado);

                        entityManager.CommitTransaction();
                    }
                    catch
                    {
                        entityManager.RollbackTransaction();

                        throw;
                    }
                }

                // Runs after commit, so the message reflects the new flag value.
                if (contratoAdditivo.IsEnviado)                
                    ControlUtils.ShowMessageBox("Contrato enviado com sucesso.");
                else
                    ControlUtils.ShowMessageBox("Envio do contrato cancelado com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Follows the same toggle and audit pattern as the send handler, applied to IsAssinado
        /// with a ContratoAuditoriaAssinaturaVO.
        /// </summary>
        private void menuAssinarContrato_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                if (consulta.GetSelectedId == null)
                    throw new Exception("É necessário selecionar uma linha do grid");

                ContratoCalsalioVO contrato = consulta.GetSelectedEntity<ContratoCalsalioVO>();
                ContratoAdicaoCalsalioVO contratoAditivo = ContratoCalsalioBusiness.GetContratoAdicaoValido(contrato);

                if (contratoAditivo == null)
                    throw new Exception("Este contrato não está disponível para assinatura.");

                using (var entityManager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        ContratoAuditoriaAssinaturaVO audit = new ContratoAuditoriaAssinaturaVO();
                        audit.ContratoAdicao = contratoAditivo;
                        audit.Data = DateTime.Now;
                        audit.Usuario = PageUtils.GetUsuarioLogado(this.Page);
                        // As with sending, the audit stores the negated value, which is the value
                        // the flag holds after the toggle.
                        audit.IsAssinado = !contratoAditivo.IsAssinado;

                        entityManager.Save(audit);

                        contratoAditivo.IsAssinado = !contratoAditivo.IsAssinado;

                        entityManager.Save(contratoAditivo, () => contratoAditivo.IsAssinado);

                        entityManager.CommitTransaction();
                    }
                    catch
                    {
                        entityManager.RollbackTransaction();

                        throw;
                    }
                }

                if (contratoAditivo.IsAssinado)
                    ControlUtils.ShowMessageBox("Contrato assinado com sucesso.");
                else
                    ControlUtils.ShowMessageBox("Assinatura do contrato cancelada com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens FrmContratoCalsalioOperacao, looked up by its key in Repository.Paginas, in a new
        /// tab of the consulta TabPanel. No contract id is passed, which starts a new entry.
        /// </summary>
        protected void menuLancarContrato_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                PageVO page = Repository.Paginas["~/Operacoes/Calsalio/FrmContratoCalsalioOperacao.aspx"];

                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Lançar Contrato", Page, page.Url, true);
            }

            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the same page as launch, but adds the selected id, encrypted with EncryptUtils, as
        /// the `Contrato` query parameter. Null and empty ids are both rejected.
        /// </summary>
        protected void menuEditarContrato_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                PageVO page = Repository.Paginas["~/Operacoes/Calsalio/FrmContratoCalsalioOperacao.aspx"];

                string idContrato = consulta.GetSelectedId;

                if (Veltatec.Base.Utils.StringUtils.IsEmpty(idContrato))
                    throw new Exception("É necessário selecionar uma linha do grid.");

                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Editar Contrato", Page, page.Url + "?Contrato=" + Veltatec.Base.Utils.EncryptUtils.Encrypt(idContrato), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Commits a download audit row first, then replaces the response with the addition's
        /// ContratoKey as an attachment. If no valid addition exists, nothing is audited and no
        /// file is sent.
        /// </summary>
        protected void menuDownloadContrato_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                if (consulta.GetSelectedId == null)
                    throw new Exception("É necessário selecionar uma linha do grid");

                ContratoCalsalioVO contrato = consulta.GetSelectedEntity<ContratoCalsalioVO>();
                ContratoAdicaoCalsalioVO contratoAditivo = ContratoCalsalioBusiness.GetContratoAdicaoValido(contrato);

                if (contratoAditivo == null)
                    throw new Exception("Este contrato não está disponível para download.");

                using (var entityManager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        ContratoAuditoriaDownloadVO audit = new ContratoAuditoriaDownloadVO();
                        audit.ContratoAdicao = contratoAditivo;
                        audit.Data = System.DateTime.Now;
                        audit.Usuario = PageUtils.GetUsuarioLogado(this.Page);

                        entityManager.Save(audit);

                        entityManager.CommitTransaction();
                    }
                    catch
                    {
                        entityManager.RollbackTransaction();

                        throw;
                    }
                }

                Response.Clear();
                // The client's NomeRazao plus ".egc" is percent-encoded. For example, "A B"
                // becomes "A%20B.egc", and that same value fills both filename and the UTF-8
                // filename* parameter.
                string nomeArquivo = Uri.EscapeDataString(contrato.Cliente.Pessoa.NomeRazao + ".egc");
                Response.AddHeader("content-disposition", string.Format("attachment; filename=\"{0}\"; filename*=UTF-8''{0}", nomeArquivo));
                // The file body is the ContratoKey string encoded as UTF-8 bytes.
                Response.BinaryWrite(System.Text.Encoding.UTF8.GetBytes(contratoAditivo.ContratoKey));
                Response.ContentType = "application/octet-stream";
                // Ends the response so that no page output follows the file bytes.
                Response.End();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        #region[Eventos de Carregamento]

        /// <summary>
        /// Exposes the master page typed as WMGenericDefault. The cast throws InvalidCastException
        /// if the page runs under a different master.
        /// </summary>
        public new WMGenericDefault Master
        {
            get { return (WMGenericDefault)base.Master; }
        }

        /// <summary>
        /// Runs on every request. It gives consulta the outer master, its grid-build and
        /// filter-build callbacks, and the delegate it uses to resolve the selected row's Operacao.
        /// </summary>
        protected override void Page_Load(object sender, System.EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                consulta.Master = (MasterPage)Master.Master;                
                consulta.PrepareGrid += ConsultaFrmLoad;
                consulta.PrepareGridFilters += consulta_PrepareGridFilters;
                consulta.GetOperacaoVO = GetOperacaoVO;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void consulta_PrepareGridFilters()
        {
            ContratoCalsalioVO contrato = new ContratoCalsalioVO();

            // Resets the filter set for ContratoCalsalioVO before the four filters below are
            // added. The Data filter uses the OperatorEnum.Tempo operator.
            consulta.GridPanel.InitFilters(contrato, false, false, false);

            consulta.GridPanel.AddFilter(() => contrato.Id, "Código", true);
            consulta.GridPanel.AddFilter(() => contrato.Cliente, "Cliente", true);
            consulta.GridPanel.AddFilter(() => contrato.Cliente.Pessoa.NomeRazao, "Nome/Razão", true);
            consulta.GridPanel.AddFilter(() => contrato.Data, OperatorEnum.Tempo, "Data", false);
        }

        /// <summary>
        /// Configures the grid: no automatic load, no pagination, and ordering by Id descending, so
        /// ids 12, 11, 10 appear in that order.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            ContratoCalsalioVO contrato = new ContratoCalsalioVO();

            args.GridPanel.SearchConfig.Title = "Contratos";
            args.GridPanel.SearchConfig.EntityInstance = contrato;
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;

            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderByDesc.NewList(() => contrato.Id);

            // A fixed 25-pixel column shows a camera icon only when PrimeiroAnexo is not null, and
            // is empty otherwise.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => contrato.PrimeiroAnexo,
                                    new ColumnMetaData { Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => x != null) });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => contrato.Id,
                                   new ColumnMetaData { Sortable = true, Header = "Código", Width = 10, Renderer = new IntegerRenderer() });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => contrato.Cliente.Id,
                                   new ColumnMetaData { Sortable = true, Header = "Cliente", Width = 10, Renderer = new IntegerRenderer() });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => contrato.Cliente.Pessoa.NomeRazao,
                                   new ColumnMetaData { Sortable = true, Header = "Nome/Razão", Width = 40 });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => contrato.Data,
                                    new ColumnMetaData { Width = 10, Header = "Emissão", Renderer = new DateRenderer() });

            // Copies the grid title into the master page title.
            Master.Title = args.GridPanel.SearchConfig.Title;
        }

        #endregion
    }
}
