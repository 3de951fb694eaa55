/*
 * Lets the logged-in user set a day count for a sales summary widget, stored as JSON on that
 * user's widget configuration record. On first load it decrypts the widget id from the query
 * string into a hidden field, wires the back button to close the parent container and fills the
 * number field from the saved JSON. Confirming validates the count, serializes it, saves only the
 * JSON column of the same record, reloads the widget in the top window by the stored id and closes
 * the dialog.
 */
using PelnoDex.Domain.Entities.Sistema.Usuario;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;

using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Widget.Home;

namespace PelnoDex.Web.Widget.Config
{
    public partial class Widget_ResumoVendasConfig : WPGenerica
    {
        public Gui.Master.Pages.WMGenericBase Master => (Gui.Master.Pages.WMGenericBase)this.Page.Master;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Attached outside the IsPostBack check, so the handler is registered on the
            // direct-event request that carries the click.
            this.btnConfirmar.DirectEvents.Click.Event += this.btnConfirmar_Click;

            this.txtQuantidadeDias.SetNextFocusComponent(this.btnConfirmar);

            if (!this.IsPostBack)
            {
                if (this.Page.Request.QueryString["widgetId"] != null)
                {
                    // The hidden field keeps the decrypted id across requests; the confirm handler
                    // later uses it to name the widget object to reload.
                    this.hiddenWidgetId.StatelessValue = Veltatec.Base.Utils.EncryptUtils.Decrypt(this.Page.Request.QueryString["widgetId"]);
                }

                this.btnVoltar.Listeners.Click.Handler = ControlUtils.GetDestroyParentControl("");

                LoadConfig();
            }

        }

        public UsuarioConfigWidgetVO GetUsuarioConfigWidget()
        {
            UsuarioConfigWidgetVO usuarioConfigWidgetVO = new UsuarioConfigWidgetVO();

            // Looks up the record matching the logged-in user's id and a fixed widget id, loading
            // only the two ids and the JSON column; LoadConfig and the confirm handler both call
            // this, so they read and write the same record.
            return Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria<UsuarioConfigWidgetVO>(usuarioConfigWidgetVO,
                Veltatec.Data.Framework.Criteria.ExpressionList.New(
                    () => usuarioConfigWidgetVO.UsuarioAcessoWidget.Usuario.Id,
                    () => usuarioConfigWidgetVO.UsuarioAcessoWidget.Widget.Id,
                    () => usuarioConfigWidgetVO.ConfigJson
                ),
                Veltatec.Data.Framework.Criteria.DetachedCriteria.New(
                    () => usuarioConfigWidgetVO.UsuarioAcessoWidget.Usuario.Id == PageUtils.GetUsuarioLogado(this.Page).Id,
                    () => usuarioConfigWidgetVO.UsuarioAcessoWidget.Widget.Id == 44
                ));
        }

        private void LoadConfig()
        {
            try
            {
                var configVO = GetUsuarioConfigWidget();

                Widget_ResumoVendasConfigJson config = null;

                // A JSON string that fails to parse is only logged to the browser console, and the
                // page falls back to defaults instead of showing an error.
                try
                {
                    if (configVO.ConfigJson != null)
                    {
                        config = Newtonsoft.Json.JsonConvert.DeserializeObject<Widget_ResumoVendasConfigJson>(configVO.ConfigJson);
                    }
                }
                catch (Exception exj)
                {
                    ControlUtils.Call($"console.log('{PelnoDex.Web.UI.Utils.JavaScriptUtils.EscapeString(exj.Message)}');");

                }

                // Covers both an empty column and a failed parse, so the field is always filled
                // from a config object.
                if (config == null)
                {
                    config = new Widget_ResumoVendasConfigJson();
                }


                this.txtQuantidadeDias.SetValue(config.QuantidadeDias);
                this.txtQuantidadeDias.Focus();

            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex, null, 0);
            }
        }

        private void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var quantidadeDias = this.txtQuantidadeDias.GetIntegerValue();

                // Zero or negative counts throw, are caught below and shown as an error
                // notification, and nothing is saved.
                if (quantidadeDias < 1)
                {
                    throw new Exception("Quantidade de dias Inválido");
                }

                var json = new Widget_ResumoVendasConfigJson();
                json.QuantidadeDias = quantidadeDias;

                var jsonSerialized = Newtonsoft.Json.JsonConvert.SerializeObject(json);

                var usuarioConfigWidget = GetUsuarioConfigWidget();

                usuarioConfigWidget.ConfigJson = jsonSerialized;

                // Writes only the ConfigJson column, leaving the rest of the record untouched.
                Veltatec.Data.Utils.EntityUtils.SaveSingleOperation(usuarioConfigWidget, () => usuarioConfigWidget.ConfigJson);

                ControlUtils.Call($"top.{Veltatec.Base.Utils.FormaterUtils.FormatString(this.hiddenWidgetId.StatelessValue)}.reload();");

                ControlUtils.ShowNotification("Configuração alterada com sucesso", (Ext.Net.Icon)966, 3500);

                ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex, null, 0);
            }

        }

    }
}
