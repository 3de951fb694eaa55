/*
 * Drives a page that records quantities returned against one supplier invoice and then generates a
 * NotaFiscalPropriaVO from them. On the first request, Page_Load loads the
 * NotaFiscalFornecedorDevolucaoVO named by the encrypted PrimaryKey in the query string. Later
 * requests rebuild that header from hiddenNotaPrimaryKey through
 * FillNotaFiscalFornecedorDevolucao. gridProdutos lists items with their remaining quantity,
 * gridDevolucoes lists the recorded return items, and windowDevolucao edits one item, with hidden
 * fields carrying its keys and the Incluir or Editar mode between requests. Each item change
 * recomputes the header totals, and btnConfirmar_Click stores the CFOP before calling the business
 * layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.Gui.Enumeradores;
using Ext.Net;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Core;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Contracts;
using PelnoDex.Business.Operacoes.NotaFiscal;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Web.Operacoes.NotaFiscal.Propria;
using PelnoDex.Domain.Enums;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    /// <summary>
    /// Page state lives in controls and hidden fields rather than in instance members. A new
    /// instance serves each request, so NotaFiscalFornecedorDevolucao and OperacaoTipo are refilled
    /// on demand from hiddenNotaPrimaryKey and the query string.
    /// </summary>
    public class FrmNotaFiscalFornecedorDevolucaoOperacao : WPGenerica
    {
        #region Controles

        protected Ext.Net.Viewport Viewport1;
        protected PPanel PPanel1;
        protected Ext.Net.Toolbar Toobar1;
        protected PButton btnConfirmar;
        protected PButton btnCancelar;
        protected PButton btnVoltar;
        protected Ext.Net.ColumnLayout ColumnLayout1;
        protected PPanel PPanel3;
        protected Ext.Net.CompositeField CompositeField1;
        protected PEntitySearchField txtPessoa;
        protected PTextBox txtPessoaDescricao;
        protected Ext.Net.CompositeField CompositeField2;
        protected PEntitySearchField txtModelo;
        protected PTextBox txtModeloDescricao;
        protected Ext.Net.CompositeField CompositeField3;
        protected PEntitySearchField txtCfop;
        protected PTextBox txtCfopDescricao;
        /// <summary>
        /// Holds the return header's primary key in encrypted form. Every handler decrypts it
        /// before use, and it is the only link to the header across direct events.
        /// </summary>
        protected PHidden hiddenNotaPrimaryKey;
        /// <summary>
        /// Holds an OperacaoTipoEnum as an integer: Incluir when the window was opened from
        /// gridProdutos, Editar when it was opened from gridDevolucoes.
        /// btnConfirmarDevolucaoItem_Click reads it to choose between adding to the item quantity
        /// and replacing it.
        /// </summary>
        protected PHidden hiddenOperacao;
        protected PPanel PPanel4;
        protected PTextBox txtSerie;
        protected PTextBox txtNumero;
        protected PTextBox txtChaveFornecedor;
        protected PPanel PPanel9;
        protected PButton btnDevolverTodos;
        protected PPanel PPanel2;
        protected Ext.Net.TabPanel tabPanel;
        protected PPanel pnlProdutos;
        protected PHidden gridProdutosHiddenPreFilters;
        protected Ext.Net.BorderLayout BorderLayout1;
        protected PPanel PPanel16;
        protected Ext.Net.Toolbar toolBarPesquisa;
        protected PButton btnAcoes;
        protected Ext.Net.Menu menuAcoes;
        protected PMenuItem menuDevolucao;
        protected PMenuItem menuDevolverTodos;
        protected UcGridPanel gridProdutos;
        protected PPanel pnlDevolucoes;
        protected PHidden gridDevolucoesHiddenPreFilters;
        protected Ext.Net.BorderLayout BorderLayout2;
        protected PPanel PPanel17;
        protected Ext.Net.Toolbar toolBarPesquisaDevolucoes;
        protected PButton btnAcoesDevolucao;
        protected Ext.Net.Menu menuAcoesDevolucao;
        protected PMenuItem menuEditarItem;
        protected PMenuItem menuExcluirItem;
        protected PMenuItem menuExcluirTodosItens;
        protected UcGridPanel gridDevolucoes;
        protected PWindow windowDevolucao;
        protected PPanel PPanel10;
        protected Ext.Net.Toolbar Toolbar2;
        protected PButton btnConfirmarDevolucaoItem;
        protected PButton btnCancelarDevolucaoItem;
        protected PPanel PPanel11;
        /// <summary>
        /// Quantity typed in windowDevolucao. It is prefilled with the remaining quantity for an
        /// entry from gridProdutos, or with the saved quantity for an edit, and is checked against
        /// the business balance on confirm.
        /// </summary>
        protected PTextBox txtQuantidadeDevolucao;
        /// <summary>
        /// Unencrypted primary key of the supplier item that the window works on. It is blanked
        /// after each successful save or delete.
        /// </summary>
        protected PHidden hiddenNotaFiscalFornecedorItem;
        /// <summary>
        /// Primary key of an existing return item, or empty when the window will create one. Blank
        /// means btnConfirmarDevolucaoItem_Click starts from a new
        /// NotaFiscalFornecedorDevolucaoItemVO.
        /// </summary>
        protected PHidden hiddenNotaFiscalFornecedorDevolucaoItem;

        #endregion Controles

        #region Eventos Protegidos

        /// <summary>
        /// Configures the grid view through UcGridPanel during PreInit, which runs before the
        /// page's controls are initialized.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// Bindings and server-side direct-event handlers are wired on every request, because each
        /// postback is served by a new page instance that needs them again. Loading data and
        /// setting client-side listeners happen only on the first request.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Pega a Pk enviada por parametro na url
            if (Request.QueryString["PrimaryKey"] != null)
            {
                // Kept encrypted as received; LoadNotaFiscalDevolucaoOperacao later overwrites it
                // with a fresh encryption of the key it actually loaded.
                this.hiddenNotaPrimaryKey.StatelessValue = Request.QueryString["PrimaryKey"];
            }

            // Read on every request because btnConfirmar_Click, which runs on a postback, needs it
            // to build the parent tab id.
            TabId = Request.QueryString["TabId"];

            // These VO instances only serve as roots of the expressions that name the bound
            // columns; their values are never read.
            NotaFiscalFornecedorVO notaFiscalFornecedor = new NotaFiscalFornecedorVO();
            this.txtPessoa.SetDataColumn(() => notaFiscalFornecedor.Pessoa);
            this.txtPessoa.DefaultTextControl = this.txtPessoaDescricao;
            this.txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            // ConsultaUrl is set per field, while the trigger-click and special-key handlers are
            // the same shared ones for Pessoa, Modelo and CFOP.
            this.txtPessoa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtPessoa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;


            this.txtModelo.SetDataColumn(() => notaFiscalFornecedor.Modelo);
            this.txtModelo.DefaultTextControl = this.txtModeloDescricao;
            this.txtModelo.ConsultaUrl = "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalModelo.aspx";
            this.txtModelo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtModelo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;


            EfdCfopVO cfop = new EfdCfopVO();
            // Unlike the other search fields, the CFOP field binds to the entity itself rather
            // than to a property of the invoice.
            this.txtCfop.SetDataColumn(() => cfop);
            this.txtCfop.DefaultTextControl = this.txtCfopDescricao;
            this.txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            this.txtCfop.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtCfop.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // Limits the CFOP search to entries whose IsDevolucao is true.
            this.txtCfop.AddPreFilter(() => cfop.IsDevolucao, true, false);

            this.txtSerie.SetDataColumn(() => notaFiscalFornecedor.Serie);

            this.txtNumero.SetDataColumn(() => notaFiscalFornecedor.Numero);

            // Editing opens the window directly. menuDevolverTodos, menuExcluirItem and
            // menuExcluirTodosItens first show a yes/no confirmation, and the answer reaches the
            // matching DirectMethod as its bool argument.
            this.menuDevolucao.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuDevolucao_Click);
            this.menuDevolverTodos.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente excluir todas devoluções?", menuDevolverTodos_Click);
            this.menuEditarItem.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuEditarItem_Click);
            this.menuExcluirItem.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente excluir a devolução?", menuExcluirItem_Click);
            this.menuExcluirTodosItens.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente excluir todas devoluções?", menuExcluirTodosItens_Click);

            // Moves focus from the quantity box to the window's confirm button.
            this.txtQuantidadeDevolucao.NextComponentFocus = this.btnConfirmarDevolucaoItem;

            #region UCGridPanel

            // PrepareGrid builds the columns and PrepareGridFilters adds the invoice filters. A
            // double-click on a product row opens the return window just as menuDevolucao does.
            this.gridProdutos.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(gridProdutos_FrmLoad);
            this.gridProdutos.HiddenPreFilters = this.gridProdutosHiddenPreFilters;
            this.gridProdutos.PrepareGridFilters += new Action(gridProdutos_PrepareGridFilters);
            this.gridProdutos.DirectEvents.RowDblClick.Event += new ComponentDirectEvent.DirectEventHandler(gridProdutos_RowDblClick);

            // A double-click on a return row edits it just as menuEditarItem does.
            this.gridDevolucoes.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(gridDevolucoes_FrmLoad);
            this.gridDevolucoes.HiddenPreFilters = this.gridDevolucoesHiddenPreFilters;
            this.gridDevolucoes.PrepareGridFilters += new Action(gridDevolucoes_PrepareGridFilters);
            this.gridDevolucoes.DirectEvents.RowDblClick.Event += new ComponentDirectEvent.DirectEventHandler(gridDevolucoes_RowDblClick);

            #endregion UCGridPanel

            // On postbacks the controls keep their values, and the header is rebuilt lazily from
            // the hidden key by whichever handler needs it.
            if (!this.IsPostBack)
            {
                // Voltar and Cancelar run the same client script that btnConfirmar_Click calls
                // after generating the invoice. The item window's cancel button only hides the
                // window and leaves the hidden keys as they were.
                this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                this.btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                this.btnCancelarDevolucaoItem.Listeners.Click.Handler = ExtHelper.Hide(this.windowDevolucao);

                // The key is decrypted here. If it is missing, the form stays empty and the grid
                // filters add no invoice restriction.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenNotaPrimaryKey.StatelessValue)))
                {
                    LoadNotaFiscalDevolucaoOperacao(EncryptUtils.Decrypt(FormaterUtils.FormatString(this.hiddenNotaPrimaryKey.StatelessValue)));
                }

                if (Request.QueryString["OperacaoTipo"] != null)
                {
                    // OperacaoTipo arrives encrypted and is matched by enum name; Detalhar makes
                    // the page read-only through BlockEdit.
                    this.OperacaoTipo = EnumUtils.GetEnumByName<OperacaoTipoEnum>(EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]));

                    if (this.OperacaoTipo == OperacaoTipoEnum.Detalhar)
                    {
                        this.BlockEdit(true);
                    }
                }
            }
        }
        #endregion Eventos Protegidos

        #region Propriedades

        /// <summary>
        /// Tab id taken from the query string; btnConfirmar_Click prefixes it with "parent." to
        /// build parentTabId for the generated invoice.
        /// </summary>
        protected string TabId { get; set; }

        /// <summary>
        /// Not retained between requests, so gridProdutos_PrepareGridFilters reads it again from
        /// the query string.
        /// </summary>
        public OperacaoTipoEnum OperacaoTipo { get; set; }

        /// <summary>
        /// Return header for the current request. LoadNotaFiscalDevolucaoOperacao loads it fully on
        /// the first request, and FillNotaFiscalFornecedorDevolucao fills only its key columns on
        /// later ones. It is null until one of them runs.
        /// </summary>
        protected NotaFiscalFornecedorDevolucaoVO NotaFiscalFornecedorDevolucao { get; set; }

        #endregion Propriedades

        #region Métodos Privados

        /// <summary>
        /// With true, the page shows only Voltar and disables the CFOP and person fields, the
        /// confirm and cancel buttons and all five item menus; false restores editing. Modelo,
        /// série and número fields are not touched here.
        /// </summary>
        private void BlockEdit(bool value)
        {
            this.btnConfirmar.Hidden = value;
            this.btnCancelar.Hidden = value;
            this.btnVoltar.Hidden = !value;

            this.txtCfop.Disabled = value;
            this.txtPessoa.Disabled = value;

            this.btnConfirmar.Disabled = value;
            this.btnCancelar.Disabled = value;

            this.menuDevolucao.Disabled = value;
            this.menuDevolverTodos.Disabled = value;
            this.menuEditarItem.Disabled = value;
            this.menuExcluirItem.Disabled = value;
            this.menuExcluirTodosItens.Disabled = value;
        }

        /// <summary>
        /// Loads the header with the listed invoice, person, model and CFOP columns and copies them
        /// into the form. When the header has no CFOP yet, it proposes one from the return tax rule
        /// of the invoice's first item, choosing between CfopSaida and CfopSaidaFora by comparing
        /// the municipality Sigla of the company with that of the person. If that yields nothing,
        /// it falls back to the company's default supplier return CFOP.
        /// </summary>
        private void LoadNotaFiscalDevolucaoOperacao(string primaryKey)
        {
            // This instance only names columns in the expression list; the loaded data goes into
            // the NotaFiscalFornecedorDevolucao property.
            NotaFiscalFornecedorDevolucaoVO notaFiscalFornecedorDevolucao = new NotaFiscalFornecedorDevolucaoVO();
            NotaFiscalFornecedorDevolucao = new NotaFiscalFornecedorDevolucaoVO();
            // FillEntity loads by the decrypted primary key and returns the filled object, which
            // replaces the blank instance created just above.
            NotaFiscalFornecedorDevolucao = EntityUtils.FillEntity<NotaFiscalFornecedorDevolucaoVO>(NotaFiscalFornecedorDevolucao, primaryKey,
                                               ExpressionList.New(() => notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Modelo.Id,
                                                                  () => notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Modelo.Descricao,
                                                                  () => notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Empresa.Id,
                                                                  () => notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Pessoa.Id,
                                                                  () => notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Pessoa.NomeRazao,
                                                                  () => notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Pessoa.ApelidoFantasia,
                                                                  () => notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Serie,
                                                                  () => notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Numero,
                                                                  () => notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Chave,
                                                                  () => notaFiscalFornecedorDevolucao.Cfop.Id,
                                                                  () => notaFiscalFornecedorDevolucao.Cfop.Descricao,
                                                                  () => notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.DestinatarioPessoa.Id,
                                                                  () => notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.DestinatarioPessoa.NomeRazao,
                                                                  () => notaFiscalFornecedorDevolucao.NotaFiscalFornecedor.DestinatarioPessoa.ApelidoFantasia));

            // Re-encrypts the key that was actually loaded, so later handlers decrypt the same
            // value.
            this.hiddenNotaPrimaryKey.StatelessValue = EncryptUtils.Encrypt(NotaFiscalFornecedorDevolucao.PrimaryKey);

            // Fills the person field from the loaded invoice, using the Pessoa Id, NomeRazao and
            // ApelidoFantasia requested above.
            this.txtPessoa.SearchEntity(NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Pessoa);

            // Preenche Codigo fiscal
            if (NotaFiscalFornecedorDevolucao.Cfop != null)
            {
                // A CFOP already saved on the header takes precedence over any computed proposal.
                this.txtCfop.SearchEntity(NotaFiscalFornecedorDevolucao.Cfop);
            }
            else
            {
                // Define Cfop pela regra tributária
                EfdCfopVO cfop = null;
                // Looks up the invoice's items by company, person, model, série and número and
                // keeps the first one returned, reading only the return tax rule id of its
                // packaging.
                NotaFiscalFornecedorItemVO notaFiscalFornecedorPrimeiroItem = new NotaFiscalFornecedorItemVO();
                notaFiscalFornecedorPrimeiroItem = EntityUtils.GetAll<NotaFiscalFornecedorItemVO>(notaFiscalFornecedorPrimeiroItem,
                                                             ExpressionList.New(() => notaFiscalFornecedorPrimeiroItem.ProdutoEmbalagem.RegraTributaria.IdRegraTributariaDevolucao),
                                                             DetachedCriteria.New(() => notaFiscalFornecedorPrimeiroItem.NotaFiscalFornecedor.Empresa.Id == NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Empresa.Id,
                                                                                              () => notaFiscalFornecedorPrimeiroItem.NotaFiscalFornecedor.Pessoa.Id == NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Pessoa.Id,
                                                                                              () => notaFiscalFornecedorPrimeiroItem.NotaFiscalFornecedor.Modelo.Id == NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Modelo.Id,
                                                                                              () => notaFiscalFornecedorPrimeiroItem.NotaFiscalFornecedor.Serie == NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Serie,
                                                                                              () => notaFiscalFornecedorPrimeiroItem.NotaFiscalFornecedor.Numero == NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Numero), 1).FirstOrDefault();
                // Null-conditional access skips the rule lookup when there is no item, packaging,
                // rule or return rule id; cfop then stays null and the default below applies.
                if (notaFiscalFornecedorPrimeiroItem?.ProdutoEmbalagem?.RegraTributaria?.IdRegraTributariaDevolucao != null)
                {
                    RegraTributariaVO regraTributariaDevolucao = new RegraTributariaVO();
                    // Only the two candidate CFOP ids of the return rule are needed.
                    regraTributariaDevolucao = EntityUtils.GetEntityByCriteria<RegraTributariaVO>(regraTributariaDevolucao,
                                                                ExpressionList.New(() => regraTributariaDevolucao.CfopSaida.Id,
                                                                                   () => regraTributariaDevolucao.CfopSaidaFora.Id),
                                                                DetachedCriteria.New(() => regraTributariaDevolucao.Id == notaFiscalFornecedorPrimeiroItem.ProdutoEmbalagem.RegraTributaria.IdRegraTributariaDevolucao));
                    if (regraTributariaDevolucao != null)
                    {
                        PessoaVW pessoa = new PessoaVW();
                        // The municipality Sigla of each side is read through the person view and
                        // the company view by their ids.
                        pessoa = EntityUtils.GetEntityByCriteria<PessoaVW>(pessoa,
                                                    ExpressionList.New(() => pessoa.Endereco.Municipio.Sigla),
                                                    DetachedCriteria.New(() => pessoa.Id == NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Pessoa.Id));

                        EmpresaVW empresa = new EmpresaVW();
                        empresa = EntityUtils.GetEntityByCriteria<EmpresaVW>(empresa,
                                                     ExpressionList.New(() => empresa.Endereco.Municipio.Sigla),
                                                     DetachedCriteria.New(() => empresa.Id == NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Empresa.Id));

                        // If the company's Sigla and the person's Sigla differ, CfopSaidaFora is
                        // chosen; if they are equal, CfopSaida is chosen.
                        if (empresa.Endereco.Municipio.Sigla != pessoa.Endereco.Municipio.Sigla)
                        {
                            cfop = regraTributariaDevolucao.CfopSaidaFora;
                        }
                        else
                        {
                            cfop = regraTributariaDevolucao.CfopSaida;
                        }
                    }
                }
                // Define Cfop Padrão caso não esteja entre as situações acima
                cfop = cfop ?? PreferenciaEmpresaEFDBusiness.GetCfopDevolucaoPadraoFornecedor(this.Page.GetEmpresaLogada());

                if (cfop != null)
                {
                    // Reloads Id and Descricao so the search field can show the description next
                    // to the code.
                    this.txtCfop.SearchEntity(EntityUtils.FillEntity<EfdCfopVO>(cfop, ExpressionList.New(() => cfop.Id,
                                                                                                         () => cfop.Descricao)));
                }
            }

            // The (string)null cast picks the FillEntity overload whose second parameter is a
            // string. The Modelo already carries its Id from the header load.
            this.txtModelo.SearchEntity(EntityUtils.FillEntity<NotaFiscalModeloVO>(NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Modelo, (string)null));
            // Serie, Numero and Chave come straight from the loaded invoice.
            txtSerie.SetTextValue(NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Serie, false);
            txtNumero.SetTextValue(NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Numero, false);
            txtChaveFornecedor.SetTextValue(NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Chave, false);
        }

        /// <summary>
        /// Errors from ShowDevolucaoItem, including failed lookups, are shown as an application
        /// error instead of escaping the direct event.
        /// </summary>
        public void menuDevolucao_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                ShowDevolucaoItem();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Same behaviour as menuDevolucao_Click, for a double-clicked product row.
        /// </summary>
        private void gridProdutos_RowDblClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                ShowDevolucaoItem();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Prepares windowDevolucao for the selected gridProdutos row. It reloads that row's
        /// remaining quantity, then looks for a return item already recorded for the same supplier
        /// item, invoice keys and Operacao. If one exists, its keys go into the hidden fields so
        /// that confirming adds to it. Otherwise the return-item key is blanked and the supplier
        /// item key comes from the view row. The mode is set to Incluir in both cases, so the typed
        /// quantity is added to any existing quantity rather than replacing it.
        /// </summary>
        public void ShowDevolucaoItem()
        {
            Ext.Net.RowSelectionModel sm = this.gridProdutos.RowSelecionModel;
            if (sm.SelectedIndex < 0)
            {
                ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                return;
            }

            // Each direct event gets a new page instance, so the header is rebuilt from the hidden
            // key when needed. The criteria below read its company, person, model, série, número
            // and Operacao.
            if (this.NotaFiscalFornecedorDevolucao == null)
            {
                this.FillNotaFiscalFornecedorDevolucao(Veltatec.Base.Utils.EncryptUtils.Decrypt(Veltatec.Base.Utils.FormaterUtils.FormatString(this.hiddenNotaPrimaryKey.StatelessValue)));
            }

            NotaFiscalFornecedorItemNaoDevolvidoVW notaFiscalFornecedorItemNaoDevolvidoVW = new NotaFiscalFornecedorItemNaoDevolvidoVW();
            NotaFiscalFornecedorItemNaoDevolvidoVW notaFiscalFornecedorItemNaoDevolvido;
            // SelectedRecordID is the key of a NotaFiscalFornecedorItemNaoDevolvidoVW row, because
            // gridProdutos_FrmLoad sets that type as the grid's entity.
            notaFiscalFornecedorItemNaoDevolvido = EntityUtils.GetEntityByCriteria<NotaFiscalFornecedorItemNaoDevolvidoVW>(notaFiscalFornecedorItemNaoDevolvidoVW,
                                                        ExpressionList.New(() => notaFiscalFornecedorItemNaoDevolvidoVW.Id,
                                                                           () => notaFiscalFornecedorItemNaoDevolvidoVW.QuantidadeNaoDevolvida),
                                                        DetachedCriteria.NewFromKeys<NotaFiscalFornecedorItemNaoDevolvidoVW>(notaFiscalFornecedorItemNaoDevolvidoVW, sm.SelectedRecordID));

            NotaFiscalFornecedorDevolucaoItemVO notaFiscalFornecedorDevolucaoItemVO = new NotaFiscalFornecedorDevolucaoItemVO();
            notaFiscalFornecedorDevolucaoItemVO = EntityUtils.GetEntityByCriteria<NotaFiscalFornecedorDevolucaoItemVO>(notaFiscalFornecedorDevolucaoItemVO,
                                                        ExpressionList.New(() => notaFiscalFornecedorDevolucaoItemVO.Id,
                                                                           () => notaFiscalFornecedorDevolucaoItemVO.NotaFiscalFornecedorItem.Id,
                                                                           () => notaFiscalFornecedorDevolucaoItemVO.Quantidade,
                                                                           () => notaFiscalFornecedorDevolucaoItemVO.NotaFiscalFornecedorItemPrimaryKey),
                                                        DetachedCriteria.New(() => notaFiscalFornecedorDevolucaoItemVO.NotaFiscalFornecedorItem.Id == notaFiscalFornecedorItemNaoDevolvido.Id,
                                                                             () => notaFiscalFornecedorDevolucaoItemVO.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Empresa.Id == NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Empresa.Id,
                                                                             () => notaFiscalFornecedorDevolucaoItemVO.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Pessoa.Id == NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Pessoa.Id,
                                                                             () => notaFiscalFornecedorDevolucaoItemVO.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Modelo.Id == NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Modelo.Id,
                                                                             () => notaFiscalFornecedorDevolucaoItemVO.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Serie == NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Serie,
                                                                             () => notaFiscalFornecedorDevolucaoItemVO.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Numero == NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Numero,
                                                                             () => notaFiscalFornecedorDevolucaoItemVO.NotaFiscalFornecedorDevolucao.Operacao.Id == NotaFiscalFornecedorDevolucao.Operacao.Id));
            // Prefilled with the remaining quantity read from the view, not with any quantity
            // already saved on a return item.
            txtQuantidadeDevolucao.SetTextValue(notaFiscalFornecedorItemNaoDevolvido.QuantidadeNaoDevolvida, false);
            if (notaFiscalFornecedorDevolucaoItemVO != null)
            {
                this.hiddenNotaFiscalFornecedorDevolucaoItem.StatelessValue = notaFiscalFornecedorDevolucaoItemVO.PrimaryKey;
                this.hiddenNotaFiscalFornecedorItem.StatelessValue = notaFiscalFornecedorDevolucaoItemVO.NotaFiscalFornecedorItem.PrimaryKey;
            }
            else
            {
                this.hiddenNotaFiscalFornecedorDevolucaoItem.StatelessValue = "";
                this.hiddenNotaFiscalFornecedorItem.StatelessValue = notaFiscalFornecedorItemNaoDevolvido.PrimaryKey;
            }
            this.hiddenOperacao.StatelessValue = OperacaoTipoEnum.Incluir.ToInteger();

            this.windowDevolucao.Show();
        }

        /// <summary>
        /// Same behaviour as menuEditarItem_Click, for a double-clicked return row.
        /// </summary>
        private void gridDevolucoes_RowDblClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                EditarDevolucaoItem();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Shows failures of EditarDevolucaoItem as an application error.
        /// </summary>
        public void menuEditarItem_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                EditarDevolucaoItem();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Prepares windowDevolucao to change the selected gridDevolucoes row: the row's key and
        /// its supplier item key go into the hidden fields, and the box shows the saved quantity.
        /// Editar mode makes btnConfirmarDevolucaoItem_Click replace the quantity, allowing up to
        /// the business balance plus this saved amount.
        /// </summary>
        public void EditarDevolucaoItem()
        {
            // Verifica se existe uma linha selecionada
            Ext.Net.RowSelectionModel sm = this.gridDevolucoes.RowSelecionModel;
            if (sm.SelectedIndex < 0)
            {
                ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                return;
            }

            NotaFiscalFornecedorDevolucaoItemVO notaFiscalFornecedorDevolucaoItemVO = new NotaFiscalFornecedorDevolucaoItemVO();
            // SelectedRecordID is a NotaFiscalFornecedorDevolucaoItemVO key, matching the entity
            // type that gridDevolucoes_FrmLoad sets.
            notaFiscalFornecedorDevolucaoItemVO = EntityUtils.FillEntity<NotaFiscalFornecedorDevolucaoItemVO>(notaFiscalFornecedorDevolucaoItemVO, sm.SelectedRecordID,
                                                  ExpressionList.New(() => notaFiscalFornecedorDevolucaoItemVO.Id,
                                                                     () => notaFiscalFornecedorDevolucaoItemVO.Quantidade,
                                                                     () => notaFiscalFornecedorDevolucaoItemVO.NotaFiscalFornecedorItemPrimaryKey));
            this.hiddenNotaFiscalFornecedorDevolucaoItem.StatelessValue = notaFiscalFornecedorDevolucaoItemVO.PrimaryKey;
            this.hiddenNotaFiscalFornecedorItem.StatelessValue = notaFiscalFornecedorDevolucaoItemVO.NotaFiscalFornecedorItemPrimaryKey;
            txtQuantidadeDevolucao.SetTextValue(notaFiscalFornecedorDevolucaoItemVO.Quantidade.ToDecimal(), false);
            this.hiddenOperacao.StatelessValue = OperacaoTipoEnum.Editar.ToInteger();

            this.windowDevolucao.Show();
        }

        /// <summary>
        /// Called from the client after the yes/no confirmation; false means the user declined and
        /// nothing happens. In one transaction it records every remaining quantity of the invoice.
        /// A return item that already exists for the same supplier item and Operacao is increased,
        /// and any other item gets a new return item. After commit, CorrigeTotais recomputes the
        /// header totals and reloads both grids; a failure in the loop rolls back all items and
        /// shows the error.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor", ShowMask = true)]
        public void menuDevolverTodos_Click(bool value)
        {
            if (!value)
            {
                return;
            }

            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    entityManager.BeginTransaction();

                    // Refilled because this instance is new for the direct call.
                    if (this.NotaFiscalFornecedorDevolucao == null)
                    {
                        this.FillNotaFiscalFornecedorDevolucao(Veltatec.Base.Utils.EncryptUtils.Decrypt(Veltatec.Base.Utils.FormaterUtils.FormatString(this.hiddenNotaPrimaryKey.StatelessValue)));
                    }

                    NotaFiscalFornecedorItemNaoDevolvidoVW notaFiscalFornecedorItemNaoDevolvidoVW = new NotaFiscalFornecedorItemNaoDevolvidoVW();
                    IList<NotaFiscalFornecedorItemNaoDevolvidoVW> notaFiscalFornecedorItensNaoDevolvidos;
                    // Reads the not-returned rows through the transaction's entity manager,
                    // together with the invoice keys needed to match existing return items below.
                    notaFiscalFornecedorItensNaoDevolvidos = entityManager.GetAllList<NotaFiscalFornecedorItemNaoDevolvidoVW>(notaFiscalFornecedorItemNaoDevolvidoVW,
                                                                 ExpressionList.New(() => notaFiscalFornecedorItemNaoDevolvidoVW.Id,
                                                                                    () => notaFiscalFornecedorItemNaoDevolvidoVW.ValorUnitarioLiquido,
                                                                                    () => notaFiscalFornecedorItemNaoDevolvidoVW.Quantidade,
                                                                                    () => notaFiscalFornecedorItemNaoDevolvidoVW.QuantidadeNaoDevolvida,
                                                                                    () => notaFiscalFornecedorItemNaoDevolvidoVW.ProdutoEmbalagem.Id,
                                                                                    () => notaFiscalFornecedorItemNaoDevolvidoVW.NotaFiscalFornecedor.Numero,
                                                                                    () => notaFiscalFornecedorItemNaoDevolvidoVW.NotaFiscalFornecedor.Pessoa.Id,
                                                                                    () => notaFiscalFornecedorItemNaoDevolvidoVW.NotaFiscalFornecedor.Modelo.Id,
                                                                                    () => notaFiscalFornecedorItemNaoDevolvidoVW.NotaFiscalFornecedor.Serie,
                                                                                    () => notaFiscalFornecedorItemNaoDevolvidoVW.NotaFiscalFornecedor.Empresa.Id),
                                                                 DetachedCriteria.New(() => notaFiscalFornecedorItemNaoDevolvidoVW.NotaFiscalFornecedor.Numero == NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Numero,
                                                                                                  () => notaFiscalFornecedorItemNaoDevolvidoVW.NotaFiscalFornecedor.Pessoa.Id == NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Pessoa.Id,
                                                                                                  () => notaFiscalFornecedorItemNaoDevolvidoVW.NotaFiscalFornecedor.Modelo.Id == NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Modelo.Id,
                                                                                                  () => notaFiscalFornecedorItemNaoDevolvidoVW.NotaFiscalFornecedor.Serie == NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Serie,
                                                                                                  () => notaFiscalFornecedorItemNaoDevolvidoVW.NotaFiscalFornecedor.Empresa.Id == NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Empresa.Id));
                    // Stops with a message when the view returns no rows for the invoice.
                    if (notaFiscalFornecedorItensNaoDevolvidos.Count == 0)
                    {
                        ControlUtils.ShowMessageBox("Todos os produto já foram devolvidos.");
                        return;
                    }

                    foreach (NotaFiscalFornecedorItemNaoDevolvidoVW notaFiscalFornecedorItemNaoDevolvido in notaFiscalFornecedorItensNaoDevolvidos)
                    {
                        NotaFiscalFornecedorDevolucaoItemVO notaFiscalFornecedorDevolucaoItemVO = new NotaFiscalFornecedorDevolucaoItemVO();
                        // Passing entityManager runs this lookup inside the open transaction.
                        NotaFiscalFornecedorDevolucaoItemVO notaFiscalFornecedorDevolucaoItem = EntityUtils.GetEntityByCriteria<NotaFiscalFornecedorDevolucaoItemVO>(entityManager, notaFiscalFornecedorDevolucaoItemVO,
                                                                                                        ExpressionList.New(() => notaFiscalFornecedorDevolucaoItemVO.Id,
                                                                                                                           () => notaFiscalFornecedorDevolucaoItemVO.Quantidade),
                                                                                                        DetachedCriteria.New(() => notaFiscalFornecedorDevolucaoItemVO.NotaFiscalFornecedorItem.Id == notaFiscalFornecedorItemNaoDevolvido.Id,
                                                                                                                             () => notaFiscalFornecedorDevolucaoItemVO.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Numero == notaFiscalFornecedorItemNaoDevolvido.NotaFiscalFornecedor.Numero,
                                                                                                                             () => notaFiscalFornecedorDevolucaoItemVO.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Pessoa.Id == notaFiscalFornecedorItemNaoDevolvido.NotaFiscalFornecedor.Pessoa.Id,
                                                                                                                             () => notaFiscalFornecedorDevolucaoItemVO.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Modelo.Id == notaFiscalFornecedorItemNaoDevolvido.NotaFiscalFornecedor.Modelo.Id,
                                                                                                                             () => notaFiscalFornecedorDevolucaoItemVO.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Serie == notaFiscalFornecedorItemNaoDevolvido.NotaFiscalFornecedor.Serie,
                                                                                                                             () => notaFiscalFornecedorDevolucaoItemVO.NotaFiscalFornecedorItem.NotaFiscalFornecedor.Empresa.Id == notaFiscalFornecedorItemNaoDevolvido.NotaFiscalFornecedor.Empresa.Id,
                                                                                                                             () => notaFiscalFornecedorDevolucaoItemVO.NotaFiscalFornecedorDevolucao.Operacao.Id == NotaFiscalFornecedorDevolucao.Operacao.Id,
                                                                                                                             () => notaFiscalFornecedorDevolucaoItemVO.NotaFiscalFornecedorDevolucao.Operacao.Empresa.Id == NotaFiscalFornecedorDevolucao.Operacao.Empresa.Id));
                        if (notaFiscalFornecedorDevolucaoItem != null)
                        {
                            // MakeLoaded precedes the partial save, as it does before the other
                            // partial saves in this file.
                            notaFiscalFornecedorDevolucaoItem.MakeLoaded();

                            // Soma itens ao que ja existe
                            notaFiscalFornecedorDevolucaoItem.Quantidade = notaFiscalFornecedorDevolucaoItem.Quantidade + notaFiscalFornecedorItemNaoDevolvido.QuantidadeNaoDevolvida;

                            notaFiscalFornecedorDevolucaoItem.DataUltimaAlteracao = DateTime.Now;
                            notaFiscalFornecedorDevolucaoItem.UsuarioUltimaAlteracao = this.Page.GetUsuarioLogado();

                            // The total is recomputed from the full new quantity rather than
                            // increased by the added part. Example: unit value 12.50, existing
                            // quantity 2 and remaining 4 give quantity 6 and a total of 75.00.
                            notaFiscalFornecedorDevolucaoItem.ValorTotalLiquido = notaFiscalFornecedorItemNaoDevolvido.ValorUnitarioLiquido * notaFiscalFornecedorDevolucaoItem.Quantidade;

                            // Only the four changed columns are written; the other columns of the
                            // row stay untouched.
                            entityManager.Save(notaFiscalFornecedorDevolucaoItem, () => notaFiscalFornecedorDevolucaoItem.Quantidade,
                                                                                  () => notaFiscalFornecedorDevolucaoItem.DataUltimaAlteracao,
                                                                                  () => notaFiscalFornecedorDevolucaoItem.UsuarioUltimaAlteracao,
                                                                                  () => notaFiscalFornecedorDevolucaoItem.ValorTotalLiquido);
                        }
                        else
                        {
                            // No return item exists yet for this supplier item and Operacao, so a
                            // complete one is built and saved with all its columns.
                            notaFiscalFornecedorDevolucaoItem = new NotaFiscalFornecedorDevolucaoItemVO();
                            notaFiscalFornecedorDevolucaoItem.Quantidade = notaFiscalFornecedorItemNaoDevolvido.QuantidadeNaoDevolvida;
                            notaFiscalFornecedorDevolucaoItem.UsuarioUltimaAlteracao = this.Page.GetUsuarioLogado();
                            notaFiscalFornecedorDevolucaoItem.DataUltimaAlteracao = DateTime.Now;
                            notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorDevolucao = NotaFiscalFornecedorDevolucao;
                            // The view row is cast to NotaFiscalFornecedorItemVO to link the new
                            // item, and its PrimaryKey is stored separately as well.
                            notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem = (NotaFiscalFornecedorItemVO)notaFiscalFornecedorItemNaoDevolvido;
                            notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItemPrimaryKey = notaFiscalFornecedorItemNaoDevolvido.PrimaryKey;
                            notaFiscalFornecedorDevolucaoItem.ValorUnitarioLiquido = notaFiscalFornecedorItemNaoDevolvido.ValorUnitarioLiquido;
                            // Example: a remaining quantity of 4 at unit value 12.50 gives a total
                            // of 50.00.
                            notaFiscalFornecedorDevolucaoItem.ValorTotalLiquido = notaFiscalFornecedorItemNaoDevolvido.ValorUnitarioLiquido * notaFiscalFornecedorDevolucaoItem.Quantidade;

                            entityManager.Save(notaFiscalFornecedorDevolucaoItem);
                        }
                    }

                    // All items commit together; if any save in the loop fails, none are kept.
                    entityManager.CommitTransaction();

                    // Runs after the commit in its own entity manager. If it fails, it only shows
                    // a notification and the saved items remain.
                    CorrigeTotais();
                }
                catch (Exception ex)
                {
                    entityManager.RollbackTransaction();
                    ControlUtils.ShowMessageBox(ex);
                }
            }
        }

        /// <summary>
        /// Finishes the return. It requires a CFOP, stores it on the header, and stops if the
        /// header is already Confirmado. It then asks NotaFiscalFornecedorDevolucaoBusiness to
        /// build a NotaFiscalPropriaVO addressed to the person in txtPessoa. The new invoice opens
        /// in a tab in Editar mode, and this page closes with the same script as Voltar. Any
        /// exception, including the missing-CFOP one, is shown as an application error.
        /// </summary>
        public void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                EfdCfopVO cfopVO = new EfdCfopVO();
                // Loads Id, Descricao and the IsEntrada, IsForaUF and IsDevolucao flags of the
                // chosen CFOP; a null result stops the method with an exception.
                EfdCfopVO efdCfop = txtCfop.GetEntity<EfdCfopVO>(ExpressionList.New(() => cfopVO.Id,
                                                                                   () => cfopVO.Descricao,
                                                                                   () => cfopVO.IsEntrada,
                                                                                   () => cfopVO.IsForaUF,
                                                                                   () => cfopVO.IsDevolucao));
                if (efdCfop == null)
                {
                    // The message reaches the user through the catch below.
                    throw new Exception("É necessário selecionar um Cfop.");
                }

                this.NotaFiscalFornecedorDevolucao.MakeLoaded();
                this.NotaFiscalFornecedorDevolucao.Cfop = efdCfop;
                // Only the Cfop column is written, and this happens before the Confirmado check,
                // so the CFOP is stored even when the method returns there.
                EntityUtils.SaveSingleOperation(this.NotaFiscalFornecedorDevolucao, () => this.NotaFiscalFornecedorDevolucao.Cfop);

                // Reloads the invoice through FillEntity before it goes to the business call,
                // replacing the key-only invoice from FillNotaFiscalFornecedorDevolucao.
                this.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor = EntityUtils.FillEntity<NotaFiscalFornecedorVO>(this.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor, (string)null);

                // Verifica se devolução já concluida.
                if (this.NotaFiscalFornecedorDevolucao.Estado == DevolucaoEstadoEnum.Confirmado)
                {
                    ControlUtils.ShowMessageBox("Devolução já concluida.");
                    return;
                }

                PessoaVO destinatarioPessoa = new PessoaVO();
                // The person is read with the name, document, registration and type fields listed
                // and passed as the recipient.
                destinatarioPessoa = this.txtPessoa.GetEntity<PessoaVO>(ExpressionList.New(() => destinatarioPessoa.Id,
                                                                                           () => destinatarioPessoa.NomeRazao,
                                                                                           () => destinatarioPessoa.ApelidoFantasia,
                                                                                           () => destinatarioPessoa.CpfCnpj,
                                                                                           () => destinatarioPessoa.RgIe,
                                                                                           () => destinatarioPessoa.IeProdutor,
                                                                                           () => destinatarioPessoa.TipoPessoa));
                // GerarNotaFiscalPropria receives the logged user, the recipient and the header
                // carrying its reloaded invoice and saved CFOP.
                NotaFiscalPropriaVO notaFiscalPropria = NotaFiscalFornecedorDevolucaoBusiness.GerarNotaFiscalPropria(this.Page.GetUsuarioLogado(), destinatarioPessoa, this.NotaFiscalFornecedorDevolucao);

                PageVO page = Core.Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaOperacao.aspx"];
                string parentTabId = "parent." + TabId;
                // PrimaryKey and OperacaoTipo are encrypted before going into the URL, and the new
                // page receives parentTabId as its TabId.
                ControlUtils.ShowTabCadOperacao(parentTabId, null, "Nota Fiscal Própria", this.Page, String.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}&TabId={3}", page.Url, EncryptUtils.Encrypt(notaFiscalPropria.PrimaryKey), EncryptUtils.Encrypt(EnumUtils.GetValueAsString(OperacaoTipoEnum.Editar)), parentTabId), true);

                // Closes this page with the same script as Voltar and Cancelar, after the new tab
                // has been requested.
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Lighter load used on postbacks. It reads only the invoice's company, model, person,
        /// série and número, plus the Operacao id and its company, which is what the filters and
        /// lookups on this page use. Callers pass the already decrypted key;
        /// LoadNotaFiscalDevolucaoOperacao is the full first-request load.
        /// </summary>
        private void FillNotaFiscalFornecedorDevolucao(string primaryKey)
        {
            NotaFiscalFornecedorDevolucaoVO notaFiscalFornecedorDevolucaoVO = new NotaFiscalFornecedorDevolucaoVO();
            this.NotaFiscalFornecedorDevolucao = EntityUtils.GetEntityByCriteria<NotaFiscalFornecedorDevolucaoVO>(notaFiscalFornecedorDevolucaoVO,
                                                    ExpressionList.New(() => notaFiscalFornecedorDevolucaoVO.NotaFiscalFornecedor.Empresa.Id,
                                                                       () => notaFiscalFornecedorDevolucaoVO.NotaFiscalFornecedor.Modelo.Id,
                                                                       () => notaFiscalFornecedorDevolucaoVO.NotaFiscalFornecedor.Pessoa.Id,
                                                                       () => notaFiscalFornecedorDevolucaoVO.NotaFiscalFornecedor.Serie,
                                                                       () => notaFiscalFornecedorDevolucaoVO.NotaFiscalFornecedor.Numero,
                                                                       () => notaFiscalFornecedorDevolucaoVO.Operacao.Id,
                                                                       () => notaFiscalFornecedorDevolucaoVO.Operacao.Empresa.Id),
                                                    DetachedCriteria.NewFromKeys<NotaFiscalFornecedorDevolucaoVO>(notaFiscalFornecedorDevolucaoVO, primaryKey));
        }

        /// <summary>
        /// Validates and saves the quantity typed in windowDevolucao. The supplier item is loaded
        /// from hiddenNotaFiscalFornecedorItem, and the return item from
        /// hiddenNotaFiscalFornecedorDevolucaoItem, or created new when that field is empty.
        /// NotaFiscalFornecedorDevolucaoBusiness.ItensRestantes supplies the balance. In Editar
        /// mode the limit is the balance plus the saved quantity and the typed value replaces it;
        /// otherwise the limit is the balance and the value is added. Validation errors appear as a
        /// notification and the window stays open.
        /// </summary>
        public void btnConfirmarDevolucaoItem_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // Rebuilt from the hidden key because the page instance is new for this event.
                if (this.NotaFiscalFornecedorDevolucao == null)
                {
                    this.FillNotaFiscalFornecedorDevolucao(Veltatec.Base.Utils.EncryptUtils.Decrypt(Veltatec.Base.Utils.FormaterUtils.FormatString(this.hiddenNotaPrimaryKey.StatelessValue)));
                }

                NotaFiscalFornecedorDevolucaoVO notaFiscalFornecedorDevolucao = this.NotaFiscalFornecedorDevolucao;

                NotaFiscalFornecedorItemVO notaFiscalFornecedorItem = new NotaFiscalFornecedorItemVO();
                // With an empty key, the item stays a blank instance.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenNotaFiscalFornecedorItem.StatelessValue)))
                {
                    NotaFiscalFornecedorItemVO notaFiscalFornecedorItemVO = new NotaFiscalFornecedorItemVO();
                    notaFiscalFornecedorItem = EntityUtils.GetEntityByCriteria<NotaFiscalFornecedorItemVO>(notaFiscalFornecedorItemVO,
                                                                            ExpressionList.New(() => notaFiscalFornecedorItemVO.Id,
                                                                                               () => notaFiscalFornecedorItemVO.ProdutoEmbalagem.Id,
                                                                                               () => notaFiscalFornecedorItemVO.ValorUnitarioLiquido,
                                                                                               () => notaFiscalFornecedorItemVO.ValorUnitarioBruto,
                                                                                               () => notaFiscalFornecedorItemVO.Quantidade),
                                                                            DetachedCriteria.NewFromKeys<NotaFiscalFornecedorItemVO>(notaFiscalFornecedorItemVO, FormaterUtils.FormatString(this.hiddenNotaFiscalFornecedorItem.StatelessValue)));
                }

                // Zero is rejected before any balance check.
                if (txtQuantidadeDevolucao.GetDecimalValue() == 0)
                {
                    throw new Exception("A quantidade não pode ser 0");
                }

                // Quantidade restante devolução
                decimal saldoNota = NotaFiscalFornecedorDevolucaoBusiness.ItensRestantes(notaFiscalFornecedorItem, NotaFiscalFornecedorDevolucao);

                NotaFiscalFornecedorDevolucaoItemVO notaFiscalFornecedorDevolucaoItem = new NotaFiscalFornecedorDevolucaoItemVO();
                // Loads the saved row only when the window was opened for an existing return item;
                // Id and Quantidade are what the checks below need from it.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenNotaFiscalFornecedorDevolucaoItem.StatelessValue)))
                {
                    NotaFiscalFornecedorDevolucaoItemVO notaFiscalDevolucaoVO = new NotaFiscalFornecedorDevolucaoItemVO();
                    notaFiscalFornecedorDevolucaoItem = EntityUtils.GetEntityByCriteria<NotaFiscalFornecedorDevolucaoItemVO>(notaFiscalDevolucaoVO,
                                                                                            ExpressionList.New(() => notaFiscalFornecedorDevolucaoItem.Id,
                                                                                                               () => notaFiscalFornecedorDevolucaoItem.Quantidade),
                                                                                            DetachedCriteria.NewFromKeys<NotaFiscalFornecedorDevolucaoItemVO>(notaFiscalDevolucaoVO,
                                                                                                                                                              FormaterUtils.FormatString(this.hiddenNotaFiscalFornecedorDevolucaoItem.StatelessValue)));

                    notaFiscalFornecedorDevolucaoItem.MakeLoaded();
                }

                // Editar example: with a balance of 4, a saved quantity of 6 and a typed 9, the
                // check passes because 10 is not below 9, and the quantity becomes 9.
                if (FormaterUtils.FormatString(hiddenOperacao.StatelessValue).ToInteger() == OperacaoTipoEnum.Editar.ToInteger())
                {
                    // Faz a soma da quantidade atual com a que o usuario ta digitando
                    if ((saldoNota + notaFiscalFornecedorDevolucaoItem.Quantidade).ToDecimal() < txtQuantidadeDevolucao.GetDecimalValue())
                    {
                        this.txtQuantidadeDevolucao.Focus();
                        throw new Exception("A quantidade para devolução excede a quantidade da nota.\n (Quantidade Nota: " +
                            FormaterUtils.FormatDoubleOrLong((saldoNota + notaFiscalFornecedorDevolucaoItem.Quantidade), 4) + ")");
                    }

                    notaFiscalFornecedorDevolucaoItem.Quantidade = txtQuantidadeDevolucao.GetDecimalValue();
                }
                else
                {
                    // Incluir example: with a balance of 4 and an existing quantity of 2, typing 3
                    // passes and stores 5, while typing 5 fails and shows 4 as the remaining
                    // quantity.
                    if (saldoNota < txtQuantidadeDevolucao.GetDecimalValue())
                    {
                        this.txtQuantidadeDevolucao.Focus();
                        throw new Exception("A quantidade para devolução excede a quantidade restante.\n (Quantidade restante: " + FormaterUtils.FormatDoubleOrLong(saldoNota, 4) + ")");
                    }

                    notaFiscalFornecedorDevolucaoItem.Quantidade = notaFiscalFornecedorDevolucaoItem.Quantidade + txtQuantidadeDevolucao.GetDecimalValue();
                }

                // Audit fields and links are set for both new and existing items, so a new item
                // gets its header, supplier item and unit value here.
                notaFiscalFornecedorDevolucaoItem.UsuarioUltimaAlteracao = this.Page.GetUsuarioLogado();
                notaFiscalFornecedorDevolucaoItem.DataUltimaAlteracao = DateTime.Now;
                notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorDevolucao = notaFiscalFornecedorDevolucao;
                notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItem = notaFiscalFornecedorItem;
                notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorItemPrimaryKey = notaFiscalFornecedorItem.PrimaryKey;
                notaFiscalFornecedorDevolucaoItem.ValorUnitarioLiquido = notaFiscalFornecedorItem.ValorUnitarioLiquido;
                // The line total is the unit value times the resulting quantity; for example,
                // 12.50 times 5 gives 62.50.
                notaFiscalFornecedorDevolucaoItem.ValorTotalLiquido = notaFiscalFornecedorItem.ValorUnitarioLiquido * notaFiscalFornecedorDevolucaoItem.Quantidade;
                // Saves the item and recomputes the header totals in one transaction; an exception
                // from it keeps the window open.
                SaveNotaFiscalFornecedorDevolucao(notaFiscalFornecedorDevolucaoItem);

                Ext.Net.RowSelectionModel sm = this.gridProdutos.RowSelecionModel;
                // Selections are cleared because both grids were reloaded during the save.
                sm.ClearSelections();

                sm = this.gridDevolucoes.RowSelecionModel;
                sm.ClearSelections();

                this.windowDevolucao.Hide();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        /// <summary>
        /// Writes one return item and the header totals in a single transaction. The item is
        /// flushed first so its write is sent before GetQuantidadeTotalDevolucao and
        /// GetValorTotalDevolucao compute the totals, and only those two header columns are saved.
        /// On success both grids reload and the hidden keys are blanked; on failure the transaction
        /// rolls back and the exception goes to the caller.
        /// </summary>
        private void SaveNotaFiscalFornecedorDevolucao(NotaFiscalFornecedorDevolucaoItemVO devolucaoItem)
        {
            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    entityManager.BeginTransaction();

                    // Salva devolução
                    entityManager.Save(devolucaoItem);
                    entityManager.FlushTransaction();

                    this.NotaFiscalFornecedorDevolucao.QuantidadeTotalDevolvida = NotaFiscalFornecedorDevolucaoBusiness.GetQuantidadeTotalDevolucao(this.NotaFiscalFornecedorDevolucao);
                    this.NotaFiscalFornecedorDevolucao.ValorTotalDevolvido = NotaFiscalFornecedorDevolucaoBusiness.GetValorTotalDevolucao(this.NotaFiscalFornecedorDevolucao);
                    // Marked loaded before the partial save of the two totals.
                    this.NotaFiscalFornecedorDevolucao.MakeLoaded();
                    // Atualiza as informações do estorno total ou parcial
                    entityManager.Save(this.NotaFiscalFornecedorDevolucao, () => this.NotaFiscalFornecedorDevolucao.QuantidadeTotalDevolvida, () => this.NotaFiscalFornecedorDevolucao.ValorTotalDevolvido);

                    entityManager.CommitTransaction();

                    // Reloaded only after commit, so the grids show the saved state.
                    gridDevolucoes.Reload();
                    gridProdutos.Reload();

                    // Blanked so the next opening of the window starts from the keys that
                    // ShowDevolucaoItem or EditarDevolucaoItem set.
                    this.hiddenNotaFiscalFornecedorDevolucaoItem.StatelessValue = "";
                    this.hiddenNotaFiscalFornecedorItem.StatelessValue = "";
                }
                catch
                {
                    entityManager.RollbackTransaction();
                    // Rethrown so btnConfirmarDevolucaoItem_Click shows it and keeps the window
                    // open.
                    throw;
                }
            }
        }

        /// <summary>
        /// Recomputes QuantidadeTotalDevolvida and ValorTotalDevolvido through the business layer
        /// after items were changed elsewhere, and saves only those two columns. Unlike
        /// SaveNotaFiscalFornecedorDevolucao, it handles its own failure with a rollback and a
        /// notification instead of rethrowing. It reloads both grids and clears the hidden keys
        /// whether or not the save worked.
        /// </summary>
        private void CorrigeTotais()
        {
            using (IEntityManager objEntityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                // Atualiza totais
                try
                {
                    this.NotaFiscalFornecedorDevolucao.MakeLoaded();
                    // Computed before this manager opens its transaction; only the save runs
                    // inside it.
                    this.NotaFiscalFornecedorDevolucao.QuantidadeTotalDevolvida = NotaFiscalFornecedorDevolucaoBusiness.GetQuantidadeTotalDevolucao(this.NotaFiscalFornecedorDevolucao);
                    this.NotaFiscalFornecedorDevolucao.ValorTotalDevolvido = NotaFiscalFornecedorDevolucaoBusiness.GetValorTotalDevolucao(this.NotaFiscalFornecedorDevolucao);

                    objEntityManager.BeginTransaction();
                    objEntityManager.Save(this.NotaFiscalFornecedorDevolucao, () => this.NotaFiscalFornecedorDevolucao.QuantidadeTotalDevolvida, () => this.NotaFiscalFornecedorDevolucao.ValorTotalDevolvido);
                    objEntityManager.CommitTransaction();
                }
                catch (Exception ex)
                {
                    objEntityManager.RollbackTransaction();
                    ControlUtils.ShowNotificationError("Erro ao gerar Quantidade e Valor Total do Estorno. Erro: " + ex.Message);
                }

                // Runs even when the totals failed, because the items had already been changed by
                // the caller.
                gridDevolucoes.Reload();
                gridProdutos.Reload();

                this.hiddenNotaFiscalFornecedorDevolucaoItem.StatelessValue = "";
                this.hiddenNotaFiscalFornecedorItem.StatelessValue = "";
            }
        }

        /// <summary>
        /// Deletes the selected gridDevolucoes row after the user answers yes, then lets
        /// CorrigeTotais rebuild the header totals and reload the grids. The delete runs as its own
        /// operation, so it remains in effect even if recomputing the totals fails.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor", ShowMask = true)]
        public void menuExcluirItem_Click(bool value)
        {
            try
            {
                if (!value)
                {
                    return;
                }

                // Verifica se existe uma linha selecionada
                Ext.Net.RowSelectionModel sm = this.gridDevolucoes.RowSelecionModel;
                // Without a selection, nothing is deleted.
                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                NotaFiscalFornecedorDevolucaoItemVO notaFiscalFornecedorDevolucaoItem = new NotaFiscalFornecedorDevolucaoItemVO();
                // Only the Id is loaded, which is all that DeleteSingleOperation is given.
                notaFiscalFornecedorDevolucaoItem = EntityUtils.FillEntity<NotaFiscalFornecedorDevolucaoItemVO>(notaFiscalFornecedorDevolucaoItem, sm.SelectedRecordID,
                                                      ExpressionList.New(() => notaFiscalFornecedorDevolucaoItem.Id));

                EntityUtils.DeleteSingleOperation(notaFiscalFornecedorDevolucaoItem);

                CorrigeTotais();

                // The deleted row no longer exists, so its selection is cleared.
                sm.ClearSelections();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        /// <summary>
        /// After a yes, deletes in one transaction every return item whose header has the same
        /// Operacao id and Operacao company, then sets both header totals to zero directly instead
        /// of recomputing them. The inner catch rolls back and rethrows so the outer one shows a
        /// notification; the grids reload and the hidden keys clear only on success.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor", ShowMask = true)]
        public void menuExcluirTodosItens_Click(bool value)
        {
            try
            {
                if (!value)
                {
                    return;
                }

                using (IEntityManager objEntityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        objEntityManager.BeginTransaction();

                        NotaFiscalFornecedorDevolucaoItemVO notaFiscalFornecedorDevolucaoItem = new NotaFiscalFornecedorDevolucaoItemVO();
                        // The criteria use the Operacao id and its company, not the invoice keys
                        // that the grid filters use.
                        objEntityManager.Delete(notaFiscalFornecedorDevolucaoItem,
                                                DetachedCriteria.New(() => notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorDevolucao.Operacao.Id == NotaFiscalFornecedorDevolucao.Operacao.Id,
                                                () => notaFiscalFornecedorDevolucaoItem.NotaFiscalFornecedorDevolucao.Operacao.Empresa.Id == NotaFiscalFornecedorDevolucao.Operacao.Empresa.Id));

                        // Zero is written directly because no items remain for this Operacao after
                        // the delete.
                        NotaFiscalFornecedorDevolucao.QuantidadeTotalDevolvida = 0;
                        NotaFiscalFornecedorDevolucao.ValorTotalDevolvido = 0;
                        NotaFiscalFornecedorDevolucao.MakeLoaded();
                        objEntityManager.Save(NotaFiscalFornecedorDevolucao, () => NotaFiscalFornecedorDevolucao.QuantidadeTotalDevolvida, () => NotaFiscalFornecedorDevolucao.ValorTotalDevolvido);

                        objEntityManager.CommitTransaction();
                    }
                    catch
                    {
                        objEntityManager.RollbackTransaction();
                        throw;
                    }
                }

                // Reloaded outside the transaction, after the commit.
                gridProdutos.Reload();
                gridDevolucoes.Reload();

                this.hiddenNotaFiscalFornecedorDevolucaoItem.StatelessValue = "";
                this.hiddenNotaFiscalFornecedorItem.StatelessValue = "";
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        #region UCGridPanel

        /// <summary>
        /// Restricts the product grid to the items of the loaded invoice by its five key fields.
        /// OperacaoTipo is read again from the query string because it is not kept between
        /// requests.
        /// </summary>
        private void gridProdutos_PrepareGridFilters()
        {
            NotaFiscalFornecedorItemNaoDevolvidoVW entityInstance = new NotaFiscalFornecedorItemNaoDevolvidoVW();
            if (Request.QueryString["OperacaoTipo"] != null)
            {
                this.OperacaoTipo = EnumUtils.GetEnumByName<OperacaoTipoEnum>(EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]));
                if (this.OperacaoTipo == OperacaoTipoEnum.Detalhar)
                {
                    // In Detalhar mode the grid is filtered to Id -1 and the invoice filters are
                    // skipped.
                    gridProdutos.AddPreFilter(() => entityInstance.Id, -1, true);
                    return;
                }
            }

            // Without a header key, no filter is added.
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenNotaPrimaryKey.StatelessValue)))
            {
                if (this.NotaFiscalFornecedorDevolucao == null)
                {
                    this.FillNotaFiscalFornecedorDevolucao(Veltatec.Base.Utils.EncryptUtils.Decrypt(Veltatec.Base.Utils.FormaterUtils.FormatString(this.hiddenNotaPrimaryKey.StatelessValue)));
                }

                // These are the same five keys that the lookups in ShowDevolucaoItem and
                // menuDevolverTodos_Click match on.
                gridProdutos.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Empresa.Id, NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Empresa.Id, true);
                gridProdutos.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Pessoa.Id, NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Pessoa.Id, true);
                gridProdutos.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Modelo.Id, NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Modelo.Id, true);
                gridProdutos.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Serie, NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Serie, true);
                gridProdutos.AddPreFilter(() => entityInstance.NotaFiscalFornecedor.Numero, NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Numero, true);
            }
        }

        /// <summary>
        /// Builds the product grid over NotaFiscalFornecedorItemNaoDevolvidoVW, unpaged and ordered
        /// by Id. The entity type matters, because ShowDevolucaoItem reads SelectedRecordID as a
        /// key of this view.
        /// </summary>
        private void gridProdutos_FrmLoad(ConsultaEventArgs args)
        {
            NotaFiscalFornecedorItemNaoDevolvidoVW entityInstance = new NotaFiscalFornecedorItemNaoDevolvidoVW();
            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;

            // All rows of the invoice load at once, with no pager and no footer toolbar.
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
            args.GridPanel.FooterToolBar.Visible = false;

            args.GridPanel.SearchConfig.UseClientSideRenderer = true;
            // Código shows the view row Id, which is also the supplier item id that
            // ShowDevolucaoItem matches return items against.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id,
                                                                        new ColumnMetaData
                                                                        {
                                                                            Sortable = true,
                                                                            Header = "Código",
                                                                            Width = 100,
                                                                            Renderer = new IntegerRenderer()
                                                                        });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CodigoProduto,
                                                                          new ColumnMetaData
                                                                          {
                                                                              Sortable = true,
                                                                              Header = "Cod. Forn.",
                                                                              Width = 100,
                                                                              Renderer = new IntegerRenderer()
                                                                          });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Ean,
                                                                      new ColumnMetaData
                                                                      {
                                                                          Sortable = true,
                                                                          Header = "Ean",
                                                                          Width = 110,
                                                                          Renderer = new TextRenderer()
                                                                      });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id,
                                                                      new ColumnMetaData
                                                                      {
                                                                          Sortable = true,
                                                                          Header = "Embalagem",
                                                                          Width = 100,
                                                                          Renderer = new IntegerRenderer()
                                                                      });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Produto.Descricao,
                                                                      new ColumnMetaData
                                                                      {
                                                                          Sortable = true,
                                                                          Header = "Descrição",
                                                                          Width = 250,
                                                                          Renderer = new TextRenderer()
                                                                      });
            // Qtde Restante shows QuantidadeNaoDevolvida, the value that ShowDevolucaoItem
            // prefills into the quantity box.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.QuantidadeNaoDevolvida,
                                                                      new ColumnMetaData
                                                                      {
                                                                          Sortable = true,
                                                                          Header = "Qtde Restante",
                                                                          Width = 110,
                                                                          Alignment = Ext.Net.Alignment.Left,
                                                                          Renderer = new DecimalFlexRenderer()
                                                                      });
            // Valor UN shows the gross unit value, while return items are priced with
            // ValorUnitarioLiquido.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioBruto,
                                                                      new ColumnMetaData
                                                                      {
                                                                          Alignment = Ext.Net.Alignment.Left,
                                                                          Header = "Valor UN",
                                                                          Width = 100,
                                                                          Renderer = new DoubleRenderer()
                                                                      });
            // Qtde Nota shows the item's Quantidade, next to the remaining quantity.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade,
                                                                     new ColumnMetaData
                                                                     {
                                                                         Alignment = Ext.Net.Alignment.Left,
                                                                         Header = "Qtde Nota",
                                                                         Width = 100,
                                                                         Renderer = new DoubleRenderer()
                                                                     });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalLiquido,
                                                                     new ColumnMetaData
                                                                     {
                                                                         Alignment = Ext.Net.Alignment.Left,
                                                                         Header = "Total Liq.",
                                                                         Width = 110,
                                                                         Renderer = new DoubleRenderer()
                                                                     });
        }

        /// <summary>
        /// Shows return items with the same invoice keys and the header's Operacao, so items
        /// recorded under another Operacao for the same invoice are left out.
        /// </summary>
        private void gridDevolucoes_PrepareGridFilters()
        {
            NotaFiscalFornecedorDevolucaoItemVO entityInstance = new NotaFiscalFornecedorDevolucaoItemVO();
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(this.hiddenNotaPrimaryKey.StatelessValue)))
            {
                if (this.NotaFiscalFornecedorDevolucao == null)
                {
                    this.FillNotaFiscalFornecedorDevolucao(Veltatec.Base.Utils.EncryptUtils.Decrypt(Veltatec.Base.Utils.FormaterUtils.FormatString(this.hiddenNotaPrimaryKey.StatelessValue)));
                }

                gridDevolucoes.AddPreFilter(() => entityInstance.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Empresa.Id, NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Empresa.Id, true);
                gridDevolucoes.AddPreFilter(() => entityInstance.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Pessoa.Id, NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Pessoa.Id, true);
                gridDevolucoes.AddPreFilter(() => entityInstance.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Modelo.Id, NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Modelo.Id, true);
                gridDevolucoes.AddPreFilter(() => entityInstance.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Serie, NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Serie, true);
                gridDevolucoes.AddPreFilter(() => entityInstance.NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Numero, NotaFiscalFornecedorDevolucao.NotaFiscalFornecedor.Numero, true);
                gridDevolucoes.AddPreFilter(() => entityInstance.NotaFiscalFornecedorDevolucao.Operacao.Id, NotaFiscalFornecedorDevolucao.Operacao.Id, true);
            }
        }

        /// <summary>
        /// Builds the return grid over NotaFiscalFornecedorDevolucaoItemVO, unpaged.
        /// EditarDevolucaoItem and menuExcluirItem_Click read SelectedRecordID as a key of this
        /// type. Unlike gridProdutos, no sort order is set.
        /// </summary>
        private void gridDevolucoes_FrmLoad(ConsultaEventArgs args)
        {
            NotaFiscalFornecedorDevolucaoItemVO entityInstance = new NotaFiscalFornecedorDevolucaoItemVO();
            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;

            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Visible = false;

            args.GridPanel.SearchConfig.UseClientSideRenderer = true;

            // Product columns are reached through the packaging of the linked supplier item.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedorItem.ProdutoEmbalagem.Id,
                                                                      new ColumnMetaData
                                                                      {
                                                                          Sortable = true,
                                                                          Header = "Embalagem",
                                                                          Width = 100,
                                                                          Renderer = new IntegerRenderer()
                                                                      });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedorItem.ProdutoEmbalagem.Ean,
                                                                      new ColumnMetaData
                                                                      {
                                                                          Sortable = true,
                                                                          Header = "Ean",
                                                                          Width = 110,
                                                                          Renderer = new TextRenderer()
                                                                      });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedorItem.ProdutoEmbalagem.Produto.Descricao,
                                                                      new ColumnMetaData
                                                                      {
                                                                          Sortable = true,
                                                                          Header = "Descrição",
                                                                          Width = 250,
                                                                          Renderer = new TextRenderer()
                                                                      });
            // Valor UN here is ValorUnitarioLiquido, copied from the supplier item when the return
            // item was saved.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioLiquido,
                                                                     new ColumnMetaData
                                                                     {
                                                                         Sortable = true,
                                                                         Header = "Valor UN",
                                                                         Width = 100,
                                                                         Renderer = new DoubleRenderer()
                                                                     });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade,
                                                                   new ColumnMetaData
                                                                   {
                                                                       Sortable = true,
                                                                       Header = "Qtd Devol.",
                                                                       Width = 100,
                                                                       Renderer = new DecimalFlexRenderer()
                                                                   });
            // Total Liq. is the stored ValorTotalLiquido, computed as unit value times quantity on
            // each save.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalLiquido,
                                                                   new ColumnMetaData
                                                                   {
                                                                       Sortable = true,
                                                                       Header = "Total Liq.",
                                                                       Width = 110,
                                                                       Renderer = new DoubleRenderer()
                                                                   });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedorItem.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                                                                      new ColumnMetaData
                                                                      {
                                                                          Sortable = true,
                                                                          Header = "UN",
                                                                          Width = 50,
                                                                          Renderer = new TextRenderer()
                                                                      });
        }

        #endregion UCGridPanel

        #endregion Métodos Privados

        #region Propriedades

        /// <summary>
        /// Hides the base Master with a typed version; the cast throws InvalidCastException if the
        /// page runs under a master page of another type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)base.Master; }
        }

        #endregion Propriedades
    }
}
