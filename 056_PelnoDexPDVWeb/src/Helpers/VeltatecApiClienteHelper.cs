/*
 * Queries the remote client API for a CPF/CNPJ and reduces each answer to a (connected, ok,
 * mensagem) tuple, where connected is false only when the call threw. The registration check
 * blocks only when the lookup succeeds and returns no client. The financial check runs for empresa
 * 1 and then empresa 2, and blocks when the oldest boleto is more than ten days past due.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Api.Client.Helpers;

using System.Linq;

namespace PelnoDex.PDV.Web.Helpers
{
    internal static class VeltatecApiClienteHelper
    {
        const string CONTRATO_SUSPENSO_OU_BLOQUEADO = "Contrato suspenso ou bloqueado. Contate o suporte.";
        const string FALHA_AO_CHECAR_CONTRATO_SISTEMA_GESTOR = "Falha ao checar o contrato no Sistema Gestor.";

        public static (bool connected, bool ok, string mensagem) ChecarCadastroCliente(string cpfCnpj)
        {
            try
            {
                var (res, cliente) = TaskUtils.Run(async () => await ClientHelper.ChecarCadastroCliente(cpfCnpj));

                // A lookup that reports failure counts as passing, not as blocked.
                if (!res)
                {
                    return (true, true, null);
                }

                if (cliente == null || cliente.Count == 0)
                {
                    return (true, false, CONTRATO_SUSPENSO_OU_BLOQUEADO);
                }

                return (true, true, null);

            }
            catch (Exception ex)
            {
                return (false, false, $"{FALHA_AO_CHECAR_CONTRATO_SISTEMA_GESTOR}{StringUtils.NewLine()}{ex.Message}");
            }
        }

        public static (bool connected, bool ok, string mensagem) ChecarFinenceiroCliente(string cpfCnpj)
        {
            // Empresa 2 is consulted only if empresa 1 passes, so the first failing result is the
            // one returned.
            var (connected, ok, mensagem) = ChecarFinenceiroCliente(1, cpfCnpj);

            if (!ok)
            {
                return (connected, ok, mensagem);
            }
            
            return ChecarFinenceiroCliente(2, cpfCnpj);
        }

        public static (bool connected, bool ok, string mensagem) ChecarFinenceiroCliente(int empresa, string cpfCnpj)
        {
            try
            {
                var (res, boletos) = TaskUtils.Run(async () => await ClientHelper.ChecarFinenceiroCliente(empresa, cpfCnpj));

                if (!res)
                {
                    return (true, false, "Não foi possível checar o financeiro no Sistema Gestor.");
                }

                if (boletos == null || boletos.Count == 0)
                {
                    return (true, true, null);
                }

                var now = DateTime.Now.Date;

                // Boletos with no due date sort first and are then treated as due today, which
                // keeps the check passing.
                var boletoMaisAntigo = boletos.OrderBy(boleto => boleto.DataVencimento).FirstOrDefault();
                var dataVencimentoMaisAntiga = boletoMaisAntigo?.DataVencimento?.Date ?? now;

                // There are ten days of grace, compared by date only. A boleto due on day D is
                // tolerated through D+10 and blocks from D+11 on.
                var limiteLiberacao = dataVencimentoMaisAntiga.Date.AddDays(10);

                if (now > limiteLiberacao)
                {
                    return (true, false, CONTRATO_SUSPENSO_OU_BLOQUEADO);
                }

                return (true, true, null);
            }
            catch (Exception ex)
            {
                return (false, false, $"{FALHA_AO_CHECAR_CONTRATO_SISTEMA_GESTOR}{StringUtils.NewLine()}{ex.Message}");
            }
        }
        
    }
}
