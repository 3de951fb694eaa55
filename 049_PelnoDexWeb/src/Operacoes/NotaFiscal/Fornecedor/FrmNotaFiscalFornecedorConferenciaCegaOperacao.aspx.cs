/*
 * Runs a blind receiving check of a supplier invoice. The invoice header is shown read-only; the
 * user counts products, and each count is stored as an item alongside the quantity the invoice
 * lists, so differences are flagged. Page_Load wires the controls and, on the first request, loads
 * the invoice and any open check. Direct events pass state between requests through hidden fields:
 * the encrypted invoice key, the encrypted check key and the plain key of the item being edited.
 * The NotaFiscalFornecedorConferenciaCega property is rebuilt from those fields in each handler.
 * Item entry and the final confirmation both need the check key, so a check must be started or
 * reopened first.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using PelnoDex.Web.UI.Entity.Controls;
using Veltatec.Data;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorConferenciaCegaOperacao : WPGenerica
    {
        /// <summary>
        /// Holds the tab identifier from the query string, already decrypted; it is left unset when
        /// the parameter is absent.
        /// </summary>
        protected string TabId { get; set; }
        /// <summary>
        /// Holds the page mode decrypted from the query string; only the Detalhar value changes
        /// behaviour, switching the page to read-only on the first load.
        /// </summary>
        protected OperacaoTipoEnum OperacaoTipo { get; set; }
        /// <summary>
        /// Holds the check being worked on. Page_Load may give it only a key, and handlers rebuild
        /// it from the hidden check key on each request. Its value does not survive between
        /// requests unless it is set again.
        /// </summary>
        protected NotaFiscalFornecedorConferenciaCegaVO NotaFiscalFornecedorConferenciaCega { get; set; }

        /// <summary>
        /// Runs on every request. The binding and event wiring must be repeated each time, because
        /// the page object is recreated per request and the direct events raise their handlers only
        /// if the handlers are attached again. Loading data and the close listeners happen only on
        /// the first request.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            if (Request.QueryString["PrimaryKey"] != null)
            {
                // The invoice key is stored exactly as it arrives, still encrypted. Every reader
                // of this hidden field calls Decrypt on it before use.
                hiddenNotaFornecedorPrimaryKey.StatelessValue = Request.QueryString["PrimaryKey"];
            }

            if (Request.QueryString["TabId"] != null)
            {
                TabId = EncryptUtils.Decrypt(Request.QueryString["TabId"]);
            }

            if (Request.QueryString["OperacaoTipo"] != null)
            {
                // The decrypted text must match an OperacaoTipoEnum member name; this page only
                // tests for Detalhar afterwards.
                OperacaoTipo = EnumUtils.GetEnumByName<OperacaoTipoEnum>(EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]));
            }

            if(Request.QueryString["ConferenciaCegaPrimaryKey"] != null)
            {
                // Gives a key-only check object to LoadNotaFiscal, which passes it to the business
                // lookup of the open check. With no such parameter the property stays null and the
                // lookup receives null.
                NotaFiscalFornecedorConferenciaCega = new NotaFiscalFornecedorConferenciaCegaVO();

                ManagedEntityUtils.SetPrimaryKey(NotaFiscalFornecedorConferenciaCega, EncryptUtils.Decrypt(Request.QueryString["ConferenciaCegaPrimaryKey"]));
            }

            // Used only as a template so the lambdas can name the bound properties; this instance
            // itself is never saved.
            NotaFiscalFornecedorConferenciaCegaVO entityInstance = new NotaFiscalFornecedorConferenciaCegaVO();

            txtPessoa.SetDataColumn(() => entityInstance.NotaFiscalFornecedor.Pessoa);
            txtPessoa.DefaultTextControl = txtPessoaDescricao;
            txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            txtPessoa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtPessoa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtModelo.SetDataColumn(() => entityInstance.NotaFiscalFornecedor.Modelo);
            txtModelo.DefaultTextControl = txtModeloDescricao;
            txtModelo.ConsultaUrl = "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalModelo.aspx";
            txtModelo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtModelo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // The CFOP field binds to a standalone EfdCfopVO rather than a path under the invoice,
            // unlike the other header fields.
            EfdCfopVO cfop = new EfdCfopVO();
            txtCfop.SetDataColumn(() => cfop);
            txtCfop.DefaultTextControl = txtCfopDescricao;
            txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            txtCfop.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtCfop.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtSerie.SetDataColumn(() => entityInstance.NotaFiscalFornecedor.Serie);
            txtNumero.SetDataColumn(() => entityInstance.NotaFiscalFornecedor.Numero);
            txtChaveFornecedor.SetDataColumn(() => entityInstance.NotaFiscalFornecedor.Chave);

            txtUsuarioOperacao.SetDataColumn(() => entityInstance.NotaFiscalFornecedor.Operacao.Usuario);
            txtUsuarioOperacao.DefaultTextControl = txtUsuarioOperacaoDescricao;
            txtUsuarioOperacao.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            txtUsuarioOperacao.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtUsuarioOperacao.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtDataOperacao.SetDataColumn(() => entityInstance.Operacao.Data);

            txtObservacoes.SetDataColumn(() => entityInstance.Observacao);

            txtCodConferencia.SetDataColumn(() => entityInstance.Operacao.Id);

            // The product picker binds to a standalone packaging entity. A value typed into it is
            // matched on Id, Ean or Descricao, and the picker loads Id, Descricao and the unit
            // Sigla.
            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
            txtProdutoEmbalagem.SetDataColumn(() => produtoEmbalagem);
            txtProdutoEmbalagem.UniqueKeyExpressionList = ExpressionList.NewList(() => produtoEmbalagem.Id, () => produtoEmbalagem.Ean, () => produtoEmbalagem.Descricao);
            txtProdutoEmbalagem.ExpressionList = ExpressionList.New(() => produtoEmbalagem.Id, () => produtoEmbalagem.Descricao, () => produtoEmbalagem.ProdutoUnidade.Sigla);
            txtProdutoEmbalagem.DefaultTextControl = txtProdutoEmbalagemDescricao;
            txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
            txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            btnConfirmarProduto.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.btnConfirmarProduto_Click);
            btnCancelarProduto.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.btnCancelarProduto_Click);
            btnVoltarProduto.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.btnVoltarProduto_Click);
            btnConfirmar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.btnConfirmar_Click);
            btnIniciarNota.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.btnIniciarNota_Click);

            btnIncluirProduto.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.btnIncluirProduto_Click);
            btnEditarProduto.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.btnEditarProduto_Click);
            btnExcluirProduto.DirectEvents.Click.Event += btnExcluirProduto_Click;
            // Raw mode makes the client evaluate confirmaExclusao with the grid's client id before
            // sending the request. The result arrives as the "confirmaExclusao" extra parameter,
            // and btnExcluirProduto_Click reads it as a boolean.
            btnExcluirProduto.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("confirmaExclusao", String.Format("confirmaExclusao('{0}')", this.gridProduto.ClientID), Ext.Net.ParameterMode.Raw));
            btnDetalharProduto.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.btnDetalharProduto_Click);
            
            gridProduto.PrepareGrid += this.GridProduto_PrepareGrid;
            gridProduto.HiddenPreFilters = this.gridProdutoHiddenPreFilters;

            gridProduto.PrepareGridFilters += GridProduto_PrepareGridFilters;

            // These steps run only on the first request so that later direct events do not reload
            // the header or append the close handler again.
            if (!IsPostBack)
            {
                btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                // Loads the invoice only when a key was supplied; without one the header and the
                // check fields stay empty.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaFornecedorPrimaryKey.StatelessValue)))
                {
                    LoadNotaFiscal(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaFornecedorPrimaryKey.StatelessValue)), NotaFiscalFornecedorConferenciaCega);
                }

                if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
                {
                    // Detalhar mode locks both the header and the item actions and swaps
                    // Confirmar/Cancelar for Voltar.
                    BloquearComponentes(true, true);
                }
            }
        }

        /// <summary>
        /// Starts a new check for the loaded invoice. It reads the user's stock preference for
        /// counting by expected quantity and asks the business layer to create the check. It then
        /// stores the new check's key, encrypted, in the hidden field that item entry and
        /// confirmation depend on, fills the check fields, disables the start button and enables
        /// the item and observation panels.
        /// </summary>
        private void btnIniciarNota_Click(object sender, DirectEventArgs e)
        {
            try
            {
                UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(Page);
                Boolean porQuantidadeEsperada = PreferenciaUsuarioEstoqueBusiness.RealizaConferenciaCegaPorQuantidade(PageUtils.GetEmpresaLogada(Page), usuarioLogado);

                NotaFiscalFornecedorVO notafornecedor = new NotaFiscalFornecedorVO();
                // Only the key is set on the invoice object; the business method receives a
                // key-only entity built from the decrypted hidden value.
                ManagedEntityUtils.SetPrimaryKey(notafornecedor, EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaFornecedorPrimaryKey.StatelessValue)));

                NotaFiscalFornecedorConferenciaCegaVO notaConferenciaCega = NotaFiscalFornecedorConferenciaCegaBusiness.InciarNotaFiscalFornecedorConferenciaCega(
                    PageUtils.GetEmpresaVWLogada(Page),
                    usuarioLogado,
                    notafornecedor,
                    porQuantidadeEsperada
                );


                // The key is stored encrypted, matching what LoadNotaFiscal writes and what the
                // other handlers decrypt.
                hiddenNotaFornecedorConferenciaPrimaryKey.SetValueCall(EncryptUtils.Encrypt(notaConferenciaCega.PrimaryKey));
                txtDataOperacao.SetTextValue(notaConferenciaCega.Operacao.Data);
                txtObservacoes.SetTextValue(notaConferenciaCega.Observacao);
                txtCodConferencia.SetTextValue(notaConferenciaCega.Operacao.Id);

                // The grid is reloaded right away only when the preference is on; otherwise it
                // stays as loaded.
                if (porQuantidadeEsperada) gridProduto.Reload();

                UsuarioVO usuarioVO = new UsuarioVO();
                // Only Id and Nome of the operating user are fetched before the lookup field is
                // filled.
                txtUsuarioOperacao.SearchEntity(notaConferenciaCega.Operacao.Usuario.FillEntity<UsuarioVO>(ExpressionList.New(() => usuarioVO.Id, () => usuarioVO.Nome)));

                // Disabled so a second check cannot be started from this page for the same invoice
                // in the same session.
                btnIniciarNota.Disabled = true;

                this.EnablePanels(true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Enables or disables the products and observations panels together; true enables, false
        /// disables.
        /// </summary>
        public void EnablePanels(Boolean value)
        {
            this.pnlProdutos.Disabled = !value;
            this.pnlObservacoes.Disabled = !value;
        }

        /// <summary>
        /// Disables the invoice header fields when value is true. When isDetalhar is true it also
        /// hides Confirmar and Cancelar, shows Voltar, and disables observations, the start button
        /// and the include, edit and delete buttons. The second group is reached only with
        /// isDetalhar.
        /// </summary>
        private void BloquearComponentes(Boolean value, Boolean isDetalhar = false)
        {
            this.txtPessoa.Disabled = value;
            this.txtModelo.Disabled = value;
            this.txtCfop.Disabled = value;
            this.txtSerie.Disabled = value;
            this.txtNumero.Disabled = value;
            this.txtChaveFornecedor.Disabled = value;

            if (isDetalhar)
            {
                this.btnConfirmar.Hidden = value;
                this.btnCancelar.Hidden = value;
                this.btnVoltar.Hidden = !value;

                this.txtPessoa.Disabled = value;
                this.txtModelo.Disabled = value;
                this.txtCfop.Disabled = value;
                this.txtSerie.Disabled = value;
                this.txtNumero.Disabled = value;
                this.txtChaveFornecedor.Disabled = value;

                this.txtObservacoes.Disabled = value;
                this.btnIniciarNota.Disabled = value;

                this.btnIncluirProduto.Disabled = value;
                this.btnEditarProduto.Disabled = value;
                this.btnExcluirProduto.Disabled = value;
            }
        }

        /// <summary>
        /// Loads the invoice header by its decrypted key and fills the lookup and text fields. It
        /// then asks the business layer for the open check of this invoice, optionally narrowed by
        /// conferenciaCega. If a check is found, its key goes encrypted into the hidden field, its
        /// fields are filled, the start button is disabled and the grid is reloaded. If none is
        /// found, the panels are disabled until the user starts one.
        /// </summary>
        private void LoadNotaFiscal(string primaryKey, NotaFiscalFornecedorConferenciaCegaVO conferenciaCega = null)
        {
            var notaFiscalFornecedorVO = new NotaFiscalFornecedorVO();
            NotaFiscalFornecedorVO notaFiscalFornecedor = notaFiscalFornecedorVO.FillEntity<NotaFiscalFornecedorVO>(primaryKey, Veltatec.Data.Framework.Criteria.ExpressionList.New(
                    () => notaFiscalFornecedorVO.Pessoa.Id,
                    () => notaFiscalFornecedorVO.Pessoa.NomeRazao,
                    () => notaFiscalFornecedorVO.Modelo.Id,
                    () => notaFiscalFornecedorVO.Modelo.Descricao,
                    () => notaFiscalFornecedorVO.Cfop.Id,
                    () => notaFiscalFornecedorVO.Cfop.Descricao,
                    () => notaFiscalFornecedorVO.Serie,
                    () => notaFiscalFornecedorVO.Numero,
                    () => notaFiscalFornecedorVO.Chave
                ));

            txtPessoa.SearchEntity(notaFiscalFornecedor.Pessoa);
            txtModelo.SearchEntity(notaFiscalFornecedor.Modelo);
            txtCfop.SearchEntity(notaFiscalFornecedor.Cfop);
            txtSerie.SetTextValue(notaFiscalFornecedor.Serie);
            txtNumero.SetTextValue(notaFiscalFornecedor.Numero);
            txtChaveFornecedor.SetTextValue(notaFiscalFornecedor.Chave);

            NotaFiscalFornecedorConferenciaCegaVO notaFiscalFornecedorConferenciaCega = NotaFiscalFornecedorConferenciaCegaBusiness.GetNotaFiscalFornecedorConferenciaCegaAberta(notaFiscalFornecedor, conferenciaCega);

            if(notaFiscalFornecedorConferenciaCega != null)
            {
                this.hiddenNotaFornecedorConferenciaPrimaryKey.StatelessValue = EncryptUtils.Encrypt(notaFiscalFornecedorConferenciaCega.PrimaryKey);
                this.txtDataOperacao.SetTextValue(notaFiscalFornecedorConferenciaCega.Operacao.Data);
                this.txtObservacoes.SetTextValue(notaFiscalFornecedorConferenciaCega.Observacao);
                this.txtCodConferencia.SetTextValue(notaFiscalFornecedorConferenciaCega.Operacao.Id);

                this.txtUsuarioOperacao.SearchEntity(notaFiscalFornecedorConferenciaCega.Operacao.Usuario);

                btnIniciarNota.Disabled = true;
                // The reload must come after the hidden check key is set, because
                // GridProduto_PrepareGridFilters builds its filters from that key.
                gridProduto.Reload();
            }
            else
            {
                this.EnablePanels(false);
            }
        }

        /// <summary>
        /// Completes the check. It refuses to run without a check key, reloads the full check, and
        /// marks it confirmed. It is flagged divergent when the business layer counts more than
        /// zero divergences: a count of 2 gives true, and a count of 0 gives false. The confirming
        /// user, the current server time and the observation text are recorded, and the check is
        /// saved. The page then shows a success message and closes its parent container.
        /// </summary>
        private void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if(StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaFornecedorConferenciaPrimaryKey.StatelessValue)))
                {
                    // An empty key means neither LoadNotaFiscal nor btnIniciarNota_Click stored a
                    // check, so there is nothing to confirm.
                    throw new Exception("Nota não Inicializada.");
                }

                this.NotaFiscalFornecedorConferenciaCega = new NotaFiscalFornecedorConferenciaCegaVO();
                ManagedEntityUtils.SetPrimaryKey(this.NotaFiscalFornecedorConferenciaCega, EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaFornecedorConferenciaPrimaryKey.StatelessValue)));
                // FillEntity without an expression list replaces the key-only object with the
                // loaded entity, so the fields set below are applied to the stored record.
                this.NotaFiscalFornecedorConferenciaCega = this.NotaFiscalFornecedorConferenciaCega.FillEntity<NotaFiscalFornecedorConferenciaCegaVO>();
                this.NotaFiscalFornecedorConferenciaCega.IsConfirmada = true;
                this.NotaFiscalFornecedorConferenciaCega.IsDivergente = NotaFiscalFornecedorConferenciaCegaBusiness.DivergenciaNotaFiscalFornecedorConferenciaCegaCount(this.NotaFiscalFornecedorConferenciaCega) > 0;
                this.NotaFiscalFornecedorConferenciaCega.UsuarioConfirmacao = PageUtils.GetUsuarioLogado(Page);
                this.NotaFiscalFornecedorConferenciaCega.DataConfirmacao = DateTime.Now;
                this.NotaFiscalFornecedorConferenciaCega.Observacao = txtObservacoes.Text;
                EntityUtils.SaveSingleOperation(this.NotaFiscalFornecedorConferenciaCega);

                ControlUtils.ShowMessageBox("Conferência concluída com sucesso.");
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Prepares the item window for a new count. Clearing the item key makes
        /// btnConfirmarProduto_Click take its insert path. Unblocking re-enables the product field,
        /// which an earlier edit may have disabled.
        /// </summary>
        private void btnIncluirProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                hiddenProdutoPrimaryKey.StatelessValue = null;

                WindowProdutosBlock(false);

                ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);

                windowProduto.Show();

            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Opens the selected item for editing. The window is unblocked first and then filled, so
        /// that FillWindowProduto can disable the product field last; only the quantity stays
        /// editable.
        /// </summary>
        private void btnEditarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                WindowProdutosBlock(false);

                this.FillWindowProduto();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Deletes the selected grid item after client-side confirmation. The delete runs in its
        /// own entity manager transaction, which is rolled back and rethrown on failure; the outer
        /// catch then shows the error. On success the grid is reloaded and the selection cleared.
        /// </summary>
        private void btnExcluirProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                bool confirmaExclusao = Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]);

                if (!confirmaExclusao)
                {
                    // A declined confirmation returns with nothing changed and no message.
                    return;
                }

                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        var produtoVO = this.gridProduto.GetSelectedEntity<NotaFiscalFornecedorConferenciaCegaItemVO>();

                        em.Delete(produtoVO);

                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();

                        throw;
                    }
                }

                gridProduto.Reload();
                gridProduto.RowSelecionModel.ClearSelections();

                ControlUtils.ShowMessageBox("Item excluido com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Shows the selected item read-only. Here the order is the reverse of editing: the window
        /// is filled first and then blocked, so the confirm and cancel buttons are hidden, Voltar
        /// is shown and both fields are disabled.
        /// </summary>
        private void btnDetalharProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                FillWindowProduto();

                WindowProdutosBlock(true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Saves one counted item, inserting a new one or updating the one named by the hidden item
        /// key. A product must be chosen and the quantity must be at least 1, so 0 and 0.5 are both
        /// rejected. The expected quantity is summed from the invoice lines with the same EAN, and
        /// the item is divergent whenever the two quantities differ. For example, an expected 12
        /// with a registered 10 is divergent, while 12 with 12 is not.
        /// </summary>
        private void btnConfirmarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                ProdutoEmbalagemVO produtoEmbalagem = this.GetProdutoConsulta();

                if (produtoEmbalagem == null)
                {
                    throw new Exception("Selecione um produto.");
                }

                if(txtQuantidadeConferencia.GetDecimalValue() < 1)
                {
                    throw new Exception("Quantidade inválida.");
                }

                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        Boolean alterar = false;

                        em.BeginTransaction();

                        // Rebuilds the check from the hidden encrypted key inside this request so
                        // that the item can reference it and the duplicate and ownership checks
                        // can compare against it.
                        this.NotaFiscalFornecedorConferenciaCega = new NotaFiscalFornecedorConferenciaCegaVO();
                        ManagedEntityUtils.SetPrimaryKey(this.NotaFiscalFornecedorConferenciaCega, EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaFornecedorConferenciaPrimaryKey.StatelessValue)));
                        this.NotaFiscalFornecedorConferenciaCega = this.NotaFiscalFornecedorConferenciaCega.FillEntity<NotaFiscalFornecedorConferenciaCegaVO>();

                        // The duplicate-product check applies only when inserting. When editing,
                        // the same product is expected to be present already.
                        if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenProdutoPrimaryKey.StatelessValue)))
                        {
                            if (NotaFiscalFornecedorConferenciaCegaBusiness.HasProdutoEmConferencia(produtoEmbalagem, this.NotaFiscalFornecedorConferenciaCega))
                            {
                                throw new Exception("Produto já inserido.");
                            }
                        }

                        NotaFiscalFornecedorConferenciaCegaItemVO notaFiscalFornecedorConferenciaCegaItem = new NotaFiscalFornecedorConferenciaCegaItemVO();
                        notaFiscalFornecedorConferenciaCegaItem.NotaFiscalFornecedorConferenciaCega = this.NotaFiscalFornecedorConferenciaCega;
                        notaFiscalFornecedorConferenciaCegaItem.ProdutoEmbalagem = produtoEmbalagem;
                        notaFiscalFornecedorConferenciaCegaItem.QuantidadeEsperada = QuantidadeEsperada(em, notaFiscalFornecedorConferenciaCegaItem.NotaFiscalFornecedorConferenciaCega, notaFiscalFornecedorConferenciaCegaItem.ProdutoEmbalagem);
                        notaFiscalFornecedorConferenciaCegaItem.QuantidadeRegistrada = txtQuantidadeConferencia.GetDecimalValue();
                        // Exact decimal comparison: 10 and 10.0 are equal, but 10 and 10.001 are
                        // divergent.
                        notaFiscalFornecedorConferenciaCegaItem.IsDivergente = notaFiscalFornecedorConferenciaCegaItem.QuantidadeEsperada != notaFiscalFornecedorConferenciaCegaItem.QuantidadeRegistrada;

                        // Editing path: the hidden key is the item's plain key (FillWindowProduto
                        // stores it unencrypted), so it is used without decryption.
                        if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenProdutoPrimaryKey.StatelessValue)))
                        {
                            NotaFiscalFornecedorConferenciaCegaItemVO itemExistente = new NotaFiscalFornecedorConferenciaCegaItemVO();
                            itemExistente = itemExistente.FillEntity<NotaFiscalFornecedorConferenciaCegaItemVO>(FormaterUtils.FormatString(hiddenProdutoPrimaryKey.StatelessValue), ExpressionList.New(
                                () => itemExistente.NotaFiscalFornecedorConferenciaCega
                                ));
                            // Rejects the save when the item cannot be loaded, has no check, or
                            // belongs to a different check than the one on this page.
                            if (itemExistente == null || itemExistente.NotaFiscalFornecedorConferenciaCega == null
                                || FormaterUtils.FormatString(itemExistente.NotaFiscalFornecedorConferenciaCega.PrimaryKey) != FormaterUtils.FormatString(this.NotaFiscalFornecedorConferenciaCega.PrimaryKey))
                            {
                                throw new Exception("Item inválido.");
                            }
                            // The new object takes the existing item's key and is marked loaded
                            // before saving, and alterar records that this was an edit.
                            ManagedEntityUtils.SetPrimaryKey(notaFiscalFornecedorConferenciaCegaItem, FormaterUtils.FormatString(hiddenProdutoPrimaryKey.StatelessValue));
                            notaFiscalFornecedorConferenciaCegaItem.MakeLoaded();
                            alterar = true;
                        }

                        em.Save(notaFiscalFornecedorConferenciaCegaItem);

                        em.CommitTransaction();

                        hiddenProdutoPrimaryKey.SetValueCall(null);

                        gridProduto.Reload();

                        // After an edit the window closes. After an insert it stays open, cleared
                        // and focused on the product, so the next count can be typed straight
                        // away.
                        if (alterar)
                        {
                            windowProduto.Hide();
                        }
                        else
                        {
                            hiddenProdutoPrimaryKey.SetValueCall(null);

                            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);

                            txtProdutoEmbalagem.Focus();
                        }
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Closes the item window and clears its fields and the item key, so a later save cannot be
        /// taken as an edit of the previous item.
        /// </summary>
        private void btnCancelarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                windowProduto.Hide();

                ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);

                hiddenProdutoPrimaryKey.SetValueCall(null);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Closes the item window after a read-only view. Unblocking restores Confirmar and
        /// Cancelar and re-enables the fields for the next use. Unlike cancel, it does not clear
        /// the item key.
        /// </summary>
        private void btnVoltarProduto_Click(object sender, DirectEventArgs e)
        {
            windowProduto.Hide();
            WindowProdutosBlock(false);

            ControlUtils.LimpaTodosOsCamposNoContainer(windowProduto);
        }

        /// <summary>
        /// Loads the grid's selected item into the item window. With no selection it hides the
        /// window and throws, and the calling handler shows that message. Otherwise it loads the
        /// packaging id, description, unit and registered quantity, stores the item key in plain
        /// form, disables the product field and shows the window with focus on it.
        /// </summary>
        private void FillWindowProduto()
        {
            var selectionModel = this.gridProduto.RowSelecionModel;

            // A SelectedIndex below zero means no row is selected; -1 goes to this branch.
            if (selectionModel.SelectedIndex < 0)
            {
                this.windowProduto.Hide();
                throw new Exception("É necessário selecionar uma linha do grid!");
            }

            NotaFiscalFornecedorConferenciaCegaItemVO notaFiscalFornecedorConferenciaCegaItem = new NotaFiscalFornecedorConferenciaCegaItemVO();
            notaFiscalFornecedorConferenciaCegaItem = notaFiscalFornecedorConferenciaCegaItem.FillEntity<NotaFiscalFornecedorConferenciaCegaItemVO>(selectionModel.SelectedRecordID,
                ExpressionList.New(
                    () => notaFiscalFornecedorConferenciaCegaItem.ProdutoEmbalagem.Id,
                    () => notaFiscalFornecedorConferenciaCegaItem.ProdutoEmbalagem.Descricao,
                    () => notaFiscalFornecedorConferenciaCegaItem.ProdutoEmbalagem.ProdutoUnidade.Sigla,
                    () => notaFiscalFornecedorConferenciaCegaItem.QuantidadeRegistrada
                ));

            // Stored without encryption; btnConfirmarProduto_Click relies on this and reads the
            // value directly.
            this.hiddenProdutoPrimaryKey.StatelessValue = notaFiscalFornecedorConferenciaCegaItem.PrimaryKey;
            this.txtProdutoEmbalagem.Text = FormaterUtils.FormatInteger(notaFiscalFornecedorConferenciaCegaItem.ProdutoEmbalagem.Id);
            this.txtProdutoEmbalagemDescricao.Text = notaFiscalFornecedorConferenciaCegaItem.ProdutoEmbalagem.DefaultText;

            this.txtQuantidadeConferencia.Text = FormaterUtils.FormatString(notaFiscalFornecedorConferenciaCegaItem.QuantidadeRegistrada);

            this.txtProdutoEmbalagem.Disabled = true;

            ControlUtils.Call(ExtHelper.Show(this.windowProduto) + ExtHelper.SetFocus(this.txtProdutoEmbalagem));
        }

        /// <summary>
        /// Returns the quantity the supplier invoice lists for a packaging. It adds up Quantidade
        /// over every invoice line whose invoice matches the check's invoice by company, supplier,
        /// model, series and number, and whose packaging has the same EAN. Lines of 6 and 4 give
        /// 10. With no matching line the result is 0, so any registered count of at least 1 is
        /// marked divergent.
        /// </summary>
        private decimal QuantidadeEsperada(IEntityManager em, NotaFiscalFornecedorConferenciaCegaVO notaFiscalFornecedorConferenciaCega, ProdutoEmbalagemVO produtoEmbalagem)
        {
            NotaFiscalFornecedorItemVO notaFornecedorItemVO = new NotaFiscalFornecedorItemVO();
            IList<IManagedEntity> notaFornecedorItens = em.GetAll(notaFornecedorItemVO, ExpressionList.New(
                () => notaFornecedorItemVO.Quantidade
                ),
                DetachedCriteria.New(
                () => notaFornecedorItemVO.NotaFiscalFornecedor.Empresa.Id == notaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Empresa.Id,
                () => notaFornecedorItemVO.NotaFiscalFornecedor.Pessoa.Id == notaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Pessoa.Id,
                () => notaFornecedorItemVO.NotaFiscalFornecedor.Modelo.Id == notaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Modelo.Id,
                () => notaFornecedorItemVO.NotaFiscalFornecedor.Serie == notaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Serie,
                () => notaFornecedorItemVO.NotaFiscalFornecedor.Numero == notaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Numero,
                () => notaFornecedorItemVO.ProdutoEmbalagem.Ean == produtoEmbalagem.Ean
                ));


            // Starts at zero so that an empty result set yields 0 instead of failing.
            decimal quantidadeEsperada = decimal.Zero;
            foreach (NotaFiscalFornecedorItemVO notaFornecedorItem in notaFornecedorItens)
            {
                quantidadeEsperada += notaFornecedorItem.Quantidade;
            }

            return quantidadeEsperada;
        }

        /// <summary>
        /// Reads the packaging chosen in the product field without starting a new lookup. It loads
        /// the id, unit, tax rule, product, NCM and EAN. A null result is treated by the caller as
        /// no product selected.
        /// </summary>
        private ProdutoEmbalagemVO GetProdutoConsulta()
        {
            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
            produtoEmbalagem = this.txtProdutoEmbalagem.GetEntityWithoutSearch<ProdutoEmbalagemVO>(ExpressionList.New(
                () => produtoEmbalagem.Id,
                () => produtoEmbalagem.ProdutoUnidade,
                () => produtoEmbalagem.RegraTributaria,
                () => produtoEmbalagem.Produto,
                () => produtoEmbalagem.Produto.NCM,
                () => produtoEmbalagem.Ean
                ));

            return produtoEmbalagem;
        }

        /// <summary>
        /// Switches the item window between read-only (true) and editable (false). Read-only hides
        /// Confirmar and Cancelar, shows Voltar and disables the product and quantity fields;
        /// editable does the reverse.
        /// </summary>
        private void WindowProdutosBlock(Boolean value)
        {
            this.btnConfirmarProduto.Hidden = value;
            this.btnCancelarProduto.Hidden = value;

            this.btnVoltarProduto.Hidden = !value;

            this.txtProdutoEmbalagem.Disabled = value;
            this.txtQuantidadeConferencia.Disabled = value;
        }

        /// <summary>
        /// Limits the grid to the items of the current check. It runs only when the hidden check
        /// key is set, so the grid receives no filters before a check is started or loaded. The
        /// check is reloaded with its invoice identifiers, and the grid is filtered on the
        /// invoice's company, supplier, model, series and number, plus the check's operation id.
        /// </summary>
        private void GridProduto_PrepareGridFilters()
        {
            if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaFornecedorConferenciaPrimaryKey.StatelessValue)) == false)
            {
                // This instance only supplies the property paths for the expression list; the
                // loaded data goes into the NotaFiscalFornecedorConferenciaCega property.
                NotaFiscalFornecedorConferenciaCegaVO notaFiscalFornecedorConferenciaCegaVO = new NotaFiscalFornecedorConferenciaCegaVO();

                this.NotaFiscalFornecedorConferenciaCega = new NotaFiscalFornecedorConferenciaCegaVO();

                this.NotaFiscalFornecedorConferenciaCega = this.NotaFiscalFornecedorConferenciaCega.FillEntity<NotaFiscalFornecedorConferenciaCegaVO>(
                    EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaFornecedorConferenciaPrimaryKey.StatelessValue)),
                    ExpressionList.New(
                        () => notaFiscalFornecedorConferenciaCegaVO.NotaFiscalFornecedor.Empresa.Id,
                        () => notaFiscalFornecedorConferenciaCegaVO.NotaFiscalFornecedor.Pessoa.Id,
                        () => notaFiscalFornecedorConferenciaCegaVO.NotaFiscalFornecedor.Modelo.Id,
                        () => notaFiscalFornecedorConferenciaCegaVO.NotaFiscalFornecedor.Cfop.Id,
                        () => notaFiscalFornecedorConferenciaCegaVO.NotaFiscalFornecedor.Serie,
                        () => notaFiscalFornecedorConferenciaCegaVO.NotaFiscalFornecedor.Numero,
                        () => notaFiscalFornecedorConferenciaCegaVO.NotaFiscalFornecedor.Chave,
                        () => notaFiscalFornecedorConferenciaCegaVO.Operacao.Id
                    )
                );

                NotaFiscalFornecedorConferenciaCegaItemVO entityInstance = new NotaFiscalFornecedorConferenciaCegaItemVO();
                // Each pre-filter pairs a path on the item entity with the value read from the
                // loaded check, so only rows whose values match all six are shown.
                gridProduto.AddPreFilter(() => entityInstance.NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Empresa.Id, this.NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Empresa.Id);
                gridProduto.AddPreFilter(() => entityInstance.NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Pessoa.Id, this.NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Pessoa.Id);
                gridProduto.AddPreFilter(() => entityInstance.NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Modelo.Id, this.NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Modelo.Id);
                gridProduto.AddPreFilter(() => entityInstance.NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Serie, this.NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Serie);
                gridProduto.AddPreFilter(() => entityInstance.NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Numero, this.NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Numero);
                gridProduto.AddPreFilter(() => entityInstance.NotaFiscalFornecedorConferenciaCega.Operacao.Id, this.NotaFiscalFornecedorConferenciaCega.Operacao.Id);
            }
        }
        /// <summary>
        /// Sets up the item grid over check item entities. AutoLoad is off, so rows appear only
        /// when a handler calls Reload after the check key is known. Paging is off and the footer
        /// toolbar is hidden, so all items of the check show at once, ordered by item id. The grid
        /// has five columns: item code, packaging id, EAN, product description and registered
        /// quantity.
        /// </summary>
        private void GridProduto_PrepareGrid(ConsultaEventArgs args)
        {
            NotaFiscalFornecedorConferenciaCegaItemVO entityInstance = new NotaFiscalFornecedorConferenciaCegaItemVO();

            args.GridPanel.SearchConfig.Title = string.Empty;
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();

            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;

            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
            args.GridPanel.FooterToolBar.Hide();

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Código",
                    Width = 80,
                    Renderer = new IntegerRenderer()
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Embalagem",
                    Width = 80,
                    Renderer = new IntegerRenderer()
                });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Ean,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Ean",
                    Width = 80,
                    Renderer = new TextRenderer()
                });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Produto.Descricao,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Descrição",
                    Width = 300,
                    Renderer = new TextRenderer()
                });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.QuantidadeRegistrada,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Quantidade",
                    Width = 80,
                    Renderer = new IntegerRenderer()
                });
        }

        /// <summary>
        /// Hides the base Master property with one typed as WMGenericBase; the cast throws
        /// InvalidCastException if the page's master page is of another type.
        /// </summary>
        new public WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }
    }
}
