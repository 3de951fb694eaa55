// Stand-in for Ext.NET 1.x stores: the records a grid or combo shows. Data bound to a store is kept as JSON
// (field jsonData); a refresh of the store raises RefreshData with the paging and sort asked for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace Ext.Net
{
    public class RecordField
    {
        public RecordField() { }

        public RecordField(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public string ServerMapping { get; set; }
        public bool IsComplex { get; set; }
    }

    public class JsonReader
    {
        public string IDProperty { get; set; }
        public string IDField => IDProperty;
        public string Root { get; set; } = "data";
        public string TotalProperty { get; set; } = "total";
        public ItemsCollection<RecordField> Fields { get; } = new ItemsCollection<RecordField>();
    }

    public class ReaderCollection : ItemsCollection<JsonReader>
    {
        public JsonReader Reader => Primary;
    }

    public class SortInfo
    {
        public string Field { get; set; }
        public SortDirection Direction { get; set; }
    }

    /// <summary>Where a store reads its data from: the page itself (through RefreshData).</summary>
    public class PageProxy { }

    public class StoreRefreshDataEventArgs : EventArgs
    {
        public StoreRefreshDataEventArgs() { }

        public StoreRefreshDataEventArgs(int start, int limit, string sort, SortDirection dir)
        {
            Start = start;
            Limit = limit;
            Sort = sort;
            Dir = dir;
        }

        public int Start { get; set; }
        public int Limit { get; set; }
        public string Sort { get; set; }
        public SortDirection Dir { get; set; }
        public ParameterCollection Parameters { get; set; } = new ParameterCollection();

        /// <summary>The count of all records, set by the handler for paging.</summary>
        public int Total { get; set; }
    }

    public class StoreBase : XControl
    {
        public delegate void AjaxRefreshDataEventHandler(object sender, StoreRefreshDataEventArgs e);

        private string jsonData;

        public object DataSource { get; set; }

        public ReaderCollection Reader { get; } = new ReaderCollection();
        public ItemsCollection<PageProxy> Proxy { get; } = new ItemsCollection<PageProxy>();
        public ParameterCollection BaseParams { get; } = new ParameterCollection();
        public SortInfo SortInfo { get; } = new SortInfo();
        public bool AutoLoad { get; set; } = true;
        public bool RemoteSort { get; set; }

        /// <summary>The bound records as JSON (an array of objects).</summary>
        public string JsonData
        {
            get => jsonData;
            set => jsonData = value;
        }

        public event AjaxRefreshDataEventHandler RefreshData;

        public override void DataBind()
        {
            base.DataBind();
            jsonData = JSON.Serialize(DataSource is IEnumerable e && !(DataSource is string) ? e.Cast<object>().ToList() : DataSource);
        }

        public void RemoveAll()
        {
            DataSource = null;
            jsonData = null;
            X.AddScript(ClientID + ".removeAll();");
        }

        /// <summary>Raises RefreshData for the page and sort asked for (what a paging toolbar's post back does); a
        /// base parameter the browser evaluates (Raw) arrives posted under its name, as a DirectEvent's does.</summary>
        public int Refresh(int start, int limit, string sort, SortDirection dir)
        {
            StoreRefreshDataEventArgs e = new StoreRefreshDataEventArgs(start, limit, sort, dir) { Parameters = new DirectEventArgs(BaseParams).ExtraParams };
            RefreshData?.Invoke(this, e);
            return e.Total;
        }

        /// <summary>The records as name/value rows.</summary>
        public List<Dictionary<string, object>> Records()
        {
            if (string.IsNullOrEmpty(jsonData))
            {
                return new List<Dictionary<string, object>>();
            }
            return JSON.Deserialize<List<Newtonsoft.Json.Linq.JObject>>(jsonData)
                .Select(o => o.Properties().ToDictionary(p => p.Name, p => (object)p.Value.ToString())).ToList();
        }

        public override void RaisePostBackEvent(string eventArgument)
        {
            // "Refresh:start:limit" asks for a page of records.
            if (eventArgument != null && eventArgument.StartsWith("Refresh:"))
            {
                string[] parts = eventArgument.Split(':');
                Refresh(int.Parse(parts[1]), int.Parse(parts[2]), SortInfo.Field, SortInfo.Direction);
                return;
            }
            base.RaisePostBackEvent(eventArgument);
        }

        protected override void Render(HtmlTextWriter writer) { }
    }

    public class Store : StoreBase { }
}
