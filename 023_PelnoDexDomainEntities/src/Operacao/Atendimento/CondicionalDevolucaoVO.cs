/*
 * Maps TbOpr_CondicionalDevolucao, one return event of a CondicionalVO. It records when the return
 * happened, which logged-in UsuarioVO registered it, an optional destination AtendimentoVO and
 * whether it is confirmed. CondicionalItemVO rows point back to it through cCondicionalDevolucao.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
	[Table(Name = "TbOpr_CondicionalDevolucao", Description = "Tabela De Condicional Devolução")]
	public class CondicionalDevolucaoVO : PelnoDexEntity
	{
		/// <summary>
		/// Id has a protected setter, so code outside the class hierarchy cannot assign it; the
		/// IncrementalKey attribute marks it as the key.
		/// </summary>
		[IncrementalKey, Column(Name       = "cCondicionalDevolucao",
				Header     = "Código Item",
				Description = "Código do Condicional Devolução")]
		public double? Id { get; protected set; }

		[BelongsTo(Name        = "cCondicional",
				ForeignKey  = "cCondicional",
				Description = "Código do Condicional")]
		public CondicionalVO Condicional { get; set; }
		
		/// <summary>
		/// The column is cAtendimentoDestino, while the foreign key targets cAtendimento on
		/// AtendimentoVO; it may be null.
		/// </summary>
		[BelongsTo(Name        = "cAtendimentoDestino",
				ForeignKey  = "cAtendimento",
				Description = "Código do Vendedor", IsNullable = true)]
		public AtendimentoVO AtendimentoDestino { get; set; }

		[Index, Column(Name        = "DataCondicionalDevolucao",
				Header      = "Data Devolução Condicional",
				Description = "Data da Devolução Condicional", IsOnlyDatePart = false)]
		public System.DateTime DataCondicionalDevolucao { get; set; }

		[BelongsTo(Name = "cUsuarioLogado", ForeignKey = "cUsuario", IsNullable = false)]
		public UsuarioVO UsuarioLogado { get; set; }

		[Index, Column(Name = "IsConfirmado", Header = "Confirmado", Description = "Confirmado")]
		public bool IsConfirmado { get; set; }
	}
}
