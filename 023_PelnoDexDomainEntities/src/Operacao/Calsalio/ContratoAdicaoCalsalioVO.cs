/*
 * Maps one addition to a contract into TbEgn_ContratoAdicaoCalsalio. Each addition links to the
 * parent contract, an operation and a user, and carries two payment plans, one for implantation
 * and one for the monthly fee, each with its own payment method, value, due date and installment
 * count. The mapping framework reads the attributes to build the columns and foreign keys, and the
 * class holds no logic. The audit, module and release entities in this namespace point back to it
 * through cContratoAdicaoCalsalio.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using Veltatec.Base.Utils;
using System.Data;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;

namespace PelnoDex.Domain.Entities.Operacao.Calsalio
{

    [Table(Name = "TbEgn_ContratoAdicaoCalsalio", Description = "Tabela de Contrato Adição Calsalio")]
    public class ContratoAdicaoCalsalioVO : PelnoDexEntity
    {


        /// <summary>
        /// The key is generated incrementally by the storage layer. The protected setter keeps
        /// callers from assigning it, and double? lets a new instance hold no key.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cContratoAdicaoCalsalio", Header = "Código")]
        public double? Id { get; protected set; }



        /// <summary>
        /// This link to the parent contract is required because it has no IsNullable. It is the
        /// cContratoCalsalio column that connects additions to ContratoCalsalioVO.
        /// </summary>
        [BelongsTo(Name = "cContratoCalsalio", ForeignKey = "cContratoCalsalio")]
        public ContratoCalsalioVO Contrato { get; set; }


        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao")]
        public OperacaoVO Operacao { get; set; }


        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }


        [Column(Name = "Data", Header = "Data", IsOnlyDatePart = false)]
        public System.DateTime Data { get; set; }

        /// <summary>
        /// DbType.AnsiString maps this as non-Unicode text, and Default supplies an empty string.
        /// </summary>
        [Column(Name = "ContratoKey", Header = "ContratoKey", Default = "", DbType = DbType.AnsiString)]
        public string ContratoKey { get; set; }



        /// <summary>
        /// Both payment-method links target the cFormaPagamento key but sit in separate columns, so
        /// the two plans can use different methods. Either link may be absent.
        /// </summary>
        [BelongsTo(Name = "cFormaPagamentoImplantacao", ForeignKey = "cFormaPagamento", IsNullable = true)]
        public FinanceiroFormaPagamentoVO FormaPagamentoImplantacao { get; set; }


        [Column(Name = "ValorImplantacao", Header = "ValorImplantacao")]
        public decimal ValorImplantacao { get; set; }

        /// <summary>
        /// Unlike the monthly due date, the implantation due date is nullable, so an addition can
        /// carry no implantation schedule.
        /// </summary>
        [Column(Name = "DataVencimentoImplantacao", Header = "Vencimento Implantação", IsNullable = true)]
        public System.DateTime? DataVencimentoImplantacao { get; set; }

        [Column(Name = "QtdParcelasImplantacao", Header = "QtdParcelasImplantacao")]
        public int QtdParcelasImplantacao { get; set; }



        [BelongsTo(Name = "cFormaPagamentoMensalidade", ForeignKey = "cFormaPagamento", IsNullable = true)]
        public FinanceiroFormaPagamentoVO FormaPagamentoMensalidade { get; set; }


        [Column(Name = "ValorMensalidade", Header = "ValorMensalidade")]
        public decimal ValorMensalidade { get; set; }

        [Column(Name = "DataVencimentoMensalidade", Header = "Vencimento Mensalidade")]
        public System.DateTime DataVencimentoMensalidade { get; set; }

        [Column(Name = "QtdParcelasMensalidade", Header = "QtdParcelasMensalidade")]
        public int QtdParcelasMensalidade { get; set; }



        /// <summary>
        /// The stored serial is capped at 100 characters.
        /// </summary>
        [Column(Name = "HardDriveSerial", Header = "HardDriveSerial", Length = 100)]
        public string HardDriveSerial { get; set; }

        /// <summary>
        /// IsAssinado and IsEnviado hold the addition's current state. The signature and send audit
        /// tables keep per-user, timestamped rows with matching flags.
        /// </summary>
        [Column(Name = "IsAssinado", Header = "Assinatura?")]
        public bool IsAssinado { get; set; }


        [Column(Name = "IsEnviado", Header = "Enviado?")]
        public bool IsEnviado { get; set; }

    }
}
