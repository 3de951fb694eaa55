// Stand-in for FastReport's image export: draws the prepared pages' lines on bitmaps at the
// chosen resolution and saves them in the chosen format, one file per page or all in one image.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace FastReport.Export.Image
{
    public enum ImageExportFormat
    {
        Bmp,
        Png,
        Jpeg,
        Gif,
        Tiff,
        Metafile
    }

    public class ImageExport : ExportBase
    {
        public ImageExportFormat ImageFormat { get; set; } = ImageExportFormat.Jpeg;

        public int Resolution { get; set; } = 96;

        public int JpegQuality { get; set; } = 100;

        /// <summary>
        /// One file per page when exporting to a file name; otherwise the pages are stacked in a
        /// single image.
        /// </summary>
        public bool SeparateFiles { get; set; } = true;

        /// <summary>
        /// Kept for the caller; the pages are saved as ordinary TIFF.
        /// </summary>
        public bool MonochromeTiff { get; set; }

        public EncoderValue MonochromeTiffCompression { get; set; }

        public override void Export(Report report, Stream stream)
        {
            using (var imagem = Desenhar(report.PreparedPages))
                Salvar(imagem, stream);
        }

        public override void Export(Report report, string fileName)
        {
            if (!SeparateFiles)
            {
                base.Export(report, fileName);
                return;
            }

            if (report.PreparedPages == null)
                report.Prepare();

            GeneratedFiles.Clear();

            for (var i = 0; i < report.PreparedPages.Count; i++)
            {
                // The first page keeps the name; the next ones get ".2", ".3" before the extension.
                var arquivo = i == 0 ? fileName : Path.Combine(Path.GetDirectoryName(fileName),
                    $"{Path.GetFileNameWithoutExtension(fileName)}.{i + 1}{Path.GetExtension(fileName)}");

                using (var imagem = Desenhar(new List<PreparedPage> { report.PreparedPages[i] }))
                using (var stream = File.Create(arquivo))
                    Salvar(imagem, stream);

                GeneratedFiles.Add(arquivo);
            }
        }

        private Bitmap Desenhar(IList<PreparedPage> paginas)
        {
            var largura = Pixels(paginas.Max(p => p.WidthMm));
            var alturas = paginas.Select(p => Pixels(p.HeightMm)).ToList();
            var imagem = new Bitmap(largura, alturas.Sum());

            imagem.SetResolution(Resolution, Resolution);

            using (var g = Graphics.FromImage(imagem))
            using (var fonte = new Font(FontFamily.GenericMonospace, Report.FONTE_PT))
            {
                g.Clear(Color.White);

                var topo = 0f;

                for (var i = 0; i < paginas.Count; i++)
                {
                    var y = topo + Pixels(Report.MARGEM_MM);

                    foreach (var linha in paginas[i].Lines)
                    {
                        g.DrawString(linha, fonte, Brushes.Black, Pixels(Report.MARGEM_MM), y);
                        y += Report.LINHA_PT / 72f * Resolution;
                    }

                    topo += alturas[i];
                }
            }

            return imagem;
        }

        private int Pixels(float mm) => (int)(mm / 25.4f * Resolution);

        private void Salvar(Bitmap imagem, Stream stream)
        {
            switch (ImageFormat)
            {
                case ImageExportFormat.Jpeg:
                    var codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == System.Drawing.Imaging.ImageFormat.Jpeg.Guid);
                    var parametros = new EncoderParameters(1);
                    parametros.Param[0] = new EncoderParameter(Encoder.Quality, (long)JpegQuality);
                    imagem.Save(stream, codec, parametros);
                    break;
                case ImageExportFormat.Png:
                    imagem.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    break;
                case ImageExportFormat.Gif:
                    imagem.Save(stream, System.Drawing.Imaging.ImageFormat.Gif);
                    break;
                case ImageExportFormat.Tiff:
                    imagem.Save(stream, System.Drawing.Imaging.ImageFormat.Tiff);
                    break;
                case ImageExportFormat.Metafile:
                    imagem.Save(stream, System.Drawing.Imaging.ImageFormat.Emf);
                    break;
                default:
                    imagem.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
                    break;
            }
        }
    }
}
