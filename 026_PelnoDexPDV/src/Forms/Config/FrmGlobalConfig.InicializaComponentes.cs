/*
 * Creates the controls for a twelve-tab settings dialog and lays out the first tabs.
 */
using PelnoDex.PDV.Gui.Forms;

namespace PelnoDex.PDV.Forms.Config
{
	public partial class FrmGlobalConfig : FrmDialogConfirm
	{
		/// <summary>
		/// All controls are created and their layout suspended before any property is set; the five
		/// part methods continue the setup.
		/// </summary>
		private void InitializeComponent()
		{
            this.tabMain = new System.Windows.Forms.TabControl();
            this.tabSistema = new System.Windows.Forms.TabPage();
            this.pnlSistema = new System.Windows.Forms.TableLayoutPanel();
            this.lblSistemaFonte = new System.Windows.Forms.Label();
            this.label38 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.chkSistemaTelaCheia = new System.Windows.Forms.CheckBox();
            this.cmbSistemaTema = new System.Windows.Forms.ComboBox();
            this.cmbSistemaPosicaoCupomNaTela = new System.Windows.Forms.ComboBox();
            this.chkSistemaPesquisaTextoLivre = new System.Windows.Forms.CheckBox();
            this.cmbSistemaFonte = new System.Windows.Forms.ComboBox();
            this.tabDados = new System.Windows.Forms.TabPage();
            this.pnlDados = new System.Windows.Forms.TableLayoutPanel();
            this.pnlSincroniaDados = new System.Windows.Forms.TableLayoutPanel();
            this.groupSincroniaHorarios = new System.Windows.Forms.GroupBox();
            this.pnlSincroniaHorarios = new System.Windows.Forms.TableLayoutPanel();
            this.label27 = new System.Windows.Forms.Label();
            this.chkListSincroniaHorarios = new System.Windows.Forms.CheckedListBox();
            this.txtToleranciaMinimaEntreHorarios = new System.Windows.Forms.NumericUpDown();
            this.groupSincroniaCategoriaTabelas = new System.Windows.Forms.GroupBox();
            this.chkListSincroniaCategoriasTabelas = new System.Windows.Forms.CheckedListBox();
            this.groupWS = new System.Windows.Forms.GroupBox();
            this.pnlWebService = new System.Windows.Forms.TableLayoutPanel();
            this.lblWsIp = new System.Windows.Forms.Label();
            this.btnTestarServico = new System.Windows.Forms.Button();
            this.lblWsDiretorioVirtual = new System.Windows.Forms.Label();
            this.txtWsIp = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.txtWsPorta = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtWsDiretorioVirtual = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblWsPorta = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.txtSistemaEmpresa = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.groupBD = new System.Windows.Forms.GroupBox();
            this.pnlBD = new System.Windows.Forms.TableLayoutPanel();
            this.lblCaminhoBD = new System.Windows.Forms.Label();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.btnAtualizarBanco = new System.Windows.Forms.Button();
            this.btnReceberDadosBasicos = new System.Windows.Forms.Button();
            this.groupConfigGestor = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label32 = new System.Windows.Forms.Label();
            this.txtConfigGestorId = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.flowLayoutPanel7 = new System.Windows.Forms.FlowLayoutPanel();
            this.btnConfigGestorObter = new System.Windows.Forms.Button();
            this.btnConfigGestorSalvar = new System.Windows.Forms.Button();
            this.lblConfigGestorDescricao = new System.Windows.Forms.Label();
            this.lblConfigGestorIp = new System.Windows.Forms.Label();
            this.tabVenda = new System.Windows.Forms.TabPage();
            this.pnlVenda = new System.Windows.Forms.TableLayoutPanel();
            this.chkVendaDescontoGeral = new System.Windows.Forms.CheckBox();
            this.chkVendaRequerSenhaSupervisorReimpressoesVenda = new System.Windows.Forms.CheckBox();
            this.chkVendaRequerSenhaSupervisorAoInformarQtdeItemNaVenda = new System.Windows.Forms.CheckBox();
            this.chkVendaMostrarTrocoUltimaVenda = new System.Windows.Forms.CheckBox();
            this.chkVendaRequerSenhaSupervisorCodigoOuEanNaoLocalizado = new System.Windows.Forms.CheckBox();
            this.pnlVendaMostrarPainelImpressoes = new System.Windows.Forms.FlowLayoutPanel();
            this.chkVendaMostrarPainelImpressoes = new System.Windows.Forms.CheckBox();
            this.chkVendaMostrarPainelImpressoesDocsFiscaisPrimeiro = new System.Windows.Forms.CheckBox();
            this.chkVendaConsultarProdutoPorMarcaF9 = new System.Windows.Forms.CheckBox();
            this.chkVendaConsultarProdutoPorLocalizacaoF9 = new System.Windows.Forms.CheckBox();
            this.chkVendaConsultarProdutoPorReferenciaF9 = new System.Windows.Forms.CheckBox();
            this.chkVendaMostrarPrecoCustoProdutoF9 = new System.Windows.Forms.CheckBox();
            this.chkVendaMostrarCodigoProdutoF9 = new System.Windows.Forms.CheckBox();
            this.chkVendaProdutoQuantidadePendente = new System.Windows.Forms.CheckBox();
            this.chkVendaComCartaoSimplificada = new System.Windows.Forms.CheckBox();
            this.chkVendaPermiteItemComEstoqueInsuficiente = new System.Windows.Forms.CheckBox();
            this.chkVendaPermitirCancelamentoSomenteUltimaVenda = new System.Windows.Forms.CheckBox();
            this.chkVendaPermiteTrocoValeNoPagamentoDinheiro = new System.Windows.Forms.CheckBox();
            this.chkVendaPermitePagamentoComCreditoClienteConsumidor = new System.Windows.Forms.CheckBox();
            this.chkVendaPermitirCancelamentoPagamento = new System.Windows.Forms.CheckBox();
            this.chkVendaPermiteAlterarVendedor = new System.Windows.Forms.CheckBox();
            this.chkVendaAcrescimoGeral = new System.Windows.Forms.CheckBox();
            this.chkVendaImprimirDemostrativoDescontos = new System.Windows.Forms.CheckBox();
            this.chkVendaDescontoPorProduto = new System.Windows.Forms.CheckBox();
            this.pnlVendaIdentificarVendedor = new System.Windows.Forms.FlowLayoutPanel();
            this.chkVendaIdentificarVendedor = new System.Windows.Forms.CheckBox();
            this.chkVendaIdentificarVendedorNaAberturaVenda = new System.Windows.Forms.CheckBox();
            this.chkVendaIdentificarComprador = new System.Windows.Forms.CheckBox();
            this.pnlVendaIdentificarConsumidor = new System.Windows.Forms.FlowLayoutPanel();
            this.chkVendaIdentificarConsumidor = new System.Windows.Forms.CheckBox();
            this.chkVendaCpfNaNota = new System.Windows.Forms.CheckBox();
            this.chkVendaHabilitaChamadaPorSenha = new System.Windows.Forms.CheckBox();
            this.chkVendaImprimirDplVenda = new System.Windows.Forms.CheckBox();
            this.chkVendaImprimirItensDplVenda = new System.Windows.Forms.CheckBox();
            this.pnlVendaImprimirTitulosAbertoDplVenda = new System.Windows.Forms.FlowLayoutPanel();
            this.chkVendaImprimirTitulosAbertoDplVenda = new System.Windows.Forms.CheckBox();
            this.chkVendaImprimirTitulosAbertoTotalDplVenda = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.cmbVendaCampoPrioridadePesquisaProduto = new System.Windows.Forms.ComboBox();
            this.label23 = new System.Windows.Forms.Label();
            this.txtVendaQtdeViasControleEntrega = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.label24 = new System.Windows.Forms.Label();
            this.txtVendaQtdeSegundosFecharResumo = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.txtVendaPontoVenda = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txtVendaTabelaPreco = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblTabelaPrecoInfo = new System.Windows.Forms.Label();
            this.txtVendaQtdeSegundosFecharPainelImpressoes = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.chkVendaMostrarEstoqueAtualProdutoF9 = new System.Windows.Forms.CheckBox();
            this.chkVendaMostrarProdutoComEstoqueInsuficienteF9 = new System.Windows.Forms.CheckBox();
            this.chkVendaRequerSenhaAoCancelar = new System.Windows.Forms.CheckBox();
            this.chkVendaRequerSenhaAoCancelarItem = new System.Windows.Forms.CheckBox();
            this.pnlVendaHabilitarConsultaF9 = new System.Windows.Forms.FlowLayoutPanel();
            this.chkVendaHabilitarConsultaF9 = new System.Windows.Forms.CheckBox();
            this.chkVendaRequerSenhaSupervisorAoConsultarF9 = new System.Windows.Forms.CheckBox();
            this.chkVendaPermiteTrocoPagamentoCartaoPos = new System.Windows.Forms.CheckBox();
            this.pnlVendaIdentificarCanalVenda = new System.Windows.Forms.FlowLayoutPanel();
            this.chkVendaIdentificarCanalVenda = new System.Windows.Forms.CheckBox();
            this.chkVendaIdentificarCanalVendaNaAberturaVenda = new System.Windows.Forms.CheckBox();
            this.chkVendaRequerNrAutorizacaoPagamentoCartaoPos = new System.Windows.Forms.CheckBox();
            this.chkVendaValidarCnpjRedeCartao = new System.Windows.Forms.CheckBox();
            this.tabPreVenda = new System.Windows.Forms.TabPage();
            this.pnlPreVenda = new System.Windows.Forms.TableLayoutPanel();
            this.chkPreVendaIdentificarComprador = new System.Windows.Forms.CheckBox();
            this.chkPreVendaMostrarFormaPagamentoNoGrid = new System.Windows.Forms.CheckBox();
            this.pnlPreVendaPermiteAlterarItem = new System.Windows.Forms.FlowLayoutPanel();
            this.chkPreVendaPermiteAlterarItem = new System.Windows.Forms.CheckBox();
            this.chkPreVendaRequerSenhaSupervisorAoAlterarItem = new System.Windows.Forms.CheckBox();
            this.pnlPreVendaPermiteMesclar = new System.Windows.Forms.FlowLayoutPanel();
            this.chkPreVendaPermiteMesclar = new System.Windows.Forms.CheckBox();
            this.chkPreVendaRequerSenhaSupervisorAoMesclar = new System.Windows.Forms.CheckBox();
            this.pnlPreVendaPermiteAlterarVendedor = new System.Windows.Forms.FlowLayoutPanel();
            this.chkPreVendaPermiteAlterarVendedor = new System.Windows.Forms.CheckBox();
            this.chkPreVendaRequerSenhaSupervisorAoAlterarVendedor = new System.Windows.Forms.CheckBox();
            this.chkPreVendaHabilita = new System.Windows.Forms.CheckBox();
            this.chkPreVendaUsarFaturamento = new System.Windows.Forms.CheckBox();
            this.pnlPreVendaPermiteAlterarFaturamento = new System.Windows.Forms.FlowLayoutPanel();
            this.chkPreVendaPermiteAlterarFaturamento = new System.Windows.Forms.CheckBox();
            this.chkPreVendaRequerSenhaSupervisorAoAlterarFaturamento = new System.Windows.Forms.CheckBox();
            this.pnlPreVendaPermiteRetornarBalcao = new System.Windows.Forms.FlowLayoutPanel();
            this.chkPreVendaPermiteRetornarBalcao = new System.Windows.Forms.CheckBox();
            this.chkPreVendaRequerSenhaSupervisorAoRetornarBalcao = new System.Windows.Forms.CheckBox();
            this.chkPreVendaPermiteEmitir = new System.Windows.Forms.CheckBox();
            this.tabPosto = new System.Windows.Forms.TabPage();
            this.pnlPosto = new System.Windows.Forms.TableLayoutPanel();
            this.chkAbastecimentoHabilita = new System.Windows.Forms.CheckBox();
            this.chkAbastecimentoAutomatizado = new System.Windows.Forms.CheckBox();
            this.chkAbastecimentoRequerSenhaVendedorNaConclusao = new System.Windows.Forms.CheckBox();
            this.chkAbastecimentoCalculaPrecoTotal = new System.Windows.Forms.CheckBox();
            this.pnlAbastecimentoPermiteAterarEncerrante = new System.Windows.Forms.FlowLayoutPanel();
            this.chkAbastecimentoPermiteAterarEncerrante = new System.Windows.Forms.CheckBox();
            this.chkAbastecimentoRequerSenhaSupervisorAoAterarEncerrante = new System.Windows.Forms.CheckBox();
            this.chkAbastecimentoLeituraLocal = new System.Windows.Forms.CheckBox();
            this.chkAbastecimentoRequerSenhaVendedorAoLancarItem = new System.Windows.Forms.CheckBox();
            this.tabRestaurante = new System.Windows.Forms.TabPage();
            this.pnlRestaurante = new System.Windows.Forms.TableLayoutPanel();
            this.chkRestauranteHabilita = new System.Windows.Forms.CheckBox();
            this.chkRestauranteMostrarConsultaTouchScreenF9 = new System.Windows.Forms.CheckBox();
            this.chkRestauranteRequerSenhaVendedorPedido = new System.Windows.Forms.CheckBox();
            this.chkRestauranteImpressaoComandaPeloGestor = new System.Windows.Forms.CheckBox();
            this.chkRestauranteSolicitarImpressaoComanda = new System.Windows.Forms.CheckBox();
            this.chkRestauranteImprimirComandaAtendimento = new System.Windows.Forms.CheckBox();
            this.pnlRestauranteGrupo = new System.Windows.Forms.TableLayoutPanel();
            this.txtRestauranteProdutoSobremesa = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblRestauranteProdutoSobremesa = new System.Windows.Forms.Label();
            this.txtRestauranteTaxaEntregaValor = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblRestauranteTaxaEntregaValor = new System.Windows.Forms.Label();
            this.txtRestauranteQuantidadeProdutosGrid = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtRestauranteQuantidadeComandasGrid = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblRestauranteTempoAtualizarComandas = new System.Windows.Forms.Label();
            this.lblRestauranteTaxaEntregaPercentual = new System.Windows.Forms.Label();
            this.txtRestauranteCouvertArtistico = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtRestauranteTaxaGarcom = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtRestauranteGrupoObrigatorio = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblRestauranteGrupoObrigatorio = new System.Windows.Forms.Label();
            this.lblRestauranteTaxaGarcom = new System.Windows.Forms.Label();
            this.lblRestauranteCouvertArtistico = new System.Windows.Forms.Label();
            this.txtRestauranteTaxaEntregaPercentual = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtRestauranteTempoAtualizarComandas = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblRestauranteProdutoRefeicao = new System.Windows.Forms.Label();
            this.txtRestauranteProdutoRefeicao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblRestauranteQuantidadeComandasGrid = new System.Windows.Forms.Label();
            this.lblRestauranteQuantidadeProdutosGrid = new System.Windows.Forms.Label();
            this.chkRestauranteLocalizarComandaEntrarTelaVenda = new System.Windows.Forms.CheckBox();
            this.chkRestauranteImprimirComandaVendaFastFood = new System.Windows.Forms.CheckBox();
            this.chkRestauranteNaoMostrarFotoGrupoEProdutoNoGrid = new System.Windows.Forms.CheckBox();
            this.chkRestauranteEnviarPedidoAutomaticamenteAtendimento = new System.Windows.Forms.CheckBox();
            this.chkRestauranteNaoInformarQuantidadePedido = new System.Windows.Forms.CheckBox();
            this.chkRestauranteImprimirSenhaComanda = new System.Windows.Forms.CheckBox();
            this.chkRestauranteNaoMostrarValorTotalNoGridComandas = new System.Windows.Forms.CheckBox();
            this.chkRestauranteAutoFinaliarAtendimentoExpress = new System.Windows.Forms.CheckBox();
            this.tabNFCe = new System.Windows.Forms.TabPage();
            this.pnlNFCe = new System.Windows.Forms.TableLayoutPanel();
            this.chkNfeHabilita = new System.Windows.Forms.CheckBox();
            this.label11 = new System.Windows.Forms.Label();
            this.flowLayoutPanel5 = new System.Windows.Forms.FlowLayoutPanel();
            this.label10 = new System.Windows.Forms.Label();
            this.cmbNfeImpressora = new System.Windows.Forms.ComboBox();
            this.label36 = new System.Windows.Forms.Label();
            this.label31 = new System.Windows.Forms.Label();
            this.label29 = new System.Windows.Forms.Label();
            this.txtNfceSerie = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.label26 = new System.Windows.Forms.Label();
            this.pnlNfceCertificado = new System.Windows.Forms.TableLayoutPanel();
            this.txtNfceCertificado = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.btnNfceObterCertificadoSerialNumer = new System.Windows.Forms.Button();
            this.btnNfceObterCertificadoArquivo = new System.Windows.Forms.Button();
            this.btnNfceValidarCertificado = new System.Windows.Forms.Button();
            this.pnlNfceObterUltimoNumero = new System.Windows.Forms.TableLayoutPanel();
            this.btnNfceObterUltimoNumero = new System.Windows.Forms.Button();
            this.txtNfceUltimoNumero = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblNfceUltimoNumeroInfo = new System.Windows.Forms.Label();
            this.pnlNfceCertificadoPin = new System.Windows.Forms.TableLayoutPanel();
            this.btnNfceObterPin = new System.Windows.Forms.Button();
            this.txtNfceCertificadoPin = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.chkNfceSolicitarImpressaoDanfe = new System.Windows.Forms.CheckBox();
            this.chkNfceImprimirDetalheUmaLinhaDanfe = new System.Windows.Forms.CheckBox();
            this.chkNfceImprimirDetalheUmaLinhaConcatenadaDanfe = new System.Windows.Forms.CheckBox();
            this.chkNfcePermiteEmitirForaUf = new System.Windows.Forms.CheckBox();
            this.label25 = new System.Windows.Forms.Label();
            this.chkNfceRequerResponsavelTecnico = new System.Windows.Forms.CheckBox();
            this.flowLayoutPanel8 = new System.Windows.Forms.FlowLayoutPanel();
            this.txtNfceLimiteMaxSemIdentificacao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.chkNfceSolicitatIdentificacaoConsumidorNoLimiteMax = new System.Windows.Forms.CheckBox();
            this.chkNfcePermiteEmitirCnpj = new System.Windows.Forms.CheckBox();
            this.chkNfePermiteEmitirForaUf = new System.Windows.Forms.CheckBox();
            this.chkNfceGravarLogRequisicaoReposta = new System.Windows.Forms.CheckBox();
            this.chkNfceCadastrarAtualizarClienteIdentificacao = new System.Windows.Forms.CheckBox();
            this.chkNfceValidarXml = new System.Windows.Forms.CheckBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.chkNfceChecarPendencias = new System.Windows.Forms.CheckBox();
            this.lblNfceQtdeDiasBloqueioAntesEncerrarMes = new System.Windows.Forms.Label();
            this.txtNfceQtdeDiasBloqueioAntesEncerrarMes = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.chkNfceMostrarMotivoRejeicaoSefaz = new System.Windows.Forms.CheckBox();
            this.pnlNfceImpressora = new System.Windows.Forms.FlowLayoutPanel();
            this.cmbNfceImpressora = new System.Windows.Forms.ComboBox();
            this.cmbNfceImpressoraFormularioContinuo = new System.Windows.Forms.CheckBox();
            this.chkNfceGerarOperacaoEntregaDomicilio = new System.Windows.Forms.CheckBox();
            this.tabFinanceiro = new System.Windows.Forms.TabPage();
            this.pnlFinanceiro = new System.Windows.Forms.TableLayoutPanel();
            this.label4 = new System.Windows.Forms.Label();
            this.txtFinanceiroLimiteMinimoEfetuarSangria = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.pnlFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora = new System.Windows.Forms.FlowLayoutPanel();
            this.chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora = new System.Windows.Forms.CheckBox();
            this.chkFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradoraTotais = new System.Windows.Forms.CheckBox();
            this.chkFinanceiroNaoAplicarRegrasEmCheque = new System.Windows.Forms.CheckBox();
            this.chkFinanceiroRecebimentoImprimirDplRefatura = new System.Windows.Forms.CheckBox();
            this.chkFinanceiroRecebimentoImprimirTitulosAbertoAposBaixa = new System.Windows.Forms.CheckBox();
            this.chkFinanceiroRecebimentoHabilita = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtFinanceiroQtdeViasSangriaSuprimento = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.chkFinanceiroNaoImprimirMovRegistradoraConferenciaCega = new System.Windows.Forms.CheckBox();
            this.gbRegistradoras = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.chkListRegistradoras = new System.Windows.Forms.CheckedListBox();
            this.btnObterRegistradoras = new System.Windows.Forms.Button();
            this.chkFinanceiroImprimirTotaisVendaMovRegistradora = new System.Windows.Forms.CheckBox();
            this.chkFinanceiroRecebimentoRequerSenhaSuperBaixaDpl = new System.Windows.Forms.CheckBox();
            this.pnlFinanceiroQtdeViasReciboDpl = new System.Windows.Forms.FlowLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.txtFinanceiroQtdeViasReciboBaixaDpl = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.chkFinanceiroRecebimentoIncluirDplRefaturaMovimentacaoRegistradora = new System.Windows.Forms.CheckBox();
            this.chkFinanceiroRecebimentoConfirmarImpressaoRecibo = new System.Windows.Forms.CheckBox();
            this.chkFinanceiroPermitirVisualizacaoMovRegistradora = new System.Windows.Forms.CheckBox();
            this.chkFinanceiroRecebimentoPermitirVisualizacaoRecibo = new System.Windows.Forms.CheckBox();
            this.tabDispositivos = new System.Windows.Forms.TabPage();
            this.pnlDispositivos = new System.Windows.Forms.TableLayoutPanel();
            this.groupLeitorSerial = new System.Windows.Forms.GroupBox();
            this.pnlLeitorSerial = new System.Windows.Forms.TableLayoutPanel();
            this.cmbLeitorSerialVelocidadePorta = new System.Windows.Forms.ComboBox();
            this.cmbLeitorSerialPorta = new System.Windows.Forms.ComboBox();
            this.label19 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.chkLeitorSerialHabilitar = new System.Windows.Forms.CheckBox();
            this.btnTestarLeitor = new System.Windows.Forms.Button();
            this.chkLeitorSerialValidaEan = new System.Windows.Forms.CheckBox();
            this.groupBalanca = new System.Windows.Forms.GroupBox();
            this.pnlBalanca = new System.Windows.Forms.TableLayoutPanel();
            this.cmbBalancaVelocidadePorta = new System.Windows.Forms.ComboBox();
            this.cmbBalancaPorta = new System.Windows.Forms.ComboBox();
            this.cmbBalancaModelo = new System.Windows.Forms.ComboBox();
            this.label16 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.btnTestarBalanca = new System.Windows.Forms.Button();
            this.chkBalancaObterPesoAutomaticamente = new System.Windows.Forms.CheckBox();
            this.groupGavetaDinheiro = new System.Windows.Forms.GroupBox();
            this.pnlGavetaDinheiro = new System.Windows.Forms.TableLayoutPanel();
            this.label12 = new System.Windows.Forms.Label();
            this.cmbGavetaTipoComunicacao = new System.Windows.Forms.ComboBox();
            this.label33 = new System.Windows.Forms.Label();
            this.txtGavetaComando = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.cmbGavetaTipoImpressora = new System.Windows.Forms.ComboBox();
            this.label40 = new System.Windows.Forms.Label();
            this.cmbGavetaPorta = new System.Windows.Forms.ComboBox();
            this.chkGavetaComandaAbertura = new System.Windows.Forms.CheckBox();
            this.groupTEF = new System.Windows.Forms.GroupBox();
            this.pnlTef = new System.Windows.Forms.TableLayoutPanel();
            this.txtTefNumeroVias = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblCliSiTefPorta = new System.Windows.Forms.Label();
            this.lblCliSiTefNumeroTerminal = new System.Windows.Forms.Label();
            this.cmbTefTipo = new System.Windows.Forms.ComboBox();
            this.lbTefTipo = new System.Windows.Forms.Label();
            this.lblCliSiTefIpServidor = new System.Windows.Forms.Label();
            this.lblCliSiTefCodigoLoja = new System.Windows.Forms.Label();
            this.txtCliSiTefIpServidor = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtCliSiTefCodigoLoja = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtCliSiTefNumeroTerminal = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.cmbCliSiTefPinPadPorta = new System.Windows.Forms.ComboBox();
            this.lblTefNumeroVias = new System.Windows.Forms.Label();
            this.chkCliSiTefQrCodeNaTela = new System.Windows.Forms.CheckBox();
            this.chkCliSiTefColetarCpfPinpad = new System.Windows.Forms.CheckBox();
            this.chkCliSiTefVerificarPinpad = new System.Windows.Forms.CheckBox();
            this.groupBiometria = new System.Windows.Forms.GroupBox();
            this.chkBiometriaHabilitar = new System.Windows.Forms.CheckBox();
            this.tabPBMs = new System.Windows.Forms.TabPage();
            this.pnlPBMs = new System.Windows.Forms.TableLayoutPanel();
            this.groupEPharma = new System.Windows.Forms.GroupBox();
            this.pnlEPharma = new System.Windows.Forms.TableLayoutPanel();
            this.txtEpharmaFtpLogin = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtEpharmaFtpImagens = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.txtEpharmaUrlProducao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblEpharmaFtpLogin = new System.Windows.Forms.Label();
            this.lblEpharmaFtpImagens = new System.Windows.Forms.Label();
            this.chkEpharmaHabilitar = new System.Windows.Forms.CheckBox();
            this.lblEpharmaUrlProducao = new System.Windows.Forms.Label();
            this.lblEpharmaUrlHomologacao = new System.Windows.Forms.Label();
            this.lblEpharmaAmbiente = new System.Windows.Forms.Label();
            this.pnlEpharmaAmbiente = new System.Windows.Forms.FlowLayoutPanel();
            this.radioEpharmaHomologacao = new System.Windows.Forms.RadioButton();
            this.radioEpharmaProducao = new System.Windows.Forms.RadioButton();
            this.txtEpharmaUrlHomologacao = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblEpharmaFtpSenha = new System.Windows.Forms.Label();
            this.txtEpharmaFtpSenha = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.tabScanntech = new System.Windows.Forms.TabPage();
            this.pnlScanntech = new System.Windows.Forms.TableLayoutPanel();
            this.txtScanntechCaixaId = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblScanntechCaixaId = new System.Windows.Forms.Label();
            this.chkScanntechHabilitar = new System.Windows.Forms.CheckBox();
            this.tabDelivery = new System.Windows.Forms.TabPage();
            this.pnlDelivery = new System.Windows.Forms.TableLayoutPanel();
            this.groupZeDelivery = new System.Windows.Forms.GroupBox();
            this.pnlZeDelivery = new System.Windows.Forms.TableLayoutPanel();
            this.chkZeDeliveryHabilitar = new System.Windows.Forms.CheckBox();
            this.lblZeDeliveryTempoAtualizarPedidos = new System.Windows.Forms.Label();
            this.txtZeDeliveryTempoAtualizarPedidos = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.lblZeDeliveryImpressora = new System.Windows.Forms.Label();
            this.cmbZeDeliveryImpressora = new System.Windows.Forms.ComboBox();
            this.lblZeDeliveryQtdeViasPedido = new System.Windows.Forms.Label();
            this.txtZeDeliveryQtdeViasPedido = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.groupVipCommerce = new System.Windows.Forms.GroupBox();
            this.pnlVipCommerce = new System.Windows.Forms.TableLayoutPanel();
            this.chkVipCommerceHabilitar = new System.Windows.Forms.CheckBox();
            this.lblVipCommerceTempoAtualizarPedidos = new System.Windows.Forms.Label();
            this.txtVipCommerceTempoAtualizarPedidos = new Veltatec.Util.Lib.Windows.Controls.PTextBox();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.tabMain.SuspendLayout();
            this.tabSistema.SuspendLayout();
            this.pnlSistema.SuspendLayout();
            this.tabDados.SuspendLayout();
            this.pnlDados.SuspendLayout();
            this.pnlSincroniaDados.SuspendLayout();
            this.groupSincroniaHorarios.SuspendLayout();
            this.pnlSincroniaHorarios.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtToleranciaMinimaEntreHorarios)).BeginInit();
            this.groupSincroniaCategoriaTabelas.SuspendLayout();
            this.groupWS.SuspendLayout();
            this.pnlWebService.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.groupBD.SuspendLayout();
            this.pnlBD.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.groupConfigGestor.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel7.SuspendLayout();
            this.tabVenda.SuspendLayout();
            this.pnlVenda.SuspendLayout();
            this.pnlVendaMostrarPainelImpressoes.SuspendLayout();
            this.pnlVendaIdentificarVendedor.SuspendLayout();
            this.pnlVendaIdentificarConsumidor.SuspendLayout();
            this.pnlVendaImprimirTitulosAbertoDplVenda.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.pnlVendaHabilitarConsultaF9.SuspendLayout();
            this.pnlVendaIdentificarCanalVenda.SuspendLayout();
            this.tabPreVenda.SuspendLayout();
            this.pnlPreVenda.SuspendLayout();
            this.pnlPreVendaPermiteAlterarItem.SuspendLayout();
            this.pnlPreVendaPermiteMesclar.SuspendLayout();
            this.pnlPreVendaPermiteAlterarVendedor.SuspendLayout();
            this.pnlPreVendaPermiteAlterarFaturamento.SuspendLayout();
            this.pnlPreVendaPermiteRetornarBalcao.SuspendLayout();
            this.tabPosto.SuspendLayout();
            this.pnlPosto.SuspendLayout();
            this.pnlAbastecimentoPermiteAterarEncerrante.SuspendLayout();
            this.tabRestaurante.SuspendLayout();
            this.pnlRestaurante.SuspendLayout();
            this.pnlRestauranteGrupo.SuspendLayout();
            this.tabNFCe.SuspendLayout();
            this.pnlNFCe.SuspendLayout();
            this.flowLayoutPanel5.SuspendLayout();
            this.pnlNfceCertificado.SuspendLayout();
            this.pnlNfceObterUltimoNumero.SuspendLayout();
            this.pnlNfceCertificadoPin.SuspendLayout();
            this.flowLayoutPanel8.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.pnlNfceImpressora.SuspendLayout();
            this.tabFinanceiro.SuspendLayout();
            this.pnlFinanceiro.SuspendLayout();
            this.pnlFinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora.SuspendLayout();
            this.gbRegistradoras.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.pnlFinanceiroQtdeViasReciboDpl.SuspendLayout();
            this.tabDispositivos.SuspendLayout();
            this.pnlDispositivos.SuspendLayout();
            this.groupLeitorSerial.SuspendLayout();
            this.pnlLeitorSerial.SuspendLayout();
            this.groupBalanca.SuspendLayout();
            this.pnlBalanca.SuspendLayout();
            this.groupGavetaDinheiro.SuspendLayout();
            this.pnlGavetaDinheiro.SuspendLayout();
            this.groupTEF.SuspendLayout();
            this.pnlTef.SuspendLayout();
            this.groupBiometria.SuspendLayout();
            this.tabPBMs.SuspendLayout();
            this.pnlPBMs.SuspendLayout();
            this.groupEPharma.SuspendLayout();
            this.pnlEPharma.SuspendLayout();
            this.pnlEpharmaAmbiente.SuspendLayout();
            this.tabScanntech.SuspendLayout();
            this.pnlScanntech.SuspendLayout();
            this.tabDelivery.SuspendLayout();
            this.pnlDelivery.SuspendLayout();
            this.groupZeDelivery.SuspendLayout();
            this.pnlZeDelivery.SuspendLayout();
            this.groupVipCommerce.SuspendLayout();
            this.pnlVipCommerce.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(978, 771);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(978, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.tabMain);
            this.pnlContent.Size = new System.Drawing.Size(978, 683);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 715);
            this.bottomBar.Size = new System.Drawing.Size(978, 56);
            // 
            // tabMain
            // 
            this.tabMain.Controls.Add(this.tabSistema);
            this.tabMain.Controls.Add(this.tabDados);
            this.tabMain.Controls.Add(this.tabVenda);
            this.tabMain.Controls.Add(this.tabPreVenda);
            this.tabMain.Controls.Add(this.tabPosto);
            this.tabMain.Controls.Add(this.tabRestaurante);
            this.tabMain.Controls.Add(this.tabNFCe);
            this.tabMain.Controls.Add(this.tabFinanceiro);
            this.tabMain.Controls.Add(this.tabDispositivos);
            this.tabMain.Controls.Add(this.tabPBMs);
            this.tabMain.Controls.Add(this.tabScanntech);
            this.tabMain.Controls.Add(this.tabDelivery);
            this.tabMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabMain.HotTrack = true;
            this.tabMain.Location = new System.Drawing.Point(10, 10);
            this.tabMain.Margin = new System.Windows.Forms.Padding(0);
            this.tabMain.Name = "tabMain";
            this.tabMain.Padding = new System.Drawing.Point(10, 10);
            this.tabMain.SelectedIndex = 0;
            this.tabMain.Size = new System.Drawing.Size(958, 663);
            this.tabMain.TabIndex = 0;
            // 
            // tabSistema
            // 
            this.tabSistema.Controls.Add(this.pnlSistema);
            this.tabSistema.Location = new System.Drawing.Point(4, 38);
            this.tabSistema.Margin = new System.Windows.Forms.Padding(0);
            this.tabSistema.Name = "tabSistema";
            this.tabSistema.Padding = new System.Windows.Forms.Padding(10);
            this.tabSistema.Size = new System.Drawing.Size(950, 621);
            this.tabSistema.TabIndex = 3;
            this.tabSistema.Text = "Principal";
            this.tabSistema.UseVisualStyleBackColor = true;
            // 
            // pnlSistema
            // 
            this.pnlSistema.AutoScroll = true;
            this.pnlSistema.ColumnCount = 2;
            this.pnlSistema.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlSistema.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlSistema.Controls.Add(this.lblSistemaFonte, 0, 2);
            this.pnlSistema.Controls.Add(this.label38, 0, 1);
            this.pnlSistema.Controls.Add(this.label13, 0, 0);
            this.pnlSistema.Controls.Add(this.chkSistemaTelaCheia, 1, 3);
            this.pnlSistema.Controls.Add(this.cmbSistemaTema, 1, 0);
            this.pnlSistema.Controls.Add(this.cmbSistemaPosicaoCupomNaTela, 1, 1);
            this.pnlSistema.Controls.Add(this.chkSistemaPesquisaTextoLivre, 1, 4);
            this.pnlSistema.Controls.Add(this.cmbSistemaFonte, 1, 2);
            this.pnlSistema.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlSistema.Location = new System.Drawing.Point(10, 10);
            this.pnlSistema.Margin = new System.Windows.Forms.Padding(0);
            this.pnlSistema.Name = "pnlSistema";
            this.pnlSistema.RowCount = 6;
            this.pnlSistema.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlSistema.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlSistema.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlSistema.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlSistema.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlSistema.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlSistema.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlSistema.Size = new System.Drawing.Size(930, 601);
            this.pnlSistema.TabIndex = 0;
            // 
            // lblSistemaFonte
            // 
            this.lblSistemaFonte.AutoSize = true;
            this.lblSistemaFonte.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblSistemaFonte.Location = new System.Drawing.Point(3, 59);
            this.lblSistemaFonte.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblSistemaFonte.Name = "lblSistemaFonte";
            this.lblSistemaFonte.Size = new System.Drawing.Size(160, 27);
            this.lblSistemaFonte.TabIndex = 2;
            this.lblSistemaFonte.Text = "Fonte:";
            this.lblSistemaFonte.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label38
            // 
            this.label38.AutoSize = true;
            this.label38.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label38.Location = new System.Drawing.Point(3, 30);
            this.label38.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label38.Name = "label38";
            this.label38.Size = new System.Drawing.Size(160, 27);
            this.label38.TabIndex = 1;
            this.label38.Text = "Posição do Cupom na Tela:";
            this.label38.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label13.Location = new System.Drawing.Point(3, 1);
            this.label13.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(160, 27);
            this.label13.TabIndex = 0;
            this.label13.Text = "Tema (Skin):";
            this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // chkSistemaTelaCheia
            // 
            this.chkSistemaTelaCheia.AutoSize = true;
            this.chkSistemaTelaCheia.Location = new System.Drawing.Point(169, 97);
            this.chkSistemaTelaCheia.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.chkSistemaTelaCheia.Name = "chkSistemaTelaCheia";
            this.chkSistemaTelaCheia.Size = new System.Drawing.Size(85, 19);
            this.chkSistemaTelaCheia.TabIndex = 6;
            this.chkSistemaTelaCheia.Text = "Tela Cheia";
            this.chkSistemaTelaCheia.UseVisualStyleBackColor = true;
            // 
            // cmbSistemaTema
            // 
            this.cmbSistemaTema.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSistemaTema.FormattingEnabled = true;
            this.cmbSistemaTema.Location = new System.Drawing.Point(169, 3);
            this.cmbSistemaTema.Name = "cmbSistemaTema";
            this.cmbSistemaTema.Size = new System.Drawing.Size(149, 23);
            this.cmbSistemaTema.TabIndex = 3;
            // 
            // cmbSistemaPosicaoCupomNaTela
            // 
            this.cmbSistemaPosicaoCupomNaTela.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSistemaPosicaoCupomNaTela.FormattingEnabled = true;
            this.cmbSistemaPosicaoCupomNaTela.Location = new System.Drawing.Point(169, 32);
            this.cmbSistemaPosicaoCupomNaTela.Name = "cmbSistemaPosicaoCupomNaTela";
            this.cmbSistemaPosicaoCupomNaTela.Size = new System.Drawing.Size(149, 23);
            this.cmbSistemaPosicaoCupomNaTela.TabIndex = 4;
            // 
            // chkSistemaPesquisaTextoLivre
            // 
            this.chkSistemaPesquisaTextoLivre.AutoSize = true;
            this.chkSistemaPesquisaTextoLivre.Location = new System.Drawing.Point(169, 122);
            this.chkSistemaPesquisaTextoLivre.Name = "chkSistemaPesquisaTextoLivre";
            this.chkSistemaPesquisaTextoLivre.Size = new System.Drawing.Size(164, 19);
            this.chkSistemaPesquisaTextoLivre.TabIndex = 7;
            this.chkSistemaPesquisaTextoLivre.Text = "Pesquisa por Texto Livre";
            this.chkSistemaPesquisaTextoLivre.UseVisualStyleBackColor = true;
            // 
            // cmbSistemaFonte
            // 
            this.cmbSistemaFonte.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSistemaFonte.FormattingEnabled = true;
            this.cmbSistemaFonte.Location = new System.Drawing.Point(169, 61);
            this.cmbSistemaFonte.Name = "cmbSistemaFonte";
            this.cmbSistemaFonte.Size = new System.Drawing.Size(149, 23);
            this.cmbSistemaFonte.TabIndex = 5;
            // 
            // tabDados
            // 
            this.tabDados.Controls.Add(this.pnlDados);
            this.tabDados.Location = new System.Drawing.Point(4, 38);
            this.tabDados.Margin = new System.Windows.Forms.Padding(0);
            this.tabDados.Name = "tabDados";
            this.tabDados.Padding = new System.Windows.Forms.Padding(10);
            this.tabDados.Size = new System.Drawing.Size(925, 621);
            this.tabDados.TabIndex = 6;
            this.tabDados.Text = "Banco de Dados";
            this.tabDados.UseVisualStyleBackColor = true;
            // 
            // pnlDados
            // 
            this.pnlDados.ColumnCount = 2;
            this.pnlDados.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 437F));
            this.pnlDados.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlDados.Controls.Add(this.pnlSincroniaDados, 0, 2);
            this.pnlDados.Controls.Add(this.groupWS, 0, 0);
            this.pnlDados.Controls.Add(this.groupBD, 1, 0);
            this.pnlDados.Controls.Add(this.groupConfigGestor, 0, 1);
            this.pnlDados.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlDados.Location = new System.Drawing.Point(10, 10);
            this.pnlDados.Margin = new System.Windows.Forms.Padding(0);
            this.pnlDados.Name = "pnlDados";
            this.pnlDados.RowCount = 3;
            this.pnlDados.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlDados.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlDados.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlDados.Size = new System.Drawing.Size(905, 601);
            this.pnlDados.TabIndex = 16;
            // 
            // pnlSincroniaDados
            // 
            this.pnlSincroniaDados.AutoSize = true;
            this.pnlSincroniaDados.ColumnCount = 2;
            this.pnlDados.SetColumnSpan(this.pnlSincroniaDados, 2);
            this.pnlSincroniaDados.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlSincroniaDados.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlSincroniaDados.Controls.Add(this.groupSincroniaHorarios, 0, 0);
            this.pnlSincroniaDados.Controls.Add(this.groupSincroniaCategoriaTabelas, 1, 0);
            this.pnlSincroniaDados.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlSincroniaDados.Location = new System.Drawing.Point(0, 241);
            this.pnlSincroniaDados.Margin = new System.Windows.Forms.Padding(0);
            this.pnlSincroniaDados.Name = "pnlSincroniaDados";
            this.pnlSincroniaDados.RowCount = 2;
            this.pnlSincroniaDados.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlSincroniaDados.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlSincroniaDados.Size = new System.Drawing.Size(905, 360);
            this.pnlSincroniaDados.TabIndex = 3;
            // 
            // groupSincroniaHorarios
            // 
            this.groupSincroniaHorarios.AutoSize = true;
            this.groupSincroniaHorarios.Controls.Add(this.pnlSincroniaHorarios);
            this.groupSincroniaHorarios.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupSincroniaHorarios.Location = new System.Drawing.Point(1, 1);
            this.groupSincroniaHorarios.Margin = new System.Windows.Forms.Padding(1, 1, 10, 1);
            this.groupSincroniaHorarios.Name = "groupSincroniaHorarios";
            this.groupSincroniaHorarios.Padding = new System.Windows.Forms.Padding(10);
            this.groupSincroniaHorarios.Size = new System.Drawing.Size(724, 358);
            this.groupSincroniaHorarios.TabIndex = 16;
            this.groupSincroniaHorarios.TabStop = false;
            this.groupSincroniaHorarios.Text = "Horários de Recebimento de Dados";
            // 
            // pnlSincroniaHorarios
            // 
            this.pnlSincroniaHorarios.AutoSize = true;
            this.pnlSincroniaHorarios.ColumnCount = 2;
            this.pnlSincroniaHorarios.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlSincroniaHorarios.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlSincroniaHorarios.Controls.Add(this.label27, 0, 1);
            this.pnlSincroniaHorarios.Controls.Add(this.chkListSincroniaHorarios, 0, 0);
            this.pnlSincroniaHorarios.Controls.Add(this.txtToleranciaMinimaEntreHorarios, 1, 1);
            this.pnlSincroniaHorarios.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlSincroniaHorarios.Location = new System.Drawing.Point(10, 26);
            this.pnlSincroniaHorarios.Margin = new System.Windows.Forms.Padding(0);
            this.pnlSincroniaHorarios.Name = "pnlSincroniaHorarios";
            this.pnlSincroniaHorarios.RowCount = 2;
            this.pnlSincroniaHorarios.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlSincroniaHorarios.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlSincroniaHorarios.Size = new System.Drawing.Size(704, 322);
            this.pnlSincroniaHorarios.TabIndex = 2;
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label27.Location = new System.Drawing.Point(3, 294);
            this.label27.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(255, 27);
            this.label27.TabIndex = 2;
            this.label27.Text = "Tolerância Mínima (minutos) entre Horários:";
            this.label27.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // chkListSincroniaHorarios
            // 
            this.chkListSincroniaHorarios.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.pnlSincroniaHorarios.SetColumnSpan(this.chkListSincroniaHorarios, 2);
            this.chkListSincroniaHorarios.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkListSincroniaHorarios.FormattingEnabled = true;
            this.chkListSincroniaHorarios.Location = new System.Drawing.Point(1, 1);
            this.chkListSincroniaHorarios.Margin = new System.Windows.Forms.Padding(1, 1, 1, 10);
            this.chkListSincroniaHorarios.MultiColumn = true;
            this.chkListSincroniaHorarios.Name = "chkListSincroniaHorarios";
            this.chkListSincroniaHorarios.Size = new System.Drawing.Size(702, 282);
            this.chkListSincroniaHorarios.TabIndex = 1;
            this.chkListSincroniaHorarios.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.ChkListSincroniaHorarios_ItemCheck);
            // 
            // txtToleranciaMinimaEntreHorarios
            // 
            this.txtToleranciaMinimaEntreHorarios.Location = new System.Drawing.Point(264, 296);
            this.txtToleranciaMinimaEntreHorarios.Name = "txtToleranciaMinimaEntreHorarios";
            this.txtToleranciaMinimaEntreHorarios.Size = new System.Drawing.Size(56, 23);
            this.txtToleranciaMinimaEntreHorarios.TabIndex = 12;
            // 
            // groupSincroniaCategoriaTabelas
            // 
            this.groupSincroniaCategoriaTabelas.Controls.Add(this.chkListSincroniaCategoriasTabelas);
            this.groupSincroniaCategoriaTabelas.Dock = System.Windows.Forms.DockStyle.Right;
            this.groupSincroniaCategoriaTabelas.Location = new System.Drawing.Point(736, 1);
            this.groupSincroniaCategoriaTabelas.Margin = new System.Windows.Forms.Padding(1);
            this.groupSincroniaCategoriaTabelas.Name = "groupSincroniaCategoriaTabelas";
            this.groupSincroniaCategoriaTabelas.Padding = new System.Windows.Forms.Padding(10);
            this.groupSincroniaCategoriaTabelas.Size = new System.Drawing.Size(168, 358);
            this.groupSincroniaCategoriaTabelas.TabIndex = 17;
            this.groupSincroniaCategoriaTabelas.TabStop = false;
            this.groupSincroniaCategoriaTabelas.Text = "Categoria";
            // 
            // chkListSincroniaCategoriasTabelas
            // 
            this.chkListSincroniaCategoriasTabelas.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.chkListSincroniaCategoriasTabelas.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkListSincroniaCategoriasTabelas.FormattingEnabled = true;
            this.chkListSincroniaCategoriasTabelas.Location = new System.Drawing.Point(10, 26);
            this.chkListSincroniaCategoriasTabelas.Margin = new System.Windows.Forms.Padding(1);
            this.chkListSincroniaCategoriasTabelas.Name = "chkListSincroniaCategoriasTabelas";
            this.chkListSincroniaCategoriasTabelas.Size = new System.Drawing.Size(148, 322);
            this.chkListSincroniaCategoriasTabelas.TabIndex = 0;
            // 
            // groupWS
            // 
            this.groupWS.AutoSize = true;
            this.groupWS.Controls.Add(this.pnlWebService);
            this.groupWS.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupWS.Location = new System.Drawing.Point(1, 1);
            this.groupWS.Margin = new System.Windows.Forms.Padding(1, 1, 10, 1);
            this.groupWS.Name = "groupWS";
            this.groupWS.Padding = new System.Windows.Forms.Padding(10);
            this.groupWS.Size = new System.Drawing.Size(426, 172);
            this.groupWS.TabIndex = 0;
            this.groupWS.TabStop = false;
            this.groupWS.Text = "Web Service";
            // 
            // pnlWebService
            // 
            this.pnlWebService.AutoSize = true;
            this.pnlWebService.ColumnCount = 2;
            this.pnlWebService.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlWebService.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlWebService.Controls.Add(this.lblWsIp, 0, 0);
            this.pnlWebService.Controls.Add(this.btnTestarServico, 1, 3);
            this.pnlWebService.Controls.Add(this.lblWsDiretorioVirtual, 0, 1);
            this.pnlWebService.Controls.Add(this.txtWsIp, 1, 0);
            this.pnlWebService.Controls.Add(this.tableLayoutPanel5, 1, 1);
            this.pnlWebService.Controls.Add(this.label7, 0, 2);
            this.pnlWebService.Controls.Add(this.txtSistemaEmpresa, 1, 2);
            this.pnlWebService.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlWebService.Location = new System.Drawing.Point(10, 26);
            this.pnlWebService.Margin = new System.Windows.Forms.Padding(0);
            this.pnlWebService.Name = "pnlWebService";
            this.pnlWebService.RowCount = 4;
            this.pnlWebService.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlWebService.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlWebService.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlWebService.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlWebService.Size = new System.Drawing.Size(406, 136);
            this.pnlWebService.TabIndex = 6;
            // 
            // lblWsIp
            // 
            this.lblWsIp.AutoSize = true;
            this.lblWsIp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblWsIp.Location = new System.Drawing.Point(3, 1);
            this.lblWsIp.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblWsIp.Name = "lblWsIp";
            this.lblWsIp.Size = new System.Drawing.Size(97, 27);
            this.lblWsIp.TabIndex = 0;
            this.lblWsIp.Text = "IP/Nome:";
            this.lblWsIp.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnTestarServico
            // 
            this.btnTestarServico.BackColor = System.Drawing.Color.White;
            this.btnTestarServico.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnTestarServico.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnTestarServico.FlatAppearance.CheckedBackColor = System.Drawing.Color.Silver;
            this.btnTestarServico.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.btnTestarServico.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(175)))), ((int)(((byte)(175)))));
            this.btnTestarServico.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnTestarServico.ForeColor = System.Drawing.Color.Black;
            this.btnTestarServico.Location = new System.Drawing.Point(223, 97);
            this.btnTestarServico.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.btnTestarServico.Name = "btnTestarServico";
            this.btnTestarServico.Size = new System.Drawing.Size(180, 36);
            this.btnTestarServico.TabIndex = 6;
            this.btnTestarServico.Text = "Testar Webservice";
            this.btnTestarServico.UseVisualStyleBackColor = false;
            this.btnTestarServico.Click += new System.EventHandler(this.BtnTestarServico_Click);
            // 
            // lblWsDiretorioVirtual
            // 
            this.lblWsDiretorioVirtual.AutoSize = true;
            this.lblWsDiretorioVirtual.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblWsDiretorioVirtual.Location = new System.Drawing.Point(3, 30);
            this.lblWsDiretorioVirtual.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblWsDiretorioVirtual.Name = "lblWsDiretorioVirtual";
            this.lblWsDiretorioVirtual.Size = new System.Drawing.Size(97, 27);
            this.lblWsDiretorioVirtual.TabIndex = 1;
            this.lblWsDiretorioVirtual.Text = "Diretório Virtual:";
            this.lblWsDiretorioVirtual.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtWsIp
            // 
            this.txtWsIp.BorderColor = System.Drawing.Color.Silver;
            this.txtWsIp.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtWsIp.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtWsIp.BorderWidth = 1;
            this.txtWsIp.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtWsIp.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtWsIp.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtWsIp.DataType = Veltatec.Base.Enums.DataType.String;
            this.txtWsIp.Decimals = 2;
            this.txtWsIp.Dock = System.Windows.Forms.DockStyle.Top;
            this.txtWsIp.IsEnterTab = true;
            this.txtWsIp.IsRequired = false;
            this.txtWsIp.IsSelctAllOnEnter = true;
            this.txtWsIp.Location = new System.Drawing.Point(106, 3);
            this.txtWsIp.Name = "txtWsIp";
            this.txtWsIp.Size = new System.Drawing.Size(297, 23);
            this.txtWsIp.TabIndex = 3;
            this.txtWsIp.TextMaxLength = 0;
            // 
            // tableLayoutPanel5
            // 
            this.tableLayoutPanel5.AutoSize = true;
            this.tableLayoutPanel5.ColumnCount = 3;
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel5.Controls.Add(this.txtWsPorta, 2, 0);
            this.tableLayoutPanel5.Controls.Add(this.txtWsDiretorioVirtual, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this.lblWsPorta, 1, 0);
            this.tableLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel5.Location = new System.Drawing.Point(103, 29);
            this.tableLayoutPanel5.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            this.tableLayoutPanel5.RowCount = 1;
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel5.Size = new System.Drawing.Size(303, 29);
            this.tableLayoutPanel5.TabIndex = 4;
            // 
            // txtWsPorta
            // 
            this.txtWsPorta.BorderColor = System.Drawing.Color.Silver;
            this.txtWsPorta.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtWsPorta.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtWsPorta.BorderWidth = 1;
            this.txtWsPorta.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtWsPorta.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtWsPorta.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtWsPorta.DataType = Veltatec.Base.Enums.DataType.Integer;
            this.txtWsPorta.Decimals = 2;
            this.txtWsPorta.Dock = System.Windows.Forms.DockStyle.Top;
            this.txtWsPorta.IsEnterTab = true;
            this.txtWsPorta.IsRequired = false;
            this.txtWsPorta.IsSelctAllOnEnter = true;
            this.txtWsPorta.Location = new System.Drawing.Point(210, 3);
            this.txtWsPorta.Name = "txtWsPorta";
            this.txtWsPorta.Size = new System.Drawing.Size(90, 23);
            this.txtWsPorta.TabIndex = 2;
            this.txtWsPorta.TextMaxLength = 0;
            // 
            // txtWsDiretorioVirtual
            // 
            this.txtWsDiretorioVirtual.BorderColor = System.Drawing.Color.Silver;
            this.txtWsDiretorioVirtual.BorderColorFocused = System.Drawing.Color.Silver;
            this.txtWsDiretorioVirtual.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtWsDiretorioVirtual.BorderWidth = 1;
            this.txtWsDiretorioVirtual.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtWsDiretorioVirtual.ColorError = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(198)))), ((int)(((byte)(186)))));
            this.txtWsDiretorioVirtual.ColorFocused = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(250)))), ((int)(((byte)(210)))));
            this.txtWsDiretorioVirtual.DataType = Veltatec.Base.Enums.DataType.String;
            this.txtWsDiretorioVirtual.Decimals = 2;
            this.txtWsDiretorioVirtual.IsEnterTab = true;
            this.txtWsDiretorioVirtual.IsRequired = false;
            this.txtWsDiretorioVirtual.IsSelctAllOnEnter = true;
            this.txtWsDiretorioVirtual.Location = new System.Drawing.Point(3, 3);
            this.txtWsDiretorioVirtual.Name = "txtWsDiretorioVirtual";
            this.txtWsDiretorioVirtual.Size = new System.Drawing.Size(155, 23);
            this.txtWsDiretorioVirtual.TabIndex = 0;
            this.txtWsDiretorioVirtual.TextMaxLength = 0;
            // 
            // lblWsPorta
            // 
            this.lblWsPorta.AutoSize = true;
            this.lblWsPorta.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblWsPorta.Location = new System.Drawing.Point(164, 1);
            this.lblWsPorta.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblWsPorta.Name = "lblWsPorta";
            this.lblWsPorta.Size = new System.Drawing.Size(40, 27);
            this.lblWsPorta.TabIndex = 1;
            this.lblWsPorta.Text = "Porta:";
            this.lblWsPorta.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label7.Location = new System.Drawing.Point(3, 59);
            this.label7.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(97, 27);
            this.label7.TabIndex = 2;
            this.InitializeComponentPart2();
            this.InitializeComponentPart3();
            this.InitializeComponentPart4();
            this.InitializeComponentPart5();
            this.InitializeComponentPart6();
        }
    }
}
