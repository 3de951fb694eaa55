/*
 * Buyer-presence kinds stored as 0–5 and 9; 6–8 are not members, and a defaulted field reads as
 * Nao.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.NotaFiscal
{
    public enum PresencaCompradorEnum
    {
        [Description("Não se aplica")]
        Nao = 0,
        [Description("Operação presencial")]
        Presencial = 1,
        [Description("Operação não presencial, pela Internet")]
        Internet = 2,
        [Description("Operação não presencial, Teleatendimento")]
        Teleatendimento = 3,
        [Description("NFC-e entrega em domicílio")]
        EntregaDomicilio = 4,
        [Description("Operação presencial, fora do estabelecimento")]
        ForaDoEstabelecimento = 5,
        /// <summary>
        /// Outros sits at 9 rather than 6, so a loop from 0 to the highest member's number passes
        /// through three unnamed values.
        /// </summary>
        [Description("Operação não presencial, outros")]
        Outros = 9
    }
}
