/*
 * Names the two NF-e environments, production (1) and homologation (2), with Portuguese display
 * descriptions.
 */
using System.ComponentModel;

namespace PelnoDex.Core.Enums
{
    public enum TipoAmbienteNFe
    {
        #region Declarations

        [Description("Produção")]
        Producao = 1,

        [Description("Homologação")]
        Homologacao = 2,

        #endregion
    }
}
