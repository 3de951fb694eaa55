/*
 * Holds the business rules for table (comanda) service: it finds or opens the open atendimento of
 * a comanda, keeps one open pedido per vendedor that is neither sent nor cancelled, and records
 * items on it as plain items, items with adicionais, or kit components. IncluirAtedimentoItem is
 * the main path: vendedor, comanda, user, consumer-client block, price row, stock check, pedido,
 * items and, if asked, finalization. Sending a pedido sets it sent, turns its items Valido, queues
 * pending comanda prints and recomputes the atendimento totals. Cancellation, image, checksum and
 * lookup helpers complete it. Nearly all reads and writes use the IEntityManager the caller
 * passes; overloads without one create and dispose their own.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Web;
using System.IO;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Drawing;

using Ext.Net;

using Newtonsoft;
using Newtonsoft.Json;

using Veltatec.Base;
using Veltatec.Base.Utils;

using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.SqlBuilder.Query;
using Veltatec.Data.Utils;

using PelnoDex.Business.Extensions;
using Veltatec.Data.Framework.SqlCommand;

using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Contracts;

using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Atendimento.Comanda;
using PelnoDex.Domain.Entities.Sistema.Parametros;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Entities.Upload;
using PelnoDex.Domain.Enums.Produto;
using Veltatec.Serialization.Serializers;
using Veltatec.Serialization.Enums;
using PelnoDex.Domain.Entities.Operacao.Evento;
using PelnoDex.Domain.Enums.Operacao;

namespace PelnoDex.Business.Operacoes.Atendimento.Mesa
{
    public static class GourmetBusiness
    {
        public const string CLIENTE_CONSUMIDOR_BLOQUEADO_NAO_IDENTIFICAR_CLIENTE = "Não permitida a venda para o Cliente Consumidor";

        /// <summary>
        /// IncluirAtedimentoItem turns this value into the string "-1" and returns it as the extra
        /// text when the consumer-client block applies to an atendimento it has just created and
        /// the user may identify a client.
        /// </summary>
        public const int CLIENTE_CONSUMIDOR_BLOQUEADO_IDENTIFICAR_CLIENTE = -1;
        public const int CLIENTE_INEXISTENTE = 1;
        public const int SUCESSO_ATENDIMENTO_ITEM = 2;

        /// <summary>
        /// RedimensionarImagem compares the source image against these two values, not against its
        /// largura and altura arguments, to decide whether to resize at all.
        /// </summary>
        public const int LarguraPadrao = 220;
        public const int AlturaPadrao = 220;

        #region Entity
        /// <summary>
        /// Builds a pedido stamped with the current time and linked to the atendimento, usuario,
        /// ponto de venda and vendedor, then saves it at once. GetAtendimentoMesaPedido calls this
        /// when no open pedido matches, so the instance returned is the one new items are attached
        /// to. The empresa argument is not read here.
        /// </summary>
        public static AtendimentoMesaPedidoVO GravarNovoAtendimentoMesaPedido(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, VendedorVO vendedor, AtendimentoVO atendimento, PontoVendaVO pontoVenda)
        {
            AtendimentoMesaPedidoVO atendimentoMesaPedido = new AtendimentoMesaPedidoVO();
            atendimentoMesaPedido.Atendimento = atendimento;
            atendimentoMesaPedido.DataCriacao = DateTime.Now;
            atendimentoMesaPedido.Usuario = usuario;
            atendimentoMesaPedido.PontoVenda = pontoVenda;
            atendimentoMesaPedido.Vendedor = vendedor;
            em.Save(atendimentoMesaPedido);
            return atendimentoMesaPedido;
        }

        /// <summary>
        /// Passes only DataEnvio and IsEnviado to Save, leaving other columns of a partly loaded
        /// pedido alone. Once IsEnviado is true the pedido no longer matches the IsEnviado == false
        /// criteria in GetAtendimentoMesaPedido and VerificaPedidoAbertoPorOutroVendedor, so the
        /// vendedor's next item opens a new pedido.
        /// </summary>
        public static void MarcarAtendimentoMesaPedidoEnviado(IEntityManager em, AtendimentoMesaPedidoVO atendimentoMesaPedido)
        {
            atendimentoMesaPedido.DataEnvio = DateTime.Now;
            atendimentoMesaPedido.IsEnviado = true;
            em.Save(atendimentoMesaPedido, () => atendimentoMesaPedido.DataEnvio, () => atendimentoMesaPedido.IsEnviado);
        }

        /// <summary>
        /// Same pattern as the sent mark: only DataCancelamento and IsCancelado are saved, and the
        /// IsCancelado flag drops the pedido out of every open-pedido lookup in this class.
        /// CancelarAtendimentoMesa does not use this method; it sets these fields itself and also
        /// records UsuarioCancelamento.
        /// </summary>
        public static void MarcarAtendimentoMesaPedidoCancelado(IEntityManager em, AtendimentoMesaPedidoVO atendimentoMesaPedido)
        {
            atendimentoMesaPedido.DataCancelamento = DateTime.Now;
            atendimentoMesaPedido.IsCancelado = true;
            em.Save(atendimentoMesaPedido, () => atendimentoMesaPedido.DataCancelamento, () => atendimentoMesaPedido.IsCancelado);
        }

        /// <summary>
        /// Creates and saves one or more AtendimentoItemVO rows for a non-kit product, taking
        /// prices from the ProdutoConsultaVW row of the default price table and attaching optional
        /// adicionais. Returns every saved item in order. isItemValido picks the Estado;
        /// IncluirAtedimentoItem passes false, so items stay Invalido until
        /// AlterarEstadoAtendimentoItens sets Valido when the pedido is sent.
        /// </summary>
        public static List<AtendimentoItemVO> GravarAtendimentoItem(IEntityManager em, AtendimentoVO atendimento, VendedorVO vendedor, AtendimentoMesaPedidoVO atendimentoMesaPedido, ProdutoConsultaVW produtoConsulta, PontoVendaVO pontoVenda, decimal quantidade, bool isItemValido, string observacao = null, IList<AtendimentoItemAdicionalVO> atendimentoItemAdicionalList = null)
        {
            // The empresa is taken from the atendimento and used only to read the individual-items
            // preference below.
            EmpresaVO empresa = atendimento.Empresa;
            List<AtendimentoItemVO> atendimentoItens = new List<AtendimentoItemVO>();

            /* Regra */
            /* Se o item está marcado para ficha individual, devem ser incluidos vários itens */
            var isIndividual = PreferenciaEmpresaComandaBusiness.IsLancarItensIndividualmenteGourmet(em, empresa);

            // A zero quantity is rejected before anything is saved, which also keeps the later
            // divisions by Quantidade from dividing by zero.
            if (quantidade == 0)
            {
                throw new Exception("Não é possível lançar um item com quantidade zero.");
            }

            // By default the quantity is split into that many rows of one unit each; the next
            // block switches back to a single row carrying the whole quantity.
            var quantidadeSolicitada = quantidade;
            var valorQuantidade = 1M;

            // One row with the full quantity is used when the preference is off or the quantity
            // has a fraction. Example: quantity 3 with the preference on gives three rows of 1;
            // quantity 2.5, or 3 with the preference off, gives one row of 2.5 or 3.
            if (!isIndividual || MathUtils.HasDecimals(quantidade))
            {
                quantidadeSolicitada = 1;
                valorQuantidade = quantidade;
            }

            for (var i = 0; i < quantidadeSolicitada; i++)
            {
                var atendimentoItem = new AtendimentoItemVO();

                atendimentoItem.Quantidade = valorQuantidade;
                atendimentoItem.DataInclusao = DateTime.Now;
                atendimentoItem.Atendimento = atendimento;
                atendimentoItem.ProdutoEmbalagem = produtoConsulta.ProdutoEmbalagem;
                atendimentoItem.Descricao = atendimentoItem.ProdutoEmbalagem.Descricao;
                atendimentoItem.Ean = atendimentoItem.ProdutoEmbalagem.Ean;
                atendimentoItem.PrecoCompra = produtoConsulta.ProdutoEmbalagem.PrecoCompra;
                // The same Estado is applied to every row produced by this call.
                atendimentoItem.Estado = (isItemValido ? AtendimentoItemEstadoEnum.Valido : AtendimentoItemEstadoEnum.Invalido);
                // formacaoPreco is the same ProdutoConsultaVW row, so cost, wholesale and sale
                // prices all come from the view line of the default price table that
                // IncluirAtedimentoItem loaded.
                var formacaoPreco = produtoConsulta;
                atendimentoItem.PrecoCusto = formacaoPreco.PrecoCusto;
                atendimentoItem.PrecoAtacado = formacaoPreco.PrecoAtacado;
                atendimentoItem.QtdeMinimaPrecoAtacado = formacaoPreco.QtdeMinimaPrecoAtacado;
                atendimentoItem.IdTabelaPreco = formacaoPreco.TabelaPreco.Id;
                atendimentoItem.PrecoVenda = formacaoPreco.PrecoVenda;
                atendimentoItem.PontoVenda = pontoVenda;
                // Base values before adicionais. Example: PrecoVenda 10 and Quantidade 2.5 give
                // ValorTotalBruto and ValorTotalLiquido 25 and ValorUnitarioLiquido 25 / 2.5 = 10.
                atendimentoItem.ValorUnitarioBruto = atendimentoItem.PrecoVenda;
                atendimentoItem.ValorTotalBruto = atendimentoItem.PrecoVenda * atendimentoItem.Quantidade;
                atendimentoItem.ValorTotalLiquido = atendimentoItem.PrecoVenda * atendimentoItem.Quantidade;
                atendimentoItem.ValorUnitarioLiquido = atendimentoItem.ValorTotalLiquido / atendimentoItem.Quantidade;
                atendimentoItem.Vendedor = vendedor;
                atendimentoItem.AtendimentoMesaPedido = atendimentoMesaPedido;
                atendimentoItem.Observacao = observacao;

                // Adicionais shift the unit and total values. Positive ValorTotal entries add up
                // to an increase and negative ones (removedores) add up to a reduction, negated to
                // a positive amount. Example: adicionais of 3 and 2 and a removedor of -1 raise
                // the unit values by 4; with Quantidade 2, AcrescimoAdicionalValor is 10,
                // DescontoAdicionalValor 2 and both totals rise by 8.
                if ((atendimentoItemAdicionalList?.Count ?? 0) > 0)
                {
                    var _valorAdicional = atendimentoItemAdicionalList.Where(x => x.ValorTotal > 0).Sum(x => x.ValorTotal);
                    var _valorRemovedor = atendimentoItemAdicionalList.Where(x => x.ValorTotal < 0).Sum(x => x.ValorTotal) * -1;

                    atendimentoItem.ValorUnitarioBruto += (_valorAdicional - _valorRemovedor);
                    atendimentoItem.ValorUnitarioLiquido += (_valorAdicional - _valorRemovedor);

                    atendimentoItem.AcrescimoAdicionalValor = _valorAdicional * atendimentoItem.Quantidade;
                    atendimentoItem.DescontoAdicionalValor = _valorRemovedor * atendimentoItem.Quantidade;
                    atendimentoItem.ValorTotalBruto += (atendimentoItem.AcrescimoAdicionalValor - atendimentoItem.DescontoAdicionalValor);
                    atendimentoItem.ValorTotalLiquido += (atendimentoItem.AcrescimoAdicionalValor - atendimentoItem.DescontoAdicionalValor);

                    atendimentoItem.HasAdicional = true;
                }

                // The item is saved before its adicionais so each adicional can reference it.
                em.Save(atendimentoItem);

                if ((atendimentoItemAdicionalList?.Count ?? 0) > 0)
                {
                    foreach (var atendimentoItemAdicional in atendimentoItemAdicionalList)
                    {
                        // The same adicional objects are reused for every row. MakeUnloaded and a
                        // null id make each Save insert new rows, so each individual item gets its
                        // own copies; after the loop the objects point to the last item.
                        atendimentoItemAdicional.MakeUnloaded();
                        atendimentoItemAdicional.SetEntityId(null);
                        atendimentoItemAdicional.AtendimentoItem = atendimentoItem;
                        em.Save(atendimentoItemAdicional);
                    }
                }

                atendimentoItens.Add(atendimentoItem);
            }

            return atendimentoItens;
        }

        /// <summary>
        /// Records a kit sale. It loads the kit's component list (embalagem, purchase price,
        /// component quantity and unit sale price), saves one AtendimentoKitVO header for the
        /// atendimento, then saves one item per component built by GerarAtendimentoItemKit. Nothing
        /// is returned. The shared AtendimentoKit is what CancelarItensKit later uses to find and
        /// cancel the sibling components together.
        /// </summary>
        public static void GravarAtendimentoItensKit(IEntityManager em, EmpresaVO empresa, AtendimentoVO atendimento, VendedorVO vendedor, AtendimentoMesaPedidoVO atendimentoMesaPedido, ProdutoConsultaVW produtoEmbalagemConsultaKit, PontoVendaVO pontoVenda, decimal quantidadeKit, bool isItemValido, string observacao = null)
        {
            ProdutoEmbalagemKitVO produtoEmbalagemKitVO = new ProdutoEmbalagemKitVO();

            IList<ProdutoEmbalagemKitVO> produtoEmbalagemKitList = em.GetAllList<ProdutoEmbalagemKitVO>(produtoEmbalagemKitVO, ExpressionList.New(
                                                                                () => produtoEmbalagemKitVO.ProdutoEmbalagem,
                                                                                () => produtoEmbalagemKitVO.ProdutoEmbalagem.PrecoCompra,
                                                                                () => produtoEmbalagemKitVO.Quantidade,
                                                                                () => produtoEmbalagemKitVO.PrecoVendaUnitario),
                                                                                DetachedCriteria.New(() => produtoEmbalagemKitVO.Produto.Id == produtoEmbalagemConsultaKit.Produto.Id));

            // The header is saved before the components because every component item references it
            // through AtendimentoKit.
            AtendimentoKitVO atendimentoKit = new AtendimentoKitVO();
            atendimentoKit.Atendimento = atendimento;
            atendimentoKit.ProdutoEmbalagem = produtoEmbalagemConsultaKit.ProdutoEmbalagem;
            em.Save(atendimentoKit);

            foreach (var produtoEmbalagemKit in produtoEmbalagemKitList)
            {
                // This overload of GetFormacaoPreco opens and disposes its own entity manager, so
                // the price formation read for each component happens outside the manager passed
                // to this method.
                FormacaoPrecoVO formacaoPreco = GetFormacaoPreco(empresa, produtoEmbalagemKit.ProdutoEmbalagem);

                AtendimentoItemVO atendimentoItem = GerarAtendimentoItemKit(atendimento, vendedor, atendimentoMesaPedido, produtoEmbalagemKit, atendimentoKit, formacaoPreco, pontoVenda, quantidadeKit, isItemValido, observacao);
                em.Save(atendimentoItem);
            }
        }

        /// <summary>
        /// Builds, but does not save, the item for one kit component. Sale price comes from the
        /// kit's PrecoVendaUnitario, while cost, wholesale and price table come from the
        /// component's price formation. The description gets an asterisk appended. Quantity is the
        /// component quantity times the kit quantity: 2 units per kit and 3 kits give 6, and at
        /// PrecoVendaUnitario 4 the totals are 24.
        /// </summary>
        private static AtendimentoItemVO GerarAtendimentoItemKit(AtendimentoVO atendimento, VendedorVO vendedor, AtendimentoMesaPedidoVO atendimentoMesaPedido, ProdutoEmbalagemKitVO produtoEmbalagemKit, AtendimentoKitVO atendimentoKit, FormacaoPrecoVO formacaoPreco, PontoVendaVO pontoVenda, decimal quantidadeKit, bool isItemValido, string observacao = null)
        {
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();
            atendimentoItem.DataInclusao = DateTime.Now;
            atendimentoItem.Atendimento = atendimento;
            atendimentoItem.ProdutoEmbalagem = produtoEmbalagemKit.ProdutoEmbalagem;
            atendimentoItem.Descricao = atendimentoItem.ProdutoEmbalagem.Descricao + "*";
            atendimentoItem.Ean = atendimentoItem.ProdutoEmbalagem.Ean;
            atendimentoItem.PrecoCompra = produtoEmbalagemKit.ProdutoEmbalagem.PrecoCompra;
            atendimentoItem.AtendimentoKit = atendimentoKit;
            atendimentoItem.Estado = (isItemValido? AtendimentoItemEstadoEnum.Valido : AtendimentoItemEstadoEnum.Invalido);
            atendimentoItem.PrecoCusto = formacaoPreco.PrecoCusto;
            atendimentoItem.PrecoAtacado = formacaoPreco.PrecoAtacado;
            atendimentoItem.PontoVenda = pontoVenda;
            atendimentoItem.QtdeMinimaPrecoAtacado = formacaoPreco.QtdeMinimaPrecoAtacado;
            atendimentoItem.IdTabelaPreco = formacaoPreco.TabelaPreco.Id;
            atendimentoItem.PrecoVenda = produtoEmbalagemKit.PrecoVendaUnitario;
            atendimentoItem.Quantidade = produtoEmbalagemKit.Quantidade * quantidadeKit;
            atendimentoItem.ValorUnitarioBruto = atendimentoItem.PrecoVenda;
            atendimentoItem.ValorTotalBruto = atendimentoItem.PrecoVenda * atendimentoItem.Quantidade;
            atendimentoItem.ValorTotalLiquido = atendimentoItem.PrecoVenda * atendimentoItem.Quantidade;
            atendimentoItem.ValorUnitarioLiquido = atendimentoItem.ValorTotalLiquido / atendimentoItem.Quantidade;
            atendimentoItem.Vendedor = vendedor;
            atendimentoItem.AtendimentoMesaPedido = atendimentoMesaPedido;
            atendimentoItem.Observacao = observacao;

            return atendimentoItem;
        }

        /// <summary>
        /// Wraps the manager-based overload in a short-lived entity manager that is disposed when
        /// the lookup returns.
        /// </summary>
        public static FormacaoPrecoVO GetFormacaoPreco(EmpresaVO empresa, ProdutoEmbalagemVO produtoEmbalagem)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetFormacaoPreco(em, empresa, produtoEmbalagem);
            }
        }

        /// <summary>
        /// Reads the FormacaoPrecoVO of the embalagem in the empresa's default price table, taken
        /// from the stock preferences. The result is whatever GetEntityByCriteria yields, including
        /// no row when the embalagem has no price there.
        /// </summary>
        public static FormacaoPrecoVO GetFormacaoPreco(IEntityManager em, EmpresaVO empresa, ProdutoEmbalagemVO produtoEmbalagem)
        {
            FormacaoPrecoVO formacaoPrecoVO = new FormacaoPrecoVO();

            var tabelaPrecoPadrao = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresa);

            var formacaoPrecoConsulta = EntityUtils.GetEntityByCriteria<FormacaoPrecoVO>(em, formacaoPrecoVO, ExpressionList.New(
                                                        () => formacaoPrecoVO.PrecoCusto,
                                                        () => formacaoPrecoVO.PrecoAtacado,
                                                        () => formacaoPrecoVO.QtdeMinimaPrecoAtacado,
                                                        () => formacaoPrecoVO.TabelaPreco.Id,
                                                        () => formacaoPrecoVO.PrecoVenda,
                                                        () => formacaoPrecoVO.ProdutoEmbalagem.Descricao),
                                                        DetachedCriteria.New(() => formacaoPrecoVO.ProdutoEmbalagem.Id == produtoEmbalagem.Id,
                                                                             () => formacaoPrecoVO.TabelaPreco.Id == tabelaPrecoPadrao.Id));
            return formacaoPrecoConsulta;
        }

        /// <summary>
        /// Finds this vendedor's open pedido on the atendimento within the empresa, meaning one
        /// neither sent nor cancelled. If none exists and isGerarSeNaoExistir is true, it creates
        /// one. If isFinalizarAtendimentoMesaPedido is true, it then marks the result as sent.
        /// Creation runs before finalization, so both flags with no open pedido create a pedido and
        /// send it at once. It returns null only when nothing matched and creation was off.
        /// </summary>
        public static AtendimentoMesaPedidoVO GetAtendimentoMesaPedido(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, VendedorVO vendedor, AtendimentoVO atendimento, PontoVendaVO pontoVenda, bool isFinalizarAtendimentoMesaPedido, bool isGerarSeNaoExistir = true)
        {
            AtendimentoMesaPedidoVO atendimentoMesaPedido = new AtendimentoMesaPedidoVO();
            atendimentoMesaPedido = EntityUtils.GetEntityByCriteria<AtendimentoMesaPedidoVO>(em, atendimentoMesaPedido, ExpressionList.New(
                                                                                                                        () => atendimentoMesaPedido.Id,
                                                                                                                        () => atendimentoMesaPedido.Atendimento.Id),
                                                                                                                        DetachedCriteria.New(() => atendimentoMesaPedido.Atendimento.Empresa.Id == empresa.Id,
                                                                                                                                             () => atendimentoMesaPedido.Atendimento.Id == atendimento.Id,
                                                                                                                                             () => atendimentoMesaPedido.Vendedor.Id == vendedor.Id,
                                                                                                                                             () => atendimentoMesaPedido.IsEnviado == false,
                                                                                                                                             () => atendimentoMesaPedido.IsCancelado == false));


            if (atendimentoMesaPedido == null && isGerarSeNaoExistir)
            {
                atendimentoMesaPedido = GravarNovoAtendimentoMesaPedido(em, empresa, usuario, vendedor, atendimento, pontoVenda);
            }

            if (atendimentoMesaPedido != null && isFinalizarAtendimentoMesaPedido)
            {
                MarcarAtendimentoMesaPedidoEnviado(em, atendimentoMesaPedido);
            }

            return atendimentoMesaPedido;
        }

        /// <summary>
        /// Looks up a pedido by empresa, atendimento and pedido ids. Without an expression list it
        /// loads only the pedido, atendimento and empresa ids; callers needing the full row can
        /// pass AtendimentoMesaPedidoExpressionList.
        /// </summary>
        public static AtendimentoMesaPedidoVO GetAtendimentoMesaPedido(IEntityManager em, double empresaId, double atendimentoId, double atendimentoMesaPedidoId, ICollection<Expression<Func<Object>>> expressions = null)
        {
            AtendimentoMesaPedidoVO atendimentoMesaPedido = new AtendimentoMesaPedidoVO();

            if (expressions == null)
            {
                expressions = ExpressionList.New(
                                () => atendimentoMesaPedido.Id,
                                () => atendimentoMesaPedido.Atendimento.Id,
                                () => atendimentoMesaPedido.Atendimento.Empresa.Id);  
            }

            atendimentoMesaPedido = EntityUtils.GetEntityByCriteria<AtendimentoMesaPedidoVO>(em, atendimentoMesaPedido, expressions, DetachedCriteria.New(() => atendimentoMesaPedido.Atendimento.Empresa.Id == empresaId,
                                                                                                                                                         () => atendimentoMesaPedido.Atendimento.Id == atendimentoId,
                                                                                                                                                         () => atendimentoMesaPedido.Id == atendimentoMesaPedidoId));
            return atendimentoMesaPedido;
        }

        /// <summary>
        /// Uses the same open-pedido criteria as GetAtendimentoMesaPedido but matches any vendedor
        /// other than the given one. It loads the atendimento's comanda id and its vendedor's name
        /// so IncluirAtedimentoItem can build its refusal message. A non-null result makes
        /// IncluirAtedimentoItem stop instead of opening a second open pedido on the atendimento.
        /// </summary>
        public static AtendimentoMesaPedidoVO VerificaPedidoAbertoPorOutroVendedor(IEntityManager em, EmpresaVO empresa, VendedorVO vendedor, AtendimentoVO atendimento)
        {
                AtendimentoMesaPedidoVO atendimentoMesaPedido = new AtendimentoMesaPedidoVO();

                atendimentoMesaPedido = EntityUtils.GetEntityByCriteria<AtendimentoMesaPedidoVO>(em, atendimentoMesaPedido, ExpressionList.New(
                                                                                                                        () => atendimentoMesaPedido.Atendimento.Id,
                                                                                                                        () => atendimentoMesaPedido.Atendimento.Comanda.Id,
                                                                                                                        () => atendimentoMesaPedido.Atendimento.Vendedor.PessoaFisica.Pessoa.NomeRazao),
                                                                                                                        DetachedCriteria.New(() => atendimentoMesaPedido.Atendimento.Empresa.Id == empresa.Id,
                                                                                                                                             () => atendimentoMesaPedido.Atendimento.Id == atendimento.Id,
                                                                                                                                             () => atendimentoMesaPedido.Vendedor.Id != vendedor.Id,
                                                                                                                                             () => atendimentoMesaPedido.IsEnviado == false,
                                                                                                                                             () => atendimentoMesaPedido.IsCancelado == false));
                return atendimentoMesaPedido;
        }

        /// <summary>
        /// Runs the manager-based lookup inside its own entity manager and transaction. The commit
        /// persists an atendimento created on the way; any exception rolls the transaction back and
        /// is rethrown unchanged.
        /// </summary>
        public static AtendimentoVO GetAtendimento(EmpresaVO empresa, UsuarioVO usuario, VendedorVO vendedor, ComandaVO comanda, bool isGerarSeNaoExistir = true)
        {
            AtendimentoVO atendimento;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {   
                    em.BeginTransaction();

                    atendimento = GetAtendimento(em, empresa, usuario, vendedor, comanda, isGerarSeNaoExistir);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return atendimento;
        }

        /// <summary>
        /// Obtém o atendimento de forma transparente, garantindo a existência a menos que desligado por parametro.
        /// </summary>
        public static AtendimentoVO GetAtendimento(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, VendedorVO vendedor, ComandaVO comanda, bool isGerarSeNaoExistir = true)
        {
            AtendimentoVO atendimento = new AtendimentoVO();

            // Orders the open atendimentos of the comanda in the empresa by Id and asks for one
            // row, so the lowest Id wins if several are open. FirstOrDefault gives null when the
            // list is empty.
            atendimento = em.GetAllList<AtendimentoVO>(atendimento, OrderBy.NewArray(() => atendimento.Id),
                                                                         ExpressionList.New(() => atendimento.Id,
                                                                                            () => atendimento.Empresa.Id,
                                                                                            () => atendimento.Cliente.Id,
                                                                                            () => atendimento.Operacao.Id,
                                                                                            () => atendimento.DataHora,
                                                                                            () => atendimento.Hora,
                                                                                            () => atendimento.ValorTotalLiquido),
                                                                         DetachedCriteria.New(() => atendimento.Comanda.Id == comanda.Id,
                                                                                              () => atendimento.Empresa.Id == empresa.Id,
                                                                                              () => atendimento.Estado == AtendimentoEstadoEnum.Aberto), 1).FirstOrDefault();

            if (atendimento != null)
            {
                return atendimento;
            }
            else if (!isGerarSeNaoExistir)
            {
                return null;
            }
            else
            {
                // Creation goes through this class's GravarNovoAtendimento with no client, so the
                // empresa's consumer client is used and the atendimento is linked to the comanda.
                return GravarNovoAtendimento(em, empresa, usuario, vendedor, comanda);
            }
        }

        /// <summary>
        /// A variant keyed on the comanda's own Empresa rather than a separate empresa argument.
        /// Atendimentos it creates go through AtendimentoBusiness.GravarNovoAtendimento with type
        /// Atendimento and the consumer client, of which only the Id is loaded.
        /// </summary>
        public static AtendimentoVO GetAtendimento(IEntityManager em, ComandaVO comanda, UsuarioVO usuario, VendedorVO vendedor, bool gerarSeNaoExistir = true)
        {
            AtendimentoVO atendimento = new AtendimentoVO();

            atendimento = EntityUtils.GetEntityByCriteria<AtendimentoVO>(em, atendimento,
                                                                         ExpressionList.New(() => atendimento.Id,
                                                                                            () => atendimento.Empresa.Id,
                                                                                            () => atendimento.Operacao.Id,
                                                                                            () => atendimento.DataHora,
                                                                                            () => atendimento.Hora,
                                                                                            () => atendimento.ValorTotalLiquido),
                                                                         DetachedCriteria.New(() => atendimento.Comanda.Id == comanda.Id,
                                                                                              () => atendimento.Empresa.Id == comanda.Empresa.Id,
                                                                                              () => atendimento.Estado == AtendimentoEstadoEnum.Aberto));

            if (atendimento != null)
            {
                return atendimento;
            }
            else if (!gerarSeNaoExistir)
            {
                return null;
            }
            else
            {
                var cliente = new ClienteVW();

                cliente = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(em, comanda.Empresa, ExpressionList.New(() => cliente.Id), false);

                // Passing false as the last argument lets GetClienteConsumidorGeral return null
                // here, so a missing consumer client produces this configuration message.
                if (cliente == null)
                {
                    throw new Exception("É necessário configurar um Cliente Consumidor para iniciar atendimentos.");
                }

                return AtendimentoBusiness.GravarNovoAtendimento(em, comanda.Empresa, usuario, cliente, vendedor, AtendimentoTipoEnum.Atendimento);
            }
        }

        /// <summary>
        /// Opens a new atendimento in state Aberto for the comanda. The client defaults to the
        /// consumer client of comanda.Empresa, and an exception is thrown when neither exists. The
        /// generated Operacao is saved before the atendimento, which references it. Its description
        /// is "Atendimento - Mesa " plus the formatted comanda Id. DataHora, Hora and
        /// DataHoraAbertura each read DateTime.Now separately.
        /// </summary>
        public static AtendimentoVO GravarNovoAtendimento(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, VendedorVO vendedor, ComandaVO comanda, ClienteVO cliente = null, LocalizacaoComandaVO localizacaoComanda = null)
        {
            AtendimentoVO atendimento = new AtendimentoVO();

            cliente = cliente ?? PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(em, comanda.Empresa);

            if (cliente == null)
            {
                throw new Exception("É necessário configurar um Cliente Consumidor para iniciar atendimentos.");
            }

            atendimento.Empresa = empresa;
            atendimento.Cliente = cliente;
            atendimento.Vendedor = vendedor;

            atendimento.Comanda = comanda;
            atendimento.LocalizacaoComanda = localizacaoComanda;

            atendimento.Estado = AtendimentoEstadoEnum.Aberto;
            atendimento.Operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
            atendimento.Operacao.Descricao = "Atendimento - Mesa " + FormaterUtils.FormatInteger(comanda.Id);
            atendimento.DataHora = DateTime.Now;
            atendimento.Hora = DateTime.Now.TimeOfDay;
            atendimento.DataHoraAbertura = DateTime.Now;

            em.Save(atendimento.Operacao);
            em.Save(atendimento);

            return atendimento;
        }

        /// <summary>
        /// Loads one item of an atendimento with the fields CancelarAtendimentoItem relies on:
        /// state, kit id, kit flag and both vendedor ids. It throws instead of returning null when
        /// the pair of ids does not match.
        /// </summary>
        public static AtendimentoItemVO GetAtendimentoItem(IEntityManager em, double idAtendimento, double idAtendimentoItem)
        {
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();

            atendimentoItem = EntityUtils.GetEntityByCriteria<AtendimentoItemVO>(em, atendimentoItem,
                                                       ExpressionList.New(() => atendimentoItem.Estado,
                                                                          () => atendimentoItem.Atendimento.Id,
                                                                          () => atendimentoItem.AtendimentoKit.Id,
                                                                          () => atendimentoItem.ProdutoEmbalagem.Produto.IsKit,
                                                                          () => atendimentoItem.Atendimento.Empresa.Id,
                                                                          () => atendimentoItem.Atendimento.Vendedor.Id,
                                                                          () => atendimentoItem.Vendedor.Id),
                                                       DetachedCriteria.New(() => atendimentoItem.Atendimento.Id == idAtendimento,
                                                                            () => atendimentoItem.Id == idAtendimentoItem));

            if (atendimentoItem == null)
            {
                throw new Exception("Item não encontrado neste atendimento");
            }

            return atendimentoItem;
        }

        /// <summary>
        /// Throws InvalidOperationException when GetUsuarioLogado yields null. GetUsuarioLogado
        /// already throws its own exceptions when the vendedor is linked to no user or to several.
        /// </summary>
        public static void ValidarUsuarioLogado(IEntityManager em, double empresaId, double vendedorId)
        {
            var usuario = GetUsuarioLogado(em, empresaId, vendedorId);

            if (usuario == null)
            {
                throw new InvalidOperationException(Veltatec.Base.Utils.StringUtils.Format("Vendedor '{0}' inválido na empresa {1}.", vendedorId, empresaId));
            }
        }

        /// <summary>
        /// Maps a vendedor to a system user through the user-parameter view, where
        /// AtendimentoVendedor holds the vendedor id for the empresa. Exactly one match is
        /// required: zero or more than one raises an exception. The UsuarioVO returned is built by
        /// EntityUtils.NewLoaded from the matched user's Id.
        /// </summary>
        public static UsuarioVO GetUsuarioLogado(IEntityManager em, double empresaId, double vendedorId)
        {
            var usuarioLogado = new UsuarioParametroVW();

            var usuarioLogadoArray = em.GetAllArray(usuarioLogado, ExpressionList.New(() => usuarioLogado.Usuario.Nome),
                                                                   DetachedCriteria.New(() => usuarioLogado.Empresa.Id == empresaId,
                                                                                        () => usuarioLogado.AtendimentoVendedor == vendedorId));
            if (usuarioLogadoArray.Length == 0)
            {
                throw new Exception(Veltatec.Base.Utils.StringUtils.Format("O vendedor '{0}' não está vinculado a nenuhm usuário nas preferências de atendimento.", vendedorId));
            }

            if (usuarioLogadoArray.Length > 1)
            {
                throw new Exception(Veltatec.Base.Utils.StringUtils.Format("O vendedor '{0}' está vinculado a mais de um usuário nas preferências de atendimento.", vendedorId));
            }

            usuarioLogado = usuarioLogadoArray.FirstOrDefault();

            return EntityUtils.NewLoaded<UsuarioVO>(usuarioLogado?.Usuario?.Id);
        }

        /// <summary>
        /// Reads the comanda by Id with its description and empresa id through EntityUtils, without
        /// a manager from the caller; the overload below uses the caller's manager.
        /// </summary>
        public static ComandaVO GetComanda(double mesaId)
        {
            ComandaVO comanda = new ComandaVO();
            return EntityUtils.GetEntityByCriteria<ComandaVO>(comanda, ExpressionList.New(() => comanda.Id,
                                                                                          () => comanda.Descricao,
                                                                                          () => comanda.Empresa.Id),
                                                                       DetachedCriteria.New(() => comanda.Id == mesaId));
        }

        public static ComandaVO GetComanda(IEntityManager em, double mesaId)
        {
            ComandaVO comanda = new ComandaVO();
            return EntityUtils.GetEntityByCriteria<ComandaVO>(em, comanda, ExpressionList.New(() => comanda.Id,
                                                                                               () => comanda.Descricao,
                                                                                               () => comanda.Empresa.Id),
                                                                       DetachedCriteria.New(() => comanda.Id == mesaId));                                                                                     
        }

        /// <summary>
        /// Recomputes gross and net totals through AtendimentoBusiness and saves only those two
        /// columns. Every flow here that changes item states (sending, finalizing, cancelling)
        /// calls it afterwards. The pedido argument is not read.
        /// </summary>
        public static void CalcularTotaisAtendimento(IEntityManager em, AtendimentoVO atendimento, AtendimentoMesaPedidoVO atendimentoMesaPedido)
        {
            atendimento.ValorTotalBruto = AtendimentoBusiness.GetValorTotalBruto(em, atendimento);
            atendimento.ValorTotalLiquido = AtendimentoBusiness.GetValorTotalLiquido(em, atendimento);

            em.Save(atendimento, () => atendimento.ValorTotalBruto, () => atendimento.ValorTotalLiquido);
        }

        /// <summary>
        /// Issues one UPDATE that sets the given state on every item of the pedido in the same
        /// atendimento and empresa. Items already Cancelado are excluded, so sending a pedido never
        /// brings a cancelled item back.
        /// </summary>
        public static void AlterarEstadoAtendimentoItens(IEntityManager em, AtendimentoMesaPedidoVO atendimentoMesaPedido, AtendimentoItemEstadoEnum estado)
        {
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO { Estado = estado };
            var update = UpdateCommand.Update(em, atendimentoItem, true).Set(() => atendimentoItem.Estado)
                                                                      .Where(DetachedCriteria.New(() => atendimentoItem.AtendimentoMesaPedido.Id == atendimentoMesaPedido.Id,
                                                                                                  () => atendimentoItem.Atendimento.Id == atendimentoMesaPedido.Atendimento.Id,
                                                                                                  () => atendimentoItem.Atendimento.Empresa.Id == atendimentoMesaPedido.Atendimento.Empresa.Id,
                                                                                                  () => atendimentoItem.Estado != AtendimentoItemEstadoEnum.Cancelado));
            update.Execute();
        }


        /// <summary>
        /// Reads the whole file into a byte array the size of the stream and returns it compressed
        /// with CompressUtils.Zip. Missing or unreadable files raise the FileStream exception,
        /// which the catch rethrows as is.
        /// </summary>
        public static byte[] GetImage(string path)
        {
            try
            {
                byte[] imgByteArr = null;
                using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    imgByteArr = new byte[fs.Length];
                    fs.Read(imgByteArr, 0, imgByteArr.Length);
                    fs.Close();
                    imgByteArr = CompressUtils.Zip(imgByteArr);
                }

                return imgByteArr;

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Looks for "&lt;id&gt;.jpg" under the Imagens\Mesa folder of serverPath, with the id in
        /// default double formatting (15 gives "15.jpg"). It returns null when the file does not
        /// exist. Otherwise it returns the image re-encoded as PNG bytes, uncompressed.
        /// </summary>
        public static byte[] GetImagemProduto(double id, string serverPath)
        {
            try
            {
                string diskPath = serverPath + @"\Imagens\Mesa\";

                if (!System.IO.File.Exists(diskPath + string.Format(@"{0}.jpg", id)))
                {
                    return null;
                }

                var image = System.Drawing.Image.FromFile(diskPath + string.Format(@"{0}.jpg", id));

                using (var ms = new System.IO.MemoryStream())
                {
                    image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    return ms.ToArray();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Each get builds a new projection over a fresh template, covering the pedido's dates,
        /// flags, user, vendedor, ponto de venda, atendimento and empresa ids. It is suited to the
        /// expressions argument of the id-based GetAtendimentoMesaPedido.
        /// </summary>
        public static ICollection<Expression<System.Func<object>>> AtendimentoMesaPedidoExpressionList
        {
            get
            {
                AtendimentoMesaPedidoVO atendimentoMesaPedido = new AtendimentoMesaPedidoVO();

                return ExpressionList.New(() => atendimentoMesaPedido.Id,
                                          () => atendimentoMesaPedido.DataCriacao,
                                          () => atendimentoMesaPedido.DataEnvio,
                                          () => atendimentoMesaPedido.Usuario.Id,
                                          () => atendimentoMesaPedido.Vendedor.Id,
                                          () => atendimentoMesaPedido.PontoVenda.Id,
                                          () => atendimentoMesaPedido.DataImpressao,
                                          () => atendimentoMesaPedido.DataCancelamento,
                                          () => atendimentoMesaPedido.IsEnviado,
                                          () => atendimentoMesaPedido.IsCancelado,
                                          () => atendimentoMesaPedido.Atendimento.Id,
                                          () => atendimentoMesaPedido.Atendimento.Empresa.Id);
            }
        }

        /// <summary>
        /// Returns the same instance when the image fits within 220 by 220. Otherwise it scales by
        /// the smaller of the two ratios so the result fits largura by altura and keeps its aspect.
        /// Example: 880×440 into 220×220 gives ratios 0.25 and 0.5, so 0.25 and a 220×110 bitmap.
        /// The int casts truncate fractional sizes.
        /// </summary>
        public static System.Drawing.Image RedimensionarImagem(int largura, int altura, System.Drawing.Image image)
        {
            if (image.Width <= GourmetBusiness.LarguraPadrao && image.Height <= GourmetBusiness.AlturaPadrao)
            {
                return image;
            }

            var ratioX = (double)largura / image.Width;
            var ratioY = (double)altura / image.Height;
            var ratio = Math.Min(ratioX, ratioY);

            var newWidth = (int)(image.Width * ratio);
            var newHeight = (int)(image.Height * ratio);

            var newImage = new Bitmap(newWidth, newHeight);

            using (var graphics = Graphics.FromImage(newImage))
            {
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                graphics.DrawImage(image, 0, 0, newWidth, newHeight);
            }

            return newImage;
        }

        /// <summary>
        /// Turns the JSON sent for an item's extras into unsaved AtendimentoItemAdicionalVO
        /// objects. The adicionais, removedores and modificadores entries are each keyed by a
        /// ProdutoAdicionalCategoriaItem key and resolved with DetachedCriteria.NewFromKeys. The
        /// list is meant for GravarAtendimentoItem, which splits it by the sign of ValorTotal into
        /// increases and reductions.
        /// </summary>
        public static List<AtendimentoItemAdicionalVO> GetAdicionaisByJson(IEntityManager em, string adicionalJson)
        {
            var adicionaisParam = JSON.Deserialize<AdicionaisMesa>(adicionalJson);
            var adicionaisList = new List<AtendimentoItemAdicionalVO>();

            foreach (var adicional in adicionaisParam.adicionais)
            {
                var param = adicional.Value;

                // Only entries with a positive quantity become adicionais. ValorTotal is quantity
                // times PrecoAdicional, so 2 × 1.50 gives 3.00 per unit of the item.
                if (param.quantidade > 0)
                {
                    var produtoAdionalCategoriaItemVO = new ProdutoAdicionalCategoriaItemVO();

                    var produtoAdicionalCategoriaItem = EntityUtils.GetEntityByCriteria<ProdutoAdicionalCategoriaItemVO>(em, produtoAdionalCategoriaItemVO, ExpressionList.New(
                                                                                                                () => produtoAdionalCategoriaItemVO.Id,
                                                                                                                () => produtoAdionalCategoriaItemVO.ProdutoAdicional.Id,
                                                                                                                () => produtoAdionalCategoriaItemVO.ProdutoAdicional.ProdutoEmbalagemBase.Id,
                                                                                                                () => produtoAdionalCategoriaItemVO.ProdutoAdicional.QtdeEmbalagem,
                                                                                                                () => produtoAdionalCategoriaItemVO.ProdutoAdicional.PrecoAdicional),
                                                                                                                    DetachedCriteria.NewFromKeys(produtoAdionalCategoriaItemVO, adicional.Key));

                    var precoAdicional = Convert.ToDecimal(produtoAdicionalCategoriaItem.ProdutoAdicional.PrecoAdicional);

                    var adicionalNovo = new AtendimentoItemAdicionalVO
                    {
                        ProdutoAdicionalCategoriaItem = produtoAdicionalCategoriaItem,
                        ProdutoEmbalagemBase = produtoAdicionalCategoriaItem.ProdutoAdicional.ProdutoEmbalagemBase,
                        QtdeEmbalagem = produtoAdicionalCategoriaItem.ProdutoAdicional.QtdeEmbalagem,
                        ProdutoAdicionalTipo = ProdutoAdicionalTipoEnum.Adicional,
                        Quantidade = param.quantidade,
                        Valor = precoAdicional,
                        ValorTotal = param.quantidade * precoAdicional
                    };

                    adicionaisList.Add(adicionalNovo);
                }
            }

            foreach (var removedor in adicionaisParam.removedores)
            {
                var param = removedor.Value;

                // Only checked removers are kept. Each counts once and carries the negated
                // DescontoRemovedor in both Valor and ValorTotal; that negative sign is how
                // GravarAtendimentoItem tells removers from adicionais.
                if (param.check)
                {
                    var produtoAdionalCategoriaItemVO = new ProdutoAdicionalCategoriaItemVO();

                    var produtoAdicionalCategoriaItem = EntityUtils.GetEntityByCriteria<ProdutoAdicionalCategoriaItemVO>(em, produtoAdionalCategoriaItemVO, ExpressionList.New(
                                                                                                                () => produtoAdionalCategoriaItemVO.Id,
                                                                                                                () => produtoAdionalCategoriaItemVO.ProdutoAdicional.Id,
                                                                                                                () => produtoAdionalCategoriaItemVO.ProdutoAdicional.ProdutoEmbalagemBase.Id,
                                                                                                                () => produtoAdionalCategoriaItemVO.ProdutoAdicional.QtdeEmbalagem,
                                                                                                                () => produtoAdionalCategoriaItemVO.ProdutoAdicional.DescontoRemovedor),
                                                                                                                    DetachedCriteria.NewFromKeys(produtoAdionalCategoriaItemVO, removedor.Key));

                    var descontoRemovedor = Convert.ToDecimal(produtoAdicionalCategoriaItem.ProdutoAdicional.DescontoRemovedor);

                    var adicionalNovo = new AtendimentoItemAdicionalVO
                    {
                        ProdutoAdicionalCategoriaItem = produtoAdicionalCategoriaItem,
                        ProdutoEmbalagemBase = produtoAdicionalCategoriaItem.ProdutoAdicional.ProdutoEmbalagemBase,
                        QtdeEmbalagem = produtoAdicionalCategoriaItem.ProdutoAdicional.QtdeEmbalagem,
                        ProdutoAdicionalTipo = ProdutoAdicionalTipoEnum.Removedor,
                        Quantidade = 1,
                        Valor = -descontoRemovedor,
                        ValorTotal = -descontoRemovedor
                    };

                    adicionaisList.Add(adicionalNovo);
                }
            }

            foreach (var modificador in adicionaisParam.modificadores)
            {
                var param = modificador.Value;

                // A modificador needs a non-empty choice. Two items are read: the entry's own key
                // gives the base item, whose PrecoModificador is the charge, and param.modificador
                // gives the chosen item, whose embalagem and package quantity are stored as the
                // modifier side.
                if (!StringUtils.IsEmpty(param.modificador))
                {
                    var produtoAdicionalBaseCategoriaItemVO = new ProdutoAdicionalCategoriaItemVO();

                    var produtoAdicionalBaseCategoriaItem = EntityUtils.GetEntityByCriteria<ProdutoAdicionalCategoriaItemVO>(em, produtoAdicionalBaseCategoriaItemVO, ExpressionList.New(
                                                                                                                () => produtoAdicionalBaseCategoriaItemVO.Id,
                                                                                                                () => produtoAdicionalBaseCategoriaItemVO.ProdutoAdicional.Id,
                                                                                                                () => produtoAdicionalBaseCategoriaItemVO.ProdutoAdicional.ProdutoEmbalagemBase.Id,
                                                                                                                () => produtoAdicionalBaseCategoriaItemVO.ProdutoAdicional.QtdeEmbalagem,
                                                                                                                () => produtoAdicionalBaseCategoriaItemVO.ProdutoAdicional.PrecoModificador),
                                                                                                                    DetachedCriteria.NewFromKeys(produtoAdicionalBaseCategoriaItemVO, modificador.Key));

                    var produtoAdicionalModificadorCategoriaItemVO = new ProdutoAdicionalCategoriaItemVO();

                    var produtoAdicionalModificadorCategoriaItem = EntityUtils.GetEntityByCriteria<ProdutoAdicionalCategoriaItemVO>(em, produtoAdicionalModificadorCategoriaItemVO, ExpressionList.New(
                                                                                                                () => produtoAdicionalModificadorCategoriaItemVO.Id,
                                                                                                                () => produtoAdicionalModificadorCategoriaItemVO.ProdutoAdicional.ProdutoEmbalagemBase.Id,
                                                                                                                () => produtoAdicionalModificadorCategoriaItemVO.ProdutoAdicional.QtdeEmbalagem),
                                                                                                                    DetachedCriteria.NewFromKeys(produtoAdicionalModificadorCategoriaItemVO, param.modificador));

                    var precoModificador = Convert.ToDecimal(produtoAdicionalBaseCategoriaItem.ProdutoAdicional.PrecoModificador);

                    var adicionalNovo = new AtendimentoItemAdicionalVO
                    {
                        ProdutoAdicionalCategoriaItem = produtoAdicionalBaseCategoriaItem,
                        ProdutoEmbalagemBase = produtoAdicionalBaseCategoriaItem.ProdutoAdicional.ProdutoEmbalagemBase,
                        QtdeEmbalagem = produtoAdicionalBaseCategoriaItem.ProdutoAdicional.QtdeEmbalagem,
                        ProdutoAdicionalTipo = ProdutoAdicionalTipoEnum.Modificador,
                        ProdutoAdicionalCategoriaItemModificador = produtoAdicionalModificadorCategoriaItem,
                        ProdutoEmbalagemModificador = produtoAdicionalModificadorCategoriaItem.ProdutoAdicional.ProdutoEmbalagemBase,
                        QtdeEmbalagemModificador = produtoAdicionalModificadorCategoriaItem.ProdutoAdicional.QtdeEmbalagem,
                        Quantidade = 1,
                        Valor = precoModificador,
                        ValorTotal = precoModificador
                    };

                    adicionaisList.Add(adicionalNovo);
                }
            }

            return adicionaisList;
        }

        /// <summary>
        /// Reads one embalagem with purchase price, product id, description, EAN, its adicional
        /// category and the fractional-stock flag.
        /// </summary>
        public static ProdutoEmbalagemVO GetProdutoEmbalagem(IEntityManager em, double produtoEmbalagemId)
        {
            ProdutoEmbalagemVO produtoEmbalagemVO = new ProdutoEmbalagemVO();

            return EntityUtils.GetEntityByCriteria<ProdutoEmbalagemVO>(em, produtoEmbalagemVO, ExpressionList.New(
                                                () => produtoEmbalagemVO.PrecoCompra,
                                                () => produtoEmbalagemVO.Produto.Id,
                                                () => produtoEmbalagemVO.Descricao,
                                                () => produtoEmbalagemVO.Ean,
                                                () => produtoEmbalagemVO.ProdutoAdicionalCategoria,
                                                () => produtoEmbalagemVO.IsEstoqueFracionado),
                                                DetachedCriteria.New(() => produtoEmbalagemVO.Id == produtoEmbalagemId));
        }

        /// <summary>
        /// Fixes the menu function to ProdutoOperacoesProduto so the generic lookup finds the file
        /// attached to a product's registration operation.
        /// </summary>
        private static ArquivoOperacaoVO GetProdutoArquivoOperacao(IEntityManager em, double? produtoId)
        {
            return GetArquivoOperacao(em, (int)FuncaoMenuEnum.ProdutoOperacoesProduto, produtoId);
        }

        /// <summary>
        /// Two steps, each able to end in null. First it finds the Entrada-type operation recorded
        /// for the registration id under the given function. Then it returns the first attached
        /// file marked IsPadrao that is an image, with its bytes loaded.
        /// </summary>
        private static ArquivoOperacaoVO GetArquivoOperacao(IEntityManager em, int funcao, double? id)
        {
            ArquivoOperacaoVO arquivoOperacao;

            var operacaoCadatsroCollection = GetOperacaoCadastroCollection(em, funcao, id);

            if (!operacaoCadatsroCollection.Any())
            {
                return null;
            }

            var operacao = operacaoCadatsroCollection[0].Operacao;

            arquivoOperacao = new ArquivoOperacaoVO();

            arquivoOperacao = em.GetAllArray(arquivoOperacao,
                                                    ExpressionList.New(() => arquivoOperacao.Arquivo.Arquivo,
                                                                       () => arquivoOperacao.IsPadrao,
                                                                       () => arquivoOperacao.Arquivo.IsImage),
                                                    DetachedCriteria.New(() => arquivoOperacao.Operacao.Id == operacao.Id,
                                                                         () => arquivoOperacao.IsPadrao,
                                                                         () => arquivoOperacao.Arquivo.IsImage)).FirstOrDefault();
   
            return arquivoOperacao;
        }

        /// <summary>
        /// Lists the active items of an active adicional category with every price and flag the
        /// selection screen needs. It uses its own entity manager, and ToList runs inside the using
        /// block so the rows are read before the manager is disposed.
        /// </summary>
        public static IList<ProdutoAdicionalCategoriaItemVO> GetProdutoAdicionalCategoriaEmbalagemList(double idProdutoAdicionalCategoria)
        {
            var produtoAdicionalCategoriaItem = new ProdutoAdicionalCategoriaItemVO();

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                QueryCommand cmd = QueryCommand.Of(em, produtoAdicionalCategoriaItem).Select(
                                                                                                     () => produtoAdicionalCategoriaItem.Id,
                                                                                                     () => produtoAdicionalCategoriaItem.ProdutoAdicional.Descricao,
                                                                                                     () => produtoAdicionalCategoriaItem.ProdutoAdicional.ProdutoEmbalagemBase.Id,
                                                                                                     () => produtoAdicionalCategoriaItem.ProdutoAdicional.ProdutoEmbalagemBase.Descricao,
                                                                                                     () => produtoAdicionalCategoriaItem.ProdutoAdicional.QtdeEmbalagem,
                                                                                                     () => produtoAdicionalCategoriaItem.ProdutoAdicional.IsAdicional,
                                                                                                     () => produtoAdicionalCategoriaItem.ProdutoAdicional.PrecoAdicional,
                                                                                                     () => produtoAdicionalCategoriaItem.ProdutoAdicional.IsAceitaMultiplosAdicionais,
                                                                                                     () => produtoAdicionalCategoriaItem.ProdutoAdicional.IsRemovedor,
                                                                                                     () => produtoAdicionalCategoriaItem.ProdutoAdicional.DescontoRemovedor,
                                                                                                     () => produtoAdicionalCategoriaItem.ProdutoAdicional.IsAceitaMultiplosRemovedores,
                                                                                                     () => produtoAdicionalCategoriaItem.ProdutoAdicional.IsModificador,
                                                                                                     () => produtoAdicionalCategoriaItem.ProdutoAdicional.PrecoModificador,
                                                                                                     () => produtoAdicionalCategoriaItem.ProdutoAdicional.ProdutoAdicionalCategoriaModificador.Id)
                                                                                                    .Where(DetachedCriteria.New(() => produtoAdicionalCategoriaItem.ProdutoAdicionalCategoria.Id == idProdutoAdicionalCategoria,
                                                                                                                                () => produtoAdicionalCategoriaItem.IsInativo == false,
                                                                                                                                () => produtoAdicionalCategoriaItem.ProdutoAdicionalCategoria.IsInativo == false));
                return cmd.ToList<ProdutoAdicionalCategoriaItemVO>();
            }
        }

        /// <summary>
        /// Finds the Entrada-type operation registered for the id under the menu function. The 0
        /// and 1 arguments bound the query, and GetArquivoOperacao reads only element 0; the catch
        /// rethrows unchanged.
        /// </summary>
        private static OperacaoCadastroVO[] GetOperacaoCadastroCollection(IEntityManager em, int funcao, double? id)
        {
            try
            {
                OperacaoCadastroVO operacaoCadastroVO = new OperacaoCadastroVO();

                return em.Query(operacaoCadastroVO, ExpressionList.New(() => operacaoCadastroVO.Operacao.Id),
                                                                                           DetachedCriteria.New(() => operacaoCadastroVO.TipoOperacao == TipoOperacaoEnum.Entrada,
                                                                                                                () => operacaoCadastroVO.IdCadastro == id,
                                                                                                                () => operacaoCadastroVO.Funcao == funcao), 0, 1).ToArray<OperacaoCadastroVO>();
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region Web Service
        /// <summary>
        /// Returns the raw stored bytes of the product's default image file, or null when either
        /// lookup step finds nothing.
        /// </summary>
        public static byte[] GetImagemOriginal(IEntityManager em, double produtoId)
        {
            ArquivoOperacaoVO arquivoOperacao = GetProdutoArquivoOperacao(em, produtoId);

            if (arquivoOperacao != null)
            {
                return arquivoOperacao.Arquivo.Arquivo;
            }

            return null;
        }

        /// <summary>
        /// Serializes the object to a JSON string with the serializer factory, then compresses that
        /// string with CompressUtils.Zip.
        /// </summary>
        public static byte[] Compress<T>(T obj)
        {
            ISerializer<String> jsonSerializer = (ISerializer<String>)SerializerFactory.CreateSerializer(SerializationType.Json);
            return CompressUtils.Zip(jsonSerializer.Serialize(obj));
        }

        /// <summary>
        /// Returns the checksum of the gourmet product's file and throws when the product has no
        /// row in the gourmet view. It returns null when the product has no file. If either the
        /// plain or the compressed checksum is empty, it gets a new value from
        /// ChecksumUtils.CorrigirChecksum instead of the stored one.
        /// </summary>
        public static string ProdutoVerificarChecksum(double idProduto)
        {
            ProdutoConsultaGourmetVW produtoConsultaGourmet = new ProdutoConsultaGourmetVW();

            produtoConsultaGourmet = EntityUtils.GetAll(produtoConsultaGourmet, ExpressionList.New(() => produtoConsultaGourmet.Arquivo.Id,
                                                                                                   () => produtoConsultaGourmet.Arquivo.Checksum,
                                                                                                   () => produtoConsultaGourmet.Arquivo.CompressedChecksum),
                                                                                DetachedCriteria.New(() => produtoConsultaGourmet.Produto == idProduto), 1).FirstOrDefault();

            if (produtoConsultaGourmet == null)
            {
                throw new Exception(StringUtils.Format("Produto Gourmet[{0:0}] não existe.", idProduto));
            }

            string checksum = null;

            if (produtoConsultaGourmet.Arquivo != null)
            {
                checksum = produtoConsultaGourmet.Arquivo.Checksum; 

                if (StringUtils.IsEmpty(checksum) || StringUtils.IsEmpty(produtoConsultaGourmet.Arquivo.CompressedChecksum))
                {
                    checksum = ChecksumUtils.CorrigirChecksum(produtoConsultaGourmet.Arquivo.Id);
                }
            }
     
            return checksum;
        }

        /// <summary>
        /// Same checksum rule for a product group's uploaded file: the stored checksum is returned,
        /// recomputed when either checksum is empty, or null when the group has no file.
        /// </summary>
        public static string ProdutoGrupoVerificarChecksum(double idProdutoGrupo)
        {
            ProdutoGrupoVW produtoGrupo = new ProdutoGrupoVW();

            produtoGrupo = EntityUtils.GetEntityByCriteria<ProdutoGrupoVW>(produtoGrupo, ExpressionList.New(() => produtoGrupo.ArquivoUpload.Id,
                                                                                                             () => produtoGrupo.ArquivoUpload.Checksum,
                                                                                                             () => produtoGrupo.ArquivoUpload.CompressedChecksum),
                                                                                DetachedCriteria.New(() => produtoGrupo.Id == idProdutoGrupo));

            string checksum = null;

            if (produtoGrupo.ArquivoUpload != null)
            {
                checksum = produtoGrupo.ArquivoUpload.Checksum;

                if (StringUtils.IsEmpty(checksum) || StringUtils.IsEmpty(produtoGrupo.ArquivoUpload.CompressedChecksum))
                {
                    checksum = ChecksumUtils.CorrigirChecksum(produtoGrupo.ArquivoUpload.Id);
                }
            }

            return checksum;
        }

        /// <summary>
        /// Opens and disposes its own entity manager around the manager-based overload.
        /// </summary>
        public static byte[] GetImagemCliente(double clienteId)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetImagemCliente(em, clienteId);
            }
        }
        /// <summary>
        /// Repeats the two-step file lookup for a client registration (ClienteOperacoesCliente):
        /// the Entrada operation first, then its default image file. It returns the stored bytes as
        /// they are, or null at either step.
        /// </summary>
        public static byte[] GetImagemCliente(IEntityManager em, double clienteId)
        {
            OperacaoCadastroVO operacaoCadastroVO = new OperacaoCadastroVO();

            var operacaoCadatsroCollection = em.Query(operacaoCadastroVO, ExpressionList.New(() => operacaoCadastroVO.Operacao.Id),
                                                                                           DetachedCriteria.New(() => operacaoCadastroVO.TipoOperacao == TipoOperacaoEnum.Entrada,
                                                                                                                () => operacaoCadastroVO.IdCadastro == clienteId,
                                                                                                                () => operacaoCadastroVO.Funcao == (int)FuncaoMenuEnum.ClienteOperacoesCliente), 0, 1).ToArray<OperacaoCadastroVO>();

            if (!operacaoCadatsroCollection.Any())
            {
                return null;
            }

            var operacao = operacaoCadatsroCollection[0].Operacao;

            ArquivoOperacaoVO arquivoOperacao = new ArquivoOperacaoVO();

            arquivoOperacao = em.GetAllArray(arquivoOperacao,
                                                    ExpressionList.New(() => arquivoOperacao.Arquivo.Arquivo),
                                                    DetachedCriteria.New(() => arquivoOperacao.Operacao.Id == operacao.Id,
                                                                         () => arquivoOperacao.IsPadrao,
                                                                         () => arquivoOperacao.Arquivo.IsImage)).FirstOrDefault();

            if (arquivoOperacao == null)
            {
                return null;
            }

            return arquivoOperacao.Arquivo.Arquivo;
        }

        /// <summary>
        /// One UPDATE sets the current time and the validating user on the validation row with the
        /// given id; the rest of the row is untouched.
        /// </summary>
        public static void SetDataHoraValidacao(IEntityManager em, EventoIngressoValidacaoVO eventoIngressoValido, UsuarioVO usuarioValidacao)
        {
            EventoIngressoValidacaoVO eventoIngressoValidacaoVO = new EventoIngressoValidacaoVO { DataHoraValidacao = DateTime.Now, UsuarioValidacao = usuarioValidacao };
            var update = UpdateCommand.Update(em, eventoIngressoValidacaoVO, true).Set(() => eventoIngressoValidacaoVO.DataHoraValidacao, () => eventoIngressoValidacaoVO.UsuarioValidacao)
                                                                      .Where(DetachedCriteria.New(() => eventoIngressoValidacaoVO.Id == eventoIngressoValido.Id));
            update.Execute();
        }
        #endregion

        /// <summary>
        /// Fills FotoCliente in place for each comanda whose atendimento has a client, skipping
        /// those without an atendimento or client id. The stored bytes go through
        /// CompressUtils.UnZipToBytes before being assigned. Each comanda with a client costs two
        /// queries.
        /// </summary>
        public static void SetFotoCliente(IEntityManager em, IList<ComandaVW> listaComanda)
        {
            for (var i = 0; i < listaComanda.Count; i++)
            {
                if (listaComanda[i].Atendimento?.Cliente?.Id == null)
                {
                    continue;
                }

                byte[] foto = GetImagemCliente(em, listaComanda[i].Atendimento.Cliente.Id.ToDouble());

                if (foto != null)
                {
                    listaComanda[i].FotoCliente = CompressUtils.UnZipToBytes(foto);
                }
            }

        }

        #region Impressora
        /// <summary>
        /// Whole-pedido print of type Novo, with no item filter; the canPrint flag is dropped.
        /// </summary>
        public static ImpressoraComandaVO GravarImpressaoComanda(IEntityManager em, UsuarioVO usuario, AtendimentoMesaPedidoVO atendimentoMesaPedido)
        {
            return GravarImpressaoComanda(em, usuario, atendimentoMesaPedido, null, ImpressaoComandaTipoEnum.Novo);
        }

        /// <summary>
        /// Keeps the item filter and type but drops the canPrint flag.
        /// </summary>
        public static ImpressoraComandaVO GravarImpressaoComanda(IEntityManager em, UsuarioVO usuario, AtendimentoMesaPedidoVO atendimentoMesaPedido, AtendimentoItemVO atendimentoItem, ImpressaoComandaTipoEnum impressaoComandaTipo)
        {
            bool canPrint;
            return GravarImpressaoComanda(em, usuario, atendimentoMesaPedido, atendimentoItem, impressaoComandaTipo, out canPrint);
        }

        /// <summary>
        /// Whole-pedido variant that passes canPrint back to the caller.
        /// </summary>
        public static ImpressoraComandaVO GravarImpressaoComanda(IEntityManager em, UsuarioVO usuario, AtendimentoMesaPedidoVO atendimentoMesaPedido, ImpressaoComandaTipoEnum impressaoComandaTipo, out bool canPrint) 
        {
            return GravarImpressaoComanda(em, usuario, atendimentoMesaPedido, null, impressaoComandaTipo, out canPrint);
        }

        /// <summary>
        /// Queues pending comanda prints for the pedido's items, or for one item when given. Each
        /// item gets one pending row for every printer assigned to its embalagem in the empresa.
        /// When the user has a default comanda printer, only that printer's assignments count.
        /// canPrint turns true once any row is queued. The default printer is returned only in that
        /// case, so a user without one gets null even though rows may have been queued.
        /// </summary>
        private static ImpressoraComandaVO GravarImpressaoComanda(IEntityManager em, UsuarioVO usuario, AtendimentoMesaPedidoVO atendimentoMesaPedido, AtendimentoItemVO atendimentoItem, ImpressaoComandaTipoEnum impressaoComandaTipo, out bool canPrint)
        {
            canPrint = false;

            var empresa = atendimentoMesaPedido.Atendimento.Empresa;
            AtendimentoItemVO atendimentoItemVO = new AtendimentoItemVO();

            var detachedCriteria = DetachedCriteria.New(() => atendimentoItemVO.AtendimentoMesaPedido.Id == atendimentoMesaPedido.Id,
                                                        () => atendimentoItemVO.AtendimentoMesaPedido.Atendimento.Id == atendimentoMesaPedido.Atendimento.Id,
                                                        () => atendimentoItemVO.AtendimentoMesaPedido.Atendimento.Empresa.Id == empresa.Id);
            
            if (atendimentoItem != null)
            {
                detachedCriteria.Add(() => atendimentoItemVO.Id == atendimentoItem.Id);
            }

            // Only Valido items are printed except for ComandaConferencia, so a pedido must be
            // validated before a Novo print and a conferência can include items that are still
            // Invalido.
            if (impressaoComandaTipo != ImpressaoComandaTipoEnum.ComandaConferencia)
            {
                detachedCriteria.Add(() => atendimentoItemVO.Estado == AtendimentoItemEstadoEnum.Valido);
            }

            AtendimentoItemVO[] atendimentoItemArray = em.GetAllArray(
                                                                atendimentoItemVO,
                                                                ExpressionList.New(() => atendimentoItemVO.Id,
                                                                                   () => atendimentoItemVO.Atendimento.Id,
                                                                                   () => atendimentoItemVO.Atendimento.Empresa.Id,
                                                                                   () => atendimentoItemVO.AtendimentoMesaPedido.Id,
                                                                                   () => atendimentoItemVO.ProdutoEmbalagem.Id,
                                                                                   () => atendimentoItemVO.ProdutoEmbalagem.IsFichaIndividual,
                                                                                   () => atendimentoItemVO.Quantidade,
                                                                                   () => atendimentoItemVO.PontoVenda.Id,
                                                                                   () => atendimentoItemVO.PontoVenda.ImpressoraComanda.Id),
                detachedCriteria);

            ImpressoraComandaVO impressoraPadraoUsuario = PreferenciaUsuarioComandaBusiness.GetImpressoraPadraoComanda(em, empresa, usuario);

            foreach(var atendimentoItemIterator in atendimentoItemArray)
            {
                //Obter Impressoras de comanda atribuídas ao produto
                var impressaoComandaProdutoVO = new ImpressoraComandaProdutoVO();

                // The criteria variable is reassigned for each item, now filtering printer
                // assignments by the item's embalagem and the empresa.
                detachedCriteria = DetachedCriteria.New(
                    () => impressaoComandaProdutoVO.ProdutoEmbalagem.Id == atendimentoItemIterator.ProdutoEmbalagem.Id,
                    () => impressaoComandaProdutoVO.ImpressoraComanda.Empresa.Id == empresa.Id);

                // Stays null for every row, so each pending print is saved without a
                // DataImpressao.
                DateTime? dataImpressao = null;

                if (impressoraPadraoUsuario != null)
                {
                    detachedCriteria.Add(() => impressaoComandaProdutoVO.ImpressoraComanda.Id == impressoraPadraoUsuario.Id);
                }

                IList<ImpressoraComandaProdutoVO> listaImpressaoProdutoComanda = em.GetAllList(impressaoComandaProdutoVO,
                                                                ExpressionList.New(() => impressaoComandaProdutoVO.ImpressoraComanda.Id,
                                                                                   () => impressaoComandaProdutoVO.IsRespeitarPontoVenda),
                                                                detachedCriteria);

                foreach (var impressaoProdutoComanda in listaImpressaoProdutoComanda)
                {
                    InserirImpressaoComandaPendente(em, impressaoProdutoComanda, atendimentoItemIterator, dataImpressao, impressaoComandaTipo);

                    canPrint = true;
                }
            }

            return canPrint ? impressoraPadraoUsuario : null;
        }
        #endregion

        #region Bloqueio venda Cliente Consumidor

        /// <summary>
        /// Throws when the empresa has no consumer client. It returns true only when the comanda
        /// preference blocks sales to the consumer client and the atendimento's client is that
        /// client. atendimento.Cliente must be set.
        /// </summary>
        public static bool IsBloqueadoVendaClienteConsumidor(IEntityManager em, AtendimentoVO atendimento, EmpresaVO empresa)
        {
            var clienteConsumidorGeral = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(em, empresa, null, false);

            if (clienteConsumidorGeral == null)
            {
                throw new Exception("Cliente consumidor não configurado");
            }

            return PreferenciaEmpresaComandaBusiness.IsBloqueadoVendaClienteConsumidor(em, empresa, false) &&
                    atendimento.Cliente.Id == clienteConsumidorGeral.Id;
        }

        #endregion

        #region Lançar item de atendimento

        /// <summary>
        /// Builds the failure tuple: no result, an extra text and an exception made from the
        /// message. IncluirAtedimentoItem returns it on each early exit; its success path returns
        /// the result with null text and exception.
        /// </summary>
        internal static (IncluirItemResult, string, Exception) bdd(string pExtra, string pMsg)
        {
            return (null, pExtra, new Exception(pMsg));
        }

        /// <summary>
        /// Creates one pending print row for an item. The printer is the item's ponto de venda
        /// printer when the assignment asks to respect the ponto de venda and that printer is set;
        /// otherwise it is the assignment's printer. Ficha-individual embalagens mark the row as
        /// ficha with QtdImpressa 0, but a ComandaConferencia row is always saved with
        /// IsFichaIndividual false.
        /// </summary>
        private static void InserirImpressaoComandaPendente(IEntityManager em, ImpressoraComandaProdutoVO impressaoComandaProduto, AtendimentoItemVO atendimentoItem, DateTime? dataImpressao = null, ImpressaoComandaTipoEnum impressaoComandaTipo = ImpressaoComandaTipoEnum.Novo)
        {
            var impressaoComandaPendente = new ImpressaoPendenteComandaVO();

            impressaoComandaPendente.Atendimento = atendimentoItem.Atendimento;
            impressaoComandaPendente.AtendimentoItem = atendimentoItem;
            impressaoComandaPendente.AtendimentoMesaPedido = atendimentoItem.AtendimentoMesaPedido;

            if (impressaoComandaProduto.IsRespeitarPontoVenda && atendimentoItem.PontoVenda?.ImpressoraComanda != null)
            {
                impressaoComandaPendente.IsRespeitaPontoVenda = true;
                impressaoComandaPendente.ImpressoraComanda = atendimentoItem.PontoVenda.ImpressoraComanda;
            }
            else
            {
                impressaoComandaPendente.ImpressoraComanda = impressaoComandaProduto.ImpressoraComanda;
            }

            impressaoComandaPendente.DataCriacao = DateTime.Now;
            impressaoComandaPendente.DataImpressao = dataImpressao;
            impressaoComandaPendente.Tipo = impressaoComandaTipo;

            if (atendimentoItem.ProdutoEmbalagem.IsFichaIndividual)
            {
                impressaoComandaPendente.IsFichaIndividual = true;
                impressaoComandaPendente.QtdImpressa = 0;
            }

            if (impressaoComandaTipo == ImpressaoComandaTipoEnum.ComandaConferencia)
            {
                impressaoComandaPendente.IsFichaIndividual = false;
            }

            em.Save(impressaoComandaPendente);

            // Fichas are tied to the saved pending row, so it must be saved first to give them
            // something to reference.
            if (atendimentoItem.ProdutoEmbalagem.IsFichaIndividual)
            {
                GerarImpressaoPendenteFicha(em, impressaoComandaPendente, atendimentoItem);
            }
        }

        /// <summary>
        /// Saves one ficha row per unit of the item. A single object is reused, and MakeUnloaded
        /// with a null Id before each Save makes every pass insert a new row. The int counter is
        /// compared with the decimal quantity: 3 gives three rows and 2.5 gives three rows (0, 1
        /// and 2 are below 2.5).
        /// </summary>
        public static void GerarImpressaoPendenteFicha(IEntityManager em, ImpressaoPendenteComandaVO impressaoComandaPendente, AtendimentoItemVO atendimentoItem)
        {
            var comandasFicha = new ImpressaoPendenteComandaFichaVO();
            comandasFicha.ImpressaoPendenteComanda = impressaoComandaPendente;
            comandasFicha.DataCriacao = impressaoComandaPendente.DataCriacao;
            comandasFicha.DataImpressao = impressaoComandaPendente.DataImpressao;

            for (int contQtdFicha = 0; contQtdFicha < atendimentoItem.Quantidade; contQtdFicha++)
            {
                comandasFicha.MakeUnloaded();
                comandasFicha.Id = null;

                em.Save(comandasFicha);
            }
        }

        /// <summary>
        /// Finds every item sharing the given item's AtendimentoKit in the same atendimento and
        /// empresa, the given item included. Each one not yet Cancelado is set to Cancelado with
        /// only Estado saved, and a cancellation log from AtendimentoBusiness.GerarLogItem is saved
        /// for each change.
        /// </summary>
        public static void CancelarItensKit(IEntityManager em, EmpresaVO empresa, UsuarioVO usuario, AtendimentoItemVO atendimentoItem)
        {
            var itemKit = new AtendimentoItemVO();

            var itemList = em.GetAllArray(itemKit, ExpressionList.New(() => itemKit.Estado),
                                                   DetachedCriteria.New(() => itemKit.AtendimentoKit.Id == atendimentoItem.AtendimentoKit.Id,
                                                                        () => itemKit.Atendimento.Id == atendimentoItem.Atendimento.Id,
                                                                        () => itemKit.Atendimento.Empresa.Id == atendimentoItem.Atendimento.Empresa.Id));

            foreach (var item in itemList)
            {
                if (item.Estado != AtendimentoItemEstadoEnum.Cancelado)
                {
                    item.Estado = AtendimentoItemEstadoEnum.Cancelado;
                    em.Save(item, () => item.Estado);

                    var atendimentoItemLog = AtendimentoBusiness.GerarLogItem(em, empresa, usuario, atendimentoItem, AtendimentoItemLogTipoEnum.Cancelamento, true);
                    em.Save(atendimentoItemLog);
                }
            } 
        }

        /// <summary>
        /// Matches the trimmed argument against the stored CpfCnpj exactly, so any punctuation must
        /// match how the document is stored.
        /// </summary>
        public static ClienteVO GetClientePorCpf(IEntityManager em, string cpf)
        {
            ClienteVO cliente = new ClienteVO();

            cliente = EntityUtils.GetEntityByCriteria<ClienteVO>(em, cliente, ExpressionList.New(() => cliente.Id),
                                                                              DetachedCriteria.New(() => cliente.Pessoa.CpfCnpj == cpf.Trim()));

            return cliente;
        }

        /// <summary>
        /// Loads only the Id, enough to link a ponto de venda to new pedidos and items.
        /// </summary>
        public static PontoVendaVO GetPontoVenda(IEntityManager em, double idPontoVenda)
        {
            PontoVendaVO pontoVenda = new PontoVendaVO();

            return EntityUtils.GetEntityByCriteria<PontoVendaVO>(em, pontoVenda, ExpressionList.New(() => pontoVenda.Id),
                                                                                 DetachedCriteria.New(() => pontoVenda.Id == idPontoVenda));
        }

        /// <summary>
        /// Opens and disposes its own entity manager around the manager-based lookup.
        /// </summary>
        public static VendedorVO GetVendedor(EmpresaVO empresa, double vendedorId)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetVendedor(em, empresa, vendedorId);
            }
        }

        /// <summary>
        /// Returns the vendedor only if it belongs to the empresa, with its Senha loaded; otherwise
        /// the lookup yields null, which IncluirAtedimentoItem reports as a missing vendedor.
        /// </summary>
        public static VendedorVO GetVendedor(IEntityManager em, EmpresaVO empresa, double vendedorId)
        {
            VendedorVO vendedor = new VendedorVO();

            return EntityUtils.GetEntityByCriteria<VendedorVO>(em, vendedor,
                                                               ExpressionList.New(
                                                                () => vendedor.Id,
                                                                () => vendedor.Senha),
                                                               DetachedCriteria.New(() => vendedor.Empresa.Id == empresa.Id,
                                                                                    () => vendedor.Id == vendedorId));
        }

        /// <summary>
        /// Loads the comanda view with its current atendimento, including the client id.
        /// IncluirAtedimentoItem opens a new atendimento when Atendimento is null, and
        /// IsBloqueadoVendaClienteConsumidor reads the loaded client id.
        /// </summary>
        public static ComandaVW GetComandaVW(IEntityManager em, double comandaId)
        {
            ComandaVW comanda = new ComandaVW();

            return EntityUtils.GetEntityByCriteria<ComandaVW>(em, comanda, ExpressionList.New( () => comanda.Id,
                                                                                               () => comanda.Descricao,
                                                                                               () => comanda.Empresa.Id,
                                                                                               () => comanda.Atendimento.Id,
                                                                                               () => comanda.Atendimento.Cliente.Id,
                                                                                               () => comanda.Atendimento.Empresa.Id),
                                                                        DetachedCriteria.New(() => comanda.Id == comandaId));   
        }

        /// <summary>
        /// Reads the price and stock row of one embalagem in the empresa's given price table. It
        /// carries the values GravarAtendimentoItem copies, the IsKit flag that picks the kit path,
        /// and EstoqueAtual for the stock check.
        /// </summary>
        public static ProdutoConsultaVW GetProdutoConsultaVW(IEntityManager em, EmpresaVO empresa, TabelaPrecoVO tabelaPrecoPadrao, double produtoEmbalagemId)
        {
            ProdutoConsultaVW produtoConsulta = new ProdutoConsultaVW();

            return EntityUtils.GetEntityByCriteria<ProdutoConsultaVW>(em, produtoConsulta, ExpressionList.New(() => produtoConsulta.TabelaPreco.Id,
                                                                                                              () => produtoConsulta.ProdutoEmbalagem.Id,
                                                                                                              () => produtoConsulta.ProdutoEmbalagem.Produto.Id,
                                                                                                              () => produtoConsulta.ProdutoEmbalagem.Descricao,
                                                                                                              () => produtoConsulta.ProdutoEmbalagem.Ean,
                                                                                                              () => produtoConsulta.PrecoCompra,
                                                                                                              () => produtoConsulta.PrecoVenda,
                                                                                                              () => produtoConsulta.PrecoAtacado,
                                                                                                              () => produtoConsulta.Produto.IsKit,
                                                                                                              () => produtoConsulta.Produto.Id,
                                                                                                              () => produtoConsulta.PrecoCusto,
                                                                                                              () => produtoConsulta.QtdeMinimaPrecoAtacado,
                                                                                                              () => produtoConsulta.EstoqueAtual),
                                                                                               DetachedCriteria.New(() => produtoConsulta.Empresa.Id == empresa.Id,
                                                                                                                    () => produtoConsulta.ProdutoEmbalagem.Id == produtoEmbalagemId,
                                                                                                                    () => produtoConsulta.TabelaPreco.Id == tabelaPrecoPadrao.Id));   
        }

        /// <summary>
        /// Adds an item to a comanda and returns the result, an extra text and an exception.
        /// Missing vendedor, comanda or embalagem, the consumer-client block and a pedido held by
        /// another vendedor come back as a failure tuple. A vendedor with no single linked user, a
        /// missing consumer client and a stock shortage throw instead. All writes use the caller's
        /// manager, and nothing here commits.
        /// </summary>
        public static (IncluirItemResult, string, Exception Exception) IncluirAtedimentoItem(IEntityManager em, EmpresaVO empresa, double vendedorId, double comandaId, double produtoEmbalagemId, decimal quantidade, bool isFinalizarPedido, ClienteVO cliente = null, string observacao = null, PontoVendaVO pontoVenda = null, LocalizacaoComandaVO localizacaoComanda = null, IList<AtendimentoItemAdicionalVO> atendimentoItemAdicionalList = null, AtendimentoMesaPedidoVO atendimentoMesaPedido = null)
        {
            var vendedor = GetVendedor(em, empresa, vendedorId);

            if (vendedor == null)
            {
                return bdd(null, StringUtils.Format("Não existe vendedor com o código {0}.", vendedorId));
            }

            var comanda = GetComandaVW(em, comandaId);

            if (comanda == null)
            {
                return bdd(null, StringUtils.Format("Não existe comanda com o código {0}.", comandaId));
            }

            // empresa.Id must be set; Value throws on a null id.
            double dEmpresa = empresa.Id.Value;
            var usuariol = GetUsuarioLogado(em, dEmpresa, vendedorId);
            var incluirItemResult = new IncluirItemResult();

            // A comanda with no open atendimento gets one here, before the client block check,
            // using the given client or the consumer client and the localizacao.
            if (comanda.Atendimento == null)
            {
                incluirItemResult.Atendimento = GravarNovoAtendimento(em, empresa, usuariol, vendedor, comanda, cliente, localizacaoComanda);
            }
            else
            {
                incluirItemResult.Atendimento = comanda.Atendimento;
            }

            // When the block applies, the extra text is "-1" only if the atendimento was just
            // created and the user may identify a client; otherwise it is null. That lets the
            // caller tell an open-with-client retry apart from a plain refusal.
            if (IsBloqueadoVendaClienteConsumidor(em, incluirItemResult.Atendimento, empresa))
            {
                var _permitirIdentificarCliente = PreferenciaUsuarioComandaBusiness.IsPermitidoIdentificarCliente(em, empresa, usuariol);

                string _titile = null;

                if (comanda.Atendimento == null && _permitirIdentificarCliente)
                    _titile = CLIENTE_CONSUMIDOR_BLOQUEADO_IDENTIFICAR_CLIENTE.ToString();

                return bdd(_titile, "");
            }

            var tabelaPrecoPadrao = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(em, empresa, false);

            var produtoConsulta = GetProdutoConsultaVW(em, empresa, tabelaPrecoPadrao, produtoEmbalagemId);

            if (produtoConsulta == null)
            {
                return bdd(null, StringUtils.Format("Não existe embalagem com o código {0}.", produtoEmbalagemId));
            }

            // Throws on shortage unless the empresa allows selling without stock, so a refused
            // sale surfaces as an exception, not as a failure tuple.
            ChecarDisponibilidadeEstoque(empresa, usuariol, incluirItemResult.Atendimento, cliente, vendedor, produtoConsulta, quantidade);


            /* Se não veio o pedido por parâmetro, busca um pedido aberto ou cria */
            if (atendimentoMesaPedido == null)
            {
                // The check against other vendedores runs only when no pedido was passed in; a
                // given pedido is used as is.
                var pedidoAbertoOutroVendedor = VerificaPedidoAbertoPorOutroVendedor(em, empresa, vendedor, incluirItemResult.Atendimento);

                if (pedidoAbertoOutroVendedor != null)
                {
                    var message = StringUtils.Format(StringUtils.Format("Já há um pedido aberto pelo vendedor [{0:0} - {1}] na Comanda {2:0}. Atendimento {3:0}.",
                      pedidoAbertoOutroVendedor.Atendimento.Vendedor.Id,
                      pedidoAbertoOutroVendedor.Atendimento.Vendedor.PessoaFisica.Pessoa.NomeRazao,
                      pedidoAbertoOutroVendedor.Atendimento.Comanda.Id,
                      pedidoAbertoOutroVendedor.Atendimento.Id));

                    return bdd(message, "");
                }

                // Gets or creates this vendedor's open pedido without finalizing it; sending is
                // handled below.
                atendimentoMesaPedido = GetAtendimentoMesaPedido(em, empresa, usuariol, vendedor, incluirItemResult.Atendimento, pontoVenda, false, true);
            }

            incluirItemResult.AtendimentoMesaPedido = atendimentoMesaPedido;

            // Kit products record one item per component, others go through GravarAtendimentoItem
            // with the adicionais. Both save the items as Invalido (the false argument).
            // Adicionais are not passed on the kit path.
            if (produtoConsulta.Produto.IsKit)
            {
                GravarAtendimentoItensKit(em, empresa, incluirItemResult.Atendimento, vendedor, incluirItemResult.AtendimentoMesaPedido, produtoConsulta, pontoVenda, Convert.ToDecimal(quantidade), false, observacao);
            }
            else
            {
                GravarAtendimentoItem(em, incluirItemResult.Atendimento, vendedor, incluirItemResult.AtendimentoMesaPedido, produtoConsulta, pontoVenda, Convert.ToDecimal(quantidade), false, observacao, atendimentoItemAdicionalList);
            }

            /* Se marcou para finalizar o pedido */
            if (isFinalizarPedido)
            {
                // Items must be Valido before GravarImpressaoComanda runs, because a Novo print
                // only picks Valido items; the totals are then recomputed over the validated
                // items.
                MarcarAtendimentoMesaPedidoEnviado(em, incluirItemResult.AtendimentoMesaPedido);
                AlterarEstadoAtendimentoItens(em, incluirItemResult.AtendimentoMesaPedido, AtendimentoItemEstadoEnum.Valido);
            }

            if (isFinalizarPedido)
            {
                incluirItemResult.ImpressoraPadrao = GravarImpressaoComanda(em, usuariol, incluirItemResult.AtendimentoMesaPedido);
                CalcularTotaisAtendimento(em, incluirItemResult.Atendimento, incluirItemResult.AtendimentoMesaPedido);
            }

            return (incluirItemResult, null, null);
        }

        /// <summary>
        /// Checks stock for the embalagem. saldo = EstoqueAtual − (requested + emAberto), where
        /// emAberto is the open-item count for the embalagem minus the positive request, and only
        /// applies when the supervisor preference is on. Example: stock 10, count 8, request 3
        /// gives emAberto 5 and saldo 2; with the preference off, saldo is 10 − 3 = 7. A negative
        /// saldo may log the shortage and then throws unless the empresa allows selling without
        /// stock.
        /// </summary>
        private static void ChecarDisponibilidadeEstoque(EmpresaVO empresa, UsuarioVO usuario, AtendimentoVO atendimento, ClienteVO cliente, VendedorVO vendedor, ProdutoConsultaVW produtoConsulta, decimal quantidadeSolicitada)
        {
            ProdutoEmbalagemVO produtoEmbalagem = produtoConsulta.ProdutoEmbalagem;

            var isRealizarAtendimentoSemEstoque = PreferenciaEmpresaAtendimentoBusiness.IsRealizarAtendimentoSemEstoque(empresa);

            var isPedirSupervisorChecarEstoqueEmbalagensAtendimentoAbertos = PreferenciaEmpresaAtendimentoBusiness.IsPedirSupervisorChecarEstoqueEmbalagensAtendimentoAbertos(empresa);

            decimal emAberto = 0;

            if (isPedirSupervisorChecarEstoqueEmbalagensAtendimentoAbertos)
            {
                emAberto = AtendimentoBusiness.AtendimentoItensEmAbertoCount(empresa, produtoConsulta.ProdutoEmbalagem);

                if (quantidadeSolicitada > 0)
                {
                    emAberto -= quantidadeSolicitada;
                }
            }

            var _saldoDisponivel = produtoConsulta.EstoqueAtual - (quantidadeSolicitada + emAberto);

            // verifica se tem estoque suficiente para exposição e se não esta em aberto
            if (_saldoDisponivel < 0)
            {
                // The shortage log depends on a user preference and is written before the decision
                // to throw, so it is recorded even when the sale is refused.
                if (PreferenciaUsuarioEstoqueBusiness.IsGerarLogProdutoEmFalta(empresa, usuario))
                {
                    EstoqueBusiness.GerarLogProdutoEmFalta(atendimento, produtoConsulta.ProdutoEmbalagem, produtoConsulta.EstoqueAtual, quantidadeSolicitada, usuario, cliente, vendedor);
                }

                if (!isRealizarAtendimentoSemEstoque)
                {
                    if (isPedirSupervisorChecarEstoqueEmbalagensAtendimentoAbertos)
                    {
                        // This message figure subtracts only the open quantity from the stock,
                        // without the request, and shows it as the current stock.
                        decimal saldoDisponivel = produtoConsulta.EstoqueAtual - emAberto;

                        throw new Exception(StringUtils.Format("Produto [{0:0} - {1}] sem estoque. Em Aberto: {2}. Estoque atual {3}. Estoque solicitado {4}.", produtoEmbalagem.Id, produtoEmbalagem.Descricao,
                                                                                                                                                               FormaterUtils.FormatDecimal(emAberto), FormaterUtils.FormatDecimal(saldoDisponivel),
                                                                                                                                                               FormaterUtils.FormatDecimal(quantidadeSolicitada)));
                    }
                    else
                    {
                        throw new Exception(StringUtils.Format("Produto [{0:0} - {1}] sem estoque. Estoque atual {2}. Estoque solicitado {3}.", produtoEmbalagem.Id, produtoEmbalagem.Descricao,
                                                                                                                                               FormaterUtils.FormatDecimal(produtoConsulta.EstoqueAtual), FormaterUtils.FormatDecimal(quantidadeSolicitada)));
                    }
                }
            }
        }
        #endregion

        #region Enviar Atendimento Mesa
        /// <summary>
        /// Sends the vendedor's open pedido on a comanda. The open atendimento and open pedido must
        /// already exist; neither is created, and each missing one returns an ErrorReturn. It
        /// validates the items, saves the sent flags, recomputes totals, queues prints, then
        /// commits the caller's manager, so that manager must hold an open transaction. The print
        /// delegate runs only after the commit. Null means success.
        /// </summary>
        public static ErrorReturn EnviarAtendimentoMesa(IEntityManager em, EmpresaVO empresa, ComandaVO comanda, VendedorVO vendedor, UsuarioVO usuario, Action<EmpresaVO, ImpressoraComandaVO, AtendimentoVO, AtendimentoMesaPedidoVO, ImpressaoComandaTipoEnum> ImprimirComandaPendenteDelegate = null)
        {
            // Sets the empresa on the comanda because the GetAtendimento overload reads the
            // comanda through its own criteria and the new-atendimento path reads comanda.Empresa.
            comanda.Empresa = empresa;

            AtendimentoVO atendimento = GetAtendimento(em, empresa, usuario, vendedor, comanda, false);
            if (atendimento == null)
            {
                return new ErrorReturn("Não existe atendimento aberto para esta mesa");
            }

            AtendimentoMesaPedidoVO atendimentoMesaPedido = GetAtendimentoMesaPedido(em, empresa, usuario, vendedor, atendimento, null, false);
            if (atendimentoMesaPedido == null)
            {
                return new ErrorReturn("Não existe mesa aberta para este atendimento");
            }

            atendimentoMesaPedido.DataEnvio = DateTime.Now;
            atendimentoMesaPedido.IsEnviado = true;

            // The item states change through their own UPDATE before the pedido's sent flags are
            // saved; both are in the same transaction and are committed together below.
            AlterarEstadoAtendimentoItens(em, atendimentoMesaPedido, AtendimentoItemEstadoEnum.Valido);
            em.Save(atendimentoMesaPedido, () => atendimentoMesaPedido.DataEnvio, () => atendimentoMesaPedido.IsEnviado);
            CalcularTotaisAtendimento(em, atendimento, atendimentoMesaPedido);

            ImpressoraComandaVO impressoraPadrao = null;

            // IsEnviado was set to true just above, so this branch always runs and the print queue
            // is always attempted.
            if (atendimentoMesaPedido.IsEnviado)
            {
                impressoraPadrao = GravarImpressaoComanda(em, usuario, atendimentoMesaPedido);
            }

            em.CommitTransaction();

            /* Importante colocar a impressão depois do commit, para que possa existir em outra instãncia do EntityManager */
            if (impressoraPadrao != null && ImprimirComandaPendenteDelegate != null)
            {
                ImprimirComandaPendenteDelegate(empresa, impressoraPadrao, atendimento, atendimentoMesaPedido, ImpressaoComandaTipoEnum.Novo);
            }

            return null;
        }

        /// <summary>
        /// Queues a conferência print of the whole open atendimento on the user's default comanda
        /// printer. The user is resolved from the vendedor, and no atendimento is created. Any
        /// exception, including from the user lookup, is turned into an ErrorReturn carrying its
        /// message; null means the row was queued.
        /// </summary>
        public static ErrorReturn InserirImpressaoConferencia(IEntityManager em, EmpresaVO empresa, ComandaVO comanda, VendedorVO vendedor)
        {
            try
            {
                double dEmpresa = empresa.Id.Value;
                double dVendedor = vendedor.Id.Value;
                var usuariol = GetUsuarioLogado(em, dEmpresa, dVendedor);

                AtendimentoVO atendimento = GetAtendimento(em, empresa, usuariol, vendedor, comanda, false);
                if (atendimento == null)
                {
                    return new ErrorReturn("Não existe atendimento aberto para esta mesa");
                }

                var impressoraPadrao = PreferenciaUsuarioComandaBusiness.GetImpressoraPadraoComanda(em, empresa, usuariol);

                if (impressoraPadrao == null)
                {
                    return new ErrorReturn("Não existe atendimento aberto para esta mesa");
                }

                // The conferência row is tied only to the atendimento, with no item or pedido, and
                // is left without a DataImpressao.
                InserirImpressaoConferenciaPendente(em, impressoraPadrao, atendimento, null, ImpressaoComandaTipoEnum.ComandaConferencia);

            }
            catch (Exception ex)
            {
                return new ErrorReturn(ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Saves one pending print row for an atendimento and printer, with no item or pedido.
        /// isFichaIndividual sets the ficha flags, but a ComandaConferencia row is always stored
        /// with IsFichaIndividual false. Exceptions are rethrown unchanged.
        /// </summary>
        public static void InserirImpressaoConferenciaPendente(IEntityManager em, ImpressoraComandaVO impressoraComanda, AtendimentoVO atendimento, DateTime? dataImpressao = null, PelnoDex.Domain.Enums.Atendimento.Comanda.ImpressaoComandaTipoEnum impressaoComandaTipo = PelnoDex.Domain.Enums.Atendimento.Comanda.ImpressaoComandaTipoEnum.Novo, bool isFichaIndividual = false)
        {
            try
            {
                var impressaoComandaPendente = new ImpressaoPendenteComandaVO();

                impressaoComandaPendente.Atendimento = atendimento;
                impressaoComandaPendente.ImpressoraComanda = impressoraComanda;
                impressaoComandaPendente.Tipo = impressaoComandaTipo;
                impressaoComandaPendente.DataCriacao = DateTime.Now;
                impressaoComandaPendente.DataImpressao = dataImpressao;
                if (isFichaIndividual)
                {
                    impressaoComandaPendente.IsFichaIndividual = true;
                    impressaoComandaPendente.QtdImpressa = 0;
                }
                if (impressaoComandaTipo == ImpressaoComandaTipoEnum.ComandaConferencia)
                {
                    impressaoComandaPendente.IsFichaIndividual = false;
                }

                em.Save(impressaoComandaPendente);
            }
            catch (Exception)
            {

                throw;
            }
        }
        #endregion

        /* 
         * Cancelar Atendimento Mesa
         */

        public static ErrorReturn CancelarAtendimentoMesa(IEntityManager em, EmpresaVO empresa, ComandaVO comanda, VendedorVO vendedor, UsuarioVO usuario)
        {
            // CancelarAtendimentoMesa cancels the vendedor's open pedido on the comanda. Every
            // item of the pedido is set Cancelado and logged, and the pedido's cancel flags and
            // user are saved. If the open atendimento has no other uncancelled pedido, the
            // atendimento is cancelled too, and totals are recomputed at the end. A missing
            // atendimento or pedido returns an ErrorReturn before anything changes.
            comanda.Empresa = empresa;

            AtendimentoVO atendimento = GetAtendimento(em, empresa, usuario, vendedor, comanda, false);

            if (atendimento == null)
            {
                return new ErrorReturn("Atendimento inválido.");
            }

            AtendimentoMesaPedidoVO atendimentoMesaPedido = GetAtendimentoMesaPedido(em, empresa, usuario, vendedor, atendimento, null, false);

            if (atendimentoMesaPedido == null)
            {
                return new ErrorReturn("Pedido inválido.");
            }

            // GetAtendimentoItems returns every item of the pedido whatever its state, so items
            // already cancelled are set again and get another log entry.
            IList<AtendimentoItemVO> atendimentoItemList = GetAtendimentoItems(em, atendimentoMesaPedido);

            foreach (var atendimentoItem in atendimentoItemList)
            {
                atendimentoItem.Estado = AtendimentoItemEstadoEnum.Cancelado;
                em.Save(atendimentoItem, () => atendimentoItem.Estado);

                var atendimentoItemLog = AtendimentoBusiness.GerarLogItem(em, empresa, usuario, atendimentoItem, AtendimentoItemLogTipoEnum.Cancelamento, true);
                em.Save(atendimentoItemLog);
            }

            atendimentoMesaPedido.UsuarioCancelamento = usuario;
            atendimentoMesaPedido.DataCancelamento = DateTime.Now;
            atendimentoMesaPedido.IsCancelado = true;

            em.Save(atendimentoMesaPedido, () => atendimentoMesaPedido.UsuarioCancelamento, () => atendimentoMesaPedido.DataCancelamento, () => atendimentoMesaPedido.IsCancelado);

            // Runs after this pedido's cancel flag is saved, so it is already excluded. Example:
            // one earlier sent pedido still uncancelled gives a count of 1 and the atendimento
            // stays open; a count of 0 cancels the atendimento.
            var atendimentoMesaPedidoVO = new AtendimentoMesaPedidoVO();

            var atendimentoMesaPedidoList = em.GetAll(atendimentoMesaPedidoVO, ExpressionList.New(() => atendimentoMesaPedidoVO.Id), DetachedCriteria.New(() => atendimentoMesaPedidoVO.Atendimento.Id == atendimento.Id,
                                                                                                                                                           () => atendimentoMesaPedidoVO.Atendimento.Empresa.Id == empresa.Id,
                                                                                                                                                           () => atendimentoMesaPedidoVO.Atendimento.Estado == AtendimentoEstadoEnum.Aberto,
                                                                                                                                                           () => atendimentoMesaPedidoVO.IsCancelado != true));
            if (atendimentoMesaPedidoList.Count == 0)
            {
                atendimento.Estado = AtendimentoEstadoEnum.Cancelado;
                atendimento.DataHoraCancelamento = DateTime.Now;
                atendimento.UsuarioCancelamento = usuario;
                em.Save(atendimento, () => atendimento.Estado, () => atendimento.DataHoraCancelamento, () => atendimento.UsuarioCancelamento);
            }

            CalcularTotaisAtendimento(em, atendimento, atendimentoMesaPedido);

            return null;
        }
        #region Cancelar Atendimento Item - Gourmet
        /// <summary>
        /// Cancels one item found by atendimento and item id; a missing item throws from
        /// GetAtendimentoItem. An item already Cancelado leaves everything unchanged and returns
        /// null. A kit component cancels the whole kit, and other items are cancelled and logged
        /// alone. When an open pedido of the vendedor is found, the atendimento totals are
        /// recomputed.
        /// </summary>
        public static ErrorReturn CancelarAtendimentoItem(IEntityManager em, EmpresaVO empresa, VendedorVO vendedor, UsuarioVO usuario, double idAtendimento, double idAtendimentoItem)
        {
            AtendimentoItemVO atendimentoItem = GetAtendimentoItem(em, idAtendimento, idAtendimentoItem);
            AtendimentoVO atendimento = atendimentoItem.Atendimento;

            if (atendimentoItem.Estado != AtendimentoItemEstadoEnum.Cancelado)
            {
                if (atendimentoItem.AtendimentoKit != null)
                {
                    CancelarItensKit(em, empresa, usuario, atendimentoItem);
                }
                else
                {
                    atendimentoItem.Estado = AtendimentoItemEstadoEnum.Cancelado;
                    em.Save(atendimentoItem, () => atendimentoItem.Estado);

                    var atendimentoItemLog = AtendimentoBusiness.GerarLogItem(em, empresa, usuario, atendimentoItem, AtendimentoItemLogTipoEnum.Cancelamento, true);
                    em.Save(atendimentoItemLog);
                }

                // Without a vendedor argument the item's own vendedor is used, so the open pedido
                // searched next is the one belonging to whoever added the item.
                if (vendedor == null)
                {
                    vendedor = atendimentoItem.Vendedor;
                }

                AtendimentoMesaPedidoVO atendimentoMesaPedido = GetAtendimentoMesaPedido(em, empresa, usuario, vendedor, atendimento, null, false);
                // This error is returned after the item's cancellation has already been saved
                // through the manager; only the totals update is skipped.
                if (atendimentoMesaPedido == null)
                {
                    return new ErrorReturn("Não existe pedido aberto para este atendimento");
                }
                CalcularTotaisAtendimento(em, atendimento, atendimentoMesaPedido);
            }

            return null;
        }
        #endregion

        #region Consultas
        /// <summary>
        /// Returns every product group with Id and description, with no empresa filter.
        /// </summary>
        public static IList<ProdutoGrupoVO> GetGrupoList()
        {
            ProdutoGrupoVO produtoGrupoVO = new ProdutoGrupoVO();
            return EntityUtils.GetAll<ProdutoGrupoVO>(produtoGrupoVO, ExpressionList.New(() => produtoGrupoVO.Id,
                                                                                         () => produtoGrupoVO.Descricao));
        }

        /// <summary>
        /// Returns every comanda with Id and empresa id, for all empresas.
        /// </summary>
        public static IList<ComandaVO> GetComandaList()
        {
            ComandaVO comandaVO = new ComandaVO();
            return EntityUtils.GetAll<ComandaVO>(comandaVO, ExpressionList.New(
                                                                () => comandaVO.Id,
                                                                () => comandaVO.Empresa.Id));
        }

        #endregion

        #region Verificar mesa em aberto - Gourmet
        /// <summary>
        /// Formats month/day/year from DataHora and hours:minutes:seconds from the Hora time span,
        /// each padded to two digits (day 5 becomes "05"). TimeSpan.Hours drops any whole days the
        /// span may hold.
        /// </summary>
        public static string GetMesaTempoTotalStr(AtendimentoVO atendimento)
        {
            string tempoTotalMesa = StringUtils.Format(@"{0}/{1}/{2} {3}:{4}:{5}", atendimento.DataHora.Month.ToString("00"), atendimento.DataHora.Day.ToString("00"),
                                                                                   atendimento.DataHora.Year,
                                                                                   atendimento.Hora.Hours.ToString("00"), atendimento.Hora.Minutes.ToString("00"), atendimento.Hora.Seconds.ToString("00"));

            return tempoTotalMesa;
        }

        /* Obter Total da Mesa  */
        public static decimal GetMesaValorTotal(ComandaVO comanda)
        {
            // Opens its own entity manager and finds the comanda's open atendimento without
            // creating one, so the null user and vendedor are never used. comanda.Empresa must be
            // set. No open atendimento gives 0; any other failure is rethrown.
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    AtendimentoVO atendimento = GetAtendimento(em, comanda.Empresa, null, null, comanda, false);
                    if (atendimento == null)
                    {
                        return 0;
                    }

                    decimal valorTotalMesa = GetMesaValorTotal(em, atendimento);

                    return valorTotalMesa;
                }
                catch
                {
                    throw;
                }
            }
        }

        /*
         * Soma o valor líquido dos itens ativos do atendimento
         */
        public static decimal GetMesaValorTotal(IEntityManager em, AtendimentoVO atendimento)
        {
            var atendimentoItem = new AtendimentoItemVO();

            // Builds a SUM over ValorTotalLiquido restricted to the atendimento and Estado Valido,
            // so Invalido items of unsent pedidos and cancelled items are left out. The query is
            // rendered to SQL text for the manager's database and run as a scalar.
            var command = DBQuery.Select()
                                        .Field(DBAggregate.Aggregate(AggregateFunction.Sum,
                                            DBField.Field(() => atendimentoItem.ValorTotalLiquido)))
                                        .From(atendimentoItem)
                                        .WhereField(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Atendimento,
                                            Compare.Equal, DBConst.Int32(atendimento.Id))
                                        .AndWhere(atendimentoItem.TableAttribute.Name, () => atendimentoItem.Estado,
                                            Compare.Equal, DBConst.Int32(AtendimentoItemEstadoEnum.Valido));

            var strSqlCommand = command.ToSQLString(em.DatabaseSqlBuilder(), false);

            return DataUtils.ExecuteScalar<decimal>(em, strSqlCommand);
        }

        #endregion

        #region Atendimento de mesa - Gourmet

        /* Obter lista de produtos */
        public static IList<ProdutoEmbalagemVO> GetProdutoEmbalagemList(double grupoId)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetProdutoEmbalagemList(em, grupoId);
            }
        }

        /// <summary>
        /// Lists the embalagens of every product in the group with Id, description and product id.
        /// </summary>
        public static IList<ProdutoEmbalagemVO> GetProdutoEmbalagemList(IEntityManager em, double grupoId)
        {
            ProdutoEmbalagemVO produtoEmbalagemVO = new ProdutoEmbalagemVO();

            var resultList = em.GetAllArray(produtoEmbalagemVO, ExpressionList.New(
                                                                    () => produtoEmbalagemVO.Id,
                                                                    () => produtoEmbalagemVO.Descricao,
                                                                    () => produtoEmbalagemVO.Produto.Id),
                                                                    DetachedCriteria.New(() => produtoEmbalagemVO.Produto.Grupo.Id == grupoId));
            return resultList;
        }

        /* Obter lista de produtos favoritos de mesa */
        public static IList<ProdutoEmbalagemVO> GetProdutoEmbalagemMesaFavoritoList(IEntityManager em)
        {
            // Reads the favourites view and returns its embalagens in view order, or an empty
            // array when the view has no rows.
            ProdutoMesaFavoritoVW produtoMesaFavoritoVW = new ProdutoMesaFavoritoVW();

            var resultList = em.GetAllArray(produtoMesaFavoritoVW, ExpressionList.New(
                                                                () => produtoMesaFavoritoVW.ProdutoEmbalagem.Id,
                                                                () => produtoMesaFavoritoVW.ProdutoEmbalagem.Descricao,
                                                                () => produtoMesaFavoritoVW.ProdutoEmbalagem.Produto.Id));

            if (!resultList.Any())
            {
                return new ProdutoEmbalagemVO[] { };
            }

            ProdutoEmbalagemVO[] listEmbalagem = new ProdutoEmbalagemVO[resultList.Length];

            for (int i = 0; i < resultList.Length; i++)
            {
                listEmbalagem[i] = resultList[i].ProdutoEmbalagem;
            }

            return listEmbalagem;
        }

        /// <summary>
        /// Returns every item of the pedido in its atendimento and empresa whatever the state, with
        /// only Id and embalagem Id loaded. CancelarAtendimentoMesa relies on the unfiltered state
        /// to cancel the whole pedido.
        /// </summary>
        public static IList<AtendimentoItemVO> GetAtendimentoItems(IEntityManager em, AtendimentoMesaPedidoVO atendimentoMesaPedido)
        {
            AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();

            return em.GetAllArray(atendimentoItem, ExpressionList.New(() => atendimentoItem.Id,
                                                                      () => atendimentoItem.ProdutoEmbalagem.Id),
                                                   DetachedCriteria.New(() => atendimentoItem.AtendimentoMesaPedido.Id == atendimentoMesaPedido.Id,
                                                                        () => atendimentoItem.AtendimentoMesaPedido.Atendimento.Id == atendimentoMesaPedido.Atendimento.Id,
                                                                        () => atendimentoItem.AtendimentoMesaPedido.Atendimento.Empresa.Id == atendimentoMesaPedido.Atendimento.Empresa.Id));
        }
        #endregion

    }
}
