<%@ Page Language="C#" CodeBehind="FrmSintegraIcms.cs" Inherits="PelnoDex.Web.Operacoes.EFD.FrmSintegraIcms" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="viewPort" runat="server" />
    <uc1:PTabPanel ID="tabPanel" runat="server" />
    <uc1:PPanel ID="panelRealizarRemessa" runat="server" />
    <ext:Toolbar ID="toolbarPrintBoleto" runat="server" />
    <uc1:PDateBox ID="txtDataInicial" runat="server" />
    <uc1:PDateBox ID="txtDataFinal" runat="server" />
    <uc1:PHidden ID="HiddenRemessa" runat="server" />
</asp:Content>
