/*
 * Maps the view VwOpr_Atendimento, read from the embedded SQL resource, as an AtendimentoVO that
 * adds a HasEntrega flag.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
	[Table(Name = "VwOpr_Atendimento",
		Description = "Tabela de Atendimento",
		IsView = true,
		Resource = "View.VwOpr_Atendimento.sql")]
	public class AtendimentoVW : AtendimentoVO
	{
		[Column(Name = "HasEntrega", Header = "Entrega?")]
		public bool HasEntrega { get; set; }
	}
}
