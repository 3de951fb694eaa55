/*
 * Creates a run of comandas in bulk from a popup window opened through an item added to the
 * consultation page's actions menu. The menu item clears and shows the window. The confirm button
 * asks yes or no, and on yes OperacaoCadastroComandas reads the four numeric fields, runs
 * ValidarCampos and then ValidarCodigos, saves the range with GravarListaComandas and hides the
 * window. Any exception along that path reaches btnConfirmarCadastroIntervalosComandas_Click,
 * which shows its message and leaves the window open.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using Ext.Net;
using DirectEventHandler = Ext.Net.ComponentDirectEvent.DirectEventHandler;

namespace PelnoDex.Web.Cadastros.Atendimento
{
    public partial class FrmCad_Comanda : Gui.Web.Pages.WPCadastro
    {
        public new PelnoDex.Web.Gui.Master.Pages.WMCadastro Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMCadastro)base.Master; }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // The confirmation script is appended to the button's client click and is given
            // btnConfirmarCadastroIntervalosComandas_Click as its handler, so the Yes/No answer
            // reaches that DirectMethod as its bool argument.
            btnConfirmarCadastroIntervalosComandas.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Confirmar Cadastros", "Deseja realmente cadastrar o intervalo de comandas?", this.btnConfirmarCadastroIntervalosComandas_Click, null, MessageBox.Icon.QUESTION);
            btnCancelarCadastroIntervalosComandas.DirectClick += new ComponentDirectEvent.DirectEventHandler(this.btnCancelarCadastroIntervaloComandas_Click);

        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The item is created in OnInit on every request, so it and its DirectEvent handler
            // exist again when its click posts back. Its handler clears every field of the window
            // before showing it, so an earlier range never carries over.
            Ext.Net.MenuItem mnuItemDetalharCaixa = new Ext.Net.MenuItem();
            mnuItemDetalharCaixa.ID = "menuCadastrarIntervaloComandas";
            mnuItemDetalharCaixa.Text = "Cadastrar Intervalo Comandas";
            mnuItemDetalharCaixa.IconCls = "css-class-btnDetalhar";
            mnuItemDetalharCaixa.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.menuCadastrarIntervaloComandas_DirectClick);
            
            this.Master.CadastroConsulta.AddMenuItemAcoes(mnuItemDetalharCaixa);

        }

        private void menuCadastrarIntervaloComandas_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {

                ControlUtils.LimpaTodosOsCamposNoContainer(this.windowIntervaloComandas);
                this.windowIntervaloComandas.Show();

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }   

        private void btnCancelarCadastroIntervaloComandas_Click(object sender, DirectEventArgs e)
        {
            try
            {

                this.HideWindowCadastroIntervaloComandas();

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        [DirectMethod(Namespace = "PelnoDex.Web.Cadastros.Atendimento", ShowMask = true)]
        public void btnConfirmarCadastroIntervalosComandas_Click(bool result)
        {
            try
            {
                // A "no" answer arrives as false and leaves the window open with its values
                // untouched.
                if (!result)
                {
                    return;
                }

                // Errors from parsing, validation or saving all land in this catch. The hide step
                // is then skipped, so the user sees the message with the window still open.
                this.OperacaoCadastroComandas();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void HideWindowCadastroIntervaloComandas()
        {
            try
            {
                this.windowIntervaloComandas.Hide();
            }
            catch
            {
                throw;

            }
        }

        private void OperacaoCadastroComandas()
        {
            try
            {
                int codigoInicial, codigoFinal, numeroInicial, numeroFinal;
                string descricao;

                // Convert.ToInt32 throws FormatException on empty or non-numeric text before any
                // validation runs, and that exception's message is what the user sees.
                codigoInicial = Convert.ToInt32(txtCodigoInicial.Text);
                codigoFinal = Convert.ToInt32(txtCodigoFinal.Text);
                numeroInicial = Convert.ToInt32(txtNumeroInicial.Text);
                numeroFinal = Convert.ToInt32(txtNumeroFinal.Text);
                descricao = txtPrefixoDescricao.Text;

                // The field checks run before the database query, so a malformed range never
                // reaches ValidarCodigos or the save.
                this.ValidarCampos(codigoInicial, codigoFinal, numeroInicial, numeroFinal, descricao);

                this.ValidarCodigos(codigoInicial, codigoFinal);

                // numeroFinal is not passed on. ValidarCampos made both ranges the same length, so
                // counting up from numeroInicial ends exactly at numeroFinal.
                this.GravarListaComandas(codigoInicial, codigoFinal, numeroInicial, descricao);

                this.HideWindowCadastroIntervaloComandas();
            }
            catch
            {
                throw;

            }
        }

        /// <summary>
        /// The whole range is saved in one transaction. If any Save or the commit fails, the
        /// rollback leaves none of the comandas stored.
        /// </summary>
        private void GravarListaComandas(int codigoInicial, int codigoFinal, int numeroInicial, string descricao)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);

                    // Example: codes 10 to 14 with numbers 100 to 104 and prefix "Mesa" give five
                    // comandas, ids 10 to 14 with Numero "100" to "104". With the checkbox ticked,
                    // their descriptions are "Mesa 10" to "Mesa 14".
                    for (int i = codigoInicial; i <= codigoFinal; i++)
                    {                       

                        ComandaVO comanda = new ComandaVO();

                        // The id is the code itself, set explicitly, which is why ValidarCodigos
                        // must rule out clashes first.
                        comanda.SetEntityId(Convert.ToDouble(i));
                        comanda.Descricao = this.chkConcatenarCodigoDescricao.Checked ? string.Format("{0} {1}", descricao, i) : string.Format("{0}", descricao);
                        comanda.Numero = numeroInicial.ToString();
                        comanda.Empresa = empresa;
                        numeroInicial = numeroInicial + 1;

                        em.Save(comanda);
                    }

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

        }

        private void ValidarCodigos(int codigoInicial, int codigoFinal)
        {
            try
            {
                ComandaVO comanda = new ComandaVO();

                // Fetches only the Id of the first comanda whose id lies inside the inclusive
                // range. One hit rejects the whole range, and the message names that code.
                comanda = EntityUtils.GetAll(comanda, ExpressionList.New(() => comanda.Id), DetachedCriteria.New(() => comanda.Id >= codigoInicial && comanda.Id <= codigoFinal)).FirstOrDefault();

                if (comanda != null)
                {
                    throw new Exception(string.Format("Uma comanda com o código {0} já existe no sistema", comanda.Id));
                }

            }
            catch
            {
                throw;

            }
        }

        private void ValidarCampos(int codigoInicial, int codigoFinal, int numeroInicial, int numeroFinal, string descricao)
        {
            try
            {
                if(string.IsNullOrEmpty(descricao))
                {
                    this.txtPrefixoDescricao.Focus();
                    throw new Exception("Informe a descrição da comanda");
                }

                if(codigoInicial == 0 || codigoFinal == 0 || numeroInicial == 0 || numeroFinal == 0)
                {
                    this.txtCodigoInicial.Focus();
                    throw new Exception("Os campos devem ser preenchidos com valores diferentes de 0");
                }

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

                // Together with the checks above, this makes each range span at least two values,
                // so a single comanda cannot be created here.
                if (codigoFinal - codigoInicial == 0 || numeroFinal - numeroInicial == 0)
                {
                    this.txtCodigoInicial.Focus();
                    throw new Exception("Os valores iniciais e finais devem ser diferentes");
                }

                // Example: codes 10 to 14 (difference 4) with numbers 100 to 103 (difference 3)
                // are rejected, since each code needs exactly one number.
                if ((codigoFinal - codigoInicial) != (numeroFinal - numeroInicial))
                {
                    this.txtCodigoInicial.Focus();
                    throw new Exception("O intervalo entre Códigos e Números devem ser iguais");
                }

            }
            catch
            {
                throw;

            }
        }
    }
}
