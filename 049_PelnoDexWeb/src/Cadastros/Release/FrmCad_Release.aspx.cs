/*
 * Builds a release search screen on top of the shared consulta control. OnInit adds the action
 * menu items: "Lançar Release" and "Editar" only when the logged user's preferences for the logged
 * company allow them, and Detalhar, Imprimir and Download always. Page_Load then subscribes the
 * grid and filter callbacks that consulta raises to set up its columns and search fields. Each row
 * action except Lançar reads the grid's row selection, stops with a message when no row is picked,
 * and then opens the operation page in a tab, prints the loaded release, or streams the project's
 * .rar file.
 */
using System;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Preferencias.Usuario.Calsalio;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Projeto;
using PelnoDex.Domain.Entities.Cadastro.Release;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Relatorios.Operacoes.Release;
using PelnoDex.Web.UI;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using Ext.Net;

namespace PelnoDex.Web.Cadastros.Release
{
    public partial class FrmCad_Release : WPGenerica
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The user is fetched once and reused for both preference checks below.
            UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);

            // Menu items are rebuilt in OnInit on every request so they exist again when a direct
            // event posts back, letting the click reach its handler.
            if (PreferenciaUsuarioCalsalioBusiness.IsIncluirRelease(PageUtils.GetEmpresaLogada(Page), usuario))
            {
                MenuItem menuLancarPedido = new MenuItem();
                menuLancarPedido.ID = "menuLancarPedidoCompra";
                menuLancarPedido.Text = "Lançar Release ";
                menuLancarPedido.IconCls = "css-class-btnIncluir";
                menuLancarPedido.DirectEvents.Click.Event += menuLancarRelease_DirectClick;
                consulta.AddMenuItemAcoes(menuLancarPedido);
            }
            if (PreferenciaUsuarioCalsalioBusiness.IsEditarRelease(PageUtils.GetEmpresaLogada(Page), usuario))
            {
                MenuItem menuEditar = new MenuItem();
                menuEditar.ID = "btnEditar";
                menuEditar.Text = "Editar";
                menuEditar.IconCls = "css-class-btnEditar";
                menuEditar.DirectEvents.Click.Event += menuEditar_DirectClick;
                consulta.AddMenuItemAcoes(menuEditar);
            }

            MenuItem menuDetalhar = new MenuItem();
            menuDetalhar.ID = "btnDetalhar";
            menuDetalhar.Text = "Detalhar";
            menuDetalhar.IconCls = "css-class-btnDetalhar";
            menuDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;
            consulta.AddMenuItemAcoes(menuDetalhar);

            MenuItem menuImprimir = new MenuItem();
            menuImprimir.ID = "btnImprimir";
            menuImprimir.Text = "Imprimir";
            menuImprimir.IconCls = "css-class-icon-print";
            menuImprimir.DirectEvents.Click.Event += menuImprimir_DirectClick;
            consulta.AddMenuItemAcoes(menuImprimir);
            
            MenuItem menuDownload = new MenuItem();
            menuDownload.ID = "menuDownloadRelease";
            menuDownload.Text = "Download";
            menuDownload.IconCls = "css-class-icon-Download";
            menuDownload.DirectEvents.Click.Event += menuDownloadReleaseClick_Event;
            // IsUpload makes Ext.Net submit this click as a regular form post, which lets the
            // handler answer with a file instead of a direct-event response.
            menuDownload.DirectEvents.Click.IsUpload = true;
            consulta.AddMenuItemAcoes(menuDownload);
        }

        protected void menuLancarRelease_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                PageVO page = Repository.Paginas["~/Cadastros/Release/FrmCad_ReleaseOperacao.aspx"];
                // No PrimaryKey is passed, so the operation page opens with no existing release,
                // unlike the Editar and Detalhar actions.
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Lançar Release", this.Page, page.Url, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // The grid's first selection model holds the currently selected row and its record
                // id.
                RowSelectionModel rowSelectionModel = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                // SelectedIndex is negative when no row is selected, so the action ends after the
                // warning.
                if (rowSelectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
                    return;
                }

                PageVO page = Repository.Paginas["~/Cadastros/Release/FrmCad_ReleaseOperacao.aspx"];
                // The selected record id is encrypted before it goes into the query string, giving
                // e.g. "<page url>?PrimaryKey=<encrypted id>" for the operation page to read.
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Editar Release", this.Page, String.Format("{0}?PrimaryKey={1}", page.Url, EncryptUtils.Encrypt(rowSelectionModel.SelectedRecordID)), true);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel rowSelectionModel = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (rowSelectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
                    return;
                }

                PageVO page = Repository.Paginas["~/Cadastros/Release/FrmCad_ReleaseOperacao.aspx"];
                // Same target and encrypted key as Editar, plus Detalhar=1 on the query string.
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Detalhar Release", this.Page, String.Format("{0}?PrimaryKey={1}&Detalhar=1", page.Url, EncryptUtils.Encrypt(rowSelectionModel.SelectedRecordID)), true);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuImprimir_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel rowSelectionModel = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (rowSelectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
                    return;
                }

                ReleaseVO Release = new ReleaseVO();
                Release.SetPrimaryKey(rowSelectionModel.SelectedRecordID);
                // FillEntity returns the loaded release, so its result replaces the instance that
                // only held the key.
                Release = Release.FillEntity();

                // The fully loaded release is handed to the report helper, which prints it in a
                // tab of the consulta panel.
                ReleaseReportUtils.PrintPedidoReleaseTab(this.Page, consulta.TabPanel.ClientID, Release);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuDownloadReleaseClick_Event(object sender, DirectEventArgs e)
        {
            try
            {              
                RowSelectionModel rowSelectionModel = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (rowSelectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
                    return;
                }

                ReleaseVO Release = new ReleaseVO();
                Release.SetPrimaryKey(rowSelectionModel.SelectedRecordID);
                // The release is loaded from its primary key first, because only the full record
                // carries its project.
                Release = Release.FillEntity();
                // The project is loaded separately because only its name is needed, and it decides
                // the file name.
                Release.Projeto = Release.Projeto.FillEntity();
                
                string projetoNome = Release.Projeto.Nome;
                // The file is looked up by project name, e.g. project "Portal" maps to
                // ~/Release/Portal.rar.
                string serverPath = Server.MapPath("~/Release/" + projetoNome + ".rar");

                if (System.IO.File.Exists(serverPath)) {
                    Response.Clear();
                    // The attachment header makes the browser save the file under the project name
                    // instead of showing it.
                    Response.AddHeader("content-disposition", string.Format("attachment; filename={0}", projetoNome + ".rar"));
                    Response.TransmitFile(serverPath);
                    Response.ContentType = "application/octet-stream";
                    // Response.End stops the page by raising ThreadAbortException; the empty catch
                    // below absorbs that and any other exception in this method.
                    Response.End();
                } else {
                    // With no file on disk, only a message box is shown and no download starts.
                    ControlUtils.ShowMessageBox("Não Arquivo para esse projeto!", null);
                }
            }
            catch (Exception){}
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                // consulta is given the outer master page of the nested masters.
                this.consulta.Master = this.Master.Master;
                // These handlers only register callbacks; consulta invokes them later, when it
                // builds its grid and filters.
                this.consulta.PrepareGrid += ConsultaFrmLoad;
                this.consulta.PrepareGridFilters += consulta_PrepareGridFilters;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }


        void consulta_PrepareGridFilters()
        {
            ReleaseVO entity = new ReleaseVO();

            // The entity instance is only a template: the lambdas below name its properties, and
            // its values are never read.
            this.consulta.GridPanel.InitFilters(entity, false, false, false);

            // Each filter pairs a property path with its label, and Projeto.Nome reaches into the
            // related project.
            this.consulta.GridPanel.AddFilter(() => entity.Id, "Código");
            this.consulta.GridPanel.AddFilter(() => entity.Projeto.Nome, "Projeto");
            this.consulta.GridPanel.AddFilter(() => entity.Versao, "Versão");
        }

        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            #region Constantes

            #region Consulta 

            // Like the filter template, this instance only lets the column lambdas name properties
            // for the search.
            ReleaseVO entity = new ReleaseVO();
            args.GridPanel.SearchConfig.Title = "Releases";
            args.GridPanel.SearchConfig.EntityInstance = entity;
            // Without pagination the search returns every matching release in one grid.
            args.GridPanel.HasPagination = false;
            // Results are ordered by Id descending, so the largest Id comes first.
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entity.Id);
            
            #endregion

            #region Grid

            // The four columns use Width 15 each, and each renderer matches its value type
            // (integer, text, date).
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.Id, new ColumnMetaData { Sortable = true, Header = "Código", Width = 15, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.Projeto.Nome, new ColumnMetaData { Sortable = true, Header = "Projeto", Width = 15, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.Versao, new ColumnMetaData { Sortable = true, Header = "Versão", Width = 15, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entity.DataInclusao, new ColumnMetaData { Sortable = true, Header = "Data Inclusão", Width = 15, Renderer = new DateTimeRenderer() });

            #endregion

            #endregion
            // The master page title mirrors the search title, here "Releases".
            Master.Title = args.GridPanel.SearchConfig.Title;
        }

        /// <summary>
        /// Hides the inherited Master with a typed cast, so a master page of any other type would
        /// throw InvalidCastException here.
        /// </summary>
        public PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master { get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)base.Master; } }
    }
}
