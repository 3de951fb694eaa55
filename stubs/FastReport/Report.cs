// Stand-in for FastReport's Report: loads a plain .frx template (pages of bands holding text and
// picture objects), takes data sets and parameters, and lays the text out in prepared pages.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using FastReport.Export;

namespace FastReport
{
    /// <summary>
    /// A report: the template's pages, the data and parameters given, and once prepared the pages
    /// of text lines the exports write.
    /// </summary>
    public class Report : Base, IDisposable
    {
        internal const float MARGEM_MM = 5f;
        internal const float FONTE_PT = 8f;
        internal const float LINHA_PT = 10f;

        private static readonly Regex Expressao = new Regex(@"\[([^\[\]]+)\]");

        private readonly Dictionary<string, DataTable> dados = new Dictionary<string, DataTable>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, object> parametros = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public Report()
        {
            Report = this;
        }

        public List<ReportPage> Pages { get; } = new List<ReportPage>();

        internal List<PreparedPage> PreparedPages { get; private set; }

        /// <summary>
        /// The connections declared in the template's Dictionary element.
        /// </summary>
        public Data.Dictionary Dictionary { get; } = new Data.Dictionary();

        /// <summary>
        /// The parameters declared in the template's Dictionary element.
        /// </summary>
        public List<Data.Parameter> Parameters { get; } = new List<Data.Parameter>();

        public void Load(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
                Load(stream);
        }

        /// <summary>
        /// Reads the template: each ReportPage element with its paper size, each band inside it
        /// (with the DataSource it repeats over) and the TextObject and PictureObject elements of
        /// the bands.
        /// </summary>
        public void Load(Stream stream)
        {
            Pages.Clear();
            PreparedPages = null;

            var raiz = XDocument.Load(stream).Root;

            Dictionary.Connections.Clear();
            Parameters.Clear();
            foreach (var elemento in raiz.Elements("Dictionary").Elements())
            {
                if (elemento.Name.LocalName == "Parameter")
                    Parameters.Add(new Data.Parameter { Report = this, Name = (string)elemento.Attribute("Name"), Expression = (string)elemento.Attribute("Expression") });
                else if (elemento.Name.LocalName.EndsWith("DataConnection"))
                    Dictionary.Connections.Add(new Data.DataConnectionBase { Report = this, Name = (string)elemento.Attribute("Name"), ConnectionString = (string)elemento.Attribute("ConnectionString") });
            }

            foreach (var elementoPagina in raiz.Elements("ReportPage"))
            {
                var pagina = new ReportPage
                {
                    Report = this,
                    Name = (string)elementoPagina.Attribute("Name"),
                    PaperWidth = (float?)elementoPagina.Attribute("PaperWidth") ?? 210f,
                    PaperHeight = (float?)elementoPagina.Attribute("PaperHeight") ?? 297f,
                    Landscape = (bool?)elementoPagina.Attribute("Landscape") ?? false,
                    UnlimitedHeight = (bool?)elementoPagina.Attribute("UnlimitedHeight") ?? false
                };

                foreach (var elementoBanda in elementoPagina.Elements())
                {
                    var banda = new BandBase
                    {
                        Report = this,
                        Name = (string)elementoBanda.Attribute("Name"),
                        DataSource = (string)elementoBanda.Attribute("DataSource")
                    };

                    foreach (var elementoObjeto in elementoBanda.Elements())
                    {
                        if (elementoObjeto.Name.LocalName == "PictureObject")
                            banda.Objects.Add(new PictureObject { Report = this, Name = (string)elementoObjeto.Attribute("Name") });
                        else if (elementoObjeto.Name.LocalName == "TextObject")
                            banda.Objects.Add(new TextObject { Report = this, Name = (string)elementoObjeto.Attribute("Name"), Text = (string)elementoObjeto.Attribute("Text") ?? string.Empty });
                    }

                    pagina.Bands.Add(banda);
                }

                Pages.Add(pagina);
            }
        }

        /// <summary>
        /// Every table of the set becomes a data source under its own name.
        /// </summary>
        public void RegisterData(DataSet data)
        {
            foreach (DataTable tabela in data.Tables)
                dados[tabela.TableName] = tabela;
        }

        public void RegisterData(DataTable data, string name)
            => dados[name] = data;

        public void SetParameterValue(string complexName, object value)
            => parametros[complexName] = value;

        public Base FindObject(string name)
            => Pages.SelectMany(p => p.Bands).SelectMany(b => b.Objects.Prepend((Base)b)).FirstOrDefault(o => o.Name == name);

        /// <summary>
        /// Fills the template: bands with a DataSource are repeated for each of its rows, the
        /// others once; [table.column] gives the column of the band's current row (or of the
        /// table's first row), [name] a parameter. Long lines wrap at the page width and the lines
        /// are split into pages of the paper height.
        /// </summary>
        public bool Prepare()
        {
            PreparedPages = new List<PreparedPage>();

            foreach (var pagina in Pages)
            {
                var largura = pagina.Landscape ? pagina.PaperHeight : pagina.PaperWidth;
                var altura = pagina.Landscape ? pagina.PaperWidth : pagina.PaperHeight;
                var colunas = Math.Max(1, (int)((largura - 2 * MARGEM_MM) / 25.4f * 72f / (FONTE_PT * 0.6f)));
                var linhas = new List<string>();

                foreach (var banda in pagina.Bands)
                {
                    var linhasDados = banda.DataSource != null && dados.TryGetValue(banda.DataSource, out var tabela)
                        ? tabela.Rows.Cast<DataRow>().ToList()
                        : new List<DataRow> { null };

                    foreach (var linhaDados in linhasDados)
                    {
                        foreach (var texto in banda.Objects.OfType<TextObject>())
                        {
                            var valor = Expressao.Replace(texto.Text, m => Avaliar(m.Groups[1].Value, banda.DataSource, linhaDados));

                            foreach (var linha in valor.Replace("\r", string.Empty).Split('\n'))
                                linhas.AddRange(Quebrar(linha, colunas));
                        }
                    }
                }

                var linhasPorPagina = Math.Max(1, (int)((altura - 2 * MARGEM_MM) / 25.4f * 72f / LINHA_PT));

                if (pagina.UnlimitedHeight)
                {
                    var alturaTotal = linhas.Count * LINHA_PT / 72f * 25.4f + 2 * MARGEM_MM;
                    PreparedPages.Add(new PreparedPage(largura, alturaTotal, linhas));
                    continue;
                }

                for (var i = 0; i == 0 || i < linhas.Count; i += linhasPorPagina)
                    PreparedPages.Add(new PreparedPage(largura, altura, linhas.Skip(i).Take(linhasPorPagina).ToList()));
            }

            return PreparedPages.Count > 0;
        }

        private string Avaliar(string expressao, string fonteBanda, DataRow linhaBanda)
        {
            var ponto = expressao.IndexOf('.');

            if (ponto < 0)
                return parametros.TryGetValue(expressao, out var parametro) ? Convert.ToString(parametro) : string.Empty;

            var nomeTabela = expressao.Substring(0, ponto);
            var nomeColuna = expressao.Substring(ponto + 1);

            if (!dados.TryGetValue(nomeTabela, out var tabela) || !tabela.Columns.Contains(nomeColuna))
                return string.Empty;

            var linha = string.Equals(nomeTabela, fonteBanda, StringComparison.OrdinalIgnoreCase) && linhaBanda != null
                ? linhaBanda
                : tabela.Rows.Cast<DataRow>().FirstOrDefault();

            return linha == null ? string.Empty : Convert.ToString(linha[nomeColuna]);
        }

        private static IEnumerable<string> Quebrar(string linha, int colunas)
        {
            if (linha.Length <= colunas)
            {
                yield return linha;
                yield break;
            }

            for (var i = 0; i < linha.Length; i += colunas)
                yield return linha.Substring(i, Math.Min(colunas, linha.Length - i));
        }

        /// <summary>
        /// Writes the prepared pages with the export; an unprepared report is prepared first.
        /// </summary>
        public void Export(ExportBase export, Stream stream)
        {
            if (PreparedPages == null)
                Prepare();

            export.Export(this, stream);
        }

        public void Dispose()
        {
            dados.Clear();
            parametros.Clear();
        }
    }

    /// <summary>
    /// A page ready to export: its size in millimetres and its lines of text.
    /// </summary>
    internal sealed class PreparedPage
    {
        internal PreparedPage(float widthMm, float heightMm, List<string> lines)
        {
            WidthMm = widthMm;
            HeightMm = heightMm;
            Lines = lines;
        }

        internal float WidthMm { get; }
        internal float HeightMm { get; }
        internal List<string> Lines { get; }
    }
}
