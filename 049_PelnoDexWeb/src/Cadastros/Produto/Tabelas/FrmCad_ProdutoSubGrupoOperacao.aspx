<%@ Page Language="C#" CodeBehind="FrmCad_ProdutoSubGrupoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.Tabelas.FrmCad_ProdutoSubGrupoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <ext:CompositeField ID="cpfGrupo" runat="server" />
    <uc1:PEntitySearchField ID="txtGrupo" runat="server" />
    <uc1:PTextBox ID="txtGrupoDescricao" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
</asp:Content>
