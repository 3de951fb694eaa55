/*
 * Maps one row of the TbSys_GlobalOperPreferences table onto a PdvEntity subclass that holds the
 * point-of-sale operating settings. The properties are grouped by prefix: NFC-e and NF-e emission,
 * TEF card payments, checkout scale, serial reader, cash drawer, biometrics, sale, pre-sale,
 * fueling, restaurant, cash-register finance, system settings and several external integrations.
 * Each property has a Column attribute that gives the stored column name and a Portuguese header
 * label; many string columns also declare a Length, and some nullable ones set IsNullable. The
 * settings take effect only where other code reads them, because the class applies none of them
 * itself. Its only behavior is ToString, which labels an instance by its configuration
 * description.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Sistema
{
    /// <summary>
    /// Classe que representa a entidade SistemaGlobalOperPreferences
    /// </summary>
    [Table(Name = "TbSys_GlobalOperPreferences")]
    public class SistemaGlobalOperPreferencesVO : PdvEntity
    {
        #region Properties
        
			#region NfceSerie
			/// <summary>
			/// NFC-e series held as text with a declared length of 3. Values such as "1" or "001"
			/// fit, and a four-character series does not. Because it is a string and not an int,
			/// leading zeros are stored as entered.
			/// </summary>
			[Column(Name = "NfceSerie", Header = "Serie", Length = 3)]
			public string NfceSerie { get; set; }
			#endregion

			#region NfceTipoEmissao
			/// <summary>
			/// Emission type kept as a single-character code. No enum in this class limits which
			/// characters may be stored.
			/// </summary>
			[Column(Name = "NfceTipoEmissao", Header = "Tipo de Emissão", Length = 1)]
			public string NfceTipoEmissao { get; set; }
			#endregion

			#region NfceCertificadoDigital
			/// <summary>
			/// Digital certificate reference used for NFC-e, with a declared length of 250
			/// characters. The header describes it as the digital certificate.
			/// </summary>
			[Column(Name = "NfceCertificadoDigital", Header = "CertificadoDigital", Length = 250)]
			public string NfceCertificadoDigital { get; set; }
			#endregion

			#region NfceCertificadoDigitalPin
			/// <summary>
			/// PIN of the certificate in the previous column, with a declared length of 30
			/// characters.
			/// </summary>
			[Column(Name = "NfceCertificadoDigitalPin", Header = "PIN CertificadoDigital", Length = 30)]
			public string NfceCertificadoDigitalPin { get; set; }
			#endregion

			#region NfceUltimoNumero
			/// <summary>
			/// Last NFC-e number, held as text with a declared length of 9, so it covers values up
			/// to 999999999. Any code that advances it must parse it and write it back, for example
			/// "41" parsed to 41 and stored again as "42". A tenth digit would exceed the declared
			/// length.
			/// </summary>
			[Column(Name = "NfceUltimoNumero", Header = "Último Número", Length = 9)]
			public string NfceUltimoNumero { get; set; }
			#endregion

			#region NfceLimiteMaxSemIdentificacao
			/// <summary>
			/// The column name is the shortened NfceLimiteMaxSemIdent, so renaming the property
			/// leaves the column as it is. As a non-nullable decimal, it reads 0 when it has never
			/// been set.
			/// </summary>
			[Column(Name = "NfceLimiteMaxSemIdent", Header = "Limite máximo sem identificação do Consumidor")]
			public decimal NfceLimiteMaxSemIdentificacao { get; set; }
			#endregion

			#region NfceSolicitarIdentificacaoConsumidorNoLimiteMax
			/// <summary>
			/// Works with the limit above. Per its header, the consumer is asked whether to
			/// identify themselves once a sale goes over that maximum.
			/// </summary>
			[Column(Name = "NfceSolicitarIdentLimiteMax", Header = "Solicitar se deseja identificar Consumidor quando ultrapassar limite máximo?")]
			public bool NfceSolicitarIdentificacaoConsumidorNoLimiteMax { get; set; }
			#endregion

			#region NfceSolicitarSeDesejaImprimirDanfe
			/// <summary>
			/// Per its header, when this is true the operator is asked before the DANFE prints.
			/// </summary>
			[Column(Name = "NfceSolicitarImprimiDanfe", Header = "Solicitar se deseja imprimir DANFE?")]
			public bool NfceSolicitarSeDesejaImprimirDanfe { get; set; }
			#endregion

			#region NfceImprimirDetalheUmaLinhaDanfe
			/// <summary>
			/// This flag and the next one control how DANFE item detail lines are laid out. Nothing
			/// in this class stops both from being true at once.
			/// </summary>
			[Column(Name = "NfceImprimiDetUmaLinhaDanfe", Header = "Imprimir Detalhe em uma linha DANFE?")]
			public bool NfceImprimirDetalheUmaLinhaDanfe { get; set; }
			#endregion

			#region NfceImprimirDetalheUmaLinhaConcatenadaDanfe
			/// <summary>
			/// Variant of the previous flag that joins each detail into one concatenated line. It
			/// is stored under the abbreviated column NfceImprimiDetUmaLinhaCctDnf.
			/// </summary>
			[Column(Name = "NfceImprimiDetUmaLinhaCctDnf", Header = "Imprimir Detalhe em uma linha concatenada DANFE?")]
			public bool NfceImprimirDetalheUmaLinhaConcatenadaDanfe { get; set; }
			#endregion

			#region NfcePermiteEmissaoForaUf
			/// <summary>
			/// NFC-e has its own out-of-state permission, separate from NfePermiteEmissaoForaUf
			/// further down. The two can hold different values.
			/// </summary>
			[Column(Name = "NfcePermiteEmissaoForaUf", Header = "Permite Emitir NFC-e fora da UF?")]
			public bool NfcePermiteEmissaoForaUf { get; set; }
			#endregion

			#region NfcePermiteEmissaoCnpj
			/// <summary>
			/// Per its header, allows an NFC-e to be issued to a CNPJ.
			/// </summary>
			[Column(Name = "NfcePermiteEmissaoCnpj", Header = "Permite Emitir NFC-e para CNPJ?")]
			public bool NfcePermiteEmissaoCnpj { get; set; }
			#endregion

			#region NfceCadastrarAtualizarClienteIdentificacao
			/// <summary>
			/// Per its header, customer records are created or updated when the consumer is
			/// identified.
			/// </summary>
			[Column(Name = "NfceCadastrarAtualizarClienteIdentificacao", Header = "Cadastrar e/ou atualizar cliente na identificação?")]
			public bool NfceCadastrarAtualizarClienteIdentificacao { get; set; }
			#endregion

			#region NfceGerarOperacaoEntregaDomicilio
			[Column(Name = "NfceGerarOperacaoEntregaDomicilio", Header = "Gerar NFC-e em operação com entrega a domicílio?")]
			public bool NfceGerarOperacaoEntregaDomicilio { get; set; }
			#endregion

			#region NfceGravarLog
			/// <summary>
			/// Despite the Nfce prefix, the header says this covers logging of send and response
			/// for both NF-e and NFC-e.
			/// </summary>
			[Column(Name = "NfceGravarLog", Header = "Gravar Log de Envio e Resposta NF-e/NFC-e?")]
			public bool NfceGravarLog { get; set; }
			#endregion

			#region NfceValidarXml
			/// <summary>
			/// Like the log flag above, the header applies XML validation to both NF-e and NFC-e.
			/// </summary>
			[Column(Name = "NfceValidarXml", Header = "Validar XML NF-e/NFC-e?")]
			public bool NfceValidarXml { get; set; }
			#endregion

			#region NfceMostrarMotivoRejeicaoSefaz
			/// <summary>
			/// Per its header, shows the rejection reason that SEFAZ returns.
			/// </summary>
			[Column(Name = "NfceMostrarMotivoRejeicaoSefaz", Header = "Mostrar mensagem do motivo da rejeição da Sefaz?")]
			public bool NfceMostrarMotivoRejeicaoSefaz { get; set; }
			#endregion

			#region NfceRequerResponsavelTecnico
			[Column(Name = "NfceRequerRespTecnico", Header = "Requer Responsáve Técnico?")]
			public bool NfceRequerResponsavelTecnico { get; set; }
			#endregion

			#region NfceImpressora
			/// <summary>
			/// Name of the NFC-e printer, with a declared length of 100. NfeImpressora and
			/// ZeDeliveryImpressora keep separate printer names.
			/// </summary>
			[Column(Name = "NfceImpressora", Header = "Impressora", Length = 100)]
			public string NfceImpressora { get; set; }
			#endregion

			#region NfceImpressoraFormularioContinuo
			/// <summary>
			/// Per its header, marks the NFC-e printer as using continuous-form paper.
			/// </summary>
			[Column(Name = "NfceImpressoraFormularioContinuo", Header = "Formulário Contínuo?")]
			public bool NfceImpressoraFormularioContinuo { get; set; }
			#endregion

			#region NfceChecarPendencias
			/// <summary>
			/// Per its header, turns on the check for pending NFC-e documents.
			/// </summary>
			[Column(Name = "NfceChecarPendencias", Header = "Checar Pendências de NFC-e?")]
			public bool NfceChecarPendencias { get; set; }
            #endregion

            #region NfceQtdeDiasBloqueioAntesEncerrarMes
            /// <summary>
            /// Non-nullable int, so it reads 0 when not set. Per the header, a value of 3 means
            /// blocking starts 3 days before the month closes.
            /// </summary>
            [Column(Name = "NfceQtdeDiasBloqueioAntesEncerrarMes", Header = "Quantidade de dias para bloquear antes de encerrar o mês")]
            public int NfceQtdeDiasBloqueioAntesEncerrarMes { get; set; }
            #endregion

            #region NfeHabilita
            /// <summary>
            /// Per its header, turns on NF-e emission. The NF-e printer and out-of-state settings
            /// that follow belong to this group.
            /// </summary>
            [Column(Name = "NfeHabilita", Header = "Habilita Emissão NF-e?")]
			public bool NfeHabilita { get; set; }
			#endregion

			#region NfeImpressora
			/// <summary>
			/// NF-e printer name, with a declared length of 100, kept apart from the NFC-e printer
			/// above.
			/// </summary>
			[Column(Name = "NfeImpressora", Header = "Impressora", Length = 100)]
			public string NfeImpressora { get; set; }
			#endregion

			#region NfePermiteEmissaoForaUf
			[Column(Name = "NfePermiteEmissaoForaUf", Header = "Permite Emitir NF-e fora da UF?")]
			public bool NfePermiteEmissaoForaUf { get; set; }
			#endregion

			#region TefTipo
			/// <summary>
			/// TEF type stored as free text of up to 30 declared characters. No enum constrains it.
			/// </summary>
			[Column(Name = "TefTipo", Header = "Tipo TEF", Length = 30)]
			public string TefTipo { get; set; }
			#endregion

			#region TefNumeroVias
			/// <summary>
			/// Nullable, so a row with no value reads as null, which is different from an explicit
			/// 0 copies of the TEF receipt.
			/// </summary>
			[Column(Name = "TefNumeroVias", Header = "Número vias comprovante TEF")]
			public int? TefNumeroVias { get; set; }
			#endregion
            
			#region TefCliSiTefIpServidor
			/// <summary>
			/// Starts the TEF client settings. The server address has a declared length of 30,
			/// which leaves room beyond a 15-character dotted IPv4 address.
			/// </summary>
			[Column(Name = "TefCliSiTefIpServidor", Header = "IP do Servidor - CliSiTef", Length = 30)]
			public string TefCliSiTefIpServidor { get; set; }
			#endregion

			#region TefCliSiTefCodigoLoja
			/// <summary>
			/// Store code and terminal number, on this line and the next, each have a declared
			/// length of 8 characters.
			/// </summary>
			[Column(Name = "TefCliSiTefCodigoLoja", Header = "Código Loja - CliSiTef", Length = 8)]
			public string TefCliSiTefCodigoLoja { get; set; }
			#endregion

			#region TefCliSiTefNumeroTerminal
			[Column(Name = "TefCliSiTefNumeroTerminal", Header = "Número Terminal - CliSiTef", Length = 8)]
			public string TefCliSiTefNumeroTerminal { get; set; }
			#endregion

			#region TefCliSiTefPortaPinPad
			/// <summary>
			/// Pinpad port kept as text of up to 30 characters, so a port is held by its name, not
			/// by a number.
			/// </summary>
			[Column(Name = "TefCliSiTefPortaPinPad", Header = "Porta do Pinpad - CliSiTef", Length = 30)]
			public string TefCliSiTefPortaPinPad { get; set; }
			#endregion
            
			#region TefCliSiTefQrCodeNaTela
			/// <summary>
			/// Per its header, shows the QR code on screen and not on the pinpad.
			/// </summary>
			[Column(Name = "TefCliSiTefQrCodeNaTela", Header = "QR Code na Tela? - CliSiTef")]
			public bool TefCliSiTefQrCodeNaTela { get; set; }
			#endregion

			#region TefCliSiTefColetarCpfPinPad
			/// <summary>
			/// Per its header, collects the CPF on the pinpad.
			/// </summary>
			[Column(Name = "TefCliSiTefColetarCpfPinPad", Header = "Coletar CPF no Pinpad? - CliSiTef")]
			public bool TefCliSiTefColetarCpfPinPad { get; set; }
			#endregion

			#region TefCliSiTefVerificarPinPad
			/// <summary>
			/// Per its header, checks the pinpad during payments.
			/// </summary>
			[Column(Name = "TefCliSiTefVerificarPinPad", Header = "Verificar Pinpad nos Pagamentos? - CliSiTef")]
			public bool TefCliSiTefVerificarPinPad { get; set; }
            #endregion

            #region BalancaModelo
            /// <summary>
            /// Starts the checkout scale settings: model, port, port speed and automatic weight
            /// reading.
            /// </summary>
            [Column(Name = "BalancaModelo", Header = "Modelo Balança Checkout", Length = 30)]
			public string BalancaModelo { get; set; }
			#endregion

			#region BalancaPorta
			[Column(Name = "BalancaPorta", Header = "Porta Balança Checkout", Length = 20)]
			public string BalancaPorta { get; set; }
			#endregion

			#region BalancaVelocidadePorta
			/// <summary>
			/// Non-nullable int that reads 0 when not set. A configured value holds the port speed,
			/// for example 9600.
			/// </summary>
			[Column(Name = "BalancaVelocidadePorta", Header = "Velocidade Porta Balança Checkout")]
			public int BalancaVelocidadePorta { get; set; }
			#endregion

			#region BalancaObterPesoAutomaticamente
			/// <summary>
			/// Per its header, reads the weight from the scale automatically and not on request.
			/// </summary>
			[Column(Name = "BalancaObterPesoAutomaticamente", Header = "Obter Peso Porta Balança Checkout Automáticamente?")]
			public bool BalancaObterPesoAutomaticamente { get; set; }
			#endregion

			#region LeitorSerialHabilita
			/// <summary>
			/// Starts the serial reader settings: an enable flag followed by port, speed and EAN
			/// validation.
			/// </summary>
			[Column(Name = "LeitorSerialHabilita", Header = "Habilita Leitor Serial?")]
			public bool LeitorSerialHabilita { get; set; }
			#endregion

			#region LeitorSerialPorta
			[Column(Name = "LeitorSerialPorta", Header = "Porta Seitor Serial", Length = 20)]
			public string LeitorSerialPorta { get; set; }
			#endregion

			#region LeitorSerialVelocidadePorta
			/// <summary>
			/// Port speed for the serial reader. Like the scale speed, it is a non-nullable int
			/// whose default is 0.
			/// </summary>
			[Column(Name = "LeitorSerialVelocidadePorta", Header = "Velocidade Porta Leitor Serial")]
			public int LeitorSerialVelocidadePorta { get; set; }
			#endregion

			#region LeitorSerialValidarEan
			/// <summary>
			/// Per its header, validates the EAN on each read. The column name is
			/// LeitorSerialValidaEan, not the property name.
			/// </summary>
			[Column(Name = "LeitorSerialValidaEan", Header = "Valida EAN na leitura?")]
			public bool LeitorSerialValidarEan { get; set; }
			#endregion

			#region GavetaDinheiroTipoImpressora
			/// <summary>
			/// Enum-typed setting, stored under the shortened column GavetaDinheiroTipoImpresso. An
			/// instance that was never loaded holds the enum's zero value.
			/// </summary>
			[Column(Name = "GavetaDinheiroTipoImpresso", Header = "Tipo de Impressora da Gaveta Dinheiro")]
			public GavetaDinheiroTipoImpressoraEnum GavetaDinheiroTipoImpressora { get; set; }
			#endregion

			#region GavetaDinheiroTipoComunicacao
			/// <summary>
			/// Enum for how the cash drawer communicates. Like the printer type, it reads the
			/// enum's zero value when unset.
			/// </summary>
			[Column(Name = "GavetaDinheiroTipoComunica", Header = "Tipo Comunicação Gaveta Dinheiro")]
			public GavetaDinheiroTipoComunicacaoEnum GavetaDinheiroTipoComunicacao { get; set; }
			#endregion

			#region GavetaDinheiroPorta
			[Column(Name = "GavetaDinheiroPorta", Header = "Porta Gaveta Dinheiro", Length = 20)]
			public string GavetaDinheiroPorta { get; set; }
			#endregion

			#region GavetaDinheiroComando
			/// <summary>
			/// Command text sent to open the drawer, with a declared length of 100. The class does
			/// not restrict its content.
			/// </summary>
			[Column(Name = "GavetaDinheiroComando", Header = "Comando para abrir Porta Gaveta Dinheiro", Length = 100)]
			public string GavetaDinheiroComando { get; set; }
			#endregion

			#region GavetaDinheiroComandarAbertura
			/// <summary>
			/// Per its header, controls whether the application commands the drawer to open.
			/// </summary>
			[Column(Name = "GavetaDinheiroComandarAbert", Header = "Comandar abertura Gaveta Dinheiro?")]
			public bool GavetaDinheiroComandarAbertura { get; set; }
            #endregion

            #region BiometriaHabilita
            /// <summary>
            /// Per its header, turns on biometrics.
            /// </summary>
            [Column(Name = "BiometriaHabilita", Header = "Habilita Biometria?")]
			public bool BiometriaHabilita { get; set; }
			#endregion

			#region VendaDescontoPorProduto
			/// <summary>
			/// Discounts at item level and at subtotal level are separate flags, so either can be
			/// on without the other.
			/// </summary>
			[Column(Name = "VendaDescontoPorProduto", Header = "Habilita Desconto por Produto?")]
			public bool VendaDescontoPorProduto { get; set; }
			#endregion

			#region VendaDescontoGeral
			[Column(Name = "VendaDescontoGeral", Header = "Habilita Desconto no subtotal da venda?")]
			public bool VendaDescontoGeral { get; set; }
			#endregion

			#region VendaImprimirDemonstrativoDescontos
			/// <summary>
			/// Stored in the column VendaImprimiDemonstDescto, next to the discount flags.
			/// </summary>
			[Column(Name = "VendaImprimiDemonstDescto", Header = "Habilita Desconto no subtotal da venda?")]
			public bool VendaImprimirDemonstrativoDescontos { get; set; }
			#endregion

			#region VendaAcrescimoGeral
			/// <summary>
			/// Subtotal surcharge flag, the counterpart of the subtotal discount flag above.
			/// </summary>
			[Column(Name = "VendaAcrescimoGeral", Header = "Habilita Acrécimo no subtotal da venda?")]
			public bool VendaAcrescimoGeral { get; set; }
			#endregion

			#region VendaComCartaoSimplificada
			[Column(Name = "VendaComCartaoSimplificada", Header = "Venda com Cartão Simplificada")]
			public bool VendaComCartaoSimplificada { get; set; }
			#endregion

			#region VendaPermiteItemComEstoqueInsuficiente
			/// <summary>
			/// Per its header, allows selling an item whose stock is insufficient.
			/// </summary>
			[Column(Name = "VendaPermiteItemEstqInsufi", Header = "Permite vender Item com Estoque Insuficiente?")]
			public bool VendaPermiteItemComEstoqueInsuficiente { get; set; }
			#endregion

			#region VendaMostrarProdutoComEstoqueInsuficienteF9
			/// <summary>
			/// Starts the F9 product lookup settings. The flags below control which columns and
			/// search criteria the lookup shows, and whether a supervisor password is needed.
			/// </summary>
			[Column(Name = "VendaMostrarProdEstqInsufi", Header = "Mostrar Produto com Estoque Insuficiente na Consulta(F9)?")]
			public bool VendaMostrarProdutoComEstoqueInsuficienteF9 { get; set; }
			#endregion

			#region VendaHabilitarConsultaF9
			/// <summary>
			/// Per its header, turns the F9 lookup on.
			/// </summary>
			[Column(Name = "VendaHabilitarConsultaF9", Header = "Habilitar Consulta(F9)?")]
			public bool VendaHabilitarConsultaF9 { get; set; }
			#endregion

			#region VendaRequerSenhaSupervisorAoConsultarF9
			/// <summary>
			/// Per its header, asks for a supervisor password before an F9 lookup.
			/// </summary>
			[Column(Name = "VendaRequerSenhaSuperConsultaF9", Header = "Requer senha de supervisor ao consultar com F9?")]
			public bool VendaRequerSenhaSupervisorAoConsultarF9 { get; set; }
			#endregion

			#region VendaMostrarProdutoCodigoF9
			[Column(Name = "VendaMostrarProdCodigo", Header = "Mostrar Código do Produto na Consulta(F9)?")]
			public bool VendaMostrarProdutoCodigoF9 { get; set; }
			#endregion

			#region VendaMostrarProdutoEstoqueAtualF9
			[Column(Name = "VendaMostrarProdEstoqueF9", Header = "Mostrar Estoque Atual do Produto na Consulta(F9)?")]
			public bool VendaMostrarProdutoEstoqueAtualF9 { get; set; }
			#endregion

			#region VendaMostrarProdutoPrecoCustoF9
			/// <summary>
			/// Per its header, shows cost price in the F9 lookup.
			/// </summary>
			[Column(Name = "VendaMostrarProdPrecoCstF9", Header = "Mostrar Preço Custo do Produto na Consulta(F9)?")]
			public bool VendaMostrarProdutoPrecoCustoF9 { get; set; }
			#endregion

			#region VendaConsultarProdutoPorReferenciaF9
			/// <summary>
			/// This flag and the next two add reference, location and brand as search criteria in
			/// the F9 lookup.
			/// </summary>
			[Column(Name = "VendaConsultarProdRefF9", Header = "Consultar Produto por Refêrencia na Consulta(F9)?")]
			public bool VendaConsultarProdutoPorReferenciaF9 { get; set; }
			#endregion

			#region VendaConsultarProdutoPorLocalizacaoF9
			[Column(Name = "VendaConsultarProdLocalF9", Header = "Consultar Produto por Localização na Consulta(F9)?")]
			public bool VendaConsultarProdutoPorLocalizacaoF9 { get; set; }
			#endregion

			#region VendaConsultarProdutoPorMarcaF9
			[Column(Name = "VendaConsultarProdMarcaF9", Header = "Consultar Produto por Marca na Consulta(F9)?")]
			public bool VendaConsultarProdutoPorMarcaF9 { get; set; }
			#endregion

			#region VendaTabelaPrecoPadrao
			/// <summary>
			/// Nullable double, so having no default price table is stored as null and not as 0.
			/// </summary>
			[Column(Name = "VendaTabelaPrecoPadrao", Header = "Tabela Preço Padrão")]
			public double? VendaTabelaPrecoPadrao { get; set; }
			#endregion

			#region VendaPontoVendaPadrao
			/// <summary>
			/// Header refers to the order-ticket sale point. IsNullable = true marks the column as
			/// nullable, matching int?.
			/// </summary>
			[Column(Name = "VendaPontoVendaPadrao", Header = "Ponto de Venda da Comanda", IsNullable = true)]
			public int? VendaPontoVendaPadrao { get; set; }
			#endregion

			#region VendaProdutoComQuantidadePendente
			/// <summary>
			/// Per its header, allows a product with a pending quantity.
			/// </summary>
			[Column(Name = "VendaProdutoComQtdPendente", Header = "Produto com Quantidade Pendente?")]
			public bool VendaProdutoComQuantidadePendente { get; set; }
			#endregion

			#region VendaImprimirDplVenda
			/// <summary>
			/// This flag and the next one control printing the installment-sale DPL, and whether
			/// its products are listed.
			/// </summary>
			[Column(Name = "VendaImprimiDplVenda", Header = "Imprimir DPL Venda Prazo?")]
			public bool VendaImprimirDplVenda { get; set; }
			#endregion

			#region VendaImprimirProdutosDplVenda
			[Column(Name = "VendaImprimiProdutosDplVenda", Header = "Imprimir Produtos na DPL Venda Prazo?")]
			public bool VendaImprimirProdutosDplVenda { get; set; }
			#endregion

			#region VendaImprimirTitulosAbertosDplVenda
			/// <summary>
			/// This flag and the next one control printing open titles at the end of a sale. The
			/// second one prints only the total.
			/// </summary>
			[Column(Name = "VendaImprimiTitulosAbertos", Header = "Imprimir Títulos em Aberto Final Venda")]
			public bool VendaImprimirTitulosAbertosDplVenda { get; set; }
			#endregion

			#region VendaImprimirTitulosAbertosTotalDplVenda
			[Column(Name = "VendaImprimiTitulosAbertosTot", Header = "Imprimir Títulos em Aberto Final Venda - Total")]
			public bool VendaImprimirTitulosAbertosTotalDplVenda { get; set; }
			#endregion

			#region VendaRequerSenhaSupervisorCodigoOuEanNaoLocalizado
			/// <summary>
			/// Per its header, a supervisor password is required when a code or EAN is not found.
			/// </summary>
			[Column(Name = "VendaRequerSenhaSuperCodNaoLoc", Header = "Requer senha de supervisor Código ou EAN não localizado?")]
			public bool VendaRequerSenhaSupervisorCodigoOuEanNaoLocalizado { get; set; }
			#endregion

			#region VendaRequerSenhaSupervisorReimpressoesVenda
			/// <summary>
			/// Per its header, a supervisor password is required to reprint a sale.
			/// </summary>
			[Column(Name = "VendaRequerSenhaSuperReimpVda", Header = "Requer senha de supervisor nas Reimpressoes da Venda?")]
			public bool VendaRequerSenhaSupervisorReimpressoesVenda { get; set; }
			#endregion

			#region VendaIdentificarVendedor
			/// <summary>
			/// The identify-seller settings come as a group: identify at all, identify when the
			/// sale opens, and allow changing the seller.
			/// </summary>
			[Column(Name = "VendaIdentificarVendedor", Header = "Identificar vendedor?")]
			public bool VendaIdentificarVendedor { get; set; }
			#endregion

			#region VendaIdentificarVendedorNaAberturaVenda
			[Column(Name = "VendaIdentificarVendedorAbert", Header = "Identificar vendedor na abertura da venda?")]
			public bool VendaIdentificarVendedorNaAberturaVenda { get; set; }
			#endregion

			#region VendaPermiteAlterarVendedor
			[Column(Name = "VendaPermiteAlterarVendedor", Header = "Permite alterar vendedor?")]
			public bool VendaPermiteAlterarVendedor { get; set; }
			#endregion

			#region VendaIdentificarComprador
			[Column(Name = "VendaIdentificarComprador", Header = "Identificar comprador?")]
			public bool VendaIdentificarComprador { get; set; }
			#endregion

            #region VendaIdentificarConsumidor
            /// <summary>
            /// Stored in its own column, VendaIdentificarConsumidor, separate from
            /// VendaIdentificarComprador above. The two flags are set independently.
            /// </summary>
            [Column(Name = "VendaIdentificarConsumidor", Header = "Identificar comprador?")]
            public bool VendaIdentificarConsumidor { get; set; }
            #endregion

            #region VendaCpfNaNota
            /// <summary>
            /// Per its header, turns on CPF on the receipt.
            /// </summary>
            [Column(Name = "VendaCpfNaNota", Header = "CPF na Nota?")]
			public bool VendaCpfNaNota { get; set; }
			#endregion

			#region VendaIdentificarCanalVenda
			/// <summary>
			/// Like the seller settings, sales-channel identification has a general flag and a flag
			/// for when the sale opens.
			/// </summary>
			[Column(Name = "VendaIdentificarCanalVenda", Header = "Identificar canal de venda?")]
			public bool VendaIdentificarCanalVenda { get; set; }
			#endregion

			#region VendaIdentificarCanalVendaNaAberturaVenda
			[Column(Name = "VendaIdentificarCanalVendaAbertura", Header = "Identificar canal de venda na abertura da venda?")]
			public bool VendaIdentificarCanalVendaNaAberturaVenda { get; set; }
			#endregion

			#region VendaMostrarPainelImpressoes
			/// <summary>
			/// This flag and the next one control the print panel at the end of a sale. The second
			/// one lists fiscal documents first.
			/// </summary>
			[Column(Name = "VendaMostrarPainelImpressoes", Header = "Mostrar Painel de Impressões no final da Venda?")]
			public bool VendaMostrarPainelImpressoes { get; set; }
			#endregion
            
			#region VendaMostrarPainelImpressoesDocsFiscaisPrimeiro
			[Column(Name = "VendaMostrarPainelImpressoesDocsFiscaisPrimeiro", Header = "Mostrar Docs fiscais primeiro no Painel de Impressões no final da Venda?")]
			public bool VendaMostrarPainelImpressoesDocsFiscaisPrimeiro { get; set; }
            #endregion

            #region VendaCampoPrioridadePesquisaProduto
            /// <summary>
            /// Enum that chooses which product field the search tries first. Its column name is
            /// shortened to VendaCampoPrioridadePesqProd.
            /// </summary>
            [Column(Name = "VendaCampoPrioridadePesqProd", Header = "Campo Prioridade de Pesquisa do Produto")]
            public CampoPrioridadePesquisaProdutoEnum VendaCampoPrioridadePesquisaProduto { get; set; }
            #endregion

            #region VendaHabilitaChamadaSenha
            /// <summary>
            /// Per its header, turns on calling customers by ticket number.
            /// </summary>
            [Column(Name = "VendaHabilitaChamadaSenha", Header = "Habilita Chamada por Senha?")]
			public bool VendaHabilitaChamadaSenha { get; set; }
			#endregion

			#region VendaMostrarTrocoUltimaVenda
			/// <summary>
			/// Per its header, shows the change from the last sale.
			/// </summary>
			[Column(Name = "VendaMostraTrocoUltimaVda", Header = "Mostra troco da últuma venda?")]
			public bool VendaMostrarTrocoUltimaVenda { get; set; }
			#endregion

			#region VendaQtdeSegundosFecharTelaTroco
			/// <summary>
			/// Seconds before the change screen closes. For example, 5 closes it after five
			/// seconds, while null means no value was stored.
			/// </summary>
			[Column(Name = "VendaQtdeSegundosFecharTr", Header = "Quantidade Segundos Fechar Tela Troco", IsNullable = true)]
			public int? VendaQtdeSegundosFecharTelaTroco { get; set; }
			#endregion

			#region VendaQtdeSegundosFecharTelaPainelImpressoes
			/// <summary>
			/// Same rule as the change screen timer, applied to the print panel.
			/// </summary>
			[Column(Name = "VendaQtdeSegundosFecharPainelImpressoes", Header = "Quantidade Segundos Fechar Tela Painel de Impressões", IsNullable = true)]
			public int? VendaQtdeSegundosFecharTelaPainelImpressoes { get; set; }
			#endregion

			#region VendaQtdeViasControleEntrega
			/// <summary>
			/// Nullable number of copies for the delivery-control slip.
			/// </summary>
			[Column(Name = "VendaQtdeViasContrEntrega", Header = "Quantidade Vias Controle Entrega", IsNullable = true)]
			public int? VendaQtdeViasControleEntrega { get; set; }
			#endregion

			#region VendaPermitirCancelamentoSomenteUltimaVenda
			/// <summary>
			/// Per its header, only the last sale may be cancelled.
			/// </summary>
			[Column(Name = "VendaPermitirCancSmtUltimaVda", Header = "Permitir somente cancelamento da última Venda?")]
			public bool VendaPermitirCancelamentoSomenteUltimaVenda { get; set; }
			#endregion

			#region VendaPermitirCancelamentoPagamento
			/// <summary>
			/// Per its header, allows cancelling payments.
			/// </summary>
			[Column(Name = "VendaPermitirCancPagamento", Header = "Permitir somente cancelamento de pagamento(s)?")]
			public bool VendaPermitirCancelamentoPagamento { get; set; }
			#endregion

			#region VendaPermiteTrocoValePagamentoDinheiro
			/// <summary>
			/// Rules for giving change. Voucher change on cash payments and change on POS card
			/// payments are separate flags.
			/// </summary>
			[Column(Name = "VendaPermiteTrocoValePagtoDh", Header = "Permite troco em vale no pagamento em dinheiro?")]
			public bool VendaPermiteTrocoValePagamentoDinheiro { get; set; }
			#endregion

			#region VendaPermiteTrocoPagamentoCartaoPos
			[Column(Name = "VendaPermiteTrocoPagamentoCartaoPos", Header = "Permite troco no pagamento com cartão POS?")]
			public bool VendaPermiteTrocoPagamentoCartaoPos { get; set; }
			#endregion

			#region VendaPermitePagamentoComCreditoClienteConsumidor
			/// <summary>
			/// Per its header, allows paying with credit for the default consumer customer.
			/// </summary>
			[Column(Name = "VendaPermitePagtoCreditoClienteConsumidor", Header = "Permite pagamento com crédito para o cliente consumidor padrão?")]
			public bool VendaPermitePagamentoComCreditoClienteConsumidor { get; set; }
			#endregion

			#region VendaRequerSenhaSupervisorAoInformarQtdeItem
			/// <summary>
			/// This flag and the next two add supervisor-password checks for changing item
			/// quantity, cancelling a sale and cancelling an item.
			/// </summary>
			[Column(Name = "VendaRequerSenhaSuperInformarQtdeItem", Header = "Requer senha de supervisor ao informar quantidade de item?")]
			public bool VendaRequerSenhaSupervisorAoInformarQtdeItem { get; set; }
			#endregion

			#region VendaRequerSenhaSupervisorAoCancelar
			[Column(Name = "VendaRequerSenhaSuperCancelar", Header = "Requer senha de supervisor cancelar venda?")]
			public bool VendaRequerSenhaSupervisorAoCancelar { get; set; }
			#endregion

			#region VendaRequerSenhaSupervisorAoCancelarItem
			[Column(Name = "VendaRequerSenhaSuperCancelarItem", Header = "Requer senha de supervisor cancelar item da venda?")]
			public bool VendaRequerSenhaSupervisorAoCancelarItem { get; set; }
			#endregion

			#region VendaRequerNrAutorizacaoPagamentoCartaoPos
			/// <summary>
			/// Per its header, an authorization number is required for POS card payments.
			/// </summary>
			[Column(Name = "VendaRequerNrAutPagamentoCartaoPos", Header = "Requer Nr Autorização no pagamento com cartão POS?")]
			public bool VendaRequerNrAutorizacaoPagamentoCartaoPos { get; set; }
			#endregion

			#region VendaValidarCnpjRedeCartao
			/// <summary>
			/// Per its header, validates the CNPJ of the card network.
			/// </summary>
			[Column(Name = "VendaValidarCnpjRedeCartao", Header = "Validar CNPJ de Rede de Cartão?")]
			public bool VendaValidarCnpjRedeCartao { get; set; }
			#endregion

			#region PreVendaHabilita
			/// <summary>
			/// Starts the pre-sale settings. Per its header, this flag turns pre-sales on.
			/// </summary>
			[Column(Name = "PreVendaHabilita", Header = "Habilita Pré-Venda?")]
			public bool PreVendaHabilita { get; set; }
			#endregion

			#region PreVendaUsarFaturamento
			/// <summary>
			/// Per its header, uses the billing set in the pre-sale.
			/// </summary>
			[Column(Name = "PreVendaUsarFaturamento", Header = "Usar faturamento da Pré-Venda?")]
			public bool PreVendaUsarFaturamento { get; set; }
			#endregion

			#region PreVendaPermiteAlterarFaturamento
			/// <summary>
			/// Pairs with the next flag: this one allows changing pre-sale billing, and the next
			/// adds a supervisor password to that change. The same allow and require-password
			/// pairing repeats below for item, seller, merge and return to counter.
			/// </summary>
			[Column(Name = "PreVendaPermiteAlterarFaturamento", Header = "Permite alterar faturamento da Pré-Venda?")]
			public bool PreVendaPermiteAlterarFaturamento { get; set; }
			#endregion

			#region PreVendaRequerSenhaSupervisorAoAlterarFaturamento
			[Column(Name = "PreVendaRequerSenhaSuperAlterFaturamento", Header = "Requer senha de supervisor ao alterar faturamento da Pré-Venda?")]
			public bool PreVendaRequerSenhaSupervisorAoAlterarFaturamento { get; set; }
			#endregion

			#region PreVendaPermiteAlterarItem
			[Column(Name = "PreVendaPermiteAlterarItem", Header = "Permite alterar item da Pré-Venda?")]
			public bool PreVendaPermiteAlterarItem { get; set; }
			#endregion

			#region PreVendaRequerSenhaSupervisorAoAlterarItem
			[Column(Name = "PreVendaRequerSenhaSuperAlterItem", Header = "Requer senha de supervisor ao alterar item da Pré-Venda?")]
			public bool PreVendaRequerSenhaSupervisorAoAlterarItem { get; set; }
			#endregion

			#region PreVendaPermiteAlterarVendedor
			[Column(Name = "PreVendaPermiteAlterarVend", Header = "Permite alterar vendedor da Pré-Venda?")]
			public bool PreVendaPermiteAlterarVendedor { get; set; }
			#endregion

			#region PreVendaRequerSenhaSupervisorAoAlterarVendedor
			[Column(Name = "PreVendaRequerSenhaSuperAltVend", Header = "Requer senha de supervisor alterar vendedor da Pré-Venda?")]
			public bool PreVendaRequerSenhaSupervisorAoAlterarVendedor { get; set; }
			#endregion

			#region PreVendaPermiteMesclar
			/// <summary>
			/// Pre-sale merge permission, paired with the password flag that follows.
			/// </summary>
			[Column(Name = "PreVendaPermiteMesclar", Header = "Permite mesclar Pré-Vendas?")]
			public bool PreVendaPermiteMesclar { get; set; }
			#endregion

			#region PreVendaRequerSenhaSupervisorAoMesclar
			[Column(Name = "PreVendaRequerSenhaSuperMesclar", Header = "Requer senha de supervisor mesclar Pré-Vendas?")]
			public bool PreVendaRequerSenhaSupervisorAoMesclar { get; set; }
			#endregion

			#region PreVendaPermiteRetornarBalcao
			/// <summary>
			/// Permission to return a pre-sale to the counter, paired with the password flag that
			/// follows.
			/// </summary>
			[Column(Name = "PreVendaPermiteRetornarBalcao", Header = "Permite retornar Pré-Venda para o balcão?")]
			public bool PreVendaPermiteRetornarBalcao { get; set; }
			#endregion

			#region PreVendaRequerSenhaSupervisorAoRetornarBalcao
			[Column(Name = "PreVendaRequerSenhaSuperRetornarBalcao", Header = "Requer senha de supervisor retornar Pré-Venda para o balcão?")]
			public bool PreVendaRequerSenhaSupervisorAoRetornarBalcao { get; set; }
			#endregion

			#region PreVendaPermiteEmitir
			/// <summary>
			/// Per its header, allows issuing a pre-sale.
			/// </summary>
			[Column(Name = "PreVendaPermiteEmitir", Header = "Permite emissão de Pré-Venda?")]
			public bool PreVendaPermiteEmitir { get; set; }
			#endregion

			#region PreVendaMostrarFormaPagamentoNoGrid
			/// <summary>
			/// Per its header, shows the payment method column in the pre-sale grid.
			/// </summary>
			[Column(Name = "PreVendaMostrarFormaPagamentoNoGrid", Header = "Mostrar campo Forma de Pagamento no grid?")]
			public bool PreVendaMostrarFormaPagamentoNoGrid { get; set; }
			#endregion

			#region PreVendaIdentificarComprador
			/// <summary>
			/// Per its header, identifies the buyer on pre-sales, separate from
			/// VendaIdentificarComprador for regular sales.
			/// </summary>
			[Column(Name = "PreVendaIdentificarComprador", Header = "Identificar comprador na pré-venda?")]
			public bool PreVendaIdentificarComprador { get; set; }
			#endregion

			#region AbastecimentoHabilita
			/// <summary>
			/// Starts the fueling settings: enable, automated mode and local reading, followed by
			/// password and rounding rules.
			/// </summary>
			[Column(Name = "AbastecimentoHabilita", Header = "Habilita Abastecimento?")]
			public bool AbastecimentoHabilita { get; set; }
			#endregion

			#region AbastecimentoAutomatizado
			[Column(Name = "AbastecimentoAutomatizado", Header = "Abastecimento automatizado?")]
			public bool AbastecimentoAutomatizado { get; set; }
			#endregion

			#region AbastecimentoLocal
			[Column(Name = "AbastecimentoLocal", Header = "Abastecimento leitura local?")]
			public bool AbastecimentoLocal { get; set; }
			#endregion

			#region AbastecimentoRequerSenhaVendedorNaConclusao
			/// <summary>
			/// Seller password checks are split between finishing the fueling and adding the
			/// fueling item to the sale.
			/// </summary>
			[Column(Name = "AbastecimentoReqSenhaConclusao", Header = "Requer senha vendedor na conclusão")]
			public bool AbastecimentoRequerSenhaVendedorNaConclusao { get; set; }
			#endregion

			#region AbastecimentoRequerSenhaVendedorAoLancarItem
			[Column(Name = "AbastecimentoReqSenhaLancItem", Header = "Requer senha Vendedor ao lançar item na Venda")]
			public bool AbastecimentoRequerSenhaVendedorAoLancarItem { get; set; }
			#endregion

			#region AbastecimentoArredonda
			/// <summary>
			/// Per its header, rounds the item's total price.
			/// </summary>
			[Column(Name = "AbastecimentoArredonda", Header = "Arredonda Preço Total Item?")]
			public bool AbastecimentoArredonda { get; set; }
			#endregion

			#region AbastecimentoPermiteAterarEncerrante
			/// <summary>
			/// Permission to change the totalizer readings at opening or closing. The next flag
			/// adds a supervisor password for that change.
			/// </summary>
			[Column(Name = "AbastecimentoPermAlterEncer", Header = "Permite alterar valores dos Encerrantes na Abertura ou Encerramento?")]
			public bool AbastecimentoPermiteAterarEncerrante { get; set; }
			#endregion

			#region AbastecimentoRequerSenhaSuperAlterarEncerrante
			[Column(Name = "AbastecimentoReqSenhaAltEncer", Header = "Requer senha de supervisor ao alterar valores dos Encerrantes na Abertura ou Encerramento?")]
			public bool AbastecimentoRequerSenhaSuperAlterarEncerrante { get; set; }
			#endregion

			#region RestauranteHabilita
			/// <summary>
			/// Starts the restaurant settings. Per its header, this flag turns restaurant service
			/// on.
			/// </summary>
			[Column(Name = "RestauranteHabilita", Header = "Habilita Atendimento Restaurante?")]
			public bool RestauranteHabilita { get; set; }
			#endregion

			#region RestauranteRequerSenhaVendedorEfetuarPedido
			/// <summary>
			/// Per its header, a seller password is required to place an order.
			/// </summary>
			[Column(Name = "RestauranteRequerSenhaVendPed", Header = "Requer senha de vendedor ao efetuar Pedido?")]
			public bool RestauranteRequerSenhaVendedorEfetuarPedido { get; set; }
			#endregion

			#region RestauranteMostrarConsultaTouchScreenF9
			/// <summary>
			/// Per its header, shows the touch-screen search in the F9 lookup.
			/// </summary>
			[Column(Name = "RestaurantePesquisaTouchF9", Header = "Mostrar Pesquisa Touch Screen na Consulta(F9)?")]
			public bool RestauranteMostrarConsultaTouchScreenF9 { get; set; }
			#endregion

			#region RestauranteProdutoRefeicao
			/// <summary>
			/// Meal and dessert products are stored as nullable doubles with IsNullable = true, so
			/// an unset product reads null and not 0.
			/// </summary>
			[Column(Name = "RestauranteProdutoRefeixao", Header = "Produto Refeição", IsNullable = true)]
			public double? RestauranteProdutoRefeicao { get; set; }
			#endregion

			#region RestauranteProdutoSobremesa
			[Column(Name = "RestauranteProdutoSobremesa", Header = "Produto Sobremesa", IsNullable = true)]
			public double? RestauranteProdutoSobremesa { get; set; }
			#endregion

			#region RestauranteGrupoObrigatorio
			/// <summary>
			/// Nullable int for the required group. Null means no group is configured.
			/// </summary>
			[Column(Name = "RestauranteGrupoObrigatorio", Header = "Grupo Obrigatório", IsNullable = true)]
			public int? RestauranteGrupoObrigatorio { get; set; }
			#endregion

			#region RestauranteSolicitarSeDesejaImprimirComanda
			/// <summary>
			/// The order-ticket printing flags below cover asking before printing, printing from
			/// the manager system, printing during service and printing on fast-food sales.
			/// </summary>
			[Column(Name = "RestauranteSolicitarImprCmda", Header = "Solicitar se deseja imprimir comanda?")]
			public bool RestauranteSolicitarSeDesejaImprimirComanda { get; set; }
			#endregion

			#region RestauranteImpressaoComandaPeloGestor
			[Column(Name = "RestauranteImprCmdaGestor", Header = "Impressão comanda pelo Sistema Gestor?")]
			public bool RestauranteImpressaoComandaPeloGestor { get; set; }
			#endregion

			#region RestauranteImprimirComandaAtendimento
			[Column(Name = "RestauranteImprCmdaAtend", Header = "Imprimir comanda no Atendimento?")]
			public bool RestauranteImprimirComandaAtendimento { get; set; }
			#endregion

			#region RestauranteEnviarPedidoAutomaticamenteAtendimento
			/// <summary>
			/// Per its header, sends the order automatically during service.
			/// </summary>
			[Column(Name = "RestauranteEnvPedidoAutAtend", Header = "Enivar Pedido automaticamente no Atendimento?")]
			public bool RestauranteEnviarPedidoAutomaticamenteAtendimento { get; set; }
			#endregion

			#region RestauranteImprimirComandaVendaFastFood
			[Column(Name = "RestauranteImprCmdaVendaFast", Header = "Imprimir comanda na Venda (Fast Food?)")]
			public bool RestauranteImprimirComandaVendaFastFood { get; set; }
			#endregion

			#region RestauranteImprimirSenhaComanda
			/// <summary>
			/// Per its header, prints the call ticket number on the order ticket.
			/// </summary>
			[Column(Name = "RestauranteImprimirSenhaComanda", Header = "Imprimir senha de chamada na comanda?")]
			public bool RestauranteImprimirSenhaComanda { get; set; }
			#endregion

			#region RestauranteLocalizarComandaEntrarTelaVenda
			/// <summary>
			/// Per its header, looks up an order ticket when the sale screen opens.
			/// </summary>
			[Column(Name = "RestauranteLocalizarCmdaVenda", Header = "Localizar comanda ao entrar na tela de Venda?")]
			public bool RestauranteLocalizarComandaEntrarTelaVenda { get; set; }
			#endregion

			#region RestauranteNaoMostrarFotoGrupoEProdutoNoGrid
			/// <summary>
			/// The "Não" flags are negative: true hides group and product photos in the grid, and
			/// the next one hides the total in the order-ticket grid.
			/// </summary>
			[Column(Name = "RestauranteNaoMostFotGpEProdGd", Header = "Não mostrar foto do Grupo e Produto no Grid?")]
			public bool RestauranteNaoMostrarFotoGrupoEProdutoNoGrid { get; set; }
			#endregion

			#region RestauranteNaoMostrarValorTotalNoGridComandas
			[Column(Name = "RestauranteNaoMostraValorTotalGridComandas", Header = "Não mostrar Valor Total no Grid de Comandas?")]
			public bool RestauranteNaoMostrarValorTotalNoGridComandas { get; set; }
			#endregion

			#region RestauranteNaoInformarQuantidadeAoEfetuarPedido
			/// <summary>
			/// Per its header, skips asking for quantity when placing an order.
			/// </summary>
			[Column(Name = "RestauranteNaoInfoQtdPedido", Header = "Não informar quantidade ao efetuar Pedido?")]
			public bool RestauranteNaoInformarQuantidadeAoEfetuarPedido { get; set; }
			#endregion

			#region RestauranteAutoFinaliarAtendimentoExpress
			/// <summary>
			/// Per its header, finishes express service automatically.
			/// </summary>
			[Column(Name = "RestauranteAutoFinaliarAtendimentoExpress", Header = "Finalizar Automaticamente Atendimento Express?")]
			public bool RestauranteAutoFinaliarAtendimentoExpress { get; set; }
			#endregion

			#region RestauranteTaxaGarcom
			/// <summary>
			/// Non-nullable decimals that read 0 when unset: the waiter service fee and the
			/// live-music cover charge per person.
			/// </summary>
			[Column(Name = "RestauranteTaxaGarcom", Header = "Taxa de serviço do garçom")]
			public decimal RestauranteTaxaGarcom { get; set; }
			#endregion

			#region RestauranteCouvertArtistico
			[Column(Name = "RestauranteCouvertArt", Header = "Valor do couvert artístico por pessoa")]
			public decimal RestauranteCouvertArtistico { get; set; }
			#endregion
            
			#region RestauranteTaxaEntrega
			/// <summary>
			/// The headers treat this value as a percentage and the next one as a fixed amount in
			/// reais. For example, 10 here means 10%, while 10 in RestauranteTaxaEntregaValor means
			/// R$ 10.
			/// </summary>
			[Column(Name = "RestauranteTaxaEntrega", Header = "Taxa de serviço de entrega %")]
			public decimal RestauranteTaxaEntrega { get; set; }
			#endregion
            
			#region RestauranteTaxaEntregaValor
			[Column(Name = "RestauranteTaxaEntregaValor", Header = "Taxa de serviço de entrega R$")]
			public decimal RestauranteTaxaEntregaValor { get; set; }
			#endregion

			#region RestauranteTempoAtualizarComandas
			/// <summary>
			/// This value and the two below are nullable ints: the order-ticket refresh interval
			/// and how many order tickets and products each grid holds. Null means unset.
			/// </summary>
			[Column(Name = "RestauranteTempoAtualizarComandas", Header = "Tempo para atualizar comandas automaticamente")]
			public int? RestauranteTempoAtualizarComandas { get; set; }
			#endregion

			#region RestauranteQuantidadeComandasGrid
			[Column(Name = "RestauranteQuantidadeComandasGrid", Header = "Quantidade de comandas no grid")]
			public int? RestauranteQuantidadeComandasGrid { get; set; }
			#endregion

			#region RestauranteQuantidadeProdutosGrid
			[Column(Name = "RestauranteQuantidadeProdutosGrid", Header = "Quantidade de produtos no grid")]
			public int? RestauranteQuantidadeProdutosGrid { get; set; }
			#endregion

			#region FinanceiroRecebimentoHabilita
			/// <summary>
			/// Starts the finance settings. Per its header, this flag turns on receiving payments
			/// on titles.
			/// </summary>
			[Column(Name = "FinanceiroRecebimentoHabilita", Header = "Habilita Recebimento Títulos?")]
			public bool FinanceiroRecebimentoHabilita { get; set; }
			#endregion

			#region FinanceiroRecebimentoImprimirTitulosAbertosAposBaixa
			/// <summary>
			/// Per its header, prints the remaining open titles after a payment is recorded.
			/// </summary>
			[Column(Name = "FinanceiroRecImprimiDplAberta", Header = "Imprimir Títulos em Aberto no final da baixa?")]
			public bool FinanceiroRecebimentoImprimirTitulosAbertosAposBaixa { get; set; }
			#endregion

			#region FinanceiroRecebimentoImprimirDplRefatura
			/// <summary>
			/// Per its header, prints the rebilling DPL. The next flag includes it in the
			/// cash-register movement.
			/// </summary>
			[Column(Name = "FinanceiroRecImprimiDplRefat", Header = "Imprimir DPL Refatura?")]
			public bool FinanceiroRecebimentoImprimirDplRefatura { get; set; }
			#endregion

			#region FinanceiroRecebimentoIncluirDplRefaturaMovimentacaoRegistradora
			[Column(Name = "FinanceiroRecInlcuiDplRefatMovReg", Header = "Incluir DPL Refatura na Movimentação da Registradora?")]
			public bool FinanceiroRecebimentoIncluirDplRefaturaMovimentacaoRegistradora { get; set; }
			#endregion

			#region FinanceiroRecebimentoRequerSenhaSupervisorNaBaixaDpl
			/// <summary>
			/// Per its header, a supervisor password is required when recording DPL payments.
			/// </summary>
			[Column(Name = "FinanceiroRecRequerSenSupBxDpl", Header = "Requer senha de supervisor nas Baiaxas de DPLs?")]
			public bool FinanceiroRecebimentoRequerSenhaSupervisorNaBaixaDpl { get; set; }
			#endregion

			#region FinanceiroRecebimentoConfirmarImpressaoRecibo
			/// <summary>
			/// This flag and the next one control the DPL payment receipt: confirming before
			/// printing, and allowing an on-screen view.
			/// </summary>
			[Column(Name = "FinanceiroRecConfirmarImpressaoRecibo", Header = "Confirmar impressão do Recibo na Baixa de DPLs?")]
			public bool FinanceiroRecebimentoConfirmarImpressaoRecibo { get; set; }
			#endregion

			#region FinanceiroRecebimentoPermitirVisualizacaoRecibo
			[Column(Name = "FinanceiroRecPermitirVisualizacaoRecibo", Header = "Permitir Visualização do Recibo da Baixa de DPLs")]
			public bool FinanceiroRecebimentoPermitirVisualizacaoRecibo { get; set; }
			#endregion

			#region FinanceiroNaoAplicarRegrasEmCheque
			/// <summary>
			/// Per its header, does not apply the rules to cheques.
			/// </summary>
			[Column(Name = "FinanceiroNaoAplRegrasCheque", Header = "Não Aplicar Regras em Cheque?")]
			public bool FinanceiroNaoAplicarRegrasEmCheque { get; set; }
			#endregion

			#region FinanceiroNaoImprimirMovRegistradoraConferenciaCega
			/// <summary>
			/// Negative flag. Per its header, true skips printing the movement for the blind cash
			/// count.
			/// </summary>
			[Column(Name = "FinanceiroNaoImprConfCega", Header = "Não Imprimir movimentação Conf. Cega?")]
			public bool FinanceiroNaoImprimirMovRegistradoraConferenciaCega { get; set; }
			#endregion

			#region FinanceiroImprimirTotaisVendaMovRegistradora
			/// <summary>
			/// The cash-register movement printout flags cover sales totals, and fueling per
			/// attendant either in detail or as totals only.
			/// </summary>
			[Column(Name = "FinanceiroImprTotVendaMovReg", Header = "Imprimir Totais de Vendas na Movimentação da Registradora?")]
			public bool FinanceiroImprimirTotaisVendaMovRegistradora { get; set; }
			#endregion

			#region FinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora
			[Column(Name = "FinanceiroImprirAbastPorFrentistaMovReg", Header = "Imprimir Abastecimentos Por Frentista na Movimentação da Registradora?")]
			public bool FinanceiroImprimirAbastecimentoPorFrentistaMovRegistradora { get; set; }
			#endregion

			#region FinanceiroImprimirAbastecimentoPorFrentistaMovRegistradoraTotais
			[Column(Name = "FinanceiroImprirAbastPorFrentistaMovRegTot", Header = "Imprimir Abastecimentos Por Frentista na Movimentação da Registradora (Apenas Totais)?")]
			public bool FinanceiroImprimirAbastecimentoPorFrentistaMovRegistradoraTotais { get; set; }
			#endregion

			#region FinanceiroPermitirVisualizacaoMovRegistradora
			/// <summary>
			/// Per its header, allows viewing the cash-register movement.
			/// </summary>
			[Column(Name = "FinanceiroPermitirVisualizacaoMovReg", Header = "Permitir Visualização da Movimentação da Registradora?")]
			public bool FinanceiroPermitirVisualizacaoMovRegistradora { get; set; }
			#endregion

			#region FinanceiroLimiteMinimoEfetuarSangria
			/// <summary>
			/// Non-nullable decimal that reads 0 when unset. Per its header, it is the minimum
			/// amount before a cash withdrawal can be made.
			/// </summary>
			[Column(Name = "FinanceiroLimiteMinEfSangria", Header = "Limite Mínimo para Efetuar Sangria")]
			public decimal FinanceiroLimiteMinimoEfetuarSangria { get; set; }
			#endregion

			#region FinanceiroQtdeViasSangriaSuprimento
			/// <summary>
			/// This value and the next are nullable copy counts, for withdrawal and deposit slips
			/// and for DPL payment receipts.
			/// </summary>
			[Column(Name = "FinanceiroQtdViasSangriaSupr", Header = "Quantidade Vias Sangria/Suprimento")]
			public int? FinanceiroQtdeViasSangriaSuprimento { get; set; }
			#endregion

			#region FinanceiroQtdeViasReciboBaixaDpl
			[Column(Name = "FinanceiroQtdViasReciboBaixaDpl", Header = "Quantidade Vias Recibo DPL")]
			public int? FinanceiroQtdeViasReciboBaixaDpl { get; set; }
			#endregion

			#region FinanceiroRegistradorasAutorizadas
			/// <summary>
			/// Authorized cash registers kept in one string with no declared length. The class does
			/// not parse or validate it.
			/// </summary>
			[Column(Name = "FinanceiroRegistradorasAutor", Header = "Registradoras Autorizadas")]
			public string FinanceiroRegistradorasAutorizadas { get; set; }
			#endregion

			#region SistemaEmpresa
			/// <summary>
			/// Non-nullable double for the default company. An instance that was never loaded holds
			/// 0.
			/// </summary>
			[Column(Name = "SistemaEmpresa", Header = "Empresa Padrão")]
			public double SistemaEmpresa { get; set; }
			#endregion

			#region SistemaTelaCheia
			/// <summary>
			/// Per its header, turns on full screen for the point of sale.
			/// </summary>
			[Column(Name = "SistemaTelaCheia", Header = "Habilita Tela Cheia do PDV?")]
			public bool SistemaTelaCheia { get; set; }
			#endregion

			#region SistemaConsultaTextoLivre
			/// <summary>
			/// Per its header, searches by free text in the lookups.
			/// </summary>
			[Column(Name = "SistemaConsultaTextoLivre", Header = "Pesquisar por texto livre nas Pesquisas?")]
			public bool SistemaConsultaTextoLivre { get; set; }
			#endregion

			#region SistemaEfetuaBkpAutomatico
			/// <summary>
			/// Per its header, runs an automatic backup at startup.
			/// </summary>
			[Column(Name = "SistemaEfetuaBkpAutomatico", Header = "Efetuar Backup Automático ao Iniciar?")]
			public bool SistemaEfetuaBkpAutomatico { get; set; }
			#endregion

			#region SistemaTema
			/// <summary>
			/// Theme (skin) name, with a declared length of 20 characters.
			/// </summary>
			[Column(Name = "SistemaTema", Header = "Tema (Skin)", Length = 20)]
			public string SistemaTema { get; set; }
			#endregion

			#region SistemaWebServiceUrl
			/// <summary>
			/// Web service address, with a declared length of 250 characters.
			/// </summary>
			[Column(Name = "SistemaWebServiceUrl", Header = "Webservice URL", Length = 250)]
			public string SistemaWebServiceUrl { get; set; }
			#endregion

			#region SistemaRecebimentoDadosHoras
			/// <summary>
			/// Data-receiving schedule held as a single string. Its format is not defined by this
			/// class.
			/// </summary>
			[Column(Name = "SistemaRecDadosHoras", Header = "Horários Recebimento Dados")]
			public string SistemaRecebimentoDadosHoras { get; set; }
			#endregion

			#region SistemaRecebimentoDadosTempoTolerancia
			/// <summary>
			/// Non-nullable int for the minimum gap between data-receiving times. It reads 0 when
			/// unset.
			/// </summary>
			[Column(Name = "SistemaRecDadosTmpTolerancia", Header = "Tolerância Mínima entre Horários Recebimento Dados")]
			public int SistemaRecebimentoDadosTempoTolerancia { get; set; }
			#endregion

			#region SistemaRecebimentoDadosCategoriasTabelas
			/// <summary>
			/// Table categories for data receiving, held in one string with a declared length of
			/// 250.
			/// </summary>
			[Column(Name = "SistemaRecDadosCategTabelas", Header = "Categorias de Tabelas Recebimento Dados", Length = 250)]
			public string SistemaRecebimentoDadosCategoriasTabelas { get; set; }
			#endregion

			#region SistemaPosicaoCupomNaTela
			/// <summary>
			/// Screen position of the receipt, stored as a plain int with no enum limiting its
			/// values.
			/// </summary>
			[Column(Name = "SistemaPosicaoCupomNaTela", Header = "Posição do Cupom na Tela")]
			public int SistemaPosicaoCupomNaTela { get; set; }
			#endregion

			#region SistemaFonte
			/// <summary>
			/// Font setting stored as text with no declared length.
			/// </summary>
			[Column(Name = "SistemaFonte", Header = "Fonte")]
			public string SistemaFonte { get; set; }
			#endregion

			#region SistemaConfigGestorId
			/// <summary>
			/// This value and the next two record which configuration in the manager system this
			/// row matches: a nullable id, a description of up to 60 characters and a PC address of
			/// up to 30.
			/// </summary>
			[Column(Name = "SistemaConfigGestorId", Header = "ID Configurações no Sistema Gestor")]
			public int? SistemaConfigGestorId { get; set; }
			#endregion

			#region SistemaConfigGestorDescricao
			/// <summary>
			/// The description that ToString returns, so setting it changes how an instance shows
			/// up in lists and debuggers.
			/// </summary>
			[Column(Name = "SistemaConfigGestorDescricao", Header = "Descrição Configurações no Sistema Gestor", Length = 60)]
			public string SistemaConfigGestorDescricao { get; set; }
			#endregion

			#region SistemaConfigGestorIp
			[Column(Name = "SistemaConfigGestorIp", Header = "IP do PC Configurações no Sistema Gestor", Length = 30)]
			public string SistemaConfigGestorIp { get; set; }
			#endregion

			#region EpharmaHabilita
			/// <summary>
			/// Starts the settings for an external integration. This flag turns it on, and the
			/// following properties hold its environment, URLs and image transfer details.
			/// </summary>
			[Column(Name = "EpharmaHabilita", Header = "Habilitar e-Pharma?")]
			public bool EpharmaHabilita { get; set; }
			#endregion

			#region EpharmaAmbiente
			/// <summary>
			/// Enum-typed environment. Per the headers of the next two columns, one URL is for
			/// homologation and the other for production.
			/// </summary>
			[Column(Name = "EpharmaAmbiente", Header = "Ambiente")]
			public SistemaEpharmaAmbiente EpharmaAmbiente { get; set; }
			#endregion

			#region EpharmaUrlHomologacao
			[Column(Name = "EpharmaUrlHomologacao", Header = "URL Homologação", Length = 250)]
			public string EpharmaUrlHomologacao { get; set; }
			#endregion

			#region EpharmaUrlProducao
			[Column(Name = "EpharmaUrlProducao", Header = "URL Produção", Length = 250)]
			public string EpharmaUrlProducao { get; set; }
			#endregion

			#region EpharmaFtpImagens
			/// <summary>
			/// Image transfer address with a declared length of 250. Login and password follow,
			/// each with a declared length of 30.
			/// </summary>
			[Column(Name = "EpharmaFtpImagens", Header = "FTP Imagens Cópias Receita", Length = 250)]
			public string EpharmaFtpImagens { get; set; }
			#endregion

			#region EpharmaFtpLogin
			[Column(Name = "EpharmaFtpLogin", Header = "Login do FTP Imagens", Length = 30)]
			public string EpharmaFtpLogin { get; set; }
			#endregion

			#region EpharmaFtpSenha
			[Column(Name = "EpharmaFtpSenha", Header = "Senha do FTP Imagens", Length = 30)]
			public string EpharmaFtpSenha { get; set; }
			#endregion

			#region ScanntechHabilita
			/// <summary>
			/// Enable flag for another integration. The nullable cash-register id that follows
			/// stays null until it is configured.
			/// </summary>
			[Column(Name = "ScanntechHabilita", Header = "Habilitar Scanntech?")]
			public bool ScanntechHabilita { get; set; }
			#endregion

			#region ScanntechCaixaId
			[Column(Name = "ScanntechCaixaId", Header = "ID Caixa Scanntech", IsNullable = true)]
			public int? ScanntechCaixaId { get; set; }
			#endregion

			#region ZeDeliveryHabilita
			/// <summary>
			/// Starts a delivery-order integration: enable flag, automatic order acceptance,
			/// refresh interval, copies per order and its own printer.
			/// </summary>
			[Column(Name = "ZeDeliveryHabilita", Header = "Habilitar Zé Delivery?")]
			public bool ZeDeliveryHabilita { get; set; }
			#endregion

			#region ZeDeliveryAceiteAutomatico
			[Column(Name = "ZeDeliveryAceiteAutomatico", Header = "Aceite Automático Pedidos Zé?")]
			public bool ZeDeliveryAceiteAutomatico { get; set; }
			#endregion

			#region ZeDeliveryTempoAtualizarPedidos
			/// <summary>
			/// Nullable refresh interval and copy count. Null means no value is stored, which is
			/// different from 0.
			/// </summary>
			[Column(Name = "ZeDeliveryTempoAtualizarPedidos", Header = "Tempo para atualizar Pedidos Zé automaticamente")]
			public int? ZeDeliveryTempoAtualizarPedidos { get; set; }
			#endregion

			#region ZeDeliveryQtdeViasPedido
			[Column(Name = "ZeDeliveryQtdeViasPedido", Header = "Quantidade Vias Pedido Zé")]
			public int? ZeDeliveryQtdeViasPedido { get; set; }
			#endregion

			#region ZeDeliveryImpressora
			[Column(Name = "ZeDeliveryImpressora", Header = "Impressora", Length = 100)]
			public string ZeDeliveryImpressora { get; set; }
			#endregion

			#region VipCommerceHabilita
			/// <summary>
			/// Enable flag for one more integration, followed by its nullable order-refresh
			/// interval.
			/// </summary>
			[Column(Name = "VipCommerceHabilita", Header = "Habilitar Vip Commerce?")]
			public bool VipCommerceHabilita { get; set; }
			#endregion

			#region VipCommerceTempoAtualizarPedidos
			[Column(Name = "VipCommerceTempoAtualizarPedidos", Header = "Tempo para atualizar Pedidos Vip Commerce automaticamente")]
			public int? VipCommerceTempoAtualizarPedidos { get; set; }
            #endregion

        #endregion

        #region Override
        /// <summary>
        /// Provides a readable label for an instance by returning the manager-system configuration
        /// description.
        /// </summary>
        public override string ToString()
        {
            // The ?? operator falls back only when the value is null. A description of "Caixa 1"
            // returns "Caixa 1", null returns the base ToString result, and an empty string is
            // returned as is.
            return SistemaConfigGestorDescricao ?? base.ToString();
        }
        #endregion
    }
}
