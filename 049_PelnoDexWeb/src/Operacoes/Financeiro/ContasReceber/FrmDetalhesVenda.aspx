<%@ Page Language="C#" CodeBehind="FrmDetalhesVenda.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.FrmDetalhesVenda" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="PPanel19" runat="server" />
    <ext:Toolbar ID="Toolbar3" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <uc1:PPanel ID="pnlProdutos" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
    <uc1:PHidden ID="hiddenAtendimentoPrimaryKey" runat="server" />
    <uc1:PHidden ID="hiddenVendaPrimaryKey" runat="server" />
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="PPanel16" runat="server" />
    <ext:ColumnLayout ID="ColumnLayout3" runat="server" />
    <uc1:PPanel ID="PPanel13" runat="server" />
    <ext:CompositeField ID="cpfVendedor" runat="server" />
    <uc1:PEntitySearchField ID="txtVendedor" runat="server" />
    <uc1:PTextBox ID="txtVendedorDescricao" runat="server" />
    <uc1:PTextBox ID="txtValorTotalBruto" runat="server" />
    <uc1:PTextBox ID="txtCodAtendimento" runat="server" />
    <uc1:PPanel ID="PPanel14" runat="server" />
    <ext:CompositeField ID="cpfCliente" runat="server" />
    <uc1:PEntitySearchField ID="txtCliente" runat="server" />
    <uc1:PTextBox ID="txtClienteDescricao" runat="server" />
    <uc1:PTextBox ID="txtValorTotalDesconto" runat="server" />
    <uc1:PTextBox ID="txtCodPreVenda" runat="server" />
    <uc1:PPanel ID="PPanel15" runat="server" />
    <uc1:PDateBox ID="txtDataEmissao" runat="server" />
    <uc1:PTextBox ID="txtValorTotalLiquido" runat="server" />
    <uc1:PTextBox ID="txtCodVenda" runat="server" />
    <uc2:UcGridPanel ID="gridProdutos" runat="server" />
</asp:Content>
