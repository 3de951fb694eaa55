namespace PelnoDex.Core
{
    /// <summary>
    /// Ids of the built-in reports of the catalogue (Repository.RelatoriosById) that the business
    /// code opens by name.
    /// </summary>
    public enum RelatorioEnum
    {
        /// <summary>250 - Operacoes - Distribuidora - Distribuicao de Carga.</summary>
        DistribuicaoCarga = 250
    }
}
