/*
 * Represents one opening of a cash register as a stored record: who opened it, the opening
 * balance, the open and close times, whether it was closed or exported, and the machine it was
 * opened from. The only logic is the display text, which picks one of three formats. The format
 * depends on whether a register is linked and whether a closing time is set.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using System;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora
{
    [Table(Name = "TbOpr_FinanceiroRegistraAbert", Description = "Aberturas de Registradoras")]
    public class FinanceiroRegistradoraAberturaVO : PdvEntity
    {
        /// <summary>
        /// The setter is protected, so outside code cannot assign the key; the attribute marks it
        /// as an incrementing key column.
        /// </summary>
        [IncrementalKey, Column(Name = "cRegistradoraAbertura", Header = "Código", Description = "Código da Abertura da Registradora")]
        public double? Id { get; protected set; }
        [BelongsTo(Name = "cRegistradora", ForeignKey = "cRegistradora", Description = "Código da Registradora", IsNullable = true)]
        public FinanceiroRegistradoraVO Registradora { get; set; }
        [BelongsTo(Name = "cOperador", ForeignKey = "cOperador", Description = "Código do Operador", IsNullable = true)]
        public OperadorVO Operador { get; set; }
        [Column(Name = "SaldoInicial", Header = "Saldo Inicial", Description = "Valor do Saldo Inicial", IsNullable = false)]
        public decimal SaldoInicial { get; set; }
        [Column(Name = "DataHoraAbertura", Header = "Data/Hora", Description = "Data/Hora de Abertura", DbType = System.Data.DbType.DateTime, IsOnlyDatePart = false, IsNullable = false)]
        public DateTime DataHoraAbertura { get; set; }
        /// <summary>
        /// When this nullable value is set, it adds the closing time to DefaultText; a null value
        /// means the short format is used.
        /// </summary>
        [Column(Name = "DataHoraEncerramento", Header = "Data/Hora Encerramento", Description = "Data/Hora de Encerramento", DbType = System.Data.DbType.DateTime, IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataHoraEncerramento { get; set; }
        /// <summary>
        /// This flag is stored separately from DataHoraEncerramento; DefaultText looks only at the
        /// date, not at this flag.
        /// </summary>
        [Column(Name = "Encerrada", Header = "Encerrada?", Description = "Encerrada?", Default = false)]
        public bool Encerrada { get; set; }
        [Column(Name = "Exportada", Header = "Exportada?", Description = "Exportada?", Default = false)]
        public bool Exportada { get; set; }
        [Column(Name = "cRegistradoraAberturaGestor", Header = "Id Abertura SG", IsNullable = true)]
        public double? RegistradoraAberturaGestorId { get; set; }
        [Column(Name = "IpAbertura", Header = "IP Abertura", IsNullable = true)]
        public string IpAbertura { get; set; }
        [Column(Name = "NomePcAbertura", Header = "PC Abertura", IsNullable = true)]
        public string NomePcAbertura { get; set; }
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = true)]
        public OperacaoVO Operacao { get; set; }

        public override string DefaultText
        {
            get => GetDefaultText();
        }

        /// <summary>
        /// Checks the closed case first, so a closed opening never gets the short format. Example:
        /// register Id 3 with text "Caixa 1" gives "3 - Caixa 1 (open - close)", where both dates
        /// are formatted by FormatDate. With no register linked, it falls back to the base text
        /// even if dates are set.
        /// </summary>
        private string GetDefaultText()
        {
            if (this.Registradora != null && DataHoraEncerramento.HasValue)
            {
                return string.Format(
                    "{0} - {1} ({2} - {3})", this.Registradora.Id, this.Registradora.DefaultText, FormaterUtils.FormatDate(DataHoraAbertura), FormaterUtils.FormatDate(DataHoraEncerramento));
            }
            else if (this.Registradora != null)
            {
                return string.Format(
                    "{0} - {1} ({2})", this.Registradora.Id, this.Registradora.DefaultText, FormaterUtils.FormatDate(DataHoraAbertura));
            }
            return base.DefaultText;
        }
    }
}
