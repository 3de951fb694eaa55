namespace PelnoDex.Business.Enums
{
    /// <summary>
    /// Menu ids of the register pages whose records carry images (OperacaoCadastroVO.Funcao holds
    /// the menu id of the page that saved the record). 111 is the product register (the product
    /// thumbnails read Funcao 111), 112 the product tables menu the group reports hang from, 18 the
    /// customer register the customer reports hang from. The quick customer register has no page
    /// of its own in the catalogue: it saves under the customer register's menu.
    /// </summary>
    public static class CadMenuEnum
    {
        public const int Cliente = 18;

        public const int ClienteCadastroRapido = 18;

        public const int CadastroProduto = 111;

        public const int CadastroGrupo = 112;
    }
}
