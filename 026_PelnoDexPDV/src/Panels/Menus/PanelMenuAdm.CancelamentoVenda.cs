/*
 * Cancels a sale from the admin menu, first at the tax authority and then locally.
 * CancelarVendaAsync loads the sale's fiscal document and, when it has a key, keeps asking the
 * authority to cancel it until it succeeds or a stop condition is reached. It then records the
 * cancellation protocol, or raises an InvalidOperationException telling the operator to cancel in
 * the back office. The local cancellation runs only if no exception escapes. Both local functions
 * share the method's variables, so AposCancelarVenda sees the document and model loaded earlier.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.NFe.Client.Helpers;
using Veltatec.NFe.Client.Results;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Helpers;
using System;
using System.Linq.Expressions;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using Veltatec.NFe.Model.InfNFe.Identificacao;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;

namespace PelnoDex.PDV.Panels.Menus
{
	public partial class PanelMenuAdm : PanelGenericoVenda
	{
		private async Task CancelarVendaAsync(CancelarVendaArgs cancelarVendaArgs)
		{
			var venda = cancelarVendaArgs.Venda;
			var isSubtotalizada = cancelarVendaArgs.IsSubtotalizada;
			// The back-office check runs only for subtotalled sales that are already finalized,
			// and before anything is sent to the authority.
			if (isSubtotalizada && venda.Estado == VendaEstadoEnum.FINALIZADA)
			{
				VendaHelper.ChecarSePodeCancelarVendaNoSistemaGestor(venda);
			}
			NfeVO nfe = null;
			// The state is captured before cancelling so that the follow-up steps can branch on
			// the state the sale had before.
			var estado = venda.Estado;
			var modelo = NFeHelper.GetModeloDocumento(venda);

			try
			{
				nfe = new NfeVO();
				// Only the listed members are requested. When nfe is null or has no key, the
				// authority step is skipped and the sale is cancelled only locally.
				nfe = NfeBusiness.GetNFe(venda, ExpressionList.New<Expression<Func<object>>>(new Expression<Func<object>>[]
				{
					() => nfe.Modelo,
					() => nfe.Serie,
					() => nfe.NumeroNf,
					() => nfe.Chave,
					() => nfe.NumeroProtocolo,
					() => nfe.NumeroProtocoloCancelamento
				}));
				if (nfe != null && !string.IsNullOrEmpty(nfe.Chave))
				{
					NfeBusiness.ChecarSeNFePercenteAVenda(venda, nfe);
					int? codigoRetorno = null;
					string motivo = null;
					// A recorded cancellation protocol means the document is already cancelled, so
					// the loop is skipped.
					bool cancelado = !string.IsNullOrEmpty(nfe.NumeroProtocoloCancelamento);
					string nProtocolo = null;
					string xmlRetChCanc = null;
					// Each pass sends one cancel request. The loop ends on success, or breaks on
					// an unhandled rejection, a non-web exception, or the operator declining a
					// retry.
					while (!cancelado)
					{
						try
						{
							ShowMessage("Cancelando a " + modelo.Description() + " na SEFAZ");
							NFeRecepcaoEventoCancelamentoResult retorno = await NFeHelper.CancelarNFeAsync(nfe.NumeroProtocolo, nfe.Chave, cancelarVendaArgs.Motivo, modelo, new Action<string>(ShowMessage)).ConfigureAwait(false);
							codigoRetorno = new int?(retorno.cStat);
							motivo = retorno.xMotivo;
							cancelado = NFeStatusHelper.IsCancelada(codigoRetorno);
							if (cancelado)
							{
								nProtocolo = retorno.nProt;
								xmlRetChCanc = retorno.ProcEventoNFeCancelamentoXml?.OuterXml;
								ShowToastSucess(string.Format("{0} - {1}", codigoRetorno, motivo));
							}
							else
							{
								// Code 999 is rethrown as a WebException so it goes through the
								// same retry prompt as a network failure.
								if (codigoRetorno.GetValueOrDefault() == 999)
								{
									throw new WebException(motivo);
								}
								// With code 613 and a key in the reply, the key is saved and the
								// request is repeated. Any other rejection stops the loop.
								if (codigoRetorno.GetValueOrDefault() == 613 && !string.IsNullOrEmpty(retorno.chNFe))
								{
									NfeBusiness.GravarChave(nfe, retorno.chNFe);
								}
								else
								{
									break;
								}
							}
						}
						catch (WebException ex)
						{
							motivo = ex.Message;
							if (!TratarErroServidorHomologacao(ex))
							{
								break;
							}
						}
						catch (Exception ex)
						{
							motivo = ex.Message;
							break;
						}
					}

					// If the document is not cancelled but the last code was 217, no error is
					// raised and the sale is still cancelled locally below.
					if (cancelado)
					{
						NfeBusiness.GravarProtocoloCancelamento(nfe, codigoRetorno, motivo, nProtocolo, xmlRetChCanc);
					}
					else if (codigoRetorno.GetValueOrDefault() != 217)
					{
						// For example, code 500 with reason "X" gives "500 - X". When no reply
						// arrived, GetValueOrDefault prints 0.
						string detalhes = string.Format("{0} - {1}", codigoRetorno.GetValueOrDefault(), motivo);
						string msgErro = string.Concat(new string[]
						{
							"Falha ao cancelar ",
							modelo.Description(),
							" série ",
							nfe.Serie,
							" número ",
							nfe.NumeroNf
						});
						string msgLog = msgErro + ": " + detalhes;
						PanelGenerico.GravarLogTask(MethodBase.GetCurrentMethod(), msgLog, SistemaLogTipoEnum.Erro);
						throw new InvalidOperationException(string.Concat(new string[]
						{
							msgErro,
							".",
							PanelGenerico.NewLine(1),
							"Favor cancelar no Sistema Gestor.",
							PanelGenerico.NewLine(2),
							"Motivo:",
							PanelGenerico.NewLine(1),
							detalhes
						}));
					}
				}
			}
			catch (InvalidOperationException)
			{
				// Rethrown unchanged so that the detailed message built above is not wrapped a
				// second time.
				throw;
			}
			catch (Exception ex)
			{
				// Every other failure becomes an InvalidOperationException built from the sale's
				// own number and series, because nfe may not have loaded.
				throw new InvalidOperationException(string.Format("Falha ao cancelar {0} {1} série {2}.{3}Favor cancelar no Sistema Gestor.{4}{5}", new object[]
				{
					modelo.Description(),
					venda.NumeroNf,
					venda.Serie,
					PanelGenerico.NewLine(1),
					PanelGenerico.NewLine(2),
					ex.Message
				}));
			}

			StringBuilder stringBuilder;
			// The follow-up steps run through the callback. Failures collected in stringBuilder
			// are shown as one warning, and the sale stays cancelled.
			VendaHelper.CancelarVenda(venda, new Action(() => AposCancelarVenda(venda, estado, isSubtotalizada)), out stringBuilder);
			if (stringBuilder.Length > 0)
			{
				ShowWarning(MethodBase.GetCurrentMethod(), string.Format("Venda cancelada, porém houve falha.{0}{1}", PanelGenerico.NewLine(2), stringBuilder));
			}

			// Follow-up of the local cancellation: cancel the sale record, undo e-Pharma
			// transactions, log, print, then sync with the back office. Every step after the
			// cancel call reports its failure as a warning, because the sale is already cancelled.
			void AposCancelarVenda(VendaVO vendaCancelada, VendaEstadoEnum estadoAnterior, bool subtotalizada)
			{
				// The sale record is cancelled first. Each later step only warns on failure.
				VendaBusiness.CancelarVenda(vendaCancelada, cancelarVendaArgs.Supervisor, cancelarVendaArgs.Motivo);

				if (AppConfig.Epharma.IsHabilita)
				{
					try
					{
						ShowMessage(string.Empty);
						if (!CancelarVendaEpharma(vendaCancelada, ShowMessage, out var mensagemErro))
							throw new InvalidOperationException(mensagemErro);
					}
					catch (Exception ex)
					{
						ShowWarning(MethodBase.GetCurrentMethod(), "Venda cancelada, porém houve falha ao cancelar transações e-Pharma:" + PanelGenerico.NewLine(2) + ex.Message
							+ PanelGenerico.NewLine(2) + "Favor cancelar Venda e Autorização no Menu e-Pharma.");
					}
				}

				GravarLogOperadorTask($"Cancelou a venda {vendaCancelada.Id}");

				try
				{
					ShowMessage("Imprimindo o cupom de cancelamento");
					if (subtotalizada)
						PrintEngineHelper.ImprimirCupomVendaCancelamento(vendaCancelada);
					else
						PrintEngineHelper.ImprimirCupomVenda(vendaCancelada, null);
				}
				catch (Exception ex)
				{
					ShowWarning(MethodBase.GetCurrentMethod(), "Venda cancelada, porém houve falha ao imprimir o cupom de cancelamento:" + PanelGenerico.NewLine(1) + ex.Message);
				}

				// Sales that were finalized, or pre-sales of the standard kind, are cancelled in
				// the back office. Otherwise an NFe with a series and number is abandoned there:
				// automatically when online, or through a warning asking for manual action when
				// offline.
				if (estadoAnterior == VendaEstadoEnum.Finalizada || vendaCancelada.PreVendaId.HasValue && VendaBusiness.IsVendaPadrao(vendaCancelada))
				{
					if (AppConfig.Ambiente.IsOnline)
					{
						ShowMessage("Cancelando a venda no Sistema Gestor");
						var (sucesso, excecao) = VendaHelper.CancelarVendaNoSistemaGestor(vendaCancelada, nfe);
						if (!sucesso)
							ShowWarning(MethodBase.GetCurrentMethod(), "Venda cancelada, porém houve falha ao cancelá-la no Sistema Gestor:" + PanelGenerico.NewLine(1) + excecao.Message);
					}
				}
				else if (modelo == ModeloDocumento.NFe && !string.IsNullOrEmpty(vendaCancelada.Serie) && vendaCancelada.NumeroNf.HasValue)
				{
					if (AppConfig.Ambiente.IsOnline)
					{
						ShowMessage($"Abandonando a {modelo.Description()} no Sistema Gestor");
						NFeHelper.AbandonarNFeNoSistemaGestor(vendaCancelada);
					}
					else
					{
						ShowWarning(MethodBase.GetCurrentMethod(), $"Venda cancelada, porém será necessário abandonar manualmente a {modelo.Description()} série {vendaCancelada.Serie} número {vendaCancelada.NumeroNf} no Sistema Gestor.");
					}
				}

				// OnConfirm runs last, after every follow-up step, whatever warnings those steps
				// raised.
				cancelarVendaArgs.OnConfirm?.Invoke();
			}

			// A failure to reach the tax authority may be tried again when the operator says so.
			bool TratarErroServidorHomologacao(WebException ex)
			{
				// The dialog is marshalled through the main form, because after
				// ConfigureAwait(false) this code may run off the UI thread. The method returns
				// true only when the operator answers Yes.
				return FrmMain.InvokeIfRequired(form => PMessageBox.Show(form, $"Falha de comunicação com a SEFAZ:{PanelGenerico.NewLine(2)}{ex.Message}{PanelGenerico.NewLine(2)}Deseja tentar novamente?",
					modelo.Description(), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes);
			}
		}
	}
}
