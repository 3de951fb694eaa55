<%@ Page Language="C#" CodeBehind="Widget_RegistradoraSaldoEspecie.aspx.cs" Inherits="PelnoDex.Web.Widget.Home.Widget_RegistradoraSaldoEspecie" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PHidden ID="widGetGridPanelHiddenField" runat="server" />
    <ext:Viewport ID="Viewport1" runat="server" />
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc2:UcGridPanel ID="WidGetGridPanel" runat="server" />
    <ext:ToolbarFill ID="ToolbarFill1" runat="server" />
    <uc1:PCheckBox ID="cbxTodos" runat="server" />
</asp:Content>
