namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Which price an item was sold at: its normal sale price, or a price that carries a discount
    /// of its own (wholesale, promotion, Scanntech, e-Pharma table).
    /// </summary>
    public enum TipoPrecoEnum
    {
        Nenhum = 0,
        PrecoAtacado = 1,
        Promocao = 2,
        ScanntechPromocao = 3,
        TabelaEpharma = 4,
        Normal = Nenhum,
        PrecoVenda = Nenhum,
    }
}
