using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento.ECF
{
    /// <summary>
    /// R3 record: one partial total line belonging to a Z reduction.
    /// </summary>
    [Table(Name = "TbOpr_PafReducaoZTotalizador", Description = "Tipo de Registro R3")]
    public class PafReducaoZTotalizadorVO : PelnoDexEntity
    {
        /// <summary>
        /// Retorna o identificador único do registro.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cPafReducaoZTotalizador", Header = "Código")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Referencia a Redução Z
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cPafReducaoZ", ForeignKey = "cPafReducaoZ", IsNullable = false, Lazy = true)]
        public PafReducaoZVO PafReducaoZ { get; set; }

        /// <summary>
        /// Retorna o Sequencial - Incremental
        /// </summary>
        [Column(Name = "Sequencial", Header = "Sequencial", IsNullable = false)]
        public string Sequencial { get; set; }

        /// <summary>
        /// Retorna o Código do Totalizador Parcial
        /// </summary>
        [Column(Name = "TotalizadorParcial", Header = "Totalizador Parcial", IsNullable = false, Length = 7)]
        public string TotalizadorParcial { get; set; }

        /// <summary>
        /// Retorna o Valor Acumulado
        /// </summary>
        [Column(Name = "ValorAcumulado", Header = "Valor Acumulado", IsNullable = false)]
        public decimal ValorAcumulado { get; set; }
    }
}
