using System;
using System.Data;
using System.Data.OleDb;
using System.IO;

using Veltatec.Base.Utils;
using Veltatec.NFe.Business.Utils;



namespace Veltatec.NFe.Business.Helpers
{
    /// <summary>
    /// Looks up fuel and ICMS rate data in spreadsheets that are copied from embedded resources to
    /// disk on first use.
    /// </summary>
    public static class NFeBusinessHelper
    {
        public const int CFOP_COMBUSTIVEL_CONSUMO_OU_USUARIO_FINAL_OUTRA_UF = 5667;
        /// <summary>
        /// Loads the whole result into a DataTable, so the connection and reader are closed before
        /// the caller reads the rows.
        /// </summary>
        private static DataTable GetDataTable(string fileName, string select)
        {
            // HDR=Yes makes the first sheet row the column names; IMEX=1 reads mixed-type columns
            // as text.
            string connectionString = string.Format(@"Provider=Microsoft.Jet.OLEDB.4.0; Data Source={0}; Extended Properties=""Excel 8.0;HDR=Yes; IMEX=1""", fileName);
            // abre a conexao
            using (OleDbConnection conn = new OleDbConnection(connectionString))
            {
                // abre os dados...
                using (OleDbCommand cmd = new OleDbCommand(select, conn))
                {
                    // executa...
                    conn.Open();
                    // carrega o DataTable inteiro...
                    using (OleDbDataReader dr = cmd.ExecuteReader())
                    {
                        // retorna o DataTable completo para descarregar o OleDbDataReader...
                        DataTable dataTable = new DataTable();
                        dataTable.Load(dr);
                        return dataTable;
                    }
                }
            }
        }
        /// <summary>
        /// Returns true only when a row with the given ANP code exists; every out value is reset
        /// first, so on false they are all null.
        /// </summary>
        public static bool GetCombustivelSujeitoTributacaoMonofasica(
            string cProdANP,
            string serverPath,
            out string descricao,
            out decimal? pBio,
            out string uTrib,
            out decimal? adRemICMS)
        {
            descricao = null;
            pBio = null;
            uTrib = null;
            adRemICMS = null;
            // valida se passou o codigo ANP
            if (string.IsNullOrEmpty(cProdANP))
            {
                return false;
            }
            // o codigo ANP deve conter apenas digitos
            foreach (char c in cProdANP)
            {
                // Only digits are allowed because the code is placed unquoted in the query below
                // as a numeric literal.
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }
            // caminho completo
            string root = string.IsNullOrEmpty(serverPath) ? Directory.GetCurrentDirectory() : serverPath;
            // verifica se existe a pasta no server
            string serverDirectory = Path.Combine(root, "Combustivel");
            // cria a pasta caso nao exista...
            if (!Directory.Exists(serverDirectory))
            {
                Directory.CreateDirectory(serverDirectory);
            }
            // caminho do arquivo excel...
            FileInfo fileInfo = new FileInfo(Path.Combine(serverDirectory, NFeResourceUtils.COMBUSTIVEIS_SUJEITOS_TRIBUTACAO_MONOFASICA));
            // verifica se o arquivo existe...
            if (!fileInfo.Exists)
            {
                // copia os dados (resource) para o diretorio da aplicacao
                NFeResourceUtils.SalvarResource(
                    NFeResourceUtils.GetCombustiveisSujeitosTributacaoMonofasica(),
                    fileInfo.FullName);
            }
            // carrega os dados...
            DataTable dt = GetDataTable(fileInfo.FullName, "SELECT * FROM [Dados atuais$] WHERE [cProdANP] = " + cProdANP);
            if (dt.Rows.Count == 0)
            {
                return false;
            }
            // obtem os dados retornados
            DataRow dr = dt.Rows[0];
            descricao = StringUtils.OnlyAlphaNumericChars(Convert.ToString(dr["Descrição"]));
            // pBio and adRemICMS are parsed with pt-BR culture, so text values must use a comma as
            // the decimal separator.
            pBio = Convert.ToDecimal(dr["pBio"], CultureUtils.PT_BR);
            uTrib = dr["uTrib"].ToString();
            adRemICMS = Convert.ToDecimal(dr["adRemICMS"], CultureUtils.PT_BR);
            // ok...
            return true;
        }

        /// <summary>
        /// Same as the overload below, using the current directory as the root.
        /// </summary>
        public static bool GetAliquotasInternaEInterestadual(
            string ufOrigem,
            string ufDestino,
            out decimal aliquotaFcp,
            out decimal aliquotaIcmsUfDestino,
            out decimal aliquotaIcmsInterestadualNacional,
            out decimal aliquotaIcmsInterestadualImportada)
        {
            return GetAliquotasInternaEInterestadual(
                ufOrigem,
                ufDestino,
                null,
                out aliquotaFcp,
                out aliquotaIcmsUfDestino,
                out aliquotaIcmsInterestadualNacional,
                out aliquotaIcmsInterestadualImportada);
        }
        /// <summary>
        /// Rows are states, keyed by the first column; columns are destination states plus EX and
        /// FCP. The origin row gives the interstate rates and FCP, and the destination row's own
        /// column gives its internal rate.
        /// </summary>
        public static bool GetAliquotasInternaEInterestadual(
            string ufOrigem,
            string ufDestino,
            string serverPath,
            out decimal aliquotaFcp,
            out decimal aliquotaIcmsUfDestino,
            out decimal aliquotaIcmsInterestadualNacional,
            out decimal aliquotaIcmsInterestadualImportada)
        {
            aliquotaFcp = default(decimal);
            aliquotaIcmsUfDestino = default(decimal);
            aliquotaIcmsInterestadualNacional = default(decimal);
            aliquotaIcmsInterestadualImportada = default(decimal);

            // caminho completo
            string root = string.IsNullOrEmpty(serverPath) ? Directory.GetCurrentDirectory() : serverPath;
            // verifica se existe a pasta no server
            string serverDirectory = Path.Combine(root, "EFD");
            // cria a pasta caso nao exista...
            if (!Directory.Exists(serverDirectory))
            {
                Directory.CreateDirectory(serverDirectory);
            }
            // caminho do arquivo excel...
            FileInfo fileInfo = new FileInfo(Path.Combine(serverDirectory, NFeResourceUtils.ALIQUOTAS_INTERNA_E_INTERESTADUAL));
            // verifica se o arquivo existe...
            if (!fileInfo.Exists)
            {
                // copia os dados (resource) para o diretorio da aplicacao
                NFeResourceUtils.SalvarResource(
                    NFeResourceUtils.GetAliquotasInternaEInterestadual(),
                    fileInfo.FullName);
            }

            // carrega os dados...
            DataTable dt = GetDataTable(fileInfo.FullName, "SELECT * FROM [Planilha1$] WHERE 1=1");
            if (dt.Rows.Count == 0)
            {
                return false;
            }

            // enc1 marks the origin row and enc2 the destination row.
            bool enc1 = false, enc2 = false;
            foreach (DataRow dr in dt.Rows)
            {
                // estado (estado row)
                string uf = Convert.ToString(dr[0]);

                // verifica se e o estado de origem ou o estado de destino...
                if (uf != ufOrigem && uf != ufDestino)
                {
                    continue;
                }

                decimal valor;

                // caso seja a UF de Origem...
                if (uf == ufOrigem)
                {
                    // Estado de Destino...
                    if (dt.Columns.Contains(ufDestino) && ConvertibleUtils.TryParse(dr[dt.Columns[ufDestino]], out valor))
                    {
                        aliquotaIcmsInterestadualNacional = valor;
                    }
                    // Estado EX...
                    if (dt.Columns.Contains("EX") && ConvertibleUtils.TryParse(dr[dt.Columns["EX"]], out valor))
                    {
                        aliquotaIcmsInterestadualImportada = valor;
                    }
                    // Estado FCP...
                    if (dt.Columns.Contains("FCP") && ConvertibleUtils.TryParse(dr[dt.Columns["FCP"]], out valor))
                    {
                        aliquotaFcp = valor;
                    }
                    // marca que achou a UF Origem...
                    enc1 = true;
                }
                // caso seja a UF de Destino...
                if (uf == ufDestino)
                {
                    // Estado de Destino...
                    if (dt.Columns.Contains(ufDestino) && ConvertibleUtils.TryParse(dr[dt.Columns[ufDestino]], out valor))
                    {
                        aliquotaIcmsUfDestino = valor;
                    }
                    // marca que achou a UF Destino...
                    enc2 = true;
                }

                // caso tenha encontrado os dois, sai do laco...
                if (enc1 && enc2)
                {
                    return true;
                }
            }

            // verifica se achou...
            return (aliquotaIcmsUfDestino > Decimal.Zero && 
                    aliquotaIcmsInterestadualNacional > Decimal.Zero && 
                    aliquotaIcmsInterestadualImportada > Decimal.Zero);
        }

        /// <summary>
        /// Convert.ToInt32 throws on text that is not a whole number.
        /// </summary>
        public static bool IsCfopDeCombustivel(String cfop)
        {
            return IsCfopDeCombustivel(Convert.ToInt32(cfop));
        }
        public static bool IsCfopDeCombustivel(Int32 cfop)
        {
            switch (cfop)
            {
                // CFOP´s dentro do Estado
                case 5655:
                case 5656:
                case 5659:
                case 5661:
                case 5662:
                case CFOP_COMBUSTIVEL_CONSUMO_OU_USUARIO_FINAL_OUTRA_UF:
                // CFOP´s fora do Estado
                case 6655:
                case 6656:
                case 6661:
                case 6667:
                case 6926:
                // CFOP´s fora do País
                case 1652:
                case 1661:
                case 1662:
                case 1663:
                case 1664: return true;
            }
            return false;
        }
    }
}
