// Stand-in for Ext.NET 1.x layouts: a layout is a container that places its items by region, column or
// table cell; here each renders its items as child tags in order.
using System.Web.UI;

namespace Ext.Net
{
    /// <summary>One region of a border layout; its items render in the layout in the order added.</summary>
    public class BorderLayoutRegion
    {
        private readonly ContainerBase owner;

        internal BorderLayoutRegion(ContainerBase owner)
        {
            this.owner = owner;
        }

        public ItemsCollection<Component> Items => owner.Items;
        public bool Split { get; set; }
        public string MarginsSummary { get; set; }
        public bool Collapsible { get; set; }
    }

    public class BorderLayout : ContainerBase
    {
        public BorderLayout()
        {
            North = new BorderLayoutRegion(this);
            South = new BorderLayoutRegion(this);
            East = new BorderLayoutRegion(this);
            West = new BorderLayoutRegion(this);
            Center = new BorderLayoutRegion(this);
        }

        public BorderLayoutRegion North { get; }
        public BorderLayoutRegion South { get; }
        public BorderLayoutRegion East { get; }
        public BorderLayoutRegion West { get; }
        public BorderLayoutRegion Center { get; }
    }

    /// <summary>An item of a layout (a column, a cell); the components written inside it in markup are its items.</summary>
    [ParseChildren(true, "Items")]
    public class LayoutItem : ContainerBase { }

    public class LayoutColumn : LayoutItem { }

    public class ColumnLayout : ContainerBase
    {
        public ItemsCollection<LayoutColumn> Columns => columns ?? (columns = new ItemsCollection<LayoutColumn>(this));
        private ItemsCollection<LayoutColumn> columns;
    }

    public class Cell : LayoutItem
    {
        public string CellCls { get; set; }
        public int RowSpan { get; set; }
        public int ColSpan { get; set; }
    }

    public class TableLayout : ContainerBase
    {
        public ItemsCollection<Cell> Cells
        {
            get => cells ?? (cells = new ItemsCollection<Cell>(this));
            set
            {
                Cells.Clear();
                Cells.AddRange(value);
            }
        }
        private ItemsCollection<Cell> cells;

        public int Columns { get; set; }
    }
}
