/*
 * Describes one row of TbSys_Log: a timestamped error record holding a message, an exception type,
 * a user, a SistemaLogTipoEnum type and a stack trace. DefaultText shows the message when there is
 * one.
 */
using System;
using System.Data;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Sistema
{
    [Table(Name = "TbSys_Log", Description = "Log do Sistema")]
    public class SistemaLogVO : PdvEntity
    {
        #region Propriedades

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

        /// <summary>
        /// No Length is set here or on StackTrace, unlike TipoExcecao (50) and Usuario (60).
        /// </summary>
        [Column(Name = "Mensagem", Header = "Mensagem de Erro")]
        public string Mensagem { get; set; }

        [Column(Name = "TipoExcecao", Header = "Tipo da Exceção", Length = 50)]
        public string TipoExcecao { get; set; }

        [Column(Name = "Usuario", Header = "Usuário", Description = "Nome do Usuário", Length = 60)]
        public string Usuario { get; set; }

        [Column(Name = "TipoLog", Header = "Tipo", Description = "Tipo de Log")]
        public SistemaLogTipoEnum TipoLog { get; set; }

        [Column(Name = "StackTrace", Header = "Stack Trace")]
        public string StackTrace { get; set; }
        
        #endregion

        #region Sobrecargas

        /// <summary>
        /// Same fallback as the other log entities: only a null Mensagem falls back to the base
        /// text.
        /// </summary>
        public override string DefaultText => Mensagem ?? base.DefaultText;

        #endregion
    }
}
