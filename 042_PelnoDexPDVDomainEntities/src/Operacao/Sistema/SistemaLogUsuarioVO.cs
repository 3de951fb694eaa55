/*
 * Describes one row of TbSys_LogUsuario: a timestamped log message tied to a user name and a
 * SistemaLogUsuarioTipoEnum type, with DefaultText showing the message.
 */
using System;
using System.Data;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Sistema
{
    [Table(Name = "TbSys_LogUsuario", Description = "Log de Usuário")]
    public class SistemaLogUsuarioVO : PdvEntity
    {
        #region Propriedades

        /// <summary>
        /// Uses the column name cLog, the same as SistemaLogVO, though the two classes map to
        /// different tables.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cLog", Header = "Código")]
        public double? Id { get; protected set; }

        [Column(
            Name = "DataHora",
            Header = "Data/Hora",
            DbType = DbType.DateTime,
            IsOnlyDatePart = false
        )]
        public DateTime DataHora { get; set; }

        [Column(Name = "Mensagem", Header = "Mensagem de Log")]
        public string Mensagem { get; set; }

        [Column(Name = "Usuario", Header = "Usuário", Description = "Nome do Usuário", Length = 60)]
        public string Usuario { get; set; }

        [Column(Name = "TipoLog", Header = "Tipo", Description = "Tipo de Log")]
        public SistemaLogUsuarioTipoEnum TipoLog { get; set; }
        
        #endregion

        #region Sobrecargas

        /// <summary>
        /// A null Mensagem gives the base text; any other value, even an empty one, is shown as it
        /// is.
        /// </summary>
        public override string DefaultText => Mensagem ?? base.DefaultText;

        #endregion
    }
}
