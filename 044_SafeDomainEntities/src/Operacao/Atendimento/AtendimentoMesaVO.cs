/*
 * Records the service session of a table: start date and time, optional end, a closing flag and a
 * guest count. The table, waiter and sale are related objects declared through BelongsTo on their
 * Codigo key.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;
using Safe.Domain.Contracts;
using Safe.Domain.Entities.Cadastro.Atendimento;
using Safe.Domain.Entities.Operacao.Venda;
using System;

namespace Safe.Domain.Entities.Operacao.Atendimento
{
    [Table(Name = "AtendimentoMesa")]
    public class AtendimentoMesaVO : SafeEntity
    {
        [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.Trigger)]
        [Column(Name = "Codigo", Header = "Código")]
        public double? Id { get; protected set; }

        /// <summary>
        /// All three relations are declared IsNullable, so callers must check Mesa, Garcom and
        /// Venda for null.
        /// </summary>
        [BelongsTo(Name = "Mesa", ForeignKey = "Codigo", Description = "Código da Mesa", IsNullable = true)]
        public MesaVO Mesa { get; set; }

        [BelongsTo(Name = "Garcom", ForeignKey = "Codigo", Description = "Código do Garçom", IsNullable = true)]
        public VendedorVO Garcom { get; set; }

        [Column(Name = "Data", IsOnlyDatePart = true)]
        public DateTime Data { get; set; }

        /// <summary>
        /// Times are kept as text, apart from the dates, and limited to five characters, such as
        /// 14:30.
        /// </summary>
        [Column(Name = "HrIni", Length = 5)]
        public string HoraIni { get; set; }

        /// <summary>
        /// DataFin is nullable, unlike Data. Fechada is false until it is set.
        /// </summary>
        [Column(Name = "DataFin", IsOnlyDatePart = true, IsNullable = true)]
        public DateTime? DataFin { get; set; }

        [Column(Name = "HrFin", Length = 5)]
        public string HoraFin { get; set; }

        [BelongsTo(Name = "Venda", ForeignKey = "Codigo", Description = "Código da Venda", IsNullable = true)]
        public PdvVendaVO Venda { get; set; }

        [Column(Name = "Fechada")]
        public bool Fechada { get; set; }

        [Column(Name = "QtdCliente")]
        public int QtdCliente { get; set; }
    }
}
