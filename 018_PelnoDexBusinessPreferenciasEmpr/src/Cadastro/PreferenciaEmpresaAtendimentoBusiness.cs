using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using Veltatec.Data.Framework.Util;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;

namespace PelnoDex.Business.Preferencias.Empresa.Cadastro
{
    /// <summary>
    /// Reads the company's sales-desk preferences by key. Every getter reads one stored string
    /// through PreferenciaEmpresaBusiness.GetParametroConfig and either treats it as an entity key
    /// or converts it with ToBoolean. Overloads without an entity manager open their own and
    /// dispose of it when the call returns, so they must not be used inside a caller's unit of
    /// work.
    /// </summary>
    public static class PreferenciaEmpresaAtendimentoBusiness
    {
		/// <summary>
		/// The stored value is a key for FinanceiroCentroCusto. The result is whatever
		/// GetEntityByKeys returns for that key, so a key that is blank or points to a removed
		/// record is passed straight to the caller without checking.
		/// </summary>
		public static FinanceiroCentroCustoVO GetCentroCustoVendaDinheiro(IEntityManager em, EmpresaVO empresa)
		{
			// This key must match the name the preference is saved under. Renaming it here without
			// renaming the stored setting makes the lookup miss.
			string chavePreferenciaSistema = "CentroCustoVendaDinheiro";

			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			// The new instance only tells GetEntityByKeys which entity type to load. It is
			// overwritten on the next line and is never returned as a default.
			FinanceiroCentroCustoVO preferenciaEmpresaVO = new FinanceiroCentroCustoVO();
			preferenciaEmpresaVO = EntityUtils.GetEntityByKeys<FinanceiroCentroCustoVO>(em, preferenciaEmpresaVO, idPreferenciaEmpresarial);
			return preferenciaEmpresaVO;
		}

		/// <summary>
		/// Same lookup as the cash cost centre, but under the cheque key.
		/// </summary>
		public static FinanceiroCentroCustoVO GetCentroCustoVendaCheque(IEntityManager em, EmpresaVO empresa)
		{
			string chavePreferenciaSistema = "CentroCustoVendaCheque";

			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			FinanceiroCentroCustoVO preferenciaEmpresaVO = new FinanceiroCentroCustoVO();
			preferenciaEmpresaVO = EntityUtils.GetEntityByKeys<FinanceiroCentroCustoVO>(em, preferenciaEmpresaVO, idPreferenciaEmpresarial);
			return preferenciaEmpresaVO;
		}

		/// <summary>
		/// Same lookup as the cash cost centre, but under the duplicata key.
		/// </summary>
		public static FinanceiroCentroCustoVO GetCentroCustoVendaDuplicata(IEntityManager em, EmpresaVO empresa)
		{
			string chavePreferenciaSistema = "CentroCustoVendaDuplicata";

			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			FinanceiroCentroCustoVO preferenciaEmpresaVO = new FinanceiroCentroCustoVO();
			preferenciaEmpresaVO = EntityUtils.GetEntityByKeys<FinanceiroCentroCustoVO>(em, preferenciaEmpresaVO, idPreferenciaEmpresarial);
			return preferenciaEmpresaVO;
		}
		/// <summary>
		/// Same lookup as the cash cost centre, but under the card key.
		/// </summary>
		public static FinanceiroCentroCustoVO GetCentroCustoVendaCartao(IEntityManager em, EmpresaVO empresa)
		{
			string chavePreferenciaSistema = "CentroCustoVendaCartao";

			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			FinanceiroCentroCustoVO preferenciaEmpresaVO = new FinanceiroCentroCustoVO();
			preferenciaEmpresaVO = EntityUtils.GetEntityByKeys<FinanceiroCentroCustoVO>(em, preferenciaEmpresaVO, idPreferenciaEmpresarial);
			return preferenciaEmpresaVO;
		}

		/// <summary>
		/// Same lookup as the cash cost centre, but under the boleto key.
		/// </summary>
		public static FinanceiroCentroCustoVO GetCentroCustoVendaBoleto(IEntityManager em, EmpresaVO empresa)
		{
			string chavePreferenciaSistema = "CentroCustoVendaBoleto";

			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			FinanceiroCentroCustoVO preferenciaEmpresaVO = new FinanceiroCentroCustoVO();
			preferenciaEmpresaVO = EntityUtils.GetEntityByKeys<FinanceiroCentroCustoVO>(em, preferenciaEmpresaVO, idPreferenciaEmpresarial);
			return preferenciaEmpresaVO;
		}

		/// <summary>
		/// Opens a short-lived entity manager on PelnoDexEntity and passes the call to the
		/// overload below. The manager is disposed of before the entity is used, so lazy members of
		/// the result may not be available afterwards.
		/// </summary>
		public static FinanceiroCentroCustoVO GetCentroCustoVendaVale(EmpresaVO empresa)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				return GetCentroCustoVendaVale(em, empresa);
		}

		public static FinanceiroCentroCustoVO GetCentroCustoVendaVale(IEntityManager em, EmpresaVO empresa)
		{
			string chavePreferenciaSistema = "CentroCustoVendaVale";

			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			FinanceiroCentroCustoVO preferenciaEmpresaVO = new FinanceiroCentroCustoVO();
			preferenciaEmpresaVO = EntityUtils.GetEntityByKeys<FinanceiroCentroCustoVO>(em, preferenciaEmpresaVO, idPreferenciaEmpresarial);
			return preferenciaEmpresaVO;
		}
		/// <summary>
		/// Same lookup as the cash cost centre, but under the credit key.
		/// </summary>
		public static FinanceiroCentroCustoVO GetCentroCustoVendaCredito(IEntityManager em, EmpresaVO empresa)
		{
			string chavePreferenciaSistema = "CentroCustoVendaCredito";

			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			FinanceiroCentroCustoVO preferenciaEmpresaVO = new FinanceiroCentroCustoVO();
			preferenciaEmpresaVO = EntityUtils.GetEntityByKeys<FinanceiroCentroCustoVO>(em, preferenciaEmpresaVO, idPreferenciaEmpresarial);
			return preferenciaEmpresaVO;
		}
		/// <summary>
		/// Same lookup as the cash cost centre, but under the Pix key.
		/// </summary>
		public static FinanceiroCentroCustoVO GetCentroCustoVendaPix(IEntityManager em, EmpresaVO empresa)
		{
			string chavePreferenciaSistema = "CentroCustoVendaPix";

			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			FinanceiroCentroCustoVO preferenciaEmpresaVO = new FinanceiroCentroCustoVO();
			preferenciaEmpresaVO = EntityUtils.GetEntityByKeys<FinanceiroCentroCustoVO>(em, preferenciaEmpresaVO, idPreferenciaEmpresarial);
			return preferenciaEmpresaVO;
		}
		/// <summary>
		/// Opens its own entity manager and disposes of it once the default card network has been
		/// loaded.
		/// </summary>
		public static FinanceiroRedeCartaoVO GetRedeCartaoCreditoPadrao(EmpresaVO empresa)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				return GetRedeCartaoCreditoPadrao(em, empresa);
		}

		/// <summary>
		/// The stored value is a key for FinanceiroRedeCartao. The instance created on the next
		/// line only sets the type and is replaced by the loaded result.
		/// </summary>
		public static FinanceiroRedeCartaoVO GetRedeCartaoCreditoPadrao(IEntityManager em, EmpresaVO empresa)
		{
			string chavePreferenciaSistema = "RedeCartaoCreditoPadrao";

			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			FinanceiroRedeCartaoVO financeiroRedeCartaoVO = new FinanceiroRedeCartaoVO();
			financeiroRedeCartaoVO = EntityUtils.GetEntityByKeys<FinanceiroRedeCartaoVO>(em, financeiroRedeCartaoVO, idPreferenciaEmpresarial);
			return financeiroRedeCartaoVO;
		}

		/// <summary>
		/// The stored value is a key for CanalVenda. As with the cost centres, no check is made on
		/// whether the key was set or found.
		/// </summary>
		public static CanalVendaVO GetCanalVendaPadrao(IEntityManager em, EmpresaVO empresa)
		{
			string chavePreferenciaSistema = "CanalVendaPadrao";

			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			CanalVendaVO canalVendaVO = new CanalVendaVO();
			canalVendaVO = EntityUtils.GetEntityByKeys<CanalVendaVO>(em, canalVendaVO, idPreferenciaEmpresarial);
			return canalVendaVO;
		}

		/// <summary>
		/// Recupera a configura√ß√£o para (IN)Exibir os itens cancelados no Relat√≥rio de PRE VENDA
		/// </summary>
		public static bool GetExibirItensCanceladosRelatorioDav(IEntityManager em, EmpresaVO empresa)
		{
			// Flags are stored as strings and read through ToBoolean. What an unset or unreadable
			// value turns into depends on that conversion, not on this class.
			const string chavePreferenciaSistema = "ExibirItensCanceladosDAV";

			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			return idPreferenciaEmpresarial.ToBoolean();
		}

		/// <summary>
		/// Recupera a configura√ß√£o para (IN)Exibir os itens cancelados no Relat√≥rio de PRE VENDA
		/// </summary>
		public static bool GetExibirItensCanceladosRelatorioDav(EmpresaVO empresa)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				return GetExibirItensCanceladosRelatorioDav(em, empresa);
		}

		/// <summary>
		/// Recupera a configura√ß√£o para realizar a venda no atendimento mesmo sem ter suprimento no estoque
		/// Pode estar configurado na aba Atendimento -> "1": Permitir Vender sem estoque
		/// </summary>
		public static bool IsRealizarAtendimentoSemEstoque(EmpresaVO empresa)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				return IsRealizarAtendimentoSemEstoque(em, empresa);
		}

		/// <summary>
		/// Recupera a configura√ß√£o para realizar a venda no atendimento mesmo sem ter suprimento no estoque
		/// Pode estar configurado na aba Atendimento -> "1": Permitir Vender sem estoque
		/// </summary>
		public static bool IsRealizarAtendimentoSemEstoque(IEntityManager em, EmpresaVO empresa)
		{
			// The constant keeps the "Is" prefix here, unlike most of the other flag keys. It must
			// match the stored name exactly as written.
			const string chavePreferenciaSistema = "IsRealizarAtendimentoSemEstoque";

			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			return idPreferenciaEmpresarial.ToBoolean();
		}

		/// <summary>
		/// Verifica se quando selecionar um produto na tretiva do atendimento
		/// ele j· inseriu o produto automaticamente ou permite inserir multiplos produtos
		/// </summary>
		public static bool IsInserirApenasUmProdutoPorAtendimento(EmpresaVO empresa)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				return IsInserirApenasUmProdutoPorAtendimento(em, empresa);
		}

		/// <summary>
		/// Verifica se quando selecionar um produto na tretiva do atendimento
		/// ele j· inseriu o produto automaticamente ou permite inserir multiplos produtos
		/// </summary>
		public static bool IsInserirApenasUmProdutoPorAtendimento(IEntityManager em, EmpresaVO empresa)
		{
			// Unlike the method name, the key has no "Is" prefix.
			const string chavePreferenciaSistema = "InserirApenasUmProdutoPorAtendimento";

			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);

			return idPreferenciaEmpresarial.ToBoolean();
		}

		/// <summary>
		/// Verifica se deve calcular o impacto da venda no ponto de equilibrio da empresa antes de finalizar a venda no atendimento
		/// </summary>
		public static bool IsCalculaPontoEquilibrioAtendimento(EmpresaVO empresa)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				return IsCalculaPontoEquilibrioAtendimento(em, empresa);
		}

		/// <summary>
		/// Verifica se deve calcular o impacto da venda no ponto de equilibrio da empresa antes de finalizar a venda no atendimento
		/// </summary>
		public static bool IsCalculaPontoEquilibrioAtendimento(IEntityManager em, EmpresaVO empresa)
		{
			const string chavePreferenciaSistema = "IsCalculaPontoEquilibrioAtendimento";

			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			return idPreferenciaEmpresarial.ToBoolean();
		}

		/// <summary>
		/// Verifica se deve finalizar a venda no atendimento ao responder "Sim" na tele de fechamento, caso contrario gera uma pre venda (DAV)
		/// </summary>
		public static bool IsFinalizarVendaNoAtendimento(EmpresaVO empresa)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				return IsFinalizarVendaNoAtendimento(em, empresa);
		}

		/// <summary>
		/// Verifica se deve finalizar a venda no atendimento ao responder "Sim" na tele de fechamento, caso contrario gera uma pre venda (DAV)
		/// </summary>
		public static bool IsFinalizarVendaNoAtendimento(IEntityManager em, EmpresaVO empresa)
		{
			const string chavePreferenciaSistema = "IsFinalizarVendaNoAtendimento";

			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			return idPreferenciaEmpresarial.ToBoolean();
		}
		/// <summary>
		/// Reads whether conditional returns are done one unit at a time. The stored string is
		/// converted the same way as the other flags.
		/// </summary>
		public static bool GetDevolucaoUnitariaCondicional(EmpresaVO empresa)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				return GetDevolucaoUnitariaCondicional(em, empresa);
		}
		public static bool GetDevolucaoUnitariaCondicional(IEntityManager em, EmpresaVO empresa)
		{
			const string chavePreferenciaSistema = "DevolucaoUnitariaCondicional";

			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			return idPreferenciaEmpresarial.ToBoolean();
		}

		/// <summary>
		/// Recupera a configuraÁ„o para inserir produto ou serviÁo no atendimento a partir de um leitor de cÛdigo de barras
		/// </summary>
		public static bool IsInserirProdutoAtendimentoLeitorCodigoBarras(EmpresaVO empresa)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				return IsInserirProdutoAtendimentoLeitorCodigoBarras(em, empresa);
		}

		/// <summary>
		/// Recupera a configuraÁ„o para inserir produto ou serviÁo no atendimento a partir de um leitor de cÛdigo de barras
		/// </summary>
		public static bool IsInserirProdutoAtendimentoLeitorCodigoBarras(IEntityManager em, EmpresaVO empresa)
		{
			// Again, the key has no "Is" prefix even though the method name does.
			const string chavePreferenciaSistema = "InserirProdutoAtendimentoLeitorCodigoBarras";

			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			return idPreferenciaEmpresarial.ToBoolean();
		}

		/// <summary>
		/// Recupera a configuraÁ„o para preencher o comprador no atendimento
		/// </summary>
		public static bool IsPreencherComprador(EmpresaVO empresa)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				return IsPreencherComprador(em, empresa);
		}

		/// <summary>
		/// Recupera a configuraÁ„o para preencher o comprador no atendimento
		/// </summary>
		public static bool IsPreencherComprador(IEntityManager em, EmpresaVO empresa)
		{
			const string chavePreferenciaSistema = "PreencherComprador";

			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			return idPreferenciaEmpresarial.ToBoolean();
		}

		/// <summary>
		/// Recupera a configuraÁ„o para preencher o canal de venda no atendimento
		/// </summary>
		public static bool IsPreencherCanalVenda(EmpresaVO empresa)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				return IsPreencherCanalVenda(em, empresa);
		}

		/// <summary>
		/// Recupera a configuraÁ„o para preencher o canal de venda no atendimento
		/// </summary>
		public static bool IsPreencherCanalVenda(IEntityManager em, EmpresaVO empresa)
		{
			const string chavePreferenciaSistema = "PreencherCanalVenda";

			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			return idPreferenciaEmpresarial.ToBoolean();
		}

		/// <summary>
		/// Recupera a configuraÁ„o para usar acrÈscimo no atendimento
		/// </summary>
		public static bool IsUsaAcrescimoAtendimento(EmpresaVO empresa)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				return IsUsaAcrescimoAtendimento(em, empresa);
		}

		/// <summary>
		/// Recupera a configuraÁ„o para usar acrÈscimo no atendimento
		/// </summary>
		public static bool IsUsaAcrescimoAtendimento(IEntityManager em, EmpresaVO empresa)
		{
			const string chavePreferenciaSistema = "UsaAcrescimoAtendimento";

			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			return idPreferenciaEmpresarial.ToBoolean();
		}
		/// <summary>
		/// Recupera a configuraÁ„o para usar outras despesas no atendimento
		/// </summary>
		public static bool IsUsaOutrasDespesasAtendimento(EmpresaVO empresa)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				return IsUsaOutrasDespesasAtendimento(em, empresa);
		}

		/// <summary>
		/// Recupera a configuraÁ„o para usar outras despesas no atendimento
		/// </summary>
		public static bool IsUsaOutrasDespesasAtendimento(IEntityManager em, EmpresaVO empresa)
		{
			const string chavePreferenciaSistema = "UsaOutrasDespesasAtendimento";
			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			return idPreferenciaEmpresarial.ToBoolean();
		}
		/// <summary>
		/// Recupera a configuraÁ„o para usar IPI no atendimento
		/// </summary>
		public static bool IsUsaIpiAtendimento(EmpresaVO empresa)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				return IsUsaIpiAtendimento(em, empresa);
		}

		/// <summary>
		/// Recupera a configuraÁ„o para usar IPI no atendimento
		/// </summary>
		public static bool IsUsaIpiAtendimento(IEntityManager em, EmpresaVO empresa)
		{
			const string chavePreferenciaSistema = "UsaIpiAtendimento";

			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			return idPreferenciaEmpresarial.ToBoolean();
		}

		/// <summary>
		/// Recupera a configuraÁ„o para preencher o vendedor dos itens no atendimento
		/// </summary>
		public static bool IsPreencherVendedorItem(EmpresaVO empresa)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				return IsPreencherVendedorItem(em, empresa);
		}

		/// <summary>
		/// Recupera a configuraÁ„o para preencher o vendedor dos itens no atendimento
		/// </summary>
		public static bool IsPreencherVendedorItem(IEntityManager em, EmpresaVO empresa)
		{
			const string chavePreferenciaSistema = "PreencherVendedorItem";

			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			return idPreferenciaEmpresarial.ToBoolean();
		}
		/// <summary>
		/// Reads whether a sale may be paid in part. The stored string is converted with ToBoolean.
		/// </summary>
		public static bool IsRealizarPagamentoParcial(EmpresaVO empresa)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				return IsRealizarPagamentoParcial(em, empresa);
		}
		public static bool IsRealizarPagamentoParcial(IEntityManager em, EmpresaVO empresa)
		{
			const string chavePreferenciaSistema = "RealizarPagamentoParcial";

			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			return idPreferenciaEmpresarial.ToBoolean();
		}
		/// <summary>
		/// This flag applies before a pre-sale. IsVerificarEstoqueAntesVenda below is a separate
		/// flag that applies before a sale, and each is stored under its own key.
		/// </summary>
		public static bool IsVerificarEstoqueAntesPreVenda(EmpresaVO empresa)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				return IsVerificarEstoqueAntesPreVenda(em, empresa);
		}
		public static bool IsVerificarEstoqueAntesPreVenda(IEntityManager em, EmpresaVO empresa)
		{
			const string chavePreferenciaSistema = "VerificarEstoqueAntesPreVenda";

			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			return idPreferenciaEmpresarial.ToBoolean();
		}

		public static bool IsVerificarEstoqueAntesVenda(EmpresaVO empresa)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				return IsVerificarEstoqueAntesVenda(em, empresa);
		}
		public static bool IsVerificarEstoqueAntesVenda(IEntityManager em, EmpresaVO empresa)
		{
			const string chavePreferenciaSistema = "VerificarEstoqueAntesVenda";
			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			return idPreferenciaEmpresarial.ToBoolean();
		}

		/// <summary>
		/// The name is a negative. A true value means the supervisor is not asked when a DAV is
		/// returned.
		/// </summary>
		public static bool IsNaoPedirSupervisorRetornoDav(EmpresaVO empresa)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				return IsNaoPedirSupervisorRetornoDav(em, empresa);
		}
		public static bool IsNaoPedirSupervisorRetornoDav(IEntityManager em, EmpresaVO empresa)
		{
			const string chavePreferenciaSistema = "NaoPedirSupervisorRetornoDav";
			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			return idPreferenciaEmpresarial.ToBoolean();
		}
		/// <summary>
		/// Reads whether a supervisor must approve the stock check for open packaging during a
		/// sale.
		/// </summary>
		public static bool IsPedirSupervisorChecarEstoqueEmbalagensAtendimentoAbertos(EmpresaVO empresa)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				return IsPedirSupervisorChecarEstoqueEmbalagensAtendimentoAbertos(em, empresa);
		}
		public static bool IsPedirSupervisorChecarEstoqueEmbalagensAtendimentoAbertos(IEntityManager em, EmpresaVO empresa)
		{
			const string chavePreferenciaSistema = "PedirSupervisorChecarEstoqueEmbalagensAtendimentoAbertos";
			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			return idPreferenciaEmpresarial.ToBoolean();
		}

		/// <summary>
		/// Reads whether a supervisor must approve finishing a sale as conditional.
		/// </summary>
		public static bool IsPedirSupervisorAoFinalizarAtendimentoComoCondicional(EmpresaVO empresa)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				return IsPedirSupervisorAoFinalizarAtendimentoComoCondicional(em, empresa);
		}
		public static bool IsPedirSupervisorAoFinalizarAtendimentoComoCondicional(IEntityManager em, EmpresaVO empresa)
		{
			const string chavePreferenciaSistema = "PedirSupervisorAoFinalizarAtendimentoComoCondicional";
			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			return idPreferenciaEmpresarial.ToBoolean();
		}
		/// <summary>
		/// Reads whether the total weight of the items is shown during a sale.
		/// </summary>
		public static bool IsExibirSomaPesoItensAtendimento(EmpresaVO empresa)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				return IsExibirSomaPesoItensAtendimento(em, empresa);
		}

		public static bool IsExibirSomaPesoItensAtendimento(IEntityManager em, EmpresaVO empresa)
		{
			const string chavePreferenciaSistema = "ExibirSomaPesoItensAtendimento";
			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			return idPreferenciaEmpresarial.ToBoolean();
		}

		/// <summary>
		/// Reads whether wholesale pricing applies once a minimum quantity is reached.
		/// </summary>
		public static bool IsUtilizarPrecoAtacadoQtdMinima(EmpresaVO empresa)
		{
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
				return IsUtilizarPrecoAtacadoQtdMinima(em, empresa);
		}

		public static bool IsUtilizarPrecoAtacadoQtdMinima(IEntityManager em, EmpresaVO empresa)
		{
			const string chavePreferenciaSistema = "UtilizarPrecoAtacadoQtdMinima";
			string idPreferenciaEmpresarial = PreferenciaEmpresaBusiness.GetParametroConfig(em, empresa, chavePreferenciaSistema);
			return idPreferenciaEmpresarial.ToBoolean();
		}
	}
}
