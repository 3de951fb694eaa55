// Stand-in for OpenAC.Net.TEF (the TEF managers: CliSiTef, TEF Dial and others). No TEF manager or
// pin pad runs here: a sale (CRT) is answered by this process itself, approved for the amount asked
// with a sequential NSU, and kept as a pending answer until it is confirmed or cancelled; an
// administrative operation (ADM) is answered as not approved.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using OpenAC.Net.TEF.Events;

namespace OpenAC.Net.TEF
{
    public enum TEFTipo
    {
        [Description("Nenhum")]
        TEFNenhum,
        [Description("TEF Dial")]
        TEFDial,
        [Description("GetNet")]
        TEFGetNet,
        [Description("SiTef")]
        TEFSiTef,
        [Description("CliSiTef")]
        CliSiTef,
        [Description("Fiserv")]
        Fiserv,
        [Description("Recarga Celular")]
        RecargaCelular,
        [Description("Nenhum TEF")]
        NenhumTEF
    }

    public enum EstadoVenda
    {
        Nenhum,
        NaoInicializada,
        Livre,
        Iniciou,
        Venda,
        Pagamento,
        Cancelada
    }

    public enum InfoVenda
    {
        EstadoVenda
    }

    public enum OperacaoMensagem
    {
        ExibeMensagem,
        RemoveMensagem,
        MostraOperador,
        RemoveMSGOperador,
        MostraCliente,
        RemoveMSGCliente,
        ObtemConfirmacao,
        MostrarMensagem,
        MostrarMensagemPerguntaSimNao
    }

    public enum ModalResult
    {
        // Numbered as the dialog results a message box answers with.
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }

    public enum RetornoEvento
    {
        NaoProcessado,
        Processado
    }

    public class Identificacao
    {
        public string RazaoSocial { get; set; }
        public string SoftwareHouse { get; set; }
        public string NomeAplicacao { get; set; }
        public string VersaoAplicacao { get; set; }
    }

    /// <summary>
    /// One answer of the TEF manager; its fields are read by their CliSiTef/TEF Dial field number.
    /// </summary>
    public class RetornoTEF
    {
        private readonly Dictionary<int, string> informacoes = new Dictionary<int, string>();

        public bool TransacaoAprovada { get; set; }
        public string NSU { get; set; }
        public decimal ValorTotal { get; set; }
        public decimal Saque { get; set; }
        public decimal Desconto { get; set; }
        public string ImagemComprovante { get; set; } = string.Empty;
        public string ArqBackup { get; set; }

        internal void Informar(int campo, string valor) => informacoes[campo] = valor;

        public string LeInformacaoAsString(int campo) => informacoes.TryGetValue(campo, out var valor) ? valor : string.Empty;

        public int LeInformacaoAsInt(int campo) => int.TryParse(LeInformacaoAsString(campo), out var valor) ? valor : 0;

        public int LeInformacaoAsInt32(int campo) => LeInformacaoAsInt(campo);

        /// <summary>
        /// The receipt's lines, for the customer's copy and the establishment's copy.
        /// </summary>
        public IEnumerable<string> ImagemComprovante1aVia => (ImagemComprovante ?? string.Empty).Split('\n');

        public IEnumerable<string> ImagemComprovante2aVia => ImagemComprovante1aVia;

        public decimal LeInformacaoAsDecimal(int campo) => decimal.TryParse(LeInformacaoAsString(campo), out var valor) ? valor : 0m;

        public bool ValidarCpf() => false;
    }

    public class TEFCliSiTef
    {
        public string CnpjEstabelecimento { get; set; }
        public string CnpjAutomacao { get; set; }
        public string EnderecoIP { get; set; }
        public string CodigoLoja { get; set; }
        public string NumeroTerminal { get; set; }
        public string DocumentoFiscal { get; set; }
        public string Restricoes { get; set; }
        public int OperacaoCRT { get; set; }
        public int OperacaoADM { get; set; }

        public event EventHandler<ExibeMenuEventArgs> OnExibeMenu;
        public event EventHandler<ObtemCampoEventArgs> OnObtemCampo;

        /// <summary>
        /// There is no pin pad, so no CPF is typed on it.
        /// </summary>
        public bool ObtemCpfPinPad(out string cpf)
        {
            cpf = null;
            return false;
        }

        public bool VerificaPresencaPinPad() => false;
    }

    public class OpenTEF
    {
        private int ultimoNsu;

        public TEFTipo GpAtual { get; set; }
        public bool MultiplosCartoes { get; set; }
        public bool SuportaSaque { get; set; }
        public bool SuportaDesconto { get; set; }
        public bool ConfirmarDepoisDosComprovantes { get; set; }
        public int NumVias { get; set; }
        public bool IsDFe { get; set; }
        public Identificacao Identificacao { get; } = new Identificacao();
        public TEFCliSiTef TEFCliSiTef { get; } = new TEFCliSiTef();
        public RetornoTEF Resposta { get; private set; }
        public List<RetornoTEF> RespostasPendentes { get; } = new List<RetornoTEF>();

        public event EventHandler OnLimpaTeclado;
        public event EventHandler<ExecutaAcaoEventArgs> OnBloqueiaMouseTeclado;
        public event EventHandler OnAntesFinalizarRequisicao;
        public event EventHandler OnAntesCancelarTransacao;
        public event EventHandler OnDepoisConfirmarTransacoes;
        public event EventHandler OnDepoisCancelarTransacoes;
        public event EventHandler OnMudaEstadoReq;
        public event EventHandler OnMudaEstadoResp;
        public event EventHandler<AguardaRespEventArgs> OnAguardaResp;
        public event EventHandler<ExecutaAcaoEventArgs> OnRestauraFocoAplicacao;
        public event EventHandler<ExibeMensagemEventArgs> OnExibeMensagem;
        public event EventHandler<ComandaVendaImprimeViaEventArgs> OnComandaVendaImprimeVia;
        public event EventHandler<ComandaVendaAbreVinculadoEventArgs> OnComandaVendaAbreVinculado;
        public event EventHandler<ComandaVendaEventArgs> OnComandaVenda;
        public event EventHandler<InfoVendaEventArgs> OnInfoVenda;
        public event EventHandler<ExibeQRCodeEventArgs> OnExibeQRCode;

        public void Inicializar(TEFTipo tipo) => GpAtual = tipo;

        /// <summary>
        /// A card sale for the amount: approved here and left pending until confirmed or cancelled.
        /// </summary>
        public bool CRT(decimal valor, string indiceFpg, string documentoVinculado, int moeda)
        {
            Resposta = new RetornoTEF { TransacaoAprovada = true, ValorTotal = valor, NSU = (++ultimoNsu).ToString("D6") };
            RespostasPendentes.Add(Resposta);
            return true;
        }

        public void ADM(TEFTipo tipo) => Resposta = new RetornoTEF { TransacaoAprovada = false };

        public void CancelarTransacoesPendentes() => RespostasPendentes.Clear();

        public void ImprimirTransacoesPendentes()
        {
        }
    }
}
