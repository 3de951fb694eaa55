/*
 * Maps rows of the VwOperadorPDV view, whose Table attribute also names a SQL resource file; rows
 * are keyed by cOperador as a composite key part.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Atendimento
{

    [Table(Name = "VwOperadorPDV", IsView = true, Resource = "View.VwOperadorPDV.sql")]
    public class PdvOperadorVW : SafeEntity
    {
        /// <summary>
        /// Public parameterless constructor with an empty body.
        /// </summary>
        public PdvOperadorVW()
        {
        }


        [CompositeKeyPart]
        [Column(Name = "cOperador")]
        public double Id { get; set; }

        [Column(Name = "Nome")]
        public string Nome { get; set; }

        [Column(Name = "Senha")]
        public string Senha { get; set; }

        /// <summary>
        /// The three related codes are nullable, so a row may carry none, some or all of them.
        /// </summary>
        [Column(Name = "cVendedor")]
        public double? VendedorId { get; set; }

        [Column(Name = "cRegistradora")]
        public double? RegistradoraId { get; set; }

        [Column(Name = "cTesouraria")]
        public double? TesourariaId { get; set; }

        public override string DefaultText => Nome ?? base.DefaultText;


    }
}
