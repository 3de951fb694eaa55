/*
 * Keeps an audit trail of sending for a contract addition in TbEgn_ContratoAuditoriaEnvioCalsalio.
 * It records the addition, the acting user, a full timestamp and the send state.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Domain.Entities.Operacao.Calsalio
{
    [Table(Name = "TbEgn_ContratoAuditoriaEnvioCalsalio", Description = "Tabela de Auditoria de Envio de Contrato Calsalio")]
    public class ContratoAuditoriaEnvioVO : PelnoDexEntity
    {


        [IncrementalKey]
        [Column(Name = "cContratoAuditoriaAssinaturaCalsalio", Header = "Código")]
        public double? Id { get; protected set; }



        [BelongsTo(Name = "cContratoAdicaoCalsalio", ForeignKey = "cContratoAdicaoCalsalio")]
        public ContratoAdicaoCalsalioVO ContratoAdicao { get; set; }


        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }


        [Column(Name = "Data", Header = "Data", IsOnlyDatePart = false)]
        public System.DateTime Data { get; set; }



        /// <summary>
        /// This is the send state recorded by this entry, matching the IsEnviado flag kept on
        /// ContratoAdicaoCalsalioVO.
        /// </summary>
        [Column(Name = "IsEnviado", Header = "Enviado?")]
        public bool IsEnviado { get; set; }
    }
}
