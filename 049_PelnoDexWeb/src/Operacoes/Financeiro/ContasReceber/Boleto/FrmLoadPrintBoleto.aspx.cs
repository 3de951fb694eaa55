/*
 * Shows a boleto print preview inside this page and lets the user print it or go back. Every
 * request reads the "Boletos" query value and builds the toolbar. The first request then loads
 * FrmImprimirBoleto.aspx into the preview panel, passing that value on unchanged. The print button
 * runs client script that prints the panel's inner frame. Errors in each step are shown as an
 * application error instead of being thrown.
 */
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Boleto
{
    public partial class FrmLoadPrintBoleto : WPGenerica
    {
        /// <summary>
        /// Raw "Boletos" query value; stays null when the request has no query string.
        /// </summary>
        private string boletoPrimeryKeys;
        public PButton BtnVoltar;

        public List<PButton> Buttons
        {
            get { return Master.Buttons; }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {

                #region Recupera os Parametros

                if (Page.Request.QueryString.Count > 0)
                {
                    NameValueCollection parametros = Page.Request.QueryString;
                    this.boletoPrimeryKeys = parametros["Boletos"];
                }

                #endregion

                // Seta os botões da página.
                this.ConfigureButtons();

                // Buttons are rebuilt on every request, but the preview and the back handler are
                // set only once. This call must follow ConfigureButtons, because that method
                // creates BtnVoltar.
                if (!this.IsPostBack)
                {
                    ImprimirBoleto();
                    this.BtnVoltar.Listeners.Click.Handler = ControlUtils.GetDestroyParentControl("");
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void ConfigureButtons()
        {
            this.Master.SetButtonsConfirmarSair();

            // Needs at least two master buttons after SetButtonsConfirmarSair; the second one is
            // restyled as the print button and added to this toolbar.
            PButton btnPrintRelatorio = this.Buttons[1];
            btnPrintRelatorio.Text = "Imprimir";
            btnPrintRelatorio.IconCls = "css-class-icon-print-relatorio";
            btnPrintRelatorio.StyleSpec = "margin-top:7px;";
            // Attached on every request so the server click event still reaches this handler on
            // postback.
            btnPrintRelatorio.DirectClick += btnImprimir_DirectClick;
            this.toolbarPrintBoleto.Items.Add(btnPrintRelatorio);

            BtnVoltar = new PButton();
            BtnVoltar.Text = "Voltar";
            BtnVoltar.IconCls = "css-class-btnVoltar";
            BtnVoltar.StyleSpec = "margin-top:7px;";
            this.toolbarPrintBoleto.Items.Add(BtnVoltar);
        }

        private void ImprimirBoleto()
        {
            try
            {
                ControlUtils.LoadPage(this.pnlPreview, "~/Operacoes/Financeiro/ContasReceber/Boleto/FrmImprimirBoleto.aspx", QueryStringArray.New(QueryString.New("Boletos", boletoPrimeryKeys)));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void btnImprimir_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // The target frame is named by the panel's ClientID plus "_IFrame"; it is focused
                // first, then printed.
                ControlUtils.Call(string.Format("window.frames[\"{0}\"].focus();", (this.pnlPreview.ClientID + "_IFrame")));
                ControlUtils.Call(string.Format("window.frames[\"{0}\"].print();", (this.pnlPreview.ClientID + "_IFrame")));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// The cast throws if the page's master is not a WMGenericBase.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }
    }
}
