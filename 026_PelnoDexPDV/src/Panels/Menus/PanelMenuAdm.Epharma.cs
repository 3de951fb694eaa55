/*
 * Adds the e-Pharma actions to the admin menu: checking a card balance, looking up an
 * authorization, cancelling an authorization and cancelling a sale. Each click handler first runs
 * the initialization check. It then collects the card number, agreement code or NSU host through
 * dialogs and runs the remote call inside RunTask with a status text. Finally it shows either a
 * warning or the result. The query workers return either EpharmaHelper's invalid-result object or
 * an anonymous object, which the handler reads back through dynamic, so the property names must
 * match on both sides. The CancelarVendaEpharma overloads cancel the stored e-Pharma transactions
 * of a sale.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Business.Operacoes.Epharma;
using PelnoDex.PDV.Domain.Entities.Operacao.Epharma;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Epharma.Enums;
using PelnoDex.PDV.Epharma.Helpers;
using PelnoDex.PDV.Epharma.Model;
using PelnoDex.PDV.Forms.Epharma;
using PelnoDex.PDV.Gui.Panels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace PelnoDex.PDV.Panels.Menus
{

    public partial class PanelMenuAdm : PanelGenericoVenda
    {
        
        /// <summary>
        /// The handler is passed to the initialization check as a callback. When the check returns
        /// true, the handler stops here.
        /// </summary>
        private void EpharmaConsultarSaldoClick()
        {

            // Valida se foi feita a inicialização do ePharma
            if (IsRequerEpharmaInicializacao(EpharmaConsultarSaldoClick))
                return;

            // Obtem o numero do cartão
            var numeroCartao = "";

            // Cancelling the dialog or leaving it empty aborts the action. The value is trimmed
            // only when the call is made, so whitespace-only input still gets past this check.
            if (ControlUtils.InputBox(this.FrmMain, "e-Pharma", "Número do Cartão", ref numeroCartao) != DialogResult.OK || string.IsNullOrEmpty(numeroCartao))
                return;

            if (!SelecionaConvenio(out var codigoConvenio))
                return;

            // Consulta o saldo
            dynamic retorno = RunTask($"Consultando saldo ({numeroCartao})", () => EpharmaConsultarSaldo(numeroCartao.Trim(), codigoConvenio));

            // The result is dynamic, so it may be the helper's invalid-result object or the
            // anonymous object built by EpharmaConsultarSaldo. IsRetornoInvalido tells the two
            // apart and supplies the message to show.
            if (EpharmaHelper.IsRetornoInvalido(retorno, out string msg))
            {
                ShowWarning(MethodBase.GetCurrentMethod(), msg);
            }
            else
            {
                // The explicit decimal cast is needed because retorno is dynamic; it resolves the
                // FormatCurrency extension call.
                ShowInformation("Saldo: " + ((decimal)retorno.Saldo).FormatCurrency() + ".");
            }
        }

        /// <summary>
        /// Runs inside RunTask. On failure it wraps the returned JSON as an invalid result; on
        /// success it exposes only a Saldo property, converted to decimal.
        /// </summary>
        private object EpharmaConsultarSaldo(string numeroCartao, string codigoConvenio)
        {
            if (!EpharmaHelper.ConsultarSaldo(numeroCartao, codigoConvenio, out var saldo, out var jsonRetorno))
                return EpharmaHelper.CreateRetornoInvalido(jsonRetorno);

            // Consulta o saldo
            return new
            {
                Saldo = saldo.Saldo.ToDecimal()
            };
        }

        private void EpharmaConsultarAutorizacaoClick()
        {

            // Valida se foi feita a inicialização do ePharma
            if (IsRequerEpharmaInicializacao(EpharmaConsultarAutorizacaoClick))
                return;

            // Obtem o numero do cartão
            var numeroCartao = "";

            if (ControlUtils.InputBox(this.FrmMain, "e-Pharma", "Número do Cartão", ref numeroCartao) != DialogResult.OK || string.IsNullOrEmpty(numeroCartao))
                return;

            if (!SelecionaConvenio(out var codigoConvenio))
                return;

            // Obtem o NSU HOST
            var nsuHost = "";

            // The NSU host is asked for last, so the cheaper card and agreement prompts can abort
            // the action first.
            if (!GetNsuHostInputBox("Autorização", ref nsuHost))
                return;

            // Consulta a autorização
            dynamic retorno = RunTask($"Consultando autorização e-Pharma ({nsuHost})", () => EpharmaConsultarAutorizacao(numeroCartao.Trim(), codigoConvenio, nsuHost));

            if (EpharmaHelper.IsRetornoInvalido(retorno, out string msg))
            {
                ShowWarning(MethodBase.GetCurrentMethod(), msg);
            }
            else
            {
                // These names and casts must match the anonymous object built in
                // EpharmaConsultarAutorizacao. A renamed property there would only fail at run
                // time.
                var nsu = (string)retorno.CodigoResposta;
                var paciente = (string)retorno.Paciente;
                var validade = (DateTime?)retorno.Validade;
                var copiaReceita = (CopiaReceitaEnum)retorno.CopiaReceita;
                var itens = (IList<MedicamentoRetorno>)retorno.InformacoesMedicamentos;


                FrmEpharmaAutorizacaoRetorno.MostrarRetorno(nsuHost, nsu, paciente, validade, copiaReceita, itens);
            }
        }

        /// <summary>
        /// The variable is named saldo, but it holds the authorization query response.
        /// </summary>
        private object EpharmaConsultarAutorizacao(string numeroCartao, string codigoConvenio, string nsuHost)
        {
            if (!EpharmaHelper.ConsultarAutorizacao(numeroCartao, codigoConvenio, nsuHost, out var saldo, out var jsonRetorno))
                return EpharmaHelper.CreateRetornoInvalido(jsonRetorno);

            // Only the first patient's name is used. The result is null when the list has no
            // entries.
            var paciente = saldo.DadosPacientes.FirstOrDefault()?.Nome;
            // The null-conditional chain yields null when the prescription query or its details
            // are absent, so Validade is nullable.
            var validade = saldo.InformacaoConsultaReceita?.InformacaoReceita?.DataValidadeConsulta;
            // A missing CopiaReceita becomes the enum's zero value rather than null.
            var copiaReceita = saldo.CopiaReceita.GetValueOrDefault();

            return new
            {
                CodigoResposta = saldo.CodigoResposta,
                Paciente = paciente,
                Validade = validade,
                CopiaReceita = copiaReceita,
                InformacoesMedicamentos = saldo.InformacoesMedicamentos
            };
        }

        private void EpharmaCancelarAutorizacaoClick()
        {
            // Valida se foi feita a inicialização do ePharma
            if (IsRequerEpharmaInicializacao(EpharmaCancelarAutorizacaoClick))
                return;

            // Obtem o NSU HOST
            var nsuHost = "";

            if (!GetNsuHostInputBox("Autorização", ref nsuHost))
                return;

            // Cancela a autorização
            var msg = RunTask($"Cancelando autorização e-Pharma ({nsuHost})", () =>
            {
                if (!EpharmaHelper.CancelarAutorizacao(nsuHost, out var json))
                    return json;
                return null;
            });

            if (!string.IsNullOrEmpty(msg))
            {
                ShowWarning(MethodBase.GetCurrentMethod(), msg);
            }
            else
            {
                ShowToastSucess("Autorização e-Pharma cancelada com sucesso.");
            }
        }

        /// <summary>
        /// Convenience overload with no NSU host. With no stored transactions, the sale counts as
        /// cancelled.
        /// </summary>
        private static bool CancelarVendaEpharma(VendaVO venda, Action<string> onStatus, out string msg)
        {
            return CancelarVendaEpharma(null, venda, onStatus, out msg);
        }

        /// <summary>
        /// Overload without status callbacks.
        /// </summary>
        private static bool CancelarVendaEpharma(string nsuHost, VendaVO venda, out string msg)
        {
            return CancelarVendaEpharma(nsuHost, venda, null, out msg);
        }

        /// <summary>
        /// Loads the sale's stored e-Pharma transactions with only the listed fields filled. It
        /// cancels the newest transaction with code "0200" through CancelarVenda, then the newest
        /// with code "0100" through CancelarAutorizacao. msg stays null when both are absent or
        /// both succeed.
        /// </summary>
        private static bool CancelarVendaEpharma(string nsuHost, VendaVO venda, Action<string> onStatus, out string msg)
        {
            msg = null;

            var epharmaTransacao = new EpharmaTransacaoVO();

            var transacoesEphama = EpharmaBusiness.GetTransacaoAutorizacaoEVendaByVendaCollection(venda, ExpressionList.New(
                () => epharmaTransacao.NSUHost,
                () => epharmaTransacao.CodigoConvenio,
                () => epharmaTransacao.NumeroCartao,
                () => epharmaTransacao.Transacao,
                () => epharmaTransacao.TipoTransacao,
                () => epharmaTransacao.CodigoResposta,
                () => epharmaTransacao.Venda.Id,
                () => epharmaTransacao.Venda.Modelo,
                () => epharmaTransacao.Venda.Serie,
                () => epharmaTransacao.Venda.NumeroNf));

            // With no stored transactions, the result depends on whether an NSU host was supplied.
            // With none, there is nothing to cancel and the method returns true. With one, it
            // throws.
            if (transacoesEphama.Count == 0)
            {
                if (string.IsNullOrEmpty(nsuHost))
                {
                    return true;
                }
                throw new InvalidOperationException($"NSU Host '{nsuHost}' inválido.");
            }


            // Obtem a venda
            epharmaTransacao = transacoesEphama.Where(t => t.Transacao == "0200").OrderByDescending(t => t.Id).FirstOrDefault();

            // The sale goes first. If it fails, the method returns false before the authorization
            // is touched.
            if (epharmaTransacao != null)
            {
                onStatus?.Invoke($"Cancelando venda e-Pharma ({epharmaTransacao.NSUHost})");
                if (!EpharmaHelper.CancelarVenda(epharmaTransacao, out msg))
                    return false;
            }

            // Obtem a autorização
            epharmaTransacao = transacoesEphama.Where(t => t.Transacao == "0100").OrderByDescending(t => t.Id).FirstOrDefault();

            // This runs even when no "0200" transaction exists, so an authorization without a sale
            // is still cancelled.
            if (epharmaTransacao != null)
            {
                onStatus?.Invoke($"Cancelando autorização e-Pharma ({epharmaTransacao.NSUHost})");
                if (!EpharmaHelper.CancelarAutorizacao(epharmaTransacao, out msg))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Unlike the other handlers, this one is public. The cancellation work runs in
        /// EpharmaCancelarVenda, whose non-empty return is treated as the failure message.
        /// </summary>
        public void EpharmaCancelarVendaClick()
        {
            // Valida se foi feita a inicialização do ePharma
            if (IsRequerEpharmaInicializacao(EpharmaCancelarVendaClick))
                return;

            // Obtem o NSU HOST
            var nsuHost = "";

            if (!GetNsuHostInputBox("Venda", ref nsuHost))
                return;

            // Cancela a venda
            var msg = RunTask($"Cancelando Venda e-Pharma ({nsuHost})", () => EpharmaCancelarVenda(nsuHost));

            // A null or empty message is reported as success.
            if (!string.IsNullOrEmpty(msg))
            {
                ShowWarning(MethodBase.GetCurrentMethod(), msg);
            }
            else
            {
                ShowToastSucess("Venda e-Pharma cancelada com sucesso.");
            }
        }
    }
}
