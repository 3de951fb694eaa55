/*
 * Shows suppliers (FornecedorVW) in a paged grid. The include, edit and detail menu actions lead
 * to separate edit pages for physical and legal persons. Page_Load wires filter setup, grid setup
 * and a row command that opens an information tab. It also clears the master's menu events and
 * attaches this page's own handlers. Include is a client-side three-button prompt whose first two
 * buttons carry scripts for the "F" and "J" cases. Edit and detail run on the server and pass the
 * selected row to CadastroUtils.MenuOperacaoPessoaFisicaJuridica. Errors from menu actions appear
 * as notifications, and errors from grid setup appear as application errors.
 */
using System;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.Gui.Master.Pages;
using Veltatec.Data.Framework.Data;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Cadastro;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Web.UI.Utils;
using Veltatec.Data.Framework.Filtering;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Rendering;
using Ext.Net;
using System.Data.Common;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Cliente;

namespace PelnoDex.Web.Consultas.Fornecedor
{
    public partial class FrmCad_FornecedorConsulta : WPCadastro
    {
        protected override void Page_Load(Object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            
            // The method named PrepareGridFiltersAfterXml is attached to the PrepareGridFilters
            // event, not to an event of its own name.
            this.Master.CadastroConsulta.PrepareGridFilters += PrepareGridFiltersAfterXml;

            this.Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;

            // Every row command of the grid comes to CadastroConsulta_Command, including the
            // "infos" image command added in AfterPrepareGrid.
            this.Master.CadastroConsulta.GridPanel.DirectEvents.Command.Event += CadastroConsulta_Command;

            // In ParameterMode.Raw, the client evaluates record.data.primaryKey as script for the
            // clicked row. The "primaryKey" name here must match the key read in
            // CadastroConsulta_Command.
            this.Master.CadastroConsulta.GridPanel.DirectEvents.Command.ExtraParams.Add(new Parameter("primaryKey", "record.data.primaryKey", ParameterMode.Raw));
            
            // This runs before the three menu handlers below are attached. Moving it after them
            // would apply it to the new handlers as well.
            this.Master.CadastroConsulta.ClearMenuEvents();

            // MenuIncluir_Listener builds the include prompt script on each load. The prompt then
            // runs entirely on the client when the item is clicked.
            this.Master.CadastroConsulta.MenuIncluir.Listeners.Click.Handler = MenuIncluir_Listener();

            // Edit and detail are server round trips. The string returned by MenuOperacao is
            // discarded here, because isScript stays false.
            this.Master.CadastroConsulta.MenuEditar.DirectEvents.Click.Event  += (s, ev) => MenuOperacao(OperacaoTipoEnum.Editar);

            this.Master.CadastroConsulta.MenuDetalhar.DirectEvents.Click.Event += (s, ev) => MenuOperacao(OperacaoTipoEnum.Detalhar);
        }

        #region REGION CONTROLES DA TELA

        /// <summary>
        /// Builds a three-button confirmation. Button 0 runs the "F" include script and button 1
        /// runs the "J" include script. "Cancelar" has no script in the array. If building either
        /// include script fails, MenuOperacao returns null for that button.
        /// </summary>
        private string MenuIncluir_Listener()
        {
            return MessageUtils.ConfirmThreeOptions(
                "Incluir Fornecedor",
                "Deseja incluir fornecedor pessoa física ou pessoa jurídica?",
                new string[] {
                    
                    this.MenuOperacao(OperacaoTipoEnum.Incluir, "F", true),//0
                    this.MenuOperacao(OperacaoTipoEnum.Incluir, "J", true), //1
                },
                new string[] {
                    "Pessoa Física",
                    "Pessoa Jurídica",
                    "Cancelar"
                },
                null,
                Ext.Net.MessageBox.Icon.QUESTION
            );
        }

        /// <summary>
        /// Builds the argument set for CadastroUtils.MenuOperacaoPessoaFisicaJuridica and returns
        /// its result. For Incluir, a new empty FornecedorVW is passed and the person type comes
        /// from tipoPessoaFornecedor. For Editar and Detalhar, the selected grid row replaces it.
        /// Any exception is shown as a notification and null is returned.
        /// </summary>
        private string MenuOperacao(OperacaoTipoEnum operacao, string tipoPessoaFornecedor = null, bool isScript = false)
        {
            PelnoDex.Domain.Entities.Cadastro.Fornecedor.Views.FornecedorVW fornecedor = new PelnoDex.Domain.Entities.Cadastro.Fornecedor.Views.FornecedorVW();

            try
            {
                if (operacao == OperacaoTipoEnum.Editar || operacao == OperacaoTipoEnum.Detalhar)
                {
                    // The expression names the Pessoa.TipoPessoa path to read with the selected
                    // row. It refers to the local variable only to point at that property.
                    fornecedor = this.Master.CadastroConsulta.GridPanel.GetSelectedEntity<PelnoDex.Domain.Entities.Cadastro.Fornecedor.Views.FornecedorVW>
                        (ExpressionList.New<IEntity>(() => fornecedor.Pessoa.TipoPessoa)
                    );

                    // With no row selected, this throws. The catch below turns the message into a
                    // notification, and the method returns null.
                    if (fornecedor == null)
                        throw new Exception("É necessário selecionar uma linha do grid!");
                }

                // Pessoa is read through a FornecedorVO cast of the same object. For include, that
                // object is the empty FornecedorVW created above. isScript is true only when this
                // is called from the include prompt.
                return CadastroUtils.MenuOperacaoPessoaFisicaJuridica(new PelnoDex.Web.Gui.Controls.OperacaoPessoaFisicaJuridicaArgs()
                {
                    OperacaoTipo = operacao,
                    Entity = fornecedor,
                    EntityFisica = new PelnoDex.Domain.Entities.Cadastro.Fornecedor.FornecedorPessoaFisicaVO(),
                    EntityJuridica = new PelnoDex.Domain.Entities.Cadastro.Fornecedor.FornecedorPessoaJuridicaVO(),
                    UrlFisica = "~/Cadastros/Fornecedor/FrmCad_FornecedorPessoaFisicaOperacao.aspx",
                    UrlJuridica = "~/Cadastros/Fornecedor/FrmCad_FornecedorPessoaJuridicaOperacao.aspx",
                    Pessoa = ((PelnoDex.Domain.Entities.Cadastro.Fornecedor.FornecedorVO)fornecedor).Pessoa,
                    TipoPessoa = tipoPessoaFornecedor,
                    GridPanelId = this.Master.CadastroConsulta.GridPanel.ClientID,
                    TabPanelId = this.Master.CadastroConsulta.TabPanel.ClientID,
                    Page = this.Page,
                }, isScript
                );
            }
            catch(Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
                
                // Null reaches the caller. The edit and detail handlers ignore it, while the
                // include prompt receives it as a button script.
                return null;
            }
        }

        /// <summary>
        /// InitFilters gets the instance before the six AddFilter calls. There is no try/catch, so
        /// an exception stops the remaining filters and leaves the handler.
        /// </summary>
        private void PrepareGridFiltersAfterXml()
        {
            PelnoDex.Domain.Entities.Cadastro.Fornecedor.Views.FornecedorVW entityInstance = new PelnoDex.Domain.Entities.Cadastro.Fornecedor.Views.FornecedorVW();

            this.Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);

            // The Código filter targets Pessoa.Id. The Código column in AfterPrepareGrid shows the
            // supplier's own Id.
            this.Master.CadastroConsulta.GridPanel.AddFilter(() =>
                entityInstance.Pessoa.Id, "Código"
            );

            this.Master.CadastroConsulta.GridPanel.AddFilter(() =>
                entityInstance.Pessoa, "Pessoa"
            );

            this.Master.CadastroConsulta.GridPanel.AddFilter(() =>
                entityInstance.Pessoa.NomeRazao, "Nome/Razão"
            );

            this.Master.CadastroConsulta.GridPanel.AddFilter(() =>
                entityInstance.Pessoa.ApelidoFantasia, "Apelido/Fantasia"
            );

            this.Master.CadastroConsulta.GridPanel.AddFilter(() =>
                entityInstance.Pessoa.CpfCnpj, "CPF/CNPJ"
            );

            // Only this filter passes a FilterConfig, with IsConsiderOnFilterAll set to true. It
            // uses the longest overload here, with the one-element false array in the values
            // position.
            this.Master.CadastroConsulta.GridPanel.AddFilter(() =>
                entityInstance.Inativo,
                "Inativo",
                false,
                new object[] { false },
                "Inativo",
                false,
                new Veltatec.Data.Framework.Filtering.FilterConfig() { IsConsiderOnFilterAll = true },
                false,
                0
            );

        }

        /// <summary>
        /// Opens or loads the "infos" tab with FrmExibirWidgets. The page id is formatted as an
        /// integer, and the row key is sent through EncryptUtils.Encrypt rather than as plain text
        /// in the query string. The command name is not checked, so any row command lands here.
        /// </summary>
        void CadastroConsulta_Command(object sender, DirectEventArgs e)
        {
            string primaryKey = e.ExtraParams["primaryKey"];

            ControlUtils.LoadTabPage(this.Master.CadastroConsulta.TabPanel,
                "infos", // tabId
                "Informações",  //tabTitle
                "~/Sistema/FrmExibirWidgets.aspx",
                QueryStringArray.New(
                    QueryString.New("WidgetPageId", FormaterUtils.FormatInteger(this.PageId)), 
                    QueryString.New("PrimaryKey", EncryptUtils.Encrypt(primaryKey))
                )
            );
 
        }

        /// <summary>
        /// Sets the grid's title, default order by Pessoa.NomeRazao, entity type and paging, then
        /// adds the columns in display order. An exception stops the remaining columns, and only
        /// its message is shown.
        /// </summary>
        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                PelnoDex.Domain.Entities.Cadastro.Fornecedor.Views.FornecedorVW entityInstance = new PelnoDex.Domain.Entities.Cadastro.Fornecedor.Views.FornecedorVW();

                this.Master.Master.Title = "Consulta de Fornecedores";

                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Pessoa.NomeRazao);

                args.GridPanel.SearchConfig.EntityInstance = entityInstance;

                args.GridPanel.EntityType = entityInstance.GetType();

                args.GridPanel.HasPagination = true;

                // The fixed 40-wide status column casts each cell value to bool for RedCross. Its
                // empty header leaves it without a title.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Inativo, new ColumnMetaData()
                {
                    Sortable = false,
                    Header = "",
                    Fixed = true,
                    Width = 40,
                    Renderer = RendererUtils.RedCross(x => (bool)x)
                });

                // The remaining widths are 20, 30, 30 and 20, plus 20 for the image command column
                // below.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData()
                {
                    Header = "Código",
                    Width = 20,
                });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.NomeRazao, new ColumnMetaData()
                {
                    Header = "Nome/Razão",
                    Width = 30,
                });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.ApelidoFantasia, new ColumnMetaData()
                {
                    Header = "Apelido/Fantasia",
                    Width = 30,
                });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.CpfCnpj, new ColumnMetaData()
                {
                    Header = "CPF/CNPJ",
                    Width = 20,
                });

                // This column's "infos" button raises the grid's Command direct event wired in
                // Page_Load, which sends the row's primaryKey.
                ImageCommandColumn ccInfos = ControlUtils.AddImageCommandColumn(
                    args.GridPanel, "", "infos", 20,
                    false, Ext.Net.Alignment.Center
                );

                ControlUtils.AddImageCommand(ccInfos, "css-class-iconPesquisar", "infos");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion
    }
}
