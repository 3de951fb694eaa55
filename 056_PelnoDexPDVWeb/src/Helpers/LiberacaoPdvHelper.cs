/*
 * Turns the results of remote customer checks into a release decision for the PDV contract, as a
 * LiberacaoSistemaDtoResponse. ChecarCadastro and ChecarCadastroEFinanceiro handle an unreachable
 * service differently: the first releases the contract, the second throws. ValidarLiberacao then
 * turns a not-released response into an InvalidLicenseException carrying its message.
 */
using System.Text;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Model.Models.Operacoes.Liberacao;
using PelnoDex.PDV.Web.Exceptions;

namespace PelnoDex.PDV.Web.Helpers
{
    internal static class LiberacaoPdvHelper
    {
        public static LiberacaoSistemaDtoResponse ChecarCadastro(string cpfCnpj, string contrato)
        {
            var (connected, ok, mensagem) = VeltatecApiClienteHelper.ChecarCadastroCliente(cpfCnpj);

            // When the registration service can't be reached, the contract is still released, so
            // only a confirmed negative answer blocks it.
            if (!connected)
            {
                return LiberacaoSistemaDtoResponse.Liberado(contrato);
            }

            if (!ok)
            {
                return LiberacaoSistemaDtoResponse.NaoLiberado(mensagem, contrato);
            }

            return LiberacaoSistemaDtoResponse.Liberado(contrato);
        }

        public static LiberacaoSistemaDtoResponse ChecarCadastroEFinanceiro(string cpfCnpj, string contrato)
        {
            // Registration is checked first, and the financial check runs only if it passes. A
            // lost connection on either check throws InvalidOperationException with the failure
            // text instead of returning a response.
            var (cadConnected, cadOk, cadMensagem) = VeltatecApiClienteHelper.ChecarCadastroCliente(cpfCnpj);

            if (!cadConnected)
            {
                throw new System.InvalidOperationException(cadMensagem);
            }

            if (!cadOk)
            {
                return LiberacaoSistemaDtoResponse.NaoLiberado(cadMensagem, contrato);
            }

            var (finConnected, finOk, finMensagem) = VeltatecApiClienteHelper.ChecarFinenceiroCliente(cpfCnpj);

            if (!finConnected)
            {
                throw new System.InvalidOperationException(finMensagem);
            }

            if (!finOk)
            {
                return LiberacaoSistemaDtoResponse.NaoLiberado(finMensagem, contrato);
            }

            return LiberacaoSistemaDtoResponse.Liberado(contrato);
        }


        public static string ConcatMensagemNaoLiberado(params string[] mensagens)
        {
            var mensagem = new StringBuilder();

            foreach (var str in mensagens)
            {
                // Null or empty messages are skipped, and each kept one ends with a line break. If
                // no messages are kept, the result is an empty string.
                if (string.IsNullOrEmpty(str)) continue;
                mensagem.AppendLine(str);
            }

            return mensagem.ToString();
        }

        public static void ValidarLiberacao(LiberacaoSistemaDtoResponse liberacaoPdvResult)
        {
            if (!liberacaoPdvResult.IsLiberado)
            {
                throw new InvalidLicenseException(liberacaoPdvResult.Mensagem);
            }
        }

    }
}
