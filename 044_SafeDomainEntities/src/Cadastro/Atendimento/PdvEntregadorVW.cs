/*
 * Maps rows of VwEntregadorPDV, keyed by the cEntregador column as a composite key part;
 * DefaultText shows Nome, or the base text when Nome is null.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Atendimento
{
    [Table(Name = "VwEntregadorPDV", Description = "TbCad_Entregador")]
    public class PdvEntregadorVW : SafeEntity
    {
        [CompositeKeyPart]
        [Column(Name = "cEntregador")]
        public double Id { get; set; }

        [Column(Name = "Nome")]
        public string Nome { get; set; }

        public override string DefaultText => Nome ?? base.DefaultText;
    }
}
