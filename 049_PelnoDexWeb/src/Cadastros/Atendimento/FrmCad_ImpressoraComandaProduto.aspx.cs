/*
 * Manages the list of product packagings linked to one comanda printer, whose key arrives
 * encrypted in the query string. Page_Load decrypts that key into PrimaryKey and wires the
 * handlers on every request. ASP.NET runs postback events after Page_Load, so the handlers can
 * rely on PrimaryKey being set. The grid shows only this printer's link rows through a prefilter.
 * Include opens a popup whose confirm step checks for duplicates and then saves a new link in a
 * transaction. Delete asks for confirmation on the client and then removes the selected row in its
 * own transaction.
 */
namespace PelnoDex.Web.Cadastros.Atendimento
{
    using System;
    using Ext.Net;
    using Veltatec.Base.Utils;
    using Veltatec.Data.Utils;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.SqlCommand;
    using Veltatec.Data.Framework.Util;
    using PelnoDex.Domain.Entities.Cadastro.Atendimento;
    using PelnoDex.Domain.Entities.Cadastro.Produto;
    using PelnoDex.Web.UI.Rendering;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls.Grids;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Entity.Extensions;
    using PelnoDex.Web.UI.Entity.Utils;
    using PelnoDex.Web.UI.Utils;

    public partial class FrmCad_ImpressoraComandaProduto : WPGenerica
    {
        /// <summary>
        /// Decrypted printer key that the grid filter, duplicate check and save all use. It is a
        /// plain property, so it is rebuilt from the query string on each request.
        /// </summary>
        protected string PrimaryKey { get; set; }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(this.Context);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // This runs on postbacks too, because the click handlers and the grid prefilter that
            // run later in the same request need the key.
            PrimaryKey = EncryptUtils.Decrypt(this.Request.QueryString["PrimaryKey"]);

            this.renderConsultaProdutoEmbalagem();

            // Server-side handlers are attached outside the IsPostBack check so that direct events
            // raised on postback can still reach them.
            this.btnIncluirProduto.DirectEvents.Click.Event += this.btnIncluirProduto_Click;
            this.btnExcluirProduto.DirectEvents.Click.Event += this.btnExcluirProduto_Click;

            // The value is sent as Raw, so the client runs confirmaExclusao with the grid's client
            // id and posts back its result. btnExcluirProduto_Click reads that result as a
            // boolean.
            this.btnExcluirProduto.DirectEvents.Click.ExtraParams.Add(new Parameter("confirmaExclusao", string.Format("confirmaExclusao('{0}')", gridProdutos.ClientID), ParameterMode.Raw));
            
            this.chkIsRespeitarPontoVenda.NextComponentFocus = this.btnConfirmarProduto;

            this.btnConfirmarProduto.DirectClick += this.btnConfirmarProduto_Click;
            this.btnCancelarProduto.DirectClick += this.btnCancelarProduto_Click;

            this.gridProdutos.PrepareGrid += new ConsultaEventHandler(this.gridProdutos_FrmLoad);
            this.gridProdutos.HiddenPreFilters = this.gridProdutosHiddenPreFilters;
            this.gridProdutos.PrepareGridFilters += this.gridProdutos_PrepareGridFilters;

            // The close listener, the focus after include, and the printer header are set only on
            // the first load.
            if (!IsPostBack)
            {
                this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
                this.btnIncluirProduto.DirectEvents.Click.Complete = ExtHelper.SetFocus(this.txtProdutoEmbalagem);

                var impressoraComanda = new ImpressoraComandaVO();
                // Loads only Id, Descricao and Caminho of the printer whose key is PrimaryKey.
                impressoraComanda = EntityUtils.GetEntityByCriteria<ImpressoraComandaVO>(
                    impressoraComanda,
                    ExpressionList.New(
                        () => impressoraComanda.Id,
                        () => impressoraComanda.Descricao,
                        () => impressoraComanda.Caminho),
                    DetachedCriteria.NewFromKeys(impressoraComanda, PrimaryKey));
                // The {0:0} format prints the Id with no decimals. For example, Id 3 gives
                // "Impressora: 3 - " followed by the description and the path.
                this.lblImpressora.Text = string.Format("Impressora: {0:0} - {1} - {2}", impressoraComanda.Id, impressoraComanda.Descricao, impressoraComanda.Caminho);
            }
        }

        #region Eventos

        private void btnExcluirProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // A client answer of "false" stops here without touching the database. Text that
                // is not a boolean makes Convert throw, and the outer catch shows that error.
                var confirmaExclusao = Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]);
                if (!confirmaExclusao)
                {
                    return;
                }

                using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        var entity = new ImpressoraComandaProdutoVO();
                        // Builds the selected row from just the printer id and the packaging id,
                        // which is all the delete uses.
                        var entityPai = this.gridProdutos.GetSelectedEntity<ImpressoraComandaProdutoVO>(ExpressionList.New(
                            () => entity.ImpressoraComanda.Id,
                            () => entity.ProdutoEmbalagem.Id
                        ));
                        em.Delete(entityPai);

                        em.CommitTransaction();
                    }
                    catch
                    {
                        // Rolls back and rethrows, so the reload below is skipped and the outer
                        // catch shows the message.
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // After the commit, the grid is refreshed and the selection cleared, so the
                // deleted row can't stay selected.
                this.gridProdutos.Reload();
                this.gridProdutos.RowSelecionModel.ClearSelections();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void btnCancelarProduto_Click(object sender, DirectEventArgs e)
        {
            this.windowProduto.Hide();
            // Clears the popup's fields so a cancelled entry doesn't show up the next time it
            // opens.
            ControlUtils.LimpaTodosOsCamposNoContainer(this.windowProduto);
        }

        private void btnConfirmarProduto_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Uses the packaging already chosen in the search field without running a new
                // search. Null means none was chosen, and the thrown message ends up in the
                // message box below.
                var produtoEmbalagem = this.txtProdutoEmbalagem.GetEntityWithoutSearch<ProdutoEmbalagemVO>();
                if (produtoEmbalagem == null)
                {
                    throw new Exception("Selecione um produto.");
                }

                var cheRespeitarComandaPontoVenda = this.chkIsRespeitarPontoVenda.Checked;

                var impressora = new ImpressoraComandaVO();
                // This instance carries only the printer key. It serves as the reference for both
                // the duplicate query and the new link.
                impressora.SetPrimaryKey(PrimaryKey);

                var impressoraProduto = new ImpressoraComandaProdutoVO();
                // The duplicate check runs before the transaction opens. It looks for a link with
                // the same packaging id and printer id, and a non-null result means the pair
                // already exists.
                impressoraProduto = EntityUtils.GetEntityByCriteria<ImpressoraComandaProdutoVO>(impressoraProduto, ExpressionList.New(() => impressoraProduto.ProdutoEmbalagem.Id),
                    DetachedCriteria.New(() => impressoraProduto.ProdutoEmbalagem.Id == produtoEmbalagem.Id,
                                         () => impressoraProduto.ImpressoraComanda.Id == impressora.Id));
                if (impressoraProduto != null)
                {
                    throw new Exception("Esta embalagem já está incluida na lista.");
                }

                using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();
                        
                        impressoraProduto = new ImpressoraComandaProdutoVO();
                        impressoraProduto.ProdutoEmbalagem = produtoEmbalagem;
                        impressoraProduto.ImpressoraComanda = impressora;
                        impressoraProduto.IsRespeitarPontoVenda = cheRespeitarComandaPontoVenda;
                        
                        em.Save(impressoraProduto);

                        em.CommitTransaction();

                        // The grid is reloaded and the popup hidden only after the commit, so a
                        // failed save leaves the window open with the user's input.
                        this.gridProdutos.Reload();
                        this.windowProduto.Hide();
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
                // Errors here, including the two validation messages above, go to a plain message
                // box. The delete path uses the application error display instead.
                ControlUtils.ShowMessageBox(ex.Message, null);
            }
        }

        private void btnIncluirProduto_Click(object sender, DirectEventArgs e)
        {
            // Clears the fields before showing the popup, so the previous product and checkbox
            // state don't carry over.
            ControlUtils.LimpaTodosOsCamposNoContainer(this.windowProduto);
            this.windowProduto.Show();
        }

        private void gridProdutos_PrepareGridFilters()
        {
            var vo = new ImpressoraComandaProdutoVO();
            var impressora = new ImpressoraComandaVO();
            impressora.SetPrimaryKey(PrimaryKey);
            impressora.MakeLoaded();

            // Limits the grid to link rows whose printer id equals this page's printer. This runs
            // each time the grid prepares its filters.
            this.gridProdutos.AddPreFilter(() => vo.ImpressoraComanda.Id, impressora.Id, true);
        }

        private void gridProdutos_FrmLoad(ConsultaEventArgs args)
        {
            // Sets up the grid for link rows: no title, no pagination, no footer toolbar, and
            // ordering by packaging id.
            var entityInstance = new ImpressoraComandaProdutoVO();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.ProdutoEmbalagem.Id);
            args.GridPanel.FooterToolBar.Visible = false;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id, new ColumnMetaData { Sortable = true, Header = "Embalagem", Width = 100, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Descricao, new ColumnMetaData { Sortable = true, Header = "Descrição", Width = 350 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.ProdutoUnidade.Sigla, new ColumnMetaData { Sortable = true, Header = "UN", Width = 60 });
            // Shows the stored boolean as a green check, casting each cell value to bool.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsRespeitarPontoVenda, new ColumnMetaData {  Sortable = true, Header="Ponto Venda?", Width = 110, Renderer = RendererUtils.GreenCheck(x => (bool)x) });
        }

        #endregion

        #region Métodos

        private void renderConsultaProdutoEmbalagem()
        {
            // Sets up the packaging search field. Entries can be matched by Id or by Ean, and the
            // description of the chosen packaging goes into txtProdutoEmbalagemDescricao.
            var produtoEmbalagem = new ProdutoEmbalagemVO();
            this.txtProdutoEmbalagem.SetDataColumn(() => produtoEmbalagem);
            this.txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
            this.txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
            this.txtProdutoEmbalagem.DefaultTextControl = this.txtProdutoEmbalagemDescricao;
            // The trigger click and the special-key events open this lookup page through the
            // shared extension handlers.
            this.txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
            this.txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
        }

        #endregion
    }
}
