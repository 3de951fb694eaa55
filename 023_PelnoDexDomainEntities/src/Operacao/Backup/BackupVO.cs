/*
 * Describes one backup run: the folders used for saving and for locating the file, the timestamp,
 * the user, the state and the file name. It also keeps two flags, one for whether the upload
 * happened and one for whether the run was automatic. Log entries and uploads both refer back to
 * this entity. DefaultText shows a backup by its timestamp.
 */
using System;
using PelnoDex.Domain.Enums.Servico.Backup;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Generic;

namespace PelnoDex.Domain.Entities.Operacao.Backup
{
    [Table(Name = "TbThr_Backup", Description = "Tabela de Backup")]
    public class BackupVO : PelnoDexEntity
    {
        /// <summary>
        /// Unlike the configuration entities, this key has a public setter.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cBackup", Header = "Código", Description = "Código do log de Backup")]
        public double? Id { get; set; }

        [Column(Name = "Pastas", Header = "Pastas", Description = "Pasta(s) onde foi salvo o arquivo de Backup", IsNullable = true, Length = 150)]
        public string Pastas { get; set; }

        [Column(Name = "PastasArquivo", Header = "Pastas Arquivo", Description = "Pastas utilizadas para procura do arquivo para download", IsNullable = true, Length = 150)]
        public string PastasArquivo { get; set; }

        [Column(Name = "DataHora", Header = "Data/Hora", Description = "Data e Hora da realização do Backup", IsOnlyDatePart = false, IsNullable = false)]
        public DateTime DataHora { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Header = "Usuário", Description = "Usuário do backup", IsNullable = false)]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// Declared with its full namespace even though that namespace is already imported.
        /// </summary>
        [Column(Name = "Estado", Header = "Estado", Description = "Estado do Backup", IsNullable = false)]
        public PelnoDex.Domain.Enums.Servico.Backup.BackupEstadoEnum Estado { get; set; }

        [Column(Name = "NomeDoArquivo", Header = "Nome do Arquivo de Backup", IsNullable = true, Length = 150)]
        public string NomeDoArquivo { get; set; }

        /// <summary>
        /// Defaults to false and is not nullable; a related UploadVO row does not set this flag by
        /// itself.
        /// </summary>
        [Column(Name = "IsUploadRealizado", Header = "Upload Realizado?", IsNullable = false, Default = false)]
        public bool IsUploadRealizado { get; set; }

        [Column(Name = "IsBackupAutomatico", Header = "Backup Automático?", IsNullable = false, Default = false)]
        public bool IsBackupAutomatico { get; set; }

        #region DefaultText
        /// <summary>
        /// Returns only DataHora, formatted with the current culture, so the same backup can show
        /// day and month in a different order on machines with different regional settings.
        /// </summary>
        public override string DefaultText
        {
            get
            {
                return this.DataHora.ToString(System.Globalization.CultureInfo.CurrentCulture);
            }
        }
        #endregion
    }
}
