/*
 * Lets a user pick a product packaging and a quantity, confirm, and generate a production lot in
 * one transaction, then lists that lot's output and input items in two grids. The hidden field
 * hiddenFichaTecnicaPrimaryKey carries the shared state, an encrypted primary key. It is filled
 * from the query string on load or after a lot is generated. GetFichaTecnicaProducaoOperacao reads
 * it for both the form fill and the grid filter callbacks. Page_Load wires the search field and
 * grids on every request and, on the first request only, attaches button handlers, loads an
 * existing record and disables inputs in Detalhar mode.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Gui.Enumeradores;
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
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Operacoes.Estoque
{
    public class FrmFichaTecnicaProducaoOperacaoOperacao : WPGenerica
    {
        #region VARIAVEIS

        /// <summary>
        /// Set from the TabId query-string value on each request that carries it; otherwise it
        /// stays null.
        /// </summary>
        private String tabId;

        protected Ext.Net.Viewport Viewport1;
        protected PPanel pnlHeader;
        /// <summary>
        /// Holds the encrypted primary key of the production operation shown on the page, and is
        /// the one place the loaders and both grid filters read it from.
        /// </summary>
        protected PHidden hiddenFichaTecnicaPrimaryKey;
        protected PButton btnVoltar;
        protected Ext.Net.CompositeField cpfEmbalagem;
        protected PEntitySearchField txtProdutoEmbalagem;
        protected PTextBox txtProdutoEmbalagemDescricao;
        protected PTextBox txtQuantidade;
        protected PButton btnLancar;
        protected Ext.Net.BorderLayout BorderLayout1;
        protected UcGridPanel gridFichaTecnicaSaida;
        protected PHidden gridFichaTecnicaSaidaHiddenPreFilters;
        protected UcGridPanel gridFichaTecnicaEntrada;
        protected PHidden gridFichaTecnicaEntradaHiddenPreFilters;

        /// <summary>
        /// Parsed from the query string only on the first request, so it keeps its default value on
        /// postbacks and direct-method calls.
        /// </summary>
        public OperacaoTipoEnum OperacaoTipo { get; set; }

        #endregion

        #region EVENTOS

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The key is copied into the hidden field only when the query string supplies it;
            // later requests, including the grid reloads, use the hidden field's existing value.
            if (Request.QueryString["PrimaryKey"] != null)
            {
                hiddenFichaTecnicaPrimaryKey.StatelessValue = Request.QueryString["PrimaryKey"];
            }

            if (Request.QueryString["TabId"] != null)
            {
                tabId = Request.QueryString["TabId"];
            }

            // This instance only serves as the root of the expressions below, which name the
            // entity, its key fields and the pre-filter path for the search field.
            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();

            txtProdutoEmbalagem.SetDataColumn(() => produtoEmbalagem);
            // Registers both Id and Ean as unique keys of the packaging field, so a packaging can
            // be identified by either one.
            txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
            txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
            txtProdutoEmbalagem.DefaultTextControl = txtProdutoEmbalagemDescricao;
            txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
            txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            // Limits the packaging search to packagings whose product's technical sheet has
            // IsProducaoLote equal to true.
            txtProdutoEmbalagem.AddPreFilter(() => produtoEmbalagem.Produto.FichaTecnicaProducao.IsProducaoLote, true);

            txtQuantidade.SetNextFocusComponent(btnLancar);

            // Server-side event subscriptions do not survive between requests, so these grid
            // callbacks are attached on every load, including postbacks and direct events, and not
            // inside the IsPostBack block.
            gridFichaTecnicaSaida.PrepareGrid += gridFichaTecnicaSaida_FrmLoad;
            gridFichaTecnicaSaida.HiddenPreFilters = gridFichaTecnicaSaidaHiddenPreFilters;
            gridFichaTecnicaSaida.PrepareGridFilters += gridFichaTecnicaSaida_PrepareGridFilters;

            gridFichaTecnicaEntrada.PrepareGrid += gridFichaTecnicaEntrada_FrmLoad;
            gridFichaTecnicaEntrada.HiddenPreFilters = gridFichaTecnicaEntradaHiddenPreFilters;
            gridFichaTecnicaEntrada.PrepareGridFilters += gridFichaTecnicaEntrada_PrepareGridFilters;

            // Client listeners and the initial form state only need setting on the first render;
            // on later requests these steps are skipped.
            if (!IsPostBack)
            {
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
                // The click first shows a yes/no confirmation, and the answer is passed to the
                // btnLancar_Click direct method as its bool argument.
                btnLancar.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Confirmação", "Dejesa realmente gerar Lote?", btnLancar_Click);

                // An existing operation is loaded only when the hidden field holds a non-empty
                // formatted key, the same test GetFichaTecnicaProducaoOperacao applies.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenFichaTecnicaPrimaryKey.StatelessValue)))
                {
                    LoadFichaTecnica();
                }

                if (Request.QueryString["OperacaoTipo"] != null)
                {
                    // The OperacaoTipo value goes through EncryptUtils.Decrypt before its enum
                    // name is resolved; only Detalhar changes the page here, by locking the
                    // inputs.
                    OperacaoTipo = EnumUtils.GetEnumByName<OperacaoTipoEnum>(EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]));
                    if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
                    {
                        DesativarComponentes();
                    }
                }
            }
        }

        /// <summary>
        /// Fills the packaging field and quantity from the stored operation; when the key is empty
        /// the lookup returns null and the form is left blank.
        /// </summary>
        private void LoadFichaTecnica()
        {
            FichaTecnicaProducaoOperacaoVO fichaTecnicaProducaoOperacao = GetFichaTecnicaProducaoOperacao();

            if (fichaTecnicaProducaoOperacao != null)
            {
                // Loads the stored packaging into the search field, using the
                // ProdutoEmbalagem.Descricao value fetched by GetFichaTecnicaProducaoOperacao.
                txtProdutoEmbalagem.SearchEntityWithoutSearch<ProdutoEmbalagemVO>(fichaTecnicaProducaoOperacao.ProdutoEmbalagem);
                txtQuantidade.SetValue(fichaTecnicaProducaoOperacao.QuantidadeSolicitada);
            }
        }

        /// <summary>
        /// Locks the inputs and the launch button, both for Detalhar mode and after a lot is
        /// generated, so the same form cannot launch a second lot.
        /// </summary>
        private void DesativarComponentes()
        {
            txtProdutoEmbalagem.Disabled = true;
            txtProdutoEmbalagemDescricao.Disabled = true;
            txtQuantidade.Disabled = true;
            btnLancar.Disabled = true;
        }

        /// <summary>
        /// Returns null when the hidden key is empty. Otherwise it fetches only the listed fields
        /// by the key passed through EncryptUtils.Decrypt. The ProducaoOperacao and Empresa ids
        /// feed the grid filters, and the packaging description and requested quantity feed the
        /// form.
        /// </summary>
        private FichaTecnicaProducaoOperacaoVO GetFichaTecnicaProducaoOperacao()
        {
            if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenFichaTecnicaPrimaryKey.StatelessValue)))
            {
                // The new instance serves both as the root of the field expressions and as the
                // template for the key-based criteria; the variable is then replaced by the
                // fetched entity.
                FichaTecnicaProducaoOperacaoVO fichaTecnicaProducaoOperacao = new FichaTecnicaProducaoOperacaoVO();

                fichaTecnicaProducaoOperacao = EntityUtils.GetEntityByCriteria<FichaTecnicaProducaoOperacaoVO>(fichaTecnicaProducaoOperacao,
                    ExpressionList.New(
                        () => fichaTecnicaProducaoOperacao.ProducaoOperacao.Id,
                        () => fichaTecnicaProducaoOperacao.ProducaoOperacao.Empresa.Id,
                        () => fichaTecnicaProducaoOperacao.ProdutoEmbalagem.Descricao,
                        () => fichaTecnicaProducaoOperacao.QuantidadeSolicitada
                    ), DetachedCriteria.NewFromKeys(fichaTecnicaProducaoOperacao, EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenFichaTecnicaPrimaryKey.StatelessValue))));

                return fichaTecnicaProducaoOperacao;
            }

            return null;
        }

        [Ext.Net.DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Operacoes.Estoque")]
        public void btnLancar_Click(bool result)
        {
            // false means the user answered No to the confirmation, so nothing is opened or
            // written.
            if (!result) { return; }

            using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // Every validation failure below is thrown inside this try, so the catch rolls
                // back the transaction and shows the exception message as the user-facing error.
                try
                {
                    entityManager.BeginTransaction();

                    ProdutoEmbalagemVO produtoEmbalagemVO = new ProdutoEmbalagemVO();
                    // Only Id and IsEstoqueFracionado are fetched, the two fields the checks and
                    // the lot generation below need; null means no packaging is selected.
                    produtoEmbalagemVO = txtProdutoEmbalagem.GetEntity<ProdutoEmbalagemVO>(
                        ExpressionList.New(
                            () => produtoEmbalagemVO.Id,
                            () => produtoEmbalagemVO.IsEstoqueFracionado
                        )
                    );

                    if (produtoEmbalagemVO == null)
                    {
                        txtProdutoEmbalagem.Focus();
                        throw new Exception("Selecione uma Embalagem.");
                    }

                    // Zero and negative amounts are rejected here, so the fraction check below
                    // only ever sees positive values.
                    decimal quantidade = txtQuantidade.GetDecimalValue();
                    if (quantidade <= 0)
                    {
                        txtQuantidade.Focus();
                        throw new Exception("Quantidade inválida.");
                    }

                    // A packaging without fractional stock needs a whole number: 2.5 has floor 2
                    // and 2.5 > 2, so it is rejected; 3.0 has floor 3 and passes.
                    if (!produtoEmbalagemVO.IsEstoqueFracionado && quantidade > Math.Floor(quantidade))
                    {
                        txtQuantidade.Focus();
                        throw new Exception("Embalagem não permite quantidade fracionada.");
                    }

                    // Generates the lot for the logged user and company on the open entity
                    // manager, so it commits or rolls back together with the stock calculation
                    // that follows.
                    FichaTecnicaProducaoOperacaoVO fichaTecnicaProducaoOperacao = FichaTecnicaProducaoBusiness.GerarFichaTecnicaProducaoLote(entityManager,
                        produtoEmbalagemVO, quantidade, PageUtils.GetUsuarioLogado(Page), PageUtils.GetEmpresaLogada(Page));

                    FichaTecnicaProducaoBusiness.ExecutarCalculoEstoqueFichaTecnicaOperacao(entityManager, fichaTecnicaProducaoOperacao);

                    // The commit comes before the UI changes, so the form is locked and the key
                    // stored only once the data is saved.
                    entityManager.CommitTransaction();

                    DesativarComponentes();

                    // The grid filter callbacks read the key from this hidden field through
                    // GetFichaTecnicaProducaoOperacao, so it is set before the two reloads for
                    // them to show the new lot's items.
                    hiddenFichaTecnicaPrimaryKey.SetValueCall(EncryptUtils.Encrypt(fichaTecnicaProducaoOperacao.PrimaryKey));

                    gridFichaTecnicaEntrada.Reload();
                    gridFichaTecnicaSaida.Reload();

                    ControlUtils.ShowNotification("PCP Lançado com sucesso.", Ext.Net.Icon.Information, 3500);
                }
                catch (Exception ex)
                {
                    entityManager.RollbackTransaction();
                    ControlUtils.ShowNotificationError(ex);
                }
            }
        }

        #endregion

        #region FICHA TÉCNICA SAÍDA

        /// <summary>
        /// Runs when the output grid builds its filters, so each load re-reads the hidden key and
        /// filters by the current operation.
        /// </summary>
        private void gridFichaTecnicaSaida_PrepareGridFilters()
        {
            FichaTecnicaProducaoOperacaoSaidaItemVO gridFichaTecnicaSaidaEntityInstance = new FichaTecnicaProducaoOperacaoSaidaItemVO();

            gridFichaTecnicaSaida.InitFilters(gridFichaTecnicaSaidaEntityInstance, false, true, false);

            FichaTecnicaProducaoOperacaoVO fichaTecnicaProducaoOperacao = GetFichaTecnicaProducaoOperacao();

            // Old pre-filters are cleared first so a filter from an earlier key is not combined
            // with the new one.
            gridFichaTecnicaSaida.ClearPreFilters();

            if (fichaTecnicaProducaoOperacao == null)
            {
                // With no operation loaded, the grid is pinned to ProducaoOperacao id -1 and not
                // left unfiltered.
                gridFichaTecnicaSaida.AddPreFilter(() => gridFichaTecnicaSaidaEntityInstance.FichaTecnicaProducaoOperacao.ProducaoOperacao.Id, -1, true);
            }
            else
            {
                gridFichaTecnicaSaida.AddPreFilter(() => gridFichaTecnicaSaidaEntityInstance.FichaTecnicaProducaoOperacao.ProducaoOperacao.Id, fichaTecnicaProducaoOperacao.ProducaoOperacao.Id, true);
                // The company id is filtered along with the operation id, so both must match the
                // loaded operation.
                gridFichaTecnicaSaida.AddPreFilter(() => gridFichaTecnicaSaidaEntityInstance.FichaTecnicaProducaoOperacao.ProducaoOperacao.Empresa.Id, fichaTecnicaProducaoOperacao.ProducaoOperacao.Empresa.Id, true);
            }
        }

        /// <summary>
        /// Configures the output grid layout. All rows load at once with pagination off, and the
        /// columns show the sheet, requested, per-packaging and total quantities for each output
        /// item.
        /// </summary>
        private void gridFichaTecnicaSaida_FrmLoad(ConsultaEventArgs args)
        {
            FichaTecnicaProducaoOperacaoSaidaItemVO gridFichaTecnicaSaidaEntityInstance = new FichaTecnicaProducaoOperacaoSaidaItemVO();

            // AutoLoad makes the store fetch data as soon as the grid is created, applying
            // whatever pre-filters the filter callback set.
            args.GridPanel.StorePrimary.AutoLoad = true;

            args.GridPanel.HasPagination = false;
            args.GridPanel.HidePagination();
            args.GridPanel.Title = "Ficha Técnica Saída";

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => gridFichaTecnicaSaidaEntityInstance.Id, new ColumnMetaData()
            {
                Header = "Código",
                Width = 70,
                Renderer = new IntegerRenderer(),
                Alignment = Ext.Net.Alignment.Left
            }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => gridFichaTecnicaSaidaEntityInstance.ProdutoEmbalagem.Id, new ColumnMetaData()
            {
                Header = "Embalagem",
                Width = 90,
                Renderer = new IntegerRenderer(),
                Alignment = Ext.Net.Alignment.Left
            }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => gridFichaTecnicaSaidaEntityInstance.ProdutoEmbalagem.Descricao, new ColumnMetaData()
            {
                Header = "Descrição",
                Width = 300,
                Renderer = new TextRenderer()
            }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => gridFichaTecnicaSaidaEntityInstance.QuantidadeFichaTecnica, new ColumnMetaData()
            {
                Header = "Qtd Ficha",
                Width = 90,
                Renderer = new DecimalFlexRenderer()
            }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => gridFichaTecnicaSaidaEntityInstance.QuantidadeSolicitada, new ColumnMetaData()
            {
                Header = "Qtd Solicitada",
                Width = 90,
                Renderer = new DecimalFlexRenderer()
            }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => gridFichaTecnicaSaidaEntityInstance.QuantidadeEmbalagem, new ColumnMetaData()
            {
                Header = "Qtd Embalagem",
                Width = 100,
                Renderer = new DecimalFlexRenderer()
            }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => gridFichaTecnicaSaidaEntityInstance.QuantidadeTotal, new ColumnMetaData()
            {
                Header = "Qtd Total",
                Width = 90,
                Renderer = new DecimalFlexRenderer()
            }, null);

            // The same instance used in the column expressions becomes the grid's entity instance,
            // so the columns and the search refer to one type.
            args.GridPanel.SearchConfig.EntityInstance = gridFichaTecnicaSaidaEntityInstance;
            args.GridPanel.EntityType = gridFichaTecnicaSaidaEntityInstance.GetType();
        }

        #endregion

        #region FICHA TÉCNICA ENTRADA

        /// <summary>
        /// Mirrors the output grid filter for input items: it clears the old pre-filters, then
        /// filters by the loaded operation and company, or by id -1 when none is loaded.
        /// </summary>
        private void gridFichaTecnicaEntrada_PrepareGridFilters()
        {
            FichaTecnicaProducaoOperacaoEntradaItemVO gridFichaTecnicaEntradaEntityInstance = new FichaTecnicaProducaoOperacaoEntradaItemVO();

            gridFichaTecnicaEntrada.InitFilters(gridFichaTecnicaEntradaEntityInstance, false, true, false);

            FichaTecnicaProducaoOperacaoVO fichaTecnicaProducaoOperacao = GetFichaTecnicaProducaoOperacao();

            // Clearing before adding keeps the filters from piling up over repeated reloads.
            gridFichaTecnicaEntrada.ClearPreFilters();

            if (fichaTecnicaProducaoOperacao == null)
            {
                // With no key in the hidden field this pre-filter on id -1 is the only one the
                // grid receives.
                gridFichaTecnicaEntrada.AddPreFilter(() => gridFichaTecnicaEntradaEntityInstance.FichaTecnicaProducaoOperacao.ProducaoOperacao.Id, -1, true);
            }
            else
            {
                gridFichaTecnicaEntrada.AddPreFilter(() => gridFichaTecnicaEntradaEntityInstance.FichaTecnicaProducaoOperacao.ProducaoOperacao.Id, fichaTecnicaProducaoOperacao.ProducaoOperacao.Id, true);
                gridFichaTecnicaEntrada.AddPreFilter(() => gridFichaTecnicaEntradaEntityInstance.FichaTecnicaProducaoOperacao.ProducaoOperacao.Empresa.Id, fichaTecnicaProducaoOperacao.ProducaoOperacao.Empresa.Id, true);
            }
        }

        /// <summary>
        /// Configures the input grid with auto-load and no pagination. Unlike the output grid, it
        /// shows a single Quantidade column per item.
        /// </summary>
        private void gridFichaTecnicaEntrada_FrmLoad(ConsultaEventArgs args)
        {
            FichaTecnicaProducaoOperacaoEntradaItemVO gridFichaTecnicaEntradaEntityInstance = new FichaTecnicaProducaoOperacaoEntradaItemVO();

            args.GridPanel.StorePrimary.AutoLoad = true;

            args.GridPanel.HasPagination = false;
            args.GridPanel.HidePagination();
            args.GridPanel.Title = "Ficha Técnica Entrada";

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => gridFichaTecnicaEntradaEntityInstance.Id, new ColumnMetaData()
            {
                Header = "Código",
                Width = 70,
                Renderer = new IntegerRenderer(),
                Alignment = Ext.Net.Alignment.Left
            }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => gridFichaTecnicaEntradaEntityInstance.ProdutoEmbalagem.Id, new ColumnMetaData()
            {
                Header = "Embalagem",
                Width = 90,
                Renderer = new IntegerRenderer(),
                Alignment = Ext.Net.Alignment.Left
            }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => gridFichaTecnicaEntradaEntityInstance.ProdutoEmbalagem.Descricao, new ColumnMetaData()
            {
                Header = "Descrição",
                Width = 300,
                Renderer = new TextRenderer()
            }, null);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => gridFichaTecnicaEntradaEntityInstance.Quantidade, new ColumnMetaData()
            {
                Header = "Quantidade",
                Width = 90,
                Renderer = new DecimalFlexRenderer()
            }, null);

            // Binds the grid to FichaTecnicaProducaoOperacaoEntradaItemVO, the same type whose
            // instance the filter callback uses for its pre-filter expressions.
            args.GridPanel.SearchConfig.EntityInstance = gridFichaTecnicaEntradaEntityInstance;
            args.GridPanel.EntityType = gridFichaTecnicaEntradaEntityInstance.GetType();
        }

        #endregion

        /// <summary>
        /// Hides the base Master property with one cast to WMGenericBase, so callers get that type
        /// directly; the cast throws if the page has a different master.
        /// </summary>
        public new Gui.Master.Pages.WMGenericBase Master
        {
            get { return (Gui.Master.Pages.WMGenericBase)base.Master; }
        }
    }
}
