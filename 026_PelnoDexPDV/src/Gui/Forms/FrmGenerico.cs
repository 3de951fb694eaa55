using Veltatec.Base.Utils;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.Forms;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Utils;
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace PelnoDex.PDV.Gui.Forms
{
	/// <summary>
	/// Base for the app's windows: applies the shop's icon and font, centres itself, and dims the
	/// background panel while open. Its message and RunTask helpers can be called from worker
	/// threads.
	/// </summary>
	public class FrmGenerico : Veltatec.Win.UI.Gui.Forms.FrmGenerico
	{
		/// <summary>
		/// Ação para mostrar mensagem informativa na área do formulário.
		/// </summary>
		protected Action<string> ShowMessage;

		/// <summary>
		/// Construtor padrão
		/// </summary>
		public FrmGenerico()
		{
			// Icon, background dimming and font are fixed here, so every derived form gets them
			// before its own designer code runs.
			Padding = new Padding(1);
			Icon = SistemaUtils.GetDefaultIcon();
			HideParentPanel = SistemaHelper.GetIsFrmFundoVisible();
			// Only the font family changes; Font.Size keeps the inherited size.
			Font = new Font(GetFoneName(), Font.Size);
		}

		/// <summary>
		/// Evento disparado antes de o formulário ser exibido.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnLoad(EventArgs e)
		{
			// Centring comes after base.OnLoad, so it uses the size the form has once loading is
			// done.
			base.OnLoad(e);

			if (CenterForm)
			{
				PdvControlUtils.CenterForm(this);
			}
		}

		/// <summary>
		/// Evento disparado depois do formulário estar visível
		/// </summary>
		/// <param name="e"></param>
		protected override void OnShown(EventArgs e)
		{
			// The background is dimmed before base.OnShown, so Shown handlers already run over the
			// dimmed screen.
			PdvControlUtils.HideParentPanel(this, HideParentPanel);

			base.OnShown(e);
		}

		/// <summary>
		/// Evento disparado quando o formulário está sendo fechado.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// base runs first so that handlers can set Cancel. The background is restored only
			// when the close really goes ahead; otherwise it would reappear behind a form that is
			// still open.
			base.OnFormClosing(e);

			if (!e.Cancel)
			{
				PdvControlUtils.ShowParentPanel(this, HideParentPanel);
			}
		}

		/// <summary>
		/// Mostra a mensagem de erro em um MessageBox e gravar a log.
		/// </summary>
		/// <param name="ex"></param>
		protected void ShowError(Exception ex)
		{
			// The log is written before the box is shown, because the modal box blocks until the
			// cashier dismisses it.
			GravarLogTask(ex, SistemaLogTipoEnum.Erro);

			// InvokeIfRequired moves the call to the UI thread, so this can be called from RunTask
			// work.
			this.InvokeIfRequired(form => PdvControlUtils.ShowError(form, ex.Message));
		}

		/// <summary>
		/// Mostra a mensagem de erro em um MessageBox e gravar a log.
		/// </summary>
		/// <param name="metodo"></param>
		/// <param name="msg"></param>
		protected void ShowError(MethodBase metodo, string msg)
		{
			ShowError(metodo.Name, msg);
		}

		/// <summary>
		/// Mostra a mensagem de erro em um MessageBox e gravar a log.
		/// </summary>
		/// <param name="metodo"></param>
		/// <param name="msg"></param>
		protected void ShowError(string metodo, string msg)
		{
			GravarLogTask(metodo, msg, SistemaLogTipoEnum.Erro);

			this.InvokeIfRequired(form => ControlUtils.ShowError(form, msg));
		}

		/// <summary>
		/// Mostra a mensagem de aviso em um MessageBox.
		/// </summary>
		/// <param name="ex"></param>
		protected void ShowWarning(Exception ex)
		{
			// This warning is still logged with type Erro.
			GravarLogTask(ex, SistemaLogTipoEnum.Erro);

			this.InvokeIfRequired(form => ControlUtils.ShowWarning(form, ex.Message));
		}

		/// <summary>
		/// Mostra a mensagem de aviso em um MessageBox.
		/// </summary>
		/// <param name="msg"></param>
		protected void ShowWarning(string msg)
		{
			// This overload shows the warning but does not log it.
			this.InvokeIfRequired(form => ControlUtils.ShowWarning(form, msg));
		}

		/// <summary>
		/// Mostra a mensagem de aviso em um MessageBox.
		/// </summary>
		/// <param name="metodo"></param>
		/// <param name="msg"></param>
		protected void ShowWarning(MethodBase metodo, string msg)
		{
			ShowWarning(metodo.Name, msg);
		}

		/// <summary>
		/// Mostra a mensagem de aviso em um MessageBox.
		/// </summary>
		/// <param name="metodo"></param>
		/// <param name="msg"></param>
		protected void ShowWarning(string metodo, string msg)
		{
			GravarLogTask(metodo, msg, SistemaLogTipoEnum.Erro);

			ShowWarning(msg);
		}

		/// <summary>
		/// Mostra a mensagem de informação em um MessageBox.
		/// </summary>
		/// <param name="msg"></param>
		protected void ShowInformation(string msg)
		{
			this.InvokeIfRequired(form => ControlUtils.ShowInformation(form, msg));
		}

		/// <summary>
		/// Analisa e exibe a exceção de acordo com o tipo enquanto gradava a log do erro. 
		/// </summary>
		/// <param name="ex"></param>
		protected void AnalisarExcecao(Exception ex)
		{
			// TaskCanceledException derives from OperationCanceledException, so it is also ignored
			// silently.
			if (ex is OperationCanceledException)
			{
				//não realiza nenhuma ação ao cancelar processo no lodingForm
			}
			else if (ex is InvalidOperationException)
			{
				ShowWarning((InvalidOperationException)ex);
			}
			else
				ShowError(ex);
		}

		#region Gravar Log Tasks

		/// <summary>
		/// Método para gravar a mensagem do objeto Exception na log de task.
		/// </summary>
		/// <param name="ex"></param>
		/// <param name="tipoLog">Tipo de log. O padrão é SistemaLogTipo.Erro.</param>
		protected static void GravarLogTask(Exception ex, SistemaLogTipoEnum tipoLog = SistemaLogTipoEnum.Erro)
		{
			LogHelper.GravarLogTask(ex, tipoLog);
		}

		/// <summary>
		/// Método para gravar a mensagem na log de task.
		/// </summary>
		/// <param name="metodo">Objeto MethodBase onde tira o nome do método.</param>
		/// <param name="msg">Mensagem a ser gravada na log.</param>
		/// <param name="tipoLog">Tipo de log. O padrão é SistemaLogTipo.Erro.</param>
		protected static void GravarLogTask(MethodBase metodo, string msg, SistemaLogTipoEnum tipoLog = SistemaLogTipoEnum.Erro)
		{
			LogHelper.GravarLogTask(metodo.Name, msg, tipoLog);
		}

		/// <summary>
		/// Método para gravar a mensagem na log de task.
		/// </summary>
		/// <param name="metodo">Nome do método.</param>
		/// <param name="msg">Mensagem a ser gravada na log.</param>
		/// <param name="tipoLog">Tipo de log. O padrão é SistemaLogTipo.Erro.</param>
		protected static void GravarLogTask(string metodo, string msg, SistemaLogTipoEnum tipoLog = SistemaLogTipoEnum.Erro)
		{
			LogHelper.GravarLogTask(metodo, msg, tipoLog);
		}

		#endregion Gravar Log Tasks

		#region Métodos Helpers

		/// <summary>
		/// Método para retornar o nome da fonte padrão do sistema.
		/// </summary>
		/// <returns></returns>
		protected static string GetFoneName()
		{
			return AppConfig.Preferences.FontName;
		}

		/// <summary>
		/// Retorna uma quebra de linha (NewLine) ou repete a quantidade de vezes para criar mais linhas.
		/// </summary>
		/// <param name="total">Total de quebra de linhas.</param>
		/// <returns></returns>
		protected static string NewLine(int total = 1)
		{
			return StringUtils.NewLine(total);
		}

		#endregion Métodos Helpers

		#region "Run Task"

		/// <summary>
		/// Executa uma ação dentro de uma thread.
		/// </summary>
		/// <param name="msg">Mensagem a ser exibida no loader.</param>
		/// <param name="action">Ação a ser executada.</param>
		/// <param name="opacity">Porcentagem de opacidade do fundo do loader.</param>
		protected void RunTask(string msg, Action action, double opacity = 0.5)
		{
			// ShowMessage is passed by ref so the helper may assign the delegate. An opacity of
			// 0.5 dims the loader background by half.
			Veltatec.Win.UI.Helpers.BackgroundWorkerHelper.RunTask(this, msg, action, opacity, ref ShowMessage);
		}

		/// <summary>
		/// Executa uma função dentro de uma thread.
		/// </summary>
		/// <typeparam name="T">Define o tipo a ser retornado pela função.</typeparam>
		/// <param name="msg">Mensagem a ser exibida no loader.</param>
		/// <param name="function">Função a ser executada.</param>
		/// <param name="opacity">Porcentagem de opacidade do fundo do loader.</param>
		/// <returns></returns>
		protected T RunTask<T>(string msg, Func<T> function, double opacity = 0.5)
		{
			return Veltatec.Win.UI.Helpers.BackgroundWorkerHelper.RunTask(this, msg, function, opacity, ref ShowMessage);
		}

		/// <summary>
		/// Executa uma task dentro de uma thread.
		/// </summary>
		/// <typeparam name="T">Define o tipo a ser retornado pela task.</typeparam>
		/// <param name="msg">Mensagem a ser exibida no loader.</param>
		/// <param name="function">Task a ser executada.</param>
		/// <param name="opacity">Porcentagem de opacidade do fundo do loader.</param>
		/// <returns></returns>
		protected T RunTask<T>(string msg, Func<System.Threading.Tasks.Task<T>> function, double opacity = 0.5)
		{
			return Veltatec.Win.UI.Helpers.BackgroundWorkerHelper.RunTask(this, msg, function, opacity, ref ShowMessage);
		}

		/// <summary>
		/// Executa uma função dentro de uma thread.
		/// </summary>
		/// <typeparam name="T">Define o tipo a ser retornado pela função.</typeparam>
		/// <param name="function">Função a ser executada.</param>
		/// <returns></returns>
		protected T RunTaskWithoutLoader<T>(Func<T> function)
		{
			// No loader is shown, so the cashier gets no sign that work is running.
			return Veltatec.Win.UI.Helpers.BackgroundWorkerHelper.RunTaskWithoutLoader(this, function);
		}

		/// <summary>
		/// Executa uma ação dentro de uma thread sem travar a tela.
		/// Quando a ação é completada o metodo em actionCompleted é executado.
		/// </summary>
		/// <param name="msg">Mensagem a ser exibida no loader.</param>
		/// <param name="action">Ação a ser executada assinronamente.</param>
		/// <param name="actionCompleted">Ação a ser executada quando a ação assinrona completar. Método Action do WindowsUI.</param>
		protected void RunTaskContinueWith(string msg, Action action, Action<TaskCompletionResult> actionCompleted)
		{
			Veltatec.Win.UI.Helpers.BackgroundWorkerHelper.RunTaskContinueWith(this, msg, action, actionCompleted);
		}

		/// <summary>
		/// Executa uma ação dentro de uma thread sem travar a tela.
		/// Quando a ação é completada o metodo em actionCompleted é executado.
		/// </summary>
		/// <param name="action">Ação a ser executada assinronamente.</param>
		/// <param name="actionCompleted">Ação a ser executada quando a ação assinrona completar. Método Action do WindowsUI.</param>
		protected void RunTaskContinueWith(Action action, Action<TaskCompletionResult> actionCompleted)
		{
			// An empty message is passed as the loader text.
			RunTaskContinueWith(string.Empty, action, actionCompleted);
		}

		/// <summary>
		/// Executa uma função dentro de uma thread sem travar a tela.
		/// Quando a função é completada o metodo em actionCompleted é executado.
		/// </summary>
		/// <typeparam name="T">Define o tipo a ser retornado pela função.</typeparam>
		/// <param name="function">Função a ser executada assinronamente.</param>
		/// <param name="actionCompleted">Ação a ser executada quando a função assinrona completar. Método Action do WindowsUI.</param>
		protected void RunTaskContinueWith<T>(Func<T> function, Action<TaskCompletionResult<T>> actionCompleted)
		{
			RunTaskContinueWith<T>(string.Empty, function, actionCompleted);
		}

		/// <summary>
		/// Executa uma função dentro de uma thread sem travar a tela.
		/// Quando a função é completada o metodo em actionCompleted é executado.
		/// </summary>
		/// <typeparam name="T">Define o tipo a ser retornado pela função.</typeparam>
		/// <param name="msg">Mensagem a ser exibida no loader.</param>
		/// <param name="function">Função a ser executada assinronamente.</param>
		/// <param name="actionCompleted">Ação a ser executada quando a função assinrona completar. Método Action do WindowsUI.</param>
		protected void RunTaskContinueWith<T>(string msg, Func<T> function, Action<TaskCompletionResult<T>> actionCompleted)
		{
			Veltatec.Win.UI.Helpers.BackgroundWorkerHelper.RunTaskContinueWith(this, msg, function, actionCompleted);
		}

		/// <summary>
		/// Executa uma task dentro de uma thread sem travar a tela.
		/// Quando a task é completada o metodo em actionCompleted é executado.
		/// </summary>
		/// <typeparam name="T">Define o tipo a ser retornado pela task.</typeparam>
		/// <param name="function">Task a ser executada assinronamente.</param>
		/// <param name="actionCompleted">Ação a ser executada quando a task assinrona completar. Método Action do WindowsUI.</param>
		protected void RunTaskContinueWith<T>(Func<System.Threading.Tasks.Task<T>> function, Action<TaskCompletionResult<T>> actionCompleted)
		{
			RunTaskContinueWith<T>(string.Empty, function, actionCompleted);
		}

		/// <summary>
		/// Executa uma task dentro de uma thread sem travar a tela.
		/// Quando a task é completada o metodo em actionCompleted é executado.
		/// </summary>
		/// <typeparam name="T">Define o tipo a ser retornado pela task.</typeparam>
		/// <param name="msg">Mensagem a ser exibida no loader.</param>
		/// <param name="function">Task a ser executada assinronamente.</param>
		/// <param name="actionCompleted">Ação a ser executada quando a task assinrona completar. Método Action do WindowsUI.</param>
		protected void RunTaskContinueWith<T>(string msg, Func<System.Threading.Tasks.Task<T>> function, Action<TaskCompletionResult<T>> actionCompleted)
		{
			Veltatec.Win.UI.Helpers.BackgroundWorkerHelper.RunTaskContinueWith(this, msg, function, actionCompleted);
		}

		#endregion "Run Task"
	}
}
