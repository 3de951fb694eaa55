<%@ Page Language="C#" CodeBehind="FrmAniversarioServicoAutomatico.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Servicos.Aniversario.FrmAniversarioServicoAutomatico" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="pnlEmpresaPreferencias" runat="server" />
    <ext:BorderLayout ID="BorderLayout11" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:Toolbar ID="Toolbar1" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <ext:ColumnLayout ID="ColumnLayout1" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtEmpresa" runat="server" />
    <uc1:PTextBox ID="txtEmpresaDescricao" runat="server" />
    <uc1:PPanel ID="PPanel3" runat="server" />
    <uc1:PCheckBox ID="chkAtivarAniversario" runat="server" />
    <uc1:PPanel ID="PPanel4" runat="server" />
    <uc1:PTimeBox ID="txtHoraVerificacao" runat="server" />
    <uc1:PTabPanel ID="tabCredenciado" runat="server" />
    <uc1:PPanel ID="PPanel6" runat="server" />
    <uc1:PCheckBox ID="chkAtivarAniversarioEmail" runat="server" />
    <uc1:PTextArea ID="txtAssunto" runat="server" />
    <uc1:PHtmlEditor ID="htmlCorpo" runat="server" />
    <uc1:PPanel ID="pnlRalbetoEmpresa" runat="server" />
    <uc1:PCheckBox ID="chkAtivarAniversarioRalbeto" runat="server" />
    <uc1:PTextArea ID="txtMensagemRalbeto" runat="server" />
</asp:Content>
