/*
 * Maps a price table onto TbCad_TabelaPreco by attributes. DefaultText shows the description, or
 * PdvEntity's text when the description is null.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Produto
{
	[Table(Name = "TbCad_TabelaPreco", Description = "Tabela de Preços de Produtos/Mercadorias")]
	public class TabelaPrecoVO : PdvEntity
	{
		[CompositeKeyPart()]
		[Column(Name = "cTabelaPreco", Header = "Código")]
		public double Id { get; set; }

		[Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 60)]
		public string Descricao { get; set; }

		/// <summary>
		/// The client and plan codes are nullable and are null when unset. IdGestor below is a
		/// plain double that reads 0 when unset.
		/// </summary>
		[Column(Name = "cCliente", Header = "Cliente")]
		public double? ClienteId { get; set; }

		[Column(Name = "cPlano", Header = "Plano de Pagamento")]
		public double? PlanoId { get; set; }

		[Column(Name = "IdGestor", Header = "ID Gestor")]
		public double IdGestor { get; set; }

		/// <summary>
		/// O texto padrão da entidade
		/// </summary>
		public override string DefaultText
			=> Descricao ?? base.DefaultText;
	}
}
