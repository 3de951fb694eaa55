using Veltatec.Common.Utils;
using Veltatec.NFe.Impressao.Utils;
using FastReport;
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using FastReport.Common.Utils;

namespace Veltatec.NFe.Impressao.NFe.FastReports
{
    /// <summary>
    /// Métodos utilitários para o DANFE da NF-e.
    /// </summary>
    public static class DanfeNfe
    {
        #region Constructors

        /// <summary>
        /// Construtor estático, este método é usado para inicializar qualquer dados estáticos, ou para executar uma ação específica que é executada apenas uma vez, antes da primeira instância é criada ou qualquer membro estático é referenciado.
        /// </summary>
        static DanfeNfe()
        {
            try
            {
                // The static constructor runs once per AppDomain. Failures are only logged, so
                // report generation still proceeds with the library defaults.
                ReportUtils.LoadDefaults();
            }
            catch (Exception ex)
            {
                LogUtils.TracerWriteLine(MethodBase.GetCurrentMethod(), "Falha ao carregar padrões: " + ex.Message);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Configura o DANFE da NF-e.
        /// </summary>
        /// <param name="report">Relatório do FastReport.</param>
        /// <param name="xmlDoc">XML da NF-e.</param>
        /// <param name="configuracaoDanfeNfe">Configuração do DANFE da NF-e.</param>
        private static void ConfigureReportDanfeNfe(Report report, XmlDocument xmlDoc, ConfiguracaoDanfeNfe configuracaoDanfeNfe)
        {
            report.RegisterDataXml(xmlDoc, "55");
            // "LogoPicture" must match the picture object name in NFe.frx.
            report.SetLogomarca("LogoPicture", configuracaoDanfeNfe.Logomarca);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Carrega o DANFE da NF-e de acordo com o Layout padrão da empresa e as configurações de emissão e customizações.
        /// </summary>
        /// <param name="xmlDoc">XML da NF-e.</param>
        /// <param name="configuracaoDanfeNfe">Configuração do DANFE da NF-e.</param>
        public static Report LoadReportDanfeNfe(XmlDocument xmlDoc, ConfiguracaoDanfeNfe configuracaoDanfeNfe)
        {
            Report report = new Report();

            // A NFe.frx file in ServerPath overrides the embedded template, so a customised layout
            // can be deployed without rebuilding. Path.Combine throws if ServerPath is null.
            string pathFrx = Path.Combine(configuracaoDanfeNfe.ServerPath, "NFe.frx");
            if (File.Exists(pathFrx))
            {
                report.Load(pathFrx);
            }
            else
            {
                report.Load(ImpressaoResourceUtils.GetDanfe("NFe.FastReports.NFe.frx"));//Carregando relatório de um recurso no Assembly            
            }

            // Configura as opções do report do NFe.
            ConfigureReportDanfeNfe(report, xmlDoc, configuracaoDanfeNfe);

            return report;
        }

        /// <summary>
        /// Gera o DANFE da NF-e no formato PDF em um array de bytes.
        /// </summary>
        /// <param name="xmlDoc">XML da NF-e.</param>
        /// <param name="configuracaoDanfeNfe">Configuração do DANFE da NF-e.</param>
        public static byte[] GerarPdfDanfeNfe(XmlDocument xmlDoc, ConfiguracaoDanfeNfe configuracaoDanfeNfe)
        {
            // Gerar o PDF do DANFE da NF-e de acordo com o Layout padrão da empresa.
            if (string.IsNullOrEmpty(configuracaoDanfeNfe.ServerPath))
            {
                // An empty ServerPath is rejected here, since Path.Combine in LoadReportDanfeNfe
                // would otherwise look in the working directory or fail on null.
                throw new Exception("O diretório padrão da NF-e não pode ser vazio.");
            }

            if (!Directory.Exists(configuracaoDanfeNfe.ServerPath))
            {
                Directory.CreateDirectory(configuracaoDanfeNfe.ServerPath);
            }

            // The report is disposed once the PDF bytes are produced, so callers only get the byte
            // array.
            using (Report report = LoadReportDanfeNfe(xmlDoc, configuracaoDanfeNfe))
            {
                byte[] bytePDF = ReportUtils.ExportToPdf(report);
                return bytePDF;
            }
        }
        #endregion
    }
}
