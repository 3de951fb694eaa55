<%@ Page Language="C#" CodeBehind="FrmCondicionalConfirmacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Atendimento.FrmCondicionalConfirmacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <ext:Toolbar ID="Toolbar1" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnCancelar" runat="server" />
    <ext:ColumnLayout ID="ColumnLayout1" runat="server" />
    <uc1:PPanel ID="PPanel3" runat="server" />
    <uc1:PHidden ID="hiddenAtendimentoPrimaryKey" runat="server" />
    <ext:CompositeField ID="CpfCliente" runat="server" />
    <uc1:PEntitySearchField ID="txtCliente" runat="server" />
    <uc1:PTextBox ID="txtClienteDescricao" runat="server" />
    <ext:CompositeField ID="CpfVendedor" runat="server" />
    <uc1:PEntitySearchField ID="txtVendedor" runat="server" />
    <uc1:PTextBox ID="txtVendedorDescricao" runat="server" />
    <uc1:PPanel ID="PPanel5" runat="server" />
    <uc1:PTextBox ID="txtCodAtendimento" runat="server" />
    <uc1:PTextBox ID="txtEstado" runat="server" />
    <uc1:PPanel ID="PPanel6" runat="server" />
    <uc1:PDateBox ID="txtDataCondicional" runat="server" />
    <uc1:PDateBox ID="txtDataRetorno" runat="server" />
    <uc1:PPanel ID="PPanel4" runat="server" />
    <ext:TabPanel ID="tabPanel" runat="server" />
    <uc1:PPanel ID="pnlProdutos" runat="server" />
    <uc1:PHidden ID="gridAtendimentoHiddenPreFilters" runat="server" />
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc2:UcGridPanel ID="gridProdutos" runat="server" />
    <uc1:PPanel ID="PPanel15" runat="server" />
    <uc1:PTriggerField ID="txtCep" runat="server" />
    <uc1:PTextBox ID="txtEndereco" runat="server" />
    <uc1:PTextBox ID="txtNumero" runat="server" />
    <uc1:PTextBox ID="txtComplemento" runat="server" />
    <ext:CompositeField ID="cpfBairro" runat="server" />
    <uc1:PEntitySearchField ID="txtBairro" runat="server" />
    <uc1:PTextBox ID="txtBairroDescricao" runat="server" />
    <ext:CompositeField ID="cpfMunicipio" runat="server" />
    <uc1:PEntitySearchField ID="txtMunicipio" runat="server" />
    <uc1:PTextBox ID="txtMunicipioNome" runat="server" />
    <uc1:PTextBox ID="txtFone" runat="server" />
</asp:Content>
