/*
 * Fuel kinds numbered 0–2 with Portuguese descriptions; an unset field reads as Gasolina.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Veiculo
{
    public enum CombustivelTipoEnum
    {
        [Description("Gasolina")]
        Gasolina = 0,
        [Description("Etenol")]
        Etenol = 1,
        [Description("Diesel")]
        Diesel = 2
    }
}
