<%@ Page Language="C#" CodeBehind="FrmCad_ReclassificacaoFiscalOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.EFD.FrmCad_ReclassificacaoFiscalOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>
<%@ Register Src="~/Gui/UserControls/Generic/UcGenericEntityList.ascx" TagPrefix="uc" TagName="UcGenericEntityList" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="formPanel" runat="server" />
    <ext:ColumnLayout ID="ColumnLayout1" runat="server" />
    <uc1:PPanel ID="PPanel3" runat="server" />
    <ext:CompositeField ID="CompositeField4" runat="server" />
    <uc1:PEntitySearchField ID="txtProdutoEmbalagemSaida" runat="server" />
    <uc1:PTextBox ID="txtProdutoEmbalagemSaidaDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtRegraTributariaSaida" runat="server" />
    <uc1:PTextBox ID="txtRegraTributariaSaidaDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtRegraTributariaEntrada" runat="server" />
    <uc1:PTextBox ID="txtRegraTributariaEntradaDescricao" runat="server" />
    <uc1:PCheckBox ID="chkIsUnitario" runat="server" />
    <uc1:PPanel ID="PPanel6" runat="server" />
    <uc1:PButton ID="btnIncluirProduto" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <uc1:PWindow ID="windowProduto" runat="server" />
    <uc1:PPanel ID="PPanel12" runat="server" />
    <ext:Toolbar ID="WindowToolbar" runat="server" />
    <uc1:PButton ID="btnConfirmarProduto" runat="server" />
    <uc1:PButton ID="btnCancelarProduto" runat="server" />
    <ext:CompositeField ID="CompositeField3" runat="server" />
    <uc1:PEntitySearchField ID="txtProdutoEmbalagem" runat="server" />
    <uc1:PTextBox ID="txtProdutoEmbalagemDescricao" runat="server" />
    <uc1:PTextBox ID="txtProporcao" runat="server" />
    <uc:UcGenericEntityList ID="genericProdutoEmbalagemList" runat="server" />
</asp:Content>
