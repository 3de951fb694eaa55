/*
 * Represents a cheque payment entry built on the generic payment. It adds installment number,
 * count and due date, required client and bank links, and the cheque's agency, account, number and
 * holder details.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using System;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Pagamento
{
    [Table(Name = "TbOpr_PagamentoCheque", Description = "Tabela de Pagamentos - Cheque")]
    public class OperacaoPagamentoChequeVO : OperacaoPagamentoGenericVO
    {
        /// <summary>
        /// Overrides the base Id to name this table's key column; the setter stays protected.
        /// </summary>
        [IncrementalKey, Column(Name = "cPagamentoCheque", Header = "Código")]
        public override double? Id { get; protected set; }

        [Column(Name = "QtdeParcelas", Header = "Parcelas")]
        public int QuantidadeParcelas { get; set; }

        [Column(Name = "Parcela", Header = "Parcela")]
        public int Parcela { get; set; }

        [Column(Name = "Vencimento", Header = "Vencimento")]
        public DateTime Vencimento { get; set; }

        /// <summary>
        /// Cliente and Banco are both non-nullable links, so a cheque needs both.
        /// </summary>
        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", IsNullable = false, Lazy = false)]
        public ClienteVO Cliente { get; set; }

        [BelongsTo(Name = "cBanco", ForeignKey = "cBanco", IsNullable = false, Lazy = false)]
        public FinanceiroBancoVO Banco { get; set; }

        [Column(Name = "Agencia", Header = "Nr. Agência", Length = 20)]
        public string Agencia { get; set; }
        [Column(Name = "NumeroConta", Header = "Nr. Conta", Length = 20)]
        public string NumeroConta { get; set; }
        [Column(Name = "NumeroCheque", Header = "Nr. Cheque", Length = 20)]
        public string NumeroCheque { get; set; }
        /// <summary>
        /// Length 14 fits the digits of a CNPJ (14) or a CPF (11).
        /// </summary>
        [Column(Name = "TitularCpfCnpj", Header = "CPF/Cnpj do Titular", Length = 14)]
        public string TitularCpfCnpj { get; set; }
        [Column(Name = "TitularNome", Header = "Nome/Razão do Titular", Length = 60)]
        public string TitularNome { get; set; }
        [Column(Name = "TitularFone", Header = "Fone do Titular", Length = 15)]
        public string TitularFone { get; set; }

        /// <summary>
        /// Empty public constructor; it adds nothing beyond the default one.
        /// </summary>
        public OperacaoPagamentoChequeVO()
        {
        }
    }
}
