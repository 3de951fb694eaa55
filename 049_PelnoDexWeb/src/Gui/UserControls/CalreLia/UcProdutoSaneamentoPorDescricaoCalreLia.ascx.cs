/*
 * A web user control that assigns CalreLia tax rules to product packages listed in one grid, or
 * clears them. The rule comes from either an EAN lookup or the rule of a row picked in a second
 * grid of CalreLia descriptions. OnInit wires both UcConsulta grids' preparation events and the
 * three button handlers, and OnLoad checks the CalreLia module, swapping the main panel for an
 * error panel if the check fails. The supplier invoice key lives in a hidden field and reaches the
 * product grid's store as a custom parameter. Each button handler reads the product grid's
 * selected RecordIDs, calls CalreLiaSaneamentoBusiness or an update command, then reloads the
 * product grid.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Extension;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Web.Services.Lib;
using Ext.Net;
using PelnoDex.Business;
using PelnoDex.Business.Integracoes.CalreLia;
using PelnoDex.Business.Sistema;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.CalreLia;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using Veltatec.CalreLia.Model.Models;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Parameter = Ext.Net.Parameter;

namespace PelnoDex.Web.Gui.UserControls.CalreLia
{
    public partial class UcProdutoSaneamentoPorDescricaoCalreLia : System.Web.UI.UserControl
    {
        /// <summary>
        /// Name under which the invoice key is sent to the product grid's store as a custom
        /// parameter, set in SetNotaFiscalFornecedorPrimaryKey.
        /// </summary>
        public const string NOTA_FISCAL_FORNECEDOR_PARAMETER_KEY = "NotaFiscalFornecedorPrimaryKey";

        #region Properties

        /// <summary>
        /// Backed by a hidden field rather than a class field, because the control instance is
        /// rebuilt on every request and the value must reach later direct events.
        /// </summary>
        public string NotaFiscalFornecedorPrimaryKey
        {
            get
            {
                return hiddenNotaFiscalFornecedorPrimaryKey.StatelessValue.FormatString();
            }

            set
            {
                hiddenNotaFiscalFornecedorPrimaryKey.StatelessValue = value;
            }
        }

        public IEnumerable<string> ProdutoEmbalagemPrimaryKeyFilterList { get; set; }

        #endregion Properties

        #region Overridden Methods

        /// <summary>
        /// Both grids get the same set-up (hide strip, no customization, 1px border), but each uses
        /// its own pre-filter hidden field, so the two grids' filters never share storage.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            ucConsultaProdutos.PrepareGridFilters += new Action(ucConsultaProdutos_PrepareGridFilters);
            ucConsultaProdutos.PrepareGrid += new ConsultaEventHandler(ucConsultaProdutos_PrepareGrid);

            ucConsultaProdutos.GridPanel.HiddenPreFilters = hiddenUcConsultaProdutosPreFilters;
            ucConsultaProdutos.IsHideStrip = true;
            ucConsultaProdutos.IsNotCostumizableGrid = true;
            ucConsultaProdutos.GridPanel.Border = true;
            ucConsultaProdutos.GridPanel.BorderWidth = 1;

            ucConsultaCalreLiaPorDescricao.PrepareGridFilters += new Action(ucConsultaCalreLiaPorDescricao_PrepareGridFilters);
            ucConsultaCalreLiaPorDescricao.PrepareGrid += new ConsultaEventHandler(ucConsultaCalreLiaPorDescricao_PrepareGrid);

            ucConsultaCalreLiaPorDescricao.GridPanel.HiddenPreFilters = hiddenUcConsultaCalreLiaPorDescricaoPreFilters;
            ucConsultaCalreLiaPorDescricao.IsHideStrip = true;
            ucConsultaCalreLiaPorDescricao.IsNotCostumizableGrid = true;
            ucConsultaCalreLiaPorDescricao.GridPanel.Border = true;
            ucConsultaCalreLiaPorDescricao.GridPanel.BorderWidth = 1;

            // Direct events run server-side on click; each handler reports errors through
            // ControlUtils.ShowApplicationError instead of letting them escape.
            buttonBuscaPorEan.DirectClick += new ComponentDirectEvent.DirectEventHandler(buttonBuscaPorEan_Click);
            buttonApagarRegraCalreLia.DirectClick += new ComponentDirectEvent.DirectEventHandler(buttonApagarRegraCalreLia_Click);
            buttonAplicarRegraSelecionada.DirectClick += new ComponentDirectEvent.DirectEventHandler(buttonAplicarRegraSelecionada_Click);
        }

        /// <summary>
        /// Failures here are not rethrown: MostrarExcecao replaces the main panel with the message,
        /// so the page still renders when the module is off.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);

                var empresaLogada = PageUtils.GetEmpresaLogada(Page);
                if (!ModuloBusiness.HasModuloCalreLia(empresaLogada))
                {
                    // Thrown only so that a disabled module goes through the same catch and error
                    // panel as any other load failure.
                    throw new Exception("Módulo não ativado.");
                }
            }
            catch (Exception ex)
            {
                MostrarExcecao(ex);
            }
        }

        #endregion Overridden Methods

        #region Methods

        /// <summary>
        /// Does not reload. The new parameter is added to CustomParameters and pushed to the
        /// primary store, so it only takes effect on the next grid load.
        /// </summary>
        private void SetNotaFiscalFornecedorPrimaryKey(string notaFiscalFornecedorPrimaryKey)
        {
            NotaFiscalFornecedorPrimaryKey = notaFiscalFornecedorPrimaryKey;
            ucConsultaProdutos.GridPanel.CustomParameters.Add(new Parameter(NOTA_FISCAL_FORNECEDOR_PARAMETER_KEY, notaFiscalFornecedorPrimaryKey, ParameterMode.Value));
            ucConsultaProdutos.GridPanel.ReplaceStorePrimaryCustomParameters();
        }

        /// <summary>
        /// Entry point for the hosting page. It sets the key and then reloads, so the grid
        /// immediately reflects the new invoice.
        /// </summary>
        public void SetNotaFiscalFornecedorPrimaryKeyAndReloadGrid(string notaFiscalFornecedorPrimaryKey)
        {
            SetNotaFiscalFornecedorPrimaryKey(notaFiscalFornecedorPrimaryKey);
            ucConsultaProdutos.ReloadGrid();
        }

        /// <summary>
        /// The selected packages whose EAN can be sent to the service, with their EAN and description.
        /// </summary>
        private List<ProdutoEmbalagemVO> GetProdutoEmbalagemListSelecionados()
        {
            var produtoEmbalagemPrimaryKeyArray = ucConsultaProdutos.GridPanel.RowSelecionModel.SelectedRows.Select(x => (object)x.RecordID.OnlyNumericChars().ToDouble()).ToArray();
            var produtoEmbalagem = new ProdutoEmbalagemVO();
            // Starts as "Id in selected ids"; the business call below receives this same criteria
            // before the query runs.
            var criteria = DetachedCriteria.New(() => RestrictionExtensions.In(produtoEmbalagem.Id, produtoEmbalagemPrimaryKeyArray));

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // The return value is ignored; the criteria object passed in is what the following
                // GetAllList query uses.
                new CalreLiaSaneamentoBusiness(PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(Page)).GetProdutoEmbalagemComEanValidoBuildDetachedCriteria(em, null, criteria);
                // Only Id, Ean and Descricao are loaded. ToList runs inside the using block, so
                // the list is filled before the entity manager is disposed.
                return em.GetAllList(produtoEmbalagem, ExpressionList.New(() => produtoEmbalagem.Id, () => produtoEmbalagem.Ean, () => produtoEmbalagem.Descricao), criteria).ToList();
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Looks up rules by EAN for the selected packages, stores each returned rule, and links it
        /// to the package it came for.
        /// </summary>
        private void buttonBuscaPorEan_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (!ucConsultaProdutos.GridPanel.HasActiveSelection())
                {
                    throw new Exception("É necessário selecionar pelo menos um produto para aplicar a regra.");
                }

                // A non-empty selection can still give an empty list when none of the selected
                // packages passes the valid-EAN filter.
                var produtoEmbalagemVOList = GetProdutoEmbalagemListSelecionados();
                if (produtoEmbalagemVOList.Count == 0)
                {
                    throw new Exception("Não existe nenhuma embalagem com EAN válido neste seleção.");
                }

                var empresaLogada = PageUtils.GetEmpresaLogada(Page);
                var usuarioLogado = PageUtils.GetUsuarioLogado(Page);
                var calreLiaSaneamentoBusiness = new CalreLiaSaneamentoBusiness(empresaLogada, usuarioLogado);
                var calreLiaSaneamentoResult = calreLiaSaneamentoBusiness.GetSaneamentoResultFromProdutoEmbalagemList(produtoEmbalagemVOList);
                // A null result ends the handler silently: no message and no grid reload.
                if (calreLiaSaneamentoResult == null)
                {
                    return;
                }

                if (calreLiaSaneamentoResult.QtdProdutosEncontrados == 0)
                {
                    throw new Exception("Nenhuma regra encontrada.");
                }

                // Each dictionary value is a list of items, each carrying a rule and its package.
                // For example, one EAN with two items inserts or updates two rules and links each
                // rule to its own package.
                foreach (var kvpEanSanemaentoItemDictionary in calreLiaSaneamentoResult.EanSanemaentoItemDictionary)
                {
                    var iMedesSaneamentoFiscalItemList = kvpEanSanemaentoItemDictionary.Value;
                    foreach (var iMedesSaneamentoFiscalItem in iMedesSaneamentoFiscalItemList)
                    {
                        var calreLiaRegraTributariaVO = iMedesSaneamentoFiscalItem.CalreLiaRegraTributaria;

                        // Failures are swallowed per item, so remaining items are still processed
                        // and the grid is still reloaded. Some packages may end up updated while
                        // others are not, with no message for the ones skipped.
                        try
                        {
                            var regraTributariaVO = calreLiaSaneamentoBusiness.InsertAndUpdateRegraTributariaCalreLia(calreLiaRegraTributariaVO);
                            var produtoEmbalagemPrimaryKeyList = new List<double>() { iMedesSaneamentoFiscalItem.ProdutoEmbalagem.Id.ToDouble() };
                            calreLiaSaneamentoBusiness.UpdateRegraTributariaCalreLiaOfProdutosEmbalagens(produtoEmbalagemPrimaryKeyList, regraTributariaVO);
                        }
                        catch { }
                    }
                }

                // Reloaded only when the loop finishes; any earlier throw goes straight to the
                // error message with no reload.
                ucConsultaProdutos.ReloadGrid();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Removes the CalreLia rule from every selected package by writing null into its
        /// RegraTributariaModuloCalreLia column.
        /// </summary>
        private void buttonApagarRegraCalreLia_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (!ucConsultaProdutos.GridPanel.HasActiveSelection())
                {
                    throw new Exception("É necessário selecionar pelo menos um produto para aplicar a regra.");
                }

                // The ids are collected eagerly into a list because they are turned into an array
                // inside the transaction delegate.
                var produtoEmbalagemPrimaryKeyList = new List<double>();
                foreach (var selectedRow in ucConsultaProdutos.GridPanel.RowSelecionModel.SelectedRows)
                {
                    produtoEmbalagemPrimaryKeyList.Add(selectedRow.RecordID.OnlyNumericChars().ToDouble());
                }

                // This object is only a carrier for the null value; the update writes just the
                // RegraTributariaModuloCalreLia column, to every selected package that is not
                // deleted, in one transaction.
                var produtoEmbalagem = new ProdutoEmbalagemVO();
                produtoEmbalagem.RegraTributariaModuloCalreLia = null;

                // If the update throws, the exception leaves DoTransaction and is shown by the
                // catch below, and the grid is not reloaded.
                EntityManagerExtensions.DoTransaction(typeof(PelnoDexEntity), entityManager =>
                {
                    // Set takes a property expression, so the value written is whatever
                    // produtoEmbalagem currently holds for that property, here null.
                    UpdateCommand.Update(entityManager, produtoEmbalagem).Set(() => produtoEmbalagem.RegraTributariaModuloCalreLia).Where(() => RestrictionExtensions.In(produtoEmbalagem.Id, produtoEmbalagemPrimaryKeyList.ToArray())).Execute();
                });

                ucConsultaProdutos.ReloadGrid();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Copies the rule of the single CalreLia description row picked on the right onto every
        /// package selected on the left.
        /// </summary>
        private void buttonAplicarRegraSelecionada_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (!ucConsultaProdutos.GridPanel.HasActiveSelection())
                {
                    throw new Exception("É necessário selecionar pelo menos um produto para aplicar a regra.");
                }

                // Requires exactly one row. Zero or several selected description rows are rejected
                // before any service call is made.
                if (!ucConsultaCalreLiaPorDescricao.GridPanel.HasOneActiveSelection())
                {
                    throw new Exception("É necessário selecionar um e apenas um produto dentre as descrições da CalreLia para aplicar a sua regra.");
                }

                var empresaLogada = PageUtils.GetEmpresaLogada(Page);
                var usuarioLogado = PageUtils.GetUsuarioLogado(Page);
                // Left as a lazy sequence. It is enumerated only when
                // UpdateRegraTributariaCalreLiaOfProdutosEmbalagens uses it.
                var produtoEmbalagemPrimaryKeyList = ucConsultaProdutos.GridPanel.RowSelecionModel.SelectedRows.Select(x => x.RecordID.OnlyNumericChars().ToDouble());
                // The description row's record id is used as the CalreLia code for the lookup
                // below.
                var calreLiaSaneamentoConsultaProdutoPorDescricaoVOPrimaryKey = ucConsultaCalreLiaPorDescricao.GridPanel.RowSelecionModel.SelectedRecordID;

                var calreLiaSaneamentoBusiness = new CalreLiaSaneamentoBusiness(empresaLogada, usuarioLogado);
                var saneamentoRet = calreLiaSaneamentoBusiness.GetSaneamentoRetornoPorCodigoCalreLia(calreLiaSaneamentoConsultaProdutoPorDescricaoVOPrimaryKey);
                // The response is converted with null as the second argument, the same null that
                // GetProdutoEmbalagemListSelecionados passes in its business call.
                var calreLiaSaneamentoResult = calreLiaSaneamentoBusiness.GetSaneamentoResultFromResponse(saneamentoRet, null);
                // Only the first rule in the dictionary is used. If the dictionary is empty, null
                // is passed on to InsertAndUpdateRegraTributariaCalreLia.
                var calreLiaRegraTributariaVO = calreLiaSaneamentoResult.CalreLiaRegraTributariaDictionary.Values.FirstOrDefault();
                // The stored rule, not the service rule, is what gets linked to the packages,
                // mirroring the EAN path.
                var regraTributariaVO = calreLiaSaneamentoBusiness.InsertAndUpdateRegraTributariaCalreLia(calreLiaRegraTributariaVO);
                calreLiaSaneamentoBusiness.UpdateRegraTributariaCalreLiaOfProdutosEmbalagens(produtoEmbalagemPrimaryKeyList, regraTributariaVO);

                ucConsultaProdutos.ReloadGrid();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Shows the north and exception panels and hides the main one, so the user sees only the
        /// message; nothing here restores the main panel.
        /// </summary>
        private void MostrarExcecao(Exception exception)
        {
            labelExcecao.Text = exception.Message;
            panelNorth.Show();
            panelExcecao.Show();
            panelPrincipal.Hide();
        }

        /// <summary>
        /// Filter set-up is shared with UcConsultaProdutosCalreLia; only the search box width is
        /// adjusted here.
        /// </summary>
        private void ucConsultaProdutos_PrepareGridFilters()
        {
            UcConsultaProdutosCalreLia.SetupGridFilters(ucConsultaProdutos.GridPanel);

            // The width is applied only on the first load, not on postbacks.
            if (!IsPostBack)
            {
                ucConsultaProdutos.GridPanel.TxtFiltroTodos.Width = 190;
            }
        }

        /// <summary>
        /// Columns come from UcConsultaProdutosCalreLia; only the data-loading function differs for
        /// this control.
        /// </summary>
        private void ucConsultaProdutos_PrepareGrid(ConsultaEventArgs gridArgs)
        {
            try
            {
                UcConsultaProdutosCalreLia.SetupGridColumns(gridArgs);

                // Client-side loading is routed through a named JavaScript function that receives
                // this grid's ClientID, so the page script has to define
                // ucProdutoSaneamentoPorDescricaoCalreLia_GetGridData.
                gridArgs.GridPanel.SearchConfig.GetGridDataFn = "((options) => ucProdutoSaneamentoPorDescricaoCalreLia_GetGridData(" + gridArgs.GridPanel.ClientID + ", options))";
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #region UcConsultaCalreLiaPorDescricao

        /// <summary>
        /// The filters are built from an empty CalreLiaConsultaProdutoPorDescricaoVO, the same
        /// entity type the grid is bound to below.
        /// </summary>
        private void ucConsultaCalreLiaPorDescricao_PrepareGridFilters()
        {
            var calreLiaConsultaProdutoPorDescricaoVO = new CalreLiaConsultaProdutoPorDescricaoVO();
            ucConsultaCalreLiaPorDescricao.GridPanel.InitFilters(calreLiaConsultaProdutoPorDescricaoVO, false, false, false);
        }

        /// <summary>
        /// Data comes from the REST endpoint and is rendered client-side. AutoLoad is off, so the
        /// grid stays empty until a load is triggered.
        /// </summary>
        private void ucConsultaCalreLiaPorDescricao_PrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                var entityInstance = new CalreLiaConsultaProdutoPorDescricaoVO();
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.StorePrimary.AutoLoad = false;
                // With pagination off, PageSize 100 is the only size setting given; the grid shows
                // the endpoint's rows in one page.
                args.GridPanel.HasPagination = false;
                args.GridPanel.PageSize = 100;
                args.GridPanel.SearchConfig.UseClientSideRenderer = true;
                args.GridPanel.SearchConfig.RestUrl = "api/CalreLiaSaneamento/ConsultaProdutoPorDescricao";

                // None of the six columns is sortable, and each column is 110 wide except
                // Descrição at 300.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData
                {
                    Sortable = false,
                    Header = "Id CalreLia",
                    Width = 110,
                }
                );

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData
                {
                    Sortable = false,
                    Header = "Descrição",
                    Width = 300,
                }
                );

                // Codigo, Ean and the two date columns set no Header here, unlike the first two
                // columns.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Codigo, new ColumnMetaData
                {
                    Sortable = false,
                    Width = 110,
                }
                );

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Ean, new ColumnMetaData
                {
                    Sortable = false,
                    Width = 110,
                }
                );

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataUltimaConsulta, new ColumnMetaData
                {
                    Sortable = false,
                    Width = 110,
                }
                );

                // DataRevisao is the last column added, placed after DataUltimaConsulta; columns
                // appear in the order they are added.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataRevisao, new ColumnMetaData
                {
                    Sortable = false,
                    Width = 110,
                }
                );
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        #endregion
    }
}
