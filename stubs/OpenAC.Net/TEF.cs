// Stand-in for OpenAC.Net.TEF (the TEF managers: CliSiTef, TEF Dial and others). The TEF Dial kind
// (TEF Dial, GetNet) talks to the standard manager (GP) by files, as that protocol does: a request
// "IntPos.001" is written to REQ, the manager acknowledges it with "IntPos.Sts" in RESP and answers
// a sale (CRT) with "IntPos.001" in RESP, whose "NNN-MMM = value" fields are read; an approved sale
// stays pending until it is confirmed (CNF, once its receipts are printed) or cancelled (NCN). The
// exchange folder is the setting "OpenAC.Net.TEF.Diretorio" (default C:\TEF_DIAL). No pin pad runs
// here: the other managers are not available, and an administrative operation (ADM) is answered
// as not approved.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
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

        /// <summary>
        /// A manager's answer file: field 009 "0" approves, 012 is the NSU, 003 the amount in
        /// cents, the 029 lines the receipt.
        /// </summary>
        internal static RetornoTEF Ler(IEnumerable<string> linhas, string arqBackup)
        {
            var retorno = new RetornoTEF { ArqBackup = arqBackup };
            var comprovante = new List<string>();
            foreach (var linha in linhas)
            {
                var igual = linha.IndexOf(" = ", StringComparison.Ordinal);
                if (igual != 7)
                    continue;
                var campo = int.Parse(linha.Substring(0, 3));
                var valor = linha.Substring(10);
                if (campo == 29)
                    comprovante.Add(valor.Trim('"'));
                else if (linha.Substring(4, 3) == "000")
                    retorno.Informar(campo, valor);
            }
            retorno.TransacaoAprovada = retorno.LeInformacaoAsString(9) == "0";
            retorno.NSU = retorno.LeInformacaoAsString(12);
            retorno.ValorTotal = retorno.LeInformacaoAsDecimal(3) / 100;
            retorno.ImagemComprovante = string.Join("\n", comprovante);
            return retorno;
        }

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
        private static int ultimaRequisicao = (int)(DateTime.Now.Ticks / TimeSpan.TicksPerSecond % 1000000);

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

        private bool IsTefDial => GpAtual == TEFTipo.TEFDial || GpAtual == TEFTipo.TEFGetNet;

        private static string Diretorio => Environment.GetEnvironmentVariable("OpenAC.Net.TEF.Diretorio") ?? @"C:\TEF_DIAL";

        /// <summary>
        /// The manager of the TEF Dial kind must answer an activity check (ATV).
        /// </summary>
        public void Inicializar(TEFTipo tipo)
        {
            GpAtual = tipo;
            if (IsTefDial)
                Requisitar("ATV");
        }

        /// <summary>
        /// A card sale for the amount, answered by the manager; an approved one stays pending.
        /// </summary>
        public bool CRT(decimal valor, string indiceFpg, string documentoVinculado, int moeda)
        {
            if (!IsTefDial)
                throw new InvalidOperationException($"TEF '{GpAtual}': gerenciador não disponível.");

            Resposta = Requisitar("CRT", $"002-000 = {documentoVinculado}", $"003-000 = {Math.Round(valor * 100):0}", $"004-000 = {moeda}");
            if (Resposta.TransacaoAprovada)
                RespostasPendentes.Add(Resposta);
            var mensagem = Resposta.LeInformacaoAsString(30);
            if (mensagem.Length > 0)
                OnExibeMensagem?.Invoke(this, new ExibeMensagemEventArgs { Operacao = OperacaoMensagem.MostraOperador, Mensagem = mensagem });
            return true;
        }

        public void ADM(TEFTipo tipo) => Resposta = new RetornoTEF { TransacaoAprovada = false };

        public void CancelarTransacoesPendentes() => Finalizar("NCN");

        /// <summary>
        /// Each pending sale's receipt is handed over for each copy, then the sale is confirmed.
        /// </summary>
        public void ImprimirTransacoesPendentes()
        {
            foreach (var resposta in RespostasPendentes)
                for (var via = 1; via <= Math.Max(NumVias, 1); via++)
                    OnComandaVendaImprimeVia?.Invoke(this, new ComandaVendaImprimeViaEventArgs { Via = via, ImagemComprovante = resposta.ImagemComprovante });
            Finalizar("CNF");
        }

        private void Finalizar(string header)
        {
            if (IsTefDial)
                foreach (var resposta in RespostasPendentes)
                    Requisitar(header, $"010-000 = {resposta.LeInformacaoAsString(10)}", $"012-000 = {resposta.NSU}", $"027-000 = {resposta.LeInformacaoAsString(27)}");
            RespostasPendentes.Clear();
        }

        /// <summary>
        /// Writes the request, waits for the manager's acknowledgement and, for a sale, for its
        /// answer, which is kept as a backup file.
        /// </summary>
        private RetornoTEF Requisitar(string header, params string[] campos)
        {
            var id = Interlocked.Increment(ref ultimaRequisicao);
            var req = Path.Combine(Diretorio, "REQ");
            var resp = Path.Combine(Diretorio, "RESP");
            Directory.CreateDirectory(req);
            Directory.CreateDirectory(resp);
            var linhas = new[] { $"000-000 = {header}", $"001-000 = {id}" }.Concat(campos).Concat(new[] { "999-999 = 0" });
            File.WriteAllLines(Path.Combine(req, "IntPos.tmp"), linhas);
            File.Move(Path.Combine(req, "IntPos.tmp"), Path.Combine(req, "IntPos.001"));

            if (Aguardar(Path.Combine(resp, "IntPos.Sts"), id, 7) == null)
            {
                File.Delete(Path.Combine(req, "IntPos.001"));
                throw new InvalidOperationException("Gerenciador Padrão não está ativo.");
            }
            if (header != "CRT")
                return null;

            var resposta = Aguardar(Path.Combine(resp, "IntPos.001"), id, 120)
                ?? throw new InvalidOperationException("Gerenciador Padrão não respondeu.");
            var backup = Path.Combine(Diretorio, $"IntPos.{id}.bak");
            File.WriteAllLines(backup, resposta);
            return RetornoTEF.Ler(resposta, backup);
        }

        /// <summary>
        /// The lines of the manager's file for this request, read and removed once it is there.
        /// </summary>
        private static string[] Aguardar(string arquivo, int id, int segundos)
        {
            for (var fim = DateTime.Now.AddSeconds(segundos); DateTime.Now < fim; Thread.Sleep(100))
            {
                if (!File.Exists(arquivo))
                    continue;
                var linhas = File.ReadAllLines(arquivo);
                if (!linhas.Contains($"001-000 = {id}") || !linhas.Any(l => l.StartsWith("999-999")))
                    continue;
                File.Delete(arquivo);
                return linhas;
            }
            return null;
        }
    }
}
