namespace PelnoDex.Business.Operacoes.EFD
{
    /// <summary>
    /// Enumerador com as opções do "Tipo Data" do gerador Sped
    /// </summary>
    public enum SpedTipoDataEnum
    {
        /// <summary>
        /// Data de Emissão
        /// </summary>
        DataEmissao = 0,
        /// <summary>
        /// Data Autorizacao
        /// </summary>
        DataAutorizacao = 1,
        /// <summary>
        /// Data Lançamento
        /// </summary>
        DataLancamento = 2
    }
}
