/*
 * Maps a bank onto TbCad_FinanceiroBanco by attributes and shows its description as DefaultText.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro
{
	[Table(Name = "TbCad_FinanceiroBanco", Description = "Bancos")]
	public class FinanceiroBancoVO : PdvEntity
	{
		/// <summary>
		/// Nullable key part: a new instance holds null here until the code is set.
		/// </summary>
		[CompositeKeyPart()]
		[Column(Name = "cBanco", Header = "Código", Description = "Código do Banco")]
		public double? Id { get; set; }

		/// <summary>
		/// DefaultText returns this value when it is not null, and PdvEntity's text otherwise.
		/// </summary>
		[Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Banco", IsNullable = false, Length = 60)]
		public string Descricao { get; set; }

		/// <summary>
		/// O texto padrão da entidade
		/// </summary>
		public override string DefaultText
			=> Descricao ?? base.DefaultText;
	}
}
