<%@ Page Language="C#" CodeBehind="Widget_Mapa.aspx.cs" Inherits="PelnoDex.Web.Widget.Home.Widget_Mapa" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PPanel ID="panelMapa" runat="server" />
</asp:Content>
