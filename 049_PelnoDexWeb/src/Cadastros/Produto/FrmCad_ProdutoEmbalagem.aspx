<%@ Page Language="C#" CodeBehind="FrmCad_ProdutoEmbalagem.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.FrmCad_ProdutoEmbalagem" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

<asp:Content ContentPlaceHolderID="contentHolderCadastro" runat="server">
    <uc1:PWindow ID="windowInativarProdutos" runat="server" />
    <uc1:PPanel ID="PPanel12" runat="server" />
    <ext:Toolbar ID="WindowToolbar" runat="server" />
    <uc1:PButton ID="btnConfirmarInativarProdutos" runat="server" />
    <uc1:PButton ID="btnCancelarInativarProdutos" runat="server" />
    <uc1:PHidden ID="hiddenCategoriaPrimaryKey" runat="server" />
    <uc1:PHidden ID="hiddenProdutoEmbalagemPrimaryKey" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoPreFilters" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoKeys" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoOperacao" runat="server" />
    <uc1:PTextBox ID="txtDiasSemMovimentacao" runat="server" />
</asp:Content>
