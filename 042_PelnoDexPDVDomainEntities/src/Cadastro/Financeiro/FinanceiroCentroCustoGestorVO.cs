/*
 * Maps a cost centre onto TbCad_FinanceiroCentroCustoGst by attributes. DefaultText shows the
 * description, or PdvEntity's text when the description is null.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro
{
	[Table(Name = "TbCad_FinanceiroCentroCustoGst", Description = "Centros de Custos")]
	public class FinanceiroCentroCustoGestorVO : PdvEntity
	{
		[CompositeKeyPart()]
		[Column(Name = "cCentroCusto", Header = "Código")]
		public double? Id { get; set; }

		[Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 40)]
		public string Descricao { get; set; }

		/// <summary>
		/// Plain bools, unlike the nullable flags of FinanceiroBandeiraCartaoVO: a new instance
		/// starts with both false, and the two are set independently.
		/// </summary>
		[Column(Name = "IsCredito", Header = "É Credito?")]
		public bool IsCredito { get; set; }

		[Column(Name = "IsDebito", Header = "É Débito?")]
		public bool IsDebito { get; set; }

		/// <summary>
		/// O texto padrão da entidade
		/// </summary>
		public override string DefaultText
			=> Descricao ?? base.DefaultText;
	}
}
