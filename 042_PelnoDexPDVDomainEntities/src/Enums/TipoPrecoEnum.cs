namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Which price an item was sold at.
    /// </summary>
    public enum TipoPrecoEnum
    {
        Nenhum = 0,
        Normal = 1,
        PrecoVenda = 2,
        PrecoAtacado = 3,
        Promocao = 4,
        ScanntechPromocao = 5,
        TabelaEpharma = 6,
    }
}
