/*
 * Runs a maintenance page for cost-center forecasts (previsões) built around the search grid
 * `consulta` and the edit window `windowPrevisao`. OnInit adds the Include, Edit, Confirm/Annul
 * and Delete action menu items, and Page_Load binds the window's fields to entity columns and
 * hooks the grid's preparation events. Include and Edit both open the same window; the difference
 * is carried by `hiddenPrevisaoPrimaryKey`, which Include empties and LoadWindow fills with the
 * selected record's key. The window's confirm button runs ConfirmarPrevisao inside a transaction,
 * and that method reads the hidden key to decide between creating one or more new forecasts and
 * updating the existing one.
 */
using Ext.Net;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Web.UI;

namespace PelnoDex.Web.Cadastros.Financeiro
{
    public partial class FrmCad_FinanceiroCentroCustoPrevisao : WPGenerica
    {
        /// <summary>
        /// The OnInit.
        /// </summary>
        /// <param name="e">The e<see cref="EventArgs"/>.</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The Include item's handler prepares an empty window for a new forecast rather than
            // saving anything itself.
            PMenuItem menuItemIncluir = new PMenuItem();
            menuItemIncluir.ID = "menuIncluir";
            menuItemIncluir.Text = "Incluir";
            menuItemIncluir.IconCls = "css-class-btnIncluir";
            // The handler is registered as an Ext.Net DirectEvent, so the click runs
            // menuIncluir_Click on the server.
            menuItemIncluir.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuIncluir_Click);
            consulta.AddMenuItemAcoes(menuItemIncluir);

            PMenuItem menuItemBtnEditar = new PMenuItem();
            menuItemBtnEditar.ID = "btnEditar";
            menuItemBtnEditar.Text = "Editar";
            menuItemBtnEditar.IconCls = "css-class-btnEditar";
            menuItemBtnEditar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuEditar_Click);
            consulta.AddMenuItemAcoes(menuItemBtnEditar);

            // This single item both confirms and annuls, because its handler inverts the current
            // IsConfirmada value of the selected row.
            PMenuItem menuItemConfirmar = new PMenuItem();
            menuItemConfirmar.ID = "menuConfirmar";
            menuItemConfirmar.Text = "Confirmar/Anular ";
            menuItemConfirmar.IconCls = "css-class-btnConfirmar";
            menuItemConfirmar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuConfirmar_Click);
            consulta.AddMenuItemAcoes(menuItemConfirmar);

            PMenuItem menuItemExcluir = new PMenuItem();
            menuItemExcluir.ID = "btnExcluir";
            menuItemExcluir.Text = "Excluir";
            menuItemExcluir.IconCls = "css-class-btnExcluir";
            menuItemExcluir.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuExcluir_Click);
            // In Raw mode the parameter value is evaluated on the client as an expression, so the
            // result of the confirmar(...) call is sent as Confirmacao, and menuExcluir_Click
            // stops when that result is false.
            menuItemExcluir.DirectEvents.Click.ExtraParams.Add(new Parameter("Confirmacao", string.Format("confirmar('Deseja realmente excluir a previsão?')"), ParameterMode.Raw));
            consulta.AddMenuItemAcoes(menuItemExcluir);
        }

        /// <summary>
        /// Toggles the confirmation flag of the selected grid row and saves only that column, then
        /// reloads the grid.
        /// </summary>
        private void menuConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var previsao = new FinanceiroCentroCustoPrevisaoVO();
                // Only Id, Empresa.Id and IsConfirmada are requested from the selected row, which
                // is enough to identify the record and flip its flag; the instance created just
                // above only serves as the target of these lambdas and is then replaced.
                previsao = consulta.GridPanel.GetSelectedEntity<FinanceiroCentroCustoPrevisaoVO>(ExpressionList.New(() => previsao.Id, () => previsao.Empresa.Id, () => previsao.IsConfirmada));
                if (previsao == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                // A confirmed forecast becomes unconfirmed and an unconfirmed one becomes
                // confirmed.
                previsao.IsConfirmada = !previsao.IsConfirmada;

                // Saves just the IsConfirmada column as its own operation, with no entity manager
                // or transaction opened here.
                EntityUtils.SaveSingleOperation(previsao, () => previsao.IsConfirmada);
                consulta.ReloadGrid();
            }
            catch (Exception ex)
            {
                // Any exception, including the missing-selection one thrown above, is shown to the
                // user as a message box instead of propagating.
                ControlUtils.ShowMessageBox(ex);
            }

        }

        /// <summary>
        /// Resets the window for creating forecasts and prefills it with the logged-in company
        /// before showing it.
        /// </summary>
        private void menuIncluir_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // An empty key is what sends ConfirmarPrevisao down its creation branch.
                hiddenPrevisaoPrimaryKey.StatelessValue = "";
                // The default quantity of 1 produces a single forecast unless the user raises it.
                txtQuantidadePrevisao.SetValue(1);
                // Re-enables the interval, monthly and quantity fields, which only apply when
                // creating and may have been disabled by a previous edit.
                BlockItens(false);

                EmpresaVO empresaVO = new EmpresaVO();
                // Loads only the Id and name of the logged-in company, so txtEmpresa can show both
                // the code and the description.
                var empresaLogada = EntityUtils.GetEntityByCriteria<EmpresaVO>(empresaVO, ExpressionList.New(() => empresaVO.Id,
                                                                                                             () => empresaVO.PessoaJuridica.Pessoa.NomeRazao),
                                                                                        DetachedCriteria.New(() => empresaVO.Id == PageUtils.GetEmpresaLogada(Page).Id));
                txtEmpresa.SearchEntity(empresaLogada);
                txtEmpresa.Focus();


                windowPrevisao.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Opens the window with the selected forecast loaded for editing.
        /// </summary>
        private void menuEditar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var previsao = consulta.GridPanel.GetSelectedEntity<FinanceiroCentroCustoPrevisaoVO>();
                if (previsao == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                LoadWindow(previsao);
                // The repetition fields are locked because an edit updates a single existing
                // record.
                BlockItens(true);
                windowPrevisao.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Deletes the selected forecast inside its own transaction once the client-side
        /// confirmation has returned true.
        /// </summary>
        private void menuExcluir_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // The value comes from the client confirm dialog; when the user cancels, the
                // method returns without touching the database.
                bool confirmacao = Convert.ToBoolean(e.ExtraParams["Confirmacao"]);
                if (!confirmacao)
                {
                    return;
                }

                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        var previsao = consulta.GridPanel.GetSelectedEntity<FinanceiroCentroCustoPrevisaoVO>();
                        if (previsao == null)
                        {
                            throw new Exception("É necessário selecionar uma linha do grid!");
                        }

                        // The deletion is expressed by setting Persisted to false and saving only
                        // that column through the transaction's entity manager.
                        previsao.Persisted = false;

                        em.Save(previsao, () => previsao.Persisted);
                        em.CommitTransaction();
                    }
                    catch
                    {
                        // Rolls back and rethrows, so the outer catch reports the error and the
                        // grid reload and success message below are skipped.
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // Reached only after a successful commit, so the grid is refreshed only when the
                // record was actually removed.
                consulta.GridPanel.Reload();
                ControlUtils.ShowMessageBox("Previsão excluida com sucesso.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// The Page_Load.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="EventArgs"/>.</param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base page load runs first, before the field bindings and grid events are set up.
            base.Page_Load(sender, e);

            // This instance is used only as the target of the column-binding lambdas below.
            var entityInstance = new FinanceiroCentroCustoPrevisaoVO();

            // Binds the cost-center lookup to the CentroCusto column, shows its description in
            // txtCentroCustoDescricao, and opens the cost-center search page on a trigger click or
            // special key.
            txtCentroCusto.SetDataColumn(() => entityInstance.CentroCusto);
            txtCentroCusto.DefaultTextControl = txtCentroCustoDescricao;
            txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
            txtCentroCusto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtCentroCusto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtEmpresa.SetDataColumn(() => entityInstance.Empresa);
            txtEmpresa.DefaultTextControl = txtEmpresaDescricao;
            txtEmpresa.ConsultaUrl = "~/Cadastros/Empresa/FrmCad_Empresa.aspx";
            txtEmpresa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtEmpresa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtDataInicialPrevisao.SetDataColumn(() => entityInstance.Vencimento);
            txtValorPrevisao.SetDataColumn(() => entityInstance.Valor);

            btnConfirmarPrevisao.DirectEvents.Click.Event += btnConfirmarPrevisao_Click;
            btnCancelarPrevisao.DirectEvents.Click.Event += btnCancelarPrevisao_Click;

            // These grid events supply the column layout and the filters when the consulta grid is
            // prepared.
            consulta.GridPanel.PrepareGrid += gridConsulta_FrmLoad;
            consulta.GridPanel.HiddenPreFilters = HiddenPreFilters;
            consulta.GridPanel.PrepareGridFilters += gridConsulta_PrepareGridFilters;
        }

        /// <summary>
        /// Runs ConfirmarPrevisao inside a transaction; if validation or saving throws, the error
        /// is shown as a message box and the commit is not reached.
        /// </summary>
        private void btnConfirmarPrevisao_Click(object sender, DirectEventArgs e)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    ConfirmarPrevisao(em);
                    em.CommitTransaction();
                }
                catch (Exception ex)
                {
                    ControlUtils.ShowMessageBox(ex);
                }
            }
        }

        /// <summary>
        /// Hides the window, re-enables the repetition fields and clears every field in the window,
        /// so the next Include or Edit starts from a blank state.
        /// </summary>
        private void btnCancelarPrevisao_Click(object sender, DirectEventArgs e)
        {
            windowPrevisao.Hide();
            BlockItens(false);
            ControlUtils.LimpaTodosOsCamposNoContainer(windowPrevisao);
        }


        /// <summary>
        /// Copies the forecast into the window, and storing its key in the hidden field makes
        /// ConfirmarPrevisao take the update branch; the quantity, interval and monthly fields are
        /// not loaded.
        /// </summary>
        private void LoadWindow(FinanceiroCentroCustoPrevisaoVO previsao)
        {
            hiddenPrevisaoPrimaryKey.StatelessValue = previsao.PrimaryKey;
            txtCentroCusto.SearchEntity(previsao.CentroCusto);
            txtEmpresa.SearchEntity(previsao.Empresa);
            txtDataInicialPrevisao.SetValue(previsao.Vencimento);
            txtValorPrevisao.SetValue(previsao.Valor);
        }

        /// <summary>
        /// Passing true disables the three repetition fields, and passing false enables them.
        /// </summary>
        private void BlockItens(bool value)
        {
            txtInvervaloPrevisao.Disabled = value;
            chkMensalPrevisao.Disabled = value;
            txtQuantidadePrevisao.Disabled = value;
        }

        /// <summary>
        /// Validates the window in a fixed order (company, cost center, date, value), focuses the
        /// first field that fails and throws its message, and returns the resolved company and cost
        /// center through the out parameters.
        /// </summary>
        private void VerificarCampos(out FinanceiroCentroCustoVO centroCusto, out EmpresaVO empresa)
        {
            empresa = txtEmpresa.GetEntity<EmpresaVO>();
            if (empresa == null)
            {
                txtEmpresa.Focus();
                throw new Exception("Empresa inválida.");
            }

            centroCusto = txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();
            if (centroCusto == null)
            {
                txtCentroCusto.Focus();
                throw new Exception("Centro de custo inválido.");
            }

            // The date text is tested after RemoveSimbols and Trim, and any text that those calls
            // leave empty is rejected.
            if (StringUtils.IsEmpty(StringUtils.RemoveSimbols(txtDataInicialPrevisao.Text).Trim()))
            {
                txtDataInicialPrevisao.Focus();
                throw new Exception("Data inicial inválida.");
            }

            // The value must be present and greater than zero, so an entry of 0 or -5 is rejected.
            if (StringUtils.IsEmpty(txtValorPrevisao.Text) || txtValorPrevisao.GetDecimalValue() <= decimal.Zero)
            {
                txtValorPrevisao.Focus();
                throw new Exception("Valor de previsão inválida.");
            }
        }

        /// <summary>
        /// Saves the window's contents through the caller's entity manager, creating new forecasts
        /// or updating an existing one depending on the hidden key, and reloads the grid at the
        /// end.
        /// </summary>
        private void ConfirmarPrevisao(IEntityManager em)
        {
            FinanceiroCentroCustoVO centroCusto;
            EmpresaVO empresa;
            this.VerificarCampos(out centroCusto, out empresa);

            // A quantity of zero or less is treated as 1; for example, 0 creates one forecast and
            // 3 creates three.
            int qtdVezes = txtQuantidadePrevisao.GetIntegerValue() <= 0 ? 1 : txtQuantidadePrevisao.GetIntegerValue();

            // An empty hidden key means Include opened the window, so new records are created; any
            // other key means an existing record is being edited.
            if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenPrevisaoPrimaryKey.StatelessValue)))
            {
                // An interval is required only when more than one forecast is requested and the
                // monthly option is off.
                if (!chkMensalPrevisao.Checked && qtdVezes > 1)
                {
                    if (StringUtils.IsEmpty(txtInvervaloPrevisao.Text) || txtInvervaloPrevisao.GetDecimalValue() <= decimal.Zero)
                    {
                        txtInvervaloPrevisao.Focus();
                        throw new Exception("Intervalo de previsão inválida.");
                    }
                }

                // Each pass creates a separate forecast record from the same company, cost center
                // and value.
                for (int x = 0; x < qtdVezes; x++)
                {
                    var centroCustoPrevisao = new FinanceiroCentroCustoPrevisaoVO
                    {
                        CentroCusto = centroCusto,
                        Empresa = empresa,
                        Vencimento = ConvertibleUtils.ToDateTime(txtDataInicialPrevisao.GetDateTime()),
                        Valor = txtValorPrevisao.GetDecimalValue(),
                        UsuarioGerada = PageUtils.GetUsuarioLogado(this.Page),
                        DataGerada = DateTime.Now
                    };

                    // The first forecast keeps the start date, and later ones are offset from that
                    // date rather than from the previous record. For example, with a start of 31
                    // Jan and monthly on, x=1 gives the end of February and x=2 gives 31 Mar; with
                    // an interval of 15 days, x=2 adds 30 days.
                    if (x > 0)
                    {
                        centroCustoPrevisao.Vencimento = chkMensalPrevisao.Checked ? centroCustoPrevisao.Vencimento.AddMonths(x) : centroCustoPrevisao.Vencimento.AddDays(txtInvervaloPrevisao.GetIntegerValue()*x); 
                    }

                    // Each new record is marked as persisted before it is saved.
                    centroCustoPrevisao.Persisted = true;

                    em.Save(centroCustoPrevisao);
                }

                ControlUtils.ShowMessageBox("Previsão realisada com sucesso.");
                // After creating, the fields are cleared but the company is restored and the
                // window stays open, ready for another entry.
                ControlUtils.LimpaTodosOsCamposNoContainer(windowPrevisao);
                
                txtEmpresa.SearchEntity(empresa);
                txtEmpresa.Focus();

            }
            else
            {
                // The edit branch reloads the record by its key through the same entity manager
                // and overwrites its fields; it records the user and time of the last change
                // instead of the creation fields.
                var previsao = new FinanceiroCentroCustoPrevisaoVO();
                previsao = EntityUtils.GetEntityByFirstKey(em, previsao, FormaterUtils.FormatString(hiddenPrevisaoPrimaryKey.StatelessValue));
                previsao.CentroCusto = centroCusto;
                previsao.Empresa = empresa;
                previsao.Vencimento = ConvertibleUtils.ToDateTime(txtDataInicialPrevisao.GetDateTime());
                previsao.Valor = txtValorPrevisao.GetDecimalValue();
                previsao.UsuarioUltimaAlteracao = PageUtils.GetUsuarioLogado(this.Page);
                previsao.DataUltimaAlteracao = DateTime.Now;

                em.Save(previsao);

                ControlUtils.ShowMessageBox("Edição realisada com sucesso.");
                // Unlike creation, a successful edit closes the window.
                windowPrevisao.Hide();
            }


            // The grid reloads after either branch, and is only reached when no exception was
            // thrown.
            consulta.GridPanel.Reload();
        }

        /// <summary>
        /// The gridConsulta_PrepareGridFilters.
        /// </summary>
        private void gridConsulta_PrepareGridFilters()
        {
            // The filters are built over the view entity FinanceiroCentroCustoPrevisaoVW rather
            // than the entity that is saved.
            var entityInstance = new FinanceiroCentroCustoPrevisaoVW();

            consulta.GridPanel.InitFilters(entityInstance, false, false, false);

            // The company filter is added with additional positional options, while the remaining
            // filters pass only a property and a label.
            consulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", true, null, "Empresa", false, null, true);

            consulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");

            consulta.GridPanel.AddFilter(() => entityInstance.CentroCusto, "Centro de Custo");

            consulta.GridPanel.AddFilter(() => entityInstance.Vencimento, "Vencimento");
        }

        /// <summary>
        /// The gridConsulta_FrmLoad.
        /// </summary>
        /// <param name="args">The args<see cref="ConsultaEventArgs"/>.</param>
        private void gridConsulta_FrmLoad(ConsultaEventArgs args)
        {
            // Configures the grid over the view entity, without a title or pagination and ordered
            // by Id, with one column for each displayed property.
            var entityInstance = new FinanceiroCentroCustoPrevisaoVW();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData()
            {
                Fixed = true,
                Sortable = true,
                Header = "Código",
                Width = 100,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Empresa.Id, new ColumnMetaData()
            {
                Fixed = true,
                Sortable = true,
                Header = "Empresa",
                Width = 100,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CentroCusto.Id, new ColumnMetaData()
            {
                Fixed = true,
                Sortable = true,
                Header = "Centro Custo",
                Width = 100,
                Renderer = new IntegerRenderer()
            });

            // The description column is the only one not marked Fixed.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CentroCusto.Descricao, new ColumnMetaData()
            {
                Sortable = true,
                Header = "Descrição",
                Width = 5,
                Renderer = new TextRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Vencimento, new ColumnMetaData()
            {
                Fixed = true,
                Sortable = true,
                Header = "Vencimento",
                Width = 100,
                Renderer = new DateRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Valor, new ColumnMetaData()
            {
                Fixed = true,
                Sortable = true,
                Header = "Valor",
                Width = 100,
                Alignment = Alignment.Left,
                Renderer = new DecimalFlexRenderer()
            });

            // The confirmation column casts each value to bool and renders it with
            // RendererUtils.GreenCheck.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsConfirmada, new ColumnMetaData()
            {
                Fixed = true,
                Sortable = true,
                Header = "Confirmada?",
                Width = 100,
                Renderer = RendererUtils.GreenCheck(x => (bool)x)
            });
        }

        /// <summary>
        /// Gets the master page.
        /// </summary>
        public new WMGenericDefault Master => (WMGenericDefault)base.Master;
    }
}
