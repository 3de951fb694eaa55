<%@ Page Language="C#" CodeBehind="VendasRecebimentosDiario.aspx.cs" Inherits="PelnoDex.Web.Widget.Home.Widget_VendasRecebimentosDiario" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc2:UcGridPanel ID="WidGetGridPanel" runat="server" />
    <uc1:PHidden ID="widGetGridPanelHiddenField" runat="server" />
</asp:Content>
