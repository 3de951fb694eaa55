/*
 * Maps a view row with one backup time and whether an upload should follow it; the time string on
 * its own forms the key.
 */
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Operacao.Backup
{
    [Table(Name = "VwThr_HorarioBackup", IsNotDefinition = true)]
    public class HorarioBackupVC : PelnoDexEntity
    {
        /// <summary>
        /// The composite key has a single part, so two rows with the same time string count as the
        /// same entity.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "Horario", Header = "Horário", Description = "Horário")]
        public string Horario { get; set; }

        [Column(Name = "IsRealizarUpload", Header = "Realizar Upload?", Default = false)]
        public bool IsRealizarUpload { get; set; }
    }
}
