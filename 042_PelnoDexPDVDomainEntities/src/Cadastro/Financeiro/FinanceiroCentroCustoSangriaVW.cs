/*
 * Maps rows of VwCad_FinanceiroCentroCSangria to a code and a description, and DefaultText shows
 * the description.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro
{
	[Table(Name = "VwCad_FinanceiroCentroCSangria", Description = "Centros de Custos")]
	public class FinanceiroCentroCustoSangriaVW : PdvEntity
	{
		/// <summary>
		/// Plain double, so a new instance has Id 0 rather than null until it is set.
		/// </summary>
		[CompositeKeyPart]
		[Column(Name = "cCentroCusto", Header = "Código")]
		public double Id { get; set; }

		[Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 40)]
		public string Descricao { get; set; }

		/// <summary>
		/// O texto padrão da entidade
		/// </summary>
		public override string DefaultText
			=> Descricao ?? base.DefaultText;
	}
}
