/*
 * Lists the 27 federative units, numbered 0 to 26 in alphabetical order of the full name in each
 * Description, not of the two-letter member name.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.NotaFiscal
{
    public enum UnidadeFederativa
    {
        /// <summary>
        /// AC is 0, so a field left at its default reads as Acre rather than as no state.
        /// </summary>
        [Description("Acre")]
        AC = 0,
        [Description("Alagoas")]
        AL = 1,
        /// <summary>
        /// Sorting by full name puts AP (Amapá) at 2 before AM (Amazonas) at 3, and PR (Paraná) at
        /// 15 after PB (Paraíba) at 14. These numbers are list positions, not official numeric
        /// state codes.
        /// </summary>
        [Description("Amapá")]
        AP = 2,
        [Description("Amazonas")]
        AM = 3,
        [Description("Bahia")]
        BA = 4,
        [Description("Ceará")]
        CE = 5,
        [Description("Distrito Federal")]
        DF = 6,
        [Description("Espírito Santo")]
        ES = 7,
        [Description("Goiás")]
        GO = 8,
        [Description("Maranhão")]
        MA = 9,
        [Description("Mato Grosso")]
        MT = 10,
        [Description("Mato Grosso do Sul")]
        MS = 11,
        [Description("Minas Gerais")]
        MG = 12,
        [Description("Pará")]
        PA = 13,
        [Description("Paraíba")]
        PB = 14,
        [Description("Paraná")]
        PR = 15,
        [Description("Pernambuco")]
        PE = 16,
        [Description("Piauí")]
        PI = 17,
        [Description("Rio de Janeiro")]
        RJ = 18,
        [Description("Rio Grande do Norte")]
        RN = 19,
        [Description("Rio Grande do Sul")]
        RS = 20,
        [Description("Rondônia")]
        RO = 21,
        [Description("Roraima")]
        RR = 22,
        [Description("Santa Catarina")]
        SC = 23,
        [Description("São Paulo")]
        SP = 24,
        [Description("Sergipe")]
        SE = 25,
        [Description("Tocantins")]
        TO = 26
    }
}
