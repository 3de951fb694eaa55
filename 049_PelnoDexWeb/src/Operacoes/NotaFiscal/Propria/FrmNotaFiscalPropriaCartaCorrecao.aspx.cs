/*
 * Lists the correction letters (CC-e) of one own-issued invoice in a grid, and adds two action
 * menu items: one prints the selected letter and one opens the issuing page in a new tab.
 * Page_Load attaches two handlers to the grid control. The PrepareGrid handler sets the entity
 * type, title, order and columns. The PrepareGridFilters handler decrypts the invoice key from the
 * query string and limits rows to that invoice's company, model, series and number. The same
 * PrimaryKey query value is passed on, still encrypted, to the issuing page.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Relatorios.Operacoes.NotaFiscal;
using System;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;


namespace PelnoDex.Web.Operacoes.NotaFiscal.Propria
{
    public partial class FrmNotaFiscalPropriaCartaCorrecao : WPGenerica
    {
        /// <summary>
        /// The two menu items are built here on each request and handed to the grid control's
        /// actions menu, each with its click direct event bound to a handler below.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            MenuItem btnEnviarCartaCorrecao = new MenuItem();
            btnEnviarCartaCorrecao.ID = "menuEnviarCartaCorrecao";
            btnEnviarCartaCorrecao.Text = "Emitir CC-e";
            btnEnviarCartaCorrecao.IconCls = "css-class-lancar-nota-fiscal";
            btnEnviarCartaCorrecao.DirectEvents.Click.Event += menuEnviarCartaCorrecao_DirectClick;
            consulta.AddMenuItemAcoes(btnEnviarCartaCorrecao);

            MenuItem btnPrintCartaCorrecao = new MenuItem();
            btnPrintCartaCorrecao.ID = "menuImprimirCartaCorrecao";
            btnPrintCartaCorrecao.Text = "Imprimir CC-e";
            btnPrintCartaCorrecao.IconCls = "css-class-icon-print";
            btnPrintCartaCorrecao.DirectEvents.Click.Event += menuImprimirCartaCorrecao_DirectClick;
            consulta.AddMenuItemAcoes(btnPrintCartaCorrecao);
        }

        private void menuImprimirCartaCorrecao_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {                
                // Exactly one row is required: zero or several selected rows both throw, and the
                // catch shows the message as an application error.
                if (consulta.GetSelectedCount != 1)
                    throw new Exception("É necessário selecionar uma linha do grid.");

                NotaFiscalPropriaCartaCorrecaoVO cartaoCorrecao = new NotaFiscalPropriaCartaCorrecaoVO();
                // The instance from the line above is replaced here; it only gives the lambda a
                // typed target for naming the Id property.
                cartaoCorrecao = consulta.GetSelectedEntity<NotaFiscalPropriaCartaCorrecaoVO>(ExpressionList.New(() => cartaoCorrecao.Id));
                NotaFiscalPropriaReportUtils.PrintCartaCorrecaoTab(this.Page, consulta.TabPanel.ClientID, cartaoCorrecao);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuEnviarCartaCorrecao_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // Looks up the issuing page by its virtual path, which supplies both the URL and
                // the page id used below.
                var pageVO = Core.Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaCartaCorrecaoOperacao.aspx"];
                // The tab URL has the form Url?PrimaryKey=<query value as
                // received>&PageId=<formatted page id>&TabId=<tab panel client id>, so the issuing
                // page gets the same invoice key and knows which tab panel it belongs to.
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Emitir CC-e", this.Page,
                    string.Format("{0}?PrimaryKey={1}&PageId={2}&TabId={3}", pageVO.Url, Request.QueryString["PrimaryKey"], FormaterUtils.FormatInteger(pageVO.Id), consulta.TabPanel.ClientID));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                // The grid control is given the master of this page's master rather than the
                // direct master.
                consulta.Master = (System.Web.UI.MasterPage)this.Master.Master;
                // Handlers are attached on every load; the grid control calls them when it builds
                // the grid and its filters.
                consulta.PrepareGrid += ConsultaFrmLoad;
                consulta.PrepareGridFilters += consulta_PrepareGridFilters;
                consulta.GridPanel.HiddenPreFilters = this.HiddenPreFilters;
            }
            catch (Exception ex)
            {
                UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        void consulta_PrepareGridFilters()
        {
            // The query value is encrypted; the decrypted string is the invoice's primary key.
            string primaryKey = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);

            NotaFiscalPropriaCartaCorrecaoVO entityInstance = new NotaFiscalPropriaCartaCorrecaoVO();
            entityInstance.NotaFiscalPropria = new NotaFiscalPropriaVO();
            // The filters below read company, model, series and number from this instance, so they
            // rely on the primary key filling those fields.
            ManagedEntityUtils.SetPrimaryKey(entityInstance.NotaFiscalPropria, primaryKey);

            // Together these four pre-filters restrict the grid to the correction letters of the
            // single invoice named by the key.
            consulta.AddPreFilter(() => entityInstance.NotaFiscalPropria.Empresa.Id, entityInstance.NotaFiscalPropria.Empresa.Id);
            consulta.AddPreFilter(() => entityInstance.NotaFiscalPropria.Modelo.Id, entityInstance.NotaFiscalPropria.Modelo.Id);
            consulta.AddPreFilter(() => entityInstance.NotaFiscalPropria.Serie, entityInstance.NotaFiscalPropria.Serie);
            consulta.AddPreFilter(() => entityInstance.NotaFiscalPropria.Numero, entityInstance.NotaFiscalPropria.Numero);
        }

        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            var entityInstance = new NotaFiscalPropriaCartaCorrecaoVO();

            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.SearchConfig.Title = "Nota Fiscal Própria - Carta de Correção";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.StorePrimary.AutoLoad = true;

            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);

            // Column widths 10, 10 and 80 add to 100, with most of the space given to the letter
            // text.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData() { Sortable = true, Header = "Código", Width = 10, Renderer = new PelnoDex.Web.UI.Rendering.IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataHora, new ColumnMetaData() { Sortable = true, Header = "Data/Hora", Width = 10, Renderer = new PelnoDex.Web.UI.Rendering.DateTimeRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Texto, new ColumnMetaData() { Sortable = true, Header = "Texto", Width = 80 });
        }
    }
}
