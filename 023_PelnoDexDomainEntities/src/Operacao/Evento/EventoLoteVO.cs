/*
 * Declares an event batch for table TbOpr_EventoLote. A batch belongs to an event and a ticket
 * type, may have a quantity cap and a last date, and supplies the text used to represent it.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Evento;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Operacao.Evento
{

    [Table(Name = "TbOpr_EventoLote", Description = "Tabela de Lotes de Eventos")]
    public class EventoLoteVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cEventoLote", Header = "Código")]
        public double? Id { get; set; }

        [BelongsTo(Name = "cEvento", ForeignKey = "cEvento")]
        public EventoVO Evento { get; set; }


        /// <summary>
        /// Description is non-nullable with an empty-string default, and it is the value that
        /// DefaultText returns.
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Default = "")]
        public string Descricao { get; set; }

        [BelongsTo(Name = "cEventoIngressoTipo", ForeignKey = "cEventoIngressoTipo")]
        public EventoIngressoTipoVO IngressoTipo { get; set; }

        [Column(Name = "QuantidadeMaxima", Header = "Qtd. Max.", IsNullable = true)]
        public int? QuantidadeMaxima { get; set; }

        [Column(Name = "DataLimite", Header = "Data Limite", IsOnlyDatePart = true, IsNullable = true)]
        public DateTime? DataLimite { get; set; }

        [Column(Name = "Valor", Header = "Valor")]
        public decimal Valor { get; set; }

        /// <summary>
        /// Lists Id and then Descricao as the default text expressions, while DefaultText returns
        /// Descricao alone; for Id 7 and Descricao "Lote 1", DefaultText yields "Lote 1".
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions => 
            ExpressionList.New(
                () => Id, () => Descricao);

        public override string DefaultText => Descricao;
    }
}
