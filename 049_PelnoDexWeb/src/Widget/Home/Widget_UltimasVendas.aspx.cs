/*
 * Builds a twelve-month series of sales values for the logged-in company and exposes it to the
 * page markup as a script fragment plus a formatted total. On every load, InitUltimasVendas
 * fetches all WidgetUltimasVendasVW rows. It walks from eleven months back to the current month
 * and emits one point per month, with y 0 where no row matches that month, year and company.
 * GetMesExtenso gives the Portuguese month abbreviation for each label.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Widget.View;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace PelnoDex.Web.Widget.Home
{
    public class Widget_UltimasVendas : WPGenerica
    {
        /// <summary>
        /// Comma-separated {y: value, label: 'Mmm/yy'} literals, one per month and oldest first;
        /// null until InitUltimasVendas runs.
        /// </summary>
        public string ScriptJson = null;
        /// <summary>
        /// Sum of the matched Valor values, formatted with FormatDecimal's defaults rather than the
        /// en-US setting used for y.
        /// </summary>
        public string ValorTotal;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            InitUltimasVendas();
        }


        public void InitUltimasVendas()
        {
            WidgetUltimasVendasVW vendasVW = new WidgetUltimasVendasVW();
            EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);

            // The whole view is loaded and then filtered in memory inside the loop.
            IList<WidgetUltimasVendasVW> vendas = EntityUtils.GetAll(vendasVW);

            double soma = 0;
            string script = string.Empty;
            DateTime dataAtual = DateTime.Now.Date;
            // Twelve iterations from here end on the current month: when the current month is
            // January, the points run from February of the previous year through January.
            dataAtual = dataAtual.AddMonths(-11);
            for (int i = 12; i >= 1; i--)
            {
                // Only items after the first get a leading separator, so there is no trailing
                // comma.
                if (i < 12) script += ", ";
                WidgetUltimasVendasVW itemVenda;

                // Any exception during the lookup counts as a missing month and produces a zero
                // point.
                try
                {
                    itemVenda = vendas.Where(x => x.Mes == dataAtual.Month)
                                .Where(x => x.Ano == dataAtual.Year)
                                .Where(x => x.Empresa == empresa.Id)
                                .FirstOrDefault();
                }
                catch
                {
                    itemVenda = null;
                }

                if (itemVenda != null)
                {
                    // The label uses the matched row's Mes and Ano, which equal the loop's month
                    // and year because of the filters, so labels line up with the zero-value
                    // branch; y uses en-US formatting with two decimals for a dot separator.
                    script += string.Format("{{y: {0}, label: '{1}/{2}'}}",
                                    itemVenda.Valor.FormatDecimal(CultureUtils.EN_US, 2, false),
                                    GetMesExtenso(itemVenda.Mes),
                                    itemVenda.Ano.FormatInteger().Substring(2, 2)
                                );
                    // Only months with a matching row add to the total.
                    soma += itemVenda.Valor.ToDouble();
                }
                else
                {
                    script += string.Format("{{y: {0}, label: '{1}/{2}'}}", "0", GetMesExtenso(dataAtual.Month), dataAtual.Year.FormatInteger().Substring(2, 2));
                }
                // AddMonths may clamp the day of the month, but Month and Year, the only parts
                // read, stay correct.
                dataAtual = dataAtual.AddMonths(1);



            }

            ScriptJson = script;
            ValorTotal = soma.FormatDecimal();
        }

        /// <summary>
        /// Maps 1 to 12 onto Portuguese three-letter month abbreviations; any other number yields
        /// an empty string.
        /// </summary>
        public string GetMesExtenso(int mes)
        {
            string mesExtenso = string.Empty;
            switch (mes)
            {
                case 1:
                    mesExtenso = "Jan";
                    break;
                case 2:
                    mesExtenso = "Fev";
                    break;
                case 3:
                    mesExtenso = "Mar";
                    break;
                case 4:
                    mesExtenso = "Abr";
                    break;
                case 5:
                    mesExtenso = "Mai";
                    break;
                case 6:
                    mesExtenso = "Jun";
                    break;
                case 7:
                    mesExtenso = "Jul";
                    break;
                case 8:
                    mesExtenso = "Ago";
                    break;
                case 9:
                    mesExtenso = "Set";
                    break;
                case 10:
                    mesExtenso = "Out";
                    break;
                case 11:
                    mesExtenso = "Nov";
                    break;
                case 12:
                    mesExtenso = "Dez";
                    break;

            }

            return mesExtenso;
        }

        /// <summary>
        /// Typed Master; the cast throws InvalidCastException when the master page is not a
        /// WMGenericBase.
        /// </summary>
        public new WMGenericBase Master { get { return (WMGenericBase)base.Master; } }
    }
}
