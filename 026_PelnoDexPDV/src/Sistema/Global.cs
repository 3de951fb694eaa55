/*
 * Holds process-wide state for the point-of-sale app: the main form and its synchronization
 * context, the TEF instance, the serial reader and scale devices, the current sale and TEF state,
 * and the active operating mode. The reader and scale are created lazily on first access, and only
 * when their configuration section is enabled. `IniciarFrmMain` must run before any `IniciarModo*`
 * method, because those methods call into `FrmMain`.
 */
using OpenAC.Net.TEF;
using System.Threading;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Panels.Menus;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using ACBrFramework.BAL;
using ACBrFramework.LCB;
using PelnoDex.PDV.Forms.Consultas.Produto;

namespace PelnoDex.PDV.Sistema
{
    public static class Global
    {
		/// <summary>
		/// Unlike the reader and scale, the TEF instance is never created here; it stays null until
		/// something assigns `OpenTef`.
		/// </summary>
		private static OpenTEF acbrTef;
        private static ACBrLCB acbrLcb;
        private static ACBrBAL acbrBal;

		public static FrmMain FrmMain { get; private set; }

        public static SynchronizationContext Context { get; private set; }

        public static OpenTEF OpenTef { get => GetAcbrTef(); set => SetAcbrTef(value); }

        public static ACBrLCB AcbrLcb { get => GetAcbrLcb(); }

        public static ACBrBAL AcbrBal { get => GetAcbrBal(); }

        public static EstadoVenda EstadoVenda { get; set; }

        public static EstadoVenda EstadoTef { get; set; }

        /// <summary>
        /// Stays null until one of the `IniciarModo*` methods runs, so until then all three
        /// `IsModo*` flags read false.
        /// </summary>
        public static SistemaModoOperacaoTipoEnum? ModoOperacaoTipo { get; private set; }

		public static bool IsModoGourmetPedido 
        { 
			get => ModoOperacaoTipo == SistemaModoOperacaoTipoEnum.GourmetPedido;
        }

		public static bool IsModoGourmetAtendimentoExpress
		{
			get => ModoOperacaoTipo == SistemaModoOperacaoTipoEnum.GourmetAtendimentoExpress;
		}

		public static bool IsModoConsultaPreco
        {
			get => ModoOperacaoTipo == SistemaModoOperacaoTipoEnum.ConsultaPreco;
		}

		public static VendaVO Venda { get; set; } = null;

		public static ParametroEntrada ParametroEntrada { get; set; }

        private static void SetAcbrTef(OpenTEF value)
		{
			acbrTef = value;
		}

		private static OpenTEF GetAcbrTef()
		{
			return acbrTef;
		}

		private static ACBrLCB GetAcbrLcb()
        {
			// Built once, on first access, and opened with `Ativar`. While the reader is disabled
			// in config this returns null, and every later access checks the config again, so
			// enabling it afterwards creates the device at that point.
			if (acbrLcb == null && AppConfig.LeitorSerial.IsHabilita)
			{
				acbrLcb = new ACBrLCB();
				acbrLcb.Device.Porta = AppConfig.LeitorSerial.Porta;
				acbrLcb.Device.Baud = AppConfig.LeitorSerial.VelocidadePorta;
                acbrLcb.Device.ProcessMessages = true;
                acbrLcb.Ativar();
			};
			return acbrLcb;
        }

		private static ACBrBAL GetAcbrBal()
		{
			// Same lazy, config-gated creation as the reader, but the scale is only configured
			// here and never activated.
			if(acbrBal == null && AppConfig.Balanca.IsHabilita)
			{
				acbrBal = new ACBrBAL();
				acbrBal.Modelo = AppConfig.Balanca.Modelo;
				acbrBal.Device.Porta = AppConfig.Balanca.Porta;
				acbrBal.Device.Baud = AppConfig.Balanca.VelocidadePorta;
			};
			return acbrBal;
		}

		/// <summary>
		/// Captures the form's `Context` right after building it, so code that needs the UI thread
		/// can post through `Global.Context`.
		/// </summary>
		internal static void IniciarFrmMain(bool isLiberacaoSistemaChecada)
        {
			ChecarPreferenciaDeFonte();
			FrmMain = new FrmMain
			{
				IsLiberacaoSistemaChecada = isLiberacaoSistemaChecada
			};
			Context = FrmMain.Context;
		}

		private static void ChecarPreferenciaDeFonte()
		{
			// Copies the system font into the preferences only when one is configured and differs,
			// so an empty setting keeps the current preference.
			if (!string.IsNullOrEmpty(AppConfig.Sistema.Fonte) && AppConfig.Sistema.Fonte != AppConfig.Preferences.FontName)
			{
				AppConfig.Preferences.FontName = AppConfig.Sistema.Fonte;
			}
		}

        internal static void IniciarModoGourmetPedido()
        {
			ModoOperacaoTipo = SistemaModoOperacaoTipoEnum.GourmetPedido;
			FrmMain.AtualizarVisibilidadesDasTabs();
		}

		internal static void IniciarModoGourmetAtendimentoExpress()
		{
			ModoOperacaoTipo = SistemaModoOperacaoTipoEnum.GourmetAtendimentoExpress;
			FrmMain.AtualizarVisibilidadesDasTabs();
		}

		/// <summary>
		/// Besides switching tab visibility, this opens the admin menu tab and then starts the
		/// price lookup.
		/// </summary>
		internal static void IniciarModoConsultaPreco()
        {
			ModoOperacaoTipo = SistemaModoOperacaoTipoEnum.ConsultaPreco;
			FrmMain.AtualizarVisibilidadesDasTabs();
			FrmMain.TabControl.OpenTab<PanelMenuAdm>();
			FrmConsultaPreco.ConsultarPreco(true);

		}
	}
}
