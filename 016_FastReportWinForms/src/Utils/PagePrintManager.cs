/*
 * Feeds pre-rendered page images to a PrintDocument, one image per page, in the dictionary's
 * enumeration order. Its three handlers are meant to be attached to BeginPrint, PrintPage and
 * EndPrint. The page counter is reset at both the start and the end of a job, so one instance can
 * serve repeated print runs, such as several copies or a preview followed by printing.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;

namespace FastReport.WinForms.Utils
{
    public class PagePrintManager
    {
        private int currentPageIndex;
        private readonly IDictionary<string, Image> imagesDict;

        public PagePrintManager(IDictionary<string, Image> imagesDict)
        {
            this.imagesDict = imagesDict;
            this.currentPageIndex = 0;
        }

        public void BeginPrint(object sender, PrintEventArgs e)
        {
            currentPageIndex = 0;
        }

        /// <summary>
        /// Each image is stretched to MarginBounds, and HasMorePages stays true until the last
        /// image is drawn; an empty dictionary prints nothing.
        /// </summary>
        public void PrintPage(object sender, PrintPageEventArgs e)
        {
            if (currentPageIndex < imagesDict.Count)
            {
                var pageData = imagesDict.ElementAt(currentPageIndex);
                var image = pageData.Value;

                e.Graphics.DrawImage(image, e.MarginBounds);
                currentPageIndex++;

                e.HasMorePages = currentPageIndex < imagesDict.Count;
            }
        }

        public void EndPrint(object sender, PrintEventArgs e)
        {
            currentPageIndex = 0;
        }
    }
}
