/*
 * Shows SPED Tabela 4.3.14 in a grid and updates it from an uploaded text file whose fields are
 * separated by '|'. OnInit puts an "Atualizar Tabela" item in the grid's action menu that shows
 * windowUpdate, and ties the confirm button to the import. Page_Load subscribes ConsultaFrmLoad
 * and consulta_PrepareGridFilters to the grid's preparation events, which define its title,
 * columns, order and filters. The import inserts or updates one record per valid line, keyed by
 * Codigo, in a single transaction, then refreshes the grid and hides the window; an exception
 * rolls back the entire file.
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
    public partial class FrmSPEDTabela_4_3_14 : WPGenerica {

        /// <summary>
        /// The menu item and button handler are registered again on each request, since the page
        /// object is recreated every time.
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
       /// Only lines that split into exactly 7 fields are imported: code in field 0 (converted to
       /// double under the current culture), description in 1, start and end dates as ddMMyyyy in 2
       /// and 3; fields 4 to 6 are not read. For example "7|Texto|01012019||||" gives code 7 with a
       /// start date and no end date.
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

                     // Lines of zero or one character are ignored.
                     if (buffer.Length > 1)
                     {
                         var fErr = buffer.Split('|');
                         // Any other field count, from a missing or extra pipe, skips the line
                         // with no message.
                         if (fErr.Length == 7)
                         {
                             var SPEDTabelaVO = new SPEDTabela_4_3_14VO();
                             SPEDTabelaVO = EntityUtils.GetEntityByCriteria(manager, SPEDTabelaVO, EntityUtils.GetCriteria(() => SPEDTabelaVO.Codigo == Convert.ToDouble(fErr[0]))); 
                             //encontrou SPEDTabelaVO
                             if (SPEDTabelaVO != null)
                             {
                                 // The date is rebuilt from ddMMyyyy as "dd/MM/yyyy" and parsed
                                 // with the current culture, e.g. "01012019" becomes "01/01/2019".
                                 // An existing code is changed only when its stored start date is
                                 // on or after the file's, or when the file's start field is
                                 // empty.
                                 if (fErr[2] == "" || SPEDTabelaVO.DataInicio >= Convert.ToDateTime(string.Format("{0}/{1}/{2}", fErr[2].Substring(0, 2), fErr[2].Substring(2, 2), fErr[2].Substring(4, 4)) + ""))
                                 {
                                     // MakeLoaded is called only for an entity fetched by the
                                     // lookup; the insert branch never calls it.
                                     SPEDTabelaVO.MakeLoaded();
                                     SPEDTabelaVO.Descricao = fErr[1];

                                     // The description is always overwritten, but an empty date
                                     // field leaves the stored date unchanged.
                                     if (fErr[2] != "")
                                     {
                                         // A date field shorter than 8 characters makes Substring
                                         // throw, which discards all lines already read.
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
                                 // Empty date fields leave the new entity's dates at their default
                                 // values.
                                 SPEDTabelaVO = new SPEDTabela_4_3_14VO();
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
                 // Runs only after the last line is processed without an exception, so the grid is
                 // reloaded and the window hidden only after a complete import.
                 manager.CommitTransaction();
                 this.consulta.ReloadGrid();
                 this.windowUpdate.Hide();
             }
             catch (Exception exception)
             {
                 // Hide is never reached here, so the window stays open for another attempt.
                 PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox(exception);
                 manager.RollbackTransaction();
             }
           }
           
       }
       /// <summary>
       /// Just shows the upload window; the import itself is in btnConfirmarTabela_Click.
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
               // The grid receives the master of the master page, one level above the
               // WMGenericDefault returned by Master.
               consulta.Master = this.Master.Master;

               consulta.PrepareGrid += new UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(ConsultaFrmLoad);

               consulta.PrepareGridFilters += new Action(consulta_PrepareGridFilters);

               consulta.GridPanel.HiddenPreFilters = HiddenPreFilters;
           }
           catch (Exception erro)
           {
               // An error during setup is shown to the user rather than thrown.
               PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(erro.Message); 
           }
       }
        private void consulta_PrepareGridFilters()
        {           
            // A blank entity serves as the template for the grid filters.
            SPEDTabela_4_3_14VO filters = new SPEDTabela_4_3_14VO();
             
            this.consulta.GridPanel.InitFilters(filters, false, false, false);
        }
        private void ConsultaFrmLoad(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            var entityInstance = new SPEDTabela_4_3_14VO();

            args.GridPanel.SearchConfig.Title = "SPED Tabela 4.3.14";                                  
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.StorePrimary.AutoLoad = true;
            // The grid is ordered by Codigo, the same key the import uses to match rows.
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
        /// Replaces the base Master with a typed cast that throws InvalidCastException if the
        /// page's master is of another type.
        /// </summary>
        public WMGenericDefault Master
        {
            get { return (WMGenericDefault)base.Master; }
        }
    }
}
