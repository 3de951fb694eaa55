/*
 * Provides a shared array of property expressions selecting a person's address fields, including
 * municipality name and abbreviation and neighbourhood name through their relations.
 */
using System;
using System.Linq.Expressions;

using PelnoDex.Domain.Entities.Cadastro.Pessoa;

using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;

namespace PelnoDex.Business.Cadastros.Pessoa
{
    public static class PessoaEnderecoBusiness
    {
        #region Fields

        private static Expression<Func<object>>[] _enderecoExpressionList;

        #endregion

        #region Properties

        public static Expression<Func<object>>[] EnderecoExpressionList
        {
            get
            {
                PessoaEnderecoVO pessoaEndereco = new PessoaEnderecoVO();
                // The array is built on the first read and cached in the static field, and later
                // reads return that same array instance. The throwaway entity is created on every
                // read but only matters the first time.
                _enderecoExpressionList = _enderecoExpressionList ?? ExpressionList.NewArray(
                    () => pessoaEndereco.Cep,
                    () => pessoaEndereco.Descricao,
                    () => pessoaEndereco.Numero,
                    () => pessoaEndereco.Complemento,
                    () => pessoaEndereco.Municipio.Nome,
                    () => pessoaEndereco.Municipio.Sigla,
                    () => pessoaEndereco.Bairro.Nome,
                    () => pessoaEndereco.Distrito);

                return _enderecoExpressionList;
            }
        }

        #endregion
    }
}
