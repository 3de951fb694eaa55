using PelnoDex.WebUtils.Result;
using Veltatec.Api.HubDev.Client.Helpers;
using Veltatec.Base.Utils;

namespace PelnoDex.WebUtils.Utils
{
    /// <summary>
    /// CEP look-up for the address fields of the pages, through the vendor's look-up API.
    /// </summary>
    public static class CepUtils
    {
        /// <summary>
        /// The address of the CEP; an unknown CEP is refused by the API's own check.
        /// </summary>
        public static CepResult ConsultarCep(string cep)
        {
            var endereco = TaskUtils.Run(() => ConsultaHelper.ConsultarCep(cep)).Result;
            return new CepResult
            {
                Logradouro = endereco.Logradouro,
                Bairro = endereco.Bairro,
                Localidade = endereco.Localidade,
                Uf = endereco.Uf
            };
        }
    }
}
