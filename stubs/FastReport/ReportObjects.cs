// Stand-in for FastReport's report objects: pages, bands, text and picture objects of a template.
using System.Collections.Generic;
using System.Drawing;

namespace FastReport
{
    public class Base
    {
        public string Name { get; set; }

        /// <summary>
        /// The report the object belongs to.
        /// </summary>
        public Report Report { get; internal set; }
    }

    /// <summary>
    /// Page of the template; sizes in millimetres.
    /// </summary>
    public class ReportPage : Base
    {
        public float PaperWidth { get; set; } = 210f;
        public float PaperHeight { get; set; } = 297f;
        public bool Landscape { get; set; }

        /// <summary>
        /// The page grows to hold all its lines instead of breaking into pages, as on a roll of
        /// receipt paper.
        /// </summary>
        public bool UnlimitedHeight { get; set; }

        internal List<BandBase> Bands { get; } = new List<BandBase>();
    }

    /// <summary>
    /// Band of a page; with a DataSource it is printed once for each row of that data.
    /// </summary>
    public class BandBase : Base
    {
        public string DataSource { get; set; }

        internal List<Base> Objects { get; } = new List<Base>();
    }

    /// <summary>
    /// Text with [table.column] and [parameter] expressions.
    /// </summary>
    public class TextObject : Base
    {
        public string Text { get; set; }
    }

    public class PictureObject : Base
    {
        public Image Image { get; set; }
    }
}
