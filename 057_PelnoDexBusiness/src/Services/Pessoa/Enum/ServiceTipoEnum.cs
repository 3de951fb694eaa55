using System;
using System.ComponentModel;

namespace PelnoDex.Business.Services.Pessoa.Enum
{
/// <summary>
    /// Tipos de Serviço de acesso a webServices de Pessoa (Cnpj e Cpf)
    /// </summary>
    public enum ServiceTipoEnum: int
    {
        /// <summary>
        /// The Description text is the label shown for the service type; the numeric values 1 and 2
        /// are what is stored.
        /// </summary>
        [Description("Consulta de CPF")]
        ConsultaCpf = 1,
        [Description("Consulta de CNPJ")]
        ConsultaCnpj = 2
    }
}
