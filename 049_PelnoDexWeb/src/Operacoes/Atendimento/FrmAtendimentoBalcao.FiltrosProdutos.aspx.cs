/*
 * Supports the page's price-table field and its product search grid. Two guards stop the flow with
 * an exception when no price table is chosen: one checks the field's emptiness and one resolves
 * the selected entity. The grid setup reads the same field's key and passes it as a fixed
 * pre-filter, together with the logged-in company, so the product list is limited to that company
 * and table and to active products and packagings. A separate helper hands a reset to a child
 * control and then reloads the record so the page reflects it.
 */
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Util;
using Veltatec.Domain.Contracts.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using PelnoDex.Business.Sistema;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmAtendimentoBalcao : WPGenerica
    {
        /// <summary>
        /// Keeps the reset and the reload together, so callers cannot update the stored record and
        /// leave the page showing stale values.
        /// </summary>
        private void ZerarDescontoAcrescimoOutrasDespesasFinalEExcluirFaturamentosEAtualizarInterface(
          AtendimentoVO atendimento, bool atualizarTotaisAtendimento)
        {
            // The flag is passed straight through; whether totals are recomputed is decided inside
            // the child control.
            this.ucAtendimentoDescontoAcrescimoOutrasDespesas.ZerarDescontoAcrescimoOutrasDespesasFinalEExcluirFaturamentos(atendimento, atualizarTotaisAtendimento);
            // Runs after the reset so the reload picks up the changed record.
            this.LoadAtendimento();
        }

        /// <summary>
        /// Resolves the price table from the text field and fails rather than returning null.
        /// Callers may pass their own property expressions; with none, the entity type's default
        /// text expressions are used.
        /// </summary>
        private TabelaPrecoVO GetTabelaPrecoValida(IEnumerable<Expression<Func<object>>> expressions = null)
        {
            // This throwaway instance exists only to read DefaultTextExpressions when no
            // expressions are passed. It is replaced by the result of GetEntity on the next line.
            TabelaPrecoVO entity = new TabelaPrecoVO();
            entity = this.txtTabelaPreco.GetEntity<TabelaPrecoVO>(expressions ?? (IEnumerable<Expression<Func<object>>>)((Entity)entity).DefaultTextExpressions);
            // Casting to object forces a plain reference comparison, so any overloaded == on the
            // entity type is not involved.
            if ((object)entity == null)
                throw new Exception("É necessário selecionar uma tabela de preços.");
            return entity;
        }

        /// <summary>
        /// A cheaper guard than GetTabelaPrecoValida: it checks only that the field has content and
        /// never loads the entity. Both throw the same message.
        /// </summary>
        private void ChecarSeTabelaDePrecosEstaVazia()
        {
            if (this.txtTabelaPreco.IsEmpty)
                throw new Exception("É necessário selecionar uma tabela de preços.");
        }

        /// <summary>
        /// Configures which columns the product grid can be filtered by. Pre-filters are fixed
        /// conditions passed as value arguments, while AddFilter and AddFilterExtra register fields
        /// by label and, in most calls, an operator.
        /// </summary>
        private void gridProdutos_PrepareGridFilters()
        {
            try
            {
                // The lambdas below capture this instance, so each filter is identified by the
                // property path it reads, such as ProdutoEmbalagem.Produto.Ativo.
                ProdutoPesquisaAtendimentoVC entityInstance = new ProdutoPesquisaAtendimentoVC();
                // InitFilters runs before any AddPreFilter or AddFilter call, so the grid is set
                // up for this entity type before filters are attached to it.
                this.gridProdutos.GridPanel.InitFilters((IEntity)entityInstance, false, false, false);

                // On the first request only, activating the products panel moves browser focus to
                // the grid's catch-all filter box. The handler is not reassigned on postbacks.
                if (!this.IsPostBack)
                {
                    this.pnlProdutos.Listeners.Activate.Handler = string.Format("{0}.focus();", (object)this.gridProdutos.GridPanel.TxtFiltroTodos.ClientID);
                }

                EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(this.Page);
                TabelaPrecoVO tabelaPreco = new TabelaPrecoVO();
                // Builds a key-only price table from the field's TextKey, so its Id can be used
                // without loading the full record.
                ManagedEntityUtils.SetPrimaryKey<TabelaPrecoVO>(tabelaPreco, this.txtTabelaPreco.TextKey);
                // The first two pre-filters restrict rows to the logged-in company's Id and to the
                // Id taken from the price-table field.
                this.gridProdutos.GridPanel.AddPreFilter((Expression<Func<object>>)(() => entityInstance.Empresa.Id), (object)empresaLogada.Id, true);
                this.gridProdutos.GridPanel.AddPreFilter((Expression<Func<object>>)(() => entityInstance.TabelaPreco.Id), (object)tabelaPreco.Id, true);
                // These pre-filters exclude products with Ativo false and packagings flagged
                // IsInativo, so only sellable items are listed.
                this.gridProdutos.GridPanel.AddPreFilter((Expression<Func<object>>)(() => entityInstance.ProdutoEmbalagem.Produto.Ativo), (object)true, true);
                this.gridProdutos.GridPanel.AddPreFilter((Expression<Func<object>>)(() => entityInstance.ProdutoEmbalagem.IsInativo), (object)false, true);
                // Filters on whole related entities such as Produto omit an operator argument and
                // take a different overload from the property filters below.
                this.gridProdutos.GridPanel.AddFilter((Expression<Func<object>>)(() => entityInstance.ProdutoEmbalagem.Produto), "Produto", true, (object[])null, (string)null, false, (FilterConfig)null, false, new int?(), false, (Type)null);
                // The packaging Id uses Contains, while the descriptions and EAN use Like. All of
                // these pass true in the same argument position, unlike the later classification
                // filters, which pass false.
                this.gridProdutos.GridPanel.AddFilter((Expression<Func<object>>)(() => entityInstance.ProdutoEmbalagem.Id), OperatorEnum.Contains, "Embalagem", true, (object[])null, (string)null, false, (FilterConfig)null, false);
                this.gridProdutos.GridPanel.AddFilter((Expression<Func<object>>)(() => entityInstance.ProdutoEmbalagem.Descricao), OperatorEnum.Like, "Descrição", true, (object[])null, (string)null, false, (FilterConfig)null, false);
                this.gridProdutos.GridPanel.AddFilter((Expression<Func<object>>)(() => entityInstance.Produto.DescricaoVenda), OperatorEnum.Like, "Descrição Venda", true, (object[])null, (string)null, false, (FilterConfig)null, false);
                this.gridProdutos.GridPanel.AddFilter((Expression<Func<object>>)(() => entityInstance.ProdutoEmbalagem.Ean), OperatorEnum.Like, "EAN", true, (object[])null, (string)null, false, (FilterConfig)null, false);
                this.gridProdutos.GridPanel.AddFilter((Expression<Func<object>>)(() => entityInstance.ProdutoEmbalagem.RegraTributaria), "Regra Tr.", false, (object[])null, (string)null, false, (FilterConfig)null, false, new int?(), false, (Type)null);
                this.gridProdutos.GridPanel.AddFilter((Expression<Func<object>>)(() => entityInstance.ProdutoEmbalagem.ProdutoUnidade), "Unidade", false, (object[])null, (string)null, false, (FilterConfig)null, false, new int?(), false, (Type)null);
                this.gridProdutos.GridPanel.AddFilter((Expression<Func<object>>)(() => entityInstance.ProdutoEmbalagem.Produto.Marca), "Marca", false, (object[])null, (string)null, false, (FilterConfig)null, false, new int?(), false, (Type)null);
                this.gridProdutos.GridPanel.AddFilter((Expression<Func<object>>)(() => entityInstance.ProdutoEmbalagem.Produto.Grupo), "Grupo", false, (object[])null, (string)null, false, (FilterConfig)null, false, new int?(), false, (Type)null);
                this.gridProdutos.GridPanel.AddFilter((Expression<Func<object>>)(() => entityInstance.ProdutoEmbalagem.Produto.SubGrupo), "SubGrupo", false, (object[])null, (string)null, false, (FilterConfig)null, false, new int?(), false, (Type)null);
                this.gridProdutos.GridPanel.AddFilter((Expression<Func<object>>)(() => entityInstance.ProdutoEmbalagem.Produto.Familia), "Família", false, (object[])null, (string)null, false, (FilterConfig)null, false, new int?(), false, (Type)null);
                this.gridProdutos.GridPanel.AddFilter((Expression<Func<object>>)(() => entityInstance.ProdutoEmbalagem.Produto.Secao), "Seção", false, (object[])null, (string)null, false, (FilterConfig)null, false, new int?(), false, (Type)null);
                this.gridProdutos.GridPanel.AddFilter((Expression<Func<object>>)(() => entityInstance.ProdutoEmbalagem.Produto.Linha), "Linha", false, (object[])null, (string)null, false, (FilterConfig)null, false, new int?(), false, (Type)null);
                this.gridProdutos.GridPanel.AddFilter((Expression<Func<object>>)(() => entityInstance.ProdutoEmbalagem.Produto.Modelo), "Modelo", false, (object[])null, (string)null, false, (FilterConfig)null, false, new int?(), false, (Type)null);
                // Colour and characteristics are registered through AddFilterExtra, a separate
                // list from the AddFilter calls.
                this.gridProdutos.GridPanel.AddFilterExtra((Expression<Func<object>>)(() => entityInstance.ProdutoEmbalagem.Produto.Cor), "Cor", false, (object[])null, (string)null, false, false);
                this.gridProdutos.GridPanel.AddFilterExtra((Expression<Func<object>>)(() => entityInstance.ProdutoEmbalagem.Produto.Caracteristicas), "Características", false, (object[])null, (string)null, false, false);

                // The grade filters are added only when the logged-in company has the module named
                // "Confeccoes". Otherwise the grid offers no grade, grade column or grade row
                // filters.
                if (ModuloBusiness.HasModulo(PageUtils.GetEmpresaLogada(this.Page), "Confeccoes"))
                {
                    this.gridProdutos.GridPanel.AddFilter((Expression<Func<object>>)(() => entityInstance.ProdutoEmbalagem.GradeColuna.Grade), "Grade", false, (object[])null, (string)null, false, (FilterConfig)null, false, new int?(), false, (Type)null);
                    this.gridProdutos.GridPanel.AddFilter((Expression<Func<object>>)(() => entityInstance.ProdutoEmbalagem.GradeColuna), "Grade Coluna", false, (object[])null, (string)null, false, (FilterConfig)null, false, new int?(), false, (Type)null);
                    this.gridProdutos.GridPanel.AddFilter((Expression<Func<object>>)(() => entityInstance.ProdutoEmbalagem.GradeLinha), "Grade Linha", false, (object[])null, (string)null, false, (FilterConfig)null, false, new int?(), false, (Type)null);
                }
                // Location comes from the packaging preference rather than the packaging itself.
                this.gridProdutos.GridPanel.AddFilterExtra((Expression<Func<object>>)(() => entityInstance.ProdutoEmbalagemPreferencia.Localizacao), "Localização", false, (object[])null, (string)null, false, false);
                // Promotion status is a property of the search entity itself, not of the product
                // or packaging.
                this.gridProdutos.GridPanel.AddFilter((Expression<Func<object>>)(() => entityInstance.IsPromocaoAtiva), "Em Promoção", false, (object[])null, (string)null, false, (FilterConfig)null, false, new int?(), false, (Type)null);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
