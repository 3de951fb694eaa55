/*
 * Lists DAVs (quotes) in a consultation grid, runs row actions on them, and shows the products,
 * services and per-method payment totals of the selected DAV. OnInit builds the dialogs, the row
 * menu, the south tab panel and the totals bar, and Page_Load wires their events on every request.
 * Selecting one row loads the DAV, fills the totals, stores its atendimento key in
 * AtendimentoSelecionadoHiddenField and reloads the item grids, whose AlterCriteria filter on that
 * key. Confirmed actions store an operation code in hiddenLiberacaoOperacao and restart the
 * approval control. VerificarLiberacoes then lists the supervisor approvals that code needs, and
 * LiberacaoAceita runs the operation and clears the code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using PelnoDex.Web.Gui.Controls.Operacao.CRM;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Master.Pages.Sistema;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.CRM;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using PelnoDex.Web.Util.Operacoes.Atendimento;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Ext.Net;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmDAV : WPGenerica
    {
        #region Const

        /// <summary>
        /// Operation codes written to hiddenLiberacaoOperacao by the four confirm handlers.
        /// VerificarLiberacoes and LiberacaoAceita compare the stored string against these values
        /// to choose which approvals to request and which operation to run, so each value must stay
        /// distinct and must match in both places.
        /// </summary>
        public const string OPERACAO_RETORNAR_DAV = "operacao_retornar_dav";
        public const string OPERACAO_DUPLICAR_DAV = "operacao_duplicar_dav";
        public const string OPERACAO_DUPLICAR_ATENDIMENTO = "operacao_duplicar_atendimento";
        public const string OPERACAO_GERAR_PREVENDA = "operacao_gerar_prevenda";

        #endregion

        #region Attributes

        /// <summary>
        /// Replaced with a new empty DavVO on every Page_Load. The handlers below build their own
        /// DavVO instances for their queries.
        /// </summary>
        private DavVO DAV { get; set; }

        #endregion

        #region Control Properties

        /// <summary>
        /// Supervisor approval control. It is created in OnInit and its events and hidden fields
        /// are attached in Page_Load. The confirm handlers clear it and start a new verification
        /// for the stored operation code.
        /// </summary>
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }
        /// <summary>
        /// Reason dialog used by both Cancelar and Justificar Cancelamento. When it finishes, it
        /// raises FinalizarCancelamentoAtendimento or FinalizarJustificarAtendimentoCancelado,
        /// which are handled by FinalizarCancelar and FinalizarJustificar.
        /// </summary>
        protected UcDesistenciaMotivo ucDesistenciaMotivo { get; set; }
        /// <summary>
        /// Situation dialog, opened from the CRM-only Situação menu item. When it finishes,
        /// FinalizarAtendimentoSituacao reloads the grid.
        /// </summary>
        protected UcAtendimentoSituacao ucAtendimentoSituacao { get; set; }

        #endregion

        #region Sul

        /// <summary>
        /// Tab panel in the consultation grid's south region. It holds the Produtos tab and the
        /// Serviços tab. The Serviços tab is shown only while the single selected DAV belongs to an
        /// OrdemServico atendimento.
        /// </summary>
        public PTabPanel TabPanelGridInfo { get; set; }

        public UcGridPanel UcGridAtendimentoItens { get; set; }
        /// <summary>
        /// Holds the primary key of the selected row's atendimento. GridConsulta_RowSelect writes
        /// it. The product grid's AlterCriteria and the service grid's AlterCriteria both read it,
        /// and both clear it when the selection is not exactly one row.
        /// </summary>
        public PHidden AtendimentoSelecionadoHiddenField { get; set; }
        public PHidden GridAtendimentoItensHiddenPreFilters { get; set; }
        public PPanel PnlAtendimentoItem { get; set; }

        public UcGridPanel UcGridServicoItens { get; set; }
        public PHidden ServicoSelecionadoHiddenField { get; set; }
        public PHidden GridServicoItensHiddenPreFilters { get; set; }
        public PPanel PnlServicoItem { get; set; }

        #endregion

        #region Info

        /// <summary>
        /// Payment-method totals of the selected DAV. Each starts at "0,00" and is overwritten by
        /// CalculaFaturamento when exactly one row is selected.
        /// </summary>
        public PDynamicLabel LblDinheiro { get; set; }
        public PDynamicLabel LblCartao { get; set; }
        public PDynamicLabel LblPrazo { get; set; }
        public PDynamicLabel LblCheque { get; set; }
        public PDynamicLabel LblCredito { get; set; }
        public PDynamicLabel LblPix { get; set; }

        #endregion

        #region Page Actions

        /// <summary>
        /// Runs at PreInit, before OnInit below creates the UcGridPanel instances, so the locking
        /// grid view setting is already on the request context when they are built.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// Rebuilds every dynamic control on each request with fixed IDs. ASP.NET needs the same
        /// controls to exist again on postback before their events and values can be routed to
        /// them, so this work cannot move to a later stage or under an IsPostBack check.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The logged company decides which module-dependent menu items are added further down.
            var empresa = PageUtils.GetEmpresaLogada(Page);

            #region Controls

            // The three dialogs are added to panelConsulta. Only their completion events are
            // attached here; the approval control's other events are attached in Page_Load.
            OperacaoLiberacaoControl = new UcOperacaoLiberacao
            {
                ID = "OperacaoLiberacaoControl"
            };
            OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;
            panelConsulta.Controls.Add(OperacaoLiberacaoControl);

            ucDesistenciaMotivo = new UcDesistenciaMotivo()
            {
                ID = "ucDesistenciaMotivo",
            };
            ucDesistenciaMotivo.FinalizarCancelamentoAtendimento += FinalizarCancelar;
            ucDesistenciaMotivo.FinalizarJustificarAtendimentoCancelado += FinalizarJustificar;
            panelConsulta.Controls.Add(ucDesistenciaMotivo);

            ucAtendimentoSituacao = new UcAtendimentoSituacao()
            {
                ID = "ucAtendimentoSituacao",
            };
            ucAtendimentoSituacao.FinalizarAtendimentoSituacao += FinalizarAtendimentoSituacao;
            panelConsulta.Controls.Add(ucAtendimentoSituacao);

            #endregion

            #region Row

            // The row menu uses two wiring styles. A DirectEvents.Click handler runs its server
            // method directly. A Listeners.Click handler built with ConfirmYesNoConfigure first
            // asks a yes/no question and then calls the named DirectMethod with the answer as a
            // bool.
            PMenuItem menuDetalhar = new PMenuItem()
            {
                ID = "menuDetalhar",
                Text = "Detalhar",
                IconCls = "css-class-btnDetalhar"
            };
            menuDetalhar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuDetalhar_Click);
            GridConsulta.AddMenuItemAcoes(menuDetalhar);

            PMenuItem menuImprimirDAV = new PMenuItem()
            {
                ID = "menuImprimirDAV",
                Text = "Imprimir DAV",
                IconCls = "css-class-icon-print"
            };
            menuImprimirDAV.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuImprimirDAV_Click);
            GridConsulta.AddMenuItemAcoes(menuImprimirDAV);

            PMenuItem menuMesclarDAV = new PMenuItem()
            {
                ID = "menuMesclarDAV",
                Text = "Mesclar em DAV",
                IconCls = "css-class-btnMerge"
            };
            menuMesclarDAV.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuMesclarDAV_Click);
            GridConsulta.AddMenuItemAcoes(menuMesclarDAV);

            PMenuItem menuPreVenda = new PMenuItem()
            {
                ID = "menuPreVenda",
                Text = "Concluir em Pré-Venda",
                IconCls = "css-class-concluir-pre-venda"
            };
            // The confirmation calls menuPreVenda_Click(bool). That method does not create the
            // pre-venda; it only starts the approval flow under OPERACAO_GERAR_PREVENDA.
            menuPreVenda.Listeners.Click.Handler =
                MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente gerar Pré-Venda dessa DAV?", menuPreVenda_Click, null, MessageBox.Icon.QUESTION);
            GridConsulta.AddMenuItemAcoes(menuPreVenda);

            PMenuItem menuEstornarDAV = new PMenuItem()
            {
                ID = "menuEstornarDAV",
                Text = "Retornar DAV",
                IconCls = "css-class-menu-Return"
            };
            // The item is named menuEstornarDAV, but it triggers the Retornar DAV flow through
            // menuRetornarDAV_Click.
            menuEstornarDAV.Listeners.Click.Handler =
                MessageUtils.ConfirmYesNoConfigure("DAV", "Deseja retornar a DAV para o atendimento?", menuRetornarDAV_Click, null, MessageBox.Icon.QUESTION);
            GridConsulta.AddMenuItemAcoes(menuEstornarDAV);

            PMenuItem menuDuplicarDAV = new PMenuItem()
            {
                ID = "menuDuplicarDAV",
                Text = "Clonar DAV",
                IconCls = "css-class-icon-Duplicar"
            };
            menuDuplicarDAV.Listeners.Click.Handler =
                MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente clonar essa DAV?", menuDuplicarDAV_Click, null, MessageBox.Icon.QUESTION);
            GridConsulta.AddMenuItemAcoes(menuDuplicarDAV);

            PMenuItem menuDuplicarAtendimento = new PMenuItem()
            {
                ID = "menuDuplicarAtendimento",
                Text = "Clonar Atendimento",
                IconCls = "css-class-icon-atendimento"
            };
            menuDuplicarAtendimento.Listeners.Click.Handler =
                MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente clonar o atendimento?", menuDuplicarAtendimento_Click, null, MessageBox.Icon.QUESTION);
            GridConsulta.AddMenuItemAcoes(menuDuplicarAtendimento);

            PMenuItem menuMesclarPreVenda = new PMenuItem()
            {
                ID = "menuMesclarPreVenda",
                Text = "Mesclar em Pré-Venda",
                IconCls = "css-class-dav-pre-venda"
            };
            menuMesclarPreVenda.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuMesclarPreVenda_Click);
            GridConsulta.AddMenuItemAcoes(menuMesclarPreVenda);

            PMenuItem menuCancelar = new PMenuItem()
            {
                ID = "menuCancelar",
                Text = "Cancelar",
                IconCls = "css-class-btnCancelar"
            };
            menuCancelar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuCancelar_Click);
            GridConsulta.AddMenuItemAcoes(menuCancelar);

            // Justificar and Situação are offered only when the logged company's module list
            // contains "CRM". The lookup indexes ModulosPorEmpresa by the company primary key.
            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("CRM"))
            {
                PMenuItem menuJustificar = new PMenuItem()
                {
                    ID = "menuJustificar",
                    Text = "Justificar Cancelamento",
                    IconCls = "css-class-justificar"
                };
                menuJustificar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuJustificar_Click);
                GridConsulta.AddMenuItemAcoes(menuJustificar);

                PMenuItem menuAtendimentoSituacao = new PMenuItem()
                {
                    ID = "menuAtendimentoSituacao",
                    Text = "Situação",
                    IconCls = "css-class-icon-categoria"
                };
                menuAtendimentoSituacao.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuAtendimentoSituacao_Click);
                GridConsulta.AddMenuItemAcoes(menuAtendimentoSituacao);
            }

            GridConsulta.SetMenuUpload();

            #endregion

            // SouthLayout must run before Page_Load, because Page_Load reads
            // UcGridAtendimentoItens, UcGridServicoItens and their hidden fields, and builds
            // client script from their stores.
            SouthLayout();
            ConfigureFaturamentoInfo();
        }

        /// <summary>
        /// Builds the south tab panel. Each tab holds a grid plus two hidden fields, and each grid
        /// loads only when GridConsulta_RowSelect asks it to.
        /// </summary>
        private void SouthLayout()
        {
            #region TabPanelInfo

            // DeferredRender = false renders both tabs up front, so the service grid exists on the
            // client even while its tab strip item is hidden.
            TabPanelGridInfo = new PTabPanel
            {
                ID = "tabGridInfo",
                ActiveTabIndex = 0,
                Plain = true,
                Border = false,
                Margins = "0, 0, 0, 0",
                DeferredRender = false,
                LayoutOnTabChange = true,
                Height = 220
            };
            GridConsulta.PanelSouth.ContentControls.Add(TabPanelGridInfo);

            #endregion

            #region PnlAtendimentoItem

            PnlAtendimentoItem = new PPanel()
            {
                ID = "pnlAtendimentoItem",
                Title = "Produtos",
                Layout = "FitLayout",
                Padding = 0
            };
            TabPanelGridInfo.Items.Add(PnlAtendimentoItem);

            UcGridAtendimentoItens = new UcGridPanel()
            {
                ID = "gridAtendimentoItens",
                Height = 220,
                Border = true,
                Layout = "FitLayout"
            };
            PnlAtendimentoItem.ContentControls.Add(UcGridAtendimentoItens);

            AtendimentoSelecionadoHiddenField = new PHidden()
            {
                ID = "atendimentoSelecionadoHiddenField"
            };

            GridAtendimentoItensHiddenPreFilters = new PHidden()
            {
                ID = "gridAtendimentoItensHiddenPreFilters"
            };

            // The hidden fields are placed inside their grid's content so they render with it. The
            // product grid's HiddenPreFilters is assigned from the second field in Page_Load.
            UcGridAtendimentoItens.ContentControls.Add(AtendimentoSelecionadoHiddenField);
            UcGridAtendimentoItens.ContentControls.Add(GridAtendimentoItensHiddenPreFilters);

            #endregion

            #region PnlServicoItem

            PnlServicoItem = new PPanel()
            {
                ID = "pnlServicoItem",
                Title = "Serviços",
                Layout = "FitLayout",
                Padding = 0
            };
            TabPanelGridInfo.Items.Add(PnlServicoItem);

            UcGridServicoItens = new UcGridPanel()
            {
                ID = "gridServicoItens",
                Height = 220,
                Border = true,
                Layout = "FitLayout"
            };
            PnlServicoItem.ContentControls.Add(UcGridServicoItens);

            ServicoSelecionadoHiddenField = new PHidden()
            {
                ID = "servicoSelecionadoHiddenField"
            };

            GridServicoItensHiddenPreFilters = new PHidden()
            {
                ID = "gridServicoItensHiddenPreFilters"
            };

            UcGridServicoItens.ContentControls.Add(ServicoSelecionadoHiddenField);
            UcGridServicoItens.ContentControls.Add(GridServicoItensHiddenPreFilters);

            #endregion
        }

        /// <summary>
        /// Builds the bar of six payment-total labels and places it in the consultation grid's
        /// pre-config panel above the results.
        /// </summary>
        private void ConfigureFaturamentoInfo()
        {
            #region Controls

            LblDinheiro = new PDynamicLabel()
            {
                ID = "lblDinheiro",
                LabelCls = "",
                TextCls = "",
                LabelWidth = 55,
                TextWidth = 40,
                Label = "Dinheiro:",
                Text = "0,00",
                IsColor = true,
                TextAlignment = Alignment.Left
            };

            LblCartao = new PDynamicLabel()
            {
                ID = "lblCartao",
                LabelCls = "",
                TextCls = "",
                LabelWidth = 45,
                TextWidth = 40,
                Label = "Cartão:",
                Text = "0,00",
                IsColor = true,
                TextAlignment = Alignment.Left
            };

            LblPrazo = new PDynamicLabel()
            {
                ID = "lblPrazo",
                LabelCls = "",
                TextCls = "",
                LabelWidth = 40,
                TextWidth = 40,
                Label = "Prazo:",
                Text = "0,00",
                IsColor = true,
                TextAlignment = Alignment.Left
            };

            LblCheque = new PDynamicLabel()
            {
                ID = "lblCheque",
                LabelCls = "",
                TextCls = "",
                LabelWidth = 50,
                TextWidth = 40,
                Label = "Cheque:",
                Text = "0,00",
                IsColor = true,
                TextAlignment = Alignment.Left
            };

            LblCredito = new PDynamicLabel()
            {
                ID = "lblCredito",
                LabelCls = "",
                TextCls = "",
                LabelWidth = 50,
                TextWidth = 40,
                Label = "Crédito:",
                Text = "0,00",
                IsColor = true,
                TextAlignment = Alignment.Left
            };

            LblPix = new PDynamicLabel()
            {
                ID = "lblPix",
                LabelCls = "",
                TextCls = "",
                LabelWidth = 50,
                TextWidth = 40,
                Label = "Pix:",
                Text = "0,00",
                IsColor = true,
                TextAlignment = Alignment.Left
            };

            #endregion

            #region Layout

            // Columns = 6 matches the six cells, so all labels sit in a single row in the order
            // Dinheiro, Cartão, Prazo, Cheque, Crédito, Pix.
            TableLayout infoFaturamento = new TableLayout
            {
                Columns = 6,
                Cls = "css-cell-table",
                Cells =
                {
                    new Cell
                    {
                        CellCls = "css-cell-dinheiro",
                        Items = { LblDinheiro }
                    },

                    new Cell
                    {
                        CellCls = "css-cell-cartao",
                        Items = { LblCartao }
                    },

                    new Cell
                    {
                        CellCls = "css-cell-prazo",
                        Items = { LblPrazo }
                    },

                    new Cell
                    {
                        CellCls = "css-cell-cheque",
                        Items = { LblCheque }
                    },

                    new Cell
                    {
                        CellCls = "css-cell-credito",
                        Items = { LblCredito }
                    },

                    new Cell
                    {
                        CellCls = "css-cell-pix",
                        Items = { LblPix }
                    }
                }
            };

            GridConsulta.PanelPreConfig.ContentControls.Add(infoFaturamento);

            #endregion
        }
        #endregion

        #region Row Action

        /// <summary>
        /// Prints one DAV. It requires exactly one selected row and reloads only Id and Empresa.Id.
        /// It then encrypts the primary key and hands it to Imprimir, which opens the print page
        /// with that key. Any failure is shown as an application error.
        /// </summary>
        private void menuImprimirDAV_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (GridConsulta.GetSelectedCount != 1) throw new Exception("É necessário selecionar apenas um DAV.");

                DavVO selectedDav = new DavVO();
                DavVO selectedDavToPrint = GetDavSelecionado(ExpressionList.New(() => selectedDav.Id, () => selectedDav.Empresa.Id));
                if (selectedDavToPrint != null)
                {
                    Imprimir(EncryptUtils.Encrypt(selectedDavToPrint.PrimaryKey));
                }
                else throw new Exception("É necessário selecionar um DAV.");

            }
            catch (Exception x)
            {
                ControlUtils.ShowApplicationError(x.Message);
            }
        }

        /// <summary>
        /// Opens the DAV's atendimento for editing in a FrmAtendimentoBalcao tab. It loads the full
        /// atendimento matching the DAV's atendimento Id and company, and refuses any DAV that is
        /// not Pendente.
        /// </summary>
        private void menuEditar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (GridConsulta.GetSelectedCount != 1) throw new Exception("É necessário selecionar apenas um DAV.");

                DavVO selectedDav = new DavVO();
                DavVO dav = GetDavSelecionado(ExpressionList.New(() => selectedDav.Id, () => selectedDav.Empresa.Id, () => selectedDav.Estado, () => selectedDav.Atendimento.Id, () => selectedDav.Atendimento.Empresa.Id, () => selectedDav.Atendimento.Cliente.Id, () => selectedDav.Atendimento.Vendedor.Id));

                AtendimentoVO selectedAtendimento = new AtendimentoVO();
                AtendimentoVO atendimento = EntityUtils.GetAll(selectedAtendimento, ExpressionList.New(() => selectedAtendimento), EntityUtils.GetCriteria(() => selectedAtendimento.Id == dav.Atendimento.Id, () => selectedAtendimento.Empresa.Id == dav.Empresa.Id)).FirstOrDefault();

                if (dav.Estado != DAVEstadoEnum.Pendente) throw new Exception("Este DAV não pode ser editado.");

                // Doubled braces produce the literal braces of the JavaScript options object. For
                // example, with atendimento 15 and DAV 42, the tab id is 'atendimento:15' and the
                // title is 'DAV - 42'. LblStatusId is passed empty.
                string command = string.Format("addTabById('{0}', 'atendimento:{1}', 'DAV - {6}', 'FrmAtendimentoBalcao.aspx', true, false, {{ TabId : '{0}', VendedorKeys:'{2}', AtendimentoKeys:'{3}', LblStatusId:'{4}', GridId : '{5}' }});", GridConsulta.TabPanel.ClientID, atendimento.Id, atendimento.Vendedor.PrimaryKey, atendimento.PrimaryKey, "", GridConsulta.GridPanel.ClientID, dav.Id);
                ControlUtils.Call(command);
            }
            catch (Exception x)
            {
                ControlUtils.ShowMessageBox(x.Message, null);
            }
        }

        /// <summary>
        /// Opens the same balcão form in read-only detail mode. The tab id uses the DAV Id
        /// ('DAV:{1}') rather than the atendimento Id. The atendimento and vendedor keys come from
        /// the fields requested in GetDavSelecionado.
        /// </summary>
        private void menuDetalhar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (GridConsulta.GetSelectedCount != 1) throw new Exception("É necessário selecionar apenas uma linha do grid!");

                DavVO selectedDav = new DavVO();
                DavVO selectedDavEdit = GetDavSelecionado(ExpressionList.New(() => selectedDav.Id, () => selectedDav.Empresa.Id, () => selectedDav.Atendimento.Id, () => selectedDav.Atendimento.Empresa.Id, () => selectedDav.Atendimento.Vendedor.Id));

                if (selectedDavEdit == null) throw new Exception("É necessário selecionar uma DAV.");

                // string.Format turns OperacaoTipoEnum.Detalhar into its enum name.
                // AbrirAtendimento instead formats its operation type through
                // EnumUtils.GetValueAsString.
                string command = string.Format("addTabById('{0}', 'DAV:{1}', 'DAV - {1}', 'FrmAtendimentoBalcao.aspx', true, false, {{ TabId : '{0}', VendedorKeys:'{2}', AtendimentoKeys:'{3}', LblStatusId:'{4}', GridId : '{5}', OperacaoTipo : '{6}' }});", GridConsulta.TabPanel.ClientID, selectedDavEdit.Id, selectedDavEdit.Atendimento.Vendedor.PrimaryKey, selectedDavEdit.Atendimento.PrimaryKey, "", GridConsulta.GridPanel.ClientID, OperacaoTipoEnum.Detalhar);
                ControlUtils.Call(command);
            }
            catch (Exception x)
            {
                ControlUtils.ShowMessageBox(x.Message, null);
            }
        }

        /// <summary>
        /// Merges several selected DAVs into one DAV. It takes the grid's multi-selection directly,
        /// so it has no single-row check but needs at least two entries. The client and vendedor of
        /// the last DAV in the selection list are passed to the business call for the merged
        /// result.
        /// </summary>
        private void menuMesclarDAV_Click(object sender, DirectEventArgs e)
        {
            try
            {
                DavVO selectedDav = new DavVO();
                // Estado and Atendimento.Tipo are loaded with each DAV, so the business call
                // receives them along with the keys.
                IList<DavVO> davs = GridConsulta.GridPanel.GetMultiSelectedEntity<DavVO>(() => selectedDav.Id, () => selectedDav.Empresa.Id, () => selectedDav.Estado, () => selectedDav.Atendimento.Id, () => selectedDav.Atendimento.Empresa.Id, () => selectedDav.Atendimento.Vendedor.Id, () => selectedDav.Atendimento.Cliente.Id, () => selectedDav.Atendimento.Tipo);

                if (davs.Count < 2) throw new Exception("Selecione pelo menos dois DAVs.");

                EmpresaVW empresaVW = PageUtils.GetEmpresaVWLogada(Page);
                UsuarioVO usuarioVo = PageUtils.GetUsuarioLogado(Page);
                DavVO last = davs.Last();

                DAVBusiness.MesclarEmDAV(empresaVW, usuarioVo, last.Atendimento.Cliente, last.Atendimento.Vendedor, davs);
                GridConsulta.ReloadGrid();

                ControlUtils.ShowMessageBox("DAVs mesclados em DAV com sucesso.", null);
            }
            catch (Exception x)
            {
                ControlUtils.ShowMessageBox(x.Message, null);
            }
        }

        /// <summary>
        /// Same flow as menuMesclarDAV_Click, except that the selected DAVs are merged into a
        /// pre-venda through DAVBusiness.MesclarEmPreVenda.
        /// </summary>
        private void menuMesclarPreVenda_Click(object sender, DirectEventArgs e)
        {
            try
            {
                DavVO selectedDav = new DavVO();
                IList<DavVO> davs = GridConsulta.GridPanel.GetMultiSelectedEntity<DavVO>(() => selectedDav.Id, () => selectedDav.Empresa.Id, () => selectedDav.Estado, () => selectedDav.Atendimento.Id, () => selectedDav.Atendimento.Empresa.Id, () => selectedDav.Atendimento.Vendedor.Id, () => selectedDav.Atendimento.Cliente.Id, () => selectedDav.Atendimento.Tipo);

                if (davs.Count < 2) throw new Exception("Selecione pelo menos dois DAVs.");

                EmpresaVW empresaVW = PageUtils.GetEmpresaVWLogada(Page);
                UsuarioVO usuarioVo = PageUtils.GetUsuarioLogado(Page);
                DavVO last = davs.Last();

                DAVBusiness.MesclarEmPreVenda(empresaVW, usuarioVo, last.Atendimento.Cliente, last.Atendimento.Vendedor, davs);
                GridConsulta.ReloadGrid();

                ControlUtils.ShowMessageBox("DAVs mesclados em Pré-Venda com sucesso.", null);
            }
            catch (Exception x)
            {
                ControlUtils.ShowMessageBox(x.Message, null);
            }
        }

        /// <summary>
        /// Starts a cancellation. Only a Pendente DAV is accepted. This method changes nothing
        /// itself; it opens the reason dialog in cancellation mode for the DAV's atendimento, and
        /// the state change happens in FinalizarCancelar once the dialog finishes.
        /// </summary>
        private void menuCancelar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (GridConsulta.GetSelectedCount != 1) throw new Exception("É necessário selecionar apenas um DAV.");

                DavVO selectedDav = new DavVO();
                DavVO selectedDavToDelete = GetDavSelecionado(ExpressionList.New(() => selectedDav.Id, () => selectedDav.Empresa.Id, () => selectedDav.Estado, () => selectedDav.Atendimento.Id, () => selectedDav.Atendimento.Empresa.Id));

                if (selectedDavToDelete != null)
                {
                    if (selectedDavToDelete.Estado != DAVEstadoEnum.Pendente) throw new Exception("Este DAV não pode ser cancelado.");

                    ucDesistenciaMotivo.ShowAtendimento(selectedDavToDelete.Atendimento.PrimaryKey, TipoOperacaoDesistenciaMotivoEnum.CancelamentoAtendimento);
                }
                else throw new Exception("É necessário selecionar um DAV.");
            }
            catch (Exception x)
            {
                ControlUtils.ShowMessageBox(x.Message, null);
            }
        }

        /// <summary>
        /// Opens the reason dialog in justification mode, and only for a Cancelado DAV. The fields
        /// requested contain no DAV Id, so only Estado and the atendimento keys are filled on the
        /// returned object.
        /// </summary>
        private void menuJustificar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (GridConsulta.GetSelectedCount != 1) throw new Exception("É necessário selecionar apenas um DAV.");

                DavVO selectedDav = new DavVO();
                DavVO dav = GetDavSelecionado(ExpressionList.New(() => selectedDav.Estado, () => selectedDav.Atendimento.Id, () => selectedDav.Atendimento.Empresa.Id));

                if (dav != null)
                {
                    if (dav.Estado != DAVEstadoEnum.Cancelado) throw new Exception("Só é possível justificar DAVs Canceladas.");

                    ucDesistenciaMotivo.ShowAtendimento(dav.Atendimento.PrimaryKey, TipoOperacaoDesistenciaMotivoEnum.JustificarAtendimento);
                }
                else throw new Exception("É necessário selecionar um DAV.");
            }
            catch (Exception x)
            {
                ControlUtils.ShowMessageBox(x.Message, null);
            }
        }

        /// <summary>
        /// Opens the situation dialog for the DAV's atendimento. Any state except Cancelado is
        /// accepted.
        /// </summary>
        private void menuAtendimentoSituacao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (GridConsulta.GetSelectedCount != 1) throw new Exception("É necessário selecionar apenas um DAV.");

                DavVO selectedDav = new DavVO();
                DavVO dav = GetDavSelecionado(ExpressionList.New(() => selectedDav.Estado, () => selectedDav.Atendimento.Id, () => selectedDav.Atendimento.Empresa.Id));

                if (dav != null)
                {
                    if (dav.Estado == DAVEstadoEnum.Cancelado) throw new Exception("Não é possível atribuir Situação à uma DAV Cancelada.");

                    ucAtendimentoSituacao.ShowAtendimentoSituacao(dav.Atendimento.PrimaryKey);
                }
                else throw new Exception("É necessário selecionar um DAV.");
            }
            catch (Exception x)
            {
                ControlUtils.ShowMessageBox(x.Message, null);
            }
        }

        /// <summary>
        /// DirectMethod reached from the yes/no confirmation. A "no" answer returns without doing
        /// anything. Zero selected rows and more than one selected row produce different messages.
        /// It stores the operation code for VerificarLiberacoes and LiberacaoAceita, clears earlier
        /// approvals, and starts a new verification.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Atendimento", ShowMask = true)]
        public void menuPreVenda_Click(bool result)
        {
            try
            {
                if (!result) return;
                if (GridConsulta.GetSelectedCount < 1) throw new Exception("É necessário selecionar um linha do grid!");
                if (GridConsulta.GetSelectedCount > 1) throw new Exception("É necessário selecionar apenas uma linha do grid!");

                // SetValueCall sends the code to the client-side hidden field. The approval
                // handlers read it back later through StatelessValue, so it must be written before
                // verification starts.
                hiddenLiberacaoOperacao.SetValueCall(OPERACAO_GERAR_PREVENDA);

                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception x)
            {
                ControlUtils.ShowNotificationError(x);
            }
        }

        /// <summary>
        /// Same pattern as menuPreVenda_Click, but it stores OPERACAO_RETORNAR_DAV. The Pendente
        /// check for returning is made later, in LiberacaoAceita.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Atendimento", ShowMask = true)]
        public void menuRetornarDAV_Click(bool result)
        {
            try
            {
                if (!result) return;
                if (GridConsulta.GetSelectedCount < 1) throw new Exception("É necessário selecionar um linha do grid!");
                if (GridConsulta.GetSelectedCount > 1) throw new Exception("É necessário selecionar apenas uma linha do grid!");

                hiddenLiberacaoOperacao.SetValueCall(OPERACAO_RETORNAR_DAV);

                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception x)
            {
                ControlUtils.ShowNotificationError(x);
            }
        }

        /// <summary>
        /// Same pattern, storing OPERACAO_DUPLICAR_DAV. After approval, LiberacaoAceita calls
        /// DAVBusiness.DuplicarDAV.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Atendimento", ShowMask = true)]
        public void menuDuplicarDAV_Click(bool result)
        {
            try
            {
                if (!result) return;
                if (GridConsulta.GetSelectedCount < 1) throw new Exception("É necessário selecionar um linha do grid!");
                if (GridConsulta.GetSelectedCount > 1) throw new Exception("É necessário selecionar apenas uma linha do grid!");

                hiddenLiberacaoOperacao.SetValueCall(OPERACAO_DUPLICAR_DAV);

                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception x)
            {
                ControlUtils.ShowNotificationError(x);
            }
        }

        /// <summary>
        /// Same pattern, storing OPERACAO_DUPLICAR_ATENDIMENTO. After approval, a new atendimento
        /// is created for the consumer client and opened in a tab.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Atendimento", ShowMask = true)]
        public void menuDuplicarAtendimento_Click(bool result)
        {
            try
            {
                if (!result) return;
                if (GridConsulta.GetSelectedCount < 1) throw new Exception("É necessário selecionar um linha do grid!");
                if (GridConsulta.GetSelectedCount > 1) throw new Exception("É necessário selecionar apenas uma linha do grid!");

                hiddenLiberacaoOperacao.SetValueCall(OPERACAO_DUPLICAR_ATENDIMENTO);

                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception x)
            {
                ControlUtils.ShowNotificationError(x);
            }
        }

        #endregion

        /// <summary>
        /// Reattaches every event handler on each request, because each request builds a new page
        /// object. It relies on OnInit having already created OperacaoLiberacaoControl and the item
        /// grids.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            #region OperacaoLiberacaoControl

            // The approval control calls VerificarLiberacoes to collect required approvals and
            // LiberacaoAceita once they are granted. Both read hiddenLiberacaoOperacao.
            OperacaoLiberacaoControl.LiberacaoAceita += LiberacaoAceita;
            OperacaoLiberacaoControl.VerificarLiberacoes += VerificarLiberacoes;
            OperacaoLiberacaoControl.HiddenLiberacaoKey = hiddenLiberacaoKeys;
            OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = hiddenLiberacaoPreFilters;

            #endregion

            DAV = new DavVO();

            Master.Title = "DAVs (Orçamento)";
            GridConsulta.Master = Master.Master;
            GridConsulta.PrepareGrid += new Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(GridConsultaPrepareGrid);
            GridConsulta.PrepareGridFilters += GridConsultaPrepareGridFilters;
            GridConsulta.GridPanel.HiddenPreFilters = this.HiddenPreFilters;
            // The client script that runs before the selection request blocks the screen and
            // empties both item stores, so items from the previous row never stay visible. The
            // script that runs afterwards unblocks the screen.
            GridConsulta.GridPanel.ConfigMultiSelectionSelectionChange(
                GridConsulta.GridPanel.RowSelecionModel,
                GridConsulta_RowSelect,
                "blockScreen();" + ExtHelper.StoreRemoveAll(this.UcGridAtendimentoItens.StorePrimary) + ExtHelper.StoreRemoveAll(this.UcGridServicoItens.StorePrimary),
                "unblockScreen();"
            );

            // Supplies the selected DAV's Operacao to the consultation control through
            // GetOperacaoVO.
            GridConsulta.GetOperacaoVO += GetOperacaoVO;

            lblTitulo.Text = "DAVs (Orçamento)";

            // The product grid gets its columns from GridAtendimentoItens_PrepareGrid and its
            // filter from UcGridAtendimentoItens_AlterCriteria, which restricts it to the stored
            // atendimento.
            UcGridAtendimentoItens.PrepareGrid += GridAtendimentoItens_PrepareGrid;
            UcGridAtendimentoItens.HiddenPreFilters = GridAtendimentoItensHiddenPreFilters;
            UcGridAtendimentoItens.AlterCriteria += UcGridAtendimentoItens_AlterCriteria;

            //Sobreescrevo esses 2 para generalizar o class AutoComplete do filtro.
            UcGridAtendimentoItens.HasPageId = false;
            UcGridAtendimentoItens.HasPagination = false;

            UcGridServicoItens.PrepareGrid += GridServicoItens_PrepareGrid;
            UcGridServicoItens.HiddenPreFilters = GridServicoItensHiddenPreFilters;
            UcGridServicoItens.AlterCriteria += UcGridServicoItens_AlterCriteria;

            //Sobreescrevo esses 2 para generalizar o class AutoComplete do filtro.
            UcGridServicoItens.HasPageId = false;
            UcGridServicoItens.HasPagination = false;

            // The service tab is hidden only on the first load. On later requests its visibility
            // stays as GridConsulta_RowSelect last set it.
            if (!IsPostBack)
            {
                TabPanelGridInfo.HideTabStripItem(this.PnlServicoItem);
            }
        }

        #region Actions
        /// <summary>
        /// Returns the selected DAV's Operacao, loading only its Id and Empresa.Id. If the
        /// selection is not exactly one row or no DAV is found, it shows the error and returns
        /// null.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            try
            {
                if (GridConsulta.GetSelectedCount != 1) throw new Exception("É necessário selecionar apenas um DAV.");

                DavVO selectedDav = new DavVO();
                DavVO selectedDavToPrint = GetDavSelecionado(ExpressionList.New(() => selectedDav.Operacao.Id, () => selectedDav.Operacao.Empresa.Id));
                if (selectedDavToPrint == null) throw new Exception("É necessário selecionar um DAV.");

                return selectedDavToPrint.Operacao;
            }
            catch (Exception x)
            {
                ControlUtils.ShowApplicationError(x.Message);
                return null;
            }
        }

        /// <summary>
        /// Completes a cancellation after the reason dialog. It re-reads the DAV and checks the
        /// selection and the Pendente state again. It then marks both the DAV and its atendimento
        /// as Cancelado, with the same user, inside one transaction. Selection and state errors are
        /// thrown to the caller. Failures inside the transaction are rolled back and reported with
        /// a generic message.
        /// </summary>
        private void FinalizarCancelar(TipoOperacaoDesistenciaMotivoEnum tipoOperacaoDesistenciaMotivo)
        {
            if (GridConsulta.GetSelectedCount != 1) throw new Exception("É necessário selecionar apenas um DAV.");

            DavVO selectedDav = new DavVO();
            DavVO dav = GetDavSelecionado(ExpressionList.New(() => selectedDav.Id, () => selectedDav.Empresa.Id, () => selectedDav.Estado, () => selectedDav.Atendimento.Id, () => selectedDav.Atendimento.Empresa.Id, () => selectedDav.Atendimento.Cliente.Id, () => selectedDav.Atendimento.Vendedor.Id));

            if (dav != null)
            {
                if (dav.Estado != DAVEstadoEnum.Pendente) throw new Exception("Este DAV não pode ser cancelado. Apenas DAVs pendentes podem ser cancelados.");
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        dav.Estado = DAVEstadoEnum.Cancelado;
                        dav.DataHoraCancelamento = DateTime.Now;
                        dav.UsuarioCancelamento = usuario;
                        // Passing property expressions to Save limits the write to those three
                        // fields. The other fields of this partially loaded DAV are not written.
                        em.Save(dav, () => dav.Estado, () => dav.DataHoraCancelamento, () => dav.UsuarioCancelamento);

                        // The atendimento object comes from the same partial load, with Id,
                        // company, client and vendedor keys. Only its three cancellation fields
                        // are saved.
                        AtendimentoVO atendimento = dav.Atendimento;
                        atendimento.Estado = AtendimentoEstadoEnum.Cancelado;
                        atendimento.DataHoraCancelamento = DateTime.Now;
                        atendimento.UsuarioCancelamento = usuario;
                        em.Save(atendimento, () => atendimento.Estado, () => atendimento.DataHoraCancelamento, () => atendimento.UsuarioCancelamento);

                        // The commit happens before the success message and the reload, so the
                        // reloaded grid already shows the Cancelado state.
                        em.CommitTransaction();

                        ControlUtils.ShowMessageBox("DAV cancelado com sucesso.", null);
                        GridConsulta.ReloadGrid();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        ControlUtils.ShowMessageBox("Erro ao cancelar DAV.", null);
                    }
                }
            }
            else throw new Exception("É necessário selecionar um DAV.");
        }

        /// <summary>
        /// Only notifies the user and reloads the grid. This page writes nothing for a
        /// justification.
        /// </summary>
        private void FinalizarJustificar(TipoOperacaoDesistenciaMotivoEnum tipoOperacaoDesistenciaMotivo)
        {
            ControlUtils.ShowNotification("DAV Justificada com sucesso");
            GridConsulta.ReloadGrid();
        }

        private void FinalizarAtendimentoSituacao()
        {
            ControlUtils.ShowNotification("Situação Definida com sucesso");
            GridConsulta.ReloadGrid();
        }

        /// <summary>
        /// Creates the pre-venda once approvals are accepted; only LiberacaoAceita calls it. The
        /// transaction opens before the checks, so any failure rolls back and is rethrown for
        /// LiberacaoAceita to display.
        /// </summary>
        private void FinalizarGerarPrevenda()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    if (GridConsulta.GetSelectedCount != 1) throw new Exception("É necessário selecionar apenas um DAV.");

                    DavVO selectedDav = new DavVO();
                    DavVO dav = GetDavSelecionado(ExpressionList.New(() => selectedDav.Id, () => selectedDav.Empresa.Id, () => selectedDav.Atendimento.Id, () => selectedDav.Atendimento.Empresa.Id, () => selectedDav.Atendimento.Tipo, () => selectedDav.PreVendaGerada.Id, () => selectedDav.PreVendaGerada.Empresa.Id, () => selectedDav.Estado));

                    if (dav != null)
                    {
                        UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

                        // A DAV already linked to a pre-venda, or one not in the Pendente state,
                        // is rejected before anything is generated.
                        if (dav.PreVendaGerada != null) throw new Exception("DAV já foi concluído em Pré-Venda.");
                        if (dav.Estado != DAVEstadoEnum.Pendente) throw new Exception("Apenas DAVs pendentes podem ser concluídos em Pré-Venda.");

                        // Rejects an atendimento whose item quantity sum is zero. For example, a
                        // DAV whose items were all removed returns 0 and produces the "sem
                        // produtos válidos" error.
                        decimal qtdTotal = AtendimentoBusiness.GetCountQuantidadeItems(dav.Atendimento);
                        if (qtdTotal == 0) throw new Exception("Não é possível gerar uma pré-venda sem produtos válidos.");

                        // The new pre-venda is linked to the DAV, and the DAV moves to
                        // ConcluidoPreVenda. Together with the check above, this prevents
                        // generating a second pre-venda from the same DAV.
                        PreVendaVO preVenda = PreVendaBusiness.GerarPreVenda(usuario, dav.Atendimento);
                        dav.PreVendaGerada = preVenda;
                        dav.Estado = DAVEstadoEnum.ConcluidoPreVenda;
                        em.Save(dav, () => dav.PreVendaGerada, () => dav.Estado);

                        em.CommitTransaction();

                        GridConsulta.ReloadGrid();
                        ControlUtils.ShowMessageBox("DAV concluído em pré-venda com sucesso.", null);
                    }
                    else throw new Exception("É necessário selecionar um DAV.");
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Handles the approval control's PreencherDadosLiberacao event. Every approval request
        /// raised from this page gets the same observation text, whatever the operation.
        /// </summary>
        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            operacaoLiberacao.Observacao = "Operação sobre Atendimento com Desconto";
        }

        #endregion

        #region Services

        /// <summary>
        /// Opens the DAV print page in a tab of the consultation grid's tab panel. The encrypted
        /// key is passed as the DavPrimaryKey query parameter. Errors are shown in a message box.
        /// </summary>
        private void Imprimir(string vendaOperacaoPrimaryKeyEncrypt)
        {
            try
            {
                string urlFastReport = "~/Operacoes/Impressoes/Atendimento/FrmDavImpressoes.aspx";
                QueryStringArray querieParams = QueryStringArray.New(
                    QueryString.New("DavPrimaryKey", vendaOperacaoPrimaryKeyEncrypt));

                #region Imprimir FastReport

                string tabPanelID = GridConsulta.TabPanel.ClientID;
                WMImpressoes.AbrirPaginaImpressoes(this.Page, "Impressões de DAV", tabPanelID, urlFastReport, querieParams, true, false);

                #endregion
            }
            catch (Exception x)
            {
                ControlUtils.ShowMessageBox(x.Message, null);
            }
        }

        #endregion

        #region Grid Operation

        /// <summary>
        /// Builds the list of supervisor approvals for the stored operation code. It loads the
        /// atendimento's discount fields, net total and date for the selected DAV. Both clone
        /// operations request the DuplicarAtendimento approval. Retornar asks for approval unless
        /// the company preference waives it. Gerar pré-venda, when the stock-check preference is
        /// on, adds one approval for each item without stock.
        /// </summary>
        private void VerificarLiberacoes()
        {
            EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);

            DavVO selectedDav = new DavVO();
            DavVO dav = GetDavSelecionado(ExpressionList.New(() => selectedDav.Atendimento.Id, () => selectedDav.Atendimento.Empresa.Id, () => selectedDav.Atendimento.DescontoValor, () => selectedDav.Atendimento.DescontoProdutoValor, () => selectedDav.Atendimento.ValorTotalLiquido, () => selectedDav.Atendimento.DataHora));

            // A null or empty code skips every operation-specific approval, leaving only the
            // discount check below.
            if (hiddenLiberacaoOperacao.StatelessValue != null && !StringUtils.IsEmpty(hiddenLiberacaoOperacao.StatelessValue.ToString()))
            {
                if (hiddenLiberacaoOperacao.StatelessValue.ToString() == OPERACAO_DUPLICAR_DAV)
                {
                    this.OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.DuplicarAtendimento(dav.Atendimento));
                }
                else if (hiddenLiberacaoOperacao.StatelessValue.ToString() == OPERACAO_RETORNAR_DAV)
                {
                    if (!PreferenciaEmpresaAtendimentoBusiness.IsNaoPedirSupervisorRetornoDav(empresa))
                    {
                        this.OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.RetornarAtendimento(dav.Atendimento));
                    }
                }
                else if (hiddenLiberacaoOperacao.StatelessValue.ToString() == OPERACAO_DUPLICAR_ATENDIMENTO)
                {
                    this.OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.DuplicarAtendimento(dav.Atendimento));
                }
                else if (hiddenLiberacaoOperacao.StatelessValue.ToString() == OPERACAO_GERAR_PREVENDA)
                {
                    if (PreferenciaEmpresaAtendimentoBusiness.IsVerificarEstoqueAntesPreVenda(empresa))
                    {
                        // A null result from ValidaEstoquePreVenda adds no stock approvals. Each
                        // returned entry passes its item and the product's current stock to the
                        // approval.
                        HashSet<ValidaAtendimentoItemsEstoqueArgs> ProdutosSemEstoque = AtendimentoUtils.ValidaEstoquePreVenda(dav.Atendimento);
                        if (ProdutosSemEstoque != null)
                        {
                            foreach (ValidaAtendimentoItemsEstoqueArgs item in ProdutosSemEstoque)
                            {
                                this.OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.GerarPreVendaComProdutosSemEstoque(dav.Atendimento, item.AtendimentoItem, item.ProdutoConsultaVW.EstoqueAtual));
                            }
                        }
                    }
                }
            }

            // Added for any operation whenever the atendimento's total discount is above zero. For
            // example, a pre-venda with a 5,00 discount and two items without stock requests three
            // approvals in total.
            if (dav != null)
            {
                if (dav.Atendimento.DescontoValorTotal > 0)
                {
                    this.OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.OperacaoSobreAtendimentoComDesconto(dav.Atendimento, "Retornar DAV"));
                }
            }
        }

        /// <summary>
        /// Runs the stored operation after the approvals are accepted. It re-reads the selected DAV
        /// with its state, keys, client, vendedor and type, then dispatches on the code. Errors are
        /// shown in a message box. The code is cleared after both success and failure, so a later
        /// verification never reuses it.
        /// </summary>
        private void LiberacaoAceita()
        {
            try
            {
                if (GridConsulta.GetSelectedCount < 1) throw new Exception("É necessário selecionar um linha do grid!");
                if (GridConsulta.GetSelectedCount > 1) throw new Exception("É necessário selecionar apenas uma linha do grid!");

                DavVO selectedDav = new DavVO();
                DavVO dav = GetDavSelecionado(ExpressionList.New(() => selectedDav.Id, () => selectedDav.Empresa.Id, () => selectedDav.Estado, () => selectedDav.Atendimento.Id, () => selectedDav.Atendimento.Empresa.Id, () => selectedDav.Atendimento.Cliente.Id, () => selectedDav.Atendimento.Vendedor.Id, () => selectedDav.Atendimento.Tipo));

                UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
                EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);

                if (hiddenLiberacaoOperacao.StatelessValue.ToString() == OPERACAO_DUPLICAR_DAV)
                {
                    DAVBusiness.DuplicarDAV(dav, usuario, empresa);
                    ControlUtils.ShowMessageBox("DAV clonada com sucesso.", null);
                }
                else if (hiddenLiberacaoOperacao.StatelessValue.ToString() == OPERACAO_RETORNAR_DAV)
                {
                    // Returning is the only operation here that checks the DAV state. The clone
                    // operations accept a DAV in any state.
                    if (dav.Estado != DAVEstadoEnum.Pendente) throw new Exception("Esta DAV não está pendente pa'ra ser retornada.");

                    DAVBusiness.RetornarDAV(dav, usuario, empresa);
                    ControlUtils.ShowMessageBox("DAV retornada com sucesso.", null);
                }
                else if (hiddenLiberacaoOperacao.StatelessValue.ToString() == OPERACAO_DUPLICAR_ATENDIMENTO)
                {
                    // The cloned atendimento is created for the company's general consumer client
                    // and the original vendedor. Without a configured consumer client, the
                    // operation stops with an error.
                    ClienteVW clienteConsumidorGeral = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(empresa);
                    if (clienteConsumidorGeral == null) throw new Exception("É necessário configurar um Cliente Consumidor para iniciar atendimentos.");

                    AtendimentoVO atendimento = AtendimentoBusiness.DuplicarAtendimento(empresa, usuario, clienteConsumidorGeral, dav.Atendimento.Vendedor, dav.Atendimento, false);

                    // The new atendimento opens in the main tab. AbrirAtendimento throws if it is
                    // not Aberto, and that error is shown by the catch below.
                    AbrirAtendimento(atendimento);
                }
                else if (hiddenLiberacaoOperacao.StatelessValue.ToString() == OPERACAO_GERAR_PREVENDA)
                {
                    FinalizarGerarPrevenda();
                }

                // Reloads after any branch, including an unknown or empty code, which changes
                // nothing else.
                GridConsulta.ReloadGrid();
            }
            catch (Exception x)
            {
                ControlUtils.ShowMessageBox(x);
            }

            // Outside the try block, so the operation code is reset even when the operation
            // failed.
            hiddenLiberacaoOperacao.SetValueCall(string.Empty);
        }

        /// <summary>
        /// Opens an atendimento in the main tab through addOnTabPrincipalById. It requires a
        /// non-null atendimento in the Aberto state. The URL is made absolute from the current
        /// request's scheme and authority plus the resolved path of FrmAtendimentoBalcao.aspx. The
        /// operation type defaults to Editar and is written with EnumUtils.GetValueAsString.
        /// </summary>
        public void AbrirAtendimento(AtendimentoVO atendimento, OperacaoTipoEnum operacaoTipo = OperacaoTipoEnum.Editar)
        {
            if (atendimento == null) throw new Exception("É necessário selecionar um atendimento.");
            if (atendimento.Estado != AtendimentoEstadoEnum.Aberto) throw new Exception("O atendimento não esta aberto.");

            var baseUrl = this.Page.Request.Url.Scheme + "://" + this.Page.Request.Url.Authority + this.ResolveUrl("~/Operacoes/Atendimento/FrmAtendimentoBalcao.aspx");
            // Placeholders: {0} is the grid tab panel's client id, passed as TabId. {1} is the
            // atendimento Id, used in the tab id and the title. {2} and {3} are the vendedor and
            // atendimento keys. {5} is the operation type. {6} is the absolute URL.
            string command = string.Format("addOnTabPrincipalById('atendimento:{1}', 'Atendimento - {1}', '{6}', true, false, {{ TabId : '{0}', VendedorKeys:'{2}', AtendimentoKeys:'{3}', LblStatusId:'{4}', OperacaoTipo : '{5}' }});", GridConsulta.TabPanel.ClientID, atendimento.Id, atendimento.Vendedor.PrimaryKey, atendimento.PrimaryKey, "", EnumUtils.GetValueAsString(operacaoTipo), baseUrl);
            ControlUtils.Call(command);
        }

        /// <summary>
        /// Loads the selected row's DAV in two steps. First it reads only Id and Empresa.Id of the
        /// selected row as a DavVW. Then it fetches the DavVO matching both keys, with only the
        /// fields in expressionList, which default to Id, Empresa.Id and Estado. Callers check the
        /// selection count first and handle a null result themselves.
        /// </summary>
        private DavVO GetDavSelecionado(ICollection<Expression<Func<object>>> expressionList = null)
        {
            DavVO selectedDav = new DavVO();
            DavVW selectedDavW = new DavVW();
            selectedDavW = GridConsulta.GetSelectedEntity<DavVW>(ExpressionList.New(
                () => selectedDavW.Id, () => selectedDavW.Empresa.Id
            ));
            if (expressionList == null) expressionList = ExpressionList.New(() => selectedDav.Id, () => selectedDav.Empresa.Id, () => selectedDav.Estado);
            DavVO dav = EntityUtils.GetEntityByCriteria(selectedDav, expressionList, DetachedCriteria.New(() => selectedDav.Id == selectedDavW.Id, () => selectedDav.Empresa.Id == selectedDavW.Empresa.Id));

            return dav;
        }

        #endregion

        #region GridFilters

        /// <summary>
        /// Defines the consultation filters over DavVW. Entrega filters appear only with the
        /// "Entrega" module, and the sales channel and situation filters only with "CRM". The last
        /// call limits the grid by the user's companies.
        /// </summary>
        private void GridConsultaPrepareGridFilters()
        {
            DavVW dav = new DavVW();

            EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);

            GridConsulta.GridPanel.InitFilters(dav, false, false, false);
            GridConsulta.GridPanel.AddFilter(() => dav.Empresa, "Empresa", true, null, "Empresa", false);
            GridConsulta.GridPanel.AddFilter(() => dav.Id, "Atendimento");
            GridConsulta.GridPanel.AddFilter(() => dav.Atendimento.Vendedor, "Vendedor");
            GridConsulta.GridPanel.AddFilter(() => dav.Atendimento.Cliente, "Cliente");
            GridConsulta.GridPanel.AddFilter(() => dav.Atendimento.Cliente.Pessoa.NomeRazao, "Nome/Razão");
            GridConsulta.GridPanel.AddFilter(() => dav.Atendimento.Comprador, "Comprador");

            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("Entrega"))
            {
                GridConsulta.GridPanel.AddFilterExtra(() => dav.Atendimento.Entregador, "Entregador");
                GridConsulta.GridPanel.AddFilterExtra(() => dav.Atendimento.Veiculo, "Veículo");
                GridConsulta.GridPanel.AddFilterExtra(() => dav.HasEntrega, "Entrega?", false);
            }

            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("CRM"))
            {
                GridConsulta.GridPanel.AddFilterExtra(() => dav.Atendimento.CanalVenda, "Canal de Venda");
            }

            // The date filter uses the MoreEqualLess operator on the atendimento's DataHora.
            GridConsulta.GridPanel.AddFilter(() => dav.Atendimento.DataHora, OperatorEnum.MoreEqualLess, "Data", false);
            // The Estado filter is given a preset value list containing
            // PreVendaEstadoEnum.Pendente.
            GridConsulta.GridPanel.AddFilter(() => dav.Estado, "Estado", false, new object[] { PreVendaEstadoEnum.Pendente });
            GridConsulta.GridPanel.AddFilterExtra(() => dav.Atendimento.Tipo, "Tipo");

            if (Repository.ModulosPorEmpresa[PageUtils.GetEmpresaLogada(Page).PrimaryKey].Contains("CRM"))
            {
                GridConsulta.GridPanel.AddFilterExtra(() => dav.Atendimento.AtendimentoSituacaoLog.AtendimentoSituacao, "Situação");
                GridConsulta.GridPanel.AddFilterExtra(() => dav.Atendimento.AtendimentoSituacaoLog.Observacao, "Situação Obs");
            }

            //Controle LOJA por Usuario
            EmpresaUtils.ControleGridUsuarioPorEmpresa(this.GridConsulta.GridPanel);
        }

        /// <summary>
        /// Configures the consultation grid: rows ordered by DAV Id, highest first, with pagination
        /// and multi-selection. The selection-change script here also calls the client-side
        /// GridConsultaRowDeselect(). The grid then gets icon columns, main columns and extra
        /// columns, with the Entrega and CRM columns depending on the company's modules.
        /// </summary>
        private void GridConsultaPrepareGrid(ConsultaEventArgs args)
        {
            DavVW dav = new DavVW();

            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(()=> dav.Id);

            args.GridPanel.HasPagination = true;
            args.GridPanel.SetMultiSelection(null, null, null);
            args.GridPanel.SetMultiSelectionSelectionChange(
                GridConsulta_RowSelect,
                "blockScreen();" + ExtHelper.StoreRemoveAll(this.UcGridAtendimentoItens.StorePrimary) + ExtHelper.StoreRemoveAll(this.UcGridServicoItens.StorePrimary) + "GridConsultaRowDeselect();",
                "unblockScreen();"
            );

            #region Icones

            // The camera icon appears only when the DAV has a first attachment, meaning
            // PrimeiroAnexo is not null. Otherwise the cell is empty.
            ControlUtils.AddColumn(
                configure: args.GridPanel.SearchConfig,
                expression: () => dav.PrimeiroAnexo,
                columnMetaData: new ColumnMetaData
                {
                    Sortable = false,
                    Header = "",
                    ConfigLabel = "Anexos",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalRenderer(
                        trueRenderer: new ImageRenderer() { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() },
                        falseRenderer: new EmptyRenderer(),
                        conditionDelegate: x => x != null
                    )
                }
            );

            EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);

            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("Entrega"))
            {
                // The delivery icon appears when HasEntrega is true. Otherwise a blank image
                // renders, keeping the cell the same width.
                ControlUtils.AddColumn(
                    configure: args.GridPanel.SearchConfig,
                    expression: () => dav.HasEntrega,
                    columnMetaData: new ColumnMetaData
                    {
                        Sortable = true,
                        Header = "",
                        ConfigLabel = "Entrega?",
                        Fixed = true,
                        Width = 25,
                        Renderer = new ConditionalRenderer(
                            trueRenderer: new ImageRenderer() { ImageClass = "css-class-icon-DeliveryGrid", Renderer = new EmptyRenderer() },
                            falseRenderer: new ImageRenderer() { Renderer = new EmptyRenderer() },
                            conditionDelegate: x => (Boolean)x
                        )
                    }
                );
            }

            // The justification icon appears when the atendimento has a cancellation
            // justification. The raw tooltipService config names the DesistenciaMotivoDav service
            // for the column's tooltip.
            ControlUtils.AddColumn(
                configure: args.GridPanel.SearchConfig,
                expression: () => dav.Atendimento.JustificativaCancelamento,
                columnMetaData: new ColumnMetaData
                {
                    Sortable = false,
                    Header = "",
                    ConfigLabel = "Just. Cancelamento",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalRenderer(
                        trueRenderer: new ImageRenderer() { ImageClass = "css-class-icon-justificar", Renderer = new EmptyRenderer() },
                        falseRenderer: new EmptyRenderer(),
                        conditionDelegate: x => x != null
                    ),
                    CustomConfig = new List<ConfigItem>
                    {
                        new ConfigItem("tooltipService", "DesistenciaMotivoDav", ParameterMode.Raw)
                    }
                }
            );

            #endregion

            #region Colunas

            // Identifier columns use IntegerRenderer and centred alignment. The Estado column uses
            // EnumRenderer to show the enum value.
            ControlUtils.AddColumn(
                configure: args.GridPanel.SearchConfig, 
                expression: () => dav.Empresa.Id, 
                columnMetaData: new ColumnMetaData { Alignment = Alignment.Center, Header = "Empresa", Width = 100, Renderer = new IntegerRenderer() }
            );

            ControlUtils.AddColumn(
                configure: args.GridPanel.SearchConfig, 
                expression: () => dav.Id, 
                columnMetaData: new ColumnMetaData {Alignment = Alignment.Center, Header = "DAV", Width = 100, Renderer = new IntegerRenderer() }
            );

            ControlUtils.AddColumn(
                configure: args.GridPanel.SearchConfig, 
                expression: () => dav.Atendimento.Id, 
                columnMetaData: new ColumnMetaData {Alignment = Alignment.Center, Header = "Atendimento", Width = 100, Renderer = new IntegerRenderer() }
            );

            ControlUtils.AddColumn(
                configure: args.GridPanel.SearchConfig,
                expression: () => dav.Estado,
                columnMetaData: new ColumnMetaData { Header = "Estado", Width = 100, Renderer = new EnumRenderer() }
            );

            ControlUtils.AddColumn(
                configure: args.GridPanel.SearchConfig,
                expression: () => dav.Atendimento.Cliente.Id,
                columnMetaData: new ColumnMetaData { Alignment = Alignment.Center, Width = 100, Header = "Cliente", Renderer = new IntegerRenderer() }
            );

            // AddColumnExtra columns are registered separately from the main columns added with
            // AddColumn.
            ControlUtils.AddColumnExtra(
                configure: args.GridPanel.SearchConfig,
                expression: () => dav.Atendimento.Comprador,
                columnMetaData: new ColumnMetaData { Alignment = Alignment.Left, Width = 200, Header = "Comprador", Renderer = new TextRenderer() }
            );

            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("CRM"))
            {
                ControlUtils.AddColumnExtra(
                    configure: args.GridPanel.SearchConfig,
                    expression: () => dav.Atendimento.CanalVenda.Descricao,
                    columnMetaData: new ColumnMetaData { Width = 150, Header = "Canal Venda", Renderer = new TextRenderer() }
                );
            }

            ControlUtils.AddColumn(
                configure: args.GridPanel.SearchConfig, 
                expression: () => dav.Atendimento.Cliente.Pessoa.NomeRazao, 
                columnMetaData: new ColumnMetaData { Alignment = Alignment.Left, Width = 300, Header = "Nome", Renderer = new TextRenderer() }
            );

            ControlUtils.AddColumn(
                configure: args.GridPanel.SearchConfig, 
                expression: () => dav.Atendimento.DataHora, 
                columnMetaData: new ColumnMetaData { Alignment = Alignment.Center, Header = "Data", Width = 100, Renderer = new DateRenderer() }
            );

            ControlUtils.AddColumn(
                configure: args.GridPanel.SearchConfig, 
                expression: () => dav.Atendimento.Hora, 
                columnMetaData: new ColumnMetaData { Alignment = Alignment.Center, Header = "Hora", Width = 100, Renderer = new TimeRenderer() }
            );

            ControlUtils.AddColumn(
                configure: args.GridPanel.SearchConfig, 
                expression: () => dav.Atendimento.ValorTotalLiquido, 
                columnMetaData: new ColumnMetaData { Alignment = Alignment.Center, Header = "Valor", Width = 120, Renderer = new DoubleRenderer() }
            );

            ControlUtils.AddColumnExtra(
                configure: args.GridPanel.SearchConfig, 
                expression: () => dav.Atendimento.Tipo, 
                columnMetaData: new ColumnMetaData { Alignment = Alignment.Center, Header = "Tipo", Width = 100, Renderer = new EnumRenderer() }
            );

            ControlUtils.AddColumnExtra(
                configure: args.GridPanel.SearchConfig,
                expression: () => dav.Atendimento.Vendedor.Id,
                columnMetaData: new ColumnMetaData { Alignment = Alignment.Center, Width = 100, Header = "Vendedor", Renderer = new IntegerRenderer() }
            );

            ControlUtils.AddColumnExtra(
                configure: args.GridPanel.SearchConfig,
                expression: () => dav.Atendimento.Vendedor.PessoaFisica.Pessoa.NomeRazao,
                columnMetaData: new ColumnMetaData { Alignment = Alignment.Left, Width = 300, Header = "Nome", Renderer = new TextRenderer() }
            );

            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("CRM"))
            {
                ControlUtils.AddColumnExtra(
                    configure: args.GridPanel.SearchConfig,
                    expression: () => dav.Atendimento.AtendimentoSituacaoLog.AtendimentoSituacao,
                    columnMetaData: new ColumnMetaData { Header = "Situação", Width = 120, Renderer = new SituacaoRenderer() }
                );

                ControlUtils.AddColumnExtra(
                    configure: args.GridPanel.SearchConfig,
                    expression: () => dav.Atendimento.AtendimentoSituacaoLog.Observacao,
                    columnMetaData: new ColumnMetaData { Header = "Observação", Width = 300, Renderer = new TextRenderer() }
                );
            }
            // Situation description and colours are fetched for every row even though no column
            // here displays them directly, and they are loaded whether or not CRM is enabled.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => dav.Atendimento.AtendimentoSituacaoLog.AtendimentoSituacao.Descricao);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => dav.Atendimento.AtendimentoSituacaoLog.AtendimentoSituacao.CorHex);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => dav.Atendimento.AtendimentoSituacaoLog.AtendimentoSituacao.CorFontHex);

            #endregion

            // EntityInstance is the same DavVW instance that every expression above refers to, and
            // its runtime type becomes the grid's EntityType.
            args.GridPanel.SearchConfig.EntityInstance = dav;
            args.GridPanel.EntityType = dav.GetType();
        }

        #endregion
        #region Sul Events

        /// <summary>
        /// Refreshes the south panel and totals, but only when exactly one row is selected. With
        /// several rows selected it returns early, so the item stores stay emptied by the client
        /// script and the totals keep their last values. The DAV is loaded from the selected row's
        /// RecordID keys.
        /// </summary>
        private void GridConsulta_RowSelect(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = GridConsulta.GridPanel.RowSelecionModel;

                if (sm.SelectedRows.Count != 1) return;

                DavVO dav = new DavVO();
                dav = EntityUtils.GetEntityByCriteria(dav, ExpressionList.New(() => dav.Atendimento.Id, () => dav.Atendimento.Empresa.Id, () => dav.Atendimento.Tipo), DetachedCriteria.NewFromKeys(dav, (sm.SelectedRows.First()).RecordID));

                this.CalculaFaturamento(dav);

                // The key must be stored before the item grids reload, because their AlterCriteria
                // read it to build the item filter.
                AtendimentoSelecionadoHiddenField.SetValueCall(dav.Atendimento.PrimaryKey);
                // OrdemServico atendimentos show the Serviços tab and reload its grid. Any other
                // type hides the tab. The product grid reloads in both cases.
                if (dav.Atendimento.Tipo == AtendimentoTipoEnum.OrdemServico)
                {
                    TabPanelGridInfo.UnhideTabStripItem(this.PnlServicoItem);
                    UcGridServicoItens.ReloadSync();
                }
                else
                {
                    TabPanelGridInfo.HideTabStripItem(this.PnlServicoItem);
                }
                UcGridAtendimentoItens.ReloadSync();
            }
            catch (Exception x)
            {
                ControlUtils.ShowApplicationError(x.Message);
            }
        }

        #endregion

        #region Infos

        /// <summary>
        /// Fills the six labels from the atendimento's recorded payment totals. Prazo adds boleto
        /// and duplicata, and Crédito adds crédito and vale. For example, boleto 100,00 plus
        /// duplicata 50,00 shows Prazo 150,00.
        /// </summary>
        private void CalculaFaturamento(DavVO dav)
        {
            decimal dinheiro = AtendimentoFaturamentoBusiness.GetTotalLancadoDinheiro(dav.Atendimento);
            decimal cartao = AtendimentoFaturamentoBusiness.GetTotalLancadoCartao(dav.Atendimento);
            decimal prazo = AtendimentoFaturamentoBusiness.GetTotalLancadoBoleto(dav.Atendimento) + AtendimentoFaturamentoBusiness.GetTotalLancadoDuplicata(dav.Atendimento);
            decimal cheque = AtendimentoFaturamentoBusiness.GetTotalLancadoCheque(dav.Atendimento);
            decimal credito = AtendimentoFaturamentoBusiness.GetTotalLancadoCredito(dav.Atendimento) + AtendimentoFaturamentoBusiness.GetTotalLancadoVale(dav.Atendimento);
            decimal pix = AtendimentoFaturamentoBusiness.GetTotalLancadoPix(dav.Atendimento);

            LblDinheiro.SetTextValue(dinheiro);
            LblCartao.SetTextValue(cartao);
            LblPrazo.SetTextValue(prazo);
            LblCheque.SetTextValue(cheque);
            LblCredito.SetTextValue(credito);
            LblPix.SetTextValue(pix);
        }

        #endregion

        #region UcGridAtendimentoItens
        /// <summary>
        /// Restricts the product grid to valid items of the stored atendimento when exactly one
        /// consultation row is selected. Otherwise it clears the stored key and adds an Id == -1
        /// condition, which keeps the grid empty.
        /// </summary>
        private void UcGridAtendimentoItens_AlterCriteria(IEntityManager em, DetachedCriteria criteria, PaginationConfig paginationConfig)
        {
            var entity = new AtendimentoItemVO();

            RowSelectionModel sm = GridConsulta.GridPanel.SelectionModel.Primary as RowSelectionModel;
            if (sm.SelectedRows.Count == 1 && this.AtendimentoSelecionadoHiddenField.StatelessValue != null && !StringUtils.IsEmpty(this.AtendimentoSelecionadoHiddenField.StatelessValue.ToString()))
            {
                var atendimento = new AtendimentoVO();
                // SetPrimaryKey fills the Id and Empresa.Id used in the two key conditions below
                // from the stored key string.
                atendimento.SetPrimaryKey(this.AtendimentoSelecionadoHiddenField.StatelessValue.ToString());
                criteria.Conjunction.Add(() => entity.Estado == AtendimentoItemEstadoEnum.Valido, () => entity.Atendimento.Id == atendimento.Id, () => entity.Atendimento.Empresa.Id == atendimento.Empresa.Id);
            }
            else
            {
                this.AtendimentoSelecionadoHiddenField.SetValueCall("");
                criteria.Conjunction.Add(() => entity.Id == -1);
            }
        }
        /// <summary>
        /// Configures the product grid. AutoLoad is off, so it loads only when
        /// GridConsulta_RowSelect calls ReloadSync. Pagination and the footer are off, so all items
        /// of the atendimento show at once.
        /// </summary>
        private void GridAtendimentoItens_PrepareGrid(ConsultaEventArgs args)
        {
            AtendimentoItemVO entityInstance = new AtendimentoItemVO();
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Visible = false;
            
            EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);

            if (Repository.ModulosPorEmpresa[empresa.PrimaryKey].Contains("Entrega"))
            {
                // The delivery icon column appears only with the "Entrega" module: an icon when
                // IsEntrega is true, and a blank image otherwise.
                ControlUtils.AddColumn(
                    configure: args.GridPanel.SearchConfig,
                    expression: () => entityInstance.IsEntrega,
                    columnMetaData: new ColumnMetaData
                    {
                        Sortable = false,
                        Header = "",
                        Fixed = true,
                        Width = 25,
                        Renderer = new ConditionalRenderer(
                            trueRenderer: new ImageRenderer() { ImageClass = "css-class-icon-DeliveryGrid", Renderer = new EmptyRenderer() },
                            falseRenderer: new ImageRenderer() { Renderer = new EmptyRenderer() },
                            conditionDelegate: x => (Boolean)x
                        )
                    }
                );
            }

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id, new ColumnMetaData { Alignment = Alignment.Center, Header = "Embalagem", Width = 100, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Ean, new ColumnMetaData { Alignment = Alignment.Center, Header = "Ean", Width = 120, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Descricao, new ColumnMetaData { Header = "Descrição", Width = 200 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioBruto, new ColumnMetaData { Header = "Valor Un", Width = 100, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Center });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new ColumnMetaData { Header = "Qtd", Width = 100, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Center });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DescontoValorTotal, new ColumnMetaData { Header = "Desc(R$)", Width = 100, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Center });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalLiquido, new ColumnMetaData { Header = "Total", Width = 100, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Center });

            // Item discount fields are fetched with each row without having columns of their own.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.DescontoValor);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.DescontoProdutoValor);
        }
        #endregion

        #region UcGridServicoItens
        /// <summary>
        /// Same rule as the product grid, applied to valid service items. It reads the same
        /// atendimento key from AtendimentoSelecionadoHiddenField, and it also clears that key when
        /// the selection is not exactly one row.
        /// </summary>
        private void UcGridServicoItens_AlterCriteria(IEntityManager em, DetachedCriteria criteria, PaginationConfig paginationConfig)
        {
            var entity = new ServicoItemVO();

            RowSelectionModel sm = GridConsulta.GridPanel.SelectionModel.Primary as RowSelectionModel;
            if (sm.SelectedRows.Count == 1 && this.AtendimentoSelecionadoHiddenField.StatelessValue != null && !StringUtils.IsEmpty(this.AtendimentoSelecionadoHiddenField.StatelessValue.ToString()))
            {
                var atendimento = new AtendimentoVO();
                atendimento.SetPrimaryKey(this.AtendimentoSelecionadoHiddenField.StatelessValue.ToString());
                criteria.Conjunction.Add(() => entity.Estado == ServicoItemEstadoEnum.Valido, () => entity.Atendimento.Id == atendimento.Id, () => entity.Atendimento.Empresa.Id == atendimento.Empresa.Id);
            }
            else
            {
                this.AtendimentoSelecionadoHiddenField.SetValueCall("");
                criteria.Conjunction.Add(() => entity.Id == -1);
            }
        }
        /// <summary>
        /// Configures the service grid like the product grid, with no paging and no automatic load,
        /// but without a delivery column.
        /// </summary>
        private void GridServicoItens_PrepareGrid(ConsultaEventArgs args)
        {
            ServicoItemVO entityInstance = new ServicoItemVO();
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Visible = false;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Servico.Id, new ColumnMetaData {  Alignment = Alignment.Center, Header = "Serviço", Width = 100, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Servico.Descricao, new ColumnMetaData { Header = "Descrição", Width = 200 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioBruto, new ColumnMetaData { Header = "Valor Un", Width = 100, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Center });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new ColumnMetaData { Header = "Qtd", Width = 100, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Center });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DescontoValorTotal, new ColumnMetaData { Header = "Desc(R$)", Width = 100, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Center });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalLiquido, new ColumnMetaData { Header = "Total", Width = 100, Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Center });


            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.DescontoValor);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.DescontoProdutoValor);
        }
        #endregion

        /// <summary>
        /// Hides the inherited Master with a cast to WMGenericDefault. Page_Load relies on this
        /// type for Master.Title and Master.Master, and the cast throws InvalidCastException if the
        /// page uses a different master type.
        /// </summary>
        public WMGenericDefault Master
        {
            get
            {
                return (WMGenericDefault)base.Master;
            }
        }
    }
}
