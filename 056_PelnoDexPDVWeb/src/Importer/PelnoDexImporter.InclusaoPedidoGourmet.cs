/*
 * Imports one table-service order from the point of sale into an attendance, inside a single
 * entity-manager transaction. The attendance is found in one of three ways: by its id, by a key
 * built from the sale number, serial number and movement date, or through the comanda view. If
 * none is found, a new attendance is created for the consumer client. The items are grouped into
 * kits by their main product, and each item is saved with its prices, totals and add-ons under one
 * order record. The attendance is then updated with its comanda, location and totals. Calls for
 * the waiting number are linked, print jobs and billing cleanup run when needed, and the
 * transaction is committed; any failure rolls it back and rethrows.
 */
namespace PelnoDex.PDV.Web.Importer {
    using Veltatec.Base.Utils;
    using Veltatec.Data;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Manager;
    using PelnoDex.Business.Operacoes.Atendimento;
    using PelnoDex.Business.Operacoes.Atendimento.Mesa;
    using PelnoDex.Domain.Entities.Cadastro.Atendimento;
    using PelnoDex.Domain.Entities.Cadastro.Cliente;
    using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
    using PelnoDex.Domain.Entities.Cadastro.Produto;
    using PelnoDex.Domain.Entities.Cadastro.Seguranca;
    using PelnoDex.Domain.Entities.Cadastro.Tabelas;
    using PelnoDex.Domain.Entities.Operacao.Atendimento;
    using PelnoDex.Domain.Enums.Atendimento;
    using PelnoDex.Domain.Enums.Produto;
    using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
    using PelnoDex.PDV.Web.IntegratorBusiness;
    using System;
    using System.Collections.Generic;
    using System.Linq;
using ProdutoAdicionalTipoEnum = PelnoDex.Domain.Enums.Produto.ProdutoAdicionalTipoEnum;

    public partial class PelnoDexImporter : Importer {
        /// <summary>
        /// Returns the id of the attendance that received the items, or of an attendance that
        /// already had an order for this sale. Every validation problem is raised as
        /// InvalidOperationException. When that happens after the transaction has begun, nothing is
        /// persisted.
        /// </summary>
        private double? EfetuarAtendimentoGourmetPedido(int empresaId, AtendimentoMesaItemInclusao atendimentoItemInclusao) {
            double? atendimentoElretecId = default;
            AtendimentoMesa? atendimentoMesa = atendimentoItemInclusao.AtendimentoMesa;
            // Checked before the entity manager is created, so a missing table attendance throws
            // without opening any transaction.
            if (atendimentoMesa is null) {
                throw new InvalidOperationException(INFORMACAO_INVALIDA_EXPORTACAO);
            }
            // The using block disposes the entity manager on every exit path: the early return, a
            // normal return or a rethrown exception.
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity), default)) {
                try {
                    entityManager.BeginTransaction();
                    AtendimentoVO? atendimentoElretec = default;
                    ComandaVO? comandaElretec = default;
                    // First route: the table attendance names a back-office attendance id. It is
                    // loaded together with its comanda fields so the checks below can run without
                    // further queries.
                    if (atendimentoMesa.AtendimentoId.HasValue) {
                        double atendimentoId = atendimentoMesa.AtendimentoId.Value;
                        atendimentoElretec = new AtendimentoVO();
                        // The expression list names the properties to fetch, including the nested
                        // comanda fields read by the checks just below.
                        atendimentoElretec = PelnoDexIntegratorBusiness.GetAtendimento(entityManager, empresaId, atendimentoId, ExpressionList.New(new System.Linq.Expressions.Expression<Func<object>>[] { () => atendimentoElretec.Id, () => atendimentoElretec.Empresa.Id, () => atendimentoElretec.Operacao.Id, () => atendimentoElretec.DataHora, () => atendimentoElretec.Hora, () => atendimentoElretec.ValorTotalBruto, () => atendimentoElretec.ValorTotalLiquido, () => atendimentoElretec.IdOrigemPdv, () => atendimentoElretec.IdVendaOrigemPdv, () => atendimentoElretec.IsPdv, () => atendimentoElretec.Comanda.Id, () => atendimentoElretec.Comanda.IsBloqueado, () => atendimentoElretec.Comanda.IsEntrega, () => atendimentoElretec.Comanda.Descricao, () => atendimentoElretec.Comanda.Empresa.Id }));
                        // Checks run in this order, and the first that fails throws: the
                        // attendance is missing, it has no comanda, its comanda is blocked, or the
                        // table names a different comanda than the one the attendance was opened
                        // with.
                        if (atendimentoElretec is null) {
                            throw new InvalidOperationException($"Atendimento '{atendimentoId}' inválido no Sistema Gestor.");
                        } else if (atendimentoElretec.Comanda is null) {
                            throw new InvalidOperationException($"O atendimento '{atendimentoId}' foi aberto por outro usuário com ausência de comanda no Sistema Gestor.");
                        } else if (atendimentoElretec.Comanda.IsBloqueado) {
                            throw new InvalidOperationException($"A comanda '{atendimentoElretec.Comanda.Id}' ({atendimentoElretec.Comanda.DefaultText}) está bloqueada.");
                        } else if (atendimentoMesa.ComandaId.HasValue && atendimentoMesa.ComandaId != atendimentoElretec.Comanda.Id) {
                            throw new InvalidOperationException($"O atendimento '{atendimentoElretec.Id}' foi aberto com a comanda '{atendimentoElretec.Comanda.Id}' no Sistema Gestor.");
                        }
                        comandaElretec = atendimentoElretec.Comanda;
                    } else if (atendimentoMesa.VendaId.HasValue && !string.IsNullOrEmpty(atendimentoMesa.NumeroSerie) && atendimentoMesa.DataMovimento.HasValue) {
                        string atendimentoIdOrigemPdv = FormatAtendimentoIdOrigemPdv(atendimentoMesa.VendaId.Value, atendimentoMesa.NumeroSerie, atendimentoMesa.DataMovimento.Value);
                        atendimentoElretec = new AtendimentoVO();
                        atendimentoElretec = PelnoDexIntegratorBusiness.GetAtendimento(entityManager, empresaId, atendimentoIdOrigemPdv, ExpressionList.New(new System.Linq.Expressions.Expression<Func<object>>[] { () => atendimentoElretec.Id, () => atendimentoElretec.Empresa.Id, () => atendimentoElretec.Operacao.Id, () => atendimentoElretec.DataHora, () => atendimentoElretec.Hora, () => atendimentoElretec.ValorTotalBruto, () => atendimentoElretec.ValorTotalLiquido, () => atendimentoElretec.IsPdv, () => atendimentoElretec.IdOrigemPdv, () => atendimentoElretec.IdVendaOrigemPdv, () => atendimentoElretec.Comanda.Id }));
                        // An attendance found by origin key without a comanda, or no attendance at
                        // all, falls through to the fast-food comanda.
                        if (atendimentoElretec?.Comanda is not null) {
                            AtendimentoMesaPedidoVO atendimentoMesaPedido = new AtendimentoMesaPedidoVO();
                            // If this attendance already has an order record, the sale has already
                            // been imported. The transaction is committed without adding items,
                            // and the existing id is returned, so repeating the same sale does not
                            // duplicate its items.
                            atendimentoMesaPedido = GourmetBusiness.GetAtendimentoMesaPedido(entityManager, empresaId, atendimentoElretec.Id.Value, 1, ExpressionList.New(new System.Linq.Expressions.Expression<Func<object>>[] { () => atendimentoMesaPedido.Id }));
                            if (atendimentoMesaPedido is null) {
                                // The attendance exists but has no order yet. It stays in
                                // atendimentoElretec and is reused below, while the fast-food
                                // comanda replaces its comanda when the attendance is saved.
                                comandaElretec = GetComandaFastFood(entityManager, empresaId);
                            } else {
                                entityManager.CommitTransaction();
                                return atendimentoElretec.Id;
                            }
                        } else {
                            comandaElretec = GetComandaFastFood(entityManager, empresaId);
                        }
                    }
                    // The seller and user are objects built from the table's ids. They are
                    // attached to the new attendance, the order and every item.
                    VendedorVO vendedorElretec = PelnoDexIntegratorBusiness.NewVendedorLoaded(atendimentoMesa.VendedorId);
                    UsuarioVO usuarioElretec = PelnoDexIntegratorBusiness.NewUsuarioLoaded(atendimentoMesa.OperadorId);
                    LocalizacaoComandaVO? localizacaoComandaElretec = default;
                    if (atendimentoMesa.LocalizacaoComandaId.HasValue) {
                        localizacaoComandaElretec = GetLocalizacaoComanda(entityManager, empresaId, atendimentoMesa.LocalizacaoComandaId.Value);
                    }
                    // Stays null when the table has no point of sale id, so the order and items
                    // are saved without a point of sale.
                    PontoVendaVO pontoVendaElretec = default;
                    if (atendimentoMesa.PontoVendaId.HasValue) {
                        pontoVendaElretec = PelnoDexIntegratorBusiness.NewPontoVendaLoaded(atendimentoMesa.PontoVendaId);
                    }
                    // The comanda is still null only when neither route above ran. In that case
                    // the table's ComandaId is required, and the comanda view supplies both the
                    // comanda and any attendance already open on it.
                    if (comandaElretec is null) {
                        if (!atendimentoMesa.ComandaId.HasValue) {
                            throw new InvalidOperationException($"A comanda do atendimento '{atendimentoMesa.AtendimentoId}' está inválida no Sistema Gestor.");
                        }
                        ComandaVW comandaElretecVW = new ComandaVW();
                        comandaElretecVW = GetComandaVW(entityManager, empresaId, atendimentoMesa.ComandaId.Value, ExpressionList.New(new System.Linq.Expressions.Expression<Func<object>>[] { () => comandaElretecVW.Id, () => comandaElretecVW.Descricao, () => comandaElretecVW.Empresa.Id, () => comandaElretecVW.Atendimento.Id, () => comandaElretecVW.Atendimento.Empresa.Id, () => comandaElretecVW.Atendimento.Operacao.Id, () => comandaElretecVW.Atendimento.DataHora, () => comandaElretecVW.Atendimento.Hora, () => comandaElretecVW.Atendimento.ValorTotalBruto, () => comandaElretecVW.Atendimento.ValorTotalLiquido, () => comandaElretecVW.Atendimento.IdOrigemPdv, () => comandaElretecVW.Atendimento.IdVendaOrigemPdv, () => comandaElretecVW.Atendimento.IsPdv }));
                        comandaElretec = PelnoDexIntegratorBusiness.NewComandaLoaded(comandaElretecVW.Id, comandaElretecVW.Descricao, comandaElretecVW.Empresa);
                        // The view's attendance may be null, for a comanda with nothing open. That
                        // case is handled by the creation step that follows.
                        atendimentoElretec = comandaElretecVW.Atendimento;
                    }
                    // No attendance was found on any route, so one is created for the company's
                    // consumer client, using the comanda's company.
                    if (atendimentoElretec is null) {
                        EmpresaVO empresaElretec = comandaElretec.Empresa;
                        ClienteVW clienteConsumidorElretec = GetClienteConsumidor(entityManager, empresaElretec);
                        atendimentoElretec = GravarNovoAtendimento(entityManager, empresaElretec, usuarioElretec, clienteConsumidorElretec!, vendedorElretec);
                        // The origin key is stored only when all three sale fields are present.
                        // This is what lets the second route above find this attendance on a later
                        // import.
                        if (atendimentoMesa.VendaId.HasValue && !string.IsNullOrEmpty(atendimentoMesa.NumeroSerie) && atendimentoMesa.DataMovimento.HasValue) {
                            atendimentoElretec.IdOrigemPdv = FormatAtendimentoIdOrigemPdv(atendimentoMesa.VendaId.Value, atendimentoMesa.NumeroSerie, atendimentoMesa.DataMovimento.Value);
                            atendimentoElretec.IdVendaOrigemPdv = atendimentoMesa.VendaId;
                        }
                        // The origin fields and IsPdv are set in memory here. They are persisted
                        // by the partial save of the attendance further down.
                        atendimentoElretec.IsPdv = true;
                    }
                    // Fetches or creates the order record for this attendance
                    // (isGerarSeNaoExistir). Every item saved below is linked to it.
                    AtendimentoMesaPedidoVO atendimentoMesaPedidoElretec = GourmetBusiness.GetAtendimentoMesaPedido(entityManager, atendimentoElretec.Empresa, usuarioElretec, vendedorElretec, atendimentoElretec, pontoVendaElretec, atendimentoItemInclusao.IsPedidoFinalizado, isGerarSeNaoExistir: true)!;
                    // Items are grouped by main product, and -1 is the key for items without one.
                    // For example, items A and B with main product 10 and item C with none give
                    // two groups: [A, B] under 10 and [C] under -1.
                    List<List<AtendimentoMesaItem>> atendimentoMesaItensKit = atendimentoItemInclusao.AtendimentoMesaItens.GroupBy(item => item.ProdutoPrincipalId.GetValueOrDefault(-1)).Select(item => item.ToList()).ToList();
                    foreach (List<AtendimentoMesaItem> atendimentoMesaItemKit in atendimentoMesaItensKit) {
                        AtendimentoKitVO? atendimentoKitElretec = default;
                        // Groups are never empty, so the first item always exists. Its main
                        // product id is null only for the group of items without a main product,
                        // and those items get no kit.
                        double? produtoPrincipalId = atendimentoMesaItemKit.FirstOrDefault()?.ProdutoPrincipalId;
                        if (produtoPrincipalId.HasValue) {
                            ProdutoEmbalagemVO? produtoEmbalagemElretec = PelnoDexIntegratorBusiness.NewProdutoEmbalagemLoaded(produtoPrincipalId);
                            atendimentoKitElretec = new AtendimentoKitVO {
                                Atendimento = atendimentoElretec,
                                ProdutoEmbalagem = produtoEmbalagemElretec
                            };
                            // The kit is saved before its items because each item stores a
                            // reference to it in AtendimentoKit.
                            entityManager.Save(atendimentoKitElretec);
                        }
                        foreach (AtendimentoMesaItem atendimentoMesaItem in atendimentoMesaItemKit) {
                            ProdutoConsultaVW produtoConsultaElretec = new ProdutoConsultaVW();
                            // Loads price-table, cost and wholesale data for the product under the
                            // item's own price table. That data supplies the item fields below
                            // that do not come from the order.
                            produtoConsultaElretec = PelnoDexIntegratorBusiness.GetProdutoConsulta(entityManager, empresaId, atendimentoMesaItem.TabelaPrecoId, atendimentoMesaItem.ProdutoId, ExpressionList.New(new System.Linq.Expressions.Expression<Func<object>>[] { () => produtoConsultaElretec.TabelaPreco.Id, () => produtoConsultaElretec.PrecoCusto, () => produtoConsultaElretec.PrecoAtacado, () => produtoConsultaElretec.QtdeMinimaPrecoAtacado, () => produtoConsultaElretec.ProdutoEmbalagem.Id, () => produtoConsultaElretec.ProdutoEmbalagem.Ean, () => produtoConsultaElretec.ProdutoEmbalagem.Descricao, () => produtoConsultaElretec.ProdutoEmbalagem.PrecoCompra, () => produtoConsultaElretec.ProdutoEmbalagem.Produto.Descricao }));
                            // A product with no row for that price table stops the whole import.
                            // The exception text carries the product id, description, EAN and
                            // price table.
                            if (produtoConsultaElretec is null) {
                                throw new InvalidOperationException($"Produto '{atendimentoMesaItem.ProdutoId}' ({atendimentoMesaItem.ProdutoDescricao} - EAN: {atendimentoMesaItem.ProdutoEan} - Tabela Preço: {atendimentoMesaItem.TabelaPrecoId}) sem informações suficientes (tributos, preços ou estoque) para venda.");
                            }
                            ProdutoEmbalagemVO? produtoEmbalagem = produtoConsultaElretec.ProdutoEmbalagem;
                            AtendimentoItemEstadoEnum estado = atendimentoItemInclusao.IsPedidoFinalizado ? AtendimentoItemEstadoEnum.Valido : AtendimentoItemEstadoEnum.Valido;
                            string descricao = GetVendaItemDescricao(atendimentoMesaItem.ProdutoDescricao, produtoEmbalagem!.Descricao, produtoEmbalagem.Id!.Value);
                            AtendimentoItemVO atendimentoItemElretec = new AtendimentoItemVO();
                            atendimentoItemElretec.Atendimento = atendimentoElretec;
                            atendimentoItemElretec.ProdutoEmbalagem = produtoEmbalagem;
                            atendimentoItemElretec.Ean = produtoEmbalagem.Ean;
                            atendimentoItemElretec.Descricao = descricao;
                            atendimentoItemElretec.DataInclusao = DateTime.Now;
                            atendimentoItemElretec.Quantidade = atendimentoMesaItem.Quantidade;
                            atendimentoItemElretec.PrecoCompra = produtoEmbalagem.PrecoCompra;
                            atendimentoItemElretec.PrecoCusto = produtoConsultaElretec.PrecoCusto;
                            atendimentoItemElretec.PrecoAtacado = produtoConsultaElretec.PrecoAtacado;
                            atendimentoItemElretec.QtdeMinimaPrecoAtacado = produtoConsultaElretec.QtdeMinimaPrecoAtacado;
                            atendimentoItemElretec.IdTabelaPreco = produtoConsultaElretec.TabelaPreco!.Id;
                            // The sale price comes from the order, not from the price table.
                            // Example: unit price 12.50 and quantity 2 give a gross and net total
                            // of 25.00 and a net unit value of 12.50.
                            atendimentoItemElretec.PrecoVenda = atendimentoMesaItem.PrecoUnitario;
                            atendimentoItemElretec.ValorUnitarioBruto = atendimentoItemElretec.PrecoVenda;
                            atendimentoItemElretec.ValorTotalBruto = atendimentoItemElretec.PrecoVenda * atendimentoItemElretec.Quantidade;
                            atendimentoItemElretec.ValorTotalLiquido = atendimentoItemElretec.PrecoVenda * atendimentoItemElretec.Quantidade;
                            atendimentoItemElretec.ValorUnitarioLiquido = atendimentoItemElretec.ValorTotalLiquido / atendimentoItemElretec.Quantidade;
                            atendimentoItemElretec.Vendedor = vendedorElretec;
                            atendimentoItemElretec.PontoVenda = pontoVendaElretec;
                            atendimentoItemElretec.AtendimentoMesaPedido = atendimentoMesaPedidoElretec;
                            atendimentoItemElretec.AtendimentoKit = atendimentoKitElretec;
                            atendimentoItemElretec.Estado = estado;
                            atendimentoItemElretec.Observacao = atendimentoMesaItem.Observacao;
                            // Add-ons change the values per unit. Positive ValorTotal entries add
                            // up to the surcharge, and negative ones, with their sign flipped, add
                            // up to the discount. Example: +3.00, +1.00 and -2.00 with quantity 2
                            // on 12.50 give a surcharge of 4, a discount of 2, a unit value of
                            // 14.50, surcharge and discount totals of 8 and 4, and a line total of
                            // 25 + 8 - 4 = 29.
                            if (atendimentoMesaItem.AtendimentoMesaItemAdicionais?.Count > 0) {
                                decimal acrescimoValor = atendimentoMesaItem.AtendimentoMesaItemAdicionais.Where(x => x.ValorTotal > 0).Sum(x => x.ValorTotal);
                                // Zero-valued add-ons fall into neither sum, but they are still
                                // saved as add-on records below.
                                decimal descontoValor = atendimentoMesaItem.AtendimentoMesaItemAdicionais.Where(x => x.ValorTotal < 0).Sum(x => x.ValorTotal) * -1;
                                atendimentoItemElretec.ValorUnitarioBruto += acrescimoValor - descontoValor;
                                atendimentoItemElretec.ValorUnitarioLiquido += acrescimoValor - descontoValor;
                                atendimentoItemElretec.AcrescimoAdicionalValor = acrescimoValor * atendimentoItemElretec.Quantidade;
                                atendimentoItemElretec.DescontoAdicionalValor = descontoValor * atendimentoItemElretec.Quantidade;
                                atendimentoItemElretec.ValorTotalBruto += atendimentoItemElretec.AcrescimoAdicionalValor - atendimentoItemElretec.DescontoAdicionalValor;
                                atendimentoItemElretec.ValorTotalLiquido += atendimentoItemElretec.AcrescimoAdicionalValor - atendimentoItemElretec.DescontoAdicionalValor;
                                atendimentoItemElretec.HasAdicional = true;
                            }
                            // A partial save that persists only the listed properties. A new item
                            // field must be added to this list, or it will not be written.
                            entityManager.Save(atendimentoItemElretec, ExpressionList.New(new System.Linq.Expressions.Expression<Func<object>>[] { () => atendimentoItemElretec.Atendimento, () => atendimentoItemElretec.ProdutoEmbalagem, () => atendimentoItemElretec.Ean, () => atendimentoItemElretec.Descricao, () => atendimentoItemElretec.DataInclusao, () => atendimentoItemElretec.Quantidade, () => atendimentoItemElretec.PrecoCompra, () => atendimentoItemElretec.PrecoCusto, () => atendimentoItemElretec.PrecoAtacado, () => atendimentoItemElretec.QtdeMinimaPrecoAtacado, () => atendimentoItemElretec.IdTabelaPreco, () => atendimentoItemElretec.PrecoVenda, () => atendimentoItemElretec.ValorUnitarioBruto, () => atendimentoItemElretec.ValorUnitarioLiquido, () => atendimentoItemElretec.ValorTotalBruto, () => atendimentoItemElretec.ValorTotalLiquido, () => atendimentoItemElretec.Vendedor, () => atendimentoItemElretec.PontoVenda, () => atendimentoItemElretec.AtendimentoMesaPedido, () => atendimentoItemElretec.AtendimentoKit, () => atendimentoItemElretec.Estado, () => atendimentoItemElretec.Observacao, () => atendimentoItemElretec.AcrescimoAdicionalValor, () => atendimentoItemElretec.DescontoAdicionalValor, () => atendimentoItemElretec.HasAdicional }));
                            // Add-on records are saved after their item because each one
                            // references the saved AtendimentoItem.
                            if (atendimentoMesaItem.AtendimentoMesaItemAdicionais?.Count > 0) {
                                foreach (AtendimentoMesaItemAdicional atendimentoMesaItemAdicional in atendimentoMesaItem.AtendimentoMesaItemAdicionais) {
                                    ProdutoAdicionalCategoriaItemVO produtoAdicionalCategoriaItemElretec = PelnoDexIntegratorBusiness.NewProdutoAdicionalCategoriaItemLoaded(atendimentoMesaItemAdicional.ProdutoAdicionalCategoriaItemId);
                                    ProdutoEmbalagemVO produtoEmbalagemBaseElretec = PelnoDexIntegratorBusiness.NewProdutoEmbalagemLoaded(atendimentoMesaItemAdicional.ProdutoBaseId);
                                    ProdutoAdicionalCategoriaItemVO produtoAdicionalCategoriaItemModificadorElretec = PelnoDexIntegratorBusiness.NewProdutoAdicionalCategoriaItemLoaded(atendimentoMesaItemAdicional.ProdutoAdicionalCategoriaItemModificadorId);
                                    ProdutoEmbalagemVO produtoEmbalagemModificadorElretec = PelnoDexIntegratorBusiness.NewProdutoEmbalagemLoaded(atendimentoMesaItemAdicional.ProdutoModificadorId);
                                    // Turns the stored numeric add-on type into the enum value
                                    // kept on the record.
                                    ProdutoAdicionalTipoEnum produtoAdicionalTipoElretec = EnumUtils.GetEnumByValue<ProdutoAdicionalTipoEnum>(atendimentoMesaItemAdicional.ProdutoAdicionalTipoId);
                                    AtendimentoItemAdicionalVO atendimentoItemAdicionalElretec = new AtendimentoItemAdicionalVO {
                                        AtendimentoItem = atendimentoItemElretec,
                                        ProdutoAdicionalCategoriaItem = produtoAdicionalCategoriaItemElretec,
                                        ProdutoEmbalagemBase = produtoEmbalagemBaseElretec,
                                        QtdeEmbalagem = atendimentoMesaItemAdicional.QtdeEmbalagem,
                                        ProdutoAdicionalCategoriaItemModificador = produtoAdicionalCategoriaItemModificadorElretec,
                                        ProdutoEmbalagemModificador = produtoEmbalagemModificadorElretec,
                                        QtdeEmbalagemModificador = atendimentoMesaItemAdicional.QtdeEmbalagemModificador,
                                        ProdutoAdicionalTipo = produtoAdicionalTipoElretec,
                                        Quantidade = atendimentoMesaItemAdicional.Quantidade,
                                        Valor = atendimentoMesaItemAdicional.Valor,
                                        ValorTotal = atendimentoMesaItemAdicional.ValorTotal
                                    };
                                    entityManager.Save(atendimentoItemAdicionalElretec);
                                }
                            }
                        }
                    }
                    // The comanda chosen above is written to the attendance here. On the fast-food
                    // route this replaces the comanda the attendance already had.
                    atendimentoElretec.Comanda = comandaElretec;
                    atendimentoElretec.LocalizacaoComanda = localizacaoComandaElretec;
                    // Totals are recomputed only for a finished order, after all of this call's
                    // items have been saved. Otherwise the attendance keeps the totals it was
                    // loaded or created with.
                    if (atendimentoItemInclusao.IsPedidoFinalizado) {
                        atendimentoElretec.ValorTotalBruto = AtendimentoBusiness.GetValorTotalBruto(entityManager, atendimentoElretec);
                        atendimentoElretec.ValorTotalLiquido = AtendimentoBusiness.GetValorTotalLiquido(entityManager, atendimentoElretec);
                    }
                    // This partial save also persists the origin key and IsPdv flag set when the
                    // attendance was created, along with the comanda and location.
                    entityManager.Save(atendimentoElretec, ExpressionList.New(new System.Linq.Expressions.Expression<Func<object>>[] { () => atendimentoElretec.Comanda, () => atendimentoElretec.LocalizacaoComanda, () => atendimentoElretec.ValorTotalBruto, () => atendimentoElretec.ValorTotalLiquido, () => atendimentoElretec.IdOrigemPdv, () => atendimentoElretec.IdVendaOrigemPdv, () => atendimentoElretec.IsPdv }));
                    // A waiting-number call recorded under the same origin key is linked to this
                    // attendance.
                    AtendimentoChamadaSenhaVO? atendimentoChamadaSenha = GetAtendimentoChamada(entityManager, empresaId, atendimentoElretec.IdOrigemPdv);
                    if (atendimentoChamadaSenha is not null) {
                        atendimentoChamadaSenha.Atendimento = atendimentoElretec;
                        entityManager.Save(atendimentoChamadaSenha, ExpressionList.New(new System.Linq.Expressions.Expression<Func<object>>[] { () => atendimentoChamadaSenha.Atendimento }));
                    }
                    // Print jobs are created for the order record only when the incoming order
                    // asks for them.
                    if (atendimentoItemInclusao.IsGerarImpressoes) {
                        GourmetBusiness.GravarImpressaoComanda(entityManager, usuarioElretec, atendimentoMesaPedidoElretec);
                    }
                    // IsEntrega is read from whichever comanda was assigned above. Delivery
                    // comandas have their attendance's billing data removed inside the same
                    // transaction.
                    if (atendimentoElretec.Comanda.IsEntrega) {
                        PelnoDexIntegratorBusiness.ExcluirAtendimentoFaturamento(entityManager, atendimentoElretec);
                    }
                    entityManager.CommitTransaction();
                    // The id is read after commit, so on success the method returns the attendance
                    // the items went into.
                    atendimentoElretecId = atendimentoElretec.Id;
                } catch {
                    entityManager.RollbackTransaction();
                    throw;
                }
            }
            // Reached only after a successful commit, because every failure path rethrows and the
            // early return exits before this point.
            return atendimentoElretecId;
        }
    }
}
