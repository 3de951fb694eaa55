<%@ Page Language="C#" CodeBehind="FrmDetalharCheques.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Cheque.FrmDetalharCheques" MasterPageFile="~/Operacoes/Financeiro/ContasReceber/Master/Pages/WMContaReceberDetalhar.Master" %>

<asp:Content ContentPlaceHolderID="contentDireita" runat="server">
    <uc1:PPanel ID="PPanel2" runat="server" />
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
