/*
 * Goods identification numbered from 1: Bem (1) or Componente (2).
 */
namespace PelnoDex.Fiscal.Enums {
    public enum IdentificacaoMercadoria {
        Bem = 1,
        Componente = 2,
    }
}
