/*
 * Read-only mapping of the view VwOpr_PostoCombustivelDistribuicaoLancamentoNF. It repeats the
 * columns of PostoCombustivelDistribuicaoTanqueVO and keys each row by the same invoice item and
 * tank pair. It adds DataLancamentoNF, the date the invoice was entered. Being a view, it derives
 * from PelnoDexEntity and not the persistable base.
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
	[Table(Name = "VwOpr_PostoCombustivelDistribuicaoLancamentoNF", Description = "Tabela de Controle das Distribuicao do Tanque", IsView = true, Resource = "View.VwOpr_PostoCombustivelDistribuicaoLancamentoNF.sql")]
	public class PostoCombustivelDistribuicaoLancamentoVW : PelnoDexEntity
	{
		/// <summary>
		/// Together with the tank below, this forms the composite key, so each row is one item
		/// distributed into one tank.
		/// </summary>
		[CompositeKeyPart]
		[BelongsTo(Name = "cNotaFiscalFornecedorItem", ForeignKey = "cNotaFiscalFornecedorItem", Description = "Nota Fiscal Fornecedor Item")]
		public virtual NotaFiscalFornecedorItemVO NotaFiscalFornecedorItem { get; set; }

		[CompositeKeyPart]
		[BelongsTo(Name = "cPostoTanque", ForeignKey = "cPostoTanque", Description = "Posto Tanque Combustível")]
		public virtual PostoCombustivelTanqueVO PostoCombustivelTanque { get; set; }

		[Column(Name = "Quantidade", Header = "Quantidade", Scale = 4)]
		public virtual decimal Quantidade { get; set; }

		[Column(Name = "DtInclusao", Header = "Data da Inclusão", Description = "Data da Inclusão da Distribuição", IsOnlyDatePart = false)]
		public virtual DateTime DataInclusao { get; set; }

		[Column(Name = "DtAlteracao", Header = "Data da Alteração", Description = "Data da Alteração da Distribuição",
			IsNullable = true, IsOnlyDatePart = false)]
		public virtual DateTime? DataAlteracao { get; set; }

		/// <summary>
		/// The column here is cUsuarioAlteracao while the referenced user key is cUsuario, so the
		/// two names differ on purpose.
		/// </summary>
		[BelongsTo(Name = "cUsuarioAlteracao", ForeignKey = "cUsuario", Description = "Usuário Ultima Alteração", IsNullable = true)]
		public virtual UsuarioVO UsuarioAlteracao { get; set; }

		/// <summary>
		/// Nullable: a distribution row can appear with no invoice entry date.
		/// </summary>
		[Column(Name = "DataLancamentoNF", Header = "Data do Lançamento", Description = "Data do Lançamento da Nota Fiscal", IsNullable = true)]
		public virtual DateTime? DataLancamentoNF { get; set; }

		/// <summary>
		/// Reads the tank's Descricao, so the tank relation has to be loaded for this text to
		/// resolve.
		/// </summary>
		public override string DefaultText => PostoCombustivelTanque.Descricao;
	}
}
