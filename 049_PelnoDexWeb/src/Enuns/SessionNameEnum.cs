/*
 * Session key names; members take implicit values 0 to 4 in declaration order.
 */
namespace PelnoDex.Web.Enuns
{
    public enum SessionNameEnum
    {
        UsuarioCodigo,
        UsuarioLogin,
        UsuarioNome,
        EmpresaCodigo,
        EmpresaNome
    }
}
