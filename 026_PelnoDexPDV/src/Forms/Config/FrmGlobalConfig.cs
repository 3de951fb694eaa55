/*
 * Declares a modal settings dialog, derived from FrmDialogConfirm, whose fields are the controls
 * of a tabbed editor for system, sale, fuel station, restaurant, NFC-e, financial, pre-sale, PBM,
 * data, device, Scanntech and delivery options. Callers reach it through the static Configurar
 * method, which builds a new dialog, shows it modally over an owner window and reports whether the
 * user confirmed with OK. The constructor runs InitializeComponent before InitComponent. Besides
 * the controls, a few fields keep state for the life of one dialog: an ACBrLCB component, a
 * database-update flag, a boolean whose name ends in Old, and a fixed Brazilian Portuguese
 * culture.
 */
using Veltatec.Api.eCommerce.Client;
using Veltatec.Base;
using Veltatec.Base.Utils;

namespace PelnoDex.PDV.Forms.Config
{
    using ACBrFramework.LCB;
    using Veltatec.Base;
    using Veltatec.Business;
    using Veltatec.Domain.Contracts;
    using Veltatec.Integrator.Lib;
    using Veltatec.NFe.Impressao.WinForms;
    using Veltatec.NFe.Model;
    using Veltatec.Util.Lib.Windows.Controls;
    using MySql.Data.MySqlClient;
    using Npgsql;
    using PelnoDex.PDV.Business;
    using PelnoDex.PDV.Database;
    using PelnoDex.PDV.Gui.Forms;
    using PelnoDex.PDV.Model;
    using PelnoDex.PDV.Properties;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows.Forms;

    public partial class FrmGlobalConfig : FrmDialogConfirm
    {
        /// <summary>
        /// Has no initializer, so it is null until something assigns an ACBrLCB instance; any
        /// member that uses it has to handle that case or run after the assignment.
        /// </summary>
        private ACBrLCB acbrLcb;
        /// <summary>
        /// Each Configurar call creates a new form, so this flag always starts false for every
        /// dialog shown; the explicit false is the same value a bool field gets by default, and
        /// nothing carries it over from an earlier dialog.
        /// </summary>
        private bool isAtualizarBancoDados = false;
        /// <summary>
        /// Has no initializer, so it reads false until assigned; like the flag above, it lives only
        /// as long as the dialog instance that owns it.
        /// </summary>
        private bool isProdutoComQuantidadePendenteOld;
        /// <summary>
        /// None of the control fields from here on has an initializer, so each is null until
        /// InitializeComponent, the standard WinForms step the constructor runs first, creates and
        /// lays out the controls.
        /// </summary>
        private TabControl tabMain;
        private TabPage tabSistema;
        private TableLayoutPanel pnlSistema;
        private Label label38;
        private Label label13;
        private CheckBox chkSistemaTelaCheia;
        private ComboBox cmbSistemaTema;
        private ComboBox cmbSistemaPosicaoCupomNaTela;
        private CheckBox chkSistemaPesquisaTextoLivre;
        private TabPage tabVenda;
        private TableLayoutPanel pnlVenda;
        private CheckBox chkVendaDescontoPorProduto;
        private CheckBox chkVendaDescontoGeral;
        private CheckBox chkVendaAcrescimoGeral;
        private CheckBox chkVendaComCartaoSimplificada;
        private CheckBox chkVendaPermiteItemComEstoqueInsuficiente;
        private CheckBox chkVendaMostrarProdutoComEstoqueInsuficienteF9;
        private PTextBox txtVendaQtdeViasControleEntrega;
        private Label label24;
        private Label label8;
        private PTextBox txtVendaQtdeSegundosFecharResumo;
        private Label label9;
        private ComboBox cmbVendaCampoPrioridadePesquisaProduto;
        private PTextBox txtVendaTabelaPreco;
        private Label label23;
        private Label lblTabelaPrecoInfo;
        private PTextBox txtVendaPontoVenda;
        /// <summary>
        /// Readonly and fixed to CultureUtils.PT_BR, so any number or date formatted or parsed
        /// through this field follows that one culture whatever the machine's regional settings
        /// are, and it cannot be swapped after construction.
        /// </summary>
        private readonly CultureInfo culture = CultureUtils.PT_BR;
        private CheckBox chkVendaPermitirCancelamentoPagamento;
        private CheckBox chkVendaMostrarEstoqueAtualProdutoF9;
        private CheckBox chkVendaProdutoQuantidadePendente;
        private CheckBox chkVendaMostrarCodigoProdutoF9;
        private CheckBox chkVendaConsultarProdutoPorReferenciaF9;
        private CheckBox chkVendaPermitirCancelamentoSomenteUltimaVenda;
        private CheckBox chkVendaHabilitaChamadaPorSenha;
        private FlowLayoutPanel pnlVendaIdentificarConsumidor;
        private CheckBox chkVendaIdentificarConsumidor;
        private CheckBox chkVendaCpfNaNota;
        private CheckBox chkVendaIdentificarComprador;
        private CheckBox chkVendaIdentificarVendedor;
        private FlowLayoutPanel pnlVendaImprimirTitulosAbertoDplVenda;
        private CheckBox chkVendaImprimirTitulosAbertoDplVenda;
        private CheckBox chkVendaImprimirTitulosAbertoTotalDplVenda;
        private CheckBox chkVendaImprimirItensDplVenda;
        private CheckBox chkVendaImprimirDplVenda;
        private CheckBox chkVendaRequerSenhaSupervisorReimpressoesVenda;
        private CheckBox chkVendaMostrarPainelImpressoes;
        private CheckBox chkVendaRequerSenhaSupervisorCodigoOuEanNaoLocalizado;
        private CheckBox chkVendaConsultarProdutoPorLocalizacaoF9;
        private TabPage tabPosto;
        private TableLayoutPanel pnlPosto;
        private CheckBox chkAbastecimentoHabilita;
        private CheckBox chkAbastecimentoAutomatizado;
        private CheckBox chkAbastecimentoLeituraLocal;
        private CheckBox chkAbastecimentoRequerSenhaVendedorNaConclusao;
        private CheckBox chkAbastecimentoCalculaPrecoTotal;
        private TabPage tabRestaurante;
        private TableLayoutPanel pnlRestaurante;
        private CheckBox chkRestauranteHabilita;
        private CheckBox chkRestauranteMostrarConsultaTouchScreenF9;
        private CheckBox chkRestauranteRequerSenhaVendedorPedido;
        private CheckBox chkRestauranteImpressaoComandaPeloGestor;
        private CheckBox chkRestauranteSolicitarImpressaoComanda;
        private CheckBox chkRestauranteImprimirComandaAtendimento;
        private TableLayoutPanel pnlRestauranteGrupo;
        private PTextBox txtRestauranteCouvertArtistico;
        private PTextBox txtRestauranteTaxaGarcom;
        private PTextBox txtRestauranteGrupoObrigatorio;
        private Label lblRestauranteGrupoObrigatorio;
        private Label lblRestauranteTaxaGarcom;
        private Label lblRestauranteCouvertArtistico;
        private CheckBox chkRestauranteLocalizarComandaEntrarTelaVenda;
        private CheckBox chkRestauranteImprimirComandaVendaFastFood;
        private CheckBox chkRestauranteNaoMostrarFotoGrupoEProdutoNoGrid;
        private CheckBox chkRestauranteNaoInformarQuantidadePedido;
        private CheckBox chkRestauranteEnviarPedidoAutomaticamenteAtendimento;
        private TabPage tabNFCe;
        private TableLayoutPanel pnlNFCe;
        private Label label36;
        private Label label31;
        private Label label29;
        private PTextBox txtNfceSerie;
        private Label label26;
        private TableLayoutPanel pnlNfceCertificado;
        private PTextBox txtNfceCertificado;
        private Button btnNfceObterCertificadoSerialNumer;
        private Button btnNfceObterCertificadoArquivo;
        private Button btnNfceValidarCertificado;
        private TableLayoutPanel pnlNfceObterUltimoNumero;
        private Button btnNfceObterUltimoNumero;
        private PTextBox txtNfceUltimoNumero;
        private Label lblNfceUltimoNumeroInfo;
        private TableLayoutPanel pnlNfceCertificadoPin;
        private Button btnNfceObterPin;
        private PTextBox txtNfceCertificadoPin;
        private CheckBox chkNfceSolicitarImpressaoDanfe;
        private CheckBox chkNfceImprimirDetalheUmaLinhaDanfe;
        private CheckBox chkNfceImprimirDetalheUmaLinhaConcatenadaDanfe;
        private CheckBox chkNfcePermiteEmitirForaUf;
        private CheckBox chkNfcePermiteEmitirCnpj;
        private CheckBox chkNfceGravarLogRequisicaoReposta;
        private CheckBox chkNfeHabilita;
        private FlowLayoutPanel flowLayoutPanel5;
        private Label label10;
        private ComboBox cmbNfeImpressora;
        private PTextBox txtNfceLimiteMaxSemIdentificacao;
        private Label label25;
        private CheckBox chkNfceRequerResponsavelTecnico;
        private TabPage tabFinanceiro;
        private TableLayoutPanel pnlFinanceiro;
        private Label label4;
        private PTextBox txtFinanceiroLimiteMinimoEfetuarSangria;
        private CheckBox chkFinanceiroNaoAplicarRegrasEmCheque;
        private CheckBox chkFinanceiroRecebimentoImprimirDplRefatura;
        private CheckBox chkFinanceiroRecebimentoImprimirTitulosAbertoAposBaixa;
        private CheckBox chkFinanceiroRecebimentoHabilita;
        private Label label5;
        private PTextBox txtFinanceiroQtdeViasSangriaSuprimento;
        private CheckBox chkFinanceiroNaoImprimirMovRegistradoraConferenciaCega;
        private GroupBox gbRegistradoras;
        private TableLayoutPanel tableLayoutPanel4;
        private CheckedListBox chkListRegistradoras;
        private Button btnObterRegistradoras;
        private CheckBox chkFinanceiroImprimirTotaisVendaMovRegistradora;
        private CheckBox chkFinanceiroRecebimentoRequerSenhaSuperBaixaDpl;
        private CheckBox chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora;
        private TabPage tabPBMs;
        private TabPage tabDados;
        private TableLayoutPanel pnlSincroniaDados;
        private GroupBox groupSincroniaHorarios;
        private TableLayoutPanel pnlSincroniaHorarios;
        private Label label27;
        private CheckedListBox chkListSincroniaHorarios;
        private NumericUpDown txtToleranciaMinimaEntreHorarios;
        private GroupBox groupSincroniaCategoriaTabelas;
        private CheckedListBox chkListSincroniaCategoriasTabelas;
        private TableLayoutPanel pnlDados;
        private GroupBox groupWS;
        private TableLayoutPanel pnlWebService;
        private Label lblWsIp;
        private Button btnTestarServico;
        private Label lblWsDiretorioVirtual;
        private PTextBox txtWsIp;
        private TableLayoutPanel tableLayoutPanel5;
        private PTextBox txtWsPorta;
        private PTextBox txtWsDiretorioVirtual;
        private Label lblWsPorta;
        private GroupBox groupBD;
        private TableLayoutPanel pnlBD;
        private Label lblCaminhoBD;
        private FlowLayoutPanel flowLayoutPanel2;
        private Button btnAtualizarBanco;
        private Button btnReceberDadosBasicos;
        private TabPage tabDispositivos;
        private TableLayoutPanel pnlDispositivos;
        private GroupBox groupLeitorSerial;
        private TableLayoutPanel pnlLeitorSerial;
        private ComboBox cmbLeitorSerialVelocidadePorta;
        private ComboBox cmbLeitorSerialPorta;
        private Label label19;
        private Label label20;
        private CheckBox chkLeitorSerialHabilitar;
        private Button btnTestarLeitor;
        private CheckBox chkLeitorSerialValidaEan;
        private GroupBox groupBalanca;
        private TableLayoutPanel pnlBalanca;
        private ComboBox cmbBalancaVelocidadePorta;
        private ComboBox cmbBalancaPorta;
        private ComboBox cmbBalancaModelo;
        private Label label16;
        private Label label17;
        private Label label18;
        private Button btnTestarBalanca;
        private GroupBox groupGavetaDinheiro;
        private TableLayoutPanel pnlGavetaDinheiro;
        private Label label40;
        private ComboBox cmbGavetaPorta;
        private CheckBox chkGavetaComandaAbertura;
        private GroupBox groupTEF;
        private TableLayoutPanel pnlTef;
        private Label lblCliSiTefPorta;
        private Label lblCliSiTefNumeroTerminal;
        private ComboBox cmbTefTipo;
        private Label lbTefTipo;
        private Label lblCliSiTefIpServidor;
        private Label lblCliSiTefCodigoLoja;
        private PTextBox txtCliSiTefIpServidor;
        private PTextBox txtCliSiTefCodigoLoja;
        private PTextBox txtCliSiTefNumeroTerminal;
        private ComboBox cmbCliSiTefPinPadPorta;
        private TableLayoutPanel pnlPBMs;
        private GroupBox groupEPharma;
        private TableLayoutPanel pnlEPharma;
        private CheckBox chkEpharmaHabilitar;
        private Label lblEpharmaUrlProducao;
        private PTextBox txtEpharmaUrlProducao;
        private PTextBox txtEpharmaFtpImagens;
        private Label lblEpharmaFtpImagens;
        private Label lblEpharmaFtpLogin;
        private PTextBox txtEpharmaFtpLogin;
        private PTextBox txtEpharmaUrlHomologacao;
        private Label lblEpharmaUrlHomologacao;
        private Label lblEpharmaAmbiente;
        private FlowLayoutPanel pnlEpharmaAmbiente;
        private RadioButton radioEpharmaHomologacao;
        private RadioButton radioEpharmaProducao;
        private Label lblEpharmaFtpSenha;
        private PTextBox txtEpharmaFtpSenha;
        private CheckBox chkVendaConsultarProdutoPorMarcaF9;
        private CheckBox chkAbastecimentoRequerSenhaVendedorAoLancarItem;
        private TabPage tabScanntech;
        private TableLayoutPanel pnlScanntech;
        private Label lblScanntechCaixaId;
        private CheckBox chkScanntechHabilitar;
        private PTextBox txtScanntechCaixaId;
        private CheckBox chkVendaMostrarPrecoCustoProdutoF9;
        private GroupBox groupConfigGestor;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label32;
        private PTextBox txtConfigGestorId;
        private Label lblConfigGestorDescricao;
        private Button btnConfigGestorObter;
        private FlowLayoutPanel flowLayoutPanel7;
        private Button btnConfigGestorSalvar;
        private Label lblConfigGestorIp;
        private FlowLayoutPanel flowLayoutPanel8;
        private CheckBox chkNfceSolicitatIdentificacaoConsumidorNoLimiteMax;
        private Label label7;
        private PTextBox txtSistemaEmpresa;
        private CheckBox chkVendaPermiteAlterarVendedor;
        private ComboBox cmbNfceImpressora;
        private Label label11;
        private CheckBox chkVendaImprimirDemostrativoDescontos;
        private ComboBox cmbGavetaTipoImpressora;
        private PTextBox txtGavetaComando;
        private Label label15;
        private Label label12;
        private ComboBox cmbGavetaTipoComunicacao;
        private Label label33;
        private CheckBox chkVendaPermiteTrocoValeNoPagamentoDinheiro;
        private FlowLayoutPanel pnlAbastecimentoPermiteAterarEncerrante;
        private CheckBox chkAbastecimentoPermiteAterarEncerrante;
        private CheckBox chkAbastecimentoRequerSenhaSupervisorAoAterarEncerrante;
        private CheckBox chkVendaMostrarTrocoUltimaVenda;
        private Label lblTefNumeroVias;
        private PTextBox txtTefNumeroVias;
        private FlowLayoutPanel pnlVendaIdentificarVendedor;
        private CheckBox chkVendaIdentificarVendedorNaAberturaVenda;
        private CheckBox chkNfePermiteEmitirForaUf;
        private CheckBox chkVendaPermitePagamentoComCreditoClienteConsumidor;
        private FlowLayoutPanel pnlFinanceiroQtdeViasReciboDpl;
        private Label label1;
        private PTextBox txtFinanceiroQtdeViasReciboBaixaDpl;
        private CheckBox chkVendaRequerSenhaSupervisorAoInformarQtdeItemNaVenda;
        private Label lblRestauranteTaxaEntregaPercentual;
        private PTextBox txtRestauranteTaxaEntregaPercentual;
        private CheckBox chkFinanceiroRecebimentoIncluirDplRefaturaMovimentacaoRegistradora;
        private FlowLayoutPanel pnlVendaMostrarPainelImpressoes;
        private CheckBox chkVendaMostrarPainelImpressoesDocsFiscaisPrimeiro;
        private CheckBox chkCliSiTefQrCodeNaTela;
        private Label lblRestauranteTempoAtualizarComandas;
        private PTextBox txtRestauranteTempoAtualizarComandas;
        private CheckBox chkFinanceiroRecebimentoConfirmarImpressaoRecibo;
        private CheckBox chkRestauranteImprimirSenhaComanda;
        private TabPage tabPreVenda;
        private TableLayoutPanel pnlPreVenda;
        private CheckBox chkPreVendaHabilita;
        private CheckBox chkPreVendaUsarFaturamento;
        private FlowLayoutPanel pnlPreVendaPermiteAlterarFaturamento;
        private FlowLayoutPanel pnlPreVendaPermiteAlterarVendedor;
        private FlowLayoutPanel pnlPreVendaPermiteMesclar;
        private CheckBox chkPreVendaPermiteAlterarFaturamento;
        private CheckBox chkPreVendaRequerSenhaSupervisorAoAlterarFaturamento;
        private CheckBox chkPreVendaPermiteMesclar;
        private CheckBox chkPreVendaRequerSenhaSupervisorAoMesclar;
        private CheckBox chkPreVendaPermiteAlterarVendedor;
        private CheckBox chkPreVendaRequerSenhaSupervisorAoAlterarVendedor;
        private FlowLayoutPanel pnlPreVendaPermiteRetornarBalcao;
        private CheckBox chkPreVendaPermiteRetornarBalcao;
        private CheckBox chkPreVendaRequerSenhaSupervisorAoRetornarBalcao;
        private TableLayoutPanel tableLayoutPanel2;
        private Label lblRestauranteProdutoRefeicao;
        private PTextBox txtRestauranteProdutoRefeicao;
        private CheckBox chkVendaHabilitarConsultaF9;
        private GroupBox groupBiometria;
        private CheckBox chkBiometriaHabilitar;
        private Label lblSistemaFonte;
        private ComboBox cmbSistemaFonte;
        private PTextBox txtVendaQtdeSegundosFecharPainelImpressoes;
        private Label label3;
        private CheckBox chkVendaRequerSenhaAoCancelar;
        private CheckBox chkVendaRequerSenhaAoCancelarItem;
        private FlowLayoutPanel pnlVendaHabilitarConsultaF9;
        private CheckBox chkVendaRequerSenhaSupervisorAoConsultarF9;
        private CheckBox chkNfceCadastrarAtualizarClienteIdentificacao;
        private CheckBox chkFinanceiroPermitirVisualizacaoMovRegistradora;
        private Label lblRestauranteQuantidadeComandasGrid;
        private PTextBox txtRestauranteQuantidadeComandasGrid;
        private Label lblRestauranteQuantidadeProdutosGrid;
        private PTextBox txtRestauranteQuantidadeProdutosGrid;
        private CheckBox chkPreVendaPermiteEmitir;
        private FlowLayoutPanel pnlPreVendaPermiteAlterarItem;
        private CheckBox chkPreVendaPermiteAlterarItem;
        private CheckBox chkPreVendaRequerSenhaSupervisorAoAlterarItem;
        private CheckBox chkVendaPermiteTrocoPagamentoCartaoPos;
        private CheckBox chkCliSiTefColetarCpfPinpad;
        private FlowLayoutPanel pnlVendaIdentificarCanalVenda;
        private CheckBox chkVendaIdentificarCanalVenda;
        private CheckBox chkVendaIdentificarCanalVendaNaAberturaVenda;
        private CheckBox chkPreVendaMostrarFormaPagamentoNoGrid;
        private CheckBox chkBalancaObterPesoAutomaticamente;
        private Label lblRestauranteTaxaEntregaValor;
        private PTextBox txtRestauranteTaxaEntregaValor;
        private CheckBox chkPreVendaIdentificarComprador;
        private CheckBox chkNfceValidarXml;
        private CheckBox chkFinanceiroRecebimentoPermitirVisualizacaoRecibo;
        private CheckBox chkRestauranteNaoMostrarValorTotalNoGridComandas;
        private CheckBox chkNfceChecarPendencias;
        private FlowLayoutPanel flowLayoutPanel1;
        private Label lblNfceQtdeDiasBloqueioAntesEncerrarMes;
        private PTextBox txtNfceQtdeDiasBloqueioAntesEncerrarMes;
        private TabPage tabDelivery;
        private TableLayoutPanel pnlZeDelivery;
        private CheckBox chkZeDeliveryHabilitar;
        private Label lblZeDeliveryTempoAtualizarPedidos;
        private PTextBox txtZeDeliveryTempoAtualizarPedidos;
        private PTextBox txtRestauranteProdutoSobremesa;
        private Label lblRestauranteProdutoSobremesa;
        private CheckBox chkRestauranteAutoFinaliarAtendimentoExpress;
        private CheckBox chkNfceMostrarMotivoRejeicaoSefaz;
        private CheckBox chkCliSiTefVerificarPinpad;
        private FlowLayoutPanel pnlFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora;
        private CheckBox chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradoraTotais;
        private Label lblZeDeliveryImpressora;
        private ComboBox cmbZeDeliveryImpressora;
        private FlowLayoutPanel pnlNfceImpressora;
        private CheckBox cmbNfceImpressoraFormularioContinuo;
        private Label lblZeDeliveryQtdeViasPedido;
        private PTextBox txtZeDeliveryQtdeViasPedido;
        private CheckBox chkNfceGerarOperacaoEntregaDomicilio;
        private CheckBox chkVendaRequerNrAutorizacaoPagamentoCartaoPos;
        private CheckBox chkVendaValidarCnpjRedeCartao;
        private TableLayoutPanel pnlDelivery;
        private GroupBox groupZeDelivery;
        private GroupBox groupVipCommerce;
        private TableLayoutPanel pnlVipCommerce;
        private CheckBox chkVipCommerceHabilitar;
        private Label lblVipCommerceTempoAtualizarPedidos;
        private PTextBox txtVipCommerceTempoAtualizarPedidos;

        /// <summary>
        /// Returns true only when ShowDialog reports DialogResult.OK; Cancel, closing the window or
        /// any other result gives false. Because a new instance is built on every call, nothing
        /// typed in one dialog survives into the next one except what the form itself saves.
        /// ShowDialog blocks the calling thread until the dialog closes, so the result is known
        /// when the method returns.
        /// </summary>
        public static bool Configurar(IWin32Window owner)
        {
            // The using block disposes the form as soon as the result is read, which matters
            // because a form shown with ShowDialog is hidden rather than disposed when it closes;
            // without it, the form and every control it holds would stay alive until collected.
            using (FrmGlobalConfig dialog = new FrmGlobalConfig())
            {
                // The comparison is evaluated before the using block ends, so the returned bool is
                // fixed before Dispose runs, and no member of the disposed form is touched
                // afterward.
                return dialog.ShowDialog(owner) == DialogResult.OK;
            }
        }

        /// <summary>
        /// Starts null; in the WinForms designer pattern this container holds the non-visual
        /// components that must be disposed together with the form.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Parameterless, which lets Configurar build the dialog with no arguments; all setup runs
        /// here, so a dialog is fully prepared before ShowDialog displays it.
        /// </summary>
        public FrmGlobalConfig()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so any work it does on the control fields finds
            // created controls rather than nulls; swapping the two calls would leave those fields
            // null at that point.
            InitComponent();
        }
    }
}
