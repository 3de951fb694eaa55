/*
 * Names three file kinds. Each Description gives a singular label, and the values 0 to 2 follow
 * the order of declaration.
 */
namespace Safe.Domain.Entities.IntegradorBancoTopazo
{
    using System.ComponentModel;
    public enum TipoArquivoEnum
    {
        [Description("Venda")]
        Vendas,
        [Description("Cancelamento")]
        Cancelamentos,
        [Description("Recebimento")]
        Recebimentos
    }
}
