using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Seguranca
{
    /// <summary>
    /// Representação de um Usuario do Framework
    /// </summary>
    [Table(Name = "Usuarios", Description = "Tabela de cadastro  de Usuários" )]
    public class UsuarioVO : SafeEntity
    {
        #region Atributos da Classe

        /// <summary>
        /// Código do Usuario
        /// </summary>
        [IncrementalKey, Column(Name = "Codigo", Header = "Código", Description = "Código do Usuario" )]
        public double? Id { get; protected set; }

        /// <summary>
        /// Login do Usuario
        /// </summary>
        [Column(Name = "Usuario", Header = "Usuario", Description = "Código do Usuario" )]
        public string Usuario { get; set; }

        /// <summary>
        /// Senha do Usuario
        /// </summary>
        [Column(Name = "Senha", Header = "Senha", Description = "Senha do Usuario" )]
        public string Senha { get; set; }

        #endregion
    }
}
