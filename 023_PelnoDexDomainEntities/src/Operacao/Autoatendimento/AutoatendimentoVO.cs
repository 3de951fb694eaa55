/*
 * Describes a self-service sale as a persistable entity mapped to TbOpr_Autoatendimento. It ties
 * the sale to a company, operation, register, register opening, seller and point of sale, all of
 * them required. It holds the sale's totals, state and optional fiscal model and series. Payments
 * point back to it from AutoatendimentoPagamentoVO, and it holds no collection of them. The data
 * framework persists it through the attributes.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Autoatendimento;
using System;

namespace PelnoDex.Domain.Entities.Operacao.Autoatendimento
{
    [Table(Name = "TbOpr_Autoatendimento", Description = "Autoatendimentos")]
    public class AutoatendimentoVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cAutoatendimento", Header = "Código")]
        public double? Id { get; protected set; }

        /// <summary>
        /// CompositeKeyPart adds the company to the key alongside the generated Id.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", IsNullable = false)]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false)]
        public OperacaoVO Operacao { get; set; }
            
        /// <summary>
        /// The register opening and the register are separate required links, so both must be set
        /// before saving.
        /// </summary>
        [BelongsTo(Name = "cRegistradoraAbertura", ForeignKey = "cRegistradoraAbertura", Description = "Código da Abertura da Registradora", IsNullable = false)]
        public RegistradoraAberturaVO RegistradoraAbertura { get; set; }

        [BelongsTo(Name = "cRegistradora", ForeignKey = "cRegistradora", Description = "Código da Registradora", IsNullable = false)]
        public FinanceiroRegistradoraVO Registradora { get; set; }

        [BelongsTo(Name = "cVendedor", ForeignKey = "cVendedor", Description = "Código do Vendedor", IsNullable = false)]
        public VendedorVO Vendedor { get; set; }

        [BelongsTo(Name = "cPontoVenda", ForeignKey = "cPontoVenda", Description = "Código do Ponto de Venda", IsNullable = false)]
        public PontoVendaVO PontoVenda { get; set; }

        /// <summary>
        /// Indexed and limited to 32 characters, the same as the payment's IdOrigem.
        /// </summary>
        [Index]
        [Column(Name = "IdOrigem", Header = "Código Origem (GUID)",  IsNullable = false, Length = 32)]
        public String IdOrigem { get; set; }

        /// <summary>
        /// Length 14 fits an unformatted CNPJ (14 digits) or CPF (11 digits). Punctuated forms such
        /// as 000.000.000-00 would exceed it.
        /// </summary>
        [Column(Name = "CpfCnpj", Description = "CPF/CNPJ", IsNullable = true, Length = 14)]
        public String CpfCnpj { get; set; }

        /// <summary>
        /// IsOnlyDatePart = false keeps the time of day, not just the date.
        /// </summary>
        [Index]
        [Column(Name = "DataHora", Description = "Data/Hora", DbType = System.Data.DbType.DateTime, IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        /// <summary>
        /// SubTotal, both discounts and ValorTotal are stored as assigned. The class does not
        /// compute or check any of them against the others.
        /// </summary>
        [Column(Name = "SubTotal", Header = "Valor SubTotal")]
        public Decimal SubTotal { get; set; }

        [Column(Name = "DescontoValor", Header = "Desconto($)")]
        public Decimal DescontoValor { get; set; }

        [Column(Name = "DescontoPercentual", Header = "Desconto(%)")]
        public Decimal DescontoPercentual { get; set; }

        [Column(Name = "ValorTotal", Header = "Valor Total")]
        public Decimal ValorTotal { get; set; }

        /// <summary>
        /// An indexed enum, for filtering sales by state.
        /// </summary>
        [Index]
        [Column(Name = "Estado", Header = "Estado", Description = "Estado do Autoatendimento")]
        public AutoatendimentoEstado Estado { get; set; }

        [Column(Name = "Modelo", Header = "Modelo NF-e", IsNullable = true, Length =2)] //Column Para salvar Modelo da NFC-e Exemplo 55 ou 65
        public String Modelo { get; set; }

        [Column(Name = "Serie", Description = "Série NF-e", IsNullable = true, Length = 3)] //Column para Salvar Serie da NFC-e
        public String Serie { get; set; }
    }
}
