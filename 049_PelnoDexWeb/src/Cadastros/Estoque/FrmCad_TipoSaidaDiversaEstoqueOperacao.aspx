<%@ Page Language="C#" CodeBehind="FrmCad_TipoSaidaDiversaEstoqueOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Estoque.FrmCad_TipoSaidaDiversaEstoqueOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PEntitySearchField ID="txtRegraTributaria" runat="server" />
    <uc1:PTextBox ID="txtRegraTributariaDescricao" runat="server" />
    <uc1:PEntitySearchField ID="txtTipoEntradaDiversaEstoque" runat="server" />
    <uc1:PTextBox ID="txtTipoEntradaDiversaEstoqueDescricao" runat="server" />
    <uc1:PCheckBox ID="chkIsSupervisionado" runat="server" />
</asp:Content>
