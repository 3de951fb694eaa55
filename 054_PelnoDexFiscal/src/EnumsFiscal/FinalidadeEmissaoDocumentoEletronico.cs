/*
 * Electronic document issue purpose numbered 1 to 3; 0 is undefined.
 */
namespace PelnoDex.Fiscal.EnumsFiscal {
    public enum FinalidadeEmissaoDocumentoEletronico {
        Normal = 1,
        Substituicao = 2,
        NormalComAjuste = 3,
    }
}
