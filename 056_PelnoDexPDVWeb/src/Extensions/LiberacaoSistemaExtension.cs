/*
 * Copies a LiberacaoSistemaDtoResponse into the given WsResult. IsBloqueado is set to the negation
 * of IsLiberado, and Mensagem and Contrato are copied as they are. The same result object is
 * changed and returned.
 */
using PelnoDex.PDV.Model.Models.Operacoes.Liberacao;
using PelnoDex.PDV.Web.Results;

namespace PelnoDex.PDV.Web.Extensions
{
    internal static class LiberacaoSistemaExtension
    {
        public static WsResult ConfigureWsResult(this LiberacaoSistemaDtoResponse liberacaoPdvResult, WsResult result)
        {
            result.IsBloqueado = !liberacaoPdvResult.IsLiberado;
            result.Mensagem = liberacaoPdvResult.Mensagem;
            result.Contrato = liberacaoPdvResult.Contrato;

            return result;
        }
    }
}
