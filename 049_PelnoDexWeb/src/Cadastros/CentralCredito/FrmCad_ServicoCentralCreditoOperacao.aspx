<%@ Page Language="C#" CodeBehind="FrmCad_ServicoCentralCreditoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.CentralCredito.FrmCad_ServicoCentralCreditoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PPanel ID="pnlServico" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PTextBox ID="txtComissao" runat="server" />
    <uc1:PTextBox ID="txtPreco" runat="server" />
    <uc1:PCheckBox ID="chkInativo" runat="server" />
</asp:Content>
