/*
 * Links a credenciado to a user in TbCad_CredenciadoUsuario. The key is the pair of the two
 * references, and the user reference is marked unique. The user's name is the display text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Domain.Entities.Cadastro.CentralCredito
{
    [Table(
        Name = "TbCad_CredenciadoUsuario",
        Description = "Tabela de Cadastro de Usuários de Credenciados"
    )]
    public class CredenciadoUsuarioVO : PelnoDexEntity
    {
        #region Propriedades

        [CompositeKeyPart()]
        [BelongsTo(
            Name = "cCredenciado",
            ForeignKey = "cCredenciado"
        )]
        public CredenciadoVO Credenciado { get; set; }

        /// <summary>
        /// IsUnique on cUsuario marks each user as belonging to at most one credenciado, even
        /// though the key is the pair.
        /// </summary>
        [CompositeKeyPart()]
        [BelongsTo(
            Name = "cUsuario",
            ForeignKey = "cUsuario",
            Description = "Código da Usuario",
            IsUnique = true
        )]
        public UsuarioVO Usuario { get; set; }

        #endregion Propriedades

        #region Metodos

        /// <summary>
        /// Usuario must be set before this is read, because a null Usuario makes the member access
        /// throw.
        /// </summary>
        public override string DefaultText => Usuario.Nome;

        #endregion Metodos
    }
}
