/*
 * Serves the mobile gourmet web service calls by reading the PelnoDex data layer and packing the
 * answers into WsResult objects. Most calls build a QueryCommand or criteria lookup with an
 * explicit column projection and a company filter, and run it inside a using-scoped entity
 * manager. They then map the view or entity rows to DTOs through extension methods and store them
 * compressed in Result, with Count as the number of rows (0 or 1 for single lookups). Overrides
 * that start from the base class result report failures through GetErrorMetodo into Erro, while
 * the rest return ResultComErro. The image calls send bytes only when the client's checksum
 * differs from the server's, and ValidarIngresso is the one call that opens a transaction.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Mobile.Gourmet.Shared.Models.Cadastros.Comanda;
using Veltatec.Mobile.Gourmet.Shared.Models.Cadastros.Empresa;
using Veltatec.Mobile.Gourmet.Shared.Models.Cadastros.PontoVenda;
using Veltatec.Mobile.Gourmet.Shared.Models.Cadastros.Produto;
using Veltatec.Mobile.Gourmet.Shared.Models.Cadastros.Vendedor;
using Veltatec.Mobile.Gourmet.Shared.Models.Operacoes.Atendimento;
using Veltatec.Mobile.Gourmet.Web.Extensions;
using Veltatec.Web.Services.Lib;
using PelnoDex.Business.Cadastros.Cliente;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Atendimento.Mesa;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Evento;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using PelnoDex.Domain.Enums.Atendimento;
using Veltatec.Data.Framework.SqlCommand;

namespace Veltatec.Mobile.Gourmet.Web.Exporter
{
    /// <summary>
    /// Exporter backed by the PelnoDex data layer. Each method opens its own entity manager,
    /// catches every exception and reports it in the WsResult instead of throwing. List and entity
    /// payloads go out through Compress.
    /// </summary>
    public class PelnoDexExporter : Exporter
    {
        /// <summary>
        /// Row cap passed to Max in GetAllProdutos, so a broad search such as a single letter
        /// returns at most 100 products.
        /// </summary>
        public const int MAX_PRODUTO_SEARCH_COUNT = 100;
        /// <summary>
        /// Loads one seller of the company by id, projecting only id, blocked flag, password and
        /// name, and skips sellers whose Senha is null. When a row is found, ValidarUsuarioLogado
        /// runs on the same entity manager before the DTO is compressed. Count is set to 1 whether
        /// or not a seller was found.
        /// </summary>
        public override WsResult GetVendedor(double empresaId, double vendedorId)
        {
            WsResult retorno = new WsResult();
            try
            {
                using (var em = EntityManagerHelper.CreateEntityManager())
                {
                    // The blank instance only serves as the alias that the projection and criteria
                    // lambdas refer to; the lookup result then replaces it.
                    var vendedor = new VendedorVO();

                    vendedor = EntityUtils.GetEntityByCriteria<VendedorVO>(em, vendedor,
                        ExpressionList.New(
                            () => vendedor.Id,
                            () => vendedor.IsBloqueado,
                            () => vendedor.Senha,
                            () => vendedor.PessoaFisica.Pessoa.NomeRazao),
                        DetachedCriteria.New(
                            () => vendedor.Empresa.Id == empresaId,
                            () => vendedor.Id == vendedorId,
                            () => vendedor.Senha != null)
                        );

                    // Validation of the logged user runs only for an existing seller, so an
                    // unknown id or a seller without a password never reaches it.
                    if (vendedor != null)
                    {
                        GourmetBusiness.ValidarUsuarioLogado(em, empresaId, vendedorId);
                    }

                    retorno.Result = this.Compress(vendedor.ToVendedorDto());
                    retorno.Count = 1;
                }
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(GetVendedor), ex);
            }

            return retorno;
        }
        /// <summary>
        /// Lists up to 200 comandas of the company, optionally filtered by searchValue, and stamps
        /// each DTO with the company-level and user-level preference flags that apply to the logged
        /// seller.
        /// </summary>
        public override WsResult GetAllComandas(double empresaId, double vendedorId, string searchValue, bool isSearchMesa = false/*Se true, irá buscar a comanda por LocalizaçãoComanda*/)
        {
            WsResult retorno = new WsResult();
            try
            {
                var result = new List<ComandaDto>();
                using (var em = EntityManagerHelper.CreateEntityManager())
                {
                    // The company object is built from empresaId once and reused by the criteria
                    // and by both preference lookups below.
                    var empresa = EntityUtils.NewLoaded<EmpresaVO>(empresaId);
                    // The logged user is resolved before querying because the user-level
                    // preference below depends on it.
                    var usuarioLogado = GourmetBusiness.GetUsuarioLogado(em, empresaId, vendedorId);
                    var comanda = new ComandaVW();
                    // The projection includes the attendance state, buyer, client and location, so
                    // the list DTO can show who and where without further queries. Max(200) caps
                    // the rows.
                    var query = QueryCommand.Of(em, comanda).Select(
                            () => comanda.Id,
                            () => comanda.Descricao,
                            () => comanda.Numero,
                            () => comanda.IsBloqueado,
                            () => comanda.QtdItens,
                            () => comanda.ValorTotalItens,
                            () => comanda.ValorTotalServicos,
                            () => comanda.IsAberta,
                            () => comanda.Atendimento.Id,
                            () => comanda.Atendimento.Estado,
                            () => comanda.Atendimento.Comprador,
                            () => comanda.Atendimento.Cliente.Id,
                            () => comanda.Atendimento.Cliente.Pessoa.NomeRazao,
                            () => comanda.Atendimento.Cliente.Pessoa.CpfCnpj,
                            () => comanda.Atendimento.LocalizacaoComanda.Id,
                            () => comanda.Atendimento.LocalizacaoComanda.Descricao
                        ).Max(200);

                    var criteria = DetachedCriteria.New(() => comanda.Empresa.Id == empresa.Id);

                    // With an empty searchValue only the company filter applies, so the first 200
                    // comandas of the company are returned.
                    if (!StringUtils.IsEmpty(searchValue))
                    {
                        // The text is parsed once. The numeric value is compared with the Id
                        // fields and the raw text with the Numero fields, so "15" matches comanda
                        // Id 15, Numero "15", location Id 15 or location Numero "15".
                        double searchValueDouble = searchValue.ToTryDouble();
                        if (!isSearchMesa)
                        {
                            criteria.AndDisjunction(
                                    () => comanda.Id == searchValueDouble,
                                    () => comanda.Numero == searchValue,
                                    () => comanda.Atendimento.LocalizacaoComanda.Id == searchValueDouble,
                                    () => comanda.Atendimento.LocalizacaoComanda.Numero == searchValue
                                );
                        }
                        else
                        {
                            // In location mode only the location id is matched, so "15" returns
                            // the comandas whose attendance sits at location 15.
                            criteria.Add(
                                () => comanda.Atendimento.LocalizacaoComanda.Id == searchValueDouble
                                );
                        }
                    }

                    query = query.Where(criteria);

                    var comandas = query.ToList<ComandaVW>();

                    // Both preferences are read once, outside the loop, and the same values are
                    // copied into every DTO because they depend only on the company and the user.
                    var isBloqueadoVendaClienteConsumidorEmpresa = PreferenciaEmpresaComandaBusiness.IsBloqueadoVendaClienteConsumidor(em, empresa);
                    var isPermitidoIdentificarCliente = PreferenciaUsuarioComandaBusiness.IsPermitidoIdentificarCliente(em, empresa, usuarioLogado);

                    foreach (var item in comandas)
                    {
                        var comandaDto = item.ToComandaDto();
                        comandaDto.IsBloqueadoVendaClienteConsumidor = isBloqueadoVendaClienteConsumidorEmpresa;
                        comandaDto.IsPermitidoIdentificarCliente = isPermitidoIdentificarCliente;
                        result.Add(comandaDto);
                    }

                    retorno.Result = this.Compress(result);
                    retorno.Count = result.Count;
                }
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(GetAllComandas), ex);
            }

            return retorno;
        }
        /// <summary>
        /// Loads one comanda of the company and marks it as open only when the calling seller has
        /// an unsent, uncancelled order draft in its attendance.
        /// </summary>
        public override WsResult GetComanda(double empresaId, double comandaId, double vendedorId)
        {
            WsResult retorno = new WsResult();
            try
            {
                // Stays null with Count 0 when the comanda does not exist or has no attendance,
                // and is compressed as null in that case.
                ComandaDto element = null;
                int count = 0;

                using (var em = EntityManagerHelper.CreateEntityManager())
                {
                    var comanda = new ComandaVW();
                    var query = QueryCommand.Of(em, comanda).Select(
                            () => comanda.Id,
                            () => comanda.Descricao,
                            () => comanda.Numero,
                            () => comanda.IsBloqueado,
                            () => comanda.QtdItens,
                            () => comanda.ValorTotalItens,
                            () => comanda.ValorTotalServicos,
                            () => comanda.IsAberta,
                            () => comanda.Atendimento.DataHora,
                            () => comanda.Atendimento.Hora,
                            () => comanda.Atendimento.Id,
                            () => comanda.Atendimento.LocalizacaoComanda.Id,
                            () => comanda.Atendimento.LocalizacaoComanda.Descricao,
                            () => comanda.Atendimento.Comprador,
                            () => comanda.Atendimento.Estado
                         ).Where(DetachedCriteria.New(
                            () => comanda.Empresa.Id == empresaId,
                            () => comanda.Id == comandaId
                         ));
                    // The company and id filters identify at most one row, so FirstOrDefault
                    // yields that row or null.
                    comanda = query.ToList<ComandaVW>().FirstOrDefault();
                    // A comanda without an attendance has no orders to check, so it is reported as
                    // not found.
                    if (comanda?.Atendimento != null)
                    {
                        var atendimentoMesaPedido = new AtendimentoMesaPedidoVO();
                        // Searches for a pending order of this seller: same company and
                        // attendance, not yet sent and not cancelled. Only the id is projected
                        // because existence alone is used.
                        atendimentoMesaPedido = EntityUtils.GetEntityByCriteria<AtendimentoMesaPedidoVO>(em, atendimentoMesaPedido,
                            ExpressionList.New(
                                () => atendimentoMesaPedido.Id
                            ),
                            DetachedCriteria.New(
                                () => atendimentoMesaPedido.Atendimento.Empresa.Id == empresaId,
                                () => atendimentoMesaPedido.Atendimento.Id == comanda.Atendimento.Id,
                                () => atendimentoMesaPedido.Vendedor.Id == vendedorId,
                                () => atendimentoMesaPedido.IsEnviado == false,
                                () => atendimentoMesaPedido.IsCancelado == false
                            )
                        );
                        element = comanda.ToComandaDto();
                        // The view's IsAberta value is overwritten here. The result is true only
                        // when the pending order above exists, regardless of the comanda's own
                        // open state.
                        element.IsAberta = atendimentoMesaPedido != null;
                        count = 1;
                    }
                }

                retorno.Result = this.Compress(element);
                retorno.Count = count;
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(GetComanda), ex);
            }

            return retorno;
        }
        /// <summary>
        /// Searches the company's unblocked comandas by a free-text parameter, attaches client
        /// photos and returns every match, with no row cap.
        /// </summary>
        public override WsResult GetComandaBloqueio(double empresaId, double vendedorId, string parametroPesquisa)
        {
            WsResult retorno = new WsResult();
            try
            {
                var result = new List<ComandaDto>();

                using (var em = EntityManagerHelper.CreateEntityManager())
                {
                    var comanda = new ComandaVW();
                    var query = QueryCommand.Of(em, comanda).Select
                    (
                        () => comanda.Id,
                        () => comanda.Descricao,
                        () => comanda.ValorTotalItens,
                        () => comanda.ValorTotalServicos,
                        () => comanda.Atendimento.Hora,
                        () => comanda.IsBloqueado,
                        () => comanda.Cliente.Fone.Fone,
                        () => comanda.Atendimento.Cliente.Pessoa.NomeRazao,
                        () => comanda.Atendimento.Cliente.Pessoa.CpfCnpj
                    );

                    var criteriaWhere = DetachedCriteria.New(() => comanda.Empresa.Id == empresaId);
                    // Blocked comandas are always excluded, whatever the search parameter is.
                    criteriaWhere.Add(() => comanda.IsBloqueado == false);

                    // An 11-character parameter is matched exactly against the client's CpfCnpj. A
                    // null parameter throws here and ends in ResultComErro.
                    if (parametroPesquisa.Length == 11)
                    {
                        criteriaWhere.Add(() => comanda.Atendimento.Cliente.Pessoa.CpfCnpj == parametroPesquisa);
                    }
                    else if (parametroPesquisa.ToTryDouble() != 0D && parametroPesquisa.Length <= 4)
                    {
                        // Short numeric text of up to 4 characters with a nonzero parsed value is
                        // matched as a comanda id. For example, "123" gives Id == 123, while
                        // "12345" falls through to the text search.
                        criteriaWhere.Add(() => comanda.Id == parametroPesquisa.ToTryDouble());
                    }
                    else
                    {
                        // Any other text is matched anywhere in the client name or the phone, so
                        // "ana" finds "Mariana" and "987" finds a phone containing those digits.
                        criteriaWhere.Add(
                            Restrictions.Disjunction()
                                .Add(
                                    Restrictions.Conjunction().Add(
                                        () => comanda.Atendimento.Cliente.Pessoa.NomeRazao.IsLike(parametroPesquisa, MatchMode.Anywhere)
                                    )
                                )
                                .Add(
                                    Restrictions.Conjunction().Add(
                                        () => comanda.Cliente.Fone.Fone.IsLike(parametroPesquisa, MatchMode.Anywhere)
                                    )
                                )
                        );
                    }

                    query.Where(criteriaWhere);

                    var items = query.ToList<ComandaVW>();

                    // Photos are loaded in one call for the whole list, and only when rows exist,
                    // which avoids a lookup for an empty result.
                    if (items.Count > 0)
                    {
                        GourmetBusiness.SetFotoCliente(em, items);
                    }

                    foreach (var item in items)
                    {
                        result.Add(item.ToComandaDto());
                    }
                }

                retorno.Result = this.Compress(result);
                retorno.Count = result.Count;
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(GetComandaBloqueio), ex);
            }

            return retorno;
        }
        /// <summary>
        /// Checks that a comanda of the company exists. When it does, the method returns its
        /// summary with the same two preference flags that GetAllComandas sets, so the app can
        /// decide whether a sale may proceed.
        /// </summary>
        public override WsResult ValidaComanda(double empresaId, double comandaId, double vendedorId)
        {
            WsResult retorno = new WsResult();
            try
            {
                ComandaDto element = null;
                int count = 0;

                using (var em = EntityManagerHelper.CreateEntityManager())
                {
                    var empresa = EntityUtils.NewLoaded<EmpresaVO>(empresaId);
                    var usuarioLogado = GourmetBusiness.GetUsuarioLogado(em, empresaId, vendedorId);

                    ComandaVW comanda = new ComandaVW();
                    // Only identification, client, blocked flag and totals are projected. Max(1)
                    // limits the query to the single row that the id filter can match.
                    var query = QueryCommand.Of(em, comanda).Select(
                        () => comanda.Id,
                        () => comanda.Descricao,
                        () => comanda.Atendimento.Cliente.Pessoa.NomeRazao,
                        () => comanda.Atendimento.Cliente.Id,
                        () => comanda.IsBloqueado,
                        () => comanda.ValorTotalItens,
                        () => comanda.ValorTotalServicos
                    ).Where(DetachedCriteria.New(
                        () => comanda.Empresa.Id == empresaId,
                        () => comanda.Id == comandaId
                    )).Max(1);
                    comanda = query.ToList<ComandaVW>().FirstOrDefault();

                    if (comanda != null)
                    {
                        element = comanda.ToComandaDto();
                        element.IsBloqueadoVendaClienteConsumidor = PreferenciaEmpresaComandaBusiness.IsBloqueadoVendaClienteConsumidor(em, empresa);
                        // The user-level flag needs the user resolved earlier from vendedorId. The
                        // company-level flag needs only the company.
                        element.IsPermitidoIdentificarCliente = PreferenciaUsuarioComandaBusiness.IsPermitidoIdentificarCliente(em, empresa, usuarioLogado);
                        count = 1;
                    }
                }

                retorno.Result = this.Compress(element);
                retorno.Count = count;
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(ValidaComanda), ex);
            }

            return retorno;
        }
        /// <summary>
        /// Returns the open attendance items of a comanda in Result, newest first and optionally
        /// paged. Their add-ons go in ResultExtra. Items in sent orders are visible to every
        /// seller, while items in unsent orders are visible only to the seller who owns the order.
        /// </summary>
        public override WsResult GetComandaItens(double empresaId, double comandaId, double vendedorId, int? skip = null, int? max = null)
        {
            WsResult retorno = new WsResult();
            try
            {
                using (var em = EntityManagerHelper.CreateEntityManager())
                {
                    ComandaVW comanda = new ComandaVW();
                    // Only the attendance id is projected, because it is the one value the item
                    // queries below need from the comanda.
                    var query = QueryCommand.Of(em, comanda).Select(
                        () => comanda.Atendimento.Id
                    ).Where(DetachedCriteria.New(
                        () => comanda.Id == comandaId,
                        () => comanda.Empresa.Id == empresaId
                    )).Max(1);
                    comanda = query.ToList<ComandaVW>().FirstOrDefault();

                    // The empty defaults make a missing comanda or attendance return empty lists
                    // with Count 0 instead of failing.
                    IList<AtendimentoItemVO> atendimentoItens = new List<AtendimentoItemVO>();
                    IList<AtendimentoItemAdicionalVO> atendimentosItensAdicionais = new List<AtendimentoItemAdicionalVO>();
                    if (comanda?.Atendimento != null)
                    {
                        var atendimentoItem = new AtendimentoItemVO();
                        // The filters keep items of this attendance and company, require the
                        // attendance to be open, require the item to belong to an order and
                        // exclude cancelled items. The disjunction then admits sent orders, or
                        // unsent orders of the calling seller.
                        var queryAtendimentoItem = QueryCommand.Of(em, atendimentoItem).Select(
                                () => atendimentoItem.Id,
                                () => atendimentoItem.Descricao,
                                () => atendimentoItem.Estado,
                                () => atendimentoItem.Quantidade,
                                () => atendimentoItem.ValorUnitarioLiquido,
                                () => atendimentoItem.ValorTotalLiquido,
                                () => atendimentoItem.AtendimentoMesaPedido.IsEnviado,
                                () => atendimentoItem.AtendimentoMesaPedido.DataCriacao,
                                () => atendimentoItem.AtendimentoMesaPedido.DataEnvio,
                                () => atendimentoItem.AtendimentoMesaPedido.IsCancelado,
                                () => atendimentoItem.ProdutoEmbalagem.Id,
                                () => atendimentoItem.ProdutoEmbalagem.Produto.PermiteQtdFracionadaNaVenda,
                                () => atendimentoItem.ProdutoEmbalagem.ProdutoAdicionalCategoria.Id
                        ).Where(DetachedCriteria.New(
                            () => atendimentoItem.Atendimento.Id == comanda.Atendimento.Id,
                            () => atendimentoItem.Atendimento.Empresa.Id == empresaId,
                            () => atendimentoItem.Atendimento.Estado == AtendimentoEstadoEnum.Aberto,
                            () => atendimentoItem.AtendimentoMesaPedido.Id != default(double?),
                            () => atendimentoItem.Estado != AtendimentoItemEstadoEnum.Cancelado
                        ).Add(
                            Restrictions.Disjunction()
                                .Add(
                                    Restrictions.Conjunction().Add(
                                        () => atendimentoItem.AtendimentoMesaPedido.IsEnviado == true
                                    )
                                )
                                .Add(
                                    Restrictions.Conjunction().Add(
                                        () => atendimentoItem.AtendimentoMesaPedido.IsEnviado == false,
                                        () => atendimentoItem.AtendimentoMesaPedido.Vendedor.Id == vendedorId
                                    )
                                )
                        )).OrderBy(OrderByDesc.New(() => atendimentoItem.Id));

                        // Skip and max apply only when they are positive. A null nullable compares
                        // false, so null or 0 leaves the query unpaged: skip 20 with max 10
                        // returns the items ranked 21 to 30 by descending Id.
                        if (skip > 0)
                        {
                            queryAtendimentoItem = queryAtendimentoItem.Skip(skip.ToInteger());
                        }
                        if (max > 0)
                        {
                            queryAtendimentoItem = queryAtendimentoItem.Max(max.ToInteger());
                        }

                        // The add-on query repeats the item filters through the AtendimentoItem
                        // path but is never paged. It returns add-ons of every visible item,
                        // ordered by ascending Id, so on a paged call some add-ons belong to items
                        // outside the returned page.
                        var atendimentoItemAdicional = new AtendimentoItemAdicionalVO();
                        // Each add-on carries two category-item paths, the item itself and its
                        // modifier, each down to the additional product and its base package. The
                        // client pairs add-ons with items through AtendimentoItem.Id.
                        var queryAtendimentoItemAdicional = QueryCommand.Of(em, atendimentoItemAdicional).Select(
                                () => atendimentoItemAdicional.Id,
                                () => atendimentoItemAdicional.AtendimentoItem.Id,
                                () => atendimentoItemAdicional.Quantidade,
                                () => atendimentoItemAdicional.Valor,
                                () => atendimentoItemAdicional.ValorTotal,
                                () => atendimentoItemAdicional.ProdutoAdicionalTipo,
                                () => atendimentoItemAdicional.QtdeEmbalagem,
                                () => atendimentoItemAdicional.QtdeEmbalagemModificador
                                ,
                                () => atendimentoItemAdicional.ProdutoAdicionalCategoriaItem.Id,
                                () => atendimentoItemAdicional.ProdutoAdicionalCategoriaItem.ProdutoAdicional.Id,
                                () => atendimentoItemAdicional.ProdutoAdicionalCategoriaItem.ProdutoAdicional.Descricao,
                                () => atendimentoItemAdicional.ProdutoAdicionalCategoriaItem.ProdutoAdicional.ProdutoEmbalagemBase.Id,
                                () => atendimentoItemAdicional.ProdutoAdicionalCategoriaItem.ProdutoAdicional.ProdutoEmbalagemBase.Descricao
                                ,
                                () => atendimentoItemAdicional.ProdutoAdicionalCategoriaItemModificador.Id,
                                () => atendimentoItemAdicional.ProdutoAdicionalCategoriaItemModificador.ProdutoAdicional.Id,
                                () => atendimentoItemAdicional.ProdutoAdicionalCategoriaItemModificador.ProdutoAdicional.Descricao,
                                () => atendimentoItemAdicional.ProdutoAdicionalCategoriaItemModificador.ProdutoAdicional.ProdutoEmbalagemBase.Id,
                                () => atendimentoItemAdicional.ProdutoAdicionalCategoriaItemModificador.ProdutoAdicional.ProdutoEmbalagemBase.Descricao
                        ).Where(DetachedCriteria.New(
                            () => atendimentoItemAdicional.AtendimentoItem.Atendimento.Id == comanda.Atendimento.Id,
                            () => atendimentoItemAdicional.AtendimentoItem.Atendimento.Empresa.Id == empresaId,
                            () => atendimentoItemAdicional.AtendimentoItem.Estado != AtendimentoItemEstadoEnum.Cancelado,
                            () => atendimentoItemAdicional.AtendimentoItem.Atendimento.Estado == AtendimentoEstadoEnum.Aberto,
                            () => atendimentoItemAdicional.AtendimentoItem.AtendimentoMesaPedido.Id != default(double?)
                        ).Add(
                            Restrictions.Disjunction()
                                .Add(
                                    Restrictions.Conjunction().Add(
                                        () => atendimentoItemAdicional.AtendimentoItem.AtendimentoMesaPedido.IsEnviado == true
                                    )
                                )
                                .Add(
                                    Restrictions.Conjunction().Add(
                                        () => atendimentoItemAdicional.AtendimentoItem.AtendimentoMesaPedido.IsEnviado == false,
                                        () => atendimentoItemAdicional.AtendimentoItem.AtendimentoMesaPedido.Vendedor.Id == vendedorId
                                    )
                                )
                        )
                        ).OrderBy(OrderBy.New(() => atendimentoItemAdicional.Id));

                        // Both queries run only after their criteria and paging are fully set, and
                        // both run inside the same entity manager scope.
                        atendimentoItens = queryAtendimentoItem.ToList<AtendimentoItemVO>();
                        atendimentosItensAdicionais = queryAtendimentoItemAdicional.ToList<AtendimentoItemAdicionalVO>();
                    }

                    var atendimentoItensDto = atendimentoItens.ToAtendimentoItemDtoList();
                    var atendimentosItensAdicionaisDto = atendimentosItensAdicionais.ToAtendimentoItemAdicionalDtoList();

                    retorno.Result = this.Compress(atendimentoItensDto);
                    retorno.ResultExtra = this.Compress(atendimentosItensAdicionaisDto);
                    // Count reflects only the main items on the page, not the number of add-ons
                    // sent in ResultExtra.
                    retorno.Count = atendimentoItens.Count;
                }
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(GetComandaItens), ex);
            }

            return retorno;
        }
        /// <summary>
        /// Lists every product group with its image checksum, highest id first, with no company
        /// filter and no row cap. The client can compare the checksums before calling
        /// GetImagemProdutoGrupo.
        /// </summary>
        public override WsResult GetProdutoGrupos()
        {
            WsResult retorno = new WsResult();
            try
            {
                IList<ProdutoGrupoDto> items;
                using (var em = EntityManagerHelper.CreateEntityManager())
                {
                    var produtoGrupoVW = new ProdutoGrupoVW();
                    var query = QueryCommand.Of(em, produtoGrupoVW).Select(
                               () => produtoGrupoVW.Id,
                               () => produtoGrupoVW.Descricao,
                               () => produtoGrupoVW.ArquivoUpload.Checksum
                            ).OrderBy(OrderByDesc.New(() => produtoGrupoVW.Id));

                    items = query.ToList<ProdutoGrupoVW>().ToProdutoGrupoDtoList();
                }

                retorno.Result = this.Compress(items);
                retorno.Count = items.Count;
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(GetProdutoGrupos), ex);
            }

            return retorno;
        }
        /// <summary>
        /// Sends a group image only when the server checksum differs from the one the client holds,
        /// and returns the new checksum in Extra so the client can store it.
        /// </summary>
        public override WsResult GetImagemProdutoGrupo(double empresaId, double grupoId, string checksum, string serverPath)
        {
            WsResult retorno = new WsResult();

            try
            {
                var checksumServer = GourmetBusiness.ProdutoGrupoVerificarChecksum(grupoId);

                // An equal checksum or no server checksum returns the empty WsResult: Result null
                // and Count at its default. This tells the client to keep its cached image or that
                // none exists.
                if (checksumServer == checksum || string.IsNullOrEmpty(checksumServer))
                {
                    return retorno;
                }

                // The image location is derived from the current request URL, so this call depends
                // on an active HTTP request.
                var imagemItem = ImagemUtils.GetImagemItem(HttpContext.Current.Request.Url, grupoId, ImageConfigEnum.GrupoGourmet);

                if (!string.IsNullOrEmpty(imagemItem))
                {
                    retorno.Result = GourmetBusiness.GetImage(imagemItem);
                    retorno.Count = 1;
                    // Extra carries the server checksum only when an image is actually sent, which
                    // lets the client refresh its cached value together with the bytes.
                    retorno.Extra = checksumServer;
                }
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(GetImagemProdutoGrupo), ex);
            }

            return retorno;
        }
        /// <summary>
        /// Searches the company's products by description, optionally by id and by reference, and
        /// restricts them to one group when grupoId is nonzero. At most MAX_PRODUTO_SEARCH_COUNT
        /// rows are returned.
        /// </summary>
        public override WsResult GetAllProdutos(double empresaId, double grupoId, string searchValue)
        {
            WsResult retorno = new WsResult();
            try
            {
                IList<ProdutoDto> items;
                using (var em = EntityManagerHelper.CreateEntityManager())
                {
                    var produtoVW = new ProdutoConsultaGourmetVW();
                    var query = QueryCommand.Of(em, produtoVW).Select(
                               () => produtoVW.Id,
                               () => produtoVW.Produto,
                               () => produtoVW.Unidade,
                               () => produtoVW.Descricao,
                               () => produtoVW.PrecoVenda,
                               () => produtoVW.EstoqueAtual,
                               () => produtoVW.Grupo,
                               () => produtoVW.Arquivo.Checksum,
                               () => produtoVW.PermiteQtdFracionadaNaVenda,
                               () => produtoVW.ProdutoAdicionalCategoria
                            ).Max(MAX_PRODUTO_SEARCH_COUNT);

                    var criteria = DetachedCriteria.New(() => produtoVW.Empresa == empresaId);
                    if (!StringUtils.IsEmpty(searchValue))
                    {
                        // The disjunction is created here and kept in a variable so the reference
                        // search below can add more alternatives to the same OR group.
                        Disjunction or = Restrictions.Disjunction();
                        List<System.Linq.Expressions.Expression<Func<bool>>> expressions = new List<System.Linq.Expressions.Expression<Func<bool>>>();
                        // The description is always matched anywhere in the text, so "cafe" also
                        // finds "cafe com leite".
                        expressions.Add(() => produtoVW.Descricao.IsLike(searchValue, MatchMode.Anywhere));

                        // A numeric search adds an exact id match. For example, "12" matches
                        // product id 12 or any description containing "12".
                        var isIdProduto = double.TryParse(searchValue, out var doubleSearchValue);
                        if (isIdProduto)
                        {
                            expressions.Add(() => produtoVW.Id == doubleSearchValue);
                        }

                        // By passing the disjunction by reference, the OR group stays reachable
                        // after it has been joined to the criteria.
                        criteria.AndDisjunction(ref or, expressions.ToArray());

                        var empresa = EntityUtils.NewLoaded<EmpresaVO>(empresaId);
                        // Reference matching depends on a company stock preference and is added
                        // into the same OR group only when that preference is enabled.
                        var isUtilizaReferenciaBusca = PreferenciaEmpresaEstoqueBusiness.IsUtilizaReferenciaBusca(em, empresa);
                        if (isUtilizaReferenciaBusca)
                        {
                            ProdutoBusiness.ProdutoConsultaGourmet_CriteriaAddReferencia(em, produtoVW, criteria, or, searchValue);
                        }
                    }

                    // A grupoId of 0 means all groups. Any other value adds an AND filter on top
                    // of the search.
                    if (grupoId != 0)
                    {
                        criteria.Add(() => produtoVW.Grupo == grupoId);
                    }

                    query = query.Where(criteria);
                    items = query.ToList<ProdutoConsultaGourmetVW>().ToProdutoDtoList();
                }

                retorno.Result = this.Compress(items);
                retorno.Count = items.Count;
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(GetAllProdutos), ex);
            }

            return retorno;
        }
        /// <summary>
        /// Loads one product of the company by id with the same columns as the product search. When
        /// it is missing, a null element is compressed and Count is 0.
        /// </summary>
        public override WsResult GetProduto(double empresaId, double produtoId)
        {
            WsResult retorno = new WsResult();
            try
            {
                ProdutoDto element = null;
                int count = 0;

                using (var em = EntityManagerHelper.CreateEntityManager())
                {
                    var produtoVW = new ProdutoConsultaGourmetVW();
                    var query = QueryCommand.Of(em, produtoVW).Select(
                               () => produtoVW.Id,
                               () => produtoVW.Produto,
                               () => produtoVW.Descricao,
                               () => produtoVW.Unidade,
                               () => produtoVW.Grupo,
                               () => produtoVW.PrecoVenda,
                               () => produtoVW.EstoqueAtual,
                               () => produtoVW.Arquivo.Checksum,
                               () => produtoVW.PermiteQtdFracionadaNaVenda,
                               () => produtoVW.ProdutoAdicionalCategoria
                            ).Where(DetachedCriteria.New(() => produtoVW.Empresa == empresaId,
                                 () => produtoVW.Id == produtoId
                             )).Max(1);

                    produtoVW = query.ToList<ProdutoConsultaGourmetVW>().FirstOrDefault();
                    if (produtoVW != null)
                    {
                        element = produtoVW.ToProdutoDto();
                        count = 1;
                    }
                }

                retorno.Result = this.Compress(element);
                retorno.Count = count;
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(GetProduto), ex);
            }

            return retorno;
        }
        /// <summary>
        /// Same checksum handshake as GetImagemProdutoGrupo, applied to a product image: bytes and
        /// the new checksum go out only when the server checksum is non-empty and differs from the
        /// client's.
        /// </summary>
        public override WsResult GetImagemProduto(double empresaId, double produtoId, string checksum, string serverPath)
        {
            WsResult retorno = new WsResult();

            try
            {
                var checksumServer = GourmetBusiness.ProdutoVerificarChecksum(produtoId);

                if (checksumServer == checksum || string.IsNullOrEmpty(checksumServer))
                {
                    // Matching or missing checksums leave Result null and Count at its default,
                    // which tells the client that no download is needed.
                    return retorno;
                }

                var imagemItem = ImagemUtils.GetImagemItem(HttpContext.Current.Request.Url, produtoId, ImageConfigEnum.ProdutoGourmet);

                if (!string.IsNullOrEmpty(imagemItem))
                {
                    retorno.Result = GourmetBusiness.GetImage(imagemItem);
                    retorno.Count = 1;
                    retorno.Extra = checksumServer;
                }
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(GetImagemProduto), ex);
            }

            return retorno;
        }

        /// <summary>
        /// Returns the items of an add-on category, mapped to DTOs and compressed, with Count as
        /// the number of items. The lookup uses only the category id.
        /// </summary>
        public override WsResult GetProdutoAdicionalCategoriaEmbalagemList(double empresaId, double produtoAdicionalCategoriaId)
        {
            WsResult retorno = new WsResult();
            
            try
            {
                var produtoAdicionalCategoriaEmbalagemList = GourmetBusiness.GetProdutoAdicionalCategoriaEmbalagemList(produtoAdicionalCategoriaId).ToProdutoAdicionalCategoriaItemDtoList();

                retorno.Result = this.Compress(produtoAdicionalCategoriaEmbalagemList);
                retorno.Count = produtoAdicionalCategoriaEmbalagemList.Count;
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(GetProdutoAdicionalCategoriaEmbalagemList), ex);
            }

            return retorno;
        }

        /// <summary>
        /// Starts from the base class result and fills Result with the client's unzipped image
        /// bytes, or leaves it null when the client has no image.
        /// </summary>
        public override WsResult GetImagemCliente(double empresaId, double clienteId)
        {
            WsResult retorno = base.GetImagemCliente(empresaId, clienteId);
            try
            {
                // Para Web Services antigos, esse retorno era da forma antiga, ou seja, false
                // para manter a compatibilidade, foi trocado por Result = null para versão antiga do App de Mesas
                retorno.Result = null;

                // The stored image is zipped, so the bytes are unzipped before being sent. A null
                // return means no image and leaves Result null.
                byte[] clienteImagem = GourmetBusiness.GetImagemCliente(clienteId);
                if (clienteImagem != null)
                {
                    retorno.Result = clienteImagem.UnZipToBytes();
                }
            }
            catch (Exception e)
            {
                // Unlike the methods that use ResultComErro, this path keeps the base result and
                // only sets Erro, so Result stays null.
                retorno.Erro = GetErrorMetodo("GetImagemCliente", e.Message);
            }

            return retorno;
        }
        /// <summary>
        /// Loads the company's id and name. Count is 1 when the company exists, and otherwise 0
        /// with a compressed null element.
        /// </summary>
        public override WsResult GetEmpresa(double empresaId)
        {
            WsResult retorno = new WsResult();
            try
            {
                EmpresaDto element = null;
                int count = 0;

                using (var em = EntityManagerHelper.CreateEntityManager())
                {
                    var empresa = new EmpresaVO();
                    var query = QueryCommand.Of(em, empresa).Select(
                                () => empresa.Id,
                                () => empresa.PessoaJuridica.Pessoa.NomeRazao
                            ).Where(DetachedCriteria.New(
                                () => empresa.Id == empresaId
                            )).Max(1);
                    empresa = query.ToList<EmpresaVO>().FirstOrDefault();

                    if (empresa != null)
                    {
                        element = empresa.ToEmpresaDto();
                        count = 1;
                    }
                }

                retorno.Result = this.Compress(element);
                retorno.Count = count;
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(GetEmpresa), ex);
            }

            return retorno;
        }
        /// <summary>
        /// Loads a point of sale's id and description by id alone, with no company filter. A
        /// missing row yields a null element and Count 0.
        /// </summary>
        public override WsResult GetPontoVenda(double pontoVendaId)
        {
            WsResult retorno = new WsResult();
            try
            {
                PontoVendaDto element = null;
                int count = 0;

                using (var em = EntityManagerHelper.CreateEntityManager())
                {
                    var pontoVenda = new PontoVendaVO();
                    var query = QueryCommand.Of(em, pontoVenda).Select(
                               () => pontoVenda.Id,
                               () => pontoVenda.Descricao
                            ).Where(DetachedCriteria.New(
                                () => pontoVenda.Id == pontoVendaId
                            )).Max(1);
                    pontoVenda = query.ToList<PontoVendaVO>().FirstOrDefault();

                    if (pontoVenda != null)
                    {
                        element = pontoVenda.ToPontoVendaDto();
                        count = 1;
                    }
                }

                retorno.Result = this.Compress(element);
                retorno.Count = count;
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(GetPontoVenda), ex);
            }

            return retorno;
        }
        /// <summary>
        /// Finds clients whose CpfCnpj equals the trimmed cpf exactly, so a value with surrounding
        /// spaces still matches. The matching ClienteVO rows are compressed as they are, without a
        /// DTO mapping.
        /// </summary>
        public override WsResult GetClientePorCpf(string cpf)
        {
            WsResult retorno = base.GetClientePorCpf(cpf);
            try
            {
                var element = new ClienteVO();
                using (var em = EntityManagerHelper.CreateEntityManager())
                {
                    var query = QueryCommand.Of(em, element).Select(
                             () => element.Id,
                             () => element.Pessoa.NomeRazao,
                             () => element.Pessoa.CpfCnpj
                        ).Where(DetachedCriteria.New(() => element.Pessoa.CpfCnpj == cpf.Trim()));

                    // Every matching row is returned with no cap, and Count equals the number of
                    // matches, which can be 0.
                    var result = query.ToList<ClienteVO>();
                    retorno.Count = result.Count;
                    retorno.Result = this.Compress(result);
                }
            }
            catch (Exception ex)
            {
                // A null cpf fails at Trim and lands here, setting Erro on the base result.
                retorno.Erro = GetErrorMetodo("GetClientePorCPF", ex.Message);
            }

            return retorno;
        }

        /// <summary>
        /// Builds a dictionary of four boolean permissions for the logged seller and returns it
        /// compressed. The string keys are what the client reads, so renaming one changes the
        /// contract.
        /// </summary>
        public override WsResult GetPreferenciasUsuario(double empresaId, double vendedorId)
        {
            WsResult retorno = base.GetPreferenciasUsuario(empresaId, vendedorId);
            try
            {
                // Only the id is set on this company object, which is enough for the preference
                // lookups that receive it.
                EmpresaVO empresa = new EmpresaVO();
                empresa.SetEntityId(empresaId);
                using (var em = EntityManagerHelper.CreateEntityManager())
                {
                    // Three flags are user-level and need the resolved user.
                    // PedirLocalizacaoAoAbrirComanda is company-level and ignores the user.
                    UsuarioVO usuario = GourmetBusiness.GetUsuarioLogado(em, empresaId, vendedorId);
                    Dictionary<string, bool> preferencias = new Dictionary<string, bool>
                    {
                        ["AcessarMapaMesa"] = PreferenciaUsuarioComandaBusiness.IsPermitidoAcessarMapaComanda(em, empresa, usuario),
                        ["AcessarValidacaoIngresso"] = PreferenciaUsuarioComandaBusiness.IsPermitidoAcessarValidacaoIngressos(em, empresa, usuario),
                        ["GourmetHabilitarVendaRapida"] = PreferenciaUsuarioComandaBusiness.IsGourmetHabilitarVendaRapida(em, empresa, usuario),
                        ["PedirLocalizacaoAoAbrirComanda"] = PreferenciaEmpresaComandaBusiness.IsPedirLocalizacaoAoAbrirComanda(em, empresa)
                    };

                    retorno.Result = this.Compress(preferencias);
                }
            }
            catch (Exception ex)
            {
                retorno.Erro = GetErrorMetodo(nameof(GetPreferenciasUsuario), ex.Message);
            }

            return retorno;
        }
        /// <summary>
        /// Validates a ticket by barcode and reports the outcome in Count: 2 when the barcode is
        /// unknown, 0 when this call records the validation, 1 when it was already validated.
        /// </summary>
        public override WsResult ValidarIngresso(double empresaId, double vendedorId, string ean)
        {
            WsResult retorno = base.ValidarIngresso(empresaId, vendedorId, ean);
            using (var em = EntityManagerHelper.CreateEntityManager())
            {
                try
                {
                    // The transaction is opened before the lookup, but only the branch that
                    // records a validation commits it.
                    em.BeginTransaction();
                    EventoIngressoValidacaoVO ingressoValidacao = new EventoIngressoValidacaoVO();
                    ingressoValidacao = EntityUtils.GetEntityByCriteria<EventoIngressoValidacaoVO>(em, ingressoValidacao,
                            ExpressionList.New(
                                () => ingressoValidacao.Id,
                                () => ingressoValidacao.DataHoraValidacao
                            ), DetachedCriteria.New(
                                () => ingressoValidacao.CodigoBarras == ean
                        ));
                    // An unknown barcode leaves nothing to write, so Count 2 is returned without a
                    // commit.
                    if (ingressoValidacao == null)
                    {
                        retorno.Count = 2;
                    }
                    else if (!ingressoValidacao.DataHoraValidacao.HasValue)
                    {
                        // The validation time is recorded with the logged user and then committed,
                        // so a second call with the same barcode falls into the already-validated
                        // branch.
                        GourmetBusiness.SetDataHoraValidacao(em, ingressoValidacao, GourmetBusiness.GetUsuarioLogado(em, empresaId, vendedorId));
                        em.CommitTransaction();
                        retorno.Count = 0;
                    }
                    else
                    {
                        retorno.Count = 1;
                    }
                }
                catch (Exception ex)
                {
                    // On failure Erro is set and Count keeps whatever value the base result or an
                    // earlier branch gave it.
                    retorno.Erro = GetErrorMetodo(nameof(ValidarIngresso), ex.Message);
                }
            }
            return retorno;
        }
        /// <summary>
        /// Formats the error text stored in Erro. For example, ("GetClientePorCPF", "timeout")
        /// gives "WS (GetClientePorCPF)." followed by a newline and "timeout".
        /// </summary>
        protected string GetErrorMetodo(string methodName, string message)
        {
            return $"WS ({methodName}).\n{message}";
        }
        /// <summary>
        /// Overload that takes the exception and formats only its Message through the string
        /// overload, so the stack trace and inner exceptions are left out.
        /// </summary>
        protected string GetErrorMetodo(string methodName, Exception ex) => GetErrorMetodo(methodName, ex.Message);
    }
}
