/*
 * Records one backup log entry: the backup it belongs to, an optional upload, the user, a
 * timestamp and a required note. Each entry points at exactly one BackupVO, so a backup can gather
 * many log lines over time.
 */
using System;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Generic;

namespace PelnoDex.Domain.Entities.Operacao.Backup
{
    [Table(Name = "TbThr_BackupLog", Description = "Tabela de log de Backup")]
    public class BackupLogVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cBackupLog", Header = "Código", Description = "Código do log de Backup")]
        public double? Id { get; set; }

        /// <summary>
        /// Declared nullable while Backup is required, so a log entry can be written before or
        /// without any upload.
        /// </summary>
        [BelongsTo(Name = "cUpload", ForeignKey = "cUpload", Header = "Código do Upload", Description = "Código do Upload", IsNullable = true)]
        public UploadVO Upload { get; set; }

        [BelongsTo(Name = "cBackup", ForeignKey = "cBackup", Header = "Código do Backup", Description = "Código do Backup", IsNullable = false)]
        public BackupVO Backup { get; set; }

        [Column(Name = "DataHora", Header = "Data/Hora", Description = "Data e Hora do log", IsOnlyDatePart = false, IsNullable = false)]
        public DateTime DataHora { get; set; }

        /// <summary>
        /// Required and capped at 250 characters, so longer messages must be cut before saving.
        /// </summary>
        [Column(Name = "Observacao", Header = "Observação", IsNullable = false, Length = 250)]
        public string Observacao { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Header = "Usuário", Description = "Usuário do log", IsNullable = false)]
        public UsuarioVO Usuario { get; set; }
    }
}
