/*
 * Declares an internal class with no members; it reads no preference.
 */
namespace PelnoDex.Business.Preferencias.Usuario.OrdemServico
{
    class PreferenciaUsuarioOrdemServicoBusiness
    {
    }
}
