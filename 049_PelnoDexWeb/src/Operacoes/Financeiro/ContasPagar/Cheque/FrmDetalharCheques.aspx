<%@ Page Language="C#" CodeBehind="frmDetalharCheques.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Cheque.FrmDetalharCheques" MasterPageFile="~/Operacoes/Financeiro/ContasPagar/Master/Pages/WMContaPagarDetalhar.Master" %>

<asp:Content ContentPlaceHolderID="contentDetalhar" runat="server">
    <uc1:PPanel ID="PPanel2" runat="server" />
    <ext:CompositeField ID="cpfContaCad" runat="server" />
    <uc1:PEntitySearchField ID="txtContaBancaria" runat="server" />
    <uc1:PTextBox ID="txtContaBancariaDescricao" runat="server" />
    <uc1:PFormButton ID="btnContaBancaria" runat="server" />
    <uc1:PTextBox ID="txtNumeroCheque" runat="server" />
    <ext:CompositeField ID="cpfBanco" runat="server" />
    <uc1:PEntitySearchField ID="txtBanco" runat="server" />
    <uc1:PTextBox ID="txtBancoDescricao" runat="server" />
    <uc1:PTextBox ID="txtAgencia" runat="server" />
    <uc1:PTextBox ID="txtNumeroConta" runat="server" />
    <uc1:PTextBox ID="txtEmitente" runat="server" />
    <uc1:PTextBox ID="txtEmitentePessoa" runat="server" />
    <uc1:PTextBox ID="txtFone" runat="server" />
</asp:Content>
