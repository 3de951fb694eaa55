/*
 * Extends OsVO with point-of-sale columns on the same OS table, adding a PDV opening reference, a
 * COO number and pre-sale confirmation date, hour and user.
 */
using System;

using Safe.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;

namespace Safe.Domain.Entities.Operacao.OS
{
    [Table(Name = "OS", Description = "Tabela de OSs")]
    public class PdvOsVO : OsVO
    {
        #region Propriedades

        /// <summary>
        /// Shares its column name and header with TurnoVO.AberturaPdv, and being Double? it can
        /// hold null.
        /// </summary>
        [Column(Name = "AberturaPDV", Header = "ID Abertura PDV", IsNullable = true)]
        public Double? AberturaPdv { get; set; }

        [Column(Name = "COO", Header = "COO", IsNullable = true)]
        public Decimal NumCoo { get; set; }

        [Column(Name = "DataConfirmacaoPreVenda", Header = "Data Confirmação Pré-Venda")]
        public DateTime? DataConfirmacaoPreVenda { get; set; }

        [Column(Name = "HoraConfirmacaoPreVenda", Header = "Hora Confirmação Pré-Venda")]
        public String HoraConfirmacaoPreVenda { get; set; }

        [Column(Name = "UsuarioConfirmacaoPreVenda", Header = "Usuário Confirmação Pré-Venda", Length = 50)]
        public String UsuarioConfirmacaoPreVenda { get; set; }

        #endregion
    }
}
