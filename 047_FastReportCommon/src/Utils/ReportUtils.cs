/*
 * Extension helpers for FastReport reports: they load the Brazilian Portuguese locale from an
 * embedded resource and export a report to PDF bytes, to one image, or to several images as a list
 * or a dictionary. Each export calls Prepare first and wraps any failure in an
 * InvalidOperationException built by GetReportErroEx. The image exports call Configure before
 * anything else, because it sets ImageFormat and GetFileExtension reads that value. The
 * multi-image exports write files into a temp folder from GetExportPath, load each file into
 * memory and then delete it.
 */
using Veltatec.Base.Utils;
using FastReport.Export.Image;
using FastReport.Export.PdfSimple;
using FastReport.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;

namespace FastReport.Common.Utils
{
    /// <summary>
    /// Utilidades para Relatórios
    /// </summary>
    public static class ReportUtils
    {
        /// <summary>
        /// Carrega idioma do relatório
        /// </summary>
        public static void LoadDefaults()
        {
            var ass = Assembly.GetExecutingAssembly();
            // The resource name is the assembly name followed by the locale file name, so an
            // assembly named X reads "X.Resources.Portuguese (Brazil).frl".
            string p = ass.GetName().Name + ".Resources.Portuguese (Brazil).frl";
            Stream stream = ResourceUtils.GetResourceStream(ass, p);

            Res.LoadLocale(stream);
        }

        /// <summary>
        /// Cria exceção de erro do relatório
        /// </summary>
        public static InvalidOperationException GetReportErroEx(string msg, Exception ex)
        {
            // The message is "FastReport Error:", a line break, msg followed by ":", another line
            // break, and the messages gathered from ex. The original exception is kept as the
            // inner exception.
            return new InvalidOperationException("FastReport Error:" + StringUtils.NewLine(1) + msg + ":" + StringUtils.NewLine(1) + ExceptionUtils.GetMessages(ex), ex);
        }

        /// <summary>
        /// Exporta para pdf
        /// </summary>
        public static byte[] ExportToPdf(this Report report)
        {
            try
            {
                // The report must be prepared before export, or there are no generated pages to
                // write.
                report.Prepare();

                byte[] dataPdf;
                using (var pdfExport = new PDFSimpleExport())
                {
                    using (var stream = new MemoryStream())
                    {
                        report.Report.Export(pdfExport, stream);
                        // ToArray copies the whole buffer whatever the stream position is, so no
                        // rewind is needed.
                        dataPdf = stream.ToArray();
                    }
                }

                return dataPdf;
            }
            catch (Exception ex)
            {
                // Failures from Prepare, Configure or the export itself all arrive here and are
                // wrapped with the same text.
                throw GetReportErroEx("Falha ao exportar para PDF", ex);
            }
        }

        /// <summary>
        /// Exporta para imagem
        /// </summary>
        public static Image ExportToImage(
            this Report report,
            ImageExportFormat imageExportFormat = ImageExportFormat.Png
        )
        {
            try
            {
                report.Prepare();

                using (var exp = new ImageExport())
                {
                    exp.Configure(report, imageExportFormat);
                    // All pages go into the single memory stream instead of one output file per
                    // page.
                    exp.SeparateFiles = false;

                    // GDI+ requires the source stream to stay open for the life of an Image
                    // made with Image.FromStream, so this memory stream is left to the Image.
                    var ms = new MemoryStream();
                    report.Export(exp, ms);
                    return Image.FromStream(ms);
                }
            }
            catch (Exception ex)
            {
                throw GetReportErroEx("Falha ao exportar para imagem", ex);
            }
        }

        /// <summary>
        /// Exporta para imagem
        /// </summary>
        public static IList<Image> ExportToImages(
            this Report report,
            ImageExportFormat imageExportFormat = ImageExportFormat.Png
        )
        {
            try
            {
                report.Prepare();

                List<Image> images;
                using (var exp = new ImageExport())
                {
                    exp.Configure(report, imageExportFormat);

                    // A new GUID file name keeps separate calls from overwriting each other's
                    // files in the shared temp folder.
                    exp.Export(report, Path.Combine(GetExportPath(), $"{Guid.NewGuid()}.{exp.GetFileExtension()}"));

                    // GeneratedFiles holds the paths of the files the export actually wrote, and
                    // its count presizes the list.
                    images = new List<Image>(exp.GeneratedFiles.Count);
                    foreach (var file in exp.GeneratedFiles)
                    {
                        // The Image keeps its own in-memory stream, which GDI+ may need for the
                        // Image's lifetime, so the file can be removed right after loading.
                        var stream = new MemoryStream(File.ReadAllBytes(file));
                        var image = Image.FromStream(stream);
                        images.Add(image);
                        File.Delete(file);
                    }
                }

                return images;
            }
            catch (Exception ex)
            {
                throw GetReportErroEx("Falha ao exportar para imagem", ex);
            }
        }

        /// <summary>
        /// Exporta para imagem
        /// </summary>
        public static IDictionary<string, Image> ExportToImagesAsDictonary(
            this Report report,
            ImageExportFormat imageExportFormat = ImageExportFormat.Png
        )
        {
            try
            {
                report.Prepare();

                Dictionary<string, Image> images;
                using (var exp = new ImageExport())
                {
                    exp.Configure(report, imageExportFormat);

                    // The file name works as in ExportToImages, with a fresh GUID in the shared
                    // temp folder.
                    exp.Export(report, Path.Combine(GetExportPath(), $"{Guid.NewGuid()}.{exp.GetFileExtension()}"));

                    images = new Dictionary<string, Image>(exp.GeneratedFiles.Count);
                    foreach (var file in exp.GeneratedFiles)
                    {
                        var stream = new MemoryStream(File.ReadAllBytes(file));
                        var image = Image.FromStream(stream);
                        // Keys are the full temp paths, and those files are deleted right after
                        // loading. Add throws if a path repeats, and the catch below wraps that
                        // error.
                        images.Add(file, image);
                        File.Delete(file);
                    }
                }

                return images;
            }
            catch (Exception ex)
            {
                throw GetReportErroEx("Falha ao exportar para imagem", ex);
            }
        }

        private static void Configure(this ImageExport exp, Report report, ImageExportFormat imageExportFormat)
        {
            // Only the first page sets the size. If that page is not a ReportPage, the cast gives
            // null and the next line throws, which the export's catch then wraps.
            var reportPage = report.Pages[0] as ReportPage;
            var wMM = reportPage.PaperWidth;
            var hMM = reportPage.PaperHeight;

            // Resolution drops as the larger paper side grows. A4 at 210×297 mm stays at 300 dpi,
            // 500 mm gives 150, and 900 mm passes both checks and ends at 96.
            var res = 300;
            var mmMax = Math.Max(wMM, hMM);

            if (mmMax > 400f)
                res = 150;

            if (mmMax > 800f)
                res = 96;

            switch (imageExportFormat)
            {
                case ImageExportFormat.Jpeg:
                    exp.ImageFormat = ImageExportFormat.Jpeg;
                    exp.Resolution = res;
                    exp.JpegQuality = 100;
                    break;
                case ImageExportFormat.Png:
                    exp.ImageFormat = ImageExportFormat.Png;
                    exp.Resolution = res;
                    break;
                case ImageExportFormat.Bmp:
                    exp.ImageFormat = ImageExportFormat.Bmp;
                    exp.Resolution = res;
                    break;
                case ImageExportFormat.Gif:
                    exp.ImageFormat = ImageExportFormat.Gif;
                    exp.Resolution = res;
                    break;
                case ImageExportFormat.Tiff:
                    exp.ImageFormat = ImageExportFormat.Tiff;
                    // Maximum tiff resolution
                    exp.Resolution = res > 203 ? 203 : res;
                    // TIFF output is always monochrome with CCITT4 compression, so colour is lost
                    // in this format.
                    exp.MonochromeTiff = true;
                    exp.MonochromeTiffCompression = EncoderValue.CompressionCCITT4;
                    break;
                case ImageExportFormat.Metafile:
                    exp.ImageFormat = ImageExportFormat.Metafile;
                    exp.Resolution = res;
                    break;
                default:
                    // Only the six listed formats are accepted. Any other enum value throws here,
                    // and the caller's catch wraps it.
                    throw new ArgumentOutOfRangeException(nameof(imageExportFormat), imageExportFormat, null);
            }
        }

        private static string GetFileExtension(this ImageExport exp)
        {
            // This reads the format that Configure set, so it has to run after Configure.
            switch (exp.ImageFormat)
            {
                case ImageExportFormat.Jpeg:
                    return "jpg";
                case ImageExportFormat.Tiff:
                    return "tif";
                case ImageExportFormat.Metafile:
                    return "emf";
                default:
                    // Other formats use their lowercase enum name, for example Png gives "png" and
                    // Gif gives "gif".
                    return exp.ImageFormat.ToString().ToLower();
            }
        }

        private static string GetExportPath()
        {
            // One shared folder under the system temp path is used for every call and is created
            // on first need.
            string tempPath = Path.Combine(Path.GetTempPath(), "FastReportTemp");
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }

            return tempPath;
        }
    }
}
