/*
 * Wraps calls to a remote authorization service for benefit-priced medicine sales at the point of
 * sale. Each public operation builds a request model from AppConfig.Epharma settings and sale data
 * and serializes it to XML. It sends the XML through a new EpharmaServico inside Execute, which
 * retries on WebException for as long as the user agrees, then deserializes the reply and treats
 * response code "00" as success. Operations that change remote state (authorization, sale and both
 * cancellations) also store the sent XML and the reply through EpharmaBusiness, and the Is...
 * predicates and the Checar... guards later read those stored codes. The usual order is
 * Inicializar, then SolicitacaoAutorizacao, then EfetuarVenda, with CancelarAutorizacao or
 * CancelarVenda to undo a step.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Business.Operacoes.Epharma;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Epharma;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Epharma.Utils;
using PelnoDex.PDV.Epharma.Wsdl;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using Model = PelnoDex.PDV.Epharma.Model;

namespace PelnoDex.PDV.Epharma.Helpers
{
    /// <summary>
    /// Holds no fields of its own; the only shared state it writes is AppConfig.Epharma.Parametros,
    /// in Inicializar, plus whatever the EpharmaBusiness and VendaBusiness calls persist.
    /// </summary>
    public static class EpharmaHelper
    {
        /// <summary>
        /// Uses Global.FrmMain as the owner of the retry dialog.
        /// </summary>
        private static bool Execute<T>(Func<T> action, out T result)
        {
            return Execute(Global.FrmMain, action, out result);
        }

        private static bool Execute<T>(System.Windows.Forms.Form owner, Func<T> action,
            out T result)
        {
            // Loops until the action returns or the user declines a retry. Only WebException is
            // caught, so any other exception thrown by the action, such as the
            // InvalidOperationException from GetAutenticacao, goes straight to the caller.
            while (true) try
                {
                    result = action();

                    return true;
                }
                catch (WebException error)
                {
                    // The dialog shows the action's method name and the error text. Declining
                    // leaves result at default(T), which for XmlNode is null, and the public
                    // callers then return false without setting msg.
                    if (!WebServiceUtils.IsTentarNovamenteDialog(
                        owner, action.GetMethodName(), error.Message))
                    {
                        result = default(T);
                        return false;
                    }
                }
        }

        /// <summary>
        /// Checks the three settings in this order and throws at the first one that is missing.
        /// CodigoFarmacia is checked here but not placed in the credentials, because each request
        /// body carries it instead.
        /// </summary>
        private static Autenticacao GetAutenticacao()
        {
            if (string.IsNullOrEmpty(AppConfig.Epharma.CodigoFarmacia))
            {
                throw new InvalidOperationException("Código da Farmácia e-Pharma não informado.");
            }
            if (string.IsNullOrEmpty(AppConfig.Epharma.Login))
            {
                throw new InvalidOperationException("Usuário e-Pharma não informado.");
            }
            if (string.IsNullOrEmpty(AppConfig.Epharma.Senha))
            {
                throw new InvalidOperationException("Senha do Usuário e-Pharma não informada.");
            }
            return new Autenticacao
            {
                nmLogin = AppConfig.Epharma.Login,
                senha = AppConfig.Epharma.Senha,
                nmServico = "WsAutorizador",
                versao = "3.0"
            };
        }

        private static string GetUrl()
        {
            // Any other Ambiente value gives an empty URL, which is passed to EpharmaServico as
            // is.
            switch (AppConfig.Epharma.Ambiente)
            {
                case SistemaEpharmaAmbiente.Homologacao:
                    return AppConfig.Epharma.UrlHomologacao;
                case SistemaEpharmaAmbiente.Producao:
                    return AppConfig.Epharma.UrlProducao;
                default:
                    return string.Empty;
            }
        }

        private static EpharmaServico GetConcentrador()
        {
            // Every call site invokes this inside the Execute lambda, so each retry builds a new
            // service and reads the URL and credentials again.
            return new EpharmaServico(GetUrl(), GetAutenticacao());
        }

        /// <summary>
        /// Takes the Id of the operation that GerarGravarOperacao returns for the current operator
        /// and the calling method's name, and uses it as text for the request's NSUPos. Each
        /// request therefore gets the number of its own operation record.
        /// </summary>
        private static string GerarNSUPos(System.Reflection.MethodBase method)
        {
            string operacaoFuncao = method.Name;

            var operacao = PelnoDex.PDV.Business.Operacoes.Generic.OperacaoBusiness
                .GerarGravarOperacao(AppConfig.Ambiente.Operador, operacaoFuncao);

            return Convert.ToString(operacao.Id);
        }

        private static void EscreverLog(System.Reflection.MethodBase method, int tipoId, string xmlStr)
        {
            // Writes to the debugger output only when a debugger is attached, and does nothing
            // otherwise. tipoId 0 is labelled as the sent XML; any other value is labelled as the
            // reply.
            if (Debugger.IsAttached)
            {
                var nomeMetodo = method.Name;
                var tipo = tipoId == 0 ? "Envio" : "Retorno";
                Debugger.Log(1, nomeMetodo, $"{nomeMetodo}{Environment.NewLine}{tipo}{Environment.NewLine}{xmlStr}");
            }
        }

        /// <summary>
        /// Returns true at once when session parameters are already cached, and msg stays null in
        /// that case.
        /// </summary>
        /// <summary>
        /// Gives each item of an approved medicine (matched by its EAN) the e-Pharma sale price,
        /// and recomputes its taxes on the new total.
        /// </summary>
        public static void AplicarMedicamentoPrecoECF(VendaVO venda, IList<Model.MedicamentoRetorno> informacoesMedicamentos)
        {
            // Keeps only returns with an approved quantity, a positive price and a code. A null
            // PrecoVenda fails the > 0 test, so .Value cannot be reached with null. If the same
            // code appears twice, the first entry's price wins; for example, (A, 10.00) and (A,
            // 12.00) give A → 10.00.
            var precos = informacoesMedicamentos
                .Where(m => m.QuantidadeAprovada > 0 && m.PrecoVenda > 0 && !string.IsNullOrEmpty(m.CodigoMedicamento))
                .GroupBy(m => m.CodigoMedicamento)
                .ToDictionary(g => g.Key, g => g.First().PrecoVenda.Value);
            // With nothing approved, the sale items are left untouched.
            if (precos.Count == 0)
                return;

            var itemVW = new VendaItemVW();
            // Cancelled items are skipped, and an item matches only when its Ean equals a returned
            // code exactly.
            var itens = VendaBusiness.GetVendaItens(venda, ExpressionList.New<object>(() => itemVW)).Where(i => !i.Cancelado && precos.ContainsKey(i.Ean));
            foreach (var item in itens)
            {
                item.Preco = precos[item.Ean];
                // For example, a price of 10.50 and a quantity of 3 give a PrecoTotal of 31.50.
                item.PrecoTotal = MathUtils.RoundD(item.Preco * item.Quantidade, 2);
                item.TipoPreco = TipoPrecoEnum.TabelaEpharma;
                item.IsEpharma = true;
                // Taxes are recalculated from the new total and the item's existing discount and
                // surcharge before saving. The save below writes only the four listed fields.
                VendaBusiness.CalcularGravarImpostosVendaItem(item, item.PrecoTotal, item.DescontoValor, item.AcrescimoValor, venda.Modelo);
                EntityUtils.Save(item, () => item.Preco, () => item.PrecoTotal, () => item.TipoPreco, () => item.IsEpharma);
            }
        }

        public static bool Inicializar(out string msg)
        {
            msg = null;

            // Parametros acts as a session cache. While it is set, no request is sent and no
            // NSUPos operation is recorded.
            var retorno = AppConfig.Epharma.Parametros;
            if (retorno != null)
            {
                return true;
            }

            try
            {
                var method = System.Reflection.MethodBase.GetCurrentMethod();

                var xml = new Model.Inicializacao
                {
                    CNPJLojaTerminal = AppConfig.Empresa.Cnpj,
                    Data = DateTime.Now,
                    NSUPos = GerarNSUPos(method),
                    CodigoFarmacia = Convert.ToString(AppConfig.Epharma.CodigoFarmacia)
                };

                var xmlStr = SerializerUtils.XmlSerialize(xml);

                EscreverLog(method, 0, xmlStr);

                var result = default(System.Xml.XmlNode);
                // Inicializar is the only caller that uses try/finally. The finally block stores
                // the deserialized reply in Parametros only when the response code is "00".
                // Once that value is non-null, later calls return true at the early check without
                // contacting the service again.
                if (!Execute(() => GetConcentrador().Execute(xmlStr), out result))
                {
                    return false;
                }

                EscreverLog(method, 1, result.OuterXml);

                retorno = SerializerUtils.XmlDeserialize<Model.InicializacaoRetorno>(result.OuterXml);
                if (retorno.CodigoResposta != "00")
                {
                    msg = $"{retorno.CodigoResposta} ({retorno.Mensagem})";
                    retorno = null;
                    return false;
                }

                return true;
            }
            finally
            {
                // Every exit path passes through here. On a network failure, a non-"00" reply or
                // an exception before the reply, retorno is null, so Parametros is reset and the
                // next call tries again.
                AppConfig.Epharma.Parametros = retorno;
            }
        }

        /// <summary>
        /// Sends a read-only balance query and records no transaction. On a non-"00" reply, retorno
        /// still holds the parsed reply so the caller can inspect it.
        /// </summary>
        public static bool ConsultarSaldo(string numeroCartao, string codigoConvenio, out Model.SaldoRetorno retorno, out string msg)
        {
            msg = null;
            retorno = null;

            var method = System.Reflection.MethodBase.GetCurrentMethod();

            var xml = new Model.Saldo
            {
                NumeroCartao = numeroCartao,
                CodigoConvenioSaude = codigoConvenio,
                CodigoFarmacia = AppConfig.Epharma.CodigoFarmacia,
                NSUPos = GerarNSUPos(method)
            };

            var xmlStr = SerializerUtils.XmlSerialize(xml);

            EscreverLog(method, 0, xmlStr);

            var result = default(System.Xml.XmlNode);
            if (!Execute(() => GetConcentrador().Execute(xmlStr), out result))
            {
                return false;
            }

            EscreverLog(method, 1, result.OuterXml);

            retorno = SerializerUtils.XmlDeserialize<Model.SaldoRetorno>(result.OuterXml);
            if (retorno.CodigoResposta != "00")
            {
                msg = $"{retorno.CodigoResposta} ({retorno.Mensagem})";
                return false;
            }

            return true;
        }

        public static bool SolicitacaoAutorizacao(string numeroCartao, string codigoConvenio, int codigoTabelaPreco,
            DateTime dataReceita, string idProfissional, string ufProfissional,
            VendaVO vendaVO, Func<IList<string>, string> selecionaDependente,
            out Model.AutorizacaoRetorno retorno, out string msg)
        {
            msg = null;
            retorno = null;

            #region Dados

            // Both defaults are required before anything is built or sent, and a missing one
            // throws instead of returning false.
            if (AppConfig.Epharma.ClienteId == null)
                throw new InvalidOperationException("Cliente Padrão e-Pharma não informado.");
            if (AppConfig.Epharma.PlanoId == null)
                throw new InvalidOperationException("Plano de Pagamento Padrão e-Pharma não informado.");

            var receita = new Model.InformacaoReceitaCadastrado
            {
                DataReceitaMedica = dataReceita,
                IdentificadorProfissional = idProfissional,
                UFMedico = ufProfissional
            };
            var consulta = new Model.InformacaoConsulta
            {
                InformacaoReceitaNaoCadastrada = receita
            };
            var consultaReceita = new Model.InformacaoConsultaReceita
            {
                InformacaoConsulta = consulta
            };

            var vendaItemCollection = VendaBusiness.GetAllProdutoEpharmaCollection(vendaVO);

            var medicamentos = new List<Model.Medicamento>();
            // One medicine line is built per item that GetAllProdutoEpharmaCollection returns.
            // Convert.ToInt32 rounds the quantity to the nearest integer with ties to even, so 2.5
            // becomes 2 and 3.5 becomes 4.
            foreach (var item in vendaItemCollection)
            {
                medicamentos.Add(new Model.Medicamento
                {
                    CodigoMedicamento = item.Ean,
                    Quantidade = Convert.ToInt32(item.Quantidade),
                    ValorPrecoBase = item.PrecoUnitarioLiquido,
                    ValorMenorPreco = 0,
                    CodigoTabelaPreco = codigoTabelaPreco,
                    TipoMedicamento = "61"
                });
            }

            var method = System.Reflection.MethodBase.GetCurrentMethod();

            // NSUPos is generated once here and reused on every pass of the loop below, so a
            // resend after choosing a dependent keeps the same NSUPos.
            var xml = new Model.Autorizacao
            {
                NumeroCartao = numeroCartao,
                CodigoConvenioSaude = codigoConvenio,
                CodigoFarmacia = AppConfig.Epharma.CodigoFarmacia,
                NSUPos = GerarNSUPos(method),
                InformacaoConsultaReceita = consultaReceita,
                InformacoesMedicamentos = medicamentos
            };

            #endregion Dados

            // Repeats only while the reply code is "77". Each pass reserializes xml, because the
            // previous pass may have added DadosPacientes.
            while (true)
            {
                #region Envio

                var xmlStr = SerializerUtils.XmlSerialize(xml);

                EscreverLog(method, 0, xmlStr);

                // Each pass stores its own send record, linked to the sale, before the request
                // goes out. The reply is then attached to that record.
                var epharmaTransacao = EpharmaBusiness.GravarEnvioTransacao(
                    xml.NSUPos, xml.Transacao, xml.TipoTransacao, xml.CodigoFarmacia, xml.CodigoConvenioSaude, xml.NumeroCartao,
                    xmlStr,
                    AppConfig.Ambiente.Operador,
                    vendaVO);

                #endregion Envio

                #region Retorno

                var result = default(System.Xml.XmlNode);
                // If the user gives up on a later pass, retorno still holds the previous pass's
                // reply and msg stays null.
                if (!Execute(() => GetConcentrador().Execute(xmlStr), out result))
                {
                    return false;
                }

                EscreverLog(method, 1, result.OuterXml);

                retorno = SerializerUtils.XmlDeserialize<Model.AutorizacaoRetorno>(result.OuterXml);

                EpharmaBusiness.GravarRetornoTrasacao(
                    epharmaTransacao,
                    retorno.NSUHost,
                    retorno.CodigoResposta,
                    retorno.Mensagem,
                    result.OuterXml);

                // "00" (authorized) and "77" (choose a patient) are the only codes accepted. Any
                // other code ends with the code and message in msg.
                if (retorno.CodigoResposta != "00" && retorno.CodigoResposta != "77")
                {
                    msg = $"{retorno.CodigoResposta} ({retorno.Mensagem})";
                    return false;
                }
                #endregion Retorno

                if (retorno.CodigoResposta != "77")
                {
                    break;
                }

                #region Responder Consulta Dependente

                // Copies the patient names from the reply, in the reply's order, as the choices
                // given to the callback.
                var consultas = new string[retorno.DadosPacientes.Count];
                for (var index = 0; index < retorno.DadosPacientes.Count; index++)
                {
                    consultas[index] = retorno.DadosPacientes[index].Nome;
                }
                var dependenteSelecionado = string.Empty;
                if (selecionaDependente != null)
                {
                    dependenteSelecionado = selecionaDependente.Invoke(consultas);
                }
                // A null callback, or a callback that returns null or empty, cancels the
                // authorization. The stored transaction keeps code "77", which
                // IsEnvioTransacaoAutorizacaoAbandonado detects.
                if (string.IsNullOrEmpty(dependenteSelecionado))
                {
                    msg = "Operação cancelada";
                    return false;
                }

                // Only the chosen name is sent back, and the loop then resends the same request
                // with the patient added.
                xml.DadosPacientes = new Model.DadosPacientes
                {
                    Paciente = new Model.Paciente
                    {
                        Nome = dependenteSelecionado
                    }
                };

                #endregion Responder Consulta Dependente
            }

            return true;
        }

        /// <summary>
        /// Matches a stored authorization send (Transacao "0100", TipoTransacao "1") whose last
        /// reply code was "77", meaning the dependent choice was never answered. Null gives false.
        /// </summary>
        public static bool IsEnvioTransacaoAutorizacaoAbandonado(EpharmaTransacaoVO epharmaTransacao)
        {
            if (epharmaTransacao == null)
                return false;
            return epharmaTransacao.Transacao == "0100" &&
                epharmaTransacao.TipoTransacao == "1" &&
                epharmaTransacao.CodigoResposta == "77";
        }

        /// <summary>
        /// Uses the same transaction and type as above, but requires reply code "00".
        /// </summary>
        public static bool IsEnvioTransacaoAutorizacaoValido(EpharmaTransacaoVO epharmaTransacao)
        {
            if (epharmaTransacao == null) return false;
            return epharmaTransacao.Transacao == "0100" &&
                epharmaTransacao.TipoTransacao == "1" &&
                epharmaTransacao.CodigoResposta == "00";
        }

        /// <summary>
        /// Checks the stored record first, then parses its stored reply XML and requires reply
        /// Transacao "0110" with code "00". If the XML cannot be turned into an object, the result
        /// is false.
        /// </summary>
        public static bool IsRetornoTransacaoAutorizacaoValido(EpharmaTransacaoVO epharmaTransacao)
        {
            if (IsEnvioTransacaoAutorizacaoValido(epharmaTransacao))
            {
                var retorno = SerializerUtils.XmlDeserialize<Model.AutorizacaoRetorno>(epharmaTransacao.XmlRetorno);
                if (retorno == null) return false;
                return retorno.Transacao == "0110" &&
                    retorno.TipoTransacao == "1" &&
                    retorno.CodigoResposta == "00";
            }
            return false;
        }

        /// <summary>
        /// Convenience overload that discards the raw response code.
        /// </summary>
        public static bool ConsultarAutorizacao(string numeroCartao, string codigoConvenio, string nsuHost,
            out Model.ConsultaAutorizacaoRetorno retorno, out string msg)
        {
            string codigoResposta;

            return ConsultarAutorizacao(numeroCartao, codigoConvenio, nsuHost, out retorno, out msg, out codigoResposta);
        }

        public static bool ConsultarAutorizacao(string numeroCartao, string codigoConvenio, string nsuHost,
            out Model.ConsultaAutorizacaoRetorno retorno, out string msg, out string codigoResposta)
        {
            msg = null;
            retorno = null;
            // codigoResposta stays null when the service is never reached, so the caller can tell
            // a network failure from a rejection.
            codigoResposta = null;

            // The query is keyed only by the NSUHost of an earlier authorization, together with
            // the card and agreement.
            var consulta = new Model.InformacaoConsulta
            {
                NSUHost = nsuHost
            };
            var consultaReceita = new Model.InformacaoConsultaReceita
            {
                InformacaoConsulta = consulta
            };

            var method = System.Reflection.MethodBase.GetCurrentMethod();

            var xml = new Model.ConsultaAutorizacao
            {
                NumeroCartao = numeroCartao,
                CodigoConvenioSaude = codigoConvenio,
                CodigoFarmacia = AppConfig.Epharma.CodigoFarmacia,
                NSUPos = GerarNSUPos(method),
                InformacaoConsultaReceita = consultaReceita
            };

            var xmlStr = SerializerUtils.XmlSerialize(xml);

            EscreverLog(method, 0, xmlStr);

            var result = default(System.Xml.XmlNode);
            if (!Execute(() => GetConcentrador().Execute(xmlStr), out result))
            {
                return false;
            }

            EscreverLog(method, 1, result.OuterXml);

            retorno = SerializerUtils.XmlDeserialize<Model.ConsultaAutorizacaoRetorno>(result.OuterXml);
            // Set before the success check, so a rejected query still returns its code.
            codigoResposta = retorno.CodigoResposta;
            if (retorno.CodigoResposta != "00")
            {
                msg = $"{retorno.CodigoResposta} ({retorno.Mensagem})";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens its own entity manager and disposes it after the check.
        /// </summary>
        public static void ChecarSeExisteTransacaoDeAutorizacaoOuVenda(VendaVO venda)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                ChecarSeExisteTransacaoDeAutorizacaoOuVenda(em, venda);
            }
        }

        private static void ChecarSeExisteTransacaoDeAutorizacaoOuVenda(IEntityManager em, VendaVO venda)
        {
            // Only the first transaction returned is inspected, so the result depends on the order
            // GetlAllTransacao produces.
            var epharmaTransacaoCollection = EpharmaBusiness.GetlAllTransacao(em, venda);
            var epharmaTransacao = epharmaTransacaoCollection.FirstOrDefault();
            if (epharmaTransacao == null)
                return;

            // An approved authorization ("0100") or an approved sale ("0200") on the sale blocks
            // the caller with an exception. Any other state, or no transaction at all, returns
            // normally.
            if (epharmaTransacao.Transacao == "0100" &&
                epharmaTransacao.CodigoResposta == "00" &&
                epharmaTransacao.TipoTransacao == "1")
            {
                throw new InvalidOperationException(
                    $"A venda '{venda.Id}' contém transação de Autorização e-Pharma nº {epharmaTransacao.NSUHost}." +
                    $"{StringUtils.NewLine(2)}Favor cancelar ou concluir a venda.");
            }
            if (epharmaTransacao.Transacao == "0200" &&
                epharmaTransacao.CodigoResposta == "00" &&
                epharmaTransacao.TipoTransacao == "1")
            {
                throw new InvalidOperationException(
                    $"A venda '{venda.Id}' contém transação de Venda e-Pharma nº {epharmaTransacao.NSUHost}." +
                    $"{StringUtils.NewLine(2)}Favor cancelar ou concluir a venda.");
            }
        }

        public static void ChecarSeExisteTransacaoDeAutorizacaoOuVendaOuSeExisteItemNoCupom(
            VendaVO venda, ProdutoVW produto)
        {
            // Both checks share one entity manager. The transaction check runs first, so its
            // exception takes precedence over the duplicate-item check.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                ChecarSeExisteTransacaoDeAutorizacaoOuVenda(em, venda);

                // Products not flagged IsEpharma skip the duplicate check.
                if (produto.IsEpharma)
                {
                    // A benefit product already on the receipt cannot be added again; it has to be
                    // relaunched with the full quantity.
                    if (VendaBusiness.ChecarSeContemVendaItemPorProduto(em, venda, produto))
                    {
                        throw new InvalidOperationException(
                            $"A venda '{venda.Id}' contém o item '{produto.Id}' ({produto.DefaultText}) incluído no cupom." +
                            $"{StringUtils.NewLine(2)}Favor cancelar o lançamento e incluí-lo novamente com a quantidade desejada.");
                    }
                }
            }
        }

        public static bool CancelarAutorizacao(string nsuHost, out string msg)
        {
            msg = null;

            var epharmaTransacao = new EpharmaTransacaoVO();
            // The empty VO only serves as the target of the field list, so the lookup loads
            // NSUHost, CodigoConvenio, NumeroCartao and Venda.Id and then replaces the variable.
            epharmaTransacao = EpharmaBusiness.GetTransacaoAutorizacaoByNSUHost(nsuHost,
                ExpressionList.New(() =>
                    epharmaTransacao.NSUHost,
                    () => epharmaTransacao.CodigoConvenio,
                    () => epharmaTransacao.NumeroCartao,
                    () => epharmaTransacao.Venda.Id));

            if (epharmaTransacao == null)
            {
                throw new InvalidOperationException($"NSU Host '{nsuHost}' inválido.");
            }

            return CancelarAutorizacao(epharmaTransacao, out msg);
        }

        /// <summary>
        /// Returns true without sending when EpharmaBusiness already finds a cancellation for this
        /// authorization, so repeated calls do not cancel twice.
        /// </summary>
        public static bool CancelarAutorizacao(EpharmaTransacaoVO epharmaTransacao, out string msg)
        {
            msg = null;

            if (EpharmaBusiness.HasTransacaoCancelamentoAutorizacao(epharmaTransacao))
            {
                return true;
            }

            var method = System.Reflection.MethodBase.GetCurrentMethod();

            // The original NSUHost and sale are captured before the variable is overwritten below
            // with the new cancellation record.
            var nsuHost = epharmaTransacao?.NSUHost;
            var xml = new Model.CancelamentoAutorizacao
            {
                CodigoFarmacia = AppConfig.Epharma.CodigoFarmacia,
                NSUPos = GerarNSUPos(method),
                NSUHost = nsuHost,
                InformacaoFiscal = new Model.InformacaoFiscal()
            };

            #region Cancelando autorização

            var xmlStr = SerializerUtils.XmlSerialize(xml);

            EscreverLog(method, 0, xmlStr);

            var venda = epharmaTransacao?.Venda;

            // The cancellation send is stored before the request goes out. Its reply is then
            // stored with the original authorization's NSUHost rather than a host number from the
            // reply.
            epharmaTransacao = EpharmaBusiness.GravarEnvioTransacao(
                xml.NSUPos, xml.Transacao, xml.TipoTransacao, xml.CodigoFarmacia, epharmaTransacao?.CodigoConvenio, epharmaTransacao?.NumeroCartao,
                xmlStr,
                AppConfig.Ambiente.Operador,
                epharmaTransacao?.Venda);

            var result = default(System.Xml.XmlNode);
            if (!Execute(() => GetConcentrador().Execute(xmlStr), out result))
            {
                return false;
            }

            EscreverLog(method, 1, result.OuterXml);

            var retorno = SerializerUtils.XmlDeserialize<Model.CancelamentoAutorizacaoRetorno>(result.OuterXml);

            if (epharmaTransacao != null)
            {
                EpharmaBusiness.GravarRetornoTrasacao(
                    epharmaTransacao,
                    nsuHost,
                    retorno.CodigoResposta,
                    retorno.Mensagem,
                    result.OuterXml);
            }

            #endregion Cancelando autorização

            // Besides "00", code "80" is also treated as success.
            if (retorno.CodigoResposta != "00" && retorno.CodigoResposta != "80")
            {
                msg = $"{retorno.CodigoResposta} ({retorno.Mensagem})";
                return false;
            }

            #region Zerando

            // After a successful cancellation, the sale's subsidy value is reset by VendaBusiness.
            // This is skipped when the transaction has no linked sale.
            if (venda != null)
            {
                VendaBusiness.ZerarEpharmaSubsidioValor(venda);
            }

            #endregion Zerando

            return true;
        }

        /// <summary>
        /// The configuration checks run before msg is assigned and throw instead of returning
        /// false.
        /// </summary>
        public static bool EfetuarVenda(EpharmaTransacaoVO epharmaTransacao, out string msg)
        {
            if (AppConfig.Epharma.ClienteId == null)
            {
                throw new InvalidOperationException("Cliente Padrão e-Pharma não informado.");
            }
            if (AppConfig.Epharma.PlanoId == null)
            {
                throw new InvalidOperationException("Plano de Pagamento Padrão e-Pharma não informado.");
            }

            msg = null;

            #region Dados

            var venda = epharmaTransacao.Venda;

            var vendaItemCollection = VendaBusiness.GetAllProdutoEpharmaCollection(venda);

            var medicamentos = new List<Model.MedicamentoVenda>();
            foreach (var item in vendaItemCollection)
            {
                medicamentos.Add(new Model.MedicamentoVenda
                {
                    CodigoMedicamento = item.Ean,
                    QuantidadeSolicitada = Convert.ToInt32(item.Quantidade),
                    TipoMedicamento = "61"
                });
            }

            // The sale confirms exactly one authorization, identified by the NSUHost of the
            // transaction passed in.
            var nsuHosts = new List<Model.NSU>
            {
                new Model.NSU
                {
                    NSUHost = epharmaTransacao.NSUHost
                }
            };

            // Only the NF-e key is loaded. A sale without a key throws before any request is
            // built.
            var nfe = new PelnoDex.PDV.Domain.Entities.Operacao.NFe.NfeVO();
            nfe = PelnoDex.PDV.Business.Operacoes.Venda.NfeBusiness.GetNFe(venda,
                ExpressionList.New(() => nfe.Chave));

            if (string.IsNullOrEmpty(nfe?.Chave))
            {
                throw new InvalidOperationException($"A venda {venda.Id} não possuí NF-e/NFC-e.");
            }

            var chaveNfe = new Model.ChaveNFe
            {
                NumeroChaveNfe = nfe.Chave
            };
            var informacaoFiscal = new Model.InformacaoFiscal
            {
                ChaveNFe = chaveNfe
            };

            var method = System.Reflection.MethodBase.GetCurrentMethod();

            var xml = new Model.Venda
            {
                CodigoFarmacia = AppConfig.Epharma.CodigoFarmacia,
                NSUPos = GerarNSUPos(method),
                InformacoesMedicamentos = medicamentos,
                NSUHosts = nsuHosts,
                InformacaoFiscal = informacaoFiscal,
                TipoDocFiscal = "2"
            };

            #endregion Dados

            #region Envio

            var xmlStr = SerializerUtils.XmlSerialize(xml);

            EscreverLog(method, 0, xmlStr);

            var result = default(System.Xml.XmlNode);
            if (!Execute(() => GetConcentrador().Execute(xmlStr), out result))
            {
                return false;
            }

            EscreverLog(method, 1, result.OuterXml);

            // The sale request and its reply are stored only after the service has answered.
            epharmaTransacao = EpharmaBusiness.GravarEnvioTransacao(
                xml.NSUPos, xml.Transacao, xml.TipoTransacao, xml.CodigoFarmacia, epharmaTransacao.CodigoConvenio, epharmaTransacao.NumeroCartao,
                xmlStr,
                AppConfig.Ambiente.Operador,
                venda);

            #endregion Envio

            #region Retorno

            var retorno = SerializerUtils.XmlDeserialize<Model.VendaRetorno>(result.OuterXml);

            if (epharmaTransacao != null)
                EpharmaBusiness.GravarRetornoTrasacao(
                    epharmaTransacao,
                    retorno.NSUHost,
                    retorno.CodigoResposta,
                    retorno.Mensagem,
                    result.OuterXml);

            // Any code other than "00" fails, and the reply is already stored at this point.
            if (retorno.CodigoResposta != "00")
            {
                msg = $"{retorno.CodigoResposta} ({retorno.Mensagem})";
                return false;
            }

            #endregion Retorno

            return true;
        }

        /// <summary>
        /// Matches a stored sale send ("0200", type "1") whose reply code was "00". Null gives
        /// false.
        /// </summary>
        public static bool IsEnvioTransacaoVendaValido(EpharmaTransacaoVO epharmaTransacao)
        {
            if (epharmaTransacao == null) return false;
            return epharmaTransacao.Transacao == "0200" &&
                epharmaTransacao.TipoTransacao == "1" &&
                epharmaTransacao.CodigoResposta == "00";
        }

        /// <summary>
        /// Also requires the stored reply XML to parse as a sale reply with Transacao "0210" and
        /// code "00".
        /// </summary>
        public static bool IsRetornoTransacaoVendaValido(EpharmaTransacaoVO epharmaTransacao)
        {
            if (IsEnvioTransacaoVendaValido(epharmaTransacao))
            {
                var retorno = SerializerUtils.XmlDeserialize<Model.VendaRetorno>(epharmaTransacao.XmlRetorno);
                if (retorno == null) return false;
                return retorno.Transacao == "0210" &&
                    retorno.TipoTransacao == "1" &&
                    retorno.CodigoResposta == "00";
            }
            return false;
        }

        public static string GetVendaCupomImpresso(EpharmaTransacaoVO epharmaTransacao)
        {
            // Returns null unless the stored sale is fully valid. Otherwise it returns the receipt
            // text, prefixed by StringUtils.NewLine(2), with every '@' turned into '\n'.
            if (IsRetornoTransacaoVendaValido(epharmaTransacao))
            {
                var retorno = SerializerUtils.XmlDeserialize<Model.VendaRetorno>(epharmaTransacao.XmlRetorno);
                return StringUtils.NewLine(2) +
                    retorno.CupomImpresso.Replace('@', '\n');
            }
            return null;
        }

        public static bool CancelarVenda(EpharmaTransacaoVO epharmaTransacao, out string msg)
        {
            msg = null;

            // A null transaction and a transaction without NSUHost are both rejected with
            // ArgumentNullException.
            if (epharmaTransacao?.NSUHost == null)
            {
                throw new ArgumentNullException(nameof(epharmaTransacao));
            }

            var venda = epharmaTransacao.Venda;
            if (venda == null)
            {
                throw new InvalidOperationException(
                    $"O NSU Host {epharmaTransacao.NSUHost} não contém venda neste {SistemaUtils.GetFriendlyName()}.");
            }

            // The sale's invoice series and number, formatted by FormaterUtils.FormatString,
            // identify which fiscal document is being cancelled.
            var documentoFiscalNFe = new Model.DocumentoFiscalNFe
            {
                SerieNota = venda.Serie,
                NumeroNota = Veltatec.Base.Utils.FormaterUtils.FormatString(venda.NumeroNf)
            };
            var informacaoFiscal = new Model.InformacaoFiscal
            {
                DocumentoFiscalNFe = documentoFiscalNFe
            };

            var method = System.Reflection.MethodBase.GetCurrentMethod();

            var xml = new Model.CancelamentoVenda
            {
                CodigoFarmacia = AppConfig.Epharma.CodigoFarmacia,
                NSUPos = GerarNSUPos(method),
                NSUHost = epharmaTransacao.NSUHost,
                InformacaoFiscal = informacaoFiscal,
                TipoDocFiscal = "2"
            };

            #region Cancelando venda

            var xmlStr = SerializerUtils.XmlSerialize(xml);

            EscreverLog(method, 0, xmlStr);

            // The cancellation send is stored and linked to the sale before contacting the
            // service.
            epharmaTransacao = EpharmaBusiness.GravarEnvioTransacao(
                xml.NSUPos, xml.Transacao, xml.TipoTransacao, xml.CodigoFarmacia, epharmaTransacao.CodigoConvenio, epharmaTransacao.NumeroCartao,
                xmlStr,
                AppConfig.Ambiente.Operador,
                venda);

            var result = default(System.Xml.XmlNode);
            if (!Execute(() => GetConcentrador().Execute(xmlStr), out result))
            {
                return false;
            }

            EscreverLog(method, 1, result.OuterXml);

            var retorno = SerializerUtils.XmlDeserialize<Model.CancelamentoVendaRetorno>(result.OuterXml);

            // The reply is stored without an NSUHost.
            if (epharmaTransacao != null)
                EpharmaBusiness.GravarRetornoTrasacao(
                    epharmaTransacao,
                    null,
                    retorno.CodigoResposta,
                    retorno.Mensagem,
                    result.OuterXml);

            #endregion Cancelando venda

            if (retorno.CodigoResposta != "00")
            {
                msg = $"{retorno.CodigoResposta} ({retorno.Mensagem})";
                return false;
            }

            return true;
        }

        public static bool GravarCopiasNoFtp(EpharmaTransacaoVO epharmaTransacao,
            Action<string> onEnviaCopia, Action<string> onRespostaEnvio, out string msg)
        {
            msg = null;

            try
            {
                // A transaction with no prescription copies returns true without opening any
                // connection.
                var epharmaCopiaReceitaCollection = EpharmaBusiness.GetCopiasReceitas(epharmaTransacao, null);
                if (epharmaCopiaReceitaCollection.Count == 0)
                    return true;

                // Each FTP setting falls back to its built-in value when the configuration leaves
                // it empty.
                var host = string.IsNullOrEmpty(AppConfig.Epharma.FtpImagens) ?
                    "ftp://ftp2.epharmatecnologia.com.br/" :
                    AppConfig.Epharma.FtpImagens;

                var login = string.IsNullOrEmpty(AppConfig.Epharma.FtpLogin) ?
                    "FTP_LOGIN_PLACEHOLDER" :
                    AppConfig.Epharma.FtpLogin;
                var senha = string.IsNullOrEmpty(AppConfig.Epharma.FtpSenha) ?
                    "FTP_PASSWORD_PLACEHOLDER" :
                    AppConfig.Epharma.FtpSenha;

                // Uploads run one at a time and stop at the first failure. Files sent before the
                // failure stay on the server, and msg names the file that failed.
                foreach (var epharmaCopiaReceita in epharmaCopiaReceitaCollection)
                {
                    try
                    {
                        var nome = epharmaCopiaReceita.Nome;

                        // The file name is appended after an added "/". The request uses binary,
                        // passive mode, no proxy and no keep-alive, so each file opens a new
                        // connection.
                        var webRequest = (FtpWebRequest)WebRequest.Create(host + "/" + nome);
                        webRequest.Method = WebRequestMethods.Ftp.UploadFile;
                        webRequest.UseBinary = true;
                        webRequest.KeepAlive = false;
                        webRequest.UsePassive = true;
                        webRequest.Proxy = null;
                        webRequest.Credentials = new NetworkCredential(login, senha);

                        var bytes = epharmaCopiaReceita.Imagem;
                        webRequest.ContentLength = bytes.Length;

                        // onEnviaCopia is invoked before each upload starts, and onRespostaEnvio
                        // after the server responds; either callback may be null.
                        onEnviaCopia?.Invoke("FTP: " + epharmaCopiaReceita.Nome);

                        using (var requestStream = webRequest.GetRequestStream())
                        {
                            requestStream.Write(bytes, 0, bytes.Length);
                        }
                        using (var response = (FtpWebResponse)webRequest.GetResponse())
                        {
                            onRespostaEnvio?.Invoke("FTP: " + response.StatusDescription.Trim());
                        }
                    }
                    catch (Exception error)
                    {
                        msg = "Falha ao gravar cópia receita e-Pharma '" +
                            epharmaCopiaReceita.Nome + "' em " +
                            host + ":" + StringUtils.NewLine(2) +
                            error.Message;
                        return false;
                    }
                }
            }
            catch (Exception error)
            {
                msg = "Falha no processo de gravar e enviar cópias receita e-Pharma:" + StringUtils.NewLine(2) +
                    error.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns an anonymous object whose only property is Mensagem, which IsRetornoInvalido
        /// reads back through its reflection branch.
        /// </summary>
        public static dynamic CreateRetornoInvalido(string msg)
        {
            return new { Mensagem = msg };
        }

        /// <summary>
        /// Returns true only when a non-empty Mensagem is found. For example,
        /// CreateRetornoInvalido("x") gives true with msg "x", while CreateRetornoInvalido(null) or
        /// CreateRetornoInvalido("") gives false.
        /// </summary>
        public static bool IsRetornoInvalido(dynamic result, out string msg)
        {
            msg = null;

            // An ExpandoObject exposes its members only through the dictionary interface, so
            // reflection would not find Mensagem on it.
            var expando = result as System.Dynamic.ExpandoObject;
            if (expando != null)
            {
                if (((IDictionary<string, object>)expando).ContainsKey("Mensagem"))
                {
                    var value = ((IDictionary<string, object>)expando).Get("Mensagem").Value();
                    if (value != null)
                    {
                        msg = Convert.ToString(value);
                    }
                }
            }
            else
            {
                // Other objects are searched by reflection. The property array implements
                // IList<PropertyInfo>, so the cast succeeds, and a missing Mensagem leaves msg
                // null.
                var properties = ((object)result).GetType().GetProperties() as IList<System.Reflection.PropertyInfo>;
                msg = (string)properties?.FirstOrDefault(p => p.Name == "Mensagem")?.GetValue(result, null);
            }

            return !string.IsNullOrEmpty(msg);
        }
    }
}
