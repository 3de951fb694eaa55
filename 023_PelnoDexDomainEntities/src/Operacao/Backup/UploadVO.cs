/*
 * Records one upload of a backup file: the backup it came from, an optional destination, the
 * timestamp, the user, the state, the file name and an optional note. BackupLogVO can point at one
 * of these rows. DefaultText shows an upload by its timestamp, in the same way as BackupVO.
 */
using System;
using PelnoDex.Domain.Enums.Servico.Backup;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Generic;


namespace PelnoDex.Domain.Entities.Operacao.Backup
{
    [Table(Name = "TbThr_Upload", Description = "Tabela de Upload")]
    public class UploadVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cUpload", Header = "Código", Description = "Código do log de Upload")]
        public double? Id { get; set; }

        /// <summary>
        /// Required, so an upload row cannot exist without its source backup.
        /// </summary>
        [BelongsTo(Name = "cBackup", ForeignKey = "cBackup", Header = "Código do Backup", Description = "Código do Backup", IsNullable = false)]
        public BackupVO Backup { get; set; }

        /// <summary>
        /// A nullable enum, so an upload can be recorded before a destination is known.
        /// </summary>
        [Column(Name = "Destino", Header = "Destino", Description = "Destino(s) para onde foi realizado o Upload do arquivo", IsNullable = true)]
        public TipoUploadEnum? Destino { get; set; }

        [Column(Name = "DataHora", Header = "Data/Hora", Description = "Data e Hora da realização do Upload", IsOnlyDatePart = false, IsNullable = false)]
        public DateTime DataHora { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Header = "Usuário", Description = "Usuário que realizou o Upload", IsNullable = false)]
        public UsuarioVO Usuario { get; set; }

        [Column(Name = "Estado", Header = "Estado", Description = "Estado do Upload", IsNullable = false)]
        public PelnoDex.Domain.Enums.Servico.Backup.UploadEstadoEnum Estado { get; set; }

        [Column(Name = "NomeDoArquivo", Header = "Nome do Arquivo do Upload", IsNullable = true, Length = 150)]
        public string NomeDoArquivo { get; set; }

        /// <summary>
        /// Optional here, while the note in BackupLogVO is required; both are capped at 250
        /// characters.
        /// </summary>
        [Column(Name = "Observacao", Header = "Observação", IsNullable = true, Length = 250)]
        public string Observacao { get; set; }


        #region DefaultText
        /// <summary>
        /// Formats DataHora with the current culture, so the displayed text depends on the
        /// machine's regional settings.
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
