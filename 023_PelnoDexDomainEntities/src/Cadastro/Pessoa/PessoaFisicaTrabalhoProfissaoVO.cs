/*
 * Maps a profession lookup row, keyed by an incrementing cTrabalhoProfissao code, with a required
 * description of at most 60 characters that also serves as the default display text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;

namespace PelnoDex.Domain.Entities.Cadastro.Pessoa
{
    [TableAttribute(Name = "TbCad_PessoaFisicaTrabalhoProfissao", Description = "Tabela de Cadastro de Profissões de Trabalho")]
    public class PessoaFisicaTrabalhoProfissaoVO : PelnoDexEntity
    {
        #region Atributos de Chaves

        /// <summary>
        /// Código da Profissões do Trabalho
        /// </summary>
        [IncrementalKey()]
        [Column(Name = "cTrabalhoProfissao", Header = "Código", Description = "Código da Profissões do Trabalho")]
        public double? Id { get; protected set; }
        #endregion
        #region Atributos

        /// <summary>
        /// Descrição da Profissões do Trabalho
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Profissões do Trabalho", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

		#endregion


		public override string DefaultText
		{
			// Returns the description as stored, or null before it is set; the display expression
			// list is not overridden and comes from the base entity.
			get { return Descricao; }
		}
		
	}
}
