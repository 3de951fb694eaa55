using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Cadastro.Seguranca
{
    /// <summary>
    /// A read-only mapping of the login view, flagged with IsView. It exposes the default company
    /// as a raw code (cEmpresaPadrao) instead of an EmpresaVO relation. Here that column is
    /// declared not nullable, while on the user table the same relation is nullable.
    /// </summary>
    [Table(Name = "VwCad_Usuario", Description = "View de Login", IsView = true)]
    public class UsuarioVW : PelnoDexEntity
    {
        /// <summary>
        /// Código do usuário
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cUsuario", Header = "Código", Description = "Código do Usuário")]
        public double? Id { get; set; }

        /// <summary>
        /// Nome do usuário
        /// </summary>
        [Column(Name = "Nome", Header = "Nome", Description = "Nome do Usuário", IsNullable = false)]
        public string Nome { get; set; }

        /// <summary>
        /// Login de acesso
        /// </summary>
        [Column(Name = "Login", Header = "Login", Description = "Login do Usuário", IsNullable = false)]
        public string Login { get; set; }

        /// <summary>
        /// Senha de acesso
        /// </summary>
        [Column(Name = "Senha", Header = "Senha", Description = "Senha do Usuário", IsNullable = false)]
        public string Senha { get; set; }

        /// <summary>
        /// Empresa padrão do usuário
        /// </summary>
        [Column(Name = "cEmpresaPadrao", Header = "Empresa", Description = "Empresa padrão", IsNullable = false)]
        public double? Empresa { get; set; }

        /// <summary>
        /// Código do vendedor
        /// </summary>
        public double? Vendedor { get; set; }
    }
}
