using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Domain.Entities.PDV
{
    /// <summary>
    /// Data load pending for a point-of-sale operator: which sets (products, customers,
    /// configuration) the next sync sends, and whether only the changed rows go. The row is
    /// removed when the point of sale confirms it received the load.
    /// </summary>
    [Table(Name = "TbOpr_OperadorCargaPDV", Description = "Tabela de Cargas de Operadores de PDV")]
    public class OperadorCargaPdvVO : PelnoDexEntity
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código do Operador", IsNullable = false)]
        public UsuarioVO Usuario { get; set; }

        [Column(Name = "Produtos", Header = "Produtos", Default = false)]
        public bool Produtos { get; set; }

        [Column(Name = "Clientes", Header = "Clientes", Default = false)]
        public bool Clientes { get; set; }

        [Column(Name = "Configuracoes", Header = "Configurações", Default = false)]
        public bool Configuracoes { get; set; }

        [Column(Name = "IsApenasAlterados", Header = "Apenas alterados?", Default = false)]
        public bool IsApenasAlterados { get; set; }
    }
}
