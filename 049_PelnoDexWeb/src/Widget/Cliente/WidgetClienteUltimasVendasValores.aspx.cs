/*
 * Builds chart data for a customer's sales value over twelve months ending with the current one.
 * Page_Load calls InitUltimasVendas, which decrypts the customer key, loads every monthly total
 * row for that customer, and then steps month by month from eleven months back to the current
 * month. For each month it picks the row matching that month, year and the logged-in company. Each
 * month becomes a point literal {y: value, label: 'Mon/yy'}, and the points are joined with commas
 * into ScriptJson; a month with no row becomes a zero point. Matched values are summed into
 * TotalGeral as formatted text.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Web.UI.Utils;
using Veltatec.Data.Utils;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Util;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Widget.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Web.Widget.Cliente
{
    public class Widget_ClienteUltimasVendasValores : WPGenerica
    {
        /// <summary>
        /// Hides the base Master property with a typed view; the cast throws InvalidCastException
        /// if the page's master is not a WMGenericBase.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }

        /// <summary>
        /// Holds exactly twelve comma-separated object literals with no enclosing brackets.
        /// </summary>
        public string ScriptJson;
        public string TotalGeral;

        protected override void Page_Load( object sender, EventArgs e )
        {
            base.Page_Load( sender, e );
            InitUltimasVendas();
        }

        /// <summary>
        /// The query filters only by customer; the company, month and year are matched in memory on
        /// each pass of the loop.
        /// </summary>
        public void InitUltimasVendas()
        {
            string primaryKey = Veltatec.Base.Utils.EncryptUtils.Decrypt( Request.QueryString[ "PrimaryKey" ] );
            EmpresaVO empresa = PageUtils.GetEmpresaLogada( this.Page );

            ClienteVO cliente = new ClienteVO();
            cliente.SetPrimaryKey( primaryKey );

            WidgetClienteTreeLinesTotalVendaQuantidadeProdutoVW widgetClienteVW = new WidgetClienteTreeLinesTotalVendaQuantidadeProdutoVW();
            var entity = EntityUtils.GetAll<WidgetClienteTreeLinesTotalVendaQuantidadeProdutoVW>( widgetClienteVW,
           DetachedCriteria.New( () =>
           widgetClienteVW.Cliente == cliente.Id ) );

            // This local double shadows the TotalGeral string field, which is why the field is
            // assigned through this at the end.
            double TotalGeral = 0;

            string json;
            var dataAtual = DateTime.Now.Date;
            // Starts eleven months back: if the current month is March, the first point is April
            // of the previous year and the last is March. Only Month and Year are read, so
            // AddMonths clamping the day (31 to 30, for example) never skips a month.
            var di = dataAtual.AddMonths( -11 );
            json = string.Empty;

            // i only counts the twelve passes and marks the first one, which gets no leading
            // comma.
            for ( int i = 12; i >= 1; i-- )
            {
                if ( i < 12 )
                    json += ", ";

                WidgetClienteTreeLinesTotalVendaQuantidadeProdutoVW widgetCliente;

                try
                {
                    // If several rows match the same month, year and company, only the first is
                    // used.
                    widgetCliente = entity.Where( x => x.Mes == di.Month ).Where( x => x.Ano == di.Year ).Where( x => x.Empresa == empresa.Id ).FirstOrDefault();

                }
                catch ( Exception e )
                {
                    // Any failure during matching is treated as no data, and that month is drawn
                    // as zero.
                    widgetCliente = null;
                }

                if ( widgetCliente != null )
                {
                    // EN_US formatting keeps a dot as the decimal separator so the value is a
                    // valid script number; Substring(2, 2) keeps the last two digits of a
                    // four-digit year for the label.
                    json += string.Format( "{{y: {0}, label: '{1}/{2}'}}",
                                        FormaterUtils.FormatDecimal( widgetCliente.ValorVenda.ToDouble(), CultureUtils.EN_US, 2 ),
                                        GetMesExtenso( widgetCliente.Mes ),
                                        FormaterUtils.FormatInteger( widgetCliente.Ano ).Substring( 2, 2 ) );

                    TotalGeral += widgetCliente.ValorVenda.ToDouble();
                }
                else
                {
                    // Months without a row still get a zero point, so the series always has twelve
                    // entries in order.
                    json += string.Format( "{{y: {0}, label: '{1}/{2}'}}",
                                         0,
                                         GetMesExtenso( di.Month ),
                                         FormaterUtils.FormatInteger( di.Year ).Substring( 2, 2 ) );
                }

                di = di.AddMonths( 1 );
            }

            ScriptJson = json;
            this.TotalGeral = FormaterUtils.FormatDecimal( TotalGeral );
        }

        /// <summary>
        /// Maps 1–12 to three-letter Portuguese month abbreviations; any other value returns an
        /// empty string.
        /// </summary>
        public string GetMesExtenso( int mes )
        {
            string mesName = string.Empty;

            switch ( mes )
            {
                case 1:
                    mesName = "Jan";
                    break;

                case 2:
                    mesName = "Fev";
                    break;

                case 3:
                    mesName = "Mar";
                    break;

                case 4:
                    mesName = "Abr";
                    break;

                case 5:
                    mesName = "Mai";
                    break;

                case 6:
                    mesName = "Jun";
                    break;

                case 7:
                    mesName = "Jul";
                    break;

                case 8:
                    mesName = "Ago";
                    break;

                case 9:
                    mesName = "Set";
                    break;

                case 10:
                    mesName = "Out";
                    break;

                case 11:
                    mesName = "Nov";
                    break;

                case 12:
                    mesName = "Dez";
                    break;
            }

            return mesName;
        }
    }
}
