/*
 * Code-behind for a report-loading page. When the WMReport master raises its load event, it reads
 * ReportId from the query string and looks up the matching RelatorioVO. It then hands that entity,
 * together with the URL of the page that should print it, back to the master through the event
 * arguments.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Relatorios.Master;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Veltatec.Data.Framework.Criteria;
using System.Collections.Specialized;

namespace PelnoDex.Web.Relatorios
{
    public partial class FrmLoadReport : WPGenerica
    {
        #region Eventos

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The handler is attached on every load, because the event subscription does not
            // survive between requests.
            Master.OnFrmLoad += new Delegates.FrmReportLoadEventHandler(Master_OnFrmLoad);
        }

        void Master_OnFrmLoad(FrmReportLoadEventArgs args)
        {
            // Without any query string the arguments are left untouched.
            if (Request.QueryString.Count > 0)
            {
                try
                {
                    NameValueCollection queryStringParameters = this.Page.Request.QueryString;

                    // Convert.ToInt32 turns a missing ReportId into 0 and throws on non-numeric
                    // text; both cases end up in the catch below.
                    int reportId = Convert.ToInt32(queryStringParameters["ReportId"]);
                    RelatorioVO rel = new RelatorioVO();
                    rel = EntityUtils.GetEntityByCriteria<RelatorioVO>(rel, () => rel.Id == reportId);
                    if (rel == null)
                    {
                        throw new Exception("Relatório inexistente.");
                    }

                    // When no ReportURL is given, the default print page path is encrypted; a
                    // supplied value is passed on exactly as received.
                    String url = String.IsNullOrEmpty(queryStringParameters["ReportURL"]) ? EncryptUtils.Encrypt("~/Relatorios/FrmPrintReport.aspx") : queryStringParameters["ReportURL"];

                    args.ReportEntity = rel;
                    args.ReportURL = url;
                }
                catch (Exception error)
                {
                    // Only the message is shown, and args keeps no entity or URL.
                    ControlUtils.ShowApplicationError(error.Message);
                }
            }
        }

        #endregion

        #region Métodos

        #endregion

        #region Seletores

        public new WMReport Master
        {
            get { return (WMReport)base.Master; }
        }

        #endregion
    }
}
