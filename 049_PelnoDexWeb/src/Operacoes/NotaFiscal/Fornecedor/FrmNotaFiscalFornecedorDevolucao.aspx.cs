/*
 * Lists supplier invoice return records in a search grid and lets the user edit, view or cancel
 * the selected return. OnInit adds the three action menu items, and Page_Load attaches the grid's
 * preparation callbacks (columns, filters and operation lookup) to the shared `consulta` control
 * on every request. Edit and detail open the operation page in a tab, passing the selected
 * record's encrypted key in the query string. Cancel runs only after a yes/no confirmation and
 * then branches on the return's state. Every action reads the selection from the grid's first
 * selection model, cast to RowSelectionModel.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using Veltatec.Base.Utils;
using PelnoDex.Web.Util;
using System;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public class FrmNotaFiscalFornecedorDevolucao : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Confirmation text for the cancel action. It warns that a return invoice already
        /// generated for the return will be cancelled or voided, which is the Confirmado branch of
        /// menuCancelar_DirectClick.
        /// </summary>
        private const string MENSAGEM_CANCELAR = @"Deseja realmente cancelar a Devolução? Caso ela tenha uma nota de devolução gerada, esta nota será cancelada ou inutilizada.";

        protected BorderLayout layoutPrincipal1;
        protected PPanel PPanel1;
        protected PHidden HiddenPreFilters;
        protected UcConsulta consulta;

        /// <summary>
        /// Runs in PreInit, after the base class, so the grid setting for this request context is
        /// in place before any controls are initialised in OnInit.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// Edit and detail are bound to server DirectEvents that post back on click. Cancel is
        /// bound only to a client listener: it shows the confirmation first and then calls the
        /// menuCancelar_DirectClick direct method with the user's answer.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            var menuEditar = new MenuItem()
            {
                ID = "btnEditar",
                Text = "Editar",
                IconCls = "css-class-btnEditar"
            };
            menuEditar.DirectEvents.Click.Event += menuEditar_DirectClick;
            consulta.AddMenuItemAcoes(menuEditar);

            var menuDetalhar = new MenuItem()
            {
                ID = "btnDetalhar",
                Text = "Detalhar",
                IconCls = "css-class-btnDetalhar"
            };
            menuDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;
            consulta.AddMenuItemAcoes(menuDetalhar);

            var menuCancelar = new MenuItem()
            {
                ID = "menuCancelar",
                Text = "Cancelar",
                IconCls = "css-class-btnCancelar"
            };
            // The confirmation handler passes the Yes/No choice to the direct method, which is why
            // menuCancelar_DirectClick takes a bool instead of event arguments.
            menuCancelar.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure("Atenção", MENSAGEM_CANCELAR, menuCancelar_DirectClick);
            consulta.AddMenuItemAcoes(menuCancelar);

            consulta.SetMenuUpload();
        }

        #region Relatório

        /// <summary>
        /// Registered in Page_Load as the `consulta.GetOperacaoVO` callback. It needs exactly one
        /// selected row, loads that return with only its Operacao property, and returns that
        /// operation. Any failure is shown in a message box and null is returned, so the caller
        /// gets null rather than an exception.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            try
            {
                var rowSelectionModel = (consulta.GridPanel.SelectionModel[0]) as RowSelectionModel;
                // Zero rows and more than one row are both thrown here and turned into a message
                // box by the catch below. The button handlers differ: they only test
                // SelectedIndex.
                if (rowSelectionModel.SelectedRows.Count < 1)
                    throw new Exception("É necessário selecionar uma linha do grid!");
                if (rowSelectionModel.SelectedRows.Count > 1)
                    throw new Exception("Selecione apenas uma linha do grid.");

                var entityVO = new NotaFiscalFornecedorDevolucaoVO();

                // The expression list limits the load to the Operacao property. The criteria are
                // built from the key values of the selected record ID.
                var NotaFornecedorDevolucao = EntityUtils.GetEntityByCriteria<NotaFiscalFornecedorDevolucaoVO>
                (
                    entityVO,
                    ExpressionList.New(() => entityVO.Operacao),
                    DetachedCriteria.NewFromKeys(entityVO, rowSelectionModel.SelectedRecordID)
                );

                return NotaFornecedorDevolucao.Operacao;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
                return null;
            }
        }

        #endregion

        #region Botões

        /// <summary>
        /// Opens the selected return for editing, but only while it is still open.
        /// </summary>
        protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var rowSelectionModel = (consulta.GridPanel.SelectionModel[0]) as RowSelectionModel;
                if (rowSelectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var NotaFournecedorDevolucao = consulta.GetSelectedEntity<NotaFiscalFornecedorDevolucaoVO>();

                // A concluded or cancelled return is refused here, so only returns in the Aberto
                // state reach the edit page.
                if (NotaFournecedorDevolucao.Estado != DevolucaoEstadoEnum.Aberto)
                {
                    ControlUtils.ShowMessageBox("Esta devolução já está concluida ou cancelada.");
                    return;
                }

                // The target page is looked up in the repository by its virtual path. Its Url is
                // combined with the encrypted primary key and the tab panel's client ID, so the
                // opened page can load the record and refer back to the tab that holds it.
                var pagina = Core.Repository.Paginas["~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorDevolucaoOperacao.aspx"];

                ControlUtils.ShowTabCadOperacao
                (
                    consulta.TabPanel.ClientID,
                    null,
                    $"Devolução de Nota de Fornecedor",
                    Page,
                    $"{pagina.Url}?PrimaryKey={EncryptUtils.Encrypt(rowSelectionModel.SelectedRecordID)}&TabId={consulta.TabPanel.ClientID}",
                    true
                );
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the same operation page as edit, but for any state. It adds an encrypted
        /// OperacaoTipo of Detalhar, which the edit action does not send, so the target page can
        /// tell a detail view from an edit. TabId is passed here without encryption.
        /// </summary>
        protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var rowSelectionModel = (consulta.GridPanel.SelectionModel[0]) as RowSelectionModel;
                if (rowSelectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var queryString = QueryStringArray.New
                (
                    QueryString.New("PrimaryKey", EncryptUtils.Encrypt(rowSelectionModel.SelectedRecordID)),
                    QueryString.New("OperacaoTipo", EncryptUtils.Encrypt(FormaterUtils.FormatString(OperacaoTipoEnum.Detalhar))),
                    QueryString.New("TabId", consulta.TabPanel.ClientID)
                );

                ControlUtils.AddTab(Page, consulta.TabPanel.ClientID, null, $"Detalhar Nota de Devolução de Fornecedor", $"~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorDevolucaoOperacao.aspx", queryString);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Called from the client script built by ConfirmYesNoConfigure in OnInit. ShowMask masks
        /// the page while the call runs.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor", ShowMask = true)]
        public void menuCancelar_DirectClick(bool value)
        {
            // False means the user answered No, so nothing is read or changed.
            if (!value) return;

            try
            {
                var rowSelectionModel = (consulta.GridPanel.SelectionModel[0]) as RowSelectionModel;
                if (rowSelectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var notaFiscalFornecedorDevolucao = consulta.GetSelectedEntity<NotaFiscalFornecedorDevolucaoVO>();

                // Cancelado stops with a message and no grid reload. Aberto is cancelled directly
                // on the return record. Confirmado is handed to the business layer together with
                // the company's own linked invoice. Any other state skips every case and only
                // reloads the grid.
                switch (notaFiscalFornecedorDevolucao.Estado)
                {
                    case DevolucaoEstadoEnum.Cancelado:
                        ControlUtils.ShowMessageBox("Esta devolução já está cancelada.");
                        return;

                    case DevolucaoEstadoEnum.Aberto:
                        // Called before the assignments below. The save that follows writes only
                        // the three properties listed in it.
                        notaFiscalFornecedorDevolucao.MakeLoaded();
                        notaFiscalFornecedorDevolucao.Estado = DevolucaoEstadoEnum.Cancelado;
                        // The cancellation time is the server's local clock, and the user is the
                        // one logged into this page.
                        notaFiscalFornecedorDevolucao.DataCancelamento = DateTime.Now;
                        notaFiscalFornecedorDevolucao.UsuarioCancelamento = PageUtils.GetUsuarioLogado(Page);

                        // Only Estado, DataCancelamento and UsuarioCancelamento are persisted, and
                        // the save goes through EntityUtils.SaveSingleOperation. Other properties
                        // of the selected entity are not written.
                        EntityUtils.SaveSingleOperation
                        (
                            notaFiscalFornecedorDevolucao,
                            () => notaFiscalFornecedorDevolucao.Estado,
                            () => notaFiscalFornecedorDevolucao.DataCancelamento,
                            () => notaFiscalFornecedorDevolucao.UsuarioCancelamento
                        );

                        ControlUtils.ShowMessageBox($"Devolução cancelada com sucesso.");
                        break;

                    // A confirmed return has a linked own invoice, identified by
                    // NotaPropriaPrimaryKey. Cancelling it goes through VendaEstornoBusiness
                    // instead of a direct state change.
                    case DevolucaoEstadoEnum.Confirmado:

                        var notaFiscalPropriaVO = new NotaFiscalPropriaVO();
                        // Loads only the listed invoice fields that are passed to
                        // CancelarDevolucao: number, series, model, company, protocol numbers,
                        // key, reason, state, the CFOP return flag, the referenced key and the
                        // operation with its company.
                        var notaFiscalPropria = EntityUtils.GetEntityByCriteria
                        (
                            notaFiscalPropriaVO,
                            ExpressionList.New
                            (
                                () => notaFiscalPropriaVO.Numero,
                                () => notaFiscalPropriaVO.Serie,
                                () => notaFiscalPropriaVO.Modelo.Id,
                                () => notaFiscalPropriaVO.Empresa.Id,
                                () => notaFiscalPropriaVO.NumeroProtocolo,
                                () => notaFiscalPropriaVO.Chave,
                                () => notaFiscalPropriaVO.Motivo,
                                () => notaFiscalPropriaVO.Estado,
                                () => notaFiscalPropriaVO.NumeroProtocoloCancelamento,
                                () => notaFiscalPropriaVO.Cfop.IsDevolucao,
                                () => notaFiscalPropriaVO.ChaveReferenciada,
                                () => notaFiscalPropriaVO.Operacao.Id,
                                () => notaFiscalPropriaVO.Operacao.Empresa.Id
                            ),
                            DetachedCriteria.NewFromKeys<NotaFiscalPropriaVO>(notaFiscalPropriaVO, notaFiscalFornecedorDevolucao.NotaPropriaPrimaryKey)
                        );

                        // The business call gets the logged user and the application's physical
                        // root path, and it returns the text shown to the user.
                        var mensagem = VendaEstornoBusiness.CancelarDevolucao(notaFiscalPropria, PageUtils.GetUsuarioLogado(this.Page), this.Server.MapPath("~"));
                        ControlUtils.ShowMessageBox(mensagem);

                        break;
                }

                // Runs after the Aberto and Confirmado branches so the grid shows the new state.
                // The Cancelado branch and the empty-selection check return before reaching it.
                consulta.ReloadGrid();
            }
            catch (Exception ex)
            {
                // Failures in cancellation are shown as a notification built from the exception
                // itself. The edit and detail handlers show only the message text.
                ControlUtils.ShowNotificationError(ex);
            }
        }

        #endregion

        /// <summary>
        /// The handlers are attached on every load, including postbacks, because each request
        /// creates a new page instance and the grid control raises these callbacks later in the
        /// cycle.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                //Grid
                consulta.Master = (System.Web.UI.MasterPage)this.Master.Master;
                // PrepareGrid builds the columns and search configuration, PrepareGridFilters
                // builds the filter panel, and GetOperacaoVO supplies the operation for the
                // selected row.
                consulta.PrepareGrid += ConsultaFrmLoad;
                consulta.PrepareGridFilters += consulta_PrepareGridFilters;
                consulta.GridPanel.HiddenPreFilters = HiddenPreFilters;
                consulta.GetOperacaoVO += GetOperacaoVO;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Filters are built on a fresh entity instance, and the lambdas point at the properties to
        /// filter by. The Empresa filter receives extra arguments; the others use only a property
        /// and a label. The company control for the logged user is applied to the grid after all
        /// filters are added.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            var entityInstance = new NotaFiscalFornecedorDevolucaoVO();

            consulta.GridPanel.InitFilters(entityInstance, false, false, false);

            consulta.GridPanel.AddFilter(() => entityInstance.NotaFiscalFornecedor.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            consulta.GridPanel.AddFilter(() => entityInstance.NotaFiscalFornecedor.Chave, "Chave");
            consulta.GridPanel.AddFilter(() => entityInstance.NotaFiscalFornecedor.Numero, "Número");
            consulta.GridPanel.AddFilter(() => entityInstance.NotaFiscalFornecedor.Serie, "Série");
            consulta.GridPanel.AddFilter(() => entityInstance.NotaFiscalFornecedor.Modelo, "Modelo");
            consulta.GridPanel.AddFilter(() => entityInstance.NotaFiscalFornecedor.Pessoa, "Emitente");
            consulta.GridPanel.AddFilter(() => entityInstance.Estado, "Estado");

            EmpresaUtils.ControleGridUsuarioPorEmpresa(consulta.GridPanel);
        }

        /// <summary>
        /// Sets the search title, the entity, and descending order on DataUltimaAlteracao, so the
        /// most recently changed returns come first. Rendering is done on the client and the store
        /// loads when the page opens.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            var entityInstance = new NotaFiscalFornecedorDevolucaoVO();

            args.GridPanel.SearchConfig.Title = "Nota Fiscal de Devolução de Fornecedor";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.DataUltimaAlteracao);
            args.GridPanel.SearchConfig.UseClientSideRenderer = true;
            args.GridPanel.StorePrimary.AutoLoad = true;

            // Narrow, fixed, unsortable column that shows a camera icon through a conditional
            // renderer based on PrimeiroAnexo.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.PrimeiroAnexo,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-Camera"))
                },
                null
            );
            // Estado is added twice: this narrow column is drawn by the client-side function
            // rendererDevolucaoEstado, and the column further down shows the enum as text.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Estado,
                new ColumnMetaData
                {
                    Header = "",
                    Fixed = true,
                    Width = 25,
                    Renderer = new CustomFnJavaScriptRenderer("rendererDevolucaoEstado")
                },
                null
            );
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.NotaFiscalFornecedor.Empresa.Id,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Empresa",
                    Width = 80,
                    Renderer = new IntegerRenderer(null),
                },
                null
            );
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Estado,
                new ColumnMetaData
                {
                    Header = "Estado",
                    Width = 80,
                    Renderer = new EnumRenderer()
                },
                null
            );
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.NotaFiscalFornecedor.Modelo.Id,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Modelo",
                    Width = 80,
                    Renderer = new IntegerRenderer(null),
                },
                null
            );
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.NotaFiscalFornecedor.Pessoa.Id,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Emitente",
                    Width = 80,
                    Renderer = new IntegerRenderer(null),
                },
                null
            );
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.NotaFiscalFornecedor.Serie,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Série",
                    Width = 60,
                    Renderer = new IntegerRenderer(null),
                },
                null
            );
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.NotaFiscalFornecedor.Numero,
                new ColumnMetaData
                {
                    Header = "Número",
                    Width = 80,
                    Renderer = new IntegerRenderer(null),
                },
                null
            );
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.NotaFiscalFornecedor.Chave,
                new ColumnMetaData
                {
                    Header = "Chave",
                    Width = 280,
                    Renderer = new IntegerRenderer(null),
                },
                null
            );
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.NotaFiscalFornecedor.Pessoa.NomeRazao,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Emitente Desc.",
                    Width = 250
                },
                null
            );
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.NotaFiscalFornecedor.DataEmissao,
                new ColumnMetaData
                {
                    Width = 100,
                    Header = "Emissão",
                    Renderer = new DateRenderer(null),
                },
                null
            );
            // The return date shown is DataUltimaAlteracao, the same field used for the default
            // ordering, so it reflects the last change rather than a separate return date.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DataUltimaAlteracao,
                new ColumnMetaData
                {
                    Width = 100,
                    Header = "Dt. Devolução",
                    Renderer = new DateRenderer(null),
                },
                null
            );
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.QuantidadeTotalDevolvida,
                new ColumnMetaData
                {
                    Width = 110,
                    Header = "Qtd Devolvida",
                    Renderer = new DecimalFlexRenderer(null),
                    Alignment = Alignment.Left
                },
                null
            );
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ValorTotalDevolvido,
                new ColumnMetaData
                {
                    Width = 110,
                    Header = "Total Devol.",
                    Renderer = new DoubleRenderer(null),
                    Alignment = Alignment.Left
                },
                null
            );

            // The master page title takes the grid title set at the start of this method.
            Master.Title = args.GridPanel.SearchConfig.Title;
        }

        /// <summary>
        /// Maps a return state to a cell renderer. Confirmado gets a green circle and Cancelado a
        /// red circle, and every other state, Aberto included, gets an empty renderer.
        /// </summary>
        public static PelnoDex.Web.UI.Rendering.Renderer NotaFornecedorDevolucaoEstado(DevolucaoEstadoEnum estado)
        {
            if (estado == DevolucaoEstadoEnum.Confirmado)
            {
                return new ImageRenderer
                {
                    ImageClass = "css-class-icon-GreenCircle",
                    Renderer = new EmptyRenderer()
                };
            }
            else if
                (estado == DevolucaoEstadoEnum.Cancelado)
            {
                return new ImageRenderer
                {
                    ImageClass = "css-class-icon-RedCircle",
                    Renderer = new EmptyRenderer()
                };
            }

            return new EmptyRenderer();
        }

        /// <summary>
        /// Hides the base Master property with a typed cast. A master page of any other type throws
        /// InvalidCastException. Page_Load reads `Master.Master` through this property to hand the
        /// outer master page to the grid.
        /// </summary>
        public new WMGenericDefault Master
        {
            get { return (WMGenericDefault)base.Master; }
        }
    }
}
