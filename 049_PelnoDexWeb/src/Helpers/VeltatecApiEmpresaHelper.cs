/*
 * Copies a customer record's identity, address and contact fields into a company DTO. It stamps
 * the DTO with the version of the executing assembly and passes it to the client API's
 * company-configuration call through TaskUtils.Run.
 */
using Veltatec.Api.Client.Dtos.Cliente;
using Veltatec.Base.Utils;
using System.Reflection;
using Veltatec.Api.Client.Dtos.Empresa;
using Veltatec.Api.Client.Helpers;

namespace PelnoDex.Web.Helpers
{
    internal static class VeltatecApiEmpresaHelper
    {
        public static void ConfigEmpresa(ClienteDto cliente)
        {
            // The version comes from the executing assembly, which is this web project, not the
            // caller's assembly.
            var versao = Assembly.GetExecutingAssembly().GetVersion(false);
            // cliente must not be null, or the first property read throws NullReferenceException.
            var empresa = new EmpresaDto
            {
                CpfCnpj = cliente.CpfCnpj,
                ApelidoFantasia = cliente.ApelidoFantasia,
                NomeRazao = cliente.NomeRazao,
                Cep = cliente.Cep,
                Endereco = cliente.Endereco,
                Numero = cliente.Numero,
                Complemento = cliente.Complemento,
                Bairro = cliente.Bairro,
                Municipio = cliente.Municipio,
                Uf = cliente.Uf,
                Fone = cliente.Fone,
                Email = cliente.Email,
                VersaoVeltatec = versao
            };

            TaskUtils.Run(async () => { await ClientHelper.ConfigEmpresa(empresa); });
        }
    }
}
