/*
 * Holds the upload configuration for backups, with a master switch, two per-destination flags and
 * an optional linked user. All three flags default to false.
 */
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Domain.Entities.Operacao.Backup
{
    [Table(Name = "TbThr_BackupUpload", Description = "Tabela de configuração de Upload do Backup")]
    public class UploadServicoVO : PelnoDexEntity
    {
        /// <summary>
        /// Column name cUploadBackup differs from the table name TbThr_BackupUpload; the setter is
        /// protected.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cUploadBackup", Header = "Código", Description = "Código do serviço de Upload do Backup")]
        public double? Id { get; protected set; }

        [Column(Name = "IsRealizarUpload", Header = "Realizar Upload?", Default = false)]
        public bool IsRealizarUpload { get; set; }

        [Column(Name = "UploadGoogle", Header = "Upload para o Google?", Default = false)]
        public bool UploadGoogle { get; set; }

        [Column(Name = "UploadMega", Header = "Upload para o Mega?", Default = false)]
        public bool UploadMega { get; set; }

        /// <summary>
        /// Nullable, so the configuration can be saved before a user is chosen for authentication.
        /// </summary>
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Header = "Usuário", Description = "Usuário para autenticação do Google Drive", IsNullable = true)]
        public UsuarioVO Usuario { get; set; }
    }
}
