/*
 * Groups the values that individual sale steps hand on into small private structs nested in
 * PanelPdv, one per step. Each struct holds only what that step produces: focus and code-clearing
 * flags, an entity manager, item-sale arguments, a completion result, or the prompts and
 * attendance used to open a sale.
 */
#region Imports

using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Gui.Panels;

#endregion

namespace PelnoDex.PDV.Panels.Venda
{
	public sealed partial class PanelPdv : PanelGenericoVenda
	{
		// The state the sale steps of PanelPdv.Etapas read and write, passed along by reference.

		#region Step states

		private struct RefreshVendaResult
		{
			/// <summary>
			/// These are structs, so plain assignment copies them. A step that sets a field must
			/// receive the struct by ref for the caller to see the change.
			/// </summary>
			public bool podeAtribuirFoco;
			public bool podeLimparCodigoOuEan;
		}

		private struct MyEntityRunningStepValueResult
		{
			public IEntityManager em;
		}

		private struct VendeItemArgsPagamentoResult
		{
			public VendeItemArgs vendeItemArgs;
		}

		private struct VendeItemArgsQueue1Result
		{
			public VendeItemArgs vendeItemArgs;
		}

		private struct VendeItemArgsQueue2Result
		{
			public TaskCompletionResult<ChecaEstadoResult> tcs;
		}

		private struct ExecutarTefManualEIrParaPagamentoCartaoResult
		{
			public ChecaEstadoResult result;
		}

		private struct CriarOuRetomarVendaAberta
		{
			public bool isInformarCpfNaNota;
			public bool isInformarVendedor;
			public bool isInformarCanalVenda;
			public AtendimentoTempVW atendimentoOuPreVenda;
		}

		#endregion
	}
}
