/*
 * Tests that render a small authorized NF-e XML into a PDF and search the PDF's bytes for values
 * from the note. NotaPequena builds the nfeProc document with one item and its protocol, and lets
 * a test swap in its own ICMS group. Each test passes a fresh temporary folder to
 * ConfiguracaoDanfeNfe and deletes it in finally. The bytes are decoded as ISO-8859-1, which maps
 * each byte to one char, so plain text that the PDF stores uncompressed can be found with
 * Contains.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Veltatec.NFe.Impressao.NFe;
using Veltatec.NFe.Impressao.NFe.FastReports;
using Xunit;

namespace Veltatec.Windows.Tests
{
    public class DanfeTests
    {
        /// <summary>
        /// Placed in infNFe's Id after the "NFe" prefix, and expected back in the PDF text.
        /// </summary>
        private const string Chave = "35240611222333000181550010000012341000012345";

        /// <summary>
        /// The default group taxes the item at 18% of 31.00, which is 5.58. The item is 2 units at
        /// 15.50, giving 31.00.
        /// </summary>
        private static XmlDocument NotaPequena(string icms = "<ICMS00><orig>0</orig><CST>00</CST><vBC>31.00</vBC><pICMS>18.00</pICMS><vICMS>5.58</vICMS></ICMS00>")
        {
            var xml = new XmlDocument();
            xml.LoadXml(
                "<nfeProc xmlns=\"http://www.portalfiscal.inf.br/nfe\" versao=\"4.00\"><NFe><infNFe Id=\"NFe" + Chave + "\" versao=\"4.00\">" +
                "<ide><cUF>35</cUF><natOp>VENDA</natOp><mod>55</mod><serie>1</serie><nNF>1234</nNF><dhEmi>2024-06-10T10:00:00-03:00</dhEmi><tpNF>1</tpNF></ide>" +
                "<emit><CNPJ>11222333000181</CNPJ><xNome>LOJA EXEMPLO LTDA</xNome><enderEmit><xLgr>RUA A</xLgr><nro>10</nro><xBairro>CENTRO</xBairro><xMun>SAO PAULO</xMun><UF>SP</UF></enderEmit><IE>123456789</IE></emit>" +
                "<dest><CPF>12345678909</CPF><xNome>JOSE DA SILVA</xNome><enderDest><xLgr>RUA B</xLgr><nro>20</nro><xBairro>CENTRO</xBairro><xMun>SAO PAULO</xMun><UF>SP</UF><CEP>01001000</CEP></enderDest></dest>" +
                "<det nItem=\"1\"><prod><cProd>789</cProd><xProd>CAFE 500G</xProd><NCM>09012100</NCM><CFOP>5102</CFOP><uCom>UN</uCom><qCom>2.0000</qCom><vUnCom>15.50</vUnCom><vProd>31.00</vProd></prod>" +
                "<imposto><ICMS>" + icms + "</ICMS></imposto></det>" +
                "<total><ICMSTot><vBC>31.00</vBC><vICMS>5.58</vICMS><vProd>31.00</vProd><vFrete>0.00</vFrete><vDesc>0.00</vDesc><vIPI>0.00</vIPI><vNF>31.00</vNF></ICMSTot></total>" +
                "</infNFe></NFe><protNFe versao=\"4.00\"><infProt><nProt>135240000001234</nProt><dhRecbto>2024-06-10T10:00:05-03:00</dhRecbto></infProt></protNFe></nfeProc>");
            return xml;
        }

        [Fact]
        public void DanfeOfASmallInvoiceIsAPdfHoldingItsNumbers()
        {
            // A new Guid per run keeps runs from sharing a folder.
            var pasta = Path.Combine(Path.GetTempPath(), "danfe-" + Guid.NewGuid());
            var arquivo = Path.Combine(pasta, "danfe.pdf");

            try
            {
                var pdf = DanfeNfe.GerarPdfDanfeNfe(NotaPequena(), new ConfiguracaoDanfeNfe(pasta));
                File.WriteAllBytes(arquivo, pdf);

                // The bytes are read back from the file, so the write is covered too.
                var conteudo = Encoding.GetEncoding("iso-8859-1").GetString(File.ReadAllBytes(arquivo));

                Assert.StartsWith("%PDF-", conteudo);
                // These are nNF, the key, the product, the item and invoice totals, the ICMS value
                // and the protocol number from the XML.
                Assert.Contains("1234", conteudo);
                Assert.Contains(Chave, conteudo);
                Assert.Contains("CAFE 500G", conteudo);
                Assert.Contains("31.00", conteudo);
                Assert.Contains("5.58", conteudo);
                Assert.Contains("135240000001234", conteudo);
            }
            finally
            {
                Directory.Delete(pasta, true);
            }
        }

        [Fact]
        public void DanfeOfASimplesNacionalItemPrintsTheCsosnAsACode()
        {
            var pasta = Path.Combine(Path.GetTempPath(), "danfe-" + Guid.NewGuid());

            try
            {
                // The Simples Nacional group carries a CSOSN in place of a CST and has no base,
                // rate or value.
                var pdf = DanfeNfe.GerarPdfDanfeNfe(NotaPequena("<ICMSSN102><orig>0</orig><CSOSN>102</CSOSN></ICMSSN102>"), new ConfiguracaoDanfeNfe(pasta));
                var conteudo = Encoding.GetEncoding("iso-8859-1").GetString(pdf);

                // "0102" matches orig 0 followed by CSOSN 102. The second assert checks that 102
                // was not printed as a formatted number.
                Assert.Contains("0102 ", conteudo);
                Assert.DoesNotContain("102.00", conteudo);
            }
            finally
            {
                // Directory.Delete throws when the folder is missing, so it is checked first.
                if (Directory.Exists(pasta))
                    Directory.Delete(pasta, true);
            }
        }
    }
}
