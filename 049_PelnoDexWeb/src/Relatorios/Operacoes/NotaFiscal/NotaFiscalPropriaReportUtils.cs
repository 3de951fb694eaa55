/*
 * Prints documents for the company's own invoices into a page tab: the NFC-e DANFE, built either
 * from a stored note or from a sale, the regular DANFE and the correction letter (CC-e). Each
 * method fills a dictionary of string-typed parameters that identify the note to the report and
 * looks up the report definition. It then calls ReportUtils.PrintReportTab with false as the last
 * argument. Only PrintDanfeNFCe reads the note's XML, which it uses to build the QR code and
 * lookup URLs.
 */
using Veltatec.Base.Utils;
using Veltatec.NFe.Url.Urls;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Reports;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Web.Util;
using System.Collections.Generic;
using System.Web.UI;
using System.Xml;

namespace PelnoDex.Web.Relatorios.Operacoes.NotaFiscal
{
    public static class NotaFiscalPropriaReportUtils
    {
        public static void PrintDanfeNFCe(Page page, string tabId, NotaFiscalPropriaVO notaFiscalPropria, string token, string csc)
        {
            IDictionary<string, ParameterItem> parameters = new Dictionary<string, ParameterItem>();

            // The stored XML is parsed first, so if parsing throws, the method stops before any
            // parameter is added or a tab is opened.
            XmlDocument xml = XmlUtils.LoadXml(notaFiscalPropria.Xml);

            // The parsed XML is turned back into OuterXml and deserialized into the NFe model. The
            // QR code URL is derived from that model together with the token and csc supplied by
            // the caller.
            parameters.Add("QrCode", new ParameterItem() { Type = typeof(string).ToString(), Value = EnderecadorDanfeNfce.GetUrlQrCode(Veltatec.NFe.Util.Utils.SerializerUtils.XmlDeserialize<Veltatec.NFe.Model.NFe>(xml.OuterXml), token, csc) });
            // The model is deserialized a second time here for the lookup URL, which, unlike the
            // QR code, needs neither token nor csc.
            parameters.Add("QrCodeUrlSearch", new ParameterItem() { Type = typeof(string).ToString(), Value = EnderecadorDanfeNfce.GetUrlConsulta(Veltatec.NFe.Util.Utils.SerializerUtils.XmlDeserialize<Veltatec.NFe.Model.NFe>(xml.OuterXml)) });
            // ViaDestino is fixed, so this method always prints the consumer copy.
            parameters.Add("ViaDestino", new ParameterItem() { Type = typeof(string).ToString(), Value = "Via Consumidor" });

            parameters.Add("cEmpresa", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(notaFiscalPropria.Empresa.Id) });
            parameters.Add("cNotaFiscalModelo", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(notaFiscalPropria.Modelo.Id) });
            parameters.Add("Serie", new ParameterItem() { Type = typeof(string).ToString(), Value = notaFiscalPropria.Serie });
            parameters.Add("Numero", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(notaFiscalPropria.Numero) });

            RelatorioVO report = NotaFiscalPropriaBusiness.GetRelatorioDanfeNFCe();
            ReportUtils.PrintReportTab(page, tabId, "DANFE NFCe - " + notaFiscalPropria.Numero.ToString(), report, parameters, false);
        }

        public static void PrintDanfeNFCeFromVenda(Page page, string tabId, VendaVO venda)
        {
            IDictionary<string, ParameterItem> parameters = new Dictionary<string, ParameterItem>();

            parameters.Add("cEmpresa", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(venda.Empresa.Id) });
            // From a sale, the note is keyed by company id and sale id instead of model, series
            // and number. No QrCode, QrCodeUrlSearch or ViaDestino parameters are sent, although
            // the same NFC-e report definition is used.
            parameters.Add("cVenda", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(venda.Id) });

            RelatorioVO report = NotaFiscalPropriaBusiness.GetRelatorioDanfeNFCe();
            // The title uses FormatInteger on the sale id, not ToString as in the note-based
            // prints.
            ReportUtils.PrintReportTab(page, tabId, "DANFE NFCe - Venda " + FormaterUtils.FormatInteger(venda.Id), report, parameters, false);
        }

        public static void PrintDANFE(Page page, string tabId, NotaFiscalPropriaVO notaFiscalPropria)
        {
            IDictionary<string, ParameterItem> parameters = new Dictionary<string, ParameterItem>();
            parameters.Add("cEmpresa", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(notaFiscalPropria.Empresa.Id) });
            parameters.Add("cNotaFiscalModelo", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(notaFiscalPropria.Modelo.Id) });
            parameters.Add("Serie", new ParameterItem() { Type = typeof(string).ToString(), Value = notaFiscalPropria.Serie });
            parameters.Add("Numero", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(notaFiscalPropria.Numero) });

            RelatorioVO report = NotaFiscalPropriaBusiness.GetRelatorioDANFE();
            ReportUtils.PrintReportTab(page, tabId, "DANFE - " + notaFiscalPropria.Numero.ToString(), report, parameters, false);
        }

        public static void PrintCartaCorrecaoTab(Page page, string tabId, NotaFiscalPropriaCartaCorrecaoVO cartaCorrecao)
        {
            IDictionary<string, ParameterItem> parameters = new Dictionary<string, ParameterItem>();
            // Sequencia carries the correction letter's own id, while the four remaining keys
            // locate the invoice it belongs to through cartaCorrecao.NotaFiscalPropria.
            parameters.Add("Sequencia", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(cartaCorrecao.Id) });
            parameters.Add("cEmpresa", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(cartaCorrecao.NotaFiscalPropria.Empresa.Id) });
            parameters.Add("cNotaFiscalModelo", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(cartaCorrecao.NotaFiscalPropria.Modelo.Id) });
            parameters.Add("Serie", new ParameterItem() { Type = typeof(string).ToString(), Value = cartaCorrecao.NotaFiscalPropria.Serie });
            parameters.Add("Numero", new ParameterItem() { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(cartaCorrecao.NotaFiscalPropria.Numero) });

            // Unlike the DANFE prints, the CC-e report is looked up directly by a fixed id in
            // Repository.RelatoriosById instead of through NotaFiscalPropriaBusiness.
            RelatorioVO report = Repository.RelatoriosById[116];
            ReportUtils.PrintReportTab(page, tabId, "CC-e - " + FormaterUtils.FormatInteger(cartaCorrecao.Id), report, parameters, false);
        }
    }
}
