/*
 * Reads price-formation rows through the VwCad_FormacaoPreco view, whose SQL comes from the named
 * resource, and adds the nullable computed Referencia; AllowWrite is set on the view mapping.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    /// <summary>
    /// Class FormacaoPrecoVW
    /// </summary>
    [Table(Name = "VwCad_FormacaoPreco", Description = "View de Consulta de Formação de Preços", IsView = true, AllowWrite = true, Resource = "View.VwCad_FormacaoPreco.sql")]
    public class FormacaoPrecoVW : FormacaoPrecoVO
    {
        [Column(Name = "Referencia", Header = "Referência", IsNullable = true, IsComputed = true)]
        public string Referencia { get; set; }
    }

}
