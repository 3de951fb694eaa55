/*
 * Maps the modules enabled on a contract addition. The key combines the module code and the
 * addition, so a code appears at most once per addition but can repeat across additions.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Calsalio
{

    [Table(Name = "TbEgn_ContratoModuloCalsalio", Description = "Tabela de Módulos do Contrato")]

    public class ContratoModuloCalsalioVO : PelnoDexEntity
    {

        /// <summary>
        /// Key
        /// </summary>
        [CompositeKeyPart]
        [Column(Name = "cModulo", Header = "Código", Description = "Código do Módulo")]
        public double? Id { get; set; }


        /// <summary>
        /// Both key parts are supplied by the caller, which is why Id has a public setter here,
        /// unlike the incremental keys in the sibling entities.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cContratoAdicaoCalsalio", ForeignKey = "cContratoAdicaoCalsalio")]
        public ContratoAdicaoCalsalioVO ContratoAdicao { get; set; }
    }
}
