/*
 * Lists the rows of SPED table 4.3.10 in a grid and imports them from an uploaded pipe-separated
 * text file. OnInit adds an "Atualizar Tabela" action that opens the upload window, and it binds
 * the confirm button. Page_Load hooks the grid callbacks, which define the columns, the order by
 * Codigo and the filters. The confirm handler reads the file line by line inside one transaction,
 * inserting new codes or overwriting matching ones. After the last line it commits and reloads the
 * grid; if any line fails, it rolls everything back and shows the error.
 */
using Veltatec.Data.SqlBuilder;
using PelnoDex.Business.Cadastros.Financeiro;
using PelnoDex.Business.Cadastros.Sistema;
using PelnoDex.Business.Operacoes.EFD;
using PelnoDex.Domain.Entities;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Operacao.EFD.Tabelas;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Utils;
using System;
using System.Text;
using System.IO;
using System.Linq.Expressions;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Operacoes.EFD
{
    public partial class FrmSPEDTabela_4_3_10 : WPGenerica
    {
        /// <summary>
        /// The menu item and the button handler are attached on every request, so posted-back
        /// direct events find their handlers.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            var menuAtualizarTabela = new MenuItem();
            menuAtualizarTabela.ID = "menuAtualizarTabela";
            menuAtualizarTabela.Text = "Atualizar Tabela";
            menuAtualizarTabela.IconCls = "css-class-btnEditar";
            menuAtualizarTabela.DirectEvents.Click.Event += menuAtualizarTabela_DirectClick;
            this.consulta.AddMenuItemAcoes(menuAtualizarTabela);
            this.btnConfirmarTabela.DirectEvents.Click.Event += btnConfirmarTabela_Click;
        }
        private void btnConfirmarTabela_Click(object sender, DirectEventArgs e)
        {
            // One entity manager and one transaction cover the whole file, so a failure on any
            // line also undoes the rows saved from earlier lines.
            using (var entityManager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), null))
            {
                try
                {
                    entityManager.BeginTransaction();
                    // The uploaded content is decoded as UTF-7.
                    var sr = new StreamReader(UploadField.FileContent, Encoding.UTF7);
                    while (!sr.EndOfStream)
                    {
                        var line = sr.ReadLine();
                        // Lines of zero or one character are skipped by the length check below.
                        if (line is null) continue;
                        if (line.Length > 1)
                        {
                            var separator = new[] { '|' };
                            // Only lines that split on '|' into exactly 9 fields are imported; all
                            // other lines are ignored without error. Fields 0 to 3 are the code,
                            // description, start date and end date, and fields 7 and 8 are the PIS
                            // and COFINS rates. Fields 4 to 6 are not read. A leading or trailing
                            // '|' adds an empty field and changes the count.
                            var code = line.Split(separator);

                            if (code.Length == 9)
                            {
                                var SPEDTabelaVO = new SPEDTabela_4_3_10VO();
                                var _existente = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria<SPEDTabela_4_3_10VO>(entityManager, SPEDTabelaVO, Veltatec.Data.Utils.EntityUtils.GetCriteria(() => SPEDTabelaVO.Codigo == Convert.ToDouble(code[0])));
                                if (_existente != null)
                                {
                                    // An existing row is overwritten only when its stored start
                                    // date is on or after the file's start date, so a line with an
                                    // earlier start overwrites it. Example: stored 01/07/2015 and
                                    // file 01012015 means an update. An empty start date skips the
                                    // comparison and keeps the stored one.
                                    if (code[2] == "" || _existente.DataInicio >= Convert.ToDateTime($"{code[2].Substring(0, 2)}/{code[2].Substring(2, 2)}/{code[2].Substring(4, 4)}"))
                                    {
                                        // The description and both rates are always replaced,
                                        // while each date is replaced only when its field is
                                        // non-empty.
                                        var entity = _existente;
                                        entity.MakeLoaded();
                                        entity.Descricao = code[1];
                                        if (code[2] != "")
                                        {
                                            // Date fields are read as eight digits: characters 0–1
                                            // are the day, 2–3 the month and 4–7 the year. They
                                            // are rejoined with '/' and parsed by
                                            // Convert.ToDateTime under the current culture. A
                                            // field shorter than eight characters makes Substring
                                            // throw.
                                            entity.DataInicio = Convert.ToDateTime($"{code[2].Substring(0, 2)}/{code[2].Substring(2, 2)}/{code[2].Substring(4, 4)}");
                                        }
                                        if (code[3] != "")
                                        {
                                            entity.DataFim = Convert.ToDateTime($"{code[3].Substring(0, 2)}/{code[3].Substring(2, 2)}/{code[3].Substring(4, 4)}");
                                        }

                                        // Convert.ToDecimal uses the current culture, so the
                                        // decimal separator in fields 7 and 8 must match it. An
                                        // empty rate field throws.
                                        entity.AliqPis = Convert.ToDecimal(code[7]);
                                        entity.AliqCofins = Convert.ToDecimal(code[8]);
                                        entityManager.Save(entity);
                                    }
                                }
                                else
                                {
                                    // A code not yet stored is inserted whatever its dates are. An
                                    // empty date field leaves that date as a new
                                    // SPEDTabela_4_3_10VO sets it.
                                    var entity = new SPEDTabela_4_3_10VO();
                                    entity.Codigo = Convert.ToDouble(code[0]);
                                    entity.Descricao = code[1];
                                    if (code[2] != "")
                                    {
                                        entity.DataInicio = Convert.ToDateTime($"{code[2].Substring(0, 2)}/{code[2].Substring(2, 2)}/{code[2].Substring(4, 4)}");
                                    }
                                    if (code[3] != "")
                                    {
                                        entity.DataFim = Convert.ToDateTime($"{code[3].Substring(0, 2)}/{code[3].Substring(2, 2)}/{code[3].Substring(4, 4)}");
                                    }

                                    entity.AliqPis = Convert.ToDecimal(code[7]);
                                    entity.AliqCofins = Convert.ToDecimal(code[8]);

                                    entityManager.Save(entity);
                                }
                            }


                        }
                    }
                    // The commit happens only after every line is processed; then the grid reloads
                    // and the upload window closes.
                    entityManager.CommitTransaction();
                    this.consulta.ReloadGrid();
                    this.windowUpdate.Hide();
                }
                catch (Exception ex)
                {
                    // Any exception is shown in a message box and the transaction is rolled back,
                    // leaving the upload window open.
                    PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox(ex);
                    entityManager.RollbackTransaction();
                }

            }

        }

        /// <summary>
        /// This handler only shows the upload window; the import itself runs from
        /// btnConfirmarTabela.
        /// </summary>
        private void menuAtualizarTabela_DirectClick(object sender, DirectEventArgs e)
        {
            this.windowUpdate.Show();
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // The grid is given the outer master of this page's WMGenericDefault master. Its
                // preparation callbacks and the hidden pre-filter field are wired on every load.
                this.consulta.Master = ((WMGenericDefault)(this.Master)).Master;
                this.consulta.PrepareGrid += new ConsultaEventHandler(this.ConsultaFrmLoad);
                this.consulta.PrepareGridFilters += this.consulta_PrepareGridFilters;
                this.consulta.GridPanel.HiddenPreFilters = this.HiddenPreFilters;
            }
            catch (Exception ex)
            {
                UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
                return;
            }
        }

        /// <summary>
        /// Filters are built from an empty entity instance, and the three flags are passed as
        /// false.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            SPEDTabela_4_3_10VO entityInstance = new SPEDTabela_4_3_10VO();
            consulta.GridPanel.InitFilters(entityInstance, false, false, false);

        }

        /// <summary>
        /// The grid gets its title, loads automatically, is ordered by Codigo and shows six
        /// columns. The same title is copied to the master page.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            SPEDTabela_4_3_10VO entityInstance = new SPEDTabela_4_3_10VO();
            args.GridPanel.SearchConfig.Title = "SPED Tabela 4.3.10";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.Codigo);


            UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Codigo, new ColumnMetaData() { Width = 20, Header = "Código", Renderer = new IntegerRenderer() });
            UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData() { Sortable = true, Header = "Descrição", Width = 15, Renderer = new TextRenderer() });
            UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataInicio, new ColumnMetaData() { Sortable = true, Header = "Data Inicio", Width = 15, Renderer = new DateRenderer() });
            UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataFim, new ColumnMetaData() { Header = "Data Fim", Width = 20, Renderer = new DateRenderer() });
            UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.AliqPis, new ColumnMetaData() { Sortable = true, Header = "Alíquota Pis", Width = 15, Renderer = new DecimalFlexRenderer() });
            UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.AliqCofins, new ColumnMetaData() { Header = "Aliquota Cofins", Width = 20, Renderer = new DecimalFlexRenderer() });
            this.Master.Title = args.GridPanel.SearchConfig.Title;
        }

        /// <summary>
        /// The master page is re-exposed, typed as WMGenericDefault; Page_Load relies on this cast
        /// to reach its outer master.
        /// </summary>
        public new global::PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master
        {
            get { return ((global::PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)(base.Master)); }
        }
    }
}
