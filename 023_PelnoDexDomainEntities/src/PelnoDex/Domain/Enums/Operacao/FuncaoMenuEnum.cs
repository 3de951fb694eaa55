namespace PelnoDex.Domain.Enums.Operacao
{
    /// <summary>
    /// Menu ids stored in OperacaoCadastroVO.Funcao by the register pages (the menu of the page
    /// that saved the record): 111 the product register, 18 the customer register.
    /// </summary>
    public enum FuncaoMenuEnum
    {
        ClienteOperacoesCliente = 18,

        /// <summary>
        /// The other function customers' images are kept under (the PDV web server stores the
        /// images of the customers it registers with 19); the customer thumbnails look in both.
        /// </summary>
        ClienteOperacoesEmpresa = 19,

        ProdutoOperacoesProduto = 111
    }
}
