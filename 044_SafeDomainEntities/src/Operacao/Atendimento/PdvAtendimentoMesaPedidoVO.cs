/*
 * Maps the AtendimentoMesaPedidoPDV table, a stored table rather than a view. Each row records a
 * pedido for a VendaId: its creation time and Usuario, optional send, print and cancel times, the
 * cancelling user, and the Enviado and Cancelado flags. Unlike the other entities here, it reaches
 * a VendedorVO object through a BelongsTo relation instead of a bare id.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;
using Safe.Domain.Entities.Cadastro.Atendimento;

namespace Safe.Domain.Entities.Operacao.Atendimento
{
    [Table(
        Name        = "AtendimentoMesaPedidoPDV",
        Description = "Tabela de Pedido de Mesa"
    )]
    public class PdvAtendimentoMesaPedidoVO : SafeEntity
    {
        /// <summary>
        /// IncrementalKey is given no GenerationMethod here, unlike the WHENVACANT keys of the
        /// Abastecimento entities. Id also has a public setter, so callers can assign a key
        /// directly. It stays null on a new instance.
        /// </summary>
        [IncrementalKey]
        [Column(
            Name   = "Codigo",
            Header = "Código"
        )]
        public double? Id { get; set; }

        [Column(
            Name   = "Venda",
            Header = "Venda"
        )]
        public double VendaId { get; set; }

        [Column(
            Name           = "DataCriacao",
            Header         = "Data Criação",
            IsOnlyDatePart = false
        )]
        public DateTime DataCriacao { get; set; }

        /// <summary>
        /// DataEnvio, DataImpressao and DataCancelamento are nullable, so a pedido row can lack any
        /// of them. No code here keeps each date in step with Enviado or Cancelado.
        /// </summary>
        [Column(
            Name           = "DataEnvio",
            Header         = "Data Envio",
            IsOnlyDatePart = false,
            IsNullable     = true
        )]
        public DateTime? DataEnvio { get; set; }

        /// <summary>
        /// Usuario is marked non-nullable in its attribute, while UsuarioCancelamento is marked
        /// nullable.
        /// </summary>
        [Column(
            Name = "Usuario",
            IsNullable = false
        )]
        public string Usuario { get; set; }

        /// <summary>
        /// Vendedor is a BelongsTo relation on the Vendedor column with ForeignKey naming Codigo,
        /// and it may be null. The view PdvAtendimentoMesaPedidoVW exposes the same link as a plain
        /// VendedorId number.
        /// </summary>
        [BelongsTo(
            Name = "Vendedor",
            ForeignKey = "Codigo",
            IsNullable = true,
            Description = "Código do Vendedor"
        )]
        public VendedorVO Vendedor { get; set; }
        
        [Column(
            Name = "PontoVenda",
            IsNullable = true
        )]
        public double? PontoVendaId { get; set; }
        
        [Column(
            Name           = "DataImpressao",
            IsOnlyDatePart = false,
            IsNullable     = true
        )]
        public DateTime? DataImpressao { get; set; }

        [Column(
            Name        = "UsuarioCancelamento",
            IsNullable  = true
        )]
        public string UsuarioCancelamento { get; set; }

        [Column(
            Name = "DataCancelamento",
            IsOnlyDatePart = false,
            IsNullable = true
        )]
        public DateTime? DataCancelamento { get; set; }

        [Column(
            Name   = "Enviado",
            Header = "Enviado para Cozinha"
        )]
        public bool Enviado { get; set; }
        [Column(
            Name   = "Cancelado",
            Header = "Enviado para Cozinha"
        )]
        public bool Cancelado { get; set; }
    }
}
