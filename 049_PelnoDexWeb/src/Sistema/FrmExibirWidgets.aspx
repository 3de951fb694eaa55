<%@ Page Language="C#" CodeBehind="FrmExibirWidgets.aspx.cs" Inherits="PelnoDex.Web.Sistema.FrmExibirWidgets" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <ext:Panel ID="pnlWidGet" runat="server" />
    <ext:Toolbar ID="toolBarConfig" runat="server" />
    <ext:ToolbarFill ID="ToolbarFill1" runat="server" />
    <uc1:PButton ID="btnWidgetReorganize" runat="server" />
    <uc1:PButton ID="btnWidgetConfig" runat="server" />
    <uc1:PWindow ID="winWidgetConfiguration" runat="server" />
    <ext:Menu ID="TreeContextMenu" runat="server" />
    <ext:MenuItem ID="marcarTodos" runat="server" />
    <ext:MenuItem ID="desmarcarTodos" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:Toolbar ID="WindowToolbar" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnCancelar" runat="server" />
    <uc1:PPanel ID="pnlAcessoWidget" runat="server" />
    <uc1:PTreePanel ID="treePanelWidget" runat="server" />
</asp:Content>
