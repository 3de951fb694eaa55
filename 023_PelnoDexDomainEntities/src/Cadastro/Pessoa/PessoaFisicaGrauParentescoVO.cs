/*
 * Maps a kinship-degree lookup row with an incrementing key and a required description of up to 60
 * characters, and shows that description as the entity's default text.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;

namespace PelnoDex.Domain.Entities.Cadastro.Pessoa
{
    [TableAttribute(Name = "TbCad_PessoaFisicaGrauParentesco", Description = "Tabela de Cadastro de Grau de Parentesco de Cliente Física")]
    public class PessoaFisicaGrauParentescoVO : PelnoDexEntity
    {
        #region Atributos de Chaves

        /// <summary>
        /// Código do Grau de Parentesco
        /// </summary>
        [IncrementalKey()]
        [Column(Name = "cGrauParentesco", Header = "Código", Description = "Código do Grau de Parentesco")]
        public double? Id { get; protected set; }
		#endregion

		#region Atributos

		/// <summary>
		/// Descrição do Grau de Parentesco
		/// </summary>
		[Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Grau de Parentesco", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }
		#endregion
		public override string DefaultText
		{
			// No DefaultTextExpressions override is declared here, so the inherited one applies;
			// the getter yields null while Descricao is unset.
			get { return Descricao; }
		}
	}
}
