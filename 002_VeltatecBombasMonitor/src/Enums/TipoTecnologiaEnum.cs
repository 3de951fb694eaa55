/*
 * Supported pump controller technologies; Preferences stores the chosen one by member name.
 */
namespace Veltatec.Bombas.Monitor.Enums
{
    public enum TipoTecnologiaEnum
    {
        CompanyTec,
        ControlTech,
        EZTech,
        Hiro,
    }
}
