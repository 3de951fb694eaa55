using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;

namespace PelnoDex.Web.UI.Entity.Controls.Grids
{
    /// <summary>
    /// Search configuration of a page kept as XML (in PageVO.SearchConfig): the entity searched,
    /// its columns, its default order and its filters.
    /// </summary>
    [XmlRoot("SearchConfig")]
    public class SearchConfigXml
    {
        public string EntityFullName { get; set; }

        public string Title { get; set; }

        public string OperationUrl { get; set; }

        public string AutoExpandColumnAccessPath { get; set; }

        /// <summary>
        /// The access path of the key of the entity a row opens (when it is not the searched entity's).
        /// </summary>
        public string PrimaryKeyAccessPath { get; set; }

        public OrderConfigXml OrderConfig { get; set; } = new OrderConfigXml();

        public FieldConfigXml FieldConfig { get; set; } = new FieldConfigXml();

        public FilterConfigXml FilterConfig { get; set; } = new FilterConfigXml();

        public static SearchConfigXml Deserialize(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (SearchConfigXml)new XmlSerializer(typeof(SearchConfigXml)).Deserialize(reader);
            }
        }
    }

    public class OrderConfigXml
    {
        public string DefaultOrder { get; set; }

        public bool Desc { get; set; }
    }

    public class FieldConfigXml
    {
        [XmlArrayItem("Field")]
        public List<FieldXml> Fields { get; set; } = new List<FieldXml>();
    }

    /// <summary>
    /// A grid column: the access path of the entity property it shows, its header and width.
    /// </summary>
    public class FieldXml
    {
        public string AccessPath { get; set; }

        public string Header { get; set; }

        public int Width { get; set; }

        public bool Hidden { get; set; }

        public ColumnMetaData GetColumnMetaData()
        {
            return new ColumnMetaData { Header = Header, Width = Width, Hidden = Hidden };
        }
    }

    public class FilterConfigXml
    {
        [XmlArrayItem("FilterSet")]
        public List<FilterSetXml> FilterSetCollection { get; set; } = new List<FilterSetXml>();

        /// <summary>
        /// The filters that also join the "search all" box.
        /// </summary>
        public FilterSetXml FilterSetAll { get; set; } = new FilterSetXml();
    }

    public class FilterSetXml
    {
        [XmlArrayItem("Filter")]
        public List<FilterXml> Filters { get; set; } = new List<FilterXml>();
    }

    /// <summary>
    /// A filter: the access path filtered, the name of its OperatorEnum member and its label.
    /// </summary>
    public class FilterXml
    {
        public string AccessPath { get; set; }

        public string Operation { get; set; }

        public string Header { get; set; }
    }
}
