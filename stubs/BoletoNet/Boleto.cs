// Stand-in for Boleto.Net's slip: nosso número, FEBRABAN barcode and digitable line, the slip's
// HTML, the list of slips and the CNAB 240/400 remittance file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace BoletoNet
{
    public class CodigoBarra
    {
        /// <summary>
        /// The 44 digits of the barcode.
        /// </summary>
        public string Codigo { get; set; }

        /// <summary>
        /// The 47 digits of the digitable line, in its five printed groups.
        /// </summary>
        public string LinhaDigitavel { get; set; }
    }

    public class Boleto
    {
        /// <summary>
        /// Day 1000 of the due-date factor; the factor restarts at 1000 after 9999.
        /// </summary>
        private static readonly DateTime DATA_BASE_FATOR = new DateTime(1997, 10, 7);

        public Boleto(DateTime dataDocumento, DateTime dataVencimento, decimal valorBoleto, string carteira, string numeroDocumento, Cedente cedente)
        {
            DataDocumento = dataDocumento;
            DataVencimento = dataVencimento;
            ValorBoleto = valorBoleto;
            Carteira = carteira;
            NumeroDocumento = numeroDocumento;
            Cedente = cedente;
        }

        public IBanco Banco { get; set; }
        public Cedente Cedente { get; set; }
        public Sacado Sacado { get; set; }
        public string Carteira { get; set; }
        public string NumeroDocumento { get; set; }
        public int NumeroParcela { get; set; }
        public string NossoNumero { get; set; }
        public DateTime DataDocumento { get; set; }
        public DateTime DataProcessamento { get; set; }
        public DateTime DataVencimento { get; set; }
        public decimal ValorBoleto { get; set; }
        public DateTime DataMulta { get; set; }
        public decimal PercMulta { get; set; }
        public decimal ValorMulta { get; set; }
        public decimal PercJurosMora { get; set; }
        public decimal JurosMora { get; set; }
        public int DiasProtesto { get; set; }
        public IEspecieDocumento EspecieDocumento { get; set; }
        public IList<IInstrucao> Instrucoes { get; } = new List<IInstrucao>();
        public CodigoBarra CodigoBarra { get; } = new CodigoBarra();
        public Remessa Remessa { get; set; }

        private bool IsConvenioBancoBrasil => Banco?.Codigo == 1 && Calculos.Digitos(Cedente?.Codigo).Length == 7;

        /// <summary>
        /// The slip's number at the bank, from the document number: at Banco do Brasil with a
        /// 7-digit agreement, the agreement and 10 digits (17); at Banco do Brasil otherwise, 10
        /// digits; elsewhere the wallet, 11 digits and their modulo 11 check digit.
        /// </summary>
        public void GerarNossoNumero()
        {
            string documento = Calculos.Digitos(NumeroDocumento);

            if (IsConvenioBancoBrasil)
                NossoNumero = Calculos.Digitos(Cedente.Codigo) + Calculos.Numero(documento, 10);
            else if (Banco?.Codigo == 1)
                NossoNumero = Calculos.Numero(documento, 10);
            else
            {
                string numero = Calculos.Numero(documento, 11);
                NossoNumero = string.Format("{0}/{1}-{2}", Calculos.Numero(Carteira, 2), numero, Calculos.Modulo11(Calculos.Numero(Carteira, 2) + numero, 7));
            }
        }

        /// <summary>
        /// Checks what the barcode needs and works it out with the digitable line.
        /// </summary>
        public void Valida()
        {
            if (Banco == null)
                throw new Exception("Banco não informado.");
            if (Cedente == null)
                throw new Exception("Cedente não informado.");
            if (ValorBoleto <= 0)
                throw new Exception("Valor do boleto deve ser maior que zero.");
            if (string.IsNullOrEmpty(NossoNumero))
                GerarNossoNumero();

            string campoLivre = GetCampoLivre();
            string semDigito = Banco.Codigo.ToString("000") + "9" + GetFatorVencimento().ToString("0000") + Calculos.Numero(((long)Math.Round(ValorBoleto * 100)).ToString(CultureInfo.InvariantCulture), 10) + campoLivre;
            int digito = Calculos.Modulo11(semDigito, 9);
            digito = digito == 0 ? 1 : digito;

            CodigoBarra.Codigo = semDigito.Substring(0, 4) + digito + semDigito.Substring(4);
            CodigoBarra.LinhaDigitavel = GetLinhaDigitavel(CodigoBarra.Codigo);
        }

        public int GetFatorVencimento()
        {
            int dias = (DataVencimento.Date - DATA_BASE_FATOR).Days;
            return dias > 9999 ? (dias - 10000) % 9000 + 1000 : dias;
        }

        /// <summary>
        /// The bank's 25 free positions: at Banco do Brasil with a 7-digit agreement, six zeros,
        /// the 17-digit nosso número and the wallet; elsewhere the branch, the wallet, the 11-digit
        /// nosso número, the account and a zero.
        /// </summary>
        private string GetCampoLivre()
        {
            string nossoNumero = Calculos.Digitos(NossoNumero);

            if (IsConvenioBancoBrasil)
                return "000000" + Calculos.Numero(nossoNumero, 17) + Calculos.Numero(Carteira, 2);

            string numero = nossoNumero.Length > 12 ? nossoNumero.Substring(2, 11) : Calculos.Numero(nossoNumero, 11);
            return Calculos.Numero(Cedente.ContaBancaria.Agencia, 4) + Calculos.Numero(Carteira, 2) + numero + Calculos.Numero(Cedente.ContaBancaria.Conta, 7) + "0";
        }

        private static string GetLinhaDigitavel(string codigo)
        {
            string campo1 = codigo.Substring(0, 4) + codigo.Substring(19, 5);
            string campo2 = codigo.Substring(24, 10);
            string campo3 = codigo.Substring(34, 10);
            campo1 += Calculos.Modulo10(campo1);
            campo2 += Calculos.Modulo10(campo2);
            campo3 += Calculos.Modulo10(campo3);

            return string.Format("{0}.{1} {2}.{3} {4}.{5} {6} {7}",
                campo1.Substring(0, 5), campo1.Substring(5), campo2.Substring(0, 5), campo2.Substring(5),
                campo3.Substring(0, 5), campo3.Substring(5), codigo[4], codigo.Substring(5, 14));
        }
    }

    public class Boletos : List<Boleto>
    {
    }

    /// <summary>
    /// A slip ready to print: its HTML page, which it also renders as a web control.
    /// </summary>
    public class BoletoBancario : System.Web.UI.Control
    {
        public short CodigoBanco { get; set; }
        public Boleto Boleto { get; set; }
        public bool MostrarComprovanteEntrega { get; set; }

        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            writer.Write(MontaHtml());
        }

        public string MontaHtml()
        {
            var b = Boleto;
            var cultura = new CultureInfo("pt-BR");
            var html = new StringBuilder();
            html.Append("<html><head><meta charset=\"utf-8\" /><title>Boleto</title></head><body>");
            html.AppendFormat("<h2>{0:000}-{1} {2}</h2>", b.Banco.Codigo, b.Banco.Digito, WebUtility.HtmlEncode(b.CodigoBarra.LinhaDigitavel));
            html.AppendFormat("<p>Beneficiário: {0} - {1}</p>", WebUtility.HtmlEncode(b.Cedente.Nome), b.Cedente.CPFCNPJ);
            html.AppendFormat("<p>Agência/Código: {0}/{1}</p>", b.Cedente.ContaBancaria.Agencia, b.Cedente.ContaBancaria.Conta);
            html.AppendFormat("<p>Pagador: {0} - {1}</p>", WebUtility.HtmlEncode(b.Sacado?.Nome), b.Sacado?.CPFCNPJ);
            if (b.Sacado?.Endereco != null)
                html.AppendFormat("<p>{0} {1} - {2} - {3}/{4} - {5}</p>", WebUtility.HtmlEncode(b.Sacado.Endereco.End), WebUtility.HtmlEncode(b.Sacado.Endereco.Complemento), WebUtility.HtmlEncode(b.Sacado.Endereco.Bairro), WebUtility.HtmlEncode(b.Sacado.Endereco.Cidade), b.Sacado.Endereco.UF, b.Sacado.Endereco.CEP);
            html.AppendFormat("<p>Nosso número: {0} - Documento: {1} - Carteira: {2}</p>", b.NossoNumero, b.NumeroDocumento, b.Carteira);
            html.AppendFormat(cultura, "<p>Data do documento: {0:dd/MM/yyyy} - Vencimento: {1:dd/MM/yyyy} - Valor: {2:N2}</p>", b.DataDocumento, b.DataVencimento, b.ValorBoleto);
            foreach (var instrucao in b.Instrucoes)
                html.AppendFormat("<p>{0}</p>", instrucao.Descricao);
            html.AppendFormat("<p>{0}</p>", b.CodigoBarra.Codigo);
            html.Append("</body></html>");
            return html.ToString();
        }
    }

    /// <summary>
    /// The remittance file the bank reads: a header, one record per slip (CNAB 240: a P and a Q
    /// segment) and a trailer, fixed-width records of 240 or 400 characters.
    /// </summary>
    public class ArquivoRemessa
    {
        public ArquivoRemessa(TipoArquivo tipoArquivo)
        {
            TipoArquivo = tipoArquivo;
        }

        public TipoArquivo TipoArquivo { get; }

        public void GerarArquivoRemessa(string numeroConvenio, IBanco banco, Cedente cedente, Boletos boletos, Stream arquivo, int numeroArquivoRemessa)
        {
            var linhas = TipoArquivo == TipoArquivo.CNAB400
                ? GerarCnab400(numeroConvenio, banco, cedente, boletos, numeroArquivoRemessa)
                : GerarCnab240(numeroConvenio, banco, cedente, boletos, numeroArquivoRemessa);

            var bytes = Encoding.GetEncoding("iso-8859-1").GetBytes(string.Join("\r\n", linhas) + "\r\n");
            arquivo.Write(bytes, 0, bytes.Length);
        }

        private static string Valor(decimal valor, int tamanho) => Calculos.Numero(((long)Math.Round(valor * 100)).ToString(CultureInfo.InvariantCulture), tamanho);

        /// <summary>
        /// The daily interest amount: the one given, else the percentage of the slip's value.
        /// </summary>
        private static string Juros(Boleto boleto, int tamanho) => Valor(boleto.JurosMora > 0 ? boleto.JurosMora : boleto.ValorBoleto * boleto.PercJurosMora / 100, tamanho);

        private static string Data(DateTime data, string formato) => data.ToString(formato, CultureInfo.InvariantCulture);

        private static List<string> GerarCnab400(string numeroConvenio, IBanco banco, Cedente cedente, Boletos boletos, int numeroArquivoRemessa)
        {
            var linhas = new List<string>();
            linhas.Add(("01REMESSA01" + Calculos.Texto("COBRANCA", 15) + Calculos.Numero(numeroConvenio, 20) + Calculos.Texto(cedente.Nome, 30)
                + banco.Codigo.ToString("000") + Calculos.Texto(banco.Nome, 15) + Data(DateTime.Now, "ddMMyy") + Calculos.Numero(numeroArquivoRemessa.ToString(), 7)).PadRight(394) + "000001");

            foreach (var boleto in boletos)
            {
                linhas.Add(("1" + (Calculos.Digitos(cedente.CPFCNPJ).Length > 11 ? "02" : "01") + Calculos.Numero(cedente.CPFCNPJ, 14)
                    + Calculos.Numero(cedente.ContaBancaria.Agencia, 4) + Calculos.Numero(cedente.ContaBancaria.Conta, 8)
                    + Calculos.Texto(boleto.NumeroDocumento, 25) + Calculos.Numero(boleto.NossoNumero, 17) + Calculos.Numero(boleto.Carteira, 2)
                    + Calculos.Numero(boleto.Remessa?.CodigoOcorrencia ?? "01", 2) + Calculos.Texto(boleto.NumeroDocumento, 10) + Data(boleto.DataVencimento, "ddMMyy")
                    + Valor(boleto.ValorBoleto, 13) + banco.Codigo.ToString("000") + Calculos.Numero(boleto.EspecieDocumento?.Codigo, 2) + "N" + Data(boleto.DataDocumento, "ddMMyy")
                    + Juros(boleto, 13) + (Calculos.Digitos(boleto.Sacado?.CPFCNPJ).Length > 11 ? "02" : "01")
                    + Calculos.Numero(boleto.Sacado?.CPFCNPJ, 14) + Calculos.Texto(boleto.Sacado?.Nome, 40) + Calculos.Texto(boleto.Sacado?.Endereco.End, 40)
                    + Calculos.Texto(boleto.Sacado?.Endereco.Bairro, 12) + Calculos.Numero(boleto.Sacado?.Endereco.CEP, 8) + Calculos.Texto(boleto.Sacado?.Endereco.Cidade, 15)
                    + Calculos.Texto(boleto.Sacado?.Endereco.UF, 2)).PadRight(391) + boleto.DiasProtesto.ToString("00") + " " + (linhas.Count + 1).ToString("000000"));
            }

            linhas.Add("9".PadRight(394) + (linhas.Count + 1).ToString("000000"));
            return linhas;
        }

        private static List<string> GerarCnab240(string numeroConvenio, IBanco banco, Cedente cedente, Boletos boletos, int numeroArquivoRemessa)
        {
            string codigoBanco = banco.Codigo.ToString("000");
            string inscricao = (Calculos.Digitos(cedente.CPFCNPJ).Length > 11 ? "2" : "1") + Calculos.Numero(cedente.CPFCNPJ, 14);
            string conta = Calculos.Numero(cedente.ContaBancaria.Agencia, 5) + Calculos.Texto(cedente.ContaBancaria.DigitoAgencia, 1)
                + Calculos.Numero(cedente.ContaBancaria.Conta, 12) + Calculos.Texto(cedente.ContaBancaria.DigitoConta, 1) + " ";
            var linhas = new List<string>();

            linhas.Add((codigoBanco + "00000" + new string(' ', 9) + inscricao + Calculos.Texto(numeroConvenio, 20) + conta + Calculos.Texto(cedente.Nome, 30)
                + Calculos.Texto(banco.Nome, 30) + new string(' ', 10) + "1" + Data(DateTime.Now, "ddMMyyyyHHmmss") + Calculos.Numero(numeroArquivoRemessa.ToString(), 6)
                + Calculos.Numero(cedente.VersaoRemessa, 3) + "00000").PadRight(240));
            // The batch header gives the CNPJ in 15 digits, the file header in 14.
            linhas.Add((codigoBanco + "00011R01  " + Calculos.Numero(cedente.VersaoLoteRemessa, 3) + " " + inscricao.Substring(0, 1) + Calculos.Numero(cedente.CPFCNPJ, 15) + Calculos.Texto(numeroConvenio, 20) + conta
                + Calculos.Texto(cedente.Nome, 30)).PadRight(183) + Calculos.Numero(numeroArquivoRemessa.ToString(), 8) + Data(DateTime.Now, "ddMMyyyy").PadRight(49));

            int registro = 0;
            foreach (var boleto in boletos)
            {
                linhas.Add(((codigoBanco + "0001" + "3" + Calculos.Numero((++registro).ToString(), 5) + "P " + Calculos.Numero(boleto.Remessa?.CodigoOcorrencia ?? "01", 2) + conta
                    + Calculos.Texto(Calculos.Digitos(boleto.NossoNumero), 20) + Calculos.Numero(boleto.Carteira, 1) + "1" + Calculos.Texto(boleto.Remessa?.TipoDocumento ?? "1", 1) + "22"
                    + Calculos.Texto(boleto.NumeroDocumento, 15) + Data(boleto.DataVencimento, "ddMMyyyy") + Valor(boleto.ValorBoleto, 15) + "00000 "
                    + Calculos.Numero(boleto.EspecieDocumento?.Codigo, 2) + "N" + Data(boleto.DataDocumento, "ddMMyyyy") + "1" + Data(boleto.DataVencimento, "ddMMyyyy")
                    + Juros(boleto, 15)).PadRight(220) + (boleto.DiasProtesto > 0 ? "1" : "3") + boleto.DiasProtesto.ToString("00")).PadRight(240));
                linhas.Add((codigoBanco + "0001" + "3" + Calculos.Numero((++registro).ToString(), 5) + "Q " + Calculos.Numero(boleto.Remessa?.CodigoOcorrencia ?? "01", 2)
                    + (Calculos.Digitos(boleto.Sacado?.CPFCNPJ).Length > 11 ? "2" : "1") + Calculos.Numero(boleto.Sacado?.CPFCNPJ, 15) + Calculos.Texto(boleto.Sacado?.Nome, 40)
                    + Calculos.Texto(boleto.Sacado?.Endereco.End, 40) + Calculos.Texto(boleto.Sacado?.Endereco.Bairro, 15) + Calculos.Numero(boleto.Sacado?.Endereco.CEP, 8)
                    + Calculos.Texto(boleto.Sacado?.Endereco.Cidade, 15) + Calculos.Texto(boleto.Sacado?.Endereco.UF, 2)).PadRight(240));
            }

            linhas.Add((codigoBanco + "00015" + new string(' ', 9) + Calculos.Numero((registro + 2).ToString(), 6)).PadRight(240));
            // The file's record count includes this trailer.
            linhas.Add((codigoBanco + "99999" + new string(' ', 9) + "000001" + Calculos.Numero((linhas.Count + 1).ToString(), 6)).PadRight(240));
            return linhas;
        }
    }
}
