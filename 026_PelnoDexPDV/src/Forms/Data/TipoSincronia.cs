/*
 * Choice of synchronisation direction with two values, Enviar and Receber.
 */
namespace PelnoDex.PDV.Forms.Data
{
    public enum TipoSincronia
    {
        Enviar,
        Receber
    }
}
