/*
 * Extends the base sale record with point-of-sale columns, all mapped by attributes onto the
 * Vendas table: the fiscal printer link, cancellation totals, fuel-station vehicle data, pre-sale
 * confirmation and some extra nullable references. The class has no logic. Each property only
 * pairs a value with a column name and, for most, a display header.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;
using Safe.Domain.Contracts;
using System;

namespace Safe.Domain.Entities.Operacao.Venda
{
    /// <summary>
    /// The Table attribute names Vendas again. Members inherited from VendaVO are not redeclared,
    /// so this class only adds columns to them.
    /// </summary>
    [Table(Name = "Vendas", Description = "Tabela de Vendas")]
    public class PdvVendaVO : VendaVO
    {
        /// <summary>
        /// The header marks this as the id of a PDV opening record. It is nullable, so a sale can
        /// be saved without one.
        /// </summary>
        [Column(Name = "AberturaPDV", Header = "ID Abertura PDV", IsNullable = true)]
        public double? AberturaPdv { get; set; }
        /// <summary>
        /// The COO number is stored as a non-nullable decimal. An unset value is therefore 0, not
        /// null.
        /// </summary>
        [Column(Name = "COO", Header = "COO", IsNullable = true)]
        public decimal NumCoo { get; set; }
        [Column(Name = "NumeroSerie", Header = "Número Série ECF", Length = 20)]
        public string NumeroSerie { get; set; }
        [Column(Name = "ECF", Header = "ECF")]
        public bool Ecf { get; set; }
        [Column(Name = "Proposta", Header = "Proposta", Length = 50)]
        public string Proposta { get; set; }
        /// <summary>
        /// DataCancelada and ValorTotalCancelada together record a cancellation. The date is
        /// nullable, but the total is a plain decimal that defaults to 0.
        /// </summary>
        [Column(Name = "DataCancelada", Header = "Data Cancelamento")]
        public DateTime? DataCancelada { get; set; }
        [Column(Name = "TotalVendaCancelada", Header = "Valor Total Cancelado")]
        public decimal ValorTotalCancelada { get; set; }
        [Column(Name = "CompradorFone", Header = "Fone Comprador", Length = 50)]
        public string CompradorFone { get; set; }
        /// <summary>
        /// The four Posto columns hold fuelling data as nullable strings. Even the odometer reading
        /// is free text, capped at 20 characters.
        /// </summary>
        [Column(Name = "PostoVeiculo", Header = "Veículo Abastecimento", Length = 15, IsNullable = true)]
        public string PostoVeiculo { get; set; }
        [Column(Name = "PostoPlaca", Header = "Placa Abastecimento", Length = 20, IsNullable = true)]
        public string PostoPlaca { get; set; }
        [Column(Name = "PostoKM", Header = "KM Abastecimento", Length = 20, IsNullable = true)]
        public string PostoKM { get; set; }
        [Column(Name = "PostoCondutor", Header = "Condutor Abastecimento", Length = 30, IsNullable = true)]
        public string PostoCondutor { get; set; }
        /// <summary>
        /// The pre-sale confirmation is split into a nullable date, a time kept as a string, and
        /// the confirming user's name.
        /// </summary>
        [Column(Name = "DataConfirmacaoPreVenda", Header = "Data Confirmação Pré-Venda")]
        public DateTime? DataConfirmacaoPreVenda { get; set; }
        [Column(Name = "HoraConfirmacaoPreVenda", Header = "Hora Confirmação Pré-Venda")]
        public string HoraConfirmacaoPreVenda { get; set; }
        [Column(Name = "UsuarioConfirmacaoPreVenda", Header = "Usuário Confirmação Pré-Venda", Length = 50)]
        public string UsuarioConfirmacaoPreVenda { get; set; }
        /// <summary>
        /// These three nullable columns declare no Header, unlike most of the columns above.
        /// </summary>
        [Column(Name = "ScanntechCaixaId", IsNullable = true)]
        public double? ScanntechCaixaId { get; set; }
        [Column(Name = "ScanntechEstado", IsNullable = true)]
        public int? ScanntechEstado { get; set; }
        [Column(Name = "ScanntechEstadoCancelamento", IsNullable = true)]
        public int? ScanntechEstadoCancelamento { get; set; }
        [Column(Name = "Entregador", IsNullable = true)]
        public double? Entregador { get; set; }
        [Column(Name = "CodNF", IsNullable = true)]
        public double? CodNF { get; set; }
    }
}
