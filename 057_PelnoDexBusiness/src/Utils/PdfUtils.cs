/*
 * Concatenates several in-memory PDFs into one PDF byte array, appending their pages in list
 * order.
 */
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System.Collections.Generic;
using System.IO;

namespace PelnoDex.Business.Utils
{
    public static class PdfUtils
    {
        public static byte[] MergePdf(IEnumerable<byte[]> pdfFileList)
        {
            using (PdfDocument outPdf = new PdfDocument())
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    foreach (var file in pdfFileList)
                    {
                        // PdfSharp only allows pages to be copied into another document from a
                        // document opened in Import mode.
                        var targetStream = new MemoryStream(file);
                        using (PdfDocument doc = PdfReader.Open(targetStream, PdfDocumentOpenMode.Import))
                        {
                            CopyPages(doc, outPdf);
                        }
                    }

                    outPdf.Save(ms);
                    return ms.ToArray();
                }
            }
        }

        private static void CopyPages(PdfDocument from, PdfDocument to)
        {
            for (int i = 0; i < from.PageCount; i++)
            {
                // AddPage with a page owned by another document imports a copy into the target.
                to.AddPage(from.Pages[i]);
            }
        }
    }

}
