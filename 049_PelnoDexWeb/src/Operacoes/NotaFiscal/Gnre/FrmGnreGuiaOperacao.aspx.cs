/*
 * Drives a page for recording a GNRE guide and linking supplier invoices to it. The guide is first
 * saved by BtnIniciarGnreClick, which stores its primary key in hiddenGnrePrimaryKey; every later
 * step reads that hidden value to find the guide again. Invoices are attached either by key
 * through txtFornecedorNf or by emitter, number and series through txtPessoa, txtNumeroNF and
 * txtSerieNF. Both paths end in SaveGnreNotaFiscal, which writes a GnreNotaFiscalVO row and
 * reloads the grid, whose filter is also built from the hidden key. btnConfirmar_Click then
 * rewrites the editable guide fields and closes the parent window.
 */
namespace PelnoDex.Web.Operacoes.NotaFiscal.Gnre
{
    using Veltatec.Base.Utils;
    using Veltatec.Domain.Contracts.Contracts;
    using PelnoDex.Business.Operacoes.Generic;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Cadastro.Pessoa;
    using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
    using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
    using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Gnre;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.UI.Entity.Controls.Grids;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
    using PelnoDex.Web.UI.Entity.Extensions;
    using PelnoDex.Web.UI.Rendering;
    using PelnoDex.Web.UI.Utils;
    using System;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using Veltatec.Data.Framework.SqlCommand;
    using Veltatec.Data.Framework.Util;
    using Veltatec.Data.Framework.Criteria;
    using Ext.Net;
    using Veltatec.Data.Utils;
    using Veltatec.Data.Framework.Manager;

    public class FrmGnreGuiaOperacao : WPGenerica
    {
        protected Viewport Viewport1;
        protected PWindow windowGnreNotaFiscal;
        protected Toolbar WindowToolbar;
        protected PButton btnConfirmarGnreNotaFiscal;
        protected PButton btnCancelarGnreNotaFiscal;
        protected PPanel PPanel13;
        /// <summary>
        /// Primary key of the invoice link being edited in windowGnreNotaFiscal;
        /// btnIncluirGnreNotaFiscal_Click resets it to an empty string before the window opens.
        /// </summary>
        protected PHidden hiddenGnreNotaFiscalPrimaryKey;
        protected PPanel PPanel1;
        protected CompositeField CompositeField3;
        protected PEntitySearchField txtFornecedorNf;
        protected PTextBox txtFornecedorNfNome;
        protected PFormButton btnGnreInsereNota55;
        protected DisplayField DisplayField4;
        protected PPanel PPanel7;
        protected CompositeField CompositeField1;
        protected PEntitySearchField txtPessoa;
        protected PTextBox txtPessoaDescricao;
        protected CompositeField CompositeField2;
        protected PEntitySearchField txtModelo;
        protected PTextBox txtModeloDescricao;
        protected PTextBox txtSerieNF;
        protected PTextBox txtNumeroNF;
        protected PFormButton btnGnreInsereNota01;
        protected PPanel PPanel2;
        protected Toolbar Toolbar1;
        protected PButton btnConfirmar;
        protected PButton btnCancelar;
        protected PButton btnVoltar;
        protected ColumnLayout ColumnLayout1;
        protected PPanel PPanel3;
        protected PTextBox txtId;
        protected PTextBox txtAutenticacao;
        protected PTextBox txtValorTotal;
        protected PDateBox txtDtVencimento;
        protected PDateBox txtDtPagamento;
        /// <summary>
        /// Primary key of the current guide, kept on the client between requests; an empty value
        /// means no guide has been saved yet.
        /// </summary>
        protected PHidden hiddenGnrePrimaryKey;
        protected PPanel PPanel5;
        protected PTextArea txtObservacoes;
        protected PPanel PPanel6;
        protected PButton btnIniciar;
        protected PPanel PPanel4;
        protected TabPanel tabPanel;
        protected PPanel pnlGnreNotaFiscal;
        /// <summary>
        /// Given to the grid as its HiddenPreFilters holder, so the filter set in
        /// GridGnreNotaFiscalsPrepareGridFilters lives in a hidden field on the page.
        /// </summary>
        protected PHidden gridGnreNotaFiscalHiddenPreFilters;
        protected BorderLayout BorderLayout1;
        protected UcGridPanel gridGnreNotaFiscal;
        protected PPanel panelValores;
        protected PButton btnIncluirGnreNotaFiscal;
        protected PButton btnExcluirGnreNotaFiscal;

        /// <summary>
        /// Set again from the hidden key by each handler that needs the guide, so it holds no value
        /// carried over from an earlier request.
        /// </summary>
        protected GnreGuiaVO GnreGuia { get; set; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base load runs before the key and the controls are set up here.
            base.Page_Load(sender, e);

            if (Request.QueryString["PrimaryKey"] != null)
            {
                // The key comes encrypted in the query string and is stored decrypted, so the code
                // after this reads a plain key.
                hiddenGnrePrimaryKey.StatelessValue = Veltatec.Base.Utils.EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
            }

            // Any value of Detalhar, even an empty one, switches the page to read only: the inputs
            // and the guide and invoice buttons are disabled, and Confirm and Cancel are swapped
            // for Back.
            if (Request.QueryString["Detalhar"] != null)
            {
                txtId.Disabled = true;
                txtAutenticacao.Disabled = true;
                txtValorTotal.Disabled = true;
                txtDtVencimento.Disabled = true;
                txtDtPagamento.Disabled = true;
                txtObservacoes.Disabled = true;
                btnIniciar.Disabled = true;
                btnIncluirGnreNotaFiscal.Disabled = true;
                btnExcluirGnreNotaFiscal.Disabled = true;
                btnConfirmar.Hidden = true;
                btnCancelar.Hidden = true;
                btnVoltar.Hidden = false;

                // Back then only closes the window that hosts this page.
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
            }

            // Handlers are attached on every request, postbacks included, because event
            // subscriptions are not kept from one request to the next.
            btnIniciar.DirectClick += BtnIniciarGnreClick;
            
            // The instance exists only so the lambdas below can name its properties; SetDataColumn
            // binds each text box to the matching GnreGuiaVO column.
            var entityInstance = new GnreGuiaVO();

            txtId.SetDataColumn(() => entityInstance.Id);
            txtAutenticacao.SetDataColumn(() => entityInstance.CodAutenticacao);
            txtValorTotal.SetDataColumn(() => entityInstance.ValorTotal);
            txtDtVencimento.SetDataColumn(() => entityInstance.DataVencimento);
            txtDtPagamento.SetDataColumn(() => entityInstance.DataPagamento);
            txtObservacoes.SetDataColumn(() => entityInstance.Observacao);            

            var notaFiscalFornecedor = new NotaFiscalFornecedorVO();
            txtFornecedorNf.SetDataColumn(() => notaFiscalFornecedor);
            // The invoice search resolves an entry by its Chave, so typing a key finds the
            // matching invoice.
            txtFornecedorNf.AddUniqueKeyExpression(() => notaFiscalFornecedor.Chave);
            txtFornecedorNf.DefaultTextControl = txtFornecedorNfNome;
            txtFornecedorNf.ConsultaUrl = "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalFornecedor.aspx";
            txtFornecedorNf.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtFornecedorNf.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // Lookups only offer invoices of the logged-in company whose model Id is "55".
            txtFornecedorNf.AddPreFilter(() => notaFiscalFornecedor.Empresa.Id, PageUtils.GetEmpresaLogada(this.Page).Id);
            txtFornecedorNf.AddPreFilter(() => notaFiscalFornecedor.Modelo.Id, "55");

            var modelo = new NotaFiscalModeloVO();
            txtModelo.SetDataColumn(() => modelo);
            txtModelo.DefaultTextControl = txtModeloDescricao;
            txtModelo.ConsultaUrl = "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalModelo.aspx";
            txtModelo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtModelo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            var pessoa = new PessoaVO();
            txtPessoa.SetDataColumn(() => pessoa);
            txtPessoa.DefaultTextControl = txtPessoaDescricao;
            txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            txtPessoa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtPessoa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            gridGnreNotaFiscal.PrepareGrid += GridGnreNotaFiscalFrmLoad;
            // The grid keeps its filters in the hidden field, and PrepareGridFilters adds the
            // guide filter before each load.
            gridGnreNotaFiscal.HiddenPreFilters = gridGnreNotaFiscalHiddenPreFilters;
            gridGnreNotaFiscal.PrepareGridFilters += GridGnreNotaFiscalsPrepareGridFilters;

            btnIncluirGnreNotaFiscal.DirectClick += btnIncluirGnreNotaFiscal_Click;
            btnCancelarGnreNotaFiscal.DirectClick += BtnCancelarGnreNotaFiscalClick;

            btnExcluirGnreNotaFiscal.DirectClick += menuExcluirGnreNotaFiscal_Click;
            // The parameter is sent raw, so the browser runs confirmaExclusao with the grid's
            // client Id on each click, and menuExcluirGnreNotaFiscal_Click reads the result as a
            // boolean.
            btnExcluirGnreNotaFiscal.DirectEvents.Click.ExtraParams.Add(new Parameter("confirmaExclusao", String.Format("confirmaExclusao('{0}')", gridGnreNotaFiscal.ClientID), ParameterMode.Raw));

            btnGnreInsereNota55.DirectClick += BtnGnreInsereNota55DirectClick;
            btnGnreInsereNota01.DirectClick += BtnGnreInsereNota01DirectClick;

            // Model cannot be typed; it is filled from code in btnIncluirGnreNotaFiscal_Click and
            // CarregarNotaFornecedor01.
            txtModelo.Disabled = true;

            // Runs only on the first load, so a postback never reloads the guide and overwrites
            // what the user has typed.
            if (!IsPostBack)
            {
                btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                // With a key, the saved guide is loaded; without one, the invoice panel stays
                // disabled until Iniciar saves a new guide.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenGnrePrimaryKey.StatelessValue)))
                {
                    LoadGnreGuia(FormaterUtils.FormatString(hiddenGnrePrimaryKey.StatelessValue));
                }
                else
                {
                    EnablePanels(false);
                }                
            }
        }
        private void BtnGnreInsereNota01DirectClick(object sender, DirectEventArgs e)
        {
            CarregarNotaFornecedor01();
        }
        /// <summary>
        /// Finds one supplier invoice by the typed fields and links it to the current guide; each
        /// failure ends as a message box.
        /// </summary>
        private void CarregarNotaFornecedor01(IEntity entity = null)
        {
            try
            {
                // Throws on the first empty field, which jumps straight to the message box below.
                VerificaComponentes();

                NotaFiscalFornecedorVO notaFiscalFornecedor = new NotaFiscalFornecedorVO();
                double? empresaID = PageUtils.GetEmpresaLogada(this.Page).Id;
                string modeloID = txtModelo.Text;
                // Number and emitter are converted to doubles to match the entity columns used in
                // the criteria below.
                double numeroNota = ConvertibleUtils.ToDouble(txtNumeroNF.Text);
                double pessoaID = ConvertibleUtils.ToDouble(txtPessoa.Text);
                string serie = txtSerieNF.Text;

                // All five conditions must match: logged company, model, number, emitter and
                // series, with the lambdas naming the columns of the query instance.
                notaFiscalFornecedor = EntityUtils.GetEntityByCriteria<NotaFiscalFornecedorVO>(notaFiscalFornecedor,
                    () => notaFiscalFornecedor.Empresa.Id == empresaID,
                    () => notaFiscalFornecedor.Modelo.Id == modeloID,
                    () => notaFiscalFornecedor.Numero == numeroNota,
                    () => notaFiscalFornecedor.EmitentePessoa.Id == pessoaID,
                    () => notaFiscalFornecedor.Serie == serie);

                // No match gives null, which is turned into a message rather than a link.
                if (notaFiscalFornecedor == null)
                {
                    throw new Exception("Nota Fiscal não encontrada, verifique os campos digitados");
                }

                // The inputs are refilled from the stored record so they show the saved values
                // before the link is written.
                txtModelo.SearchEntity(EntityUtils.FillEntity(notaFiscalFornecedor.Modelo));
                txtSerieNF.SetTextValue(notaFiscalFornecedor.Serie);
                txtNumeroNF.SetTextValue(notaFiscalFornecedor.Numero);
                txtPessoa.SetTextValue(EntityUtils.FillEntity(notaFiscalFornecedor.EmitentePessoa));
                SaveGnreNotaFiscal(notaFiscalFornecedor);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        /// <summary>
        /// Checks emitter, number and series in that order and stops at the first empty one; model
        /// is not checked here because it is preset and disabled.
        /// </summary>
        private void VerificaComponentes()
        {
            if (txtPessoa.Text.Trim() == "") throw new Exception("Campo Emitente vazio.");
            if (txtNumeroNF.Text.Trim() == "") throw new Exception("Campo Número vazio.");
            if (txtSerieNF.Text.Trim() == "") throw new Exception("Campo Série vazio.");
        }

        private void BtnGnreInsereNota55DirectClick(object sender, DirectEventArgs e)
        {
            CarregarNotaFornecedor55();
        }
        /// <summary>
        /// Links the invoice picked by key in txtFornecedorNf; an empty box or a key that resolves
        /// to nothing ends in a message.
        /// </summary>
        private void CarregarNotaFornecedor55(IEntity entity = null)
        {
            try
            {
                if (txtFornecedorNf.Text.Trim() == "") throw new Exception("Campo Chave FN vazio.");

                // GetEntity returns the invoice resolved by the search field, or null when nothing
                // matched.
                NotaFiscalFornecedorVO retorno = txtFornecedorNf.GetEntity<NotaFiscalFornecedorVO>();
                if (retorno != null)
                {
                    SaveGnreNotaFiscal(retorno);
                }
                else
                {
                    throw new Exception("A nota fiscal selecionada não foi encontrada.");
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        private void btnIncluirGnreNotaFiscal_Click(object sender, DirectEventArgs e)
        {
            // Fields from the previous entry are cleared first, so old values never go into a new
            // link.
            ControlUtils.LimpaTodosOsCamposNoContainer(windowGnreNotaFiscal);

            // The model field is preset to the model whose first key is 1, because it is disabled
            // and cannot be chosen by the user.
            txtModelo.SearchEntity(EntityUtils.GetEntityByFirstKey<NotaFiscalModeloVO>(1));

            hiddenGnreNotaFiscalPrimaryKey.StatelessValue = "";

            windowGnreNotaFiscal.Show();
        }
        /// <summary>
        /// Saves a new guide and its generated operation, then stores the key and unlocks the
        /// invoice panel; validation errors and duplicates end as message boxes.
        /// </summary>
        private void BtnIniciarGnreClick(object sender, DirectEventArgs e)
        {
            try
            {
                // ValidarGnre either returns true or throws, so a missing field lands in the outer
                // catch.
                if (ValidarGnre())
                {
                    GnreGuiaVO gnreGuia = new GnreGuiaVO();
                    gnreGuia.Id = txtId.Text;
                    gnreGuia.CodAutenticacao = txtAutenticacao.Text;
                    gnreGuia.ValorTotal = txtValorTotal.GetDecimalValue();
                    gnreGuia.DataVencimento = ConvertibleUtils.ToDateTime(txtDtVencimento.Text);
                    gnreGuia.DataPagamento = ConvertibleUtils.ToDateTime(txtDtPagamento.Text);
                    gnreGuia.Observacao = txtObservacoes.Text;
                    gnreGuia.Empresa = PageUtils.GetEmpresaLogada(this.Page);

                    // An operation record is created for the company and user, and its description
                    // carries the guide Id in braces, so Id "123" gives "Gerada GNRE {123}.".
                    gnreGuia.Operacao = OperacaoBusiness.GerarOperacao(gnreGuia.Empresa, PageUtils.GetUsuarioLogado(this.Page), true);

                    gnreGuia.Operacao.Descricao = "Gerada GNRE {" + gnreGuia.Id + "}.";

                    using (IEntityManager entityManager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    {
                        try
                        {
                            entityManager.BeginTransaction();

                            GnreGuiaVO queryInstance = new GnreGuiaVO();
                            DetachedCriteria criteria = new DetachedCriteria()
                            {
                                Conjunction = Veltatec.Data.Framework.Criteria.Restrictions.Conjunction()
                            };
                            // A guide counts as a duplicate only when both its Id and its
                            // authentication code match one row; the same Id with another code
                            // passes.
                            criteria.Conjunction.Add(
                                () => queryInstance.Id == gnreGuia.Id,
                                () => queryInstance.CodAutenticacao == gnreGuia.CodAutenticacao
                            );
                            var cmd = QueryCommand.Of(entityManager, queryInstance).Where(criteria);

                            if (entityManager.Count(cmd) > 0)
                            {
                                throw new Exception("GNRE com Código e Autenticação já existente!");
                            }

                            // The operation is saved before the guide, and both are inside the one
                            // transaction.
                            entityManager.Save((IManagedEntity)gnreGuia.Operacao);
                            entityManager.Save(gnreGuia);

                            entityManager.CommitTransaction();

                            // The key is stored only after the commit, so the grid filter and
                            // SaveGnreNotaFiscal only use a guide that exists.
                            hiddenGnrePrimaryKey.StatelessValue = gnreGuia.PrimaryKey;

                            // Locking Id and authentication keeps the duplicate-check fields fixed
                            // once the guide exists, and enabling the panel allows invoices to be
                            // added.
                            DisablePrimaryControls();
                            EnablePanels(true);
                        }
                        catch (Exception ex)
                        {
                            ControlUtils.ShowMessageBox(ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        /// <summary>
        /// Deletes the selected invoice link after the browser confirmation and reloads the grid.
        /// </summary>
        protected void menuExcluirGnreNotaFiscal_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // This is the result of confirmaExclusao evaluated in the browser; a false result
                // ends the handler with no change.
                var confirma = Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]);

                if (!confirma)
                {
                    return;
                }

                using (Veltatec.Data.Framework.Manager.IEntityManager entityManager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        // The selected row is read inside the transaction; with no selection the
                        // exception below leads to a rollback.
                        var item = gridGnreNotaFiscal.GetSelectedEntity<GnreNotaFiscalVO>();

                        if (item == null)
                        {
                            throw new Exception("Selecione Uma Alteração.");
                        }

                        entityManager.Delete(item);

                        entityManager.CommitTransaction();
                    }
                    catch
                    {
                        // Rolls back and rethrows, so the outer catch shows the error and the grid
                        // is not reloaded.
                        entityManager.RollbackTransaction();

                        throw;
                    }
                }

                // The selection is cleared before the reload so it does not point at the deleted
                // row.
                gridGnreNotaFiscal.RowSelecionModel.ClearSelections();
                gridGnreNotaFiscal.Reload();
                ControlUtils.ShowMessageBox("Alteração cancelada com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        /// <summary>
        /// Checks the required guide fields in order and throws at the first empty one; Observacoes
        /// is optional.
        /// </summary>
        public bool ValidarGnre()
        {
            if (StringUtils.IsEmpty(txtId.Text.Trim())) throw new Exception("Insira o Codigo do Gnre.");
            if (StringUtils.IsEmpty(txtAutenticacao.Text.Trim())) throw new Exception("Insira o Código de Autenticação.");
            if (StringUtils.IsEmpty(txtValorTotal.Text.Trim())) throw new Exception("Insira o Valor Total.");
            if (StringUtils.IsEmpty(txtDtVencimento.Text.Trim())) throw new Exception("Insira a Data de Vencimento.");
            if (StringUtils.IsEmpty(txtDtPagamento.Text.Trim())) throw new Exception("Insira a Data de Pagamento.");

            return true;
        }

        
        /// <summary>
        /// Links one supplier invoice to the guide named by the hidden key, rejects an invoice
        /// number already on that guide, then reloads the grid and hides the entry window.
        /// </summary>
        private void SaveGnreNotaFiscal(NotaFiscalFornecedorVO notaFiscalFornecedor)
        {
            try
            {
                // The guide is rebuilt from the hidden key and filled from the database, because
                // the property keeps nothing between requests.
                GnreGuia = new GnreGuiaVO();
                ManagedEntityUtils.SetPrimaryKey(GnreGuia, FormaterUtils.FormatString(hiddenGnrePrimaryKey.StatelessValue));
                GnreGuia = EntityUtils.FillEntity(GnreGuia);

                using (Veltatec.Data.Framework.Manager.IEntityManager entityManager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        entityManager.BeginTransaction();

                        GnreNotaFiscalVO queryInstance = new GnreNotaFiscalVO();
                        DetachedCriteria criteria = new DetachedCriteria()
                        {
                            Conjunction = Veltatec.Data.Framework.Criteria.Restrictions.Conjunction()
                        };
                        // Duplicates are matched by guide Id and invoice number only, so two
                        // invoices with the same number but a different series or emitter count as
                        // the same.
                        criteria.Conjunction.Add(
                            () => queryInstance.GnreGuia.Id == GnreGuia.Id,
                            () => queryInstance.NotaFiscalFornecedor.Numero == notaFiscalFornecedor.Numero
                        );
                        var cmd = QueryCommand.Of(entityManager, queryInstance).Where(criteria);

                        if (entityManager.Count(cmd) > 0)
                        {
                            throw new Exception("Nota Fiscal já presente no GNRE");
                        }

                        var gnreNotaFiscal = new GnreNotaFiscalVO();
                        gnreNotaFiscal.GnreGuia = GnreGuia;
                        gnreNotaFiscal.NotaFiscalFornecedor = notaFiscalFornecedor;
                        ((PelnoDexPersistableEntity)gnreNotaFiscal).Persisted = true;
                        entityManager.Save(gnreNotaFiscal);

                        entityManager.CommitTransaction();

                        // The reload and the hide run only after the commit, so a failed save
                        // leaves the window open with its values.
                        gridGnreNotaFiscal.Reload();
                        windowGnreNotaFiscal.Hide();
                    }
                    catch
                    {
                        // Any failure rolls back and is rethrown to the outer catch, which shows
                        // it as a notification.
                        entityManager.RollbackTransaction();

                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }
        /// <summary>
        /// Hides the invoice window and clears its fields, so the next open starts empty.
        /// </summary>
        private void BtnCancelarGnreNotaFiscalClick(object sender, DirectEventArgs e)
        {
            windowGnreNotaFiscal.Hide();
            ControlUtils.LimpaTodosOsCamposNoContainer(windowGnreNotaFiscal);
        }

        /// <summary>
        /// Fills the form from the stored guide and stores its key again from the loaded entity.
        /// </summary>
        private void LoadGnreGuia(string primaryKey)
        {
            GnreGuia = new GnreGuiaVO();
            GnreGuia = EntityUtils.FillEntity(GnreGuia, primaryKey);
            hiddenGnrePrimaryKey.StatelessValue = GnreGuia.PrimaryKey;

            txtId.SetTextValue(GnreGuia.Id);
            txtAutenticacao.SetTextValue(GnreGuia.CodAutenticacao);
            txtValorTotal.SetTextValue(GnreGuia.ValorTotal);
            txtDtVencimento.SetTextValue(GnreGuia.DataVencimento);
            txtDtPagamento.SetTextValue(GnreGuia.DataPagamento);
            txtObservacoes.SetTextValue(GnreGuia.Observacao);

            // A saved guide keeps Id and authentication locked, as after Iniciar.
            DisablePrimaryControls();

            // The grid has AutoLoad off, so this reload is what first shows the linked invoices.
            gridGnreNotaFiscal.Reload();
        }
        /// <summary>
        /// Only the invoice panel is switched; the guide fields are controlled elsewhere.
        /// </summary>
        public void EnablePanels(bool value)
        {
            pnlGnreNotaFiscal.Disabled = !value;
        }
        /// <summary>
        /// Id, authentication and Iniciar are locked, while value, dates and notes stay open for
        /// btnConfirmar_Click.
        /// </summary>
        private void DisablePrimaryControls()
        {
            txtId.Disabled = true;
            txtAutenticacao.Disabled = true;
            btnIniciar.Disabled = true;
        }
        /// <summary>
        /// Runs before each grid load and adds a guide Id filter only when a key is stored; with no
        /// key no filter is added.
        /// </summary>
        private void GridGnreNotaFiscalsPrepareGridFilters()
        {
            GnreNotaFiscalVO entityInstance = new GnreNotaFiscalVO();

            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenGnrePrimaryKey.StatelessValue)))
            {
                GnreGuia = new GnreGuiaVO();
                // Only the key is set, with no database read, because the filter needs just the
                // guide Id.
                ManagedEntityUtils.SetPrimaryKey(GnreGuia, FormaterUtils.FormatString(hiddenGnrePrimaryKey.StatelessValue));
                gridGnreNotaFiscal.AddPreFilter(() => entityInstance.GnreGuia.Id, GnreGuia.Id, true);
            }
        }
        /// <summary>
        /// Saves the edited guide fields and closes the host window; it needs a guide already saved
        /// through Iniciar.
        /// </summary>
        public void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenGnrePrimaryKey.StatelessValue)))
                {
                    throw new Exception("Gnre não adicionada.");
                }

                if (StringUtils.IsEmpty(txtId.Text))
                {
                    throw new Exception("Campo Descrição Vazio.");
                }

                // The guide is reloaded from the key so the fields not set below keep their stored
                // values.
                GnreGuia = new GnreGuiaVO();
                ManagedEntityUtils.SetPrimaryKey(GnreGuia, FormaterUtils.FormatString(hiddenGnrePrimaryKey.StatelessValue));
                GnreGuia = EntityUtils.FillEntity(GnreGuia);

                GnreGuia.Id = txtId.Text;
                GnreGuia.CodAutenticacao = txtAutenticacao.Text;
                GnreGuia.ValorTotal = txtValorTotal.GetDecimalValue();
                GnreGuia.DataVencimento = ConvertibleUtils.ToDateTime(txtDtVencimento.Text);
                GnreGuia.DataPagamento = ConvertibleUtils.ToDateTime(txtDtPagamento.Text);
                GnreGuia.Observacao = txtObservacoes.Text;

                // SaveSingleOperation writes the guide; a failure goes to the catch and the window
                // stays open.
                EntityUtils.SaveSingleOperation(GnreGuia);

                ControlUtils.ShowMessageBox("Gnre concluída com sucesso.");
                // The host window is closed only after a successful save.
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }
        /// <summary>
        /// Sets up the invoice grid: entity type, a single unpaged list ordered by invoice number,
        /// and seven read-only columns.
        /// </summary>
        private void GridGnreNotaFiscalFrmLoad(ConsultaEventArgs args)
        {
            GnreNotaFiscalVO entityInstance = new GnreNotaFiscalVO();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            // The grid loads only when Reload is called, which happens once a guide key exists.
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.NotaFiscalFornecedor.Numero);
            args.GridPanel.FooterToolBar.Visible = false;

            // Widths are given in relative units, with the key column twice as wide as the number
            // column.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedor.Numero, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Número Nota Fiscal",
                Width = 10,
                Renderer = new TextRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedor.Chave, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Chave Nota Fiscal",
                Width = 20,
                Renderer = new TextRenderer()
            });


            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedor.Serie, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Série Nota Fiscal",
                Width = 15,
                Renderer = new TextRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedor.Modelo.Descricao, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Modelo",
                Width = 15,
                Renderer = new TextRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedor.Pessoa.NomeRazao, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Pessoa",
                Width = 15,
                Renderer = new TextRenderer()
            });

            // Emission date and total use date and number renderers; the other columns show text.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedor.DataEmissao, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Emissão",
                Width = 15,
                Renderer = new DateRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedor.TotalNotaValor, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Total Nota Fiscal",
                Width = 15,
                Renderer = new DoubleRenderer()
            });
        }
        /// <summary>
        /// Hides the base Master with a typed version so the page can reach the master's own
        /// members without a cast.
        /// </summary>
        public Gui.Master.Pages.WMGenericBase Master { get { return (Gui.Master.Pages.WMGenericBase)base.Master; } }
    }
}
