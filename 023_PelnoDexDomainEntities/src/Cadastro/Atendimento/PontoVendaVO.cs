/*
 * Describes a point of sale in TbCad_PontoVenda: a description, an optional IP address and an
 * optional command printer.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Atendimento
{
	[Table(Name = "TbCad_PontoVenda", Description = "Tabela de Pontos de Vendas")]
	public class PontoVendaVO : PelnoDexEntity
	{
		/// <summary>
		/// Overrides the shown identifier by passing the double? key through
		/// FormaterUtils.FormatInteger instead of using its default text.
		/// </summary>
		public override string GetId => FormaterUtils.FormatInteger(Id);

		[IncrementalKey]
		[Column(Name = "cPontoVenda", Header = "Código")]
		public double? Id { get; set; }

		[Column(Name = "Descricao", Header = "Descrição")]
		public string Descricao { get; set; }

		[Column(Name = "EnderecoIP", Header = "IP", IsNullable = true)]
		public string EnderecoIP { get; set; }

        [BelongsTo(Name = "cImpressoraComanda", ForeignKey = "cImpressoraComanda", IsNullable = true)]
        public ImpressoraComandaVO ImpressoraComanda { get; set; }

        #region VOBase

        public override string DefaultText
		{
			get
			{
				// Returns Descricao when it is set and base.DefaultText when it is null.
				return this.Descricao ?? base.DefaultText;
			}
		}

		#endregion
	}
}
