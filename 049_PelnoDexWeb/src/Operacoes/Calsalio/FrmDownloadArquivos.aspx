<%@ Page Language="C#" CodeBehind="FrmDownloadArquivos.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Calsalio.FrmDownloadArquivos" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <ext:Panel ID="Panel1" runat="server" />
    <ext:MenuPanel ID="panelCategorias" runat="server" />
    <uc1:PPanel ID="panelConsulta" runat="server" />
    <uc2:UcConsulta ID="GridConsulta" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
</asp:Content>
