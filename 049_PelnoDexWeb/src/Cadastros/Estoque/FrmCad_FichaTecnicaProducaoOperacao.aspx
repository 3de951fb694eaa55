<%@ Page Language="C#" CodeBehind="FrmCad_FichaTecnicaProducaoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Estoque.FrmCad_FichaTecnicaProducaoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Estoque/UcCadFichaTecnicaProducaoEmbalagem.ascx" TagPrefix="uc" TagName="UcCadFichaTecnicaProducaoEmbalagem" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtProduto" runat="server" />
    <uc1:PTextBox ID="txtProdutoDescricao" runat="server" />
    <uc1:PCheckBox ID="chkIsProducaoLote" runat="server" />
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PWindow ID="windowImportar" runat="server" />
    <uc1:PButton ID="btnConfirmarImportar" runat="server" />
    <uc1:PButton ID="btnCancelarImportar" runat="server" />
    <ext:CompositeField ID="cpfFichaTecnicaProducao" runat="server" />
    <uc1:PEntitySearchField ID="txtFichaTecnicaProducao" runat="server" />
    <uc1:PTextBox ID="txtFichaTecnicaProducaoDescricao" runat="server" />
    <uc:UcCadFichaTecnicaProducaoEmbalagem ID="cadFichaTecnicaProducaoEmbalagem" runat="server" />
</asp:Content>
