/*
 * Builds the data for a twelve-month chart of one client's received-document totals for the
 * logged-in company. On every load, Page_Load calls InitDocumentosRecebidos. It decrypts the
 * client key from the query string and loads all view rows for that client in one query. It then
 * steps month by month from eleven months ago to the current month, filtering those rows in
 * memory. Each month becomes a {y, label} object literal, zero when no row matches, and the
 * matched totals are summed into TotalGeral as text.
 */
using System;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using Veltatec.Data.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Domain.Entities.Widget.Cliente;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Base.Utils;
using System.Linq;

namespace PelnoDex.Web.Widget.Cliente
{
    public partial class Widget_ClienteDocumentosRecibidos : WPGenerica
    {
        /// <summary>
        /// Comma-separated object literals, one per month and oldest first, with no enclosing
        /// brackets; empty until InitDocumentosRecebidos runs.
        /// </summary>
        public string ScriptJson = string.Empty;
        /// <summary>
        /// Formatted sum of the monthly totals that matched a row; months without a row add
        /// nothing.
        /// </summary>
        public string TotalGeral = string.Empty;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            this.InitDocumentosRecebidos();
        }

        public void InitDocumentosRecebidos()
        {
            String PrimaryKey = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
            ClienteVO cliente = new ClienteVO();

            ManagedEntityUtils.SetPrimaryKey(cliente, PrimaryKey);

            WidgetClienteDocumentosRecebidosVW clienteDocumentosRecebidos = new WidgetClienteDocumentosRecebidosVW();
            // Fetches the rows for the client across every company and month at once; the month,
            // year and company filters are applied in memory inside the loop.
            var lstDocumentosRecebidosVendas = EntityUtils.GetAll(clienteDocumentosRecebidos,
                                                            DetachedCriteria.New(() => clienteDocumentosRecebidos.Cliente == cliente.Id));
            
            // This local double shadows the TotalGeral field; the field is set from it only after
            // the loop.
            double TotalGeral = 0;

            EmpresaVO EmpresaLogada = PageUtils.GetEmpresaLogada(this.Page);

            // Today's date moved back eleven months, so the twelve AddMonths(1) steps end on the
            // current month. For example, in March the labels run from April of the previous year
            // to March.
            DateTime DataAtual = DateTime.Now.Date.AddMonths(-11);
            string DataJson = string.Empty;

            for (int i = 12; i >= 1; i--)
            {
                // Only the first iteration (i == 12) skips the separator, so the list has no
                // leading comma.
                if (i < 12)
                {
                    DataJson += ", ";
                }
                WidgetClienteDocumentosRecebidosVW DocRecebidosVendas;

                try
                {
                    // If several rows match the same month, year and company, only the first is
                    // used. Any exception thrown by the query is caught and treated as a month
                    // with no data.
                    DocRecebidosVendas = lstDocumentosRecebidosVendas
                        .Where(x => x.Mes == DataAtual.Month)
                        .Where(x => x.Ano == DataAtual.Year)
                        .Where(x => x.Empresa == EmpresaLogada.Id)
                        .FirstOrDefault();
                }
                catch
                {
                    DocRecebidosVendas = null;
                }

                if (DocRecebidosVendas != null)
                {
                    // Total is formatted with the EN_US culture so the number fits a script
                    // literal, and the label takes characters 2 and 3 of the formatted year.
                    DataJson = DataJson + string.Format("{{y: {0}, label: '{1}/{2}'}}", FormaterUtils.FormatDecimal(DocRecebidosVendas.Total, CultureUtils.EN_US, 2, false), GetMesExtenso(DataAtual.Month), FormaterUtils.FormatInteger(DataAtual.Year).Substring(2, 2));
                    TotalGeral += ConvertibleUtils.ToDouble(DocRecebidosVendas.Total);
                }
                else
                {
                    DataJson = DataJson + string.Format("{{y: {0}, label: '{1}/{2}'}}", 0, GetMesExtenso(DataAtual.Month), FormaterUtils.FormatInteger(DataAtual.Year).Substring(2, 2));
                }
                DataAtual = DataAtual.AddMonths(1);
            }

            this.ScriptJson = DataJson;
            this.TotalGeral = Veltatec.Base.Utils.FormaterUtils.FormatDecimal(TotalGeral);

        }


        /// <summary>
        /// Maps 1 to 12 to three-letter month abbreviations; any other value yields an empty
        /// string.
        /// </summary>
        public string GetMesExtenso(int mes)
        {
            string MesExtenso = string.Empty;
            switch (mes)
            {
                case 1:
                    MesExtenso = "Jan";
                    break;
                case 2:
                    MesExtenso = "Fev";
                    break;
                case 3:
                    MesExtenso = "Mar";
                    break;
                case 4:
                    MesExtenso = "Abr";
                    break;
                case 5:
                    MesExtenso = "Mai";
                    break;
                case 6:
                    MesExtenso = "Jun";
                    break;
                case 7:
                    MesExtenso = "Jul";
                    break;
                case 8:
                    MesExtenso = "Ago";
                    break;
                case 9:
                    MesExtenso = "Set";
                    break;
                case 10:
                    MesExtenso = "Out";
                    break;
                case 11:
                    MesExtenso = "Nov";
                    break;
                case 12:
                    MesExtenso = "Dez";
                    break;
            }

            return MesExtenso;
        }




        /// <summary>
        /// Hides the base Master property with a direct cast of the page's master to WMGenericBase,
        /// which throws InvalidCastException if the master is of another type.
        /// </summary>
        public new WMGenericBase Master
        {
            get
            {
                return ((WMGenericBase)(this.Page.Master));


            }
        }
    }
}
