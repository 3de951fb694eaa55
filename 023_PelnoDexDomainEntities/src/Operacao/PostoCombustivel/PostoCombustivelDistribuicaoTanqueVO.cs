/*
 * Stores how much of a supplier invoice item was put into each tank. It derives from
 * PelnoDexPersistableEntity, while the views that mirror it derive from PelnoDexEntity. The key is
 * the invoice item and tank pair, so the same item can be split across several tanks with one row
 * per tank. Adding more of that item to a tank that already has a row changes that row's
 * Quantidade.
 */
using Veltatec.Data.Framework.Attributes;
using Newtonsoft.Json;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.PostoCombustivel;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using System;

namespace PelnoDex.Domain.Entities.Operacao.PostoCombustivel
{
	[Table(Name = "TbOpr_PostoCombustivelDistribuicaoTanque", Description = "Distruibuição de Combustível por Tanque")]
	public class PostoCombustivelDistribuicaoTanqueVO : PelnoDexPersistableEntity
	{
		[CompositeKeyPart]
		[BelongsTo(Name = "cNotaFiscalFornecedorItem", ForeignKey = "cNotaFiscalFornecedorItem", Description = "Nota Fiscal Fornecedor Item")]
		public virtual NotaFiscalFornecedorItemVO NotaFiscalFornecedorItem { get; set; }

		[CompositeKeyPart]
		[BelongsTo(Name = "cPostoTanque", ForeignKey = "cPostoTanque", Description = "Posto Tanque Combustível")]
		public virtual PostoCombustivelTanqueVO PostoCombustivelTanque { get; set; }

		/// <summary>
		/// Four decimals, matching the Scale = 4 used by the views built over this table.
		/// </summary>
		[Column(Name = "Quantidade", Header = "Quantidade", Scale = 4)]
		public virtual decimal Quantidade { get; set; }

		[Column(Name = "DtInclusao", Header = "Data da Inclusão", Description = "Data da Inclusão da Distribuição", IsOnlyDatePart = false)]
		public virtual DateTime DataInclusao { get; set; }

		/// <summary>
		/// The change date and the change user are nullable, so a row that was never altered holds
		/// no change data.
		/// </summary>
		[Column(Name = "DtAlteracao", Header = "Data da Alteração", Description = "Data da Alteração da Distribuição",
			IsNullable = true, IsOnlyDatePart = false)]
		public virtual DateTime? DataAlteracao { get; set; }

		[BelongsTo(Name = "cUsuarioAlteracao", ForeignKey = "cUsuario", Description = "Usuário Ultima Alteração", IsNullable = true)]
		public virtual UsuarioVO UsuarioAlteracao { get; set; }

		/// <summary>
		/// Shows the tank's description, which requires the tank relation to be present.
		/// </summary>
		public override string DefaultText => PostoCombustivelTanque.Descricao;
	}
}
