/*
 * Looks up a customer by CPF/CNPJ through the client API and blocks on the asynchronous check. It
 * returns null when the API reports no customer, and otherwise the first match.
 */
using Veltatec.Api.Client.Dtos;
using Veltatec.Api.Client.Dtos.Cliente;
using Veltatec.Api.Client.Helpers;
using Veltatec.Base.Utils;
using System;
using System.Linq;

namespace PelnoDex.Web.Helpers
{
    internal static class VeltatecApiClienteHelper
    {
        public static ClienteDto GetCliente(string cpfCnpj)
        {
            // The number is reduced with OnlyNumericChars, and a null input stays null.
            cpfCnpj = cpfCnpj?.OnlyNumericChars();
            // The result is deconstructed into a flag and a list, so TaskUtils.Run hands back the
            // awaited tuple synchronously.
            var (isCliente, clientes) = TaskUtils.Run(async () =>
            {
                return await ClientHelper.ChecarCadastroCliente(cpfCnpj);
            });

            if (!isCliente)
            {
                return null;
            }

            // A customer flag with a null or empty list still yields null.
            return clientes?.FirstOrDefault();
        }
    }
}
