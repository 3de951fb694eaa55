/*
 * Runs the fueling screen of the sales point: nozzles (bicos) fill a ListView and pending fuelings
 * fill a checkable grid. From this screen the operator sells a fueling, records it as a
 * calibration (aferição), blocks or unblocks it, or types in a manual fueling.
 * IsAbastecimentoAutomatizado selects the layout. In automated mode the grid drives every action,
 * while in manual mode the grid and totals are removed and only the launch button is used. Loading
 * and each action run through RunTaskContinueWith, which pairs a work function with a completion
 * handler that checks IsCanceled, IsFaulted and Result. Both sides share the fields bicos and
 * abastecimentos, which the selection and key handlers then read. A sale or calibration goes
 * through row selection, a blocked check, authentication, a re-fetch that checks for existing
 * sales, and then either FrmMain or a database transaction followed by printing and sending.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Extensions;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Helpers;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Operacoes.Abastecimento;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Forms.Abastecimento;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Model.Models.Operacoes.Abastecimento;
using PelnoDex.PDV.Properties;
using static Veltatec.Base.Utils.FormaterUtils;
using static Veltatec.Win.UI.Extensions.ControlExtension;
using static Veltatec.Win.UI.Utils.ControlUtils;
using static Veltatec.Win.UI.Utils.DrawingHelper;
using static Veltatec.Win.UI.Utils.SafeNativeMethods;
using static PelnoDex.PDV.Utils.ScrollBarNativeMethods;

#endregion

namespace PelnoDex.PDV.Panels.Venda
{
    /// <summary>
    /// pnlMain is not declared in this class, so it is inherited from PanelGenericoVenda, and
    /// InitializeComponent adds the whole layout into it.
    /// </summary>
    public class PanelAbastecimento : PanelGenericoVenda
    {
        #region Constants

        /// <summary>
        /// Indexes into the ImageList built in InitComponent, so they must follow the order in
        /// which the five images are added there. IMG_BICO is the gray image used for every nozzle
        /// in automated mode. IMG_BICO_COM_ABAST is the uncolored image that
        /// GetImageIndexByCombustivel returns when the fuel name matches no known fuel.
        /// </summary>
        private const Int32 IMG_BICO              = 0;
        private const Int32 IMG_BICO_ETANOL       = 1;
        private const Int32 IMG_BICO_GASOLINA     = 2;
        private const Int32 IMG_BICO_DIESEL       = 3;
        private const Int32 IMG_BICO_COM_ABAST    = 4;

        #endregion

        #region Enum

        /// <summary>
        /// The Description text is shown as the operation name in authentication dialogs. The enum
        /// value also tells ReceiveAbastecimentosCompleted whether to sell or to calibrate.
        /// </summary>
        private enum TipoOperacao
        {
            [Description("Venda")]
            Venda,

            [Description("Aferição")]
            Afericao
        }

        #endregion

        #region Properties

        /// <summary>
        /// Read from AppConfig on every access, so a configuration change is seen the next time it
        /// is evaluated.
        /// </summary>
        [Browsable(false)]
        private static Boolean IsAbastecimentoAutomatizado => AppConfig.Abastecimento.IsAbastecimentoAutomatizado;

        /// <summary>
        /// Only matters for sales. When true, ConfirmarVenda and ImportarAbastecimentoTempVO ask
        /// for a frentista's password before the sale continues.
        /// </summary>
        [Browsable(false)]
        private static Boolean IsRequerSenhaVendedorNaConclusao => AppConfig.Abastecimento.IsRequerSenhaVendedorNaConclusao;

        /// <summary>
        /// The logged operator is used to find the open register session in EfetuarAfericao and is
        /// passed to IncluirAbastecimentoTemp.
        /// </summary>
        [Browsable(false)]
        private static OperadorVO Operador => AppConfig.Ambiente.Operador;

        #endregion

        #region Private Fields

        /// <summary>
        /// Sorted by GetBicoId after each load, with one ListView item added per entry in the same
        /// order. Handlers therefore use listViewBicos.SelectedIndices[0] directly as an index into
        /// this list, so both orders must stay the same.
        /// </summary>
        private IList<AbastecimentoBicoVO> bicos;
        /// <summary>
        /// Full set of pending fuelings from the last refresh. ListViewBicos_ItemSelectionChanged
        /// filters it per nozzle but never changes it.
        /// </summary>
        private IList<AbastecimentoDto>    abastecimentos;
        /// <summary>
        /// Id of the nozzle currently selected, or null. Each refresh and each selection change
        /// clears it, and DataGridAbastecimentos_Enter reads it to decide whether the launch button
        /// is enabled.
        /// </summary>
        private Double?                    bicoIdSelecionado;

        /// <summary>
        /// Width of pnlBicos as designed, captured once in InitComponent. ListViewBicos_Layout uses
        /// it as the base when it widens the panel for a scrollbar and when it restores the panel.
        /// </summary>
        private Int32                      pnlBicosWidth;

        /// <summary>
        /// Recolored lock icons that DataGridAbastecimentos_SelectionChanged swaps into the block
        /// button, so the button shows the opposite of the current row's state.
        /// </summary>
        private Bitmap                     imgLocked;
        private Bitmap                     imgUnlocked;

        #endregion

        #region Constructors

        /// <summary>
        /// InitializeComponent must run first because InitComponent configures, reads and removes
        /// the controls it creates.
        /// </summary>
        public PanelAbastecimento()
        {
            InitializeComponent();
            InitComponent();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets up the grid columns and the event handlers that the designer does not wire. It also
        /// builds the nozzle images and then reshapes the layout for manual mode, or hides the
        /// launch button for automated mode.
        /// </summary>
        private void InitComponent()
        {
            ConfigureDataGrid();

            // CheckedUncheckedRow and CellFormatting are attached here rather than in
            // InitializeComponent. Header clicks use the generic DataGridHelper handler typed to
            // AbastecimentoDto.
            dataGridAbastecimentos.CheckedUncheckedRow   += DataGridAbastecimentos_CheckedUncheckedRow;
            dataGridAbastecimentos.ColumnHeaderMouseClick += DataGridHelper.DataGrid_ColumnHeaderMouseClickGeneric<AbastecimentoDto>;
            dataGridAbastecimentos.CellFormatting         += DataGridAbastecimentos_CellFormatting;

            btnAtualizar.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnAtualizar);
            btnLancarAbastecimento.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnAbastecimento);
            btnConfirmarVenda.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnVenda);
            btnConfirmarAfericao.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnCheckedCircle);
            btnBloquearDesbloquearAbastecimento.SetImage(Veltatec.Win.UI.Properties.Resources.ImgBtnLocked);

            lblBicoSelecionado.Font = new Font(lblBicoSelecionado.Font, FontStyle.Bold);

            lblTotalPendente.SetLargeFontSize(FontStyle.Bold);
            lblTotalSelecionado.SetLargeFontSize(FontStyle.Bold);
            lblTotalSeparador.SetLargeFontSize();

            listViewBicos.Font = new Font(listViewBicos.Font, FontStyle.Bold);

            // All five images come from the same pump bitmap, each resized to 48x48 and then
            // recolored. Their order is gray default, green, red, royal blue, and one without a
            // target color, which matches the IMG_BICO* constants 0 to 4.
            var imageList = new ImageList
            {
                ColorDepth           = ColorDepth.Depth32Bit,
                ImageSize            = new Size(48, 48),
                TransparentColor     = Color.Transparent,
                Images =
                {
                    ApplyColorSubstitution(ResizeBitmap(Properties.Resources.ImgAbastBomba, 48, 48), Color.FromArgb(171, 171, 171)), // Padrão
                    ApplyColorSubstitution(ResizeBitmap(Properties.Resources.ImgAbastBomba, 48, 48), Color.Green),                    // Etanol
                    ApplyColorSubstitution(ResizeBitmap(Properties.Resources.ImgAbastBomba, 48, 48), Color.Red),                      // Gasolina
                    ApplyColorSubstitution(ResizeBitmap(Properties.Resources.ImgAbastBomba, 48, 48), Color.RoyalBlue),                // Diesel
                    ApplyColorSubstitution(ResizeBitmap(Properties.Resources.ImgAbastBomba, 48, 48))                                  // Tem abastecimento
                }
            };

            listViewBicos.LargeImageList = imageList;

            // The color legend below the nozzle list reuses the ListView images, so the legend
            // always matches the nozzle icons.
            imgEtanol.Image   = imageList.Images[IMG_BICO_ETANOL];
            imgGasolina.Image = imageList.Images[IMG_BICO_GASOLINA];
            imgDiesel.Image   = imageList.Images[IMG_BICO_DIESEL];

            // Each icon is recolored once here, so the selection handler only swaps references.
            imgLocked         = ApplyColorSubstitution(Veltatec.Win.UI.Properties.Resources.ImgBtnLocked);
            imgUnlocked       = ApplyColorSubstitution(Veltatec.Win.UI.Properties.Resources.ImgBtnUnlocked);

            // Captured before any scrollbar adjustment so that it stays the baseline width.
            pnlBicosWidth     = pnlBicos.Width;

            // Manual mode removes the grid and the totals panel from the layout. It hides the
            // sale, calibration and block buttons, makes column 0 take 100% and deletes the second
            // column style so the nozzle panel fills the width. After this the grid is no longer
            // in the layout, but later code still sets its DataSource.
            if (!IsAbastecimentoAutomatizado)
            {
                dataGridAbastecimentos.Enabled = false;
                dataGridAbastecimentos.Visible = false;

                btnConfirmarVenda.Visible = false;
                btnConfirmarAfericao.Visible = false;
                btnBloquearDesbloquearAbastecimento.Visible = false;
                pnlAbastecimento.Controls.Remove(dataGridAbastecimentos);

                pnlAbastecimento.ColumnStyles[0].SizeType = SizeType.Percent;
                pnlAbastecimento.ColumnStyles[0].Width    = 100f;
                pnlAbastecimento.ColumnStyles.RemoveAt(1);

                pnlAbastecimento.Controls.Remove(pnlTotais);

                pnlBicos.Margin       = new Padding(1);
                pnlBicos.BackColor    = listViewBicos.BackColor;
                
                pnlCores.Margin       = new Padding(1, 10, 1, 1);
            }
            else
            {
                // In automated mode fuelings come from the grid, so the manual launch button is
                // hidden.
                btnLancarAbastecimento.Visible = false;
            }
        }

        /// <summary>
        /// Columns are bound through DataPropertyName to AbastecimentoDto properties. Their Name
        /// values also matter, because DataGridAbastecimentos_CellFormatting switches on
        /// "IsBloqueado", "BicoId" and "VendedorDescricao" and reads the cell named
        /// "BicoAlternativo".
        /// </summary>
        private void ConfigureDataGrid()
        {
            dataGridAbastecimentos.ConfigureDefaultAttributes();
            dataGridAbastecimentos.SetDefaultFontSize();

            // Unbound checkbox column whose checked count (CheckedRowsCount) decides whether
            // actions use the checked rows or the current row. Several checked rows can be sold
            // together.
            dataGridAbastecimentos.AddColumn(new DataGridViewCheckBoxColumn
            {
                Name         = "CheckBoxColumn",
                HeaderText   = "Mesclar",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader
            });

            // Hidden but bound. ReceiveAbastecimentosTask re-fetches the selected fuelings by this
            // Id.
            dataGridAbastecimentos.AddColumn(new DataGridViewTextBoxColumn
            {
                Name = nameof(AbastecimentoDto.Id),
                DataPropertyName = nameof(AbastecimentoDto.Id),
                HeaderText = "ID",
                Visible = false
            });

            dataGridAbastecimentos.AddColumn(new DataGridViewTextBoxColumn
            {
                Name = nameof(AbastecimentoDto.DataHora),
                DataPropertyName = nameof(AbastecimentoDto.DataHora),
                HeaderText = "Data/Hora",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Format = "dd/MM/yyyy HH:mm"
                }
            });

            // Format "00" pads numeric ids, so 3 shows as "03". When BicoAlternativo has a value,
            // DataGridAbastecimentos_CellFormatting replaces this value with it.
            dataGridAbastecimentos.AddColumn(new DataGridViewTextBoxColumn
            {
                Name = nameof(AbastecimentoDto.BicoId),
                DataPropertyName = nameof(AbastecimentoDto.BicoId),
                HeaderText = "Bico",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Format = "00"
                }
            });

            // Hidden, but it must stay in the grid because CellFormatting looks this cell up by
            // name for each BicoId cell.
            dataGridAbastecimentos.AddColumn(new DataGridViewTextBoxColumn
            {
                Name = nameof(AbastecimentoDto.BicoAlternativo),
                DataPropertyName = nameof(AbastecimentoDto.BicoAlternativo),
                HeaderText = "Bico",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Format = "00"
                },
                Visible = false
            });

            dataGridAbastecimentos.AddColumn(new DataGridViewTextBoxColumn
            {
                Name = nameof(AbastecimentoDto.ProdutoDescricao),
                DataPropertyName = nameof(AbastecimentoDto.ProdutoDescricao),
                HeaderText = "Combustível",
                MinimumWidth = 100,
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
            });

            // The raw Boolean value is turned into "Sim" or "Não" in CellFormatting.
            dataGridAbastecimentos.AddColumn(new DataGridViewTextBoxColumn
            {
                Name = nameof(AbastecimentoDto.IsBloqueado),
                DataPropertyName = nameof(AbastecimentoDto.IsBloqueado),
                HeaderText = "Bloq?",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells
            });

            // Three decimals with right alignment, so a volume of 12.5 shows as 12.500.
            dataGridAbastecimentos.AddColumn(new DataGridViewTextBoxColumn
            {
                Name = nameof(AbastecimentoDto.VolumeTotal),
                DataPropertyName = nameof(AbastecimentoDto.VolumeTotal),
                HeaderText = "Volume",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Format = "0.000",
                    Alignment = DataGridViewContentAlignment.MiddleRight
                }
            });

            // Group separator and two decimals, following the current culture, so 1234.5 shows as
            // 1,234.50 or 1.234,50.
            dataGridAbastecimentos.AddColumn(new DataGridViewTextBoxColumn
            {
                Name = nameof(AbastecimentoDto.PrecoTotal),
                DataPropertyName = nameof(AbastecimentoDto.PrecoTotal),
                HeaderText = "Valor",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Format = "#,##0.00",
                    Alignment = DataGridViewContentAlignment.MiddleRight
                }
            });

            // CellFormatting cuts this text down to its first word.
            dataGridAbastecimentos.AddColumn(new DataGridViewTextBoxColumn
            {
                Name = nameof(AbastecimentoDto.VendedorDescricao),
                DataPropertyName = nameof(AbastecimentoDto.VendedorDescricao),
                HeaderText = "Frentista",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader
            });
        }

        /// <summary>
        /// Disables all four action buttons. They are enabled again after a data load, a row check
        /// or a nozzle selection.
        /// </summary>
        internal void CarregarPanelAbastecimento()
        {
            btnLancarAbastecimento.Enabled               = false;
            btnConfirmarAfericao.Enabled                 = false;
            btnConfirmarVenda.Enabled                    = false;
            btnBloquearDesbloquearAbastecimento.Enabled  = false;
        }

        /// <summary>
        /// Panel-level shortcuts. A always refreshes and L needs the launch button enabled. B, F11
        /// and F12 also need the grid to have focus. SuppressKeyPress stops the key from reaching
        /// the focused control, and any exception goes to AnalisarExcecao.
        /// </summary>
        public void DoKeyDown(KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.A)
                {
                    e.SuppressKeyPress = true;
                    AtualizarDataGrid();
                }
                else if (e.KeyCode == Keys.L && btnLancarAbastecimento.Enabled)
                {
                    e.SuppressKeyPress = true;
                    LancarAbastecimento();
                }
                else if (e.KeyCode == Keys.B && btnBloquearDesbloquearAbastecimento.Enabled && dataGridAbastecimentos.Focused)
                {
                    e.SuppressKeyPress = true;
                    BloquearDesbloquearAbastecimento();
                }
                else if (e.KeyCode == Keys.F11 && btnConfirmarAfericao.Enabled && dataGridAbastecimentos.Focused)
                {
                    e.SuppressKeyPress = true;
                    ConfirmarAfericao();
                }
                else if (e.KeyCode == Keys.F12 && btnConfirmarVenda.Enabled && dataGridAbastecimentos.Focused)
                {
                    e.SuppressKeyPress = true;
                    ConfirmarVenda();
                }
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        internal void AtualizarAbastecimentos()
        {
            // Manual mode with nozzles already listed does not reload. It only syncs the launch
            // button to the current selection and focuses the list. Any other case, including a
            // first visit with an empty list, does a full reload.
            if (!IsAbastecimentoAutomatizado && listViewBicos.Items.Count > 0)
            {
                btnLancarAbastecimento.Enabled = listViewBicos.SelectedIndices.Count > 0;
                listViewBicos.Focus();
            }
            else
            {
                btnAtualizar.Focus();
                AtualizarDataGrid();
            }
        }

        /// <summary>
        /// Clears every piece of selection and data state on the UI before the background load
        /// starts, so nothing stale can be acted on while loading. Empty arrays are used instead of
        /// null so later Count reads stay valid.
        /// </summary>
        private void AtualizarDataGrid()
        {
            listViewBicos.Items.Clear();

            bicoIdSelecionado                            = null;
            lblBicoSelecionado.Text                      = String.Empty;
            btnLancarAbastecimento.Enabled               = false;
            bicos                                        = new AbastecimentoBicoVO[] { };
            abastecimentos                               = new AbastecimentoDto[] { };
            dataGridAbastecimentos.DataSource            = abastecimentos;

            // Zero values are passed directly because the grid source was just emptied.
            MostrarTotais(0, 0);

            // AtualizarDataGridTask does the fetching and AtualizarDataGridTaskCompleted fills the
            // controls with its result.
            RunTaskContinueWith("Atualizando abastecimento(s)", 
                AtualizarDataGridTask, 
                AtualizarDataGridTaskCompleted
            );
        }

        /// <summary>
        /// Carries both fetched lists from the work function to the completion handler, so neither
        /// is written to the fields off the UI path.
        /// </summary>
        private sealed class AtualizaDataGridResult
        {
            public IList<AbastecimentoBicoVO> Bicos         { get; set; }
            public IList<AbastecimentoDto>    Abastecimentos{ get; set; }
        }

        /// <summary>
        /// Fetches the nozzles, passing whether the sale state is free, and aborts the whole
        /// refresh if any nozzle has no product. Nozzles are checked before fuelings are fetched,
        /// so a bad nozzle leaves the screen with empty lists and the exception goes to
        /// AnalisarExcecao in the completion handler.
        /// </summary>
        private AtualizaDataGridResult AtualizarDataGridTask()
        {
            var bicosTmp = AbastecimentoHelper.GetBicos(EstadoVenda.IsEstadoLivre());

            var bicoProdutoInvalido = bicosTmp.FirstOrDefault(bico => bico.Produto == null);

            if (bicoProdutoInvalido != null)
            {
                var bicoId = GetBicoId(bicoProdutoInvalido);
                // Produto is null here, so the product id is read through GetFieldValue. A nonzero
                // id is included in the message and zero gives the shorter text.
                var produtoId = bicoProdutoInvalido.GetFieldValue(e => e.Produto.Id);
                if (produtoId != 0)
                    throw new InvalidOperationException($"Bico '{bicoId}' com combustível (Id: {produtoId}) inválido no Sistema Gestor.");
                throw new InvalidOperationException($"Bico '{bicoId}' com combustível inválido no Sistema Gestor.");
            }
            
            var abastecimentosTmp = AbastecimentoHelper.ReceiveAndGetAbastecimentosModel();

            return new AtualizaDataGridResult
            {
                Bicos = bicosTmp,
                Abastecimentos = abastecimentosTmp
            };
        }

        /// <summary>
        /// A cancelled load returns and keeps the cleared state set by AtualizarDataGrid. A faulted
        /// load rethrows into the outer catch so AnalisarExcecao reports it.
        /// </summary>
        private void AtualizarDataGridTaskCompleted(TaskCompletionResult<AtualizaDataGridResult> taskCompletion)
        {
            try
            {
                if (taskCompletion.IsCanceled)
                    return;

                if (taskCompletion.IsFaulted)
                    throw taskCompletion.Exception;

                var result = taskCompletion.Result;

                // Sorting by the nozzle identifier fixes the order that both the ListView items
                // and index lookups into bicos depend on.
                bicos = result.Bicos
                              .OrderBy(bico => GetBicoId(bico))
                              .ToArray();

                abastecimentos = result.Abastecimentos;

                try
                {
                    Cursor = Cursors.WaitCursor;

                    foreach (var bico in bicos)
                    {
                        // The item's visible text is bico.Id padded to two digits (7 gives "07")
                        // and its Name key is GetBicoId. Automated mode starts every nozzle gray,
                        // while manual mode colors each one by fuel right away.
                        var BicoId = GetBicoId(bico);

                        var text   = Convert.ToString(bico.Id).PadLeft(2, '0');
                        var key    = BicoId;
                        var image  = IsAbastecimentoAutomatizado ? IMG_BICO : GetImageIndexByCombustivel(bico.Produto?.DefaultText);

                        listViewBicos.Items.Add(text, key, image);
                    }

                    dataGridAbastecimentos.DataSource = abastecimentos;

                    // Calibration needs the free state. Sale and block accept the free or sale
                    // state. All three need at least one pending fueling.
                    btnConfirmarAfericao.Enabled                = EstadoVenda.IsEstadoLivre()     && abastecimentos.Count > 0;
                    btnConfirmarVenda.Enabled                   = EstadoVenda.IsEstadoLivreOuVenda() && abastecimentos.Count > 0;
                    btnBloquearDesbloquearAbastecimento.Enabled = EstadoVenda.IsEstadoLivreOuVenda() && abastecimentos.Count > 0;

                    // No pending fuelings: automated mode focuses refresh, while manual mode
                    // focuses the list and selects the only nozzle when there is exactly one,
                    // which fires ItemSelectionChanged. These returns skip MostrarTotais and grid
                    // focus, but the finally still restores the cursor.
                    if (abastecimentos.Count == 0)
                    {
                        if (IsAbastecimentoAutomatizado)
                        {
                            btnAtualizar.Focus();
                            return;
                        }
                        else
                        {
                            listViewBicos.Focus();
                            if (listViewBicos.Items.Count == 1)
                            {
                                listViewBicos.Items[0].Focused = true;
                                listViewBicos.Items[0].Selected = true;
                            }
                            return;
                        }
                    }
                    else
                    {
                        // Only nozzles with pending fuelings get a fuel color in automated mode,
                        // and the rest stay gray. FindItemWithText returns the first item whose
                        // text starts with the given id string. The matching bico is then found by
                        // comparing the item's Name, converted to a number, with each bico Id.
                        var bicosTmp = abastecimentos.Select(AbastecimentoDTO => GetBicoId(AbastecimentoDTO))
                                                     .Distinct()
                                                     .ToArray();

                        foreach (var bicoTmp in bicosTmp)
                        {
                            var item = listViewBicos.FindItemWithText(bicoTmp);
                            if (item != null)
                            {
                                var produtoDefaultText = bicos.FirstOrDefault(b => b.Id == item.Name.ToDouble())?.Produto?.DefaultText;
                                item.ImageIndex = GetImageIndexByCombustivel(produtoDefaultText);
                            }
                        }
                    }
                }
                finally
                {
                    Cursor = Cursors.Default;
                }

                // Totals are taken from the grid's data source, which is now the full list.
                MostrarTotais();

                dataGridAbastecimentos.Focus();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }



        /// <summary>
        /// Each of the three overloads passes through to AbastecimentoBusiness.GetBicoId. The DTO
        /// overload passes both BicoAlternativo and the numeric BicoId.
        /// </summary>
        private string GetBicoId(AbastecimentoBicoVO bico)
        {
            return AbastecimentoBusiness.GetBicoId(bico);
        }
        private string GetBicoId(AbastecimentoTempVO abastecimento)
        {
            return AbastecimentoBusiness.GetBicoId(abastecimento.Bico);
        }
        private string GetBicoId(AbastecimentoDto AbastecimentoDTO)
        {
            return AbastecimentoBusiness.GetBicoId(AbastecimentoDTO.BicoAlternativo, AbastecimentoDTO.BicoId.ToDouble());
        }




        /// <summary>
        /// Shows the nozzle, volume and price of the blocked fueling and then gives focus back to
        /// the grid.
        /// </summary>
        private void MostrarMensagemDeAbastecimentoBloqueado(String bicoId, Decimal volumeTotal, Decimal precoTotal)
        {
            var extra = FormatExtraBico(bicoId, volumeTotal, precoTotal);

            ShowInformation($"Abastecimento Bloquado.{NewLine(2)}{extra}{NewLine(1)}");

            dataGridAbastecimentos.Focus();
        }

        /// <summary>
        /// Reports only the first blocked row. It returns true so the caller stops the whole
        /// action, even when the other selected rows are not blocked.
        /// </summary>
        private Boolean ChecarSeContemAbastecimentoBloqueado(IList<AbastecimentoDto> abastecimentos)
        {
            var abastecimento = abastecimentos.FirstOrDefault(a => a.IsBloqueado);
            if (abastecimento != null)
            {
                MostrarMensagemDeAbastecimentoBloqueado(GetBicoId(abastecimento), abastecimento.VolumeTotal, abastecimento.PrecoTotal);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same check, run after the re-fetch in ReceiveAbastecimentosCompleted, so a block made
        /// after the grid was loaded also stops the action.
        /// </summary>
        private Boolean ChecarSeContemAbastecimentoBloqueado(IList<AbastecimentoTempVO> abastecimentos)
        {
            var abastecimento = abastecimentos.FirstOrDefault(a => a.IsBloqueado);
            if (abastecimento != null)
            {
                MostrarMensagemDeAbastecimentoBloqueado(GetBicoId(abastecimento), abastecimento.VolumeTotal, abastecimento.PrecoTotal);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Used when ReceiveAbastecimentosTask finds the fueling already in a sale. The message is
        /// shown as information rather than as an error.
        /// </summary>
        private void MostrarMensagemDeAbastecimentoEmVenda(String msg)
        {
            ShowInformation(msg);

            dataGridAbastecimentos.Focus();
        }

        private String GetMensagemDeAbastecimentoEmVendaAbertaOuNaoEnviada(VendaItemAbastecimentoVW vendaItemAbastecimento)
        {
            return AbastecimentoBusiness.GetMensagemDeAbastecimentoEmVendaAbertaOuNaoEnviada(vendaItemAbastecimento);
        }

        private String GetMensagemDeAbastecimentoEmVendaValida(VendaItemAbastecimentoVW vendaItemAbastecimento)
        {
            return AbastecimentoBusiness.GetMensagemDeAbastecimentoEmVendaValida(vendaItemAbastecimento);
        }

        private void ShowNecessarioSelecionarUmAbastecimento()
        {
            ShowInformation("É necessário selecionar um abastecimento.");
        }

        private void ShowNecessarioSelecionarPeloMenosUmAbastecimento()
        {
            ShowInformation("É necessário selecionar pelo menos um abastecimento.");
        }

        private void ShowNecessarioSelecionarApenasUmAbastecimento()
        {
            ShowInformation("É necessário selecionar apenas um abastecimento.");
        }

        /// <summary>
        /// Calibration works on exactly one fueling: the single checked row, or the current row
        /// when nothing is checked. The order of steps is selection checks, then the blocked check,
        /// then supervisor authentication, then a background re-fetch. The supervisor and extra
        /// text from authentication go through the task result to EfetuarAfericao.
        /// </summary>
        private void ConfirmarAfericao()
        {
            if (dataGridAbastecimentos.CheckedRowsCount == 0 && dataGridAbastecimentos.CurrentRow == null)
            {
                ShowNecessarioSelecionarUmAbastecimento();

                dataGridAbastecimentos.Focus();
            }
            else if (dataGridAbastecimentos.CheckedRowsCount > 1)
            {
                ShowNecessarioSelecionarApenasUmAbastecimento();

                dataGridAbastecimentos.Focus();
            }
            else
            {
                IList<AbastecimentoDto> abastecimentosDto;

                try
                {
                    Cursor = Cursors.WaitCursor;

                    // This branch is reached only with zero or one checked rows, so zero here
                    // means the current row is used.
                    if (dataGridAbastecimentos.CheckedRowsCount == 1)
                    {
                        abastecimentosDto = dataGridAbastecimentos.GetCheckedRows<AbastecimentoDto>();
                    }
                    else
                    {
                        var abastecimento = dataGridAbastecimentos.GetCurrentDataRow<AbastecimentoDto>();
                        abastecimentosDto = new AbastecimentoDto[] { abastecimento };
                    }

                    // Returning inside try still runs the finally, so the wait cursor is always
                    // reset.
                    if (ChecarSeContemAbastecimentoBloqueado(abastecimentosDto))
                        return;
                }
                finally
                {
                    Cursor = Cursors.Default;
                }

                var volumeTotal = abastecimentosDto.Sum(a => a.VolumeTotal);
                var precoTotal  = abastecimentosDto.Sum(a => a.PrecoTotal);

                // A refused or cancelled authentication ends the action with no change.
                if (!AutenticarSupervisorAfericao(volumeTotal, precoTotal, out var extra, out var supervisor))
                    return;

                RunTaskContinueWith("Atualizando abastecimento",
                    () => ReceiveAbastecimentosTask(abastecimentosDto, TipoOperacao.Afericao, extra, supervisor),
                    ReceiveAbastecimentosCompleted
                );
            }
        }

        /// <summary>
        /// A sale takes every checked row, or the current row when none is checked. After the
        /// blocked check, and only in automated mode with the vendor password on, the rows go
        /// through frentista assignment and authentication. A cancel at any dialog returns with
        /// focus on the grid and nothing sent.
        /// </summary>
        private void ConfirmarVenda()
        {
            IList<AbastecimentoDto> abastecimentosDto;

            if (dataGridAbastecimentos.CheckedRowsCount == 0 && dataGridAbastecimentos.CurrentRow == null)
            {
                ShowNecessarioSelecionarPeloMenosUmAbastecimento();

                dataGridAbastecimentos.Focus();
                return;
            }

            try
            {
                Cursor = Cursors.WaitCursor;

                if (dataGridAbastecimentos.CheckedRowsCount > 0)
                {
                    abastecimentosDto = dataGridAbastecimentos.GetCheckedRows<AbastecimentoDto>();
                }
                else
                {
                    var abastecimento = dataGridAbastecimentos.GetCurrentDataRow<AbastecimentoDto>();
                    abastecimentosDto = new AbastecimentoDto[] { abastecimento };
                }

                if (ChecarSeContemAbastecimentoBloqueado(abastecimentosDto))
                    return;
            }
            finally
            {
                Cursor = Cursors.Default;
            }

            if (IsAbastecimentoAutomatizado && IsRequerSenhaVendedorNaConclusao)
            {
                // Autenticar Frentista dos abastecimentos abertos...
                var operacao       = TipoOperacao.Venda.Description();
                // Open fuelings are rows with no frentista yet. They must be claimed by an
                // authenticated vendor before the sale.
                var abastecimentos = abastecimentosDto.Where(abastecimento => !abastecimento.VendedorId.HasValue).ToList();

                Decimal volumeTotal;
                Decimal precoTotal;
                Int32   quantidade;

                // Caso exista la autenticar, caso contrario incluir os jah atendidos
                if (abastecimentos.Count > 0)
                {
                    // Totals of the open rows only. For example, rows of 20.000 L at 120.00 and
                    // 15.000 L at 90.00 give volume 35.000, price 210.00 and quantity 2.
                    volumeTotal   = abastecimentos.Sum(x => x.VolumeTotal);
                    precoTotal    = abastecimentos.Sum(x => x.PrecoTotal);
                    quantidade    = abastecimentos.Count;

                    // Plural suffixes follow the quantity: 2 gives "dos Abastecimentos" and 1
                    // gives "do Abastecimento".
                    var extraAbastecimentos = $"Atribuição de Frentista do{(quantidade > 1 ? "s" : "")} Abastecimento{(quantidade > 1 ? "s" : "")}{NewLine(1)}";
                    var extra               = FormatExtra(extraAbastecimentos, volumeTotal, precoTotal, quantidade);

                    if (!FrmAutenticaPessoa.AutenticarVendedor(operacao, extra, out var vendedor))
                    {
                        dataGridAbastecimentos.Focus();
                        return;
                    }

                    // Attended rows are captured before the list is replaced. The rebuilt list
                    // puts the open rows first, now carrying the authenticated vendor's Id, then
                    // the rows that already had a frentista.
                    var abastecimentosAtendidos = abastecimentosDto.Where(abastecimento => abastecimento.VendedorId.HasValue).ToList();

                    abastecimentosDto = new List<AbastecimentoDto>();
                    foreach (var abastecimentoAberto in abastecimentos)
                    {
                        abastecimentoAberto.VendedorId = vendedor.Id;
                        abastecimentosDto.Add(abastecimentoAberto);
                    }
                    foreach (var abastecimentoAtendido in abastecimentosAtendidos)
                        abastecimentosDto.Add(abastecimentoAtendido);
                }

                // Confirmar venda de frentistas diferentes
                volumeTotal = abastecimentosDto.Sum(x => x.VolumeTotal);
                // Recomputed over the full set, so the next dialogs show the totals of everything
                // being sold.
                precoTotal  = abastecimentosDto.Sum(x => x.PrecoTotal);
                quantidade  = abastecimentosDto.Count;

                // Rows that end up with different frentistas, for example newly assigned vendor 4
                // plus an attended row of vendor 7, need supervisor approval. If some rows were
                // open and all ids now match, no further check runs, because the vendor has just
                // authenticated.
                if (ContemFrentistasDiferentes(abastecimentosDto))
                {
                    var extraAbastecimentos = $"{operacao} de Abastecimentos de Frentistas diferentes{NewLine(1)}";
                    var extra               = FormatExtra(extraAbastecimentos, volumeTotal, precoTotal, quantidade);

                    if (!FrmAutenticaPessoa.AutenticarSupervisor(operacao, extra, MessageExtraIcon.Warning, true))
                    {
                        dataGridAbastecimentos.Focus();
                        return;
                    }
                }
                else if (abastecimentos.Count == 0)
                {
                    // Reached only when no row was open and all rows share one frentista, so the
                    // first row's VendedorId speaks for all of them.
                    VendedorVO vendedor = null;
                    var abastVendedorId = abastecimentosDto[0].VendedorId;
                    if (abastVendedorId.HasValue)
                    {
                        vendedor = VendedorBusiness.GetVendedorById(abastVendedorId.Value);
                    }

                    if (vendedor == null)
                    {
                        // A missing id or an unknown vendor stops the sale. The exception reaches
                        // AnalisarExcecao through the caller.
                        throw new InvalidOperationException("Abastecimento(s) com vendedor inválido.");
                    }

                    var extraAbastecimentos = $"{operacao} de Abastecimento{$"{(quantidade > 1 ? "s" : "")}"}{NewLine(2)}Frentista: {vendedor.DefaultText}";
                    var extra               = FormatExtra(extraAbastecimentos, volumeTotal, precoTotal, quantidade);

                    if (!FrmAutenticaPessoa.AutenticarFrentista(vendedor.Id, operacao, extra))
                    {
                        dataGridAbastecimentos.Focus();
                        return;
                    }
                }
            }

            // Sales pass no extra text and no supervisor, because those are used only for
            // calibration.
            RunTaskContinueWith("Atualizando abastecimento(s)",
                () => ReceiveAbastecimentosTask(abastecimentosDto, TipoOperacao.Venda, null, null),
                ReceiveAbastecimentosCompleted
            );
        }







        /// <summary>
        /// Marks the "already in a sale" outcomes, so ReceiveAbastecimentosCompleted can show them
        /// as information instead of sending them to AnalisarExcecao.
        /// </summary>
        private sealed class AbastecimentoEmVendaException : Exception
        {
            public AbastecimentoEmVendaException(String message) : base(message)
            {

            }
        }

        /// <summary>
        /// Carries the operation type, the re-fetched entities and the calibration authentication
        /// data from the work function to ReceiveAbastecimentosCompleted.
        /// </summary>
        private sealed class RecebeAbastecimentoResult
        {
            public TipoOperacao                        TipoOperacao { get; set; }
            public IList<AbastecimentoTempVO>          Abastecimentos { get; set; }
            public string                              Extra { get; set; }
            public SupervisorVO                        Supervisor { get; set; }
        }

        /// <summary>
        /// Re-receives fresh temporary entities by the selected ids. It first checks for a sale
        /// that is open or not yet sent, then for a valid sale, and throws
        /// AbastecimentoEmVendaException with the business message in either case. It then copies
        /// any VendedorId chosen on the screen onto the matching entity as a loaded vendor
        /// reference. Entities with no matching DTO, or whose DTO has no vendor, keep the vendor
        /// they came back with.
        /// </summary>
        private RecebeAbastecimentoResult ReceiveAbastecimentosTask(IList<AbastecimentoDto> abastecimentosTemp, TipoOperacao tipoOperacao, string extra, SupervisorVO supervisor)
        {
            var abastecimentosIds           = abastecimentosTemp.Select(a => a.Id).ToArray();
            var abastecimentos              = AbastecimentoHelper.ReceiveAndGetAbastecimentoTempCollection(abastecimentosIds);

            if (VendaBusiness.ContemAbastecimentoEmVendaAbertaOuNaoEnviada(abastecimentos, out VendaItemAbastecimentoVW vendaItemAbastecimento))
            {
                throw new AbastecimentoEmVendaException(GetMensagemDeAbastecimentoEmVendaAbertaOuNaoEnviada(vendaItemAbastecimento));
            }

            if (VendaBusiness.ContemAbastecimentoEmVendaValida(abastecimentos, out vendaItemAbastecimento))
            {
                throw new AbastecimentoEmVendaException(GetMensagemDeAbastecimentoEmVendaValida(vendaItemAbastecimento));
            }

            foreach (var abastecimentoTemp in abastecimentos)
            {
                var abastecimentoDto = abastecimentosTemp.FirstOrDefault(x => x.Id == abastecimentoTemp.Id);
                if (abastecimentoDto?.VendedorId != null)
                {
                    abastecimentoTemp.Vendedor = EntityUtils.NewLoaded<VendedorVO>(abastecimentoDto.VendedorId);
                }
            }

            return new RecebeAbastecimentoResult
            {
                Abastecimentos = abastecimentos,
                TipoOperacao = tipoOperacao,
                Extra = extra,
                Supervisor = supervisor
            };
        }

        /// <summary>
        /// A typed "in sale" fault becomes an information message and any other fault is rethrown
        /// to AnalisarExcecao. An empty re-fetch is treated as an error. The blocked check is
        /// repeated on fresh data before the result goes to a sale or a calibration.
        /// </summary>
        private void ReceiveAbastecimentosCompleted(TaskCompletionResult<RecebeAbastecimentoResult> taskCompletion)
        {
            try
            {
                if (taskCompletion.IsCanceled)
                    return;

                if (taskCompletion.IsFaulted)
                {
                    if (taskCompletion.Exception is AbastecimentoEmVendaException x)
                    {
                        MostrarMensagemDeAbastecimentoEmVenda(x.Message);
                        return;
                    }

                    throw taskCompletion.Exception;
                }

                var result = taskCompletion.Result;

                if (result.Abastecimentos.Count == 0)
                    throw new InvalidOperationException("Seleção não contém abastecimento(s) válido(s).");

                if (ChecarSeContemAbastecimentoBloqueado(result.Abastecimentos))
                    return;

                if (result.TipoOperacao == TipoOperacao.Venda)
                {
                    EfetuarVenda(result.Abastecimentos);
                }
                else
                {
                    // Only the first entity is calibrated, which matches ConfirmarAfericao
                    // allowing a single row.
                    var abastecimento = result.Abastecimentos.FirstOrDefault();
                    var extra         = result.Extra;
                    var supervisor = result.Supervisor;
                    EfetuarAfericao(abastecimento, extra, supervisor);
                }
            }
            catch (Exception exception)
            {
                AnalisarExcecao(exception);
            }
        }

        /// <summary>
        /// Builds the text shown in the dialog and asks for a supervisor holding the
        /// UtilizarFuncoesEspecificasDoECF credential. extra is assigned before the dialog, so it
        /// is set even when the result is false. The result is true only when the dialog succeeds
        /// and returns a supervisor.
        /// </summary>
        private Boolean AutenticarSupervisorAfericao(decimal volumeTotal, decimal precoTotal, out String extra, out SupervisorVO supervisor)
        {
            var operacao = TipoOperacao.Afericao.Description();
            var aberturaMovimentoText = $"{operacao} de Abastecimento{NewLine(1)}";
            extra = FormatExtra(aberturaMovimentoText, volumeTotal, precoTotal);

            if (!FrmAutenticaPessoa.AutenticarSupervisor(operacao, extra, SupervisorCredencialEnum.UtilizarFuncoesEspecificasDoECF, MessageExtraIcon.Warning, out supervisor))
                return false;

            return supervisor != null;
        }

        private void EfetuarAfericao(AbastecimentoTempVO abastecimentoTemp, string extra, SupervisorVO supervisor)
        {
            // Saves the calibration inside a transaction: it finds the operator's open register
            // session, includes the calibration and commits. Any exception there rolls back and is
            // rethrown. Printing and sending to the management system run after the commit, so a
            // failure in them faults the task while the saved record remains.
            RunTaskContinueWith("Efetuando aferição",
                () =>
                {
                    AbastecimentoVO abastecimento;
                    FinanceiroRegistradoraAberturaVO aberturaMovimento;

                    using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
                    {
                        try
                        {
                            manager.BeginTransaction();

                            aberturaMovimento = FinanceiroRegistradoraMovimentoBusiness.GetAberturaNaoEncerrada(manager, Operador);

                            abastecimento = AbastecimentoBusiness.IncluirAferiacao(manager, abastecimentoTemp, aberturaMovimento, extra, supervisor);

                            manager.CommitTransaction();
                        }
                        catch
                        {
                            // Rolls back before rethrowing, so a failed inclusion leaves nothing
                            // half-written in this transaction.
                            manager.RollbackTransaction();
                            throw;
                        }
                    }

                    // Imprimir abastecimento
                    PrintEngineHelper.ImprimirAbastecimentoAfericao(abastecimentoTemp, aberturaMovimento, supervisor);

                    // Enviar abastecimento para o gestor
                    AbastecimentoHelper.EnviarAfericao(abastecimentoTemp);

                    // The result reaches EfetuarAfericaoTaskCompleted only after the record is
                    // saved, printed and sent.
                    return abastecimento;
                },
                EfetuarAfericaoTaskCompleted);
        }

        /// <summary>
        /// Cancel and fault both re-enable and focus the refresh button, and a fault is then
        /// reported through AnalisarExcecao. Success shows a toast and reloads the grid, so the
        /// calibrated fueling no longer appears as pending.
        /// </summary>
        private void EfetuarAfericaoTaskCompleted(TaskCompletionResult<AbastecimentoVO> taskCompletion)
        {
            try
            {
                if (taskCompletion.IsCanceled)
                {
                    ReativarBtnAtualizar();
                    return;
                }

                if (taskCompletion.IsFaulted)
                {
                    ReativarBtnAtualizar();
                    throw taskCompletion.Exception;
                }

                ShowToastSucess("Aferição efetuada com sucesso.");

                AtualizarDataGrid();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }




        /// <summary>
        /// Wraps the single fueling from a manual launch into a one-element array, so both launch
        /// and grid sales go through the same FrmMain call.
        /// </summary>
        private void EfetuarVenda(AbastecimentoTempVO abastecimento)
        {
            EfetuarVenda(new[] {abastecimento});
        }

        private void EfetuarVenda(IList<AbastecimentoTempVO> abastecimentos)
        {
            FrmMain.EfetuarVendaAbastecimentos(abastecimentos);
        }

        private void BtnAtualizar_Click(Object sender, EventArgs e)
        {
            // Each click handler sends exceptions to AnalisarExcecao, the same way as the key
            // handlers.
            try
            {
                AtualizarDataGrid();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnConfirmarVenda_Click(Object sender, EventArgs e)
        {
            try
            {
                ConfirmarVenda();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnConfirmarAfericao_Click(Object sender, EventArgs e)
        {
            try
            {
                ConfirmarAfericao();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Método para encapsular o efetuar abastecimento manual.
        /// Abortar a inclusão da melhor maneira possível
        /// </summary>
        private void LancarAbastecimento()
        {
            // The selected index is used directly as an index into bicos, which depends on the
            // list order set in AtualizarDataGridTaskCompleted. FrmAbastecimentoManual returns the
            // typed fueling and whether a temporary sale state was chosen. Either of these, or an
            // active sale state, makes it a sale. Otherwise it is a calibration, and if the
            // supervisor refuses, AbortarInclusaoAferiacao undoes the temporary inclusion already
            // made by ImportarAbastecimentoTempVO.
            if (listViewBicos.SelectedIndices.Count <= 0) return;

            var bicoIndex = listViewBicos.SelectedIndices[0];
            var bico = bicos[bicoIndex];

            if (!FrmAbastecimentoManual.EfetuarAbastecimento(bico, EstadoVenda, out var abastecimentoDTO, out var estadoVendaTemporario))
                return;

            if (EstadoVenda.IsEstadoVenda() || estadoVendaTemporario)
            {
                // The sale flag lets ImportarAbastecimentoTempVO ask for the vendor password. It
                // returns null when that dialog is cancelled, before anything is included.
                var abastecimento = ImportarAbastecimentoTempVO(bico, abastecimentoDTO, true);
                if (abastecimento == null) 
                    return;

                EfetuarVenda(abastecimento);
            }
            else
            {
                var abastecimento = ImportarAbastecimentoTempVO(bico, abastecimentoDTO);
                if(abastecimento == null)
                    return;

                if (!AutenticarSupervisorAfericao(abastecimentoDTO.VolumeTotal, abastecimentoDTO.PrecoTotal, out var extra, out var supervisor))
                {
                    // The temporary entity was already included, so it is undone here instead of
                    // being left behind.
                    AbastecimentoBusiness.AbortarInclusaoAferiacao(abastecimento);
                    return;
                }

                EfetuarAfericao(abastecimento, extra, supervisor);
            }
        }

        private void BtnLancarAbastecimento_Click(Object sender, EventArgs e)
        {
            try
            {
                LancarAbastecimento();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Traduz o DTO em entidade temporária para inclusão de abastecimentos de venda.
        /// </summary>
        /// <param name="pBico">Entidade bico que fez o abastecimento</param>
        /// <param name="pAbastecimento">AbastecimentoDTO</param>
        /// <param name="pIsVenda">Define entrada no modulo Venda ou Aferição</param>
        private AbastecimentoTempVO ImportarAbastecimentoTempVO(AbastecimentoBicoVO pBico, AbastecimentoDto pAbastecimento, Boolean pIsVenda = false)
        {
            // The vendor defaults to the operator's own vendor. On a sale with the vendor password
            // on, the authenticated vendor replaces it and is also written into the DTO. A
            // cancelled dialog returns null before IncluirAbastecimentoTemp runs, and calibration
            // always keeps the operator's vendor.
            var precoUnitario = pAbastecimento.PrecoUnitario;
            var volumeTotal   = pAbastecimento.VolumeTotal;
            var precoTotal    = pAbastecimento.PrecoTotal;
            var vendedor      = AppConfig.Ambiente.Operador.Vendedor;

            if (pIsVenda && IsRequerSenhaVendedorNaConclusao)
            {                
                var abastecimentoTextoOperacao = $"Atribuição de Frentista do Abastecimento{NewLine(1)}";
                var extra   = FormatExtra(abastecimentoTextoOperacao, volumeTotal, precoTotal, 1);

                if (!FrmAutenticaPessoa.AutenticarVendedor(TipoOperacao.Venda.Description(), extra, out vendedor))
                    return null;

                pAbastecimento.VendedorId = vendedor.Id;
            }

            return AbastecimentoBusiness.IncluirAbastecimentoTemp(pBico, Operador, vendedor, precoUnitario, volumeTotal, precoTotal);
        }

        /// <summary>
        /// Bloquear ou desbloquer abastecimento
        /// </summary>
        private void BloquearDesbloquearAbastecimento()
        {
            // Works on exactly one fueling, either the single checked row or the current row. The
            // checks run in this order: a missing selection, more than one checked row, then a
            // null row, which throws.
            if (dataGridAbastecimentos.CheckedRowsCount == 0 && dataGridAbastecimentos.CurrentRow == null)
            {
                ShowNecessarioSelecionarUmAbastecimento();

                dataGridAbastecimentos.Focus();
                return;
            }

            if (dataGridAbastecimentos.CheckedRowsCount > 1)
            {
                ShowNecessarioSelecionarApenasUmAbastecimento();

                dataGridAbastecimentos.Focus();
                return;
            }

            AbastecimentoDto abastecimento;

            if (dataGridAbastecimentos.CheckedRowsCount > 0)
            {
                abastecimento = dataGridAbastecimentos.GetCheckedRows<AbastecimentoDto>().FirstOrDefault();
            }
            else
            {
                abastecimento = dataGridAbastecimentos.GetCurrentDataRow<AbastecimentoDto>();
            }

            if (abastecimento == null)
            {
                throw new System.InvalidOperationException("Abastecimento selecionado inválido.");
            }

            // Labels follow the current state, so an unblocked row gives "Bloqueio de
            // Abastecimento" and a blocked row gives "Desbloqueio de Abastecimento".
            var operacao              = (abastecimento.IsBloqueado ? "Desbloqueio" : "Bloqueio") + " de Abastecimento";
            var aberturaMovimentoText = $"{operacao}{NewLine(1)}";
            var extra                 = FormatExtra(aberturaMovimentoText, abastecimento.VolumeTotal, abastecimento.PrecoTotal);

            // A fueling with a frentista is authorized by that frentista's password, and one
            // without a frentista needs a supervisor.
            if (abastecimento.VendedorId != null)
            {
                if (!FrmAutenticaPessoa.AutenticarFrentista((double)abastecimento.VendedorId, aberturaMovimentoText, extra))
                {
                    dataGridAbastecimentos.Focus();
                    return;
                }
            }
            else
            {
                //Autentica supervisor caso não tenha frentista
                if (!FrmAutenticaPessoa.AutenticarSupervisor(aberturaMovimentoText, extra, MessageExtraIcon.Warning, true))
                {
                    dataGridAbastecimentos.Focus();
                    return;
                }
            }

            // The progress text is chosen before the task flips the flag, so it describes the
            // intended action.
            var mensagem = (abastecimento.IsBloqueado ? "Desbloqueando" : "Bloqueando") + " abastecimento";

            // Executa task de bloqueio/desbloqueio
            RunTaskContinueWith(mensagem, () =>
            {
                // The flag is flipped on the DTO before calling the helper, so the helper receives
                // the target state. For example, false becomes true and the dispenser is told to
                // block.
                abastecimento.IsBloqueado = !abastecimento.IsBloqueado;

                // Aciona no Dispenser
                AbastecimentoHelper.BloquearDesbloquearAbastecimento(abastecimento);
            }, BloquearDesbloquearAbastecimentoTaskCompleted);
        }

        /// <summary>
        /// Reloads the grid so the Bloq? column shows the new state, then shows the toast. A fault
        /// goes to AnalisarExcecao instead.
        /// </summary>
        private void BloquearDesbloquearAbastecimentoTaskCompleted(TaskCompletionResult result)
        {
            try
            {
                if (result.IsCanceled)
                    return;

                if (result.IsFaulted)
                    throw result.Exception;

                AtualizarDataGrid();

                ShowToastSucess("Operação realizada com sucesso.");
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void BtnBloquearDesbloquearAbastecimento_Click(Object sender, EventArgs e)
        {
            try
            {
                BloquearDesbloquearAbastecimento();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Auxiliar para filtrar a consulta ao banco de dados e carregar datagrid
        /// </summary>
        /// <param name="sender">Objeto que disparou o evento</param>
        /// <param name="e">Argumentos do evento</param>
        private void ListViewBicos_ItemSelectionChanged(Object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Runs for both selection and deselection. Each time it first clears the selected id,
            // the label and the grid source, then reads the nozzle at the selected index only if
            // that index is within bicos. Manual mode stops after updating the label. Automated
            // mode shows only that nozzle's fuelings, or all of them when nothing is selected.
            try
            {
                Cursor                                      = Cursors.WaitCursor;

                btnLancarAbastecimento.Enabled              = e.IsSelected;

                bicoIdSelecionado                           = null;
                lblBicoSelecionado.Text                     = String.Empty;
                dataGridAbastecimentos.DataSource           = null;

                //Ler o bico ao inves do id armazenado na propriedade "key"
                Double? bicoId                              = null;

                if (listViewBicos.SelectedIndices.Count > 0)
                {
                    var bicoIndex = listViewBicos.SelectedIndices[0];

                    if (bicoIndex < bicos.Count)
                    {
                        var bico = bicos[bicoIndex];

                        bicoId                                 = bico.Id;
                        bicoIdSelecionado = bicoId;
                        // Update repaints the label right away, while the wait cursor is still
                        // showing.
                        lblBicoSelecionado.Text                = "Bico: " + FormaterUtils.FormatString(bico.Descricao).ToUpper();

                        lblBicoSelecionado.Update();
                    }
                }

                if (!IsAbastecimentoAutomatizado)
                    return;

                // The filter compares the numeric BicoId with bico.Id. Selecting nozzle 3 from
                // fuelings on nozzles 1, 3 and 3 leaves two rows.
                var abastecimentosTemp = bicoId == null ? abastecimentos
                                                        : abastecimentos.Where(a => a.BicoId == bicoId).ToArray();

                var abastecimentosCopy                      = abastecimentosTemp;

                // The ?. makes a null list give false, because a lifted comparison of null with 0
                // is false. The block button only needs rows, while calibration and sale also
                // check the sale state.
                btnConfirmarAfericao.Enabled                = EstadoVenda.IsEstadoLivre()     && abastecimentosCopy?.Count > 0;
                btnConfirmarVenda.Enabled                   = EstadoVenda.IsEstadoLivreOuVenda() && abastecimentosCopy?.Count > 0;
                btnBloquearDesbloquearAbastecimento.Enabled = abastecimentosCopy?.Count > 0;

                dataGridAbastecimentos.DataSource           = abastecimentosCopy;

                MostrarTotais();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void ListViewBicos_KeyPress(Object sender, KeyPressEventArgs e)
        {
            try
            {
                // Only the Enter key, read as a carriage return, is handled. If the grid shows
                // rows, Enter moves focus to it; otherwise it starts a manual launch for the
                // selected nozzle.
                if (e.KeyChar != '\r')
                    return;
                
                e.Handled = true;

                var abastecimentos = dataGridAbastecimentos.GetDataSource<AbastecimentoDto>() ?? new AbastecimentoDto[] { };

                if (abastecimentos.Count > 0)
                {
                    dataGridAbastecimentos.Focus();
                }
                else
                {
                    LancarAbastecimento();
                }
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void DataGridAbastecimentos_CheckedUncheckedRow(Object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Calibration and block stay enabled only in the free state with at most one
                // checked row, because both work on a single fueling. The sale button is not
                // changed here, since a sale accepts several rows.
                var logic = EstadoVenda.IsEstadoLivre() &&
                            !(dataGridAbastecimentos.CheckedRowsCount > 1);

                btnConfirmarAfericao.Enabled                = logic;
                btnBloquearDesbloquearAbastecimento.Enabled = logic;

                MostrarTotais();
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Grid shortcuts need only the button to be enabled, because the grid already has focus.
        /// Return also confirms a sale, the same as F12.
        /// </summary>
        private void DataGridAbastecimentos_KeyDown(Object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.F11 && btnConfirmarAfericao.Enabled)
                {
                    e.Handled = true;
                    ConfirmarAfericao();
                }
                else if ((e.KeyCode == Keys.Return || e.KeyCode == Keys.F12) && btnConfirmarVenda.Enabled)
                {
                    e.Handled = true;
                    ConfirmarVenda();
                }
                else if (e.KeyCode == Keys.B && btnBloquearDesbloquearAbastecimento.Enabled)
                {
                    e.Handled = true;
                    BloquearDesbloquearAbastecimento();
                }
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void DataGridAbastecimentos_Enter(Object sender, EventArgs e)
        {
            try
            {
                // The launch button is enabled when a nozzle has been selected since the last
                // refresh.
                btnLancarAbastecimento.Enabled = bicoIdSelecionado != null;
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void DataGridAbastecimentos_SelectionChanged(Object sender, EventArgs e)
        {
            try
            {
                // No current row, such as an empty grid, leaves the button as it is.
                var abastecimentoDTO = dataGridAbastecimentos.GetCurrentDataRow<AbastecimentoDto>();
                if (abastecimentoDTO == null)
                    return;

                // Icon and text show the action that will happen, so a blocked row offers
                // "Desbloquear (B)".
                btnBloquearDesbloquearAbastecimento.Image = abastecimentoDTO.IsBloqueado ? imgUnlocked : imgLocked;
                btnBloquearDesbloquearAbastecimento.Text  = (abastecimentoDTO.IsBloqueado ? "Desbloquear" : "Bloquear") + " (B)";
            }
            catch (Exception ex)
            {
                AnalisarExcecao(ex);
            }
        }

        private void DataGridAbastecimentos_CellFormatting(Object sender, DataGridViewCellFormattingEventArgs e)
        {
            try
            {
                // Cases are chosen by column Name. IsBloqueado becomes Sim or Não, and a non-empty
                // BicoAlternativo replaces the BicoId value padded to two characters ("5" gives
                // "05"). VendedorDescricao keeps only its first word, so "FRENTISTA TURNO A" shows
                // as "FRENTISTA". Any exception, such as unboxing a null IsBloqueado, blanks the
                // cell.
                var dataGrid = (PDataGridView)sender;
                var fieldName = dataGrid.Columns[e.ColumnIndex].Name;

                if (fieldName == "IsBloqueado")
                {
                    e.Value = (Boolean)e.Value ? "Sim": "Não";
                }
                else if (fieldName == "BicoId")
                {
                    var bicoId = dataGridAbastecimentos.Rows[e.RowIndex].Cells["BicoAlternativo"];
                    if (bicoId != null && !String.IsNullOrEmpty((String)bicoId.Value))
                    {
                        e.Value = ((String)bicoId.Value).PadLeft(2, '0');
                    }
                }
                else if (fieldName == "VendedorDescricao")
                {
                    var texto = FormaterUtils.FormatString((String)e.Value).Split(' ');
                    if (texto.Length >= 1)
                    {
                        e.Value = texto[0] ?? "";
                    }
                }
            }
            catch
            {
                e.Value = String.Empty;
            }
        }

        private void MostrarTotais()
        {
            // Pending is the sum of PrecoTotal over the grid's current source, which is filtered
            // by nozzle when one is selected. Selected is the sum over the checked rows. For
            // example, rows of 50.00 and 30.00 with the 30.00 row checked show 80.00 pending and
            // 30.00 selected.
            var totalPendente = 0m;
            var totalSelecionado = 0m;

            var abastecimentos = dataGridAbastecimentos.GetDataSource<AbastecimentoDto>() ?? new AbastecimentoDto[] { };
            var checkedAbastecimentos = dataGridAbastecimentos.GetCheckedRows<AbastecimentoDto>() ?? new AbastecimentoDto[] { };

            if (abastecimentos.Count > 0)
            {
                totalPendente = abastecimentos.Sum(i => i.PrecoTotal);
            }

            if (checkedAbastecimentos.Count > 0)
            {
                totalSelecionado = checkedAbastecimentos.Sum(i => i.PrecoTotal);
            }

            MostrarTotais(totalPendente, totalSelecionado);
        }

        private void MostrarTotais(Decimal valorPendente, Decimal valorSelecionado)
        {
            lblTotalPendente.Text = "Pendente(s): " + FormaterUtils.FormatCurrency(valorPendente);
            // Pending shows in red and selected in green when above zero. Update repaints each
            // label at once instead of waiting for the message loop.
            lblTotalPendente.ForeColor = valorPendente > 0 ? Color.Red : Color.Black;
            lblTotalPendente.Update();

            lblTotalSelecionado.Text = "Selecionado(s): " + FormaterUtils.FormatCurrency(valorSelecionado);
            lblTotalSelecionado.ForeColor = valorSelecionado > 0 ? Color.Green : Color.Black;
            lblTotalSelecionado.Update();
        }

        /// <summary>
        /// Stretches the source onto a new bitmap of the given size without keeping the aspect
        /// ratio. The source is left as it is, and the caller owns the returned bitmap.
        /// </summary>
        private Bitmap ResizeBitmap(Bitmap bmp, Int32 width, Int32 height)
        {
            var result = new Bitmap(width, height);
            using (var g = Graphics.FromImage(result))
            {
                g.DrawImage(bmp, 0, 0, width, height);
            }

            return result;
        }

        /// <summary>
        /// Redimensiona o Panel dos bicos dependendo se o scroll eh visivel ou nao
        /// </summary>
        private void ListViewBicos_Layout(Object sender, LayoutEventArgs e)
        {
            // Automated mode only, and only for Bounds changes on a list that has items. A native
            // scrollbar line-button size above zero is read as a visible scrollbar. The panel then
            // widens once by that amount, for example 285 + 17 = 302, and the equality check stops
            // it from growing on every layout. Without a scrollbar, or on any error, the panel
            // goes back to the width captured at start.
            try
            {
                if (!IsAbastecimentoAutomatizado)
                    return;

                if (e.AffectedControl == null || e.AffectedProperty == null)
                    return;

                if (e.AffectedProperty != "Bounds")
                    return;

                var listView = (ListView)e.AffectedControl;

                if (listView.Items.Count == 0)
                    return;

                var scrollInfo = GetScrollBarInfo(listView.Handle);

                if (scrollInfo.dxyLineButton > 0)
                {
                    if (pnlBicos.Width == this.pnlBicosWidth)
                        AjustarPnlBicosWidth(pnlBicosWidth + scrollInfo.dxyLineButton);
                }
                else
                {
                    AjustarPnlBicosWidth(pnlBicosWidth);
                }
            }
            catch (Exception ex)
            {
                AjustarPnlBicosWidth(pnlBicosWidth);

                AnalisarExcecao(ex);
            }
        }

        /// <summary>
        /// Retorna a imagem do bico dependendo do combustível
        /// </summary>
        internal static Int32 GetImageIndexByCombustivel(String pCombustivel)
        {
            // Compares the uppercased name in this order: ETANOL, then GAS, then DIESEL, and the
            // first match wins. "GASOLINA COMUM" gives the gasoline image and "DIESEL S10" the
            // diesel image. A null, empty or unmatched name falls back to IMG_BICO_COM_ABAST.
            var imageIndex = IMG_BICO_COM_ABAST;

            if (!String.IsNullOrEmpty(pCombustivel))
            {
                pCombustivel = pCombustivel.ToUpper();

                if (pCombustivel.Contains("ETANOL"))
                {
                    imageIndex = IMG_BICO_ETANOL;
                }
                else if (pCombustivel.Contains("GAS"))
                {
                    imageIndex = IMG_BICO_GASOLINA;
                }
                else if (pCombustivel.Contains("DIESEL"))
                {
                    imageIndex = IMG_BICO_DIESEL;
                }
            }

            return imageIndex;
        }

        /// <summary>
        /// Each of these three overloads passes through to AbastecimentoBusiness to build the
        /// detail text shown in dialogs and messages.
        /// </summary>
        private String FormatExtra(String extra, decimal volumeTotal, decimal precoTotal, Int32 quantidadeTotal)
        {
            return AbastecimentoBusiness.FormatExtra(extra, volumeTotal, precoTotal, quantidadeTotal);
        }

        private String FormatExtra(String extra, decimal volumeTotal, decimal precoTotal)
        {
            return AbastecimentoBusiness.FormatExtra(extra, volumeTotal, precoTotal);
        }

        private String FormatExtraBico(String bicoId, decimal volumeTotal, decimal precoTotal)
        {
            return AbastecimentoBusiness.FormatExtraBico(bicoId, volumeTotal, precoTotal);
        }

        /// <summary>
        /// pnlBicos and pnlCores both use this handler, so both get the same 2-pixel silver border.
        /// </summary>
        private void PnlBicos_Paint(Object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawRectangle(e.Graphics, Color.Silver, 2f);
        }


        #endregion

        #region PDV

        /// <summary>
        /// Checar se no conjunto de abastecimentos selecionados contem frentistas diferentes
        /// para realizar autenticação do supervisor.
        /// </summary>
        /// <param name="pAbastecimentos">Lista de abastecimentos para verificação</param>
        /// <returns>Retorna true caso exista frentistas diferentes</returns>
        internal static Boolean ContemFrentistasDiferentes(IList<AbastecimentoDto> pAbastecimentos)
        {
            // The cast to Double expects every row to have a VendedorId, which ConfirmarVenda
            // makes sure of by assigning the vendor to open rows first. Ids 4, 4 and 7 form two
            // groups and return true. Ids 4 and 4, or a single row, return false.
            var vendedores = pAbastecimentos.Select(abastecimento => (Double)abastecimento.VendedorId).ToArray();

            // Verificar quantidade de vendedores com id diferentes
            return vendedores.Length > 1 && vendedores.GroupBy(id => id).ToArray().Length > 1;
        }

        /// <summary>
        /// Encapsula a regra para permitir que o botão de atualizar receba foco.
        /// </summary>
        private void ReativarBtnAtualizar()
        {
            // Called from the calibration completion handler after a cancel or fault, so the
            // operator can refresh right away.
            btnAtualizar.Enabled = true;
            btnAtualizar.Focus();
        }

        private void AjustarPnlBicosWidth(Int32 width)
        {
            // Suspends painting of the whole layout panel while the width changes, then resumes
            // it.
            DrawingHelper.SuspendDrawing(pnlAbastecimento);
            pnlBicos.Width = width;
            DrawingHelper.ResumeDrawing(pnlAbastecimento);
        }

        #endregion

        #region Designer

        /// <summary>
        /// Designer container, released in Dispose.
        /// </summary>
        private IContainer           components = null;

        private TableLayoutPanel     pnlLayout;
        private TableLayoutPanel     pnlFiltros;
        private Button               btnAtualizar;
        private Button               btnConfirmarVenda;
        private PDataGridView        dataGridAbastecimentos;
        private TableLayoutPanel     pnlAbastecimento;
        private ListView             listViewBicos;
        private Button               btnLancarAbastecimento;
        private Button               btnConfirmarAfericao;
        private Label                lblBicoSelecionado;
        private Panel                pnlBicos;
        private Label                lblTotalSelecionado;
        private TableLayoutPanel     pnlCores;
        private PictureBox           imgEtanol;
        private Label                lblEtanol;
        private Label                lblGasolina;
        private PictureBox           imgGasolina;
        private PictureBox           imgDiesel;
        private Label                lblDiesel;
        private TableLayoutPanel     pnlTotais;
        private Label                lblTotalPendente;
        private Label                lblTotalSeparador;
        private Button               btnBloquearDesbloquearAbastecimento;

        /// <summary>
        /// Disposes designer components only when called from Dispose; the inherited Dispose runs
        /// in every case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a top row of buttons and the nozzle label, and below it the nozzle list
        /// with its color legend beside the grid and its totals. Most event handlers are wired
        /// here; InitComponent adds the rest.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(PanelAbastecimento));
            this.pnlLayout = new TableLayoutPanel();
            this.pnlFiltros = new TableLayoutPanel();
            this.btnLancarAbastecimento = new Button();
            this.btnAtualizar = new Button();
            this.btnConfirmarVenda = new Button();
            this.btnConfirmarAfericao = new Button();
            this.lblBicoSelecionado = new Label();
            this.btnBloquearDesbloquearAbastecimento = new Button();
            this.pnlAbastecimento = new TableLayoutPanel();
            this.pnlBicos = new Panel();
            this.listViewBicos = new ListView();
            this.pnlCores = new TableLayoutPanel();
            this.imgEtanol = new PictureBox();
            this.lblEtanol = new Label();
            this.imgGasolina = new PictureBox();
            this.lblGasolina = new Label();
            this.imgDiesel = new PictureBox();
            this.lblDiesel = new Label();
            this.dataGridAbastecimentos = new PDataGridView();
            this.pnlTotais = new TableLayoutPanel();
            this.lblTotalSelecionado = new Label();
            this.lblTotalPendente = new Label();
            this.lblTotalSeparador = new Label();
            this.pnlMain.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.pnlFiltros.SuspendLayout();
            this.pnlAbastecimento.SuspendLayout();
            this.pnlBicos.SuspendLayout();
            this.pnlCores.SuspendLayout();
            ((ISupportInitialize)this.imgEtanol).BeginInit();
            ((ISupportInitialize)this.imgGasolina).BeginInit();
            ((ISupportInitialize)this.imgDiesel).BeginInit();
            ((ISupportInitialize)this.dataGridAbastecimentos).BeginInit();
            this.pnlTotais.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.pnlLayout);
            this.pnlMain.Size = new Size(1028, 679);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.pnlFiltros, 0, 0);
            this.pnlLayout.Controls.Add(this.pnlAbastecimento, 0, 1);
            this.pnlLayout.Dock = DockStyle.Fill;
            this.pnlLayout.Location = new Point(0, 0);
            this.pnlLayout.Margin = new Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 2;
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.pnlLayout.Size = new Size(1028, 679);
            this.pnlLayout.TabIndex = 1;
            // 
            // pnlFiltros
            // 
            this.pnlFiltros.AutoSize = true;
            this.pnlFiltros.ColumnCount = 7;
            this.pnlFiltros.ColumnStyles.Add(new ColumnStyle());
            this.pnlFiltros.ColumnStyles.Add(new ColumnStyle());
            this.pnlFiltros.ColumnStyles.Add(new ColumnStyle());
            this.pnlFiltros.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlFiltros.ColumnStyles.Add(new ColumnStyle());
            this.pnlFiltros.ColumnStyles.Add(new ColumnStyle());
            this.pnlFiltros.ColumnStyles.Add(new ColumnStyle());
            this.pnlFiltros.Controls.Add(this.btnLancarAbastecimento, 0, 0);
            this.pnlFiltros.Controls.Add(this.btnAtualizar, 1, 0);
            this.pnlFiltros.Controls.Add(this.btnConfirmarVenda, 6, 0);
            this.pnlFiltros.Controls.Add(this.btnConfirmarAfericao, 5, 0);
            this.pnlFiltros.Controls.Add(this.lblBicoSelecionado, 2, 0);
            this.pnlFiltros.Controls.Add(this.btnBloquearDesbloquearAbastecimento, 4, 0);
            this.pnlFiltros.Dock = DockStyle.Fill;
            this.pnlFiltros.Location = new Point(0, 0);
            this.pnlFiltros.Margin = new Padding(0);
            this.pnlFiltros.Name = "pnlFiltros";
            this.pnlFiltros.RowCount = 1;
            this.pnlFiltros.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlFiltros.Size = new Size(1028, 36);
            this.pnlFiltros.TabIndex = 0;
            // 
            // btnLancarAbastecimento
            // 
            this.btnLancarAbastecimento.Enabled = false;
            this.btnLancarAbastecimento.FlatStyle = FlatStyle.Flat;
            this.btnLancarAbastecimento.Location = new Point(0, 0);
            this.btnLancarAbastecimento.Margin = new Padding(0, 0, 5, 0);
            this.btnLancarAbastecimento.Name = "btnLancarAbastecimento";
            this.btnLancarAbastecimento.Size = new Size(140, 36);
            this.btnLancarAbastecimento.TabIndex = 0;
            this.btnLancarAbastecimento.TabStop = false;
            this.btnLancarAbastecimento.Text = "Abastecer (L)";
            this.btnLancarAbastecimento.UseVisualStyleBackColor = true;
            this.btnLancarAbastecimento.Click += new EventHandler(this.BtnLancarAbastecimento_Click);
            // 
            // btnAtualizar
            // 
            this.btnAtualizar.FlatStyle = FlatStyle.Flat;
            this.btnAtualizar.Location = new Point(145, 0);
            this.btnAtualizar.Margin = new Padding(0, 0, 10, 0);
            this.btnAtualizar.Name = "btnAtualizar";
            this.btnAtualizar.Size = new Size(140, 36);
            this.btnAtualizar.TabIndex = 1;
            this.btnAtualizar.TabStop = false;
            this.btnAtualizar.Text = "Atualizar (A)";
            this.btnAtualizar.UseVisualStyleBackColor = true;
            this.btnAtualizar.Click += new EventHandler(this.BtnAtualizar_Click);
            // 
            // btnConfirmarVenda
            // 
            this.btnConfirmarVenda.FlatStyle = FlatStyle.Flat;
            this.btnConfirmarVenda.Location = new Point(888, 0);
            this.btnConfirmarVenda.Margin = new Padding(0);
            this.btnConfirmarVenda.Name = "btnConfirmarVenda";
            this.btnConfirmarVenda.Size = new Size(140, 36);
            this.btnConfirmarVenda.TabIndex = 5;
            this.btnConfirmarVenda.TabStop = false;
            this.btnConfirmarVenda.Text = "Venda (F12)";
            this.btnConfirmarVenda.UseVisualStyleBackColor = true;
            this.btnConfirmarVenda.Click += new EventHandler(this.BtnConfirmarVenda_Click);
            // 
            // btnConfirmarAfericao
            // 
            this.btnConfirmarAfericao.FlatStyle = FlatStyle.Flat;
            this.btnConfirmarAfericao.Location = new Point(743, 0);
            this.btnConfirmarAfericao.Margin = new Padding(0, 0, 5, 0);
            this.btnConfirmarAfericao.Name = "btnConfirmarAfericao";
            this.btnConfirmarAfericao.Size = new Size(140, 36);
            this.btnConfirmarAfericao.TabIndex = 4;
            this.btnConfirmarAfericao.TabStop = false;
            this.btnConfirmarAfericao.Text = "Aferição (F11)";
            this.btnConfirmarAfericao.UseVisualStyleBackColor = true;
            this.btnConfirmarAfericao.Click += new EventHandler(this.BtnConfirmarAfericao_Click);
            // 
            // lblBicoSelecionado
            // 
            this.lblBicoSelecionado.AutoSize = true;
            this.lblBicoSelecionado.Dock = DockStyle.Left;
            this.lblBicoSelecionado.Location = new Point(296, 0);
            this.lblBicoSelecionado.Margin = new Padding(1, 0, 0, 1);
            this.lblBicoSelecionado.Name = "lblBicoSelecionado";
            this.lblBicoSelecionado.Size = new Size(34, 35);
            this.lblBicoSelecionado.TabIndex = 2;
            this.lblBicoSelecionado.Text = "Bico";
            this.lblBicoSelecionado.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // btnBloquearDesbloquearAbastecimento
            // 
            this.btnBloquearDesbloquearAbastecimento.FlatStyle = FlatStyle.Flat;
            this.btnBloquearDesbloquearAbastecimento.Location = new Point(598, 0);
            this.btnBloquearDesbloquearAbastecimento.Margin = new Padding(0, 0, 5, 0);
            this.btnBloquearDesbloquearAbastecimento.Name = "btnBloquearDesbloquearAbastecimento";
            this.btnBloquearDesbloquearAbastecimento.Size = new Size(140, 36);
            this.btnBloquearDesbloquearAbastecimento.TabIndex = 3;
            this.btnBloquearDesbloquearAbastecimento.TabStop = false;
            this.btnBloquearDesbloquearAbastecimento.Text = "Bloquear (B)";
            this.btnBloquearDesbloquearAbastecimento.UseVisualStyleBackColor = true;
            this.btnBloquearDesbloquearAbastecimento.Click += new EventHandler(this.BtnBloquearDesbloquearAbastecimento_Click);
            // 
            // pnlAbastecimento
            // 
            this.pnlAbastecimento.ColumnCount = 2;
            this.pnlAbastecimento.ColumnStyles.Add(new ColumnStyle());
            this.pnlAbastecimento.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlAbastecimento.Controls.Add(this.pnlBicos, 0, 0);
            this.pnlAbastecimento.Controls.Add(this.pnlCores, 0, 1);
            this.pnlAbastecimento.Controls.Add(this.dataGridAbastecimentos, 1, 0);
            this.pnlAbastecimento.Controls.Add(this.pnlTotais, 1, 1);
            this.pnlAbastecimento.Dock = DockStyle.Fill;
            this.pnlAbastecimento.Location = new Point(0, 46);
            this.pnlAbastecimento.Margin = new Padding(0, 10, 0, 0);
            this.pnlAbastecimento.Name = "pnlAbastecimento";
            this.pnlAbastecimento.RowCount = 2;
            this.pnlAbastecimento.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlAbastecimento.RowStyles.Add(new RowStyle());
            this.pnlAbastecimento.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.pnlAbastecimento.Size = new Size(1028, 633);
            this.pnlAbastecimento.TabIndex = 1;
            // 
            // pnlBicos
            // 
            this.pnlBicos.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlBicos.BackColor = Color.White;
            this.pnlBicos.Controls.Add(this.listViewBicos);
            this.pnlBicos.Location = new Point(0, 0);
            this.pnlBicos.Margin = new Padding(0, 0, 10, 0);
            this.pnlBicos.Name = "pnlBicos";
            this.pnlBicos.Padding = new Padding(5);
            this.pnlBicos.Size = new Size(285, 593);
            this.pnlBicos.TabIndex = 0;
            this.pnlBicos.Paint += new PaintEventHandler(this.PnlBicos_Paint);
            // 
            // listViewBicos
            // 
            this.listViewBicos.BorderStyle = BorderStyle.None;
            this.listViewBicos.Dock = DockStyle.Fill;
            this.listViewBicos.HideSelection = false;
            this.listViewBicos.Location = new Point(5, 5);
            this.listViewBicos.Margin = new Padding(0);
            this.listViewBicos.MultiSelect = false;
            this.listViewBicos.Name = "listViewBicos";
            this.listViewBicos.Size = new Size(275, 583);
            this.listViewBicos.TabIndex = 0;
            this.listViewBicos.UseCompatibleStateImageBehavior = false;
            this.listViewBicos.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(this.ListViewBicos_ItemSelectionChanged);
            this.listViewBicos.KeyPress += new KeyPressEventHandler(this.ListViewBicos_KeyPress);
            this.listViewBicos.Layout += new LayoutEventHandler(this.ListViewBicos_Layout);
            // 
            // pnlCores
            // 
            this.pnlCores.AutoSize = true;
            this.pnlCores.BackColor = Color.White;
            this.pnlCores.ColumnCount = 6;
            this.pnlCores.ColumnStyles.Add(new ColumnStyle());
            this.pnlCores.ColumnStyles.Add(new ColumnStyle());
            this.pnlCores.ColumnStyles.Add(new ColumnStyle());
            this.pnlCores.ColumnStyles.Add(new ColumnStyle());
            this.pnlCores.ColumnStyles.Add(new ColumnStyle());
            this.pnlCores.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlCores.Controls.Add(this.imgEtanol, 0, 0);
            this.pnlCores.Controls.Add(this.lblEtanol, 1, 0);
            this.pnlCores.Controls.Add(this.imgGasolina, 2, 0);
            this.pnlCores.Controls.Add(this.lblGasolina, 3, 0);
            this.pnlCores.Controls.Add(this.imgDiesel, 4, 0);
            this.pnlCores.Controls.Add(this.lblDiesel, 5, 0);
            this.pnlCores.Dock = DockStyle.Bottom;
            this.pnlCores.Location = new Point(0, 603);
            this.pnlCores.Margin = new Padding(0, 10, 10, 0);
            this.pnlCores.Name = "pnlCores";
            this.pnlCores.Padding = new Padding(5);
            this.pnlCores.RowCount = 1;
            this.pnlCores.RowStyles.Add(new RowStyle());
            this.pnlCores.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.pnlCores.Size = new Size(285, 30);
            this.pnlCores.TabIndex = 4;
            this.pnlCores.Paint += new PaintEventHandler(this.PnlBicos_Paint);
            // 
            // imgEtanol
            // 
            this.imgEtanol.Location = new Point(5, 5);
            this.imgEtanol.Margin = new Padding(0);
            this.imgEtanol.Name = "imgEtanol";
            this.imgEtanol.Size = new Size(20, 20);
            this.imgEtanol.SizeMode = PictureBoxSizeMode.Zoom;
            this.imgEtanol.TabIndex = 0;
            this.imgEtanol.TabStop = false;
            // 
            // lblEtanol
            // 
            this.lblEtanol.AutoSize = true;
            this.lblEtanol.Location = new Point(25, 5);
            this.lblEtanol.Margin = new Padding(0);
            this.lblEtanol.Name = "lblEtanol";
            this.lblEtanol.Size = new Size(47, 17);
            this.lblEtanol.TabIndex = 1;
            this.lblEtanol.Text = "Etanol";
            // 
            // imgGasolina
            // 
            this.imgGasolina.Location = new Point(72, 5);
            this.imgGasolina.Margin = new Padding(0);
            this.imgGasolina.Name = "imgGasolina";
            this.imgGasolina.Size = new Size(20, 20);
            this.imgGasolina.SizeMode = PictureBoxSizeMode.Zoom;
            this.imgGasolina.TabIndex = 2;
            this.imgGasolina.TabStop = false;
            // 
            // lblGasolina
            // 
            this.lblGasolina.AutoSize = true;
            this.lblGasolina.Location = new Point(92, 5);
            this.lblGasolina.Margin = new Padding(0);
            this.lblGasolina.Name = "lblGasolina";
            this.lblGasolina.Size = new Size(59, 17);
            this.lblGasolina.TabIndex = 3;
            this.lblGasolina.Text = "Gasolina";
            // 
            // imgDiesel
            // 
            this.imgDiesel.Location = new Point(151, 5);
            this.imgDiesel.Margin = new Padding(0);
            this.imgDiesel.Name = "imgDiesel";
            this.imgDiesel.Size = new Size(20, 20);
            this.imgDiesel.SizeMode = PictureBoxSizeMode.Zoom;
            this.imgDiesel.TabIndex = 4;
            this.imgDiesel.TabStop = false;
            // 
            // lblDiesel
            // 
            this.lblDiesel.AutoSize = true;
            this.lblDiesel.Location = new Point(171, 5);
            this.lblDiesel.Margin = new Padding(0);
            this.lblDiesel.Name = "lblDiesel";
            this.lblDiesel.Size = new Size(46, 17);
            this.lblDiesel.TabIndex = 5;
            this.lblDiesel.Text = "Diesel";
            // 
            // dataGridAbastecimentos
            // 
            this.dataGridAbastecimentos.AllowUserToAddRows = false;
            this.dataGridAbastecimentos.AllowUserToDeleteRows = false;
            this.dataGridAbastecimentos.AllowUserToOrderColumns = true;
            this.dataGridAbastecimentos.AlternatingRowsDefaultCellBackColor = Color.Empty;
            this.dataGridAbastecimentos.BackgroundColor = Color.White;
            this.dataGridAbastecimentos.ColumnHeadersHeight = 30;
            this.dataGridAbastecimentos.DataSourceType = null;
            this.dataGridAbastecimentos.DefaultCellSelectionBackColor = SystemColors.Highlight;
            this.dataGridAbastecimentos.Dock = DockStyle.Fill;
            this.dataGridAbastecimentos.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.dataGridAbastecimentos.EnableHeadersVisualStyles = false;
            this.dataGridAbastecimentos.GridColor = Color.Silver;
            this.dataGridAbastecimentos.ImageCheckAll = (Bitmap)resources.GetObject("dataGridAbastecimentos.ImageCheckAll");
            this.dataGridAbastecimentos.ImageUncheckAll = (Bitmap)resources.GetObject("dataGridAbastecimentos.ImageUncheckAll");
            this.dataGridAbastecimentos.Location = new Point(295, 0);
            this.dataGridAbastecimentos.Margin = new Padding(0);
            this.dataGridAbastecimentos.MousingOverRowsDefaultCellSelectionBackColor = Color.Empty;
            this.dataGridAbastecimentos.MultiSelect = false;
            this.dataGridAbastecimentos.Name = "dataGridAbastecimentos";
            this.dataGridAbastecimentos.RowHeadersVisible = false;
            this.dataGridAbastecimentos.RowTemplate.Height = 30;
            this.dataGridAbastecimentos.ScrollBars = ScrollBars.Vertical;
            this.dataGridAbastecimentos.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridAbastecimentos.Size = new Size(733, 593);
            this.dataGridAbastecimentos.TabIndex = 1;
            this.dataGridAbastecimentos.SelectionChanged += new EventHandler(this.DataGridAbastecimentos_SelectionChanged);
            this.dataGridAbastecimentos.Enter += new EventHandler(this.DataGridAbastecimentos_Enter);
            this.dataGridAbastecimentos.KeyDown += new KeyEventHandler(this.DataGridAbastecimentos_KeyDown);
            // 
            // pnlTotais
            // 
            this.pnlTotais.AutoSize = true;
            this.pnlTotais.ColumnCount = 4;
            this.pnlTotais.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlTotais.ColumnStyles.Add(new ColumnStyle());
            this.pnlTotais.ColumnStyles.Add(new ColumnStyle());
            this.pnlTotais.ColumnStyles.Add(new ColumnStyle());
            this.pnlTotais.Controls.Add(this.lblTotalSelecionado, 3, 0);
            this.pnlTotais.Controls.Add(this.lblTotalPendente, 1, 0);
            this.pnlTotais.Controls.Add(this.lblTotalSeparador, 2, 0);
            this.pnlTotais.Dock = DockStyle.Fill;
            this.pnlTotais.Location = new Point(295, 603);
            this.pnlTotais.Margin = new Padding(0, 10, 0, 0);
            this.pnlTotais.Name = "pnlTotais";
            this.pnlTotais.RowCount = 1;
            this.pnlTotais.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlTotais.Size = new Size(733, 30);
            this.pnlTotais.TabIndex = 5;
            // 
            // lblTotalSelecionado
            // 
            this.lblTotalSelecionado.AutoSize = true;
            this.lblTotalSelecionado.Dock = DockStyle.Bottom;
            this.lblTotalSelecionado.Location = new Point(700, 12);
            this.lblTotalSelecionado.Margin = new Padding(1);
            this.lblTotalSelecionado.Name = "lblTotalSelecionado";
            this.lblTotalSelecionado.Size = new Size(32, 17);
            this.lblTotalSelecionado.TabIndex = 2;
            this.lblTotalSelecionado.Text = "0,00";
            this.lblTotalSelecionado.TextAlign = ContentAlignment.BottomRight;
            // 
            // lblTotalPendente
            // 
            this.lblTotalPendente.AutoSize = true;
            this.lblTotalPendente.Dock = DockStyle.Bottom;
            this.lblTotalPendente.Location = new Point(652, 12);
            this.lblTotalPendente.Margin = new Padding(1);
            this.lblTotalPendente.Name = "lblTotalPendente";
            this.lblTotalPendente.Size = new Size(32, 17);
            this.lblTotalPendente.TabIndex = 3;
            this.lblTotalPendente.Text = "0,00";
            this.lblTotalPendente.TextAlign = ContentAlignment.BottomRight;
            // 
            // lblTotalSeparador
            // 
            this.lblTotalSeparador.AutoSize = true;
            this.lblTotalSeparador.Dock = DockStyle.Bottom;
            this.lblTotalSeparador.ForeColor = Color.Silver;
            this.lblTotalSeparador.Location = new Point(686, 12);
            this.lblTotalSeparador.Margin = new Padding(1);
            this.lblTotalSeparador.Name = "lblTotalSeparador";
            this.lblTotalSeparador.Size = new Size(12, 17);
            this.lblTotalSeparador.TabIndex = 4;
            this.lblTotalSeparador.Text = "|";
            this.lblTotalSeparador.TextAlign = ContentAlignment.BottomCenter;
            // 
            // PanelAbastecimento
            // 
            this.Margin = new Padding(0);
            this.Name = "PanelAbastecimento";
            this.Size = new Size(1028, 679);
            this.pnlMain.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.pnlFiltros.ResumeLayout(false);
            this.pnlFiltros.PerformLayout();
            this.pnlAbastecimento.ResumeLayout(false);
            this.pnlAbastecimento.PerformLayout();
            this.pnlBicos.ResumeLayout(false);
            this.pnlCores.ResumeLayout(false);
            this.pnlCores.PerformLayout();
            ((ISupportInitialize)this.imgEtanol).EndInit();
            ((ISupportInitialize)this.imgGasolina).EndInit();
            ((ISupportInitialize)this.imgDiesel).EndInit();
            ((ISupportInitialize)this.dataGridAbastecimentos).EndInit();
            this.pnlTotais.ResumeLayout(false);
            this.pnlTotais.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
