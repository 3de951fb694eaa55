/*
 * Reads suppliers who are natural persons from a database view built by the named SQL resource. To
 * the inherited supplier fields it adds the address, phone and e-mail the view gives for each row.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;

namespace PelnoDex.Domain.Entities.Cadastro.Fornecedor.Views
{
    [Table(Name = "VwCad_FornecedorPessoaFisica", Description = "View de Cadastro de Fornecedores Pessoa Física", IsView = true, Resource = "View.VwCad_FornecedorPessoaFisica.sql")]
    public class FornecedorPessoaFisicaVW : FornecedorPessoaFisicaVO
    {
        /// <summary>
        /// All three links are nullable, so a row may lack any of them.
        /// </summary>
        [BelongsTo(Name = "Endereco", ForeignKey = "cEndereco", Description = "Código do Endereço", IsNullable = true, Lazy = true)]
        public PessoaEnderecoVO Endereco { get; set; }

        [BelongsTo(Name = "Fone", ForeignKey = "cFone", Description = "Código do Fone", IsNullable = true, Lazy = true)]
        public PessoaFoneVO Fone { get; set; }

        [BelongsTo(Name = "Email", ForeignKey = "cEmail", IsNullable = true, Lazy = true)]
        public PessoaEmailVO Email { get; set; }
    }
}
