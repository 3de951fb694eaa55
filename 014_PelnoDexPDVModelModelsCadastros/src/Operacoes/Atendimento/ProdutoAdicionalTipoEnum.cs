namespace PelnoDex.PDV.Model.Models.Operacoes.Atendimento
{
    /// <summary>
    /// Kind of an item's add-on (ProdutoAdicionalTipoId): an added product, a removed ingredient or
    /// a modifier; the screens name them as the action (Adicional) or its result (Adicionado).
    /// </summary>
    public enum ProdutoAdicionalTipoEnum
    {
        Adicional = 0,
        Remover = 1,
        Modificador = 2,
        Adicionado = Adicional,
        Removido = Remover,
        Modificado = Modificador,
    }
}
