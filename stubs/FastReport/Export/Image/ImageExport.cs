// Stand-in for FastReport's image export: draws the prepared pages' lines on bitmaps at the
// chosen resolution and saves them in the chosen format, one file per page or all in one image
// (and, when asked by a setting, their text).
using System;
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

        /// <summary>
        /// The folder named by the environment variable FastReport.TextFolder, when set, also gets
        /// the text of each image drawn (one file per image, named in the order they were drawn),
        /// so what went to a printer as a picture can be read.
        /// </summary>
        private static void GuardarTexto(IList<PreparedPage> paginas)
        {
            var pasta = System.Environment.GetEnvironmentVariable("FastReport.TextFolder");
            if (string.IsNullOrEmpty(pasta))
                return;
            Directory.CreateDirectory(pasta);
            File.WriteAllLines(Path.Combine(pasta, $"{System.DateTime.Now:yyyyMMddHHmmssfffffff}-{System.Guid.NewGuid():N}.txt"), paginas.SelectMany(p => p.Lines));
        }

        private Bitmap Desenhar(IList<PreparedPage> paginas)
        {
            GuardarTexto(paginas);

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

        /// <summary>
        /// The TIFF with the export's resolution in its first directory (X and Y resolution in
        /// dots per inch), which Mono's image library leaves out when it saves one: the directory
        /// is written again at the end with those entries and the header pointed at it.
        /// </summary>
        private byte[] ComResolucao(byte[] tiff)
        {
            var diretorio = BitConverter.ToInt32(tiff, 4);
            var entradas = new List<byte[]>();
            for (var i = 0; i < BitConverter.ToUInt16(tiff, diretorio); i++)
                entradas.Add(tiff.Skip(diretorio + 2 + 12 * i).Take(12).ToArray());
            entradas.RemoveAll(e => BitConverter.ToUInt16(e, 0) == 0x11A || BitConverter.ToUInt16(e, 0) == 0x11B || BitConverter.ToUInt16(e, 0) == 0x128);

            var saida = new MemoryStream();
            var escritor = new BinaryWriter(saida);
            escritor.Write(tiff);
            if (saida.Length % 2 == 1)
                escritor.Write((byte)0);
            var resolucao = (int)saida.Length;
            escritor.Write(Resolution);
            escritor.Write(1);

            byte[] Entrada(ushort etiqueta, ushort tipo, int valor)
                => BitConverter.GetBytes(etiqueta).Concat(BitConverter.GetBytes(tipo)).Concat(BitConverter.GetBytes(1)).Concat(BitConverter.GetBytes(valor)).ToArray();

            entradas.Add(Entrada(0x11A, 5, resolucao));
            entradas.Add(Entrada(0x11B, 5, resolucao));
            entradas.Add(Entrada(0x128, 3, 2));

            var novoDiretorio = (int)saida.Length;
            escritor.Write((ushort)entradas.Count);
            foreach (var entrada in entradas.OrderBy(e => BitConverter.ToUInt16(e, 0)))
                escritor.Write(entrada);
            escritor.Write(0);

            var resultado = saida.ToArray();
            BitConverter.GetBytes(novoDiretorio).CopyTo(resultado, 4);
            return resultado;
        }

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
                    using (var tiff = new MemoryStream())
                    {
                        imagem.Save(tiff, System.Drawing.Imaging.ImageFormat.Tiff);
                        var bytes = ComResolucao(tiff.ToArray());
                        stream.Write(bytes, 0, bytes.Length);
                    }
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
