/*
 * Compression choice where Compressed is 0 and so the default.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Sistema
{
    public enum DbBackupCompressionEnum
    {
        [Description("Compactado")]
        Compressed = 0,
        [Description("Não Compactado")]
        NonCompressed = 1
    }
}
