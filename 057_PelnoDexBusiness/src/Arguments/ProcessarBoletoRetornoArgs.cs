/*
 * Pairs a BoletoRetornoRecebimentoArgs with a string PrimaryKey; the key is held as text and both
 * members start null.
 */
using PelnoDex.Business.Cadastros.Cliente;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using PelnoDex.Domain.Enums.Financeiro;

namespace PelnoDex.Business.Arguments
{
    public class ProcessarBoletoRetornoArgs
    {
        public string PrimaryKey { get; set; }
        public BoletoRetornoRecebimentoArgs BoletoRetornoRecebimentoArgs { get; set; }
    }
}
