<%@ Page Language="C#" CodeBehind="FrmMapa.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Mapa.FrmMapa" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PPanel ID="panelMapa" runat="server" />
</asp:Content>
