/*
 * Resolves records coming from the PDV against the Gestor system through
 * PelnoDexIntegratorBusiness. Most lookups turn a missing register, payment form, comanda, client,
 * nozzle, fuelling, sale point or register opening into an InvalidOperationException whose
 * Portuguese message names the id that failed. The lookup helpers pass the caller's IEntityManager
 * through unchanged, often with an optional expression list that chooses which properties get
 * loaded. A few helpers fall back instead of failing: an empty or unknown login gets the user
 * built for id 0, a null comanda id takes any free delivery or fast-food comanda, and card
 * networks and brands are registered on demand before being looked up. Unit prices derived from
 * sale items are rounded to four decimal places.
 */
namespace PelnoDex.PDV.Web.Importer
{
    using System;
    using System.Collections.Generic;
    using Veltatec.Base;
    using Veltatec.Base.Utils;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Manager;
    using log4net;
    using PelnoDex.Core;
    using PelnoDex.Domain.Entities.Cadastro.Atendimento;
    using PelnoDex.Domain.Entities.Cadastro.Financeiro;
    using PelnoDex.Domain.Entities.Cadastro.PostoCombustivel;
    using PelnoDex.Domain.Entities.Cadastro.Seguranca;
    using PelnoDex.Domain.Entities.Cadastro.Tabelas;
    using PelnoDex.Domain.Entities.Operacao.Atendimento;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
    using PelnoDex.PDV.Web.IntegratorBusiness;
    using PelnoDex.PDV.Web.Utils;
    using PelnoDex.Domain.Entities.Cadastro.CRM;
    using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
    using PelnoDex.Domain.Entities.Operacao.PostoCombustivel;
    using PelnoDex.PDV.Model.Models.Operacoes.Abastecimento;

    /// <summary>
    /// Classe responsável por gerenciar a importação dos movimentos de PDV para o sistema Gestor.
    /// </summary>
    public partial class PelnoDexImporter : Importer
    {
        /// <summary>
        /// Shared by every instance of the class; it stays null until the first GetLogger call and
        /// is reused afterwards.
        /// </summary>
        private static ILog _logger;

        /// <summary>
        /// Uses the runtime type, so a derived importer reports its own class name rather than
        /// PelnoDexImporter.
        /// </summary>
        public override string ToString()
        {
            return GetType().Name;
        }

        private static ILog GetLogger()
        {
            // The first call passes GetLogger's own MethodBase to LoggerUtils.GetLogger and caches
            // the result in _logger; later calls return that cached logger.
            return _logger ?? (_logger = LoggerUtils.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()));
        }

        /// <summary>
        /// Gross unit price, which ignores discount, surcharge and freight. Example: PrecoTotal
        /// 10.00 and Quantidade 3 give 3.3333. A zero quantity makes the decimal division throw
        /// DivideByZeroException.
        /// </summary>
        private decimal GetPrecoUnitarioBruto(PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaItemVW pVendaItem)
        {
            return MathUtils.Round(pVendaItem.PrecoTotal / pVendaItem.Quantidade, 4);
        }
        /// <summary>
        /// Net unit price: discount is subtracted and surcharge and freight are added before
        /// dividing by quantity and rounding to 4 places. Example: total 12.00, discount 2.00,
        /// surcharge 0.50, freight 1.50 and quantity 5 give 12.00 / 5 = 2.4.
        /// </summary>
        private decimal GetPrecoUnitarioLiquido(PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaItemVW pVendaItem)
        {
            return MathUtils.Round((pVendaItem.PrecoTotal - pVendaItem.DescontoValorTotal + pVendaItem.AcrescimoValorTotal + pVendaItem.FreteValor) / pVendaItem.Quantidade, 4);
        }

        /// <summary>
        /// A null id returns null without calling the business layer; any other id is handed on
        /// unchanged.
        /// </summary>
        private CanalVendaVO NewCanalVendaLoaded(double? canalVendaId)
        {
            if (canalVendaId == null)
                return null;

            return PelnoDexIntegratorBusiness.NewCanalVendaLoaded(canalVendaId);
        }

        /// <summary>
        /// Callers never receive null from this method: an unknown register id for the company
        /// becomes an exception.
        /// </summary>
        private FinanceiroRegistradoraVO GetRegistradora(IEntityManager em, int empresaId, double registradoraId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            FinanceiroRegistradoraVO regitradora = PelnoDexIntegratorBusiness.GetRegistradora(em, empresaId, registradoraId, expressions);
            if (regitradora is null)
            {
                throw new InvalidOperationException($"Registradora '{registradoraId}' inválida no Sistema Gestor.");
            }

            return regitradora;
        }

        /// <summary>
        /// Builds the message but does not throw it. The opening's Registradora must already be
        /// loaded, because its Id and Descricao are read with no null check.
        /// </summary>
        private string GetExcecaoRegistradoraComAberturaNaoEncerrada(RegistradoraAberturaVO aberturaNaoEncerrada)
        {
            FinanceiroRegistradoraVO registradora = aberturaNaoEncerrada.Registradora;

            string mensagem = $"A registradora '{registradora.Id}' ({registradora.Descricao}) possui uma abertura (Id: {aberturaNaoEncerrada.Id} - efetuada no dia {FormaterUtils.FormatDate(aberturaNaoEncerrada.DataAbertura)}) não encerrada.{NewLine(2)}";
            // The terminal is named only when both the IP and the PC name are filled; if either
            // one is empty, the message falls back to a generic request to locate the terminal.
            if (StringUtils.IsEmpty(aberturaNaoEncerrada.IpAbertura) || StringUtils.IsEmpty(aberturaNaoEncerrada.NomePcAbertura))
            {
                mensagem += "Favor localizar o terminal que efetuou a abertura, ";
            }
            else
            {
                mensagem += $"Terminal que efetuou abertura: {aberturaNaoEncerrada.IpAbertura} ({aberturaNaoEncerrada.NomePcAbertura}).{NewLine(1)}";
                mensagem += $"Favor localizá-lo, ";
            }
            // Both branches above end in a comma, so this shared tail completes the same sentence
            // with the instruction to close the opening.
            mensagem += $"acessar o VELTATEC.PDV com o usuário/senha da mesma registradora, e efetuar o encerramento.";

            return mensagem;
        }

        /// <summary>
        /// Throws on an unknown id, so callers such as GetPortador can rely on receiving a non-null
        /// payment form.
        /// </summary>
        private FinanceiroFormaPagamentoVO GetFormaPagamento(IEntityManager em, double formaPagamentoId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            FinanceiroFormaPagamentoVO formaPagamento = PelnoDexIntegratorBusiness.GetFormaPagamento(em, formaPagamentoId, expressions);
            if (formaPagamento is null)
            {
                throw new InvalidOperationException($"Forma de pagamento '{formaPagamentoId}' inválida no Sistema Gestor.");
            }

            return formaPagamento;
        }

        /// <summary>
        /// Resolves a PDV card network to its Gestor record in two steps: first
        /// CadastrarRedeCartaoSeNaoExistir, which receives the PDV record and the network name,
        /// and, only if that returns null, a plain lookup by the PDV id.
        /// </summary>
        private FinanceiroRedeCartaoVO GetRedeCartao(IEntityManager em, PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro.FinanceiroRedeCartaoVO redePdv, string rede)
        {
            if (redePdv is null)
            {
                throw new InvalidOperationException("Rede de cartão não pode ser nula.");
            }

            FinanceiroRedeCartaoVO redeGestor = PelnoDexIntegratorBusiness.CadastrarRedeCartaoSeNaoExistir(em, redePdv, rede);
            if (redeGestor != null)
            {
                return redeGestor;
            }

            // Id is nullable, so a PDV network without an id throws InvalidOperationException here
            // before the lookup is reached.
            double redePdvId = redePdv.Id.Value;
            string redePdvDescricao = redePdv.Rede;

            redeGestor = PelnoDexIntegratorBusiness.GetRedeCartao(em, redePdvId);
            if (redeGestor is null)
            {
                // The message prefers the PDV network's text and falls back to its numeric id when
                // that text is null.
                throw new InvalidOperationException($"Rede de cartão '{redePdvDescricao ?? Convert.ToString(redePdvId)}' inválida no Sistema Gestor.");
            }
            return redeGestor;
        }

        /// <summary>
        /// Unlike GetRedeCartao, this rejects neither a null brand nor a null result. The fallback
        /// lookup receives bandeiraPdv?.Id, which is null when the brand is null, and it returns
        /// whatever that lookup gives, null included.
        /// </summary>
        private FinanceiroBandeiraCartaoVO GetBandeiraCartao(IEntityManager em, PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro.FinanceiroBandeiraCartaoVO bandeiraPdv, string administradora)
        {
            FinanceiroBandeiraCartaoVO bandeiraGestor = PelnoDexIntegratorBusiness.CadastrarBandeiraCartaoSeNaoExistir(em, bandeiraPdv, administradora);
            if (bandeiraGestor != null)
            {
                return bandeiraGestor;
            }

            return PelnoDexIntegratorBusiness.GetBandeiraCartao(em, bandeiraPdv?.Id);
        }

        /// <summary>
        /// Never looks up with an empty login. A login that is null, empty or not found in Gestor
        /// yields the user NewUsuarioLoaded builds for id 0 instead of an error.
        /// </summary>
        private UsuarioVO GetUsuario(IEntityManager em, string login)
        {
            UsuarioVO usuario = null;
            if (!string.IsNullOrEmpty(login))
            {
                // The login is lower-cased before the lookup, so the search key is always lower
                // case whatever casing the PDV sent.
                usuario = PelnoDexIntegratorBusiness.GetUsuario(em, login.ToLower());
            }

            if (usuario == null)
            {
                usuario = PelnoDexIntegratorBusiness.NewUsuarioLoaded(0);
            }

            return usuario;
        }

        /// <summary>
        /// Returns the comanda view, whereas GetComanda returns the entity; both throw when the id
        /// does not exist for the company.
        /// </summary>
        private ComandaVW GetComandaVW(IEntityManager em, double empresaId, double comandaId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            ComandaVW comanda = PelnoDexIntegratorBusiness.GetComandaVW(em, empresaId, comandaId, expressions);
            if (comanda is null)
            {
                throw new InvalidOperationException($"Comanda '{comandaId}' inválida no Sistema Gestor.");
            }

            return comanda;
        }
        private ComandaVO GetComanda(IEntityManager em, double empresaId, double comandaId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            ComandaVO comanda = PelnoDexIntegratorBusiness.GetComanda(em, empresaId, comandaId, expressions);
            if (comanda is null)
            {
                throw new InvalidOperationException($"Comanda '{comandaId}' inválida no Sistema Gestor.");
            }

            return comanda;
        }

        /// <summary>
        /// A null comanda id means that any free delivery comanda is taken; a given id must exist
        /// for the company or an exception is thrown.
        /// </summary>
        private ComandaVO GetComandaDelivery(IEntityManager em, double empresaId, double? comandaId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            ComandaVO comanda;
            if (comandaId is null)
            {
                ComandaVW comandaLivre = GetAnyComandaDeliveryLivre(em, empresaId, expressions);
                // GetAnyComandaDeliveryLivre throws when no comanda is free, so comandaLivre is
                // non-null here. Only its id and description, plus the company id, are carried
                // into the new ComandaVO.
                comanda = PelnoDexIntegratorBusiness.NewComandaLoaded(comandaLivre.Id, comandaLivre.Descricao, empresaId);
            }
            else
            {
                comanda = GetComanda(em, empresaId, comandaId.Value, expressions);
            }
            return comanda;
        }
        private ComandaVW GetAnyComandaDeliveryLivre(IEntityManager em, double empresaId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            ComandaVW comandaLivre = PelnoDexIntegratorBusiness.GetAnyComandaDeliveryLivre(em, empresaId, expressions);
            if (comandaLivre is null)
            {
                throw new InvalidOperationException("Falha ao localizar uma comanda livre no Sistema Gestor.");
            }

            return comandaLivre;
        }

        /// <summary>
        /// Always takes a free fast-food comanda, because it forwards a null comanda id.
        /// </summary>
        private ComandaVO GetComandaFastFood(IEntityManager em, double empresaId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            return GetComandaFastFood(em, empresaId, comandaId: null, expressions);
        }
        /// <summary>
        /// Follows the same pattern as GetComandaDelivery, but draws on the pool of free fast-food
        /// comandas.
        /// </summary>
        private ComandaVO GetComandaFastFood(IEntityManager em, double empresaId, double? comandaId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            ComandaVO comanda;
            if (comandaId is null)
            {
                ComandaVW comandaLivre = GetAnyComandaFastFoodLivre(em, empresaId, expressions);
                comanda = PelnoDexIntegratorBusiness.NewComandaLoaded(comandaLivre.Id, comandaLivre.Descricao, empresaId);
            }
            else
            {
                comanda = GetComanda(em, empresaId, comandaId.Value, expressions);
            }
            return comanda;
        }
        /// <summary>
        /// Callers depend on this throwing rather than returning null, because they read
        /// comandaLivre.Id straight away.
        /// </summary>
        private ComandaVW GetAnyComandaFastFoodLivre(IEntityManager em, double empresaId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            ComandaVW comandaLivre = PelnoDexIntegratorBusiness.GetAnyComandaFastFoodLivre(em, empresaId, expressions);
            if (comandaLivre is null)
            {
                throw new InvalidOperationException("Falha ao localizar uma comanda livre no Sistema Gestor.");
            }

            return comandaLivre;
        }

        /// <summary>
        /// Looks the location up within the given company and throws when nothing is found.
        /// </summary>
        private LocalizacaoComandaVO GetLocalizacaoComanda(IEntityManager em, double empresaId, double localizacaoComandaId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            LocalizacaoComandaVO localizacaoComanda = PelnoDexIntegratorBusiness.GetLocalizacaoComanda(em, empresaId, localizacaoComandaId, expressions);
            if (localizacaoComanda is null)
            {
                throw new InvalidOperationException($"Localização de comanda '{localizacaoComandaId}' inválida no Sistema Gestor.");
            }

            return localizacaoComanda;
        }

        /// <summary>
        /// The lookup uses only the nozzle id; the bico text is used only in the error message,
        /// where it is preferred and the id is used when it is null.
        /// </summary>
        private PostoCombustivelBombaBicoVO GetBombaBico(IEntityManager em, double empresaId, double bicoId, string bico)
        {
            PostoCombustivelBombaBicoVO bombaBico = PelnoDexIntegratorBusiness.GetBombaBico(em, empresaId, bicoId);
            if (bombaBico is null)
            {
                throw new InvalidOperationException($"Bico '{bico ?? Convert.ToString(bicoId)}' não cadastrado no Sistema Gestor.");
            }

            return bombaBico;
        }

        /// <summary>
        /// The PDV fuelling is matched through its OrigemId, not its own id. The value shown in the
        /// error is PrecoTotal formatted as currency with 2 decimals.
        /// </summary>
        private static AbastecimentoVO GetAbastecimento(IEntityManager em, PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento.AbastecimentoVO abastecimentoPdv)
        {
            AbastecimentoVO abastecimento =
                PelnoDexIntegratorBusiness.GetAbastecimento(em, abastecimentoPdv.OrigemId);
            if (abastecimento is null)
            {
                throw new InvalidOperationException(
                    $"Abastecimento '{abastecimentoPdv.OrigemId}' (Valor: {FormaterUtils.FormatCurrency(abastecimentoPdv.PrecoTotal, 2)}) não encontrado no Sistema Gestor.");
            }

            return abastecimento;
        }

        /// <summary>
        /// Unlike the PDV-entity overload, the DTO is matched through its Id directly.
        /// </summary>
        private static AbastecimentoVO GetAbastecimento(IEntityManager em, AbastecimentoDto abastecimentoModel)
        {
            AbastecimentoVO abastecimento = PelnoDexIntegratorBusiness.GetAbastecimento(em, abastecimentoModel.Id);
            if (abastecimento is null)
            {
                throw new InvalidOperationException(
                    $"Abastecimento '{abastecimentoModel.Id}' (Valor: {FormaterUtils.FormatCurrency(abastecimentoModel.PrecoTotal, 2)}) não encontrado no Sistema Gestor.");
            }

            return abastecimento;
        }

        private PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas.EfdCfopVO GetCfop(IEntityManager em, string cfopId)
        {
            // An empty instance exists only so the lambda can name IsForaUF, which asks the
            // business layer to load that flag. The result is returned as-is, so an unknown CFOP
            // is not turned into an exception here.
            PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas.EfdCfopVO cfop = new PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas.EfdCfopVO();
            return PelnoDexIntegratorBusiness.GetCfop(em, cfopId, ExpressionList.New(() => cfop.IsForaUF));
        }

        /// <summary>
        /// A null PDV client throws ArgumentNullException, and a client whose Id is null fails on
        /// .Value. Otherwise this delegates to the id overload, which throws when Gestor has no
        /// such client.
        /// </summary>
        private ClienteVW GetCliente(IEntityManager em, PelnoDex.PDV.Domain.Entities.Cadastro.Cliente.ClienteVO clientePdv, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            if (clientePdv is null)
            {
                throw new ArgumentNullException(nameof(clientePdv), "Cliente não pode ser nulo.");
            }

            return GetCliente(em, clientePdv.Id.Value, expressions);
        }
        private ClienteVW GetCliente(IEntityManager em, double clienteId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            ClienteVW cliente = PelnoDexIntegratorBusiness.GetCliente(em, clienteId, expressions);
            if (cliente is null)
            {
                throw new InvalidOperationException($"Cliente '{clienteId}' inválido no Sistema Gestor.");
            }

            return cliente;
        }

        /// <summary>
        /// Builds an EmpresaVO that holds only the company id and delegates to the entity overload.
        /// </summary>
        private ClienteVW GetClienteConsumidor(IEntityManager em, double empresaId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            EmpresaVO empresa = PelnoDexIntegratorBusiness.NewEmpresaLoaded(empresaId);
            return GetClienteConsumidor(em, empresa, expressions);
        }
        /// <summary>
        /// No null check is made here; whatever the business layer returns for the company's
        /// consumer client is handed back.
        /// </summary>
        private ClienteVW GetClienteConsumidor(IEntityManager em, EmpresaVO empresa, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            return PelnoDexIntegratorBusiness.GetClienteConsumidor(em, empresa, expressions);
        }

        private double GetClienteConsumidorId(IEntityManager em, EmpresaVO empresa)
        {
            return PelnoDexIntegratorBusiness.GetClienteConsumidorId(em, empresa);
        }

        /// <summary>
        /// contaPixId may be null, leaving the business layer to pick the account for the company.
        /// On failure, the message names the id when one was given and otherwise reports that the
        /// account is invalid or was not supplied.
        /// </summary>
        private FinanceiroContaBancariaVO GetContaBancariaPix(IEntityManager em, double empresaId, double? contaPixId)
        {
            FinanceiroContaBancariaVO contaBancaria = PelnoDexIntegratorBusiness.GetContaBancariaPix(em, empresaId, contaPixId);
            if (contaBancaria is null)
            {
                if (contaPixId.HasValue)
                {
                    throw new InvalidOperationException($"Conta Bancária Pix '{contaPixId}' inválida no Sistema Gestor.");
                }
                throw new InvalidOperationException($"Conta Bancária Pix inválida ou não informada.");
            }
            return contaBancaria;
        }

        /// <summary>
        /// Convenience overload for callers with no installment, which always resolves the carrier
        /// through the payment form.
        /// </summary>
        private FinanceiroPortadorVO GetPortador(IEntityManager em, PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro.FinanceiroFormaPagamentoVO formaPagamento)
        {
            return GetPortador(em, formaPagamento, null);
        }
        /// <summary>
        /// Takes the carrier from the installment when it has one; otherwise it uses the carrier
        /// configured on the payment form in Gestor.
        /// </summary>
        private FinanceiroPortadorVO GetPortador(IEntityManager em, PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro.FinanceiroFormaPagamentoVO formaPagamento, PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaPagamentoParcelaVO vendaPagamentoParcela)
        {
            // A null installment or a PortadorId that is null, zero or negative collapses to 0 and
            // skips this branch. Example: PortadorId 7 returns a carrier loaded with id 7 without
            // any query.
            if ((vendaPagamentoParcela?.PortadorId ?? 0) > 0)
            {
                return PelnoDexIntegratorBusiness.NewPortadorLoaded(vendaPagamentoParcela.PortadorId);
            }

            // An empty instance exists only so the expression can name Portador, which is the one
            // property requested. The payment form's Id must be set, because .Value is read
            // without a check.
            FinanceiroFormaPagamentoVO formaPagamentoVO = new FinanceiroFormaPagamentoVO();
            return GetFormaPagamento(em, formaPagamento.Id.Value, ExpressionList.New(() => formaPagamentoVO.Portador))?.Portador;
        }

        /// <summary>
        /// Throws on an unknown sale point id, so callers never receive null.
        /// </summary>
        private PontoVendaVO GetPontoVenda(IEntityManager em, double pontoVendaId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            PontoVendaVO pontoVenda = PelnoDexIntegratorBusiness.GetPontoVenda(em, pontoVendaId, expressions);
            if (pontoVenda is null)
            {
                throw new InvalidOperationException($"Ponto de Venda '{pontoVendaId}' inválido no Sistema Gestor.");
            }
            return pontoVenda;
        }

        /// <summary>
        /// Passes the register, a date/time and an optional opening id to the business layer. When
        /// no opening matches, the message names the register's id and DefaultText.
        /// </summary>
        private RegistradoraAberturaVO GetRegistradoraAbertura(IEntityManager em, FinanceiroRegistradoraVO registradora, DateTime dataHora, double? aberturaId)
        {
            RegistradoraAberturaVO registradoraAbertura = PelnoDexIntegratorBusiness.GetRegistradoraAbertura(em, registradora, dataHora, aberturaId);
            if (registradoraAbertura is null)
            {
                throw new InvalidOperationException($"Registradora '{registradora.Id}' ({registradora.DefaultText}) com abertura não efetuada no Sistema Gestor.");
            }
            return registradoraAbertura;
        }

        /// <summary>
        /// A PDV sale that already carries IdGestor is found by that Gestor id. Otherwise it is
        /// found by the origin key that FormatAtendimentoIdOrigemPdv builds from the sale. Neither
        /// path turns a missing record into an exception.
        /// </summary>
        private AtendimentoVO GetAtendimento(IEntityManager em, int empresaId, PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaVO vendaPdv, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            if (vendaPdv.IdGestor.HasValue)
            {
                double atendimentoId = vendaPdv.IdGestor.Value;
                return GetAtendimento(em, empresaId, atendimentoId, expressions);
            }

            return GetAtendimento(em, empresaId, FormatAtendimentoIdOrigemPdv(vendaPdv), expressions);
        }
        /// <summary>
        /// Sends only the origin key and leaves id null; the id overload below does the reverse, so
        /// each call uses exactly one criterion.
        /// </summary>
        private AtendimentoVO GetAtendimento(IEntityManager em, int empresaId, string atendimentoIdOrigemPdv, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            return PelnoDexIntegratorBusiness.GetAtendimento(em, empresaId, atendimentoIdOrigemPdv, id: null, expressions);
        }
        private AtendimentoVO GetAtendimento(IEntityManager em, int empresaId, double id, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            return PelnoDexIntegratorBusiness.GetAtendimento(em, empresaId, atendimentoIdOrigemPdv: null, id, expressions);
        }

        /// <summary>
        /// Company, seller and user are built from their ids without a query, but the client is
        /// fetched and checked, so an unknown client id throws before anything is recorded.
        /// </summary>
        private AtendimentoVO GravarNovoAtendimento(IEntityManager em, double empresaId, double usuarioId, double clienteId, double vendedorId, string operacaoDescricao)
        {
            EmpresaVO empresa = PelnoDexIntegratorBusiness.NewEmpresaLoaded(empresaId);
            VendedorVO vendedor = PelnoDexIntegratorBusiness.NewVendedorLoaded(vendedorId);
            UsuarioVO usuario = PelnoDexIntegratorBusiness.NewUsuarioLoaded(usuarioId);
            ClienteVW cliente = GetCliente(em, clienteId);

            return GravarNovoAtendimento(em, empresa, usuario, cliente, vendedor, operacaoDescricao);
        }
        /// <summary>
        /// Optional description; this overload forwards its arguments unchanged to the business
        /// layer.
        /// </summary>
        private AtendimentoVO GravarNovoAtendimento(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, PelnoDex.Domain.Entities.Cadastro.Cliente.ClienteVO cliente, VendedorVO vendedor, string operacaoDescricao = null)
            => PelnoDexIntegratorBusiness.GravarNovoAtendimento(em, empresa, usuario, cliente, vendedor, operacaoDescricao);

        /// <summary>
        /// A null atendimento is sent on as id 0.00 rather than rejected.
        /// </summary>
        private VendaVO GetVenda(IEntityManager em, int empresaId, AtendimentoVO atendimento, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            return GetVenda(em, empresaId, atendimento?.Id ?? 0.00, expressions);
        }
        private VendaVO GetVenda(IEntityManager em, int empresaId, double atendimentoId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressions = null)
        {
            // An empty instance exists only so the lambdas below can name properties; it is never
            // filled or returned.
            VendaVO vendaElretec = new VendaVO();
            // This default load list is used only when the caller passes null; a caller's own list
            // replaces it completely and is not merged with it. The default covers the sale's id,
            // date, state, company, atendimento, operation and the own invoice's company, model,
            // series, number and state.
            expressions = expressions ?? ExpressionList.New(() => vendaElretec.Id, () => vendaElretec.Data, () => vendaElretec.Estado, () => vendaElretec.Empresa.Id, () => vendaElretec.Atendimento.Id, () => vendaElretec.Operacao.Id
                                                      , () => vendaElretec.NotaFiscalPropria.Empresa.Id, () => vendaElretec.NotaFiscalPropria.Modelo.Id, () => vendaElretec.NotaFiscalPropria.Serie, () => vendaElretec.NotaFiscalPropria.Numero, () => vendaElretec.NotaFiscalPropria.Estado);
            return PelnoDexIntegratorBusiness.GetVenda(em, empresaId, atendimentoId, expressions);
        }
    }
}
