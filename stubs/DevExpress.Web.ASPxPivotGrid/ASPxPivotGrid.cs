// Stand-in for the DevExpress ASP.NET pivot grid (ASPxPivotGrid) and its customization control: the grid
// keeps its fields (name, caption, area, visibility, sort order, excluded filter values) in its view state,
// so a post back sees them as the first load left them, and renders its visible fields as a plain HTML
// table, grouped by area; cube data is never read (no OLAP provider here).
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.XtraPivotGrid;

namespace DevExpress.Web.ASPxPivotGrid
{
    public class ASPxPivotGrid : WebControl
    {
        public List<PivotGridField> Fields { get; } = new List<PivotGridField>();

        /// <summary>
        /// The OLAP connection the grid's data would come from.
        /// </summary>
        public string OLAPConnectionString { get; set; }

        /// <summary>
        /// The visible fields' captions, in area order (filter, column, row, data), as the table shows them.
        /// </summary>
        internal string[] Cabecalhos()
        {
            var areas = new[] { PivotArea.FilterArea, PivotArea.ColumnArea, PivotArea.RowArea, PivotArea.DataArea };
            return Fields.Where(f => f.Visible).OrderBy(f => System.Array.IndexOf(areas, f.Area))
                .Select(f => f.Caption ?? f.FieldName).ToArray();
        }

        protected override HtmlTextWriterTag TagKey => HtmlTextWriterTag.Table;

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<tr>");
            foreach (var cabecalho in Cabecalhos())
                writer.Write("<th>" + HttpUtility.HtmlEncode(cabecalho) + "</th>");
            writer.Write("</tr>");
        }

        protected override object SaveViewState()
        {
            return new object[]
            {
                base.SaveViewState(),
                Fields.Select(f => (object)new object[] { f.FieldName, f.Caption, (int)f.Area, f.Visible, (int)f.SortOrder, f.FilterValues.ValuesExcluded }).ToArray()
            };
        }

        protected override void LoadViewState(object savedState)
        {
            var estado = (object[])savedState;
            base.LoadViewState(estado[0]);
            Fields.Clear();
            foreach (object[] campo in (object[])estado[1])
            {
                var field = new PivotGridField
                {
                    FieldName = (string)campo[0],
                    Caption = (string)campo[1],
                    Area = (PivotArea)(int)campo[2],
                    Visible = (bool)campo[3],
                    SortOrder = (PivotSortOrder)(int)campo[4]
                };
                field.FilterValues.ValuesExcluded = (object[])campo[5];
                Fields.Add(field);
            }
        }
    }

    /// <summary>
    /// The list the user would drag the grid's fields from: a plain block here.
    /// </summary>
    public class ASPxPivotCustomizationControl : WebControl
    {
        protected override HtmlTextWriterTag TagKey => HtmlTextWriterTag.Div;
    }
}
