/*
 * Lists NF-e schema package versions as enum members; each Description repeats the member name,
 * and numbering starts at 3 rather than 0.
 */
using System.ComponentModel;

namespace PelnoDex.Core.Enums
{
    public enum PacoteLiberacaoNFe
    {
        #region Declarations

        [Description("PL_008d")]
        PL_008d = 3,

        [Description("PL_008h")]
        PL_008h = 4,

        [Description("PL_009")]
        PL_009 = 5,

        [Description("PL_009g")]
        PL_009g = 6,

        [Description("PL_009k")]
        PL_009k = 7,

        [Description("PL_009o")]
        PL_009o = 8,

        #endregion
    }
}
