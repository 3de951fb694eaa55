/*
 * Stores and reads zipped copies of generated reports in RelatorioImpressaoVO rows, keyed by
 * company, report and the report's query-string key. Each operation has one overload that opens
 * its own entity manager and transaction, and it only wraps a second overload that takes the
 * caller's IEntityManager so the work can join a wider transaction. getReportGuideJS returns a
 * report frame's URL on the client, and GetReportUid pulls the ID value out of such a string.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using FastReport.Web;
using PelnoDex.Domain.Relatorio.Entities;
using System;
using System.Text.RegularExpressions;
using System.Web;
using Veltatec.Data.Framework;

namespace PelnoDex.Web.Util
{
    /// <summary>
    /// Provê métodos de geração e obtenção de relatórios usados no sistema.
    /// </summary>
    public static class ReportLogUtils
    {
        /// <summary>
        /// Obtém o Guid do relatório através da ReportGuide contida nas configurações dos relatórios.
        /// </summary>
        public static string GetReportUid(string reportGuide)
        {
            // Takes the text between the first "ID=" and the next '&' (lazy match), so
            // "page?ID=ab12&x=1" gives "ab12". If ID is missing, or is the last parameter with no
            // '&' after it, nothing matches and indexing [0] throws ArgumentOutOfRangeException.
            var r = new Regex("ID=(.*?)&");
            var guidKey = r.Matches(reportGuide)[0].Groups[1].Value;

            return guidKey;
        }

        /// <summary>
        /// Grava um novo log no relatório no banco.
        /// </summary>
        public static void InsertReportLog(double empresaId, double usuarioId, double relatorioId, string reportGuid, string path, bool isMatricial, string parametros, string impressora)
        {
            // The executed export must still be in the runtime cache under reportGuid, because
            // Cache.Get gives null for an expired or unknown key and reading File would then
            // throw. The file is zipped here, which is why GetReportLog unzips on read.
            var executedReport = (WebExportItem)HttpRuntime.Cache.Get(reportGuid);
            InsertReportLog(empresaId, usuarioId, relatorioId, reportGuid, path, isMatricial, parametros, impressora, CompressUtils.Zip(executedReport.File));
        }

        public static void InsertReportLog(
            double empresaId, double usuarioId, double relatorioId, string reportGuid, string path,
            bool isMatricial, string parametros, string impressora, byte[] relatorioByte)
        {
            // On any exception the transaction is rolled back and the exception is rethrown with
            // its stack intact; the using block disposes the manager in both cases.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(RelatorioImpressaoVO)))
            {
                try
                {
                    em.BeginTransaction();
                    InsertReportLog(em, empresaId, usuarioId, relatorioId, reportGuid, path, isMatricial, parametros, impressora, relatorioByte);
                    em.CommitTransaction();
                }
                catch (Exception)
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Grava um novo log no relatório no banco.
        /// </summary>
        public static void InsertReportLog(
            IEntityManager em,
            double empresaId, double usuarioId, double relatorioId, string reportGuid, string path,
            bool isMatricial, string parametros, string impressora, byte[] relatorioByte)
        {
            var impressaoVo = new RelatorioImpressaoVO();
            impressaoVo.Empresa = empresaId;
            impressaoVo.Relatorio = relatorioId;
            impressaoVo.Usuario = usuarioId;
            impressaoVo.DataHora = DateTime.Now;
            // String fields pass through StrMax with the column limits of 60 for the key and file
            // name and 200 for printer and parameters.
            impressaoVo.ReportQueryStringKey = reportGuid.StrMax(60);
            impressaoVo.Arquivo = relatorioByte;
            // Matrix reports (isMatricial) are recorded as not yet printed, and all other reports
            // are marked printed at once.
            impressaoVo.IsImpresso = !isMatricial;
            impressaoVo.NomeArquivo = path.StrMax(60);
            impressaoVo.Impressora = impressora.StrMax(200);
            impressaoVo.Parametros = parametros.StrMax(200);
            em.Save(impressaoVo);
        }

        /// <summary>
        /// Obtém o log no relatório no banco com o guid informado.
        /// </summary>
        public static byte[] GetReportLog(double empresaId, double relatorioId, string reportGuide)
        {
            // Uses the same own-transaction pattern as the insert wrapper even though it only
            // reads, and returns the file after the commit.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(RelatorioImpressaoVO)))
            {
                try
                {
                    em.BeginTransaction();
                    var arquivo = GetReportLog(em, empresaId, relatorioId, reportGuide);
                    em.CommitTransaction();
                    return arquivo;
                }
                catch (Exception)
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Obtém o log no relatório no banco com o guid informado.
        /// </summary>
        public static byte[] GetReportLog(IEntityManager em, double empresaId, double relatorioId, string reportGuide)
        {
            var impressaoVo = new RelatorioImpressaoVO();

            // Loads only the Arquivo column of the row whose company, report and stored key all
            // equal the given values.
            var log = EntityUtils.GetEntityByCriteria(em, impressaoVo,
                ExpressionList.New(
                    () => impressaoVo.Arquivo
                ),
                DetachedCriteria.New(
                    () => impressaoVo.Empresa == empresaId,
                    () => impressaoVo.Relatorio == relatorioId,
                    () => impressaoVo.ReportQueryStringKey == reportGuide
                )
            );

            // Returns null when no row matches or the row has no file; otherwise it returns the
            // bytes unzipped.
            if (log != null && log.Arquivo != null)
            {
                return log.Arquivo.UnZipToBytes();
            }
            else
                return null;
        }

        /// <summary>
        /// Função javascript que obtém o valor da ReportGuide do iframe do relatório.
        /// </summary>
        public static string getReportGuideJS = @"
            function getReportGuide() {{
                var emb = document.getElementById('{0}');
                if (!emb) {{
                    return '';
                }}

                var reportIFrameUrl = emb.contentDocument.URL;
                if (!reportIFrameUrl) {{
                    return '';
                }}

                return reportIFrameUrl;
            }}
        ";

    }
}
