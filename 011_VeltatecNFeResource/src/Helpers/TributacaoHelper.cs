using Veltatec.Base.Utils;
using Veltatec.NFe.Resource.Utils;

using System;
using System.Data;

namespace Veltatec.NFe.Resource.Helpers
{
    /// <summary>
    /// Helper de tributação para acesso aos dados tabulares embutidos no pacote
    /// Veltatec.NFe.Resource.
    /// </summary>
    public static class TributacaoHelper
    {
        /// <summary>
        /// Obtém descrição, alíquota biodiesel e unidade tributável a partir do código ANP do combustível.
        /// </summary>
        /// <param name="cProdANP">Código ANP do combustível.</param>
        /// <param name="descricao">Descrição do combustível.</param>
        /// <param name="pBio">Percentual de biodiesel.</param>
        /// <param name="uTrib">Unidade tributável do combustível.</param>
        /// <param name="adRemICMS">Alíquota ad rem do ICMS.</param>
        /// <returns><c>true</c> se o registro foi encontrado e os dados carregados; caso contrário, <c>false</c>.</returns>
        public static bool GetCombustivelSujeitoTributacaoMonofasica(string cProdANP, out string descricao, out decimal? pBio, out string uTrib, out decimal? adRemICMS)
        {
            descricao = null;
            pBio = null;
            uTrib = null;
            adRemICMS = null;

            if (string.IsNullOrEmpty(cProdANP))
            {
                return false;
            }

            using (var archive = NFeResourceUtils.GetCombustiveisSujeitosTributacaoMonofasica())
            {
                // The fuel table is pipe-delimited, unlike the comma default used for the rates
                // table.
                var dt = ConvertCsvToDataTable(archive, '|');
                var dv = new DataView(dt)
                {
                    RowFilter = "cProdANP = '" + cProdANP.Replace("'", "''") + "'",
                };
                if (dv.Count == 0)
                {
                    return false;
                }

                // Only the first match is used if the table repeats a code.
                var row = dv[0];
                // Non-alphanumeric characters are stripped from the description before it is
                // returned.
                descricao = StringUtils.OnlyAlphaNumericChars(Convert.ToString(row["Descricao"]));
                // The numbers are parsed with an en-US culture, so the CSV must use a dot decimal
                // separator whatever the machine culture is.
                pBio = Convert.ToDecimal(row["pBio"], CultureUtils.EN_US);
                uTrib = Convert.ToString(row["uTrib"]);
                adRemICMS = Convert.ToDecimal(row["adRemICMS"], CultureUtils.EN_US);
            }

            return true;
        }

        /// <summary>
        /// Obtém as alíquotas de ICMS interno e interestadual a partir de um CSV embutido no pacote.
        /// </summary>
        /// <param name="ufOrigem">UF de origem da operação.</param>
        /// <param name="ufDestino">UF de destino da operação.</param>
        /// <param name="aliquotaFcp">Alíquota de FCP.</param>
        /// <param name="aliquotaIcmsUfDestino">Alíquota interna da UF de destino.</param>
        /// <param name="aliquotaIcmsInterestadualNacional">Alíquota interestadual nacional.</param>
        /// <param name="aliquotaIcmsInterestadualImportada">Alíquota interestadual para importados.</param>
        /// <returns><c>true</c> quando as alíquotas da operação foram carregadas corretamente; caso contrário, <c>false</c>.</returns>
        public static bool GetAliquotas(string ufOrigem, string ufDestino, out decimal aliquotaFcp, out decimal aliquotaIcmsUfDestino, out decimal aliquotaIcmsInterestadualNacional, out decimal aliquotaIcmsInterestadualImportada)
        {
            aliquotaFcp = default;
            aliquotaIcmsUfDestino = default;
            aliquotaIcmsInterestadualNacional = default;
            aliquotaIcmsInterestadualImportada = default;

            DataTable dt;
            using (var archive = NFeResourceUtils.GetAliquotasInternaEInterestadual())
            {
                // The whole table is read into memory and the stream is released before the rows
                // are scanned.
                dt = ConvertCsvToDataTable(archive);
            }

            if (dt.Rows.Count == 0)
            {
                return false;
            }

            // UFs Finais
            var localizouOrigem = false;
            var localizouDestino = false;

            foreach (DataRow row in dt.Rows)
            {
                // Column 0 holds the row's state code, and the other headers are state codes, EX
                // and FCP.
                var uf = Convert.ToString(row[0]);
                if (uf != ufOrigem && uf != ufDestino)
                {
                    continue;
                }

                if (uf == ufOrigem)
                {
                    decimal aliquota = 0;

                    // The origin row crossed with the destination column gives the interstate
                    // rate, for example row SP, column RJ.
                    if (dt.Columns.Contains(ufDestino) && ConvertibleUtils.TryParse(row[dt.Columns[ufDestino]], out aliquota))
                    {
                        aliquotaIcmsInterestadualNacional = aliquota;
                    }

                    if (dt.Columns.Contains("EX") && ConvertibleUtils.TryParse(row[dt.Columns["EX"]], out aliquota))
                    {
                        aliquotaIcmsInterestadualImportada = aliquota;
                    }

                    if (dt.Columns.Contains("FCP") && ConvertibleUtils.TryParse(row[dt.Columns["FCP"]], out aliquota))
                    {
                        aliquotaFcp = aliquota;
                    }

                    localizouOrigem = true;
                }
                if (uf == ufDestino)
                {
                    decimal aliquota = 0;
                    // The destination row crossed with its own column gives that state's internal
                    // rate.
                    if (dt.Columns.Contains(ufDestino) && ConvertibleUtils.TryParse(row[dt.Columns[ufDestino]], out aliquota))
                    {
                        aliquotaIcmsUfDestino = aliquota;
                    }

                    localizouDestino = true;
                }

                // Stops scanning as soon as both states are found, even if some of their rates
                // failed to parse.
                if (localizouOrigem && localizouDestino)
                {
                    return true;
                }
            }

            // The fallback requires all three rates to be positive and ignores FCP, so a zero FCP
            // still counts as success.
            return aliquotaIcmsUfDestino > 0 && aliquotaIcmsInterestadualNacional > 0 && aliquotaIcmsInterestadualImportada > 0;
        }

        private static DataTable ConvertCsvToDataTable(System.IO.Stream stream, char delimiter = ',')
        {
            var dataTable = new DataTable();
            using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
            {
                // The first line is the header, and an empty stream yields a table with no columns
                // or rows.
                var headers = reader.ReadLine()?.Split(delimiter);
                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        dataTable.Columns.Add(header.Trim());
                    }

                    while (!reader.EndOfStream)
                    {
                        // The split is plain, so a quoted field containing the delimiter would be
                        // cut in two.
                        var values = reader.ReadLine()?.Split(delimiter);
                        if (values == null)
                        {
                            continue;
                        }

                        var row = dataTable.NewRow();
                        // Extra values beyond the header count are dropped, and missing trailing
                        // values stay DBNull.
                        for (int i = 0; i < values.Length; i++)
                        {
                            if (i < dataTable.Columns.Count)
                            {
                                row[i] = values[i].Trim();
                            }
                        }

                        dataTable.Rows.Add(row);
                    }
                }
            }

            return dataTable;
        }
    }
}
