/*
 * Builds twelve months of sales quantities for one packaging item, chosen by the encrypted
 * PrimaryKey in the query string, for the logged-in company. Page_Load calls
 * InitUltimosProdutosVendidos. That method loads every WidgetEmbalagemQtdVendidaVW row for the
 * packaging and walks month by month from eleven months ago to the current month. For each month
 * it writes one object literal into ScriptJson and adds the quantity to QuantidadeTotal.
 * GetMesExtenso supplies the month abbreviation for each label.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Util;
using Ext.Net;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Widget.Produto;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Widget.Produto
{
    public partial class Widget_EmbalagemQtdVendida : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        public string ScriptJson;
        public string QuantidadeTotal;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            this.InitUltimosProdutosVendidos();
        }

        public void InitUltimosProdutosVendidos()
        {
            string Id = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
            PelnoDex.Domain.Entities.Cadastro.Tabelas.EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
            PelnoDex.Domain.Entities.Cadastro.Produto.ProdutoEmbalagemVO produtoEmbalagem = new PelnoDex.Domain.Entities.Cadastro.Produto.ProdutoEmbalagemVO();
            produtoEmbalagem.SetPrimaryKey(Id);
            PelnoDex.Domain.Entities.Widget.Produto.WidgetEmbalagemQtdVendidaVW produtosVendidos = new WidgetEmbalagemQtdVendidaVW();
            // Only the packaging is filtered in the query; company, month and year are matched in
            // memory inside the loop.
            var list = Veltatec.Data.Utils.EntityUtils.GetAll(produtosVendidos, Veltatec.Data.Framework.Criteria.DetachedCriteria.New(() => produtosVendidos.ProdutoEmbalagem == produtoEmbalagem.Id));
            var qtdTotal = 0;

            // The time of day is dropped, and stepping back eleven months makes the current month
            // the twelfth entry; if today is in March, the series runs from April of last year
            // through March.
            DateTime dataAtual = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            dataAtual = dataAtual.AddMonths(-11);
            string dadosReturn = string.Empty;

            // i only counts the twelve passes, and the comma is added before each entry after the
            // first, giving "{y: n, label: 'Mmm/yy'}, {…}".
            for (int i = 12; i >= 1; i--)
            {
                if (i < 12)
                {
                    dadosReturn += ", ";
                }

                WidgetEmbalagemQtdVendidaVW result;

                try
                {
                    result = list.Where(x => x.Mes == dataAtual.Month)
                                  .Where(x => x.Ano == dataAtual.Year)
                                  .Where(x => x.Empresa == empresa.Id)
                                  .FirstOrDefault();
                }
                catch
                {
                    // Any exception from the lookup is treated as no data, so that month is
                    // written with y 0.
                    result = null;
                }
                if (result != null)
                {
                    // Substring(2, 2) keeps the third and fourth characters of the formatted year
                    // for the short label.
                    dadosReturn += string.Format("{{y: {0}, label: '{1}/{2}'}}", result.Quantidade, GetMesExtenso(result.Mes), FormaterUtils.FormatInteger(result.Ano).Substring(2, 2));
                    // The total includes only months that have a row, since the else branch adds
                    // nothing.
                    qtdTotal += result.Quantidade;
                }
                else
                {
                    dadosReturn += string.Format("{{y: {0}, label: '{1}/{2}'}}", 0, GetMesExtenso(dataAtual.Month), FormaterUtils.FormatInteger(dataAtual.Year).Substring(2, 2));
                }
                // AddMonths rolls December into January of the next year, so the Year match stays
                // correct across the year boundary.
                dataAtual = dataAtual.AddMonths(1);
            }

            ScriptJson = dadosReturn;
            QuantidadeTotal = FormaterUtils.FormatInteger(qtdTotal);
        }

        /// <summary>
        /// Maps 1–12 to Portuguese three-letter abbreviations; any other value returns an empty
        /// string.
        /// </summary>
        public string GetMesExtenso(int mes)
        {
            string retorno = string.Empty;
            switch (mes)
            {
                case 1:
                    {
                        retorno = "Jan";
                        break;
                    }
                case 2:
                    {
                        retorno = "Fev";
                        break;
                    }
                case 3:
                    {
                        retorno = "Mar";
                        break;
                    }
                case 4:
                    {
                        retorno = "Abr";
                        break;
                    }
                case 5:
                    {
                        retorno = "Mai";
                        break;
                    }
                case 6:
                    {
                        retorno = "Jun";
                        break;
                    }
                case 7:
                    {
                        retorno = "Jul";
                        break;
                    }
                case 8:
                    {
                        retorno = "Ago";
                        break;
                    }
                case 9:
                    {
                        retorno = "Set";
                        break;
                    }
                case 10:
                    {
                        retorno = "Out";
                        break;
                    }
                case 11:
                    {
                        retorno = "Nov";
                        break;
                    }
                case 12:
                    {
                        retorno = "Dez";
                        break;
                    }
            }
            return retorno;
        }

        /// <summary>
        /// Exposes the page's master as WMGenericBase; the cast throws if the master page is of
        /// another type.
        /// </summary>
        public PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master { get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)this.Page.Master; } }


    }

   
}
