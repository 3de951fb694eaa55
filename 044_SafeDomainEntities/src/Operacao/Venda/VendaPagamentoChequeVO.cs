/*
 * Maps one cheque received as payment onto the Cheques table. It covers the bank, branch, account
 * and cheque numbers, the issuer's name, document and phone, issue and due dates, a clearance
 * marker, the amount and a settlement link. A row can reference a sale or a service order and a
 * customer. All behaviour is declarative column mapping.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;
using Safe.Domain.Contracts;
using System;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "Cheques", Description = "Tabela de Pagamentos de Venda - Cheque")]
    public class VendaPagamentoChequeVO : SafeEntity
    {
        /// <summary>
        /// The key comes from NextId. The protected setter prevents outside assignment.
        /// </summary>
        [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.NextId)]
        [Column(Name = "Cod", Header = "Cod")]
        public double? Id { get; protected set; }
        [Column(Name = "Venda", Header = "Venda")]
        public double? Venda { get; set; }
        [Column(Name = "OS", Header = "OS")]
        public double? OS { get; set; }
        [Column(Name = "Cliente", Header = "Cliente")]
        public double? Cliente { get; set; }
        [Column(Name = "CentroCusto", Header = "Centro de Custo")]
        public double? CentroCusto { get; set; }
        [Column(Name = "CaixaOrigem", Header = "Caixa/Conta")]
        public double? CaixaConta { get; set; }
        /// <summary>
        /// Bank, branch and account are stored as strings. Any leading zeros in them are kept as
        /// typed.
        /// </summary>
        [Column(Name = "Banco", Header = "Nr. Banco", Length = 20)]
        public string Banco { get; set; }
        [Column(Name = "Agencia", Header = "Nr. Agência", Length = 20)]
        public string Agencia { get; set; }
        [Column(Name = "Conta", Header = "Nr. Conta", Length = 30)]
        public string NumeroConta { get; set; }
        [Column(Name = "NumeroDocumento", Header = "Nr. Cheque", Length = 30)]
        public string NumeroCheque { get; set; }
        [Column(Name = "Emitente", Header = "Nome/Razão do Titular", Length = 50)]
        public string TitularNome { get; set; }
        /// <summary>
        /// Fourteen characters fit an unformatted CNPJ (14 digits) or CPF (11 digits). A punctuated
        /// CNPJ takes 18 and would not fit.
        /// </summary>
        [Column(Name = "CpfEmitente", Header = "CPF/CNPJ do Titular", Length = 14)]
        public string TitularCpfCnpj { get; set; }
        [Column(Name = "Fone", Header = "Fone do Titular", Length = 30)]
        public string TitularFone { get; set; }
        [Column(Name = "DataEmissao", Header = "Emissão")]
        public DateTime Emissao { get; set; }
        [Column(Name = "DataVencimento", Header = "Vencimento")]
        public DateTime Vencimento { get; set; }
        /// <summary>
        /// Compensados is a one-character marker, not a bool.
        /// </summary>
        [Column(Name = "Compensados", Header = "Compensado", Length = 1)]
        public string Compensados { get; set; }
        [Column(Name = "Obs", Header = "Observações", Length = 600)]
        public string Observacoes { get; set; }
        [Column(Name = "Valor", Header = "Valor do Documento")]
        public decimal Valor { get; set; }
        /// <summary>
        /// Nullable link to the settlement record, null until one exists.
        /// </summary>
        [Column(Name = "CodBaixa", Header = "Código da Baixa")]
        public double? BaixaId { get; set; }
    }
}
