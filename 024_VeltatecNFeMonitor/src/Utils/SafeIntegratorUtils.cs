/*
 * Loads the issuing company's record and cleans up its text fields. It derives from that record
 * the release package, the environment and the signing certificate, generates and stores the
 * signed NF-e XML, and prints the NFC-e DANFE. ImprimirDanfeNFe can then hand off to
 * ImprimirDemaisDocumentosNFe, which runs an embedded SQL resource for each enabled extra sale
 * document. Each query's rows and the company table are put into a DataSet, which goes to a print
 * method that extracts the embedded FastReport templates into the DANFE folder and prints them.
 * The methods share no state, and each call gets its data through its parameters or fresh queries.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.NFe.Business;
using Veltatec.NFe.Business.BusinessArgs;
using Veltatec.NFe.Business.Helpers;
using Veltatec.NFe.Client.Helpers;
using Veltatec.NFe.Client.Results;
using Veltatec.NFe.Client.Servicos;
using Veltatec.NFe.Impressao;
using Veltatec.NFe.Impressao.NFCe;
using Veltatec.NFe.Impressao.Utils;
using Veltatec.NFe.Impressao.WinForms.Utils;
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Monitor.Config;
using FastReport;
using FastReport.WinForms.Utils;
using Safe.Business.Operacoes.NotaFiscalPropria;
using Safe.Domain.Entities.Cadastro.Empresa;
using Safe.Domain.Entities.Operacao.NFe;
using System;
using System.Data;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace Veltatec.NFe.Monitor.Utils
{
    public static class SafeIntegratorUtils
    {
        /// <summary>
        /// Returns the lowest-Id company row, or null when the table is empty, after stripping
        /// formatting from the identifiers, phone and address fields.
        /// </summary>
        public static EmpresaSafeVO GetEmitente(IEntityManager em)
        {
            var vo = new EmpresaSafeVO();
            // Only these properties are selected, so any other property of the returned object
            // keeps its default value.
            var expressions = ExpressionList.New(
                () => vo.Id, () => vo.Cnpj, () => vo.Ie, () => vo.InscricaoMunicipal, () => vo.Razao,
                () => vo.Fantasia, () => vo.CEP, () => vo.Endereco, () => vo.Numero, () => vo.Complemento,
                () => vo.Bairro, () => vo.Municipio, () => vo.UF, () => vo.Fone, () => vo.Procon1, () => vo.Procon2,
                () => vo.RegimeTributario, () => vo.ImpostoAproximadoAliquota, () => vo.NfeCertificado,
                () => vo.NfeCertificadoPin, () => vo.NfceToken, () => vo.NfceCsc, () => vo.NFCeVersaoPL,
                () => vo.NFCeAmbiente, () => vo.NFCeImpressora, () => vo.AmbienteNFE, () => vo.NFeVersaoPL,
                () => vo.Email, () => vo.SmtpHost, () => vo.SmtpPort, () => vo.SmtpUserName, () => vo.SmtpPassword,
                () => vo.SmtpEnableSsl, () => vo.ClienteConsumidor, () => vo.FPopular, () => vo.EnviarEmailNFeContabilista,
                () => vo.IntegradorDominio, () => vo.IntegradorDominioIntegracaoKey, () => vo.IntegradorDominioBoxeFile
            );
            // The limit of 1 with ordering by Id means that when several companies exist, only the
            // first one by Id is used as the issuer.
            var emitente = em.Query(vo, expressions, Veltatec.Data.Framework.SqlCommand.OrderBy.NewArray(() => vo.Id), 1).ToArray<EmpresaSafeVO>().FirstOrDefault();
            if (emitente != null)
            {
                // Identifier, postal code and phone are reduced to digits, so a masked value such
                // as "12.345.678/0001-90" becomes "12345678000190".
                emitente.Cnpj = FormaterUtils.FormatString(emitente.Cnpj).OnlyNumericChars();
                emitente.Ie = FormaterUtils.FormatString(emitente.Ie).OnlyNumericChars();
                emitente.Razao = FormaterUtils.FormatString(emitente.Razao).RemoveInvalidChars().OnlyAlphaNumericChars();
                emitente.Fantasia = FormaterUtils.FormatString(emitente.Fantasia).RemoveInvalidChars().OnlyAlphaNumericChars();
                emitente.Endereco = FormaterUtils.FormatString(emitente.Endereco).RemoveInvalidChars().OnlyAlphaNumericChars();
                emitente.CEP = FormaterUtils.FormatString(emitente.CEP).OnlyNumericChars();
                // Numero only has invalid characters removed, unlike the other address fields, so
                // non-alphanumeric characters such as "/" in "S/N" are kept.
                emitente.Numero = FormaterUtils.FormatString(emitente.Numero).RemoveInvalidChars();
                emitente.Complemento = FormaterUtils.FormatString(emitente.Complemento).RemoveInvalidChars().OnlyAlphaNumericChars();
                emitente.Bairro = FormaterUtils.FormatString(emitente.Bairro).RemoveInvalidChars().OnlyAlphaNumericChars();
                emitente.Fone = FormaterUtils.FormatString(emitente.Fone).OnlyNumericChars();
            }
            return emitente;
        }

        /// <summary>
        /// The NF-e version takes priority over the NFC-e version. If both are empty, or the chosen
        /// name does not parse, the highest PacoteLiberacao value is returned. A bad NF-e name
        /// jumps to the catch, so the NFC-e name is not tried.
        /// </summary>
        public static Model.Enums.PacoteLiberacao GetPacoteLiberacao(EmpresaSafeVO emitente)
        {
            try
            {
                if (!emitente.NFeVersaoPL.IsEmpty())
                    return EnumUtils.GetEnumByName<Model.Enums.PacoteLiberacao>(emitente.NFeVersaoPL, true);
                if (!emitente.NFCeVersaoPL.IsEmpty())
                    return EnumUtils.GetEnumByName<Model.Enums.PacoteLiberacao>(emitente.NFCeVersaoPL, true);
            }
            catch (Exception)
            {
            }
            return EnumUtils.GetMax<Model.Enums.PacoteLiberacao>();
        }

        /// <summary>
        /// Unlike GetPacoteLiberacao, the NFC-e setting is checked first here. A value of zero or
        /// less counts as unset, and an unmapped value or the absence of both settings yields
        /// Producao.
        /// </summary>
        public static Model.Enums.TipoAmbiente GetAmbiente(EmpresaSafeVO emitente)
        {
            try
            {
                if (emitente.NFCeAmbiente > 0)
                    return EnumUtils.GetEnumByValue<Model.Enums.TipoAmbiente>(emitente.NFCeAmbiente);
                if (emitente.AmbienteNFE > 0)
                    return EnumUtils.GetEnumByValue<Model.Enums.TipoAmbiente>(emitente.AmbienteNFE);
            }
            catch (Exception)
            {
            }
            return Model.Enums.TipoAmbiente.Producao;
        }

        /// <summary>
        /// Uses the PIN stored on the company record, while GetCertificado takes its password
        /// handling from the monitor's preferences.
        /// </summary>
        public static X509Certificate2 GetCertificadoContingencia(EmpresaSafeVO emitente)
        {
            return CertificadoUtils.GetCertificadoDigital(emitente.NfeCertificado, emitente.NfeCertificadoPin);
        }

        public static X509Certificate2 GetCertificado(EmpresaSafeVO emitente, Veltatec.NFe.Monitor.Config.Empresa preferences)
        {
            return CertificadoUtils.GetCertificadoDigital(emitente.NfeCertificado, preferences);
        }

        /// <summary>
        /// Builds the XML arguments from the sale and the service's package and server path. It
        /// returns without writing anything when those arguments are null. Generation, signing and
        /// validation happen in one call, and the access key with the plain and signed XML is
        /// stored only when that call returns a result.
        /// </summary>
        public static void GerarXmlNFe(IEntityManager em, SafeNotaFiscalPropriaVO nfeSafe, EmpresaSafeVO emitente, ISefazServico service, X509Certificate2 certificado, bool isValidarXml, bool isRequerResponsavelTecnico)
        {
            PacoteLiberacao pacote = service.PacoteLiberacao;
            string serverPath = service.ServerPath;
            InfNFeArgs nfeArgs = NotaFiscalPropriaBusiness.GerarInfNFeArgs(em, nfeSafe, emitente, pacote, isRequerResponsavelTecnico, isValidarXml, serverPath);
            if (nfeArgs == null) return;
            NFeXmlResult nfexml = NFeXmlHelper.GerarAssinarValidarNFeXml(service, nfeArgs, certificado);
            if (nfexml != null)
            {
                string chNFe = nfexml.chNFe;
                string sXml = nfexml.NFeXml.OuterXml;
                string sXmlAssinado = nfexml.NFeXmlAssinado.OuterXml;
                NotaFiscalPropriaBusiness.GravarNfeXml(em, nfeSafe, chNFe, sXml, sXmlAssinado);
            }
        }

        /// <summary>
        /// Returns false with an empty printer name when no printer is installed. The printer is
        /// chosen as the company's NFC-e printer, then the preferred DANFE printer, then the system
        /// default. The DANFE is printed before the extra documents.
        /// </summary>
        public static bool ImprimirDanfeNFe(IEntityManager em, SafeNotaFiscalPropriaVO nfeSafe, bool isImprimirDemaisDocumentosNFe, Veltatec.NFe.Monitor.Config.Empresa preferences, out string impressora)
        {
            impressora = string.Empty;
            if (PrinterSettings.InstalledPrinters.Count == 0)
                return false;
            var emitente = GetEmitente(em);
            impressora = GetPrinterName(emitente.NFCeImpressora, preferences.ImpressoraDanfe);
            // A missing preference counts as zero lines between coupons.
            int linhasEntreCupons = preferences.LinhasEntreCupons ?? 0;
            var configuracao = new ConfiguracaoDanfeNfce(DanfePathUtils.GetDanfePath(""), IntegratorUtils.GetLogoMarca(), linhasEntreCupons)
            {
                ModeloPapel = preferences.GetModeloPapelDanfe(),
                Impressora = impressora
            };
            // The recipient XML is preferred when present, otherwise the signed XML is printed.
            string xml = string.IsNullOrEmpty(nfeSafe.NFeXMLDestinatario) ? nfeSafe.NFeXmlAssinado : nfeSafe.NFeXMLDestinatario;
            var xmlAssinado = XmlUtils.LoadXml(xml);
            bool isImpresso = DanfeUtils.ImprimirDanfeNfce(xmlAssinado, configuracao);
            // An exception here is rethrown with context after the DANFE has already been sent, so
            // the caller gets the exception instead of the isImpresso result.
            try
            {
                if (isImprimirDemaisDocumentosNFe)
                    ImprimirDemaisDocumentosNFe(em, nfeSafe, impressora, emitente.FPopular, preferences);
            }
            catch (Exception ex)
            {
                throw new Exception("Falha na impressão dos demais documentos: " + ex.Message, ex);
            }
            return isImpresso;
        }

        /// <summary>
        /// Does nothing unless there is a sale id above zero, the paper model is Padrao and at
        /// least one of the three extra documents is enabled.
        /// </summary>
        private static void ImprimirDemaisDocumentosNFe(IEntityManager em, SafeNotaFiscalPropriaVO nfeSafe, string impressora, bool isFPopular, Veltatec.NFe.Monitor.Config.Empresa preferences)
        {
            if (nfeSafe.Venda <= 0) return;
            if (preferences.GetModeloPapelDanfe() != Impressao.Enums.ModeloPapelDanfeNfce.Padrao) return;
            if (!(preferences.ImprimirDPL || preferences.ImprimirControleEntrega || preferences.ImprimirCupomFPopular))
                return;

            Assembly assembly = Assembly.GetExecutingAssembly();
            var empresaSafeVO = new EmpresaSafeVO();
            // The same company column list feeds the company table added to every report's
            // DataSet.
            var expressions = ExpressionList.New(
                () => empresaSafeVO.Id, () => empresaSafeVO.Razao, () => empresaSafeVO.Fantasia, () => empresaSafeVO.Endereco,
                () => empresaSafeVO.Numero, () => empresaSafeVO.Bairro, () => empresaSafeVO.Municipio,
                () => empresaSafeVO.UF, () => empresaSafeVO.CEP, () => empresaSafeVO.Cnpj, () => empresaSafeVO.Fone,
                () => empresaSafeVO.TaxaJuros
            );

            if (preferences.ImprimirDPL)
            {
                // The resource is found by a substring match against the namespace-qualified
                // manifest names, and the first match is taken. A missing resource throws instead
                // of skipping the report.
                string sqlResource = "SafeVendaDPLSelect.sql";
                string[] resources = assembly.GetManifestResourceNames().ToArray();
                string sqlResourcePath = Array.Find(resources, name => name.Contains(sqlResource));
                if (sqlResourcePath.IsEmpty())
                    throw new Exception(FormaterUtils.FormatString("Resource '{0}' não encontrado", sqlResource));
                string sqlStatement = ResourceUtils.GetTextFromResource(assembly, sqlResourcePath);

                // The sale id replaces the {0} placeholder in the SQL text through string.Format.
                DataTable dtVendaDPL = Veltatec.Data.Utils.DataUtils.ExecuteSelectStatement(em, string.Format(sqlStatement, nfeSafe.Venda));
                if (dtVendaDPL.Rows.Count > 0)
                {
                    var dataSet = new DataSet("VendaDPL");
                    dataSet.Tables.Add(dtVendaDPL);

                    // The total from the first row is later printed in words on the report.
                    decimal valorTotal = ConvertibleUtils.ToDecimal(dtVendaDPL.Rows[0]["ValorTotal"]);

                    // With null criteria the query has no filter, so every company row goes into
                    // the DataSet.
                    string selectQueryEmpresa = Veltatec.Data.Utils.EntityUtils.GetSelectQuery(em, empresaSafeVO, expressions, (DetachedCriteria)null);
                    DataTable dtEmpresa = em.GetDataTable(selectQueryEmpresa);
                    dataSet.Tables.Add(dtEmpresa);

                    ImprimirVendaDPL(dataSet, valorTotal, impressora);
                }
            }

            // The delivery report is printed in two copies through the default vias value.
            if (preferences.ImprimirControleEntrega)
            {
                string sqlResource = "SafeVendaEntregaSelect.sql";
                string[] resources = assembly.GetManifestResourceNames().ToArray();
                string sqlResourcePath = Array.Find(resources, name => name.Contains(sqlResource));
                if (sqlResourcePath.IsEmpty())
                    throw new Exception(FormaterUtils.FormatString("Resource '{0}' não encontrado", sqlResource));
                string sqlStatement = ResourceUtils.GetTextFromResource(assembly, sqlResourcePath);

                DataTable dtEntrega = Veltatec.Data.Utils.DataUtils.ExecuteSelectStatement(em, string.Format(sqlStatement, nfeSafe.Venda));
                if (dtEntrega.Rows.Count > 0)
                {
                    var dataSet = new DataSet("VendaEntrega");
                    dataSet.Tables.Add(dtEntrega);

                    string selectQueryEmpresa = Veltatec.Data.Utils.EntityUtils.GetSelectQuery(em, empresaSafeVO, expressions, (DetachedCriteria)null);
                    DataTable dtEmpresa = em.GetDataTable(selectQueryEmpresa);
                    dataSet.Tables.Add(dtEmpresa);

                    ImprimirVendaEntrega(dataSet, impressora);
                }
            }

            // Needs both the preference and the company's FPopular flag, which ImprimirDanfeNFe
            // passes in from GetEmitente.
            if (preferences.ImprimirCupomFPopular && isFPopular)
            {
                string sqlResource = "SafeVendaPFAutorizacaSelect.sql";
                string[] resources = assembly.GetManifestResourceNames().ToArray();
                string sqlResourcePath = Array.Find(resources, name => name.Contains(sqlResource));
                if (sqlResourcePath.IsEmpty())
                    throw new Exception(FormaterUtils.FormatString("Resource '{0}' não encontrado", sqlResource));
                string sqlStatement = ResourceUtils.GetTextFromResource(assembly, sqlResourcePath);

                DataTable dtRelatorioGerencial = Veltatec.Data.Utils.DataUtils.ExecuteSelectStatement(em, string.Format(sqlStatement, nfeSafe.Venda));
                if (dtRelatorioGerencial.Rows.Count > 0)
                {
                    var dataSet = new DataSet("RelatorioGerencial");
                    dataSet.Tables.Add(dtRelatorioGerencial);

                    string selectQueryEmpresa = Veltatec.Data.Utils.EntityUtils.GetSelectQuery(em, empresaSafeVO, expressions, (DetachedCriteria)null);
                    DataTable dtEmpresa = em.GetDataTable(selectQueryEmpresa);
                    dataSet.Tables.Add(dtEmpresa);

                    ImprimirVendaCupomFPopular(dataSet, impressora);
                }
            }
        }

        /// <summary>
        /// Returns the first non-empty name, so ("", "Caixa1") gives "Caixa1". If every name is
        /// null or empty, it falls back to the default printer of a new PrinterSettings.
        /// </summary>
        private static string GetPrinterName(params string[] printerNames)
        {
            foreach (string s in printerNames)
                if (!string.IsNullOrEmpty(s)) return s;
            return new PrinterSettings().PrinterName;
        }

        /// <summary>
        /// Writes every embedded resource under "Resources.FastReport." into serverPath on each
        /// call. All callers pass overwrite true, so the files on disk are replaced by the embedded
        /// templates. The combined path is returned without checking that the file exists.
        /// </summary>
        private static string ValidarReportFileName(string serverPath, string resourceName, bool overwrite)
        {
            string fileName = System.IO.Path.Combine(serverPath, resourceName);
            ResourceUtils.LoadAndSaveFilesFromResource(Assembly.GetExecutingAssembly(), "Resources.FastReport.", serverPath, overwrite);
            return fileName;
        }

        /// <summary>
        /// The caller owns the returned Report and disposes it through its using block.
        /// </summary>
        private static Report LoadReport(string fileName, DataSet dataSet)
        {
            var report = new Report();
            report.Load(fileName);
            report.RegisterData(dataSet);
            return report;
        }

        private static Report LoadReportVendaDPL(DataSet dataSet, string serverPath)
        {
            string fileName = ValidarReportFileName(serverPath, "SafeVendaDPL.frx", true);
            return LoadReport(fileName, dataSet);
        }

        private static void ImprimirVendaDPL(DataSet dataSet, decimal valorTotal, string nomeImpressora)
        {
            ImprimirVendaDPL(dataSet, valorTotal, DanfePathUtils.GetDanfePath(""), nomeImpressora);
        }

        /// <summary>
        /// Public entry point that skips printing silently when no printer is installed and throws
        /// when the folder path is empty. It creates the folder before the template is extracted
        /// into it.
        /// </summary>
        public static void ImprimirVendaDPL(DataSet dataSet, decimal valorTotal, string serverPath, string nomeImpressora)
        {
            if (PrinterSettings.InstalledPrinters.Count == 0) return;
            if (serverPath.IsEmpty()) throw new Exception("O diretório padrão não deve ser vazio");

            FileUtils.CreateDirectoryIfNotExists(serverPath);
            using (Report report = LoadReportVendaDPL(dataSet, serverPath))
            {
                // The report's ValorPorExtenso parameter receives the total converted to words.
                string valorPorExtenso = NumericUtils.ToExtenso(valorTotal);
                report.SetParameterValue("ValorPorExtenso", valorPorExtenso);
                // GetPrinterName falls back to the default printer when the given name is empty.
                // The value 1 sits in the same argument position where the delivery report passes
                // its copy count.
                PrintUtils.Print(report, GetPrinterName(nomeImpressora), false, 1, false);
            }
        }

        private static Report LoadReportVendaEntrega(DataSet dataSet, string serverPath)
        {
            string fileName = ValidarReportFileName(serverPath, "SafeVendaEntrega.frx", true);
            return LoadReport(fileName, dataSet);
        }

        private static void ImprimirVendaEntrega(DataSet dataSet, string nomeImpressora, short vias = 2)
        {
            ImprimirVendaEntrega(dataSet, DanfePathUtils.GetDanfePath(""), nomeImpressora, vias);
        }

        /// <summary>
        /// Follows the same guards as ImprimirVendaDPL, but passes vias to the print call so the
        /// number of copies can vary.
        /// </summary>
        private static void ImprimirVendaEntrega(DataSet dataSet, string serverPath, string nomeImpressora, short vias = 2)
        {
            if (PrinterSettings.InstalledPrinters.Count == 0) return;
            if (serverPath.IsEmpty()) throw new Exception("O diretório padrão não deve ser vazio.");

            FileUtils.CreateDirectoryIfNotExists(serverPath);
            using (Report report = LoadReportVendaEntrega(dataSet, serverPath))
            {
                PrintUtils.Print(report, GetPrinterName(nomeImpressora), false, vias, false);
            }
        }

        private static Report LoadReportVendaCupomFPopular(DataSet dataSet, string serverPath)
        {
            string fileName = ValidarReportFileName(serverPath, "SafeRelatorioGerencial.frx", true);
            return LoadReport(fileName, dataSet);
        }

        private static void ImprimirVendaCupomFPopular(DataSet dataSet, string nomeImpressora)
        {
            ImprimirVendaCupomFPopular(dataSet, DanfePathUtils.GetDanfePath(""), nomeImpressora);
        }

        private static void ImprimirVendaCupomFPopular(DataSet dataSet, string serverPath, string nomeImpressora)
        {
            if (PrinterSettings.InstalledPrinters.Count == 0) return;
            if (serverPath.IsEmpty()) throw new Exception("O diretório padrão não deve ser vazio");

            FileUtils.CreateDirectoryIfNotExists(serverPath);
            using (Report report = LoadReportVendaCupomFPopular(dataSet, serverPath))
            {
                // Clears the title and turns off the company block for this report.
                report.SetParameterValue("Titulo", "");
                report.SetParameterValue("MostrarEmpresa", false);
                PrintUtils.Print(report, GetPrinterName(nomeImpressora), false, 1, false);
            }
        }
    }
}
