/*
 * Shows the details of a payable duplicata installment inside the shared payable-account detail
 * master page. Page_Load hooks FillForm into the master's FillForm event. The master then calls it
 * with a record key. FillForm sets the panel title, loads the duplicata by that key and returns
 * its general installment document for the master to display.
 */
using System;
using PelnoDex.Web.Gui.Enumeradores;
using Ext.Net;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Duplicata;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Duplicata
{
    public class FrmDetalharDuplicatas : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Método chamado ao ser carregada a página
        /// </summary>
        /// <param name="sender">Controle que disparou o evento</param>
        /// <param name="e">Parâmetros do evento</param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Page instances are rebuilt on every request, so the handler must be attached on each
            // load for the master to reach it.
            this.Master.FillForm += this.FillForm;
        }

        protected DocumentoParcelaPagarVO FillForm(String primaryKey)
        {
            try
            {
                // Any operation type other than Detalhar, not only editing, gets the "Editar
                // Duplicata" title.
                this.Master.PanelTitulo.Title = this.Master.OperacaoTipoEnum == OperacaoTipoEnum.Detalhar ? "Detalhar Duplicata" : "Editar Duplicata";

                DuplicataParcelaPagarVO duplicata = EntityUtils.GetEntityByKeys<DuplicataParcelaPagarVO>(primaryKey);
                return duplicata.DocumentoParcelaPagar;
            }
            catch
            {
                throw;
            }
        }

        #region Propriedades

        public ContasPagar.Master.Pages.WMContaPagarDetalhar Master
        {
            get
            {
                // Throws InvalidCastException if the page is placed under any other master type.
                return (ContasPagar.Master.Pages.WMContaPagarDetalhar)base.Master;
            }
        }

        #endregion
    }
}
