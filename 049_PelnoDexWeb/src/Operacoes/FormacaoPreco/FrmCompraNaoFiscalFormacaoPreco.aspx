<%@ Page Language="C#" CodeBehind="FrmCompraNaoFiscalFormacaoPreco.aspx.cs" Inherits="PelnoDex.Web.Operacoes.FormacaoPreco.FrmCompraNaoFiscalFormacaoPreco" MasterPageFile="~/Operacoes/FormacaoPreco/WMFormacaoPrecoOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:UcLayoutItemHolder ID="ucLayoutItemHolder" runat="server" />
    <uc1:PPanel ID="PPanel3" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtNumeroPedido" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtFornecedor" runat="server" />
    <uc1:PTextBox ID="txtFornecedorDescricao" runat="server" />
</asp:Content>
