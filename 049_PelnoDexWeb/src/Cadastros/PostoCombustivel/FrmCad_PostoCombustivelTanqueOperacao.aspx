<%@ Page Language="C#" CodeBehind="FrmCad_PostoCombustivelTanqueOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.PostoCombustivel.FrmCad_PostoCombustivelTanqueOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtEmpresa" runat="server" />
    <uc1:PTextBox ID="txtEmpresaDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtProduto" runat="server" />
    <uc1:PTextBox ID="txtProdutoDescricao" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PTextBox ID="txtCapacidade" runat="server" />
</asp:Content>
