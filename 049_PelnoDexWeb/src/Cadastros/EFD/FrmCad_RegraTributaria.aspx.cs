/*
 * Sets up the search screen for tax rules (RegraTributariaVO) on top of the master page's
 * CadastroConsulta control. During init it hooks the grid and filter setup handlers and points the
 * search at the operation page. On load it adds a "Duplicar Regra Tributária" action whose yes/no
 * confirmation calls back into DuplicarRegra. DuplicarRegra loads the selected rule with its
 * related ids, clears its identity, saves it as a new row inside a transaction and reloads the
 * grid. The CalreLia filter and column appear only when the logged-in company has that module.
 */
using System;
using Ext.Net;

using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Web.UI.Utils;
using Veltatec.Data.Framework.Filtering;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Business.Sistema;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Rendering;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Base.Utils;
using Newtonsoft.Json.Linq;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using FastReport.Utils;


namespace PelnoDex.Web.Cadastros.EFD
{
    public partial class FrmCad_RegraTributaria : WPCadastro
    {
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            UcGridPanel.SetLockingGridView(this.Context);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Links the consulta control to the master page's own master before any handler is
            // attached.
            this.Master.CadastroConsulta.Master = this.Master.Master;
            // The handlers are registered in OnInit, ahead of Page_Load, so they are in place when
            // the consulta control builds its grid and filters.
            this.Master.CadastroConsulta.PrepareGrid += new ConsultaEventHandler(consulta_PrepareGrid);
            this.Master.CadastroConsulta.PrepareGridFilters += new Action(consulta_PrepareGridFilters);

            // Page that the search grid opens when an operation is run on a rule.
            this.Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/EFD/FrmCad_RegraTributariaOperacao.aspx";
        }

        protected override void Page_Load(Object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The item and its click handler are rebuilt on every Page_Load, postbacks included,
            // so the fixed ID "menuDuplicarRegra" still finds a handler when its DirectEvent posts
            // back.
            PMenuItem itemDuplicarRegra = new PMenuItem() { ID = "menuDuplicarRegra", Text = "Duplicar Regra Tributária", IconCls = "" };

            itemDuplicarRegra.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuDuplicarRegraClick);

            this.Master.CadastroConsulta.AddMenuItemAcoes(itemDuplicarRegra);

            // Optional width for the "filter all" box; for example ?txtFiltroTodosWidth=300 sets
            // it to 300.
            if (Request.QueryString["txtFiltroTodosWidth"] != null)
            {
                int width = Request.QueryString["txtFiltroTodosWidth"].ToInteger();
                this.Master.CadastroConsulta.GridPanel.TxtFiltroTodosWidth = width;
            }
        }

        void menuDuplicarRegraClick(object sender, DirectEventArgs e)
        {
            // The user's answer reaches DuplicarRegra as a bool through the direct method below.
            MessageUtils.ConfirmYesNo("Duplicar?", "Deseja duplicar a regra tributária?", DuplicarRegra);
        }

        /// <summary>
        /// Registered as a DirectMethod under this namespace so the confirmation dialog can call it
        /// from the client.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Cadastros.EFD")]
        public void DuplicarRegra(bool result)
        {
            // A "No" answer returns before anything is read or saved.
            if (!result) { return; }

            try
            {
                // Null means no grid row is selected; the exception thrown below is caught by the
                // outer catch and shown as an application error.
                String itemId = this.Master.CadastroConsulta.GetSelectedId;
                if (itemId == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid.");
                }

                // The using block disposes the manager on every path, including after a rollback.
                using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();

                        RegraTributariaVO regraTributariaVO = new RegraTributariaVO();
                        // The expression list names the related references to load with the rule:
                        // company, return rule, non-contributor and Simples Nacional rules, and
                        // the CFOP and CST ids for in-state and out-of-state inbound and outbound.
                        // The copy keeps these references.
                        var regraTributaria = Master.CadastroConsulta.GetSelectedEntity<RegraTributariaVO>(
                           ExpressionList.New(

                                   () => regraTributariaVO.Empresa.Id,
                                   () => regraTributariaVO.IdRegraTributariaDevolucao,
                                   () => regraTributariaVO.RegraTributariaNaoContribuinte.Id,
                                   () => regraTributariaVO.RegraTributariaSimplesNacional.Id,

                                   () => regraTributariaVO.CfopSaida.Id,
                                   () => regraTributariaVO.CstIcmsSaida.Id,
                                   () => regraTributariaVO.CstIpiSaida.Id,
                                   () => regraTributariaVO.CstPisSaida.Id,
                                   () => regraTributariaVO.CstCofinsSaida.Id,

                                   () => regraTributariaVO.CfopSaidaFora.Id,
                                   () => regraTributariaVO.CstIcmsSaidaFora.Id,
                                   () => regraTributariaVO.CstIpiSaidaFora.Id,
                                   () => regraTributariaVO.CstPisSaidaFora.Id,
                                   () => regraTributariaVO.CstCofinsSaidaFora.Id,

                                   () => regraTributariaVO.CfopEntrada.Id,
                                   () => regraTributariaVO.CfopEntradaFora.Id,
                                   () => regraTributariaVO.CstIcmsEntrada.Id,
                                   () => regraTributariaVO.CstIpiEntrada.Id,
                                   () => regraTributariaVO.CstPisEntrada.Id,
                                   () => regraTributariaVO.CstCofinsEntrada.Id,

                               () => regraTributariaVO
                           )
                        );

                        // Marking the entity unloaded and clearing its id makes Save store a new
                        // record instead of overwriting the selected one. For example, "Venda SP"
                        // is saved as "Venda SP - DUPLICADO".
                        regraTributaria.MakeUnloaded();
                        regraTributaria.Descricao = $"{regraTributaria.Descricao} - DUPLICADO";
                        regraTributaria.SetEntityId(null);

                        manager.Save(regraTributaria);
                        manager.CommitTransaction();
                    }
                    catch
                    {
                        // Rolls back, then rethrows to the outer catch, so the message is shown
                        // and the grid reload is skipped.
                        manager.RollbackTransaction();
                        throw;
                    }
                }

                // Runs only after a commit, so the new copy shows up in the grid.
                Master.CadastroConsulta.GridPanel.Reload();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        private void consulta_PrepareGridFilters()
        {
            // The company decides whether the CalreLia filter is offered.
            EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
            RegraTributariaVO entityInstance = new RegraTributariaVO();

            // InitFilters receives the same instance that the AddFilter lambdas below point at,
            // and it is called before any of them.
            this.Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);

            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código", true);
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Descricao, OperatorEnum.LLike, "Descrição", true);

            // The CalreLia filter appears only when the logged-in company has that module. Keep
            // this check in step with the matching column in consulta_PrepareGrid.
            if (ModuloBusiness.HasModuloCalreLia(empresa))
            {
                this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.CalreLiaRegraTributaria.Id, "Cod. CalreLia");
            }

            // Only the outbound (Saida) CFOP and CST references can be filtered; the inbound and
            // out-of-state fields have no filter here.
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.CfopSaida, "CFOP");
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.CstIcmsSaida, "CST ICMS");
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.CstPisSaida, "CST PIS");
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.CstCofinsSaida, "CST COFINS");
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.CstIpiSaida, "CST IPI");
        }

        private void consulta_PrepareGrid(ConsultaEventArgs args)
        {
            // A fresh instance whose property lambdas serve as column paths for this grid.
            RegraTributariaVO entityInstance = new RegraTributariaVO();

            args.GridPanel.SearchConfig.Title = "Regras Tributárias";

            // EntityInstance and EntityType both come from the same instance, so the search and
            // the grid describe one entity type.
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            // The company decides whether the CalreLia column is shown.
            EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData { Sortable = true, Header = "Código", Width = 100 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new ColumnMetaData { Sortable = true, Header = "Descrição", Width = 250 });

            // The CalreLia column appears only when the logged-in company has that module, matching
            // the filter condition above.
            if (ModuloBusiness.HasModuloCalreLia(empresa))
            {
                // This is the only column here that does not set Sortable.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CalreLiaRegraTributaria.Id, new ColumnMetaData { Header = "CalreLia", Width = 70 });
            }

            // The outbound CFOP and CST columns show the referenced entity's Id.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CfopSaida.Id, new ColumnMetaData { Sortable = true, Header = "CFOP", Width = 70 });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CstIcmsSaida.Id, new ColumnMetaData { Sortable = true, Header = "CST ICMS", Width = 70 });
            // Each outbound CST column is followed by its rate, and DoubleRenderer formats each
            // rate as a number.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.AliquotaIcmsSaida, new ColumnMetaData { Sortable = true, Header = "ICMS(%)", Width = 80, Renderer = new DoubleRenderer(null) });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CstPisSaida.Id, new ColumnMetaData { Sortable = true, Header = "CST PIS", Width = 80 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.AliquotaPisSaida, new ColumnMetaData { Sortable = true, Header = "PIS(%)", Width = 70, Renderer = new DoubleRenderer(null) });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CstCofinsSaida.Id, new ColumnMetaData { Sortable = true, Header = "CST COFINS", Width = 80 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.AliquotaCofinsSaida, new ColumnMetaData { Sortable = true, Header = "COFINS(%)", Width = 70, Renderer = new DoubleRenderer(null) });

            // The ICMS ST rate and MVA have no CST column of their own and sit between COFINS and
            // IPI.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.AliquotaIcmsStSaida, new ColumnMetaData { Sortable = true, Header = "ICMS ST(%)", Width = 80, Renderer = new DoubleRenderer(null) });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.MvaSaida, new ColumnMetaData { Sortable = true, Header = "MVA(%)", Width = 60, Renderer = new DoubleRenderer(null) });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CstIpiSaida.Id, new ColumnMetaData { Sortable = true, Header = "CST IPI", Width = 80 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.AliquotaIpiSaida, new ColumnMetaData { Sortable = true, Header = "IPI(%)", Width = 70, Renderer = new DoubleRenderer(null) });
        }

        /// <summary>
        /// Hides the base Master with a typed version; casting throws InvalidCastException if the
        /// page uses a master that is not a WMCadastro.
        /// </summary>
        public new WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }
        }
    }
}
