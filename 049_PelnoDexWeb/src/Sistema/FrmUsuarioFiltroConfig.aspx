<%@ Page Language="C#" CodeBehind="FrmUsuarioFiltroConfig.cs" Inherits="PelnoDex.Web.Sistema.FrmUsuarioFiltroConfig" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="panel" runat="server" />
    <ext:Toolbar ID="toolbar" runat="server" />
    <uc1:PTabPanel ID="tabPanel" runat="server" />
    <uc1:PPanel ID="tab1" runat="server" />
    <uc1:PPanel ID="pnlFiltro" runat="server" />
    <uc1:PPanel ID="tab2" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PComboBox ID="cmbOrdenacaoPadrao" runat="server" />
    <uc1:PPanel ID="pnlGrid" runat="server" />
</asp:Content>
