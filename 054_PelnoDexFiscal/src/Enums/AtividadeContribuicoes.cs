/*
 * Activity indicator with values 0 to 4, then Outros jumping to 9; there are no Description
 * attributes.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum AtividadeContribuicoes {
        Industrial = 0,
        PretadorServicos = 1,
        AtividadeComercio = 2,
        PessoaJuridicaReferida = 3,
        AtividadeImobiliaria = 4,
        Outros = 9,
    }
}
