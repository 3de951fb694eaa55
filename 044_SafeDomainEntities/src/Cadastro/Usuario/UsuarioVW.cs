using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Usuario
{
    /// <summary>
    /// Read-only view used for login by the price lookup app. Empresa has no Column attribute, so
    /// it is not filled from this view by the column mapping.
    /// </summary>
    [Table(Name = "VwUsuarioPDA", Description = "View de Login para o App BuscaPreço", IsView = true)]
    public class UsuarioVW : SafeEntity
    {
        /// <summary>
        /// Código do Usuario
        /// </summary>
        [Column(Name = "Id" )]
        public double Id { get; set; }

        /// <summary>
        /// Nome do Usuario
        /// </summary>
        [Column(Name = "Nome", Header = "Nome" )]
        public string Nome { get; set; }

        /// <summary>
        /// Login de acesso do Usuario
        /// </summary>
        [Column(Name = "Login", Header = "Login" )]
        public string Login { get; set; }

        /// <summary>
        /// Senha de acesso do Usuario
        /// </summary>
        [Column(Name = "Senha", Header = "Senha" )]
        public string Senha { get; set; }

        /// <summary>
        /// Código da Empresa principal do usuario
        /// </summary>
        public double? Empresa { get; set; }
    }
}
