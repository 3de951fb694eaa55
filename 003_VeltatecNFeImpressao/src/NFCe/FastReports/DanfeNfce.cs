using Veltatec.Common.Utils;
using Veltatec.NFe.Impressao.Enums;
using Veltatec.NFe.Impressao.Utils;
using FastReport;
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using FastReport.Common.Utils;

namespace Veltatec.NFe.Impressao.NFCe.FastReports
{
    public static class DanfeNfce
    {
        #region Constructors

        /// <summary>
        /// Construtor estático, este método é usado para inicializar qualquer dados estáticos, ou para executar uma ação específica que é executada apenas uma vez, antes da primeira instância é criada ou qualquer membro estático é referenciado.
        /// </summary>
        static DanfeNfce()
        {
            try
            {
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
        /// Configura o DANFE da NFC-e.
        /// </summary>
        /// <param name="report">Relatório do FastReport.</param>
        /// <param name="xmlDoc">XML da NFC-e.</param>
        /// <param name="configuracaoDanfeNfce">Configuração do DANFE da NFC-e.</param>
        private static void ConfigureReportDanfeNfce(Report report, XmlDocument xmlDoc, ConfiguracaoDanfeNfce configuracaoDanfeNfce)
        {
            report.RegisterDataXml(xmlDoc, "65");
            // "poEmitLogo" must match the picture object name in both NFC-e templates.
            report.SetLogomarca("poEmitLogo", configuracaoDanfeNfce.Logomarca);
            // Parameters are passed as strings, so the template has to convert them itself. For
            // example, 2 lines arrive as "2".
            report.SetParameterValue("LinhasEntreCupons", Convert.ToString(configuracaoDanfeNfce.LinhasEntreCupons));
            // bool becomes "1" or "0" through Convert.ToInt32, not "True" or "False", which the
            // template expressions must expect.
            report.SetParameterValue("IsDetalheEmUmaLinha", Convert.ToString(Convert.ToInt32(configuracaoDanfeNfce.IsDetalheEmUmaLinha)));
            report.SetParameterValue("IsDetalheEmUmaLinhaConcatenada", Convert.ToString(Convert.ToInt32(configuracaoDanfeNfce.IsDetalheEmUmaLinhaConcatenada)));
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Carrega o DANFE da NFC-e de acordo com o Layout padrão da empresa e as configurações de emissão e customizações.
        /// </summary>
        /// <param name="xmlDoc">XML da NFC-e.</param>
        /// <param name="configuracaoDanfeNfce">Configuração do DANFE da NFC-e.</param>
        public static Report LoadReportDanfeNfce(XmlDocument xmlDoc, ConfiguracaoDanfeNfce configuracaoDanfeNfce)
        {
            // Any ModeloPapel other than A4 falls back to the narrow template.
            string nomeFrx = configuracaoDanfeNfce.ModeloPapel == ModeloPapelDanfeNfce.A4 ? "NFCe4.2A4.frx" : "NFCe4.2.frx";

            Report report = new Report();

            string pathFrx = Path.Combine(configuracaoDanfeNfce.ServerPath, nomeFrx);
            // A template in ServerPath with the same file name overrides the embedded one, for
            // either paper size.
            if (File.Exists(pathFrx))
            {
                report.Load(pathFrx);
            }
            else
            {
                report.Load(ImpressaoResourceUtils.GetDanfe("NFCe.FastReports." + nomeFrx));//Carregando relatório de um recurso no Assembly         
            }

            // Configura as opções do report do NFCe.
            ConfigureReportDanfeNfce(report, xmlDoc, configuracaoDanfeNfce);

            return report;
        }

        /// <summary>
        /// Gera o DANFE da NFC-e no formato PDF em um array de bytes.
        /// </summary>
        /// <param name="xmlDoc">XML da NFC-e.</param>
        /// <param name="configuracaoDanfeNfce">Configuração do DANFE da NFC-e.</param>
        public static byte[] GerarPdfDanfeNfce(XmlDocument xmlDoc, ConfiguracaoDanfeNfce configuracaoDanfeNfce)
        {
            // Gerar o PDF do DANFE da NFC-e de acordo com o Layout padrão da empresa.
            if (string.IsNullOrEmpty(configuracaoDanfeNfce.ServerPath))
            { 
                // This throws InvalidOperationException, while the NF-e version throws a plain
                // Exception for the same condition, so callers catching by type must handle both.
                throw new InvalidOperationException("O diretório padrão da NFC-e não deve ser vazio.");
            }

            if (!Directory.Exists(configuracaoDanfeNfce.ServerPath))
            {
                Directory.CreateDirectory(configuracaoDanfeNfce.ServerPath);
            }

            using (Report report = LoadReportDanfeNfce(xmlDoc, configuracaoDanfeNfce))
            {
                byte[] bytePDF = ReportUtils.ExportToPdf(report);
                return bytePDF;
            }
        }

        #endregion
    }
}
