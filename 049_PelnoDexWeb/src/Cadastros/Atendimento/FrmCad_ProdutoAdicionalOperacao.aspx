<%@ Page Language="C#" CodeBehind="FrmCad_ProdutoAdicionalOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Atendimento.FrmCad_ProdutoAdicionalOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlCategoria" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <ext:CompositeField ID="compositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtProdutoEmbalagemBase" runat="server" />
    <uc1:PTextBox ID="txtProdutoEmbalagemBaseDescricao" runat="server" />
    <uc1:PTextBox ID="txtQtdeEmbalagem" runat="server" />
    <uc1:PCheckBox ID="chkIsAdicional" runat="server" />
    <uc1:PTextBox ID="txtPrecoAdicional" runat="server" />
    <uc1:PCheckBox ID="chkIsAceitaMultiplosAdicionais" runat="server" />
    <uc1:PCheckBox ID="chkIsRemovedor" runat="server" />
    <uc1:PTextBox ID="txtDescontoRemovedor" runat="server" />
    <uc1:PCheckBox ID="chkIsAceitaMultiplosRemovedores" runat="server" />
    <uc1:PCheckBox ID="chkIsModificador" runat="server" />
    <uc1:PTextBox ID="txtPrecoModificador" runat="server" />
    <ext:CompositeField ID="compositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtCategoriaModificador" runat="server" />
    <uc1:PTextBox ID="txtCategoriaModificadorDescricao" runat="server" />
    <uc1:PCheckBox ID="chkIsInativo" runat="server" />
</asp:Content>
