/*
 * Maps one row per attendance of a view for the point-of-sale table map: ticket type, company,
 * delivery flag, tab and location, seller, customer details, delivery person and totals. Related
 * records appear as ids next to ready text such as names and descriptions, so a screen can show a
 * row without loading other records. Unlike the other PDV views here, it names no SQL resource.
 */
namespace PelnoDex.Domain.Entities.PDV
{
    using System;
    using Veltatec.Data.Framework.Attributes;
    using PelnoDex.Domain.Contracts;

    /// <summary>
    /// The map of the company's open table and delivery tickets the PDV shows, one row per
    /// attendance with its tab, location, seller, customer and totals.
    /// </summary>
    [Table(Name = "VwOpr_AtendimentoMesaMapaPDV", Description = "Mapa de Atendimentos Mesa", IsView = true)]
    public class AtendimentoMesaMapaPdvVW : PelnoDexEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cAtendimento")]
        public double Id { get; set; }

        /// <summary>
        /// Raw integer type code, not an enum.
        /// </summary>
        [Column(Name = "Tipo")]
        public int Tipo { get; set; }

        [Column(Name = "cEmpresa")]
        public double EmpresaId { get; set; }

        [Column(Name = "IsEntrega")]
        public bool IsEntrega { get; set; }

        /// <summary>
        /// Non-nullable here, unlike ComandaId in AtendimentoMesaPdvVW, so each map row is expected
        /// to carry a tab.
        /// </summary>
        [Column(Name = "cComanda")]
        public double ComandaId { get; set; }

        [Column(Name = "ComandaDescricao")]
        public string ComandaDescricao { get; set; }

        [Column(Name = "cLocalizacaoComanda")]
        public double? LocalizacaoComandaId { get; set; }

        [Column(Name = "LocalizacaoComandaDescricao")]
        public string LocalizacaoComandaDescricao { get; set; }

        [Column(Name = "cVendedor")]
        public double? VendedorId { get; set; }

        [Column(Name = "VendedorNome")]
        public string VendedorNome { get; set; }

        [Column(Name = "cCliente")]
        public double? ClienteId { get; set; }

        [Column(Name = "ClienteNome")]
        public string ClienteNome { get; set; }

        [Column(Name = "ClienteCpfCnpj")]
        public string ClienteCpfCnpj { get; set; }

        [Column(Name = "ClienteRgIe")]
        public string ClienteRgIe { get; set; }

        [Column(Name = "ClienteFone")]
        public string ClienteFone { get; set; }

        [Column(Name = "cEntregador")]
        public double? EntregadorId { get; set; }

        /// <summary>
        /// Two separate totals read from the view; neither is derived in this class.
        /// </summary>
        [Column(Name = "ValorTotal")]
        public decimal ValorTotal { get; set; }

        [Column(Name = "ValorTotalFaturamento")]
        public decimal ValorTotalFaturamento { get; set; }

        [Column(Name = "Comprador")]
        public string Comprador { get; set; }
    }
}
