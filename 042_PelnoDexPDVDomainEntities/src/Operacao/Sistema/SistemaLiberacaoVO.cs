/*
 * Describes one row of TbSys_Liberacao: a timestamped record of whether the system is blocked,
 * with a message, a contract and a user name. The attributes map each property to its column, and
 * DefaultText shows the message.
 */
using System;
using System.Data;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Sistema
{
    [Table(Name = "TbSys_Liberacao", Description = "Liberação do Sistema")]
    public class SistemaLiberacaoVO : PdvEntity
    {
        #region Propriedades

        /// <summary>
        /// Marked as the incremental key. The protected setter keeps code outside this class and
        /// its subclasses from assigning it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cLiberacao", Header = "Código")]
        public double? Id { get; protected set; }

        [Column(
            Name = "DataHora",
            Header = "Data/Hora",
            DbType = DbType.DateTime,
            IsOnlyDatePart = false
        )]
        public DateTime DataHora { get; set; }

        [Column(Name = "IsBloqueado", Header = "Está Bloqueado?")]
        public bool IsBloqueado { get; set; }

        [Column(Name = "Mensagem", Header = "Mensagem de Erro", Length = 200)]
        public string Mensagem { get; set; }

        [Column(Name = "Contrato", Header = "Contrato", IsNullable = true)]
        public string Contrato { get; set; }

        [Column(Name = "Usuario", Header = "Usuário", Description = "Nome do Usuário", Length = 60)]
        public string Usuario { get; set; }
        
        #endregion

        #region Sobrecargas

        /// <summary>
        /// Falls back to the base text only when Mensagem is null; an empty Mensagem is returned as
        /// it is.
        /// </summary>
        public override string DefaultText => Mensagem ?? base.DefaultText;

        #endregion
    }
}
