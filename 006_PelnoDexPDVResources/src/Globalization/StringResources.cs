namespace PelnoDex.PDV.Resources.Globalization
{
    /// <summary>
    /// Texts shown by the PDV's business rules.
    /// </summary>
    public static class StringResources
    {
        public static string OperacaoVenda_LancamentoRealizado_Falha => "Falha ao realizar o lançamento da venda: ";
    }
}
