/*
 * Upload targets 1 and 2; 0 is not a member.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Servico.Backup
{
    public enum TipoUploadEnum
    {
        [Description("Google Drive")]
        GoogleDrive = 1,
        [Description("Mega")]
        Mega = 2
    }
}
