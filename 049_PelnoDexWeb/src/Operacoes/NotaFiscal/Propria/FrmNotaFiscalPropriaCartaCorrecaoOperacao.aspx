<%@ Page Language="C#" CodeBehind="FrmNotaFiscalPropriaCartaCorrecaoOperacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.NotaFiscal.Propria.FrmNotaFiscalPropriaCartaCorrecaoOperacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <ext:Toolbar ID="Toolbar1" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnCancelar" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:TabPanel ID="tabPanel" runat="server" />
    <uc1:PPanel ID="PPanel3" runat="server" />
    <uc1:PPanel ID="pnlObs" runat="server" />
    <uc1:PTextBox ID="txtChave" runat="server" />
    <uc1:PTextBox ID="txtSequencia" runat="server" />
    <uc1:PTextArea ID="txtCondicaoUso" runat="server" />
    <uc1:PTextArea ID="txtTexto" runat="server" />
</asp:Content>
