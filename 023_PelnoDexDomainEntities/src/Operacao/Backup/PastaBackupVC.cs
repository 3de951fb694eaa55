/*
 * Maps a view row naming one backup folder and whether it is the default one; the folder string is
 * the only key.
 */
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Operacao.Backup
{
    [Table(Name = "VwThr_PastaBackup", IsNotDefinition = true)]
    public class PastaBackupVC : PelnoDexEntity
    {
        [CompositeKeyPart]
        [Column(Name = "Pasta", Header = "Pasta", Description = "Pasta")]
        public string Pasta { get; set; }

        /// <summary>
        /// A boolean flag here, whereas BackupServicoAutomaticoVO keeps the default folder as a
        /// string.
        /// </summary>
        [Column(Name = "PastaPadrao", Header = "Pasta Padrão", Description = "É a pasta padrão")]
        public bool PastaPadrao { get; set; }
    }
}
