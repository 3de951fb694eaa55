/*
 * Shows a small read-only grid that summarizes one customer's sales for the logged-in company.
 * Page_Load attaches three grid handlers. The prepare handler defines the three columns. The
 * filter handler adds a company pre-filter. FillDataCustom supplies the rows itself, running six
 * separate queries instead of letting the grid query its entity. The rows always appear in this
 * order: first sale, last sale, largest sale, smallest sale, average, and total value. The
 * customer comes from the encrypted "PrimaryKey" query string value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Widget.Cliente;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Enums;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Widget.Cliente
{
    public class Widget_ClienteMovimentacaoVenda : WPGenerica
    {
        /// <summary>
        /// Handed to the grid in Page_Load so that the grid's pre-filters have a hidden field to
        /// work with.
        /// </summary>
        protected PHidden HiddenPreFilters;
        protected Ext.Net.Viewport Viewport1;
        protected Ext.Net.BorderLayout layoutPrincipal;
        /// <summary>
        /// Grid control that raises the prepare, fill and filter events handled below.
        /// </summary>
        protected UcGridPanel GridPanel;

        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base page runs first, and the handlers are attached afterwards on every request,
            // before the grid raises its events.
            base.Page_Load(sender, e);

            GridPanel.PrepareGrid += GridConsultaPrepareGrid;
            GridPanel.FillDataCustom += GridPanel_FillDataCustom;
            // Paging is hidden here and also turned off in GridConsultaPrepareGrid, because
            // FillDataCustom returns all six rows at once.
            GridPanel.PagingToolbar.Visible = false;

            // Replaces the store's client-side load handler with script built for this grid's
            // client ID.
            GridPanel.StorePrimary.Listeners.Load.Handler = ExtHelper.WidgetSetBoldLastRow(GridPanel.ClientID);

            GridPanel.HiddenPreFilters = HiddenPreFilters;
            // Registers the handler that adds the company pre-filter when the grid builds its
            // filters.
            GridPanel.PrepareGridFilters += gridProdutos_PrepareGridFilters;
        }

        private void gridProdutos_PrepareGridFilters()
        {
            // This instance only gives the lambda a property path to point at; its values are
            // never read.
            var widgetInstance = new VwWidgetClienteUltimasComprasVC();
            // Restricts the grid to the Empresa of the logged-in company.
            GridPanel.AddPreFilter(() => widgetInstance.Empresa, PageUtils.GetEmpresaLogada(Page).Id, true);
        }

        private List<IEntity> GridPanel_FillDataCustom()
        {
            // busca os dados
            var idCliente = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
            // Every sales query below is limited to this company, so a customer's sales in other
            // companies are left out.
            var empresa = PageUtils.GetEmpresaLogada(Page);

            // busca o cliente
            var cliente = new ClienteVW();
            // Loads only the Id of the customer matching the decrypted key. Every later query
            // compares against this cliente.Id.
            cliente =
                EntityUtils.GetEntityByCriteria(cliente, ExpressionList.New(() => cliente.Id),
                                                DetachedCriteria.NewFromKeys(cliente, idCliente));

            var listEntitys = new List<WidgetClienteMovimentacaoVendaVC>();

            // primeira venda
            var primeiraVenda = new VendaVO();
            // Uses Data and net total, skips cancelled sales and sales with a net total of zero or
            // less, orders by DataHora ascending, passes a count of 1 and takes the first result,
            // or null if there is none.
            primeiraVenda = EntityUtils.GetAll
                <VendaVO>(primeiraVenda, ExpressionList.New(() => primeiraVenda.Data,
                                                            () => primeiraVenda.Atendimento.ValorTotalLiquido),
                          DetachedCriteria.New(() => primeiraVenda.Atendimento.Cliente.Id == cliente.Id,
                                               () => primeiraVenda.Empresa.Id == empresa.Id,
                                               () => primeiraVenda.Estado != PelnoDex.Domain.Enums.Atendimento.VendaEstadoEnum.Cancelada,
                                               () => primeiraVenda.Atendimento.ValorTotalLiquido > 0m),
                          OrderBy.New(() => primeiraVenda.DataHora), 1).FirstOrDefault();
            var widgetPrimeiraVenda = new WidgetClienteMovimentacaoVendaVC();
            widgetPrimeiraVenda.Titulo = "Primeira Venda";
            // When no qualifying sale exists, the row keeps only its title, and its date and value
            // stay at their defaults.
            if (primeiraVenda != null)
            {
                // The date is formatted as text because the DataQuantidade column holds a date in
                // some rows and a count in others.
                widgetPrimeiraVenda.DataQuantidade = primeiraVenda.Data.ToString("dd/MM/yyyy");
                widgetPrimeiraVenda.Valor = primeiraVenda.Atendimento.ValorTotalLiquido;
            }
            listEntitys.Add(widgetPrimeiraVenda);

            // ultima venda
            var ultimaVenda = new VendaVO();
            // Same filters as the first-sale query, but ordered by DataHora descending, so the
            // most recent sale comes first.
            ultimaVenda = EntityUtils.GetAll
                <VendaVO>(ultimaVenda, ExpressionList.New(() => ultimaVenda.Data,
                                                          () => ultimaVenda.Atendimento.ValorTotalLiquido),
                          DetachedCriteria.New(() => ultimaVenda.Atendimento.Cliente.Id == cliente.Id,
                                               () => ultimaVenda.Empresa.Id == empresa.Id,
                                               () => ultimaVenda.Estado != PelnoDex.Domain.Enums.Atendimento.VendaEstadoEnum.Cancelada,
                                               () => ultimaVenda.Atendimento.ValorTotalLiquido > 0m),
                          OrderByDesc.New(() => ultimaVenda.DataHora), 1).FirstOrDefault();
            var widgetUltimaVenda = new WidgetClienteMovimentacaoVendaVC();
            if (ultimaVenda != null)
            {
                widgetUltimaVenda.DataQuantidade = ultimaVenda.Data.ToString("dd/MM/yyyy");
                widgetUltimaVenda.Valor = ultimaVenda.Atendimento.ValorTotalLiquido;
            }
            widgetUltimaVenda.Titulo = "Última";
            listEntitys.Add(widgetUltimaVenda);

            // maior venda
            var maiorVenda = new VendaVO();
            // Ordered by net total descending; when several sales tie, which one's date is shown
            // depends on the query's secondary order, which is not set here.
            maiorVenda = EntityUtils.GetAll
                <VendaVO>(maiorVenda, ExpressionList.New(() => maiorVenda.Data,
                                                         () => maiorVenda.Atendimento.ValorTotalLiquido),
                          DetachedCriteria.New(() => maiorVenda.Atendimento.Cliente.Id == cliente.Id,
                                               () => maiorVenda.Empresa.Id == empresa.Id,
                                               () => maiorVenda.Estado != PelnoDex.Domain.Enums.Atendimento.VendaEstadoEnum.Cancelada,
                                               () => maiorVenda.Atendimento.ValorTotalLiquido > 0m),
                          OrderByDesc.New(() => maiorVenda.Atendimento.ValorTotalLiquido), 1).FirstOrDefault();
            var widgetMaiorVenda = new WidgetClienteMovimentacaoVendaVC();
            if (maiorVenda != null)
            {
                widgetMaiorVenda.DataQuantidade = maiorVenda.Data.ToString("dd/MM/yyyy");
                widgetMaiorVenda.Valor = maiorVenda.Atendimento.ValorTotalLiquido;
            }
            widgetMaiorVenda.Titulo = "Maior";
            listEntitys.Add(widgetMaiorVenda);

            // menor venda
            var menorVenda = new VendaVO();
            // Ordered by net total ascending. Because of the positive-value filter, zero-valued
            // sales never count as the smallest sale.
            menorVenda = EntityUtils.GetAll
                <VendaVO>(menorVenda, ExpressionList.New(() => menorVenda.Data,
                                                         () => menorVenda.Atendimento.ValorTotalLiquido),
                          DetachedCriteria.New(() => menorVenda.Atendimento.Cliente.Id == cliente.Id,
                                               () => menorVenda.Empresa.Id == empresa.Id,
                                               () => menorVenda.Estado != PelnoDex.Domain.Enums.Atendimento.VendaEstadoEnum.Cancelada,
                                               () => menorVenda.Atendimento.ValorTotalLiquido > 0m),
                          OrderBy.New(() => menorVenda.Atendimento.ValorTotalLiquido), 1).FirstOrDefault();
            var widgetMenorVenda = new WidgetClienteMovimentacaoVendaVC();
            if (menorVenda != null)
            {
                widgetMenorVenda.DataQuantidade = menorVenda.Data.ToString("dd/MM/yyyy");
                widgetMenorVenda.Valor = menorVenda.Atendimento.ValorTotalLiquido;
            }
            widgetMenorVenda.Titulo = "Menor";
            listEntitys.Add(widgetMenorVenda);

            // calcula quantidade de venda
            var quantidadeVenda = new VendaVO();
            // Unlike the four queries above, this one has no positive-value filter, so sales with
            // a zero net total still count and pull the average down. It also requires an
            // Atendimento to exist.
            var vendas = EntityUtils.GetAll
                <VendaVO>(quantidadeVenda, ExpressionList.New(() => quantidadeVenda.Atendimento.ValorTotalLiquido),
                          DetachedCriteria.New(() => quantidadeVenda.Atendimento.Cliente.Id == cliente.Id,
                                               () => quantidadeVenda.Empresa.Id == empresa.Id,
                                               () => quantidadeVenda.Atendimento != null,
                                               () => quantidadeVenda.Estado != PelnoDex.Domain.Enums.Atendimento.VendaEstadoEnum.Cancelada));
            // Example: net totals of 100, 50 and 0 give qtd 3, total 150 and an average of 50,
            // while the first, last, largest and smallest rows ignore the 0 sale.
            var qtd = vendas.Count();
            var total = vendas.Sum(x => x.Atendimento.ValorTotalLiquido);
            decimal media = 0;
            // Guards against a DivideByZeroException on decimal when the customer has no sales;
            // the average then stays 0.
            if (qtd > 0)
                media = total / qtd;
            var widgetQuantidadeVenda = new WidgetClienteMovimentacaoVendaVC();
            // In this row, DataQuantidade holds the sale count and Valor holds the average rounded
            // to two decimals, for example 100 divided by 3 becomes 33.33.
            widgetQuantidadeVenda.DataQuantidade = FormaterUtils.FormatInteger(qtd);
            widgetQuantidadeVenda.Valor = MathUtils.Round(media, 2);
            widgetQuantidadeVenda.Titulo = "Média";
            listEntitys.Add(widgetQuantidadeVenda);

            // calcula a soma dos valores
            var totalVenda = new VendaVO();
            // Uses the same criteria as the count query, so this total equals the total behind the
            // average above; the sales are fetched again instead of reusing vendas.
            var vendasTotal = EntityUtils.GetAll
                <VendaVO>(totalVenda, ExpressionList.New(() => totalVenda.Atendimento.ValorTotalLiquido),
                          DetachedCriteria.New(() => totalVenda.Atendimento.Cliente.Id == cliente.Id,
                                               () => totalVenda.Empresa.Id == empresa.Id,
                                               () => totalVenda.Atendimento != null,
                                               () => totalVenda.Estado != PelnoDex.Domain.Enums.Atendimento.VendaEstadoEnum.Cancelada));
            var totalValor = vendasTotal.Sum(x => x.Atendimento.ValorTotalLiquido);
            // The last row leaves DataQuantidade empty and shows only the rounded sum.
            var widgetTotalVendas = new WidgetClienteMovimentacaoVendaVC();
            widgetTotalVendas.Valor = MathUtils.Round(totalValor, 2);
            widgetTotalVendas.Titulo = "Valor Total";
            listEntitys.Add(widgetTotalVendas);

            // Copies the rows into a List of IEntity, because List of a derived type cannot be
            // returned as List of IEntity.
            return new List<IEntity>(listEntitys);
        }

        #region Grid

        /// <summary>
        /// Método dispara quando a grid for ser preparada para ser carregada
        /// </summary>
        /// <param name="args">Argumentos do evento</param>
        private void GridConsultaPrepareGrid(ConsultaEventArgs args)
        {
            // cria entidade
            var entityInstance = new WidgetClienteMovimentacaoVendaVC();
            // Configura a grid para uso
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            // The entity type is taken from the instance, so column expressions and row objects
            // use the same class.
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            // The grid is disabled, so it only displays the summary and cannot be interacted with.
            args.GridPanel.Disabled = true;

            // The title column is centered, has a fixed width of 70 and a smaller font.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
            () => entityInstance.Titulo, new ColumnMetaData
            {
                Header = "Descrição",
                Alignment = Ext.Net.Alignment.Center,
                Width = 70,
                Renderer = new CustomTextRenderer
                {
                    FontSize = 11,
                    TextRenderer = new TextRenderer()
                }
            });

            // Plain text column. The values arrive already formatted from FillDataCustom, either
            // as a date or as a count.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
            () => entityInstance.DataQuantidade, new ColumnMetaData
            {
                Header = "Data/Quantidade",
                Alignment = Ext.Net.Alignment.Left,
                Renderer = new CustomTextRenderer
                {
                    TextRenderer = new TextRenderer()
                }
            });

            // The only sortable column; DoubleRenderer formats the value, the average or the total
            // as a number.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
            () => entityInstance.Valor, new ColumnMetaData
            {
                Header = "Valor/Média",
                Alignment = Ext.Net.Alignment.Left,
                Sortable = true,
                Renderer = new CustomTextRenderer
                {
                    TextRenderer = new DoubleRenderer()
                }
            });
        }
        #endregion
    }
}
