/*
 * Checks connectivity in three ways: the OS internet state through a native call, the SEFAZ status
 * service, and the application's own webservice status endpoint. Every webservice check goes
 * through the private `ChecarServicotAsync(StatusServicoArgs)`, which builds the URL from the
 * configured `WebServiceUrl`, or from explicit host, port and directory values. Only the timeout
 * differs between callers. Two static fields carry state between calls: a counter that alternates
 * the kind of SEFAZ check, and the last known network state used by the periodic check.
 */
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Net.Http;
using Newtonsoft.Json;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Helpers;
using Veltatec.Win.UI.Extensions;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Enums;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Extensions;
using static Veltatec.Base.Utils.ExceptionUtils;
using static Veltatec.NFe.Client.Utils.NFeServicoUtils;

namespace PelnoDex.PDV.Utils
{
	public static class WebServiceUtils
	{
		/// <summary>
		/// When this is null or at least 3, a full status request runs and the counter resets to 0;
		/// otherwise the WSDL check runs and the counter goes up by one. Trace: null gives a full
		/// check and sets 0, then three WSDL checks take it to 1, 2 and 3, then a full check runs
		/// again. So one call in four is a full check.
		/// </summary>
		private static int? contadorChecagemStatusServicoSefaz = null;
		private static SistemaEstadoRedeEnum? estadoRedeAtual = null;

		private static bool InternetGetConnectedState()
		{
			int flags;
			return SafeNativeMethods.InternetGetConnectedState(out flags, 0);
		}

		public static bool IsConnectionAvailable()
		{
			return InternetGetConnectedState();
		}

		public static async Task<(bool isSuccessful, int cStat, string xMotivo)> ChecarStatusServicoSefazAsync()
		{
			bool isSuccessful = false;
			int cStat = 0;
			string xMotivo = null;

			try
			{
				var service = Helpers.NFeHelper.GetWsService();
				var certificado = Helpers.NFeHelper.GetCertificadoDigital();
				Exception exception;

				if (contadorChecagemStatusServicoSefaz == null || contadorChecagemStatusServicoSefaz >= 3)
				{
					var result = await NFeStatusServicoAsync(service, "65", certificado);
					isSuccessful = result.Item1;
					cStat = result.Item2;
					xMotivo = result.Item3;
					exception = result.Item4;
					contadorChecagemStatusServicoSefaz = 0;
				}
				else
				{
					var result = await ChecarStatusServicoWsdlAsync(service, "65", certificado);
					isSuccessful = result.Item1;
					cStat = result.Item2;
					xMotivo = result.Item3;
					exception = result.Item4;
					contadorChecagemStatusServicoSefaz++;
				}

				// Exceptions returned inside the result tuple are only logged here. Thrown
				// exceptions are mapped by the catches below to `cStat` 0 for `WebException`, -1
				// for `InvalidOperationException` and 999 for anything else, and they leave the
				// counter unchanged.
				LogExceptionChecarStatusServicoSefazAsync(exception);
			}
			catch (WebException ex)
			{
				isSuccessful = false;
				cStat = 0;
				xMotivo = ex.Message;
			}
			catch (InvalidOperationException ex)
			{
				isSuccessful = false;
				cStat = -1;
				xMotivo = ex.Message;
			}
			catch (Exception ex)
			{
				isSuccessful = false;
				cStat = 999;
				xMotivo = ex.Message;
			}

			return (isSuccessful, cStat, xMotivo);
		}

		internal static void LogExceptionChecarStatusServicoSefazAsync(Exception ex)
		{
			if (ex == null)
			{
				return;
			}

			LogHelper.GravarLogTask(nameof(ChecarStatusServicoSefazAsync), ex.GetMessages(), SistemaLogTipoEnum.Error);
		}

		private sealed class StatusServicoArgs
		{
			public string Scheme { get; set; }
			public string Ip { get; set; }
			public string Porta { get; set; }
			public string DiretorioVirtual { get; set; }
			public TimeSpan Timetout { get; set; }
		}

		private static StatusServicoArgs GetStatusServicoArgs()
		{
			var uri = new Uri(AppConfig.Sistema.WebServiceUrl);
			var scheme = uri.Scheme;
			var ip = uri.Host;
			var porta = uri.Port.ToString();
			var diretorioVirtual = uri.Segments[1].Replace("/", "");
			return new StatusServicoArgs { Scheme = scheme, Ip = ip, Porta = porta, DiretorioVirtual = diretorioVirtual };
		}

		public static (bool isSuccessful, string message) TestarServico(IWin32Window owner, string ip, string porta, string diretorioVirtual)
		{
			var (isSuccessful, statusCode, message, dataHoraWebservice) = BackgroundWorkerHelper.RunTask(owner, "Testando webservice", () =>
			{
				return ChecarServicoAsync(ip, porta, diretorioVirtual);
			}, 0.01);

			var sb = new StringBuilder();
			// `statusCode` stays at its default of 0 when the request threw, so the status line
			// appears only when a response actually arrived.
			if (statusCode > 0)
			{
				sb.AppendFormat("{0} - {1}.{2}", (int)statusCode, statusCode.Description(), NewLine());
			}

			if (isSuccessful)
			{
				sb.AppendFormat("Webservice testado com sucesso.{0}", NewLine());
				sb.AppendFormat("Data/Hora webservice: {0} ({1})", dataHoraWebservice, dataHoraWebservice.ToTryDateTime("yyyy-MM-ddTHH:mm:sszzz"));
			}
			else
			{
				sb.AppendFormat("Falha ao testar webservice.{0}", NewLine());
				sb.AppendLine(message);
			}

			return (isSuccessful, sb.ToString());
		}

		public static async Task ChecarServicotAsync(Action<SistemaEstadoRedeEnum> onChecaServico)
		{
			try
			{
				// The first call, when no state is known yet, reports `Conectando` and allows 10
				// seconds. Later calls allow only 1 second, so periodic polling stays short.
				if (estadoRedeAtual == null)
				{
					onChecaServico?.Invoke(SistemaEstadoRedeEnum.Conectando);
				}
				var args = GetStatusServicoArgs();
				args.Timetout = estadoRedeAtual == null ? TimeSpan.FromSeconds(10) : TimeSpan.FromSeconds(1);
				var statusServicoResult = await ChecarServicotAsync(args);
				// A failed HTTP result gives `Desconectado`, while a thrown exception gives
				// `OffLine` in the catch. The callback then always receives the resulting state.
				estadoRedeAtual = statusServicoResult.IsSuccessful ? SistemaEstadoRedeEnum.OnLine : SistemaEstadoRedeEnum.Desconectado;
			}
			catch (Exception ex)
			{
				LogHelper.GravarLogTask(ex, "Falha ao checar webservice", SistemaLogTipoEnum.Error);
				estadoRedeAtual = SistemaEstadoRedeEnum.OffLine;
			}
			onChecaServico?.Invoke(estadoRedeAtual.Value);
		}

		public static async Task<(bool isSuccessful, string errorMessage, string dataHoraWebservice)> ChecarServicoAsync()
		{
			var args = GetStatusServicoArgs();
			args.Timetout = TimeSpan.FromSeconds(60);
			var statusServicoResult = await ChecarServicotAsync(args);
			return (statusServicoResult.IsSuccessful, statusServicoResult.ErrorMessage, statusServicoResult.DataHoraWebservice);
		}

		public static async Task<(bool isSuccesful, HttpStatusCode statusCode, string message, string dataHoraWebservice)> ChecarServicoAsync(string ip, string porta, string diretorioVirtual)
		{
			// Only the scheme comes from the configured URL. Host, port and directory come from
			// the caller, so a service can be tested before it is saved.
			var args = new StatusServicoArgs
			{
				Scheme = new Uri(AppConfig.Sistema.WebServiceUrl).Scheme,
				Ip = ip,
				Porta = porta,
				DiretorioVirtual = diretorioVirtual,
				Timetout = TimeSpan.FromSeconds(30)
			};
			var statusServicoResult = await ChecarServicotAsync(args);
			return (statusServicoResult.IsSuccessful, statusServicoResult.StatusCode, statusServicoResult.ErrorMessage, statusServicoResult.DataHoraWebservice);
		}

		private struct StatusServicoResult
		{
			public bool IsSuccessful { get; set; }
			public HttpStatusCode StatusCode { get; set; }
			public string ErrorMessage { get; set; }
			public string DataHoraWebservice { get; set; }

			public override string ToString()
			{
				return StatusCode.Description();
			}
		}


		private static async Task<StatusServicoResult> ChecarServicotAsync(StatusServicoArgs args)
		{
			StatusServicoResult result = new StatusServicoResult();
			string baseUrl = $"{args.Scheme}://{args.Ip}:{args.Porta}/{args.DiretorioVirtual}/api/servidor/status";

			using (var httpClient = new HttpClient())
			{
				httpClient.Timeout = args.Timetout;
				httpClient.SetHttpBasicAuthenticator();
				string contentString = null;
				try
				{
					using (var response = await httpClient.GetAsync(baseUrl))
					{
						result.IsSuccessful = response.IsSuccessStatusCode;
						result.StatusCode = response.StatusCode;

						// On 404 the body is not read, and the message includes the full URL so
						// the wrong address can be seen.
						if (result.StatusCode == HttpStatusCode.NotFound)
						{
							result.ErrorMessage = $"{(int)result.StatusCode} - {result.StatusCode.Description()}{NewLine(2)}{baseUrl}";
							return result;
						}

						using (var content = response.Content)
						{
							contentString = await content.ReadAsStringAsync().ConfigureAwait(false);
						}

						// The body is read as `ResponseContent<string>`. On success its `Data` is
						// the server date and time; on failure its `Message` becomes the error.
						var responseContent = JsonConvert.DeserializeObject<ResponseContent<string>>(contentString);

						if (result.IsSuccessful)
						{
							result.DataHoraWebservice = responseContent.Data;
						}
						else
						{
							result.ErrorMessage = responseContent.Message;
						}
					}
				}
				catch (Exception ex)
				{
					result.IsSuccessful = false;
					// Timeouts, connection errors and JSON errors all end here. `contentString` is
					// still null if the failure came before the body was read, so only an
					// already-read body is appended.
					result.ErrorMessage = GetErrorMessage(ex, contentString);
				}
			}

			return result;
		}

		internal static string GetErrorMessage(Exception pException, string pContentString)
		{
			var message = pException.GetMessages();
			if (!string.IsNullOrEmpty(pContentString))
			{
				message += NewLine() + pContentString;
			}
			return message;
		}

		private static string NewLine(int total = 1) => StringUtils.NewLine(total);

		public static bool IsTentarNovamenteDialog(Form owner, string methodName, string message)
		{
			methodName = $"WS: ({methodName}).";
			// The dialog is shown on the owner's UI thread, and only the Retry button makes this
			// return true.
			var result = owner.InvokeIfRequired(form => Veltatec.Win.UI.Gui.CustomMessageBox.PMessageBox.Show(form, methodName + NewLine(2) + message, "Atenção", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning));
			return result == DialogResult.Retry;
		}
	}
}
