/*
 * Builds the data for a twelve-month chart of how many sales one client had with the logged-in
 * company. Page_Load calls InitUltimasVendas on every request. It decrypts the client key, loads
 * all of that client's monthly sales rows in one query, then steps from eleven months ago to the
 * current month, matching rows in memory. Each month adds a {y, label} literal to ScriptJson, with
 * zero when no row matches, and the matched quantities are summed into QuantidadeTotal.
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
    public partial class Widget_ClienteUltimasVendasQuantidade : WPGenerica
    {
        /// <summary>
        /// Comma-separated object literals, oldest month first, without enclosing brackets.
        /// </summary>
        public string ScriptJson = string.Empty;
        /// <summary>
        /// Formatted sum of the quantities of the matched months.
        /// </summary>
        public string QuantidadeTotal = string.Empty;


        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            this.InitUltimasVendas();
        }

        public void InitUltimasVendas()
        {
            String PrimaryKey = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);

            EmpresaVO EmpresaLogada = PageUtils.GetEmpresaLogada(this.Page);
 
            ClienteVO cliente = new ClienteVO();

            // The decrypted key is set on a new ClienteVO only so its Id can be used in the
            // criteria below.
            ManagedEntityUtils.SetPrimaryKey(cliente, PrimaryKey);

            WidgetClienteUltimasVendasVW ClienteUltimasVendas = new WidgetClienteUltimasVendasVW();
            var lstUltimasVendas = EntityUtils.GetAll(ClienteUltimasVendas,
                                                            DetachedCriteria.New(() => ClienteUltimasVendas.Cliente == cliente.Id));

            int QtdTotal = 0;


            // Today's date moved back eleven months; after twelve one-month steps the last label
            // is the current month.
            DateTime DataAtual = DateTime.Now.Date.AddMonths(-11);
            string DataJson = string.Empty;

            for (int i = 12; i >= 1; i--)
            {
                // Every iteration except the first (i == 12) prepends a separator, so there is no
                // leading or trailing comma.
                if (i < 12)
                {
                    DataJson += ", ";
                }

                WidgetClienteUltimasVendasVW Venda;
                try
                {
                    // Takes the first row matching the month, year and logged-in company. Any
                    // exception inside the query is swallowed and handled like a month without
                    // sales.
                    Venda =
                        lstUltimasVendas
                            .Where(x => x.Mes == DataAtual.Month)
                            .Where(x => x.Ano == DataAtual.Year)
                            .Where(x => x.Empresa == EmpresaLogada.Id)
                            .FirstOrDefault();
                }
                catch
                {
                    Venda = null;
                }
                
                if (Venda != null)
                {
                    // Here the label is built from the row's own Mes and Ano, which equal
                    // DataAtual's month and year because of the filter above.
                    DataJson = DataJson + string.Format("{{y: {0}, label: '{1}/{2}'}}", Venda.Quantidade, GetMesExtenso(Venda.Mes), FormaterUtils.FormatInteger(Venda.Ano).Substring(2, 2));
                    // Only matched months add to the total; a month with no row contributes the
                    // literal 0 and nothing to the sum.
                    QtdTotal += Venda.Quantidade;
                }
                else
                {
                    DataJson = DataJson + string.Format("{{y: {0}, label: '{1}/{2}'}}", 0, GetMesExtenso(DataAtual.Month), FormaterUtils.FormatInteger(DataAtual.Year).Substring(2, 2));
                }
                DataAtual = DataAtual.AddMonths(1);
            }

            ScriptJson = DataJson;
            QuantidadeTotal = FormaterUtils.FormatInteger(QtdTotal);
        }


        /// <summary>
        /// Returns the three-letter abbreviation for months 1 to 12 and an empty string for
        /// anything else.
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
        /// Replaces the inherited Master with a cast to WMGenericBase; the cast throws if the
        /// master page is another type.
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
