<%@ Page Language="C#" CodeBehind="FrmCad_ProdutoUnidadeOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.Tabelas.FrmCad_ProdutoUnidadeOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtSigla" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
</asp:Content>
