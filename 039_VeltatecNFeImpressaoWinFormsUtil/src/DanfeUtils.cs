using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Veltatec.NFe.Impressao.NFCe;
using Veltatec.NFe.Impressao.NFe;
using FastReport;
using FastReport.Common.Utils;
using FastReport.WinForms.Utils;

namespace Veltatec.NFe.Impressao.WinForms.Utils
{
    /// <summary>
    /// Public entry points show or print the DANFE for NFC-e and NF-e. Each format has a preview
    /// and a print overload, and both funnel into one private method per format.
    /// </summary>
    public static class DanfeUtils
    {
        /// <summary>
        /// Visualiza o DANFE no formato NFC-e.
        /// </summary>
        /// <param name="owner">Janela pai.</param>
        /// <param name="xmlDoc">Xml do documento.</param>
        /// <param name="configuracaoDanfeNfce">Configurações.</param>
        /// <returns><c>true</c> caso o usuário tenha cancelado a busca pela impressora.</returns>
        public static bool VisualizarDanfeNfce(IWin32Window owner, XmlDocument xmlDoc, ConfiguracaoDanfeNfce configuracaoDanfeNfce)
        {
            return ImprimirDanfeNfce(owner, xmlDoc, configuracaoDanfeNfce, true);
        }

        /// <summary>
        /// Imprime o DANFE no formato NFC-e.
        /// </summary>
        /// <param name="xmlDoc">Xml do documento.</param>
        /// <param name="configuracaoDanfeNfce">Configurações.</param>
        /// <returns><c>true</c> caso o usuário tenha cancelado a busca pela impressora.</returns>
        public static bool ImprimirDanfeNfce(XmlDocument xmlDoc, ConfiguracaoDanfeNfce configuracaoDanfeNfce)
        {
            // A null owner is passed because printing without preview opens no window of its own.
            return ImprimirDanfeNfce(null, xmlDoc, configuracaoDanfeNfce, false);
        }

        /// <summary>
        /// Faz a renderização da NFC-e.
        /// </summary>
        private static bool ImprimirDanfeNfce(IWin32Window owner, XmlDocument xmlDoc, ConfiguracaoDanfeNfce configuracaoDanfeNfce, bool isPreview)
        {
            // The working folder is checked before the report is loaded. With an empty path the
            // call fails here, before any XML is read.
            if (string.IsNullOrEmpty(configuracaoDanfeNfce.ServerPath))
            {
                throw new InvalidOperationException("O diretório padrão da NFC-e não deve ser vazio.");
            }

            // CreateDirectory also creates missing parent folders. Calling it on a folder that
            // already exists does not fail.
            if (!Directory.Exists(configuracaoDanfeNfce.ServerPath))
            {
                Directory.CreateDirectory(configuracaoDanfeNfce.ServerPath);
            }

            var impressora = configuracaoDanfeNfce.Impressora;

            try
            {
                // The report is disposed when the using block ends, whether preview or print
                // returns or an error is thrown.
                using (var report = NFCe.FastReports.DanfeNfce.LoadReportDanfeNfce(xmlDoc, configuracaoDanfeNfce))
                {
                    if (isPreview)
                    {
                        // The NFC-e setting UnlimitedHeight is passed through here. The NF-e path
                        // always passes false.
                        return PrintUtils.Preview(report, owner, impressora, configuracaoDanfeNfce.UnlimitedHeight);
                    }

                    // Printing asks for 1 copy, with the final argument set to false.
                    return PrintUtils.Print(report, impressora, configuracaoDanfeNfce.UnlimitedHeight, 1, false);
                }
            }
            catch (Exception ex)
            {
                // Load, preview and print errors are all rethrown wrapped with a format-specific
                // message. The folder checks above sit outside the try, so their exceptions reach
                // the caller unwrapped.
                throw ReportUtils.GetReportErroEx("Falha ao imprimir DANFE NFC-e", ex);
            }
        }

        /// <summary>
        /// Visualiza o DANFE no formato NFe.
        /// </summary>
        /// <param name="owner">Janela pai.</param>
        /// <param name="xmlDoc">Xml do documento.</param>
        /// <param name="configuracaoDanfeNfe">Configurações.</param>
        /// <returns><c>true</c> caso o usuário tenha cancelado a busca pela impressora.</returns>
        public static bool VisualizarDanfeNfe(IWin32Window owner, XmlDocument xmlDoc, ConfiguracaoDanfeNfe configuracaoDanfeNfe)
        {
            return ImprimirDanfeNfe(owner, xmlDoc, configuracaoDanfeNfe, true);
        }

        /// <summary>
        /// Imprime o DANFE no formato NFe.
        /// </summary>
        /// <param name="xmlDoc">Xml do documento.</param>
        /// <param name="configuracaoDanfeNfe">Configurações.</param>
        /// <returns><c>true</c> caso o usuário tenha cancelado a busca pela impressora.</returns>
        public static bool ImprimirDanfeNfe(XmlDocument xmlDoc, ConfiguracaoDanfeNfe configuracaoDanfeNfe)
        {
            return ImprimirDanfeNfe(null, xmlDoc, configuracaoDanfeNfe, false);
        }

        /// <summary>
        /// Imprime o DANFE do NFe.
        /// </summary>
        private static bool ImprimirDanfeNfe(IWin32Window owner, XmlDocument xmlDoc, ConfiguracaoDanfeNfe configuracaoDanfeNfe, bool isPreview)
        {
            if (string.IsNullOrEmpty(configuracaoDanfeNfe.ServerPath))
            {
                throw new InvalidOperationException("O diretório padrão da NF-e não pode ser vazio.");
            }

            if (!Directory.Exists(configuracaoDanfeNfe.ServerPath))
            {
                Directory.CreateDirectory(configuracaoDanfeNfe.ServerPath);
            }

            var impressora = configuracaoDanfeNfe.Impressora;

            try
            {
                using (var report = NFe.FastReports.DanfeNfe.LoadReportDanfeNfe(xmlDoc, configuracaoDanfeNfe))
                {
                    if (isPreview)
                    {
                        return PrintUtils.Preview(report, owner, impressora, false);
                    }

                    // Printing uses the same copy count and flags as NFC-e, but height is never
                    // unlimited.
                    return PrintUtils.Print(report, impressora, false, 1, false);
                }
            }
            catch (Exception ex)
            {
                throw ReportUtils.GetReportErroEx("Falha ao imprimir DANFE NF-e", ex);
            }
        }
    }
}
