// Stand-in for FastReport's Report: loads a plain .frx template (pages of bands holding text and
// picture objects), takes data sets and parameters, and lays the text out in prepared pages.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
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

        /// <summary>
        /// Width of a character in report units (pixels at 96 per inch).
        /// </summary>
        internal const float PIXELS_CARACTERE = FONTE_PT * 0.6f * 96f / 72f;

        private static readonly Regex Expressao = new Regex(@"\[([^\[\]]+)\]");

        private readonly Dictionary<string, DataTable> dados = new Dictionary<string, DataTable>(StringComparer.OrdinalIgnoreCase);

        public Report()
        {
            Report = this;
            Dictionary = new Data.Dictionary(this);
        }

        public List<ReportPage> Pages { get; } = new List<ReportPage>();

        /// <summary>
        /// The template's parameters and those set since; [name] in a text gives the value.
        /// </summary>
        public Data.ParameterCollection Parameters { get; } = new Data.ParameterCollection();

        /// <summary>
        /// The template's data connections with their tables.
        /// </summary>
        public Data.Dictionary Dictionary { get; }

        internal List<PreparedPage> PreparedPages { get; private set; }

        /// <summary>
        /// The template file last loaded by name.
        /// </summary>
        public string FileName { get; set; }

        private XDocument modelo;

        public void Load(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
                Load(stream);
            FileName = fileName;
        }

        /// <summary>
        /// Writes the loaded template back with its parameters' descriptions.
        /// </summary>
        public void Save(string fileName)
        {
            foreach (var elemento in modelo.Root.Elements("Dictionary").Elements("Parameter"))
            {
                var parametro = Parameters.FindByName((string)elemento.Attribute("Name"));
                if (parametro != null)
                    elemento.SetAttributeValue("Description", parametro.Description);
            }
            modelo.Save(fileName);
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

            modelo = XDocument.Load(stream);
            var raiz = modelo.Root;
            Parameters.Clear();
            Dictionary.Connections.Clear();

            foreach (var elemento in raiz.Elements("Dictionary").Elements())
            {
                if (elemento.Name.LocalName == "Parameter")
                {
                    Parameters.Add(new Data.Parameter { Report = this, Name = (string)elemento.Attribute("Name"), Expression = (string)elemento.Attribute("Expression"), Description = (string)elemento.Attribute("Description"), DataType = Type.GetType((string)elemento.Attribute("DataType") ?? "System.String") });
                }
                else if (elemento.Name.LocalName.EndsWith("DataConnection"))
                {
                    var conexao = elemento.Name.LocalName == "XmlDataConnection" ? new Data.XmlDataConnection()
                        : elemento.Name.LocalName == "MySqlDataConnection" ? new Data.MySqlDataConnection() : new Data.DataConnectionBase();
                    conexao.Report = this;
                    conexao.Name = (string)elemento.Attribute("Name");
                    conexao.ConnectionString = (string)elemento.Attribute("ConnectionString");
                    conexao.CommandTimeout = (int?)elemento.Attribute("CommandTimeout") ?? 30;
                    foreach (var elementoTabela in elemento.Elements("TableDataSource"))
                    {
                        var tabela = new Data.TableDataSource { Report = this, Name = (string)elementoTabela.Attribute("Name"), SelectCommand = (string)elementoTabela.Attribute("SelectCommand") };
                        foreach (var elementoParametro in elementoTabela.Elements("CommandParameter"))
                            tabela.Parameters.Add(new Data.CommandParameter { Report = this, Name = (string)elementoParametro.Attribute("Name"), Expression = (string)elementoParametro.Attribute("Expression"), DefaultValue = (string)elementoParametro.Attribute("DefaultValue") });
                        conexao.Tables.Add(tabela);
                    }
                    Dictionary.Connections.Add(conexao);
                }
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
                    BandBase banda = elementoBanda.Name.LocalName == "ReportTitleBand" ? new ReportTitleBand()
                        : elementoBanda.Name.LocalName == "PageFooterBand" ? (BandBase)new PageFooterBand() : new BandBase();
                    banda.Height = (float?)elementoBanda.Attribute("Height") ?? 0f;
                    banda.Report = this;
                    banda.Name = (string)elementoBanda.Attribute("Name");
                    banda.DataSource = (string)elementoBanda.Attribute("DataSource");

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

        /// <summary>
        /// Nulls print as they are (empty) rather than as the type's default.
        /// </summary>
        public bool ConvertNulls { get; set; } = true;

        /// <summary>
        /// The data source registered under the name, for a band's DataSource.
        /// </summary>
        public string GetDataSource(string alias)
            => dados.ContainsKey(alias) ? alias : null;

        public void SetParameterValue(string complexName, object value)
        {
            var parametro = GetParameter(complexName);
            if (parametro == null)
                Parameters.Add(parametro = new Data.Parameter { Report = this, Name = complexName });
            parametro.Value = value;
        }

        public Data.Parameter GetParameter(string complexName)
            => Parameters.FindByName(complexName);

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

            foreach (var conexao in Dictionary.Connections)
                conexao.FillTables();

            foreach (var pagina in Pages)
            {
                var largura = pagina.Landscape ? pagina.PaperHeight : pagina.PaperWidth;
                var altura = pagina.Landscape ? pagina.PaperWidth : pagina.PaperHeight;
                var colunas = Math.Max(1, (int)((largura - 2 * MARGEM_MM) / 25.4f * 72f / (FONTE_PT * 0.6f)));
                var linhas = new List<string>();

                foreach (var banda in pagina.Bands.SelectMany(b => b.Child == null ? new[] { b } : new[] { b, b.Child }))
                {
                    var linhasDados = banda.DataSource != null && dados.TryGetValue(banda.DataSource, out var tabela)
                        ? tabela.Rows.Cast<DataRow>().ToList()
                        : new List<DataRow> { null };

                    if (banda is DataBand dataBand)
                        linhasDados = Ordenar(linhasDados, dataBand.Sort);

                    foreach (var linhaDados in linhasDados)
                    {
                        // Objects placed by width print side by side in one line, each in its
                        // own width; the others each in lines of their own.
                        var colocados = banda.Objects.OfType<ReportComponentBase>().Where(o => o.Width > 0 && (o is TextObject || o is LineObject)).ToList();

                        if (colocados.Count > 0)
                        {
                            var linha = new StringBuilder();
                            foreach (var objeto in colocados.OrderBy(o => o.Left))
                            {
                                var caracteres = Math.Max(1, (int)(objeto.Width / PIXELS_CARACTERE));
                                var texto = objeto is TextObject textObject ? Texto(textObject, banda.DataSource, linhaDados) : new string('-', caracteres);
                                texto = texto.Length > caracteres ? texto.Substring(0, caracteres) : texto;
                                linha.Append(objeto is TextObject t && t.HorzAlign == HorzAlign.Right ? texto.PadLeft(caracteres) : texto.PadRight(caracteres)).Append(' ');
                            }
                            linhas.AddRange(Quebrar(linha.ToString().TrimEnd(), colunas));
                            continue;
                        }

                        foreach (var texto in banda.Objects.OfType<TextObject>())
                        {
                            var valor = Texto(texto, banda.DataSource, linhaDados);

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

        /// <summary>
        /// The text with its expressions filled; a text that is one expression prints the value
        /// through the text's format, or its NullValue when there is no value.
        /// </summary>
        private string Texto(TextObject texto, string fonteBanda, DataRow linhaDados)
        {
            var unica = Expressao.Match(texto.Text ?? string.Empty);

            if (unica.Success && unica.Length == texto.Text.Length)
            {
                var valor = Valor(unica.Groups[1].Value, fonteBanda, linhaDados);

                if (valor == null || valor == DBNull.Value)
                    return texto.NullValue ?? string.Empty;

                return texto.Format != null ? texto.Format.FormatValue(valor) : Convert.ToString(valor);
            }

            return Expressao.Replace(texto.Text ?? string.Empty, m => Avaliar(m.Groups[1].Value, fonteBanda, linhaDados));
        }

        private string Avaliar(string expressao, string fonteBanda, DataRow linhaBanda)
            => Convert.ToString(Valor(expressao, fonteBanda, linhaBanda));

        /// <summary>
        /// The rows ordered by the sorts' [table.column] expressions, the first sort first.
        /// </summary>
        private static List<DataRow> Ordenar(List<DataRow> linhas, List<Sort> ordens)
        {
            IOrderedEnumerable<DataRow> ordenadas = null;

            foreach (var ordem in ordens)
            {
                var coluna = ordem.Expression.Trim('[', ']');
                coluna = coluna.Substring(coluna.IndexOf('.') + 1);
                Func<DataRow, object> chave = linha => linha == null || !linha.Table.Columns.Contains(coluna) ? null : linha[coluna];

                ordenadas = ordenadas == null
                    ? (ordem.Descending ? linhas.OrderByDescending(chave) : linhas.OrderBy(chave))
                    : (ordem.Descending ? ordenadas.ThenByDescending(chave) : ordenadas.ThenBy(chave));
            }

            return ordenadas?.ToList() ?? linhas;
        }

        /// <summary>
        /// A total's value: its function over the values of its expression in every row of the
        /// expression's table.
        /// </summary>
        private object Totalizar(Data.Total total)
        {
            var expressao = total.Expression.Trim('[', ']');
            var ponto = expressao.IndexOf('.');

            if (ponto < 0 || !dados.TryGetValue(expressao.Substring(0, ponto), out var tabela))
                return 0m;

            var valores = tabela.Rows.Cast<DataRow>().Select(r => r[expressao.Substring(ponto + 1)]).Where(v => v != DBNull.Value).Select(Convert.ToDecimal).ToList();

            switch (total.TotalType)
            {
                case Data.TotalType.Count: return valores.Count;
                case Data.TotalType.Min: return valores.Count == 0 ? 0m : valores.Min();
                case Data.TotalType.Max: return valores.Count == 0 ? 0m : valores.Max();
                case Data.TotalType.Avg: return valores.Count == 0 ? 0m : valores.Average();
                default: return valores.Sum();
            }
        }

        /// <summary>
        /// The value of an expression outside a band, as a command parameter takes it.
        /// </summary>
        internal object Valor(string expressao)
            => Valor(expressao.Trim('[', ']'), null, null);

        private object Valor(string expressao, string fonteBanda, DataRow linhaBanda)
        {
            var ponto = expressao.IndexOf('.');

            if (ponto < 0)
            {
                var total = Dictionary.Totals.FirstOrDefault(t => t.Name == expressao);
                return total != null ? Totalizar(total) : GetParameter(expressao)?.Value;
            }

            var nomeTabela = expressao.Substring(0, ponto);
            var nomeColuna = expressao.Substring(ponto + 1);

            if (!dados.TryGetValue(nomeTabela, out var tabela) || !tabela.Columns.Contains(nomeColuna))
                return null;

            var linha = string.Equals(nomeTabela, fonteBanda, StringComparison.OrdinalIgnoreCase) && linhaBanda != null
                ? linhaBanda
                : tabela.Rows.Cast<DataRow>().FirstOrDefault();

            return linha?[nomeColuna];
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

        public PrintSettings PrintSettings { get; } = new PrintSettings();

        /// <summary>
        /// Sends the prepared pages to the printer of PrintSettings: their lines of text, each page
        /// ended by a form feed, are written to that path. An unprepared report is prepared first.
        /// </summary>
        public void Print()
        {
            if (PreparedPages == null)
                Prepare();

            File.WriteAllLines(PrintSettings.Printer, PreparedPages.SelectMany(p => p.Lines.Append("\f")));
        }

        /// <summary>
        /// Prints the pages already prepared, as Print does.
        /// </summary>
        public void PrintPrepared()
        {
            Print();
        }

        public void Dispose()
        {
            dados.Clear();
            Parameters.Clear();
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
