namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Kind of person an operator log entry refers to.
    /// </summary>
    public enum SistemaLogUsuarioTipoEnum
    {
        Operador = 0,
        Vendedor = 1,
        Supervisor = 2,
        SuperUsuario = 3,
        Cliente = 4,
    }
}
