<%@ Page Language="C#" CodeBehind="FrmEnvioRalbetoAutomatico.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Servicos.Ralbeto.FrmEnvioRalbetoAutomatico" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="PPanel2" runat="server" />
    <ext:Toolbar ID="Toolbar1" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PCheckBox ID="chkAtivarEnvioRalbeto" runat="server" />
    <uc1:PTextBox ID="txtDelay" runat="server" />
</asp:Content>
