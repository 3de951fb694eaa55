/*
 * Lets a user switch a price-lookup service on or off and keeps that choice in a stored
 * BuscaPrecoVO record. On the first load, the page reads the first stored record and ticks the
 * checkbox if that record is active. On confirm, the page starts or stops
 * BuscaPrecoGertecAssistent to match the checkbox, then writes the flag back to the same record,
 * creating one if none exists. Errors during confirm are shown as an application error instead of
 * being thrown.
 */
namespace PelnoDex.Web.Cadastros.Estoque
{
    using Veltatec.Data.Framework.Criteria;
    using Ext.Net;
    using PelnoDex.Domain.Entities.Cadastro.Produto;
    using PelnoDex.Web.Gui.Master;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using System;
    using System.Linq;
    using PelnoDex.Web.Gui.Web.Pages;

    public class FrmBuscaPreco : WPGenerica
    {
        protected Viewport Viewport1;
        protected PPanel PPanel2;
        protected Toolbar Toolbar1;
        protected PButton btnConfirmar;
        protected PButton btnVoltar;
        protected PPanel PPanel1;
        protected PCheckBox chkAtivarBuscaPreco;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Event subscriptions do not survive between requests, so the handler is attached on
            // every load, postbacks included.
            this.btnConfirmar.DirectClick += btnConfirmar_Click;
            if (!Page.IsPostBack)
            {
                this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
                this.btnVoltar.IsBlockScreen = false;

                BuscaPrecoVO record = new BuscaPrecoVO();
                record = Veltatec.Data.Utils.EntityUtils.GetAll(record,
                    ExpressionList.New(() => record),
                    1).FirstOrDefault();

                // If no record exists, the checkbox stays unticked and the service appears
                // inactive until the first save.
                if (record != null && record.IsAtivo)
                {
                    this.chkAtivarBuscaPreco.Checked = true;
                }
            }
        }

        void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The service is started or stopped before the flag is saved, so if Executar or
                // Parar throws, the catch skips the save and the stored flag stays unchanged.
                if (this.chkAtivarBuscaPreco.Checked)
                {
                    global::PelnoDex.Web.Recursos.BuscaPrecoGertec.BuscaPrecoGertecAssistent.Executar();
                }
                else
                {
                    global::PelnoDex.Web.Recursos.BuscaPrecoGertec.BuscaPrecoGertecAssistent.Parar();
                }

                BuscaPrecoVO record = new BuscaPrecoVO();
                record = Veltatec.Data.Utils.EntityUtils.GetAll(record,
                    ExpressionList.New(() => record),
                    1).FirstOrDefault();

                // The first confirm, made while nothing is stored yet, creates the record here.
                if (record == null)
                {
                    record = new BuscaPrecoVO();
                }

                record.IsAtivo = this.chkAtivarBuscaPreco.Checked;

                Veltatec.Data.Utils.EntityUtils.SaveSingleOperation(record);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Returns null when the page's master is not a WMGenericBase.
        /// </summary>
        public new WMGenericBase Master
        {
            get
            {
                return base.Master as WMGenericBase;
            }
        }

    }
}
