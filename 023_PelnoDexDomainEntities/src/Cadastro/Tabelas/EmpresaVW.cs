/*
 * Reads companies through the VwCad_Empresa view, whose SQL comes from the View.VwCad_Empresa.sql
 * resource. It keeps every EmpresaVO member and adds an optional, lazily loaded address and phone.
 */
#region Usings
#region Default

#endregion

#region Framework

using Veltatec.Data.Framework.Attributes;

using PelnoDex.Domain.Entities.Cadastro.Pessoa;

#endregion

#endregion

namespace PelnoDex.Domain.Entities.Cadastro.Tabelas
{
    [Table(Name = "VwCad_Empresa", Description = "View de Cadastro de Empresa", IsView = true, Resource = "View.VwCad_Empresa.sql")]
    public class EmpresaVW : EmpresaVO
    {
        #region Propriedades

        #region BelongsTo

        /// <summary>
        /// Both references may be null, so callers must check them before reading their members.
        /// </summary>
        [BelongsTo(Name = "cEndereco", ForeignKey = "cEndereco", Description = "Código do Endereço", IsNullable = true, Lazy = true)]
        public PessoaEnderecoVO Endereco { get; set; }

        [BelongsTo(Name = "cFone", ForeignKey = "cFone", Description = "Código do Fone", IsNullable = true, Lazy = true)]
        public PessoaFoneVO Fone { get; set; }

        #endregion

        #endregion
    }
}
