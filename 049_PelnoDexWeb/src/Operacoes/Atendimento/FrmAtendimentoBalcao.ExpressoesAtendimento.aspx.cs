/*
 * Builds and caches, for the counter service page, static lists of member paths and member
 * expressions over AtendimentoVO, AtendimentoItemVO, ServicoItemVO, ServicoVO, ProdutoEmbalagemVO,
 * ProdutoConsultaVW, TabelaPrecoVO and ProdutoPesquisaAtendimentoVC, next to properties that hold
 * the page's controls and arguments. Each static getter makes a throwaway instance of the entity
 * type so its lambdas can name members. It builds its list on the first read, stores it in a
 * private static backing field and returns that stored value on every later read. Four getters
 * turn the lambdas into strings through ExpressionProcessor, and the rest keep the
 * Expression<Func<object>> lambdas themselves. No getter reads another, so they can be used in any
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web.Services;
using Veltatec.Business;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Domain.Contracts;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.OrdemServico;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Web.Gui.Controls.Operacao.Atendimento;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.Gui.Controls.Operacao.CRM;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmAtendimentoBalcao : WPGenerica
    {
        /// <summary>
        /// Auto-properties with no initializer, so each reference stays null until something
        /// assigns it; they are instance members, unlike the static caches below.
        /// </summary>
        protected UcAtendimentoOperacao ucAtendimentoOperacao { get; set; }
        public string TabId { get; set; }
        public string GridId { get; set; }
        /// <summary>
        /// The property has the same name as its type, so inside this class an unqualified
        /// TributacaoArgs can mean either the type or this property, depending on how it is used.
        /// </summary>
        protected TributacaoArgs TributacaoArgs { get; set; }
        /// <summary>
        /// An enum-typed auto-property starts at the enum's zero value until it is set.
        /// </summary>
        protected OperacaoTipoEnum OperacaoTipo { get; set; }
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }
        protected Ext.Net.KeyMap KeyMap { get; set; }
        protected UcDesistenciaMotivo ucDesistenciaMotivo { get; set; }

        protected PWindow WindowEquivalencia { get; set; }

        protected PHidden HiddenConsultaEquivalencia { get; set; }

        protected UcConsulta UcConsultaEquivalencia { get; set; }
        

        /// <summary>
        /// Backing field for the set below, where null means it has not been built yet. It is
        /// static, so one set is shared by all page instances and requests, and a change any caller
        /// makes to it is seen by every other caller.
        /// </summary>
        private static HashSet<string> expressionArrayUpdateGridItem = null;

        /// <summary>
        /// Returns the access paths for ten AtendimentoItem members reached through a
        /// ProdutoPesquisaAtendimentoVC. Because the result is a HashSet, Contains on it is a hash
        /// lookup rather than a scan.
        /// </summary>
        private static HashSet<string> ExpressionArrayUpdateGridItem
        {
            get
            {
                // This instance is created on every read, even after the cache is filled, because
                // this line runs before the ?? check. It only gives the lambdas an object whose
                // members they can name.
                ProdutoPesquisaAtendimentoVC produtoPesquisaAtendimento = new ProdutoPesquisaAtendimentoVC();

                // Unlike the other string caches, this one passes an array of ten separate lambdas
                // to GetAccessPaths, and each lambda is a two-step chain through AtendimentoItem.
                // On the first read the field is null, so ?? evaluates the right side and the
                // result is stored. On every later read the field is non-null, so ?? skips the
                // right side and the stored set is returned unchanged.
                expressionArrayUpdateGridItem = expressionArrayUpdateGridItem ?? ExpressionProcessor
                .GetAccessPaths(ExpressionList
                .NewArray(
                     () => produtoPesquisaAtendimento.AtendimentoItem.Estado,
                     () => produtoPesquisaAtendimento.AtendimentoItem.ValorUnitarioBruto,
                     () => produtoPesquisaAtendimento.AtendimentoItem.Quantidade,
                     () => produtoPesquisaAtendimento.AtendimentoItem.DescontoValor,
                     () => produtoPesquisaAtendimento.AtendimentoItem.DescontoProdutoValor,
                     () => produtoPesquisaAtendimento.AtendimentoItem.AcrescimoValor,
                     () => produtoPesquisaAtendimento.AtendimentoItem.AcrescimoProdutoValor,
                     () => produtoPesquisaAtendimento.AtendimentoItem.OutrasDespesasValor,
                     () => produtoPesquisaAtendimento.AtendimentoItem.OutrasDespesasProdutoValor,
                     () => produtoPesquisaAtendimento.AtendimentoItem.ValorTotalLiquido)
                );
                // If two first reads run at the same time, both may build the set before either
                // stores it. One of the two results is kept, and both are built from the same
                // lambdas.
                return expressionArrayUpdateGridItem;
            }
        }

        /// <summary>
        /// Cached as a plain array, which is mutable, so writing to an element changes it for every
        /// later caller as well.
        /// </summary>
        private static string[] expressionArrayAtendimento = null;

        /// <summary>
        /// Path list for the header members of an AtendimentoVO. It covers Cliente, Vendedor, date
        /// and time, the ValorTotal, Desconto, Acrescimo and OutrasDespesas groups with their
        /// Produto and Servico variants, the delivery fields Veiculo and Entregador, and OsCampo1
        /// through OsCampo15.
        /// </summary>
        private static string[] ExpressionArrayAtendimento
        {
            get
            {
                AtendimentoVO atendimento = new AtendimentoVO();

                // A single lambda wraps the whole ExpressionList.Fields call, so the members are
                // arguments inside one expression tree rather than separate lambdas.
                // GetAccessPathList works on that tree, and ToArray copies its sequence into the
                // array that gets cached. Reference members such as Cliente and CanalVenda are
                // named whole, not through .Id.
                expressionArrayAtendimento = expressionArrayAtendimento ?? ExpressionProcessor.GetAccessPathList(() => ExpressionList
                    .Fields(
                        atendimento.Cliente,
                        atendimento.Vendedor,
                        atendimento.DataHora,
                        atendimento.Hora,
                        atendimento.Comprador,
                        atendimento.Fone,
                        atendimento.CpfCnpjIdentificacao,
                        atendimento.CanalVenda,
                        atendimento.Observacoes,
                        atendimento.Estado,
                        atendimento.ValorTotalBruto,
                        atendimento.ValorTotalBrutoProduto,
                        atendimento.ValorTotalBrutoServico,
                        atendimento.ValorTotalLiquido,
                        atendimento.ValorTotalLiquidoProduto,
                        atendimento.ValorTotalLiquidoServico,
                        atendimento.DescontoValor,
                        atendimento.DescontoPercentual,
                        atendimento.DescontoProdutoValor,
                        atendimento.DescontoProdutoValorFinal,
                        atendimento.DescontoProdutoPercentual,
                        atendimento.DescontoServicoValor,
                        atendimento.DescontoServicoValorFinal,
                        atendimento.DescontoServicoPercentual,
                        atendimento.AcrescimoValor,
                        atendimento.AcrescimoPercentual,
                        atendimento.AcrescimoProdutoValor,
                        atendimento.AcrescimoProdutoValorFinal,
                        atendimento.AcrescimoProdutoPercentual,
                        atendimento.AcrescimoServicoValor,
                        atendimento.AcrescimoServicoValorFinal,
                        atendimento.AcrescimoServicoPercentual,
                        atendimento.OutrasDespesasValor,
                        atendimento.OutrasDespesasPercentual,
                        atendimento.OutrasDespesasProdutoValor,
                        atendimento.OutrasDespesasProdutoValorFinal,
                        atendimento.OutrasDespesasProdutoPercentual,
                        atendimento.OutrasDespesasServicoValor,
                        atendimento.OutrasDespesasServicoValorFinal,
                        atendimento.OutrasDespesasServicoPercentual,
                        atendimento.IsRetirarItem,
                        atendimento.IsEntrega,
                        atendimento.Veiculo,
                        atendimento.Entregador,
                        atendimento.OsCampo1,
                        atendimento.OsCampo2,
                        atendimento.OsCampo3,
                        atendimento.OsCampo4,
                        atendimento.OsCampo5,
                        atendimento.OsCampo6,
                        atendimento.OsCampo7,
                        atendimento.OsCampo8,
                        atendimento.OsCampo9,
                        atendimento.OsCampo10,
                        atendimento.OsCampo11,
                        atendimento.OsCampo12,
                        atendimento.OsCampo13,
                        atendimento.OsCampo14,
                        atendimento.OsCampo15)
                    ).ToArray();

                return expressionArrayAtendimento;
            }
        }

        /// <summary>
        /// Static backing field, null until the first read of the property below.
        /// </summary>
        private static string[] expressionArrayAtendimentoItem = null;

        /// <summary>
        /// Path list for AtendimentoItemVO. It includes the parent Atendimento reference,
        /// ProdutoEmbalagem, the price members (PrecoCompra, PrecoCusto, PrecoVenda, PrecoAtacado
        /// with QtdeMinimaPrecoAtacado), the per-item Desconto, Acrescimo and OutrasDespesas value
        /// and percentage pairs, and the DataEntrega and IsEntrega delivery members.
        /// </summary>
        private static string[] ExpressionArrayAtendimentoItem
        {
            get
            {
                AtendimentoItemVO atendimentoItem = new AtendimentoItemVO();

                // Built with the same single-tree shape as ExpressionArrayAtendimento, over an
                // AtendimentoItemVO instance. To add a column, add an argument to Fields; the
                // array is built only once for the life of the static field.
                expressionArrayAtendimentoItem = expressionArrayAtendimentoItem ?? ExpressionProcessor.GetAccessPathList(() => ExpressionList
                    .Fields(
                        atendimentoItem.Atendimento,
                        atendimentoItem.ProdutoEmbalagem,
                        atendimentoItem.Descricao,
                        atendimentoItem.Ean,
                        atendimentoItem.Estado,
                        atendimentoItem.DataInclusao,
                        atendimentoItem.PrecoCompra,
                        atendimentoItem.PrecoCusto,
                        atendimentoItem.PrecoVenda,
                        atendimentoItem.PrecoAtacado,
                        atendimentoItem.QtdeMinimaPrecoAtacado,
                        atendimentoItem.IdTabelaPreco,
                        atendimentoItem.Comissao,
                        atendimentoItem.Quantidade,
                        atendimentoItem.ValorUnitarioBruto,
                        atendimentoItem.ValorTotalBruto,
                        atendimentoItem.TipoPreco,
                        atendimentoItem.ServicoItem,
                        atendimentoItem.DescontoProdutoValor,
                        atendimentoItem.DescontoProdutoPercentual,
                        atendimentoItem.DescontoValor,
                        atendimentoItem.DescontoPercentual,
                        atendimentoItem.AcrescimoProdutoValor,
                        atendimentoItem.AcrescimoProdutoPercentual,
                        atendimentoItem.AcrescimoValor,
                        atendimentoItem.AcrescimoPercentual,
                        atendimentoItem.OutrasDespesasProdutoValor,
                        atendimentoItem.OutrasDespesasProdutoPercentual,
                        atendimentoItem.OutrasDespesasValor,
                        atendimentoItem.OutrasDespesasPercentual,
                        atendimentoItem.ValorTotalLiquido,
                        atendimentoItem.ValorUnitarioLiquido,
                        atendimentoItem.DataEntrega,
                        atendimentoItem.IsEntrega,
                        atendimentoItem.Vendedor
                    )
                ).ToArray();

                return expressionArrayAtendimentoItem;
            }
        }

        /// <summary>
        /// Static backing field for the service item paths, null until the first read.
        /// </summary>
        private static string[] expressionArrayServicoItem = null;

        /// <summary>
        /// Path list for ServicoItemVO. It has the same Desconto, Acrescimo and OutrasDespesas
        /// pairs as the item list, plus PrecoVendaBase, the Servico reference and the
        /// ValorBaseComissao unit and total members.
        /// </summary>
        private static string[] ExpressionArrayServicoItem
        {
            get
            {
                ServicoItemVO servicoItem = new ServicoItemVO();

                // Same construction as the two arrays above: one tree holding every member as an
                // argument to Fields, turned into strings and then copied with ToArray.
                expressionArrayServicoItem = expressionArrayServicoItem ?? ExpressionProcessor.GetAccessPathList(() => ExpressionList
                    .Fields(
                    servicoItem.Descricao,
                    servicoItem.PrecoVenda,
                    servicoItem.PrecoVendaBase,
                    servicoItem.ValorUnitarioBruto,
                    servicoItem.ValorTotalBruto,
                    servicoItem.Atendimento,
                    servicoItem.Servico,
                    servicoItem.Estado,
                    servicoItem.DataInclusao,
                    servicoItem.IdTabelaPreco,
                    servicoItem.Comissao,
                    servicoItem.Quantidade,
                    servicoItem.ValorUnitarioBruto,
                    servicoItem.ValorTotalBruto,
                    servicoItem.DescontoProdutoValor,
                    servicoItem.DescontoProdutoPercentual,
                    servicoItem.DescontoValor,
                    servicoItem.DescontoPercentual,
                    servicoItem.AcrescimoProdutoValor,
                    servicoItem.AcrescimoProdutoPercentual,
                    servicoItem.AcrescimoValor,
                    servicoItem.AcrescimoPercentual,
                    servicoItem.OutrasDespesasProdutoValor,
                    servicoItem.OutrasDespesasProdutoPercentual,
                    servicoItem.OutrasDespesasValor,
                    servicoItem.OutrasDespesasPercentual,
                    servicoItem.ValorTotalLiquido,
                    servicoItem.ValorUnitarioLiquido,
                    servicoItem.Vendedor,
                    servicoItem.ValorBaseComissaoUnitario,
                    servicoItem.ValorBaseComissaoTotal
                    )
                ).ToArray();

                return expressionArrayServicoItem;
            }
        }

        /// <summary>
        /// From here on, the caches keep the lambdas themselves as
        /// Expression&lt;Func&lt;object&gt;&gt; instead of turning them into paths. Callers receive
        /// the stored collection itself, not a copy.
        /// </summary>
        private static ICollection<Expression<Func<object>>> atendimentoEstadoExpressionList = null;

        /// <summary>
        /// Three expressions over an AtendimentoVO: its Id, Empresa.Id and Estado.
        /// </summary>
        private static ICollection<Expression<Func<object>>> AtendimentoEstadoExpressionList
        {
            get
            {
                AtendimentoVO Atendimento = new AtendimentoVO();

                // The lambdas capture the local Atendimento, so the cached expressions keep a
                // reference to the instance made on the first read. Instances made on later reads
                // are never referenced by them.
                atendimentoEstadoExpressionList = atendimentoEstadoExpressionList ?? ExpressionList
                    .New(
                        () => Atendimento.Id,
                        () => Atendimento.Empresa.Id,
                        () => Atendimento.Estado);

                return atendimentoEstadoExpressionList;
            }
        }

        private static ICollection<Expression<Func<object>>> atendimentoCanalVendaExpressionList = null;

        /// <summary>
        /// Same Id, Estado and Empresa.Id keys as the Estado list, plus CanalVenda.Id. Here Estado
        /// comes before Empresa.Id, which is a different order from
        /// AtendimentoEstadoExpressionList.
        /// </summary>
        private static ICollection<Expression<Func<object>>> AtendimentoCanalVendaExpressionList
        {
            get
            {
                AtendimentoVO atendimento = new AtendimentoVO();

                atendimentoCanalVendaExpressionList = atendimentoCanalVendaExpressionList ?? ExpressionList
                    .New(
                        () => atendimento.Id,
                        () => atendimento.Estado,
                        () => atendimento.Empresa.Id,
                        () => atendimento.CanalVenda.Id);

                return atendimentoCanalVendaExpressionList;
            }
        }

        

        private static ICollection<Expression<Func<object>>> atendimentoVendedorExpressionList = null;

        /// <summary>
        /// Same first three keys as the CanalVenda list, but the last one is Vendedor.Id.
        /// </summary>
        private static ICollection<Expression<Func<object>>> AtendimentoVendedorExpressionList
        {
            get
            {
                AtendimentoVO atendimentoVO = new AtendimentoVO();

                atendimentoVendedorExpressionList = atendimentoVendedorExpressionList ?? ExpressionList
                    .New(
                        () => atendimentoVO.Id,
                        () => atendimentoVO.Estado,
                        () => atendimentoVO.Empresa.Id,
                        () => atendimentoVO.Vendedor.Id);

                return atendimentoVendedorExpressionList;
            }
        }

        private static ICollection<Expression<Func<object>>> atendimentoClienteExpressionList = null;

        /// <summary>
        /// Same first three keys again, this time ending with Cliente.Id.
        /// </summary>
        private static ICollection<Expression<Func<object>>> AtendimentoClienteExpressionList
        {
            get
            {
                AtendimentoVO atendimentoVO = new AtendimentoVO();

                atendimentoClienteExpressionList = atendimentoClienteExpressionList ?? ExpressionList
                    .New(
                        () => atendimentoVO.Id,
                        () => atendimentoVO.Estado,
                        () => atendimentoVO.Empresa.Id,
                        () => atendimentoVO.Cliente.Id);

                return atendimentoClienteExpressionList;
            }
        }

        private static ICollection<Expression<Func<object>>> atendimentoClienteVendedorExpressionList = null;

        /// <summary>
        /// Unlike the four lists above, this one has no Id, Estado or Empresa.Id of the Atendimento
        /// itself. It holds nine expressions: Cliente.Id, Vendedor.Id, the three ValorTotalLiquido
        /// members, and the DescontoProduto and DescontoServico value and final value.
        /// </summary>
        private static ICollection<Expression<Func<object>>> AtendimentoClienteVendedorExpressionList
        {
            get
            {
                AtendimentoVO atendimentoVO = new AtendimentoVO();

                atendimentoClienteVendedorExpressionList = atendimentoClienteVendedorExpressionList ?? ExpressionList
                    .New(
                        () => atendimentoVO.Cliente.Id,
                        () => atendimentoVO.Vendedor.Id,
                        () => atendimentoVO.ValorTotalLiquido,
                        () => atendimentoVO.ValorTotalLiquidoProduto,
                        () => atendimentoVO.ValorTotalLiquidoServico,
                        () => atendimentoVO.DescontoProdutoValor,
                        () => atendimentoVO.DescontoProdutoValorFinal,
                        () => atendimentoVO.DescontoServicoValor,
                        () => atendimentoVO.DescontoServicoValorFinal);

                return atendimentoClienteVendedorExpressionList;
            }
        }

        private static ICollection<Expression<Func<object>>> tabelaPrecoIdExpressionList = null;

        /// <summary>
        /// Holds a single expression for TabelaPrecoVO.Id.
        /// </summary>
        private static ICollection<Expression<Func<object>>> TabelaPrecoIdExpressionList
        {
            get
            {
                TabelaPrecoVO tabelaPrecoVO = new TabelaPrecoVO();

                // The same ?? caching, written on one line: the collection is built on the first
                // read and reused on every later read.
                tabelaPrecoIdExpressionList = tabelaPrecoIdExpressionList ?? ExpressionList.New(() => tabelaPrecoVO.Id);

                return tabelaPrecoIdExpressionList;

            }
        }

        private static List<Expression<Func<object>>> servicoDescricaoExpressionList = null;

        /// <summary>
        /// This is the only cache typed as List and built with NewList instead of New, so callers
        /// get List members such as the indexer. It holds two expressions, Id and Descricao.
        /// </summary>
        private static List<Expression<Func<object>>> ServicoDescricaoExpressionList
        {
            get
            {
                ServicoVO servicoVO = new ServicoVO();

                servicoDescricaoExpressionList = servicoDescricaoExpressionList ?? ExpressionList.NewList(() => servicoVO.Id, () => servicoVO.Descricao);

                return servicoDescricaoExpressionList;

            }
        }

        private static ICollection<Expression<Func<object>>> servicoConsultaExpressionList = null;

        /// <summary>
        /// A wider ServicoVO list than the Descricao one. It adds CodigoSPED, ValorUnitario,
        /// ValorBaseComissao and Comissao, plus ServicoGrupo Id and Descricao reached through the
        /// ServicoGrupo reference.
        /// </summary>
        private static ICollection<Expression<Func<object>>> ServicoConsultaExpressionList
        {
            get
            {
                ServicoVO servicoVO = new ServicoVO();

                servicoConsultaExpressionList = servicoConsultaExpressionList ??
                                                ExpressionList.New(
                                                    () => servicoVO.Id,
                                                    () => servicoVO.Descricao,
                                                    () => servicoVO.CodigoSPED,
                                                    () => servicoVO.ValorUnitario,
                                                    () => servicoVO.ValorBaseComissao,
                                                    () => servicoVO.Comissao,
                                                    () => servicoVO.ServicoGrupo.Id,
                                                    () => servicoVO.ServicoGrupo.Descricao
                    );

                return servicoConsultaExpressionList;

            }
        }


        /// <summary>
        /// Static backing field; the property follows directly with no blank line.
        /// </summary>
        private static ICollection<Expression<Func<object>>> gradeProdutoEmbalagemExpressionList = null;
        /// <summary>
        /// ProdutoEmbalagemVO expressions with its grade. Grade is reached through GradeColuna, so
        /// produtoEmbalagem.GradeColuna.Grade.Id is three members deep;
        /// ProdutoEmbalagemGradeBase.Id is also included.
        /// </summary>
        private static ICollection<Expression<Func<object>>> GradeProdutoEmbalagemExpressionList
        {
            get
            {

                ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();

                gradeProdutoEmbalagemExpressionList = gradeProdutoEmbalagemExpressionList ?? ExpressionList.New(
                    () => produtoEmbalagem.Id,
                    () => produtoEmbalagem.Descricao,
                    () => produtoEmbalagem.GradeColuna.Grade.Id,
                    () => produtoEmbalagem.GradeColuna.Grade.Descricao,
                    () => produtoEmbalagem.ProdutoEmbalagemGradeBase.Id
                    );

                return gradeProdutoEmbalagemExpressionList;
            }
        }

        private static ICollection<Expression<Func<object>>> produtoConsultaExpressionList = null;

        /// <summary>
        /// Reads from ProdutoConsultaVW and reaches through ProdutoEmbalagem into Produto,
        /// Produto.Marca, GradeColuna.Grade and ProdutoEmbalagemEquivalencia. The deepest paths,
        /// such as ProdutoEmbalagem.Produto.Marca.Descricao, are four members long. Alongside these
        /// are the top-level PrecoVenda, EstoqueAtual, PrecoCusto, PrecoAtacado,
        /// QtdeMinimaPrecoAtacado, TabelaPreco.Id and IsPromocaoAtiva.
        /// </summary>
        private static ICollection<Expression<Func<object>>> ProdutoConsultaExpressionList
        {
            get
            {
                ProdutoConsultaVW produtoConsultaVW = new ProdutoConsultaVW();

                produtoConsultaExpressionList = produtoConsultaExpressionList ?? ExpressionList.New(
                        () => produtoConsultaVW.PrecoVenda,
                        () => produtoConsultaVW.EstoqueAtual,
                        () => produtoConsultaVW.ProdutoEmbalagem.ProdutoEmbalagemEquivalencia.Id,
                        () => produtoConsultaVW.ProdutoEmbalagem.Id,
                        () => produtoConsultaVW.ProdutoEmbalagem.Descricao,
                        () => produtoConsultaVW.ProdutoEmbalagem.Produto.Descricao,
                        () => produtoConsultaVW.ProdutoEmbalagem.Produto.DescontoMaximoNaVendaPercentual,
                        () => produtoConsultaVW.ProdutoEmbalagem.Produto.Marca.Descricao,
                        () => produtoConsultaVW.ProdutoEmbalagem.PrecoCompra,
                        () => produtoConsultaVW.ProdutoEmbalagem.Comissao,
                        () => produtoConsultaVW.ProdutoEmbalagem.Ean,
                        () => produtoConsultaVW.ProdutoEmbalagem.IsEstoqueFracionado,
                        () => produtoConsultaVW.ProdutoEmbalagem.GradeColuna.Grade.Id,
                        () => produtoConsultaVW.PrecoCusto,
                        () => produtoConsultaVW.PrecoAtacado,
                        () => produtoConsultaVW.QtdeMinimaPrecoAtacado,
                        () => produtoConsultaVW.TabelaPreco.Id,
                        () => produtoConsultaVW.IsPromocaoAtiva
                        );

                return produtoConsultaExpressionList;
            }
        }

        private static ICollection<Expression<Func<object>>> servicoItemQuantidadeExpressionList = null;

        /// <summary>
        /// Holds a single expression for ServicoItemVO.Quantidade.
        /// </summary>
        private static ICollection<Expression<Func<object>>> ServicoItemQuantidadeExpressionList
        {
            get
            {
                ServicoItemVO servicoItemVO = new ServicoItemVO();

                servicoItemQuantidadeExpressionList = servicoItemQuantidadeExpressionList ?? ExpressionList.New(() => servicoItemVO.Quantidade);

                return servicoItemQuantidadeExpressionList;
            }
        }

        private static ICollection<Expression<Func<object>>> servicoItemEstadoExpressionList = null;

        /// <summary>
        /// Four expressions: Id, Atendimento.Id, Atendimento.Empresa.Id and Estado. This is the
        /// shape of the Atendimento Estado list, one level down, reached from the service item.
        /// </summary>
        private static ICollection<Expression<Func<object>>> ServicoItemEstadoExpressionList
        {
            get
            {
                ServicoItemVO servicoItem = new ServicoItemVO();

                servicoItemEstadoExpressionList = servicoItemEstadoExpressionList ?? ExpressionList
                    .New(
                        () => servicoItem.Id,
                        () => servicoItem.Atendimento.Id,
                        () => servicoItem.Atendimento.Empresa.Id,
                        () => servicoItem.Estado);

                return servicoItemEstadoExpressionList;
            }
        }

        private static ICollection<Expression<Func<object>>> servicoItemCheioExpressionList = null;

        /// <summary>
        /// The largest ServicoItemVO expression list, with 30 expressions. It holds the Atendimento
        /// and Empresa ids, Servico Id and Descricao, Quantidade, Descricao and Comissao, Estado
        /// and DataInclusao, and the price and value members. It also has the four-member Desconto,
        /// Acrescimo and OutrasDespesas groups and both ValorBaseComissao members. Unlike
        /// ExpressionArrayServicoItem, it names Atendimento.Id rather than the whole Atendimento
        /// reference.
        /// </summary>
        private static ICollection<Expression<Func<object>>> ServicoItemCheioExpressionList
        {
            get
            {
                ServicoItemVO servicoItem = new ServicoItemVO();

                // Each lambda reaches its member through the same captured servicoItem, so
                // expressions that go through Atendimento and Servico start from that single
                // instance.
                servicoItemCheioExpressionList = servicoItemCheioExpressionList ?? ExpressionList
                    .New(
                        () => servicoItem.Atendimento.Id,
                        () => servicoItem.Atendimento.Empresa.Id,
                        () => servicoItem.Servico.Id,
                        () => servicoItem.Servico.Descricao,
                        () => servicoItem.Quantidade,
                        () => servicoItem.Descricao,
                        () => servicoItem.Comissao,
                        () => servicoItem.Estado,
                        () => servicoItem.DataInclusao,
                        () => servicoItem.PrecoVendaBase,
                        () => servicoItem.PrecoVenda,
                        () => servicoItem.IdTabelaPreco,
                        () => servicoItem.ValorUnitarioLiquido,
                        () => servicoItem.ValorUnitarioBruto,
                        () => servicoItem.ValorTotalLiquido,
                        () => servicoItem.ValorTotalBruto,
                        () => servicoItem.DescontoValor,
                        () => servicoItem.DescontoPercentual,
                        () => servicoItem.DescontoProdutoValor,
                        () => servicoItem.DescontoProdutoPercentual,
                        () => servicoItem.AcrescimoValor,
                        () => servicoItem.AcrescimoPercentual,
                        () => servicoItem.AcrescimoProdutoValor,
                        () => servicoItem.AcrescimoProdutoPercentual,
                        () => servicoItem.OutrasDespesasValor,
                        () => servicoItem.OutrasDespesasPercentual,
                        () => servicoItem.OutrasDespesasProdutoValor,
                        () => servicoItem.OutrasDespesasProdutoPercentual,
                        () => servicoItem.ValorBaseComissaoUnitario,
                        () => servicoItem.ValorBaseComissaoTotal


                );

                return servicoItemCheioExpressionList;
            }
        }

        private static ICollection<Expression<Func<object>>> pontoEquilibrioAtendimentoItemExpressionList = null;
        /// <summary>
        /// Six AtendimentoItemVO expressions: Quantidade, IdTabelaPreco, ValorUnitarioBruto,
        /// ProdutoEmbalagem.Id, ProdutoEmbalagem.Produto.Id and ProdutoEmbalagem.RegraTributaria.
        /// The last one names a whole reference rather than an Id.
        /// </summary>
        private static ICollection<Expression<Func<object>>> PontoEquilibrioAtendimentoItemExpressionList
        {
            get
            {
                AtendimentoItemVO atendimentoItemVO = new AtendimentoItemVO();

                // Like the other caches, it is built once and then shared by every caller, so a
                // caller must not add or remove entries.
                pontoEquilibrioAtendimentoItemExpressionList = pontoEquilibrioAtendimentoItemExpressionList ?? ExpressionList.New(
                    () => atendimentoItemVO.Quantidade,
                    () => atendimentoItemVO.IdTabelaPreco,
                    () => atendimentoItemVO.ValorUnitarioBruto,
                    () => atendimentoItemVO.ProdutoEmbalagem.Id,
                    () => atendimentoItemVO.ProdutoEmbalagem.Produto.Id,
                    () => atendimentoItemVO.ProdutoEmbalagem.RegraTributaria
                    );

                return pontoEquilibrioAtendimentoItemExpressionList;
            }

        }
    }
}
