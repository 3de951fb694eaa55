// Stand-in for FastReport's simple PDF export: writes the prepared pages as a PDF of plain text
// lines in Courier, one PDF page per report page.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace FastReport.Export.PdfSimple
{
    public class PDFSimpleExport : ExportBase
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding("iso-8859-1");

        public override void Export(Report report, Stream stream)
        {
            var objetos = new List<string>();
            var paginas = new List<int>();

            // 1 catalog, 2 page tree, 3 font; then a page and its content per report page.
            objetos.Add(null);
            objetos.Add(null);
            objetos.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>");

            foreach (var pagina in report.PreparedPages)
            {
                var largura = Pontos(pagina.WidthMm);
                var altura = Pontos(pagina.HeightMm);
                var conteudo = new StringBuilder();

                conteudo.Append("BT\n/F1 ").Append(Numero(Report.FONTE_PT)).Append(" Tf\n")
                        .Append(Numero(Report.LINHA_PT)).Append(" TL\n")
                        .Append(Numero(Pontos(Report.MARGEM_MM))).Append(' ')
                        .Append(Numero(altura - Pontos(Report.MARGEM_MM) - Report.FONTE_PT)).Append(" Td\n");

                // Each line is drawn as text, with no wrapping or clipping. A line wider than the
                // page runs past its edge, and lines below the bottom margin fall off the page.
                // FastReport's simple export instead puts each page into the PDF as a picture.
                foreach (var linha in pagina.Lines)
                    conteudo.Append('(').Append(Escapar(linha)).Append(") '\n");

                conteudo.Append("ET");

                objetos.Add($"<< /Length {Latin1.GetByteCount(conteudo.ToString())} >>\nstream\n{conteudo}\nendstream");
                objetos.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {Numero(largura)} {Numero(altura)}] " +
                            $"/Resources << /Font << /F1 3 0 R >> >> /Contents {objetos.Count} 0 R >>");
                paginas.Add(objetos.Count);
            }

            objetos[0] = "<< /Type /Catalog /Pages 2 0 R >>";
            objetos[1] = $"<< /Type /Pages /Kids [{string.Join(" ", paginas.ConvertAll(p => p + " 0 R"))}] /Count {paginas.Count} >>";

            var saida = new MemoryStream();
            var deslocamentos = new List<long>();

            Escrever(saida, "%PDF-1.4\n");

            for (var i = 0; i < objetos.Count; i++)
            {
                deslocamentos.Add(saida.Length);
                Escrever(saida, $"{i + 1} 0 obj\n{objetos[i]}\nendobj\n");
            }

            var inicioXref = saida.Length;
            var xref = new StringBuilder($"xref\n0 {objetos.Count + 1}\n0000000000 65535 f \n");

            foreach (var deslocamento in deslocamentos)
                xref.Append(deslocamento.ToString("D10")).Append(" 00000 n \n");

            xref.Append($"trailer\n<< /Size {objetos.Count + 1} /Root 1 0 R >>\nstartxref\n{inicioXref}\n%%EOF\n");
            Escrever(saida, xref.ToString());

            saida.Position = 0;
            saida.CopyTo(stream);
        }

        private static float Pontos(float mm) => mm / 25.4f * 72f;

        private static string Numero(float valor) => valor.ToString("0.##", CultureInfo.InvariantCulture);

        private static string Escapar(string texto)
            => texto.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");

        private static void Escrever(Stream stream, string texto)
        {
            var bytes = Latin1.GetBytes(texto);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
