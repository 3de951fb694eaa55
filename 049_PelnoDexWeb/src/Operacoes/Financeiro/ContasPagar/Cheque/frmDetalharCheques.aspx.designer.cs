using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Cheque
{
    public partial class FrmDetalharCheques
    {
        protected PPanel PPanel2;
        protected CompositeField cpfContaCad;
        protected PEntitySearchField txtContaBancaria;
        protected PTextBox txtContaBancariaDescricao;
        protected PFormButton btnContaBancaria;
        protected PTextBox txtNumeroCheque;
        protected CompositeField cpfBanco;
        protected PEntitySearchField txtBanco;
        protected PTextBox txtBancoDescricao;
        protected PTextBox txtAgencia;
        protected PTextBox txtNumeroConta;
        protected PTextBox txtEmitente;
        protected PTextBox txtEmitentePessoa;
        protected PTextBox txtFone;
    }
}
