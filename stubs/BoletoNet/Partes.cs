// Stand-in for Boleto.Net's parties and codes: bank, beneficiary (cedente), payer (sacado),
// instructions and document kinds, as the ERP builds them.
using System;
using System.Collections.Generic;

namespace BoletoNet
{
    public interface IBanco
    {
        int Codigo { get; }
        string Digito { get; }
        string Nome { get; }
    }

    /// <summary>
    /// A bank by its FEBRABAN code; the check digit is the code's modulo 11 digit.
    /// </summary>
    public class Banco : IBanco
    {
        /// <summary>
        /// This stub accepts any code, and every bank behaves the same. In Boleto.Net the code
        /// picks a bank-specific implementation.
        /// </summary>
        public Banco(int codigo)
        {
            Codigo = codigo;
        }

        public int Codigo { get; }

        public string Digito => Calculos.Modulo11(Codigo.ToString("000"), 9).ToString();

        /// <summary>
        /// The name here is only "Banco " and the three-digit code, for example "Banco 001".
        /// Boleto.Net's Banco gives each bank's own name.
        /// </summary>
        public string Nome => "Banco " + Codigo.ToString("000");

        /// <summary>
        /// The motives of a return movement: the 2-digit codes (up to five, FEBRABAN positions
        /// 214-223 of segment T), "00" and blanks skipped, described for rejections (03, 26, 30)
        /// and settlements (06, 17).
        /// </summary>
        public List<MotivoOcorrenciaArgs> GetMotivosOcorrencia(string codigoOcorrencia, string codigosMotivo)
        {
            int ocorrencia = int.TryParse(codigoOcorrencia, out int o) ? o : 0;
            var tabela = ocorrencia == 6 || ocorrencia == 17 ? Retorno.MotivosLiquidacao : ocorrencia == 3 || ocorrencia == 26 || ocorrencia == 30 ? Retorno.MotivosRejeicao : null;
            var motivos = new List<MotivoOcorrenciaArgs>();
            for (int i = 0; i + 2 <= (codigosMotivo ?? string.Empty).Length; i += 2)
            {
                string codigo = codigosMotivo.Substring(i, 2);
                if (codigo.Trim().Length > 0 && codigo != "00")
                    motivos.Add(new MotivoOcorrenciaArgs { Codigo = codigo, Descricao = tabela != null && tabela.TryGetValue(codigo, out string d) ? d : "Motivo " + codigo });
            }

            return motivos;
        }
    }

    public class ContaBancaria
    {
        public string Agencia { get; set; }
        public string DigitoAgencia { get; set; }
        public string Conta { get; set; }
        public string DigitoConta { get; set; }
        public string OperacaConta { get; set; }
    }

    public class Cedente
    {
        public Cedente(string cpfCnpj, string nome, string agencia, string digitoAgencia, string conta, string digitoConta, string operacaoConta)
        {
            CPFCNPJ = cpfCnpj;
            Nome = nome;
            ContaBancaria = new ContaBancaria { Agencia = agencia, DigitoAgencia = digitoAgencia, Conta = conta, DigitoConta = digitoConta, OperacaConta = operacaoConta };
        }

        public string CPFCNPJ { get; set; }
        public string Nome { get; set; }
        public ContaBancaria ContaBancaria { get; set; }
        public string Codigo { get; set; }
        public string Carteira { get; set; }
        public string VersaoRemessa { get; set; }
        public string VersaoLoteRemessa { get; set; }
    }

    public class Endereco
    {
        public string End { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public string Cidade { get; set; }
        public string UF { get; set; }
        public string CEP { get; set; }
    }

    public class Sacado
    {
        public Sacado(string cpfCnpj, string nome)
        {
            CPFCNPJ = cpfCnpj;
            Nome = nome;
        }

        public string CPFCNPJ { get; set; }
        public string Nome { get; set; }
        public Endereco Endereco { get; set; } = new Endereco();
    }

    public interface IInstrucao
    {
        int Codigo { get; set; }
        string Descricao { get; set; }
        int QuantidadeDias { get; set; }
    }

    public class Instrucao : IInstrucao
    {
        public Instrucao(int codigo)
        {
            Codigo = codigo;
        }

        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public int QuantidadeDias { get; set; }
    }

    public class Instrucao_BancoBrasil : Instrucao { public Instrucao_BancoBrasil(int codigo) : base(codigo) { } }
    public class Instrucao_Santander : Instrucao { public Instrucao_Santander(int codigo) : base(codigo) { } }
    public class Instrucao_Caixa : Instrucao { public Instrucao_Caixa(int codigo) : base(codigo) { } }
    public class Instrucao_Bradesco : Instrucao { public Instrucao_Bradesco(int codigo) : base(codigo) { } }
    public class Instrucao_Itau : Instrucao { public Instrucao_Itau(int codigo) : base(codigo) { } }

    public class Instrucao_Sicredi : Instrucao
    {
        public Instrucao_Sicredi(int codigo) : base(codigo) { }

        public Instrucao_Sicredi(int codigo, int dias) : base(codigo)
        {
            QuantidadeDias = dias;
        }
    }

    public interface IEspecieDocumento
    {
        string Codigo { get; }
        string Sigla { get; }
    }

    /// <summary>
    /// The kind of document the slip charges; 2 (bank codes) or 17 (FEBRABAN) are trade bills.
    /// </summary>
    public class EspecieDocumento : IEspecieDocumento
    {
        public EspecieDocumento(int codigo) : this(codigo.ToString("00")) { }

        public EspecieDocumento(string codigo)
        {
            Codigo = codigo;
        }

        public string Codigo { get; }

        /// <summary>
        /// The sigla is "DM" for every code. In Boleto.Net the sigla follows the kind of document,
        /// for example "NP" for a promissory note.
        /// </summary>
        public string Sigla => "DM";
    }

    public class EspecieDocumento_BancoBrasil : EspecieDocumento { public EspecieDocumento_BancoBrasil(string codigo) : base(codigo) { } }
    public class EspecieDocumento_Santander : EspecieDocumento { public EspecieDocumento_Santander(string codigo) : base(codigo) { } }
    public class EspecieDocumento_Caixa : EspecieDocumento { public EspecieDocumento_Caixa(string codigo) : base(codigo) { } }
    public class EspecieDocumento_Bradesco : EspecieDocumento { public EspecieDocumento_Bradesco(string codigo) : base(codigo) { } }
    public class EspecieDocumento_Itau : EspecieDocumento { public EspecieDocumento_Itau(string codigo) : base(codigo) { } }
    public class EspecieDocumento_Sudameris : EspecieDocumento { public EspecieDocumento_Sudameris(string codigo) : base(codigo) { } }
    public class EspecieDocumento_Sicredi : EspecieDocumento { public EspecieDocumento_Sicredi(string codigo) : base(codigo) { } }

    /// <summary>
    /// What the remittance file asks the bank to do with a slip.
    /// </summary>
    public class Remessa
    {
        public string TipoDocumento { get; set; }
        public string CodigoOcorrencia { get; set; }
    }

    public enum TipoArquivo
    {
        CNAB240,
        CNAB400
    }

    internal static class Calculos
    {
        /// <summary>
        /// Modulo 11 check digit with weights 2 up to the given base, from the right.
        /// </summary>
        public static int Modulo11(string numero, int pesoMaximo)
        {
            int soma = 0, peso = 2;
            for (int i = numero.Length - 1; i >= 0; i--)
            {
                soma += (numero[i] - '0') * peso;
                peso = peso == pesoMaximo ? 2 : peso + 1;
            }

            int resto = 11 - soma % 11;
            return resto >= 10 ? 0 : resto;
        }

        /// <summary>
        /// Modulo 10 check digit with weights 2 and 1 alternating from the right.
        /// </summary>
        public static int Modulo10(string numero)
        {
            int soma = 0, peso = 2;
            for (int i = numero.Length - 1; i >= 0; i--)
            {
                int produto = (numero[i] - '0') * peso;
                soma += produto / 10 + produto % 10;
                peso = peso == 2 ? 1 : 2;
            }

            return (10 - soma % 10) % 10;
        }

        public static string Digitos(string texto)
        {
            var digitos = new System.Text.StringBuilder();
            foreach (char c in texto ?? string.Empty)
                if (char.IsDigit(c))
                    digitos.Append(c);
            return digitos.ToString();
        }

        public static string Numero(string texto, int tamanho)
        {
            string digitos = Digitos(texto);
            return digitos.Length > tamanho ? digitos.Substring(digitos.Length - tamanho) : digitos.PadLeft(tamanho, '0');
        }

        public static string Texto(string texto, int tamanho)
        {
            string valor = texto ?? string.Empty;
            return valor.Length > tamanho ? valor.Substring(0, tamanho) : valor.PadRight(tamanho);
        }
    }
}
