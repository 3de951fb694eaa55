<%@ Page Language="C#" CodeBehind="FrmCad_ProdutoMarcaOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Produto.Tabelas.FrmCad_ProdutoMarcaOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PDateBox ID="txtDataAlteracao" runat="server" />
    <uc1:PTextBox ID="txtComissaoNaVendaPercentual" runat="server" />
</asp:Content>
