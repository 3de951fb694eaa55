namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Sale states as the list of sent sales reads them; VendaEnviada is a finished sale (VendaEstadoEnum.FINALIZADA).
    /// </summary>
    public enum EstadoVendaEnum
    {
        VendaEnviada = VendaEstadoEnum.FINALIZADA,
    }
}
