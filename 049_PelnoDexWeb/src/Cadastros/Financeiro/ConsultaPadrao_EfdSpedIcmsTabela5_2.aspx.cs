/*
 * Builds the search grid for SPED ICMS table 5.2 records (EfdSpedIcmsTabela5_2VO): first the
 * filter fields, then ordering, paging and five grid columns. PreInitLogic runs the base setup and
 * then sets up the locking grid view from the current request. PageLoadLogic does not build
 * anything itself. It attaches PrepareGridFiltersAfterXml and AfterPrepareGrid to the master's
 * CadastroConsulta, which calls them back later. Neither handler runs unless PageLoadLogic has run
 * first.
 */
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Web.Consultas;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using System;
using System.Web;
using System.Web.UI;

namespace PelnoDex.Web.Cadastros.Financeiro
{
    public partial class ConsultaPadrao_EfdSpedIcmsTabela5_2 : ConsultaCadastroPadrao
    {
        public ConsultaPadrao_EfdSpedIcmsTabela5_2(WPCadastro page, Gui.Master.Pages.WMCadastro master)
            : base(page, master)
        { }

        public override void PreInitLogic()
        {
            base.PreInitLogic();
            // Runs after base.PreInitLogic so the base setup is already in place, and passes the
            // current HTTP request to the grid panel.
            UcGridPanel.SetLockingGridView(Page.Request);
        }

        public override void PageLoadLogic()
        {
            // Both handlers are only attached here, not invoked. Because they are attached with
            // +=, each call to PageLoadLogic adds another subscription.
            this.Master.CadastroConsulta.PrepareGridFiltersAfterXml += new Action(this.PrepareGridFiltersAfterXml);
            this.Master.CadastroConsulta.AferPrepareGrid += new ConsultaEventHandler(this.AfterPrepareGrid);
        }

        private void PrepareGridFiltersAfterXml()
        {
            // This is a fresh, empty instance. No value of it is read here; the lambdas below only
            // name its properties for each filter.
            EfdSpedIcmsTabela5_2VO entityInstance = new EfdSpedIcmsTabela5_2VO();

            this.Master.CadastroConsulta.GridPanel.InitFilters(entityInstance, false, false, false);
            // The three text filters differ only in the third argument: it is true for Código and
            // Descrição and false for UF. The remaining arguments keep null/false.
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código", true, null, null, false, null, false, null, false, null);
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição", true, null, null, false, null, false, null, false, null);
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.UF, "UF", false, null, null, false, null, false, null, false, null);
            // The two validity-date filters use the overload that takes an operator, here
            // OperatorEnum.Contained, instead of the flag list used by the text filters.
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.DataVigenciaInicio, Veltatec.Data.Framework.Enum.OperatorEnum.Contained, "Data Vig. Início");
            this.Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.DataVigenciaFim, Veltatec.Data.Framework.Enum.OperatorEnum.Contained, "Data Vig. Fim");
        }

        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            // This is a separate instance from the one used by the filters. It becomes the grid's
            // search entity and also fixes EntityType through GetType().
            EfdSpedIcmsTabela5_2VO entityInstance = new EfdSpedIcmsTabela5_2VO();
            this.Master.Master.Title = "Consulta de Tabela SPED ICMS 5.2 - Registro E115";
            // OrderBy, not OrderByDesc, so rows come in ascending Id order.
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.Id);
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            // With pagination switched on, rows are split into pages of 200.
            args.GridPanel.PageSize = 200;
            args.GridPanel.HasPagination = true;

            // All five columns are Fixed. Their widths add up to 720 (100 + 300 + 80 + 120 + 120).
            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.Id,
                new ColumnMetaData { Fixed = true, Header = "Código", Width = 100 });

            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.Descricao,
                new ColumnMetaData { Fixed = true, Header = "Descrição", Width = 300 });

            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.UF,
                new ColumnMetaData { Fixed = true, Header = "UF", Width = 80 });

            // Both validity-date columns format their cells with DateRenderer. The other three
            // columns use the default rendering.
            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.DataVigenciaInicio,
                new ColumnMetaData { Fixed = true, Header = "Data Vig. Inicio", Width = 120, Renderer = new DateRenderer() });

            ControlUtils.AddColumn(
                args.GridPanel.SearchConfig,
                () => entityInstance.DataVigenciaFim,
                new ColumnMetaData { Fixed = true, Header = "Data Vig. Fim", Width = 120, Renderer = new DateRenderer() });
        }
    }
}
