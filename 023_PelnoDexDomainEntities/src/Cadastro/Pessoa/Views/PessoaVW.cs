/*
 * Reads people through the VwCad_Pessoa database view, whose SQL is named as an embedded resource.
 * It inherits every PessoaVO column and adds the address, phone and email linked to each person by
 * code.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Pessoa.Views
{
    [Table(Name = "VwCad_Pessoa", Description = "View de Cadastro de Pessoas", IsView = true, Resource = "View.VwCad_Pessoa.sql")]
    public class PessoaVW : PessoaVO
    {
        #region Associações
       
        /// <summary>
        /// Each association is declared nullable through its foreign key column, so a row may lack
        /// an address, phone or email.
        /// </summary>
        [BelongsTo(Name = "cEndereco", ForeignKey = "cEndereco", Description = "Código do Endereço", IsNullable = true)]
        public PessoaEnderecoVO Endereco { get; set; }

        [BelongsTo(Name = "cFone", ForeignKey = "cFone", Description = "Código do Fone", IsNullable = true)]
        public PessoaFoneVO Fone { get; set; }

        [BelongsTo(Name = "cEmail", ForeignKey = "cEmail", Description = "Código do Email", IsNullable = true)]
        public PessoaEmailVO Email { get; set; }
        #endregion

        #region Campos calculados
        /// <summary>
        /// Widens the inherited display members with the alias, CPF/CNPJ and address and phone
        /// fields. It reaches nested data such as Endereco.Municipio.Nome through the associations,
        /// and the email is not among them.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions => ExpressionList.New(
            () => this.Id, () => this.NomeRazao, () => this.ApelidoFantasia, () => this.CpfCnpj
            , () => this.Endereco.Descricao, () => this.Endereco.Numero, () => this.Endereco.Complemento
            , () => this.Endereco.Cep, () => this.Endereco.Municipio.Nome, () => this.Endereco.Municipio.Sigla
            , () => this.Fone.Fone
            );
        #endregion
    }
}
