/*
 * Builds lists of property-access expression trees over the attendance value objects, naming which
 * fields of an attendance, a service item and an attendance item are wanted. Each list comes from
 * passing lambdas to ExpressionList.New. The lambdas close over a newly created value object that
 * serves only as the root of their member paths. One list is cached in a static field on first
 * access through a property, while the service item and attendance item lists are rebuilt on every
 * call. Nothing here compiles or invokes the expressions, so the value objects and their
 * navigation properties are never read.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Util;
using Newtonsoft.Json;
using PelnoDex.Core;
using PelnoDex.Domain;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Enums;
using PelnoDex.Web.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Serialization;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static partial class AtendimentoBusiness
    {
        /// <summary>
        /// Backing field for AtendimentoOrdemServicoEstadoExpressionList. It stays null until the
        /// first get, and from then on holds the single shared list that every later get returns.
        /// </summary>
        private static ICollection<System.Linq.Expressions.Expression<System.Func<object>>> atendimentoOrdemServicoEstadoExpressionList;
        /// <summary>
        /// Static holder with the same element type, a lambda returning object. It is not assigned
        /// anywhere in the shown code, so it stays null here.
        /// </summary>
        private static ICollection<System.Linq.Expressions.Expression<System.Func<object>>> _atedimentoFaturamentoExpressionList;
        /// <summary>
        /// Static holder with the same element type as the others. Nothing in the shown code
        /// assigns it, so it keeps its default null.
        /// </summary>
        private static ICollection<System.Linq.Expressions.Expression<System.Func<object>>> atendimentoServicoListExpressionList;
        /// <summary>
        /// Static holder for a collection of member-path expressions. It is declared here but not
        /// set by any of the methods below.
        /// </summary>
        private static ICollection<System.Linq.Expressions.Expression<System.Func<object>>> atendimentoProdutoItemListExpressionList;
        /// <summary>
        /// Typed as a concrete List rather than ICollection, so code that uses it gets List members
        /// such as Add and indexing. The shown code never assigns it.
        /// </summary>
        private static List<System.Linq.Expressions.Expression<System.Func<object>>> produtoEmbalagemDescricaoExpressionList;
        /// <summary>
        /// Static holder for another expression collection. It is not initialised in the shown
        /// members.
        /// </summary>
        private static ICollection<System.Linq.Expressions.Expression<System.Func<object>>> produtoConsultaGradeExpressionList;
        /// <summary>
        /// Unlike the other holders, this one is a plain array of expressions. It is not assigned
        /// in the shown code.
        /// </summary>
        private static System.Linq.Expressions.Expression<System.Func<object>>[] atendimentoSalvarTotaisExpressionList;

        /// <summary>
        /// Exposes four attendance fields: Tipo, Estado, OrdemServicoEstado and the client key
        /// Cliente.Id. Because the list is cached, callers share one instance, and anything a
        /// caller does to the collection is seen by all later callers.
        /// </summary>
        public static ICollection<System.Linq.Expressions.Expression<System.Func<object>>> AtendimentoOrdemServicoEstadoExpressionList
        {
            // The getter builds the list lazily on first use instead of in a static initialiser.
            get
            {
                // A new AtendimentoVO is created on every get, but it is only captured by the
                // lambdas when the cache is still empty. Once the list exists, that object is
                // discarded.
                var atendimentoVO = new AtendimentoVO();
                // The ?? keeps an existing list and calls ExpressionList.New only while the field
                // is null. The result is cast to the field's declared collection type before it is
                // stored. For example, the first get stores the four-element list, and a second
                // get finds the field non-null and skips the build.
                atendimentoOrdemServicoEstadoExpressionList = atendimentoOrdemServicoEstadoExpressionList ?? (ICollection<System.Linq.Expressions.Expression<System.Func<object>>>)ExpressionList.New(
                    () => atendimentoVO.Tipo,
                    () => atendimentoVO.Estado,
                    () => atendimentoVO.OrdemServicoEstado,
                    () => atendimentoVO.Cliente.Id
                    );
                // Returns the cached field rather than a new copy, so repeated gets return the
                // same reference.
                return atendimentoOrdemServicoEstadoExpressionList;
            }
        }

        /// <summary>
        /// Returns the service item field set. Each call builds a fresh list, so callers can change
        /// their copy without affecting others.
        /// </summary>
        public static ICollection<System.Linq.Expressions.Expression<System.Func<object>>> GetServicoItemExpression()
        {
        // The ServicoItemVO is only the root that the lambdas capture. Building an expression tree
        // does not evaluate member access, so a path such as Servico.ServicoGrupo.Descricao does
        // not fail even if Servico is unset.
        var servicoItem = new ServicoItemVO();
        // The paths fall into three groups. First come the owning attendance and company keys.
        // Next come the catalogue service's data: description, SPED code, unit value, commission
        // base, group, CFOP, and the CST codes and rates for ISSQN, PIS and COFINS. Last come the
        // item's own price, quantity, discount, surcharge, other-expense and gross and net totals,
        // plus its inclusion date and seller key. For related entities, mostly just the Id is
        // named rather than the whole object.
        return ExpressionList.New(
        () => servicoItem.Atendimento.Id,
        () => servicoItem.Atendimento.Empresa.Id,

        () => servicoItem.Servico.Id,
        () => servicoItem.Servico.Descricao,
        () => servicoItem.Servico.CodigoSPED,
        () => servicoItem.Servico.ValorUnitario,
        () => servicoItem.Servico.ValorBaseComissao,
        () => servicoItem.Servico.Comissao,
        () => servicoItem.Servico.ServicoGrupo.Id,
        () => servicoItem.Servico.ServicoGrupo.Descricao ,
        () => servicoItem.Servico.Cfop.Id ,
        () => servicoItem.Servico.CstIssqn.Id ,
        () => servicoItem.Servico.AliquotaIssqn ,
        () => servicoItem.Servico.CstPis.Id ,
        () => servicoItem.Servico.AliquotaPis ,
        () => servicoItem.Servico.CstCofins.Id ,
        () => servicoItem.Servico.AliquotaCofins ,

        () => servicoItem.PrecoVenda,
        () => servicoItem.Descricao,
        () => servicoItem.PrecoVendaBase,
        () => servicoItem.Estado,
        () => servicoItem.Comissao,
        () => servicoItem.Quantidade ,
        () => servicoItem.ValorUnitarioBruto ,
        () => servicoItem.ValorTotalBruto ,
        () => servicoItem.DescontoValor ,
        () => servicoItem.DescontoPercentual ,
        () => servicoItem.DescontoProdutoValor,
        () => servicoItem.DescontoProdutoPercentual ,
        () => servicoItem.AcrescimoValor ,
        () => servicoItem.AcrescimoPercentual ,
        () => servicoItem.AcrescimoProdutoValor ,
        () => servicoItem.AcrescimoProdutoPercentual ,
        () => servicoItem.AcrescimoValorTotal ,
        () => servicoItem.OutrasDespesasValor,
        () => servicoItem.OutrasDespesasPercentual,
        () => servicoItem.OutrasDespesasProdutoValor ,
        () => servicoItem.OutrasDespesasProdutoPercentual,
        () => servicoItem.OutrasDespesasValorTotal ,
        () => servicoItem.ValorTotalLiquido ,
        () => servicoItem.ValorUnitarioLiquido ,
        () => servicoItem.DataInclusao ,
        () => servicoItem.Vendedor.Id
        );
        }


        /// <summary>
        /// Returns the attendance item field set, built anew on every call like the service item
        /// list. It covers far more fields than the service item version, including the product,
        /// packaging and full tax breakdown.
        /// </summary>
        public static ICollection<System.Linq.Expressions.Expression<System.Func<object>>> GetAtendimentoItemExpression()
        {
            // An empty AtendimentoItemVO acts only as the lambda root. Its property values are
            // never read while the list is built.
            var atendimentoItemVO = new AtendimentoItemVO();
            // Deep paths reach the same owner through different links: directly, through Operacao,
            // through AtendimentoMesaPedido and through AtendimentoKit, each ending at
            // Atendimento.Id and Empresa.Id. The packaging branch adds unit, product, NCM and
            // CEST, and both tax rule keys. After that come CST keys for ICMS, PIS, COFINS and
            // IPI, and then the pricing, discount, surcharge, other-expense and embedded
            // (Imbutido) amounts. The list also has cost, commission and profit figures, the ICMS,
            // ICMS ST, PIS, COFINS and IPI bases, rates and values, and the delivery, mobile,
            // add-on and production flags. The list ends with IsPCP.
            return ExpressionList.New(
                               () => atendimentoItemVO.Atendimento.Id,
                               () => atendimentoItemVO.Atendimento.Empresa.Id,
                               () => atendimentoItemVO.Atendimento.Operacao.Id,
                               () => atendimentoItemVO.Atendimento.Operacao.Empresa.Id,
                               () => atendimentoItemVO.Atendimento.Comanda.Id,
                               () => atendimentoItemVO.Atendimento.Tipo,
                               () => atendimentoItemVO.AtendimentoMesaPedido.Id,
                               () => atendimentoItemVO.AtendimentoMesaPedido.Atendimento.Id,
                               () => atendimentoItemVO.AtendimentoMesaPedido.Atendimento.Empresa.Id,
                               () => atendimentoItemVO.PontoVenda.Id,
                               () => atendimentoItemVO.AtendimentoKit.Id,
                               () => atendimentoItemVO.AtendimentoKit.Atendimento.Id,
                               () => atendimentoItemVO.AtendimentoKit.Atendimento.Empresa.Id,
                               () => atendimentoItemVO.IdAtendimentoItemOrigem,
                               () => atendimentoItemVO.IdTabelaPreco,
                               () => atendimentoItemVO.ProdutoEmbalagem.Id,
                               () => atendimentoItemVO.ProdutoEmbalagem.Descricao,
                               () => atendimentoItemVO.ProdutoEmbalagem.Ean,
                               () => atendimentoItemVO.ProdutoEmbalagem.Comissao,
                               () => atendimentoItemVO.ProdutoEmbalagem.DataInativo,
                               () => atendimentoItemVO.ProdutoEmbalagem.QtdeEmbalagem,
                               () => atendimentoItemVO.ProdutoEmbalagem.PrecoCompra,
                               () => atendimentoItemVO.ProdutoEmbalagem.ProdutoUnidade.Id,
                               () => atendimentoItemVO.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                               () => atendimentoItemVO.ProdutoEmbalagem.Produto.Id,
                               () => atendimentoItemVO.ProdutoEmbalagem.Produto.Descricao,
                               () => atendimentoItemVO.ProdutoEmbalagem.Produto.DescontoMaximoNaVendaPercentual,
                               () => atendimentoItemVO.ProdutoEmbalagem.Produto.DescricaoVenda,
                               () => atendimentoItemVO.ProdutoEmbalagem.Produto.Peso,
                               () => atendimentoItemVO.ProdutoEmbalagem.Produto.NCM.Id,
                               () => atendimentoItemVO.ProdutoEmbalagem.Produto.NCM.Cest.Id,
                               () => atendimentoItemVO.ProdutoEmbalagem.Produto.Cest.Id,
                               () => atendimentoItemVO.ProdutoEmbalagem.RegraTributaria.Id,
                               () => atendimentoItemVO.ProdutoEmbalagem.RegraTributariaModuloCalreLia.Id,
                               () => atendimentoItemVO.Vendedor.Id,
                               () => atendimentoItemVO.Vendedor.PessoaFisica.Pessoa.Id,
                               () => atendimentoItemVO.CstIcms.Id,
                               () => atendimentoItemVO.CstPis.Id,
                               () => atendimentoItemVO.CstCofins.Id,
                               () => atendimentoItemVO.CstIpi.Id,
                               () => atendimentoItemVO.Ean,
                               () => atendimentoItemVO.Descricao,
                               () => atendimentoItemVO.PrecoCompra,
                               () => atendimentoItemVO.PrecoCusto,
                               () => atendimentoItemVO.PrecoVenda,
                               () => atendimentoItemVO.QtdeMinimaPrecoAtacado,
                               () => atendimentoItemVO.PrecoAtacado,
                               () => atendimentoItemVO.TipoPreco,
                               () => atendimentoItemVO.ValorUnitarioLiquido,
                               () => atendimentoItemVO.ValorUnitarioBruto,
                               () => atendimentoItemVO.ValorTotalBruto,
                               () => atendimentoItemVO.ValorTotalLiquido,
                               () => atendimentoItemVO.DescontoValorUnitario,
                               () => atendimentoItemVO.DescontoValor,
                               () => atendimentoItemVO.DescontoProdutoValor,
                               () => atendimentoItemVO.DescontoProdutoPercentual,
                               () => atendimentoItemVO.DescontoValorTotal,
                               () => atendimentoItemVO.DescontoPercentual,
                               () => atendimentoItemVO.AcrescimoValorUnitario,
                               () => atendimentoItemVO.AcrescimoValor,
                               () => atendimentoItemVO.AcrescimoPercentual,
                               () => atendimentoItemVO.AcrescimoProdutoValor,
                               () => atendimentoItemVO.AcrescimoProdutoPercentual,
                               () => atendimentoItemVO.OutrasDespesasValorUnitario,
                               () => atendimentoItemVO.OutrasDespesasValor,
                               () => atendimentoItemVO.OutrasDespesasPercentual,
                               () => atendimentoItemVO.OutrasDespesasProdutoValor,
                               () => atendimentoItemVO.OutrasDespesasProdutoPercentual,
                               () => atendimentoItemVO.ImbutidoValor,
                               () => atendimentoItemVO.ImbutidoPercentual,
                               () => atendimentoItemVO.ImbutidoProdutoValor,
                               () => atendimentoItemVO.ImbutidoProdutoPercentual,
                               () => atendimentoItemVO.Estado,
                               () => atendimentoItemVO.Quantidade,
                               () => atendimentoItemVO.DataInclusao,
                               () => atendimentoItemVO.Comissao,
                               () => atendimentoItemVO.CustoFuncionalPercentual,
                               () => atendimentoItemVO.ComissaoPrecoPercentual,
                               () => atendimentoItemVO.LucroPercentual,
                               () => atendimentoItemVO.LucroAtacadoPercentual,
                               () => atendimentoItemVO.CustoFuncionalValor,
                               () => atendimentoItemVO.ComissaoPrecoValor,
                               () => atendimentoItemVO.LucroValor,
                               () => atendimentoItemVO.LucroAtacadoValor,
                               () => atendimentoItemVO.BaseCalculoIcms,
                               () => atendimentoItemVO.IcmsPercentual,
                               () => atendimentoItemVO.IcmsValor,
                               () => atendimentoItemVO.ReducaoIcmsPercentual,
                               () => atendimentoItemVO.ValorReducaoIcms,
                               () => atendimentoItemVO.BaseCalculoIcmsSt,
                               () => atendimentoItemVO.ReducaoIcmsStPercentual,
                               () => atendimentoItemVO.IcmsStPercentual,
                               () => atendimentoItemVO.IcmsStValor,
                               () => atendimentoItemVO.ModalidadeSt,
                               () => atendimentoItemVO.MvaPercentual,
                               () => atendimentoItemVO.PautaValor,
                               () => atendimentoItemVO.BaseCalculoPis,
                               () => atendimentoItemVO.PisPercentual,
                               () => atendimentoItemVO.PisValor,
                               () => atendimentoItemVO.BaseCalculoCofins,
                               () => atendimentoItemVO.CofinsPercentual,
                               () => atendimentoItemVO.CofinsValor,
                               () => atendimentoItemVO.BaseCalculoIpi,
                               () => atendimentoItemVO.IpiPercentual,
                               () => atendimentoItemVO.IpiValor,
                               () => atendimentoItemVO.DataEntrega,
                               () => atendimentoItemVO.IsEntrega,
                               () => atendimentoItemVO.IsMobile,
                               () => atendimentoItemVO.Observacao,
                               () => atendimentoItemVO.JustificativaCancelamento,
                               () => atendimentoItemVO.HasAdicional,
                               () => atendimentoItemVO.AcrescimoAdicionalValor,
                               () => atendimentoItemVO.DescontoAdicionalValor,
                               () => atendimentoItemVO.FichaTecnicaProducaoOperacao,
                               () => atendimentoItemVO.IsPCP
                        );
        }
    }
}
