// Stand-in for FastReport's report objects: pages, bands, text, line and picture objects of a template.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using FastReport.Format;

namespace FastReport
{
    public class Base
    {
        private static int nomes;

        public string Name { get; set; }

        /// <summary>
        /// The report the object belongs to.
        /// </summary>
        public Report Report { get; internal set; }

        /// <summary>
        /// Names the object after its kind and a running number.
        /// </summary>
        public void CreateUniqueName()
        {
            Name = GetType().Name + System.Threading.Interlocked.Increment(ref nomes);
        }
    }

    /// <summary>
    /// Object placed on a band; measures in report units (pixels).
    /// </summary>
    public class ReportComponentBase : Base
    {
        public float Left { get; set; }
        public float Top { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
    }

    /// <summary>
    /// Page of the template; sizes in millimetres.
    /// </summary>
    public class ReportPage : Base
    {
        public float PaperWidth { get; set; } = 210f;
        public float PaperHeight { get; set; } = 297f;
        public bool Landscape { get; set; }
        public float TopMargin { get; set; }
        public float LeftMargin { get; set; }
        public float RightMargin { get; set; }
        public float BottomMargin { get; set; }

        /// <summary>
        /// Width and height in report units; they set the paper size.
        /// </summary>
        public float Width { get => PaperWidth * Utils.Units.Millimeters; set => PaperWidth = value / Utils.Units.Millimeters; }
        public float Height { get => PaperHeight * Utils.Units.Millimeters; set => PaperHeight = value / Utils.Units.Millimeters; }

        public float WidthInPixels => Width;

        /// <summary>
        /// The page grows to hold all its lines instead of breaking into pages, as on a roll of
        /// receipt paper.
        /// </summary>
        public bool UnlimitedHeight { get; set; }

        /// <summary>
        /// The bands in the order they are printed.
        /// </summary>
        public List<BandBase> Bands { get; } = new List<BandBase>();

        /// <summary>
        /// The band printed first on the page, followed by its child.
        /// </summary>
        public ReportTitleBand ReportTitle
        {
            get => Bands.OfType<ReportTitleBand>().FirstOrDefault();
            set => Trocar(ReportTitle, value, 0);
        }

        /// <summary>
        /// The band printed after the title, over the data.
        /// </summary>
        public ColumnHeaderBand ColumnHeader
        {
            get => Bands.OfType<ColumnHeaderBand>().FirstOrDefault();
            set => Trocar(ColumnHeader, value, ReportTitle == null ? 0 : Bands.IndexOf(ReportTitle) + 1);
        }

        /// <summary>
        /// The band printed after the data.
        /// </summary>
        public ReportSummaryBand ReportSummary
        {
            get => Bands.OfType<ReportSummaryBand>().FirstOrDefault();
            set => Trocar(ReportSummary, value, PageFooter == null ? Bands.Count : Bands.IndexOf(PageFooter));
        }

        /// <summary>
        /// The band printed last on the page.
        /// </summary>
        public PageFooterBand PageFooter
        {
            get => Bands.OfType<PageFooterBand>().FirstOrDefault();
            set => Trocar(PageFooter, value, Bands.Count);
        }

        private void Trocar(BandBase antiga, BandBase nova, int posicao)
        {
            if (antiga != null)
            {
                posicao = Bands.IndexOf(antiga);
                Bands.Remove(antiga);
            }

            if (nova != null)
                Bands.Insert(System.Math.Min(posicao, Bands.Count), nova);
        }
    }

    /// <summary>
    /// Band of a page; with a DataSource it is printed once for each row of that data.
    /// </summary>
    public class BandBase : ReportComponentBase
    {
        public string DataSource { get; set; }

        public List<Base> Objects { get; } = new List<Base>();

        /// <summary>
        /// The band printed right after this one.
        /// </summary>
        public BandBase Child { get; set; }

        public void AddChild(Base child)
            => Objects.Add(child);
    }

    public class ReportTitleBand : BandBase
    {
    }

    public class ColumnHeaderBand : BandBase
    {
    }

    public class ChildBand : BandBase
    {
    }

    public class ReportSummaryBand : BandBase
    {
    }

    public class PageFooterBand : BandBase
    {
    }

    public enum SortOrder
    {
        None,
        Ascending,
        Descending
    }

    /// <summary>
    /// Band that starts a group of rows, in the order of its sort.
    /// </summary>
    public class GroupHeaderBand : BandBase
    {
        public SortOrder SortOrder { get; set; } = SortOrder.Ascending;
    }

    /// <summary>
    /// Band repeated for each row of its data source, in the order of its sorts.
    /// </summary>
    public class DataBand : BandBase
    {
        public List<Sort> Sort { get; } = new List<Sort>();
    }

    /// <summary>
    /// A [table.column] expression the rows are ordered by.
    /// </summary>
    public class Sort
    {
        public Sort(string expression, bool descending)
        {
            Expression = expression;
            Descending = descending;
        }

        public string Expression { get; }
        public bool Descending { get; }
    }

    public enum HorzAlign
    {
        Left,
        Center,
        Right,
        Justify
    }

    public enum VertAlign
    {
        Top,
        Center,
        Bottom
    }

    /// <summary>
    /// Text with [table.column], [parameter] and [total] expressions; a text that is one
    /// expression prints the value through its format, NullValue when there is none.
    /// </summary>
    public class TextObject : ReportComponentBase
    {
        public string Text { get; set; }
        public HorzAlign HorzAlign { get; set; }
        public VertAlign VertAlign { get; set; }
        public Font Font { get; set; }
        public bool CanGrow { get; set; }
        public bool WordWrap { get; set; } = true;
        public bool AutoWidth { get; set; }
        public FormatBase Format { get; set; }
        public string NullValue { get; set; }
    }

    /// <summary>
    /// A horizontal line across its width.
    /// </summary>
    public class LineObject : ReportComponentBase
    {
    }

    public class PictureObject : ReportComponentBase
    {
        public Image Image { get; set; }
    }

    /// <summary>
    /// A value of a report expression.
    /// </summary>
    public struct Variant
    {
        public Variant(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }
}
