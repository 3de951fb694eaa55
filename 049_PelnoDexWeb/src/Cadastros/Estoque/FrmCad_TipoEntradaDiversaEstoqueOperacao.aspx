<%@ Page Language="C#" CodeBehind="FrmCad_TipoEntradaDiversaEstoqueOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Estoque.FrmCad_TipoEntradaDiversaEstoqueOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PEntitySearchField ID="txtRegraTributaria" runat="server" />
    <uc1:PTextBox ID="txtRegraTributariaDescricao" runat="server" />
    <uc1:PEntitySearchField ID="txtTipoSaidaDiversaEstoque" runat="server" />
    <uc1:PTextBox ID="txtTipoSaidaDiversaEstoqueDescricao" runat="server" />
    <uc1:PCheckBox ID="chkIsSupervisionado" runat="server" />
    <uc1:PCheckBox ID="chkIsUtilizarPrecoVenda" runat="server" />
</asp:Content>
