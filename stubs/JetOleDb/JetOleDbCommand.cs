// Stand-in for the Jet OLEDB provider's command: runs, over the sheets of an Excel file read with
// ExcelDataReader, the one query the NF-e monitor's correction writes (024 FrmCorrecao.AbrirPlanilha):
// SELECT [column], ... FROM [sheet$] WHERE 1=1, then "AND [column] = 'text'" terms or
// "AND ([column] = 'text' OR ...)" groups, then an optional ORDER BY [column], .... The first row
// names the columns (HDR=Yes); a column holding one kind of value keeps its type, a mixed one is
// read as text (IMEX=1). Any other command is refused.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ExcelDataReader;

namespace JetOleDb
{
    public sealed class JetOleDbCommand : DbCommand
    {
        private const string Coluna = @"\[[^\]]+\]";
        private const string Igual = @"\[(?<coluna>[^\]]+)\] = '(?<valor>(?:[^']|'')*)'";

        private static readonly Regex Consulta = new Regex(@"^SELECT (?<colunas>" + Coluna + "(?:, " + Coluna + @")*) FROM \[(?<planilha>[^\]]*)\$\] WHERE 1=1(?<condicoes>.*?)" +
            "(?: ORDER BY (?<ordem>" + Coluna + "(?:, " + Coluna + ")*))?$", RegexOptions.Singleline);

        private static readonly Regex Condicao = new Regex(@"\G AND (?:\(" + Igual + "(?: OR " + Igual + @")*\)|" + Igual + ")");

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbTransaction DbTransaction { get; set; }
        /// <summary>
        /// Parameters is null here, while an OLE DB command always has a collection, so adding a
        /// parameter throws a NullReferenceException.
        /// </summary>
        protected override DbParameterCollection DbParameterCollection => null;

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            var consulta = Consulta.Match(CommandText ?? string.Empty);
            if (!consulta.Success)
                throw new NotSupportedException("The Excel provider stand-in serves only the spreadsheet's own query: " + CommandText);

            // Each AND term: the row holds one of the term's [column] = 'text' pairs.
            var condicoes = new List<List<KeyValuePair<string, string>>>();
            var texto = consulta.Groups["condicoes"].Value;
            var lidos = 0;
            for (var termo = Condicao.Match(texto); termo.Success; termo = termo.NextMatch())
            {
                var colunas = termo.Groups["coluna"].Captures.Cast<Capture>().ToList();
                var valores = termo.Groups["valor"].Captures.Cast<Capture>().ToList();
                condicoes.Add(colunas.Select((c, i) => new KeyValuePair<string, string>(c.Value, valores[i].Value.Replace("''", "'"))).ToList());
                lidos += termo.Length;
            }
            if (lidos != texto.Length)
                throw new NotSupportedException("The Excel provider stand-in serves only equality terms: " + texto);

            var planilha = LerPlanilha(Connection.DataSource, consulta.Groups["planilha"].Value);
            var resultado = planilha.Clone();
            foreach (DataRow row in planilha.Rows)
            {
                // Values are compared as exact, case-sensitive text, with numbers and dates
                // formatted in the current culture. Jet compares text without regard to case.
                if (condicoes.All(termo => termo.Any(par => Texto(row[par.Key]) == par.Value)))
                    resultado.ImportRow(row);
            }

            var view = new DataView(resultado) { Sort = consulta.Groups["ordem"].Value };
            return view.ToTable(false, Nomes(consulta.Groups["colunas"].Value)).CreateDataReader();
        }

        private static string[] Nomes(string lista) => Regex.Matches(lista, Coluna).Cast<Match>().Select(m => m.Value.Trim('[', ']')).ToArray();

        private static string Texto(object valor) => valor is string s ? s : Convert.ToString(valor, CultureInfo.CurrentCulture);

        /// <summary>
        /// The sheet of that name (in any case), its first row naming the columns; empty rows left out.
        /// </summary>
        private static DataTable LerPlanilha(string arquivo, string nome)
        {
            using (var stream = File.Open(arquivo, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    if (!string.Equals(reader.Name, nome, StringComparison.OrdinalIgnoreCase))
                        continue;

                    var linhas = new List<object[]>();
                    while (reader.Read())
                    {
                        var valores = new object[reader.FieldCount];
                        for (var i = 0; i < valores.Length; i++)
                            valores[i] = reader.GetValue(i);
                        if (valores.Any(v => v != null))
                            linhas.Add(valores);
                    }
                    return Tabela(linhas);
                }
                while (reader.NextResult());
            }
            throw new InvalidOperationException($"The file has no sheet '{nome}'.");
        }

        private static DataTable Tabela(List<object[]> linhas)
        {
            var tabela = new DataTable();
            if (linhas.Count == 0)
                return tabela;

            var cabecalho = linhas[0];
            for (var i = 0; i < cabecalho.Length; i++)
            {
                // Every data row decides the column's type here. Jet looks only at the first rows
                // to guess a column's type: eight by default, the TypeGuessRows setting.
                var tipos = linhas.Skip(1).Select(l => l[i]).Where(v => v != null).Select(v => v.GetType()).Distinct().ToList();
                var nome = Convert.ToString(cabecalho[i]);
                tabela.Columns.Add(string.IsNullOrEmpty(nome) ? "F" + (i + 1) : nome, tipos.Count == 1 ? tipos[0] : typeof(string));
            }
            foreach (var linha in linhas.Skip(1))
            {
                tabela.Rows.Add(linha.Select((v, i) => v == null ? DBNull.Value : tabela.Columns[i].DataType == typeof(string) ? Texto(v) : v).ToArray());
            }
            return tabela;
        }

        public override void Cancel() => throw new NotSupportedException();
        public override int ExecuteNonQuery() => throw new NotSupportedException("An Excel file is read only here.");
        public override object ExecuteScalar() => throw new NotSupportedException();
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => throw new NotSupportedException();
    }
}
