/*
 * Recipient indicator defining only the values 1, 2 and 9.
 */
namespace PelnoDex.Fiscal.EnumsFiscal {
    public enum IndicadorDestinatario {
        ICMSPagamentoAVista = 1,
        Isento = 2,
        NaoContribuinte = 9,
    }
}
