/*
 * Handles sale, voucher and pre-sale calls from the PDV against the Sistema Gestor database. Each
 * public override wraps a worker and turns exceptions into a WsResult. The two checking calls map
 * InvalidOperationException to WsResult.Invalid and anything else to ResultComErro; the other
 * calls send every exception through ResultComErro. Writes follow one pattern: create an entity
 * manager, begin a transaction, commit at the end, or roll back and rethrow so the outer catch
 * builds the error result. GerarVale and IniciarPreVenda first let the base implementation unpack
 * the payload, and rethrow any Erro it reports. Loads and saves name the fields they touch through
 * expression lists.
 */
#region Using

using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Promocao;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Vale;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Domain.Enums.Financeiro;
using EmpresaVO = PelnoDex.Domain.Entities.Cadastro.Tabelas.EmpresaVO;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Model;
using PelnoDex.PDV.Model.Models.Operacoes;
using PelnoDex.PDV.Model.Models.Operacoes.Financeiro.Vale;
using PelnoDex.PDV.Model.Models.Operacoes.PreVenda;
using PelnoDex.PDV.Web.Extensions;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Results;
using Safe.Business;
using Safe.Domain;
using Safe.Domain.Contracts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Business;
using CentroCustoVO = PelnoDex.Domain.Entities.Cadastro.Financeiro.FinanceiroCentroCustoVO;
using ClienteVO = PelnoDex.Domain.Entities.Cadastro.Cliente.ClienteVO;
using NotaFiscalVO = PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria.NotaFiscalPropriaVO;
using PDV = PelnoDex.PDV.Web.Results;
using VendaVO = PelnoDex.PDV.Domain.Entities.Operacao.Venda.VendaVO;

#endregion Using

namespace PelnoDex.PDV.Web.Importer
{
    public partial class PelnoDexImporter : Importer
    {
        /// <summary>
        /// Throws when the PDV sale is concluded and not cancelled, with a message reporting it as
        /// already imported. Any other combination of states returns silently.
        /// </summary>
        private void ChecharSeVendaEstaImportadaNoSistemaGestor(VendaVO vendaPdv)
        {
            // A null EstadoCancelamento is read as -1 here rather than throwing on the nullable.
            if (vendaPdv.Estado == PelnoDex.PDV.Domain.Enums.VendaEstadoEnum.Concluida && vendaPdv.EstadoCancelamento.GetValueOrDefault(-1) == (int)VendaEstadoCancelamentoEnum.NaoCancelada)
            {
                String vendaTipo = GetVendaTipo(vendaPdv);
                // Example: with vendaTipo "X" and Id 15, the message is "X '15' já importada no
                // Sistema Gestor.", and an IdGestor of 40 appends " (Id Gestor: 40)".
                String msgErroVendaImportada = String.Format("{0} '{1}' já importada no Sistema Gestor.", vendaTipo, vendaPdv.Id);
                if (vendaPdv.IdGestor.HasValue)
                {
                    msgErroVendaImportada = msgErroVendaImportada + " " + String.Format("(Id Gestor: {0})", vendaPdv.IdGestor);
                }
                throw new InvalidOperationException(msgErroVendaImportada);
            }
        }

        /// <summary>
        /// Returns the result with Result = true when every check passes. It throws
        /// InvalidOperationException when one fails, which the public wrapper turns into
        /// WsResult.Invalid. A sale passes when no atendimento is found, and also when the
        /// atendimento has no venda or the venda has no nota fiscal.
        /// </summary>
        private WsResult ChecarSePodeCancelarVendaElretec(int empresaId, byte[] zippedVenda)
        {
            // Unpacking problems come back in Erro rather than as an exception, so they are
            // rethrown here to stop the check.
            var wsResult = DeserializeSerializableObject(zippedVenda);
            if (!string.IsNullOrEmpty(wsResult.Erro)) throw new InvalidOperationException(wsResult.Erro);

            // A payload that is not a VendaVO throws InvalidCastException, which the wrapper
            // reports through ResultComErro, not WsResult.Invalid.
            var vendaPdv = (VendaVO)wsResult.Result;

            // No transaction is opened because this path only loads and checks.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                // The fresh instance only gives the field lambdas a target. The variable is then
                // replaced by whatever GetAtendimento returns, which may be null.
                var atendimentoElretec = new AtendimentoVO();
                // Only Estado and DataHora are loaded. Any other field read from atendimentoElretec
                // here must be added to this list first.
                atendimentoElretec = GetAtendimento(em, empresaId, vendaPdv, 
                    ExpressionList.New(() => atendimentoElretec.Estado
                        , () => atendimentoElretec.DataHora));
                if (atendimentoElretec != null)
                {
                    AtendimentoEstadoEnum estadoAtendimentoElretec = (AtendimentoEstadoEnum)atendimentoElretec.Estado;

                    // An atendimento whose financial data is already finalized blocks
                    // cancellation. The message shows the state through its Description().
                    if (estadoAtendimentoElretec == AtendimentoEstadoEnum.DadosFinanceiroFinalizado)
                    {
                        throw new InvalidOperationException(string.Format("Atendimento '{0}' encontra-se no estado '{1}' no Sistema Gestor.",
                            atendimentoElretec.Id, estadoAtendimentoElretec.Description()));
                    }

                    // Delegates the mesa check to the integrator business. An
                    // InvalidOperationException from it reaches the caller as WsResult.Invalid
                    // like the checks here.
                    PelnoDexIntegratorBusiness.ChecarSePodeConcluirOuCancelarAtendimentoMesa(em, atendimentoElretec);

                    // Same placeholder pattern as above: the instance exists only for the lambdas
                    // and is replaced by the loaded venda or null.
                    var vendaElretec = new PelnoDex.Domain.Entities.Operacao.Atendimento.VendaVO();
                    // Only the venda estado and the nota fiscal's empresa, modelo, serie, numero
                    // and estado are loaded. A check that reads any other field of the nota must
                    // add it here.
                    vendaElretec = GetVenda(em, empresaId, atendimentoElretec,
                        ExpressionList.New(() => vendaElretec.Estado
                            , () => vendaElretec.NotaFiscalPropria.Empresa.Id
                            , () => vendaElretec.NotaFiscalPropria.Modelo.Id
                            , () => vendaElretec.NotaFiscalPropria.Serie
                            , () => vendaElretec.NotaFiscalPropria.Numero
                            , () => vendaElretec.NotaFiscalPropria.Estado));
                    if (vendaElretec != null )
                    {
                        NotaFiscalVO notaFiscalPropria = vendaElretec.NotaFiscalPropria;
                        // Without a nota fiscal there is nothing to check on the invoice side, so
                        // the sale still passes.
                        if (notaFiscalPropria != null)
                        {
                            ChecarSePodeCancelarNotaFiscalPropria(notaFiscalPropria);
                        }
                    }
                }

                // Reached only when no check threw, including the case where no atendimento
                // matched the sale.
                wsResult.Result = true;
            }

            return wsResult;
        }

        #region Methods

        /// <summary>
        /// Same exception mapping as ChecarSePodeCancelarVenda: rule failures become
        /// WsResult.Invalid, other errors go through ResultComErro under this method's name.
        /// </summary>
        public override WsResult ChecarSePodeReenviarVenda(int empresaId, byte[] zippedVenda)
        {
            try
            {
                return ChecarSePodeReenviarVendaElretec(empresaId, zippedVenda);
            }
            catch (InvalidOperationException invalidOperationException)
            {
                return WsResult.Invalid(invalidOperationException);
            }
            catch (Exception exception)
            {
                return ResultComErro("ChecarSePodeReenviarVenda", exception);
            }
        }

        /// <summary>
        /// Unlike the check wrappers, there is no InvalidOperationException branch. Rule failures
        /// during cancellation therefore come back through ResultComErro, not WsResult.Invalid.
        /// </summary>
        public override WsResult CancelarVenda(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            try
            {
                return CancelarVendaElretec(empresaId, zippedEntitySerializableObjectCollection);
            }
            catch (Exception exception)
            {
                return ResultComErro("CancelarVenda", exception);
            }
        }

        /// <summary>
        /// Public entry for the cancellation check. The name passed to ResultComErro identifies
        /// this call in the error result.
        /// </summary>
        public override WsResult ChecarSePodeCancelarVenda(int empresaId, byte[] zippedVenda)
        {
            try
            {
                return ChecarSePodeCancelarVendaElretec(empresaId, zippedVenda);
            }
            catch (InvalidOperationException invalidOperationException)
            {
                return WsResult.Invalid(invalidOperationException);
            }
            catch (Exception exception)
            {
                return ResultComErro("ChecarSePodeCancelarVenda", exception);
            }
        }

        /// <summary>
        /// Throws when the integrator finds no voucher-sale cost center for the empresa, so callers
        /// can use the result without a null check.
        /// </summary>
        private CentroCustoVO GetCentroCustoVendaVale(IEntityManager em, EmpresaVO empresa)
        {
            CentroCustoVO centroCusto = PelnoDexIntegratorBusiness.GetCentroCustoVendaVale(em, empresa);
            if (centroCusto == null) throw new InvalidOperationException("Centro de Custo de Venda Vale inválido no Sistema Gestor.");

            return centroCusto;
        }

        /// <summary>
        /// Looks up the vale view by controle id. When the caller gives no field list, only Id and
        /// Empresa.Id are loaded. A missing vale throws with the controle id in the message.
        /// </summary>
        private ValeCreditoVW GetValeCreditoByControle(IEntityManager em, double empresaId, string controleId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            // Serves only as the lambda target for the default field list; it is replaced by the
            // looked-up view.
            ValeCreditoVW valeCredito = new ValeCreditoVW();
            if (expressions == null)
            {
                expressions = ExpressionList.New(() => valeCredito.Id
                    , () => valeCredito.Empresa.Id);
            }

            valeCredito = PelnoDexIntegratorBusiness.GetValeCreditoVWByControle(em, empresaId, controleId, expressions);
            if (valeCredito == null) throw new InvalidOperationException(string.Format("Vale ID Origem '{0}' inválido no Sistema Gestor.", controleId));

            return valeCredito;
        }

        /// <summary>
        /// Issues a credit voucher for controleId, or finds the existing one, and returns a
        /// compressed ValeInclusaoResponse carrying its balance. A repeat call with the same
        /// controleId does not create a second voucher; it returns the stored balance of the first.
        /// </summary>
        public override WsResult GerarVale(int empresaId, byte[] zippedVenda, string controleId, decimal valorVale, decimal valorOrigem)
        {
            // The base call unpacks the payload; on success Result holds the PDV VendaVO.
            WsResult wsResult = base.GerarVale(empresaId, zippedVenda, controleId, valorVale, valorOrigem);

            try
            {
                // Thrown inside the try, so a base error is returned through ResultComErro rather
                // than WsResult.Invalid.
                if (!string.IsNullOrEmpty(wsResult.Erro)) throw new InvalidOperationException(wsResult.Erro);

                VendaVO vendaPDV = (VendaVO)wsResult.Result;
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();

                        // The response echoes controleId, and Saldo is filled by whichever branch
                        // below runs.
                        ValeInclusaoResponse valeCredito = new ValeInclusaoResponse() { ControleId = controleId };

                        var empresa = PelnoDexIntegratorBusiness.NewEmpresaLoaded(empresaId);

                        var valeCreditoReferente = new ValeCreditoVO();
                        // Only IdControle is loaded. The result serves as an existence test and,
                        // when found, as the argument for reading the balance.
                        valeCreditoReferente = PelnoDexIntegratorBusiness.GetValeCreditoVOByControle(em, empresaId, controleId, ExpressionList.New(() => valeCreditoReferente.IdControle));
                        if (valeCreditoReferente == null)
                        {
                            var usuario = PelnoDexIntegratorBusiness.NewUsuarioLoaded(vendaPDV.Operador);
                            // The vale is issued to the sale's cliente person, while the credit
                            // entry below is booked to the empresa's consumidor person.
                            var cliente = ((ClienteVO)GetCliente(em, vendaPDV.Cliente)).Pessoa;
                            var consumidor = ((ClienteVO)GetClienteConsumidor(em, empresaId)).Pessoa;

                            // Fetched before anything is saved. A missing cost center throws and
                            // rolls the transaction back with nothing written.
                            CentroCustoVO centroCustoValeManual = GetCentroCustoVendaVale(em, empresa);
                            // The {0:0} format prints the number with no decimal places, so NumCOO
                            // 1234 gives "COO1234", used as the credit's document number.
                            String notasFiscaisReferenciadas = string.Format("COO{0:0}", vendaPDV.NumCOO);
                            String detalhamento = String.Format("Saldo Inicial Vale Manual - Venda PDV No.: {0} - COO: {1}", vendaPDV.Id, vendaPDV.NumCOO);

                            // The operation is saved first because both GerarValeCredito and
                            // InserirCredito receive it and tie their records to it.
                            OperacaoVO operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                            operacao.Descricao = "Inclusão de Movimentação em Crédito - " + detalhamento;
                            em.Save(operacao);

                            // The voucher is tagged with the ValeManual origin type and isPdv, and
                            // keeps valorOrigem next to the voucher value.
                            valeCreditoReferente = CreditoBusiness.GerarValeCredito(em, empresa, usuario, operacao, cliente, consumidor, valorVale
                                , controleId, operacaoOrigemTipo: TipoOperacaoFinanceiraEnum.ValeManual
                                , valorOrigem: valorOrigem, isPdv: true);

                            // The credit entry carries the detalhamento text as its observation
                            // and is linked to the voucher just created.
                            CreditoBusiness.InserirCredito(em, empresa, usuario, operacao, consumidor, valorVale, centroCustoValeManual, observacao: detalhamento, numeroDocumento: notasFiscaisReferenciadas, vale: valeCreditoReferente);

                            // For a new voucher the balance is taken as valorVale directly,
                            // without reading it back from the database.
                            valeCredito.Saldo = valorVale;
                        }
                        else
                        {
                            // For an existing voucher the balance comes from the database, not
                            // from valorVale.
                            valeCredito.Saldo = PelnoDexIntegratorBusiness.GetValeCreditoSaldo(em, valeCreditoReferente);
                        }

                        wsResult.Result = Compress(valeCredito);
                        wsResult.Count = 1;

                        // Commit happens only after the response is built, so a failure while
                        // compressing also rolls back the voucher and credit.
                        em.CommitTransaction();
                    }
                    catch
                    {
                        // Rolls back, then rethrows so the outer catch produces the ResultComErro
                        // for GerarVale.
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception exception)
            {
                return ResultComErro("GerarVale", exception);
            }

            return wsResult;
        }

        /// <summary>
        /// Merges several PDV pre-sales into one new atendimento and pre-venda. It copies their
        /// valid items onto the new atendimento, sums the item totals into its header, and returns
        /// the new pre-venda id. Any failure rolls back every insert.
        /// </summary>
        public override WsResult IniciarPreVenda(int empresaId, byte[] zippedPrevendaInclusao)
        {
            WsResult wsResult = base.IniciarPreVenda(empresaId, zippedPrevendaInclusao);

            try
            {
                if (!string.IsNullOrEmpty(wsResult.Erro)) throw new InvalidOperationException(wsResult.Erro);

                // The "as" cast makes a wrong payload type raise the informative
                // INFORMACAO_INVALIDA_EXPORTACAO error instead of a cast exception.
                PreVendaIncluisao preVendaInclusao = wsResult.Result as PreVendaIncluisao;
                if (preVendaInclusao == null) throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);

                PreVendaVO preVendaSalva = null;
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();
                        
                        var atendimentos = PelnoDexIntegratorBusiness.GetAtendimentoCollectionByPreVendaIds(
                            em, empresaId, preVendaInclusao.PreVendaIds);
                        
                        // No matching atendimento aborts the merge before anything is created.
                        if (atendimentos.Count == 0) throw new InvalidOperationException("Não contém pré-vendas para mesclagem no Sistema Gestor.");

                        // Fields loaded for each source item. A field meant to be copied must
                        // appear both here and in the Save field list inside the loop.
                        var atendimentoItemElretecVO = new AtendimentoItemVO();
                        var expItensPrevenda = ExpressionList.New
                            (
                                () => atendimentoItemElretecVO.Atendimento.Id
                                , () => atendimentoItemElretecVO.Atendimento.Empresa.Id
                                , () => atendimentoItemElretecVO.ProdutoEmbalagem.Id
                                , () => atendimentoItemElretecVO.Ean
                                , () => atendimentoItemElretecVO.Descricao
                                , () => atendimentoItemElretecVO.Quantidade
                                , () => atendimentoItemElretecVO.PrecoCompra
                                , () => atendimentoItemElretecVO.PrecoCusto
                                , () => atendimentoItemElretecVO.PrecoVenda
                                , () => atendimentoItemElretecVO.ValorUnitarioLiquido
                                , () => atendimentoItemElretecVO.ValorUnitarioBruto
                                , () => atendimentoItemElretecVO.ValorTotalLiquido
                                , () => atendimentoItemElretecVO.ValorTotalBruto
                                , () => atendimentoItemElretecVO.DescontoProdutoValor
                                , () => atendimentoItemElretecVO.DescontoProdutoPercentual
                                , () => atendimentoItemElretecVO.DescontoValor
                                , () => atendimentoItemElretecVO.DescontoPercentual
                                , () => atendimentoItemElretecVO.AcrescimoProdutoValor
                                , () => atendimentoItemElretecVO.AcrescimoProdutoPercentual
                                , () => atendimentoItemElretecVO.AcrescimoValor
                                , () => atendimentoItemElretecVO.AcrescimoPercentual
                                , () => atendimentoItemElretecVO.FreteProdutoValor
                                , () => atendimentoItemElretecVO.FreteProdutoPercentual
                                , () => atendimentoItemElretecVO.FreteValor
                                , () => atendimentoItemElretecVO.FretePercentual
                                , () => atendimentoItemElretecVO.IdTabelaPreco
                            );

                        IList<AtendimentoItemVO> atendimentosItens = PelnoDexIntegratorBusiness.GetAtendimentoItemValidoCollection(em,
                            atendimentos, expItensPrevenda);
                        
                        // Atendimentos that exist but have no valid items still abort the merge,
                        // and the rollback undoes nothing since nothing was saved yet.
                        if (atendimentosItens.Count == 0) throw new InvalidOperationException("Não contém itens de pré-venda para mesclagem no Sistema Gestor.");

                        double operadorId = preVendaInclusao.OperadorId;
                        double vendedorId = preVendaInclusao.VendedorId;
                        double clienteId = preVendaInclusao.ClienteId;
                        // The same idOrigemPdv goes into the new atendimento's initial observacoes
                        // and, below, into its IdOrigemPdv field.
                        string idOrigemPdv = FormatAtendimentoIdOrigemPdv(preVendaInclusao.VendaId, preVendaInclusao.NumeroSerie, preVendaInclusao.DataMovimento);

                        var observacoes = "Atendimento Pré-Venda PDV (" + idOrigemPdv + ")";
                        // The atendimento is created before the pre-venda and the items, because
                        // both are attached to it.
                        var atendimentoElretec = GravarNovoAtendimento(em, empresaId, operadorId, clienteId, vendedorId, observacoes);
                        preVendaSalva = GerarPreVenda(em, atendimentoElretec, operadorId);

                        decimal valorTotalBruto = 0m, valorTotalLiquido = 0m, descontoValor = 0m, descontoProdutoValor = 0m, acrescimoValor = 0m, acrescimoProdutoValor = 0m, freteValor = 0m;
                        // Date only, taken once, so every copied item gets the same inclusion date
                        // with no time part.
                        DateTime dataAtual = DateTime.Now.Date;

                        foreach (var atendimentoItemElretec in atendimentosItens)
                        {
                            // Detaches the loaded item from its source record: load state and id
                            // are cleared and the item is pointed at the new atendimento before it
                            // is saved.
                            atendimentoItemElretec.MakeUnloaded();
                            atendimentoItemElretec.SetEntityId(null);
                            atendimentoItemElretec.Atendimento = atendimentoElretec;
                            atendimentoItemElretec.DataInclusao = dataAtual;

                            // Header totals are plain sums of the copied items. For example, items
                            // with ValorTotalBruto 10.00 and 5.50 give 15.50.
                            valorTotalBruto += atendimentoItemElretec.ValorTotalBruto;
                            valorTotalLiquido += atendimentoItemElretec.ValorTotalLiquido;
                            descontoValor += atendimentoItemElretec.DescontoValor;
                            descontoProdutoValor += atendimentoItemElretec.DescontoProdutoValor;
                            acrescimoValor += atendimentoItemElretec.AcrescimoValor;
                            acrescimoProdutoValor += atendimentoItemElretec.AcrescimoProdutoValor;
                            freteValor += atendimentoItemElretec.FreteValor;

                            // Only the listed fields are written, so they must match what the loop
                            // set and what the load list brought in.
                            em.Save(atendimentoItemElretec,
                                () => atendimentoItemElretec.Atendimento, () => atendimentoItemElretec.ProdutoEmbalagem, () => atendimentoItemElretec.Ean, () => atendimentoItemElretec.Descricao
                                , () => atendimentoItemElretec.DataInclusao
                                , () => atendimentoItemElretec.Quantidade, () => atendimentoItemElretec.PrecoCompra, () => atendimentoItemElretec.PrecoCusto, () => atendimentoItemElretec.PrecoVenda
                                , () => atendimentoItemElretec.ValorUnitarioLiquido, () => atendimentoItemElretec.ValorUnitarioBruto, () => atendimentoItemElretec.ValorTotalLiquido, () => atendimentoItemElretec.ValorTotalBruto
                                , () => atendimentoItemElretec.DescontoValor, () => atendimentoItemElretec.DescontoPercentual, () => atendimentoItemElretec.DescontoProdutoValor, () => atendimentoItemElretec.DescontoProdutoPercentual
                                , () => atendimentoItemElretec.AcrescimoValor, () => atendimentoItemElretec.AcrescimoPercentual, () => atendimentoItemElretec.AcrescimoProdutoValor, () => atendimentoItemElretec.AcrescimoProdutoPercentual
                                , () => atendimentoItemElretec.FreteValor, () => atendimentoItemElretec.FretePercentual, () => atendimentoItemElretec.FreteProdutoValor, () => atendimentoItemElretec.FreteProdutoPercentual
                                , () => atendimentoItemElretec.IdTabelaPreco);
                        }

                        // Joins the pre-sale ids with ", ". Ids 12, 15 and 20 give "Pré-Vendas
                        // Mescladas (PDV): 12, 15, 20". This text replaces the observacoes given
                        // to GravarNovoAtendimento once the save below runs.
                        var obs = "Pré-Vendas Mescladas (PDV): " + preVendaInclusao.PreVendaIds.Aggregate("", (current, next) => (string.IsNullOrEmpty(current) ? "" : current + ", ") + next);
                        atendimentoElretec.IdOrigemPdv = idOrigemPdv;
                        atendimentoElretec.ValorTotalBruto = valorTotalBruto;
                        atendimentoElretec.ValorTotalLiquido = valorTotalLiquido;
                        atendimentoElretec.DescontoValor = descontoValor;
                        atendimentoElretec.DescontoProdutoValor = descontoProdutoValor;
                        atendimentoElretec.AcrescimoValor = acrescimoValor;
                        atendimentoElretec.AcrescimoProdutoValor = acrescimoProdutoValor;
                        atendimentoElretec.FreteValor = freteValor;
                        atendimentoElretec.Observacoes = obs;
                        // The header is saved after all items, in the same transaction, so the
                        // totals and the items become visible together on commit.
                        em.Save(atendimentoElretec, () => atendimentoElretec.IdOrigemPdv
                            , () => atendimentoElretec.ValorTotalBruto, () => atendimentoElretec.ValorTotalLiquido, () => atendimentoElretec.DescontoValor, () => atendimentoElretec.DescontoProdutoValor
                            , () => atendimentoElretec.AcrescimoValor, () => atendimentoElretec.AcrescimoProdutoValor, () => atendimentoElretec.FreteValor
                            , () => atendimentoElretec.Observacoes);
                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // The null-conditional leaves Result null if GerarPreVenda returned no pre-venda.
                wsResult.Result = preVendaSalva?.Id;
                wsResult.Count = 1;
            }
            catch (Exception exception)
            {
                return ResultComErro("IniciarPreVenda", exception);
            }

            return wsResult;
        }

        /// <summary>
        /// Marks a pre-venda and its atendimento as cancelled. The operator, the reason and the
        /// current local time are recorded on the atendimento.
        /// </summary>
        public override WsResult CancelarPreVenda(int empresaId, double preVendaId, double operadorId, string motivo)
        {
            WsResult wsResult = new WsResult();

            try
            {
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();

                        PreVendaVO preVendaElretec = PelnoDexIntegratorBusiness.GetPreVenda(em, preVendaId, empresaId);
                        // A pre-venda that is not found is not an error. The transaction commits
                        // with no changes and the caller still receives the id with Count 1.
                        if (preVendaElretec != null)
                        {
                            UsuarioVO usuarioCancelamentoElretec = PelnoDexIntegratorBusiness.NewUsuarioLoaded(operadorId);

                            preVendaElretec.Estado = PreVendaEstadoEnum.Cancelado;
                            // The motivo overwrites the atendimento's existing observacoes rather
                            // than being appended to them.
                            preVendaElretec.Atendimento.Estado = AtendimentoEstadoEnum.Cancelado;
                            preVendaElretec.Atendimento.Observacoes = motivo;
                            preVendaElretec.Atendimento.IsPdv = true;
                            preVendaElretec.Atendimento.UsuarioCancelamento = usuarioCancelamentoElretec;
                            preVendaElretec.Atendimento.DataHoraCancelamento = DateTime.Now;
                            // Two saves, each writing only its listed fields: the pre-venda estado
                            // first, then the atendimento's cancellation fields.
                            em.Save(preVendaElretec, () => preVendaElretec.Estado);
                            em.Save(preVendaElretec.Atendimento, () => preVendaElretec.Atendimento.Estado, () => preVendaElretec.Atendimento.Observacoes 
                                , () => preVendaElretec.Atendimento.IsPdv, () => preVendaElretec.Atendimento.UsuarioCancelamento, () => preVendaElretec.Atendimento.DataHoraCancelamento);
                        }

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // Echoes the requested id whether or not a pre-venda was changed.
                wsResult.Result = preVendaId;
                wsResult.Count = 1;
            }
            catch (Exception exception)
            {
                return ResultComErro("CancelarPreVenda", exception);
            }

            return wsResult;
        }

        #endregion Methods
    }
}
