/*
 * Lists SPED Tabela 4.3.13 in a grid and lets the user refresh it from an uploaded pipe-delimited
 * text file. OnInit adds an "Atualizar Tabela" action that opens windowUpdate, and wires the
 * window's confirm button to the import. Page_Load hooks the grid's PrepareGrid and
 * PrepareGridFilters events to ConsultaFrmLoad and consulta_PrepareGridFilters, which set the
 * title, columns, order and filters. The import upserts each record by Codigo inside one
 * transaction, then reloads the grid and closes the window, so a failure anywhere keeps no line of
 * the file.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.EFD.Tabelas;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Ext.Net;
using System.Text;

namespace PelnoDex.Web.Operacoes.EFD {
    public partial class FrmSPEDTabela_4_3_13 : WPGenerica {

        /// <summary>
        /// Page objects are rebuilt on each request, so the menu item and the button handler are
        /// attached again every time.
        /// </summary>
        protected override void OnInit(EventArgs e) {
            base.OnInit(e);
            MenuItem menuItemAtualizarTabela = new MenuItem();
            menuItemAtualizarTabela.ID = "menuAtualizarTabela";
            menuItemAtualizarTabela.Text = "Atualizar Tabela"; //Text of the menu
            menuItemAtualizarTabela.IconCls = "css-class-btnEditar"; //CSS class of the image
            menuItemAtualizarTabela.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.menuAtualizarTabela_DirectClick); //Click event handler
            consulta.AddMenuItemAcoes(menuItemAtualizarTabela); // Finally, add the item to the menu itself 
            btnConfirmarTabela.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.btnConfirmarTabela_Click);


        }
       
       /// <summary>
       /// A line is handled only when splitting on '|' yields exactly 7 fields: 0 is the code,
       /// parsed as a double with the current culture; 1 is the description; 2 and 3 are the start
       /// and end dates as ddMMyyyy; fields 4 to 6 are ignored. For example
       /// "15|Desc|01012020|31122020|||" gives code 15 with both dates set.
       /// </summary>
       private void btnConfirmarTabela_Click(object sender, DirectEventArgs e) 
       {
           using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity))) {
           try 
             {
                 manager.BeginTransaction();
                

                 StreamReader txtLeitura = new StreamReader(this.UploadField.FileContent,System.Text.Encoding.UTF7);
                 while (!txtLeitura.EndOfStream)
                 {
                     string buffer = txtLeitura.ReadLine();
                     if (buffer == null)
                         continue;

                     // Empty and single-character lines are skipped without a message.
                     if (buffer.Length > 1)
                     {
                         var fErr = buffer.Split('|');
                         // Seven fields means exactly six separators, so a line with one more or
                         // one fewer pipe is dropped silently.
                         if (fErr.Length == 7)
                         {
                             var SPEDTabelaVO = new SPEDTabela_4_3_13VO();
                             SPEDTabelaVO = EntityUtils.GetEntityByCriteria(manager, SPEDTabelaVO, EntityUtils.GetCriteria(() => SPEDTabelaVO.Codigo == Convert.ToDouble(fErr[0]))); 
                             //encontrou SPEDTabelaVO
                             if (SPEDTabelaVO != null)
                             {
                                 // ddMMyyyy is turned into "dd/MM/yyyy" and parsed with the
                                 // current culture, e.g. "31122020" becomes "31/12/2020". An
                                 // existing row is updated only if its stored start date is on or
                                 // after the file's; otherwise the line changes nothing. An empty
                                 // start field skips this comparison and the row is updated.
                                 if (fErr[2] == "" || SPEDTabelaVO.DataInicio >= Convert.ToDateTime(string.Format("{0}/{1}/{2}", fErr[2].Substring(0, 2), fErr[2].Substring(2, 2), fErr[2].Substring(4, 4)) + ""))
                                 {
                                     // Only the update path calls MakeLoaded on the fetched entity
                                     // before changing it; the insert path uses a fresh instance
                                     // without it.
                                     SPEDTabelaVO.MakeLoaded();
                                     SPEDTabelaVO.Descricao = fErr[1];

                                     // An empty date field keeps the stored value; the description
                                     // is always replaced.
                                     if (fErr[2] != "")
                                     {
                                         // Substring needs at least 8 characters, so a shorter
                                         // date throws and discards every line read so far.
                                         SPEDTabelaVO.DataInicio = Convert.ToDateTime(string.Format("{0}/{1}/{2}", fErr[2].Substring(0, 2), fErr[2].Substring(2, 2), fErr[2].Substring(4, 4)) + "");
                                     }
                                     if (fErr[3] != "")
                                     {
                                         SPEDTabelaVO.DataFim = Convert.ToDateTime(string.Format("{0}/{1}/{2}", fErr[3].Substring(0, 2), fErr[3].Substring(2, 2), fErr[3].Substring(4, 4)) + "");
                                     }
                                     manager.Save(SPEDTabelaVO);
                                 }
                             }
                             //nao existe SPEDTabelaVO, inserir novo
                             else
                             {
                                 // Date fields that are empty leave the new entity's dates at
                                 // their defaults.
                                 SPEDTabelaVO = new SPEDTabela_4_3_13VO();
                                 SPEDTabelaVO.Codigo = Convert.ToDouble(fErr[0]);
                                 SPEDTabelaVO.Descricao = fErr[1];
                                 
                                 if (fErr[2] != "")
                                 {
                                     SPEDTabelaVO.DataInicio = Convert.ToDateTime(string.Format("{0}/{1}/{2}", fErr[2].Substring(0, 2), fErr[2].Substring(2, 2), fErr[2].Substring(4, 4)) + "");
                                 }
                                 if (fErr[3] != "")
                                 {
                                     SPEDTabelaVO.DataFim = Convert.ToDateTime(string.Format("{0}/{1}/{2}", fErr[3].Substring(0, 2), fErr[3].Substring(2, 2), fErr[3].Substring(4, 4)) + "");
                                 }

                                 manager.Save(SPEDTabelaVO);
                             }
                         }

                     }
                 }
                 // Reached only when every line was processed without an exception, so the reload
                 // and the window close happen only after a full import.
                 manager.CommitTransaction();
                 this.consulta.ReloadGrid();
                 this.windowUpdate.Hide();
             }
             catch (Exception exception)
             {
                 // The window is not hidden on this path, so the user can pick another file.
                 PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox(exception);
                 manager.RollbackTransaction();
             }
           }
           
       }
       /// <summary>
       /// Only opens the upload window; the import runs when btnConfirmarTabela is clicked.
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
               // The grid gets the master page's own master, one level above the WMGenericDefault
               // this page exposes.
               consulta.Master = this.Master.Master;

               consulta.PrepareGrid += new UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(ConsultaFrmLoad);

               consulta.PrepareGridFilters += new Action(consulta_PrepareGridFilters);

               consulta.GridPanel.HiddenPreFilters = HiddenPreFilters;
           }
           catch (Exception erro)
           {
               // Setup errors are reported to the user instead of failing the request.
               PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(erro.Message); 
           }
       }
        private void consulta_PrepareGridFilters()
        {           
            // An empty entity instance is the template the grid builds its filters from.
            SPEDTabela_4_3_13VO filters = new SPEDTabela_4_3_13VO();
             
            this.consulta.GridPanel.InitFilters(filters, false, false, false);
        }
        private void ConsultaFrmLoad(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            var entityInstance = new SPEDTabela_4_3_13VO();

            args.GridPanel.SearchConfig.Title = "SPED Tabela 4.3.13";                                  
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.StorePrimary.AutoLoad = true;
            // Rows are ordered by Codigo, the same key the import matches on.
            args.GridPanel.SearchConfig.Order =
            Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.Codigo);
           
        
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.Codigo,
                new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Width = 20, Header = "Código", Renderer = new PelnoDex.Web.UI.Rendering.IntegerRenderer() });
               
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
            () => entityInstance.Descricao,
            new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Header = "Descrição", Width = 15, Renderer = new PelnoDex.Web.UI.Rendering.TextRenderer() });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, 
                () => entityInstance.DataInicio,
                new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Header = "Data Inicio", Width = 15, Renderer = new PelnoDex.Web.UI.Rendering.DateRenderer() });
          
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                () => entityInstance.DataFim,
                new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Header = "Data Fim", Width = 20, Renderer = new PelnoDex.Web.UI.Rendering.DateRenderer() });
            
            Master.Title = args.GridPanel.SearchConfig.Title;
        }
        /// <summary>
        /// Hides the base Master with a typed cast, which throws InvalidCastException if the page
        /// uses a master of another type.
        /// </summary>
        public WMGenericDefault Master
        {
            get { return (WMGenericDefault)base.Master; }
        }
    }
}
