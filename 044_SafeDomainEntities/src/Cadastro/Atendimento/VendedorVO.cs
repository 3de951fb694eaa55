/*
 * Maps the base columns of the Vendedor table; PdaVendedorVO and PdvVendedorVO extend it with more
 * columns of the same table.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Atendimento
{
    [Table(Name = "Vendedor")]
    public class VendedorVO : SafeEntity
    {

        /// <summary>
        /// Unlike the other incremental keys here, Id has a public setter, so any caller can assign
        /// it.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Codigo", Header = "Código")]
        public double? Id { get; set; }

        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        [Column(Name = "Senha", Header = "Senha", Length = 30)]
        public string Senha { get; set; }

        /// <summary>
        /// Nullable code whose header reads Codigo, not Caixa.
        /// </summary>
        [Column(Name = "Caixa", Header = "Codigo", IsNullable = true)]
        public double? Caixa { get; set; }

        [Column(Name = "Inativo", Header = "Inativo?")]
        public bool Inativo { get; set; }

        [Column(Name = "UsuarioMSG")]
        public string UsuarioMSG { get; set; }

        [Column(Name = "UsuarioCorreio")]
        public string UsuarioCorreio { get; set; }

        public override string DefaultText => Descricao ?? base.DefaultText;
    }
}
