/*
 * Lets a supervisor review a Conferência Cega record linked to a NotaFiscalFornecedor and mark it
 * accepted or rejected. Page_Load copies an encrypted key from the query string into a hidden
 * field, binds the header fields, and wires two grids and both action buttons. On the first
 * request it calls LoadNotaFiscal to fill the form. The grid filter handlers and btnAcao_Click
 * each fill the NotaFiscalFornecedorConferenciaCega property from that hidden key, so the hidden
 * key is what carries state across requests. btnAcao_Click requires a confirmed record, stamps who
 * supervised it and when, and saves inside a transaction.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq.Expressions;
using System.Text;
using System.Web.UI;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorConferenciaCegaSupervisao : WPGenerica
    {
        #region Propriedades

        /// <summary>
        /// Holds the decrypted value of the TabId query parameter; Page_Load sets it only when that
        /// parameter is present, otherwise it stays null.
        /// </summary>
        protected string TabId { get; set; }

        /// <summary>
        /// Record under supervision, shared by the handlers of one request. LoadNotaFiscal, the
        /// grid filter handlers and btnAcao_Click fill it from the encrypted key in
        /// hiddenNotaFornecedorConferenciaPrimaryKey. The grid handlers do so only while it is
        /// still null, so the first load in a request is the one that is kept.
        /// </summary>
        protected NotaFiscalFornecedorConferenciaCegaVO NotaFiscalFornecedorConferenciaCega { get; set; }

        #endregion

        #region Métodos

        /// <summary>
        /// Server handler shared by btnAceitar and btnRejeitar; the Origem extra parameter added in
        /// Page_Load tells which button fired. The outer catch shows any error from any step as a
        /// message box, and nothing propagates past it.
        /// </summary>
        private void btnAcao_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // A request without Origem is refused before any database context or transaction
                // is opened.
                if (e.ExtraParams["Origem"] == null)
                {
                    throw new Exception("Ação Inválida.");
                }

                using (IEntityManager context =
                    EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    // This inner try pairs with the transaction. Any exception after
                    // BeginTransaction, including the validation throw below, rolls back and is
                    // rethrown to the outer catch for display.
                    try
                    {
                        context.BeginTransaction();

                        // The hidden field holds the key encrypted; FormatString and IsEmpty check
                        // that a key is present before Decrypt is attempted.
                        if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaFornecedorConferenciaPrimaryKey.StatelessValue)))
                        {
                            NotaFiscalFornecedorConferenciaCega = new NotaFiscalFornecedorConferenciaCegaVO();
                            // Called with only the entity and the decrypted key, without the field
                            // list the grid handlers and LoadNotaFiscal pass; IsConfirmada is read
                            // from the result just below.
                            NotaFiscalFornecedorConferenciaCega = EntityUtils.FillEntity<NotaFiscalFornecedorConferenciaCegaVO>(NotaFiscalFornecedorConferenciaCega,
                                EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaFornecedorConferenciaPrimaryKey.StatelessValue)));

                            // Supervision is allowed only after the record was confirmed; this
                            // throw rolls back the transaction before anything is saved and shows
                            // this text to the user.
                            if (!NotaFiscalFornecedorConferenciaCega.IsConfirmada)
                            {
                                throw new Exception("Conferência Cega ainda não confirmada.");
                            }

                            NotaFiscalFornecedorConferenciaCega.MakeLoaded();

                            // Supervision stamp: the logged-in user, server-local time from
                            // DateTime.Now and IsSupervisionada are set whichever button was
                            // pressed.
                            NotaFiscalFornecedorConferenciaCega.UsuarioSupervisao = PageUtils.GetUsuarioLogado(this.Page);
                            NotaFiscalFornecedorConferenciaCega.DataSupervisao = DateTime.Now;
                            NotaFiscalFornecedorConferenciaCega.IsSupervisionada = true;

                            // Only the two exact strings set in Page_Load change IsAceita. Any
                            // other non-null Origem still marks the record supervised but keeps
                            // the IsAceita value it was loaded with.
                            if (e.ExtraParams["Origem"] == "Aceitar")
                            {
                                NotaFiscalFornecedorConferenciaCega.IsAceita = true;
                            }

                            if (e.ExtraParams["Origem"] == "Rejeitar")
                            {
                                NotaFiscalFornecedorConferenciaCega.IsAceita = false;
                            }
                        }


                        // Save and commit come before the message and the close script, so the
                        // success message appears only after the transaction has committed.
                        context.Save(NotaFiscalFornecedorConferenciaCega);

                        context.CommitTransaction();

                        ControlUtils.ShowMessageBox("Conferência Cega Supervisionada.");

                        // Runs the same script that btnVoltar's client handler uses, built by
                        // GetDestroyParentControl with an empty argument.
                        ControlUtils.Call(ControlUtils.GetDestroyParentControl(string.Empty));
                    }
                    catch
                    {
                        // Rollback runs before the rethrow, so the transaction is undone before
                        // the using block disposes the context.
                        context.RollbackTransaction();

                        throw;
                    }
                }
            }
            catch (Exception exc)
            {
                // Shows the exception text to the user, including the invalid-action and
                // not-confirmed messages; nothing is rethrown.
                ControlUtils.ShowMessageBox(exc);
            }
        }

        /// <summary>
        /// Filter handler for the grid of counted items, wired to PrepareGridFilters in Page_Load.
        /// It keeps only items whose parent record matches the loaded invoice's Empresa, Pessoa and
        /// Modelo ids, Serie and Numero, plus the Operacao id.
        /// </summary>
        private void gridConferenciaItems_PrepareGridFilters()
        {
            // This instance exists only so the lambdas below can name property paths for the
            // filters.
            NotaFiscalFornecedorConferenciaCegaItemVO nfFornecedorConferenciaVO = new NotaFiscalFornecedorConferenciaCegaItemVO();

            // Loads the record only if nothing earlier in this request did, fetching just the
            // listed ids and fields rather than the whole record; conferenciaVO only supplies the
            // paths for that list.
            if (NotaFiscalFornecedorConferenciaCega == null && !StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaFornecedorConferenciaPrimaryKey.StatelessValue)))
            {
                NotaFiscalFornecedorConferenciaCegaVO conferenciaVO = new NotaFiscalFornecedorConferenciaCegaVO();

                NotaFiscalFornecedorConferenciaCega = new NotaFiscalFornecedorConferenciaCegaVO();
                NotaFiscalFornecedorConferenciaCega = EntityUtils.FillEntity<NotaFiscalFornecedorConferenciaCegaVO>(NotaFiscalFornecedorConferenciaCega,
                    EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaFornecedorConferenciaPrimaryKey.StatelessValue)), new List<Expression<Func<object>>>()
                    {
                        () => conferenciaVO.NotaFiscalFornecedor.Empresa.Id,
                        () => conferenciaVO.NotaFiscalFornecedor.Pessoa.Id,
                        () => conferenciaVO.NotaFiscalFornecedor.Modelo.Id,
                        () => conferenciaVO.NotaFiscalFornecedor.Cfop.Id,
                        () => conferenciaVO.NotaFiscalFornecedor.Serie,
                        () => conferenciaVO.NotaFiscalFornecedor.Numero,
                        () => conferenciaVO.Operacao.Id,
                    });
            }

            // The filter values below read the property directly, so it must be loaded by now,
            // either earlier in this request or from the hidden key above. Example: a record whose
            // invoice has Serie 1 and Numero 500 lists only items whose parent invoice also has
            // Serie 1, Numero 500 and the same Empresa, Pessoa and Modelo ids.
            gridConferenciaItems.AddPreFilter(() => nfFornecedorConferenciaVO.NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Empresa.Id, NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Empresa.Id, true);
            gridConferenciaItems.AddPreFilter(() => nfFornecedorConferenciaVO.NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Pessoa.Id, NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Pessoa.Id, true);
            gridConferenciaItems.AddPreFilter(() => nfFornecedorConferenciaVO.NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Modelo.Id, NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Modelo.Id, true);
            gridConferenciaItems.AddPreFilter(() => nfFornecedorConferenciaVO.NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Serie, NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Serie, true);
            gridConferenciaItems.AddPreFilter(() => nfFornecedorConferenciaVO.NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Numero, NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Numero, true);
            // The extra Operacao.Id filter limits the rows to this record's own items when other
            // records share the same invoice fields; the invoice-items grid has no such filter.
            gridConferenciaItems.AddPreFilter(() => nfFornecedorConferenciaVO.NotaFiscalFornecedorConferenciaCega.Operacao.Id, NotaFiscalFornecedorConferenciaCega.Operacao.Id, true);
        }

        /// <summary>
        /// Grid definition for the counted items: bound to
        /// NotaFiscalFornecedorConferenciaCegaItemVO, loaded automatically, unpaged and ordered by
        /// Id.
        /// </summary>
        private void gridConferenciaItems_FrmLoad(ConsultaEventArgs args)
        {
            NotaFiscalFornecedorConferenciaCegaItemVO nfFornecedorConferenciaVO = new NotaFiscalFornecedorConferenciaCegaItemVO();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = nfFornecedorConferenciaVO;
            args.GridPanel.EntityType = nfFornecedorConferenciaVO.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => nfFornecedorConferenciaVO.Id);
            args.GridPanel.PagingToolbar.HideRefresh = false;

            // Column widths 10, 10, 15, 25, 10 and 10 add up to 80. Both quantity columns here use
            // IntegerRenderer, while the invoice-items grid shows its quantities with
            // DecimalFlexRenderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => nfFornecedorConferenciaVO.Id, new ColumnMetaData { Sortable = true, Header = "Código", Width = 10, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => nfFornecedorConferenciaVO.ProdutoEmbalagem.Produto.Id, new ColumnMetaData { Sortable = true, Header = "Ref.", Width = 10, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => nfFornecedorConferenciaVO.ProdutoEmbalagem.Ean, new ColumnMetaData { Sortable = true, Header = "Ean", Width = 15, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => nfFornecedorConferenciaVO.ProdutoEmbalagem.Produto.Descricao, new ColumnMetaData { Sortable = true, Header = "Descrição", Width = 25, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => nfFornecedorConferenciaVO.QuantidadeEsperada, new ColumnMetaData { Sortable = true, Header = "Qtde Esperada", Width = 10, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => nfFornecedorConferenciaVO.QuantidadeRegistrada, new ColumnMetaData { Sortable = true, Header = "Qtde Registrada", Width = 10, Renderer = new IntegerRenderer() });
        }

        /// <summary>
        /// Filter handler for the invoice-items grid. It uses the same lazy load of the record as
        /// the other grid, then filters the view rows by the five invoice identifiers only, so
        /// every item of the invoice shows whichever operation it belongs to.
        /// </summary>
        private void gridNotaFiscalItems_PrepareGridFilters()
        {
            // The view type NotaFiscalFornecedorItemConferenciaVW reaches NotaFiscalFornecedor
            // directly rather than through the record, so the filter paths below are one level
            // shorter.
            NotaFiscalFornecedorItemConferenciaVW nfItemConferenciaVO = new NotaFiscalFornecedorItemConferenciaVW();

            if (NotaFiscalFornecedorConferenciaCega == null && !StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaFornecedorConferenciaPrimaryKey.StatelessValue)))
            {
                NotaFiscalFornecedorConferenciaCegaVO conferenciaVO = new NotaFiscalFornecedorConferenciaCegaVO();

                NotaFiscalFornecedorConferenciaCega = new NotaFiscalFornecedorConferenciaCegaVO();
                NotaFiscalFornecedorConferenciaCega = EntityUtils.FillEntity<NotaFiscalFornecedorConferenciaCegaVO>(NotaFiscalFornecedorConferenciaCega,
                    EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaFornecedorConferenciaPrimaryKey.StatelessValue)), new List<Expression<Func<object>>>()
                    {
                        () => conferenciaVO.NotaFiscalFornecedor.Empresa.Id,
                        () => conferenciaVO.NotaFiscalFornecedor.Pessoa.Id,
                        () => conferenciaVO.NotaFiscalFornecedor.Modelo.Id,
                        () => conferenciaVO.NotaFiscalFornecedor.Cfop.Id,
                        () => conferenciaVO.NotaFiscalFornecedor.Serie,
                        () => conferenciaVO.NotaFiscalFornecedor.Numero,
                        () => conferenciaVO.Operacao.Id,
                    });
            }

            // As in the other filter handler, these reads need the property already loaded.
            gridNotaFiscalItems.AddPreFilter(() => nfItemConferenciaVO.NotaFiscalFornecedor.Empresa.Id, NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Empresa.Id, true);
            gridNotaFiscalItems.AddPreFilter(() => nfItemConferenciaVO.NotaFiscalFornecedor.Pessoa.Id, NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Pessoa.Id, true);
            gridNotaFiscalItems.AddPreFilter(() => nfItemConferenciaVO.NotaFiscalFornecedor.Modelo.Id, NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Modelo.Id, true);
            gridNotaFiscalItems.AddPreFilter(() => nfItemConferenciaVO.NotaFiscalFornecedor.Serie, NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Serie, true);
            gridNotaFiscalItems.AddPreFilter(() => nfItemConferenciaVO.NotaFiscalFornecedor.Numero, NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Numero, true);
        }

        /// <summary>
        /// Grid definition for the invoice items, configured like the counted-items grid but with
        /// decimal, left-aligned quantities and an extra Diferença column.
        /// </summary>
        private void gridNotaFiscalItems_FrmLoad(ConsultaEventArgs args)
        {
            NotaFiscalFornecedorItemConferenciaVW nfItemConferenciaVO = new NotaFiscalFornecedorItemConferenciaVW();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = nfItemConferenciaVO;
            args.GridPanel.EntityType = nfItemConferenciaVO.GetType();
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => nfItemConferenciaVO.Id);
            args.GridPanel.PagingToolbar.HideRefresh = false;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => nfItemConferenciaVO.Id, new ColumnMetaData { Sortable = true, Header = "Código", Width = 10, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => nfItemConferenciaVO.CodigoProduto, new ColumnMetaData { Sortable = true, Header = "Ref.", Width = 10, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => nfItemConferenciaVO.Ean, new ColumnMetaData { Sortable = true, Header = "Ean", Width = 15, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => nfItemConferenciaVO.ProdutoEmbalagem.Produto.Descricao, new ColumnMetaData { Sortable = true, Header = "Descrição", Width = 25, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => nfItemConferenciaVO.Quantidade, new ColumnMetaData { Sortable = true, Header = "Qtde", Width = 10, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Left });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => nfItemConferenciaVO.QuantidadeRegistrada, new ColumnMetaData { Sortable = true, Header = "Qtde Registrada", Width = 10, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Left });
            // ConditionalRenderer picks between two CustomTextRenderer instances, colored #3366CC
            // and #CC3333, by whether the value equals zero, so rows with a zero Diferença and
            // rows with any other value get different colors. The (Decimal) cast is an unboxing,
            // so Diferenca values must arrive boxed as decimal or the predicate throws
            // InvalidCastException.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => nfItemConferenciaVO.Diferenca, new ColumnMetaData { Sortable = true, Header = "Diferença", Width = 10, Renderer = new ConditionalRenderer(new CustomTextRenderer() { Color = ColorTranslator.FromHtml(new StringBuilder("#").Append("3366CC").ToString()), TextRenderer = new DoubleRenderer() }, new CustomTextRenderer() { Color = ColorTranslator.FromHtml(new StringBuilder("#").Append("CC3333").ToString()), TextRenderer = new DoubleRenderer() }, x => (Decimal)x == 0), Alignment = Ext.Net.Alignment.Left });
        }

        /// <summary>
        /// Fills the header on the first request; primaryKey arrives already decrypted from
        /// Page_Load. It loads the record with a field list, then for each lookup loads the Id plus
        /// a description or name for its search field.
        /// </summary>
        private void LoadNotaFiscal(string primaryKey)
        {
            NotaFiscalFornecedorConferenciaCegaVO nfFornecedorConferenciaCega = new NotaFiscalFornecedorConferenciaCegaVO();

            NotaFiscalFornecedorConferenciaCega = new NotaFiscalFornecedorConferenciaCegaVO();
            NotaFiscalFornecedorConferenciaCega = EntityUtils.FillEntity<NotaFiscalFornecedorConferenciaCegaVO>(NotaFiscalFornecedorConferenciaCega, primaryKey,
                new List<Expression<Func<object>>>()
                {
                    () => nfFornecedorConferenciaCega.NotaFiscalFornecedor.Empresa.Id,
                    () => nfFornecedorConferenciaCega.NotaFiscalFornecedor.Pessoa.Id,
                    () => nfFornecedorConferenciaCega.NotaFiscalFornecedor.Modelo.Id,
                    () => nfFornecedorConferenciaCega.NotaFiscalFornecedor.Cfop.Id,
                    () => nfFornecedorConferenciaCega.NotaFiscalFornecedor.Serie,
                    () => nfFornecedorConferenciaCega.NotaFiscalFornecedor.Numero,
                    () => nfFornecedorConferenciaCega.NotaFiscalFornecedor.Chave,
                    () => nfFornecedorConferenciaCega.Operacao.Usuario.Id,
                    () => nfFornecedorConferenciaCega.Operacao.Data,
                    () => nfFornecedorConferenciaCega.Operacao.Id,
                    () => nfFornecedorConferenciaCega.IsSupervisionada,
                    () => nfFornecedorConferenciaCega.Observacao,
                });

            // Each lookup follows this pattern: FillEntity on the nested reference, whose Id came
            // with the first load, fetches the two listed fields, and SearchEntity receives the
            // result.
            PessoaVO pessoa = new PessoaVO();
            txtPessoa.SearchEntity(EntityUtils.FillEntity<PessoaVO>(NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Pessoa, new List<Expression<Func<object>>>
            {
                () => pessoa.Id,
                () => pessoa.NomeRazao
            }));

            NotaFiscalModeloVO modelo = new NotaFiscalModeloVO();
            txtModelo.SearchEntity(EntityUtils.FillEntity<NotaFiscalModeloVO>(NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Modelo, new List<Expression<Func<object>>>
            {
                () => modelo.Id,
                () => modelo.Descricao
            }));

            Domain.Entities.Cadastro.EFD.Tabelas.EfdCfopVO cfop = new Domain.Entities.Cadastro.EFD.Tabelas.EfdCfopVO();
            txtCfop.SearchEntity(EntityUtils.FillEntity<Domain.Entities.Cadastro.EFD.Tabelas.EfdCfopVO>(NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Cfop, new List<Expression<Func<object>>>
            {
                () => cfop.Id,
                () => cfop.Descricao
            }));

            txtSerie.SetTextValue(NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Serie);
            txtNumero.SetTextValue(NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Numero);
            txtChaveFornecedor.SetTextValue(NotaFiscalFornecedorConferenciaCega.NotaFiscalFornecedor.Chave);

            UsuarioVO usuario = new UsuarioVO();
            txtUsuarioOperacao.SearchEntity(EntityUtils.FillEntity<UsuarioVO>(NotaFiscalFornecedorConferenciaCega.Operacao.Usuario, new List<Expression<Func<object>>>
            {
                () => usuario.Id,
                () => usuario.Nome
            }));
            txtDataOperacao.SetTextValue(NotaFiscalFornecedorConferenciaCega.Operacao.Data);
            txtObservacoes.SetTextValue(NotaFiscalFornecedorConferenciaCega.Observacao);
            // txtCodConferencia shows the Operacao id, not the record's own Id.
            txtCodConferencia.SetTextValue(NotaFiscalFornecedorConferenciaCega.Operacao.Id);

            // Both action buttons are disabled once the record is supervised. LoadNotaFiscal runs
            // only in the first-request branch of Page_Load, so this state is set when the form
            // opens.
            if (NotaFiscalFornecedorConferenciaCega.IsSupervisionada)
            {
                btnAceitar.Disabled = true;
                btnRejeitar.Disabled = true;
            }
        }

        #endregion

        #region Eventos

        /// <summary>
        /// Runs on every request, postbacks included. Control bindings, grid handlers and button
        /// DirectEvent handlers are reattached each time because each request builds a new page
        /// instance. Loading data and adding the btnVoltar client handler happen only on the first
        /// request.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The PrimaryKey query value is copied as received, still encrypted; every reader
            // decrypts it from the hidden field.
            if (Request.QueryString["PrimaryKey"] != null)
            {
                hiddenNotaFornecedorConferenciaPrimaryKey.StatelessValue = Request.QueryString["PrimaryKey"];
            }

            if (Request.QueryString["TabId"] != null)
            {
                TabId = EncryptUtils.Decrypt(Request.QueryString["TabId"]);
            }

            // This instance only supplies the property paths that SetDataColumn uses to bind each
            // header control to its column.
            NotaFiscalFornecedorConferenciaCegaVO nfFornecedorConferenciaCega = new NotaFiscalFornecedorConferenciaCegaVO();

            txtPessoa.SetDataColumn(() => nfFornecedorConferenciaCega.NotaFiscalFornecedor.Pessoa);
            txtPessoa.DefaultTextControl = txtPessoaDescricao;
            txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            txtPessoa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtPessoa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtModelo.SetDataColumn(() => nfFornecedorConferenciaCega.NotaFiscalFornecedor.Modelo);
            txtModelo.DefaultTextControl = txtModeloDescricao;
            txtModelo.ConsultaUrl = "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalModelo.aspx";
            txtModelo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtModelo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            Domain.Entities.Cadastro.EFD.Tabelas.EfdCfopVO cfop = new Domain.Entities.Cadastro.EFD.Tabelas.EfdCfopVO();
            // Unlike the other lookups, txtCfop is bound to a standalone EfdCfopVO rather than to
            // a path through the record.
            txtCfop.SetDataColumn(() => cfop);
            txtCfop.DefaultTextControl = txtCfopDescricao;
            txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
            txtCfop.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtCfop.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtSerie.SetDataColumn(() => nfFornecedorConferenciaCega.NotaFiscalFornecedor.Serie);
            txtNumero.SetDataColumn(() => nfFornecedorConferenciaCega.NotaFiscalFornecedor.Numero);
            txtChaveFornecedor.SetDataColumn(() => nfFornecedorConferenciaCega.NotaFiscalFornecedor.Chave);
            txtUsuarioOperacao.SetDataColumn(() => nfFornecedorConferenciaCega.NotaFiscalFornecedor.Operacao.Usuario);
            txtUsuarioOperacao.DefaultTextControl = txtUsuarioOperacaoDescricao;
            txtUsuarioOperacao.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            txtUsuarioOperacao.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtUsuarioOperacao.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            txtDataOperacao.SetDataColumn(() => nfFornecedorConferenciaCega.Operacao.Data);
            txtObservacoes.SetDataColumn(() => nfFornecedorConferenciaCega.Observacao);
            txtCodConferencia.SetDataColumn(() => nfFornecedorConferenciaCega.Operacao.Id);

            // Each grid gets its definition handler, its hidden pre-filter field and its filter
            // handler. The filter handlers read the hidden key, which was set just above.
            gridNotaFiscalItems.PrepareGrid += gridNotaFiscalItems_FrmLoad;
            gridNotaFiscalItems.HiddenPreFilters = gridNotaFiscalItemsHiddenPreFilters;
            gridNotaFiscalItems.PrepareGridFilters += gridNotaFiscalItems_PrepareGridFilters;

            gridConferenciaItems.PrepareGrid += gridConferenciaItems_FrmLoad;
            gridConferenciaItems.HiddenPreFilters = gridConferenciaItemsHiddenPreFilters;
            gridConferenciaItems.PrepareGridFilters += gridConferenciaItems_PrepareGridFilters;

            // Both buttons share btnAcao_Click and differ only by the value of their Origem extra
            // parameter.
            btnAceitar.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("Origem", "Aceitar", false));
            btnAceitar.DirectEvents.Click.Event += btnAcao_Click;

            btnRejeitar.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("Origem", "Rejeitar", false));
            btnRejeitar.DirectEvents.Click.Event += btnAcao_Click;

            if (!IsPostBack)
            {
                // This client-side Click handler is appended only on the first request.
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl(string.Empty);

                // Without a key, LoadNotaFiscal is skipped: the form stays empty and both action
                // buttons stay enabled.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaFornecedorConferenciaPrimaryKey.StatelessValue)))
                {
                    LoadNotaFiscal(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaFornecedorConferenciaPrimaryKey.StatelessValue)));
                }
            }
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Hides Page.Master behind a cast to WMGenericBase; the cast throws InvalidCastException
        /// if the page runs under a master page of another type.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }

        #endregion
    }
}
