<%@ Page Language="C#" CodeBehind="FrmLoadPrintBoleto.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Boleto.FrmLoadPrintBoleto" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="viewPort" runat="server" />
    <ext:Panel ID="panelPrincipal" runat="server" />
    <ext:Toolbar ID="toolbarPrintBoleto" runat="server" />
    <uc1:PPanel ID="pnlPreview" runat="server" />
</asp:Content>
