/*
 * Holds the settings for automatic backup: an on/off switch, the scheduled times, the target
 * folders and a default folder. It also stamps the last change with a date and the user who made
 * it. The times and folders are free strings, and nothing in the class parses or checks their
 * format.
 */
using System;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Generic;

namespace PelnoDex.Domain.Entities.Operacao.Backup
{
    [Table(Name = "TbThr_BackupServicoAutomatico", Description = "Tabela de configuração do serviço de Backup")]
    public class BackupServicoAutomaticoVO : PelnoDexEntity
    {
        /// <summary>
        /// The key has a protected setter, so it cannot be assigned from outside the class
        /// hierarchy.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cBackupServicoAutomatico", Header = "Código", Description = "Código do serviço de Backup")]
        public double? Id { get; protected set; }

        [Column(Name = "IsAtivo", Header = "Ativo?", Default = false)]
        public bool IsAtivo { get; set; }

        /// <summary>
        /// The column name carries an accent while the property does not; a single string of up to
        /// 500 characters holds every scheduled time.
        /// </summary>
        [Column(Name = "Horário", Header = "Horário(s) para a realização do Backup", IsNullable = true, Length = 500)]
        public string Horario { get; set; }

        [Column(Name = "Pasta", Header = "Pasta(s) onde sera salvo o arquivo de Backup", IsNullable = true, Length = 150)]
        public string Pasta { get; set; }

        /// <summary>
        /// No Length is given, unlike Pasta, so its size limit comes from whatever default the
        /// mapping applies.
        /// </summary>
        [Column(Name = "PastaPadrao", Header = "Pasta Padrão onde esta o Backup para salva-lo na nuvem", IsNullable = true)]
        public string PastaPadrao { get; set; }

        [Column(Name = "DataAlteracao", Header = "Data de Alteração", Description = "Data de alteração do serviço", IsOnlyDatePart = false, IsNullable = false)]
        public DateTime DataAlteracao { get; set; }

        /// <summary>
        /// The column is named cUsuarioAlteracao but the foreign key points at cUsuario.
        /// </summary>
        [BelongsTo(Name = "cUsuarioAlteracao", ForeignKey = "cUsuario", Description = "Usuário da última alteração do serviço", IsNullable = false)]
        public UsuarioVO UsuarioAlteracao { get; set; }
    }
}
