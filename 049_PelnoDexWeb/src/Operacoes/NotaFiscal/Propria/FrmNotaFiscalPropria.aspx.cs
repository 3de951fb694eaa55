using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Extension;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Web.Services.Lib;
using Ext.Net;
using log4net.Plugin;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Business.Utils;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Pessoa.Views;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Fiscal;
using PelnoDex.Web.Gui;
using PelnoDex.Web.Gui.Controls.Operacao.Email;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor;
using PelnoDex.Web.Relatorios.Operacoes.NotaFiscal;
using PelnoDex.Web.UI;
using PelnoDex.Web.UI.Entity;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Validation;
using PelnoDex.Web.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Web.UI.HtmlControls;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Propria
{
    public partial class FrmNotaFiscalPropria : WPGenerica
    {
        #region Publics
        /// <summary>
        /// Totals labels built by SetInfoPanel during OnInit, each starting with the text "0,00";
        /// they stay null until SetInfoPanel has run, and this class only creates them and places
        /// them in the table layout.
        /// </summary>
        public PDynamicLabel DylBaseIcms;
        public PDynamicLabel DylTotalProdutosValor;
        public PDynamicLabel DylBaseIpi;
        public PDynamicLabel DylBaseCofins;
        public PDynamicLabel DylValorIcms;
        public PDynamicLabel DylValorFrete;
        public PDynamicLabel DylValorIpi;
        public PDynamicLabel DylValorCofins;
        public PDynamicLabel DylBaseIcmsSt;
        public PDynamicLabel DylBasePis;
        public PDynamicLabel DylOutrasDespesas;
        public PDynamicLabel DylValorIcmsSt;
        public PDynamicLabel DylValorDesconto;
        public PDynamicLabel DylValorPis;
        public PDynamicLabel DylQtdItens;
        public PDynamicLabel DylValorTotal;
        #endregion

        #region Componentes
        /// <summary>
        /// Controls declared in the markup; the recipient window and the range-inutilization window
        /// below are shown and hidden by the menu handlers rather than being visible on load.
        /// </summary>
        protected BorderLayout layoutPrincipal1;
        /// <summary>
        /// Recipient window for the referenced-note flow: menuGerarNFeReferenciada_Click prefills
        /// and shows it, and the confirm button's handler reads its fields back in
        /// GerarNFeReferenciada.
        /// </summary>
        protected PWindow windowIdentificacaoDestinatario;
        protected Ext.Net.Toolbar WindowToolbar;
        protected PButton btnConfirmarClienteIdentificacao;
        protected PButton btnCancelarClienteIdentificacao;
        protected PPanel panelIdentificacaoDestinatario;
        protected CompositeField CompositeField1;
        /// <summary>
        /// Person search field; when a person is picked here GerarNFeReferenciada reuses that
        /// registry entry, and when it is left empty a new person, client and address are created
        /// from the typed fields.
        /// </summary>
        protected PEntitySearchField txtPessoa;
        protected PTextBox txtPessoaDescricao;
        /// <summary>
        /// CPF/CNPJ field with a trigger icon added in Page_Load that looks up a person by the
        /// typed number and fills the form.
        /// </summary>
        protected PTriggerField txtCpfCnpj;
        /// <summary>
        /// CEP field with a trigger icon added in Page_Load that queries the address service and
        /// fills street, district and municipality.
        /// </summary>
        protected PTriggerField txtCep;
        protected PTextBox txtEndereco;
        protected PTextBox txtNumero;
        protected PTextBox txtComplemento;
        protected CompositeField cpfBairro;
        protected PEntitySearchField txtBairro;
        protected PTextBox txtBairroDescricao;
        protected CompositeField cpfMunicipio;
        protected PEntitySearchField txtMunicipio;
        protected PTextBox txtMunicipioNome;
        protected PTextArea txtObservacao;
        /// <summary>
        /// Hidden fields handed to OperacaoLiberacaoControl in Page_Load, so the release control
        /// keeps its keys and grid pre-filters across DirectEvent requests.
        /// </summary>
        protected PHidden hiddenLiberacaoKeys;
        protected PHidden hiddenLiberacaoPreFilters;
        /// <summary>
        /// Window for inutilizing a whole range of note numbers; its fields (model, series, first
        /// and last number) are read by ConfirmarInutilizarFaixa.
        /// </summary>
        protected PWindow windowInutilizarFaixa;
        protected PPanel panelInutilizarFaixa;
        protected Ext.Net.Toolbar Toolbar1;
        protected PButton btnConfirmarInutilizarFaixa;
        protected PButton btnCancelarInutilizarFaixa;
        protected CompositeField CompositeField2;
        protected PEntitySearchField txtModelo;
        protected PTextBox txtModeloDescricao;
        protected PTextBox txtSerie;
        protected PTextBox txtNumeroInicial;
        protected PTextBox txtNumeroFinal;
        /// <summary>
        /// Generic container for the controls created in code (release control and e-mail control),
        /// so they become part of the page tree on every request.
        /// </summary>
        protected PPanel pnlGenerico;
        /// <summary>
        /// Holds the query grid's pre-filters (the logged company filter added in
        /// Consulta_PrepareGridFilters) across requests.
        /// </summary>
        protected PHidden HiddenPreFilters;

        /// <summary>
        /// Query user control that owns the grid, its selection, the action menu and the tab panel
        /// that the handlers open new tabs in.
        /// </summary>
        protected UcConsulta consulta;

        /// <summary>
        /// E-mail dialog created in OnInit; its callbacks attach the note files and hide it when
        /// sending ends.
        /// </summary>
        protected UcEmailOperacao UcEmailOperacao { get; set; }
        /// <summary>
        /// Supervisor-release control created in OnInit; the unlink-sale action queues a release
        /// here and its LiberacaoAceita event performs the unlink.
        /// </summary>
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }
        #endregion

        #region WebMethods
        /// <summary>
        /// Server method called by the client confirmation built in OnInit; value carries the
        /// user's answer, so a "no" returns before any selection check or database work.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.NotaFiscal.Propria", ShowMask = true)]
        public void menuAgendar_Click(bool value)
        {
            try
            {
                if (value == false)
                    return;

                // At least one row must be selected; several rows are allowed and are all
                // scheduled.
                if (consulta.GetSelectedCount == 0)
                    throw new Exception("É necessário selecionar pelo menos uma nota fiscal.");

                // All selected notes are scheduled inside one transaction, so an exception for any
                // note rolls back the ones already scheduled in this call.
                EntityManagerExtensions.DoTransaction(typeof(PelnoDexEntity), em =>
                {
                    foreach (var rowSelected in consulta.GridPanel.RowSelecionModel.SelectedRows)
                    {
                        var notaFiscalPropria = new NotaFiscalPropriaVO();
                        // Only model id, state and total value are loaded, together with the keys
                        // from the row's RecordID; these are the fields the scheduling business
                        // call receives.
                        notaFiscalPropria = EntityUtils.GetEntityByCriteria(em, notaFiscalPropria, ExpressionList.New(() => notaFiscalPropria.Modelo.Id,
                                                                                                                      () => notaFiscalPropria.Estado,
                                                                                                                      () => notaFiscalPropria.TotalNotaValor),
                                                                                                                      DetachedCriteria.NewFromKeys(notaFiscalPropria, rowSelected.RecordID));
                         
                        NotaFiscalPropriaBusiness.AgendarNoMonitor(em, notaFiscalPropria);
                    }
                });

                // The grid is reloaded only after the transaction has committed, so it shows the
                // notes' new situation.
                consulta.ReloadGrid();
                ControlUtils.ShowMessageBox("Nota(s) fiscal(is) própria(s) agendada(s) no monitor com sucesso.");
            }
            catch (Exception e)
            {
                // Any validation or business exception ends here as an application error with its
                // message; nothing after the failure runs.
                ControlUtils.ShowApplicationError(e.Message);
            }
        }

        /// <summary>
        /// First step of the referenced-note flow: checks the selected notes and opens the
        /// recipient window prefilled; the new note itself is created later by the window's confirm
        /// button.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.NotaFiscal.Propria", ShowMask = true)]
        public void menuGerarNFeReferenciada_Click(bool value)
        {
            try
            {
                // The selection is checked before the confirmation answer, so an empty selection
                // reports an error even when the user answered "no".
                var primaryKey = consulta.GetSelectedId;
                if (primaryKey == null)
                    throw new Exception("É necessário selecionar pelo menos uma Nota Fiscal.");

                if (value == false)
                    return;

                // The logged company view is used both to compare each note's company and to read
                // the consumer-client preference.
                var empresa = PageUtils.GetEmpresaVWLogada(this.Page);

                var notaFiscalPropriaList = new List<NotaFiscalPropriaVO>();

                // Every selected note must be model "55" or "65", in state Autorizada and from the
                // logged company; the first note that fails aborts the whole action and the window
                // is not shown.
                foreach (var rowSelected in consulta.GridPanel.RowSelecionModel.SelectedRows)
                {
                    var notaFiscalPropria = new NotaFiscalPropriaVO();
                    notaFiscalPropria = EntityUtils.GetEntityByCriteria(notaFiscalPropria, ExpressionList.New(() => notaFiscalPropria.Empresa.Id,
                                                                                                              () => notaFiscalPropria.Modelo.Id,
                                                                                                              () => notaFiscalPropria.Numero,
                                                                                                              () => notaFiscalPropria.Estado,
                                                                                                              () => notaFiscalPropria.DestinatarioPessoa.Id),
                                                                                                              DetachedCriteria.NewFromKeys(notaFiscalPropria, rowSelected.RecordID));

                    if ((notaFiscalPropria.Modelo.Id != "55") && (notaFiscalPropria.Modelo.Id != "65"))
                        throw new Exception("Todas as notas fiscais dos modelos 55 ou 65.");

                    if (notaFiscalPropria.Estado != NotaFiscalPropriaEstado.Autorizada) //Caso o estado da nota não seja "Autorizada"
                        throw new Exception("Todas as notas fiscais devem estar autorizadas para esta operação.");

                    if ((notaFiscalPropria.Empresa.Id != empresa.Id)) //Caso sejam de empresas diferentes
                        throw new Exception("Todas as vendas devem ser da mesma empresa em que foi efetuado o login.");

                    notaFiscalPropriaList.Add(notaFiscalPropria);
                }

                // Clears every field in the recipient panel first, so values typed in a previous
                // use of the window do not carry over.
                ControlUtils.LimpaTodosOsCamposNoContainer(this.panelIdentificacaoDestinatario);
                // A general consumer client must be configured even when the first note has its
                // own recipient, because its person id is needed for the comparison below.
                var clienteConsumidorPreferencia = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(empresa);
                if (clienteConsumidorPreferencia == null)
                    throw new Exception("É necessário configurar um Cliente Consumidor nas preferências de atendimento.");
                // Only the first selected note's recipient is used for prefilling; recipients of
                // the other selected notes are not looked at.
                var pessoaIdPrimeiraNota = notaFiscalPropriaList.FirstOrDefault()?.DestinatarioPessoa?.Id;
                // When the first note has no recipient, or its recipient is the general consumer,
                // the lookup fields are cleared so the user types the recipient by hand.
                if (pessoaIdPrimeiraNota == null || (pessoaIdPrimeiraNota == clienteConsumidorPreferencia.Pessoa.Id))
                {
                    txtPessoa.ClearTexts();
                    txtCpfCnpj.Clear();
                    txtCep.Clear();
                    txtEndereco.Clear();
                    txtNumero.Clear();
                    txtBairro.ClearTexts();
                    txtMunicipio.ClearTexts();
                }
                else
                {
                    // Loads the recipient's registry view with the default address parts needed to
                    // fill the window.
                    var pessoa = new PelnoDex.Domain.Entities.Cadastro.Pessoa.Views.PessoaVW();
                    pessoa = EntityUtils.GetEntityByCriteria(pessoa, ExpressionList.New(() => pessoa.Id,
                                                                                        () => pessoa.CpfCnpj,
                                                                                        () => pessoa.NomeRazao,
                                                                                        () => pessoa.Endereco.Descricao,
                                                                                        () => pessoa.Endereco.Numero,
                                                                                        () => pessoa.Endereco.Cep,
                                                                                        () => pessoa.Endereco.Complemento,
                                                                                        () => pessoa.Endereco.Bairro.Id,
                                                                                        () => pessoa.Endereco.Bairro.Nome,
                                                                                        () => pessoa.Endereco.Municipio.Id,
                                                                                        () => pessoa.Endereco.Municipio.Nome),
                                                                                        DetachedCriteria.New(() => pessoa.Id == pessoaIdPrimeiraNota));

                    // Fills the search fields with the loaded entities directly, without running a
                    // new lookup from the typed text.
                    txtPessoa.SearchEntityWithoutSearch(pessoa);
                    this.txtCpfCnpj.SetTextValue(pessoa.CpfCnpj);
                    this.txtCep.SetTextValue(pessoa.Endereco.Cep);
                    this.txtEndereco.SetTextValue(pessoa.Endereco.Descricao, false);
                    this.txtNumero.SetTextValue(pessoa.Endereco.Numero, false);
                    txtBairro.SearchEntityWithoutSearch(pessoa.Endereco.Bairro);
                    txtMunicipio.SearchEntityWithoutSearch(pessoa.Endereco.Municipio);
                }

                // The window stays open until the user confirms
                // (btnConfirmarDestinatarioIdentificacao_DirectClick) or cancels
                // (btnCancelarDestinatarioIdentificacao_DirectClick).
                this.windowIdentificacaoDestinatario.Show();
            }
            catch (Exception e)
            {
                ControlUtils.ShowApplicationError(e.Message);
            }
        }

        /// <summary>
        /// Server method called by the confirmation handler that OnInit appends to the range
        /// window's confirm button; result is the user's answer to the "may take minutes" prompt.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.NotaFiscal.Propria", ShowMask = true)]
        public void btnConfirmarInutilizarFaixa_Click(bool result)
        {
            try
            {
                if (result == false)
                    return;
                // ConfirmarInutilizarFaixa catches its own exceptions, so this catch only sees
                // failures raised outside it.
                ConfirmarInutilizarFaixa();
            }
            catch (Exception e)
            {
                // Errors are shown as a plain message box here, not as an application error.
                ControlUtils.ShowMessageBox(e.Message);
            }
        }

        /// <summary>
        /// Inutilizes the single selected note; called after the client confirmation built in
        /// OnInit, so a "no" answer returns at once.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.NotaFiscal.Propria", ShowMask = true)]
        public void menuInutilizar_Click(bool value)
        {
            try
            {
                if (value == false)
                    return;

                // Exactly one row is required; zero or several rows raise the same message.
                if (consulta.GetSelectedCount != 1)
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");

                var primaryKey = consulta.GetSelectedId;

                var usuario = PageUtils.GetUsuarioLogado(this.Page);

                var notaFiscalPropria = new NotaFiscalPropriaVO();
                // The loaded fields include Cfop.IsDevolucao, which selects the devolution path,
                // and the operation and emission date that the stock recalculation uses
                // afterwards.
                notaFiscalPropria = EntityUtils.GetEntityByCriteria(notaFiscalPropria, ExpressionList.New(() => notaFiscalPropria.NumeroProtocolo,
                                                                                                          () => notaFiscalPropria.Chave,
                                                                                                          () => notaFiscalPropria.Modelo.Id,
                                                                                                          () => notaFiscalPropria.Motivo,
                                                                                                          () => notaFiscalPropria.Estado,
                                                                                                          () => notaFiscalPropria.NumeroProtocoloCancelamento,
                                                                                                          () => notaFiscalPropria.Cfop.IsDevolucao,
                                                                                                          () => notaFiscalPropria.ChaveReferenciada,
                                                                                                          () => notaFiscalPropria.Operacao.Id,
                                                                                                          () => notaFiscalPropria.Operacao.Empresa.Id,
                                                                                                          () => notaFiscalPropria.DataEmissao),
                                                                                                          DetachedCriteria.NewFromKeys(notaFiscalPropria, primaryKey));
                // Set when the devolution reversal handled the note; in that case the
                // inutilization call is skipped entirely.
                bool estornoDevolucaoSave = false;
                // The inutilization, the sale unlink and the devolution reversal share this one
                // transaction, so a failure in any of them rolls all of them back.
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();
                        // For devolution CFOPs, CancelarEstornoDevolucao first tries to undo the
                        // sale reversal or devolution tied to this note; a true result means that
                        // work replaced the inutilization.
                        if (notaFiscalPropria.Cfop.IsDevolucao)
                        {
                            if (CancelarEstornoDevolucao(em, notaFiscalPropria))
                            {
                                estornoDevolucaoSave = true;
                            }
                        }

                        if (!estornoDevolucaoSave)
                        {
                            // InutilizarNota returns the message for the user and updates Estado
                            // on this same object, which the next line depends on.
                            var msg = NotaFiscalPropriaBusiness.InutilizarNota(em, notaFiscalPropria, usuario, Server.MapPath("~"));

                            // Only when the note really became Inutilizada is the sale unlinked;
                            // any other resulting state leaves the sale untouched but still
                            // commits.
                            if (notaFiscalPropria.Estado == NotaFiscalPropriaEstado.Inutilizada)
                            {
                                //Desvincula a venda
                                var venda = new VendaVO();
                                // The sale is matched through the note's company, model, series
                                // and number, the note's composite key as used throughout this
                                // page.
                                venda = EntityUtils.GetEntityByCriteria(em, venda, ExpressionList.New(() => venda.Id),
                                                                                   DetachedCriteria.New(() => venda.NotaFiscalPropria.Empresa.Id == notaFiscalPropria.Empresa.Id,
                                                                                                        () => venda.NotaFiscalPropria.Modelo.Id == notaFiscalPropria.Modelo.Id,
                                                                                                        () => venda.NotaFiscalPropria.Serie == notaFiscalPropria.Serie,
                                                                                                        () => venda.NotaFiscalPropria.Numero == notaFiscalPropria.Numero));

                                if (venda != null)
                                {
                                    // The sale goes back to Concluida and loses its note link;
                                    // only these two properties are written by the Save below.
                                    venda.Estado = VendaEstadoEnum.Concluida;
                                    venda.NotaFiscalPropria = null;
                                    em.Save(venda, () => venda.Estado, () => venda.NotaFiscalPropria);
                                }
                            }

                            // The message is shown before the commit; if the commit then fails,
                            // the rollback path also reports the error.
                            ControlUtils.ShowMessageBox(msg);
                        }

                        em.CommitTransaction();
                    }
                    catch
                    {
                        // Rolls back and rethrows so the outer catch shows the message and the
                        // stock recalculation below does not run.
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // After the commit, the note's items are read to get the packaging ids whose stock
                // must be recalculated; this also runs when the devolution path was taken.
                var notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();
                var listNotaFiscalPropriaItem = EntityUtils.GetAll(notaFiscalPropriaItem, ExpressionList.New(() => notaFiscalPropriaItem.ProdutoEmbalagem.Id),
                      DetachedCriteria.New(() => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id == notaFiscalPropria.Empresa.Id,
                                           () => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id == notaFiscalPropria.Modelo.Id,
                                           () => notaFiscalPropriaItem.NotaFiscalPropria.Serie == notaFiscalPropria.Serie,
                                           () => notaFiscalPropriaItem.NotaFiscalPropria.Numero == notaFiscalPropria.Numero));

                // Stock is recalculated for the distinct packaging ids (for example items with ids
                // 7, 7 and 9 give 7 and 9), limited to the two NFe entry/exit operation types and
                // to the note's CFOP and emission date.
                EstoqueBusiness.ExecuteProcedureCalcularEstoque(notaFiscalPropria.Empresa, notaFiscalPropria.Operacao.Id,
                                                    listNotaFiscalPropriaItem.Select(x => x.ProdutoEmbalagem.Id).Distinct(),
                                                    new TipoOperacaoEstoqueEnum[] { TipoOperacaoEstoqueEnum.EntradaPropriaNFe, TipoOperacaoEstoqueEnum.SaidaPropriaNFe },
                                                    notaFiscalPropria.Cfop, notaFiscalPropria.DataEmissao, default(DateTime?));
            }
            catch (Exception e)
            {
                ControlUtils.ShowApplicationError(e.Message);
            }
        }

        /// <summary>
        /// Cancels the single selected note and, through it, the sale tied to it; called after the
        /// client confirmation built in OnInit, whose text warns that linked operations are
        /// cancelled too.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.NotaFiscal.Propria", ShowMask = true)]
        public void menuCancelar_Click(bool value)
        {
            try
            {
                if (value == false)
                    return;

                // Exactly one row is required, as in the other single-note actions.
                if (consulta.GetSelectedCount != 1)
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");

                var primaryKey = consulta.GetSelectedId;

                var usuario = PageUtils.GetUsuarioLogado(this.Page);

                var notaFiscalPropria = new NotaFiscalPropriaVO();
                // Same field set as the inutilization action; Cfop.IsDevolucao picks the
                // devolution path and Operacao and DataEmissao feed the stock recalculation.
                notaFiscalPropria = EntityUtils.GetEntityByCriteria(notaFiscalPropria, ExpressionList.New(() => notaFiscalPropria.NumeroProtocolo,
                                                                                                          () => notaFiscalPropria.Chave,
                                                                                                          () => notaFiscalPropria.Modelo.Id,
                                                                                                          () => notaFiscalPropria.Motivo,
                                                                                                          () => notaFiscalPropria.Estado,
                                                                                                          () => notaFiscalPropria.NumeroProtocoloCancelamento,
                                                                                                          () => notaFiscalPropria.Cfop.IsDevolucao,
                                                                                                          () => notaFiscalPropria.ChaveReferenciada,
                                                                                                          () => notaFiscalPropria.Operacao.Id,
                                                                                                          () => notaFiscalPropria.Operacao.Empresa.Id,
                                                                                                          () => notaFiscalPropria.DataEmissao),
                                                                                                          DetachedCriteria.NewFromKeys(notaFiscalPropria, primaryKey));
                bool estornoDevolucaoSave = false;
                // Unlike inutilization, cancellation recalculates stock for four operation types,
                // the two manual NFe types included.
                var listEstadoNotaPropriaToUpdateSaldoEstoque = new List<TipoOperacaoEstoqueEnum> { TipoOperacaoEstoqueEnum.EntradaPropriaNFe, TipoOperacaoEstoqueEnum.SaidaPropriaNFe, TipoOperacaoEstoqueEnum.EntradaPropriaNFeManual, TipoOperacaoEstoqueEnum.SaidaPropriaNFeManual };
                // Cancellation of the note, the devolution reversal and the sale cancellation all
                // share this transaction.
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();
                        // For devolution CFOPs the reversal or devolution cancellation may replace
                        // the normal note cancellation, as in menuInutilizar_Click.
                        if (notaFiscalPropria.Cfop.IsDevolucao)
                        {
                            if (CancelarEstornoDevolucao(em, notaFiscalPropria))
                            {
                                estornoDevolucaoSave = true;
                            }
                        }

                        if (!estornoDevolucaoSave)
                        {
                            // CancelarNota returns the user message and is expected to set Estado
                            // on this object; the next check relies on that.
                            var msg = NotaFiscalPropriaBusiness.CancelarNota(em, notaFiscalPropria, usuario, Server.MapPath("~"));

                            // Any state other than Cancelada after the call aborts and rolls back
                            // the whole transaction.
                            if (notaFiscalPropria.Estado != NotaFiscalPropriaEstado.Cancelada)
                                throw new Exception("Não foi possível cancelar a nota.");

                            var venda = new VendaVO();
                            // The sale is loaded with its company, operation, attendance, note
                            // state and date, the fields handed to VendaBusiness.CancelarVenda.
                            venda = EntityUtils.GetEntityByCriteria(em, venda, ExpressionList.New(() => venda.Id,
                                                                                                  () => venda.Empresa.Id,
                                                                                                  () => venda.Operacao.Id,
                                                                                                  () => venda.Operacao.Empresa.Id,
                                                                                                  () => venda.Atendimento.Id,
                                                                                                  () => venda.Atendimento.Empresa.Id,
                                                                                                  () => venda.NotaFiscalPropria.Numero,
                                                                                                  () => venda.NotaFiscalPropria.Estado,
                                                                                                  () => venda.Estado,
                                                                                                  () => venda.Data),
                                                                                                  DetachedCriteria.New(() => venda.NotaFiscalPropria.Empresa.Id == notaFiscalPropria.Empresa.Id,
                                                                                                                       () => venda.NotaFiscalPropria.Modelo.Id == notaFiscalPropria.Modelo.Id,
                                                                                                                       () => venda.NotaFiscalPropria.Serie == notaFiscalPropria.Serie,
                                                                                                                       () => venda.NotaFiscalPropria.Numero == notaFiscalPropria.Numero));

                            if (venda != null)
                            {
                                // A failure while cancelling the sale is reported but not
                                // rethrown, so the note cancellation is still committed without
                                // the sale being cancelled.
                                try
                                {
                                    VendaBusiness.CancelarVenda(em, usuario, venda);
                                }
                                catch (Exception ex)
                                {
                                    ControlUtils.ShowApplicationError("Erro ao tentar cancelar venda:\n" + ex.Message);
                                }
                            }

                            // Shown even when the sale cancellation reported an error just before.
                            ControlUtils.ShowMessageBox(msg);
                        }
                        em.CommitTransaction();
                    }
                    catch
                    {
                        // Rollback and rethrow; the outer catch reports it and the stock
                        // recalculation and grid reload are skipped.
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // After a successful commit, the note's items give the packaging ids whose
                // balances are recalculated.
                var notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();
                var listNotaFiscalPropriaItem = EntityUtils.GetAll(notaFiscalPropriaItem, ExpressionList.New(() => notaFiscalPropriaItem.ProdutoEmbalagem.Id),
                       DetachedCriteria.New(() => notaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id == notaFiscalPropria.Empresa.Id,
                                            () => notaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id == notaFiscalPropria.Modelo.Id,
                                            () => notaFiscalPropriaItem.NotaFiscalPropria.Serie == notaFiscalPropria.Serie,
                                            () => notaFiscalPropriaItem.NotaFiscalPropria.Numero == notaFiscalPropria.Numero));

                EstoqueBusiness.ExecuteProcedureCalcularEstoque(notaFiscalPropria.Empresa, notaFiscalPropria.Operacao.Id,
                                                    listNotaFiscalPropriaItem.Select(x => x.ProdutoEmbalagem.Id).Distinct(),
                                                    listEstadoNotaPropriaToUpdateSaldoEstoque,
                                                    notaFiscalPropria.Cfop, notaFiscalPropria.DataEmissao, default(DateTime?));

                // Reloaded last so the grid shows the Cancelada state and any stock-driven
                // changes.
                consulta.ReloadGrid();
            }
            catch (Exception e)
            {
                ControlUtils.ShowApplicationError(e.Message);
            }
        }

        /// <summary>
        /// Does not unlink anything itself: it checks the note and asks for a supervisor release;
        /// the unlink happens in DesvincularVenda once LiberacaoAceita fires.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.NotaFiscal.Propria", ShowMask = true)]
        public void menuDesvincularVenda_Click(bool value)
        {
            try
            {
                if (value == false)
                    return;

                // Exactly one row is required.
                if (consulta.GetSelectedCount != 1)
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");

                var primaryKey = consulta.GetSelectedId;

                var notaFiscalPropriaVO = new NotaFiscalPropriaVO();
                // Loads the composite key parts (number, model, series, company) and the state
                // needed for the checks below.
                var notaFiscalPropria = EntityUtils.GetEntityByCriteria(notaFiscalPropriaVO, ExpressionList.New(() => notaFiscalPropriaVO.Numero,
                                                                                                                () => notaFiscalPropriaVO.Modelo.Id,
                                                                                                                () => notaFiscalPropriaVO.Serie,
                                                                                                                () => notaFiscalPropriaVO.Empresa.Id,
                                                                                                                () => notaFiscalPropriaVO.Estado),
                                                                                                                DetachedCriteria.NewFromKeys(notaFiscalPropriaVO, primaryKey));

                //Não realiza desvinculação caso o estado da nota seja Autorizado ou Cancelada
                switch (notaFiscalPropria.Estado)
                {
                    // Notes in state Autorizada or Cancelada cannot be unlinked; every other state
                    // falls through the switch.
                    case NotaFiscalPropriaEstado.Autorizada:
                    case NotaFiscalPropriaEstado.Cancelada:
                        throw new Exception("Não é possível desvincular notas Autorizadas ou Canceladas.");
                }

                //Busca as vendas que estão vinculadas à esta nota fiscal
                var vendaVO = new VendaVO();
                // All sales pointing at this note by company, model, series and number.
                var vendaList = EntityUtils.GetAll(vendaVO, ExpressionList.New(() => vendaVO.Id),
                            DetachedCriteria.New(() => vendaVO.NotaFiscalPropria.Numero == notaFiscalPropria.Numero,
                                                 () => vendaVO.NotaFiscalPropria.Modelo.Id == notaFiscalPropria.Modelo.Id,
                                                 () => vendaVO.NotaFiscalPropria.Serie == notaFiscalPropria.Serie,
                                                 () => vendaVO.NotaFiscalPropria.Empresa.Id == notaFiscalPropria.Empresa.Id));

                // With no linked sale the request stops here, so the First call below always has
                // an element when reached.
                if (vendaList != null && vendaList.Count == 0)
                    throw new Exception("Esta nota não possui venda vinculada.");

                // Clears any release left from an earlier request before queuing the new one.
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                // The release request is built for the note and the first linked sale only;
                // DesvincularVenda later unlinks every linked sale it finds.
                OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.DesvincularNotaDaVenda(notaFiscalPropria, vendaList.First()));
                // Starts the release check; the outcome arrives through the LiberacaoAceita and
                // WindowHide events wired in Page_Load.
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception e)
            {
                // Errors here are shown as a notification rather than a dialog.
                ControlUtils.ShowNotificationError(e);
            }
        }
        #endregion

        /// <summary>
        /// The locking grid view is set in PreInit so it is in place before the query control
        /// builds its grid.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(this.Context);
        }

        /// <summary>
        /// Dynamic controls and menu items are created in OnInit so they exist on every request,
        /// including the DirectEvent requests that their own handlers answer.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Builds the totals panel and adds it to the query control's panel.
            SetInfoPanel();

            UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);
            EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
            // The company's NFe environment is read once; its Description is appended to the
            // authorize and cancel confirmation texts so the user sees which environment is
            // targeted.
            var tipoambiente = (Veltatec.NFe.Model.Enums.TipoAmbiente)PreferenciaEmpresaEFDBusiness.GetAmbienteNFe(empresa);

            #region Liberacao
            // Created by code on every request with a fixed ID, so its state and events line up
            // across requests.
            OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            // The subscribed handler does no work.
            OperacaoLiberacaoControl.VerificarLiberacoes += VerificarLiberacoes;
            this.pnlGenerico.Controls.Add(OperacaoLiberacaoControl);
            #endregion

            #region Botões
            // Items wired through DirectEvents.Click go straight to the server; items whose
            // Listeners.Click.Handler is set run a client confirmation first and then call a
            // DirectMethod with the answer.
            var itemLancarNota = new MenuItem
            {
                ID = "menuLancarNota",
                Text = "Lançar Nota Fiscal",
                IconCls = "css-class-lancar-nota-fiscal"
            };
            itemLancarNota.DirectEvents.Click.Event += menuLancarNota_DirectClick;
            consulta.AddMenuItemAcoes(itemLancarNota);

            var itemEditar = new MenuItem()
            {
                ID = "btnEditar",
                Text = "Editar / Enviar NFe",
                IconCls = "css-class-btnEditar"
            };
            itemEditar.DirectEvents.Click.Event += menuEditar_DirectClick;
            consulta.AddMenuItemAcoes(itemEditar);

            var itemDetalhar = new MenuItem()
            {
                ID = "btnDetalhar",
                Text = "Detalhar",
                IconCls = "css-class-btnDetalhar"
            };
            itemDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;
            consulta.AddMenuItemAcoes(itemDetalhar);

            // Builds the client-side confirmation script for authorization; its callback is the
            // menuEnviarNFe_DirectClick DirectMethod, which receives the answer as its bool
            // argument.
            var confirmYesNullActionOnNoConfigure = MessageUtils.ConfirmYesNullActionOnNoConfigure(
                                        "Confirmação"
                                        , $"Deseja realmente Autorizar estas notas fiscais? ({ tipoambiente.Description() })"
                                        , menuEnviarNFe_DirectClick
                                        , null
                                        , MessageBox.Icon.QUESTION);

            var itemEnviarNFe = new Ext.Net.MenuItem
            {
                ID = "menuAutorizarNFe",
                Text = "Autorizar NFe",
                IconCls = "css-class-icon-enviar-nfe"
            };
            itemEnviarNFe.Listeners.Click.Handler = confirmYesNullActionOnNoConfigure;
            consulta.AddMenuItemAcoes(itemEnviarNFe);

            var itemDetalharDependencia = new PMenuItem
            {
                ID = "menuDetalharDependencia",
                Text = "Detalhar Dependência",
                IconCls = "css-class-btnDetalhar"
            };
            itemDetalharDependencia.DirectEvents.Click.Event += menuDetalharDependencia_Click;
            consulta.AddMenuItemAcoes(itemDetalharDependencia);
            
            // Items from here on appear only when the company-and-user preference allows them, so
            // cancel, correction letter, devolution, referenced note, inutilize and range
            // inutilize may be missing for some users.
            if (PreferenciaUsuarioEstoqueBusiness.IsCancelarNfe(empresa, usuarioLogado))
            {
                var itemCancelarNfe = new MenuItem
                {
                    ID = "menuCancelar",
                    Text = "Cancelar NFe",
                    IconCls = "css-class-icon-cancelar-nfe"
                };
                // The cancel confirmation warns that linked sales and unsettled financial entries
                // are cancelled as well, and shows the NFe environment.
                var actiondDirect = MessageUtils.ConfirmYesNullActionOnNoConfigure("Confirmação"
                                                        , "Deseja realmente cancelar esta nota? Esta operação irá cancelar todas as outras operações vinculadas a esta nota fiscal tais como vendas e financeiro não liquidado. (" + tipoambiente.Description() + ")"
                                                        , menuCancelar_Click
                                                        , null
                                                        , MessageBox.Icon.QUESTION);
                itemCancelarNfe.Listeners.Click.Handler = actiondDirect;

                consulta.AddMenuItemAcoes(itemCancelarNfe);
            }


            if (PreferenciaUsuarioEstoqueBusiness.IsCartaCorrecaoNfe(empresa, usuarioLogado))
            {
                var itemCartaCorrecao = new PMenuItem
                {
                    ID = "menuCartaCorrecao",
                    Text = "Carta de Correção",
                    IconCls = "css-class-btnEditar"
                };
                itemCartaCorrecao.DirectEvents.Click.Event += menuCartaCorrecao_Click;
                consulta.AddMenuItemAcoes(itemCartaCorrecao);
            }

            if (PreferenciaUsuarioEstoqueBusiness.IsDevolucaoNfe(empresa, usuarioLogado))
            {
                var itemDevolucaoNfe = new PMenuItem
                {
                    ID = "menuDevolucao",
                    Text = "Devolução",
                    IconCls = "css-class-icon-Refund"
                };
                itemDevolucaoNfe.DirectEvents.Click.Event += menuDevolucao_Click;
                consulta.AddMenuItemAcoes(itemDevolucaoNfe);
            }

            var itemEnviarEmailNfe = new MenuItem
            {
                ID = "menuEnviarEmailNFe",
                Text = "Enviar E-mail NFe",
                IconCls = "css-class-icon-enviar-nfe"
            };
            itemEnviarEmailNfe.DirectEvents.Click.Event += menuEnviarEmailNFe_DirectClick;
            consulta.AddMenuItemAcoes(itemEnviarEmailNfe);

            if (PreferenciaUsuarioEstoqueBusiness.IsGerarNfeReferenciada(empresa, usuarioLogado))
            {
                // Despite its variable name, this is the "Gerar NFe Referenciada" item; its
                // confirmation calls menuGerarNFeReferenciada_Click.
                var itemEnviarEmailNfe2 = new PMenuItem
                {
                    ID = "menuGerarNFeReferenciada",
                    Text = "Gerar NFe Referenciada",
                    IconCls = "css-class-lancar-nfe"
                };
                itemEnviarEmailNfe2.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure("Atenção"
                                            , "Deseja realmente referênciar estas Nota(s) Fiscal(is) em uma única Nota Fiscal?"
                                            , menuGerarNFeReferenciada_Click
                                            , null
                                            , MessageBox.Icon.QUESTION);
                consulta.AddMenuItemAcoes(itemEnviarEmailNfe2);
            }

            var itemImprimirCartaCorrecao = new MenuItem
            {
                ID = "menuImprimirCartaCorrecao",
                Text = "Imprimir CC-e",
                IconCls = "css-class-icon-print"
            };
            itemImprimirCartaCorrecao.DirectEvents.Click.Event += menuImprimirCartaCorrecao_DirectClick;
            consulta.AddMenuItemAcoes(itemImprimirCartaCorrecao);

            var itemImprimirDanfe = new MenuItem
            {
                ID = "menuImprimirDanfe",
                Text = "Imprimir DANFE",
                IconCls = "css-class-icon-print"
            };
            itemImprimirDanfe.DirectEvents.Click.Event += menuImprimirDanfe_Click;
            consulta.AddMenuItemAcoes(itemImprimirDanfe);


            if (PreferenciaUsuarioEstoqueBusiness.IsInutilizarNfe(empresa, usuarioLogado))
            {
                var itemInutilizarNfe = new MenuItem
                {
                    ID = "menuInutilizar",
                    Text = "Inutilizar NFe",
                    IconCls = "css-class-icon-inutilizar-nfe"
                };
                itemInutilizarNfe.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure("Atenção"
                                                                            , "Deseja realmente inutilizar esta nota?"
                                                                            , menuInutilizar_Click
                                                                            , null
                                                                            , MessageBox.Icon.QUESTION);
                consulta.AddMenuItemAcoes(itemInutilizarNfe);
            }

            if (PreferenciaUsuarioEstoqueBusiness.IsInutilizarFaixaNfe(empresa, usuarioLogado))
            {
                var itemInutilizarFaixa = new MenuItem
                {
                    ID = "menuInutilizarFaixa",
                    Text = "Inutilizar Faixa NFe",
                    IconCls = "css-class-icon-inutilizar-nfe"
                };
                itemInutilizarFaixa.DirectEvents.Click.Event += menuInutilizarFaixa_DirectClick;
                consulta.AddMenuItemAcoes(itemInutilizarFaixa);
            }

            // Scheduling and sale unlinking are always added; both run through a yes/no client
            // confirmation.
            var itemAgendarMonitor = new MenuItem
            {
                ID = "menuAgendar",
                Text = "Agendar No Monitor",
                IconCls = "css-class-icon-clock"
            };
            itemAgendarMonitor.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure("Atenção"
                                                                            , "Deseja realmente agendar esta nota?"
                                                                            , menuAgendar_Click
                                                                            , null
                                                                            , MessageBox.Icon.QUESTION);
            consulta.AddMenuItemAcoes(itemAgendarMonitor);

            var itemDesvincular = new MenuItem
            {
                ID = "menuDesvincularVenda",
                Text = "Desvincular Venda",
                IconCls = "css-class-icon-Unlink"
            };
            itemDesvincular.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure("Atenção"
                                                                            , "Deseja realmente desvincular esta nota da venda?"
                                                                            , menuDesvincularVenda_Click
                                                                            , null
                                                                            , MessageBox.Icon.QUESTION);
            consulta.AddMenuItemAcoes(itemDesvincular);

            #endregion

            // The e-mail control is created with false and receives two callbacks: one to attach
            // the note files to the outgoing message and one to hide the dialog when sending ends.
            UcEmailOperacao = new UcEmailOperacao(false);
            UcEmailOperacao.ID = "ucMailOperacaoNfp";
            UcEmailOperacao.AdicionarAnexo = ucEmailOperacao_AdicionarAnexo;
            UcEmailOperacao.EmailFinalizado = ucEmailOperacao_EmailFinalizado;

            // Appends a confirmation to the range window's confirm button; its yes/no answer
            // reaches the bool overload btnConfirmarInutilizarFaixa_Click, which runs
            // ConfirmarInutilizarFaixa.
            btnConfirmarInutilizarFaixa.Listeners.Click.Handler +=
                                                MessageUtils.ConfirmYesNoConfigure("Atenção",
                                                "Esse processo pode levar alguns minutos. Deseja continuar?",
                                                btnConfirmarInutilizarFaixa_Click,
                                                null, MessageBox.Icon.QUESTION);

            // The range window's cancel button is wired to the DirectEventArgs overload of
            // btnConfirmarInutilizarFaixa_Click, which only hides the window.
            this.btnCancelarInutilizarFaixa.DirectClick += btnConfirmarInutilizarFaixa_Click;
            
            // Adds the query control's upload menu.
            consulta.SetMenuUpload();
            this.pnlGenerico.Controls.Add(UcEmailOperacao);
            // Supplies the extra report parameters each time the grid prints its records.
            this.consulta.GridPanel.ImprimiRegistrosAditionalParameters += () => ReportUtils.GetImprimiRegistrosAditionalParameters(this.Page);
        }

        /// <summary>
        /// Event handlers and field configuration are set again on every request because the
        /// controls they attach to are rebuilt each time.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // Release events: LiberacaoAceita performs the unlink, WindowHide does nothing.
                OperacaoLiberacaoControl.WindowHide += OperacaoLiberacaoControl_WindowHide;
                OperacaoLiberacaoControl.LiberacaoAceita += LiberacaoAceita;
                // The markup hidden fields keep the release keys and pre-filters between the
                // release control's requests.
                OperacaoLiberacaoControl.HiddenLiberacaoKey = hiddenLiberacaoKeys;
                OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = hiddenLiberacaoPreFilters;

                // The query control uses the master page's own master.
                consulta.Master = Master.Master;
                // PrepareGrid builds columns, PrepareGridFilters builds filters, GetOperacaoVO
                // supplies the operation of the selected note.
                consulta.PrepareGrid += ConsultaFrmLoad;
                consulta.PrepareGridFilters += Consulta_PrepareGridFilters;
                consulta.GridPanel.HiddenPreFilters = HiddenPreFilters;
                consulta.GetOperacaoVO += GetOperacaoVO;

                // Configures the person search field with the fields later read by FillForm and
                // GerarNFeReferenciada; the expression list decides which columns come back from a
                // search.
                var pessoa = new PessoaVW();
                txtPessoa.SetDataColumn(() => pessoa);
                txtPessoa.ExpressionList = ExpressionList.New(() => pessoa.Id,
                                                              () => pessoa.CpfCnpj,
                                                              () => pessoa.NomeRazao,
                                                              () => pessoa.Endereco.Descricao,
                                                              () => pessoa.Endereco.Numero,
                                                              () => pessoa.Endereco.Cep,
                                                              () => pessoa.Endereco.Complemento,
                                                              () => pessoa.Endereco.Bairro.Id,
                                                              () => pessoa.Endereco.Bairro.Nome,
                                                              () => pessoa.Endereco.Municipio.Id,
                                                              () => pessoa.Endereco.Municipio.Nome);
                txtPessoa.DefaultTextControl = txtPessoaDescricao;
                // The trigger and special-key events open the person registry page as a lookup,
                // maximized, and SearchComplete sends the chosen person to FillForm.
                txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
                ((Ext.Net.TriggerField)txtPessoa).DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                ((Ext.Net.TriggerField)txtPessoa).DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                txtPessoa.AddSearchComplete(pessoa, txtPessoa_SearchComplete);
                txtPessoa.IsConsultaMaximized = true;

                // The CPF/CNPJ trigger sends the field's current client value as the "Value"
                // parameter; txtCpfCnpj_TriggerClick reads the field text itself.
                txtCpfCnpj.SetDataColumn(() => pessoa.CpfCnpj);
                txtCpfCnpj.Triggers.Add(new FieldTrigger { IconCls = "css-class-icon-web" });
                txtCpfCnpj.DirectEvents.TriggerClick.ExtraParams.Add(new Ext.Net.Parameter("Value", string.Format("{0}.getValue()", txtCpfCnpj.ClientID), Ext.Net.ParameterMode.Raw));
                txtCpfCnpj.DirectEvents.TriggerClick.Event += txtCpfCnpj_TriggerClick;

                // District lookup field with its registry page as the lookup source.
                var bairro = new BairroVO();
                txtBairro.SetDataColumn(() => bairro);
                txtBairro.DefaultTextControl = txtBairroDescricao;
                txtBairro.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Bairro.aspx";
                ((Ext.Net.TriggerField)txtBairro).DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                ((Ext.Net.TriggerField)txtBairro).DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // The CEP trigger sends the typed CEP and calls btnCEP_Click, which fills the
                // address fields from the lookup result.
                var pessoaEndereco = new PessoaEnderecoVO();
                txtCep.SetDataColumn(() => pessoaEndereco.Cep);
                txtCep.Triggers.Add(new FieldTrigger { IconCls = "css-class-icon-web" });
                txtCep.DirectEvents.TriggerClick.ExtraParams.Add(new Ext.Net.Parameter("Value", string.Format("{0}.getValue()", txtCep.ClientID), Ext.Net.ParameterMode.Raw));
                txtCep.DirectEvents.TriggerClick.Event += btnCEP_Click;

                // Municipality lookup field; its Sigla is what GerarNFeReferenciada later uses as
                // the recipient UF.
                var municipio = new MunicipioVO();
                txtMunicipio.SetDataColumn(() => municipio);
                txtMunicipio.DefaultTextControl = txtMunicipioNome;
                txtMunicipio.ConsultaUrl = "~/Cadastros/Tabelas/FrmCad_Municipio.aspx";
                ((Ext.Net.TriggerField)txtMunicipio).DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                ((Ext.Net.TriggerField)txtMunicipio).DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // Model lookup for the range inutilization window.
                var modelo = new NotaFiscalModeloVO();
                txtModelo.SetDataColumn(() => modelo);
                txtModelo.DefaultTextControl = txtModeloDescricao;
                txtModelo.ConsultaUrl = "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalModelo.aspx";
                ((Ext.Net.TriggerField)txtModelo).DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                ((Ext.Net.TriggerField)txtModelo).DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // Pressing the advance key in the last-number field moves focus to the confirm
                // button.
                txtNumeroFinal.NextComponentFocus = btnConfirmarInutilizarFaixa;
            }
            catch (Exception ex)
            {
                // Configuration failures are reported without stopping the page.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #region Liberacao

        /// <summary>
        /// Subscribed in OnInit to the release control's VerificarLiberacoes event; it does no
        /// work.
        /// </summary>
        private void VerificarLiberacoes()
        {
        }
        #endregion

        #region ContextMenuActions

        /// <summary>
        /// Closes the recipient window without creating anything.
        /// </summary>
        protected void btnCancelarDestinatarioIdentificacao_DirectClick(Object sender, DirectEventArgs e)
        {
            this.windowIdentificacaoDestinatario.Hide();
        }

        /// <summary>
        /// Second step of the referenced-note flow: reads the grid selection again and hands the
        /// notes to GerarNFeReferenciada, so the selection must still be the same as when the
        /// window opened.
        /// </summary>
        protected void btnConfirmarDestinatarioIdentificacao_DirectClick(Object sender, DirectEventArgs e)
        {
            try
            {
                if (consulta.GetSelectedCount == 0)
                    throw new Exception("É necessário selecionar pelo menos uma venda.");

                var notaFiscalPropriaList = new List<PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria.NotaFiscalPropriaVO>();
                foreach (var rowSelected in consulta.GridPanel.RowSelecionModel.SelectedRows)
                {
                    var notaFiscalPropria = new PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria.NotaFiscalPropriaVO();
                    // Loads number, state and key for each selected note; the model and company
                    // checks in GerarNFeReferenciada read these note objects.
                    notaFiscalPropria = EntityUtils.GetEntityByCriteria(notaFiscalPropria, ExpressionList.New(() => notaFiscalPropria.Numero,
                                                                                                              () => notaFiscalPropria.Estado,
                                                                                                              () => notaFiscalPropria.Chave),
                                                                                                              DetachedCriteria.NewFromKeys(notaFiscalPropria, rowSelected.RecordID));

                    notaFiscalPropriaList.Add(notaFiscalPropria);
                }


                GerarNFeReferenciada(notaFiscalPropriaList);
            }
            catch (Exception ex)
            {
                // Errors from loading the notes are shown as a message box; errors inside
                // GerarNFeReferenciada are caught there.
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Validates the recipient form, checks the notes again, finds or creates the recipient
        /// person, then creates the referenced note in a second transaction and opens it in an edit
        /// tab.
        /// </summary>
        private void GerarNFeReferenciada(IList<NotaFiscalPropriaVO> notaFiscalPropriaList)
        {
            try
            {
                var empresa = PageUtils.GetEmpresaVWLogada(this.Page);
                // Fields are checked in screen order; the first empty or invalid one gets focus
                // and its message ends the call.
                var nome = this.txtPessoaDescricao.Text;
                if (StringUtils.IsEmpty(nome))
                {
                    this.txtPessoaDescricao.Focus();
                    throw new Exception("Nome vazio.");
                }

                // Non-digit characters are dropped before the empty and validity checks, so a
                // masked value and a plain value are treated alike.
                var cnpj_cpf = StringUtils.OnlyNumericChars(this.txtCpfCnpj.Text);
                if (StringUtils.IsEmpty(cnpj_cpf))
                {
                    this.txtCpfCnpj.Focus();
                    throw new Exception("CPF/CNPJ vazio.");
                }
                if (!ValidatorHelper.ValidarCnpjCpf(cnpj_cpf))
                {
                    this.txtCpfCnpj.Focus();
                    throw new Exception("CPF/CNPJ inválido.");
                }

                // The CEP keeps only its digits, for example "12.345-678" becomes "12345678", and
                // that digit string is what is stored.
                var cep = StringUtils.OnlyNumericChars(this.txtCep.Text);
                if (StringUtils.IsEmpty(cep))
                {
                    this.txtCep.Focus();
                    throw new Exception("CEP vazio.");
                }

                var endereco = this.txtEndereco.Text;
                if (StringUtils.IsEmpty(endereco))
                {
                    this.txtEndereco.Focus();
                    throw new Exception("Endereço vazio.");
                }

                // The complement is the only optional text field.
                var complemento = this.txtComplemento.Text;

                var numero = this.txtNumero.Text;
                if (StringUtils.IsEmpty(numero))
                {
                    this.txtNumero.Focus();
                    throw new Exception("Número vazio.");
                }

                // District and municipality must be entities chosen in their lookup fields; typed
                // text without a chosen entity counts as invalid.
                var bairro = txtBairro.GetEntity<BairroVO>();
                if (bairro == null)
                {
                    this.txtBairro.Focus();
                    throw new Exception("Bairro inválido.");
                }

                var municipio = txtMunicipio.GetEntity<MunicipioVO>();
                if (municipio == null)
                {
                    this.txtMunicipio.Focus();
                    throw new Exception("Município inválido.");
                }

                // The note checks from the first step are repeated here because the selection is
                // read again from the grid.
                foreach (var notaFiscalPropria in notaFiscalPropriaList)
                {
                    if ((notaFiscalPropria.Modelo.Id != "55") && (notaFiscalPropria.Modelo.Id != "65"))
                        throw new Exception("Todas as notas fiscais dos modelos 55 ou 65.");

                    if (notaFiscalPropria.Estado != NotaFiscalPropriaEstado.Autorizada) //Caso o estado da nota não seja "Autorizada"
                        throw new Exception("Todas as notas fiscais devem estar autorizadas para esta operação.");

                    if ((notaFiscalPropria.Empresa.Id != empresa.Id)) //Caso sejam de empresas diferentes
                        throw new Exception("Todas as vendas devem ser da mesma empresa em que foi efetuado o login.");
                }

                var pessoaVW = new PelnoDex.Domain.Entities.Cadastro.Pessoa.Views.PessoaVW();

                // Reads the person chosen in txtPessoa with fantasy name, phone and e-mail, which
                // fill the new note's recipient later.
                pessoaVW = txtPessoa.GetEntity<PelnoDex.Domain.Entities.Cadastro.Pessoa.Views.PessoaVW>(ExpressionList.New(() => pessoaVW.Id,
                                                                                                                           () => pessoaVW.CpfCnpj,
                                                                                                                           () => pessoaVW.ApelidoFantasia,
                                                                                                                           () => pessoaVW.NomeRazao,
                                                                                                                           () => pessoaVW.Endereco.Descricao,
                                                                                                                           () => pessoaVW.Endereco.Numero,
                                                                                                                           () => pessoaVW.Endereco.Cep,
                                                                                                                           () => pessoaVW.Endereco.Complemento,
                                                                                                                           () => pessoaVW.Endereco.Bairro.Id,
                                                                                                                           () => pessoaVW.Endereco.Bairro.Nome,
                                                                                                                           () => pessoaVW.Endereco.Municipio.Id,
                                                                                                                           () => pessoaVW.Endereco.Municipio.Nome,
                                                                                                                           () => pessoaVW.Endereco.Municipio.Sigla,
                                                                                                                           () => pessoaVW.Fone.Fone,
                                                                                                                           () => pessoaVW.Email.Email
                                                                                                                           ));

                // No person chosen: a new person is registered from the typed data in its own
                // transaction, and that must commit before the note transaction below starts.
                if (pessoaVW == null)
                {
                    this.txtPessoa.Focus();

                    #region Criação do(a) Pessoa/PessoaEndereco/Cliente
                    using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    {
                        try
                        {
                            em.BeginTransaction();

                            // RgIe is set to "0" and both dates to now; the other person fields
                            // come from the form.
                            var pessoa = new PessoaVO()
                            {
                                NomeRazao = nome,
                                CpfCnpj = cnpj_cpf,
                                RgIe = "0",
                                DataInclusao = DateTime.Now,
                                DataAlteracao = DateTime.Now
                            };

                            // A number that passes the CPF check becomes a natural person ("F")
                            // with a PessoaFisica row; otherwise a number that passes the combined
                            // check becomes a legal person ("J") with a PessoaJuridica row.
                            if (ValidatorHelper.ValidarCpf(cnpj_cpf))
                            {
                                pessoa.TipoPessoa = "F";
                                em.Save(pessoa);

                                var pessoaFisica = new PessoaFisicaVO();
                                pessoaFisica.Pessoa = pessoa;
                                pessoaFisica.Sexo = "M";
                                em.Save(pessoaFisica);
                            }
                            else if (ValidatorHelper.ValidarCnpjCpf(cnpj_cpf))
                            {
                                pessoa.TipoPessoa = "J";
                                em.Save(pessoa);

                                var pessoaJuridica = new PessoaJuridicaVO();
                                pessoaJuridica.Pessoa = pessoa;
                                em.Save(pessoaJuridica);
                            }
                            else
                            {
                                throw new Exception("CPF/CNPJ inválido.");
                            }

                            // The new person is also registered as a client and gets the typed
                            // address marked as default.
                            var clienteNovo = new ClienteVO();
                            clienteNovo.Pessoa = pessoa;
                            em.Save(clienteNovo);

                            var pessoaEndereco = new PessoaEnderecoVO();
                            pessoaEndereco.Pessoa = pessoa;
                            pessoaEndereco.Cep = cep;
                            pessoaEndereco.Descricao = endereco;
                            pessoaEndereco.Numero = numero;
                            pessoaEndereco.Complemento = complemento;
                            pessoaEndereco.Bairro = bairro;
                            pessoaEndereco.Municipio = municipio;
                            pessoaEndereco.Padrao = true;
                            em.Save(pessoaEndereco);

                            // The view is read through the same entity manager so the rows saved
                            // above are visible before the commit, with Municipio.Sigla included
                            // for the CFOP choice.
                            pessoaVW = new PelnoDex.Domain.Entities.Cadastro.Pessoa.Views.PessoaVW();
                            pessoaVW = EntityUtils.GetEntityByCriteria(em, pessoaVW, ExpressionList.New(() => pessoaVW.Id,
                                                                                                        () => pessoaVW.CpfCnpj,
                                                                                                        () => pessoaVW.NomeRazao,
                                                                                                        () => pessoaVW.Endereco.Descricao,
                                                                                                        () => pessoaVW.Endereco.Numero,
                                                                                                        () => pessoaVW.Endereco.Cep,
                                                                                                        () => pessoaVW.Endereco.Complemento,
                                                                                                        () => pessoaVW.Endereco.Bairro.Id,
                                                                                                        () => pessoaVW.Endereco.Bairro.Nome,
                                                                                                        () => pessoaVW.Endereco.Municipio.Id,
                                                                                                        () => pessoaVW.Endereco.Municipio.Nome,
                                                                                                        () => pessoaVW.Endereco.Municipio.Sigla),
                                                                                                        DetachedCriteria.New(() => pessoaVW.Id == clienteNovo.Pessoa.Id));

                            em.CommitTransaction();
                        }
                        catch
                        {
                            em.RollbackTransaction();
                            throw;
                        }
                    }

                    #endregion
                }
                else
                {
                    // For an existing person the registry name replaces the typed name; the
                    // address fields still come from the form.
                    nome = pessoaVW.NomeRazao;
                }

                // Separate transaction for the note; a failure here rolls back only the note,
                // while a person created above stays registered.
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        //Recupera o usuario logado
                        var usuario = PageUtils.GetUsuarioLogado(this.Page);
                        // Adds the company municipality's Sigla to the logged company view for the
                        // comparison below.
                        empresa = EntityUtils.FillEntity(empresa, ExpressionList.New(() => empresa.Endereco.Municipio.Sigla));

                        //Recupera a cfop conforme a UF da empresa
                        EfdCfopVO cfop;
                        // The CFOP key depends on whether company and recipient are in the same
                        // UF: for example a company in one UF and a recipient in another picks
                        // 6929, equal Siglas pick 5929.
                        if (empresa.Endereco.Municipio.Sigla != pessoaVW.Endereco.Municipio.Sigla)
                            cfop = EntityUtils.GetEntityByFirstKey<EfdCfopVO>(em, 6929);
                        else
                            cfop = EntityUtils.GetEntityByFirstKey<EfdCfopVO>(em, 5929);

                        //Instancia os dados da nota propria
                        var notaFiscalPropriaArgs = new NotaFiscalPropriaArgs
                        {
                            Modelo = new NotaFiscalModeloVO { Id = "55" },
                            Cfop = cfop,
                            DataEmissao = DateTime.Now,
                            DataLancamento = DateTime.Now,
                            DataSaida = DateTime.Now,
                            HoraSaida = DateTime.Now.TimeOfDay
                        };


                        //Faz o calculo dos impostos e cria a nota propria
                        var notaFiscalPropriaNova = NotaFiscalPropriaBusiness.GerarNotaFiscalReferenciada(em, usuario, notaFiscalPropriaList, pessoaVW, notaFiscalPropriaArgs);

                        // Recipient data is written from the form values (name, CPF/CNPJ, address,
                        // district and municipality) rather than from the person's registry,
                        // except for the person link, fantasy name, phone and e-mail.
                        notaFiscalPropriaNova.DestinatarioPessoa = pessoaVW;
                        notaFiscalPropriaNova.DestinatarioApelidoFantasia = pessoaVW.ApelidoFantasia;
                        notaFiscalPropriaNova.DestinatarioNomeRazao = nome;
                        notaFiscalPropriaNova.DestinatarioCpfCnpj = cnpj_cpf;
                        notaFiscalPropriaNova.DestinatarioBairro = bairro.Nome;
                        notaFiscalPropriaNova.DestinatarioCep = cep;
                        notaFiscalPropriaNova.DestinatarioEndereco = endereco;
                        notaFiscalPropriaNova.DestinatarioNumero = numero;
                        notaFiscalPropriaNova.DestinatarioComplemento = complemento;
                        notaFiscalPropriaNova.DestinatarioMunicipioId = municipio.Id;
                        notaFiscalPropriaNova.DestinatarioMunicipio = municipio.Nome;
                        notaFiscalPropriaNova.DestinatarioUF = municipio.Sigla;
                        // Phone and e-mail are copied only when the person has them.
                        if (pessoaVW.Fone != null)
                            notaFiscalPropriaNova.DestinatarioTelefone = pessoaVW.Fone.Fone;

                        if (pessoaVW.Email != null)
                            notaFiscalPropriaNova.DestinatarioEmail = pessoaVW.Email.Email;


                        // The typed observation is appended to whatever observation the business
                        // call already put on the note.
                        notaFiscalPropriaNova.Observacao += txtObservacao.Text;

                        //SALVA PORQUE O CALCULO IMPOSTO SÓ SALVA SE O DESTINATARIO ESTIVER COM OS DADOS PREENCHIDOS
                        em.Save(notaFiscalPropriaNova, () => notaFiscalPropriaNova.DestinatarioPessoa,
                                                       () => notaFiscalPropriaNova.DestinatarioApelidoFantasia,
                                                       () => notaFiscalPropriaNova.DestinatarioNomeRazao,
                                                       () => notaFiscalPropriaNova.DestinatarioCpfCnpj,
                                                       () => notaFiscalPropriaNova.DestinatarioRgIe,
                                                       () => notaFiscalPropriaNova.DestinatarioBairro,
                                                       () => notaFiscalPropriaNova.DestinatarioCep,
                                                       () => notaFiscalPropriaNova.DestinatarioEndereco,
                                                       () => notaFiscalPropriaNova.DestinatarioComplemento,
                                                       () => notaFiscalPropriaNova.DestinatarioNumero,
                                                       () => notaFiscalPropriaNova.DestinatarioMunicipioId,
                                                       () => notaFiscalPropriaNova.DestinatarioMunicipio,
                                                       () => notaFiscalPropriaNova.DestinatarioUF,
                                                       () => notaFiscalPropriaNova.DestinatarioTelefone,
                                                       () => notaFiscalPropriaNova.DestinatarioEmail,
                                                       () => notaFiscalPropriaNova.Observacao);

                        // Committed before the window is hidden and the tab opened, so the tab
                        // loads the saved note.
                        em.CommitTransaction();

                        this.windowIdentificacaoDestinatario.Hide();

                        // Opens the new note in edit mode; the primary key and operation type
                        // travel encrypted in the query string.
                        var page = Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaOperacao.aspx"];
                        ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Nota Fiscal Própria",
                                this.Page, page.Url + string.Format("?PrimaryKey={0}&OperacaoTipo={1}&TabId={2}&MenuId={3}",
                                EncryptUtils.Encrypt(notaFiscalPropriaNova.PrimaryKey),
                                EncryptUtils.Encrypt(OperacaoTipoEnum.Editar.GetValueAsString()),
                                this.consulta.TabPanel.ClientID,
                                this.MenuId), true);
                    }
                    catch
                    {
                        // Rollback then rethrow into the outer catch, which shows the message and
                        // leaves the recipient window open.
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception e)
            {
                ControlUtils.ShowApplicationError(e.Message);
            }
        }

        /// <summary>
        /// Prints the correction letter (CC-e) of the single selected note.
        /// </summary>
        private void menuImprimirCartaCorrecao_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {

                // The first selection model of the grid is read directly; zero or more than one
                // selected row is rejected.
                var rowSelectionModel = this.consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                if (rowSelectionModel.SelectedRows.Count < 1)
                    throw new Exception("É necessário selecionar um linha do grid!");

                if (rowSelectionModel.SelectedRows.Count > 1)
                    throw new Exception("Selecione apenas uma linha do grid.");

                //Recupera a nota propria
                var notaFiscalPropriaVO = new NotaFiscalPropriaVO();
                var notaFiscalPropria = EntityUtils.GetEntityByCriteria(notaFiscalPropriaVO, ExpressionList.New(() => notaFiscalPropriaVO.Estado,
                                                                                                                () => notaFiscalPropriaVO.Empresa.Id,
                                                                                                                () => notaFiscalPropriaVO.Modelo.Id,
                                                                                                                () => notaFiscalPropriaVO.Serie,
                                                                                                                () => notaFiscalPropriaVO.Numero),
                                                                                                                DetachedCriteria.NewFromKeys(notaFiscalPropriaVO, rowSelectionModel.SelectedRecordID));

                // Only notes in state Autorizada pass.
                if (notaFiscalPropria.Estado != NotaFiscalPropriaEstado.Autorizada)
                    throw new Exception(String.Format("Não é possível formar preço de uma nota não autorizada."));

                //Recupera a carta de correção, caso não hava retorna mensagem de erro
                var notaFiscalPropriaCartaCorrecaoVO = new NotaFiscalPropriaCartaCorrecaoVO();
                // The correction letter is found through the note's company, model, series and
                // number; if none exists the user is told so.
                var notaFiscalPropriaCartaCorrecao = EntityUtils.GetEntityByCriteria(notaFiscalPropriaCartaCorrecaoVO, ExpressionList.New(() => notaFiscalPropriaCartaCorrecaoVO.Id,
                                                                                                                                          () => notaFiscalPropriaCartaCorrecaoVO.NotaFiscalPropria.Empresa.Id,
                                                                                                                                          () => notaFiscalPropriaCartaCorrecaoVO.NotaFiscalPropria.Modelo.Id,
                                                                                                                                          () => notaFiscalPropriaCartaCorrecaoVO.NotaFiscalPropria.Serie,
                                                                                                                                          () => notaFiscalPropriaCartaCorrecaoVO.NotaFiscalPropria.Numero),
                                                                                                                                          DetachedCriteria.New(() => notaFiscalPropriaCartaCorrecaoVO.NotaFiscalPropria.Numero == notaFiscalPropria.Numero,
                                                                                                                                                               () => notaFiscalPropriaCartaCorrecaoVO.NotaFiscalPropria.Empresa.Id == notaFiscalPropria.Empresa.Id,
                                                                                                                                                               () => notaFiscalPropriaCartaCorrecaoVO.NotaFiscalPropria.Modelo.Id == notaFiscalPropria.Modelo.Id,
                                                                                                                                                               () => notaFiscalPropriaCartaCorrecaoVO.NotaFiscalPropria.Serie == notaFiscalPropria.Serie));

                if (notaFiscalPropriaCartaCorrecao == null)
                    throw new Exception("Não há uma carta de Correção vinculada à esta Nota Fiscal Própria.");

                // Opens the print in a tab of the query control's tab panel.
                NotaFiscalPropriaReportUtils.PrintCartaCorrecaoTab(this.Page, this.consulta.TabPanel.ClientID, notaFiscalPropriaCartaCorrecao);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Prints the DANFE of the single selected note, including the note XML among the loaded
        /// fields.
        /// </summary>
        private void menuImprimirDanfe_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var rowSelectionModel = this.consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                if (rowSelectionModel.SelectedRows.Count < 1)
                    throw new Exception("É necessário selecionar um linha do grid!");

                if (rowSelectionModel.SelectedRows.Count > 1)
                    throw new Exception("Selecione apenas uma linha do grid.");

                //Recupera a nota propria
                var entityVO = new NotaFiscalPropriaVO();
                var notaFiscalPropria = EntityUtils.GetEntityByCriteria(entityVO, ExpressionList.New(() => entityVO.NumeroProtocolo,
                                                                                                     () => entityVO.Empresa.Id,
                                                                                                     () => entityVO.Modelo.Id,
                                                                                                     () => entityVO.Xml,
                                                                                                     () => entityVO.Serie,
                                                                                                     () => entityVO.Numero,
                                                                                                     () => entityVO.Estado),
                                                                                                     DetachedCriteria.NewFromKeys(entityVO, rowSelectionModel.SelectedRecordID));

                // Notes in state Autorizada or Contingencia can be printed; any other state is
                // rejected.
                if (notaFiscalPropria.Estado != NotaFiscalPropriaEstado.Autorizada && notaFiscalPropria.Estado != NotaFiscalPropriaEstado.Contingencia)
                    throw new Exception("Não é possível imprimir uma nota que não esteja autorizada ou em contingência.");


                // The entity manager is used only to read the company's fiscal preferences.
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    // Model "65" is printed with the NFC-e routine, which also needs the company's
                    // token and CSC from its EFD preferences; every other model uses PrintDANFE.
                    if (notaFiscalPropria.Modelo.Id == "65")
                    {
                        var idToken = PreferenciaEmpresaEFDBusiness.GetToken(em, notaFiscalPropria.Empresa, false);
                        var csc = PreferenciaEmpresaEFDBusiness.GetCSC(em, notaFiscalPropria.Empresa, false);

                        NotaFiscalPropriaReportUtils.PrintDanfeNFCe(this.Page, this.consulta.TabPanel.ClientID, notaFiscalPropria, idToken, csc);
                    }
                    else
                        NotaFiscalPropriaReportUtils.PrintDANFE(this.Page, this.consulta.TabPanel.ClientID, notaFiscalPropria);

                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Callback for the query control: returns the operation of the single selected note, or
        /// null after showing a message when the selection is not exactly one row.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            try
            {
                var rowSelectionModel = this.consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                if (rowSelectionModel.SelectedRows.Count < 1)
                    throw new Exception("É necessário selecionar uma linha do grid!");

                if (rowSelectionModel.SelectedRows.Count > 1)
                    throw new Exception("Selecione apenas uma linha do grid.");

                //Recupera a nota propria
                var entityVO = new NotaFiscalPropriaVO();
                // Only the note's Operacao reference is loaded, not the operation's own fields.
                var notaFiscalPropria = EntityUtils.GetEntityByCriteria(entityVO, ExpressionList.New(() => entityVO.Operacao),
                                                                                                     DetachedCriteria.NewFromKeys(entityVO, rowSelectionModel.SelectedRecordID));

                var operacao = notaFiscalPropria.Operacao;

                return operacao;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
                return null;
            }

        }

        /// <summary>
        /// Called by the e-mail control to attach the note files to the outgoing message; this
        /// exception is not caught here, so it reaches the e-mail control.
        /// </summary>
        private void ucEmailOperacao_AdicionarAnexo(MailMessage obj)
        {
            if (consulta.GetSelectedCount != 1)
                throw new Exception("É necessário selecionar apenas uma linha do grid!");

            var applicationPath = Server.MapPath("~");

            var usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);
            var VO = consulta.GetSelectedEntity<NotaFiscalPropriaVO>();

            // The application root path is passed so the business layer can locate the note files
            // to attach.
            NotaFiscalPropriaBusiness.SetEmailAnexoUc(usuarioLogado, applicationPath, VO, obj, true);
        }

        /// <summary>
        /// Called when sending ends and closes the dialog.
        /// </summary>
        private void ucEmailOperacao_EmailFinalizado()
        {
            this.UcEmailOperacao.Hide();
        }

        /// <summary>
        /// Opens the e-mail dialog prefilled for the selected note; the message itself is sent by
        /// the e-mail control.
        /// </summary>
        private void menuEnviarEmailNFe_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                if (consulta.GetSelectedCount != 1)
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");

                var VO = consulta.GetSelectedEntity<NotaFiscalPropriaVO>();

                // Only notes in state Autorizada can be e-mailed.
                if (VO.Estado != NotaFiscalPropriaEstado.Autorizada)
                    throw new Exception(String.Format("Só é possível enviar E-mail de Notas Fiscais Autorizadas."));

                var usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);

                // The business layer builds the sender, recipients, subject and body, which are
                // copied into the dialog arguments.
                var email = NotaFiscalPropriaBusiness.GetNotaMailMessageUc(usuarioLogado, VO, true);

                EmailOperacaoArgs emailArgs = new EmailOperacaoArgs();
                emailArgs.From = email.From.ToString();
                emailArgs.To = email.To;
                emailArgs.Subject = email.Subject;
                // HTML line breaks in the body become newlines for the dialog's text editor, for
                // example "a<br />b" becomes "a" and "b" on two lines.
                emailArgs.Corpo = email.Body.Replace("<br />", "\n");
                // The menu id and the note key go with the arguments, tying the e-mail to this
                // function and record.
                emailArgs.Funcao = (MenuId.ToInteger());
                emailArgs.PrimaryKey = VO.PrimaryKey;

                UcEmailOperacao.Show(emailArgs, false);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Opens the correction-letter page for the single selected note, which must be in state
        /// Autorizada.
        /// </summary>
        private void menuCartaCorrecao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (consulta.GetSelectedCount != 1)
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");

                var notaFiscalPropria = consulta.GetSelectedEntity<NotaFiscalPropriaVO>();
                if (notaFiscalPropria.Estado != NotaFiscalPropriaEstado.Autorizada)
                    throw new Exception(String.Format("Não é possível formar preço de uma nota não autorizada."));


                var clientId = this.consulta.TabPanel.ClientID;
                var page = Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaCartaCorrecao.aspx"];
                // The page id is passed unencrypted and the note key encrypted.
                ControlUtils.ShowTabCadOperacao(clientId, null, "Carta de Correção", this.Page,
                    string.Format("{0}?PrimaryKey={1}&PageId={2}", page.Url, EncryptUtils.Encrypt(
                                                                                    notaFiscalPropria.PrimaryKey),
                                                                                    FormaterUtils.FormatInteger(page.Id)), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Creates a devolution note from the selected note and opens it in a new tab.
        /// </summary>
        private void menuDevolucao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (consulta.GetSelectedCount != 1)
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");

                var notaFiscalPropria = consulta.GetSelectedEntity<NotaFiscalPropriaVO>();
                // The CFOP is filled so IsDevolucao can be read below.
                notaFiscalPropria.Cfop = EntityUtils.FillEntity(notaFiscalPropria.Cfop);
                //Verifica se a Devolução possui vínculo com uma venda
                var vendaVO = new VendaVO();
                var vendaList = EntityUtils.GetAll(vendaVO, ExpressionList.New(() => vendaVO.Id),
                                                            DetachedCriteria.New(() => vendaVO.NotaFiscalPropria.Numero == notaFiscalPropria.Numero,
                                                                                 () => vendaVO.NotaFiscalPropria.Empresa.Id == notaFiscalPropria.Empresa.Id,
                                                                                 () => vendaVO.NotaFiscalPropria.Serie == notaFiscalPropria.Serie,
                                                                                 () => vendaVO.NotaFiscalPropria.Modelo.Id == notaFiscalPropria.Modelo.Id)).ToList();

                // Any linked sale blocks the devolution; the codes are joined with ", ", so sales
                // 12 and 15 give "[12, 15]" in the message that asks for a reversal of those
                // sales.
                if (vendaList.Count > 0)
                {
                    var vendaCods = "";
                    foreach (var vendaVo in vendaList)
                    {
                        if (vendaCods != "")
                            vendaCods += ", ";
                        vendaCods += vendaVo.Id.ToString();
                    }

                    throw new Exception(string.Format("Não é possível gerar uma Nota de Devolução devido à existência de Venda(s) de código [{0}] vinculada à esta Nota Própria\n\nPor favor realizar a opção de Estorno na(s) Venda(s) de código[{0}]", vendaCods));
                }

                // A devolution note cannot be the source of another devolution.
                if (notaFiscalPropria.Cfop.IsDevolucao)
                    throw new Exception(string.Format("Não é possível gerar uma nota de devolução a partir de uma outra nota de devolução!"));

                // States Autorizada and Gerada are accepted.
                if ((notaFiscalPropria.Estado != NotaFiscalPropriaEstado.Autorizada) && (notaFiscalPropria.Estado != NotaFiscalPropriaEstado.Gerada))
                    throw new Exception("Não é possível formar preço de uma nota não autorizada.");

                // The business layer returns a non-empty text when something prevents the
                // devolution; that text becomes the error.
                string msg = NotaFiscalPropriaDevolucaoBusiness.HasImpedimentoNotaFiscalDevolucao(notaFiscalPropria);

                if (!StringUtils.IsEmpty(msg))
                    throw new Exception(msg);

                // OperacaoDevolucao creates the devolution for the logged company and user and
                // returns it with the key used for the new tab.
                var notaFiscalPropriaDevolucao = NotaFiscalPropriaDevolucaoBusiness.OperacaoDevolucao(PageUtils.GetEmpresaVWLogada(this.Page), PageUtils.GetUsuarioLogado(this.Page), notaFiscalPropria);

                var clientId = this.consulta.TabPanel.ClientID;
                var page = Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaDevolucaoOperacao.aspx"];
                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Devolução Nota Propria", this.Page,
                    string.Format("{0}?PrimaryKey={1}&TabId={2}", page.Url, EncryptUtils.Encrypt(
                                                                                    notaFiscalPropriaDevolucao.PrimaryKey), clientId), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the range window with every field cleared from a previous use.
        /// </summary>
        private void menuInutilizarFaixa_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                ControlUtils.LimpaTodosOsCamposNoContainer(this.windowInutilizarFaixa);
                this.windowInutilizarFaixa.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Hides the range window; wired to the window's cancel button in OnInit.
        /// </summary>
        private void btnConfirmarInutilizarFaixa_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                this.windowInutilizarFaixa.Hide();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Inutilizes a range of numbers: after checks it creates one note per number in the range
        /// and hands the list to the business layer in one transaction.
        /// </summary>
        private void ConfirmarInutilizarFaixa()
        {
            try
            {
                var empresa = new EmpresaVW();
                // Adds the company's CNPJ and municipality UF to the logged company view.
                empresa = EntityUtils.FillEntity(PageUtils.GetEmpresaVWLogada(this.Page), ExpressionList.New(() => empresa.PessoaJuridica.Pessoa.CpfCnpj,
                                                                                                             () => empresa.Endereco.Municipio.UF));
                var usuario = PageUtils.GetUsuarioLogado(this.Page);
                var modeloVO = new NotaFiscalModeloVO();
                var modelo = txtModelo.GetEntity<NotaFiscalModeloVO>(ExpressionList.New(() => modeloVO.Id,
                                                                                         () => modeloVO.Descricao));
                if (modelo == null)
                {
                    txtModelo.Focus();
                    throw new Exception("Selecione um modelo para a nota.");
                }

                // The series is formatted from the integer value; an empty or "0" result is
                // rejected.
                var serie = FormaterUtils.FormatInteger(this.txtSerie.GetIntegerValue());
                if (StringUtils.IsEmpty(serie) || serie.Equals("0"))
                {
                    this.txtSerie.Focus();        
                    throw new Exception("Insira a série da nota.");
                }

                var numeroInicial = ConvertibleUtils.ToInteger(txtNumeroInicial.Text);
                var numeroFinal = ConvertibleUtils.ToInteger(txtNumeroFinal.Text);
                // The first number may equal the last (a range of one note) but not exceed it; for
                // example 10 to 15 gives six numbers.
                if (numeroInicial > numeroFinal)
                {
                    this.txtNumeroInicial.Focus();   
                    throw new Exception("O Número Inicial deve ser menor que o Número Final.");
                }

                var notaFiscalUltima = new NotaFiscalPropriaVO();
                // Counts notes of this company, model and series whose number falls inside the
                // range; any hit stops the operation before anything is created.
                var temNota = EntityUtils.Count(notaFiscalUltima, ExpressionList.New(() => notaFiscalUltima.Numero),
                                                     DetachedCriteria.New(() => notaFiscalUltima.Empresa.Id == empresa.Id,
                                                                          () => notaFiscalUltima.Modelo.Id == modelo.Id,
                                                                          () => notaFiscalUltima.Serie == serie,
                                                                          () => notaFiscalUltima.Numero >= numeroInicial,
                                                                          () => notaFiscalUltima.Numero <= numeroFinal));

                if (temNota > 0)
                {
                    this.txtNumeroInicial.Focus();   
                    throw new Exception("Já existem notas lançadas nesse intervalo de números.");
                }
				
                // Every note created for the range uses this CFOP.
                EfdCfopVO cfop = EntityUtils.NewLoaded<EfdCfopVO>(5102); //5.102 - Venda de mercadoria adquirida ou recebida de terceiros

                var notaFiscalPropriaList = new List<NotaFiscalPropriaVO>();
                var res = "";
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        // Creates one note per number, bounds included; the observation records
                        // the range, for example "faixa 10 - 15".
                        for (int i = numeroInicial; i <= numeroFinal; i++)
                        {
                            var notaFiscalPropria = NotaFiscalPropriaBusiness.IniciarNotaPropria(em, new NotaFiscalPropriaArgs
                            {
                                Empresa = empresa,
                                Usuario = usuario,
                                Modelo = modelo,
                                Serie = serie,
                                Cfop = cfop,
                                Numero = i,
                                DataEmissao = DateTime.Now,
                                DataLancamento = DateTime.Now,
                                DataSaida = DateTime.Now,
                                HoraSaida = DateTime.Now.TimeOfDay,
                                Observacao = string.Format("Nota fiscal própria inutilizada na faixa {0} - {1}.", numeroInicial, numeroFinal),
                                IsChecarSeriePDV = false
                            });

                            notaFiscalPropriaList.Add(notaFiscalPropria);
                        }

                        // The business call inutilizes the whole list and returns the result text.
                        res = NotaFiscalPropriaBusiness.InutilizarFaixaDeNotaFiscal(em, notaFiscalPropriaList, empresa, usuario, Server.MapPath("~"), numeroInicial,
                            numeroFinal);

                        em.CommitTransaction();
                    }
                    catch
                    {
                        // On failure the model field gets focus, every note created in the loop is
                        // rolled back and the error reaches the outer catch.
                        txtModelo.Focus();    
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // The result text is shown in the application error dialog, whatever it says.
                ControlUtils.ShowApplicationError(res);

                // The window closes only after success; on failure it stays open with the typed
                // values.
                this.windowInutilizarFaixa.Hide();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Cancela as operações geradas a partir de uma devolução feita ao fornecedor
        /// </summary>
        /// <param name="em">O entityManeger gerador da operação</param>
        /// <param name="notaFiscal">a Nota Fiscal selecionada</param>
        /// <returns>true caso haja devolução e seja realizado o cancelamento, false caso não seja uma devolução</returns>
        private bool CancelarEstornoDevolucao(IEntityManager em, NotaFiscalPropriaVO notaFiscal)
        {
            // The logged user and application path are passed to every cancellation call below.
            var usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);
            var applicationPath = Server.MapPath("~");

            // Looks for a sale reversal whose generated note is this note, matched by number,
            // company, series and model.
            var vendaEstornoVO = new VendaEstornoVO();
            var vendaEstorno = EntityUtils.GetEntityByCriteria(em, vendaEstornoVO, ExpressionList.New(() => vendaEstornoVO.Operacao.Id,
                                                                                                      () => vendaEstornoVO.Operacao.Empresa.Id,
                                                                                                      () => vendaEstornoVO.Estado,
                                                                                                      () => vendaEstornoVO.Venda.Id,
                                                                                                      () => vendaEstornoVO.Venda.Empresa.Id,
                                                                                                      () => vendaEstornoVO.NotaFiscalPropriaGerada.Numero,
                                                                                                      () => vendaEstornoVO.NotaFiscalPropriaGerada.Empresa.Id,
                                                                                                      () => vendaEstornoVO.NotaFiscalPropriaGerada.Modelo.Id,
                                                                                                      () => vendaEstornoVO.NotaFiscalPropriaGerada.Serie,
                                                                                                      () => vendaEstornoVO.NotaFiscalPropriaGerada.Chave,
                                                                                                      () => vendaEstornoVO.NotaFiscalPropriaGerada.Operacao.Id,
                                                                                                      () => vendaEstornoVO.NotaFiscalPropriaGerada.Operacao.Empresa.Id,
                                                                                                      () => vendaEstornoVO.NotaFiscalPropriaGerada.Estado),
                                                                                                      DetachedCriteria.New(() => vendaEstornoVO.NotaFiscalPropriaGerada.Numero == notaFiscal.Numero,
                                                                                                                           () => vendaEstornoVO.NotaFiscalPropriaGerada.Empresa.Id == notaFiscal.Empresa.Id,
                                                                                                                           () => vendaEstornoVO.NotaFiscalPropriaGerada.Serie == notaFiscal.Serie,
                                                                                                                           () => vendaEstornoVO.NotaFiscalPropriaGerada.Modelo.Id == notaFiscal.Modelo.Id));
            
            // A sale reversal was found: only that reversal is cancelled, and true tells the
            // caller to skip its own cancellation or inutilization.
            if(vendaEstorno != null)
            {
                var msg = VendaEstornoBusiness.CancelarVendaEstorno(em, usuarioLogado, vendaEstorno, applicationPath);
                ControlUtils.ShowMessageBox(msg);
                return true; //true indica que é para cancelar apenas o estorno
            }
            else
            {                
                // With no sale reversal, devolution records from both the own-note and
                // supplier-note sides are looked up through this note's primary key.
                var notaFiscalPropriaDevolucaoVO = new NotaFiscalPropriaDevolucaoVO();
                var notaFiscalPropriaDevolucao = EntityUtils.GetEntityByCriteria(em, notaFiscalPropriaDevolucaoVO, ExpressionList.New(() => notaFiscalPropriaDevolucaoVO.Operacao.Id),
                                                                                                                   DetachedCriteria.New(() => notaFiscalPropriaDevolucaoVO.NotaPropriaPrimaryKey == notaFiscal.PrimaryKey));
                
                var notaFiscalFornecedorDevolucaoVO = new NotaFiscalFornecedorDevolucaoVO();
                var notaFiscalFornecedorDevolucao = EntityUtils.GetEntityByCriteria(em, notaFiscalFornecedorDevolucaoVO, ExpressionList.New(() => notaFiscalFornecedorDevolucaoVO.Operacao.Id),
                                                                                                                         DetachedCriteria.New(() => notaFiscalFornecedorDevolucaoVO.NotaPropriaPrimaryKey == notaFiscal.PrimaryKey));
                
                // If either devolution exists, the note's devolution and the financial entries of
                // its operation are cancelled, then both kinds of devolution operation.
                if(notaFiscalPropriaDevolucao != null|| notaFiscalFornecedorDevolucao != null)
                {
                    var operacaoEstorno = notaFiscal.Operacao;
                    var motivo = string.Format("Cancelamento da devolução do Nfe de chave [{0}] ", notaFiscal.Chave);
                    var msgNotaPropria = VendaEstornoBusiness.CancelarNotaFiscalPropriaDevolucao(em, notaFiscal, usuarioLogado, applicationPath);
                    var msgFinanceiro = VendaEstornoBusiness.CancelarVendaEstornoFinanceiro(em, operacaoEstorno, usuarioLogado, motivo);
                    // The two returned messages are concatenated with nothing between them.
                    string msg = string.Format("{0}{1}", msgNotaPropria, msgFinanceiro);
                    
                    ControlUtils.ShowMessageBox(msg);
                    NotaFiscalFornecedorBusiness.CancelarOperacaoDevolucao(em, notaFiscal, usuarioLogado);
                    NotaFiscalPropriaBusiness.CancelarOperacaoDevolucao(em, notaFiscal, usuarioLogado);
                    return true;
                }
                
                // Neither a reversal nor a devolution was found, so the caller goes on with its
                // normal path.
                return false;//false indica que NÃO é devolução
            }
        }

        /// <summary>
        /// Authorizes the selected notes: each one is generated, signed, sent and e-mailed by the
        /// business layer, and a result line is collected per note.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.NotaFiscal.Propria", ShowMask = true)]
        public void menuEnviarNFe_DirectClick(bool value)
        {

            try
            {
                if (value == false)
                    return;

                // Several rows are allowed.
                if (consulta.GetSelectedCount == 0)
                    throw new Exception("É necessário selecionar pelo menos uma nota fiscal.");

                var usuario = PageUtils.GetUsuarioLogado(this.Page);
                var applicationPath = Server.MapPath("~");

                var notaFiscalPropria = new NotaFiscalPropriaVO();
                var criteria = DetachedCriteria.New();
                var rowsSelected = consulta.GridPanel.RowSelecionModel.SelectedRows.Select(x => x.RecordID);
                // All selected notes are loaded in one query through an OR of their primary keys,
                // using the business layer's standard field list.
                var expressao = EntityUtils.GetPrimaryKeyListDisjunction(notaFiscalPropria, rowsSelected);
                criteria.Add(expressao);
                var expressionList = NotaFiscalPropriaBusiness.NotaFiscalPropriaExpressionList;
                
                var notaFiscalPropriaList = EntityUtils.GetAll(notaFiscalPropria, expressionList, criteria);

                var errosEnvio = new List<string>();
                foreach (var item in notaFiscalPropriaList)
                {
                    // A note of another model stops the loop with an error; notes earlier in the
                    // loop have already been sent and stay sent.
                    if (!item.Modelo.Id.In("55", "65"))
                    {
                        
                        throw new Exception("[" + item.DefaultText + "]\nNota Fiscal de modelo inválido. Modelo " + item.Modelo.Id + ".");
                    }
                    NotaFiscalPropriaEstado estado = item.Estado; 
                    // Only states ProntaParaEnvio and Rejeitada can be sent; any other state also
                    // stops the whole loop.
                    if(!estado.In(NotaFiscalPropriaEstado.ProntaParaEnvio, NotaFiscalPropriaEstado.Rejeitada))
                    {
                        throw new Exception("[" + item.DefaultText + "] - " + estado.Description() + "\nSó é possível Autorizar notas que estão Prontas para Envio ou Rejeitadas. Modelo " + item.Modelo.Id + ".");
                    }
                    else
                    {
                        try
                        {
                            // Errors from one note are caught so the remaining notes are still
                            // sent.
                            NotaFiscalPropriaBusiness.GerarAssinarEnviarEnviarEmail(usuario, applicationPath, item);
                            // Successful sends are also collected, with the note's returned
                            // reason; the state shown is the one read before sending.
                            string msg = "[" + item.DefaultText + "] - " + estado.Description() + "\n" +
                                         item.Motivo;
                            errosEnvio.Add(msg);
                        }
                        catch (Exception ex)
                        {
                            string msg = "[" + item.DefaultText + "] - " + estado.Description() + "\n" +
                                         ex.Message;
                            errosEnvio.Add(msg);
                        }
                    }
                    
                }

                

                // The grid is reloaded before the result list is shown, and the list is shown
                // whenever at least one note was processed.
                this.consulta.ReloadGrid();
                if (errosEnvio.Count > 0)
                {
                    ControlUtils.ShowApplicationError(errosEnvio);
                }

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the note operation page in insert mode, with no primary key.
        /// </summary>
        protected void menuLancarNota_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var Page = Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaOperacao.aspx"];
                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Nota Fiscal Própria",
                     this.Page, Page.Url + string.Format("?OperacaoTipo={0}&TabId={1}",
                                                              EncryptUtils.Encrypt(OperacaoTipoEnum.Incluir.GetValueAsString()),
                                                              this.consulta.TabPanel.ClientID), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the single selected note in edit mode; the key and operation type are encrypted in
        /// the URL.
        /// </summary>
        protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var rowSelectionModel = this.consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                if (consulta.GetSelectedCount != 1)
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");

                var Page = Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaOperacao.aspx"];
                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Nota Fiscal Própria", 
                        this.Page, Page.Url + string.Format("?PrimaryKey={0}&OperacaoTipo={1}&TabId={2}&MenuId={3}",
                                                EncryptUtils.Encrypt(rowSelectionModel.SelectedRecordID),
                                                EncryptUtils.Encrypt(OperacaoTipoEnum.Editar.GetValueAsString()),
                                                this.consulta.TabPanel.ClientID, this.MenuId), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Same as editing but in detail mode.
        /// </summary>
        protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var rowSelectionModel = this.consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                if (consulta.GetSelectedCount != 1)
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");

                var Page = Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaOperacao.aspx"];
                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Nota Fiscal Própria",
                        this.Page, Page.Url + string.Format("?PrimaryKey={0}&OperacaoTipo={1}&TabId={2}&MenuId={3}",
                                                EncryptUtils.Encrypt(rowSelectionModel.SelectedRecordID), EncryptUtils.Encrypt(OperacaoTipoEnum.Detalhar.GetValueAsString()),
                                                this.consulta.TabPanel.ClientID, this.MenuId), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the dependencies page for the selected note; its TabId is prefixed with "parent."
        /// so the page can address the tab panel of the window that opened it.
        /// </summary>
        void menuDetalharDependencia_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var rowSelectionModel = this.consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                if (consulta.GetSelectedCount != 1)
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");

                var Page = Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalDetalharDependecia.aspx"];
                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Detalhar Dependências",
                        this.Page, Page.Url + string.Format("?TabId={0}&NotaPropria={1}",
                                                "parent." + this.consulta.TabPanel.ClientID,
                                                EncryptUtils.Encrypt(rowSelectionModel.SelectedRecordID)), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        #endregion

        #region Consulta
        /// <summary>
        /// Builds the grid's filters; the pre-filter limits every query to the logged company.
        /// </summary>
        void Consulta_PrepareGridFilters()
        {
            var entityInstance = new NotaFiscalPropriaVW();

            // Filtra pela empresa logada
            this.consulta.AddPreFilter(() => entityInstance.Empresa.Id, PageUtils.GetEmpresaVWLogada(this.Page).Id, true);

            // Filters must be initialized with the entity instance before AddFilter is called.
            this.consulta.GridPanel.InitFilters(entityInstance);
            /*Registro*/
            this.consulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", false, null, "Empresa", false, null, true);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Cfop, "Cfop");
            this.consulta.GridPanel.AddFilter(() => entityInstance.Chave, "Chave", true);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Numero, "Número", true);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Serie, "Série", true);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Modelo, "Modelo", true);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Venda, "Venda", true);
            this.consulta.GridPanel.AddFilter(() => entityInstance.DestinatarioPessoa, "Destinatário");
            this.consulta.GridPanel.AddFilter(() => entityInstance.DestinatarioPessoa.NomeRazao, "Nome/Razão", true);
            this.consulta.GridPanel.AddFilterExtra(() => entityInstance.HasNotaPropriaReferenciada, "NF Ref?");
            this.consulta.GridPanel.AddFilterExtra(() => entityInstance.SemProtocolo, "Sem Protocolo?");
            this.consulta.GridPanel.AddFilter(() => entityInstance.DataLancamento, OperatorEnum.Between, "Lançamento", false, null, "Lancamento");
            // The emission date filter starts with today's date as its default value.
            this.consulta.GridPanel.AddFilter(() => entityInstance.DataEmissao, OperatorEnum.Between, "Emissão", false, new object[] { DateTime.Now.Date }, "Emissao");
            this.consulta.GridPanel.AddFilter(() => entityInstance.Estado, "Estado");

            //Controle de atendimento para gerente de unidades
            PelnoDex.Web.Util.EmpresaUtils.ControleGridUsuarioPorEmpresa(this.consulta.GridPanel);
        }

        /// <summary>
        /// Builds the grid columns and selection; the store does not load by itself, so rows appear
        /// only after a search.
        /// </summary>
        void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            var entityInstance = new NotaFiscalPropriaVW();

            // -------- informações do frmNavigator ---------
            args.GridPanel.SearchConfig.Title = "Nota Fiscal Própria";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.SearchConfig.UseClientSideRenderer = true;

            args.GridPanel.StorePrimary.AutoLoad = false;

            // Rows are ordered by emission date.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.DataEmissao);
            // Multiple selection lets the authorize and schedule actions process several notes at
            // once.
            args.GridPanel.SetMultiSelection(null, null, null);
            var rowSelectionModel = (Ext.Net.RowSelectionModel)((Ext.Net.GridPanel)this.consulta.GridPanel).SelectionModel.Primary;
            // During a check-all click the client sets this.markedAll, and after it clears the
            // flag and calls consultaGrid_RowClick once; ordinary selection changes also call
            // consultaGrid_RowClick.
            rowSelectionModel.Listeners.BeforeCheckAllClick.Handler += "this.markedAll = true;";
            rowSelectionModel.Listeners.AfterCheckAllClick.Handler += "this.markedAll = false; consultaGrid_RowClick(" + this.consulta.GridPanel.ClientID + ", " + rowSelectionModel.ClientID + ");";
            rowSelectionModel.Listeners.SelectionChange.Handler += "consultaGrid_RowClick(" + this.consulta.GridPanel.ClientID + ", " + rowSelectionModel.ClientID + ");";
            
            /*Registro*/
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.PrimeiroAnexo, new ColumnMetaData { Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = new ConditionalJavascriptRenderer(ImageJavaScriptRenderer.GetInstance("css-class-icon-Camera")) });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Empresa.Id, new ColumnMetaData { Header = "Empresa", Width = 80, Renderer = new IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Chave, new ColumnMetaData { Header = "Chave", Width = 280, Renderer = new IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Cfop.Id, new ColumnMetaData { Header = "CFOP", Width = 60, Renderer = new IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Modelo.Id, new ColumnMetaData { Header = "Modelo", Width = 70 });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Serie, new ColumnMetaData { Header = "Série", Width = 50 });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Numero, new ColumnMetaData { Header = "Número", Width = 80, Renderer = new IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumnExtra(() => entityInstance.Venda, new ColumnMetaData { Header = "Venda", Width = 80, Renderer = new IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DestinatarioPessoa.NomeRazao, new ColumnMetaData { Header = "Destinatário", Width = 300 });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DataEmissao, new ColumnMetaData { Width = 100, Header = "Emissão", Renderer = new DateRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Estado, new ColumnMetaData { Width = 80, Header = "Estado", Renderer = new EnumRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.TotalNotaValor, new ColumnMetaData { Width = 100, Header = "Total", Renderer = new DoubleRenderer(), Alignment = Ext.Net.Alignment.Right });
            args.GridPanel.SearchConfig.AddColumnExtra(() => entityInstance.HasNotaPropriaReferenciada, new ColumnMetaData { Header = "NF Ref?", Width = 70, Alignment = Ext.Net.Alignment.Center, Renderer = new BooleanRendererPtBr() });
            args.GridPanel.SearchConfig.AddColumnExtra(() => entityInstance.SemProtocolo, new ColumnMetaData { Header = "Sem Protocolo?", Width = 80, Alignment = Ext.Net.Alignment.Center, Renderer = new BooleanRendererPtBr() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Operacao.Usuario.Nome, new ColumnMetaData { Width = 120, Header="Usuário"});

            //---------- informações do frmNavigator ----------
            Master.Title = args.GridPanel.SearchConfig.Title;
        }
        #endregion

        /// <summary>
        /// Typed view of the master page, used by Page_Load to reach its own master.
        /// </summary>
        public PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)base.Master; }
        }

        #region Componentes
        /// <summary>
        /// Builds the totals panel below the grid: a five-column table with the tax, freight,
        /// discount, item and total labels.
        /// </summary>
        public void SetInfoPanel()
        {
            // panel de Informações
            var pnlInformacoes = new PPanel()
            {
                ID = "pnlInformacoes",
                Region = Region.South,
                Title = "Informações",
                LabelWidth = 1,
                Layout = "FitLayout",
                Border = false,
                Padding = 5,
                AutoScroll = true,
                Height = 120,
            };
            // Cells fill row by row, skipping spaces taken by row spans: tlc16 spans four rows in
            // column 5 and tlc15 two rows in column 4.
            var tl_pnlInformacoes = new TableLayout
            {
                Columns = 5
            };
            pnlInformacoes.ContentControls.Add(tl_pnlInformacoes);

            var tlc1 = new Cell { CellCls = "css-cell-base" };
            var tlc2 = new Cell { CellCls = "css-cell-base" };
            var tlc3 = new Cell { CellCls = "css-cell-base" };
            var tlc4 = new Cell { CellCls = "css-cell-base" };
            var tlc5 = new Cell { CellCls = "css-cell-base" };
            var tlc6 = new Cell { CellCls = "css-cell-base" };
            var tlc7 = new Cell { CellCls = "css-cell-base" };
            var tlc8 = new Cell { CellCls = "css-cell-base" };
            var tlc9 = new Cell { CellCls = "css-cell-base" };
            var tlc10 = new Cell { CellCls = "css-cell-base" };
            var tlc11 = new Cell { CellCls = "css-cell-base" };
            var tlc12 = new Cell { CellCls = "css-cell-base" };
            var tlc13 = new Cell { CellCls = "css-cell-base" };
            var tlc14 = new Cell { CellCls = "css-cell-base" };
            var tlc15 = new Cell { CellCls = "css-cell-base", RowSpan = 2 };
            var tlc16 = new Cell { CellCls = "css-cell-base", RowSpan = 4 };


            // Labels sharing a Cls suffix (primeira, segunda, terceiro, quarta, quinta linha)
            // share label widths; the text width is 65 except for the total, which is 85.
            this.DylBaseIcms = new PDynamicLabel()
            {
                ID = "lblBaseIcms", 
                Label = "Base ICMS (R$)", 
                Text = "0,00", 
                LabelWidth = 135, TextWidth = 65, Cls = "css-dynamiclabel css-primeira-linha",
                LabelCls = "css-lbl-left",
                LabelIconCls = "css-class-iconDescontoReal",
                IsColor = true
            };
            this.DylValorIcms = new PDynamicLabel()
            {
                ID = "lblValorIcms",
                Label = "Valor ICMS (R$)",
                Text = "0,00",
                LabelWidth = 135,
                TextWidth = 65,
                Cls = "css-dynamiclabel css-primeira-linha",
                LabelCls = "css-lbl-left",
                LabelIconCls = "css-class-iconDescontoReal",
                IsColor = true
            };
            this.DylBaseIcmsSt = new PDynamicLabel()
            {
                ID = "lblBaseIcmsSt",
                Label = "Base ICMS ST (R$)",
                Text = "0,00",
                LabelWidth = 135, TextWidth = 65, Cls = "css-dynamiclabel css-primeira-linha",
                LabelCls = "css-lbl-left",
                LabelIconCls = "css-class-iconDescontoReal",
                IsColor = true
            };
            this.DylValorIcmsSt = new PDynamicLabel()
            {
                ID = "lblValorIcmsSt",
                Label = "Valor ICMS ST (R$)",
                Text = "0,00",
                LabelWidth = 135, TextWidth = 65, Cls = "css-dynamiclabel css-primeira-linha",
                LabelCls = "css-lbl-left",
                LabelIconCls = "css-class-iconDescontoReal",
                IsColor = true
            };
            this.DylBasePis = new PDynamicLabel()
            {
                ID = "lblBasePis",
                Label = "Base PIS (R$)",
                Text = "0,00",
                LabelWidth = 130, TextWidth = 65, Cls = "css-dynamiclabel css-segunda-linha",
                LabelCls = "css-lbl-left",
                LabelIconCls = "css-class-iconDescontoReal",
                IsColor = true
            };
            this.DylValorPis = new PDynamicLabel()
            {
                ID = "lblValorPis",
                Label = "Valor PIS (R$)",
                Text = "0,00",
                LabelWidth = 130, TextWidth = 65, Cls = "css-dynamiclabel css-segunda-linha",
                LabelCls = "css-lbl-left",
                LabelIconCls = "css-class-iconDescontoReal",
                IsColor = true
            };
            this.DylBaseCofins = new PDynamicLabel()
            {
                ID = "lblBaseCofins",
                Label = "Base COFINS (R$)",
                Text = "0,00",
                LabelWidth = 130, TextWidth = 65, Cls = "css-dynamiclabel css-segunda-linha",
                LabelCls = "css-lbl-left",
                LabelIconCls = "css-class-iconDescontoReal",
                IsColor = true
            };
            this.DylValorCofins = new PDynamicLabel()
            {
                ID = "lblValorCofins",
                Label = "Valor COFINS (R$)",
                Text = "0,00",
                LabelWidth = 130,
                TextWidth = 65,
                Cls = "css-dynamiclabel css-segunda-linha",
                LabelCls = "css-lbl-left",
                LabelIconCls = "css-class-iconDescontoReal",
                IsColor = true
            };
            this.DylBaseIpi = new PDynamicLabel()
            {
                ID = "lblBaseIpi",
                Label = "Base IPI (R$)",
                Text = "0,00",
                LabelWidth = 145, TextWidth = 65, Cls = "css-dynamiclabel css-terceiro-linha",
                LabelCls = "css-lbl-left",
                LabelIconCls = "css-class-iconDescontoReal",
                IsColor = true
            };
            this.DylValorIpi = new PDynamicLabel()
            {
                ID = "lblValorIpi",
                Label = "Valor IPI (R$)",
                Text = "0,00",
                LabelWidth = 145, TextWidth = 65, Cls = "css-dynamiclabel css-terceiro-linha", LabelCls = "css-lbl-left",
                LabelIconCls = "css-class-iconDescontoReal", IsColor = true
            };
            this.DylValorFrete = new PDynamicLabel()
            {
                ID = "lblValorFrete",
                Label = "Valor Frete (R$)",
                Text = "0,00",
                LabelWidth = 145, TextWidth = 65, Cls = "css-dynamiclabel css-terceiro-linha",
                LabelCls = "css-lbl-left",
                LabelIconCls = "css-class-iconDescontoReal", IsColor = true
            };
            this.DylOutrasDespesas = new PDynamicLabel()
            {
                ID = "lblOutrasDespesas",
                Label = "Outras Despesas (R$)",
                Text = "0,00",
                LabelWidth = 145,
                TextWidth = 65,
                Cls = "css-dynamiclabel css-terceiro-linha",
                LabelCls = "css-lbl-left",
                LabelIconCls = "css-class-iconDescontoReal",
                IsColor = true
            };
            
            this.DylTotalProdutosValor = new PDynamicLabel()
            {
                ID = "lblTotalProdutosValor",
                Label = "Total Produtos (R$)",
                Text = "0,00",
                LabelWidth = 155, TextWidth = 65, Cls = "css-dynamiclabel css-quarta-linha",
                LabelCls = "css-lbl-left",
                LabelIconCls = "css-class-iconProdutos",
                IsColor = true
            };
            this.DylQtdItens = new PDynamicLabel()
            {
                ID = "lblQtdItens",
                Label = "Qtd. Itens (R$)",
                Text = "0,00",
                LabelWidth = 155, TextWidth = 65, Cls = "css-dynamiclabel css-quarta-linha",
                LabelCls = "css-lbl-left",
                LabelIconCls = "css-class-iconItens",
                IsColor = true
            };
            this.DylValorDesconto = new PDynamicLabel()
            {
                ID = "lblValorDesconto",
                Label = "Valor Desconto (R$)",
                Text = "0,00",
                LabelWidth = 155,
                TextWidth = 65,
                Cls = "css-dynamiclabel css-quarta-linha",
                LabelCls = "css-lbl-left",
                LabelIconCls = "css-class-iconDescontoReal",
                IsColor = true
            };
            this.DylValorTotal = new PDynamicLabel()
            {
                ID = "lblValorTotal",
                Label = "Total",
                Text = "0,00",
                LabelWidth = 60,
                TextWidth = 85,
                Cls = "css-dynamiclabel css-quinta-linha",
                LabelCls = "css-lbl-left",
                IsColor = true
            };

            //Coluna 1
            tlc1.Items.Add(this.DylBaseIcms);
            // Each label goes into its own cell; the cell variable numbers do not follow the
            // screen order, which is set by the Cells.Add calls below.
            tlc2.Items.Add(this.DylValorIcms);

            tlc3.Items.Add(this.DylBaseIcmsSt);
            tlc4.Items.Add(this.DylValorIcmsSt);

            tlc5.Items.Add(this.DylBasePis);
            tlc6.Items.Add(this.DylValorPis);

            tlc7.Items.Add(this.DylBaseCofins);
            tlc8.Items.Add(this.DylValorCofins);

            tlc9.Items.Add(this.DylBaseIpi);
            tlc10.Items.Add(this.DylValorIpi);

            tlc11.Items.Add(this.DylValorDesconto);
            tlc14.Items.Add(this.DylOutrasDespesas);

            tlc12.Items.Add(this.DylValorFrete);
            tlc13.Items.Add(this.DylTotalProdutosValor);

            tlc15.Items.Add(this.DylQtdItens);
            tlc16.Items.Add(this.DylValorTotal);

            // First row: tlc1, tlc5, tlc9, tlc13, and tlc16 in column 5 spanning four rows.
            tl_pnlInformacoes.Cells.Add(tlc1);
            tl_pnlInformacoes.Cells.Add(tlc5);
            tl_pnlInformacoes.Cells.Add(tlc9);
            tl_pnlInformacoes.Cells.Add(tlc13);
            tl_pnlInformacoes.Cells.Add(tlc16);
            
            // Second row: tlc2, tlc6, tlc10, then tlc15 in column 4 spanning rows two and three.
            tl_pnlInformacoes.Cells.Add(tlc2);
            tl_pnlInformacoes.Cells.Add(tlc6);
            tl_pnlInformacoes.Cells.Add(tlc10);
            tl_pnlInformacoes.Cells.Add(tlc15);


            // Third row takes tlc3, tlc7, tlc12 in columns 1 to 3, since columns 4 and 5 are
            // taken; tlc4 and tlc8 then start the fourth row.
            tl_pnlInformacoes.Cells.Add(tlc3);
            tl_pnlInformacoes.Cells.Add(tlc7);
            tl_pnlInformacoes.Cells.Add(tlc12);
            tl_pnlInformacoes.Cells.Add(tlc4);
            tl_pnlInformacoes.Cells.Add(tlc8);

            // tlc14 and tlc11 complete the fourth row in columns 3 and 4, with column 5 still held
            // by tlc16.
            tl_pnlInformacoes.Cells.Add(tlc14);
            tl_pnlInformacoes.Cells.Add(tlc11);


            // The panel is added to the query control's panel.
            this.consulta.PanelConsulta.Add(pnlInformacoes);
        }
        #endregion

        /// <summary>
        /// Runs when the supervisor accepts the unlink release: performs the unlink and reloads the
        /// grid.
        /// </summary>
        private void LiberacaoAceita()
        {
            try
            {
                this.DesvincularVenda();
                this.consulta.ReloadGrid();
            }
            catch (Exception e)
            {
                ControlUtils.ShowNotificationError(e);
            }
        }

        /// <summary>
        /// Unlinks every sale linked to the selected note; the selection must still be a single row
        /// when the release is accepted.
        /// </summary>
        private void DesvincularVenda()
        {
            if (consulta.GetSelectedCount != 1)
                throw new Exception("É necessário selecionar apenas uma linha do grid!");

            var primaryKey = consulta.GetSelectedId;

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    var notaFiscalPropriaVO = new NotaFiscalPropriaVO();
                    // The note is read again inside the transaction, so a state change since the
                    // request was queued is taken into account.
                    var notaFiscalPropria = EntityUtils.GetEntityByCriteria(em, notaFiscalPropriaVO, ExpressionList.New(() => notaFiscalPropriaVO.Numero,
                                                                                                                        () => notaFiscalPropriaVO.Modelo.Id,
                                                                                                                        () => notaFiscalPropriaVO.Serie,
                                                                                                                        () => notaFiscalPropriaVO.Empresa.Id,
                                                                                                                        () => notaFiscalPropriaVO.Estado),
                                                                                                                        DetachedCriteria.NewFromKeys(notaFiscalPropriaVO, primaryKey));

                    //Não realiza desvinculação caso o estado da nota seja Autorizado ou Cancelada
                    switch (notaFiscalPropria.Estado)
                    {
                        // The same state rule as menuDesvincularVenda_Click is applied again
                        // before any write.
                        case NotaFiscalPropriaEstado.Autorizada:
                        case NotaFiscalPropriaEstado.Cancelada:
                            throw new Exception("Não é possível desvincular notas Autorizadas ou Canceladas.");
                    }

                    var vendaVO = new VendaVO();
                    var vendaList = em.GetAllList(vendaVO, ExpressionList.New(() => vendaVO.Id),
                                DetachedCriteria.New(() => vendaVO.NotaFiscalPropria.Numero == notaFiscalPropria.Numero,
                                                     () => vendaVO.NotaFiscalPropria.Modelo.Id == notaFiscalPropria.Modelo.Id,
                                                     () => vendaVO.NotaFiscalPropria.Serie == notaFiscalPropria.Serie,
                                                     () => vendaVO.NotaFiscalPropria.Empresa.Id == notaFiscalPropria.Empresa.Id));

                    if (vendaList != null && vendaList.Count == 0)
                        throw new Exception("Esta nota não possui venda vinculada.");

                    // Every linked sale loses its note link and goes back to Concluida; only these
                    // two properties are saved.
                    foreach (var vendaVo in vendaList)
                    {
                        vendaVo.NotaFiscalPropria = null;
                        vendaVo.Estado = VendaEstadoEnum.Concluida;
                        em.Save(vendaVo, () => vendaVo.NotaFiscalPropria, () => vendaVo.Estado);
                    }

                    

                    em.CommitTransaction();

                    // The notification is shown only after the commit.
                    ControlUtils.ShowNotification("Venda desvinculada com sucesso.");
                    
                }
                catch
                {
                    // Rollback and rethrow; LiberacaoAceita shows the error and the grid is not
                    // reloaded.
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        /// <summary>
        /// Subscribed in Page_Load; closing the release window does nothing here.
        /// </summary>
        private void OperacaoLiberacaoControl_WindowHide(object sender, DirectEventArgs e)
        {
        }

        /// <summary>
        /// Search callback of txtPessoa; the entity is cast to PessoaVW, and a failed cast is
        /// caught and shown.
        /// </summary>
        private void txtPessoa_SearchComplete(Veltatec.Domain.Contracts.Contracts.IEntity obj = null)
        {
            try
            {
                var pessoa = (PessoaVW)obj;
                this.FillForm((PessoaVW)pessoa);
            }
            catch (Exception e)
            {
                ControlUtils.ShowMessageBox(e);
            }
        }

        /// <summary>
        /// Fills the recipient fields from a person view; a null person changes nothing.
        /// </summary>
        public void FillForm(PessoaVW pessoa)
        {
            if (pessoa != null)
            {
                txtPessoa.SearchEntityWithoutSearch(pessoa);
                this.txtCpfCnpj.SetTextValue(pessoa.CpfCnpj);
                // Without an address only the person and CPF/CNPJ are filled; the complement field
                // is never filled here.
                if (pessoa.Endereco != null)
                {
                    this.txtCep.SetTextValue(pessoa.Endereco.Cep);
                    this.txtEndereco.SetTextValue(pessoa.Endereco.Descricao, false);
                    this.txtNumero.SetTextValue(pessoa.Endereco.Numero, false);
                    txtBairro.SearchEntityWithoutSearch(pessoa.Endereco.Bairro);
                    txtMunicipio.SearchEntityWithoutSearch(pessoa.Endereco.Municipio);
                }
            }
        }

        /// <summary>
        /// Looks up the typed CEP and fills street, district and municipality from the result.
        /// </summary>
        protected void btnCEP_Click(Object sender, DirectEventArgs e)
        {
            try
            {
                // Only the CEP's digits are sent to the lookup.
                var cep = StringUtils.OnlyNumericChars(this.txtCep.Text);
                var cepResult = PelnoDex.WebUtils.Utils.CepUtils.ConsultarCep(cep);

                // Special characters are removed from the returned names so they can match the
                // registry names.
                var nomeEndereco = StringUtils.RemoveSpecials(cepResult.Logradouro).Trim();
                var municipioStr = StringUtils.RemoveSpecials(cepResult.Localidade);
                var bairroStr = StringUtils.RemoveSpecials(cepResult.Bairro);
                var ufStr = cepResult.Uf;

                var municipio = new MunicipioVO();
                // The municipality is matched by name and UF; when none matches the field is left
                // as it was.
                municipio = EntityUtils.GetEntityByCriteria(municipio, () => municipio.Nome == municipioStr,
                                                                       () => municipio.Sigla == ufStr);

                var bairro = new BairroVO();
                // The district is matched by name alone; when none exists and the name is not
                // blank it is registered at once in its own save, outside any transaction.
                var bairroList = EntityUtils.GetAll(bairro, () => bairro.Nome == bairroStr);
                if (bairroList.Count == 0)
                {
                    if (bairroStr.Trim() != "")
                    {
                        bairro = new BairroVO { Nome = bairroStr };
                        EntityUtils.SaveSingleOperation(bairro);
                    }
                    else
                    {
                        bairro = null;
                    }
                }
                else
                {
                    // With several districts of the same name, the first one returned is used.
                    bairro = bairroList.First();
                }

                // An empty street from the lookup keeps whatever the user already typed.
                if (!String.IsNullOrEmpty(nomeEndereco))
                {
                    this.txtEndereco.Text = nomeEndereco;
                }

                if (bairro != null)
                {
                    this.txtBairro.SearchEntity(bairro);
                }

                if (municipio != null)
                {
                    this.txtMunicipio.SearchEntity(municipio);
                }
            }
            catch (Exception ex)
            {
                // Any lookup failure becomes a validation notification and focus returns to the
                // CEP field.
                ControlUtils.ShowNotificationError(new ValidationNotification() { Message = ex.Message });
                this.txtCep.Focus();
            }
        }

        /// <summary>
        /// Looks up a person by the typed CPF/CNPJ and fills the form with what it finds.
        /// </summary>
        private void txtCpfCnpj_TriggerClick(Object sender, DirectEventArgs e)
        {
            try
            {
                // Validation runs on the raw field text; the lookup below uses only its digits.
                var isValidCpfCnpj = ValidatorHelper.ValidarCnpjCpf(this.txtCpfCnpj.Text);

                if (isValidCpfCnpj)
                {
                    var cpfCnpj = StringUtils.OnlyNumericChars(this.txtCpfCnpj.Text);

                    var pessoa = new PessoaVW();
                    pessoa = EntityUtils.GetEntityByCriteria(pessoa, ExpressionList.New(() => pessoa.Id,
                                                                                        () => pessoa.CpfCnpj,
                                                                                        () => pessoa.NomeRazao,
                                                                                        () => pessoa.Endereco.Descricao,
                                                                                        () => pessoa.Endereco.Numero,
                                                                                        () => pessoa.Endereco.Cep,
                                                                                        () => pessoa.Endereco.Complemento,
                                                                                        () => pessoa.Endereco.Bairro.Id,
                                                                                        () => pessoa.Endereco.Bairro.Nome,
                                                                                        () => pessoa.Endereco.Municipio.Id,
                                                                                        () => pessoa.Endereco.Municipio.Nome),
                                                                                        DetachedCriteria.New(() => pessoa.CpfCnpj == cpfCnpj));

                    // When no person has that number the lookup returns nothing and FillForm
                    // leaves the fields as they are.
                    this.FillForm(pessoa);
                }
                else
                {
                    // An invalid number only shows a notification; the fields are not cleared.
                    var validation = new ValidationNotification { Message = "CPF/CNPJ inválido." };
                    ControlUtils.ShowNotificationError(validation);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }
    }
}
