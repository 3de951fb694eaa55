<%@ Page Language="C#" CodeBehind="Widget_ContasPagarResumo.aspx.cs" Inherits="PelnoDex.Web.Widget.Home.Widget_ContasPagarResumo" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PHidden ID="widGetGridPanelHiddenField" runat="server" />
    <ext:Viewport ID="Viewport1" runat="server" />
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc2:UcGridPanel ID="WidGetGridPanel" runat="server" />
</asp:Content>
