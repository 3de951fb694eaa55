/*
 * Takes data already decoded by the base Importer and writes it into the Safe database for one
 * company: refuelings that are closed out as calibration entries, block-flag changes on
 * refuelings, and items added to a table or comanda attendance. Each method opens its own entity
 * manager for the company id and does all its work in one transaction, which it rolls back before
 * rethrowing on any exception. The two public overrides first let the base class unpack the
 * payload, and they turn any exception, including the base call's reported error, into an error
 * result through ResultComErro. EfetuarAtendimentoGourmetPedido resolves or creates the table,
 * attendance and sale before it saves the order items against them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Model.Models.Operacoes.Abastecimento;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Results;
using PelnoDex.PDV.Web.Utils;
using Safe.Data.Utils;
using Safe.Domain.Entities.Cadastro.Abastecimento;
using Safe.Domain.Entities.Cadastro.Atendimento;
using Safe.Domain.Entities.Cadastro.Produto;
using Safe.Domain.Entities.Operacao.Abastecimento;
using Safe.Domain.Entities.Operacao.Atendimento;
using Safe.Domain.Entities.Operacao.Venda;

using AbastecimentoVO = PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento.AbastecimentoVO;

namespace PelnoDex.PDV.Web.Importer
{
    public partial class SafeImporter : Importer
    {
        public override WsResult ImportarAfericoes(int empresaId, byte[] zippedEntitySerializableObjectCollection)
        {
            // The base call unpacks the zipped payload into wsResult.Result, and a non-empty Erro
            // means it failed.
            WsResult wsResult = base.ImportarAfericoes(empresaId, zippedEntitySerializableObjectCollection);

            try
            {
                if (!string.IsNullOrEmpty(wsResult.Erro))
                {
                    // Rethrowing here lets the outer catch build the error result, the same way it
                    // does for every other failure.
                    throw new InvalidOperationException(wsResult.Erro);
                }

                // The cast assumes every decoded entity is a PDV AbastecimentoVO. Any other type
                // throws InvalidCastException, which also ends in the error result.
                AbastecimentoVO[] abastecimentoPdvs = ((IList<PdvEntity>)wsResult.Result).Cast<AbastecimentoVO>().ToArray();

                // An empty batch is reported as an error rather than returned as a successful
                // import of zero items.
                if (abastecimentoPdvs.Length == 0)
                {
                    throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);
                }

                // One transaction covers the whole batch, so a failure on any item rolls back the
                // items processed before it.
                using (IEntityManager entityManager = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        // Collects the PDV ids of the processed items. This list is what the
                        // caller receives back once the commit succeeds.
                        var resultList = new List<double>(abastecimentoPdvs.Length);

                        foreach (AbastecimentoVO abastecimentoPdv in abastecimentoPdvs)
                        {
                            // Manual or local entries are rebuilt from PDV data. Every other entry
                            // is looked up as an existing Safe record and only closed.
                            if (abastecimentoPdv.IsLancamentoManual || abastecimentoPdv.IsLancamentoLocal)
                            {
                                AbastecimentoBicoVO bombaBico = GetBombaBico(entityManager, abastecimentoPdv.Bico.Id, abastecimentoPdv.Bico?.Bico);

                                Safe.Domain.Entities.Operacao.Abastecimento.AbastecimentoVO abastecimentoSafe = new Safe.Domain.Entities.Operacao.Abastecimento.AbastecimentoVO();

                                // Deletes the record an earlier import of this same PDV entry
                                // created, matching on OrigemId and the IsPdv flag, so a re-import
                                // replaces the row instead of duplicating it.
                                entityManager.Delete(abastecimentoSafe, DetachedCriteria.New(() => abastecimentoSafe.Id == abastecimentoPdv.OrigemId, () => abastecimentoSafe.IsPdv == true));

                                DateTime dataFinalizacao = abastecimentoPdv.DataHora.Date;
                                // The time is written as text with whole seconds and then parsed
                                // back, so any fraction of a second in DataHora is not carried
                                // into Hora.
                                DateTime hora = ConvertibleUtils.ToDateTime(FormaterUtils.FormatDate(abastecimentoPdv.DataHora, "dd/MM/yyyy HH:mm:ss"));

                                // The rebuilt record is already closed at its own PDV date and
                                // time, has no linked sale, and is not blocked. IsPdv = true is
                                // what lets the delete above find it on the next import.
                                abastecimentoSafe = new Safe.Domain.Entities.Operacao.Abastecimento.AbastecimentoVO()
                                {
                                    Bico = bombaBico.Bico,
                                    PrecoUnitario = abastecimentoPdv.PrecoUnitario,
                                    PrecoTotal = abastecimentoPdv.PrecoTotal,
                                    VolumeTotal = abastecimentoPdv.VolumeTotal,
                                    Encerrante = abastecimentoPdv.Encerrante,
                                    Data = abastecimentoPdv.DataHora.Date,
                                    Hora = hora,
                                    Fechado = true,
                                    DataFechado = dataFinalizacao,
                                    HoraFechado = hora,
                                    IdentificacaoId = "0",
                                    VendaId = null,
                                    IsPdv = true,
                                    IsBloqueado = false
                                };

                                entityManager.Save(abastecimentoSafe);
                            }
                            else
                            {
                                // The existing Safe record is closed with the server's current
                                // time, not the PDV time.
                                Safe.Domain.Entities.Operacao.Abastecimento.AbastecimentoVO abastecimentoSafe = GetAbastecimento(entityManager, abastecimentoPdv);

                                DateTime dataHoraFechado = DateTime.Now;

                                abastecimentoSafe.VendaId = null;
                                abastecimentoSafe.DataFechado = dataHoraFechado.Date;
                                abastecimentoSafe.HoraFechado = ConvertibleUtils.ToDateTime(FormaterUtils.FormatDate(dataHoraFechado, "dd/MM/yyyy HH:mm:ss"));
                                abastecimentoSafe.Fechado = true;

                                // Only the four listed properties are written, so the rest of the
                                // stored record is left as it was.
                                entityManager.Save(abastecimentoSafe, () => abastecimentoSafe.VendaId, () => abastecimentoSafe.DataFechado, () => abastecimentoSafe.HoraFechado, () => abastecimentoSafe.Fechado);
                            }

                            // The register from the opening is required for the cash entry below.
                            // Both null-conditionals let a missing opening reach the same error as
                            // a missing register.
                            FinanceiroRegistradoraAberturaVO abertura = abastecimentoPdv?.Abertura;
                            FinanceiroRegistradoraVO registradora = abertura?.Registradora;

                            if (registradora == null)
                            {
                                // The message shows 0 as the opening id when there is no opening,
                                // and it adds the entry id, volume and value so the bad row can be
                                // found.
                                double? aberturaId = abastecimentoPdv?.Abertura?.Id;

                                var sb = new StringBuilder();

                                sb.AppendFormat("Abertura PDV '{0}' com registradora inválida.{1}{1}", aberturaId ?? 0, Environment.NewLine);
                                sb.AppendFormat("Abastecimento: {0}{1}", abastecimentoPdv.Id, Environment.NewLine);
                                sb.AppendFormat("Volume total: {0}{1}", FormaterUtils.FormatDoubleOrLong(abastecimentoPdv.VolumeTotal), Environment.NewLine);
                                sb.AppendFormat("Valor total: {0}{1}", FormaterUtils.FormatCurrency(abastecimentoPdv.PrecoTotal), Environment.NewLine);

                                throw new InvalidOperationException(sb.ToString());
                            }

                            // The cost center is looked up again for each item, inside the same
                            // transaction.
                            var custoRegistradoraFechaAfericaoId = GetCustoRegistradoraFechaAfericaoId(entityManager);

                            // The existence check uses the register, cost center, COO number,
                            // date, the debit and credit amounts and the gestor opening id. This
                            // way re-importing an entry that already has its cash record does not
                            // add a second one.
                            if (!SafeIntegratorBusiness.ChecarSeLancCaixaContaExiste(entityManager, registradora.Id, custoRegistradoraFechaAfericaoId, abastecimentoPdv.NumCOO, abastecimentoPdv.DataHora.Date, abastecimentoPdv.PrecoTotal, abastecimentoPdv.PrecoTotal, abertura.RegistradoraAberturaGestorId))
                            {
                                // Debit and credit both equal PrecoTotal. An entry of 50.00
                                // therefore records 50.00 on each side, and the net effect on the
                                // register balance is zero.
                                var pagamento = new PdvVendaPagamentoDinheiroVO
                                {
                                    NumeroDocumento = $"COO No.: {abastecimentoPdv.NumCOO}",
                                    Data = abastecimentoPdv.DataHora.Date,
                                    Hora = FormaterUtils.FormatTime(abastecimentoPdv.DataHora),
                                    CaixaConta = registradora.Id,
                                    CentroCusto = custoRegistradoraFechaAfericaoId,
                                    ValorDebito = abastecimentoPdv.PrecoTotal,
                                    ValorCredito = abastecimentoPdv.PrecoTotal,
                                    Observacoes = $"Aferição de {FormaterUtils.FormatDoubleOrLong(abastecimentoPdv.VolumeTotal)} LT(s) - {abastecimentoPdv.Bico.Descricao} - No.: {abastecimentoPdv.NumCOO}",
                                    NumCoo = abastecimentoPdv.NumCOO
                                };

                                entityManager.Save(pagamento);
                            }

                            // Id.Value throws if the PDV entry has no id, which rolls back the
                            // whole batch.
                            resultList.Add(abastecimentoPdv.Id.Value);
                        }

                        // The commit happens before Result is replaced. If the commit throws, the
                        // caller gets the error result and never sees the id list.
                        entityManager.CommitTransaction();

                        // Result changes from the decoded entities to the compressed list of
                        // processed ids, and Count reports how many there are.
                        wsResult.Result = Compress(resultList);
                        wsResult.Count = resultList.Count;
                    }
                    catch
                    {
                        // The rollback runs before the rethrow, so the outer catch only reports
                        // the error and nothing partial is committed.
                        entityManager.RollbackTransaction();

                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(ImportarAfericoes), ex);
            }

            return wsResult;
        }

        /// <summary>
        /// Copies the PDV entry's blocked flag onto the matching Safe refueling record.
        /// </summary>
        public override WsResult BloquearDesbloquearAbastecimento(int empresaId, byte[] zippedAbastecimentoMdl)
        {
            WsResult wsResult = base.BloquearDesbloquearAbastecimento(empresaId, zippedAbastecimentoMdl);

            try
            {
                if (!string.IsNullOrEmpty(wsResult.Erro))
                {
                    // Re-raised so the outer catch reports the base error through ResultComErro.
                    throw new Exception(wsResult.Erro);
                }

                // The `as` cast gives null for a missing result or a result of another type. Both
                // cases take the invalid-data error below.
                AbastecimentoDto abastecimentoPdv = wsResult.Result as AbastecimentoDto;

                if (abastecimentoPdv == null)
                {
                    throw new Exception(INFORMACAO_INVALIDA_EXPORTACAO);
                }

                using (IEntityManager entityManager = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        var abastecimento = GetAbastecimento(entityManager, abastecimentoPdv);

                        abastecimento.IsBloqueado = abastecimentoPdv.IsBloqueado;

                        // Only IsBloqueado is written. The other fields of the loaded record are
                        // not saved.
                        entityManager.Save(abastecimento, () => abastecimento.IsBloqueado);

                        // Result is replaced with the PDV entry id, and Count is 1 because one
                        // record is handled per call.
                        wsResult.Result = abastecimentoPdv.Id;
                        wsResult.Count = 1;

                        entityManager.CommitTransaction();
                    }
                    catch
                    {
                        // Rolled back and rethrown, so the outer catch returns the error result
                        // for this method.
                        entityManager.RollbackTransaction();

                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(BloquearDesbloquearAbastecimento), ex);
            }

            return wsResult;
        }

        /// <summary>
        /// Adds the inclusion's items to a Safe sale linked to a table attendance and returns that
        /// sale's id. Any exception rolls back everything done here and propagates to the caller.
        /// </summary>
        private double? EfetuarAtendimentoGourmetPedido(int empresaId, AtendimentoMesaItemInclusao atendimentoItemInclusao)
        {
            double? result = null;

            AtendimentoMesa atendimentoPdv = atendimentoItemInclusao.AtendimentoMesa;

            if (atendimentoPdv == null)
            {
                throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);
            }

            using (IEntityManager entityManager = SafeEntityUtils.CreateEntityManager(empresaId))
            {
                try
                {
                    entityManager.BeginTransaction();

                    AtendimentoMesaVO atendimentoMesaSafe = null;
                    PdvVendaVO vendaSafe = null;
                    MesaVO mesaSafe = null;

                    // First path: the PDV already knows the attendance, so the Safe attendance is
                    // loaded and checked before its table and sale are reused.
                    if (atendimentoPdv.AtendimentoId != null)
                    {
                        double atendimentoPdvId = atendimentoPdv.AtendimentoId.Value;

                        atendimentoMesaSafe = new AtendimentoMesaVO();
                        // Only the listed properties of the attendance, sale and table are loaded.
                        atendimentoMesaSafe = SafeIntegratorBusiness.GetAtendimentoMesaByVendaId(entityManager, atendimentoPdvId, ExpressionList.New(
                            () => atendimentoMesaSafe.Id,
                            () => atendimentoMesaSafe.Data,
                            () => atendimentoMesaSafe.HoraIni,
                            () => atendimentoMesaSafe.Venda.Id,
                            () => atendimentoMesaSafe.Venda.Data,
                            () => atendimentoMesaSafe.Venda.Hora,
                            () => atendimentoMesaSafe.Venda.ValorTotal,
                            () => atendimentoMesaSafe.Mesa.Id,
                            () => atendimentoMesaSafe.Mesa.Entrega,
                            () => atendimentoMesaSafe.Mesa.Bloqueada,
                            () => atendimentoMesaSafe.Mesa.Descricao));

                        // The checks run in order: the attendance must exist, it must have a
                        // table, the table must not be blocked, and it must match the PDV's
                        // comanda.
                        if (atendimentoMesaSafe == null)
                        {
                            throw new InvalidOperationException($"Atendimento '{atendimentoPdvId}' inválido no Sistema Gestor.");
                        }

                        if (atendimentoMesaSafe.Mesa == null)
                        {
                            throw new InvalidOperationException($"O atendimento '{atendimentoPdvId}' foi aberto por outro usuário com ausência de comanda no Sistema Gestor.");
                        }

                        if (atendimentoMesaSafe.Mesa.Bloqueada)
                        {
                            throw new InvalidOperationException($"A comanda '{atendimentoMesaSafe.Mesa.Id}' ({atendimentoMesaSafe.Mesa.DefaultText}) está bloqueada.");
                        }

                        // A null ComandaId on the PDV side skips the comparison and accepts
                        // whatever table the Safe attendance has.
                        if (atendimentoPdv.ComandaId != null &&
                            atendimentoPdv.ComandaId != atendimentoMesaSafe.Mesa.Id)
                        {
                            throw new InvalidOperationException($"O atendimento '{atendimentoMesaSafe.Venda.Id}' foi aberto com a comanda '{atendimentoMesaSafe.Mesa.Id}' no Sistema Gestor.");
                        }

                        mesaSafe = atendimentoMesaSafe.Mesa;
                        vendaSafe = atendimentoMesaSafe.Venda;
                    }
                    else
                    {
                        // With no attendance id, a PDV sale id together with a serial number and a
                        // movement date is rejected as unsupported. This means that, after this
                        // point, those three are all present only on the first path.
                        if (atendimentoPdv.VendaId != null &&
                            !string.IsNullOrEmpty(atendimentoPdv.NumeroSerie) &&
                            atendimentoPdv.DataMovimento != null)
                        {
                            throw new NotImplementedException(IntegratorUtils.FormatMetodoNaoSuportado(nameof(EfetuarAtendimentoGourmetPedido)));
                        }
                    }

                    //Caso sejam alterados adicionais ou não exista mais o pedido no gestor
                    if (mesaSafe == null)
                    {
                        // When no table came from the first path, the comanda id is the only way
                        // left to find one, so it is required.
                        if (atendimentoPdv.ComandaId == null)
                        {
                            throw new InvalidOperationException($"Atendimento '{atendimentoPdv.VendaId}' com comanda inválida no Sistema Gestor.");
                        }

                        MesaVW comandaVW = new MesaVW();
                        comandaVW = GetComandaVW(entityManager, atendimentoPdv.ComandaId.Value, ExpressionList.New(() => comandaVW.Id, () => comandaVW.Descricao, () => comandaVW.AtendimentoMesa.Id, () => comandaVW.AtendimentoMesa.Data, () => comandaVW.AtendimentoMesa.HoraIni, () => comandaVW.AtendimentoMesa.Venda.Id, () => comandaVW.AtendimentoMesa.Venda.Data, () => comandaVW.AtendimentoMesa.Venda.Hora, () => comandaVW.AtendimentoMesa.Venda.ValorTotal));

                        // The table is rebuilt from just the id and description, and the
                        // attendance and sale come from the one the comanda view currently holds,
                        // if there is one.
                        mesaSafe = SafeIntegratorBusiness.NewComandaLoaded(comandaVW.Id, comandaVW.Descricao);
                        vendaSafe = comandaVW.AtendimentoMesa.Venda;
                        atendimentoMesaSafe = comandaVW.AtendimentoMesa;
                    }

                    // OperadorId and VendedorId are dereferenced with .Value, so a PDV attendance
                    // without them throws and rolls back.
                    PdvOperadorVW operador = GetOperador(entityManager, atendimentoPdv.OperadorId.Value);

                    string operadorDefaultText = operador.DefaultText;

                    double vendedorId = atendimentoPdv.VendedorId.Value;

                    // A new sale for the default consumer client is created when no sale was
                    // found.
                    if (vendaSafe == null)
                    {
                        double clienteConsumidorId = SafeIntegratorBusiness.GetClienteConsumidorId(entityManager);

                        string numeroOrigemPdvGerado = string.Empty;

                        // Given the unsupported check above, this origin number is only built on
                        // the first path, when the loaded attendance has no sale. Otherwise it
                        // stays empty.
                        if (atendimentoPdv.VendaId != null &&
                            !string.IsNullOrEmpty(atendimentoPdv.NumeroSerie) &&
                            atendimentoPdv.DataMovimento != null)
                        {
                            numeroOrigemPdvGerado = FormatPedidoIdOrigemPdv(atendimentoPdv.VendaId.Value, atendimentoPdv.NumeroSerie, atendimentoPdv.DataMovimento.Value);
                        }

                        vendaSafe = SafeIntegratorBusiness.GerarNovaVenda(entityManager, clienteConsumidorId, vendedorId, operadorDefaultText, atendimentoPdv.VendaId, numeroOrigemPdvGerado);
                    }

                    // A new attendance ties together the table, seller and sale. An existing one
                    // is re-linked to the resolved table and sale, and only those two properties
                    // are saved.
                    if (atendimentoMesaSafe == null)
                    {
                        PdvVendedorVO vendedorSafe = SafeIntegratorBusiness.NewVendedorLoaded(vendedorId);

                        atendimentoMesaSafe = SafeIntegratorBusiness.GerarNovoAtendimentoMesa(entityManager, mesaSafe, vendedorSafe, vendaSafe);
                    }
                    else
                    {
                        atendimentoMesaSafe.Mesa = mesaSafe;
                        atendimentoMesaSafe.Venda = vendaSafe;

                        entityManager.Save(atendimentoMesaSafe, () => atendimentoMesaSafe.Mesa, () => atendimentoMesaSafe.Venda);
                    }

                    // The sale must have an id by now, whether it was loaded or just generated.
                    // Every item below is tied to it.
                    double vendaId = vendaSafe.Id.Value;
                    double? pontoVendaId = atendimentoPdv.PontoVendaId;

                    // The order record is obtained from the operator, seller, sale, point of sale
                    // and finished flag, and each saved item points to its id.
                    PdvAtendimentoMesaPedidoVO atendimentoMesaPedidoSafe = SafeIntegratorBusiness.GetAtendimentoMesaPedido(entityManager, operadorDefaultText, vendedorId, vendaId, pontoVendaId, atendimentoItemInclusao.IsPedidoFinalizado);

                    // The CRT value is read once per call. A value of 1 makes every item take the
                    // product's CSOSN, and any other value takes its tax rate code.
                    int crt = SafeIntegratorBusiness.GetCrt(entityManager);

                    foreach (AtendimentoMesaItem atendimentoPdvItem in atendimentoItemInclusao.AtendimentoMesaItens)
                    {
                        Safe.Domain.Entities.Cadastro.Produto.ProdutoVO produtoSafe = new ProdutoVO();
                        // Only prices, commission and tax codes are loaded. A null product aborts
                        // the whole inclusion.
                        produtoSafe = SafeIntegratorBusiness.GetProduto(entityManager, atendimentoPdvItem.ProdutoId, ExpressionList.New(() => produtoSafe.PrecoVenda, () => produtoSafe.PrecoCompra, () => produtoSafe.PrecoCusto, () => produtoSafe.Comissao, () => produtoSafe.CodAliquota, () => produtoSafe.CSOSN));

                        if (produtoSafe == null)
                        {
                            throw new InvalidOperationException($"Produto '{atendimentoPdvItem.ProdutoId}' inválido no Sistema Gestor.");
                        }

                        string cstOuCsosn = crt == 1 ? produtoSafe.CSOSN : produtoSafe.CodAliquota;

                        Safe.Domain.Entities.Operacao.Venda.PdvVendaItemVO vendaItemSafe = new PdvVendaItemVO();
                        vendaItemSafe.Venda = vendaId;
                        vendaItemSafe.Produto = atendimentoPdvItem.ProdutoId;
                        vendaItemSafe.Numero = atendimentoPdvItem.ProdutoEan;
                        vendaItemSafe.Descricao = atendimentoPdvItem.ProdutoDescricao;
                        vendaItemSafe.Quantidade = atendimentoPdvItem.Quantidade;
                        // The table price comes from the product catalog, while the sale price is
                        // the unit price sent by the PDV. Discounts, interest and commission value
                        // start at zero.
                        vendaItemSafe.PrecoTabela = produtoSafe.PrecoVenda;
                        vendaItemSafe.PrecoVenda = atendimentoPdvItem.PrecoUnitario;
                        vendaItemSafe.PrecoCompra = produtoSafe.PrecoCompra;
                        vendaItemSafe.PrecoCusto = produtoSafe.PrecoCusto;
                        vendaItemSafe.DescontoValor = 0;
                        vendaItemSafe.DescontoPercentual = 0;
                        vendaItemSafe.DescontoGeralValor = 0;
                        vendaItemSafe.JurosGeralValor = 0;
                        vendaItemSafe.VendedorComissao = vendedorId;
                        vendaItemSafe.ComissaoValor = 0;
                        vendaItemSafe.ComissaoPercentual = produtoSafe.Comissao;
                        // The tax code is normalized through FormatString and PadLeftZero with a
                        // width of 3.
                        vendaItemSafe.Cst = cstOuCsosn.FormatString().PadLeftZero(3);
                        vendaItemSafe.ObsItem = atendimentoPdvItem.Observacao;
                        vendaItemSafe.AtendimentoMesaPedidoPDV = atendimentoMesaPedidoSafe.Id;
                        // Items are marked valid only when the order is finished, matching the
                        // flag passed when the order record was obtained.
                        vendaItemSafe.AtendimentoMesaPedidoPDVValido = atendimentoItemInclusao.IsPedidoFinalizado;

                        // Only the listed properties are written for the new item.
                        entityManager.Save(vendaItemSafe, () => vendaItemSafe.Venda, () => vendaItemSafe.Produto, () => vendaItemSafe.Numero, () => vendaItemSafe.Descricao, () => vendaItemSafe.Quantidade, () => vendaItemSafe.PrecoTabela, () => vendaItemSafe.PrecoVenda, () => vendaItemSafe.PrecoCompra, () => vendaItemSafe.PrecoCusto, () => vendaItemSafe.DescontoValor, () => vendaItemSafe.DescontoPercentual, () => vendaItemSafe.DescontoGeralValor, () => vendaItemSafe.JurosGeralValor, () => vendaItemSafe.VendedorComissao, () => vendaItemSafe.ComissaoValor, () => vendaItemSafe.ComissaoPercentual, () => vendaItemSafe.Cst, () => vendaItemSafe.ObsItem, () => vendaItemSafe.AtendimentoMesaPedidoPDV, () => vendaItemSafe.AtendimentoMesaPedidoPDVValido);
                    }

                    // Totals are recalculated only for a finished order, from the stored items,
                    // and only those three values are saved.
                    if (atendimentoItemInclusao.IsPedidoFinalizado)
                    {
                        vendaSafe.ValorTotal = SafeIntegratorBusiness.GetVendaItemValorTotalLiquido(entityManager, vendaSafe, true);
                        vendaSafe.DescontoValor = SafeIntegratorBusiness.GetVendaItemValorTotalDescontoGeral(entityManager, vendaSafe, true);
                        vendaSafe.AcrescimoValor = SafeIntegratorBusiness.GetVendaItemValorTotalJurosGeral(entityManager, vendaSafe, true);

                        entityManager.Save(vendaSafe, () => vendaSafe.ValorTotal, () => vendaSafe.DescontoValor, () => vendaSafe.AcrescimoValor);
                    }

                    entityManager.CommitTransaction();

                    // Returns the id of the sale the items were added to. It is read after the
                    // commit, so it is set only when everything was saved.
                    result = vendaSafe.Id;
                }
                catch
                {
                    entityManager.RollbackTransaction();

                    throw;
                }
            }

            return result;
        }
    }
}
