/*
 * Result carriers: IncluirItemResult bundles three value objects, while ErrorReturn wraps a
 * message string given at construction.
 */
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Atendimento;

namespace PelnoDex.Business.Operacoes.Atendimento.Mesa
{
    public class IncluirItemResult
    {
        public AtendimentoVO Atendimento { get; set; }
        public ImpressoraComandaVO ImpressoraPadrao { get; set; }
        /// <summary>
        /// The internal setter lets only code in this assembly assign this property, though any
        /// caller can read it.
        /// </summary>
        public AtendimentoMesaPedidoVO AtendimentoMesaPedido { get; internal set; }
    }

    public class ErrorReturn {
        public ErrorReturn(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
    }
}
