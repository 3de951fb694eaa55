<%@ Page Language="C#" CodeBehind="FrmContratoCalsalioOperacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Calsalio.FrmContratoCalsalioOperacao" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="PanelTitulo" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoKeys" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoPreFilters" runat="server" />
    <ext:CompositeField ID="CompositeField5" runat="server" />
    <uc1:PEntitySearchField ID="txtCliente" runat="server" />
    <uc1:PTextBox ID="txtClienteDescricao" runat="server" />
    <uc1:PTextBox ID="txtHardDriveSerial" runat="server" />
    <uc1:PDateBox ID="txtVencimentoMensalidade" runat="server" />
    <uc1:PPanel ID="pnlModulos" runat="server" />
</asp:Content>
