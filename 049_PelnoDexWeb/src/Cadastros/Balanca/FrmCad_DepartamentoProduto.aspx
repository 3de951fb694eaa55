<%@ Page Language="C#" CodeBehind="FrmCad_DepartamentoProduto.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Balanca.FrmCad_DepartamentoProduto" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="PPanel19" runat="server" />
    <ext:Toolbar ID="Toolbar3" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PPanel ID="pnlProdutos" runat="server" />
    <uc1:PHidden ID="gridProdutosHiddenPreFilters" runat="server" />
    <uc2:UcConsulta ID="gridProdutos" runat="server" />
    <uc1:PWindow ID="windowProduto" runat="server" />
    <uc1:PPanel ID="PPanel12" runat="server" />
    <ext:Toolbar ID="WindowToolbar" runat="server" />
    <uc1:PButton ID="btnConfirmarProduto" runat="server" />
    <uc1:PButton ID="btnCancelarProduto" runat="server" />
    <ext:CompositeField ID="CompositeField4" runat="server" />
    <uc1:PEntitySearchField ID="txtProdutoEmbalagem" runat="server" />
    <uc1:PTextBox ID="txtProdutoEmbalagemDescricao" runat="server" />
    <uc1:PTextBox ID="txtCodigoBalanca" runat="server" />
    <uc1:PTextBox ID="txtDiasValidade" runat="server" />
    <uc1:PCheckBox ID="ckbProdutoPorUnidade" runat="server" />
    <uc1:PTextBox ID="txtLinhaReceita1" runat="server" />
    <uc1:PTextBox ID="txtLinhaReceita2" runat="server" />
    <uc1:PTextBox ID="txtLinhaReceita3" runat="server" />
    <uc1:PTextBox ID="txtLinhaReceita4" runat="server" />
    <uc1:PTextBox ID="txtLinhaReceita5" runat="server" />
</asp:Content>
