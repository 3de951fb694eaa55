<%@ Page Language="C#" CodeBehind="FrmCalendario.cs" Inherits="PelnoDex.Web.Utilidades.FrmCalendario" MasterPageFile="~/Gui/Master/Pages/WMOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="PanelPrincipal" runat="server" />
    <uc1:PPanel ID="PanelData" runat="server" />
    <ext:DatePicker ID="DatePicker1" runat="server" />
</asp:Content>
