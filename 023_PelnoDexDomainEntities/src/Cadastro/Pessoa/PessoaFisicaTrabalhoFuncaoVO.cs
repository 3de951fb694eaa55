/*
 * Maps a job-function lookup row, with an incrementing key and a required description of at most
 * 60 characters; the description doubles as the default display text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;

namespace PelnoDex.Domain.Entities.Cadastro.Pessoa
{
    [TableAttribute(Name = "TbCad_PessoaFisicaTrabalhoFuncao", Description = "Tabela de Cadastro de Funções de Trabalho")]
    public class PessoaFisicaTrabalhoFuncaoVO : PelnoDexEntity
    {
        #region Atributos de Chaves

        /// <summary>
        /// Código da Função do Trabalho
        /// </summary>
        [IncrementalKey()]
        [Column(Name = "cTrabalhoFuncao", Header = "Código", Description = "Código da Função do Trabalho")]
        public double? Id { get; protected set; }
        #endregion
        #region Atributos

        /// <summary>
        /// Descrição da Função do Trabalho
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Função do Trabalho", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }
		#endregion

		public override string DefaultText
		{
			// Yields null for an entity whose Descricao is unset; no DefaultTextExpressions
			// override is declared, so the inherited one is used.
			get { return Descricao; }
		}

	}
}
