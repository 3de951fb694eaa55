/*
 * Shows SPED table 4.3.16 records in a search grid and updates them from an uploaded text file
 * whose lines are split on '|'. OnInit adds the "Atualizar Tabela" action, which opens an upload
 * window, and attaches the confirm button to the import. Page_Load subscribes to the grid's
 * preparation events, which set the entity, filters, columns and sort order. The import inserts
 * new codes and overwrites stored ones subject to a start-date check, all in one transaction. It
 * then commits, refreshes the grid and hides the window; any failure shows a message and undoes
 * the whole file.
 */
using System;
using Ext.Net;
using System.Text;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Veltatec.Data.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.SqlCommand;
using System.IO;
using PelnoDex.Domain.Entities.Operacao.EFD;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Domain.Entities.Operacao.EFD.Tabelas;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Operacoes.EFD
{
    public partial class FrmSPEDTabela_4_3_16 : WPGenerica
    {

        /// <summary>
        /// The handlers are attached after the base initialization on every request, since each
        /// request works on a new page instance.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            //Adiciona o item no Menu Ações
            MenuItem menuAtualizarTabela;

            menuAtualizarTabela = new MenuItem();
            menuAtualizarTabela.ID = "menuAtualizarTabela";
            menuAtualizarTabela.Text = "Atualizar Tabela";
            menuAtualizarTabela.IconCls = "css-class-btnEditar";

            // A server-side direct event whose handler only shows the upload window.
            menuAtualizarTabela.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuAtualizarTabela_DirectClick);

            // The item goes into the grid control's actions menu.
            consulta.AddMenuItemAcoes(menuAtualizarTabela);
            // The import runs only from this confirm button in the upload window.
            btnConfirmarTabela.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(btnConfirmarTabela_Click);
        }

        /// <summary>
        /// Each useful line must split on '|' into exactly seven pieces: code, description, start
        /// date, end date and three ignored pieces. Given "7|Texto|01012020||||", code 7 is looked
        /// up, "Texto" becomes the description, the start date is parsed and the empty end date is
        /// skipped.
        /// </summary>
        private void btnConfirmarTabela_Click(object sender, DirectEventArgs e)
        {
            // Disposal happens at the end of the using block, after either commit or rollback.
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    // A single transaction spans the file, so one bad line cancels all lines saved
                    // before it.
                    manager.BeginTransaction();

                    StreamReader sr = new StreamReader(UploadField.FileContent, Encoding.UTF7);

                    while (!sr.EndOfStream)
                    {
                        var line = sr.ReadLine();
                        // After the EndOfStream test ReadLine does not return null; the check only
                        // guards the Length access below.
                        if (line == null)
                            continue;

                        // A line of zero or one character, like a final blank line, is ignored.
                        if (line.Length > 1)
                        {
                            var column = line.Split('|');

                            // Lines with any other number of pieces are skipped without an error.
                            if (column.Length == 7)
                            {
                                var SPEDTabelaVO = new SPEDTabela_4_3_16VO();
                                var tabelaVO = EntityUtils.GetEntityByCriteria<SPEDTabela_4_3_16VO>(manager, SPEDTabelaVO, EntityUtils.GetCriteria(() => SPEDTabelaVO.Codigo == Convert.ToDouble(column[0])));

                                if (tabelaVO != null)
                                {
                                    // An existing code is only overwritten when its stored start
                                    // date is on or after the file's start date. Otherwise the
                                    // line is left as it is. An empty column 2 skips this
                                    // comparison, like the empty check used below; otherwise
                                    // that column needs at least 8 characters or the import fails.
                                    // Example: "01012020" becomes "01/01/2020", which
                                    // Convert.ToDateTime reads in the server's current culture.
                                    if (column[2] == "" || tabelaVO.DataInicio >= Convert.ToDateTime(String.Format("{0}/{1}/{2}", column[2].Substring(0, 2), column[2].Substring(2, 2), column[2].Substring(4, 4))))
                                    {
                                        tabelaVO.MakeLoaded();
                                        tabelaVO.Descricao = column[1];
                                        // An empty column keeps the stored date, so a file can
                                        // change a description without clearing dates.
                                        if (column[2] != "")
                                        {
                                            tabelaVO.DataInicio = Convert.ToDateTime(String.Format("{0}/{1}/{2}", column[2].Substring(0, 2), column[2].Substring(2, 2), column[2].Substring(4, 4)));
                                        }
                                        if (column[3] != "")
                                        {
                                            // Like the start date, a non-empty end date must have
                                            // at least eight characters, otherwise the import
                                            // fails.
                                            tabelaVO.DataFim = Convert.ToDateTime(String.Format("{0}/{1}/{2}", column[3].Substring(0, 2), column[3].Substring(2, 2), column[3].Substring(4, 4)));
                                        }
                                        manager.Save(tabelaVO);
                                    }
                                }
                                else
                                {
                                    // For a new code, empty date columns leave those properties
                                    // unset.
                                    tabelaVO = new SPEDTabela_4_3_16VO();
                                    tabelaVO.Codigo = Convert.ToDouble(column[0]);
                                    tabelaVO.Descricao = column[1];
                                    if (column[2] != "")
                                    {
                                        tabelaVO.DataInicio = Convert.ToDateTime(String.Format("{0}/{1}/{2}", column[2].Substring(0, 2), column[2].Substring(2, 2), column[2].Substring(4, 4)));
                                    }
                                    if (column[3] != "")
                                    {
                                        tabelaVO.DataFim = Convert.ToDateTime(String.Format("{0}/{1}/{2}", column[3].Substring(0, 2), column[3].Substring(2, 2), column[3].Substring(4, 4)));
                                    }
                                    manager.Save(tabelaVO);
                                }
                            }
                        }
                    }

                    // Reached only when no line threw, so the grid reload shows the committed data
                    // and the window closes.
                    manager.CommitTransaction();
                    consulta.ReloadGrid();
                    windowUpdate.Hide();

                }
                catch (Exception ex)
                {
                    // On failure the window stays open for another attempt, and no line of the
                    // file is kept.
                    ControlUtils.ShowMessageBox(ex);
                    manager.RollbackTransaction();
                }
            }
        }

        /// <summary>
        /// Only opens the upload window; nothing is saved here.
        /// </summary>
        private void menuAtualizarTabela_DirectClick(object sender, DirectEventArgs e) 
        {
            windowUpdate.Show();
        }

        #region Converted Controls

        /// <summary>
        /// Window with the file field and confirm button; it is shown by the menu item and hidden
        /// after a successful import.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PWindow windowUpdate;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel12;
        protected Toolbar WindowToolbar;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarTabela;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarProduto;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel15;
        /// <summary>
        /// Its FileContent is the stream the import reads.
        /// </summary>
        protected FileUploadField UploadField;
        protected BorderLayout layoutPrincipal1;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        /// <summary>
        /// Grid control that hosts the actions menu and raises the grid preparation events.
        /// </summary>
        protected UcConsulta consulta;
        
        /// <summary>
        /// Assigned to the grid panel's HiddenPreFilters in Page_Load.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;

        /// <summary>
        /// Only the exception message is shown if wiring fails, and the page keeps loading.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // Uses the typed Master property, so the control receives the master page's own
                // master.
                consulta.Master = Master.Master;
                consulta.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(ConsultaFrmLoad);
                consulta.PrepareGridFilters += new Action(consulta_PrepareGridFilters);

                consulta.GridPanel.HiddenPreFilters = HiddenPreFilters;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void consulta_PrepareGridFilters()
        {
            // A new, empty SPEDTabela_4_3_16VO is the entity passed to InitFilters.
            var SPEDTabelaVO = new SPEDTabela_4_3_16VO();

            consulta.GridPanel.InitFilters(SPEDTabelaVO, false, false, false);
        }

        private void ConsultaFrmLoad(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            // One blank VO serves both as EntityInstance and as the target of every column and
            // order expression.
            var SPEDTabelaVO = new SPEDTabela_4_3_16VO();

            args.GridPanel.SearchConfig.Title = "SPED Tabela 4.3.16";
            args.GridPanel.SearchConfig.EntityInstance = SPEDTabelaVO;
            args.GridPanel.StorePrimary.AutoLoad = true;
            // Rows are sorted by Codigo.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => SPEDTabelaVO.Codigo);


            // Código and Data Fim leave Sortable unset; the code column shows the double value
            // through an integer renderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => SPEDTabelaVO.Codigo, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
                { Width = 20, Header = "Código", Renderer = new PelnoDex.Web.UI.Rendering.IntegerRenderer()}, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => SPEDTabelaVO.Descricao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            { Sortable = true, Header = "Descrição", Width = 16, Renderer = new PelnoDex.Web.UI.Rendering.TextRenderer()}, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => SPEDTabelaVO.DataInicio, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            { Sortable = true, Header = "Data Inicio", Width = 16, Renderer = new PelnoDex.Web.UI.Rendering.DateRenderer()}, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => SPEDTabelaVO.DataFim, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData()
            { Header = "Data Fim", Width = 20, Renderer = new PelnoDex.Web.UI.Rendering.DateRenderer()}, null);

            // Copies the grid title to the page title.
            Master.Title = args.GridPanel.SearchConfig.Title;
        }

        /// <summary>
        /// Replaces the base Master with a typed getter; a page using another master type makes the
        /// cast throw InvalidCastException.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master
        {
            get
            {
                return (PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)base.Master;
            }
        }
        #endregion
    }
}
