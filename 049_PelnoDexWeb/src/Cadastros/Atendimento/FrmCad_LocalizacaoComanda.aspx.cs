/*
 * Lists comanda locations in the master page's search grid and adds an action that creates a whole
 * range of them in one step. OnInit puts a menu item on the master's action menu that clears and
 * opens the interval window. Page_Load wires the grid's filter and setup callbacks and turns the
 * window's confirm button into a Yes/No prompt. A Yes answer reaches
 * btnConfirmarCadastroIntervalo_Click, which reads the window's fields, checks them in memory,
 * checks the database for codes already taken, saves one record per code in a single transaction,
 * hides the window and reloads the grid.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Utils;
using System;
using System.Linq;
using PelnoDex.Web.UI.Entity.Controls.Utils;

namespace PelnoDex.Web.Cadastros.Atendimento
{
    using Veltatec.Data.Framework.Manager;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Cadastro.Atendimento;
    
    
    public class FrmCad_LocalizacaoComanda : PelnoDex.Web.Gui.Web.Pages.WPCadastro
    {
        /// <summary>
        /// Interval window whose boxes and checkbox are read by OperacaoCadastroComandas and
        /// GravarIntervaloLocalizacaoComanda; it stays open when any check or save fails.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PWindow windowIntervalo;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
        protected Ext.Net.Toolbar Toolbar1;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarCadastroIntervalo;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarCadastroIntervalo;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtPrefixoDescricao;
        /// <summary>
        /// When checked, each saved description is the prefix, a space and the code; when
        /// unchecked, every record in the range gets the bare prefix.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkConcatenarCodigoDescricao;
        protected Ext.Net.CompositeField CompositeField8;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigoInicial;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigoFinal;
        protected Ext.Net.CompositeField CompositeField2;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroInicial;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroFinal;

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // The locking grid view is set during PreInit, before Init and Load configure the
            // grid.
            UcGridPanel.SetLockingGridView(base.Context);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The item posts back through a DirectEvent, so its handler runs on the server and can
            // reset and show the window.
            var menuCadastrarIntervalo = new MenuItem()
                {
                    ID = "menuCadastrarIntervalo",
                    Text = "Cadastrar Intervalo",
                    IconCls = "css-class-btnDetalhar"
                };
            menuCadastrarIntervalo.DirectEvents.Click.Event += menuCadastrarIntervalo_DirectClick;
            Master.CadastroConsulta.AddMenuItemAcoes(menuCadastrarIntervalo);

            // After the last interval field, focus moves to the confirm button.
            this.txtNumeroFinal.NextComponentFocus = this.btnConfirmarCadastroIntervalo;
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Single-record operations from the grid go to FrmCad_LocalizacaoComandaOperacao.aspx,
            // which binds Id, Empresa, Descricao and Numero.
            this.Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao =
                "~/Cadastros/Atendimento/FrmCad_LocalizacaoComandaOperacao.aspx";

            this.Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
            
            this.Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;

            // The click does not post back directly: it shows a Yes/No confirmation whose answer
            // arrives as the bool argument of btnConfirmarCadastroIntervalo_Click.
            this.btnConfirmarCadastroIntervalo.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure(
                "Confirmar Cadastros",
                "Deseja realmente cadastrar o intervalo de localizações?",
                btnConfirmarCadastroIntervalo_Click);

            this.btnCancelarCadastroIntervalo.DirectClick += btnCancelarCadastroIntervalo_Click;
        }

        private void menuCadastrarIntervalo_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // Clearing before showing keeps values from a previous interval from reappearing.
                ControlUtils.LimpaTodosOsCamposNoContainer(this.windowIntervalo);
                this.windowIntervalo.Show();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void btnCancelarCadastroIntervalo_Click(object sender, DirectEventArgs e)
        {
            try
            {
                this.windowIntervalo.Hide();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Exposed as a DirectMethod with a loading mask so the client confirmation can call it.
        /// When result is false (the user answered No), nothing is saved. Any exception skips
        /// ReloadGrid and is shown as a message, so the grid reloads only after a successful save.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Cadastros.Atendimento", ShowMask = true)]
        public void btnConfirmarCadastroIntervalo_Click(bool result)
        {
            try
            {
                if (!result)
                    return;

                OperacaoCadastroComandas();
                Master.CadastroConsulta.ReloadGrid();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Order matters: the in-memory checks in ValidarCampos run first, then ValidarCodigos
        /// queries the database, and only then are records written. The window is hidden only when
        /// all three succeed. Text that is not a whole number makes Convert.ToInt32 throw before
        /// any check runs. numeroFinal is used only for validation, because the saved numbers are
        /// derived from numeroInicial.
        /// </summary>
        private void OperacaoCadastroComandas()
        {
            try
            {
                var codigoInicial = Convert.ToInt32(this.txtCodigoInicial.Text);
                var codigoFinal = Convert.ToInt32(this.txtCodigoFinal.Text);
                var numeroInicial = Convert.ToInt32(this.txtNumeroInicial.Text);
                var numeroFinal = Convert.ToInt32(this.txtNumeroFinal.Text);
                var descricao = this.txtPrefixoDescricao.Text;

                ValidarCampos(codigoInicial, codigoFinal, numeroInicial, numeroFinal, descricao);


                this.ValidarCodigos(codigoInicial, codigoFinal);

                this.GravarIntervaloLocalizacaoComanda(codigoInicial, codigoFinal, numeroInicial, descricao);
                
                this.windowIntervalo.Hide();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Saves one record per code from codigoInicial to codigoFinal inclusive, in one
        /// transaction, all for the logged-in company. numeroInicial goes up by one per record:
        /// codes 10 to 12 with starting number 100 give Id 10 with Numero "100", Id 11 with "101"
        /// and Id 12 with "102". Because ValidarCampos requires equal spans, the last number equals
        /// numeroFinal.
        /// </summary>
        private void GravarIntervaloLocalizacaoComanda(int codigoInicial, int codigoFinal, int numeroInicial, string descricao)
        {
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    manager.BeginTransaction();

                    var empreasLogada = PageUtils.GetEmpresaLogada(Page);
                    
                    for (int i = codigoInicial; i <= codigoFinal; i++)
                    {
                        var localizacaoComanda = new LocalizacaoComandaVO();
                        localizacaoComanda.SetEntityId(Convert.ToDouble(i));
                        // With prefix "Mesa" and code 5, the checked case yields "Mesa 5".
                        localizacaoComanda.Descricao = chkConcatenarCodigoDescricao.Checked
                                                           ? string.Format("{0} {1}", descricao, i)
                                                           : string.Format("{0}", descricao);
                        localizacaoComanda.Numero = numeroInicial.ToString();
                        localizacaoComanda.Empresa = empreasLogada;
                        // The increment comes after use, so the first record takes numeroInicial
                        // itself.
                        numeroInicial++;
                        manager.Save(localizacaoComanda);
                    }

                    manager.CommitTransaction();
                }
                catch
                {
                    // Any failure rolls back the range's transaction before the exception is
                    // rethrown to the confirm handler, so the interval is not committed in part.
                    manager.RollbackTransaction();
                    
                    throw;
                }
            }

        }

        /// <summary>
        /// Looks up existing records whose Id lies in the inclusive code range, fetching only the
        /// Id column. One match is enough, and the error names the first one returned. Example:
        /// with existing codes 7 and 12, the range 10 to 15 fails on 12.
        /// </summary>
        private void ValidarCodigos(int codigoInicial, int codigoFinal)
        {
            try
            {
                var localizacaoComanda = new LocalizacaoComandaVO();

                localizacaoComanda =
                    localizacaoComanda.GetAll(ExpressionList.New(() => localizacaoComanda.Id),
                                              DetachedCriteria.New(
                                                  () =>
                                                  localizacaoComanda.Id >= codigoInicial &&
                                                  localizacaoComanda.Id <= (codigoFinal)))
                                      .FirstOrDefault();

                if (localizacaoComanda != null)
                    throw new Exception(string.Format("Uma localização com o código {0} já existe no sistema", localizacaoComanda.Id));
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Checks run in this order and stop at the first failure, which focuses the related field
        /// and throws its message: the description must be present; no value may be zero; start may
        /// not exceed end for codes or numbers; spans may not be zero, so equal start and end are
        /// rejected and at least two records result; the code span must equal the number span.
        /// Example: codes 1 to 5 with numbers 10 to 14 pass (span 4 each), but numbers 10 to 13
        /// fail the last check. Negative values pass the zero check.
        /// </summary>
        private void ValidarCampos(int codigoInicial, int codigoFinal, int numeroInicial, int numeroFinal, string descricao)
        {
            try
            {

                /* Os campos precisam ser preenchidos */
                if (string.IsNullOrEmpty(descricao))
                {
                    this.txtPrefixoDescricao.Focus();
                    throw new Exception("Informe a descrição da comanda");
                }

                if (codigoInicial == 0 || codigoFinal == 0 || numeroInicial == 0 || numeroFinal == 0)
                {
                    this.txtCodigoInicial.Focus();
                    throw new Exception("Os campos devem ser preenchidos com valores diferentes de 0");
                }

                /* Verifica se o intervalo não está invertido */
                if (codigoInicial > codigoFinal)
                {
                    this.txtCodigoInicial.Focus();
                    throw new Exception("Código inicial deve ser menor que o código final");
                }

                if (numeroInicial > numeroFinal)
                {
                    this.txtNumeroInicial.Focus();
                    throw new Exception("Número inicial deve ser menor que o número final");
                }

                /* Verifica intervalos de códigos e números iguais a Zero */
                if ((codigoFinal - codigoInicial == 0) || (numeroFinal - numeroInicial == 0))
                {
                    this.txtCodigoInicial.Focus();
                    throw new Exception("Os valores iniciais e finais devem ser diferentes");
                }

                /* Verifica se os intervalos são iguais */
                if (!(codigoFinal - codigoInicial == numeroFinal - numeroInicial))
                {
                    this.txtCodigoInicial.Focus();
                    throw new Exception("O intervalo entre Códigos e Números devem ser iguais");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Initializes the grid filters for the entity and registers code, company, description and
        /// number; errors are shown as a message.
        /// </summary>
        private void PrepareGridFiltersAfterXml()
        {
            try
            {
                var entityInstance = new LocalizacaoComandaVO();
                Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código", true);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", false);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição", true);
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Numero, "Número", true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Sets the search grid to order by Id and page 100 rows at a time, with columns for the
        /// company's Id, the code, the number and the description.
        /// </summary>
        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                var entityInstance = new LocalizacaoComandaVO();
                Master.Master.Title = "Consulta de Localização de Comandas";

                args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.EntityType = entityInstance.GetType();
                args.GridPanel.HasPagination = true;
                args.GridPanel.PageSize = 100;
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Empresa.Id, new ColumnMetaData { Header = "Empresa", Width = 100 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Id, new ColumnMetaData { Header = "Código", Width = 100 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Numero, new ColumnMetaData { Header = "Número", Width = 100 });
                args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Descricao, new ColumnMetaData { Header = "Descrição", Width = 500 });
            }
            catch (Exception ex)
            {
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);    
            }
        }
        
        /// <summary>
        /// Typed view of the master page; the explicit cast throws InvalidCastException if the page
        /// sits on a master of another type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMCadastro Master
        {
            get
            {
                return ((PelnoDex.Web.Gui.Master.Pages.WMCadastro)(base.Master));
            }
        }
    }
}
