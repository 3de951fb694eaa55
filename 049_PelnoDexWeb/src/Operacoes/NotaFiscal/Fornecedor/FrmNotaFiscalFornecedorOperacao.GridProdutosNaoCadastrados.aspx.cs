/*
 * Sets up, when a grid loads, a grid panel that lists NotaFiscalFornecedorItemNaoCadastradoVO
 * rows, and exposes the page's master page as WMGenericBase. The handler works only on
 * args.GridPanel and its SearchConfig. It first fixes the entity the grid describes, then turns
 * off auto-load, pagination and the footer toolbar, sets the sort order, and finally adds one
 * column per property through ControlUtils.AddColumn. Because the primary store has AutoLoad off,
 * the grid shows no rows until its store is loaded on purpose.
 */
using Veltatec.Data.Framework.SqlCommand;
using Ext.Net;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorOperacao : WPGenerica
    {
        #region DISPONIBILIZAÇÃO DE EVENTOS (GRID NOVOS CAMPOS)

        #region GRID PRODUTOS NÃO CADASTRADOS

        /// <summary>
        /// Gets every setting from the ConsultaEventArgs it receives and returns nothing. Its
        /// effect is the changed state of args.GridPanel, so the grid must not query or render
        /// before these settings are applied.
        /// </summary>
        private void gridProdutosNaoCadastrados_FrmLoad(ConsultaEventArgs args)
        {
            // One instance serves as the template for the whole grid. The same object becomes
            // SearchConfig.EntityInstance and gives EntityType, and every selector lambda below
            // (() => entityInstance.X) captures it. The entity, the order and all columns
            // therefore point at one type and share the same property paths.
            NotaFiscalFornecedorItemNaoCadastradoVO entityInstance = new NotaFiscalFornecedorItemNaoCadastradoVO();

            //Configura o título da grid de "Produtos não cadastrados"
            args.GridPanel.SearchConfig.Title = "";

            // EntityInstance and EntityType are kept in step. The type comes from the instance
            // through GetType rather than being written separately, so replacing the instance with
            // another class also changes the type.
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            // GetType returns the runtime type of the instance. If a derived VO were assigned
            // above, the grid would take that derived type.
            args.GridPanel.EntityType = entityInstance.GetType();

            //Não carrega os dados automaticamente.
            args.GridPanel.StorePrimary.AutoLoad = false;

            //Não configura para fazer paginação da grid.
            args.GridPanel.HasPagination = false;

            //Configura a ordenação da grid pelo código.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);

            //Oculta a barra de ferramentas do rodapé da grid.
            args.GridPanel.FooterToolBar.Hide();

            // All three arguments are passed as null. This call comes before the columns are
            // added.
            args.GridPanel.SetMultiSelection(null, null, null);

            // The columns are registered one call at a time from top to bottom, so moving a line
            // changes where that column sits among the others. Every column is Sortable and Fixed,
            // and each call names its property with a lambda so that no property name is typed as
            // a string. The first five columns set no Alignment and use IntegerRenderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Código", Width = 80, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.nItem, new ColumnMetaData { Sortable = true, Fixed = true, Header = "nItem", Width = 80, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CodigoProduto, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Ref.", Width = 80, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Ean, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Ean", Width = 100, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Descrição", Width = 350, Renderer = new IntegerRenderer() });
            // From this column to the end, every numeric column uses DecimalFlexRenderer with left
            // alignment. The columns after it fall into four tax groups (ICMS, PIS, COFINS, IPI),
            // and each group starts with a CST column.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioBruto, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Valor Un.", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Qtde", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalLiquido, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Total", Width = 100, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Left });
            // The selector reaches through the related CstIcms object to its Id, which is a
            // two-step property path. This column is shown with TextRenderer instead of a decimal
            // renderer. CstPis, CstCofins and CstIpi below follow the same pattern.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CstIcms.Id, new ColumnMetaData { Sortable = true, Fixed = true, Header = "CST ICMS", Width = 80, Renderer = new TextRenderer(), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IcmsPercentual, new ColumnMetaData { Sortable = true, Fixed = true, Header = "ICMS(%)", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.BaseCalculoIcms, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Base ICMS", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IcmsValor, new ColumnMetaData { Sortable = true, Fixed = true, Header = "ICMS(R$)", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Left });
            // ICMS Deson. is placed between ICMS(R$) and the ICMS ST columns. Its width is 80,
            // like the other value columns in this group.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IcmsDesoneradoValor, new ColumnMetaData { Sortable = true, Fixed = true, Header = "ICMS Deson.", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IcmsStPercentual, new ColumnMetaData { Sortable = true, Fixed = true, Header = "ICMS ST(%)", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Left });
            // Base ICMS ST is 100 wide. In the ICMS group, only this column and the earlier Total
            // and Ean columns are wider than 80.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.BaseCalculoIcmsSt, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Base ICMS ST", Width = 100, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IcmsStValor, new ColumnMetaData { Sortable = true, Fixed = true, Header = "ICMS ST(R$)", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Left });
            // FCP ST(R$) closes the ICMS block before the PIS columns begin. It uses the same
            // renderer and alignment as the ICMS ST values.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.FcpStValor, new ColumnMetaData { Sortable = true, Fixed = true, Header = "FCP ST(R$)", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CstPis.Id, new ColumnMetaData { Sortable = true, Fixed = true, Header = "CST PIS", Width = 80, Renderer = new TextRenderer(), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PisPercentual, new ColumnMetaData { Sortable = true, Fixed = true, Header = "PIS(%)", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.BaseCalculoPis, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Base PIS", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PisValor, new ColumnMetaData { Sortable = true, Fixed = true, Header = "PIS(R$)", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Left });
            // The COFINS group follows the PIS group exactly: CST, percentage, calculation base
            // and then value.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CstCofins.Id, new ColumnMetaData { Sortable = true, Fixed = true, Header = "CST COFINS", Width = 80, Renderer = new TextRenderer(), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CofinsPercentual, new ColumnMetaData { Sortable = true, Fixed = true, Header = "COFINS(%)", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.BaseCalculoCofins, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Base COFINS", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CofinsValor, new ColumnMetaData { Sortable = true, Fixed = true, Header = "COFINS(R$)", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Left });
            // The IPI group is the last one added, so its four columns are registered after all
            // the others.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CstIpi.Id, new ColumnMetaData { Sortable = true, Fixed = true, Header = "CST IPI", Width = 80, Renderer = new TextRenderer(), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IpiPercentual, new ColumnMetaData { Sortable = true, Fixed = true, Header = "IPI(%)", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.BaseCalculoIpi, new ColumnMetaData { Sortable = true, Fixed = true, Header = "Base IPI", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IpiValor, new ColumnMetaData { Sortable = true, Fixed = true, Header = "IPI(R$)", Width = 80, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Left });
        }

        #endregion

        #endregion

        #region PROPRIEDADES

        /// <summary>
        /// Hides the inherited Master with the same instance cast to WMGenericBase. A null master
        /// gives null, and a master of an unrelated type throws InvalidCastException when the
        /// property is read.
        /// </summary>
        public Gui.Master.Pages.WMGenericBase Master => (Gui.Master.Pages.WMGenericBase)base.Master;

        #endregion
    }
}
