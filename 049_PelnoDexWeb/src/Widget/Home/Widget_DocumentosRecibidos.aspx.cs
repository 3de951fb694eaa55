/*
 * Builds a twelve-month series of received-document totals for the logged-in company and exposes
 * it to the page markup as a script fragment plus a formatted grand total. InitDocumentosRecebidos
 * runs on every load and fetches all WidgetDocumentosRecebidosVW rows. It then walks month by
 * month from eleven months back to the current month and emits one point per month, with value 0
 * where no row matches. GetMesExtenso supplies the abbreviated Portuguese month name for each
 * point's label.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Domain.Entities.Widget.View;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using Veltatec.Data.Utils;
using Veltatec.Base.Utils;
using System.Collections.Generic;

namespace PelnoDex.Web.Widget.Home
{
    public class Widget_DocumentosRecibidos : WPGenerica
    {
        /// <summary>
        /// InitDocumentosRecebidos fills this with comma-separated literals of the form {y: value,
        /// label: 'Mmm/yy'}, one per month, oldest first; it stays null until the page loads.
        /// </summary>
        public string ScriptJson = null;
        /// <summary>
        /// Sum of the matched monthly totals, formatted with FormatDecimal's default settings
        /// rather than the en-US culture used for the point values.
        /// </summary>
        public string TotalGeral;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            InitDocumentosRecebidos();
        }

        public void InitDocumentosRecebidos()
        {
            WidgetDocumentosRecebidosVW recebidosVW = new WidgetDocumentosRecebidosVW();

            // All rows of the view are loaded here and filtered in memory below by month, year and
            // company.
            IList<WidgetDocumentosRecebidosVW> recebidos = EntityUtils.GetAll(recebidosVW);
            double soma = 0;
            EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);
            string script = string.Empty;
            DateTime dataAtual = DateTime.Now.Date;
            // Starting eleven months back makes the twelve iterations end on the current month:
            // when the current month is March, the points run from April of the previous year
            // through March. AddMonths may clamp the day of the month, but that leaves Month and
            // Year, the only parts read, correct.
            dataAtual = dataAtual.AddMonths(-11);
            for (int i = 12; i >= 1; i--)
            {
                // The separator is prefixed to every item after the first, so the list has no
                // trailing comma.
                if (i < 12) script += ", ";
                WidgetDocumentosRecebidosVW itemRecebidos;

                // Any exception during the lookup, such as one caused by a null company, is
                // treated as no data, and that month is emitted with y 0.
                try
                {
                    itemRecebidos = recebidos.Where(x => x.Mes == dataAtual.Month)
                                .Where(x => x.Ano == dataAtual.Year)
                                .Where(x => x.Empresa == empresa.Id)
                                .FirstOrDefault();
                }
                catch
                {
                    itemRecebidos = null;
                }

                if (itemRecebidos != null)
                {
                    // The total is formatted with the en-US culture and two decimals so the value
                    // uses a dot as decimal separator inside the script; the label takes two
                    // characters from index 2 of the formatted year.
                    script += string.Format("{{y: {0}, label: '{1}/{2}'}}",
                                    itemRecebidos.Total.FormatDecimal(CultureUtils.EN_US, 2, false),
                                    GetMesExtenso(dataAtual.Month),
                                    dataAtual.Year.FormatInteger().Substring(2, 2));
                    // Only months with a matching row add to the grand total.
                    soma += itemRecebidos.Total.ToDouble();
                }
                else
                {
                    script += string.Format("{{y: {0}, label: '{1}/{2}'}}", "0", GetMesExtenso(dataAtual.Month), dataAtual.Year.FormatInteger().Substring(2, 2));
                }
                dataAtual = dataAtual.AddMonths(1);

            }

            ScriptJson = script;
            TotalGeral = soma.FormatDecimal();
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
        /// Hides the base Master with a typed version; the cast throws InvalidCastException when
        /// the page's master is not a WMGenericBase.
        /// </summary>
        public new WMGenericBase Master { get { return (WMGenericBase)base.Master; } }
    }
}
