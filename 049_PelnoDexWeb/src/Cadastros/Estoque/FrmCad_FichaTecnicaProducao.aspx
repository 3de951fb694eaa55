<%@ Page Language="C#" CodeBehind="FrmCad_FichaTecnicaProducao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Estoque.FrmCad_FichaTecnicaProducao" MasterPageFile="~/Gui/Master/Pages/WMCadastro.master" %>

<asp:Content ContentPlaceHolderID="contentHolderCadastro" runat="server">
    <uc1:PWindow ID="windowDuplicar" runat="server" />
    <uc1:PHidden ID="hiddenFichaTecnicaProducaoPrimaryKey" runat="server" />
    <uc1:PButton ID="btnConfirmarDuplicar" runat="server" />
    <uc1:PButton ID="btnCancelarDuplicar" runat="server" />
    <ext:CompositeField ID="cpfProduto" runat="server" />
    <uc1:PEntitySearchField ID="txtProduto" runat="server" />
    <uc1:PTextBox ID="txtProdutoDescricao" runat="server" />
</asp:Content>
