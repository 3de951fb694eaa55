/*
 * Provides the point-of-sale product search, built on the generic query form typed to ProdutoVW.
 * The static entry points create the form, run the search, take the selected grid row and reload
 * that product by id against the configured price table. Consultar builds the columns, extra
 * fields, filters and pre-filters from AppConfig before handing off to the base search.
 * SetCriteria then turns the typed text into id, EAN, description and reference conditions. Grid
 * and search events keep the bottom detail panel and the stock and price buttons in step with the
 * results. When the serial barcode reader is enabled, each reading is pushed into the search box
 * and searched.
 */
using ACBrFramework.LCB;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Utils;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PDVResources = PelnoDex.PDV.Properties.Resources;

namespace PelnoDex.PDV.Forms.Consultas.Produto
{
    /// <summary>
    /// Formadulário para consultar produtos.
    /// </summary>
    public class FrmProduto : FrmConsulta<ProdutoVW>
    {
        #region [ Instance Atributes ]

        /// <summary>
        /// Set only when the serial reader is enabled, so it stays null otherwise. FormClosing is
        /// hooked in that same case only, so the unsubscription there always has an instance.
        /// </summary>
        private readonly ACBrLCB acbrLcb;

        /// <summary>
        /// Created in CreateButtons. DataGrid_DataSourceChanged turns them on or off according to
        /// whether the result has rows.
        /// </summary>
        private Veltatec.Util.Lib.Windows.Controls.PButton btnTabelaPrecos;
        private Veltatec.Util.Lib.Windows.Controls.PButton btnConsultaEstoque;
        /// <summary>
        /// While unchecked, an EstoqueParcial &gt; 0 pre-filter is active. Consultar applies it at
        /// setup and ChkProdutoEstoqueInsuficiente_CheckStateChanged adds or removes it later.
        /// </summary>
        private readonly CheckBox chkProdutoEstoqueInsuficiente;

        /// <summary>
        /// Read from AppConfig on every access. The static entry points and the parameterless
        /// constructor pass it on, and it decides whether the constructor subscribes to the reader.
        /// </summary>
        [Browsable(false)]
        private static bool IsHabilitaLeitorSerial => AppConfig.LeitorSerial.IsHabilita;

        #endregion [ Instance Atributes ]

        #region [ Public Static Methods ]

        /// <summary>
        /// Consulta o produto por id do grupo de produtos.
        /// </summary>
        /// <param name="owner">Owner da janela</param>
        /// <param name="grupoId">Id do grupo de produtos.</param>
        /// <param name="produtoResult">Produto resultado</param>
        /// <returns>
        /// <see langword="True"/> caso o produto seja encontrado.
        /// <see langword="Falso"/> para cancelar a operação.
        /// </returns>
        public static bool ConsultarProdutoPorGrupo(IWin32Window owner, double grupoId, out ProdutoVW produtoResult)
        {
            // An out parameter must be assigned before the early cancel return below.
            produtoResult = null;

            using (var frm = new FrmProduto(IsHabilitaLeitorSerial))
            {
                // Captured so the lambda in AddPreFilter resolves GrupoId as a member of the
                // form's entity.
                var entity = frm.Entity;

                // Joined with AND to the pre-filters that Consultar adds, so results are products
                // of this group that also pass the price-table and stock rules.
                frm.AddPreFilter(() => entity.GrupoId, grupoId, Veltatec.Data.Framework.Enum.JunctionEnum.AND);
                // Runs the search as soon as the form is shown, so the group's products appear
                // without typing anything.
                frm.EfetuarConsultaOnFormShown = true;

                // An empty string from Consultar means cancellation. This includes the warning
                // path taken when F9 search is disabled.
                if (string.IsNullOrEmpty(frm.Consultar(owner)))
                {
                    return false;
                }

                // The grid row holds only the queried fields. It is replaced by a full lookup by
                // id, and no current row leaves the result null and returns false.
                produtoResult = frm.DataGrid.GetCurrentDataRow<ProdutoVW>();

                if (produtoResult != null)
                {
                    produtoResult = GetProdutoByCodigo(produtoResult.Id);
                }
            }

            return produtoResult != null;
        }

        /// <summary>
        /// Consulta os produtos.
        /// </summary>
        /// <param name="produtoResult">Produto resultado</param>
        /// <returns>
        /// <see langword="True"/> caso o produto seja encontrado.
        /// <see langword="Falso"/> para cancelar a operação.
        /// </returns>
        public static bool ConsultarProduto(out ProdutoVW produtoResult) => ConsultarProduto(PelnoDex.PDV.Sistema.Global.FrmMain, out produtoResult);

        /// <summary>
        /// Consulta os produtos.
        /// </summary>
        /// <param name="owner">Owner da janela</param>
        /// <param name="produtoResult">Produto resultado</param>
        /// <returns>
        /// <see langword="True"/> caso o produto seja encontrado.
        /// <see langword="Falso"/> para cancelar a operação.
        /// </returns>
        public static bool ConsultarProduto(IWin32Window owner, out ProdutoVW produtoResult)
        {
            // An out parameter must be assigned before the early cancel return below.
            produtoResult = null;

            using (var frm = new FrmProduto(IsHabilitaLeitorSerial))
            {
                if (string.IsNullOrEmpty(frm.Consultar(owner)))
                {
                    return false;
                }

                produtoResult = frm.DataGrid.GetCurrentDataRow<ProdutoVW>();
                if (produtoResult != null)
                {
                    produtoResult = GetProdutoByCodigo(produtoResult.Id);
                }
            }

            return produtoResult != null;
        }

        /// <summary>
        /// Passes throwEx: true, so a failure reading the price table from AppConfig propagates to
        /// the caller instead of becoming null. A null id without an exception would still fail on
        /// .Value.
        /// </summary>
        private static ProdutoVW GetProdutoByCodigo(double produtoId)
        {
            return ProdutoBusiness.GetProdutoByCodigo(produtoId, GetTabelaPrecoId(throwEx: true).Value, null);
        }

        #endregion [ Public Static Methods ]

        #region [ Constructors ]

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmProduto"/> class.
        /// </summary>
        public FrmProduto()
            : this(IsHabilitaLeitorSerial)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmProduto"/> class.
        /// </summary>
        /// <param name="isHabilitaLeitorSerial"></param>
        public FrmProduto(bool isHabilitaLeitorSerial)
        {
            FilterRequired = true;
            Width = 900;
            Height = 675;

            // Init clears the detail panel before each search and Finally shows the first row
            // afterwards. The grid events refresh the buttons and the detail panel.
            EfetuarConsultaInit += FrmProduto_EfetuarConsultaInit;
            EfetuarConsultaFinally += FrmProduto_EfetuarConsultaFinally;
            DataGrid.DataSourceChanged += DataGrid_DataSourceChanged;
            DataGrid.RowEnter += DataGrid_RowEnter;

            var panelBottomDetalhe = new PanelProdutoBottomDetalhe()
            {
                Dock = DockStyle.Fill,
                AutoSize = true
            };

            var panelRightChecks = new FlowLayoutPanel()
            {
                Dock = DockStyle.Right,
                FlowDirection = FlowDirection.BottomUp,
                AutoSize = true,
                Margin = new Padding(0, 0, 0, 0),
                Padding = new Padding(0, 0, 0, 0)
            };

            chkProdutoEstoqueInsuficiente = new CheckBox()
            {
                Text = "Mostrar Produto com Estoque Insuficiente?",
                AutoSize = true,
                Dock = DockStyle.Bottom,
                Margin = new Padding(0, 0, 0, 0)
            };
            // Subscribed before Checked is assigned, so a configured true fires the handler once.
            // It removes a pre-filter that is not there yet, and with empty search text it does
            // not search. A configured false leaves the state unchanged, so no event fires.
            chkProdutoEstoqueInsuficiente.CheckStateChanged += ChkProdutoEstoqueInsuficiente_CheckStateChanged;
            chkProdutoEstoqueInsuficiente.Checked = AppConfig.Venda.IsMostrarProdutoComEstoqueInsuficienteF9;

            panelRightChecks.Controls.Add(chkProdutoEstoqueInsuficiente);

            AddBottomControl(panelBottomDetalhe);
            AddRightControl(panelRightChecks);

            // Runs before the serial-reader early return, so the buttons exist whether or not a
            // reader is used.
            CreateButtons();

            // Without a reader the constructor ends here, leaving acbrLcb null and FormClosing
            // unhooked.
            if (!isHabilitaLeitorSerial)
            {
                return;
            }

            // The reader is a shared global instance. FrmProduto_FormClosing removes this handler
            // so the global reader stops calling into a closed form.
            acbrLcb = PelnoDex.PDV.Sistema.Global.AcbrLcb;
            acbrLcb.OnLeCodigo += AcbrLcb_OnLeCodigo;
            FormClosing += FrmProduto_FormClosing;
        }

        #endregion [ Constructors ]

        #region [ Base Overrides Methods ]

        /// <summary>
        /// Efetua a consulta.
        /// </summary>
        /// <returns>Retorna string vazia para cancelar a operação</returns>
        public override string Consultar()
        {
            // When F9 search is disabled, it shows a warning over the main form, sets Cancel and
            // returns the empty string that callers treat as cancellation.
            if (!AppConfig.Venda.IsHabilitarConsultaF9)
            {
                ControlUtils.ShowWarning(PelnoDex.PDV.Sistema.Global.FrmMain, "Consulta (F9) não habilitada.");
                DialogResult = DialogResult.Cancel;
                return string.Empty;
            }

            var entity = Entity;

            // Id, Ean and Descricao get header filters, while the remaining fields are
            // display-only columns.
            AddColumnWithFilterHeader(
                () => entity.Id,
                DataGridViewAutoSizeColumnMode.AllCells,
                DataGridViewContentAlignment.MiddleRight);
            AddColumnWithFilterHeader(() => entity.Ean, DataGridViewAutoSizeColumnMode.AllCells);
            AddColumnWithFilterHeader(
                () => entity.Descricao,
                DataGridViewAutoSizeColumnMode.Fill);
            AddColumn(() => entity.MarcaDescricao, "Marca", DataGridViewAutoSizeColumnMode.AllCells, DataGridViewContentAlignment.MiddleLeft);
            AddColumn(() => entity.Unidade, DataGridViewAutoSizeColumnMode.ColumnHeader);
            AddColumn(() => entity.QuantidadeEmbalagem, "Qtde Emb", DataGridViewAutoSizeColumnMode.AllCells, "##0.##",
                DataGridViewContentAlignment.MiddleRight);
            // The stock column is added only when configured. The EstoqueParcial pre-filter below
            // applies regardless.
            if (AppConfig.Venda.IsMostrarProdutoEstoqueAtualF9)
            {
                AddColumn(() => entity.EstoqueParcial, "Estoque", DataGridViewAutoSizeColumnMode.AllCells, "##0.##",
                    DataGridViewContentAlignment.MiddleRight);
            }
            AddColumn(() => entity.PrecoTabela, "Pr. Venda", DataGridViewAutoSizeColumnMode.AllCells, PdvFormatUtils.GetPrecoUnitarioFormat(),
                DataGridViewContentAlignment.MiddleRight);

            // These fields are fetched without columns because MostrarProdutoDetalhe and the stock
            // refresh read them from the row object.
            FieldList.Add(() => entity.PrecoAtacado);
            FieldList.Add(() => entity.QuantidadeAtacado);
            FieldList.Add(() => entity.Cor);
            FieldList.Add(() => entity.IsKit);
            FieldList.Add(() => entity.EstoqueAtual);

            // Same flag that makes SetCriteria look up ProdutoReferenciaVO for the typed text.
            if (AppConfig.Venda.IsConsultarProdutoPorReferenciaF9)
            {
                AddFilterHeader("Referência");
            }

            if (AppConfig.Venda.IsConsultarProdutoPorLocalizacaoF9)
            {
                FieldList.Add(() => entity.Localizacao);
                AddFilter(() => entity.Localizacao, "Localização");
            }

            if (AppConfig.Venda.IsConsultarProdutoPorMarcaF9)
            {
                AddFilter(() => entity.MarcaDescricao, "Marca");
            }

            // Without throwEx a configuration failure yields null, and the search then runs with
            // no price-table pre-filter.
            var tabelaPrecoId = GetTabelaPrecoId();
            if (tabelaPrecoId.HasValue)
            {
                AddPreFilter(() => entity.TabelaPrecoId, tabelaPrecoId.Value, Veltatec.Data.Framework.Enum.JunctionEnum.AND);
            }

            // Unchecked keeps only products with EstoqueParcial greater than zero. For example, a
            // product with 0 partial stock is left out.
            if (!chkProdutoEstoqueInsuficiente.Checked)
            {
                AddPreFilter(() => entity.EstoqueParcial, 0, Veltatec.Data.Framework.Enum.OperatorEnum.Maior, Veltatec.Data.Framework.Enum.JunctionEnum.AND);
            }

            OnSetCriteria = SetCriteria;
            SetOrder(() => entity.Descricao, Veltatec.Data.Framework.Enum.OrderByEnum.ASC);
            // Runs after the Id column exists, and shows or hides it according to configuration.
            HabilitarDesabilitarColuna(() => entity.Id, AppConfig.Venda.IsMostrarProdutoCodigoF9);

            return base.Consultar();
        }

        #endregion [ Base Overrides Methods ]

        #region [ Instance Methods ]

        private void SetCriteria(
            Veltatec.Data.Framework.Manager.IEntityManager em,
            ProdutoVW entity,
            string text,
            Veltatec.Data.Framework.Criteria.Conjunction preFilters,
            Veltatec.Data.Framework.Criteria.Disjunction filters)
        {
            // Blank text or a lone "%" adds no conditions, so only the pre-filters restrict the
            // result.
            if (text.Trim().Length == 0 || text.Trim() == "%")
            {
                return;
            }

            // Numeric text such as "123" adds Id == 123 as one alternative in the disjunction.
            if (int.TryParse(text, out var idOut))
            {
                filters.Add(() => entity.Id == idOut);
            }

            // A text counts as an EAN only when its length is one EanUtils accepts and it parses
            // as long. It can then match by Id and by Ean at the same time.
            long eanLong = 0;
            if (EanUtils.IsEanLength(text) && long.TryParse(text, out eanLong))
            {
                filters.Add(() => entity.Ean == text);
            }

            // Description matching happens only when neither numeric parse produced a non-zero
            // value. For example, "ARROZ" parses as neither and reaches this branch.
            if (idOut == 0 && eanLong == 0)
            {
                if (IsConsultaPorTextoLivre)
                {
                    void ConsultaPorTextoLivre()
                    {
                        // One word adds a contains condition to the OR filters. Several words each
                        // add a contains condition, with "%" stripped, to the AND pre-filters. For
                        // example, "ARROZ TIPO" requires both %ARROZ% and %TIPO% in any order.
                        var likeOptions = text.Split(' ');

                        if (likeOptions.Length == 1)
                        {
                            filters.Add(() => entity.Descricao.IsLike($"%{text}%"));

                            return;
                        }

                        foreach (var item in likeOptions)
                        {
                            var tmp = item.Replace("%" , "");
                            preFilters.Add(() => entity.Descricao.IsLike($"%{tmp}%"));
                        }
                    }

                    ConsultaPorTextoLivre();
                }
                else
                {
                    // Without free-text search the description must start with the typed text.
                    filters.Add(() => entity.Descricao.IsLike($"{text}%"));
                }
            }

            // The reference lookup needs the configuration flag and at least three characters. Its
            // matches add further OR alternatives to those above.
            if (!AppConfig.Venda.IsConsultarProdutoPorReferenciaF9
                || text.Length < 3)
            {
                return;
            }

            var produtoReferencia = new ProdutoReferenciaVO();

            // Reads the ProdutoId of at most 15 ProdutoReferenciaVO rows whose Referencia starts
            // with the text, using the same entity manager as the main search.
            var listEncontrados = Veltatec.Data.Framework.SqlCommand.QueryCommand
                .Of(em, produtoReferencia)
                .Select(() => (object)produtoReferencia.ProdutoId)
                .Where(Veltatec.Data.Framework.Criteria.DetachedCriteria.New(() => produtoReferencia.Referencia.IsLike(text, Veltatec.Data.Framework.Criteria.MatchMode.Start)))
                .Max(15)
                .ToList<ProdutoReferenciaVO>();

            // Duplicate product ids from several matching references collapse to one Id == id
            // condition each.
            var arr = listEncontrados.Select(x => x.ProdutoId).Distinct().ToArray();

            foreach (var id in arr)
            {
                filters.Add(() => entity.Id == id);
            }
        }

        /// <summary>
        /// A missing row clears the panel. Otherwise the panel setters are queued with BeginInvoke,
        /// so they run after the current grid event finishes.
        /// </summary>
        private void MostrarProdutoDetalhe(int rowIndex)
        {
            var produto = DataGrid.GetDataRow<ProdutoVW>(rowIndex);

            if (produto == null)
            {
                GetBottomControl<PanelProdutoBottomDetalhe>().ClearAllFields();
                return;
            }

            var panelProduto = GetBottomControl<PanelProdutoBottomDetalhe>();

            BeginInvoke(new MethodInvoker(() =>
            {
                panelProduto.SetDescricao(produto.Descricao, produto.Cor);
                panelProduto.SetLocalizacao(produto.Localizacao);
                panelProduto.SetPrecoAtacado(produto.PrecoAtacado);
                panelProduto.SetQuantidadePrecoAtacado(produto.QuantidadeAtacado);
                panelProduto.SetPrecoVenda(produto.PrecoTabela);
                panelProduto.SetEstoqueParcial(produto.EstoqueParcial);
            }));
        }

        #endregion [ Instance Methods ]

        #region [ Events Private Methods ]

        /// <summary>
        /// RowEnter fires before the row becomes current, so the event's RowIndex is used rather
        /// than CurrentRow.
        /// </summary>
        private void DataGrid_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                MostrarProdutoDetalhe(e.RowIndex);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void DataGrid_DataSourceChanged(object sender, EventArgs e)
        {
            try
            {
                // The stock button needs only rows. The price button also needs price tables or
                // cost-price display to be enabled, and any exception here disables both.
                var hasData = DataGrid.GetDataSource<ProdutoVW>().Count > 0;

                btnTabelaPrecos.Enabled = hasData
                    && (AppConfig.Venda.IsHabilitaTabelaPreco
                        || AppConfig.Venda.IsMostrarProdutoPrecoCustoF9);
                btnConsultaEstoque.Enabled = hasData;
            }
            catch
            {
                btnTabelaPrecos.Enabled = false;
                btnConsultaEstoque.Enabled = false;
            }
        }

        /// <summary>
        /// Clears stale details before a new search fills the grid.
        /// </summary>
        private void FrmProduto_EfetuarConsultaInit(object sender, EventArgs e)
        {
            try
            {
                GetBottomControl<PanelProdutoBottomDetalhe>().ClearAllFields();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void FrmProduto_EfetuarConsultaFinally(object sender, EventArgs e)
        {
            try
            {
                // After each search the first row's details are shown, since RowEnter may not fire
                // for a row that is already current.
                if (DataGrid.DataSource != null)
                {
                    MostrarProdutoDetalhe(0);
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// The search box gets focus and the reading, validated as EAN when configured, and
        /// PerformTrigger then runs the search. An empty reading is ignored.
        /// </summary>
        private void AcbrLcb_OnLeCodigo(object sender, EventArgs e)
        {
            try
            {
                if (!TxtPesquisa.Focused)
                {
                    TxtPesquisa.Focus();
                }

                var leitura = LeitorSerialHelper.GetLeitura((ACBrLCB)sender, AppConfig.LeitorSerial.ValidarEan);

                if (StringUtils.IsEmpty(leitura))
                {
                    return;
                }

                TxtPesquisa.Text = leitura;
                TxtPesquisa.Focus();

                TxtPesquisa.PerformTrigger();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Detaches from the shared global reader so it no longer reaches this form.
        /// </summary>
        private void FrmProduto_FormClosing(object sender, FormClosingEventArgs e)
        {
            acbrLcb.OnLeCodigo -= AcbrLcb_OnLeCodigo;
        }

        #endregion [ Events Private Methods ]

        #region [ Buttons ]

        /// <summary>
        /// Both buttons start disabled and are bound to function keys, F8 for stock and F9 for
        /// prices, with consultar: true.
        /// </summary>
        private void CreateButtons()
        {
            btnConsultaEstoque = new Veltatec.Util.Lib.Windows.Controls.PButton()
            {
                Text = "Estoque",
                Image = PDVResources.ImgBtnEstoque,
                Enabled = false
            };
            btnConsultaEstoque.Click += BtnConsultaEstoque_Click;
            this.AddNewActionKey(btnConsultaEstoque, Keys.F8, consultar: true);
            bottomBar.AddButton(btnConsultaEstoque, 150);

            // Visibility is fixed at creation from configuration and the number of price tables,
            // while Enabled is updated per result in DataGrid_DataSourceChanged.
            btnTabelaPrecos = new Veltatec.Util.Lib.Windows.Controls.PButton()
            {
                Text = "Preços",
                Image = PDVResources.ImgBtnTabelaPreco,
                Enabled = false,
                Visible = AppConfig.Venda.IsMostrarProdutoPrecoCustoF9
                           || TabelaPrecoBusines.ContemMultiplasTabelasDePrecos()
            };
            btnTabelaPrecos.Click += BtnTabelaPrecos_Click;
            this.AddNewActionKey(btnTabelaPrecos, Keys.F9, consultar: true);
            bottomBar.AddButton(btnTabelaPrecos, 150);
        }

        /// <summary>
        /// Fetches fresh stock for the current product in the background.
        /// ConsultarEstoqueTaskCompleted resets the wait cursor, while the finally block refocuses
        /// the search box right away without waiting for the task.
        /// </summary>
        private void BtnConsultaEstoque_Click(object sender, EventArgs e)
        {
            try
            {
                if (DataGrid.Rows.Count <= 0 || DataGrid.CurrentRow == null)
                {
                    return;
                }

                var produto = DataGrid.GetCurrentDataRow<ProdutoVW>();

                Cursor = Cursors.WaitCursor;

                TaskUtils.RunContinueWith(
                    () => ProdutoHelper.ReceiveAndGetProdutoEstoque(produto.Id),
                    ConsultarEstoqueTaskCompleted);
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
            finally
            {
                TxtPesquisa.Focus();
                TxtPesquisa.SelectAll();
            }
        }

        /// <summary>
        /// Cancellation, a fault or a null product end without change, and a fault is routed to
        /// AnalisarExcecao. Otherwise the fetched EstoqueAtual is written to both stock fields of
        /// the current row.
        /// </summary>
        private void ConsultarEstoqueTaskCompleted(TaskCompletionResult<ProdutoVW> result)
        {
            try
            {
                Cursor = Cursors.Default;

                if (result.IsCanceled)
                {
                    return;
                }

                if (result.IsFaulted)
                {
                    AnalisarExcecao(result.Exception);
                    return;
                }

                var produto = result.Result;

                if (produto == null)
                {
                    return;
                }

                if (DataGrid.Rows.Count > 0 && DataGrid.CurrentRow != null)
                {
                    DataGrid.GetCurrentDataRow<ProdutoVW>().EstoqueAtual = produto.EstoqueAtual;
                    DataGrid.GetCurrentDataRow<ProdutoVW>().EstoqueParcial = produto.EstoqueAtual;

                    // Repaints the grid so the new stock shows, then refreshes the detail panel
                    // for the same row.
                    DataGrid.Update();
                    DataGrid.Refresh();

                    MostrarProdutoDetalhe(DataGrid.CurrentRow.Index);

                    ToastHelper.ShowToastInfo(this, $"Estoque ({produto.DefaultText}) atualizado com sucesso.");
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Opens the price-table detail for the current product and returns focus to the search box
        /// afterwards.
        /// </summary>
        private void BtnTabelaPrecos_Click(object sender, EventArgs e)
        {
            try
            {
                if (DataGrid.Rows.Count <= 0 || DataGrid.CurrentRow == null)
                {
                    return;
                }

                var produto = DataGrid.GetCurrentDataRow<ProdutoVW>();

                FrmDetalharTabelaPreco.Detalhar(this, produto.Id);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
            finally
            {
                TxtPesquisa.Focus();
                TxtPesquisa.SelectAll();
            }
        }

        /// <summary>
        /// Unchecking adds the EstoqueParcial &gt; 0 pre-filter and checking removes it. A
        /// non-empty search box is re-triggered so the grid reflects the new rule at once.
        /// </summary>
        private void ChkProdutoEstoqueInsuficiente_CheckStateChanged(object sender, EventArgs e)
        {
            try
            {
                var entity = Entity;

                TxtPesquisa.Focus();
                TxtPesquisa.SelectAll();

                var chk = (CheckBox)sender;

                if (!chk.Checked)
                {
                    AddPreFilter(() => entity.EstoqueParcial, 0, Veltatec.Data.Framework.Enum.OperatorEnum.Maior, Veltatec.Data.Framework.Enum.JunctionEnum.AND);
                }
                else
                {
                    RemovePreFilter(() => entity.EstoqueParcial);
                }

                if (TxtPesquisa.Text.Length > 0)
                {
                    IsPodeConfirmar = false;
                    TxtPesquisa.PerformTrigger();
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        #endregion [ Buttons ]

        #region [ Helpers ]

        /// <summary>
        /// Reading the price table from AppConfig can throw. With throwEx false the exception is
        /// swallowed and null returned, and with true it is rethrown unchanged through throw.
        /// </summary>
        private static double? GetTabelaPrecoId(bool throwEx = false)
        {
            try
            {
                return AppConfig.Ambiente.TabelaPreco.Id;
            }
            catch
            {
                if (throwEx)
                {
                    throw;
                }
            }
            return null;
        }

        #endregion [ Helpers ]
    }
}
