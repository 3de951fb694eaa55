/*
 * Shows one credit voucher read-only, together with its credit movements and a running balance.
 * Page_Load reads the tab id and the encrypted key from the query string, binds each field to a
 * column of ValeCreditoVW, and on the first request fills the fields through LoadVale. The
 * decrypted PrimaryKey is shared state: LoadVale uses it to fetch the voucher, and the grid's
 * filter handler uses it to limit movements to that voucher. The grid orders movements by date,
 * and CalcularSaldoAcumulado then sums each row's Saldo into SaldoAcumulado before the store is
 * filled.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Credito;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Vale;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Web.UI.Rendering;
using Veltatec.Data.SqlBuilder;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Framework.SqlCommand;

#endregion

namespace PelnoDex.Web.Operacoes.Financeiro.Vale
{
    public partial class FrmValeCreditoDetalhar : WPGenerica
    {
        /// <summary>
        /// Taken as is from the TabId query value; it is only stored here.
        /// </summary>
        protected string TabPanelId { get; set; }
        /// <summary>
        /// Decrypted voucher key. LoadVale and gridMovimentacao_PrepareGridFilters both depend on
        /// it, so it must be set in Page_Load before either runs. It stays null when the request
        /// has no query string.
        /// </summary>
        protected string PrimaryKey { get; set; }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // Runs in PreInit, before the grid control on this page is created.
            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void Page_Load(Object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // With no query string nothing is bound and no grid handler is attached, so the
                // page shows empty fields.
                if (Page.Request.QueryString.Count > 0)
                {
                    var qs = Page.Request.QueryString;

                    TabPanelId = qs["TabId"];
                    PrimaryKey = EncryptUtils.Decrypt(Convert.ToString(qs["PrimaryKey"]));

                    // The entity is only a template: the lambdas name the columns each control
                    // binds to, and its values are never read.
                    var entity = new ValeCreditoVW();

                    // Lookup fields get a description box and a lookup page. Their click and
                    // special-key events go to the shared extension handlers.
                    txtUsuario.SetDataColumn(() => entity.Usuario);
                    txtUsuario.DefaultTextControl = this.txtUsuarioDescricao;
                    txtUsuario.ConsultaUrl = "~/Cadastros/Seguranca/FrmCad_Usuario.aspx";
                    txtUsuario.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                    txtUsuario.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                    txtPessoaOrigem.SetDataColumn(() => entity.PessoaOrigem);
                    txtPessoaOrigem.DefaultTextControl = this.txtPessoaOrigemDescricao;
                    txtPessoaOrigem.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
                    txtPessoaOrigem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                    txtPessoaOrigem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                    txtPessoaDestino.SetDataColumn(() => entity.PessoaDestino);
                    txtPessoaDestino.DefaultTextControl = this.txtPessoaDestinoDescricao;
                    txtPessoaDestino.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
                    txtPessoaDestino.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                    txtPessoaDestino.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                    txtId.SetDataColumn(() => entity.Id);
                    txtData.SetDataColumn(() => entity.Data);
                    txtHora.SetDataColumn(() => entity.Hora);
                    txtOperacao.SetDataColumn(() => entity.OperacaoOrigem);
                    txtVenda.SetDataColumn(() => entity.VendaGeradora);
                    cmbOperacaoOrigem.SetDataColumn(() => entity.OperacaoOrigemTipo);
                    txtValorVale.SetDataColumn(() => entity.ValorVale);
                    txtValorOrigem.SetDataColumn(() => entity.ValorOrigem);
                    txtValorRestante.SetDataColumn(() => entity.ValorRestante);

                    // The button is created again on every request, so its fixed ID stays the same
                    // across postbacks.
                    var btnVoltar = new PButton()
                                        {
                                            ID = "btnVoltar",
                                            Text = "Voltar",
                                            IconCls = "css-class-btnVoltar",
                                        };

                    toolbarDetalhar.Items.Add(btnVoltar);

                    // Grid handlers are attached on every request, postbacks included, because the
                    // page instance and its event subscriptions do not outlive a request.
                    this.gridMovimentacao.PrepareGrid += gridMovimentacao_FrmLoad;
                    this.gridMovimentacao.HiddenPreFilters = gridMovimentacaoHiddenPreFilters;
                    this.gridMovimentacao.PrepareGridFilters += gridMovimentacao_PrepareGridFilters;
                    this.gridMovimentacao.BeforeFillStore += gridMovimentacao_BeforeFillStore;

                    // Loading data and setting client listeners happen only on the first render;
                    // postbacks keep what the controls already hold.
                    if (!IsPostBack)
                    {
                        this.LoadVale();

                        // Adds a client-side click handler built by
                        // ControlUtils.GetDestroyParentControl.
                        btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");

                        // Data and origin type are disabled explicitly after loading, in addition
                        // to the other fields, which are filled read-only.
                        txtData.Disabled = true;
                        cmbOperacaoOrigem.Disabled = true;

                    }
                }
            }
            catch
            {
                throw;
            }
        }

        private void LoadVale()
        {
            // The fresh instance supplies the lambdas that list the columns to fetch and the key
            // template. It is then replaced by the fetched entity.
            var ValeCredito = new ValeCreditoVW();

            // Fetches one voucher by the decrypted PrimaryKey. Only the listed columns are
            // requested, including just Id and name for each related user and person.
            ValeCredito = EntityUtils.GetEntityByCriteria(ValeCredito,
                                                          ExpressionList.New(() => ValeCredito.IdControle,
                                                                             () => ValeCredito.Id,
                                                                             () => ValeCredito.Usuario.Id,
                                                                             () => ValeCredito.Usuario.Nome,
                                                                             () => ValeCredito.Data,
                                                                             () => ValeCredito.Hora,
                                                                             () => ValeCredito.OperacaoOrigem.Id,
                                                                             () => ValeCredito.VendaGeradora.Id,
                                                                             () => ValeCredito.OperacaoOrigemTipo,
                                                                             () => ValeCredito.PessoaOrigem.Id,
                                                                             () => ValeCredito.PessoaOrigem.NomeRazao,
                                                                             () => ValeCredito.PessoaDestino.Id,
                                                                             () => ValeCredito.PessoaDestino.NomeRazao,
                                                                             () => ValeCredito.ValorVale,
                                                                             () => ValeCredito.ValorOrigem,
                                                                             () => ValeCredito.ValorRestante),
                                                          DetachedCriteria.NewFromKeys(ValeCredito, PrimaryKey));

            lblControle.Text = ValeCredito.IdControle;
            this.txtId.SetTextValue(ValeCredito.Id, false);
            this.txtData.SetTextValue(ValeCredito.Data);
            this.txtHora.SetTextValue(ValeCredito.Hora, false);

            // Origin operation and generating sale may be missing, so their Ids are read only when
            // the reference is present; otherwise the boxes stay empty.
            if (ValeCredito.OperacaoOrigem != null)
            {
                this.txtOperacao.SetTextValue(ValeCredito.OperacaoOrigem.Id, false);
            }
            if (ValeCredito.VendaGeradora != null)
            {
                this.txtVenda.SetTextValue(ValeCredito.VendaGeradora.Id, false);
            }

            // The combo is filled from the enum before the value is selected, so the selected
            // integer matches an existing item. OperacaoOrigemTipo is read with .Value, so the
            // voucher must have an origin type or an InvalidOperationException is raised.
            this.cmbOperacaoOrigem.FillFromEnum<TipoOperacaoFinanceiraEnum>();
            this.cmbOperacaoOrigem.SetValueAndFireSelect((int)ValeCredito.OperacaoOrigemTipo.Value);


            this.txtValorVale.SetTextValue(ValeCredito.ValorVale, false);
            this.txtValorOrigem.SetTextValue(ValeCredito.ValorOrigem, false);
            this.txtValorRestante.SetTextValue(ValeCredito.ValorRestante, false);

            // Passes the loaded related entities, with the Id and name columns requested above, to
            // the lookup fields bound in Page_Load.
            this.txtUsuario.SearchEntity(ValeCredito.Usuario);
            this.txtPessoaOrigem.SearchEntity(ValeCredito.PessoaOrigem);
            this.txtPessoaDestino.SearchEntity(ValeCredito.PessoaDestino);
        }

        /// <summary>
        /// Limits the movement grid to the voucher shown. The key string is turned into a
        /// ValeCreditoVW only to get its Id in entity form, and that Id is then used as the
        /// pre-filter value on CreditoMovimentacaoVO.ValeCredito.Id.
        /// </summary>
        private void gridMovimentacao_PrepareGridFilters()
        {
            var entityInstance = new CreditoMovimentacaoVO();

            var valeCredito = new ValeCreditoVW();
            ManagedEntityUtils.SetPrimaryKey(valeCredito, PrimaryKey);

            gridMovimentacao.AddPreFilter(() => entityInstance.ValeCredito.Id, valeCredito.Id, true);

        }

        /// <summary>
        /// Builds the movement grid's search setup on the grid's PrepareGrid event, using a
        /// CreditoMovimentacaoVO template for column expressions.
        /// </summary>
        private void gridMovimentacao_FrmLoad(ConsultaEventArgs args)
        {

            
            var entityInstance = new CreditoMovimentacaoVO();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            // Loads automatically, without pagination, so the whole movement list reaches
            // BeforeFillStore at once and the running balance covers every row.
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            args.GridPanel.FooterToolBar.Visible = false;
            // Ordering by date sets the order in which CalcularSaldoAcumulado adds the balances,
            // so the running total follows the movements in time.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Data);


            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Id,
                                                        new ColumnMetaData()
                                                        {
                                                            Header = "Código",
                                                            Width = 70,
                                                            Renderer = new TextRenderer(),
                                                        });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Data,
                                                       new ColumnMetaData()
                                                       {
                                                           Header = "Data",
                                                           Width = 80,
                                                           Renderer = new DateRenderer(),
                                                       });
            // Debit shows in red and credit in blue, each formatted by DoubleRenderer.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Debito,
                                                        new ColumnMetaData()
                                                        {
                                                            Header = "Débito",
                                                            Width = 80,
                                                            Alignment = Ext.Net.Alignment.Left,
                                                            Renderer = new CustomTextRenderer()
                                                            {
                                                                TextRenderer = new DoubleRenderer(),
                                                                Color = ColorTranslator.FromHtml("#CC3333"),
                                                            },
                                                        });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Credito,
                                                        new ColumnMetaData()
                                                        {
                                                            Header = "Crédito",
                                                            Width = 80,
                                                            Alignment = Ext.Net.Alignment.Left,
                                                            Renderer = new CustomTextRenderer()
                                                            {
                                                                TextRenderer = new DoubleRenderer(),
                                                                Color = ColorTranslator.FromHtml("#3366CC"),
                                                            },
                                                        });
            // SaldoAcumulado is set in code by CalcularSaldoAcumulado, not read as a column, and
            // it is marked not sortable. RegistradoraBusiness.IsDebito picks the blue or red
            // renderer for each value.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.SaldoAcumulado,
                                                       new ColumnMetaData()
                                                       {
                                                           Alignment = Ext.Net.Alignment.Left,
                                                           Sortable = false,
                                                           Width = 80,
                                                           Header = "Saldo",
                                                           Renderer = new ConditionalRenderer
                                                                            (
                                                                                trueRenderer: new CustomTextRenderer()
                                                                                                  {
                                                                                                      TextRenderer = new DoubleRenderer(),
                                                                                                      Color = ColorTranslator.FromHtml("#3366CC"),
                                                                                                  },
                                                                                falseRenderer: new CustomTextRenderer()
                                                                                                  {
                                                                                                      TextRenderer = new DoubleRenderer(),
                                                                                                      Color = ColorTranslator.FromHtml("#CC3333"),
                                                                                                  },
                                                                                conditionDelegate: RegistradoraBusiness.IsDebito
                                                                            ),
                                                       });

            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Observacao,
                                                        new ColumnMetaData()
                                                        {
                                                            Header = "Observação",
                                                            Width = 350,
                                                            Renderer = new TextRenderer(),
                                                        });

            // Saldo has no visible column but is fetched as an extra expression, because
            // CalcularSaldoAcumulado adds it up for each row.
            args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Saldo);
        }

        /// <summary>
        /// Runs after the rows are fetched and before they go into the grid's store, so the
        /// computed running balance is sent with them.
        /// </summary>
        private void gridMovimentacao_BeforeFillStore(IList<IEntity> list)
        {
            this.CalcularSaldoAcumulado(list);
        }

        /// <summary>
        /// Goes through the rows in the order received and keeps a decimal running total. Each row
        /// gets the total up to and including itself. Example: Saldo values 100, -30, 50 give
        /// SaldoAcumulado 100, 70, 120. Every item must be a CreditoMovimentacaoVO, or the foreach
        /// cast throws InvalidCastException. An empty list leaves nothing to change.
        /// </summary>
        private void CalcularSaldoAcumulado(IList<IEntity> movimentacaoList)
        {
            if (movimentacaoList.Count > 0)
            {
                var SaldoAcumulado = default(decimal);

                foreach (CreditoMovimentacaoVO movimentacao in movimentacaoList)
                {
                    SaldoAcumulado += movimentacao.Saldo;

                    movimentacao.SaldoAcumulado = SaldoAcumulado;
                }
            }
        }

        #region Properties

        /// <summary>
        /// Hides Page.Master behind a typed property. The cast throws if the page's master is not a
        /// WMGenericBase.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }

        #endregion
    }
}
