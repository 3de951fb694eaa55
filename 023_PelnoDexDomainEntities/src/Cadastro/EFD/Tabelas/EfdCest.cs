namespace PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas
{
    /// <summary>
    /// A CEST code as the CEST table service sends it (JSON); its members are named as the columns of
    /// TbCad_EFD_CEST (EfdCestVO) that the bulk merge fills.
    /// </summary>
    public class EfdCest
    {
        public string cCest { get; set; }

        public string Descricao { get; set; }

        public string NCMs { get; set; }
    }
}
