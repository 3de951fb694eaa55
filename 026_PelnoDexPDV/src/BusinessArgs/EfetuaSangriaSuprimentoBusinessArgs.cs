using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Enums;

namespace PelnoDex.PDV.BusinessArgs
{
	/// <summary>
	/// Inputs for a cash withdrawal or a supply; Tipo tells which. The supervisor and both cost
	/// centres may be left unset by the caller.
	/// </summary>
	public class EfetuaSangriaSuprimentoBusinessArgs
	{
		/// <summary>
		/// Tipo de Sangria ou Suprimento
		/// </summary>
		public SangriaSuprimentoTipoEnum Tipo { get; set; }
		/// <summary>
		/// Centro de Custo
		/// </summary>
		public FinanceiroCentroCustoVO CentroCusto { get; set; }
		/// <summary>
		/// Centro de Custo Gestor
		/// </summary>
		public FinanceiroCentroCustoGestorVO CentroCustoGestor { get; set; }

		/// <summary>
		/// Supervisor
		/// </summary>
		public SupervisorVO Supervisor { get; set; }
		/// <summary>
		/// Valor
		/// </summary>
		public decimal Valor { get; set; }
		/// <summary>
		/// Observação
		/// </summary>
		public string Observacao { get; set; }
	}
}
