/*
 * Builds the product search page on the master's consultation control. The results are restricted
 * to the logged-in company, and each row represents one packaging (ProdutoEmbalagem). Page_Load
 * wires four handlers. The first registers the filters. The second defines the columns and any
 * extra fields to fetch. The third adds extra OR terms to the "filter all" search, so text
 * matching the start of a product reference also finds that product. The fourth answers the row
 * image command by opening an information tab for the chosen packaging. The purchase-price column
 * is added only when a per-user preference allows it.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Rendering;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Consultas.Produto
{
    public partial class FrmConsulta_ProdutoConsulta : WPCadastro
    {
        public new WMCadastro Master { get { return (WMCadastro)base.Master; } }
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += CadastroConsulta_PrepareGridFiltersAfterXml;
            Master.CadastroConsulta.AferPrepareGrid += CadastroConsulta_AfterPrepareGrid;
            Master.CadastroConsulta.GridPanel.AlterCriteriaFilterAll += CadastroConsulta_AlterCriteriaFilterAll;
            Master.CadastroConsulta.GridPanel.DirectEvents.Command.Event += CadastroConsulta_Command;
            // The client-side record field record.data.primaryKey is sent raw under the name
            // "primaryKey". CadastroConsulta_Command reads it back by that same name, so the two
            // strings must stay identical.
            Master.CadastroConsulta.GridPanel.DirectEvents.Command.ExtraParams.Add(new Ext.Net.Parameter("primaryKey", "record.data.primaryKey", ParameterMode.Raw));
            Master.CadastroConsulta.MenuAcoes.Visible = false;
        }

        void CadastroConsulta_PrepareGridFiltersAfterXml(){
            ProdutoConsultaVW entityInstance = new ProdutoConsultaVW();
            // The logged-in company is read on every filter preparation and used only for the
            // pre-filter below.
            PelnoDex.Domain.Entities.Cadastro.Tabelas.EmpresaVO Empresa = PageUtils.GetEmpresaLogada(this.Page);

            Master.CadastroConsulta.GridPanel.InitFilters(entityInstance, false, false, false);
            // The pre-filter ties every search to the logged-in company's Id, whatever the user
            // types.
            Master.CadastroConsulta.AddPreFilter(() => entityInstance.Empresa.Id, Empresa.Id, true);
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto, "Produto");
            // Embalagem is matched with Equal, while Descrição and EAN below use Like.
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Id, Veltatec.Data.Framework.Enum.OperatorEnum.Equal, "Embalagem", true);
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Descricao, Veltatec.Data.Framework.Enum.OperatorEnum.Like, "Descrição", true);
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Ean, Veltatec.Data.Framework.Enum.OperatorEnum.Like, "EAN", true);

            // These filters go through AddFilterExtra, which is separate from the main AddFilter
            // set.
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.RegraTributaria, "Regra Tr.");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.ProdutoUnidade, "Unidade");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.Produto.Marca, "Marca");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.Produto.Grupo, "Grupo");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.Produto.SubGrupo, "SubGrupo");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.Produto.Secao, "Seção");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.Produto.Familia, "Família");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagem.Produto.Linha, "Linha");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.ProdutoEmbalagemPreferencia.Localizacao, "Localização");
            // Both status filters carry explicit value arrays: true for product active and false
            // for packaging inactive. Each has its own key and a FilterConfig with
            // IsConsiderOnFilterAll set.
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.Produto.Ativo, "Prod. Ativo", false, new object[] { true }, "ProdAtivo", false, new Veltatec.Data.Framework.Filtering.FilterConfig() { IsConsiderOnFilterAll = true }, false);
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagem.IsInativo, "Emb. Inativa", false, new object[] { false }, "EmbAtivo", false, new Veltatec.Data.Framework.Filtering.FilterConfig() { IsConsiderOnFilterAll = true }, false);
        }

        void CadastroConsulta_Command(object sender, DirectEventArgs e){
            // This key comes from the client-side record through the ExtraParams entry added in
            // Page_Load.
            string primaryKey = e.ExtraParams["primaryKey"];
            ProdutoConsultaVW produtoConsulta = new ProdutoConsultaVW();
            // The row is reloaded from the received keys, and only ProdutoEmbalagem.Id is
            // requested. That is enough to read the packaging PrimaryKey below.
            produtoConsulta = EntityUtils.GetEntityByCriteria<ProdutoConsultaVW>(produtoConsulta, ExpressionList.New(() => produtoConsulta.ProdutoEmbalagem.Id), DetachedCriteria.NewFromKeys(produtoConsulta, primaryKey));

            // The tab with id "infos" is pointed at the widgets page. The query string carries
            // this page's PageId and the packaging PrimaryKey, encrypted with EncryptUtils.
            ControlUtils.LoadTabPage(Master.CadastroConsulta.TabPanel, "infos", "Informações", "~/Sistema/FrmExibirWidgets.aspx"
                                     , QueryStringArray.New(
                                                            QueryString.New("WidgetPageId", FormaterUtils.FormatInteger(PageId)),
                                                            QueryString.New("PrimaryKey", EncryptUtils.Encrypt(produtoConsulta.ProdutoEmbalagem.PrimaryKey))));
        }

        void CadastroConsulta_AlterCriteriaFilterAll(Veltatec.Data.Framework.Manager.IEntityManager em, Veltatec.Domain.Contracts.Contracts.IEntity entityInstance, Disjunction disjunction){
            try {
                // Shorter text adds no terms. For example, "A" changes nothing, while "AB" looks
                // up references whose Descricao starts with "AB".
                if ((Master.CadastroConsulta.GridPanel.TxtFiltroTodos.Text != null) && (Master.CadastroConsulta.GridPanel.TxtFiltroTodos.Text.Length >= 2)){
                    ProdutoConsultaVW entity = (ProdutoConsultaVW)entityInstance;

                    ProdutoReferenciaVO produtoReferencia = new ProdutoReferenciaVO();
                    // Only Produto.Id is selected from ProdutoReferenciaVO, and MatchMode.Start
                    // turns the text into a prefix match.
                    var consultaQ = Veltatec.Data.Framework.SqlCommand.QueryCommand.Of(em, produtoReferencia)
                                    .Select(() => produtoReferencia.Produto.Id)
                                    .Where(DetachedCriteria.New(() => produtoReferencia.Descricao.IsLike(Master.CadastroConsulta.GridPanel.TxtFiltroTodos.Text, MatchMode.Start)))
                                    ;
                    IList<ProdutoReferenciaVO> listProdutoViaReferencia = consultaQ.ToList<ProdutoReferenciaVO>();

                    // One OR term is added for each matching reference, so a product with three
                    // matching references gets three identical terms.
                    foreach (ProdutoReferenciaVO item in listProdutoViaReferencia){
                        // Since C# 5 each foreach iteration has its own item variable, so each
                        // lambda refers to its own reference's product.
                        disjunction.Add(() => entity.ProdutoEmbalagem.Produto.Id == item.Produto.Id);
                    }
                }
            } catch {
                throw;
            }
        }

        void CadastroConsulta_AfterPrepareGrid(ConsultaEventArgs args){
            try {
                ProdutoConsultaVW entityInstance = new ProdutoConsultaVW();

                Master.Master.Title = "Consulta de Produtos";

                // Rows are ordered by packaging Id to keep the page sequence fixed.
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.ProdutoEmbalagem.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;

                // This headerless fixed column passes the decimal EstoqueAtual to
                // EstoqueBulletRenderer.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.EstoqueAtual, new ColumnMetaData() { Header = "", Fixed = true, Width = 25, Renderer = new DelegateRenderer<decimal>(ProdutoRendering.EstoqueBulletRenderer), Alignment = Alignment.Center });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id, new ColumnMetaData() { Header = "Embalagem", Width = 20 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Ean, new ColumnMetaData() { Header = "Ean", Width = 25 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Produto.Id, new ColumnMetaData() { Header = "Produto", Width = 15 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Descricao, new ColumnMetaData() { Header = "Descrição", Width = 45 });

                // The column is bound to the whole entity, so EstoqueMinimoRenderer receives the
                // full row. Sorting this column uses ExpressionOrder on EstoqueAtual.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance, new ColumnMetaData() { Header = "Estoque", Width = 20, Renderer = new DelegateRenderer<ProdutoConsultaVW>(ProdutoRendering.EstoqueMinimoRenderer), Alignment = Alignment.Left, ExpressionOrder = () => entityInstance.EstoqueAtual });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.ProdutoUnidade.Sigla, new ColumnMetaData() { Header = "UN", Width = 15 });
                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagemPreferencia.Localizacao, new ColumnMetaData() { Header = "Localização", Width = 15 });

                UsuarioVO Usuario = PageUtils.GetUsuarioLogado(this.Page);
                // When the preference for this company and user is false, the Pr. Compra column is
                // simply left out, and the columns after it shift left.
                if (PreferenciaUsuarioEstoqueBusiness.IsPrecoCompraConsultaProduto(PageUtils.GetEmpresaLogada(Page), Usuario)) {
                    ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.PrecoCompra, new ColumnMetaData() { Header = "Pr. Compra", Width = 20, Renderer = new DoubleRenderer(), Alignment = Alignment.Left });
                }
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoVenda, new ColumnMetaData() { Header = "Preço", Width = 20, Renderer = new DoubleRenderer(), Alignment = Alignment.Left });

                // Clicking this image fires DirectEvents.Command, which is handled by
                // CadastroConsulta_Command. That handler does not check the command name
                // "consulta".
                ImageCommandColumn imagemConsulta = ControlUtils.AddImageCommandColumn(args.GridPanel, "", "consultas", 20, false, Alignment.Center);
                ControlUtils.AddImageCommand(imagemConsulta, "css-class-iconPesquisar", "consulta");

                // These expressions are fetched with each row even though no column of their own
                // shows them, for example the product's minimum and maximum stock.
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.EstoqueAtual);
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEmbalagem.Descricao);
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEmbalagem.Produto.Descricao);
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEmbalagem.Produto.EstoqueMinimo);
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.ProdutoEmbalagem.Produto.EstoqueMaximo);
            } catch (Exception ex) {
                // Only the exception message reaches the user, through ShowApplicationError.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
    }
}
