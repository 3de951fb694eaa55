/*
 * Describes one reprint record of a sale, tied to its VendaVO. It holds the time, the operator
 * name, an optional supervisor name and a history text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using System;
using System.Data;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "TbOpr_VendaReimpressao", Description = "Reimpressão de Vendas")]
    public class VendaReimpressaoVO : PdvEntity
    {
        #region Referencias

        /// <summary>
        /// Venda is marked as a composite key part alongside the incremental key Id.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(
            Name = "cVenda",
            ForeignKey = "cVenda",
            Header = "Venda",
            IsNullable = false,
            Lazy = false
        )]
        public VendaVO Venda { get; set; }

        #endregion

        #region Propriedades

        /// <summary>
        /// The key column is named cVendaImpressao, which does not follow the class name.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cVendaImpressao", Header = "Código")]
        public double? Id { get; protected set; }

        [Column(
            Name = "DataHora",
            Header = "Data/Hora",
            DbType = DbType.DateTime,
            IsOnlyDatePart = false
        )]
        public DateTime DataHora { get; set; }

        /// <summary>
        /// OperadorNome and Historico are non-nullable, while SupervisorNome may be null. Both
        /// names are limited to 60 characters.
        /// </summary>
        [Column(Name = "OperadorNome", Header = "Nome do Operador", IsNullable = false, Length = 60)]
        public string OperadorNome { get; set; }

        [Column(Name = "SupervisorNome", Header = "Nome do Supervisor", IsNullable = true, Length = 60)]
        public string SupervisorNome { get; set; }

        [Column(Name = "Historico", Header = "Histórico", IsNullable = false)]
        public string Historico { get; set; }

        #endregion

        #region Construtores
        
        public VendaReimpressaoVO() : base() { }

        #endregion
    }
}
