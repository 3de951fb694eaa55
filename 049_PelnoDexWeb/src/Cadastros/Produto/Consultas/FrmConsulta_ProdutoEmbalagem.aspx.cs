/*
 * Builds a read-only search grid of product packagings (ProdutoEmbalagemVO) inside the WMCadastro
 * master's CadastroConsulta control, and opens a details tab for a chosen row. Page_Load hooks two
 * master events: PrepareGridFiltersAfterXml declares the filter fields, and AfterPrepareGrid sets
 * ordering, columns and a command column. When a row command arrives, the row's primaryKey travels
 * from the client as an extra parameter to CadastroConsulta_Command. That handler reloads the
 * entity by key and opens a widget tab for it. Store auto-loading and the actions menu are turned
 * off, so rows appear only once a search runs.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using Ext.Net;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Arguments;
using System.Linq.Expressions;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Rendering;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Web.UI.Entity.Controls.Utils;

namespace PelnoDex.Web.Cadastros.Produto.Consultas
{
    public partial class FrmConsulta_ProdutoEmbalagem : WPCadastro
    {
        #region Atributos

        /// <summary>
        /// Hides the base Master with a cast to WMCadastro, so the page throws InvalidCastException
        /// if it runs under any other master type.
        /// </summary>
        public new WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }
        }

        #endregion

        #region Página

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Runs after the base pre-init and before Page_Load, which is when the grid control is
            // being set up.
            UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// A new page instance is created per request, so subscribing these handlers on every load,
        /// postbacks included, does not stack duplicates.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;

            Master.CadastroConsulta.GridPanel.DirectEvents.Command.Event += CadastroConsulta_Command;
            // Raw mode sends the client expression record.data.primaryKey as-is, and
            // CadastroConsulta_Command reads it back under the same "primaryKey" name, so the two
            // strings must match.
            Master.CadastroConsulta.GridPanel.DirectEvents.Command.ExtraParams.Add(new Parameter("primaryKey", "record.data.primaryKey", ParameterMode.Raw)); //Parametro record.data.primaryKey

            Master.CadastroConsulta.GridPanel.SetPageLimit(100);

            // With AutoLoad off, the store is not filled when the page renders; rows come only
            // from a search.
            Master.CadastroConsulta.GridPanel.StorePrimary.AutoLoad = false;

            Master.CadastroConsulta.MenuAcoes.Visible = false;
        }

        /// <summary>
        /// entityInstance is never filled; it only gives the lambdas a typed target naming the
        /// properties to filter on.
        /// </summary>
        private void PrepareGridFiltersAfterXml()
        {
            ProdutoEmbalagemVO entityInstance = new ProdutoEmbalagemVO();

            Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Produto, "Produto", false);


            // Id is matched exactly (Igual), while Descricao and Ean below use substring matching
            // (Contem).
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, Veltatec.Data.Framework.Enum.OperatorEnum.Igual, "Embalagem");
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Descricao, Veltatec.Data.Framework.Enum.OperatorEnum.Contem, "Descrição");
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Ean, Veltatec.Data.Framework.Enum.OperatorEnum.Contem, "EAN");

            // These extra filters reach through the Produto navigation to the product's
            // classification fields.
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.Produto.Marca, "Marca");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.Produto.Grupo, "Grupo");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.Produto.SubGrupo, "SubGrupo");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.Produto.Secao, "Seção");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.Produto.Familia, "Família");
            Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.Produto.Linha, "Linha");
            // Active-product and inactive-packaging filters get the value arrays { true } and {
            // false }, with keys "ProdAtivo" and "EmbAtivo". IsConsiderOnFilterAll is set on both.
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Produto.Ativo, "Prod. Ativo", false, new object[] { true }, "ProdAtivo", false, new Veltatec.Data.Framework.Filtering.FilterConfig() { IsConsiderOnFilterAll = true });
            Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.IsInativo, "Emb. Inativa", false, new object[] { false }, "EmbAtivo", false, new Veltatec.Data.Framework.Filtering.FilterConfig() { IsConsiderOnFilterAll = true });
        }

        /// <summary>
        /// The command name is not checked, so every grid command sent here opens the details tab.
        /// </summary>
        void CadastroConsulta_Command(object sender, DirectEventArgs e)
        {
            string primaryKeyEncrypted = e.ExtraParams["primaryKey"];

            //Instanciando a entidade e recuperando a mesma através das chaves
            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
            // Looks the entity up by criteria built from the key the client sent, selecting only
            // Id.
            produtoEmbalagem = EntityUtils.GetEntityByCriteria<ProdutoEmbalagemVO>(
                produtoEmbalagem,
                ExpressionList.New(() => produtoEmbalagem.Id),
                DetachedCriteria.NewFromKeys(produtoEmbalagem, primaryKeyEncrypted));

            // Loads FrmExibirWidgets into the "infos" tab, passing this page's PageId and the
            // entity's PrimaryKey encrypted again.
            ControlUtils.LoadTabPage(Master.CadastroConsulta.TabPanel, "infos", "Informações", "~/Sistema/FrmExibirWidgets.aspx"
                       , QueryStringArray.New(
                          QueryString.New("WidgetPageId", Veltatec.Base.Utils.FormaterUtils.FormatInteger(PageId)),
                          QueryString.New("PrimaryKey", Veltatec.Base.Utils.EncryptUtils.Encrypt(produtoEmbalagem.PrimaryKey))));
        }

        /// <summary>
        /// Column order in the grid follows call order: Embalagem, Ean, Produto, Descrição, UN,
        /// then optionally Pr. Compra, then the image command column.
        /// </summary>
        private void AfterPrepareGrid(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            try
            {
                ProdutoEmbalagemVO entityInstance = new ProdutoEmbalagemVO();

                Master.Master.Title = "Consulta de Produtos";

                // Results are sorted by packaging Id.
                args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id,
                                                new ColumnMetaData() { Header = "Embalagem", Width = 100 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Ean,
                                                new ColumnMetaData() { Header = "Ean", Width = 120 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Produto.Id,
                                               new ColumnMetaData() { Header = "Produto", Width = 80 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao,
                                               new ColumnMetaData() { Header = "Descrição", Width = 300 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoUnidade.Sigla,
                                                new ColumnMetaData() { Header = "UN", Width = 60 });

                var logado = PelnoDex.Web.UI.Utils.PageUtils.GetUsuarioLogado(Page);

                // The purchase-price column is added only when the stock preference check for the
                // logged company and user returns true.
                if (PelnoDex.Business.Preferencias.Usuario.Cadastro.PreferenciaUsuarioEstoqueBusiness.IsPrecoCompraConsultaProduto(PageUtils.GetEmpresaLogada(Page), logado))
                {
                    ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoCompra,
                                                new ColumnMetaData()
                                                {
                                                    Header = "Pr. Compra",
                                                    Width = 100,
                                                    Renderer = new DoubleRenderer(),
                                                    Alignment = Ext.Net.Alignment.Left
                                                });
                }

                // A 20-wide, right-aligned image column named "consultas"; its "consulta" command
                // is what row clicks send to CadastroConsulta_Command.
                var currentStyle = ControlUtils.AddImageCommandColumn(args.GridPanel, "", "consultas", 20, false, Ext.Net.Alignment.Right);


                ControlUtils.AddImageCommand(currentStyle,
                 "css-class-iconPesquisar",
                 "consulta");


                // Adds the packaging and product descriptions to SearchConfig.ExtraExpressions,
                // kept apart from the column list.
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Descricao);
                args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Produto.Descricao);



            }
            catch (Exception e)
            {
                // Only the exception message is shown; columns added before the failure remain in
                // SearchConfig.
                ControlUtils.ShowApplicationError(e.Message);
            }
        }

        #endregion
    }
}
