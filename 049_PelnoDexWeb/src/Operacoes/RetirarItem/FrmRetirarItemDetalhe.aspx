<%@ Page Language="C#" CodeBehind="FrmRetirarItemDetalhe.aspx.cs" Inherits="PelnoDex.Web.Operacoes.RetirarItem.FrmRetirarItemDetalhe" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PHidden ID="hiddenClientePrimaryKey" runat="server" />
    <uc1:PHidden ID="hiddenRetirarItemControlePrimaryKey" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
</asp:Content>
