
namespace PelnoDex.Business.Enums.Financeiro
{
    /// <summary>
    /// The value must match the cost center record with ID 12 in the database.
    /// </summary>
    public enum CentroCustoEnum
    {
        /// <summary>
        /// Centro de custo ID "12" = Transferencia Registradora Tesouraria
        /// </summary>
        TransferenciaRegistradoraTesouraria = 12
    }
}
