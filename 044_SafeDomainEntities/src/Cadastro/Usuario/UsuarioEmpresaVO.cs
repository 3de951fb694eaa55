/*
 * Links a user code to a company code in the UsuariosEmpr table, with Codigo as the record's own
 * code.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Usuario
{
    /// <summary>
    /// No property carries a key attribute. All three columns share the Header Codigo, so only Name
    /// and Description tell them apart.
    /// </summary>
    [Table(Name = "UsuariosEmpr", Description = "Tabela de Viculo de Usuarios com Empresa")]
    public class UsuarioEmpresaVO : SafeEntity
    {
        /// <summary>
        /// Código
        /// </summary>
        [Column(Name = "Cod", Header = "Codigo", Description = "Codigo do registro da tabela")]
        public int Codigo { get; set; }

        /// <summary>
        /// Código do Usuario
        /// </summary>
        [Column(Name = "CodigoUsuario", Header = "Codigo", Description = "Código do usuário")]
        public int Usuario { get; set; }

        /// <summary>
        /// Código da Empresa
        /// </summary>
        [Column(Name = "CodigoEmpr", Header = "Codigo", Description = "Código da Empresa")]
        public int Empresa { get; set; }
    }
}
