/*
 * Sends electronic invoices for authorization or cancellation under a time limit while a counter
 * message ticks once a second, and runs the choice of the fiscal document model and the
 * identification of the consumer before issuing. AutorizarNFeAsync and CancelarNFeAsync each start
 * a progress loop and the web service call on one CancellationTokenSource, and cancel it in
 * finally so the loop ends with the call. SelecionarModeloNFe and GerarAssinarValidarEnviarNFeList
 * repeat a model dialog until ValidarModeloNFe accepts the model. The batch then runs
 * IdentificarValidarConsumidorNFe per sale, reuses the first identified customer for later NFC-e
 * sales, changes each sale's model and issues it. A callback decides whether a failed sale stops
 * the batch.
 */
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.NFe.Model.InfNFe;
using Veltatec.NFe.Model.InfNFe.Identificacao;
using Veltatec.NFe.Util;
using Veltatec.NFe.Util.Utils;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Forms.Venda;
using PelnoDex.PDV.Sistema;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Domain.Entities.Operacao;
using Veltatec.Data.Framework.Criteria;
using System.Linq.Expressions;
using Veltatec.NFe.Business.BusinessArgs;

namespace PelnoDex.PDV.Helpers
{
    public static partial class NFeHelper
    {
        #region Enviar/Cancelar

        /// <summary>
        /// Reports "text model (n)" once a second, with n counting from 1, until the token is
        /// cancelled. For example, with text "Enviando", the third second reports a message ending
        /// in "(3)". The cancellation is raised by Task.Delay and swallowed here, so the task ends
        /// normally. A null progress returns at once without waiting.
        /// </summary>
        private static async Task ReportProgressPeriodically(ModeloDocumento modelo, IProgress<string> progress, string text, CancellationToken cancellationToken)
        {
            if (progress == null) return;
            int contador = 1;
            try
            {
                while (true)
                {
                    // Passing the token to Delay wakes the loop as soon as the token is cancelled,
                    // instead of one more tick later.
                    await Task.Delay(TimeSpan.FromSeconds(1), cancellationToken).ConfigureAwait(false);
                    progress.Report($"{text} {modelo.Description()} ({contador++})");
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Sends the signed XML and returns the result of AutorizarNFeTask. The progress loop and
        /// the service call share one token, so both stop at the same deadline. Any exception from
        /// the call propagates only after the progress loop has been stopped.
        /// </summary>
        private static async Task<Veltatec.NFe.Client.Results.NFeAutorizacaoResult> AutorizarNFeAsync(XmlDocument xmlDoc, ModeloDocumento modelo, IProgress<string> progress = null)
        {
            progress?.Report($"Enviando {modelo.Description()}");

            // Model 55 gets 30 seconds and any other model 10. The token source cancels itself
            // when this span elapses, and the same span goes to the client in milliseconds, for
            // example 30 s as 30000.
            TimeSpan timeout = IsModelo55(modelo) ? TimeSpan.FromSeconds(30) : TimeSpan.FromSeconds(10);
            using var cTokenSource = new CancellationTokenSource(timeout);
            CancellationToken token = cTokenSource.Token;

            Task progressTask = ReportProgressPeriodically(modelo, progress, "Enviando", token);

            Task<Veltatec.NFe.Client.Results.NFeAutorizacaoResult> nfeTask = AutorizarNFeTask(xmlDoc, (int)timeout.TotalMilliseconds, token);
            
            try
            {
                return await nfeTask.ConfigureAwait(false);
            }
            finally
            {
                // Cancelling here stops the progress loop whether the call returned, threw or
                // timed out. Without it, the loop would keep reporting until the deadline.
                // Awaiting progressTask afterwards means the loop has finished before the method
                // returns.
                cTokenSource.Cancel();
                try
                {
                    await progressTask.ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                }
            }
        }
        
        /// <summary>
        /// Takes the access key from the XML and derives the model, series and number from it. It
        /// first checks the authorization service. If that check fails, the method returns a result
        /// carrying only the check's cStat and xMotivo, and nothing is sent. Otherwise it sends the
        /// XML and, for model 65, rewrites selected status codes.
        /// </summary>
        private static async Task<Veltatec.NFe.Client.Results.NFeAutorizacaoResult> AutorizarNFeTask(XmlDocument xmlDoc, int timeout, CancellationToken cancellationToken)
        {
            // Stops before any network work if the deadline has already passed.
            cancellationToken.ThrowIfCancellationRequested();

            string chave = NFeUtils.GetChaveFromXml(xmlDoc);
            string modelo = NFeUtils.GetModeloFromChave(chave);

            // Check Service
            var service = GetWsService();
            var certificado = GetCertificadoDigital();

            var (isSuccessful, cStatResponse, xMotivoResponse, exception) = await Veltatec.NFe.Client.Utils.NFeServicoUtils.ChecarAutorizacaoWsdlAsync(
                service, modelo, certificado, cancellationToken
            ).ConfigureAwait(false);

            if (!isSuccessful)
            {
                // The check's exception is logged. The caller still receives an ordinary result
                // rather than an exception.
                LogHelper.GravarLogTask(exception, SistemaLogTipoEnum.Erro);

                return new Veltatec.NFe.Client.Results.NFeAutorizacaoResult
                {
                    cStat = cStatResponse, xMotivo = xMotivoResponse
                };
            }

            string serie = NFeUtils.GetSerieFromChave(chave);
            string numero = NFeUtils.GetNumeroFromChave(chave);

            var args = new EnviarNFeArgs
            {
                Modelo = modelo,
                Serie = serie,
                Numero = numero,
                Chave = chave,
                XmlNFe = xmlDoc.OuterXml
            };

            // The service check may have used most of the shared deadline, so sending is skipped
            // if the token is already cancelled.
            cancellationToken.ThrowIfCancellationRequested();

            var result = await Veltatec.NFe.Client.Helpers.NFeAutorizacaoHelper.AutorizarNFeAsync(service, args, certificado, timeout, cancellationToken).ConfigureAwait(false);

            int cStat = result.cStat;
            // Only model 65 results are rewritten. For example, a cStat of 108 becomes 999, while
            // a code outside the list, such as 100, is returned unchanged.
            if (IsModelo65(modelo))
            {
                int[] cStatArr = { 106, 108, 109, 202, 215, 243, 283, 293, 204 };
                if (TypeUtils.IsIn(cStat, cStatArr))
                {
                    result.cStat = 999; // Modifica a resposta para informar a medida paleativa a ser usada: contingência off-line NFC-e
                }
            }

            return result;
        }

        /// <summary>
        /// Cancels an authorized document with a fixed 30-second limit for every model. The first
        /// message is invoked directly on the calling thread. The periodic messages are routed
        /// through a Progress&lt;string&gt; to the same callback.
        /// </summary>
        public static async Task<Veltatec.NFe.Client.Results.NFeRecepcaoEventoCancelamentoResult> CancelarNFeAsync(string nProt, string chNFe, string xJust, ModeloDocumento modelo, Action<string> onCancelaNFe)
        {
            onCancelaNFe?.Invoke($"Cancelando {modelo.Description()}");

            TimeSpan timeout = TimeSpan.FromSeconds(30);
            using var cTokenSource = new CancellationTokenSource(timeout);
            CancellationToken token = cTokenSource.Token;

            // Progress<T> captures the synchronization context current at construction. Periodic
            // messages therefore run on the caller's context, for example the UI thread, and not
            // on the thread that runs the delay loop.
            var progress = new Progress<string>((message) =>
            {
                onCancelaNFe?.Invoke(message);
            });

            Task progressTask = ReportProgressPeriodically(modelo, progress, "Cancelando", token);

            Task<Veltatec.NFe.Client.Results.NFeRecepcaoEventoCancelamentoResult> cancelTask = CancelarNFeTask(nProt, chNFe, xJust, (int)timeout.TotalMilliseconds, token);

            try
            {
                return await cancelTask.ConfigureAwait(false);
            }
            finally
            {
                // Same shutdown order as in authorization: stop the ticking loop first, then wait
                // for it to finish.
                cTokenSource.Cancel();
                try
                {
                    await progressTask.ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                }
            }
        }

        /// <summary>
        /// Gathers the CNPJ, web service and certificate and passes them, with protocol, key and
        /// justification, to the cancellation helper. Unlike authorization, there is no prior
        /// service check, and the response is returned unchanged.
        /// </summary>
        private static async Task<Veltatec.NFe.Client.Results.NFeRecepcaoEventoCancelamentoResult> CancelarNFeTask(string nProt, string chNFe, string xJust, int timeout, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var cnpj = GetCnpj();
            
            // Check Service
            var service = GetWsService();
            var certificado = GetCertificadoDigital();

            return await Veltatec.NFe.Client.Helpers.NFeRecepcaoEventoCancelamentoHelper.CancelarNFeAsync(service, nProt, chNFe, xJust, cnpj, certificado, timeout, cancellationToken).ConfigureAwait(false);
        }

        #endregion

        #region SelecionarModeloNFe
        
        /// <summary>
        /// Settles the document model for one sale. It starts from the given model, or NFCe when
        /// none is given. When NF-e is enabled and no model was passed, the user picks one in a
        /// dialog. An invalid choice either offers another pick or throws:
        /// OperationCanceledException if NF-e is enabled, InvalidOperationException with the reason
        /// otherwise. The method returns false only when the user cancels the dialog. When the
        /// model changes, the sale is abandoned in the management system and then moved to the new
        /// model.
        /// </summary>
        public static bool SelecionarModeloNFe(VendaVO venda, ModeloDocumento? modelo = null)
        {
            var modeloNFe = modelo ?? ModeloDocumento.NFCe;

            while (true)
            {
                // Selecionar modelo
                if (AppConfig.Nfe.Habilita && modelo is null)
                {
                    var modeloAtual = GetModeloDocumento(venda);
                    // A sale on model 2 is offered NFCe as the preselected choice.
                    if (IsModelo2(modeloAtual)) modeloAtual = ModeloDocumento.NFCe;

                    if (SelecionarModeloDocumento(Global.FrmMain, modeloAtual, out modeloNFe) == false)
                    {
                        // Usuário cancelou a seleção do modelo.
                        return false;
                    }
                }

                (bool isValid, string message) = ValidarModeloNFe(modeloNFe);
                if (isValid == false)
                {
                    if (AppConfig.Nfe.Habilita)
                    {
                        if (IsDesejaSelecionaOutroModeloQuestionDialog(modeloNFe, message))
                        {
                            // Clearing modelo makes the dialog condition true on the next pass,
                            // even when the caller had fixed a model.
                            modelo = null;
                            continue;
                        }

                        throw new OperationCanceledException();
                    }

                    throw new InvalidOperationException(message);
                }

                break;
            }

            // The comparison is between strings. AbandonarNFeNoSistemaGestor runs while the sale
            // still carries its old model, before AlterarModeloVenda changes it.
            if (venda.Modelo != modeloNFe.GetValueAsString())
            {
                AbandonarNFeNoSistemaGestor(venda);

                VendaBusiness.AlterarModeloVenda(venda, (int)modeloNFe);
            }

            return true;
        }
        
        /// <summary>
        /// Models other than 55 and 65 are always valid. For 55 and 65, a missing certificate
        /// throws instead of returning false, so callers never offer another model in that case.
        /// Model 55 needs nothing more. Model 65 needs a series that parses to a nonzero int. If a
        /// token is set, it must parse to a nonzero long, and a CSC becomes required.
        /// </summary>
        public static (bool isValid, string message) ValidarModeloNFe(ModeloDocumento modelo)
        {
            if (IsModelo55(modelo) == false && IsModelo65(modelo) == false)
            {
                return (true, null);
            }

            if (string.IsNullOrEmpty(AppConfig.Nfce.CertificadoDigital))
            {
                throw new InvalidOperationException("Certificado digital da NF-e não informado.");
            }

            if (IsModelo65(modelo))
            {
                if (string.IsNullOrEmpty(AppConfig.Nfce.Serie))
                {
                    return (false, $"Série da NFC-e não informada.");
                }
                // A series of "001" parses to 1 and passes, while "0" or "A1" is rejected.
                if (int.TryParse(AppConfig.Nfce.Serie, out int serie) == false || serie == 0)
                {
                    return (false, $"Série '{AppConfig.Nfce.Serie}' da NFC-e está inválida.");
                }

                // An empty token skips both the token check and the CSC check.
                if (string.IsNullOrEmpty(AppConfig.Nfce.Token) == false)
                {
                    if (long.TryParse(AppConfig.Nfce.Token, out long token) == false || token == 0)
                    {
                        return (false, $"cIdToken '{AppConfig.Nfce.Token}' da NFC-e está inválido.");
                    }

                    if (string.IsNullOrEmpty(AppConfig.Nfce.Csc))
                    {
                        return (false, $"CSC da NFC-e não informado.");
                    }
                }
            }

            return (true, null);
        }

        /// <summary>
        /// Prefixes the model and a blank-line gap to the reason and asks whether to pick again. It
        /// returns true only on OK. The dialog is shown through the main form's InvokeIfRequired,
        /// so callers running off the UI thread can use it.
        /// </summary>
        private static bool IsDesejaSelecionaOutroModeloQuestionDialog(ModeloDocumento modelo, string msg)
        {
            msg = $"Modelo [{modelo.Description()}] não suportado.{NewLine(2)}" + msg + NewLine(2) +
                "Deseja selecionar outro modelo?";
            return Global.FrmMain.InvokeIfRequired(form =>
                PMessageBox.Show(form, msg, modelo.Description(),
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK);
        }

        #endregion

        #region IdentificarValidarConsumidorNFe

        public static VendaIdentificaConsumidorVO IdentificarValidarConsumidorNFe(VendaVO venda)
        {
            // Identifies without forcing the dialog; the dialog can still be forced by the model
            // rules in the full overload.
            return IdentificarValidarConsumidorNFe(venda, false);
        }

        /// <summary>
        /// Loads the sale's current identification and model before validating.
        /// </summary>
        public static VendaIdentificaConsumidorVO IdentificarValidarConsumidorNFe(VendaVO venda, bool showDialog)
        {
            var identificacaoConsumidor = VendaBusiness.GetConsumidorIdentificado(venda);
            return IdentificarValidarConsumidorNFe(venda, GetModeloDocumento(venda), identificacaoConsumidor, showDialog);
        }

        /// <summary>
        /// Loops until the consumer data satisfies the model's rules. Each failing rule asks the
        /// user through Yesno. Yes clears the identification and shows the dialog on the next pass,
        /// while No throws OperationCanceledException. The method returns null when no
        /// identification is required and none exists. Otherwise it returns the identification,
        /// attaching it to the sale first when it came from the dialog.
        /// </summary>
        public static VendaIdentificaConsumidorVO IdentificarValidarConsumidorNFe(VendaVO venda, ModeloDocumento modelo, VendaIdentificaConsumidorVO identificacaoConsumidor, bool showDialog)
        {
            var owner = Global.FrmMain;

            // The total includes discounts, surcharges and freight. It is computed once and read
            // by the local limit check.
            var valorTotal = VendaBusiness.GetValorTotalVendaComDescontoAcrescimoFrete(venda, 0);

            bool contemIdentificacao = identificacaoConsumidor != null;
            bool contemControleEntrega = VendaBusiness.ContemControleEntrega(venda);
            ClienteVO cliente = contemIdentificacao ? VendaBusiness.PopularCliente(identificacaoConsumidor) : null;

            // && binds tighter than ||, so a dialog the caller requested stays on. Example: model
            // 65 with the option on, a limit of 200 and a total of 350 with no customer forces the
            // dialog. A total of 150 does not, and the method later returns null.
            showDialog = showDialog || cliente == null && (IsModelo55(modelo) || IsModelo65_Obrigatorio_ConsumidorNaoIdentificadoAcimaDoValor());

            while (true)
            {
                if (!contemIdentificacao && showDialog)
                {
                    // The dialog sets cliente. identificacaoConsumidor stays null until the end of
                    // the pass.
                    contemIdentificacao = owner.InvokeIfRequired(frm => IdentificarConsumidor());
                }

                if (!contemIdentificacao)
                {
                    if (IsModelo55(modelo))
                    {
                        if (Yesno("É necessário indentificar o destinatário para emissão de " + modelo.Description() + "."))
                            continue;
                        throw new OperationCanceledException();
                    }

                    if (IsModelo65(modelo))
                    {
                        if (IsModelo65_Obrigatorio_ConsumidorNaoIdentificadoAcimaDoValor())
                        {
                            if (Yesno(Modelo65_Orientacao())) 
                                continue;

                            throw new OperationCanceledException();
                        }
                    }

                    // Reached when no identification exists and none is required: model 65 below
                    // the limit, or any other model.
                    return null;
                }
        
                // Without a stored identification, IsClienteCadastrado falls back to the Id of the
                // customer picked in the dialog.
                if (IsModelo55(modelo) && IsModelo55_Obrigatorio_ClienteDesconhecido() && !IsClienteCadastrado(identificacaoConsumidor))
                {
                    var msg = "É necessário indentificar um destinatário cadastrado no Sistema Gestor para emissão de " + modelo.Description() + ".";
                    if (contemControleEntrega && identificacaoConsumidor != null)
                    {
                        msg += NewLine(2) + " A ação irá susbstituir a identificação do consumidor referênte ao Controle de Entrega.";
                    }
                    
                    if (Yesno(msg))
                        continue;

                    throw new OperationCanceledException();
                }

                var sbErro = new StringBuilder();

                // Empresa será a mesma que o destinatário
                if (IsModelo65(modelo) && cliente?.CpfCnpj == AppConfig.Empresa.Cnpj)
                {
                    sbErro.AppendLine($"Não é permitido emissão de {modelo.Description()} para o próprio emissor.{NewLine(2)}* {FormaterUtils.FormatCnpj(AppConfig.Empresa.Cnpj)} ({AppConfig.Empresa.Razao}).");
                }
                else
                {
                    // Name and document are required for model 55, or for model 65 when
                    // home-delivery operations are configured and the sale has delivery control.
                    bool checkInformation = IsModelo55(modelo) || (IsModelo65(modelo) && AppConfig.Nfce.IsGerarOperacaoEntregaDomicilio && contemControleEntrega);
                    if (checkInformation)
                    {
                        if (string.IsNullOrEmpty(cliente.CpfCnpj))
                        {
                            sbErro.AppendLine("CPF/CNPJ do destinatário não pode ser vázio.");
                        }

                        if (string.IsNullOrEmpty(cliente.NomeRazao))
                        {
                            sbErro.AppendLine("Nome/Razão do destinatário não pode ser vázio.");
                        }
                    }
                    
                    // The address block is also checked whenever any street is filled in. Example:
                    // a plain NFC-e with Endereco set but Cep empty still reports the missing CEP.
                    checkInformation = IsModelo55(modelo) || (IsModelo65(modelo) && AppConfig.Nfce.IsGerarOperacaoEntregaDomicilio && contemControleEntrega) || string.IsNullOrEmpty(cliente.Endereco) == false;
                    if (checkInformation)
                    {
                        if (string.IsNullOrEmpty(cliente.Endereco))
                        {
                            sbErro.AppendLine("Endereço do destinatário não pode ser vázio.");
                        }

                        if (string.IsNullOrEmpty(cliente.Bairro))
                        {
                            sbErro.AppendLine("Bairro do destinatário não pode ser vázio.");
                        }

                        if (string.IsNullOrEmpty(cliente.Cep))
                        {
                            sbErro.AppendLine("CEP do destinatário não pode ser vázio.");
                        }

                        if (string.IsNullOrEmpty(cliente.Municipio))
                        {
                            sbErro.AppendLine("Município do destinatário não pode ser vázio.");
                        }

                        if (string.IsNullOrEmpty(cliente.Uf))
                        {
                            sbErro.AppendLine("UF do destinatário não pode ser vázio.");
                        }
                    }
                }

                // All missing fields are gathered first and shown in one message, with the
                // trailing newline trimmed.
                if (sbErro.Length > 0)
                {
                    string msgError;
                    // The home-delivery prefix is added whenever the sale has delivery control,
                    // whatever the model.
                    if (contemControleEntrega)
                    {
                        msgError = "NFC-e em operação com entrega a domicílio." + NewLine(2) + sbErro;
                    }
                    else
                    {
                        msgError = sbErro.ToString();
                    }
                        
                    if (Yesno(msgError.TrimEnd()))
                        continue;

                    throw new OperationCanceledException();
                }

                // IsForaDaUf returns false when either UF is empty, so missing data never blocks
                // here.
                if ((IsModelo55(modelo) || IsModelo65(modelo)) && IsForaDaUf(cliente))
                {
                    bool isPermitido = (IsModelo55(modelo) && AppConfig.Nfe.IsPermiteEmissaoForaUf)
                                       || (IsModelo65(modelo) && AppConfig.Nfce.IsPermiteEmissaoForaUf);
                    if (isPermitido == false)
                    {
                        if (Yesno($"Emissão de {modelo.Description()} somente para mesma UF ({AppConfig.Empresa.Uf})."))
                            continue;

                        throw new OperationCanceledException();
                    }
                }

                if (IsModelo65(modelo))
                {
                    // A 14-character document is taken as a CNPJ. For example, a 14-digit CpfCnpj
                    // is refused unless the NFC-e configuration allows CNPJ.
                    if (cliente.CpfCnpj?.Length == 14 && AppConfig.Nfce.IsPermiteEmissaoCnpj == false)
                    {
                        if (Yesno($"Emissão de {modelo.Description()} não permitida para CNPJ."))
                            continue;

                        throw new OperationCanceledException();
                    }

                    // An invalid document blocks only when the total is over the limit. Below it,
                    // an invalid CPF/CNPJ passes.
                    if (ValidatorHelper.ValidarCnpjCpf(cliente.CpfCnpj) == false && IsModelo65_Obrigatorio_ConsumidorNaoIdentificadoAcimaDoValor())
                    {
                        if (Yesno($"{Modelo65_Orientacao()}{NewLine(1)}* Requer CPF/CNPJ válido."))
                            continue;

                        throw new OperationCanceledException();
                    }
                }

                // A consumer picked in the dialog is attached to the sale. The identification is
                // then re-read so the caller gets the stored record. Passing null makes
                // IsClienteCadastrado use cliente.Id.
                if (identificacaoConsumidor == null)
                {
                    VendaHelper.AtribuirClienteVenda(venda, cliente, IsClienteCadastrado(identificacaoConsumidor));
                    identificacaoConsumidor = VendaBusiness.GetConsumidorIdentificado(venda);
                }
                    
                return identificacaoConsumidor;
            }

            // NFC-e requires the consumer above the configured amount when that option is on.
            bool IsModelo65_Obrigatorio_ConsumidorNaoIdentificadoAcimaDoValor()
            {
                // The comparison is strict, so a total equal to the limit, such as 200 against
                // 200, needs no identification.
                return IsModelo65(modelo) && AppConfig.Nfce.IsSolicitarIdentificacaoConsumidorQuandoAtingirLimiteMax && valorTotal > AppConfig.Nfce.LimiteMaxSemIdentificacao;
            }

            string Modelo65_Orientacao()
            {
                // The :C format uses the current culture's currency.
                return $"Para vendas acima de {AppConfig.Nfce.LimiteMaxSemIdentificacao:C} é necessário identificar o consumidor para emissão de {modelo.Description()}.";
            }

            // A terminal that does not register customers can only issue NF-e to a registered one.
            bool IsModelo55_Obrigatorio_ClienteDesconhecido()
            {
                return !AppConfig.Nfce.IsCadastrarAtualizarClienteIdentificacao(venda);
            }

            bool IsClienteCadastrado(VendaIdentificaConsumidorVO identificacao)
            {
                // When an identification exists, its ClienteId alone decides, even if cliente has
                // an Id.
                return (identificacao != null ? identificacao.ClienteId : cliente?.Id).HasValue;
            }

            bool IdentificarConsumidor()
            {
                // A cancelled dialog returns false and leaves cliente as it was.
                if (!FrmIdentificaConsumidor.IdentificarConsumidorVenda(venda, out var clienteIdentificado))
                    return false;

                cliente = clienteIdentificado;
                return true;
            }

            // Yes drops the current identification, so the next pass shows the dialog again.
            bool Yesno(string msg)
            {
                // No leaves all state untouched, and each caller then throws
                // OperationCanceledException.
                var ok = owner.InvokeIfRequired(form => PMessageBox.Show(form, msg + NewLine(2) + "Deseja identificar o consumidor?",
                    modelo.Description(), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes);
                if (ok)
                {
                    contemIdentificacao = false;
                    showDialog = true;
                    identificacaoConsumidor = null;
                    cliente = null;
                }
                return ok;
            }
        }

        /// <summary>
        /// A null customer or an empty UF counts as the same state.
        /// </summary>
        private static bool IsForaDaUf(ClienteVO cliente)
        {
            if (string.IsNullOrEmpty(cliente?.Uf))
            {
                return false;
            }

            return IsForaDaUf(cliente.Uf);
        }
        
        private static bool IsForaDaUf(string uf)
        {
            if (string.IsNullOrEmpty(uf) || string.IsNullOrEmpty(AppConfig.Empresa.Uf))
            {
                return false;
            }

            // The comparison is an exact, case-sensitive string match against the company's UF.
            return uf != AppConfig.Empresa.Uf;
        }

        /// <summary>
        /// Returns true for a model 55 sale when any of the nine listed fields is null or empty;
        /// whitespace counts as filled. Other models always return false. identificacaoConsumidor
        /// is dereferenced, so it must be non-null for model 55.
        /// </summary>
        public static bool IsModelo55ComInformacaoIncompletaNaIdentificacao(VendaVO venda, VendaIdentificaConsumidorVO identificacaoConsumidor)
        {
            if (IsModelo55(venda) == false)
            {
                return false;
            }

            var requiredFields = new string[] { 
                identificacaoConsumidor.NomeRazao, 
                identificacaoConsumidor.CpfCnpj, 
                identificacaoConsumidor.RgIe, 
                identificacaoConsumidor.Endereco, 
                identificacaoConsumidor.Cep, 
                identificacaoConsumidor.Numero, 
                identificacaoConsumidor.Bairro, 
                identificacaoConsumidor.Municipio, 
                identificacaoConsumidor.Uf
            };
            
            return requiredFields.Any(x => string.IsNullOrEmpty(x));
        }
        
        #endregion

        #region GerarAssinarValidarEnviarNFeList

        private static bool SelecionarModeloDocumento(Form owner, ModeloDocumento modeloAtual, out ModeloDocumento modeloOut)
        {
            var modeloResult = modeloAtual;
            // C# forbids using an out parameter inside a lambda, so the result goes through the
            // local modeloResult and is copied out afterwards.
            bool result = owner.InvokeIfRequired(form => FrmVendaMenuModeloDocumentoFiscal.SelecionarModeloDocumento(form, modeloAtual, out modeloResult));
            modeloOut = modeloResult;
            return result;
        }

        /// <summary>
        /// Issues several sales under one model. The model loop matches SelecionarModeloNFe, except
        /// that it starts at NFCe and stays NFCe when NF-e is disabled. The certificate is loaded
        /// once, and sales run in descending Id order. Each sale runs in its own try. A callback
        /// result of true moves on to the next sale, while false or a null callback ends the batch.
        /// </summary>
        public static async Task GerarAssinarValidarEnviarNFeList(Form owner, IList<VendaVO> vendaList, NFeOpcaoEmissaoData opcaoEmissaData, NFeOpcaoEmissaoSelecao opcaoEmissaoSelecao, GerarAssinarValidarEnviarNFeActtions actions, Func<Exception, bool> onFalhaGerarValidarEnviarNFe)
        {
            var modelo = ModeloDocumento.NFCe;

            while (true)
            {
                // Selecionar modelo
                if (AppConfig.Nfe.Habilita && SelecionarModeloDocumento(owner, modelo, out modelo) == false)
                {
                    // Usuário cancelou a seleção do modelo.
                    return;
                }

                (bool isValid, string message) = ValidarModeloNFe(modelo);
                if (isValid == false)
                {
                    if (AppConfig.Nfe.Habilita)
                    {
                        if (IsDesejaSelecionaOutroModeloQuestionDialog(modelo, message))
                        {
                            continue;
                        }

                        throw new OperationCanceledException();
                    }

                    throw new InvalidOperationException(message);
                }

                break;
            }

            var certificado = GetCertificadoDigital();

            var vendas = vendaList.OrderByDescending((v) => (double)v.Id).ToList();
            // Holds the first identified customer. Later NFC-e sales with no identification
            // receive it.
            ClienteVO clientePadrao = null;
            for (int i = 0; i < vendas.Count; i++)
            {
                try
                {
                    var venda = vendas[i];

                    VendaHelper.ChecarValidarSeContemItemNaoServicoVendido(venda);

                    #region Validação: A venda possui NF-e?

                    // nfeTemp is assigned before the call so the lambdas have a variable to point
                    // at, and the call's result then replaces it.
                    var nfeTemp = new NfeVO();
                    nfeTemp = NfeBusiness.GetNFe(venda, ExpressionList.New(
                        () => nfeTemp.Modelo,
                        () => nfeTemp.Serie,
                        () => nfeTemp.NumeroNf));

                    // An existing NF-e blocks the sale unless three things hold: the selection is
                    // manual, the NF-e has no status, and its model, series and number equal the
                    // sale's own. Only then is the model change allowed to continue.
                    if (nfeTemp != null)
                    {
                        // Venda/Modelo x Venda/Seria x Image/Numero (Ex: NF-e modelo 0 série 9 número 51)
                        if (opcaoEmissaoSelecao == NFeOpcaoEmissaoSelecao.SelecaoManual 
                            && nfeTemp.Status.HasValue == false && venda.Modelo == nfeTemp.Modelo && venda.Serie == nfeTemp.Serie && venda.NumeroNf == nfeTemp.NumeroNf.ToDouble())
                        {
                            // São equivalentes continúa para alterar o modelo
                        }
                        else
                        {
                            throw new InvalidOperationException(
                                $"A venda '{venda.Id}' contém NF-e modelo {nfeTemp.Modelo} série {nfeTemp.Serie} número {nfeTemp.NumeroNf}.");
                        }
                    }
                    
                    #endregion

                    if (venda.Estado == VendaEstadoEnum.ErroEnvioSistemaGestor)
                    {
                        VendaHelper.ChecarSePodeReenviarVendaNoSistemaGestor(venda);
                    }

                    var identificacaoConsumidor = VendaBusiness.GetConsumidorIdentificado(venda);

                    // Model 55 validates every sale. Model 65 validates only until a default
                    // customer exists. The dialog opens only for the first sale.
                    if (IsModelo55(modelo) || (IsModelo65(modelo) && clientePadrao == null))
                    {
                        var showDialog = i == 0;

                        identificacaoConsumidor = IdentificarValidarConsumidorNFe(venda, modelo, identificacaoConsumidor, showDialog);
                    }

                    if (identificacaoConsumidor == null && clientePadrao != null && IsModelo65(modelo))
                    {
                        VendaHelper.IdentificarConsumidorVenda(venda, clientePadrao);
                    }
                    
                    if (clientePadrao == null && identificacaoConsumidor != null)
                    {
                        clientePadrao = VendaBusiness.PopularCliente(identificacaoConsumidor);
                    }

                    // A sale still on model "2" passes a null series and number to
                    // AlterarModeloVenda, while other sales keep theirs.
                    string serie = venda.Modelo != "2" ? venda.Serie : null;
                    double? numero = venda.Modelo == "2" ? null : venda.NumeroNf;
                    VendaBusiness.AlterarModeloVenda(venda, (int)modelo, serie, numero);

                    try
                    {
                        await GerarAssinarValidarEnviarNFe(venda, opcaoEmissaData, certificado, actions).ConfigureAwait(false);
                    }
                    catch (XmlException ex)
                    {
                        // The failure is stored on the sale and the sale is abandoned before the
                        // exception is rethrown, so the outer catch still reports it.
                        VendaHelper.IncluirFalhaVenda(venda, ex);
                        AbandonarNFeNoSistemaGestor(venda);

                        throw;
                    }

                    // A sale that had failed to reach the management system but now holds an NF-e
                    // moves to AutorizadoSaidaMercadoria.
                    if (venda.Estado == VendaEstadoEnum.ErroEnvioSistemaGestor
                        && NfeBusiness.ContemNFe(venda))
                    {
                        VendaBusiness.AlterarEstadoVenda(venda, VendaEstadoEnum.AutorizadoSaidaMercadoria);
                    }
                }
                catch (Exception ex)
                {
                    // Without a callback, the first failure ends the batch.
                    var continua = onFalhaGerarValidarEnviarNFe?.Invoke(ex) ?? false;
                    if (continua == false)
                    {
                        break;
                    }
                }
            }
        }

        public static async Task GerarAssinarValidarEnviarNFe(VendaVO venda, X509Certificate2 certificado, GerarAssinarValidarEnviarNFeActtions actions)
        {
            // Issues with the current date as the emission date option.
            await GerarAssinarValidarEnviarNFe(venda, NFeOpcaoEmissaoData.DataAtual, certificado, actions).ConfigureAwait(false);
        }

        #endregion
    }
}
