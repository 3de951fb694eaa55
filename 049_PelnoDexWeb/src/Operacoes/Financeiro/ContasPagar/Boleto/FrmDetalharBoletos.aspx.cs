/*
 * Shows or edits the boleto details of a payable installment inside a master page. On load, the
 * boleto number field gets its maximum length from the entity's column metadata, and FillForm is
 * subscribed to the master. When the master calls FillForm with a primary key, it sets the panel
 * title from the operation type, loads the boleto installment, fills the number field and returns
 * the linked document installment to the master.
 */
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Boleto;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using System;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Util;
using System.Linq.Expressions;
using Ext.Net;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Boleto
{
    public partial class FrmDetalharBoletos : WPGenerica
    {
        protected override void Page_Load(Object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            SetControlsMaxLength();

            this.Master.FillForm += new Func<String, DocumentoParcelaPagarVO>(FillForm);
        }
        
        protected DocumentoParcelaPagarVO FillForm(String primaryKey)
        {
            try
            {
                Master.PanelTitulo.Title = Master.OperacaoTipoEnum == OperacaoTipoEnum.Detalhar ? "Detalhar Boleto" : "Editar Boleto";

                BoletoParcelaPagarVO boletoParcela = EntityUtils.GetEntityByKeys<BoletoParcelaPagarVO>(primaryKey);

                txtNumeroBoleto.Text   = boletoParcela.NossoNumero;

                return boletoParcela.DocumentoParcelaPagar;
            }
            catch
            {
                // Rethrows unchanged, so the original stack trace is kept.
                throw;
            }
        }

        public void SetControlsMaxLength()
        {
            // The empty instance only lets the lambda point at the property, whose column
            // attribute supplies the length.
            BoletoParcelaPagarVO boletoParcela = new BoletoParcelaPagarVO();

            txtNumeroBoleto.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => boletoParcela.NossoNumero).StringMaxSize;
        }

        #region Control Overrides

        /// <summary>
        /// Hides the base Master with a typed cast, which throws InvalidCastException if the page
        /// runs under another master type.
        /// </summary>
        public new WMContaPagarDetalhar Master { get { return (WMContaPagarDetalhar)base.Master; } }

        #endregion Control Overrides
    }
}
