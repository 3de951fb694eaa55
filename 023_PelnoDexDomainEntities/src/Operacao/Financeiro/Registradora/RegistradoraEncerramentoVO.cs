/*
 * Records the closing of one register opening. The opening is its key part, it may link to an
 * operation, and it stores a counted amount for each payment kind: cash, card, duplicata, cheque,
 * voucher, boleto, credit and PIX. Each amount is non-null and defaults to 0. DefaultText labels
 * the row by the opening's Id and falls back to the base label when no opening is set.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao.Generic;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora
{
    /// <summary>
    /// Representação Encerramento de Registradoras
    /// </summary>
    [Table(Name="TbOpr_FinanceiroRegistradoraEncerramento", Description="Tabela de Encerramento de Registradoras")]
    public class RegistradoraEncerramentoVO : PelnoDexEntity
    {
        #region Properties
        /// <summary>
        /// Because the required opening reference is a composite key part, the opening's key
        /// becomes part of this row's identity. It is the only key part declared in this class.
        /// </summary>
        [CompositeKeyPart()]
        [BelongsTo(Name = "cRegistradoraAbertura", ForeignKey = "cRegistradoraAbertura", Description="Abertura da Registradora", IsNullable=false)]
        public RegistradoraAberturaVO Abertura { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao")]
        public OperacaoVO Operacao { get; set; }

        /// <summary>
        /// Each counted amount is non-null with a default of 0, so a payment kind that was not
        /// counted stores zero rather than null.
        /// </summary>
        [Column(Name = "ValorConferenciaDinheiro", Header = "Dinheiro", Description = "Valor Dinheiro", IsNullable = false, Default = 0)]
        public decimal ValorConferenciaDinheiro { get; set; }

        [Column(Name = "ValorConferenciaCartao", Header = "Cartao", Description = "Valor Cartão", IsNullable = false, Default = 0)]
        public decimal ValorConferenciaCartao { get; set; }

        [Column(Name = "ValorConferenciaDuplicata", Header = "Duplicata", Description = "Valor Duplicata", IsNullable = false, Default = 0)]
        public decimal ValorConferenciaDuplicata { get; set; }

        [Column(Name = "ValorConferenciaCheque", Header = "Cheque", Description = "Valor Cheque", IsNullable = false, Default = 0)]
        public decimal ValorConferenciaCheque { get; set; }

        [Column(Name = "ValorConferenciaVale", Header = "Vale", Description = "Valor Vale", IsNullable = false, Default = 0)]
        public decimal ValorConferenciaVale { get; set; }

        [Column(Name = "ValorConferenciaBoleto", Header = "Boleto", Description = "Valor Boleto", IsNullable = false, Default = 0)]
        public decimal ValorConferenciaBoleto { get; set; }

        [Column(Name = "ValorConferenciaCredito", Header = "Crédito", Description = "Valor Crédito", IsNullable = false, Default = 0)]
        public decimal ValorConferenciaCredito { get; set; }
        
        [Column(Name = "ValorConferenciaPix", Header = "PIX", Description = "Valor PIX", IsNullable = false, Default = 0)]
        public decimal ValorConferenciaPix { get; set; }
        #endregion

        #region Overrides
        public override string DefaultText
        {
            get
            {
                // Convert.ToString on the nullable Id gives "12" for 12 and an empty string when
                // Id is null. A null Abertura skips to the base text.
                if (this.Abertura != null)
                    return Convert.ToString(this.Abertura.Id);

                return base.DefaultText;
            }
        }
        #endregion
    }
}
