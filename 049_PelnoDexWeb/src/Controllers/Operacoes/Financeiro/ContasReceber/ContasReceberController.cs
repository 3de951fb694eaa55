/*
 * Web API actions that serve four receivables grids (duplicatas, boletos, cheques and cartões) and
 * a per-record summary lookup. Each grid action hands paging and filtering to the inherited
 * GetEntityQuery and passes a private callback that can add summary totals to the same response
 * view model. The callback builds those totals from the query's own criteria, so they cover the
 * same rows the grid is filtered to. Two user preferences decide whether any totals are computed,
 * and whether totals of the other three document types are added. The criteria's
 * table-name-as-alias setting is switched on before the total queries and switched back off after
 * them.
 */
namespace PelnoDex.Web.Controllers.Operacoes.Financeiro.ContasReceber
{
	using System.Web.Http;
	using PelnoDex.Web.Controllers.Generic;
	using PelnoDex.Web.ViewModels.Operacoes.ContasReceber;
	using Veltatec.Data.Framework.Criteria;
	using Veltatec.Data.Framework.SqlCommand;
	using Veltatec.Domain.Contracts.Contracts;
	using System.Collections.Generic;
	using PelnoDex.Web.UI.Entity.Presentation.Generic;
	using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
	using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cheque;
	using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Boleto;
	using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cartao;
	using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Duplicata;
	using PelnoDex.Business.Operacoes.Cliente;
	using Veltatec.Base.Utils;
	using PelnoDex.Domain.Entities.Cadastro.Cliente;
	using PelnoDex.Web.Models.ContasReceber;

	/// <summary>
	/// The four grid actions follow the same pattern and differ only in which business class fills
	/// the main totals and which three fill Documento1 to Documento3.
	/// </summary>
	public class ContasReceberController : UcGridPanelBaseController
	{
		/// <summary>
		/// Duplicatas grid: the callback named here fills the main totals from
		/// ContaReceberDuplicataBusiness, then sets Documento1 to boletos, Documento2 to cheques
		/// and Documento3 to cartões.
		/// </summary>
		[HttpPost]
		public IHttpActionResult GetDuplicatasGridData(UcGridPanelPresentation requestPresentation)
		{
			var responseViewModel = GetEntityQuery<ContasReceberResumoUcGridPanelViewModel>(requestPresentation, null, ProcessDuplicatasEntityList);

			return Json(responseViewModel);
		}

		/// <summary>
		/// Matches the callback signature GetEntityQuery takes: the grid request, the view model
		/// being built, the entity list and the query command. The totals come only from
		/// query.Criteria and the request filters.
		/// </summary>
		private void ProcessDuplicatasEntityList(UcGridPanelPresentation ucGridPanelPresentation, ContasReceberResumoUcGridPanelViewModel responseViewModel, IList<IEntity> entityList, QueryCommand query)
		{
			var usuario = this.Usuario;

			// When this preference is off, no totals or limits are written, the alias setting is
			// never touched, and the response carries only the grid data from GetEntityQuery.
			if (PreferenciaUsuarioFinanceiroBusiness.IsMostrarTotaisContasReceber(this.Empresa, usuario))
			{
				var criteria = query.Criteria;

				// The alias setting stays on for every total query below and is switched off at
				// the end of this block. Those queries all share this one criteria object, so the
				// order matters.
				DetachedCriteria.SetPrintTableNameAsAlias(criteria);

				// The client filter is read as a nullable double. If the request has no "Cliente"
				// filter, LimiteTotal and LimiteDisponivel are not assigned here.
				var clienteIdFilter = GetFilterValue<double?>(ucGridPanelPresentation.Filters, "Cliente");
	
				if(clienteIdFilter.HasValue  )
				{
					var cliente = new ClienteVO { Id = clienteIdFilter };
					// The value object carries only the filtered Id and is marked loaded before it
					// goes to the two limit lookups.
					cliente.MakeLoaded();

					var totalLimite = ClienteOperacaoBusiness.GetLimiteTotal(cliente);
					var limiteUsado = ClienteOperacaoBusiness.GetLimiteUsado(cliente);
					// Available credit is total minus used, with no clamping. For example, 5000 -
					// 3200 gives 1800, and 3000 - 3500 gives -500.
					var limiteDisponivel = totalLimite - limiteUsado;
				
				
					responseViewModel.LimiteTotal       = totalLimite;
					responseViewModel.LimiteDisponivel = limiteDisponivel;
				} // if
				
				// Each total is rounded to two places on its own before being stored, and later
				// sums use these rounded values.
				responseViewModel.Vencidas      = ContaReceberDuplicataBusiness.GetTotalVencidas(criteria).Round(2);
				responseViewModel.Vencer        = ContaReceberDuplicataBusiness.GetTotalAVencer(criteria).Round(2);
				responseViewModel.VenceHoje     = ContaReceberDuplicataBusiness.GetTotalVenceHoje(criteria).Round(2);
				responseViewModel.Juros         = ContaReceberDuplicataBusiness.GetTotalJuros(criteria).Round(2);
				responseViewModel.Multa         = ContaReceberDuplicataBusiness.GetTotalMulta(criteria).Round(2);
				responseViewModel.Emitidas      = ContaReceberDuplicataBusiness.GetTotal(criteria).Round(2);
				responseViewModel.Recebidas     = ContaReceberDuplicataBusiness.GetTotalRecebido(criteria).Round(2);
				// The capital sum adds the three rounded due-date buckets without rounding again.
				// For example, 100.10 + 250.25 + 0 = 350.35. Emitidas and Recebidas are not part
				// of it.
				responseViewModel.TotalCapital  = responseViewModel.Vencidas + responseViewModel.Vencer + responseViewModel.VenceHoje;
				// Interest and fines are added to the capital and the result is rounded. For
				// example, 350.35 + 12.40 + 7.01 = 369.76.
				responseViewModel.TotalComJuros = (responseViewModel.TotalCapital + responseViewModel.Juros + responseViewModel.Multa).Round(2);
				// The open amount is the same value as the total with interest and fines.
				responseViewModel.EmAberto      = responseViewModel.TotalComJuros;

				// This second preference is read only when the first one passed. It controls the
				// cross-type totals in Documento1 to Documento3.
				var mostrarTotaisDeTodasContasRecebers = PreferenciaUsuarioFinanceiroBusiness.IsMostrarTotaisDeTodasContasReceber(this.Empresa, usuario);
				if (mostrarTotaisDeTodasContasRecebers)
				{
					// Each cross-type total sits in its own try block. If one type throws, its
					// Documento field is left as it was and the other two are still computed.
					try
					{
						// Documento1 here is the boleto total: due, upcoming, due-today, interest
						// and fine summed unrounded, then rounded once. It can therefore differ by
						// a cent from a boleto screen's TotalComJuros, which sums values already
						// rounded.
						var totalDocumento1    = ContaReceberBoletoBusiness.GetTotalVencidas(criteria) + ContaReceberBoletoBusiness.GetTotalAVencer(criteria) + ContaReceberBoletoBusiness.GetTotalVenceHoje(criteria) + ContaReceberBoletoBusiness.GetTotalJuros(criteria) + ContaReceberBoletoBusiness.GetTotalMulta(criteria);

						responseViewModel.Documento1 = totalDocumento1.Round(2);
					}
					catch
					{
					}

					try
					{
						// Documento2 holds the cheque total, built the same way as Documento1.
						var totalDocumento2    = ContaReceberChequeBusiness.GetTotalVencidas(criteria) + ContaReceberChequeBusiness.GetTotalAVencer(criteria) + ContaReceberChequeBusiness.GetTotalVenceHoje(criteria) + ContaReceberChequeBusiness.GetTotalJuros(criteria) + ContaReceberChequeBusiness.GetTotalMulta(criteria);

						responseViewModel.Documento2 = totalDocumento2.Round(2);
					}
					catch
					{
					}

					try
					{
						// Documento3 holds the cartão total. Unlike the cartões screen's own
						// totals, it includes the cartão interest and fine queries.
						var totalDocumento3    = ContaReceberCartaoBusiness.GetTotalVencidas(criteria) + ContaReceberCartaoBusiness.GetTotalAVencer(criteria) + ContaReceberCartaoBusiness.GetTotalVenceHoje(criteria) + ContaReceberCartaoBusiness.GetTotalJuros(criteria) + ContaReceberCartaoBusiness.GetTotalMulta(criteria);

						responseViewModel.Documento3 = totalDocumento3.Round(2);
					}
					catch
					{
					}
				} // if
			
				// Switches the alias setting off again so the criteria object returns to its
				// earlier state for whatever runs after the callback.
				DetachedCriteria.SetPrintTableNameAsAlias(criteria, false);
			} // if
		} // ProcessDuplicatasEntityList()

		/// <summary>
		/// Boletos grid: the main totals come from ContaReceberBoletoBusiness. Documento1 is
		/// duplicatas, Documento2 cheques and Documento3 cartões.
		/// </summary>
		[HttpPost]
		public IHttpActionResult GetBoletosGridData(UcGridPanelPresentation requestPresentation)
		{
			var responseViewModel = GetEntityQuery<ContasReceberResumoUcGridPanelViewModel>(requestPresentation, null, ProcessBoletosEntityList);

			return Json(responseViewModel);
		}

		/// <summary>
		/// Same steps as the duplicatas callback. Only the business class behind the main totals
		/// and the mapping of the Documento slots change.
		/// </summary>
		private void ProcessBoletosEntityList(UcGridPanelPresentation ucGridPanelPresentation, ContasReceberResumoUcGridPanelViewModel responseViewModel, IList<IEntity> entityList, QueryCommand query)
		{
			var usuario = this.Usuario;

			if (PreferenciaUsuarioFinanceiroBusiness.IsMostrarTotaisContasReceber(this.Empresa, usuario))
			{
				var criteria = query.Criteria;

				DetachedCriteria.SetPrintTableNameAsAlias(criteria);

				var clienteIdFilter = GetFilterValue<double?>(ucGridPanelPresentation.Filters, "Cliente");

				if(clienteIdFilter.HasValue  )
				{
					var cliente = new ClienteVO { Id = clienteIdFilter };
					cliente.MakeLoaded();

					var totalLimite = ClienteOperacaoBusiness.GetLimiteTotal(cliente);
					var limiteUsado = ClienteOperacaoBusiness.GetLimiteUsado(cliente);
					var limiteDisponivel = totalLimite - limiteUsado;
				
				
					responseViewModel.LimiteTotal       = totalLimite;
					responseViewModel.LimiteDisponivel = limiteDisponivel;
				} // if
				
				// All main totals on this screen come from boleto queries run against the grid's
				// criteria.
				responseViewModel.Vencidas      = ContaReceberBoletoBusiness.GetTotalVencidas(criteria).Round(2);
				responseViewModel.Vencer        = ContaReceberBoletoBusiness.GetTotalAVencer(criteria).Round(2);
				responseViewModel.VenceHoje     = ContaReceberBoletoBusiness.GetTotalVenceHoje(criteria).Round(2);
				responseViewModel.Juros         = ContaReceberBoletoBusiness.GetTotalJuros(criteria).Round(2);
				responseViewModel.Multa         = ContaReceberBoletoBusiness.GetTotalMulta(criteria).Round(2);
				responseViewModel.Emitidas      = ContaReceberBoletoBusiness.GetTotal(criteria).Round(2);
				responseViewModel.Recebidas     = ContaReceberBoletoBusiness.GetTotalRecebido(criteria).Round(2);
				responseViewModel.TotalCapital  = responseViewModel.Vencidas + responseViewModel.Vencer + responseViewModel.VenceHoje;
				responseViewModel.TotalComJuros = (responseViewModel.TotalCapital + responseViewModel.Juros + responseViewModel.Multa).Round(2);
				responseViewModel.EmAberto      = responseViewModel.TotalComJuros;

				var mostrarTotaisDeTodasContasRecebers = PreferenciaUsuarioFinanceiroBusiness.IsMostrarTotaisDeTodasContasReceber(this.Empresa, usuario);
				if (mostrarTotaisDeTodasContasRecebers)
				{
					try
					{
						// Documento1 here is the duplicata total, summed unrounded and rounded
						// once.
						var totalDocumento1    = ContaReceberDuplicataBusiness.GetTotalVencidas(criteria) + ContaReceberDuplicataBusiness.GetTotalAVencer(criteria) + ContaReceberDuplicataBusiness.GetTotalVenceHoje(criteria) + ContaReceberDuplicataBusiness.GetTotalJuros(criteria) + ContaReceberDuplicataBusiness.GetTotalMulta(criteria);

						responseViewModel.Documento1 = totalDocumento1.Round(2);
					}
					catch
					{
					}

					try
					{
						// Documento2 holds the cheque total.
						var totalDocumento2    = ContaReceberChequeBusiness.GetTotalVencidas(criteria) + ContaReceberChequeBusiness.GetTotalAVencer(criteria) + ContaReceberChequeBusiness.GetTotalVenceHoje(criteria) + ContaReceberChequeBusiness.GetTotalJuros(criteria) + ContaReceberChequeBusiness.GetTotalMulta(criteria);

						responseViewModel.Documento2 = totalDocumento2.Round(2);
					}
					catch
					{
					}

					try
					{
						// Documento3 holds the cartão total, including the cartão interest and
						// fine queries.
						var totalDocumento3    = ContaReceberCartaoBusiness.GetTotalVencidas(criteria) + ContaReceberCartaoBusiness.GetTotalAVencer(criteria) + ContaReceberCartaoBusiness.GetTotalVenceHoje(criteria) + ContaReceberCartaoBusiness.GetTotalJuros(criteria) + ContaReceberCartaoBusiness.GetTotalMulta(criteria);

						responseViewModel.Documento3 = totalDocumento3.Round(2);
					}
					catch
					{
					}
				} // if
			
				// Restores the alias setting after all boleto and cross-type queries.
				DetachedCriteria.SetPrintTableNameAsAlias(criteria, false);
			} // if
		} // ProcessBoletosEntityList()

		/// <summary>
		/// Cheques grid: the main totals come from ContaReceberChequeBusiness. Documento1 is
		/// duplicatas, Documento2 boletos and Documento3 cartões.
		/// </summary>
		[HttpPost]
		public IHttpActionResult GetChequesGridData(UcGridPanelPresentation requestPresentation)
		{
			var responseViewModel = GetEntityQuery<ContasReceberResumoUcGridPanelViewModel>(requestPresentation, null, ProcessChequesEntityList);

			return Json(responseViewModel);
		}

		/// <summary>
		/// Same steps as the other callbacks, with cheque queries for the main totals.
		/// </summary>
		private void ProcessChequesEntityList(UcGridPanelPresentation ucGridPanelPresentation, ContasReceberResumoUcGridPanelViewModel responseViewModel, IList<IEntity> entityList, QueryCommand query)
		{
			var usuario = this.Usuario;

			if (PreferenciaUsuarioFinanceiroBusiness.IsMostrarTotaisContasReceber(this.Empresa, usuario))
			{
				var criteria = query.Criteria;

				DetachedCriteria.SetPrintTableNameAsAlias(criteria);

				var clienteIdFilter = GetFilterValue<double?>(ucGridPanelPresentation.Filters, "Cliente");

				if(clienteIdFilter.HasValue  )
				{
					var cliente = new ClienteVO { Id = clienteIdFilter };
					cliente.MakeLoaded();

					var totalLimite = ClienteOperacaoBusiness.GetLimiteTotal(cliente);
					var limiteUsado = ClienteOperacaoBusiness.GetLimiteUsado(cliente);
					var limiteDisponivel = totalLimite - limiteUsado;
				
				
					responseViewModel.LimiteTotal       = totalLimite;
					responseViewModel.LimiteDisponivel = limiteDisponivel;
				} // if
				
				// All main totals on this screen come from cheque queries.
				responseViewModel.Vencidas      = ContaReceberChequeBusiness.GetTotalVencidas(criteria).Round(2);
				responseViewModel.Vencer        = ContaReceberChequeBusiness.GetTotalAVencer(criteria).Round(2);
				responseViewModel.VenceHoje     = ContaReceberChequeBusiness.GetTotalVenceHoje(criteria).Round(2);
				responseViewModel.Juros         = ContaReceberChequeBusiness.GetTotalJuros(criteria).Round(2);
				responseViewModel.Multa         = ContaReceberChequeBusiness.GetTotalMulta(criteria).Round(2);
				responseViewModel.Emitidas      = ContaReceberChequeBusiness.GetTotal(criteria).Round(2);
				responseViewModel.Recebidas     = ContaReceberChequeBusiness.GetTotalRecebido(criteria).Round(2);
				responseViewModel.TotalCapital  = responseViewModel.Vencidas + responseViewModel.Vencer + responseViewModel.VenceHoje;
				responseViewModel.TotalComJuros = (responseViewModel.TotalCapital + responseViewModel.Juros + responseViewModel.Multa).Round(2);
				responseViewModel.EmAberto      = responseViewModel.TotalComJuros;

				var mostrarTotaisDeTodasContasRecebers = PreferenciaUsuarioFinanceiroBusiness.IsMostrarTotaisDeTodasContasReceber(this.Empresa, usuario);
				if (mostrarTotaisDeTodasContasRecebers)
				{
					try
					{
						// Documento1 holds the duplicata total.
						var totalDocumento1    = ContaReceberDuplicataBusiness.GetTotalVencidas(criteria) + ContaReceberDuplicataBusiness.GetTotalAVencer(criteria) + ContaReceberDuplicataBusiness.GetTotalVenceHoje(criteria) + ContaReceberDuplicataBusiness.GetTotalJuros(criteria) + ContaReceberDuplicataBusiness.GetTotalMulta(criteria);

						responseViewModel.Documento1 = totalDocumento1.Round(2);
					}
					catch
					{
					}

					try
					{
						// Documento2 holds the boleto total here. On the duplicatas screen the
						// same slot holds cheques.
						var totalDocumento2    = ContaReceberBoletoBusiness.GetTotalVencidas(criteria) + ContaReceberBoletoBusiness.GetTotalAVencer(criteria) + ContaReceberBoletoBusiness.GetTotalVenceHoje(criteria) + ContaReceberBoletoBusiness.GetTotalJuros(criteria) + ContaReceberBoletoBusiness.GetTotalMulta(criteria);

						responseViewModel.Documento2 = totalDocumento2.Round(2);
					}
					catch
					{
					}

					try
					{
						// Documento3 holds the cartão total.
						var totalDocumento3    = ContaReceberCartaoBusiness.GetTotalVencidas(criteria) + ContaReceberCartaoBusiness.GetTotalAVencer(criteria) + ContaReceberCartaoBusiness.GetTotalVenceHoje(criteria) + ContaReceberCartaoBusiness.GetTotalJuros(criteria) + ContaReceberCartaoBusiness.GetTotalMulta(criteria);

						responseViewModel.Documento3 = totalDocumento3.Round(2);
					}
					catch
					{
					}
				} // if
			
				// Restores the alias setting after the cheque and cross-type queries.
				DetachedCriteria.SetPrintTableNameAsAlias(criteria, false);
			} // if
		} // ProcessChequesEntityList()

		/// <summary>
		/// Cartões grid: the main totals come from ContaReceberCartaoBusiness. Documento1 is
		/// duplicatas, Documento2 boletos and Documento3 cheques.
		/// </summary>
		[HttpPost]
		public IHttpActionResult GetCartoesGridData(UcGridPanelPresentation requestPresentation)
		{
			var responseViewModel = GetEntityQuery<ContasReceberResumoUcGridPanelViewModel>(requestPresentation, null, ProcessCartoesEntityList);

			return Json(responseViewModel);
		}

		/// <summary>
		/// Same steps as the other callbacks, except that interest and fines are not queried for
		/// cartões.
		/// </summary>
		private void ProcessCartoesEntityList(UcGridPanelPresentation ucGridPanelPresentation, ContasReceberResumoUcGridPanelViewModel responseViewModel, IList<IEntity> entityList, QueryCommand query)
		{
			var usuario = this.Usuario;

			if (PreferenciaUsuarioFinanceiroBusiness.IsMostrarTotaisContasReceber(this.Empresa, usuario))
			{
				var criteria = query.Criteria;

				DetachedCriteria.SetPrintTableNameAsAlias(criteria);

				var clienteIdFilter = GetFilterValue<double?>(ucGridPanelPresentation.Filters, "Cliente");
	
				if(clienteIdFilter.HasValue  )
				{
					var cliente = new ClienteVO { Id = clienteIdFilter };
					cliente.MakeLoaded();

					var totalLimite = ClienteOperacaoBusiness.GetLimiteTotal(cliente);
					var limiteUsado = ClienteOperacaoBusiness.GetLimiteUsado(cliente);
					var limiteDisponivel = totalLimite - limiteUsado;
				
				
					responseViewModel.LimiteTotal       = totalLimite;
					responseViewModel.LimiteDisponivel = limiteDisponivel;
				} // if
				
				// Only the three due-date buckets, the issued total and the received total are
				// queried for cartões.
				responseViewModel.Vencidas      = ContaReceberCartaoBusiness.GetTotalVencidas(criteria).Round(2);
				responseViewModel.Vencer        = ContaReceberCartaoBusiness.GetTotalAVencer(criteria).Round(2);
				responseViewModel.VenceHoje     = ContaReceberCartaoBusiness.GetTotalVenceHoje(criteria).Round(2);
				// Interest and fines are fixed at zero on this screen. TotalComJuros and EmAberto
				// therefore equal TotalCapital rounded; for example, 80.00 + 20.50 + 0 gives
				// 100.50.
				responseViewModel.Juros         = 0;
				responseViewModel.Multa         = 0;
				responseViewModel.Emitidas      = ContaReceberCartaoBusiness.GetTotal(criteria).Round(2);
				responseViewModel.Recebidas     = ContaReceberCartaoBusiness.GetTotalRecebido(criteria).Round(2);
				responseViewModel.TotalCapital  = responseViewModel.Vencidas + responseViewModel.Vencer + responseViewModel.VenceHoje;
				responseViewModel.TotalComJuros = (responseViewModel.TotalCapital + responseViewModel.Juros + responseViewModel.Multa).Round(2);
				responseViewModel.EmAberto      = responseViewModel.TotalComJuros;

				var mostrarTotaisDeTodasContasRecebers = PreferenciaUsuarioFinanceiroBusiness.IsMostrarTotaisDeTodasContasReceber(this.Empresa, usuario);
				if (mostrarTotaisDeTodasContasRecebers)
				{
					try
					{
						// Documento1 holds the duplicata total.
						var totalDocumento1  = ContaReceberDuplicataBusiness.GetTotalVencidas(criteria) + ContaReceberDuplicataBusiness.GetTotalAVencer(criteria) + ContaReceberDuplicataBusiness.GetTotalVenceHoje(criteria) + ContaReceberDuplicataBusiness.GetTotalJuros(criteria) + ContaReceberDuplicataBusiness.GetTotalMulta(criteria);

						responseViewModel.Documento1 = totalDocumento1.Round(2);
					}
					catch
					{
					}

					try
					{
						// Documento2 holds the boleto total.
						var totalDocumento2  = ContaReceberBoletoBusiness.GetTotalVencidas(criteria) + ContaReceberBoletoBusiness.GetTotalAVencer(criteria) + ContaReceberBoletoBusiness.GetTotalVenceHoje(criteria) + ContaReceberBoletoBusiness.GetTotalJuros(criteria) + ContaReceberBoletoBusiness.GetTotalMulta(criteria);

						responseViewModel.Documento2 = totalDocumento2.Round(2);
					}
					catch
					{
					}

					try
					{
						// Documento3 holds the cheque total here, where the other three screens
						// put cartões in this slot.
						var totalDocumento3    = ContaReceberChequeBusiness.GetTotalVencidas(criteria) + ContaReceberChequeBusiness.GetTotalAVencer(criteria) + ContaReceberChequeBusiness.GetTotalVenceHoje(criteria) + ContaReceberChequeBusiness.GetTotalJuros(criteria) + ContaReceberChequeBusiness.GetTotalMulta(criteria);

						responseViewModel.Documento3 = totalDocumento3.Round(2);
					}
					catch
					{
					}
				} // if
			
				// Restores the alias setting after the cartão and cross-type queries.
				DetachedCriteria.SetPrintTableNameAsAlias(criteria, false);
			} // if
		} // ProcessCartoesEntityList()

		/// <summary>
		/// Método para carregar as informações do resumo de título quando o registro é selecionado.
		/// </summary>
		/// <param name="contasReceberInfosRequestViewModel">ViewModel com os dados para a busca</param> 
		[HttpPost]
		public IHttpActionResult GetContasReceberInfos([FromBody] ContasReceberInfosRequestViewModel contasReceberInfosRequestViewModel)
		{
			// The lookup is done entirely by ContasReceberUtils, and its result is returned as
			// JSON unchanged. No grid criteria, preferences or alias setting are involved.
			var contaResponseResume = ContasReceberUtils.GetContasReceberInfos(contasReceberInfosRequestViewModel);
			return Json(contaResponseResume);
		} // GetContasReceberInfos()
	} // class
} // namespace
