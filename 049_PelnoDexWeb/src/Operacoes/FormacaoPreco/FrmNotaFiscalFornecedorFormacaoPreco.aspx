<%@ Page Language="C#" CodeBehind="FrmNotaFiscalFornecedorFormacaoPreco.aspx.cs" Inherits="PelnoDex.Web.Operacoes.FormacaoPreco.FrmNotaFiscalFornecedorFormacaoPreco" MasterPageFile="~/Operacoes/FormacaoPreco/WMFormacaoPrecoOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:UcLayoutItemHolder ID="ucLayoutItemHolder" runat="server" />
    <uc1:PPanel ID="PPanel3" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtPessoa" runat="server" />
    <uc1:PTextBox ID="txtPessoaDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtModelo" runat="server" />
    <uc1:PTextBox ID="txtModeloDescricao" runat="server" />
    <uc1:PPanel ID="PPanel4" runat="server" />
    <uc1:PTextBox ID="txtSerie" runat="server" />
    <uc1:PTextBox ID="txtNumero" runat="server" />
    <uc1:PPanel ID="PPanel14" runat="server" />
    <ext:CompositeField ID="CompositeField96" runat="server" />
    <uc1:PTextBox ID="txtFreteFaturamentoPercentual" runat="server" />
    <uc1:PTextBox ID="txtFreteFaturamentoValor" runat="server" />
    <ext:CompositeField ID="CompositeField97" runat="server" />
    <uc1:PTextBox ID="txtImpostosFaturamentoPercentual" runat="server" />
    <uc1:PTextBox ID="txtImpostosFaturamentoValor" runat="server" />
    <ext:CompositeField ID="CompositeField98" runat="server" />
    <uc1:PTextBox ID="txtOutrosFaturamentoPercentual" runat="server" />
    <uc1:PTextBox ID="txtOutrosFaturamentoValor" runat="server" />
</asp:Content>
