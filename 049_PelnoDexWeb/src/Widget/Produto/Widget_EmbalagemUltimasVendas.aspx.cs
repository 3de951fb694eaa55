/*
 * Builds a twelve-month sales chart for one product packaging. On every load, InitUltimasVendas
 * decrypts the packaging key from the PrimaryKey query string. GetWidgetEmbalagemUltimasVendas
 * then runs one SQL query inside a transaction. It sums the net value of the items per month,
 * year, company and packaging over the last twelve months, leaving out cancelled sales.
 * InitUltimasVendas walks from eleven months ago to the current month, keeps only rows for the
 * logged-in company, and writes one chart point per month into ScriptJson, using zero where there
 * were no sales. Meanwhile it adds the values into ValorTotal, and GetMesExtenso supplies the
 * month abbreviations for the labels.
 */
using Dapper;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Extension;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;
using PelnoDex.Business.Extensions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Widget.Produto;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Widget.Produto
{
    public class Widget_EmbalagemUltimasVendas : WPGenerica
    {
        /// <summary>
        /// Holds twelve comma-separated point literals, oldest month first. Each has a y value and
        /// a label made of the month abbreviation, a slash and the two-digit year.
        /// </summary>
        public string ScriptJson;
        /// <summary>
        /// Holds the sum of the chart values, formatted with group separators and up to two
        /// decimals.
        /// </summary>
        public string ValorTotal;
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // There is no IsPostBack check, so both strings are rebuilt on every request.
            InitUltimasVendas();
        }
        /// <summary>
        /// Returns one row per month, year, company and packaging, with Valor as the summed net
        /// item value. Rows for every company are returned; filtering by company happens in
        /// InitUltimasVendas.
        /// </summary>
        public IEnumerable<WidgetEmbalagemUltimasVendasVW> GetWidgetEmbalagemUltimasVendas(ProdutoEmbalagemVO produtoEmbalagem)
        {
            IEnumerable<WidgetEmbalagemUltimasVendasVW> result =
                EntityManagerExtensions.DoTransaction<IEnumerable<WidgetEmbalagemUltimasVendasVW>>(typeof(PelnoDexEntity), em =>
                {
                    VendaVO venda = new VendaVO();
                    AtendimentoVO atendimento = new AtendimentoVO();
                    AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();
                    ProdutoEmbalagemVO produtoEmbalagemVO = new ProdutoEmbalagemVO();

                    // The query joins the sale to its service by id and company, the service to
                    // its items by id and company, and each item to its packaging. The Field calls
                    // after GroupBy add further grouping columns, so each row is one company's
                    // monthly total. The lower date bound is the current date and time minus
                    // twelve months, so rows can include part of the month one year back. The loop
                    // that follows reads only the last twelve calendar months, so that partial
                    // month is never shown.
                    DBSelectQuery query = DBQuery.Select()
                        .Field(DBFunction.Month(DBField.Field(() => venda.Data)))
                        .As("Mes")
                        .Field(DBFunction.Year(DBField.Field(() => venda.Data)))
                        .As("Ano")
                        .Field(DBAggregate.Sum(DBField.Field(() => atendimentoItem.ValorTotalLiquido)))
                        .As("Valor")
                        .Field(DBField.Field(() => venda.Empresa.Id, venda))
                        .As("Empresa")
                        .Field(DBField.Field(() => produtoEmbalagemVO.Id, produtoEmbalagemVO))
                        .As("ProdutoEmbalagem")
                        .From(venda)
                        .InnerJoin(atendimento)
                        .On(DBField.Field(() => atendimento.Id, atendimento), Compare.Equal,
                            DBField.Field(() => atendimento.Id, venda))
                            .And(DBField.Field(() => atendimento.Empresa.Id, atendimento), Compare.Equal, 
                                DBField.Field(() => atendimento.Empresa.Id, venda))
                        .InnerJoin(atendimentoItem)
                        .On(DBField.Field(() => atendimento.Id, atendimentoItem), Compare.Equal,
                            DBField.Field(() => atendimento.Id, atendimento))
                            .And(DBField.Field(() => atendimento.Empresa.Id, atendimentoItem), Compare.Equal,
                                DBField.Field(() => atendimento.Empresa.Id, atendimento))
                        .InnerJoin(produtoEmbalagemVO)
                        .On(DBField.Field(() => produtoEmbalagemVO.Id, produtoEmbalagemVO), Compare.Equal,
                            DBField.Field(() => produtoEmbalagemVO.Id, atendimentoItem))
                        .WhereField(() => venda.Data, Compare.GreaterEqual,
                            DBFunction.DateAdd(DBConst.Month(), DBConst.Int32(-12), DBConst.Date(DateTime.Now)))
                        .AndWhere(() => venda.Estado, Compare.NotEqual, 
                            DBConst.Int32(VendaEstadoEnum.Cancelada))
                        .AndWhere(() => produtoEmbalagem.Id, Compare.Equal,
                            DBConst.Int32(produtoEmbalagem.Id))
                        .GroupBy(DBFunction.Month(DBField.Field(() => venda.Data)))
                        .Field(DBFunction.Year(DBField.Field(() => venda.Data)))
                        .Field(DBField.Field(() => produtoEmbalagemVO.Id, produtoEmbalagemVO))
                        .Field(DBField.Field(() => venda.Empresa.Id, venda));

                    // Renders the query as SQL for the entity manager's database dialect. The
                    // constants are written into the SQL text, which is why no parameters are
                    // passed on the next call.
                    string sql = query.ToSQLString(em.DatabaseSqlBuilder(), false);

                    // Dapper maps the aliased columns Mes, Ano, Valor, Empresa and
                    // ProdutoEmbalagem onto the view properties with the same names. Dapper
                    // buffers results by default, so the rows are read before the transaction
                    // block returns.
                    var resultado = em.Connection.Query<WidgetEmbalagemUltimasVendasVW>(sql, null, em.Transaction);
                    return resultado;
                });

            return result;
        }

        public void InitUltimasVendas()
        {
            string embalagem = Veltatec.Base.Utils.EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
            var empresa = PageUtils.GetEmpresaLogada(this.Page);
            double valorTotal = 0;
            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
            // Only the primary key is set and nothing is read from the database. The entity just
            // carries the Id into the query.
            ManagedEntityUtils.SetPrimaryKey<ProdutoEmbalagemVO>(produtoEmbalagem, embalagem);
            var received = GetWidgetEmbalagemUltimasVendas(produtoEmbalagem);
            WidgetEmbalagemUltimasVendasVW item = new WidgetEmbalagemUltimasVendasVW();

            string scriptJson = string.Empty;
            // Starting eleven months back and moving one month per pass makes the twelfth pass the
            // current month. For example, when it is March, the points run from April of last year
            // to March.
            DateTime dataAtual = DateTime.Now.Date.AddMonths(-11);

            for (int i = 12; i >= 1; i--)
            {
                if (i < 12)
                {
                    // Puts a separator before every point except the first, so the list has no
                    // trailing comma.
                    scriptJson += ", ";
                }
                WidgetEmbalagemUltimasVendasVW venda;
                // Any exception raised while looking up the month's row is treated like a missing
                // row, which gives a zero point.
                try
                {
                    venda =
                        received.Where(x => x.Mes == dataAtual.Month)
                            .Where(x => x.Ano == dataAtual.Year)
                            .Where(x => x.Empresa == empresa.Id)
                            .FirstOrDefault();
                }
                catch
                {
                    venda = null;
                }

                if (venda != null)
                {
                    // The value uses en-US formatting with two decimals, so the decimal separator
                    // is a dot. The label takes the row's month and the last two characters of the
                    // formatted year.
                    scriptJson += string.Format("{{y: {0}, label: '{1}/{2}'}}"
                        , FormaterUtils.FormatDecimal(venda.Valor, CultureUtils.EN_US, 2, false)
                        , GetMesExtenso(venda.Mes)
                        , FormaterUtils.FormatInteger(venda.Ano).Substring(2, 2));
                    // Only months that have a matching row add to the total.
                    valorTotal += ConvertibleUtils.ToDouble(venda.Valor);
                }
                else
                {
                    // The zero point is labelled with the loop's own month, so all twelve months
                    // appear even when none had sales.
                    scriptJson += string.Format("{{y: {0}, label: '{1}/{2}'}}"
                        , 0
                        , GetMesExtenso(dataAtual.Month)
                        , FormaterUtils.FormatInteger(dataAtual.Year).Substring(2, 2));
                }
                dataAtual = dataAtual.AddMonths(1);
            }

            ScriptJson = scriptJson;
            // Under an en-US culture, 1234567.891 becomes 1,234,567.89; the separators follow the
            // current culture. Because every digit in the format is optional, a total of zero
            // gives an empty string.
            ValorTotal = string.Format("{0:###,###,###,###.##}", valorTotal);

        }

        /// <summary>
        /// Returns a three-letter Portuguese month abbreviation for 1 to 12. Any other value
        /// returns an empty string.
        /// </summary>
        public string GetMesExtenso(int mes)
        {
            string nomeMes = String.Empty;
            switch (mes)
            {
                case 1:
                    nomeMes = "Jan";
                    break;
                case 2:
                    nomeMes = "Fev";
                    break;
                case 3:
                    nomeMes = "Mar";
                    break;
                case 4:
                    nomeMes = "Abr";
                    break;
                case 5:
                    nomeMes = "Mai";
                    break;
                case 6:
                    nomeMes = "Jun";
                    break;
                case 7:
                    nomeMes = "Jul";
                    break;
                case 8:
                    nomeMes = "Ago";
                    break;
                case 9:
                    nomeMes = "Set";
                    break;
                case 10:
                    nomeMes = "Out";
                    break;
                case 11:
                    nomeMes = "Nov";
                    break;
                case 12:
                    nomeMes = "Dez";
                    break;
            }
            return nomeMes;
        }

        public new WMGenericBase Master
        {
            // Hides the base Master with a typed version. The cast throws InvalidCastException
            // when the page's master is not a WMGenericBase.
            get { return (WMGenericBase)(((System.Web.UI.Page)this).Master); }
        }
    }
}
