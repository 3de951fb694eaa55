/*
 * One installment row of an attendance billing, kept as a flat record. The attributes give its
 * table and column names. The parent billing, the attendance and the company are held as plain
 * numeric codes rather than related objects, so any code that reads or writes the row must link
 * them itself.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;
using Safe.Domain.Contracts;
using System;

namespace Safe.Domain.Entities.Operacao.Atendimento
{
    [Table(Name = "TbOpr_AtendimentoFaturamentoParcela")]
    public class AtendimentoFaturamentoParcelaVO : SafeEntity
    {
        #region Propriedades

        /// <summary>
        /// Id has a protected setter, so code outside the class hierarchy cannot assign it. The key
        /// is declared with the Trigger generation method.
        /// </summary>
        [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.Trigger)]
        [Column(Name = "Cod", Header = "Código")]
        public double? Id { get; protected set; }

        [Column(Name = "cAtendimentoFaturamentoParcela", Header = "Atendimento Faturamento Parcela")]
        public double AtendimentoFaturamentoParcelaId { get; set; }

        [Column(Name = "cAtendimentoFaturamento", Header = "Atendimento Faturamento")]
        public double AtendimentoFaturamentoId { get; set; }

        [Column(Name = "cAtendimento", Header = "Atendimento")]
        public double AtendimentoId { get; set; }

        [Column(Name = "cEmpresa", Header = "Empresa")]
        public double EmpresaId { get; set; }

        /// <summary>
        /// Emissao and Vencimento are non-nullable and marked IsOnlyDatePart. If they are never
        /// set, they hold DateTime.MinValue.
        /// </summary>
        [Column(Name = "Emissao", Header = "Emissão", IsOnlyDatePart = true)]
        public DateTime Emissao { get; set; }

        [Column(Name = "Vencimento", Header = "Vencimento", IsOnlyDatePart = true)]
        public DateTime Vencimento { get; set; }

        [Column(Name = "Valor", Header = "Valor")]
        public decimal Valor { get; set; }

        [Column(Name = "Tipo", Header = "Tipo")]
        public int Tipo { get; set; }

        /// <summary>
        /// NumeroCheque is declared with Length 20 and stays null until it is assigned.
        /// </summary>
        [Column(Name = "NumeroCheque", Header = "Nr. Cheque", Length = 20)]
        public string NumeroCheque { get; set; }

        [Column(Name = "Usuario", Header = "Usuário", Length = 150)]
        public string Usuario { get; set; }

        #endregion
    }
}
