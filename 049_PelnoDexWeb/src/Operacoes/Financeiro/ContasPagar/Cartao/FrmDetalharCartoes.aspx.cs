/*
 * Shows the card payment details of a payable installment inside the payables detail master page.
 * On each load, the page caps the agency and account text boxes at their mapped column sizes,
 * hands FillForm to the master's FillForm event and sets up the bank search field. When the master
 * calls FillForm with a primary key, it loads the card installment and copies its contract's bank,
 * agency and account into the fields. It then returns the linked payable installment to the
 * master.
 */
#region Required Using

using System;

using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages;
using Veltatec.Data.Framework.Exceptions;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Base.Utils;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;

#endregion

namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Cartao
{
    public partial class FrmDetalharCartoes : WPGenerica
    {

        #region Events

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            SetControlsMaxLength();

            Master.FillForm += FillForm;

            FinanceiroContaBancariaVO banco = new FinanceiroContaBancariaVO();
            // The bank object is new and empty; it only names the bound entity and the Ativo
            // column in the expressions below.
            txtBanco.SetDataColumn(() => banco, null);
            txtBanco.DefaultTextControl = txtBancoDescricao;
            txtBanco.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancaria.aspx";
            // Restricts bank lookups to accounts whose Ativo column is true.
            txtBanco.AddPreFilter(() => banco.Ativo, true, false);

            txtBanco.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtBanco.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
        }

        #endregion

        #region Methods

        protected DocumentoParcelaPagarVO FillForm(string primaryKey)
        {
            try
            {
                (Master.PanelTitulo).Title = Master.OperacaoTipoEnum == OperacaoTipoEnum.Detalhar ? "Detalhar Cartões" : "Editar Cartões";

                CartaoParcelaPagarVO boletoParcela = EntityUtils.GetEntityByKeys<CartaoParcelaPagarVO>(primaryKey);

                // The bank is optional on the contract; when it is null, both bank fields keep
                // their current text, while agency and account are still filled.
                if (boletoParcela.CartaoContratoPagar.Banco != null)
                {
                    txtBanco.Text = FormaterUtils.FormatString(boletoParcela.CartaoContratoPagar.Banco.Id);
                    txtBancoDescricao.Text = boletoParcela.CartaoContratoPagar.Banco.Descricao;
                }

                txtAgencia.Text = boletoParcela.CartaoContratoPagar.Agencia;
                txtNumeroConta.Text = boletoParcela.CartaoContratoPagar.NumeroConta;

                // The master gets the parent payable installment, not the card record itself.
                return boletoParcela.DocumentoParcelaPagar;
            }
            catch
            {
                throw;
            }
        }

        public void SetControlsMaxLength()
        {
            CartaoParcelaPagarVO boletoParcela = new CartaoParcelaPagarVO();
            // The object only serves as an expression target, so the limit comes from the mapped
            // column's size attribute rather than from any value.
            txtAgencia.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => boletoParcela.CartaoContratoPagar.Agencia).StringMaxSize;
            txtNumeroConta.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => boletoParcela.CartaoContratoPagar.NumeroConta).StringMaxSize;
        }

        #endregion
        public WMContaPagarDetalhar Master
        {
            get
            {
                // The cast throws InvalidCastException if the page is placed under any other
                // master page.
                return (WMContaPagarDetalhar)Page.Master;
            }
        }

    }
}
