/*
 * Maps one opening of a cash register to its table through the framework's attributes. It records
 * the starting balance, who opened and closed it and from which IP address and machine name, the
 * opening and closing dates and times, a closing deadline, and the closed and PDV flags.
 * DefaultText builds the display label from the linked register and the opening date.
 * DefaultTextExpressions returns the members that label depends on as expression trees. The
 * closing and movement entities in this namespace reference an opening through
 * cRegistradoraAbertura.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Common.Info;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora
{
    [Table(Name = "TbOpr_FinanceiroRegistradoraAbertura", Description = "Tabela de Abertura de Registradoras")]
    public class RegistradoraAberturaVO : PelnoDexEntity
    {
        #region Properties
        /// <summary>
        /// IncrementalKey marks this as the auto-numbered key. The protected setter stops code
        /// outside the class hierarchy from assigning it.
        /// </summary>
        [IncrementalKey()]
        [Column(Name = "cRegistradoraAbertura", Header = "Código", Description = "Código da Abertura da Registradora")]
        public double? Id { get; protected set; }

        /// <summary>
        /// The register is required but lazily loaded. DefaultText dereferences it, so reading the
        /// label while it is null throws NullReferenceException.
        /// </summary>
        [BelongsTo(Name = "cRegistradora", ForeignKey = "cRegistradora", Description = "Código da Registradora", IsNullable = false, Lazy = true)]
        public FinanceiroRegistradoraVO Registradora { get; set; }

        [Column(Name = "SaldoInicial", Header = "Saldo Inicial", Description = "Valor do Saldo Inicial", IsNullable = false)]
        public decimal SaldoInicial { get; set; }

        /// <summary>
        /// Both user links point to cUsuario through separate columns, so the opening user and the
        /// closing user can differ. Either one may be null.
        /// </summary>
        [BelongsTo(Name = "cUsuarioAbertura", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO UsuarioAbertura { get; set; }

        /// <summary>
        /// Date and time are stored in separate columns. The closing pair and the deadline pair are
        /// split the same way.
        /// </summary>
        [Column(Name = "DataAbertura", Header = "Data", Description = "Data de Abertura", IsNullable = false)]
        public DateTime DataAbertura { get; set; }

        [Column(Name = "HoraAbertura", Header = "Hora", Description = "Hora de Abertura", IsNullable = false)]
        public TimeSpan HoraAbertura { get; set; }

        [BelongsTo(Name = "cUsuarioEncerramento", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO UsuarioEncerramento { get; set; }

        /// <summary>
        /// The closing date and time stay nullable so an opening can exist before it is closed.
        /// </summary>
        [Column(Name = "DataEncerramento", Header = "Hora Limite", Description = "Hora de Encerramento", IsNullable = true)]
        public DateTime? DataEncerramento { get; set; }

        [Column(Name = "HoraEncerramento", Header = "Data Limite", Description = "Data de Encerramento", IsNullable = true)]
        public TimeSpan? HoraEncerramento { get; set; }

        /// <summary>
        /// This flag is a separate column. Nothing in this class keeps it consistent with the
        /// closing date, closing time or closing user.
        /// </summary>
        [Column(Name = "IsEncerrada", Header = "Encerrada?", Description = "Encerrada?", Default = false)]
        public bool IsEncerrada { get; set; }

        [Column(Name = "DataLimiteEncerramento", Header = "Hora Limite", Description = "Data Limite de Encerramento", IsNullable = true)]
        public DateTime? DataLimiteEncerramento { get; set; }

        [Column(Name = "HoraLimiteEncerramento", Header = "Data Limite", Description = "Hora Limite de Encerramento", IsNullable = true)]
        public TimeSpan? HoraLimiteEncerramento { get; set; }

        [Column(Name = "IsPdv", Header = "PDV?", Description = "PDV?", Default = false)]
        public bool IsPdv { get; set; }

        [Column(Name = "IpAbertura", Header = "IP Abertura", IsNullable = true)]
        public string IpAbertura { get; set; }

        [Column(Name = "NomePcAbertura", Header = "PC Abertura", IsNullable = true)]
        public string NomePcAbertura { get; set; }

        [Column(Name = "IpEncerramento", Header = "IP Encerramento", IsNullable = true)]
        public string IpEncerramento { get; set; }

        [Column(Name = "NomePcEncerramento", Header = "PC Encerramento", IsNullable = true)]
        public string NomePcEncerramento { get; set; }
        #endregion

        #region Overrides
        public override string DefaultText
        {
            // The custom "0" pattern prints a numeric register Id without decimals, so Id 3 with
            // description "Caixa 1" gives "3 - Caixa 1 - " followed by DataAbertura in the shared
            // default date format.
            get { return string.Format("{0:0} - {1} - {2:" + Constants.DATE_DEFAULT_FORMAT + "}", Registradora.Id, Registradora.Descricao, DataAbertura); }
        }

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Copying this into a local makes every lambda read members through the same
                // captured variable, which is bound to this instance.
                RegistradoraAberturaVO entity = this;

                // The array lists Id in addition to the three members DefaultText reads. The
                // nested Registradora paths need the register relation to be available.
                return new Expression<Func<object>>[]
                {
                    () => entity.Id,
                    () => entity.DataAbertura,
                    () => entity.Registradora.Id,
                    () => entity.Registradora.Descricao
                };
            }
        }
        #endregion
    }
}
