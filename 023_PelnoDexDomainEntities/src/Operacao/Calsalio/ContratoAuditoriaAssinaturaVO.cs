/*
 * Keeps an audit trail of signature changes for a contract addition in
 * TbEgn_ContratoAuditoriaAssinaturaCalsalio. Each row ties the addition to the acting user with a
 * full timestamp.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Domain.Entities.Operacao.Calsalio
{
    [Table(Name = "TbEgn_ContratoAuditoriaAssinaturaCalsalio", Description = "Tabela de Auditoria de Assinatura Contrato Calsalio")]
    public class ContratoAuditoriaAssinaturaVO : PelnoDexEntity
    {


        [IncrementalKey]
        [Column(Name = "cContratoAuditoriaAssinaturaCalsalio", Header = "Código")]
        public double? Id { get; protected set; }



        [BelongsTo(Name = "cContratoAdicaoCalsalio", ForeignKey = "cContratoAdicaoCalsalio")]
        public ContratoAdicaoCalsalioVO ContratoAdicao { get; set; }


        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }


        /// <summary>
        /// IsOnlyDatePart = false keeps the time of day, so entries made on the same day stay
        /// ordered.
        /// </summary>
        [Column(Name = "Data", Header = "Data", IsOnlyDatePart = false)]
        public System.DateTime Data { get; set; }



        /// <summary>
        /// This is the signature state recorded by this entry, next to the IsAssinado flag on the
        /// addition itself.
        /// </summary>
        [Column(Name = "IsAssinado", Header = "Assinatura?")]
        public bool IsAssinado { get; set; }
    }
}
