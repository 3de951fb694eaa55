namespace PelnoDex.Domain.Enums.Operacao
{
    /// <summary>
    /// Menu ids stored in OperacaoCadastroVO.Funcao by the register pages (the menu of the page
    /// that saved the record): 111 the product register, 18 the customer register.
    /// </summary>
    public enum FuncaoMenuEnum
    {
        ClienteOperacoesCliente = 18,

        ProdutoOperacoesProduto = 111
    }
}
