/*
 * Stores a register closing. The row points to its opening through a composite key part and holds
 * the ten amounts counted per payment method. It also carries an exported flag and an optional
 * operation link. DefaultText labels the closing by its opening's id and opening date-time, and
 * falls back to the base text when no opening is loaded.
 */
using Veltatec.Data.Framework.Attributes;
using System;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora
{
    [Table(Name = "TbOpr_FinanceiroRegistraEncer", Description = "Encerramentos de Registradoras")]
    public class FinanceiroRegistradoraEncerramentoVO : Contracts.PdvEntity
    {
        /// <summary>
        /// The link to the opening is part of the composite key and loads eagerly, yet is declared
        /// nullable. DefaultText allows for it being null.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cRegistradoraAbertura", ForeignKey = "cRegistradoraAbertura", Description = "Abertura da Registradora", IsNullable = true, Lazy = false)]
        public FinanceiroRegistradoraAberturaVO Abertura { get; set; }

        /// <summary>
        /// The ten counted amounts share their column names with the counted set of the opening
        /// view and are declared non-nullable.
        /// </summary>
        [Column(Name = "ValorConferenciaDinheiro", Header = "Dinheiro", Description = "Valor Dinheiro", IsNullable = false)]
        public decimal ValorConferenciaDinheiro { get; set; }

        [Column(Name = "ValorConferenciaCartao", Header = "Cartão", Description = "Valor Cartão", IsNullable = false)]
        public decimal ValorConferenciaCartao { get; set; }

        [Column(Name = "ValorConferenciaPrazo", Header = "Crediário", Description = "Valor Prazo", IsNullable = false)]
        public decimal ValorConferenciaPrazo { get; set; }

        [Column(Name = "ValorConferenciaCheque", Header = "Cheque", Description = "Valor Cheque", IsNullable = false)]
        public decimal ValorConferenciaCheque { get; set; }

        [Column(Name = "ValorConferenciaVale", Header = "Vale", Description = "Valor Vale", IsNullable = false)]
        public decimal ValorConferenciaVale { get; set; }

        [Column(Name = "ValorConferenciaBoleto", Header = "Boleto", Description = "Valor Boleto", IsNullable = false)]
        public decimal ValorConferenciaBoleto { get; set; }

        [Column(Name = "ValorConferenciaCredito", Header = "Crédito", Description = "Valor Crédito", IsNullable = false)]
        public decimal ValorConferenciaCredito { get; set; }

        [Column(Name = "ValorConferenciaPix", Header = "Pix", Description = "Valor Pix", IsNullable = false)]
        public decimal ValorConferenciaPix { get; set; }

        [Column(Name = "ValorConferenciaDeposito", Header = "Depósito", Description = "Valor Depósito", IsNullable = false)]
        public decimal ValorConferenciaDeposito { get; set; }

        [Column(Name = "ValorConferenciaTroca", Header = "Troca", Description = "Valor Troca", IsNullable = false)]
        public decimal ValorConferenciaTroca { get; set; }

        /// <summary>
        /// Defaults to false on new rows. Nothing in this class sets it.
        /// </summary>
        [Column(Name = "Exportado", Header = "Exportado?", Description = "Exportado?", Default = false)]
        public bool Exportado { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = true, Lazy = false)]
        public Generic.OperacaoVO Operacao { get; set; }

        /// <summary>
        /// With an opening of Id 12, this yields "12 (date)", where the date is
        /// Abertura.DataHoraAbertura passed through the shared date formatter. A null Abertura uses
        /// base.DefaultText instead.
        /// </summary>
        public override string DefaultText => Abertura == null ? base.DefaultText : $"{Abertura.Id} ({Veltatec.Base.Utils.FormaterUtils.FormatDate(Abertura.DataHoraAbertura)})";
    }
}
