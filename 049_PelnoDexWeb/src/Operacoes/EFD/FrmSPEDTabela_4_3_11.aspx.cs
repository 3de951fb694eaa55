/*
 * Lists the rows of SPED table 4.3.11 in a grid and lets the user upload a pipe-delimited text
 * file that inserts or updates those rows. OnInit adds an "Atualizar Tabela" item to the grid's
 * action menu that opens the upload window, and it wires that window's confirm button to the
 * import. Page_Load hooks the grid's PrepareGrid and PrepareGridFilters events to the methods that
 * set up its columns, sort order and filters. The whole import runs in one transaction: on success
 * it commits, reloads the grid and hides the window; if anything throws, it shows the error and
 * rolls back, so no row from that file is kept.
 */
using System;
using System.Web.UI;
using Ext.Net;
using PelnoDex.Domain.Entities.Operacao.EFD.Tabelas;
using Veltatec.Data.Utils;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;

namespace PelnoDex.Web.Operacoes.EFD
{
    public partial class FrmSPEDTabela_4_3_11 : Gui.Web.Pages.WPGenerica
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The menu item only opens windowUpdate; the import itself runs later, from
            // btnConfirmarTabela.
            Ext.Net.MenuItem menuAtualizarTabela = new Ext.Net.MenuItem();
            menuAtualizarTabela.ID = "menuAtualizarTabela";
            menuAtualizarTabela.Text = "Atualizar Tabela";
            menuAtualizarTabela.IconCls = "css-class-btnEditar";
            menuAtualizarTabela.DirectEvents.Click.Event += menuAtualizarTabela_DirectClick;
            consulta.AddMenuItemAcoes(menuAtualizarTabela);
            btnConfirmarTabela.DirectEvents.Click.Event += btnConfirmarTabela_Click;
        }

        private void btnConfirmarTabela_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            using (var manager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
            {
                try
                {
                    manager.BeginTransaction();

                    // The uploaded bytes are decoded as UTF-7, so a file saved in another encoding
                    // may give different text for non-ASCII characters.
                    var stream = new System.IO.StreamReader(UploadField.FileContent, System.Text.Encoding.UTF7);
                    while (!stream.EndOfStream)
                    {
                        var linha = stream.ReadLine();
                        // ReadLine returns null only at end of stream, so this guard just ends the
                        // loop cleanly.
                        if (linha == null)
                        {
                            continue;
                        }
                        // Empty lines and one-character lines are skipped without error.
                        if (linha.Length <= 1)
                        {
                            continue;
                        }

                        // Only fields 0 (code), 1 (description), 2 (start date), 3 (end date), 7
                        // (unit), 8 (PIS rate) and 9 (COFINS rate) are read; fields 4 to 6 are
                        // ignored.
                        var linha1 = linha.Split('|');

                        // Any line that does not split into exactly ten fields is skipped
                        // silently. For example, "|101|x|...|" with leading and trailing pipes
                        // gives two extra empty fields, so it is dropped.
                        if (linha1.Length != 10)
                        {
                            continue;
                        }
                        var SPEDTabelaVO = new SPEDTabela_4_3_11VO();

                        // The key is the first three characters of field 0, converted to double.
                        // "1011" looks up code 101, while "01" throws ArgumentOutOfRangeException,
                        // which rolls back the whole file.
                        var SPEDTabelaVOBanco = manager.GetEntityByCriteria<SPEDTabela_4_3_11VO>(SPEDTabelaVO, EntityUtils.GetCriteria(
                            () => SPEDTabelaVO.Codigo == Convert.ToDouble(linha1[0].Substring(0, 3))));

                        if (SPEDTabelaVOBanco != null)
                        {
                            // An existing row is overwritten only when its stored DataInicio is on
                            // or after the file's start date. A row with an earlier stored start
                            // date is left untouched. An empty field 2 skips the comparison and
                            // keeps the stored start date.
                            var baseOn = linha1[2] == "" || SPEDTabelaVOBanco.DataInicio >= Convert.ToDateTime(string.Format("{0}/{1}/{2}", linha1[2].Substring(0, 2), linha1[2].Substring(2, 2), linha1[2].Substring(4, 4)));

                            if (baseOn)
                            {
                                SPEDTabelaVOBanco.MakeLoaded();
                                SPEDTabelaVOBanco.Descricao = linha1[1];
                                if (linha1[2] != "")
                                {
                                    // Dates are read as ddMMyyyy, rebuilt as "dd/MM/yyyy" and
                                    // parsed by Convert.ToDateTime with the current culture.
                                    // "01042019" becomes "01/04/2019", which is 1 April under a
                                    // day-first culture.
                                    SPEDTabelaVOBanco.DataInicio = Convert.ToDateTime(string.Format("{0}/{1}/{2}", linha1[2].Substring(0, 2), linha1[2].Substring(2, 2), linha1[2].Substring(4, 4)));
                                }
                                if (linha1[3] != "")
                                {
                                    // An empty field 3 leaves the stored DataFim as it is.
                                    SPEDTabelaVOBanco.DataFim = Convert.ToDateTime(string.Format("{0}/{1}/{2}", linha1[3].Substring(0, 2), linha1[3].Substring(2, 2), linha1[3].Substring(4, 4)));
                                }
                                SPEDTabelaVOBanco.Unidade = linha1[7];
                                // An empty rate becomes 0. A non-empty rate is parsed with the
                                // current culture's decimal separator, and text that cannot be
                                // parsed throws and rolls back the import.
                                SPEDTabelaVOBanco.AliqPis = linha1[8] != "" ? Convert.ToDecimal(linha1[8]) : 0;
                                SPEDTabelaVOBanco.AliqCofins = linha1[9] != "" ? Convert.ToDecimal(linha1[9]) : 0;

                                manager.Save(SPEDTabelaVOBanco);
                            }
                        }
                        else
                        {
                            // A code not found in the database is always inserted; there is no
                            // date comparison on this path, and empty date fields leave DataInicio
                            // and DataFim unset.
                            var SPEDTabelaVOInsert = new SPEDTabela_4_3_11VO();
                            SPEDTabelaVOInsert.Codigo = Convert.ToDouble(linha1[0].Substring(0, 3));
                            SPEDTabelaVOInsert.Descricao = linha1[1];
                            if (linha1[2] != "")
                            {
                                SPEDTabelaVOInsert.DataInicio = Convert.ToDateTime(string.Format("{0}/{1}/{2}", linha1[2].Substring(0, 2), linha1[2].Substring(2, 2), linha1[2].Substring(4, 4)));
                            }
                            if (linha1[3] != "")
                            {
                                SPEDTabelaVOInsert.DataFim = Convert.ToDateTime(string.Format("{0}/{1}/{2}", linha1[3].Substring(0, 2), linha1[3].Substring(2, 2), linha1[3].Substring(4, 4)));
                            }
                            SPEDTabelaVOInsert.Unidade = linha1[7];
                            SPEDTabelaVOInsert.AliqPis = linha1[8] != "" ? Convert.ToDecimal(linha1[8]) : 0;
                            SPEDTabelaVOInsert.AliqCofins = linha1[9] != "" ? Convert.ToDecimal(linha1[9]) : 0;

                            manager.Save(SPEDTabelaVOInsert);
                        }
                    }

                    // Nothing from the file is committed until every line has been processed.
                    manager.CommitTransaction();

                    // The grid reload and the hiding of the window happen only after a successful
                    // commit; on failure the window stays open.
                    consulta.ReloadGrid();
                    windowUpdate.Hide();
                }
                catch (Exception exception)
                {
                    ControlUtils.ShowMessageBox(exception);
                    // The rollback runs after the message box, and it discards every save made
                    // earlier in this file.
                    manager.RollbackTransaction();
                }
            }
        }

        private void menuAtualizarTabela_DirectClick(object sender, DirectEventArgs e)
        {
            windowUpdate.Show();
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                // The grid is given the master page's own master, not the immediate master.
                consulta.Master = Master.Master;
                // These handlers are attached on every load, before the grid asks for its
                // configuration and filters.
                consulta.PrepareGrid += this.ConsultaFrmLoad;
                consulta.PrepareGridFilters += consulta_PrepareGridFilters;
                consulta.GridPanel.HiddenPreFilters = HiddenPreFilters;
            }
            catch (Exception ex)
            {
                // Setup errors are shown to the user instead of being rethrown.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void consulta_PrepareGridFilters()
        {
            var entityInstance = new SPEDTabela_4_3_11VO();
            // The filters are built from a fresh, empty entity instance.
            this.consulta.GridPanel.InitFilters(entityInstance, false, false, false);
        }

        void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            var entityInstance = new Domain.Entities.Operacao.EFD.Tabelas.SPEDTabela_4_3_11VO();
            args.GridPanel.SearchConfig.Title = "SPED Tabela 4.3.11";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.StorePrimary.AutoLoad = true;
            // Rows are ordered by Codigo ascending, which matches the three-character key used by
            // the import.
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.Codigo);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Codigo, new ColumnMetaData
            {
                Width = 20,
                Header = "Código",
                Renderer = new IntegerRenderer(),
            }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData
            {
                Sortable = true,
                Header = "Descrição",
                Width = 15,
                Renderer = new TextRenderer()
            }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Unidade, new ColumnMetaData
            {
                Sortable = true,
                Header = "Unidade",
                Width = 15,
                Renderer = new TextRenderer()
            }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataInicio, new ColumnMetaData
            {
                Sortable = true,
                Header = "Data Inicio",
                Width = 15,
                Renderer = new DateRenderer()
            }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataFim, new ColumnMetaData
            {
                Header = "Data Fim",
                Width = 20,
                Renderer = new DateRenderer()
            }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.AliqPis, new ColumnMetaData
            {
                Sortable = true,
                Header = "Alíquota Pis",
                Width = 15,
                Renderer = new DecimalFlexRenderer()
            }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.AliqCofins, new ColumnMetaData
            {
                Header = "Aliquota Cofins",
                Width = 20,
                Renderer = new DecimalFlexRenderer()
            }, null);

            // The page title comes from the grid's search title, so the two always match.
            Master.Title = args.GridPanel.SearchConfig.Title;
        }

        public new Gui.Master.Pages.WMGenericDefault Master
        {
            // The cast throws InvalidCastException if the page runs under a master that is not
            // WMGenericDefault.
            get { return (Gui.Master.Pages.WMGenericDefault)base.Master; }
        }
    }
}
