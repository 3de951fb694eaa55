/*
 * Configures the seller search screen inside a WMCadastro master page. OnPreInit applies a grid
 * setting from the request context, and Page_Load sets the seller edit page URL and subscribes two
 * handlers to the master's search component. One handler defines the filter fields, including
 * company, name, IMEI and blocked status. The other sets ordering, paging and the columns,
 * including a red or green status dot. Each handler catches its own exceptions and shows them as
 * error notifications.
 */
using System;
using System.Data.SqlClient;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts;
using Ext.Net;
using Veltatec.Base;
using Veltatec.Data;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Contracts;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.Util;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using System.Web.UI;
using Veltatec.Data.Framework.Filtering;

namespace PelnoDex.Web.Cadastros.Atendimento
{
    /// <summary>
    /// Classe que representa a página de FrmCad_Vendedor que herda da classe WPCadastro
    /// </summary>
    public class FrmCad_Vendedor : PelnoDex.Web.Gui.Web.Pages.WPCadastro
    {
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // This runs in PreInit, the earliest page stage, after the base class's own PreInit
            // work. It receives the HttpContext rather than the page.
            UcGridPanel.SetLockingGridView(Context);

        }

        /// <summary>
        /// Evento de Load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            // The handler subscriptions below are made on every load, postbacks included, because
            // event subscriptions are not preserved between requests.
            base.Page_Load(sender, e);

            //// Seta a URL de Cadastro de Operação
            Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Atendimento/FrmCad_VendedorOperacao.aspx";

            // Cria os filtros após o XML
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;

            // Executa tarefas após o PrepareGrid
            Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;

        }


        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                // The fresh VendedorVO serves as the root for the property paths named in the
                // lambdas below.
                VendedorVO entityInstance = new VendedorVO();
                Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", true, null, "Empresa", false, null, true);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
                // The name filter reaches through PessoaFisica.Pessoa.NomeRazao, the same path
                // used by the Nome column in AfterPrepareGrid.
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.PessoaFisica.Pessoa.NomeRazao, "Nome");
                // IMEI is added with AddFilterExtra, and it pairs with the IMEI column that
                // AfterPrepareGrid adds through AddColumnExtra.
                Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.EmeiMobile, "IMEI", false);
                //// Pergunta de Bloqueado
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.IsBloqueado, "Bloqueado?", false, new object[] { false }, "VenBloqueado", false, new FilterConfig { IsConsiderOnFilterAll = true });

                // This call comes after every filter has been added to the grid panel.
                EmpresaUtils.ControleGridUsuarioPorEmpresa(Master.CadastroConsulta.GridPanel, false /*Deixar False sempre para não quebrar os filtros criados na entidade*/ );
                
            }
            catch (Exception ex)
            {
                // A failure while building filters shows an error notification instead of stopping
                // the page.
                ControlUtils.ShowNotificationError(ex);
            }
        }


        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                VendedorVO entityInstance = new VendedorVO();
                // The title is set on the master page of this page's own master, reached through
                // Master.Master.
                Master.Master.Title = "Consulta de Vendedor";

                // Rows are sorted by seller Id, the same field shown in the Vendedor column.
                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();

                args.GridPanel.HasPagination = true;
                // With 100 rows per page, 250 sellers would show as three pages of 100, 100 and
                // 50.
                args.GridPanel.PageSize = 100;

                //Bullet pequena que mostra se o vendedor está ou não bloqueado
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsBloqueado, 
                    columnMetaData: new ColumnMetaData()
                    {
                        Header = "",
                        ConfigLabel ="Bloqueado Bullet",
                        Fixed = true,
                        Width = 25,
                        Renderer = new DelegateRenderer<bool>(isBloqueado =>
                        {
                            // A false IsBloqueado gives the green circle class and a true one
                            // gives the red circle class. The column has an empty header and a
                            // fixed width of 25.
                            if (!isBloqueado)
                            {
                                return new ImageRenderer
                                {
                                    ImageClass = "css-class-icon-GreenCircle",
                                    Renderer = new EmptyRenderer(),
                                };
                            }
                            else
                            {
                                return new ImageRenderer
                                {
                                    ImageClass = "css-class-icon-RedCircle",
                                    Renderer = new EmptyRenderer(),
                                };
                            }
                        }),
                        Alignment = Alignment.Center,
                    });

                // Coluna de Empresa
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Empresa.Id, new ColumnMetaData() { Header="Empresa"     , Width = 100, Alignment = Alignment.Left });

                // Adiciona as colunas da grid de vendedor

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id                    , new ColumnMetaData() { Header = "Vendedor" , Width =  70, Alignment = Alignment.Left });
                // The person Id and name come through PessoaFisica.Pessoa, so each row shows the
                // person record linked to the seller.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PessoaFisica.Pessoa.Id, new ColumnMetaData() { Header = "Pessoa"   , Width =  70, Alignment = Alignment.Left });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PessoaFisica.Pessoa.NomeRazao, new ColumnMetaData() { Header = "Nome"  , Width = 500,  Renderer = new TextRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PessoaFisica.Pessoa.CpfCnpj, new ColumnMetaData()     { Header = "CPF" , Width = 120,  Renderer = new CpfCnpjRenderer()});

                // IMEI is registered with AddColumnExtra rather than AddColumn, pairing it with
                // the extra IMEI filter.
                ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.EmeiMobile, new ColumnMetaData() { Header = "IMEI", Width = 120 });             // Extra para Filtro

            }
            catch (Exception ex)
            {
                // A failure while building columns shows an error notification instead of stopping
                // the page.
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Página Master
        /// </summary>
        public WMCadastro Master
        {
            get
            {
                // This.Page.Master is cast to WMCadastro, and the cast throws if the page runs
                // under a master of another type.
                return (WMCadastro)this.Page.Master;
            }
        }

    }
}
