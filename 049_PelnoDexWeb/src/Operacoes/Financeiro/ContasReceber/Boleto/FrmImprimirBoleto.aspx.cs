/*
 * On the first request, decrypts the Boletos query-string value into semicolon-separated keys,
 * loads the boleto record for each key, builds a bank slip control for it and adds it to the panel
 * with a spacer div after it. If any step throws, the exception message is shown and the parent
 * control is destroyed.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;

using System.Web.UI.HtmlControls;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Boleto
{
    public class FrmImprimirBoleto : WPGenerica
    {
        public const string PRIMARY_KEYS_SEPARATOR = ";";

        protected global::System.Web.UI.WebControls.Panel panelBoleto;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                // Skipped on postbacks, so the records are loaded and rendered only on the initial
                // request.
                if (!IsPostBack)
                {
                    var primaryKeyString = Page.Request.QueryString["Boletos"];
                    primaryKeyString = EncryptUtils.Decrypt(primaryKeyString);
                    // For example, "12;15" yields the keys "12" and "15".
                    var primaryKeys = primaryKeyString.Split(PRIMARY_KEYS_SEPARATOR.ToCharArray());
                    // Emptied first so the panel holds only the slips generated below.
                    panelBoleto.Controls.Clear();
                    foreach (var id in primaryKeys)
                    {
                        var boleto = new BoletoParcelaReceberVO();
                        boleto = EntityUtils.GetEntityByCriteria(boleto, ContaReceberBoletoBusiness.BoletoExpressionList,
                        DetachedCriteria.NewFromKeys(boleto, id));

                        var bb = ContaReceberBoletoBusiness.GerarBoletoBancario(boleto);
                        panelBoleto.Controls.Add(bb);

                        // A 110px spacer separates each slip from the next.
                        var newpagebreak = new HtmlGenericControl("div");
                        newpagebreak.Style.Add("height","110px");
                        panelBoleto.Controls.Add(newpagebreak);
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
                ControlUtils.Call(ControlUtils.GetDestroyParentControl("parent"));
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the page's master is not a WMGenericBase.
        /// </summary>
        public new WMGenericBase Master => (WMGenericBase)base.Master;
    }
}
