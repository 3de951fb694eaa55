/*
 * Holds a table service or pre-sale that is still open, mapped to TbOpr_AtendimentoTemp and keyed
 * by code and Tipo together. Seller, client, comanda, location and courier are nullable non-lazy
 * references, but the sales channel is only a number, from which CanalVenda builds a bare object
 * on each read. Total, freight, buyer name, notes, DAV link and party size are plain columns.
 */
using Veltatec.Data.Framework.Attributes;
using System;
using System.Data;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Venda
{
    [Table(Name = "TbOpr_AtendimentoTemp", Description = "Atendimentos e Pré-Vendas")]
    public class AtendimentoTempVO : PdvEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cAtendimento", Header = "Código")]
        public double? Id { get; set; }

        /// <summary>
        /// Part of the key, so the same code under two different PreVendaTipoEnum values names two
        /// separate rows.
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "Tipo", Header = "Tipo")]
        public PreVendaTipoEnum Tipo { get; set; }

        [BelongsTo(Name = "cVendedor", ForeignKey = "cVendedor", Header = "Vendedor", IsNullable = true, Lazy = false)]
        public VendedorVO Vendedor { get; set; }

        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", Header = "Cliente", IsNullable = true, Lazy = false)]
        public ClienteVO Cliente { get; set; }

        /// <summary>
        /// CanalVenda below is derived from this id on every read. Null gives null, and 3 gives a
        /// new CanalVendaVO with Id 3 and every other field at its default. Changes made to that
        /// object are lost, and two reads never return the same instance.
        /// </summary>
        [Column(Name = "cCanalVenda", Header = "Canal Venda Id", IsNullable = true)]
        public double? CanalVendaId { get; set; }

        /// <summary>
        /// The sales channel by its id alone, for callers that pass the channel on.
        /// </summary>
        public CanalVendaVO CanalVenda => CanalVendaId.HasValue ? new CanalVendaVO { Id = CanalVendaId } : null;

        [Column(Name = "DataHora", Header = "Data Hora", DbType = DbType.DateTime, IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        [Column(Name = "ValorTotal", Header = "Valor Total")]
        public decimal ValorTotal { get; set; }

        [Column(Name = "Comprador", Header = "Comprador", Length = 60, IsNullable = true)]
        public string Comprador { get; set; }

        [Column(Name = "Observacoes", Header = "Observacoes", Length = 600, IsNullable = true)]
        public string Observacoes { get; set; }

        [Column(Name = "cDav", Header = "Dav Id", IsNullable = true)]
        public double? DavId { get; set; }

        [Column(Name = "FreteValor", Header = "Frete Valor")]
        public decimal FreteValor { get; set; }

        [BelongsTo(Name = "cComanda", ForeignKey = "cComanda", Header = "Comanda", IsNullable = true, Lazy = false)]
        public ComandaVO Comanda { get; set; }

        [BelongsTo(Name = "cLocalizacaoComanda", ForeignKey = "cLocalizacaoComanda", Header = "Localizacao Comanda", IsNullable = true, Lazy = false)]
        public LocalizacaoComandaVO LocalizacaoComanda { get; set; }

        [BelongsTo(Name = "cEntregador", ForeignKey = "cEntregador", Header = "Entregador", IsNullable = true, Lazy = false)]
        public EntregadorVO Entregador { get; set; }

        /// <summary>
        /// Nullable, so an unknown party size stays null rather than 0.
        /// </summary>
        [Column(Name = "NumeroIntegrantes", Header = "Numero Integrantes", IsNullable = true)]
        public int? NumeroIntegrantes { get; set; }
    }
}
