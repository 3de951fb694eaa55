<%@ Page Language="C#" CodeBehind="FrmDetalharMovimentacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.Registradora.FrmDetalharMovimentacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="PainelPrincipal" runat="server" />
    <ext:Toolbar ID="toolbarDetalhar" runat="server" />
    <uc1:PPanel ID="pnlDetalhar" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoKeys" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoPreFilters" runat="server" />
    <uc1:PTextBox ID="txtId" runat="server" />
    <uc1:PLabel ID="lblOperacaoGeradora" runat="server" />
    <uc1:PEntitySearchField ID="txtRegistradoraAbertura" runat="server" />
    <uc1:PTextBox ID="txtRegistradoraAberturaDescricao" runat="server" />
    <uc1:PEntitySearchField ID="txtCentroCusto" runat="server" />
    <uc1:PTextBox ID="txtCentroCustoDescricao" runat="server" />
    <uc1:PDateBox ID="txtData" runat="server" />
    <uc1:PTextBox ID="txtHora" runat="server" />
    <uc1:PTextBox ID="txtCredito" runat="server" />
    <uc1:PTextBox ID="txtDebito" runat="server" />
    <uc1:PTextBox ID="txtNumeroDocumento" runat="server" />
    <uc1:PTextArea ID="txtObservacao" runat="server" />
</asp:Content>
