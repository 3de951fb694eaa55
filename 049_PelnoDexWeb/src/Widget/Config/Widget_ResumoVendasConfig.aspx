<%@ Page Language="C#" CodeBehind="Widget_ResumoVendasConfig.aspx.cs" Inherits="PelnoDex.Web.Widget.Config.Widget_ResumoVendasConfig" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PHidden ID="hiddenWidgetId" runat="server" />
    <uc1:PTextBox ID="txtQuantidadeDias" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
</asp:Content>
