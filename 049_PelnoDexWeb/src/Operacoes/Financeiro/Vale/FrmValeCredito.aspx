<%@ Page Language="C#" CodeBehind="FrmValeCredito.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.Vale.FrmValeCredito" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PPanel ID="panelPrincipal" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoOperacao" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoKeys" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoPreFilters" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
</asp:Content>
