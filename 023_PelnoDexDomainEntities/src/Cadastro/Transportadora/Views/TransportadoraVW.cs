/*
 * Reads carriers through the VwCad_Transportadora view, built from the
 * View.VwCad_Transportadora.sql resource. It adds optional, lazily loaded address, phone and
 * e-mail references to every TransportadoraVO member.
 */
#region Usings
#region Default

#endregion

#region Framework

using Veltatec.Data.Framework.Attributes;

using PelnoDex.Domain.Entities.Cadastro.Pessoa;

#endregion

#endregion

namespace PelnoDex.Domain.Entities.Cadastro.Transportadora.Views
{
    [Table(Name = "VwCad_Transportadora", Description = "View de Cadastro de Transportadora PJ", IsView = true, Resource = "View.VwCad_Transportadora.sql")]
    public class TransportadoraVW : TransportadoraVO
    {
        #region Propriedades

        #region BelongsTo

        /// <summary>
        /// The mapped names here are Endereco, Fone and Email, while the foreign keys are
        /// cEndereco, cFone and cEmail. All three references may be null.
        /// </summary>
        [BelongsTo(Name = "Endereco", ForeignKey = "cEndereco", Description = "Código do Endereço", IsNullable = true, Lazy = true)]
        public PessoaEnderecoVO Endereco { get; set; }

        [BelongsTo(Name = "Fone", ForeignKey = "cFone", Description = "Código do Fone", IsNullable = true, Lazy = true)]
        public PessoaFoneVO Fone { get; set; }

        [BelongsTo(Name = "Email", ForeignKey = "cEmail", IsNullable = true, Lazy = true)]
        public PessoaEmailVO Email { get; set; }

        #endregion

        #endregion
    }
}
