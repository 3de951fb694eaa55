<%@ Page Language="C#" CodeBehind="FrmContratoCalsalioLancar.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Calsalio.FrmContratoCalsalioLancar" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="PanelTitulo" runat="server" />
    <ext:BorderLayout ID="BorderLayout2" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoKeys" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoPreFilters" runat="server" />
    <ext:CompositeField ID="CompositeField5" runat="server" />
    <uc1:PEntitySearchField ID="txtCliente" runat="server" />
    <uc1:PTextBox ID="txtClienteDescricao" runat="server" />
    <ext:DisplayField ID="DisplayField1" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtFormaPagamentoImplantacao" runat="server" />
    <uc1:PTextBox ID="txtFormaPagamentoImplantacaoDescricao" runat="server" />
    <uc1:PDateBox ID="txtVencimentoImplantacao" runat="server" />
    <uc1:PTextBox ID="txtParcelasImplantacao" runat="server" />
    <uc1:PTextBox ID="txtValorImplantacao" runat="server" />
    <ext:DisplayField ID="DisplayField2" runat="server" />
    <ext:CompositeField ID="CompositeField3" runat="server" />
    <uc1:PEntitySearchField ID="txtFormaPagamentoMensalidade" runat="server" />
    <uc1:PTextBox ID="txtFormaPagamentoMensalidadeDescricao" runat="server" />
    <uc1:PDateBox ID="txtVencimentoMensalidade" runat="server" />
    <uc1:PTextBox ID="txtParcelasMensalidade" runat="server" />
    <uc1:PTextBox ID="txtValorMensalidade" runat="server" />
    <ext:DisplayField ID="DisplayField3" runat="server" />
    <uc1:PTextBox ID="txtHardDriveSerial" runat="server" />
    <ext:DisplayField ID="DisplayField5" runat="server" />
    <ext:CompositeField ID="CompositeField4" runat="server" />
    <uc1:PFormButton ID="btnGerarContrato" runat="server" />
    <uc1:PFormButton ID="btnVoltar" runat="server" />
    <ext:DisplayField ID="DisplayField4" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <uc1:PPanel ID="pnlModulos" runat="server" />
</asp:Content>
