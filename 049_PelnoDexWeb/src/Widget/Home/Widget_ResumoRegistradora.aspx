<%@ Page Language="C#" CodeBehind="ResumoRegistradora.aspx.cs" Inherits="PelnoDex.Web.Widget.Home.Widget_ResumoRegistradora" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc2:UcGridPanel ID="WidGetGridPanel" runat="server" />
    <uc1:PHidden ID="widGetGridPanelHiddenField" runat="server" />
</asp:Content>
