/*
 * Records a mobile phone top-up that the card terminal has already approved, and holds helpers for
 * the e-Pharma panel. EfetuarRecargaCelular saves everything inside one transaction, in this
 * order: an operation, then payment records chosen by the payment mode the terminal reported, then
 * the non-fiscal receipt entry. The receipt entry receives the cost center that the payment branch
 * picked last. The e-Pharma helpers create the actions panel once and reuse it, load e-Pharma
 * parameters when they are not yet loaded and run a caller's action after a successful load, pick
 * an agreement, and ask for a host NSU.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.PDV.BusinessResult;
using PelnoDex.PDV.Business.Cadastros.Financeiro;
using PelnoDex.PDV.Business.Operacoes.ECF;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Generic;
using PelnoDex.PDV.Business.Operacoes.PreVenda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Business.Enums;
using PelnoDex.PDV.Panels.Epharma;
using Veltatec.NFe.Business;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using OpenAC.Net.Devices;
using PelnoDex.PDV.Resources;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business;
using Veltatec.Base;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento;
using PelnoDex.PDV.Epharma.Helpers;
using PelnoDex.PDV.Epharma.Model;
using PelnoDex.PDV.Forms;
using PelnoDex.PDV.Forms.Epharma;
using PelnoDex.PDV.Forms.Financeiro;
using PelnoDex.PDV.Forms.Pagamento;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Utils;
using PelnoDexPDVDomainEntitiesOperacaoFinanceiroRegistradora = PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using Veltatec.Util.Lib;
using Veltatec.Api.eCommerce.Client;
using Veltatec.Api.Pix.Client;
using System.Net.Http;
using Veltatec.Api.HubDev.Client;

namespace PelnoDex.PDV.Panels.Menus
{
    public partial class PanelMenuAdm : PanelGenericoVenda
    {
        /// <summary>
        /// Turns the terminal's response in tefArgs into saved records. Card modes split the
        /// operation total into installments. A cheque is entered in a dialog, and cash is the
        /// fallback. Any failure rolls everything back and rethrows the original exception.
        /// </summary>
        private void EfetuarRecargaCelular(TefAdmArgs tefArgs)
        {
            try
            {
                // SendData.PordeEnviar stays false for the whole save, and the outer finally sets
                // it back to true on success and on any exception.
                SendData.PordeEnviar = false;

                RespostaTefAdmResult respostaTefAdm = tefArgs.RespostaTefAdm;
                FinanceiroRegistradoraAberturaVO abertura = tefArgs.Abertura;

                string operadora = respostaTefAdm.Operadora;
                string celular = respostaTefAdm.Celular;
                // The card branch and the receipt entry use valorTotalOperacao, while the cheque
                // and cash branches record valorRecarga, so the two amounts can differ between
                // payment records and the receipt.
                decimal valorRecarga = respostaTefAdm.ValorRecarga;
                decimal valorTotalOperacao = respostaTefAdm.ValorTotalOperacao;

                HashSet<OperacaoPagamentoGenericVO> listaPagamentosFinanceiros = new HashSet<OperacaoPagamentoGenericVO>();

                // One entity manager and one transaction cover the operation, every payment and
                // the receipt entry, so a failure at any step leaves none of them saved.
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        // The operation is saved first because every payment record below points
                        // to it through Operacao.
                        OperacaoVO operacao = OperacaoBusiness.GerarOperacao(AppConfig.Ambiente.Operador, "Recarga de Celular (CliSiTef)");
                        em.Save(operacao);

                        // Every switch branch, including default, assigns centroCusto, and the
                        // last value assigned is what the receipt entry receives.
                        FinanceiroCentroCustoVO centroCusto;

                        switch (respostaTefAdm.ModalidaPagamentoTef)
                        {
                            case ModalidaPagamentoTefEnum.Vista:
                            case ModalidaPagamentoTefEnum.CarteraDigital:
                            case ModalidaPagamentoTefEnum.CarteraDigitalCashback:
                            case ModalidaPagamentoTefEnum.Prazo:
                            case ModalidaPagamentoTefEnum.ParceladoEmissor:
                            case ModalidaPagamentoTefEnum.ParceladoLojista:
                                FinanceiroFormaPagamentoVO formaPagamento = respostaTefAdm.FormaPagamento;
                                // GerarParcelas splits valorTotalOperacao by the terminal's
                                // installment count, and the loop below saves one card payment per
                                // generated installment.
                                IList<PagamentoParcelaBusinessArgs> pagamentoParcelas = FinanceiroContasReceberBusiness.GerarParcelas(formaPagamento, valorTotalOperacao, respostaTefAdm.QuantidadeParcelas);

                                // Credit card forms take the credit top-up cost center, and every
                                // other form in these modes takes the debit one.
                                centroCusto = formaPagamento.IsCartaoCredito ?
                                    FinanceiroCentroCustoBusiness.GetCentroCustoRecargaCelularCartaoCredito() :
                                    FinanceiroCentroCustoBusiness.GetCentroCustoRecargaCelularCartaoDebito();

                                foreach (PagamentoParcelaBusinessArgs parcela in pagamentoParcelas)
                                {
                                    // Each installment record repeats the same authorization, NSU,
                                    // card number, network and receipt images from the terminal.
                                    // QuantidadeParcelas is the number of installments actually
                                    // generated, not the number requested. A missing network or
                                    // brand passes a null id to NewLoaded through the ?. operator.
                                    OperacaoPagamentoCartaoVO pagamentoCartao = new OperacaoPagamentoCartaoVO()
                                    {
                                        Operacao = operacao,
                                        FormaPagamento = formaPagamento,
                                        CentroCusto = centroCusto,
                                        Valor = parcela.Valor,
                                        ValorPagamento = parcela.Valor,
                                        IsPagamentoConcretizado = true,
                                        QuantidadeParcelas = pagamentoParcelas.Count,
                                        Parcela = parcela.Parcela,
                                        Emissao = parcela.Emissao,
                                        Vencimento = parcela.Vencimento,
                                        RedeCartao = EntityUtils.NewLoaded<FinanceiroRedeCartaoVO>(respostaTefAdm.RedeCartao?.Id),
                                        BandeiraCartao = EntityUtils.NewLoaded<FinanceiroBandeiraCartaoVO>(respostaTefAdm.BandeiraCartao?.Id),
                                        NrAutorizacao = respostaTefAdm.NrAutorizacao,
                                        NrDoc = respostaTefAdm.NrNsu,
                                        NrCartao = respostaTefAdm.NrCartao,
                                        Rede = respostaTefAdm.Rede,
                                        Administradora = respostaTefAdm.Administradora,
                                        ImagemComprovante1aVia = respostaTefAdm.ImagemComprovante1aVia,
                                        ImagemComprovante2aVia = respostaTefAdm.ImagemComprovante2aVia,
                                        IsCredito = formaPagamento.IsCartaoCredito,
                                        IsTef = true,
                                        IsPix = respostaTefAdm.ModalidaPagamentoTef == ModalidaPagamentoTefEnum.Pix
                                    };

                                    em.Save(pagamentoCartao);
                                    listaPagamentosFinanceiros.Add(pagamentoCartao);
                                }
                                break;

                            case ModalidaPagamentoTefEnum.ChequeAVista:

                                EfetuaPagamentoBusinessArgs pagamentoArgs = null;

                                // The cheque form is disposed as soon as BuildPagamentoCheque
                                // returns, so only the returned arguments are used after this
                                // block.
                                using (FrmPagamentoCheque frm = new FrmPagamentoCheque())
                                {
                                    pagamentoArgs = BuildPagamentoCheque(frm, valorRecarga);
                                }

                                // When no cheque arguments come back, the top-up is still recorded
                                // as a single cash payment of valorRecarga under the cash cost
                                // center.
                                if (pagamentoArgs == null)
                                {
                                    centroCusto = FinanceiroCentroCustoBusiness.GetCentroCustoRecargaCelularDinheiro();
                                    OperacaoPagamentoDinheiroVO pagamentoDinheiro = CreateNewOperacaoPagamentoDinheiro(operacao, centroCusto, valorRecarga);

                                    em.Save(pagamentoDinheiro);
                                    listaPagamentosFinanceiros.Add(pagamentoDinheiro);
                                } else
                                {
                                    PagamentoChequeBusinessArgs pagamentoChequeArgs = pagamentoArgs.PagamentoChequeArgs;
                                    pagamentoParcelas = pagamentoChequeArgs.PagamentoParcelas;

                                    // Several cheques always count as a term payment. For a single
                                    // cheque, only the calendar dates are compared: issued and due
                                    // on the same day gives the cash-cheque cost center, and a due
                                    // day after the issue day gives the term one.
                                    if (pagamentoParcelas.Count > 1)
                                    {
                                        centroCusto = FinanceiroCentroCustoBusiness.GetCentroCustoRecargaCelularChequePrazo();
                                    } else
                                    {
                                        PagamentoParcelaBusinessArgs pagamentoParcela = pagamentoParcelas[0];

                                        centroCusto = pagamentoParcela.Vencimento.Date > pagamentoParcela.Emissao.Date
                                            ? FinanceiroCentroCustoBusiness.GetCentroCustoRecargaCelularChequePrazo()
                                            : FinanceiroCentroCustoBusiness.GetCentroCustoRecargaCelularChequeVista();
                                    }

                                    foreach  (PagamentoParcelaBusinessArgs parcela in pagamentoParcelas)
                                    {
                                        // Both values are reduced to digits, and an empty result
                                        // is stored as null instead of an empty string, for
                                        // example a phone typed only with punctuation.
                                        string titularCpfCnpj = StringUtils.OnlyNumericChars(pagamentoChequeArgs.TitularCpfCnpj);
                                        string titularFone = StringUtils.OnlyNumericChars(pagamentoChequeArgs.TitularFone);

                                        // Each installment becomes its own cheque, and its Id is
                                        // stored as the cheque number. Customer, bank, account and
                                        // holder data are copied from the shared cheque arguments,
                                        // and the holder name is formatted and upper-cased.
                                        var pagamentoCheque = new OperacaoPagamentoChequeVO
                                        {
                                            Operacao = operacao,
                                            FormaPagamento = pagamentoArgs.FormaPagamento,
                                            CentroCusto = centroCusto,
                                            Valor = parcela.Valor,
                                            ValorPagamento = parcela.Valor,
                                            IsPagamentoConcretizado = true,
                                            QuantidadeParcelas = pagamentoParcelas.Count,
                                            Parcela = parcela.Parcela,
                                            Emissao = parcela.Emissao,
                                            Vencimento = parcela.Vencimento,
                                            Cliente = EntityUtils.NewLoaded<ClienteVO>(pagamentoChequeArgs.ClienteId),
                                            Banco = EntityUtils.NewLoaded<FinanceiroBancoVO>(pagamentoChequeArgs.BancoId),
                                            Agencia = pagamentoChequeArgs.Agencia,
                                            NumeroConta = pagamentoChequeArgs.NumeroConta,
                                            NumeroCheque = parcela.Id,
                                            TitularCpfCnpj = StringUtils.IsEmpty(titularCpfCnpj) ? null : titularCpfCnpj,
                                            TitularNome = FormaterUtils.FormatString(pagamentoChequeArgs.TitularNome).ToUpper(),
                                            TitularFone = StringUtils.IsEmpty(titularFone) ? null : titularFone
                                        };

                                        em.Save(pagamentoCheque);
                                        listaPagamentosFinanceiros.Add(pagamentoCheque);
                                    }
                                }

                                break;

                            // Cash, other modalities and every mode not listed above record one
                            // cash payment of valorRecarga with the default cash payment form.
                            case ModalidaPagamentoTefEnum.Cash:
                            case ModalidaPagamentoTefEnum.OutrasModalidades:
                            default:
                                {
                                    centroCusto = FinanceiroCentroCustoBusiness.GetCentroCustoRecargaCelularDinheiro();
                                    OperacaoPagamentoDinheiroVO pagamentoDinheiro = CreateNewOperacaoPagamentoDinheiro(operacao, centroCusto, valorRecarga);

                                    em.Save(pagamentoDinheiro);
                                    listaPagamentosFinanceiros.Add(pagamentoDinheiro);
                                }

                                break;
                        }

                        // The description joins operator, phone number and the top-up value
                        // formatted by FormatNumber, for example "Recarga Celular (" + operator +
                        // ") Nr: " + number + " - " + formatted value.
                        string descricao = "Recarga Celular (" + operadora + ") Nr: " + celular + " - " + FormaterUtils.FormatNumber(valorRecarga, 2, 0, true);

                        string numeroSerie = AppConfig.Ambiente.NumeroSerie;

                        // Runs on the same entity manager, so the receipt entry commits or rolls
                        // back together with the payments saved above.
                        ComprovanteNaoFiscalBusiness.EfetuarRecargaCelular(em, abertura, centroCusto, operacao, valorTotalOperacao, descricao, numeroSerie);

                        em.CommitTransaction();
                    }
                    catch
                    {
                        // Rolls back before rethrowing so the caller sees the original exception,
                        // and the outer finally still restores the sending flag.
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            finally
            {
                SendData.PordeEnviar = true;
            }
        }

        /// <summary>
        /// Builds an unsaved cash payment with the default cash payment form and the current time
        /// as issue date; the caller saves it. No installment or due date is set, unlike the card
        /// and cheque records.
        /// </summary>
        private OperacaoPagamentoDinheiroVO CreateNewOperacaoPagamentoDinheiro(OperacaoVO operacao, FinanceiroCentroCustoVO centroCusto, decimal valorRecarga)
        {
            FinanceiroFormaPagamentoVO formaPagamentoDinheiro = FinanceiroFormaPagamentoBusiness.GetFormaPagamentoDinheiroPadrao();

            OperacaoPagamentoDinheiroVO pagamentoDinheiro = new OperacaoPagamentoDinheiroVO()
            {
                Operacao = operacao,
                FormaPagamento = formaPagamentoDinheiro,
                CentroCusto = centroCusto,
                Valor = valorRecarga,
                ValorPagamento = valorRecarga,
                IsPagamentoConcretizado = true,
                Emissao = DateTime.Now
            };

            return pagamentoDinheiro;
        }

        /// <summary>
        /// Creates the actions panel on first call and returns the same cached instance afterwards.
        /// </summary>
        private PanelEpharmaAcoes GetPanelEpharmaAcoes()
        {
            this.panelEpharmaAcoes = this.panelEpharmaAcoes ?? new PanelEpharmaAcoes();

            return this.panelEpharmaAcoes;
        }

        /// <summary>
        /// Returns true when parameters were not loaded and a load was attempted here. In that case
        /// onSucess has already run if the load succeeded, so the caller should not continue on its
        /// own. Returns false when parameters were already loaded.
        /// </summary>
        private bool IsRequerEpharmaInicializacao(Action onSucess)
        {
            if (!AppConfig.Epharma.IsInicializado)
            {
                this.EpharmaInicializar(onSucess);
                return true;
            }

            return false;
        }

        /// <summary>
        /// With one agreement, its code is taken without a prompt. With several, the user picks by
        /// name and the code of the first agreement with that name is used. The method returns
        /// false on cancel, when the list is empty, or when no code is found.
        /// </summary>
        private bool SelecionaConvenio(out string codigoConvenio)
        {
            List<Convenio> convenios = AppConfig.Epharma.Parametros.Convenios;
            // The default comes from the first agreement, and the code stays null when the list is
            // empty, which makes the method return false.
            codigoConvenio = convenios.FirstOrDefault()?.CodigoConvenio;

            if (convenios.Count > 1)
            {
                string[] conveniosNome = convenios.Select(c => c.NomeConvenio).ToArray();
                string convenioNomeResult = "";

                if (!this.FrmMain.InvokeIfRequired(form => FrmEpharmaSelecionaItem.SelecionarConvenio(form, conveniosNome, out convenioNomeResult)))
                {
                    return false;
                }

                codigoConvenio = convenios.Find(c => c.NomeConvenio == convenioNomeResult)?.CodigoConvenio;
            }

            return !string.IsNullOrEmpty(codigoConvenio);
        }

        /// <summary>
        /// nsuHostRef is cleared before the prompt, so a cancel never leaves an old value. The
        /// method returns true only for OK with non-blank text, and the value is trimmed. For
        /// example, " 123 " becomes "123", while input of only spaces trims to empty and returns
        /// false.
        /// </summary>
        private bool GetNsuHostInputBox(string title, ref string nsuHostRef)
        {
            nsuHostRef = "";

            bool isDialogResultOK = ControlUtils.InputBox(this.FrmMain, "e-Pharma", $"Número do NSU Host {title}", ref nsuHostRef) == DialogResult.OK;

            if (!isDialogResultOK || String.IsNullOrEmpty(nsuHostRef))
            {
                return false;
            }

            nsuHostRef = nsuHostRef.Trim();

            return !String.IsNullOrEmpty(nsuHostRef);
        }

        /// <summary>
        /// Runs EpharmaInicializarTask through RunTask and reads the dynamic result it returns.
        /// onSucess runs only when IsOk is true. On failure, a warning is shown only when
        /// EpharmaHelper.IsRetornoInvalido reports a message.
        /// </summary>
        private void EpharmaInicializar(Action onSucess)
        {
            dynamic result = this.RunTask<object>("Carregando parâmetros e-Pharma", EpharmaInicializarTask, 0.5);

            string msg = null;

            // The cast needs an IsOk member, and EpharmaInicializarTask always sets one before
            // returning.
            if ((bool)result.IsOk)
            {
                onSucess();
            }
            else
            {
                if (EpharmaHelper.IsRetornoInvalido(result, out msg))
                {
                    ShowWarning(MethodInfo.GetCurrentMethod(), msg);
                }
            }
        }

        /// <summary>
        /// Builds the dynamic result read by EpharmaInicializar. IsOk starts as true, and only a
        /// failed EpharmaHelper.Inicializar sets IsOk to false and adds Mensagem. Readers should
        /// therefore check IsOk before reading Mensagem.
        /// </summary>
        private static object EpharmaInicializarTask()
        {
            dynamic task = new ExpandoObject();

            task.IsOk = true;

            string msg;

            if (!EpharmaHelper.Inicializar(out msg))
            {
                task.Mensagem = msg;
                task.IsOk = false;
            }

            return task;
        }
    }
}
