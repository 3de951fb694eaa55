namespace PelnoDex.Business.Operacoes.NotaFiscal
{
    /// <summary>
    /// Codes of the electronic invoice models: 55 the NF-e, 65 the consumer NFC-e.
    /// </summary>
    public static class ModeloNFE
    {
        public const string MODELO_NFE = "55";

        public const string MODELO_NFCE = "65";
    }
}
