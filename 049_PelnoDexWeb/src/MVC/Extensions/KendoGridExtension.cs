/*
 * Adds HtmlHelper extensions for Kendo grids on consultation views. ConsultaGrid builds a grid
 * whose columns come from the view model's ColumnData.Columns. Its rows load by Ajax from the
 * action "Read_" plus the grid id on the current controller, fifty to a page, and each row is
 * keyed by its PrimaryKey field. AlignRight applies right alignment to one bound column.
 */
using Kendo.Mvc.UI;
using Kendo.Mvc.UI.Fluent;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using System.Linq.Expressions;
using System.Web.Mvc;
using System.Web.Mvc.Html;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Web.MVC.Extensions
{
    public static class KendoGridExtension
    {
        /// <summary>
        /// Right-aligns both the cells and the header so the title lines up with the values, and
        /// returns the same builder so calls can keep chaining.
        /// </summary>
        public static GridBoundColumnBuilder<object> AlignRight(this GridBoundColumnBuilder<object> columnBuilder)
        {
            columnBuilder
                .HtmlAttributes(new { style = "text-align: right;" })
                .HeaderHtmlAttributes(new { style = "text-align: right;" });
            return columnBuilder;
        }
        
        public static GridBuilder<T> ConsultaGrid<T>(this HtmlHelper<T> htmlHelper, string id) where T : class
        {
            // The controller name from the current route becomes the target of the grid's Ajax
            // read request.
            var controllerName = htmlHelper.ViewContext.Controller.ControllerContext.RouteData.Values["controller"].ToString();
            var controller = htmlHelper.ViewContext.Controller;
            // The model is read dynamically, so the view's model must expose ColumnData.Columns or
            // binding fails at runtime.
            dynamic columnList = ((dynamic)htmlHelper.ViewData.Model).ColumnData.Columns;
            
            return htmlHelper.Kendo().Grid<T>()
                .Name(id)                               
                .Columns(columns =>
                {
                    foreach (ColumnMetaData item in columnList)
                    {
                        var column = (ColumnMetaData)item;
                        string fullPath = ExpressionProcessor.GetFullQualifiedAccessPath(column.Expression);
                        // Drops everything up to and including the first "__", then turns the
                        // remaining "__" into dots; for example "p__Cliente__Nome" becomes
                        // "Cliente.Nome", the property path Kendo binds.
                        fullPath = fullPath.Substring(fullPath.IndexOf("__") +2);
                        fullPath = fullPath.Replace("__", ".");
                        var columnSetting = columns.Bound(fullPath).Title(column.Header);

                        // A width of zero or less leaves the column at the grid's default width.
                        if (column.Width > 0)
                        {
                            columnSetting.Width(column.Width);
                        }
                    }
                })
                .Scrollable()
                .Sortable()
                .Selectable()
                .Navigatable()
                .Pageable(pageable => pageable
                    .Refresh(true)
                    .PageSizes(new int[] { 50, 100, 200, 500, 1000 })
                    .ButtonCount(5)
                    .Input(true)
                    .Messages(messages => messages
                        .First("Primeira")
                        .Previous("Anterior")
                        .Next("Próxima")
                        .Last("Última")
                        .Page("Pág.")
                        .Of("de")
                        .ItemsPerPage("itens por pág.")
                        .Display("{0} - {1} de {2} registro(s)")
                        )
                )
                .Events(events => events
                    .Change("onChange")
                    .DataBound("onDataBound")
                )
                .DataSource(dataSource => dataSource
                        .Ajax()
                        .Read(read => read
                            .Action("Read_" + id, controllerName)
                            .Data("additionalInfo")
                        )
                        .PageSize(50)
                        .Model(m =>
                        {
                            // Rows are identified by the PrimaryKey field, which Kendo uses as the
                            // identity of each row.
                            m.Id("PrimaryKey");                           
                        })
                    );
        }
    
    }
}
