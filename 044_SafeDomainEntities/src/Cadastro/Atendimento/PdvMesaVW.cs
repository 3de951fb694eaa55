/*
 * Maps rows of the VwMesaPDV view, which is flagged IsView, keyed by cComanda as a composite key
 * part. Numero is held as a string, not a number. DefaultText falls back to the base text only
 * when Descricao is null, so an empty Descricao is shown as it is.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Atendimento
{

    [Table(Name = "VwMesaPDV", Description = "TbCad_Comanda", IsView = true)]
    public class PdvMesaVW : SafeEntity
    {


        [CompositeKeyPart]
        [Column(Name = "cComanda")]
        public double Id { get; set; }

        [Column(Name = "Descricao")]
        public string Descricao { get; set; }

        [Column(Name = "Numero")]
        public string Numero { get; set; }

        [Column(Name = "IsBloqueada")]
        public bool IsBloqueada { get; set; }

        [Column(Name = "IsEntrega")]
        public bool IsEntrega { get; set; }

        public override string DefaultText => Descricao ?? base.DefaultText;

    }
}
