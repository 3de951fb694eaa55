/*
 * Maps rows of the CRcredito table onto a SafeEntity subclass through attributes. Each property's
 * Column attribute gives the column name, which often differs from the property name, plus the
 * Header text for it. The class holds only data, and loading and saving are left to the data
 * framework that reads these attributes.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;
using Safe.Domain.Contracts;
using System;

namespace Safe.Domain.Entities.Operacao.ContasReceber
{
    [Table(Name = "CRcredito", Description = "Tabela de Contas Receber - Crédito")]
    public class CRCreditoVO : SafeEntity
    {
        /// <summary>
        /// The key uses the PREFETCH generation method, while CartaoVO and ChequesVO leave
        /// IncrementalKey at its default. The setter is protected, so callers outside the class
        /// hierarchy can read Id but cannot assign it.
        /// </summary>
        [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.PREFETCH)]
        [Column(Name = "Cod", Description = "Código do Documento")]
        public double? Id { get; protected set; }

        [Column(Header = "Cliente", Name = "Cliente")]
        public double Cliente { get; set; }

        [Column(Header = "Venda", Name = "Venda")]
        public double? Venda { get; set; }

        [Column(Header = "OS", Name = "OS", IsNullable = true)]
        public double? OS { get; set; }

        [Column(Header = "Empresa", Name = "Empresa")]
        public double? Empresa { get; set; }

        [Column(Header = "Caixa/Conta", Name = "CaixaOrigem")]
        public double? CaixaOrigem { get; set; }

        [Column(Header = "CodBaixa", Name = "CodBaixa")]
        public double? CodBaixa { get; set; }

        [Column(Header = "Emissão", Name = "Emissao")]
        public DateTime Emissao { get; set; }

        [Column(Header = "Vencimento", Name = "Vencimento")]
        public DateTime Vencimento { get; set; }

        /// <summary>
        /// Observacoes maps to the Obs column and is declared with Length 50. NumeroDocumento below
        /// declares Length 20.
        /// </summary>
        [Column(Name = "Obs", Length = 50, Header = "Observações")]
        public string Observacoes { get; set; }

        [Column(Header = "Valor do Documento", Name = "Valor")]
        public decimal Valor { get; set; }

        [Column(Header = "Valor do Crédito", Name = "Credito")]
        public decimal Credito { get; set; }

        [Column(Header = "Valor do Débtio", Name = "Debito")]
        public decimal Debito { get; set; }

        [Column(Name = "NumeroDocumento", Header = "Nr. Documento", Length = 20)]
        public string NumeroDocumento { get; set; }

        [Column(Name = "ControleOrigem", Header = "Código/Controle Origem")]
        public double? ControleOrigem { get; set; }

        [Column(Name = "ValorOrigem", Header = "Valor Origem")]
        public decimal ValorOrigem { get; set; }

        [Column(Name = "IsVale", Header = "É Vale?")]
        public bool IsVale { get; set; }
    }
}
