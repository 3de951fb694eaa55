// Stand-in for Ext.NET 1.x grids: a table of the primary store's records under the column model's headers,
// with its selection models (the selected rows are posted back in a hidden input) and view.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web.UI;

namespace Ext.Net
{
    /// <summary>A column's client-side renderer function.</summary>
    public class ColumnRenderer
    {
        public ColumnRenderer() { }

        /// <summary>A renderer whose function body is the given script.</summary>
        public ColumnRenderer(string handler)
        {
            Handler = handler;
        }

        public string Fn { get; set; }
        public string Handler { get; set; }
    }

    public class ColumnBase
    {
        public string ColumnID { get; set; }
        public string Header { get; set; }
        public string DataIndex { get; set; }
        public int Width { get; set; }
        public bool Hidden { get; set; }
        public bool Sortable { get; set; } = true;
        public bool Fixed { get; set; }
        public bool Editable { get; set; }
        public bool Groupable { get; set; }
        public bool MenuDisabled { get; set; }
        public bool Locked { get; set; }
        public Alignment Align { get; set; }
        public string Css { get; set; }
        public List<ConfigItem> CustomConfig { get; set; } = new List<ConfigItem>();
        public ColumnRenderer Renderer { get; set; } = new ColumnRenderer();
    }

    public class Column : ColumnBase { }

    public class CheckColumn : Column { }

    public class NumberColumn : Column
    {
        public string Format { get; set; }
    }

    public class ImageCommand
    {
        public string CommandName { get; set; }
        public string IconCls { get; set; }
        public string Text { get; set; }
    }

    public class ImageCommandColumn : ColumnBase
    {
        public ItemsCollection<ImageCommand> Commands { get; } = new ItemsCollection<ImageCommand>();
    }

    public class ColumnModel : XControl
    {
        public ItemsCollection<ColumnBase> Columns { get; } = new ItemsCollection<ColumnBase>();

        /// <summary>
        /// Writes nothing here. In Ext.NET the column model goes to the browser as part of the
        /// grid's client-side configuration, while in this stub GridPanel only reads the columns to
        /// build its table.
        /// </summary>
        protected override void Render(HtmlTextWriter writer) { }
    }

    public class GridView : XControl
    {
        public bool ForceFit { get; set; }
        public bool EnableRowBody { get; set; }
        public bool MarkDirty { get; set; } = true;
        public JFunction GetRowClass { get; } = new JFunction();

        /// <summary>
        /// Writes nothing, so ForceFit, EnableRowBody, MarkDirty and GetRowClass change nothing in
        /// this stub, whereas in Ext.NET they shape the client-side grid view.
        /// </summary>
        protected override void Render(HtmlTextWriter writer) { }
    }

    public class LockingGridView : GridView { }

    public class GridViewCollection : ItemsCollection<GridView>
    {
        public GridViewCollection(Control owner) : base(owner) { }

        /// <summary>The grid's view (created on first use).</summary>
        public GridView View
        {
            get
            {
                if (Count == 0)
                {
                    Add(new GridView());
                }
                return Primary;
            }
        }
    }

    public class SelectedRow
    {
        public SelectedRow() { }

        public SelectedRow(string recordID)
        {
            RecordID = recordID;
        }

        public string RecordID { get; set; }
        public int RowIndex { get; set; }
    }

    public class SelectedCell
    {
        public string RecordID { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>A selection model: its selection is posted back in a hidden input named by its UniqueID.</summary>
    public class AbstractSelectionModel : XControl, IPostBackDataHandler
    {
        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, PostedValue);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        protected virtual string PostedValue => "";

        protected virtual void LoadPosted(string value) { }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page?.RegisterRequiresPostBack(this);
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string value = postCollection[postDataKey];
            if (value != null)
            {
                LoadPosted(value);
            }
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }
    }

    /// <summary>The selected rows, posted as their record ids separated by commas.</summary>
    public class RowSelectionModel : AbstractSelectionModel
    {
        public bool SingleSelect { get; set; }

        public List<SelectedRow> SelectedRows { get; } = new List<SelectedRow>();

        public SelectedRow SelectedRow => SelectedRows.FirstOrDefault();

        public string SelectedRecordID => SelectedRow?.RecordID;

        public int SelectedIndex => SelectedRow?.RowIndex ?? -1;

        /// <summary>
        /// Only record ids are posted here, so rows read back after a postback always carry
        /// RowIndex 0 and SelectedIndex reads 0. Ext.NET also posts each selected row's index.
        /// </summary>
        protected override string PostedValue => string.Join(",", SelectedRows.Select(r => r.RecordID));

        protected override void LoadPosted(string value)
        {
            SelectedRows.Clear();
            SelectedRows.AddRange(value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(id => new SelectedRow(id)));
        }

        /// <summary>Replaces the selection with the given rows.</summary>
        public void SetSelection(IEnumerable<SelectedRow> rows)
        {
            List<SelectedRow> copy = rows.ToList();
            SelectedRows.Clear();
            SelectedRows.AddRange(copy);
        }

        public void ClearSelections()
        {
            SelectedRows.Clear();
            X.AddScript(ClientID + ".clearSelections();");
        }

        public void SelectById(string id)
        {
            SelectedRows.Add(new SelectedRow(id));
            X.AddScript(ClientID + ".selectById(" + JSON.Serialize(id) + ");");
        }

        public void DeselectRow(int index)
        {
            SelectedRows.RemoveAll(r => r.RowIndex == index);
            X.AddScript(ClientID + ".deselectRow(" + index + ");");
        }

        public void SelectFirstRow()
        {
            X.AddScript(ClientID + ".selectFirstRow();");
        }

        public void SelectNext()
        {
            X.AddScript(ClientID + ".selectNext();");
        }
    }

    public class CheckboxSelectionModel : RowSelectionModel
    {
        public bool HideCheckAll { get; set; }
    }

    /// <summary>The selected cell, posted as "record id|column name|value".</summary>
    public class CellSelectionModel : AbstractSelectionModel
    {
        public SelectedCell SelectedCell { get; } = new SelectedCell();

        protected override void LoadPosted(string value)
        {
            string[] parts = value.Split('|');
            SelectedCell.RecordID = parts.ElementAtOrDefault(0);
            SelectedCell.Name = parts.ElementAtOrDefault(1);
            SelectedCell.Value = parts.ElementAtOrDefault(2);
        }
    }

    public class LoadMask
    {
        public bool ShowMask { get; set; }
        public string Msg { get; set; }
    }

    public class KeyBinding
    {
        public bool Ctrl { get; set; }
        public bool Shift { get; set; }
        public List<Key> Keys { get; } = new List<Key>();
        public ComponentListeners Listeners { get; } = new ComponentListeners();
    }

    public class Key
    {
        public KeyCode Code { get; set; }
    }

    public class KeyMap : XControl
    {
        public string Target { get; set; }
        public List<KeyBinding> Bindings { get; } = new List<KeyBinding>();
    }

    public class GridPanel : PanelBase
    {
        public ItemsCollection<Store> Store => store ?? (store = new ItemsCollection<Store>(this));
        private ItemsCollection<Store> store;

        public ColumnModel ColumnModel { get; } = new ColumnModel();

        public ItemsCollection<AbstractSelectionModel> SelectionModel => selectionModel ?? (selectionModel = new ItemsCollection<AbstractSelectionModel>(this));
        private ItemsCollection<AbstractSelectionModel> selectionModel;

        public GridViewCollection View => view ?? (view = new GridViewCollection(this));
        private GridViewCollection view;

        public List<KeyBinding> KeyMap { get; } = new List<KeyBinding>();
        public LoadMask LoadMask { get; } = new LoadMask();
        public string AutoExpandColumn { get; set; }
        public bool StripeRows { get; set; }
        public bool TrackMouseOver { get; set; } = true;
        public bool HideHeaders { get; set; }
        public bool DisableSelection { get; set; }

        public GridView GetView() => View.View;

        public override void Reload()
        {
            X.AddScript(ClientID + ".reload();");
        }

        /// <summary>
        /// Writes the primary store's records as a plain server-side HTML table with no paging,
        /// sorting, editing or column renderers, unlike Ext.NET, which builds the grid in the
        /// browser. Renderer, NumberColumn.Format, Width and Align are ignored, so each cell shows
        /// Convert.ToString of the raw value.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            base.RenderContents(writer);
            List<ColumnBase> columns = ColumnModel.Columns.Where(c => !c.Hidden).ToList();
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
            if (!HideHeaders)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                foreach (ColumnBase column in columns)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Th);
                    writer.WriteEncodedText(column.Header ?? "");
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }
            foreach (Dictionary<string, object> record in Store.Primary?.Records() ?? new List<Dictionary<string, object>>())
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                foreach (ColumnBase column in columns)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    if (column.DataIndex != null && record.TryGetValue(column.DataIndex, out object value))
                    {
                        writer.WriteEncodedText(Convert.ToString(value));
                    }
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }
    }
}
