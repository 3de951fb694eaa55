/*
 * Lists persons in two grids and switches a person between individual ("F") and legal-entity ("J")
 * type. OnInit adds a "Converter" action to the person grid and an "Editar Conversão" action to
 * the conversion grid. Page_Load then wires each grid's setup and filter callbacks, which supply
 * the entity type, ordering, columns and filters when the grid framework prepares them. Converting
 * changes the selected persons' type and records a conversion entry in one transaction, then
 * reloads both grids. Editing opens the converted person's registration form in a new tab. Both
 * grids render Cliente/Fornecedor check columns by counting the related records for each row.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Business.Operacoes.Conversao;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Operacao.Conversao;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Operacoes.Conversao
{
    public partial class FrmConversao : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            var menuConverterPessoa = new PMenuItem { ID = "menuConverterPessoa", Text = "Converter", IconCls = "" };
            menuConverterPessoa.DirectEvents.Click.Event += this.MenuConverterPessoa_Click;
            // In Raw mode the value is sent as script rather than as a string literal, so the
            // browser runs confirmar(...) on click and sends its result as the Confirmacao
            // parameter, which MenuConverterPessoa_Click reads with Convert.ToBoolean.
            menuConverterPessoa.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("Confirmacao", "confirmar('Deseja realmente realizar a conversão?')", ParameterMode.Raw));
            this.gridPessoa.AddMenuItemAcoes(menuConverterPessoa);

            // This item only opens a form in a tab and changes no data, so it is added without a
            // confirmation parameter.
            var menuPessoaConvertida = new PMenuItem { ID = "menuPessoaConvertida", Text = "Editar Conversão", IconCls = "" };
            menuPessoaConvertida.DirectEvents.Click.Event += this.MenuPessoaConvertida_Click;
            this.gridPessoaConvertida.AddMenuItemAcoes(menuPessoaConvertida);
        }

        /// <summary>
        /// Converts every selected person inside one transaction. If any row fails, the exception
        /// is shown as a message box and the whole batch is rolled back, so no partial conversion
        /// is kept. Both grids are reloaded afterwards whether the transaction was committed or
        /// rolled back.
        /// </summary>
        private void MenuConverterPessoa_Click(object sender, DirectEventArgs e)
        {
            using (IEntityManager session = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    session.BeginTransaction();

                    // GetSelectedId only guards against an empty selection. The rows actually
                    // converted come from the selection model in the loop below.
                    string id = this.gridPessoa.GetSelectedId;

                    // Throwing sends control to the catch block, which shows the text to the user
                    // and rolls back a transaction that has not yet changed anything.
                    if (id == null)
                    {
                        throw new Exception("É necessário selecionar uma linha do grid.");
                    }

                    bool confirmacao = Convert.ToBoolean(e.ExtraParams["Confirmacao"]);

                    // Returning here leaves the method entirely, so the grid reloads after the
                    // using block are also skipped when the user declines.
                    if (!confirmacao)
                    {
                        return;
                    }

                    // Several rows can be selected because GridPessoa_FrmLoad enables
                    // multi-selection. Each row is converted separately but shares the same
                    // session and transaction.
                    foreach (SelectedRow linha in this.gridPessoa.GridPanel.RowSelecionModel.SelectedRows)
                    {
                        string identificadorNovaPessoa = string.Empty;

                        PessoaVO pessoa = new PessoaVO();

                        // Only Id and TipoPessoa are loaded, keyed by the row's RecordID. These
                        // two fields are enough to choose the direction of the conversion.
                        pessoa = session.GetEntityByCriteria(pessoa,
                                                            ExpressionList.New(
                                                                () => pessoa.Id,
                                                                () => pessoa.TipoPessoa),
                                                                DetachedCriteria.NewFromKeys(pessoa, linha.RecordID));

                        // The concrete subtype is loaded by the same Id and passed to the business
                        // layer. For example, a person 15 with type "F" is loaded as
                        // PessoaFisicaVO 15 and converted to a legal entity, and the recorded
                        // target is "PJ".
                        if (pessoa.TipoPessoa == "F")
                        {
                            PessoaFisicaVO pessoaFisica = new PessoaFisicaVO();
                            pessoaFisica = session.GetEntityByFirstKey(pessoaFisica, pessoa.Id);

                            ConversaoBusiness.ConverterPessoaParaPessoaJuridica(session, pessoaFisica);

                            identificadorNovaPessoa = "PJ";
                        }
                        else if (pessoa.TipoPessoa == "J")
                        {
                            PessoaJuridicaVO pessoaJuridica = new PessoaJuridicaVO();
                            pessoaJuridica = session.GetEntityByFirstKey(pessoaJuridica, pessoa.Id);

                            ConversaoBusiness.ConverterPessoaParaPessoaFisica(session, pessoaJuridica);

                            identificadorNovaPessoa = "PF";
                        }

                        // The conversion is recorded with the logged-in user and the PessoaVO
                        // loaded before the conversion, which still holds the original TipoPessoa.
                        ConversaoBusiness.CriarConversaoPessoa(session, this.Page.GetUsuarioLogado(), pessoa, identificadorNovaPessoa);
                    }

                    // The commit happens only after every selected row has been processed.
                    session.CommitTransaction();
                }
                catch (Exception ex)
                {
                    ex.ShowMessageBox();
                    // The message box is shown before rolling back, and the exception is not
                    // rethrown, so execution continues to the grid reloads.
                    session.RollbackTransaction();
                }
            }

            this.gridPessoa.ReloadGrid();
            this.gridPessoaConvertida.ReloadGrid();
        }

        /// <summary>
        /// Opens the edit form that matches the converted person's current type. The selected
        /// conversion is loaded with only Pessoa.Id and Pessoa.TipoPessoa, which are the values the
        /// URL and tab title need.
        /// </summary>
        private void MenuPessoaConvertida_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ConversaoPessoaVO conversaoPessoa = new ConversaoPessoaVO();
                ConversaoPessoaVO conv = this.gridPessoaConvertida.GetSelectedEntity<ConversaoPessoaVO>(
                                        ExpressionList.New(() => conversaoPessoa.Pessoa.Id,
                                                           () => conversaoPessoa.Pessoa.TipoPessoa));

                // A null result means no row is selected. The catch below turns this exception
                // into a message box.
                if (conv == null)
                {
                    throw new Exception("É necessário selecionar uma pessoa.");
                }

                if (conv.Pessoa == null)
                {
                    throw new Exception("Pessoa não encontrada.");
                }

                if (conv.Pessoa.TipoPessoa == "F")
                {
                    // The page is looked up by its application-relative path to get its URL. The
                    // query string carries the encrypted primary key, the encrypted full type name
                    // of PessoaFisicaVO and the Editar operation, so the form opens the existing
                    // record for editing.
                    var pageConfig = PelnoDex.Core.Repository.Paginas["~/Cadastros/Pessoa/FrmCad_PessoaFisicaOperacao.aspx"];

                    ControlUtils.ShowTabCadOperacao(this.gridPessoaConvertida.TabPanel.ClientID, "Cliente Pessoa Física",
                                                    "Cliente Pessoa Física - " + conv.Pessoa.Id.ToString(), this.Page,
                                                    String.Format("{0}?EntityKeyValues={1}&EntityFullName={2}&Operacao={3}",
                                                                  pageConfig.Url,
                                                                  EncryptUtils.Encrypt(conv.Pessoa.PrimaryKey),
                                                                  EncryptUtils.Encrypt(typeof(PessoaFisicaVO).FullName),
                                                                  EnumUtils.GetValueAsString(OperacaoTipoEnum.Editar)), true);
                }
                else if (conv.Pessoa.TipoPessoa == "J")
                {
                    // Same as the "F" branch, but it targets the legal-entity form and
                    // PessoaJuridicaVO. A type other than "F" or "J" matches neither branch and
                    // ends silently.
                    var pageConfig = PelnoDex.Core.Repository.Paginas["~/Cadastros/Pessoa/FrmCad_PessoaJuridicaOperacao.aspx"];

                    ControlUtils.ShowTabCadOperacao(this.gridPessoaConvertida.TabPanel.ClientID, "Cliente Pessoa Jurídica",
                                                    "Cliente Pessoa Jurídica - " + conv.Pessoa.Id.ToString(), this.Page,
                                                    String.Format("{0}?EntityKeyValues={1}&EntityFullName={2}&Operacao={3}",
                                                                  pageConfig.Url,
                                                                  EncryptUtils.Encrypt(conv.Pessoa.PrimaryKey),
                                                                  EncryptUtils.Encrypt(typeof(PessoaJuridicaVO).FullName),
                                                                  EnumUtils.GetValueAsString(OperacaoTipoEnum.Editar)), true);
                }
            }
            catch (Exception ex)
            {
                ex.ShowMessageBox();
            }
        }

        /// <summary>
        /// Both grids are wired here on every load. Their PrepareGrid and PrepareGridFilters
        /// callbacks are attached before the framework needs them, and each grid gets its own
        /// hidden pre-filter field.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Master.Master is the master of this page's WMGenericBase master, as returned by the
            // Master property at the end of the class.
            this.gridPessoa.Master = this.Master.Master;
            this.gridPessoa.GridPanel.PrepareGrid += this.GridPessoa_FrmLoad;
            this.gridPessoa.GridPanel.HiddenPreFilters = this.gridPessoaHiddenPreFilters;
            this.gridPessoa.GridPanel.PrepareGridFilters += this.GridPessoa_PrepareGridFilters;

            this.gridPessoaConvertida.Master = this.Master.Master;
            this.gridPessoaConvertida.GridPanel.PrepareGrid += this.GridPessoaConvertida_FrmLoad;
            this.gridPessoaConvertida.GridPanel.HiddenPreFilters = this.gridPessoaConvertidaHiddenPreFilters;
            this.gridPessoaConvertida.GridPanel.PrepareGridFilters += this.GridPessoaConvertida_PrepareGridGilters;
            // Only the conversion grid is flagged this way. The person grid keeps its default.
            this.gridPessoaConvertida.IsNotCostumizableGrid = true;

            // The client-side click script is built by ControlUtils.GetDestroyParentControl.
            // Nothing runs on the server.
            this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
        }

        #region Grid Pessoa

        /// <summary>
        /// Registers the search filters offered on the person grid. Each expression is paired with
        /// the label shown to the user.
        /// </summary>
        private void GridPessoa_PrepareGridFilters()
        {
            PessoaVO ob = new PessoaVO();

            this.gridPessoa.GridPanel.InitFilters(ob, false, false, false);
            this.gridPessoa.GridPanel.AddFilter(() => ob.Id, "Código");
            this.gridPessoa.GridPanel.AddFilter(() => ob.NomeRazao, "Nome/Razão");
            this.gridPessoa.GridPanel.AddFilter(() => ob.ApelidoFantasia, "Apelido/Fantasia");
            this.gridPessoa.GridPanel.AddFilter(() => ob.CpfCnpj, "CPF/CNPJ");
            this.gridPessoa.GridPanel.AddFilter(() => ob.TipoPessoa, "Tipo Pessoa");
        }

        /// <summary>
        /// Sets up the person grid: entity type, auto-loading paged store, ordering by Id, and the
        /// columns shown.
        /// </summary>
        private void GridPessoa_FrmLoad(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            var ob = new PessoaVO();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = ob;
            args.GridPanel.EntityType = ob.GetType();
            // Multi-selection is what lets MenuConverterPessoa_Click loop over several selected
            // rows.
            args.GridPanel.SetMultiSelection(null, null, null);
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = true;
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => ob.Id);

            // The ConditionalRenderer shows the green-check image when the predicate returns true
            // and an empty cell otherwise. The predicate counts ClienteVO records whose Pessoa.Id
            // equals the row's Id. For example, a count of 2 gives true and a check, while 0 gives
            // a blank cell. This runs one count query for each rendered row.
            var ColumnClienteMetaData = new ColumnMetaData
            {
                Sortable = false,
                Header = "Cliente",
                Fixed = true,
                Width = 65,
                Renderer = new ConditionalRenderer(
                    new ImageRenderer()
                    {
                        ImageClass = "css-class-icon-GreenCheck",
                        Renderer = new EmptyRenderer()
                    },
                    new EmptyRenderer(),
                    x =>
                    {
                        // The cast holds because the column is bound to the whole entity (() =>
                        // ob) further below, so the renderer receives the PessoaVO row.
                        PessoaVO pessoa = (PessoaVO)x;
                        ClienteVO clienteVO = new ClienteVO();

                        int count = EntityUtils.Count(clienteVO, ExpressionList.New(() => clienteVO.Id),
                                                        DetachedCriteria.New(() => clienteVO.Pessoa.Id == pessoa.Id));

                        return count > 0;
                    }
             )
            };

            // This is the same check as the Cliente column, but it counts FornecedorVO records
            // linked to the row's person.
            var ColumnFornecedorMetaData = new ColumnMetaData
            {
                Sortable = false,
                Header = "Fornec.",
                Fixed = true,
                Width = 65,
                Renderer = new ConditionalRenderer(
                    new ImageRenderer()
                    {
                        ImageClass = "css-class-icon-GreenCheck",
                        Renderer = new EmptyRenderer()
                    },
                    new EmptyRenderer(),
                    x =>
                    {
                        PessoaVO pessoa = (PessoaVO)x;
                        FornecedorVO fornecedor = new FornecedorVO();

                        int count = EntityUtils.Count(fornecedor, ExpressionList.New(() => fornecedor.Id),
                                                        DetachedCriteria.New(() => fornecedor.Pessoa.Id == pessoa.Id));

                        return count > 0;
                    }
             )
            };

            // Binding to ob itself, rather than a property, passes the entire row object to the
            // conditional renderers above.
            args.GridPanel.SearchConfig.AddColumn(() => ob, ColumnClienteMetaData);
            args.GridPanel.SearchConfig.AddColumn(() => ob, ColumnFornecedorMetaData);
            args.GridPanel.SearchConfig.AddColumn(() => ob.Id, new ColumnMetaData { Fixed = true, Sortable = true, Header = "Cód.", Width = 60,
                                                                                    Renderer = new IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => ob.TipoPessoa, new ColumnMetaData { Fixed = true, Sortable = true, Header = "Tipo", Width = 50,
                                                                                            Renderer = new TextRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => ob.NomeRazao, new ColumnMetaData { Sortable = true, Header = "Nome", Width = 10,
                                                                                            Renderer = new TextRenderer() });
        }
        #endregion

        #region Grid PessoaConvertida

        /// <summary>
        /// The filters reach the person's fields through the Pessoa navigation of the conversion
        /// entity.
        /// </summary>
        private void GridPessoaConvertida_PrepareGridGilters()
        {
            ConversaoPessoaVO ob = new ConversaoPessoaVO();

            this.gridPessoaConvertida.GridPanel.InitFilters(ob, false, false, false);
            this.gridPessoaConvertida.GridPanel.AddFilter(() => ob.Pessoa.Id, "Código Pessoa");
            this.gridPessoaConvertida.GridPanel.AddFilter(() => ob.Pessoa.NomeRazao, "Nome/Razão");
            this.gridPessoaConvertida.GridPanel.AddFilter(() => ob.Pessoa.ApelidoFantasia, "Apelido/Fantasia");
            this.gridPessoaConvertida.GridPanel.AddFilter(() => ob.Pessoa.CpfCnpj, "CPF/CNPJ");
            this.gridPessoaConvertida.GridPanel.AddFilter(() => ob.Pessoa.TipoPessoa, "Tipo Pessoa");

            // The pre-filter IsEditado == false limits this grid to conversions not yet marked as
            // edited.
            this.gridPessoaConvertida.AddPreFilter(() => ob.IsEditado, false);
        }

        /// <summary>
        /// Mirrors GridPessoa_FrmLoad for ConversaoPessoaVO. Multi-selection is not enabled here,
        /// and every person column is read through ob.Pessoa.
        /// </summary>
        private void GridPessoaConvertida_FrmLoad(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            var ob = new ConversaoPessoaVO();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = ob;
            args.GridPanel.EntityType = ob.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = true;
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => ob.Id);

            var ColumnClienteMetaData = new ColumnMetaData
            {
                Sortable = false,
                Header = "Cliente",
                Fixed = true,
                Width = 65,
                Renderer = new ConditionalRenderer(
                    new ImageRenderer()
                    {
                        ImageClass = "css-class-icon-GreenCheck",
                        Renderer = new EmptyRenderer()
                    },
                    new EmptyRenderer(),
                    x =>
                    {
                        // The row is a ConversaoPessoaVO because the column is bound to ob. The
                        // Cliente count is therefore matched on conversao.Pessoa.Id, not on the
                        // conversion's own Id.
                        ConversaoPessoaVO conversao = (ConversaoPessoaVO)x;
                        ClienteVO clienteVO = new ClienteVO();

                        int count = EntityUtils.Count(clienteVO, ExpressionList.New(() => clienteVO.Id),
                                                        DetachedCriteria.New(() => clienteVO.Pessoa.Id == conversao.Pessoa.Id));

                        return count > 0;
                    }
             )
            };

            var ColumnFornecedorMetaData = new ColumnMetaData
            {
                Sortable = false,
                Header = "Fornec.",
                Fixed = true,
                Width = 65,
                Renderer = new ConditionalRenderer(
                    new ImageRenderer()
                    {
                        ImageClass = "css-class-icon-GreenCheck",
                        Renderer = new EmptyRenderer()
                    },
                    new EmptyRenderer(),
                    x =>
                    {
                        // This is the same pattern as the Cliente column, counting FornecedorVO
                        // records for the converted person.
                        ConversaoPessoaVO conversao = (ConversaoPessoaVO)x;
                        FornecedorVO fornecedor = new FornecedorVO();

                        int count = EntityUtils.Count(fornecedor, ExpressionList.New(() => fornecedor.Id),
                                                        DetachedCriteria.New(() => fornecedor.Pessoa.Id == conversao.Pessoa.Id));

                        return count > 0;
                    }
             )
            };

            args.GridPanel.SearchConfig.AddColumn(() => ob, ColumnClienteMetaData);
            args.GridPanel.SearchConfig.AddColumn(() => ob, ColumnFornecedorMetaData);
            // Ordering stays on the conversion Id, set above, while the code column displays the
            // person's Id.
            args.GridPanel.SearchConfig.AddColumn(() => ob.Pessoa.Id, new ColumnMetaData { Fixed = true, Sortable = true, Header = "Cód.", Width = 60,
                                                                                            Renderer = new IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => ob.Pessoa.TipoPessoa, new ColumnMetaData { Fixed = true, Sortable = true, Header = "Tipo", Width = 50,
                                                                                                    Renderer = new TextRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => ob.Pessoa.NomeRazao, new ColumnMetaData { Sortable = true, Header = "Nome", Width = 10,
                                                                                                    Renderer = new TextRenderer() });
        }
        #endregion

        /// <summary>
        /// Hides Page.Master with a typed version. The cast throws InvalidCastException if the page
        /// runs under a master of any other type, and Page_Load depends on it through
        /// Master.Master.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)((Page)this).Master; }
        }
    }
}
