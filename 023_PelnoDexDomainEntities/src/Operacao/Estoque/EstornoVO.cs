/*
 * Declares the header row of a reversal in TbOpr_Estorno. It holds an incremental Id scoped by
 * company, links to the operation and client, the moment of the reversal, notes, the net total and
 * a state. Item rows point back to it through EstornoItemVO.Estorno, so a header and its lines
 * share one cEstorno value.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Estoque;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Estoque
{
    [Table(Name = "TbOpr_Estorno", Description = "Tabela de Estornos")]
    public class EstornoVO : PelnoDexEntity
    {
        /// <summary>
        /// The identity is Id together with Empresa (CompositeKeyPart). The protected setter keeps
        /// outside code from assigning the number.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cEstorno", Header = "Código", Description = "Código do Estorno")]
        public Double? Id { get; protected set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", IsNullable = false)]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false)]
        public OperacaoVO Operacao { get; set; }

        /// <summary>
        /// The client link is declared Lazy = false, unlike the packaging link on the item rows, so
        /// the client is meant to load with the header.
        /// </summary>
        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", Description = "Código do Cliente", IsNullable = false, Lazy = false)]
        public ClienteVO Cliente { get; set; }

        /// <summary>
        /// Date, time and the combined timestamp are three separate columns, and only DataHora
        /// declares IsOnlyDatePart = false. No member here derives one from another, so each must
        /// be set on its own.
        /// </summary>
        [Column(Name = "Data", Header = "Data", Description = "Data / Hora do Estorno")]
        public DateTime Data { get; set; }

        [Column(Name = "Hora", Header = "Hora", Description = "Hora do Estorno")]
        public TimeSpan Hora { get; set; }

        [Column(Name = "DataHora", Header = "DataHora", Description = "Data / Hora do Estorno", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        /// <summary>
        /// Observacoes is the only column here declared IsNullable = true, and it is capped at 600
        /// characters.
        /// </summary>
        [Column(Name = "Observacoes", Header = "Observações", Description = "Observações do Estorno", Length = 600, IsNullable = true)]
        public string Observacoes { get; set; }

        [Column(Name = "ValorTotalLiquido", Header = "Valor Total Liquido", Description = "Valor Liquido do Estorno")]
        public decimal ValorTotalLiquido { get; set; }

        [Column(Name = "Estado", Header = "Estado", Description = "Estado do Estorno")]
        public EstornoEstadoEnum Estado { get; set; }
    }
}
