/*
 * Page handlers for an own-issued invoice held in NotaFiscalPropria: importing the items of a
 * sale, adding and removing referenced access keys, identifying the recipient by CPF/CNPJ,
 * clearing the access key, and toggling the import-declaration window. Each handler that writes
 * data opens its own entity manager, and most wrap their writes in a begin/commit/rollback block.
 * LoadNotaFiscal rebuilds NotaFiscalPropria from the primary key kept in a hidden field, then
 * writes the key, company, model, series and number back to hidden fields. Some handlers reload
 * the invoice before checking its state, while others use NotaFiscalPropria as it already stands.
 * Errors are reported through notifications or message boxes instead of being rethrown to the
 * page.
 */
namespace PelnoDex.Web.Operacoes.NotaFiscal.Propria
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Veltatec.Base.Utils;
    using Veltatec.Base.Validators;
    using Veltatec.Business;
    using Veltatec.Data;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.Data.Framework.SqlCommand;
    using Veltatec.Data.Utils;
    using Veltatec.Domain.Contracts;
    using Veltatec.Web.Services.Lib;
    using Ext.Net;
    using PelnoDex.Business.Operacoes.Atendimento;
    using PelnoDex.Business.Operacoes.NotaFiscal;
    using PelnoDex.Domain;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Cadastro.Pessoa;
    using PelnoDex.Domain.Entities.Cadastro.Seguranca;
    using PelnoDex.Domain.Entities.Cadastro.Tabelas;
    using PelnoDex.Domain.Entities.Operacao.Atendimento;
    using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
    using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
    using PelnoDex.Domain.Enums;
    using PelnoDex.Domain.Enums.Financeiro;
    using PelnoDex.Domain.Enums.NotaFiscal;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Entity.Extensions;
    using PelnoDex.Web.UI.Utils;
    using PelnoDex.Web.Util;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    /// <summary>
    /// The FrmNotaFiscalPropriaOperacao.
    /// </summary>
    public partial class FrmNotaFiscalPropriaOperacao : WPGenerica
    {
        #region IMPORTAR ITENS DA VENDA

        /// <summary>
        /// Ext.Net direct method that client script calls under the given namespace, with the page
        /// masked while it runs. A false value returns at once with no effect.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.NotaFiscal.Propria", ShowMask = true)]
        public void btnImportarItemsVenda_Click(bool value)
        {
            try
            {
                if (!value)
                {
                    return;
                }

                // The company restricts the sale lookup below, and both company and user are
                // passed on to item generation.
                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
                UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);

                // The invoice is reloaded so that the state check below uses the stored state
                // rather than whatever the page last held.
                LoadNotaFiscal();

                // Items can be added only to an invoice that is still open. Authorised, rejected,
                // denied and cancelled invoices are refused before any transaction is
                // opened.
                if (this.NotaFiscalPropria.Estado == NotaFiscalPropriaEstado.Autorizada ||
                    this.NotaFiscalPropria.Estado == NotaFiscalPropriaEstado.Rejeitada ||
                    this.NotaFiscalPropria.Estado == NotaFiscalPropriaEstado.Denegada ||
                    this.NotaFiscalPropria.Estado == NotaFiscalPropriaEstado.Cancelada)
                {
                    ControlUtils.ShowNotificationError("Só é possivel realizar esta operação em uma nota aberta.");
                    return;
                }

                // A value of 0 counts as no sale code entered. The field gets focus and nothing is
                // opened.
                var vendaImportada = txtImportarVenda.GetDoubleValue();
                if (vendaImportada == 0)
                {
                    txtImportarVenda.Focus();
                    ControlUtils.ShowNotificationError("Insira um código de Venda.");
                    return;
                }

                // Both are declared outside the entity manager block so the success message after
                // commit can report them.
                int countImports = 0;
                double? idVenda = null;

                // A single entity manager covers the sale lookup and the item generation, so both
                // happen in one transaction.
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();

                        VendaVO vendaCriteria = new VendaVO();

                        // Only the sale id, its Atendimento id and that record's company id are
                        // fetched. The filter on the logged-in company means a valid code from
                        // another company returns null.
                        VendaVO vendaTemp = vendaCriteria.GetEntityByCriteria(
                            em,
                            ExpressionList.New(
                                () => vendaCriteria.Id,
                                () => vendaCriteria.Atendimento.Id,
                                () => vendaCriteria.Atendimento.Empresa.Id),
                            DetachedCriteria.New(
                                () => vendaCriteria.Id == vendaImportada,
                                () => vendaCriteria.Empresa.Id == empresa.Id)
                                );

                        // An unknown sale raises InvalidOperationException. The catch below rolls
                        // back and shows it as a notification instead of a message box.
                        if (vendaTemp == null)
                        {
                            throw new InvalidOperationException(string.Format("Venda '{0}' inválida.", vendaImportada));
                        }

                        idVenda = vendaTemp.Id;
                        // Items come from the Atendimento linked to the sale, and the reported
                        // count is the size of that list: 3 items give "3 item(s) da Venda[n]
                        // importado(s)".
                        IList<AtendimentoItemVO> itensVendaList = AtendimentoBusiness.GetAtendimentoItems(em, vendaTemp.Atendimento);
                        countImports = itensVendaList.Count;

                        // The invoice items are generated inside the open transaction, so a
                        // failure here also undoes nothing more than this import.
                        VendaBusiness.GerarNotaFiscalPropriaItems(em, this.NotaFiscalPropria, itensVendaList, empresa, usuarioLogado, vendaTemp, false);

                        em.CommitTransaction();
                    }
                    catch (InvalidOperationException ex)
                    {
                        // Expected validation errors roll back and end the handler, so no totals
                        // are recalculated.
                        em.RollbackTransaction();
                        ControlUtils.ShowNotificationError(ex);
                        return;
                    }
                    catch
                    {
                        // Any other error rolls back and is rethrown to the outer catch, which
                        // shows it in a message box.
                        em.RollbackTransaction();
                        throw;
                    }

                    // This point is reached only after a commit, because both catches leave the
                    // block.
                    ControlUtils.ShowNotification(string.Format("{0} item(s) da Venda[{1}] importado(s) com sucesso", countImports, idVenda));
                    // Totals are recomputed in memory and then saved as their own operation,
                    // outside the committed transaction. If that save fails, the imported items
                    // stay stored.
                    CalcularTotais(NotaFiscalPropria);

                    // Only the listed tax bases, tax values, freight, insurance, discount, other
                    // expenses, FCP values and the product and invoice totals are written.
                    NotaFiscalPropria.SaveSingleOperation(
                        () => NotaFiscalPropria.BaseCalculoIcmsValor,
                        () => NotaFiscalPropria.IcmsValor,
                        () => NotaFiscalPropria.BaseCalculoIcmsStValor,
                        () => NotaFiscalPropria.IcmsStValor,
                        () => NotaFiscalPropria.BaseCalculoIpiValor,
                        () => NotaFiscalPropria.IpiValor,
                        () => NotaFiscalPropria.BaseCalculoPisValor,
                        () => NotaFiscalPropria.PisValor,
                        () => NotaFiscalPropria.BaseCalculoCofinsValor,
                        () => NotaFiscalPropria.CofinsValor,
                        () => NotaFiscalPropria.TotalProdutosValor,
                        () => NotaFiscalPropria.FreteValor,
                        () => NotaFiscalPropria.SeguroValor,
                        () => NotaFiscalPropria.DescontoValor,
                        () => NotaFiscalPropria.OutrasDespesasValor,
                        () => NotaFiscalPropria.FcpValor,
                        () => NotaFiscalPropria.FcpStValor,
                        () => NotaFiscalPropria.TotalNotaValor
                        );

                    ((PanelBase)gridProdutos).Reload();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the whole handler, including the rethrown ones, ends up here
                // as a message box.
                ControlUtils.ShowMessageBox(ex);
            }
        }

        #endregion


        #region CHAVES REFERENCIADAS

        /// <summary>
        /// Copies the text box into chave through the ref parameter. An empty key or one whose
        /// length is not 44 notifies and returns false. A key already linked to this invoice throws
        /// instead, so the caller must handle both outcomes.
        /// </summary>
        private bool ValidarChave(IEntityManager em, ref string chave)
        {
            chave = txtChaveAdicionar.Text;

            // Only the length is checked, so a 44-character key with any content passes this step.
            if (StringUtils.IsEmpty(chave) || chave.Length != 44)
            {
                ControlUtils.ShowNotificationError("Chave Inválida");
                txtChaveAdicionar.Focus();
                return false;
            }

            NotaFiscalPropriaReferenciadaVO criteriaExist = new NotaFiscalPropriaReferenciadaVO();

            // The invoice is matched by number, series, model and company rather than by primary
            // key, so these fields must already be set on NotaFiscalPropria.
            DetachedCriteria criteriaDetached = DetachedCriteria.New(
                                                                    () => criteriaExist.Chave == txtChaveAdicionar.Text,
                                                                    () => criteriaExist.NotaFiscalPropria.Numero == this.NotaFiscalPropria.Numero,
                                                                    () => criteriaExist.NotaFiscalPropria.Serie == this.NotaFiscalPropria.Serie,
                                                                    () => criteriaExist.NotaFiscalPropria.Modelo.Id == this.NotaFiscalPropria.Modelo.Id,
                                                                    () => criteriaExist.NotaFiscalPropria.Empresa.Id == this.NotaFiscalPropria.Empresa.Id
                                                                    );

            // The query counts existing references and loads no rows.
            QueryCommand count = QueryCommand.Of(em, criteriaExist).Where(criteriaDetached);

            // One existing match is enough to refuse the key. The caller's catch rolls back and
            // shows the message.
            if (em.Count(count) > 0)
            {
                throw new Exception("Chave já referenciada à esta Nota Fiscal Própria.");
            }

            return true;
        }

        /// <summary>
        /// Adds the typed key as a reference of the current invoice. This handler does not call
        /// LoadNotaFiscal, so it relies on NotaFiscalPropria being set when the event runs.
        /// </summary>
        private void BtnChaveAdicionar_Click(object sender, DirectEventArgs e)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    // The transaction is opened before validation, so the duplicate count and the
                    // insert share it.
                    em.BeginTransaction();

                    string chave = null;
                    // When validation returns false, nothing is saved and the handler simply ends.
                    if (ValidarChave(em, ref chave))
                    {
                        NotaFiscalPropriaReferenciadaVO notaFiscalPropriaReferenciada = new NotaFiscalPropriaReferenciadaVO();

                        notaFiscalPropriaReferenciada.Chave = chave;
                        // The new row points at the in-memory invoice object, whose key supplies
                        // the link when it is saved.
                        notaFiscalPropriaReferenciada.NotaFiscalPropria = this.NotaFiscalPropria;

                        em.Save(notaFiscalPropriaReferenciada);

                        // The commit happens before the grid reload so the new row is visible in
                        // it.
                        em.CommitTransaction();

                        txtChaveAdicionar.Text = "";
                        txtChaveAdicionar.Focus();

                        this.gridChaveRef.Reload();

                        ControlUtils.ShowNotification("Chave de referência adicionada com sucesso");
                    }
                }
                catch (Exception ex)
                {
                    // Both the duplicate-key exception and save failures land here. The input
                    // keeps its text and regains focus.
                    em.RollbackTransaction();
                    txtChaveAdicionar.Focus();
                    ControlUtils.ShowNotificationError(ex);
                }
            }
        }

        /// <summary>
        /// Direct method; a false result returns with nothing removed.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.NotaFiscal.Propria")]
        public void BtnChaveRemover_Click(bool result)
        {
            try
            {
                if (!result)
                {
                    return;
                }

                // The entity is taken from the selected grid row. No selection gives null, which
                // is turned into an exception and shown as a notification.
                NotaFiscalPropriaReferenciadaVO notaFiscalPropriaChaveRef = this.gridChaveRef.GetSelectedEntity<NotaFiscalPropriaReferenciadaVO>();

                if (notaFiscalPropriaChaveRef == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                // The delete runs as its own single operation; no transaction is opened in this
                // handler.
                EntityUtils.DeleteSingleOperation(notaFiscalPropriaChaveRef);

                this.gridChaveRef.Reload();

                ControlUtils.ShowNotification("Chave Referenciada removida com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        #endregion

        #region LEITORA ELRETEC

        /// <summary>
        /// Confirms the identification window. A non-empty entry must strip to 11 or 14 characters
        /// and pass the CPF/CNPJ validator, otherwise the handler returns silently and the window
        /// stays open. An empty entry is accepted and clears the recipient.
        /// </summary>
        private void BtnConfirmarClienteIdentificacao_Click(object sender, DirectEventArgs directEventArgs)
        {
            try
            {
                // The stripped value is the one checked and looked up. The raw text is used only
                // for the emptiness test.
                string identificacaoCpfCnpj = txtIdentificacaoCpfCnpj.Text.RemoveSimbols();

                if (!StringUtils.IsEmpty(txtIdentificacaoCpfCnpj.Text))
                {
                    // For example, a value that strips to 12 characters returns here, while one of
                    // 11 characters goes on to the validator.
                    if ((identificacaoCpfCnpj.Length != 11 && identificacaoCpfCnpj.Length != 14))
                    {
                        return;
                    }

                    if (!ValidatorHelper.ValidarCnpjCpf(identificacaoCpfCnpj))
                    {
                        return;
                    }
                }

                // The window is hidden and success reported only if the lookup and save did not
                // throw.
                VerificarCliente(identificacaoCpfCnpj);

                windowIdentificacaoCliente.Hide();

                ControlUtils.ShowNotification("Cliente Identificado.");
            }
            catch (Exception ex)
            {
                // On failure the entry is cleared and refocused so the user can type it again.
                ControlUtils.ShowNotificationError(ex);
                txtIdentificacaoCpfCnpj.Clear();
                txtIdentificacaoCpfCnpj.Focus();
            }
        }

        /// <summary>
        /// Looks up a person whose CpfCnpj equals the given value exactly. If one is found, it is
        /// placed in the recipient picker. Otherwise, the recipient columns of the invoice are
        /// blanked, keeping only the CPF/CNPJ, and saved inside a transaction.
        /// </summary>
        private void VerificarCliente(string identificacaoCpfCnpj)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    PessoaVO clienteEncontrado = null;

                    // With an empty identification no lookup runs, so the invoice recipient is
                    // cleared.
                    if (!StringUtils.IsEmpty(identificacaoCpfCnpj))
                    {
                        PessoaVO pessoaVO = new PessoaVO();

                        // Only the id and name are loaded for the found person before it is handed
                        // to the picker.
                        clienteEncontrado = pessoaVO.GetEntityByCriteria(
                                                em,
                                                ExpressionList.New(() => pessoaVO.Id,
                                                                                    () => pessoaVO.NomeRazao),
                                                DetachedCriteria.New(() => pessoaVO.CpfCnpj == identificacaoCpfCnpj)
                                                );
                    }

                    // In the found branch nothing is written through em, so the commit below has
                    // no changes from this method.
                    if (clienteEncontrado != null)
                    {
                        this.txtDestinatario.SearchEntity(clienteEncontrado);
                    }
                    else
                    {
                        // An empty identification is stored as null rather than an empty string.
                        this.NotaFiscalPropria.DestinatarioCpfCnpj = StringUtils.IsEmpty(identificacaoCpfCnpj) ? null : identificacaoCpfCnpj;
                        this.NotaFiscalPropria.DestinatarioNomeRazao = null;
                        this.NotaFiscalPropria.DestinatarioRgIe = null;
                        this.NotaFiscalPropria.DestinatarioEmail = null;
                        this.NotaFiscalPropria.DestinatarioEndereco = null;
                        this.NotaFiscalPropria.DestinatarioNumero = null;
                        this.NotaFiscalPropria.DestinatarioComplemento = null;
                        this.NotaFiscalPropria.DestinatarioMunicipioId = null;
                        this.NotaFiscalPropria.DestinatarioMunicipio = null;
                        this.NotaFiscalPropria.DestinatarioUF = null;
                        this.NotaFiscalPropria.DestinatarioCep = null;
                        this.NotaFiscalPropria.DestinatarioBairro = null;
                        this.NotaFiscalPropria.DestinatarioTelefone = null;
                        this.NotaFiscalPropria.DestinatarioPais = null;
                        this.NotaFiscalPropria.DestinatarioSuframa = null;
                        NotaFiscalPropria.MakeLoaded();

                        // This fresh instance only supplies property expressions for the column
                        // list; the entity actually saved is this.NotaFiscalPropria.
                        NotaFiscalPropriaVO notaFiscalPropria = new NotaFiscalPropriaVO();

                        // Only these fifteen recipient columns are written, leaving every other
                        // invoice column as stored.
                        em.Save(
                                this.NotaFiscalPropria,
                                () => notaFiscalPropria.DestinatarioCpfCnpj,
                                () => notaFiscalPropria.DestinatarioNomeRazao,
                                () => notaFiscalPropria.DestinatarioRgIe,
                                () => notaFiscalPropria.DestinatarioEmail,
                                () => notaFiscalPropria.DestinatarioEndereco,
                                () => notaFiscalPropria.DestinatarioNumero,
                                () => notaFiscalPropria.DestinatarioComplemento,
                                () => notaFiscalPropria.DestinatarioMunicipioId,
                                () => notaFiscalPropria.DestinatarioMunicipio,
                                () => notaFiscalPropria.DestinatarioUF,
                                () => notaFiscalPropria.DestinatarioCep,
                                () => notaFiscalPropria.DestinatarioBairro,
                                () => notaFiscalPropria.DestinatarioTelefone,
                                () => notaFiscalPropria.DestinatarioPais,
                                () => notaFiscalPropria.DestinatarioSuframa
                               );
                    }

                    em.CommitTransaction();
                }
                catch
                {
                    // The rollback is followed by a rethrow, so the caller shows the error and
                    // resets the input.
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        #endregion

        #region CHAVE DE ACESSO

        /// <summary>
        /// Clears the access key, receipt number and duplicity flag of a not-yet-authorised
        /// invoice. Only those three columns are saved, and the matching text boxes are emptied.
        /// </summary>
        private void BtnLimparChave_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.LoadNotaFiscal();

                // Either condition blocks the operation: an invoice not in the Autorizada state
                // but holding a protocol number is still refused.
                if (this.NotaFiscalPropria.Estado == NotaFiscalPropriaEstado.Autorizada ||
                    !StringUtils.IsEmpty(this.NotaFiscalPropria.NumeroProtocolo))
                {
                    throw new Exception("Não é possível realizar esta operação para notas fiscais já autorizadas.");
                }

                this.NotaFiscalPropria.Chave = null;
                this.NotaFiscalPropria.NumeroRecibo = null;
                this.NotaFiscalPropria.IsDuplicidadeNFe = false;

                NotaFiscalPropria.SaveSingleOperation(
                    () => NotaFiscalPropria.Chave,
                    () => NotaFiscalPropria.NumeroRecibo,
                    () => NotaFiscalPropria.IsDuplicidadeNFe
                    );

                this.txtChave.Text = "";
                this.txtNumeroRecibo.Text = "";

                ControlUtils.ShowNotification("Operação realizada com sucesso");
            }
            catch (Exception ex)
            {
                // Only the exception message is shown, so nothing is saved once the check fails.
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        #endregion


        #region DECLARACAO IMPORTACAO

        /// <summary>
        /// Only opens the declaration window; nothing is stored here.
        /// </summary>
        private void BtnInserirDi_Click(object sender, DirectEventArgs directEventArgs)
        {
            try
            {
                this.windowDeclaracaoImportacao.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }


        /// <summary>
        /// Removal is delegated entirely to RemoverDi, and its errors are shown as application
        /// errors.
        /// </summary>
        private void BtnRemoverDi_Click(object sender, DirectEventArgs directEventArgs)
        {
            try
            {
                RemoverDi();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        /// <summary>
        /// Confirming sets the hidden flag to "1" and enables removal. The window fields are kept
        /// and nothing is saved here.
        /// </summary>
        private void BtnConfirmarDi_Click(object sender, DirectEventArgs directEventArgs)
        {
            try
            {
                // seta hidden
                this.hiddenContemDi.StatelessValue = "1";

                //desbloqueia remover di
                this.btnRemoverDi.Disabled = false;

                //hide window
                this.windowDeclaracaoImportacao.Hide();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }

        // cancela
        private void BtnCancelarDi_Click(object sender, DirectEventArgs directEventArgs)
        {
            // Cancelling reverses the confirm step: the flag becomes null, removal is disabled,
            // the window closes and its fields are cleared.
            try
            {
                // seta hidden
                this.hiddenContemDi.StatelessValue = null;

                //bloqueia remover di
                this.btnRemoverDi.Disabled = true;

                //hide window
                this.windowDeclaracaoImportacao.Hide();

                // limpar campos em tela
                LimpaTodosOsCamposNoWindowDeclaracaoImportacao();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex);
            }
        }
        #endregion

        #region CARREGAR NOTA FISCAL

        /// <summary>
        /// Opens a short-lived entity manager with no transaction just for the load and disposes it
        /// afterwards.
        /// </summary>
        public void LoadNotaFiscal()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                LoadNotaFiscal(em);
            }
        }

        /// <summary>
        /// The invoice is rebuilt from the key in the hidden field, using the business layer's
        /// expression list to choose which columns are filled.
        /// </summary>
        private void LoadNotaFiscal(IEntityManager em)
        {
            // The hidden value is formatted to a string before being used as the primary key.
            string primaryKey = FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue);

            NotaFiscalPropriaVO notaFiscalPropria = new NotaFiscalPropriaVO();

            this.NotaFiscalPropria = notaFiscalPropria.FillEntity(primaryKey, em, NotaFiscalPropriaBusiness.NotaFiscalPropriaExpressionList);

            // Writing the identifying values back to hidden fields lets the next request rebuild
            // the same invoice from its own key.
            this.hiddenNotaPrimaryKey.StatelessValue = this.NotaFiscalPropria.PrimaryKey;
            this.hiddenEmpresa.StatelessValue = this.NotaFiscalPropria.Empresa.Id;
            this.hiddenModelo.StatelessValue = this.NotaFiscalPropria.Modelo.Id;
            this.hiddenSerie.StatelessValue = this.NotaFiscalPropria.Serie;
            this.hiddenNumero.StatelessValue = this.NotaFiscalPropria.Numero;
        }

        #endregion
    }
}
