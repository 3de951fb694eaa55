/*
 * Logs contract downloads for an addition in TbEgn_ContratoAuditoriaDownloadCalsalio. Each row
 * holds the addition, the user and when it happened, and has no state flag of its own.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Domain.Entities.Operacao.Calsalio
{
    [Table(Name = "TbEgn_ContratoAuditoriaDownloadCalsalio", Description = "Tabela de Auditoria de Download de Contrato Calsalio")]
    public class ContratoAuditoriaDownloadVO : PelnoDexEntity
    {


        [IncrementalKey]
        [Column(Name = "cContratoAuditoriaDownloadCalsalio", Header = "Código")]
        public double? Id { get; protected set; }



        [BelongsTo(Name = "cContratoAdicaoCalsalio", ForeignKey = "cContratoAdicaoCalsalio")]
        public ContratoAdicaoCalsalioVO ContratoAdicao { get; set; }


        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }


        /// <summary>
        /// The full timestamp, including time of day, is kept because each row stands for one
        /// download with no other distinguishing column.
        /// </summary>
        [Column(Name = "Data", Header = "Data", IsOnlyDatePart = false)]
        public System.DateTime Data { get; set; }
    }
}
