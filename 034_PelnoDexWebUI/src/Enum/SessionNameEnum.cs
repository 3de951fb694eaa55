/*
 * The five members take implicit values 0 to 4, so reordering them changes their numbers.
 */
using System;

namespace PelnoDex.Web.UI.Enum
{
    public enum SessionNameEnum
    {
        UsuarioLogin,
        UsuarioNome,
        UsuarioCodigo,
        EmpresaCodigo,
        EmpresaNome
    }
}
