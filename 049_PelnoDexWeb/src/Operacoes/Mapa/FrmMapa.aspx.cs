/*
 * Once the page has finished loading, reads street, number, postal code and an apikey from the
 * query string and passes them to the client-side loadScript function.
 */
using System;
using System.Web;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Ext.Net;

namespace PelnoDex.Web.Operacoes.Mapa
{
    public class FrmMapa : Gui.Web.Pages.WPGenerica
    {
        protected global::Ext.Net.Viewport Viewport1;
        protected global::Ext.Net.BorderLayout layoutPrincipal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelMapa;

        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);

            string apikey = "";
            string rua = "";
            string nun = "";
            string cep = "";

            // With no query string all four values stay empty; a missing key gives null, which
            // JavaScriptStringEncode returns as an empty string.
            if (Page.Request.QueryString.Count > 0)
            {
                System.Collections.Specialized.NameValueCollection nvc = Request.QueryString;
                rua = nvc["end"];
                nun = nvc["nun"];
                cep = nvc["cep"];
                apikey = nvc["apikey"];

            }

            // The address parts are joined into one quoted argument, e.g. end=Rua A, nun=10,
            // cep=123, apikey=k gives loadScript('Rua A, 10, 123', 'k').
            ControlUtils.Call(string.Format("loadScript('{0}, {1}, {2}', '{3}')",
                HttpUtility.JavaScriptStringEncode(rua),
                HttpUtility.JavaScriptStringEncode(nun),
                HttpUtility.JavaScriptStringEncode(cep),
                HttpUtility.JavaScriptStringEncode(apikey)));
        }

        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }
    }
}
