<%@ Page Language="C#" CodeBehind="FrmDetalharMovimentacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.Credito.FrmDetalharMovimentacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Toolbar ID="toolbarDetalhar" runat="server" />
    <uc1:PPanel ID="pnlDetalhar" runat="server" />
    <uc1:PTextBox ID="txtId" runat="server" />
    <uc1:PEntitySearchField ID="txtPessoa" runat="server" />
    <uc1:PTextBox ID="txtPessoaDescricao" runat="server" />
    <uc1:PEntitySearchField ID="txtCentroCusto" runat="server" />
    <uc1:PTextBox ID="txtCentroCustoDescricao" runat="server" />
    <uc1:PDateBox ID="txtData" runat="server" />
    <uc1:PTextBox ID="txtHora" runat="server" />
    <uc1:PTextBox ID="txtCredito" runat="server" />
    <uc1:PTextBox ID="txtDebito" runat="server" />
    <uc1:PTextBox ID="txtNumeroDocumento" runat="server" />
    <uc1:PTextArea ID="txtObservacao" runat="server" />
</asp:Content>
