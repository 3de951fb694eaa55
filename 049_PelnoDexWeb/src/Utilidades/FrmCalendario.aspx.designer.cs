using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls;

namespace PelnoDex.Web.Utilidades
{
    public partial class FrmCalendario
    {
        protected PPanel PanelPrincipal;
        protected PPanel PanelData;
        protected DatePicker DatePicker1;
    }
}
