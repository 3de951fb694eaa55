/*
 * Shows one attendance tile in a grid: the comanda number, a short client name, a currency value
 * and an image, plus an info icon with a tooltip. The setters store each value and refresh its
 * label at once. MostrarStatusComanda must run after Localizacao, Cliente and CompradorOuDescricao
 * are set, because it builds the local tooltip text from them at call time and decides whether the
 * icon is visible. Hovering the icon shows that local text, or a wait message, right away. It then
 * starts a background load of the attendance by AtendimentoId, whose continuation replaces the
 * tooltip with the local text followed by the loaded details.
 */
using Veltatec.Win.UI.Gui.Controls;
using Veltatec.Win.UI.Properties;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Business.Operacoes.Atendimento;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Utils;
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using PelnoDex.PDV.Forms.Venda;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Base.Utils;
using System.Linq.Expressions;

namespace PelnoDex.PDV.Gui.UserControls.GridRow
{
    public partial class UcGridItemAtendimentoMapa : UcListItem
    {
        #region Atributos
        /// <summary>
        /// Text colour shared by the three labels, assigned once in InitComponent.
        /// </summary>
        private Color fontColor;

        /// <summary>
        /// Image handed to the final tooltip: the photo when it came through Foto, otherwise the
        /// info icon's own image.
        /// </summary>
        private Image imgToolTip;
        /// <summary>
        /// Local tooltip text built by MostrarStatusComanda; the loaded attendance details are
        /// appended after it.
        /// </summary>
        private string info;

        private ComandaVO comanda;
        private LocalizacaoComandaVO localizacao;
        private ClienteVO cliente;
        private decimal valor;
        /// <summary>
        /// Free buyer or description text; when non-empty it wins over the client for the short
        /// label and is also appended to the tooltip text.
        /// </summary>
        private string compradorOuDescricao;
        #endregion

        #region Propriedades
        public ClienteVO Cliente { get => cliente; set => SetCliente(value); }
        /// <summary>
        /// The setter reads value.Id, so assigning null throws a NullReferenceException.
        /// </summary>
        public ComandaVO Comanda { get => comanda; set => SetComanda(value); }
        public LocalizacaoComandaVO Localizacao { get => localizacao; set => SetLocalizacao(value); }
        /// <summary>
        /// Imagem and Foto share the same picture box and differ only in the isFoto flag passed to
        /// SetImagem.
        /// </summary>
        public Image Imagem { get => imgComanda.Image; set => SetImagem(value); }
        public Image Foto { get => imgComanda.Image; set => SetImagem(value, true); }
        public decimal Valor { get => valor; set => SetValor(value); }

        /// <summary>
        /// When set, the info icon is shown and hovering it loads the attendance with this id.
        /// </summary>
        public double? AtendimentoId { get; set; }
        public string CompradorOuDescricao { get => compradorOuDescricao; set => SetCompradorOuDescricao(value); }

        /// <summary>
        /// False when there is no client, when the client is the configured consumer client, or
        /// when reading the configuration throws.
        /// </summary>
        public bool ContemCliente => GetContemCliente();
        public bool ContemLocalizacao => Localizacao != null;
        public bool ContemComanda => Comanda != null;
        #endregion

        #region Construtores
        /// <summary>
        /// The designer controls must exist before InitComponent restyles them.
        /// </summary>
        public UcGridItemAtendimentoMapa()
        {
            InitializeComponent();
            InitComponent();
        }

        private void InitComponent()
        {
            fontColor = Color.FromArgb(55, 55, 55);

            lblCliente.Font = new Font(lblCliente.Font.Name, 7.25f, FontStyle.Bold);
            lblCliente.ForeColor = fontColor;
            lblCliente.Text = string.Empty;

            FontSizeHelper.SetContentFontSize(lblComanda, FontStyle.Bold);
            lblComanda.ForeColor = fontColor;

            FontSizeHelper.SetContentFontSize(lblValor, FontStyle.Bold);
            lblValor.ForeColor = fontColor;

            imgInfo.Image = (Image)ControlUtils.ApplyColorSubstitution(Veltatec.Win.UI.Properties.Resources.ImgBtnInfo);
        }
        #endregion

        #region Métodos
        private void SetComanda(ComandaVO value)
        {
            comanda = value;
            lblComanda.Text = Convert.ToString(value.Id);
        }
        private void SetLocalizacao(LocalizacaoComandaVO localizacao)
        {
            this.localizacao = localizacao;
        }
        private void SetCliente(ClienteVO cliente)
        {
            this.cliente = cliente;
            lblCliente.Text = GetClienteNome();
        }
        /// <summary>
        /// Picks the short name for the label: the first space-separated word, upper-cased, of the
        /// buyer text if any, else of the client's DefaultText. For example, "maria silva" gives
        /// "MARIA", and a leading space gives an empty first word. The consumer client yields an
        /// empty name.
        /// </summary>
        private string GetClienteNome()
        {
            double clienteConsumidorId;
            try
            {
                clienteConsumidorId = AppConfig.Ambiente.ClienteConsumidorId;
            }
            catch
            {
                // If the configuration cannot be read, 0 stands in as the consumer id, so only a
                // client whose Id is 0 is then hidden.
                clienteConsumidorId = 0;
            }

            if (!string.IsNullOrEmpty(compradorOuDescricao))
            {
                return compradorOuDescricao.Split(' ')[0].ToUpper();
            }
            else
            {
                string nome = string.Empty;
                if (cliente != null && cliente.Id != clienteConsumidorId)
                {
                    nome = ((Entity)cliente).DefaultText.Split(' ')[0].ToUpper();
                }
                return nome;
            }
        }
        private void SetCompradorOuDescricao(string compradorOuDescricao)
        {
            this.compradorOuDescricao = compradorOuDescricao;
            // The label depends on both the buyer text and the client, so it is recomputed
            // whichever one changes.
            lblCliente.Text = GetClienteNome();
        }
        private bool GetContemCliente()
        {
            try
            {
                return Cliente != null && Cliente.Id != AppConfig.Ambiente.ClienteConsumidorId;
            }
            catch
            {
                return false;
            }
        }

        private void SetValor(decimal value)
        {
            lblValor.Text = FormaterUtils.FormatCurrency(value);
            // The alignment is set again on each update so the amount stays right-aligned.
            lblValor.TextAlign = ContentAlignment.TopRight;
            valor = value;
        }
        private void SetImagem(Image value, bool isFoto = false)
        {
            imgComanda.Image = value;
            // Must run after the image is assigned so that a photo is captured as the tooltip
            // image.
            imgToolTip = isFoto ? imgComanda.Image : imgInfo.Image;

            if (isFoto)
            {
                // Rounding and the background are only switched on here; a later Imagem assignment
                // leaves them as they are.
                imgComanda.Rounded = true;
                imgComanda.BackColor = Color.WhiteSmoke;
            }
        }

        /// <summary>
        /// Builds the multi-line tooltip text from the full uppercase DefaultText, not the first
        /// word. For example, location "Mesa 5", client "Joao Souza" and buyer "aniversario" give
        /// "MESA 5", "JOAO SOUZA" and "ANIVERSARIO" on separate lines, with the location first.
        /// </summary>
        public void MostrarStatusComanda()
        {
            string localizacaoDescricao = string.Empty;
            if (ContemLocalizacao)
            {
                localizacaoDescricao = ((Entity)localizacao).DefaultText.ToUpper();
            }

            string clienteNome = string.Empty;
            if (ContemCliente)
            {
                clienteNome = ((Entity)Cliente).DefaultText.ToUpper();
            }

            if (!string.IsNullOrEmpty(clienteNome) && !string.IsNullOrEmpty(localizacaoDescricao))
            {
                info = localizacaoDescricao + NewLine() + clienteNome;
            }
            else if (!string.IsNullOrEmpty(clienteNome))
            {
                info = clienteNome;
            }
            else if (!string.IsNullOrEmpty(localizacaoDescricao))
            {
                info = localizacaoDescricao;
            }

            if (!string.IsNullOrEmpty(compradorOuDescricao))
            {
                // A value that is only whitespace counts as empty, so the buyer text replaces it
                // instead of being appended.
                if (string.IsNullOrEmpty(info) || info.Trim().Length == 0)
                {
                    info = compradorOuDescricao.ToUpper();
                }
                else
                {
                    info += NewLine() + compradorOuDescricao.ToUpper();
                }
            }

            // The icon shows for any attendance id, or for a comanda that also has a real client
            // or a location.
            imgInfo.Visible = AtendimentoId.HasValue || (ContemComanda && (ContemCliente || ContemLocalizacao));
        }
        /// <summary>
        /// Turns a null info into an empty string so it can be concatenated safely.
        /// </summary>
        private string GetDefaultInfo()
        {
            return !string.IsNullOrEmpty(info) ? info : string.Empty;
        }

        /// <summary>
        /// Shows the local text at once, or "Aguarde..." when only an id is known, then starts the
        /// background load. With neither present, nothing happens.
        /// </summary>
        private void ImgInfo_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(info))
                {
                    MostrarToolTip(GetDefaultInfo());
                }
                else if (AtendimentoId.HasValue)
                {
                    MostrarToolTip("Aguarde...");
                }
            }
            catch (Exception exc)
            {
                // Any exception while preparing the tooltip is reported on the owning form and not
                // rethrown.
                PdvControlUtils.ShowError(FindForm(), exc.Message);
            }

            void MostrarToolTip(string text)
            {
                // The sender is the info icon this handler is wired to.
                SetToolTip((Control)sender, text);
                MostrarAtendimentoGourmetToolTipText();
            }
        }

        private static bool IsEntrega(AtendimentoTempVO atendimento)
        {
            return AtendimentoGourmetBusiness.IsEntrega(atendimento);
        }

        /// <summary>
        /// The function fetches the attendance and builds its detail lines. The continuation
        /// receives that result and sets the final tooltip on imgInfo, keeping the local text
        /// first.
        /// </summary>
        private void MostrarAtendimentoGourmetToolTipText()
        {
            Func<StringBuilder> func = new Func<StringBuilder>(() =>
            {
                var atendimento = AtendimentoMesaHelper.ReceiveAndGetAtendimentoPorId(AtendimentoId.Value);

                var toolTipText = new StringBuilder();

                #region Quadro
                // With no attendance the builder stays empty, so the continuation shows only the
                // local text.
                if (atendimento == null) return toolTipText;
                #endregion

                #region Atendimento Status
                {
                    toolTipText.AppendFormat("Atendimento: {0}", atendimento.Id);

                    // Each of these lines is added only when its count or amount is positive, so
                    // zero values are left out.
                    if (ConvertibleUtils.ToInteger(atendimento.NumeroIntegrantes) > 0)
                    {
                        toolTipText.AppendFormat("{1}Integrantes: {0}", atendimento.NumeroIntegrantes, NewLine());
                    }
                    if (atendimento.QuantidadeTotalItens > Decimal.Zero)
                    {
                        toolTipText.AppendFormat("{1}Itens Consumidos: {0}", FormaterUtils.FormatDoubleOrLong(atendimento.QuantidadeTotalItens), NewLine());
                    }
                    if (atendimento.ValorTotal > 0)
                    {
                        toolTipText.AppendFormat("{1}Valor Total: {0}", FormaterUtils.FormatCurrency(atendimento.ValorTotal), NewLine());
                    }
                    if (atendimento.ValorTotalFaturamentos > Decimal.Zero)
                    {
                        toolTipText.AppendFormat("{1}Valor Pago: {0}", FormaterUtils.FormatCurrency(atendimento.ValorTotalFaturamentos), NewLine());
                    }
                    if (atendimento.ValorTotalEmAberto > 0)
                    {
                        toolTipText.AppendFormat("{1}Valor a Pagar: {0}", FormaterUtils.FormatCurrency(atendimento.ValorTotalEmAberto), NewLine());
                    }

                    // The time block appears only when the opening time lies in the past.
                    var tempoZero = TimeSpan.FromSeconds(0);
                    var tempoGasto = DateTime.Now.Subtract(atendimento.DataHora);
                    var tempoMaiorZero = tempoGasto > tempoZero;
                    if (tempoMaiorZero)
                    {
                        var atendimentoUltimoPedido = AtendimentoGourmetBusiness.GetUltimoAtendimentoPedido(atendimento);

                        // Adds an extra line break to set the time block apart from the totals
                        // above.
                        toolTipText.AppendLine(string.Empty);
                        // Spans of a day or more show the full opening date and the day count
                        // before the formatted time. Shorter spans show only the opening clock
                        // time.
                        if (tempoGasto.Days > 0)
                        {
                            toolTipText.AppendFormat("{1}Abertura: {0}", FormaterUtils.FormatDate(atendimento.DataHora, "dd/MM/yyyy HH:mm:ss"), NewLine());
                            toolTipText.AppendFormat("{2}Tempo Gasto: {0} {1}", tempoGasto.Days, FormaterUtils.FormatTime(tempoGasto), NewLine());
                        }
                        else
                        {
                            toolTipText.AppendFormat("{1}Abertura: {0}", FormaterUtils.FormatTime(atendimento.DataHora, "HH:mm:ss"), NewLine());
                            toolTipText.AppendFormat("{1}Tempo Gasto: {0}", FormaterUtils.FormatTime(tempoGasto), NewLine());
                        }

                        if (atendimentoUltimoPedido != null)
                        {
                            // The sent time is preferred; the start time is used only when nothing
                            // has been sent yet.
                            if (atendimentoUltimoPedido.DataHoraEnvio.HasValue)
                            {
                                toolTipText.AppendFormat("{1}Último Pedido Enviado: {0}", FormaterUtils.FormatDate(atendimentoUltimoPedido.DataHoraEnvio, "dd/MM/yyyy HH:mm:ss"), NewLine());
                            }
                            else if (atendimentoUltimoPedido.DataHora.HasValue)
                            {
                                toolTipText.AppendFormat("{1}Último Pedido Iniciado: {0}", FormaterUtils.FormatDate(atendimentoUltimoPedido.DataHora, "dd/MM/yyyy HH:mm:ss"), NewLine());
                            }

                            // The waiter line is left out for delivery attendances, and those list
                            // the courier below when one is set.
                            if (!IsEntrega(atendimento))
                            {
                                toolTipText.AppendFormat("{1}Garçom: {0}", atendimentoUltimoPedido.VendedorDescricao, NewLine());
                            }
                        }

                        if (IsEntrega(atendimento) && atendimento.Entregador != null)
                        {
                            toolTipText.AppendFormat("{1}Entregador: {0}", ((Entity)atendimento.Entregador).DefaultText, NewLine());
                        }
                    }
                }
                #endregion

                return toolTipText;
            });
            Action<TaskCompletionResult<StringBuilder>> action = new Action<TaskCompletionResult<StringBuilder>>((TaskCompletionResult<StringBuilder> result) => 
            {
                try
                {
                    // On cancel or failure the tooltip falls back to the local text, without the
                    // image.
                    if (result.IsCanceled || result.IsFaulted)
                    {
                        SetToolTip(imgInfo, GetDefaultInfo());
                        return;
                    }

                    var toolTipText = GetDefaultInfo();
                    var atendimentoToolTipText = result.Result;
                    if (atendimentoToolTipText.Length > 0)
                    {
                        // The two parts are joined by two line breaks only when both are
                        // non-empty. For example, "MESA 5" and "Atendimento: 12" give "MESA 5", a
                        // blank line, then "Atendimento: 12".
                        toolTipText += (toolTipText.Length > 0 ? NewLine(2) : string.Empty) + atendimentoToolTipText;
                    }
                    SetToolTip(imgInfo, toolTipText, imgToolTip);
                }
                catch
                {
                    SetToolTip(imgInfo, GetDefaultInfo());
                }
            });

            TaskUtils.RunContinueWith(func, action);
        }

        private static string NewLine(int total = 1) => StringUtils.NewLine(total);

        /// <summary>
        /// The hover text and the background result both go through this for the same icon, so the
        /// later call passes the final text.
        /// </summary>
        private static void SetToolTip(Control control, string text, Image image = null)
        {
            ToolTipHelper.SetToolTip(control, text, null, true, image);
        }
        #endregion
    }
}
