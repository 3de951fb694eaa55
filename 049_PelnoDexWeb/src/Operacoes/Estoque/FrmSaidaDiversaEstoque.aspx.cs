/*
 * Runs a grid search page for miscellaneous stock exits (saídas diversas) and the actions a user
 * can take on the selected rows: include, edit, cancel, detail, print and generate an own invoice.
 * OnInit adds the action menu items. Page_Load wires the grid's preparation callbacks and the CFOP
 * window. Each menu handler reads the selected records and checks their Estado, then either opens
 * another page in a new tab or writes through an IEntityManager transaction. Cancel and invoice
 * generation are confirmed on the client first and then reach bool DirectMethods, which do nothing
 * on a false answer; editing and cancelling share one guard on the linked non-fiscal purchase.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Compra;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Reports;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Domain.Enums.Compra;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Enums;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using System.Data;
using System.Drawing;
using System.Text;
using System.Web;
using System.Web.Hosting;

namespace PelnoDex.Web.Operacoes.Estoque
{
    /// <summary>
    /// Keeps no data of its own between requests. Each handler reads the selected rows from the
    /// grid selection and reloads the entities from the database, and TabPanelId is filled again
    /// from the query string on every load.
    /// </summary>
    public class FrmSaidaDiversaEstoque : WPGenerica
    {
        /// <summary>
        /// Modal window holding the CFOP picker. menuGerarNFe_Click shows it only when the Tipo
        /// Saida has no RegraTributaria, and GerarNFe_Click hides it at its end.
        /// </summary>
        protected PWindow windowGerarNfe;
        /// <summary>
        /// Page_Load wires its click to GerarNFe_Click(object, DirectEventArgs), which calls the
        /// bool overload with false so that a chosen CFOP is required.
        /// </summary>
        protected PButton btnConfirmarWindow;
        /// <summary>
        /// Has no server handler; Page_Load gives it a client script that only hides
        /// windowGerarNfe.
        /// </summary>
        protected PButton btnCancelarWindow;
        /// <summary>
        /// CFOP lookup field. Page_Load sets its data column, description box, lookup page and
        /// trigger events on every request.
        /// </summary>
        protected PEntitySearchField txtCfop;
        protected PTextBox txtCfopDescricao;
        protected Ext.Net.BorderLayout layoutPrincipal1;
        protected PPanel PPanel1;
        /// <summary>
        /// Search control that owns the grid, the selection model and the tab panel used by every
        /// handler here; GetSelectedCount and GetSelectedEntity read from it.
        /// </summary>
        protected UcConsulta consulta;
        /// <summary>
        /// Hidden field that Page_Load hands to the grid as its pre-filter holder.
        /// </summary>
        protected PHidden HiddenPreFilters;

        /// <summary>
        /// Casts the page's master, so it throws InvalidCastException when the page runs under
        /// another master type. Page_Load passes its own Master to the search control, and
        /// ConsultaFrmLoad sets its Title.
        /// </summary>
        public WMGenericDefault Master
        {
            get
            {
                return (WMGenericDefault)Page.Master;
            }
        }
        
        /// <summary>
        /// Client id of the enclosing tab panel, taken from the TabId query value in Page_Load;
        /// menuImprimir_DirectClick prefixes it with parent. when handing it to PrintReportTab.
        /// </summary>
        public string TabPanelId { get; set; }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Runs in PreInit, so the locking grid view is set for this request before OnInit
            // builds the menu items and before Page_Load prepares the grid.
            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void OnInit(EventArgs e)
        {
            // The menu items are rebuilt on every request, postbacks included, so that a
            // DirectEvent raised by a click can find its server handler again.
            base.OnInit(e);

            // -------------------- Ações da consulta (menus) --------------------
            PMenuItem mnuIncluir = new PMenuItem();
            mnuIncluir.ID = "menuIncluir";
            mnuIncluir.Text = "Incluir";
            mnuIncluir.IconCls = "css-class-btnIncluir";
            // Incluir, Editar, Detalhar and Imprimir post straight to a server handler through
            // DirectEvents. Cancelar and Gerar NFe get a client confirm script instead.
            mnuIncluir.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.menuIncluir_DirectClick);
            consulta.AddMenuItemAcoes(mnuIncluir);

            PMenuItem mnuEditar = new PMenuItem();
            mnuEditar.ID = "btnEditar";
            mnuEditar.Text = "Editar";
            mnuEditar.IconCls = "css-class-btnEditar";
            mnuEditar.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.menuEditar_DirectClick);
            consulta.AddMenuItemAcoes(mnuEditar);

            PMenuItem mnuCancelar = new PMenuItem();
            mnuCancelar.ID = "btnCancelar";
            mnuCancelar.Text = "Cancelar";
            mnuCancelar.IconCls = "css-class-btnCancelar";
            // The click runs a client Yes/No prompt built by ConfirmYesNoConfigure, which then
            // calls the menuCancelar_DirectClick DirectMethod with the answer. That is why the
            // handler takes a bool and does nothing on false.
            mnuCancelar.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure("Atenção",
                                                                                        "Deseja realmente cancelar?",
                                                                                        this.menuCancelar_DirectClick);
            consulta.AddMenuItemAcoes(mnuCancelar);

            PMenuItem mnuDetalhar = new PMenuItem();
            mnuDetalhar.ID = "btnDetalhar";
            mnuDetalhar.Text = "Detalhar";
            mnuDetalhar.IconCls = "css-class-btnDetalhar";
            mnuDetalhar.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.menuDetalhar_DirectClick);
            consulta.AddMenuItemAcoes(mnuDetalhar);

            PMenuItem mnuGerarNFe = new PMenuItem();
            mnuGerarNFe.ID = "menuGerarNFe";
            mnuGerarNFe.Text = "Gerar NFe";
            mnuGerarNFe.IconCls = "css-class-lancar-nfe";
            // Uses the same confirm pattern as Cancelar. The answer reaches
            // menuGerarNFe_Click(bool), which checks the selection before any window or invoice
            // appears.
            mnuGerarNFe.Listeners.Click.Handler =
                    MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente gerar um Documento Fiscal?",
                                                        menuGerarNFe_Click);
            consulta.AddMenuItemAcoes(mnuGerarNFe);

            PMenuItem mnuImprimir = new PMenuItem();
            mnuImprimir.ID = "menuImprimir";
            mnuImprimir.Text = "Imprimir";
            mnuImprimir.IconCls = "css-class-icon-print";
            mnuImprimir.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.menuImprimir_DirectClick);
            consulta.AddMenuItemAcoes(mnuImprimir);
        }

        /// <summary>
        /// Prints one saida. It requires exactly one selected row, reloads Id and Estado for it,
        /// refuses anything not Concluida and opens the report in a new tab. Every error, including
        /// the selection checks, ends as an error notification instead of escaping the handler.
        /// </summary>
        private void menuImprimir_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // RowSelecionModel supplies SelectedRecordID, which becomes the key given to
                // DetachedCriteria.NewFromKeys below.
                Ext.Net.RowSelectionModel smRow = this.consulta.GridPanel.RowSelecionModel;
                // Both bounds are checked so that SelectedRecordID stands for a single record;
                // with two rows selected the second check throws.
                if (consulta.GetSelectedCount < 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid.");
                }

                if (consulta.GetSelectedCount > 1)
                {
                    throw new Exception("Selecione apenas uma linha do grid.");
                }

                SaidaDiversaEstoqueVO saidaDiversaEstoque = new SaidaDiversaEstoqueVO();
                saidaDiversaEstoque = EntityUtils.GetEntityByCriteria(saidaDiversaEstoque,
                                                                        ExpressionList.New(
                                                                            () => saidaDiversaEstoque.Id,
                                                                            () => saidaDiversaEstoque.Estado),
                                                                        DetachedCriteria.NewFromKeys(saidaDiversaEstoque, smRow.SelectedRecordID));

                // Only Concluida may print; Aberta, Cancelada and EmitidaNFe all throw here.
                if (saidaDiversaEstoque.Estado != SaidaDiversaEstoqueEstadoEnum.Concluida)
                {
                    throw new Exception("Só é possível fazer a impressão de registros com o estado Concluído.");
                }

                // The report is fetched from the repository under id 45; a missing key throws from
                // the lookup and ends in the catch.
                RelatorioVO rel = Repository.RelatoriosById[45];

                // Both report parameters are strings produced by FormatInteger from the empresa id
                // and the saida id, keyed cEmpresa and cSaidaDiversaEstoque.
                var dic = new Dictionary<string, ParameterItem>()
                {
                    {"cEmpresa", new ParameterItem{ Type = typeof(string).ToString(),                                             Value = FormaterUtils.FormatInteger(saidaDiversaEstoque.Empresa.Id)}
                },
                    {"cSaidaDiversaEstoque", new ParameterItem{ Type = typeof(string).ToString(),  Value = FormaterUtils.FormatInteger(saidaDiversaEstoque.Id)}
                }
                };

                // The tab title ends with the formatted saida id, so several printed saidas open
                // in tabs that can be told apart.
                ReportUtils.PrintReportTab(this.Page,
                                           "parent." + this.TabPanelId,
                                           "Saida Diversa de Estoque - " + FormaterUtils.FormatInteger(saidaDiversaEstoque.Id),
                                           rel,
                                           dic);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        /// <summary>
        /// Gives the search control, which subscribes to it in Page_Load, the Operacao of the
        /// single selected saida. With zero or several rows selected, or on any load error, it
        /// shows a message box and returns null instead of throwing.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            try
            {
                // Reads the same key as the other handlers, here through SelectionModel[0] instead
                // of RowSelecionModel.
                Ext.Net.RowSelectionModel sm = this.consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                if (consulta.GetSelectedCount < 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid.");
                }

                if (consulta.GetSelectedCount > 1)
                {
                    throw new Exception("Selecione apenas uma linha do grid.");
                }

                SaidaDiversaEstoqueVO entityVO = new SaidaDiversaEstoqueVO();
                // Only the Operacao reference is requested, because the method returns nothing
                // else from this entity.
                entityVO = EntityUtils.GetEntityByCriteria(entityVO,
                                        ExpressionList.New(() => entityVO.Operacao),
                                        DetachedCriteria.NewFromKeys(entityVO, sm.SelectedRecordID));


                return entityVO.Operacao;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message, null);
                return null;
            }
        }

        /// <summary>
        /// Opens the operation page in a new tab of the search's tab panel and passes only the
        /// encrypted TabId. Unlike Editar and Detalhar, the query string carries no PrimaryKey and
        /// no OperacaoTipo.
        /// </summary>
        private void menuIncluir_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {

                // The page URL comes from the Repository page table by its virtual path; a missing
                // entry throws and is shown as an application error.
                PageVO pageVO = Repository.Paginas["~/Operacoes/Estoque/FrmSaidaDiversaEstoqueOperacao.aspx"];

                QueryStringArray qsa = QueryStringArray.New(
                                       QueryString.New("TabId",
                                           EncryptUtils.Encrypt(this.consulta.TabPanel.ClientID)));


                ControlUtils.AddTab(this.Page, this.consulta.TabPanel.ClientID, null, "Saida Diversa de Estoque", pageVO.Url, qsa);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// First stage of editing: it requires exactly one row and routes on Estado. Cancelada and
        /// EmitidaNFe are refused, and Aberta goes straight to menuEditar_Click(true). For
        /// Concluida it first asks whether to reopen, and the answer arrives in menuEditar_Click as
        /// its bool. An Estado that matches no case does nothing.
        /// </summary>
        private void menuEditar_DirectClick(object sender, Ext.Net.DirectEventArgs directEventArgs)
        {
            try
            {
                if (this.consulta.GetSelectedCount < 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid.");
                }

                if (this.consulta.GetSelectedCount > 1)
                {
                    throw new Exception("Selecione apenas uma linha do grid.");
                }

                SaidaDiversaEstoqueVO saidaDiversaEstoque = new SaidaDiversaEstoqueVO();
                // GetSelectedEntity loads the selected row through the search control, requesting
                // only Estado.
                saidaDiversaEstoque = this.consulta.GetSelectedEntity<SaidaDiversaEstoqueVO>(
                                       ExpressionList.New(
                                           () => saidaDiversaEstoque.Estado
                                       ));

                switch (saidaDiversaEstoque.Estado)
                {
                    case SaidaDiversaEstoqueEstadoEnum.Cancelada:
                        {
                            throw new Exception("Saida Diversa com estado Cancelado não podem ser editada.");
                        }
                    case SaidaDiversaEstoqueEstadoEnum.EmitidaNFe:
                        {
                            throw new Exception("Saida Diversa com emissão de NFe não podem ser editada.");
                        }
                    case SaidaDiversaEstoqueEstadoEnum.Concluida:
                        {
                            // ConfirmYesNo returns at once. The reopen happens later, in the
                            // separate request made when the user answers.
                            MessageUtils.ConfirmYesNo("Atenção",
                                "A saida está concluida, deseja abrir para edição novamente?",
                                this.menuEditar_Click,
                                Ext.Net.MessageBox.Icon.QUESTION);
                            break;
                        }
                    case SaidaDiversaEstoqueEstadoEnum.Aberta:
                        {
                            this.menuEditar_Click(true);

                            break;
                        }
                }

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #region menuEditar_Click
        /// <summary>
        /// Second stage of editing, callable from client script as a DirectMethod. With false it
        /// does nothing. With true it reloads the selected saida and checks Estado again, since it
        /// may have changed since the prompt. A Concluida saida is reopened to Aberta in its own
        /// transaction, and then the operation page opens in Editar mode for the selected key.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Estoque", ShowMask = true)]
        public void menuEditar_Click(bool value)
        {
            try
            {
                if (value)
                {
                    // sm is read here for the SelectedRecordID that becomes the encrypted
                    // PrimaryKey below.
                    Ext.Net.RowSelectionModel sm = this.consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                    SaidaDiversaEstoqueVO saidaDiversaEstoque = new SaidaDiversaEstoqueVO();
                    // CompraNaoFiscalEmpresaId and CompraNaoFiscalId are loaded with Estado before
                    // the entity goes to EditarSaidaDiversaEstoque, whose guard passes it to the
                    // purchase lookup.
                    saidaDiversaEstoque = this.consulta.GetSelectedEntity<SaidaDiversaEstoqueVO>(
                                           ExpressionList.New(
                                               () => saidaDiversaEstoque.Estado,
                                               () => saidaDiversaEstoque.CompraNaoFiscalEmpresaId,
                                               () => saidaDiversaEstoque.CompraNaoFiscalId
                                           ));

                    // Aberta has no case here and falls through to open the page unchanged. If
                    // EditarSaidaDiversaEstoque throws, the tab is not opened and the message is
                    // shown instead.
                    switch (saidaDiversaEstoque.Estado)
                    {                        
                        case SaidaDiversaEstoqueEstadoEnum.Cancelada:
                            {
                                throw new Exception("Saida Diversa com estado Cancelado não podem ser editada.");
                            }
                        case SaidaDiversaEstoqueEstadoEnum.EmitidaNFe:
                            {
                                throw new Exception("Saida Diversa com emissão de NFe não podem ser editada.");
                            }
                        case SaidaDiversaEstoqueEstadoEnum.Concluida:
                            {
                                this.EditarSaidaDiversaEstoque(saidaDiversaEstoque);

                                break;
                            }
                    }

                    PageVO pageVO = Repository.Paginas["~/Operacoes/Estoque/FrmSaidaDiversaEstoqueOperacao.aspx"];

                    // Editar mode differs from Incluir by the encrypted PrimaryKey, which is the
                    // grid's SelectedRecordID, and by the OperacaoTipo value, which is formatted
                    // as text before it is encrypted.
                    QueryStringArray qsa = QueryStringArray.New(
                                           QueryString.New("TabId",
                                           EncryptUtils.Encrypt(this.consulta.TabPanel.ClientID)),
                                           QueryString.New("PrimaryKey",
                                           EncryptUtils.Encrypt(sm.SelectedRecordID)),
                                           QueryString.New("OperacaoTipo",
                                           EncryptUtils.Encrypt(FormaterUtils.FormatString(
                                               OperacaoTipoEnum.Editar)))
                    );


                    ControlUtils.AddTab(this.Page, this.consulta.TabPanel.ClientID, null, "Saida Diversa de Estoque", pageVO.Url, qsa);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        #endregion menuEditar_Click

        #region menuGerarNFe_Click
        /// <summary>
        /// Checks a selection for invoice generation before anything is written. Several rows may
        /// be chosen, and each is reloaded with Estado, Pessoa and Tipo Saida. All must be
        /// Concluida, share one Tipo Saida and share one destinatário. When that Tipo Saida has a
        /// RegraTributaria the invoice is generated at once without a CFOP; otherwise the CFOP
        /// window is cleared and shown.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Estoque", ShowMask = true)]
        public void menuGerarNFe_Click(bool value)
        {
            try
            {
                if (value)
                {
                    // Only a lower bound is set, because unlike the other actions this one allows
                    // several rows.
                    if (this.consulta.GetSelectedCount < 1)
                    {
                        throw new Exception("É necessário selecionar uma linha do grid.");
                    }

                    List<SaidaDiversaEstoqueVO> saidaDiversaEstoqueList = new List<SaidaDiversaEstoqueVO>();
                    // Each selected row is loaded separately by its RecordID, so n selected rows
                    // make n queries.
                    foreach (Ext.Net.SelectedRow row in this.consulta.GridPanel.RowSelecionModel.SelectedRows)
                    {
                        SaidaDiversaEstoqueVO saidaDiversaEstoque = new SaidaDiversaEstoqueVO();
                        saidaDiversaEstoque = EntityUtils.GetEntityByCriteria(saidaDiversaEstoque,
                            ExpressionList.New(
                                () => saidaDiversaEstoque.Estado,
                                () => saidaDiversaEstoque.Pessoa.Id,
                                () => saidaDiversaEstoque.Pessoa.NomeRazao,
                                () => saidaDiversaEstoque.TipoSaida.Id,
                                () => saidaDiversaEstoque.TipoSaida.RegraTributaria.Id
                            ),
                            DetachedCriteria.NewFromKeys(saidaDiversaEstoque, row.RecordID));
                        saidaDiversaEstoqueList.Add(saidaDiversaEstoque);
                    }

                    // Example: selecting one Concluida and one Aberta saida fails here, before the
                    // destinatário checks run.
                    if (saidaDiversaEstoqueList.Any(o => o.Estado != SaidaDiversaEstoqueEstadoEnum.Concluida))
                    {
                        throw new Exception("Apenas Saidas de Estoque concluidas podem gerar Nota Fiscal Própria!");
                    }

                    // Every item is compared with the first. With Tipo Saida ids 3, 3 and 4, the
                    // third row makes Any true and the selection is refused.
                    if (saidaDiversaEstoqueList.Any(x => x.TipoSaida.Id != saidaDiversaEstoqueList.First().TipoSaida.Id))
                    {
                        throw new Exception("Apenas Saidas de Estoque do mesmo Tipo podem gerar Nota Fiscal Própria!");                        
                    }

                    // Clears the CFOP fields before the window may be shown, so a CFOP chosen in
                    // an earlier attempt is not carried over.
                    ControlUtils.LimpaTodosOsCamposNoContainer(this.windowGerarNfe);

                    // Saidas without a Pessoa are allowed only if at least one selected saida has
                    // one. The user is only warned about them here. In GerarNFe_Click a saida
                    // without a Pessoa is given the destinatário of the others.
                    bool SaidaSemDestinatario = saidaDiversaEstoqueList.Any(x => x.Pessoa == null);

                    // Only saidas that have a Pessoa are compared. If none has one, the else
                    // branch refuses the selection, since the invoice would have no destinatário.
                    List<SaidaDiversaEstoqueVO> pessoas = saidaDiversaEstoqueList.Where(x => x.Pessoa != null).ToList();

                    if (pessoas.Count > 0)
                    {
                        // Example: Pessoa ids 7 and 7 plus a saida with no Pessoa pass this check;
                        // Pessoa ids 7 and 9 throw.
                        bool possuiDestDiferente = pessoas.Any(x => x.Pessoa.Id != pessoas.First().Pessoa.Id);

                        if (possuiDestDiferente)
                        {                            
                            throw new Exception("Apenas Saidas de Estoque com o mesmo destinatário podem gerar Nota Fiscal Própria!");
                        }
                    } else
                    {
                        throw new Exception($"Não há destinatário para a(s) saida(s) selecionados.");
                    }

                    // The notice only informs the user, and processing continues after it.
                    if (SaidaSemDestinatario)
                    {
                        ControlUtils.ShowMessageBox("As Saídas de Estoque sem destinatário serão alterados. Será adicionado o destinatário aos registros.", null);
                    }                    

                    // The first saida decides for all of them. This holds because the check above
                    // made every selected saida share one Tipo Saida. Returning here skips showing
                    // the window.
                    if (saidaDiversaEstoqueList.First().TipoSaida.RegraTributaria != null)
                    {                        
                        this.GerarNFe_Click(true);
                        return;
                    }

                    this.windowGerarNfe.Show();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }
        #endregion menuGerarNFe_Click

        #region btnConfirmarWindow_Click
        /// <summary>
        /// Server handler for the window's confirm button; passing false makes GerarNFe_Click
        /// require a CFOP from txtCfop.
        /// </summary>
        public void GerarNFe_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            GerarNFe_Click(false);
        }

        /// <summary>
        /// Creates one own invoice (model 55) from the completed saidas selected in the grid. All
        /// of them must share the same empresa, Tipo Saida and destinatário. Their state changes to
        /// EmitidaNFe and stock is recalculated, all in one transaction.
        /// </summary>
        public void GerarNFe_Click(bool hasTipoRegraTributaria)
        {
            // Stays null when the Tipo Saida has a RegraTributaria, and is then passed as null to
            // GerarSaidaDiversaNotaFiscalPropria.
            EfdCfopVO cfop = null;

            if (!hasTipoRegraTributaria)
            {
                EfdCfopVO efdCfopVO = new EfdCfopVO();
                cfop = this.txtCfop.GetEntity<EfdCfopVO>(ExpressionList.New(
                                            () => efdCfopVO.Id,
                                            () => efdCfopVO.Descricao,
                                            () => efdCfopVO.IsEntrada,
                                            () => efdCfopVO.IsForaUF
                                        ));

                // Returning before the using block leaves the window open and the grid as it is,
                // so the user can pick a CFOP and confirm again.
                if (cfop == null)
                {
                    this.txtCfop.Focus();
                    ControlUtils.ShowNotificationError("É necessário selecionar um CFOP.");

                    return;
                }
            }

            // Everything below, from reading the rows to recalculating stock, runs in one
            // transaction. Any exception rolls all of it back and is reported as a notification.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    // Starts as the logged-in empresa, which each saida's empresa is compared
                    // against.
                    EmpresaVO empresaLogada = this.GetEmpresaLogada();

                    //--para passar no método de estoque
                    SaidaDiversaEstoqueItemVO saidaDiversaEstoqueItemVO = new SaidaDiversaEstoqueItemVO();
                    List<double?> produtosIds = new List<double?>();

                    List<SaidaDiversaEstoqueVO> saidaDiversaEstoqueList = new List<SaidaDiversaEstoqueVO>();
                    foreach (Ext.Net.SelectedRow row in this.consulta.GridPanel.RowSelecionModel.SelectedRows)
                    {
                        SaidaDiversaEstoqueVO saidaDiversaEstoque = new SaidaDiversaEstoqueVO();
                        saidaDiversaEstoque = em.GetEntityByCriteria(saidaDiversaEstoque,
                                                                        ExpressionList.New(
                                                                            () => saidaDiversaEstoque.Estado,
                                                                            () => saidaDiversaEstoque.DataConfirmacao,
                                                                            () => saidaDiversaEstoque.Pessoa.Id,
                                                                            () => saidaDiversaEstoque.Pessoa.NomeRazao,
                                                                            () => saidaDiversaEstoque.TipoSaida.Id,
                                                                            () => saidaDiversaEstoque.TipoSaida.RegraTributaria.Id,
                                                                            () => saidaDiversaEstoque.TipoSaida.Descricao,
                                                                            () => saidaDiversaEstoque.Observacoes,
                                                                            () => saidaDiversaEstoque.Empresa.Id,
                                                                            () => saidaDiversaEstoque.Empresa.PessoaJuridica.Pessoa.Id),
                                                                        DetachedCriteria.NewFromKeys(saidaDiversaEstoque, row.RecordID));
                                                                        

                        // After a saida passes, empresaLogada is replaced by that saida's Empresa,
                        // loaded with PessoaJuridica.Pessoa. The ids are equal, so later
                        // comparisons still check against the logged-in company's id.
                        if (empresaLogada.Id != saidaDiversaEstoque.Empresa.Id)
                        {
                            throw new Exception("Não é possível gerar nota fiscal a partir de saídas de empresas diferentes.");
                        }

                        empresaLogada = saidaDiversaEstoque.Empresa;
                        saidaDiversaEstoqueList.Add(saidaDiversaEstoque);

                        //--para passar no método de estoque
                        var saidaDiversaEstoqueItemTemp = em.GetAllList(saidaDiversaEstoqueItemVO,
                                                        ExpressionList.New(
                                                            () => saidaDiversaEstoqueItemVO.ProdutoEmbalagem.Id
                                                        ),
                                                        DetachedCriteria.New(() => saidaDiversaEstoqueItemVO.SaidaDiversaEstoque.Id == saidaDiversaEstoque.Id,
                                                                                () => saidaDiversaEstoqueItemVO.SaidaDiversaEstoque.Empresa.Id == saidaDiversaEstoque.Empresa.Id));
                        // Collects the ProdutoEmbalagem ids of every item across all selected
                        // saidas, duplicates included; they are de-duplicated when passed to the
                        // stock procedure.
                        produtosIds.AddRange(saidaDiversaEstoqueItemTemp.Select(x => x.ProdutoEmbalagem.Id));
                    }

                    if (saidaDiversaEstoqueList.Any(o => o.Estado != SaidaDiversaEstoqueEstadoEnum.Concluida))
                    {
                        throw new Exception("Apenas Saidas de Estoque concluidas podem gerar Nota Fiscal Própria!");
                    }

                    if (saidaDiversaEstoqueList.Any(x => x.TipoSaida.Id != saidaDiversaEstoqueList.First().TipoSaida.Id))
                    {
                        throw new Exception("Apenas Saidas de Estoque do mesmo Tipo podem gerar Nota Fiscal Própria!");
                    }

                    // Repeats the checks from menuGerarNFe_Click inside the transaction, with a
                    // fresh read of each selected row, because their state can change between the
                    // confirmation prompt and this call. Here every saida that has a Pessoa must
                    // have the same one; those without one are given it below.
                    if (saidaDiversaEstoqueList.Any(x => x.Pessoa != null && x.Pessoa.Id != saidaDiversaEstoqueList.First(y => y.Pessoa != null).Pessoa.Id))
                    {
                        throw new Exception("Apenas Saidas de Estoque com o mesmo destinatário podem gerar Nota Fiscal Própria!");
                    }

                    // The model is looked up by the fixed id 55. If no such row exists, the method
                    // returns without committing, and the window is still hidden and the grid
                    // reloaded below.
                    NotaFiscalModeloVO notaFiscalModeloVO = new NotaFiscalModeloVO();
                    notaFiscalModeloVO = em.GetEntityByCriteria(notaFiscalModeloVO, 
                                                                ExpressionList.New(() => notaFiscalModeloVO.Id), 
                                                                DetachedCriteria.New(() => notaFiscalModeloVO.Id == "55"));
                    if (notaFiscalModeloVO == null)
                    {
                        ControlUtils.ShowNotificationError("É necessário selecionar um modelo.");

                        return;
                    }

                    // The series is read from the EFD preferences of the logged-in empresa; an
                    // empty result stops generation without a commit.
                    string serieTextBox = PreferenciaEmpresaEFDBusiness.GetSerieNFeVenda(em, this.GetEmpresaLogada(), false);

                    if (StringUtils.IsEmpty(serieTextBox))
                    {
                        ControlUtils.ShowNotificationError("Série Padrão Nfe não configurada.");

                        return;
                    }

                    // The destinatário is the first non-null Pessoa in selection order. By the
                    // check above every non-null Pessoa has the same id, so which one is picked
                    // does not change the id.
                    PessoaVO pessoa = saidaDiversaEstoqueList.Select(x => x.Pessoa).FirstOrDefault(x => x != null);
                    if (pessoa == null)
                    {
                        ControlUtils.ShowNotificationError("É necessário selecionar um destinatário.");

                        return;
                    }

                    UsuarioVO usuario = this.GetUsuarioLogado();
                    // A single call receives the whole list and returns one invoice, and every
                    // selected saida is then linked to it.
                    NotaFiscalPropriaVO notaFiscal = NotaFiscalBusiness.GerarSaidaDiversaNotaFiscalPropria(em,
                                                                                                            saidaDiversaEstoqueList,
                                                                                                            notaFiscalModeloVO,
                                                                                                            serieTextBox,
                                                                                                            usuario,
                                                                                                            pessoa,
                                                                                                            cfop);

                    foreach (SaidaDiversaEstoqueVO saidaDiversaEstoque in saidaDiversaEstoqueList)
                    {
                        // Moving a saida to EmitidaNFe blocks editing it, and from then on
                        // cancelling it goes through the invoice cancellation path.
                        saidaDiversaEstoque.Estado = SaidaDiversaEstoqueEstadoEnum.EmitidaNFe;
                        // Saidas selected without a Pessoa receive the shared destinatário here,
                        // as the notice in menuGerarNFe_Click announced.
                        saidaDiversaEstoque.Pessoa = saidaDiversaEstoque.Pessoa ?? pessoa;
                        saidaDiversaEstoque.NotaFiscalPropria = notaFiscal;
                        saidaDiversaEstoque.UsuarioNotaFiscalPropria = usuario;
                        saidaDiversaEstoque.DataNotaFiscalPropria = DateTime.Now;

                        // Only the five listed properties are written; every other field of the
                        // reloaded saida stays as stored.
                        em.Save(saidaDiversaEstoque, ExpressionList.New(() => saidaDiversaEstoque.Estado,
                                                                        () => saidaDiversaEstoque.Pessoa,
                                                                        () => saidaDiversaEstoque.NotaFiscalPropria,
                                                                        () => saidaDiversaEstoque.UsuarioNotaFiscalPropria,
                                                                        () => saidaDiversaEstoque.DataNotaFiscalPropria));

                        // Stock is recalculated once per saida, each time with the same
                        // de-duplicated product list and that saida's DataConfirmacao. Example:
                        // saidas with products {10, 11} and {11, 12} pass 10, 11, 12 on both
                        // calls, each dated by its own saida's confirmation.
                        EstoqueBusiness.ExecuteProcedureCalcularEstoque(em,
                                                                empresaLogada,
                                                                null,
                                                                produtosIds.Distinct().Select(x=>x),
                                                                new[] { TipoOperacaoEstoqueEnum.SaidaDiversa },
                                                                null,
                                                                saidaDiversaEstoque.DataConfirmacao, null);
                    }
                    
                    em.CommitTransaction();

                    // After the commit, the new invoice opens in Editar mode in a new tab.
                    // PrimaryKey and OperacaoTipo are encrypted in the query string, while TabId
                    // and MenuId are passed as they are.
                    if (notaFiscal != null)
                    {
                        var page = Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaOperacao.aspx"];
                        ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Nota Fiscal Própria", this.Page,
                                                    $"{page.Url}?PrimaryKey={ EncryptUtils.Encrypt(notaFiscal.PrimaryKey) }&OperacaoTipo={ EncryptUtils.Encrypt(EnumUtils.GetValueAsString(OperacaoTipoEnum.Editar)) }&TabId={ this.consulta.TabPanel.ClientID }&MenuId={ this.MenuId }",true);
                    }
                }
                catch (Exception ex)
                {
                    // The rollback covers every save and stock recalculation made above. The error
                    // is then shown and the method goes on to hide the window.
                    em.RollbackTransaction();
                    ControlUtils.ShowNotificationError(ex);
                }
            }

            // These two lines run after success and after a caught failure alike, so the window
            // closes and the grid shows the current state either way; only the missing-CFOP return
            // skips them.
            this.windowGerarNfe.Hide();
            this.consulta.ReloadGrid();
        }
        #endregion btnConfirmarWindow_Click

        #region menuCancelar_DirectClick
        /// <summary>
        /// Confirmed cancel of exactly one saida; with false nothing happens. The saida is loaded
        /// with the invoice fields that CancelarSaidaDiversaEstoqueNfe needs and the purchase ids
        /// used by the guard, and its Estado selects the path. Errors from the selection checks and
        /// the direct cancel are shown as an application error. The EmitidaNFe path catches and
        /// reports its own errors.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Estoque", ShowMask = true)]
        public void menuCancelar_DirectClick(bool value)
        {
            try
            {
                if(value)
                {
                    if (this.consulta.GetSelectedCount < 1)
                    {
                        throw new Exception("É necessário selecionar uma linha do grid.");
                    }

                    if (this.consulta.GetSelectedCount > 1)
                    {
                        throw new Exception("Selecione apenas uma linha do grid.");
                    }

                    SaidaDiversaEstoqueVO saidaDiversaEstoqueVO = new SaidaDiversaEstoqueVO();
                    SaidaDiversaEstoqueVO saidaDiversaEstoque = this.consulta.GetSelectedEntity<SaidaDiversaEstoqueVO>(
                                                                        ExpressionList.New(
                                                                                () => saidaDiversaEstoqueVO.Id,
                                                                                () => saidaDiversaEstoqueVO.Empresa.Id,
                                                                                () => saidaDiversaEstoqueVO.DataConfirmacao,
                                                                                () => saidaDiversaEstoqueVO.Estado,
                                                                                () => saidaDiversaEstoqueVO.NotaFiscalPropria.Numero,
                                                                                () => saidaDiversaEstoqueVO.NotaFiscalPropria.Serie,
                                                                                () => saidaDiversaEstoqueVO.NotaFiscalPropria.Modelo.Id,
                                                                                () => saidaDiversaEstoqueVO.NotaFiscalPropria.Empresa.Id,
                                                                                () => saidaDiversaEstoqueVO.NotaFiscalPropria.Operacao.Id,
                                                                                () => saidaDiversaEstoqueVO.NotaFiscalPropria.Cfop.Id,
                                                                                () => saidaDiversaEstoqueVO.NotaFiscalPropria.DataEmissao,
                                                                                () => saidaDiversaEstoqueVO.CompraNaoFiscalEmpresaId,
                                                                                () => saidaDiversaEstoqueVO.CompraNaoFiscalId
                                                                            ));

                    // Aberto and Concluido are cancelled directly. EmitidaNFe also cancels the
                    // invoice. A saida that is already Cancelado only triggers a notice.
                    switch (saidaDiversaEstoque.Estado)
                    {
                        // The one-argument overload opens its own transaction and rethrows on
                        // failure, so the success notice and the reload run only after the cancel
                        // has committed.
                        case SaidaDiversaEstoqueEstadoEnum.Aberta:
                        case SaidaDiversaEstoqueEstadoEnum.Concluida:
                            {
                                CancelarSaidaDiversaEstoque(saidaDiversaEstoque);
                                ControlUtils.ShowNotification("Saida Diversa cancelada com sucesso.", Ext.Net.Icon.Accept); ;
                                this.consulta.GridPanel.Reload();

                                break;
                            }
                        case SaidaDiversaEstoqueEstadoEnum.EmitidaNFe:
                            {
                                // This path shows its own success or error notice and reloads the
                                // grid itself.
                                this.CancelarSaidaDiversaEstoqueNfe(saidaDiversaEstoque);                                

                                break;
                            }
                        case SaidaDiversaEstoqueEstadoEnum.Cancelada:
                            {
                                ControlUtils.ShowNotification("Saida Diversa já está cancelada", Ext.Net.Icon.Accept);

                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        #endregion menuCancelar_DirectClick

        #region menuDetalhar_DirectClick
        /// <summary>
        /// Opens the selected saida in Detalhar mode. The operation page URL is written out
        /// directly instead of taken from Repository.Paginas, and no TabId goes into the query
        /// string.
        /// </summary>
        private void menuDetalhar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // sm supplies the SelectedRecordID that is encrypted as PrimaryKey below.
                Ext.Net.RowSelectionModel sm = this.consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                if (this.consulta.GetSelectedCount < 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid.");
                }

                if (this.consulta.GetSelectedCount > 1)
                {
                    throw new Exception("Selecione apenas uma linha do grid.");
                }

                QueryStringArray qsa = QueryStringArray.New(
                                                    QueryString.New("PrimaryKey",
                                                        EncryptUtils.Encrypt(sm.SelectedRecordID)),
                                                    QueryString.New("OperacaoTipo",
                                                        EncryptUtils.Encrypt(FormaterUtils.FormatString(
                                                            OperacaoTipoEnum.Detalhar)))
                                                    );


                ControlUtils.AddTab(this.Page, this.consulta.TabPanel.ClientID, null, "Saida Diversa de Estoque",
                                   "~/Operacoes/Estoque/FrmSaidaDiversaEstoqueOperacao.aspx", qsa);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        #endregion menuDetalhar_DirectClick

        /// <summary>
        /// Runs on every request. The grid callbacks, the Operacao provider, the CFOP lookup and
        /// the confirm button handler are attached each time, because server event handlers are not
        /// kept between requests. Only the cancel button's client script is set on the first,
        /// non-postback load.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                // The search control receives the outer master, which is the master of this page's
                // master.
                this.consulta.Master = (System.Web.UI.MasterPage)this.Master.Master;
                this.consulta.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(this.ConsultaFrmLoad);
                this.consulta.PrepareGridFilters += new Action(this.consulta_PrepareGridFilters);
                this.consulta.GridPanel.HiddenPreFilters = HiddenPreFilters;

                this.consulta.GetOperacaoVO += new Func<OperacaoVO>(this.GetOperacaoVO);

                // TabPanelId is filled on each request from the TabId query value, as it arrives.
                this.TabPanelId = Request.QueryString["TabId"];

                EfdCfopVO cfop = new EfdCfopVO();
                // Binds the lookup to an EfdCfopVO through a lambda over this local; in
                // GerarNFe_Click, GetEntity returns the entity picked in the lookup.
                this.txtCfop.SetDataColumn(() => cfop);
                this.txtCfop.DefaultTextControl = this.txtCfopDescricao;
                this.txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
                this.txtCfop.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                this.txtCfop.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
                

                this.btnConfirmarWindow.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.GerarNFe_Click);

                // After a CFOP is chosen, focus moves on to the confirm button.
                this.txtCfop.SetNextFocusComponent(btnConfirmarWindow);

                if (!this.IsPostBack)
                {
                    this.btnCancelarWindow.Listeners.Click.Handler = ControlUtils.GetHideWindowScript(this.windowGerarNfe.ClientID);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #region CancelarSaidaDiversaEstoqueNfe
        /// <summary>
        /// Cancels the invoice linked to a saida in EmitidaNFe. It recalculates stock for that
        /// invoice and then cancels every saida linked to it (matched by number, series, model and
        /// empresa), all in one transaction. If any linked saida cannot be cancelled, the invoice
        /// cancellation is rolled back too.
        /// </summary>
        public void CancelarSaidaDiversaEstoqueNfe(SaidaDiversaEstoqueVO saidaDiversaEstoque)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    SaidaDiversaEstoqueVO saidaDiversaEstoqueVO = new SaidaDiversaEstoqueVO();
                    // The invoice comes from the entity's NotaFiscalPropria, which
                    // menuCancelar_DirectClick loaded with Numero, Serie, Modelo, Empresa,
                    // Operacao, Cfop and DataEmissao.
                    NotaFiscalPropriaVO notaFiscalPropria = saidaDiversaEstoque.NotaFiscalPropria;
                    // The returned msg, when not empty, is added on a new line to the success
                    // notice; the site root from Server.MapPath is passed to the business call.
                    string msg = NotaFiscalBusiness.CancelarNotaFiscalPropria(em,
                                                          notaFiscalPropria,
                                                          this.GetUsuarioLogado(),
                                                          Server.MapPath("~"));

                    // Stock for the invoice is recalculated from its DataEmissao before the linked
                    // saidas change state.
                    EstoqueBusiness.EntradaSaidaEstoqueNfeCalcularEstoque(em,
                                                                            notaFiscalPropria,
                                                                            notaFiscalPropria.DataEmissao,
                                                                            null);

                    // Linked saidas are found by the invoice's Numero, Serie, Modelo and Empresa
                    // instead of by its key; the saida that started the cancel is among them.
                    IList<SaidaDiversaEstoqueVO> saidaDiversaEstoqueList = em.GetAllList(saidaDiversaEstoqueVO,
                                        ExpressionList.New(
                                            () => saidaDiversaEstoqueVO.Id,
                                            () => saidaDiversaEstoqueVO.Empresa.Id,
                                            () => saidaDiversaEstoqueVO.DataConfirmacao
                                        ),
                                        DetachedCriteria.New(
                                            () => saidaDiversaEstoqueVO.NotaFiscalPropria.Numero == notaFiscalPropria.Numero,
                                            () => saidaDiversaEstoqueVO.NotaFiscalPropria.Serie == notaFiscalPropria.Serie,
                                            () => saidaDiversaEstoqueVO.NotaFiscalPropria.Modelo.Id == notaFiscalPropria.Modelo.Id,
                                            () => saidaDiversaEstoqueVO.NotaFiscalPropria.Empresa.Id == notaFiscalPropria.Empresa.Id
                                        ));

                    // Each linked saida is cancelled in this same transaction, with its own guard
                    // check, stock recalculation and linked purchase cancel.
                    foreach(var saida in saidaDiversaEstoqueList)
                    {
                        this.CancelarSaidaDiversaEstoque(em,saida);
                    }

                    em.CommitTransaction();

                    ControlUtils.ShowNotification($"Saida Diversa cancelada com sucesso.{(StringUtils.IsEmpty(msg) ? "" : "\n" + msg)}", Ext.Net.Icon.Accept);
                    this.consulta.GridPanel.Reload();
                }
                catch (Exception ex)
                {
                    em.RollbackTransaction();
                    ControlUtils.ShowNotificationError(ex);
                }
            }
        }
        #endregion CancelarSaidaDiversaEstoqueNfe

        #region CancelarSaidaDiversaEstoque
        /// <summary>
        /// Wraps the shared cancel in its own transaction for a single saida. On failure it rolls
        /// back and rethrows, so the caller shows the message.
        /// </summary>
        protected void CancelarSaidaDiversaEstoque(SaidaDiversaEstoqueVO saidaDiversaEstoque)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    CancelarSaidaDiversaEstoque(em, saidaDiversaEstoque);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Core cancel shared by both paths, which runs inside the caller's open transaction. The
        /// guard runs first, so a blocked saida throws before any field is changed.
        /// </summary>
        protected void CancelarSaidaDiversaEstoque(IEntityManager em, SaidaDiversaEstoqueVO saidaDiversaEstoque)
        {
            this.ChecarSePodeEditarOuCancelarSaidaDiversaEstoque(em, saidaDiversaEstoque);
            
            saidaDiversaEstoque.Estado = SaidaDiversaEstoqueEstadoEnum.Cancelada;
            // The date, the time of day and the combined timestamp each come from a separate
            // DateTime.Now read.
            saidaDiversaEstoque.DataCancelamento = DateTime.Now;
            saidaDiversaEstoque.HoraCancelamento = DateTime.Now.TimeOfDay;
            saidaDiversaEstoque.DataHoraCancelamento = DateTime.Now;
            saidaDiversaEstoque.UsuarioCancelamento = this.GetUsuarioLogado();

            em.Save(saidaDiversaEstoque, ExpressionList.New(
                                                () => saidaDiversaEstoque.Estado,
                                                () => saidaDiversaEstoque.DataCancelamento,
                                                () => saidaDiversaEstoque.HoraCancelamento,
                                                () => saidaDiversaEstoque.DataHoraCancelamento,
                                                () => saidaDiversaEstoque.UsuarioCancelamento
                                            ));

            // Stock is recalculated after the Cancelada state is saved, from the saida's
            // DataConfirmacao.
            EstoqueBusiness.SaidaEstoqueCalcularEstoque(em, saidaDiversaEstoque, saidaDiversaEstoque.DataConfirmacao, null);

            // The linked non-fiscal purchase is cancelled last, inside the same transaction.
            CompraNaoFiscalBusiness.CancelarCompraNaoFiscalBySaidaDiversaEstoque(em, saidaDiversaEstoque);
        }

        /// <summary>
        /// Reopens a Concluida saida by setting Estado back to Aberta in its own transaction, after
        /// the same linked-purchase guard used by cancel. Nothing else on the saida changes and no
        /// stock calculation runs here; failures roll back and propagate to menuEditar_Click.
        /// </summary>
        private void EditarSaidaDiversaEstoque(SaidaDiversaEstoqueVO saidaDiversaEstoque)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    ChecarSePodeEditarOuCancelarSaidaDiversaEstoque(em, saidaDiversaEstoque);
                   
                    saidaDiversaEstoque.Estado = SaidaDiversaEstoqueEstadoEnum.Aberta;

                    em.Save(saidaDiversaEstoque, ExpressionList.New(
                                                    () => saidaDiversaEstoque.Estado
                                                ));

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when the saida's linked non-fiscal purchase blocks
        /// editing or cancelling. With no linked purchase the operation is allowed. A Confirmada
        /// purchase blocks it only when IsEstoqueConfirmado is true, and an EmitidoNFe purchase
        /// always blocks it. Any other state allows it.
        /// </summary>
        private void ChecarSePodeEditarOuCancelarSaidaDiversaEstoque(IEntityManager em, SaidaDiversaEstoqueVO saidaDiversaEstoque)
        {
            CompraNaoFiscalVO compraNaoFiscal = CompraNaoFiscalBusiness.GetCompraNaoFiscalBySaidaDiversaEstoque(em, saidaDiversaEstoque);

            if(compraNaoFiscal == null)
            {
                return;
            }

            if (compraNaoFiscal.Estado == CompraNaoFiscalEstadoEnum.Confirmada)
            {
                if (compraNaoFiscal.IsEstoqueConfirmado)
                {
                    throw CriarErroEntradaVinculada("com Estoque Confirmado");
                }
            }
            else if (compraNaoFiscal.Estado == CompraNaoFiscalEstadoEnum.EmitidoNFe)
            {
                throw CriarErroEntradaVinculada($"com estado {EnumUtils.Description(compraNaoFiscal.Estado)}");
            }

            // Local function that reads compraNaoFiscal from the method. Example: with TipoEntrada
            // text Devolução, empresa 1 and id 20, the first line reads Existe uma entrada de
            // estoque [Devolução] (Empresa: 1 - ID: 20) vinculada a essa saída com Estoque
            // Confirmado., followed by the refusal line.
            InvalidOperationException CriarErroEntradaVinculada(string estado)
            {
                StringBuilder msg = new StringBuilder();
                msg.Append("Existe uma entrada de estoque ");
                // The bracketed TipoEntrada text is left out when the purchase has no TipoEntrada.
                if (compraNaoFiscal.TipoEntrada != null)
                {
                    msg.Append($"[{compraNaoFiscal.TipoEntrada.DefaultText}] ");
                }
                msg.Append($"(Empresa: {compraNaoFiscal.Empresa.Id} - ID: {compraNaoFiscal.Id}) vinculada a essa saída {estado}.");
                msg.AppendLine();
                msg.AppendLine("Não é possível efetuar esta operação.");
                return new InvalidOperationException(msg.ToString());
            }
        }

        #endregion CancelarSaidaDiversaEstoque

        #region Consulta
        /// <summary>
        /// Builds the grid's filters when the search control prepares them. InitFilters on a fresh
        /// entity runs first, then the Empresa filter and the others in display order.
        /// ControleGridUsuarioPorEmpresa runs last, after every filter exists.
        /// </summary>
        protected void consulta_PrepareGridFilters()
        {
            SaidaDiversaEstoqueVO entityInstance = new SaidaDiversaEstoqueVO();

            this.consulta.GridPanel.InitFilters(entityInstance);

            this.consulta.GridPanel.AddFilter(() => entityInstance.Empresa,
                                                "Empresa", true, null, "Empresa", false, null, true);

            this.consulta.GridPanel.AddFilter(() => entityInstance.Id,
                                                "Código");

            this.consulta.GridPanel.AddFilter(() => entityInstance.Pessoa,
                                                "Pessoa");

            this.consulta.GridPanel.AddFilter(() => entityInstance.TipoSaida,
                                                "Tipo Saida", false);

            this.consulta.GridPanel.AddFilter(() => entityInstance.Observacoes,
                                                "Observação");

            this.consulta.GridPanel.AddFilter(() => entityInstance.Estado,
                                                "Estado", false);

            this.consulta.GridPanel.AddFilter(() => entityInstance.DataConfirmacao,
                                                OperatorEnum.Between,
                                                "Data Confirmação", false, null, null, false, null, false);

            // The object array holds DateTime.Now.Date, which is today at midnight, for the
            // Between filter on Operacao.Data.
            this.consulta.GridPanel.AddFilter(() => entityInstance.Operacao.Data,
                                                OperatorEnum.Between,
                                                "Data Criação", false, new object[] { DateTime.Now.Date }, null, false, null, false);

            EmpresaUtils.ControleGridUsuarioPorEmpresa(this.consulta.GridPanel);
        }

        /// <summary>
        /// Configures the grid when the search control prepares it: title, entity, auto load,
        /// multi-selection, pagination, newest creation date first, and the columns in display
        /// order. Multi-selection lets menuGerarNFe_Click put several saidas on one invoice, while
        /// the single-row actions check the count themselves.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            SaidaDiversaEstoqueVO entityInstance = new SaidaDiversaEstoqueVO();
            args.GridPanel.SearchConfig.Title = "Saídas Diversas";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.SetMultiSelection();
            args.GridPanel.HasPagination = true;
            // Sorts by Operacao.Data descending, the same date that the Data Criação filter and
            // column use.
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.Operacao.Data);

            // Attachment column: the ConditionalRenderer shows the camera icon when PrimeiroAnexo
            // is not null and renders nothing otherwise.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrimeiroAnexo,
                                        new ColumnMetaData
                                        {
                                            Sortable = false,
                                            Header = "",
                                            Fixed = true,
                                            Width = 25,
                                            Renderer = new ConditionalRenderer(new ImageRenderer
                                            {
                                                ImageClass = "css-class-icon-Camera",
                                                Renderer = new EmptyRenderer()
                                            },
                                            new EmptyRenderer(),
                                            x => x != null)
                                        });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Empresa.Id,
                                            new ColumnMetaData
                                            {
                                                Width = 80,
                                                Header = "Empresa",
                                                Renderer = new IntegerRenderer()
                                            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id,
                                            new ColumnMetaData
                                            {
                                                Width = 100,
                                                Header = "Código",
                                                Renderer = new IntegerRenderer()
                                            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.Id,
                                            new ColumnMetaData
                                            {
                                                Width = 100,
                                                Header = "Pessoa",
                                                Renderer = new IntegerRenderer()
                                            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.NomeRazao,
                                            new ColumnMetaData
                                            {
                                                Width = 300,
                                                Header = "Nome/Razão"
                                            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.CpfCnpj,
                                            new ColumnMetaData
                                            {
                                                Width = 110,
                                                Header = "CPF/CNPJ",
                                                Renderer = new CpfCnpjRenderer()
                                            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotal,
                                        new ColumnMetaData
                                        {
                                            Fixed = true,
                                            Width = 100,
                                            Header = "Valor",
                                            Alignment = Ext.Net.Alignment.Left,
                                            Renderer = new DecimalFlexRenderer()
                                        });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Operacao.Data,
                                            new ColumnMetaData
                                            {
                                                Width = 100,
                                                Header = "Data Criação",
                                                Renderer = new DateRenderer()
                                            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataHoraConfirmacao,
                                            new ColumnMetaData
                                            {
                                                Width = 130,
                                                Header = "Data Confirmação",
                                                Renderer = new DateTimeRenderer()
                                            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.TipoSaida.Descricao,
                                            new ColumnMetaData
                                            {
                                                Width = 150,
                                                Header = "Tipo Saida",
                                                Renderer = new TextRenderer()
                                            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado,
                                            new ColumnMetaData
                                            {
                                                Width = 100,
                                                Header = "Estado",
                                                Renderer = new TextRenderer()
                                            });            

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.Observacoes,
                                        new ColumnMetaData
                                        {
                                            Width = 250,
                                            Header = "Obs"
                                        });

            // Sets the page master's title from the grid title set above.
            this.Master.Title = args.GridPanel.SearchConfig.Title;
        }
        #endregion Consulta
    }

}
