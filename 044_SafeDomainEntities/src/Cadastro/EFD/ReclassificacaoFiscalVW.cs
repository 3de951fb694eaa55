/*
 * Maps the VwCad_ReclassificacaoFiscal view to a single nullable reclassification code. No key
 * attribute is declared.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.EFD
{
    [Table(Name = "VwCad_ReclassificacaoFiscal", IsView = true)]
    public class ReclassificacaoFiscalVW : SafeEntity
    {
        [Column(Name = "ReclassificacaoFiscal")]
        public double? ReclassificacaoFiscal
        {
            get;
            set;
        }
    }
}
