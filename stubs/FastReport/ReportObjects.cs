// Stand-in for FastReport's report objects: pages, bands, text and picture objects of a template.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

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

        /// <summary>
        /// The band printed first on the page, followed by its child.
        /// </summary>
        public ReportTitleBand ReportTitle
        {
            get => Bands.OfType<ReportTitleBand>().FirstOrDefault();
            set => Trocar(ReportTitle, value, 0);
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
    public class BandBase : Base
    {
        public string DataSource { get; set; }

        internal List<Base> Objects { get; } = new List<Base>();

        /// <summary>
        /// Height in report units (pixels).
        /// </summary>
        public float Height { get; set; }

        /// <summary>
        /// The band printed right after this one.
        /// </summary>
        public BandBase Child { get; set; }
    }

    public class ReportTitleBand : BandBase
    {
    }

    public class PageFooterBand : BandBase
    {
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
