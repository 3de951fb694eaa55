<%@ Page Language="C#" CodeBehind="FrmCad_ProdutoAdicionalCategoriaOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Atendimento.FrmCad_ProdutoAdicionalCategoriaOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Restaurante/UcCadProdutoAdicionalCategoriaItem.ascx" TagPrefix="uc" TagName="UcCadProdutoAdicionalCategoriaItem" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlCategoria" runat="server" />
    <ext:TabPanel ID="tabPanel" runat="server" />
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PCheckBox ID="chkIsInativo" runat="server" />
    <uc1:PHidden ID="gridProdutosHiddenPreFilters" runat="server" />
    <uc1:PPanel ID="pnlAdicionais" runat="server" />
    <uc1:PWindow ID="windowImportar" runat="server" />
    <uc1:PButton ID="btnConfirmarImportar" runat="server" />
    <uc1:PButton ID="btnCancelarImportar" runat="server" />
    <ext:CompositeField ID="cpfAdicionalCategoria" runat="server" />
    <uc1:PEntitySearchField ID="txtProdutoAdicionalCategoria" runat="server" />
    <uc1:PTextBox ID="txtProdutoAdicionalCategoriaDescricao" runat="server" />
    <uc:UcCadProdutoAdicionalCategoriaItem ID="cadProdutoAdicionalCategoriaItem" runat="server" />
    <uc1:PPanel ID="pnlProdutos" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:CompositeField ID="compositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtProdutoEmbalagem" runat="server" />
    <uc1:PTextBox ID="txtProdutoEmbalagemDescricao" runat="server" />
    <uc1:PSmallButton ID="btnAdicionarEmbalagem" runat="server" />
    <ext:ToolTip ID="btnAdicionarEmbalagemToolTip" runat="server" />
    <uc2:UcGridPanel ID="gridProdutos" runat="server" />
</asp:Content>
