using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Pessoa
{
    /// <summary>
    /// Tax regime of a company: the ids of the TbCad_EFD_RegimeFiscal rows (see Repository.RegimesFiscais).
    /// </summary>
    public enum EfdRegimeFiscalEnum
    {
        [Description("Simples Nacional")]
        SIMPLES_NACIONAL = 1,
        [Description("Lucro Presumido")]
        LUCRO_PRESUMIDO = 2,
        [Description("Lucro Real")]
        LUCRO_REAL = 3
    }
}
