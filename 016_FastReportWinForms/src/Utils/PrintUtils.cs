/*
 * Extension methods that print, preview or open a FastReport Report as a PDF. Every public
 * overload fills a PrintArgs object and passes it to the private Print method. That method picks
 * the destination from an explicit DestinoImpressaoTipo, from a selection dialog, or from the
 * Preview flag. It then applies orientation and height settings to all pages. Next, it either
 * exports a PDF and opens it, or renders the pages to images and drives a PrintDocument through
 * PagePrintManager. The images are disposed and their files deleted in a finally block once the
 * modal preview or the print calls return.
 */
using FastReport.Common.Utils;
using FastReport.Export.Image;
using FastReport.WinForms.Enums;
using FastReport.WinForms.Forms;
using Veltatec.Base.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace FastReport.WinForms.Utils
{
    public static class PrintUtils
    {
        /// <summary>
        /// A null owner makes dialogs fall back to the first open form.
        /// </summary>
        public static bool Preview(this Report report, string printerName, bool unlimitedHeight = false)
        {
            return report.Preview((IWin32Window)null, printerName, unlimitedHeight);
        }

        public static bool Preview(this Report report, IWin32Window owner, string printerName, bool unlimitedHeight = false)
        {
            var args = new PrintArgs
            {
                Report = report,
                PrinterName = printerName,
                Preview = true,
                UnlimitedHeight = unlimitedHeight
            };

            return Print(owner, args);
        }

        public static bool Print(this Report report, string printerName, bool unlimitedHeight = false, short copias = 1, bool showDialog = false)
        {
            return report.Print((IWin32Window)null, printerName, unlimitedHeight, copias, showDialog);
        }

        public static bool Print(this Report report, IWin32Window owner, string printerName, bool unlimitedHeight = false, short copias = 1, bool showDialog = false)
        {
            var args = new PrintArgs
            {
                Report = report,
                PrinterName = printerName,
                ShowDialog = showDialog,
                Copies = copias,
                UnlimitedHeight = unlimitedHeight
            };

            return Print(owner, args);
        }

        public static bool Print(this Report report, string printerName, bool unlimitedHeight, DestinoImpressaoTipo destinoImpressaoTipo, short copias = 1)
        {
            return report.Print((IWin32Window)null, printerName, unlimitedHeight, destinoImpressaoTipo, copias);
        }

        public static bool Print(this Report report, IWin32Window owner, string printerName, bool unlimitedHeight, DestinoImpressaoTipo destinoImpressaoTipo, short copias = 1)
        {
            var args = new PrintArgs
            {
                Report = report,
                PrinterName = printerName,
                DestinoImpressaoTipo = destinoImpressaoTipo,
                Copies = copias,
                UnlimitedHeight = unlimitedHeight
            };

            return Print(owner, args);
        }

        /// <summary>
        /// Returns false when the dialog is cancelled or no images are produced; otherwise true,
        /// including when Copies is zero and nothing is printed.
        /// </summary>
        private static bool Print(IWin32Window owner, PrintArgs args)
        {
            var page = args.Report.Pages[0] as ReportPage;
            // The first page's orientation is the default, and the dialog can still change it.
            args.Landscape = page.Landscape;

            IDictionary<string, Image> imagesDict;

            // An explicit destination takes precedence over any Preview or ShowDialog flag: Tela
            // means preview, Pdf means PDF, and any other value means direct printing.
            if (args.DestinoImpressaoTipo.HasValue)
            {
                args.Preview = args.DestinoImpressaoTipo == DestinoImpressaoTipo.Tela;
                args.Pdf = args.DestinoImpressaoTipo == DestinoImpressaoTipo.Pdf;
            }
            else if (args.ShowDialog)
            {
                var frmArgs = new DestinoImpressaoArgs
                {
                    Impressora = args.PrinterName,
                    Paisagem = args.Landscape
                };

                var show = FrmSelecionaDestinoImpressao.SelecionarDestinoImpressao(FormUtils.GetOwnerForm(owner), frmArgs, out var frmResult);
                if (!show)
                {
                    return false;
                }

                args.PrinterName = frmResult.Impressora;
                args.Preview = frmResult.DestinoImpressaoTipo == DestinoImpressaoTipo.Tela;
                args.Pdf = frmResult.DestinoImpressaoTipo == DestinoImpressaoTipo.Pdf;
                args.Landscape = frmResult.Paisagem;
            }

            // The chosen orientation is applied to every page, so one choice rotates the whole
            // report.
            foreach (ReportPage reportPage in args.Report.Pages)
            {
                reportPage.Landscape = args.Landscape;
                reportPage.UnlimitedHeight = args.UnlimitedHeight;
            }

            // The PDF route returns before any image export, so no temporary images are created.
            if (args.Pdf)
                return ShowPdf(args.Report);

            // Preview renders PNG and direct printing renders TIFF.
            if (args.Preview || args.Pdf)
                imagesDict = ReportUtils.ExportToImagesAsDictonary(args.Report, ImageExportFormat.Png);
            else
                imagesDict = ReportUtils.ExportToImagesAsDictonary(args.Report, ImageExportFormat.Tiff);

            if (imagesDict == null || imagesDict.Count == 0)
                return false;

            try
            {
                var printDocument = new PrintDocument();
                printDocument.PrinterSettings.PrinterName = args.PrinterName;
                // With zero margins, MarginBounds covers the whole page, so PagePrintManager draws
                // each image edge to edge.
                printDocument.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                printDocument.DefaultPageSettings.Landscape = args.Landscape;
                // StandardPrintController prints without the progress window that PrintDocument
                // shows by default.
                printDocument.PrintController = new StandardPrintController();

                // The paper size is taken from the first image only; later pages are assumed to
                // share its size.
                printDocument.SetPaperSize(page, imagesDict.FirstOrDefault().Value);

                var image = new PagePrintManager(imagesDict);
                printDocument.BeginPrint += image.BeginPrint;
                printDocument.EndPrint += image.EndPrint;
                printDocument.PrintPage += image.PrintPage;

                if (args.Preview)
                    ShowPreview(ref args, printDocument, owner);
                else
                    PrintDocument(ref args, printDocument);
            }
            finally
            {
                // Preview and printing run synchronously, so the images are still needed until
                // this point and are released even if printing throws.
                DeleteleImages(imagesDict);
            }

            return true;
        }

        private static bool ShowPdf(this Report report)
        {
            // An empty or null export returns false, and no file is written.
            var bytes = ReportUtils.ExportToPdf(report);
            if (bytes == null || bytes.Length == 0)
                return false;

            // The PDF goes into a PDFs folder under the current working directory. A GUID name
            // avoids collisions, and the file is left in place after it is opened.
            var directory = Path.Combine(Directory.GetCurrentDirectory(), "PDFs");
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var fileName = System.Guid.NewGuid().ToString();
            var path = Path.Combine(directory, fileName + ".pdf");

            FileUtils.SaveFile(path, bytes);

            // Passing a file path to Process.Start opens the PDF in the application associated
            // with .pdf.
            Process.Start(path);
            return true;
        }

        private static void ShowDialogPreview(this PrintDocument printDocument, Form owner)
        {            
            void ShowPrintPreview()
            {
                using (var dlg = new PrintPreviewDialog())
                {
                    // KeyPreview lets the dialog see key presses before its child controls do, so
                    // the Escape (27) handler below fires wherever the focus is.
                    dlg.KeyPreview = true;

                    // With an owner, the preview takes the owner's client size and is centred on
                    // it; otherwise it opens at 600x800 in the middle of the screen.
                    if (owner != null)
                    {
                        dlg.StartPosition = FormStartPosition.CenterParent;
                        dlg.Width = owner.ClientSize.Width;
                        dlg.Height = owner.ClientSize.Height;
                    }
                    else
                    {
                        dlg.StartPosition = FormStartPosition.CenterScreen;
                        dlg.Width = 600;
                        dlg.Height = 800;
                    }

                    dlg.Document = printDocument;
                    dlg.KeyPress += (sender, e) =>
                    {
                        if (e.KeyChar == 27)
                        {
                            e.Handled = true;
                            dlg.Close();
                        }
                    };

                    dlg.SetIcon(owner);

                    dlg.ShowDialog(owner);
                }
            }

            // When called off the owner's UI thread, the dialog is marshalled onto that thread
            // with Invoke, which blocks until it closes.
            if (owner?.InvokeRequired == true)
            {
                owner.Invoke(new MethodInvoker(ShowPrintPreview));
            }
            else
            {
                ShowPrintPreview();
            }
        }

        /// <summary>
        /// PaperSize takes hundredths of an inch, which is what GetPageSize returns despite the CM
        /// names.
        /// </summary>
        private static void SetPaperSize(this PrintDocument printDocument, ReportPage page, Image image)
        {
            var (pageWidthCM, pageHeightCM) = GetPageSize(image);

            printDocument.DefaultPageSettings.PaperSize = new PaperSize("Custom", pageWidthCM, pageHeightCM)
            {
                RawKind = 256
            };
        }

        /// <summary>
        /// The size goes through rounded whole millimetres first. For a 2480x3508 px image at 300
        /// dpi: 2480*25.4/300=209.97 gives 210 mm, then 210/25.4*100=826.8 gives 827; height 297.01
        /// gives 297 mm, which gives 1169.
        /// </summary>
        private static (int pageWidthCM, int pageHeightCM) GetPageSize(Image image)
        {
            var pageWidthMM = Convert.ToInt32(image.Width * 25.4 / image.HorizontalResolution);
            var pageHeightMM = Convert.ToInt32(image.Height * 25.4 / image.VerticalResolution);

            var pageWidthCM = Convert.ToInt32(pageWidthMM / 25.4 * 100);
            var pageHeightCM = Convert.ToInt32(pageHeightMM / 25.4 * 100);
            return (pageWidthCM, pageHeightCM);
        }

        /// <summary>
        /// The dictionary keys are treated as the image file paths. Disposing comes first so the
        /// file is no longer held open, and each step swallows its own exception so one failure
        /// doesn't stop the rest.
        /// </summary>
        private static void DeleteleImages(IDictionary<string, Image> imagesDict)
        {
            if (imagesDict == null || imagesDict.Count == 0)
                return;

            foreach (var imageData in imagesDict)
            {
                try
                {
                    imageData.Value.Dispose();
                }
                catch { }

                try
                {
                    File.Delete(imageData.Key);
                }
                catch { }
            }
        }

        private static Form GetOwnerForm(IWin32Window owner)
        {
            return FormUtils.GetOwnerForm(owner);
        }

        private static void PrintDocument(ref PrintArgs args, PrintDocument printDocument)
        {
            // Each copy is a separate Print call with the printer's copy count held at 1.
            // BeginPrint resets the page counter every time.
            printDocument.PrinterSettings.Copies = 1;

            for (int i = 0; i < args.Copies; i++)
            {
                printDocument.Print();
            }
        }

        private static void ShowPreview(ref PrintArgs args, PrintDocument printDocument, IWin32Window owner)
        {
            // Here the copy count goes into the printer settings, so a print started from the
            // preview dialog uses it.
            printDocument.PrinterSettings.Copies = args.Copies;
            printDocument.ShowDialogPreview(GetOwnerForm(owner));
        }
    }
}
