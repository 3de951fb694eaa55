/*
 * Edit page for a fiscal reclassification. The header holds an output package, entry and output
 * tax rules and a unit flag, and a grid holds packages, each with a proportion. Page_Load binds
 * the header fields to paths on ReclassificacaoFiscalVO and wires the master's custom entity
 * loader, manual fill and dependent-save hooks; the grid's columns are configured from OnInit.
 * Packages are added through a popup window that refuses duplicates. On save, the stored child
 * rows for the same output package are deleted and every grid row is saved again under the parent.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.UserControls.Generic;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.Web.Cadastros.EFD
{
    public class FrmCad_ReclassificacaoFiscalOperacao : WPGenerica
    {
        protected BorderLayout BorderLayout1;
        protected PPanel formPanel;
        protected ColumnLayout ColumnLayout1;
        protected PPanel PPanel3;
        protected CompositeField CompositeField4;
        protected PEntitySearchField txtProdutoEmbalagemSaida;
        protected PTextBox txtProdutoEmbalagemSaidaDescricao;
        protected CompositeField CompositeField2;
        protected PEntitySearchField txtRegraTributariaSaida;
        protected PTextBox txtRegraTributariaSaidaDescricao;
        protected CompositeField CompositeField1;
        protected PEntitySearchField txtRegraTributariaEntrada;
        protected PTextBox txtRegraTributariaEntradaDescricao;
        protected PCheckBox chkIsUnitario;
        protected PPanel PPanel6;
        protected PButton btnIncluirProduto;
        protected PPanel PPanel2;
        protected PWindow windowProduto;
        protected PPanel PPanel12;
        protected Toolbar WindowToolbar;
        protected PButton btnConfirmarProduto;
        protected PButton btnCancelarProduto;
        protected CompositeField CompositeField3;
        protected PEntitySearchField txtProdutoEmbalagem;
        protected PTextBox txtProdutoEmbalagemDescricao;
        protected PTextBox txtProporcao;
        protected UcGenericEntityList genericProdutoEmbalagemList;

        public string PrimaryKey { get; set; }

        public string ParentButton { get; set; }
        
        /// <summary>
        /// Once this static cache is built, every request in the application domain shares it.
        /// </summary>
        private static List<string> reclassificacaoFiscalAccessPathList;
        public static List<string> ReclassificacaoFiscalAccessPathList
        {
            get
            {
                ReclassificacaoFiscalVO reclassificacaoFiscal = new ReclassificacaoFiscalVO();
                
                // The lambda is handed to ExpressionProcessor and is not called here, so the new
                // VO only supplies the member chains. The list names eight fields, including the
                // product unit's Sigla, and Master_GetCustomEntity loads the header with them.
                reclassificacaoFiscalAccessPathList = reclassificacaoFiscalAccessPathList ?? ExpressionProcessor.GetAccessPathList(() => ExpressionList.Fields(
                    reclassificacaoFiscal.ProdutoEmbalagem.Id,
                    reclassificacaoFiscal.ProdutoEmbalagem.Descricao,
                    reclassificacaoFiscal.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                    reclassificacaoFiscal.IsUnitario,
                    reclassificacaoFiscal.RegraTributariaEntrada.Id,
                    reclassificacaoFiscal.RegraTributariaEntrada.Descricao,
                    reclassificacaoFiscal.RegraTributariaSaida.Id,
                    reclassificacaoFiscal.RegraTributariaSaida.Descricao
                    ));
                
                return reclassificacaoFiscalAccessPathList;
            }
        }

        /// <summary>
        /// The grid's entity type and column callback are set in OnInit, which runs before
        /// Page_Load, so they are in place before PrepareGrid and the manual fill use the grid.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            genericProdutoEmbalagemList.EntityInstance = new ReclassificacaoFiscalProdutoVO();
            genericProdutoEmbalagemList.OnLoadColumns += (args) => genericProdutoEmbalagemList_OnLoadColumns(args);
        }

        /// <summary>
        /// Each column is built from an expression on a new ReclassificacaoFiscalProdutoVO, which
        /// ties the column to a path on that type: the package Id as an integer, its description,
        /// and the proportion as a decimal.
        /// </summary>
        private void genericProdutoEmbalagemList_OnLoadColumns(LoadGridEventArgs args)
        {
            ReclassificacaoFiscalProdutoVO reclassificacaoFiscalProduto = new ReclassificacaoFiscalProdutoVO();

            ControlUtils.AddColumn(args.Configure, () => reclassificacaoFiscalProduto.ProdutoEmbalagem.Id, new ColumnMetaData { Header = "Código", Fixed = true, Width = 100, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.Configure, () => reclassificacaoFiscalProduto.ProdutoEmbalagem.Descricao, new ColumnMetaData { Header = "Descrição", Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.Configure, () => reclassificacaoFiscalProduto.Proporcao, new ColumnMetaData { Header = "Proporção", Fixed = true, Alignment = Alignment.Left, Width = 100, Renderer = new DecimalFlexRenderer() });
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            // Any failure while the page is being wired is shown as an application error and is
            // not rethrown.
            try
            {
                base.Page_Load(sender, e);

                Master.OnSaveEntityDependences += Master_SaveEntityDependences;
                Master.OnManualFillForm += Master_OnManualFillForm;
                // GetCustomEntity is a single delegate, not an event, so assigning it replaces the
                // master's loading of the entity with Master_GetCustomEntity.
                Master.GetCustomEntity = Master_GetCustomEntity;

                btnIncluirProduto.DirectClick += btnIncluirProduto_Click;
                btnConfirmarProduto.DirectClick += btnConfirmarProduto_Click;
                btnCancelarProduto.DirectClick += btnCancelarProduto_Click;

                ReclassificacaoFiscalVO reclassificacaoFiscal = new ReclassificacaoFiscalVO();

                ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();

                #region Campos na janela

                // The output package can be matched by Id or by Ean. Its description goes into the
                // text box beside it, and a trigger click or a special key opens the package query
                // page.
                txtProdutoEmbalagemSaida.SetDataColumn(() => reclassificacaoFiscal.ProdutoEmbalagem);
                txtProdutoEmbalagemSaida.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
                txtProdutoEmbalagemSaida.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
                txtProdutoEmbalagemSaida.DefaultTextControl = txtProdutoEmbalagemSaidaDescricao;
                txtProdutoEmbalagemSaida.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
                txtProdutoEmbalagemSaida.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtProdutoEmbalagemSaida.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // The popup's package field is bound to a standalone ProdutoEmbalagemVO, not to a
                // path on ReclassificacaoFiscalVO; btnConfirmarProduto_Click reads it from there.
                txtProdutoEmbalagem.SetDataColumn(() => produtoEmbalagem);
                txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
                txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
                txtProdutoEmbalagem.DefaultTextControl = txtProdutoEmbalagemDescricao;
                txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
                txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // Unlike the package fields, the rule fields add no unique-key expressions, and
                // they use the rule registration page as their query URL.
                txtRegraTributariaEntrada.SetDataColumn(() => reclassificacaoFiscal.RegraTributariaEntrada);
                txtRegraTributariaEntrada.DefaultTextControl = txtRegraTributariaEntradaDescricao;
                txtRegraTributariaEntrada.ConsultaUrl = "~/Cadastros/EFD/FrmCad_RegraTributaria.aspx";
                txtRegraTributariaEntrada.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtRegraTributariaEntrada.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtRegraTributariaSaida.SetDataColumn(() => reclassificacaoFiscal.RegraTributariaSaida);
                txtRegraTributariaSaida.DefaultTextControl = txtRegraTributariaSaidaDescricao;
                txtRegraTributariaSaida.ConsultaUrl = "~/Cadastros/EFD/FrmCad_RegraTributaria.aspx";
                txtRegraTributariaSaida.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtRegraTributariaSaida.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                chkIsUnitario.SetDataColumn(() => reclassificacaoFiscal.IsUnitario);

                #endregion

                // After the proportion is entered, focus moves to the confirm button, so the row
                // can be added right away.
                txtProporcao.NextComponentFocus = btnConfirmarProduto;

                // PrepareGrid runs only on the first request and not on postbacks.
                if (!IsPostBack)
                {
                    genericProdutoEmbalagemList.PrepareGrid();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// The primary key string becomes key criteria on the VO. The entity is then read with just
        /// the cached access paths, so fields outside those eight are not loaded by this method.
        /// </summary>
        private PelnoDex.Domain.Contracts.PelnoDexEntity Master_GetCustomEntity(string primaryKey)
        {
            ReclassificacaoFiscalVO reclassificacaoFiscalVO = new ReclassificacaoFiscalVO();

            reclassificacaoFiscalVO = EntityUtils.GetEntityByCriteria(reclassificacaoFiscalVO, ReclassificacaoFiscalAccessPathList, DetachedCriteria.NewFromKeys(reclassificacaoFiscalVO, primaryKey));

            return reclassificacaoFiscalVO;
        }

        /// <summary>
        /// Child rows are found through ReclassificacaoFiscal.ProdutoEmbalagem.Id, which is the
        /// output package's id. For example, a header whose output package has Id 42 loads every
        /// ReclassificacaoFiscalProdutoVO whose parent's package is 42, fetching the paths the
        /// grid's columns need.
        /// </summary>
        private void Master_OnManualFillForm(ManualOperationEventArgs args)
        {
            ReclassificacaoFiscalVO reclassificacaoFiscal = (ReclassificacaoFiscalVO)args.EntityInstance;

            ReclassificacaoFiscalProdutoVO reclassificacaoFiscalProdutoVO = new ReclassificacaoFiscalProdutoVO();

            IList<ReclassificacaoFiscalProdutoVO> reclassificacaoFiscalProdutoVOList = EntityUtils.GetAll(reclassificacaoFiscalProdutoVO,
                                                                                                 genericProdutoEmbalagemList.Configure.GetAccessPaths(true),
                                                                                                 DetachedCriteria.New(() => reclassificacaoFiscalProdutoVO.ReclassificacaoFiscal.ProdutoEmbalagem.Id == reclassificacaoFiscal.ProdutoEmbalagem.Id));

            genericProdutoEmbalagemList.AddRangeGrid(reclassificacaoFiscalProdutoVOList);
        }

        /// <summary>
        /// Runs when the parent is saved. An empty grid aborts the save with an exception.
        /// Otherwise the stored set is replaced rather than merged: every child row for this output
        /// package is deleted, then each grid row is saved again.
        /// </summary>
        private void Master_SaveEntityDependences(EntityDependencesEventArgs args)
        {
            ReclassificacaoFiscalVO reclassificacaoFiscal = (ReclassificacaoFiscalVO)args.FatherEntity;

            var reclassificacaoFiscalProdutoVOList = genericProdutoEmbalagemList.GetEntityList<ReclassificacaoFiscalProdutoVO>();

            if (reclassificacaoFiscalProdutoVOList.Count == 0)
            {
                throw new Exception("Não é possível confirmar o cadastro sem nenhuma embalagem lançada.");
            }

            // This instance exists only to anchor the expression in the delete criteria.
            ReclassificacaoFiscalProdutoVO reclassificacaoFiscalProduto = new ReclassificacaoFiscalProdutoVO();

            args.EntityManager.Delete(reclassificacaoFiscalProduto, DetachedCriteria.New(() => reclassificacaoFiscalProduto.ReclassificacaoFiscal.ProdutoEmbalagem.Id == reclassificacaoFiscal.ProdutoEmbalagem.Id));

            foreach (ReclassificacaoFiscalProdutoVO reclassificacaoFiscalProdutoVO in reclassificacaoFiscalProdutoVOList)
            {
                // Each grid row, including rows that manual fill loaded from the database, is
                // marked unloaded and linked to the parent being saved before it goes to Save.
                // This happens after the delete above.
                reclassificacaoFiscalProdutoVO.MakeUnloaded();

                reclassificacaoFiscalProdutoVO.ReclassificacaoFiscal = reclassificacaoFiscal;

                args.EntityManager.Save(reclassificacaoFiscalProdutoVO);
            }

            args.IsOperationOk = true;
        }

        /// <summary>
        /// The popup is cleared before it is shown, so values from a previous entry do not carry
        /// into the new one.
        /// </summary>
        private void btnIncluirProduto_Click(object sender, DirectEventArgs e)
        {
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
            windowProduto.Show();
        }

        /// <summary>
        /// Validates the popup and adds one grid row. If no package is selected, or the package is
        /// already in the grid, an exception is raised and shown in a message box; the window is
        /// hidden only on success.
        /// </summary>
        private void btnConfirmarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();

                // Only Id and Descricao are requested for the package, and a null result means no
                // package is selected.
                produtoEmbalagem = txtProdutoEmbalagem.GetEntity<ProdutoEmbalagemVO>(ExpressionList.New(
                    () => produtoEmbalagem.Id,
                    () => produtoEmbalagem.Descricao));

                if (produtoEmbalagem == null)
                {
                    throw new Exception("Selecione um produto.");
                }

                decimal proporcao = txtProporcao.GetDecimalValue();

                ReclassificacaoFiscalProdutoVO reclassificacaoFiscalProduto = new ReclassificacaoFiscalProdutoVO();

                reclassificacaoFiscalProduto.ProdutoEmbalagem = produtoEmbalagem;

                reclassificacaoFiscalProduto.Proporcao = proporcao;

                var reclassificacaoFiscalProdutoVOList = genericProdutoEmbalagemList.GetEntityList<ReclassificacaoFiscalProdutoVO>();

                // Duplicates are detected by package Id against the rows already in the grid. For
                // example, adding package 42 a second time fails even if the proportion is
                // different.
                if (reclassificacaoFiscalProdutoVOList.Any(x => x.ProdutoEmbalagem.Id == produtoEmbalagem.Id))
                {
                    throw new Exception("Esta embalagem já faz parte da reclassificação.");
                }

                // The package's primary key is used as the row key in the grid.
                genericProdutoEmbalagemList.AddGrid(produtoEmbalagem.PrimaryKey, reclassificacaoFiscalProduto);

                windowProduto.Hide();
            }
            catch
            (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// The window is cleared here as well as in btnIncluirProduto_Click, so it is empty
        /// whichever way it is opened next.
        /// </summary>
        private void btnCancelarProduto_Click(object sender, DirectEventArgs e)
        {
            windowProduto.Hide();
            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
        }
        
        public new WMCadastroOperacao Master { get { return (WMCadastroOperacao)base.Master; } }
    }
}
