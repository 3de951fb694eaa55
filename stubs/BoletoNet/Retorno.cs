// Stand-in for Boleto.Net's return files: the CNAB 240 (segments T and U) and CNAB 400 detail
// records the bank writes back, and the FEBRABAN movement and motive codes they carry.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BoletoNet
{
    public class MotivoOcorrenciaArgs
    {
        public string Codigo { get; set; }
        public string Descricao { get; set; }
    }

    public class CodigoMovimento
    {
        public CodigoMovimento(int codigo)
        {
            Codigo = codigo;
            Descricao = Retorno.Movimentos.TryGetValue(codigo, out string descricao) ? descricao : "Movimento " + codigo.ToString("00");
        }

        public int Codigo { get; }
        public string Descricao { get; }
    }

    public class SegmentoT
    {
        public int CodigoBanco { get; set; }
        public CodigoMovimento CodigoMovimento { get; set; }
        public string NossoNumero { get; set; }
        public string NumeroDocumento { get; set; }
        public DateTime DataVencimento { get; set; }
        public decimal ValorTitulo { get; set; }
        public decimal ValorTarifas { get; set; }
        public string CodigoRejeicao { get; set; }
    }

    public class SegmentoU
    {
        public decimal ValorPagoPeloSacado { get; set; }
        public decimal ValorLiquidoASerCreditado { get; set; }
        public DateTime DataOcorrencia { get; set; }
        public DateTime DataCredito { get; set; }
    }

    public class DetalheRetornoCNAB240
    {
        public SegmentoT SegmentoT { get; set; }
        public SegmentoU SegmentoU { get; set; }
    }

    public class DetalheRetorno
    {
        public string NossoNumero { get; set; }
        public int CodigoOcorrencia { get; set; }
        public string DescricaoOcorrencia { get; set; }
        public string NumeroDocumento { get; set; }
        public DateTime DataVencimento { get; set; }
        public DateTime DataOcorrencia { get; set; }
        public DateTime DataCredito { get; set; }
        public decimal ValorTitulo { get; set; }
        public decimal TarifaCobranca { get; set; }
        public decimal ValorPago { get; set; }
    }

    internal static class Retorno
    {
        public static readonly Dictionary<int, string> Movimentos = new Dictionary<int, string>
        {
            { 2, "Entrada Confirmada" }, { 3, "Entrada Rejeitada" }, { 6, "Liquidação" }, { 9, "Baixa" },
            { 12, "Confirmação de Abatimento" }, { 14, "Confirmação de Alteração de Vencimento" },
            { 17, "Liquidação após Baixa" }, { 19, "Confirmação de Instrução de Protesto" },
            { 25, "Protestado e Baixado" }, { 26, "Instrução Rejeitada" }, { 28, "Débito de Tarifas/Custas" },
            { 30, "Alteração de Dados Rejeitada" }
        };

        public static readonly Dictionary<string, string> MotivosLiquidacao = new Dictionary<string, string>
        {
            { "01", "Por Saldo" }, { "02", "Por Conta" }, { "03", "Liquidação no Guichê de Caixa em Dinheiro" }, { "04", "Compensação Eletrônica" },
            { "05", "Compensação Convencional" }, { "06", "Por Meio Eletrônico" }, { "07", "Após Feriado Local" }, { "08", "Em Cartório" }
        };

        public static readonly Dictionary<string, string> MotivosRejeicao = new Dictionary<string, string>
        {
            { "01", "Código do Banco Inválido" }, { "03", "Código do Segmento Inválido" }, { "05", "Código de Movimento Inválido" },
            { "07", "Agência/Conta/DV Inválido" }, { "08", "Nosso Número Inválido" }, { "09", "Nosso Número Duplicado" },
            { "10", "Carteira Inválida" }, { "16", "Data de Vencimento Inválida" }, { "20", "Valor do Título Inválido" }
        };

        /// <summary>The file's records; a file whose header names another bank (at the given position) is refused.</summary>
        public static List<string> Linhas(IBanco banco, Stream arquivo, int posicaoBanco)
        {
            var linhas = new StreamReader(arquivo, Encoding.UTF8).ReadToEnd().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            string codigo = linhas.Count == 0 || linhas[0].Length < posicaoBanco + 3 ? string.Empty : linhas[0].Substring(posicaoBanco, 3);
            if (codigo != banco.Codigo.ToString("000"))
                throw new Exception($"O arquivo de retorno não é do banco {banco.Codigo:000}.");
            return linhas;
        }

        public static decimal Valor(string linha, int inicio, int tamanho) => decimal.Parse(linha.Substring(inicio, tamanho), CultureInfo.InvariantCulture) / 100;

        /// <summary>A date (ddMMyyyy or ddMMyy); zeros or blanks are no date.</summary>
        public static DateTime Data(string linha, int inicio, int tamanho)
        {
            string texto = linha.Substring(inicio, tamanho);
            return DateTime.TryParseExact(texto, tamanho == 8 ? "ddMMyyyy" : "ddMMyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime data) ? data : DateTime.MinValue;
        }
    }
}

namespace BoletoNet.Arquivo
{
    /// <summary>
    /// The CNAB 240 return file: each slip's segment T (positions, 1-based, FEBRABAN: movement
    /// 16-17, nosso número 38-57, document 59-73, due date 74-81, value 82-96, fees 199-213,
    /// motives 214-223) and the segment U after it (paid 78-92, net credited 93-107, occurrence
    /// date 138-145, credit date 146-153).
    /// </summary>
    public class ArquivoRetornoCNAB240
    {
        public List<DetalheRetornoCNAB240> ListaDetalhes { get; } = new List<DetalheRetornoCNAB240>();

        public void LerArquivoRetorno(IBanco banco, Stream arquivo)
        {
            foreach (string linha in Retorno.Linhas(banco, arquivo, 0).Where(l => l.Length >= 240 && l[7] == '3'))
            {
                if (linha[13] == 'T')
                    ListaDetalhes.Add(new DetalheRetornoCNAB240
                    {
                        SegmentoT = new SegmentoT
                        {
                            CodigoBanco = int.Parse(linha.Substring(0, 3)),
                            CodigoMovimento = new CodigoMovimento(int.Parse(linha.Substring(15, 2))),
                            NossoNumero = linha.Substring(37, 20).Trim(),
                            NumeroDocumento = linha.Substring(58, 15).Trim(),
                            DataVencimento = Retorno.Data(linha, 73, 8),
                            ValorTitulo = Retorno.Valor(linha, 81, 15),
                            ValorTarifas = Retorno.Valor(linha, 198, 15),
                            CodigoRejeicao = linha.Substring(213, 10)
                        }
                    });
                else if (linha[13] == 'U' && ListaDetalhes.Count > 0)
                    ListaDetalhes[ListaDetalhes.Count - 1].SegmentoU = new SegmentoU
                    {
                        ValorPagoPeloSacado = Retorno.Valor(linha, 77, 15),
                        ValorLiquidoASerCreditado = Retorno.Valor(linha, 92, 15),
                        DataOcorrencia = Retorno.Data(linha, 137, 8),
                        DataCredito = Retorno.Data(linha, 145, 8)
                    };
            }
        }
    }

    /// <summary>
    /// The CNAB 400 return file: its header names the bank at positions 77-79; each detail
    /// record (type 1) gives the nosso número (71-82), occurrence (109-110) and its date (111-116),
    /// document (117-126), due date (147-152), value (153-165), fee (176-188), paid (254-266) and
    /// credit date (296-301).
    /// </summary>
    public class ArquivoRetornoCNAB400
    {
        public List<DetalheRetorno> ListaDetalhe { get; } = new List<DetalheRetorno>();

        public void LerArquivoRetorno(IBanco banco, Stream arquivo)
        {
            foreach (string linha in Retorno.Linhas(banco, arquivo, 76).Where(l => l.Length >= 400 && l[0] == '1'))
            {
                var ocorrencia = new CodigoMovimento(int.Parse(linha.Substring(108, 2)));
                ListaDetalhe.Add(new DetalheRetorno
                {
                    NossoNumero = linha.Substring(70, 12).Trim(),
                    CodigoOcorrencia = ocorrencia.Codigo,
                    DescricaoOcorrencia = ocorrencia.Descricao,
                    DataOcorrencia = Retorno.Data(linha, 110, 6),
                    NumeroDocumento = linha.Substring(116, 10).Trim(),
                    DataVencimento = Retorno.Data(linha, 146, 6),
                    ValorTitulo = Retorno.Valor(linha, 152, 13),
                    TarifaCobranca = Retorno.Valor(linha, 175, 13),
                    ValorPago = Retorno.Valor(linha, 253, 13),
                    DataCredito = Retorno.Data(linha, 295, 6)
                });
            }
        }
    }
}
