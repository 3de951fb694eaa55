<%@ Page Language="C#" CodeBehind="FrmSaidaDiversaEstoque.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Estoque.FrmSaidaDiversaEstoque" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PWindow ID="windowGerarNfe" runat="server" />
    <uc1:PButton ID="btnConfirmarWindow" runat="server" />
    <uc1:PButton ID="btnCancelarWindow" runat="server" />
    <uc1:PEntitySearchField ID="txtCfop" runat="server" />
    <uc1:PTextBox ID="txtCfopDescricao" runat="server" />
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
</asp:Content>
