/*
 * Runs the boleto receivables query page. It plugs into the WMContaReceberConsulta master page,
 * telling it which entity to list, which filters and columns to build and how to total the
 * filtered result, and adds boleto actions to the grid's action menu. OnInit wires the menu items
 * and the e-mail dialog, and Page_Load subscribes the master's grid events. The master then calls
 * back into PrepareGridFilters, PrepareGrid, FillDataComplete and SetQueryStringDocTipo. Each
 * action reads the grid's selected rows again on the request that handles it. The e-mail flow
 * spans two requests: the menu click opens the dialog from the first selected slip, and the
 * dialog's attachment callback later attaches every selected slip.
 */
namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Boleto
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Net.Mail;
    using System.Text.RegularExpressions;

    using Veltatec.Data;
    using Veltatec.Data.Utils;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Enum;
    using Veltatec.Data.Framework.Filtering;
    using Veltatec.Data.Framework.SqlCommand;
    using Veltatec.Data.SqlBuilder.Query;
    using Veltatec.Base.Utils;

    using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Cadastro.Cliente;
    using PelnoDex.Domain.Entities.Cadastro.Tabelas;
    using PelnoDex.Domain.Entities.Cadastro.Financeiro;
    using PelnoDex.Domain.Entities.Cadastro.Seguranca;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
    using PelnoDex.Business;
    using PelnoDex.Business.Enums;
    using PelnoDex.Business.Extensions;
    using PelnoDex.Business.Operacoes.Financeiro;
    using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Boleto;
    using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Duplicata;
    using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cheque;
    using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Cartao;
    using PelnoDex.Business.Cadastros.Financeiro;
    using PelnoDex.Business.Cadastros.Sistema;
    using PelnoDex.Business.Preferencias.Empresa.Financeiro;
    using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
    using PelnoDex.Domain.Enums.Financeiro;
    using PelnoDex.Web.Helpers;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
    using PelnoDex.Web.Gui.Controls.Operacao.Email;
    using PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.UI.Entity.Controls.Grids;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Rendering;
    using PelnoDex.Web.UI.Utils;
    using PelnoDex.Web.Util;

    using Ext.Net;

    using PelnoDex.Web.Gui.Web.Pages;

    public partial class FrmBoletos : WPGenerica
    {
        #region Attr

        /// <summary>
        /// Set in Page_Load from the TabId query string only when it has the shape of a dotted
        /// JavaScript member path, otherwise null. The Remessa and Retorno actions put it after
        /// "parent." to build the script that opens a new tab.
        /// </summary>
        private string TabId { get; set; }
        /// <summary>
        /// Created and added to the query panel in OnInit on every request. The e-mail action shows
        /// it, and its two delegates route attachment building and closing back to this page.
        /// </summary>
        private UcEmailOperacao UcEmailOperacao { get; set; }

        #endregion

        #region Initialize

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // Runs after the base pre-init, so the grid control is switched to its locking view
            // before controls are initialised in OnInit.
            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The master raises this while it cancels a parcel and passes its own entity manager.
            // Boleto_OnCancelarParcela therefore saves the boleto flags through that same manager.
            Master.OnCancelarParcela += Boleto_OnCancelarParcela;

            // The detail and edit buttons both open the same detail page. The settle button opens
            // the shared receivables receipt page rather than a boleto page.
            Master.BtnDetalharTitle = "Detalhar Boletos";
            Master.BtnDetalharUrl = "~/Operacoes/Financeiro/ContasReceber/Boleto/FrmDetalharBoletos.aspx";

            Master.BtnEditarTitle = "Editar Boletos";
            Master.BtnEditarUrl = "~/Operacoes/Financeiro/ContasReceber/Boleto/FrmDetalharBoletos.aspx";

            Master.BtnIncluirTitle = "Incluir Boletos";
            Master.BtnIncluirUrl = "~/Operacoes/Financeiro/ContasReceber/Boleto/FrmInserirBoletos.aspx";

            Master.BtnBaixarTitle = "Baixar Boletos";
            Master.BtnBaixarUrl = "~/Operacoes/Financeiro/ContasReceber/FrmContasReceberRecebimento.aspx";

            // The action menu items and their direct-event handlers are created on every request,
            // not only the first, so a click posted back from the browser finds its handler.
            PMenuItem menuRegistrarOnline = new PMenuItem
            {
                ID = "menuRegistrarOnline",
                Text = "Registrar Online",
                IconCls = "css-class-icon-Send",
            };
            menuRegistrarOnline.DirectEvents.Click.Event += MenuRegistrarOnline_DirectClick;
            Master.GridConsulta.AddMenuItemAcoes(menuRegistrarOnline);

            PMenuItem menuEnviarEmail = new PMenuItem
            {
                ID = "menuEnviarEmail",
                Text = "Enviar Boleto Por E-mail",
                IconCls = "css-class-btnEnviarEmail",
            };
            menuEnviarEmail.DirectEvents.Click.Event += MenuEnviarEmail_DirectClick;
            
            Master.GridConsulta.AddMenuItemAcoes(menuEnviarEmail);

            PMenuItem menuRemessa = new PMenuItem
            {
                ID = "menuRemessa",
                Text = "Remessa",
                IconCls = "css-class-icon-Remessa",
            };
            menuRemessa.DirectEvents.Click.Event += MenuRemessa_DirectClick;
            Master.GridConsulta.AddMenuItemAcoes(menuRemessa);

            PMenuItem menuRetorno = new PMenuItem
            {
                ID = "menuRetorno",
                Text = "Retorno",
                IconCls = "css-class-icon-RemessaRetorno",
            };
            menuRetorno.DirectEvents.Click.Event += MenuRetorno_DirectClick;
            Master.GridConsulta.AddMenuItemAcoes(menuRetorno);

            PMenuItem menuMarcarRemessa = new PMenuItem
            {
                ID = "menuMarcarRemessa",
                Text = "Marcar/Desmarcar Remessa",
                IconCls = "css-class-icon-clock",
            };
            menuMarcarRemessa.DirectEvents.Click.Event += MenuMarcarRemessa_DirectClick;
            Master.GridConsulta.AddMenuItemAcoes(menuMarcarRemessa);

            // Added inside the query panel on every request so the dialog opened by the e-mail
            // action exists on later postbacks. The constructor argument false is passed as it
            // stands.
            UcEmailOperacao = new UcEmailOperacao(false);
            UcEmailOperacao.ID = "ucMailOperacaoBoleto";
            UcEmailOperacao.AdicionarAnexo = UcEmailOperacao_AdicionarAnexo;
            UcEmailOperacao.EmailFinalizado = UcEmailOperacao_EmailFinalizado;
            Master.GridConsulta.PanelConsulta.Controls.Add(UcEmailOperacao);

            // Preference checks run only on the first load. Printing, the mark-remessa toggle and
            // the retorno action are hidden when the user's financial preferences for the logged
            // company deny them. The registrar-online, e-mail and remessa items have no such
            // check.
            if (!IsPostBack)
            {
                var usuarioLogado = PageUtils.GetUsuarioLogado(Page);

                if (!PreferenciaUsuarioFinanceiroBusiness.IsBoletoImprimir(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
                    Master.MenuImprimir.Visible = false;

                if (!PreferenciaUsuarioFinanceiroBusiness.IsBoletoRemessa(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
                    menuMarcarRemessa.Visible = false;

                if (!PreferenciaUsuarioFinanceiroBusiness.IsBoletoRetorno(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
                    menuRetorno.Visible = false;
            }
        }

        /// <summary>
        /// Registers the selected slips at the online boleto service, each saved on its own as
        /// soon as the service returns its nosso número, barcode, line and Pix data. A slip whose
        /// cedente does not issue online, or one already registered, stops the run with its number.
        /// </summary>
        private void MenuRegistrarOnline_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var selectedRows = Master.GridConsulta.GridPanel.RowSelecionModel;

                if (selectedRows.SelectedRows.Count == 0)
                {
                    throw new Exception("É necessário selecionar pelo menos uma linha do grid!");
                }

                // The company CNPJ, fine rate and daily interest rate are read once before the
                // loop and passed unchanged for every selected slip.
                EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);
                string cnpj = EmpresaBusiness.GetCnpj((double)empresa.Id);
                decimal multa = PreferenciaEmpresaFinanceiroBusiness.GetTaxaMulta(empresa);
                decimal juros = PreferenciaEmpresaFinanceiroBusiness.GetTaxaJurosDiaria(empresa);

                foreach (var row in selectedRows.SelectedRows)
                {
                    var boleto = new BoletoParcelaReceberVO();
                    // Each row's RecordID becomes the key criteria for BoletoParcelaReceberVO. The
                    // slip is loaded with the fields in
                    // ContaReceberBoletoBusiness.BoletoExpressionList. The cedente is then filled
                    // on its own so that its online check and API identifiers are available.
                    boleto = EntityUtils.GetEntityByCriteria(boleto, ContaReceberBoletoBusiness.BoletoExpressionList, DetachedCriteria.NewFromKeys(boleto, row.RecordID));

                    var parcela = boleto.DocumentoParcelaReceber;
                    var cedente = EntityUtils.FillEntity(boleto.Cedente);

                    // Both checks throw before anything is sent for this row. Slips earlier in the
                    // selection are already saved, though, and the ReloadGrid call after the loop
                    // is skipped, so the grid keeps showing their old values until it is
                    // refreshed.
                    if (!CedenteBusiness.IsBoletoOnline(cedente))
                        throw new Exception(string.Format("O cedente do boleto {0} não emite boleto online.", parcela.NumeroDocumento));

                    if (!StringUtils.IsEmpty(boleto.IdeBoleto))
                        throw new Exception(string.Format("O boleto {0} já foi registrado.", parcela.NumeroDocumento));

                    // Address parts use null-conditional access, so a client without an address,
                    // bairro or municipality sends nulls for those fields instead of failing. The
                    // argument after Referencia and the two before multa are null for every slip,
                    // and the amount sent is the parcel's ValorRestante.
                    var cliente = parcela.DocumentoContratoReceber.Cliente;
                    var endereco = cliente.Endereco;

                    // The async registration goes through TaskUtils.Run and its result is used
                    // directly, so slips are registered one after another. Any failure from the
                    // service ends the loop through the outer catch.
                    var resultado = TaskUtils.Run(async () => await VeltatecApiBoletoHelper.RegistrarBoleto(cnpj, cedente.IdeClientBoletoApi, cedente.IdeCarteiraBoletoApi,
                        parcela.Referencia, null, parcela.NumeroDocumento, parcela.DataVencimento, parcela.ValorRestante,
                        cliente.Pessoa.CpfCnpj, cliente.Pessoa.NomeRazao, endereco?.Cep, endereco?.Descricao, endereco?.Numero, endereco?.Complemento,
                        endereco?.Bairro?.Nome, endereco?.Municipio?.Nome, endereco?.Municipio?.Sigla, null, null, multa, juros));

                    // The service's line is stored twice: LinhaDigitavel gets it after
                    // StringUtils.OnlyNumericChars, and LinhaDigitavelFormatada gets it as
                    // returned. The returned nosso número fills both the plain and the formatted
                    // field unchanged.
                    boleto.TipoEmissao = TipoEmissaoBoleto.Online;
                    boleto.IdeBoleto = resultado.IdeBoleto;
                    boleto.NossoNumero = resultado.NossoNumero;
                    boleto.NossoNumeroFormatado = resultado.NossoNumero;
                    boleto.CodigoBarra = resultado.CodigoBarras;
                    boleto.LinhaDigitavel = StringUtils.OnlyNumericChars(resultado.LinhaDigitavel);
                    boleto.LinhaDigitavelFormatada = resultado.LinhaDigitavel;
                    boleto.CopiaCola = resultado.CopiaCola;

                    // Only the eight listed properties are written, in a single operation per
                    // slip, so the other boleto columns stay as loaded.
                    EntityUtils.SaveSingleOperation(boleto, () => boleto.TipoEmissao, () => boleto.IdeBoleto, () => boleto.NossoNumero, () => boleto.NossoNumeroFormatado,
                        () => boleto.CodigoBarra, () => boleto.LinhaDigitavel, () => boleto.LinhaDigitavelFormatada, () => boleto.CopiaCola);
                }

                // Reached only when every selected slip was registered and saved.
                Master.GridConsulta.ReloadGrid();
            }
            catch (Exception ex)
            {
                // Any failure, including the validation messages above, is shown as an application
                // error with only its message.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Flips the remessa-scheduled flag of every selected slip in a single UPDATE. Each row's
        /// stored value is negated, so a mixed selection swaps each row on its own rather than
        /// setting them all alike. For example, rows with flags true and false become false and
        /// true.
        /// </summary>
        private void MenuMarcarRemessa_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var selectedRows = Master.GridConsulta.GridPanel.RowSelecionModel;

                if (selectedRows.SelectedRows.Count == 0)
                {
                    throw new Exception("É necessário selecionar pelo menos uma linha do grid!");
                }

                // Each RecordID goes through StringUtils.OnlyNumericChars and is parsed as a
                // number. The parsed values become the constants of the IN list in the WHERE
                // clause.
                var parcelasReceberID = selectedRows.SelectedRows.Select(row =>
                    StringUtils.OnlyNumericChars(row.RecordID).ToDouble()).ToList();

                var boletoParcela = new BoletoParcelaReceberVW();

                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        // The instance only supplies the table name and the field expressions for
                        // the query builder. The value assigned here is not what gets written,
                        // because the SET clause uses the negation of the stored column.
                        boletoParcela.IsEnviadoRemessa = false;

                        // The statement sets IsEnviadoRemessa to its own negation where the
                        // DocumentoParcelaReceber id is in the selected list. Rows are matched by
                        // parcel id, and the SQL text comes from the entity manager's own SQL
                        // builder.
                        var query = DBQuery.Update(boletoParcela.TableAttribute.Name)
                            .Set(DBField.Field(() => boletoParcela.IsEnviadoRemessa),
                                DBComparison.Negation(DBField.Field(() => boletoParcela.IsEnviadoRemessa)))
                            .Where(DBComparison.In(DBField.Field(() => boletoParcela.DocumentoParcelaReceber.Id, boletoParcela),
                                parcelasReceberID.Select(x => DBConst.Int32(x)).ToArray()));
                        var sql = query.ToSQLString(em.DatabaseSqlBuilder());

                        em.ExecuteStatement(sql);
                        em.CommitTransaction();
                    }
                    catch
                    {
                        // On any error the transaction is rolled back and the exception rethrown
                        // to the outer catch. No row is flipped in that case, and the grid is not
                        // reloaded.
                        em.RollbackTransaction();
                        throw;
                    }
                }

                Master.GridConsulta.ReloadGrid();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Runs inside the master's cancellation using its entity manager, so these writes share
        /// that unit of work. The slip is found by the parcel's primary key, loading only the
        /// parcel id. It is then flagged with IsRemessaBaixa, the current user and the current
        /// time, and IsRemessaAlteracao is cleared.
        /// </summary>
        private void Boleto_OnCancelarParcela(Veltatec.Data.Framework.Manager.IEntityManager em, DocumentoParcelaReceberVO documentoParcela)
        {
            var boletoParcela = new BoletoParcelaReceberVO();

            boletoParcela = EntityUtils.GetEntityByCriteria(em, boletoParcela,
                ExpressionList.New(new Expression<Func<object>>[]
                {
                () => boletoParcela.DocumentoParcelaReceber.Id,
                }), DetachedCriteria.NewFromKeys(boletoParcela, documentoParcela.PrimaryKey));

            boletoParcela.UsuarioUltimaBaixa = PageUtils.GetUsuarioLogado(Page);
            boletoParcela.IsRemessaBaixa = true;
            boletoParcela.DataUltimaBaixa = DateTime.Now;
            boletoParcela.IsRemessaAlteracao = false;

            // Saves only these four fields and leaves the rest of the slip as stored.
            em.Save(boletoParcela, () => boletoParcela.UsuarioUltimaBaixa, () => boletoParcela.IsRemessaBaixa,
                () => boletoParcela.DataUltimaBaixa, () => boletoParcela.IsRemessaAlteracao);
        }

        private void MenuRetorno_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var url = ControlUtils.ResolveUrl(Page, "~/Operacoes/Financeiro/ContasReceber/Boleto/FrmRetornos.aspx");
                // Opens the retorno page in a new tab of the parent window, addressed through the
                // validated TabId.
                ControlUtils.Call(ControlUtils.AddTab("parent." + TabId, "Retorno de Boletos", "Retorno de Boletos", url));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void MenuRemessa_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var url = ControlUtils.ResolveUrl(Page, "~/Operacoes/Financeiro/ContasReceber/Boleto/FrmRemessas.aspx");
                // Opens the remessa page the same way as the retorno action, in a new tab under
                // "parent." plus TabId.
                ControlUtils.Call(ControlUtils.AddTab("parent." + TabId, "Remessa de Boletos", "Remessa de Boletos", url));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Prepares the e-mail dialog for the selected slips but sends nothing. Every row must
        /// belong to the same client person and be in the open situation. The message template
        /// comes from the first selected slip.
        /// </summary>
        private void MenuEnviarEmail_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                if (Master.GridConsulta.GetSelectedCount < 1)
                {
                    throw new Exception("É necessário selecionar pelo menos uma linha do grid.");
                }

                BoletoParcelaReceberVO boletoParcelaPrincipal = null;
                // The open situation is looked up once and compared by id with each slip's parcel
                // situation.
                var situacao = DocumentoSituacaoBusiness.GetDocumentoSituacao(DocumentoSituacaoEnum.Aberto);
                var selectedParcelas = new List<BoletoParcelaReceberVW>();

                foreach (var row in Master.GridConsulta.GridPanel.RowSelecionModel.SelectedRows)
                {
                    var boletoParcelaReceber = new BoletoParcelaReceberVW();

                    boletoParcelaReceber = EntityUtils.GetEntityByCriteria(boletoParcelaReceber, 
                        ExpressionList.New(new Expression<Func<object>>[]
                        {
                            () => boletoParcelaReceber.DocumentoParcelaReceber.Situacao.Id,
                            () => boletoParcelaReceber.DocumentoParcelaReceber.Id,
                            () => boletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.Id,
                            () => boletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id
                        }),
                        DetachedCriteria.NewFromKeys(boletoParcelaReceber, row.RecordID));

                    // The first row loaded becomes the principal slip. Every later row is compared
                    // with the principal's client person id, and the first mismatch stops the
                    // whole action with a message.
                    if (boletoParcelaPrincipal == null)
                    {
                        boletoParcelaPrincipal = boletoParcelaReceber;
                    }
                    else
                    {
                        if (boletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.Id !=
                            boletoParcelaPrincipal.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.Id)
                        {
                            throw new Exception("Selecione Boletos apenas do mesmo cliente.");
                        }
                    }

                    // The situation check runs after the client check for the same row, so a row
                    // that fails both reports the client mismatch.
                    if (boletoParcelaReceber.DocumentoParcelaReceber.Situacao.Id != situacao.Id)
                    {
                        throw new Exception("Todos os boletos devem estar em aberto.");
                    }

                    selectedParcelas.Add(boletoParcelaReceber);
                }

                // Sender, recipients, subject and body come from the MailMessage built for the
                // principal slip. The body's HTML line breaks become newlines for the dialog, and
                // the principal's primary key and this page's MenuId identify the operation.
                var message = ContaReceberBoletoBusiness.GetBoletoMailMessageUc(boletoParcelaPrincipal);
                var emailOperacaoArgs = new EmailOperacaoArgs();
                emailOperacaoArgs.From = message.From.ToString();
                emailOperacaoArgs.To = message.To;
                emailOperacaoArgs.Subject = message.Subject;
                emailOperacaoArgs.Corpo = message.Body.Replace("<br />", "\n");
                emailOperacaoArgs.Funcao = MenuId.ToInteger();
                emailOperacaoArgs.PrimaryKey = boletoParcelaPrincipal.PrimaryKey;

                UcEmailOperacao.Show(emailOperacaoArgs, false);
            }
            catch (Exception ex)
            {
                // Errors here go through ShowMessageBox with the whole exception, unlike the other
                // actions, which show only ex.Message as an application error.
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Called by the dialog when the e-mail flow finishes. It only hides the dialog.
        /// </summary>
        private void UcEmailOperacao_EmailFinalizado()
        {
            UcEmailOperacao.Hide();
        }

        /// <summary>
        /// Called by the dialog while it builds the message, on a later request than the menu
        /// click, so it reads the grid selection again. It repeats the same-client check but not
        /// the open-situation check. It then passes the application's physical root, from
        /// Server.MapPath("~"), and every selected slip to AnexarEmailsBoleto to add attachments to
        /// mailMessage.
        /// </summary>
        private void UcEmailOperacao_AdicionarAnexo(MailMessage mailMessage)
        {
            // An empty selection throws here. This method has no catch of its own, so the
            // exception goes back to the dialog that called it.
            if (Master.GridConsulta.GetSelectedCount < 1)
            {
                throw new Exception("É necessário selecionar pelo menos uma linha do grid.");
            }

            BoletoParcelaReceberVO boletoParcelaPrincipal = null;
            var selectedParcelas = new List<BoletoParcelaReceberVW>();

            foreach (var row in Master.GridConsulta.GridPanel.RowSelecionModel.SelectedRows)
            {
                var boletoParcelaReceber = new BoletoParcelaReceberVW();

                boletoParcelaReceber = EntityUtils.GetEntityByCriteria(boletoParcelaReceber,
                    ExpressionList.New(new Expression<Func<object>>[]
                    {
                        () => boletoParcelaReceber.DocumentoParcelaReceber.Id,
                        () => boletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.Id
                    }),
                    DetachedCriteria.NewFromKeys(boletoParcelaReceber, row.RecordID));

                if (boletoParcelaPrincipal == null)
                {
                    boletoParcelaPrincipal = boletoParcelaReceber;
                }
                else
                {
                    if (boletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.Id !=
                        boletoParcelaPrincipal.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.Id)
                    {
                        throw new Exception("Selecione Boletos apenas do mesmo cliente.");
                    }
                }

                selectedParcelas.Add(boletoParcelaReceber);
            }

            ContaReceberBoletoBusiness.AnexarEmailsBoleto(Server.MapPath("~"), selectedParcelas, mailMessage);
        }

        /// <summary>
        /// Master events are subscribed on every load, because event handlers do not carry over
        /// between requests. PrepareGrid and PrepareGridFilters cast the entity instance set here
        /// back to BoletoParcelaReceberVW.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                Master.EntityInstance = new BoletoParcelaReceberVW();

                Master.PrepareGrid += PrepareGrid;
                Master.FillDataComplete += FillDataComplete;
                Master.PrepareGridFilters += PrepareGridFilters;
                Master.SetQueryStringDocTipo += SetQueryStringDocTipo;

                // TabId is kept only when it matches the member-path pattern, otherwise it is
                // null. For example, "tabPanel.tab1" passes, while "tab 1" or "a(b)" does not.
                var tabId = Request.QueryString["TabId"];
                TabId = IsJavaScriptMemberPath(tabId) ? tabId : null;

                if (!IsPostBack)
                {
                    // Labels for the other document totals that FillDataComplete writes to
                    // Documento1, Documento2 and Documento3 (duplicatas, cheques and cards, in
                    // that order).
                    Master.Documento1Label = "Duplicata";
                    Master.Documento2Label = "Cheque";
                    Master.Documento3Label = "Cartão";
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private string SetQueryStringDocTipo(string url)
        {
            // Fills the {0} placeholder of the master's URL with 2. For example,
            // "Page.aspx?tipo={0}" becomes "Page.aspx?tipo=2". A placeholder index above 0 in the
            // URL would make String.Format throw.
            return String.Format(url, 2);
        }

        private static bool IsJavaScriptMemberPath(string value)
        {
            // Each segment must start with a letter, underscore or dollar sign and continue with
            // word characters or dollar signs, and segments are joined by single dots. Null, empty
            // values, leading or trailing dots and doubled dots are rejected.
            return value != null && Regex.IsMatch(value, @"^[A-Za-z_$][\w$]*(\.[A-Za-z_$][\w$]*)*$");
        }

        /// <summary>
        /// Called by the master with the grid's criteria, so every total follows the current
        /// filters. One entity manager serves all the queries, and the boleto sums are written to
        /// the labels rounded to two places.
        /// </summary>
        private void FillDataComplete(DetachedCriteria criteria)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                var totalVencidas = ContaReceberBoletoBusiness.GetTotalVencidas(em, criteria);
                var totalAVencer = ContaReceberBoletoBusiness.GetTotalAVencer(em, criteria);
                var totalVenceHoje = ContaReceberBoletoBusiness.GetTotalVenceHoje(em, criteria);
                var totalJuros = ContaReceberBoletoBusiness.GetTotalJuros(em, criteria);
                var totalMulta = ContaReceberBoletoBusiness.GetTotalMulta(em, criteria);
                var total = ContaReceberBoletoBusiness.GetTotal(em, criteria);
                var totalRecebido = ContaReceberBoletoBusiness.GetTotalRecebido(em, criteria);
                var totalMultaCobranca = ContaReceberBoletoBusiness.GetTotalMulta(em, criteria);

                Master.lblVencidas.SetTextValue(MathUtils.RoundD(totalVencidas, 2));
                Master.lblVencer.SetTextValue(MathUtils.RoundD(totalAVencer, 2));
                Master.lblVenceHoje.SetTextValue(MathUtils.RoundD(totalVenceHoje, 2));
                Master.lblJuros.SetTextValue(MathUtils.RoundD(totalJuros, 2));
                Master.lblMulta.SetTextValue(MathUtils.RoundD(totalMulta, 2));
                Master.lblEmitidas.SetTextValue(MathUtils.RoundD(total, 2));
                Master.lblRecebido.SetTextValue(MathUtils.RoundD(totalRecebido, 2));

                // TotalMulta comes from a second GetTotalMulta call with the same criteria,
                // rounded the same way as the label value.
                Master.TotalMulta = MathUtils.RoundD(totalMultaCobranca, 2);

                // The open total adds the master's three due-date totals, juros and multa, then
                // rounds. For example, 100 overdue, 50 still to fall due, 25 due today, 3.456
                // juros and 2 multa give 180.456, stored as 180.46 in both TotalComJuros and
                // TotalEmAberto.
                var totalBase = Master.TotalVencidas + Master.TotalVencer + Master.TotalVenceHoje;
                Master.TotalComJuros = MathUtils.RoundD(totalBase + Master.TotalJuros + Master.TotalMulta, 2);
                Master.TotalEmAberto = Master.TotalComJuros;

                // The duplicata, cheque and card totals each add overdue, to-fall-due, due-today,
                // juros and multa, then round to two places. Any exception in this block is
                // discarded: totals assigned before the failure keep their new values, and the
                // later ones keep whatever they held.
                try
                {
                    var totalVencidasDuplicata = ContaReceberDuplicataBusiness.GetTotalVencidas(em, criteria);
                    var totalAVencerDuplicata = ContaReceberDuplicataBusiness.GetTotalAVencer(em, criteria);
                    var totalVenceHojeDuplicata = ContaReceberDuplicataBusiness.GetTotalVenceHoje(em, criteria);
                    var totalJurosDuplicata = ContaReceberDuplicataBusiness.GetTotalJuros(em, criteria);
                    var totalMultaDuplicata = ContaReceberDuplicataBusiness.GetTotalMulta(em, criteria);

                    var _totalDuplicata = totalVencidasDuplicata + totalAVencerDuplicata + 
                        totalVenceHojeDuplicata + totalJurosDuplicata + totalMultaDuplicata;

                    Master.Documento1 = MathUtils.RoundD(_totalDuplicata, 2);

                    var totalVencidasCheque = ContaReceberChequeBusiness.GetTotalVencidas(em, criteria);
                    var totalAVencerCheque = ContaReceberChequeBusiness.GetTotalAVencer(em, criteria);
                    var totalVenceHojeCheque = ContaReceberChequeBusiness.GetTotalVenceHoje(em, criteria);
                    var totalJurosCheque = ContaReceberChequeBusiness.GetTotalJuros(em, criteria);
                    var totalMultaCheque = ContaReceberChequeBusiness.GetTotalMulta(em, criteria);

                    var _totalCheque = totalVencidasCheque + totalAVencerCheque + totalVenceHojeCheque + 
                        totalJurosCheque + totalMultaCheque;

                    Master.Documento2 = MathUtils.RoundD(_totalCheque, 2);

                    var totalVencidasCartao = ContaReceberCartaoBusiness.GetTotalVencidas(em, criteria);
                    var totalAVencerCartao = ContaReceberCartaoBusiness.GetTotalAVencer(em, criteria);
                    var totalVenceHojeCartao = ContaReceberCartaoBusiness.GetTotalVenceHoje(em, criteria);
                    // The card juros and multa sums take only the criteria, not the shared entity
                    // manager.
                    var totalJurosCartao = ContaReceberCartaoBusiness.GetTotalJuros(criteria);
                    var totalMultaCartao = ContaReceberCartaoBusiness.GetTotalMulta(criteria);

                    var _totalCartao = totalVencidasCartao + totalAVencerCartao + totalVenceHojeCartao + 
                        totalJurosCartao + totalMultaCartao;

                    Master.Documento3 = MathUtils.RoundD(_totalCartao, 2);
                }
                catch
                {
                }
            }
        }

        private void PrepareGridFilters()
        {
            var entityInstance = (BoletoParcelaReceberVW)Master.EntityInstance;

            var usuario = PageUtils.GetUsuarioLogado(Page);
            // The user's client-filter preference is read on each call, per logged company, and
            // passed as the Cliente filter's last argument.
            var USUARIO_FILTRO_CLIENTE_OBRIGATORIO = PreferenciaUsuarioFinanceiroBusiness.IsFiltroClienteObrigatorio(PageUtils.GetEmpresaLogada(Page), usuario);

            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.Id,
                "Código");

            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa, 
                "Empresa", false, null, "Empresa", false, null, true);
            // The situação filter uses the master's FILTER_SITUACAO key with IsConsiderOnFilterAll
            // set. The vencimento filter further down uses FILTER_VENCIMENTO in the same argument
            // position.
            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.Situacao, 
                "Situação", false, null, Master.FILTER_SITUACAO, false, new FilterConfig 
                { IsConsiderOnFilterAll = true });
            Master.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.Convenio, "Convênio");
            Master.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.Cedente, "Cedente");

            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.
                DocumentoContratoReceber.Cliente, "Cliente", true, null, "Cliente", USUARIO_FILTRO_CLIENTE_OBRIGATORIO);
            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao,
                "Nome/Razão", true);
            Master.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Regiao, 
                "Região");
            Master.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Rota, 
                "Rota");
            Master.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.DocumentoParcelaReceber.Portador, 
                "Portador");

            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.Venda.Id, "Venda");
            Master.GridConsulta.GridPanel.AddFilterExtra(() => entityInstance.Venda.Atendimento.Comprador, "Comprador");

            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Id,
                "Contrato");
            
            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.NumeroDocumento, 
                "Nr. Doc.");
            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.NossoNumero, "Nosso Nr.");

            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.IsEnviadoRemessa, "Agendado p/ Rem?");

            // The date filters use OperatorEnum.Between, so each one takes a start and an end.
            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DataVencimento,
                OperatorEnum.Between, "Vencimento", false, null, Master.FILTER_VENCIMENTO, false);
            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DataEmissao,
                OperatorEnum.Between, "Emissão");
            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DataRecebimento,
                OperatorEnum.Between, "Recebimento");
            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DocumentoParcelaReceber.DataCancelamento,
                OperatorEnum.Between, "Cancelamento");
            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DataRemessaInclusao,
                OperatorEnum.Between, "Data Remessa");
            Master.GridConsulta.GridPanel.AddFilter(() => entityInstance.DataUltimaAlteracao,
                OperatorEnum.Between, "Data Alteração");
            // Called last, after every filter has been registered.
            EmpresaUtils.ControleGridUsuarioPorEmpresa(Master.GridConsulta.GridPanel);
        }

        private void PrepareGrid(ConsultaEventArgs args)
        {
            var entityInstance = (BoletoParcelaReceberVW)Master.EntityInstance;

            // Rows are ordered by due date and rendered in the browser. GetGridDataFn is a
            // JavaScript arrow function built around this grid's ClientID that calls
            // getGridDataContasReceber, and RestUrl names the API endpoint passed with it.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.DocumentoParcelaReceber.DataVencimento);
            args.GridPanel.SearchConfig.Title = "Contas à Receber - Boletos";
            args.GridPanel.SearchConfig.UseClientSideRenderer = true;
            args.GridPanel.SearchConfig.GetGridDataFn = $"((options) => getGridDataContasReceber({args.GridPanel.ClientID}, options))";
            args.GridPanel.SearchConfig.RestUrl = "/api/ContasReceber/GetBoletosGridData";

            // The attachment column shows a camera icon through a conditional renderer. Like the
            // situation icon column after it, it has no header and a fixed width of 25.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaReceber.PrimeiroAnexo,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "",
                    Fixed = true,
                    Width = 25,
                    Renderer = new ConditionalJavascriptRenderer(
                        ImageJavaScriptRenderer.GetInstance("css-class-icon-Camera")),
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaReceber.Situacao.Id,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "",
                    Fixed = true,
                    Width = 25,
                    Renderer = new CustomFnJavaScriptRenderer("situacaoRenderer"),
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaReceber.Situacao.Descricao,
                new ColumnMetaData
                {
                    Sortable = true,
                    Width = 100,
                    Header = "Situação",
                    Renderer = new TextRenderer(),
                });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Empresa.Id,
                new ColumnMetaData
                {
                    Alignment = Alignment.Center,
                    Header = "Empresa",
                    Width = 100,
                    Renderer = new IntegerRenderer(),
                });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id,
                new ColumnMetaData
                {
                    Alignment = Alignment.Center,
                    Width = 100,
                    Header = "Cliente",
                    Renderer = new IntegerRenderer(),
                });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao,
                new ColumnMetaData
                {
                    Width = 300,
                    Alignment = Alignment.Left,
                    Header = "Nome",
                });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NossoNumero,
                new ColumnMetaData
                {
                    Header = "Nosso Nr.",
                    Width = 150,
                    Alignment = Alignment.Center,
                });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaReceber.NumeroDocumento,
                new ColumnMetaData
                {
                    Header = "Nr. Doc.",
                    Width = 130,
                    Alignment = Alignment.Center,
                });
            // Columns added with AddColumnExtra (referência, comprador, desconto, acréscimos,
            // portador and linha digitável) are registered apart from the regular AddColumn ones.
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaReceber.Referencia,
                    new ColumnMetaData
                    {
                        Alignment = Alignment.Left,
                        Header = "Referência",
                        Width = 150,
                        Renderer = new TextRenderer(),
                    });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Venda.Id,
                new ColumnMetaData
                {
                    Header = "Venda",
                    Sortable = false,
                    Width = 60,
                    Renderer = new IntegerRenderer(),
                    Alignment = Alignment.Center,
                });
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.Venda.Atendimento.Comprador,
              new ColumnMetaData
              {
                  Sortable = false,
                  Header = "Comprador",
                  Width = 150,
              });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Id,
                new ColumnMetaData
                {
                    Header = "Contrato",
                    Width = 100,
                    Renderer = new IntegerRenderer(),
                    Alignment = Alignment.Center,
                });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaReceber.Parcela,
                new ColumnMetaData
                {
                    Header = "Parcela",
                    Width = 100,
                    Renderer = new IntegerRenderer(),
                    Alignment = Alignment.Center,
                });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.QuantidadeParcelas,
                new ColumnMetaData
                {
                    Header = "Qtd",
                    Width = 60,
                    Renderer = new IntegerRenderer(),
                    Alignment = Alignment.Center,
                });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaReceber.DataEmissao,
                new ColumnMetaData
                {
                    Header = "Emissão",
                    Width = 100,
                    Renderer = new DateRenderer(),
                    Alignment = Alignment.Center,
                });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaReceber.DataVencimento,
                new ColumnMetaData
                {
                    Header = "Vencimento",
                    Width = 100,
                    Renderer = new DateRenderer(),
                    Alignment = Alignment.Center,
                });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaReceber.DataRecebimento,
                new ColumnMetaData
                {
                    Header = "Recebimento",
                    Width = 100,
                    Renderer = new DateRenderer(),
                    Alignment = Alignment.Center,
                });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaReceber.ValorCapitalTotal,
                new ColumnMetaData
                {
                    Header = "Valor",
                    Width = 100,
                    Renderer = new DoubleRenderer(),
                    Alignment = Alignment.Center,
                });
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaReceber.ValorTotalDesconto,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "Desconto",
                    Width = 100,
                });
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaReceber.AcrescimosTotais,
                new ColumnMetaData
                {
                    Sortable = false,
                    Header = "Acréscimos Totais",
                    Width = 100,
                });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaReceber.ValorLiquidado,
                new ColumnMetaData
                {
                    Header = "Recebido",
                    Width = 130,
                    Renderer = new DoubleRenderer(),
                    Alignment = Alignment.Center,
                });
            // The flag column draws the remessa icon through a conditional renderer whose
            // condition is the client function isEnviadoRemessaConditional.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsEnviadoRemessa,
                new ColumnMetaData
                {
                    Sortable = true,
                    Header = "Agen.",
                    Fixed = true,
                    Width = 40,
                    Renderer = new ConditionalJavascriptRenderer(
                        ImageJavaScriptRenderer.GetInstance("css-class-btn-Remessa"))
                    {
                        ConditionRendererFn = "isEnviadoRemessaConditional"
                    },
                });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataRemessaInclusao,
                new ColumnMetaData
                {
                    Header = "Data Rem.",
                    Width = 100,
                    Renderer = new DateRenderer(),
                    Alignment = Alignment.Center,
                });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataUltimaAlteracao,
                new ColumnMetaData
                {
                    Header = "Data Alt.",
                    Width = 100,
                    Renderer = new DateRenderer(),
                    Alignment = Alignment.Center,
                });
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.DocumentoParcelaReceber.Portador.Descricao,
               new ColumnMetaData
               {
                   Sortable = true,
                   Header = "Portador",
                   Width = 150,
               });
            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => entityInstance.LinhaDigitavel,
               new ColumnMetaData
               {
                   Header = "Linha Digitável",
                   Width = 300,
               });

            // These fields are loaded with each row without needing a visible column.
            // IsEnviadoRemessa and Situacao.Id also have columns above.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.DocumentoParcelaReceber.OperacaoGeradora.Id);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.IsEnviadoRemessa);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.DocumentoParcelaReceber.Situacao.Id);
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.DocumentoParcelaReceber.Situacao.Liquidado);
        }

        /// <summary>
        /// Builds a one-line label from the document number, the nosso número and the parcel value
        /// formatted by FormatCurrency with two decimals, giving for example "[Nr. Doc: 123 - Nosso
        /// Número 456 - Valor ...]". A slip without a loaded DocumentoParcelaReceber throws a
        /// NullReferenceException.
        /// </summary>
        internal static string GetDescricaoBoleto(BoletoParcelaReceberVW pBoletoParcelaReceber)
        {
            return $"[Nr. Doc: {pBoletoParcelaReceber.DocumentoParcelaReceber.NumeroDocumento} - Nosso Número {pBoletoParcelaReceber.NossoNumero} - Valor {FormaterUtils.FormatCurrency(pBoletoParcelaReceber.DocumentoParcelaReceber.Valor, 2)}]";
        }

        #endregion

        /// <summary>
        /// Hides the base Master with a cast to WMContaReceberConsulta, so every Master member used
        /// here resolves on that type. Under a different master page the cast throws
        /// InvalidCastException.
        /// </summary>
        public new Web.Operacoes.Financeiro.ContasReceber.Master.Pages.WMContaReceberConsulta Master => (WMContaReceberConsulta)base.Master;
    }
}
