/*
 * Maps a cash-register or account ledger entry onto the LancCaixaConta table. Each row records a
 * credit and a debit amount, the date and a separately stored time, and the target and origin
 * accounts. It can reference a sale, a service order, a customer, a COO number and Pix operation
 * identifiers. Every column except the key is set directly. The generated Id cannot be assigned
 * from outside.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;
using Safe.Domain.Contracts;
using System;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "LancCaixaConta", Description = "Tabela de Lançamentos - Dinheiro no Caixa")]
    public class VendaPagamentoDinheiroVO : SafeEntity
    {
        /// <summary>
        /// NextId generates the key. The protected setter keeps callers from assigning it.
        /// </summary>
        [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.NextId)]
        [Column(Name = "Cod", Header = "Cod")]
        public double? Id { get; protected set; }
        [Column(Name = "NumeroDocumento", Header = "Nr Doc", Length = 30)]
        public string NumeroDocumento { get; set; }
        [Column(Name = "Venda", Header = "Venda", IsNullable = true)]
        public double? Venda { get; set; }
        [Column(Name = "OS", Header = "OS", IsNullable = true)]
        public double? OS { get; set; }
        /// <summary>
        /// The date is a non-nullable DateTime, while the time is kept as a free string in Hora.
        /// </summary>
        [Column(Name = "Data", Header = "Data")]
        public DateTime Data { get; set; }
        [Column(Name = "Hora", Header = "Hora")]
        public string Hora { get; set; }
        /// <summary>
        /// Here CaixaConta maps to the column Conta and CaixaOrigem maps to CaixaOrigem. In the
        /// card and cheque classes, CaixaConta reads CaixaOrigem instead.
        /// </summary>
        [Column(Name = "Conta", Header = "Caixa/Conta", IsNullable = true)]
        public double? CaixaConta { get; set; }
        [Column(Name = "CaixaOrigem", Header = "Caixa/Conta Origem", IsNullable = true)]
        public double? CaixaOrigem { get; set; }
        [Column(Name = "CentroCusto", Header = "Centro de Custo", IsNullable = true)]
        public double? CentroCusto { get; set; }
        /// <summary>
        /// Credit and debit are two separate non-nullable decimals, each defaulting to 0 when not
        /// set.
        /// </summary>
        [Column(Name = "Credito", Header = "Valor do Crédito")]
        public decimal ValorCredito { get; set; }
        [Column(Name = "Debito", Header = "Valor do Débito")]
        public decimal ValorDebito { get; set; }
        [Column(Name = "Obs", Header = "Observações", Length = 100)]
        public string Observacoes { get; set; }
        [Column(Name = "CodBaixa", Header = "ID da Baixa", IsNullable = true)]
        public double? BaixaId { get; set; }
        [Column(Name = "Usuario", Header = "Usuário", IsNullable = true)]
        public string Usuario { get; set; }
        [Column(Name = "NomeUsuario", Header = "Nome do Usuário", IsNullable = true)]
        public string NomeUsuario { get; set; }
        [Column(Name = "Cliente", IsNullable = true)]
        public double? Cliente { get; set; }
        /// <summary>
        /// The COO number is a nullable int here, while PdvVendaVO stores it as a decimal.
        /// </summary>
        [Column(Name = "NumCOO", Header = "Número do COO", IsNullable = true)]
        public int? NumCoo { get; set; }
        /// <summary>
        /// The three Pix fields are all nullable. A numeric operation code sits beside two
        /// 100-character string identifiers.
        /// </summary>
        [Column(Name = "CodPix", Header = "ID da Operação Pix", IsNullable = true)]
        public double? CodPix { get; set; }
        [Column(Name = "IdePIX", Header = "Ide Pix VeltatecApiPix", IsNullable = true, Length = 100)]
        public string IdePix { get; set; }
        [Column(Name = "EndToEndIdPIX", Header = "End To End Id PIX", IsNullable = true, Length = 100)]
        public string EndToEndIdPix { get; set; }
    }
}
