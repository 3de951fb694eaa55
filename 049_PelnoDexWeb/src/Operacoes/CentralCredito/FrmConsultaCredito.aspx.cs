/*
 * Looks up a loyalty card and shows the linked client's overall and monthly credit figures and
 * whether the client is blocked. Page_Load reads optional query-string values, wires the back
 * button, and on every request sets up the card search field and its events. A completed search
 * and a click on btnCartaoFidelidadeSearchComplete both lead to
 * txtCartaoFidelidade_SearchComplete. That method gets each figure from the business classes and
 * writes it to the labels.
 */
using System;
using System.Collections.Specialized;
using Veltatec.Base.Utils;
using PelnoDex.Business.Operacoes.CentralCredito;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Operacoes.Cliente;
using PelnoDex.Web.UI.Entity.Controls;
namespace PelnoDex.Web.Operacoes.CentralCredito
{
    public partial class FrmConsultaCredito : WPGenerica
    {
        /// <summary>
        /// Hides the base Master with a typed cast, so using it under any other master page type
        /// throws InvalidCastException.
        /// </summary>
        public new WMGenericDefault Master
        {
            get { return ((WMGenericDefault)base.Master); }
        }
        public string TabPanelId { get; set; }

        public string GridPanelId { get; set; }

        public string ParentButton { get; set; }
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                // Each parameter is optional, and TabPanelId or GridPanelId stays null when its
                // key is absent.
                if (Request.QueryString.Count > 0)
                {
                    NameValueCollection collection = Request.QueryString;

                    TabPanelId = collection["TabId"];
                    GridPanelId = collection["GridId"];

                    // With ParentButton present, the back button hides the parent control and
                    // clicks the decrypted button. Otherwise it destroys the parent control.
                    if (collection["ParentButton"] != null)
                    {
                        ParentButton = EncryptUtils.Decrypt(collection["ParentButton"]);
                        btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl();
                        btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(ParentButton);
                    }
                    else
                    {
                        btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                    }
                }

                // The title is set only on the first load.
                if (!IsPostBack)
                {
                    PanelTitulo.Title = "Consulta de Crédito";
                }

                // This wiring sits outside the IsPostBack check, so it runs again on every
                // request, postbacks included.
                CartaoFidelidadeVO cartaoFidelidade = new CartaoFidelidadeVO();

                txtCartaoFidelidade.SetDataColumn(() => cartaoFidelidade);
                txtCartaoFidelidade.DefaultTextControl = txtCartaoFidelidadeDescricao;
                txtCartaoFidelidade.ConsultaUrl = "~/Cadastros/CRM/CartaoFidelidade/FrmCad_CartaoFidelidade.aspx";
                txtCartaoFidelidade.DirectEvents.TriggerClick.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                txtCartaoFidelidade.DirectEvents.SpecialKey.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
                txtCartaoFidelidade.SearchComplete += new Action<IEntity>(txtCartaoFidelidade_SearchComplete);
                txtCartaoFidelidade.BtnAfterSearch = btnCartaoFidelidadeSearchComplete;

                btnCartaoFidelidadeSearchComplete.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(BtnCartaoFidelidadeSearchComplete_Click);
            }
            catch (Exception ex)
            {
                // Any exception during loading is shown as an application error message instead of
                // propagating.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Passes the entity the search field currently holds to the same handler a completed
        /// search uses.
        /// </summary>
        private void BtnCartaoFidelidadeSearchComplete_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            this.txtCartaoFidelidade_SearchComplete(txtCartaoFidelidade.GetEntity<CartaoFidelidadeVO>());
        }
        /// <summary>
        /// The cast needs obj to be a CartaoFidelidadeVO, or it throws InvalidCastException.
        /// </summary>
        private void txtCartaoFidelidade_SearchComplete(object obj)
        {
            EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
            CartaoFidelidadeVO cartaoFidelidade = (CartaoFidelidadeVO)obj;

            decimal limiteUsado = ClienteOperacaoBusiness.GetLimiteUsado(cartaoFidelidade.Cliente);
            decimal limiteTotal = ClienteOperacaoBusiness.GetLimiteTotal(cartaoFidelidade.Cliente);
            // Overall availability is derived here, for example a total of 1000 with 350 used
            // gives 650.
            decimal limiteDisponivel = limiteTotal - limiteUsado;

            // The first due date is the reference date for both monthly usage and monthly
            // availability below.
            DateTime vencimentoMensal = CartaoFidelidadeBusiness.GetPrimeiroVencimento(empresa, cartaoFidelidade);
            
            decimal limiteMensalUsado = ClienteOperacaoBusiness.GetLimiteMensalUsado(PageUtils.GetEmpresaLogada(this.Page), cartaoFidelidade, vencimentoMensal);
            // Unlike the overall figure, monthly availability comes from its own business call
            // rather than total minus used.
            decimal limiteMensalDisponivel = ClienteOperacaoBusiness.GetLimiteMensalDisponivel(PageUtils.GetEmpresaLogada(this.Page), cartaoFidelidade, vencimentoMensal);
            decimal limiteMensalTotal = ClienteOperacaoBusiness.GetLimiteMensalTotal(cartaoFidelidade.Cliente);

            bool clienteBloqueado = ClienteOperacaoBusiness.IsBloqueado(cartaoFidelidade.Cliente);

            lblLimiteUsado.Text = FormaterUtils.FormatDecimal(limiteUsado);
            lblLimiteDisponivel.Text = FormaterUtils.FormatDecimal(limiteDisponivel);
            lblLimiteTotal.Text = FormaterUtils.FormatDecimal(limiteTotal);

            lblLimiteMensalUsado.Text = FormaterUtils.FormatDecimal(limiteMensalUsado);
            lblLimiteMensalDisponivel.Text = FormaterUtils.FormatDecimal(limiteMensalDisponivel);
            lblLimiteMensalTotal.Text = FormaterUtils.FormatDecimal(limiteMensalTotal);

            // The status text depends only on IsBloqueado: true shows "Bloqueado" and false shows
            // "Liberado".
            lblClienteSituacao.Text = clienteBloqueado ? "Bloqueado" : "Liberado";
        }
    }
}
