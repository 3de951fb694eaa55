<%@ Page Language="C#" CodeBehind="FrmPafEnvioFisco.aspx.cs" Inherits="PelnoDex.Web.Operacoes.EFD.FrmPafEnvioFisco" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:Toolbar ID="Toolbar1" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PButton ID="btnFiscoReducaoZ" runat="server" />
    <uc1:PButton ID="btnFiscoEstoque" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <uc1:PLabel ID="lblMsg" runat="server" />
</asp:Content>
