/*
 * Maps the price-formation header onto TbOpr_OperacaoFormacaoPreco, keyed by the origin operation.
 * It also references a second operation and records the last change's user and time, plus whether
 * the formation is finished. OperacaoFormacaoPrecoItemVO rows point back to it through
 * cOperacaoOrigem.
 */
#region Usings
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Enums.Compra;
#endregion

namespace PelnoDex.Domain.Entities.Operacao.Compra {
	[Table(Name = "TbOpr_OperacaoFormacaoPreco", Description = "Tabela de Operação de Formação de Preço")]
	public class OperacaoFormacaoPrecoVO : PelnoDexPersistableEntity {
		
		#region Composite

		/// <summary>
		/// The only key part declared here, so at most one formation header is keyed per origin
		/// operation.
		/// </summary>
		[CompositeKeyPart]
		[BelongsTo(Name = "cOperacaoOrigem", ForeignKey = "cOperacao", Description = "Operação Origem")]
		public OperacaoVO OperacaoOrigem { get; set; }

		#endregion

		#region Properties

		/// <summary>
		/// A separate operation reference from OperacaoOrigem, stored in its own cOperacao column.
		/// </summary>
		[BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação")]
		public OperacaoVO Operacao { get; set; }
		
		[BelongsTo(Name = "cUsuarioUltimaAlteracao", ForeignKey = "cUsuario", Description = "Código do Usuario", IsNullable = true)]
		public UsuarioVO UsuarioUltimaAlteracao { get; set; }

		[Column(Name = "DataUltimaAlteracao", Header = "Data Alteração", Description = "Descrição da Última Alteração", IsOnlyDatePart = false, IsNullable = true)]
		public DateTime DataUltimaAlteracao { get; set; }

		/// <summary>
		/// Indica se a formação de preço já foi finalizada
		/// </summary>
		[Column(Name = "IsConcluida", Header = "IsConcluida")]
		public bool IsConcluida { get; set; }
		#endregion
	}
}
