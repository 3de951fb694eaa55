/*
 * Day calculator page. On the first request it appends a browser-side script to the locate
 * button's click handler. The script reads the start date and the day count, then adds or
 * subtracts the days according to the add radio. It writes the result date and its weekday to two
 * labels and moves the date picker to that date, so the server does no date arithmetic.
 */
using Veltatec.Base.Utils;

using PelnoDex.Web.Gui.Master.Pages;

using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;

using System;
using System.Linq.Expressions;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Sistema.Calculadora
{
    public partial class FrmCalculadoraDias : Gui.Web.Pages.WPGenerica
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Sets the locate button as the focus target that follows the day-count box.
            txtQuantidadeDias.SetNextFocusComponent(btnLocalizarData);

            // The script is appended only when the page is not a postback.
            if (!IsPostBack)
            {
                // The Format placeholders {0} to {5} take the client IDs in argument order, and
                // literal JavaScript braces are doubled so that Format leaves them alone. The
                // start date is split on '/' as day/month/year, and the month goes down by one
                // because JavaScript months start at zero. setDate rolls over month ends, so day
                // 15 of March plus 20 days gives 4 April. A non-numeric count or an invalid date
                // shows an alert and stops the handler.
                this.btnLocalizarData.Listeners.Click.Handler +=
                    string.Format(@"
                    console.log('Renato');
                    var data = $('#{0}').val();
                    var dataArray = data.split('/');
                    var qtdDias = parseInt($('#{1}').val());

                    if(isNaN(qtdDias)){{
                        alert('Quantidade de dias inválido');
                        return false;
                    }}

                    var lblDataRes = $('#{2}');
                    var lblDiaRes = $('#{3}');

                    var  rdAdd = Ext.getCmp('{5}');

                    var result = new Date(dataArray[2], parseInt(dataArray[1]) -1, dataArray[0]);

                    if(result == 'Invalid Date'){{
                        alert('Data Inválida');
                        return false;
                    }}

                    if (rdAdd.checked){{
                        result.setDate(result.getDate() + qtdDias);
                    }}
                    else{{
                      result.setDate(result.getDate() - qtdDias);
                    }}
                                      
                    lblDataRes.text(result.format('dd/MM/yyyy'));
                    lblDiaRes.text(diaSemanaPortugues(result.format('dddd')));

                    var datePicker = Ext.getCmp('{4}');
                    datePicker.setValue(result);

                ", this.txtDataInicial.ClientID, this.txtQuantidadeDias.ClientID, this.LblDataLocalizada.ClientID, this.LblDiaLocalizada.ClientID, this.windowCalendario.ClientID, this.rdoAdicionar.ClientID);
            }
        }

        /// <summary>
        /// Hides the base Master with a typed cast, which throws InvalidCastException if the page's
        /// master is of another type.
        /// </summary>
        public new WMGenericBase Master { get { return (WMGenericBase)base.Master; } }
    }
}
