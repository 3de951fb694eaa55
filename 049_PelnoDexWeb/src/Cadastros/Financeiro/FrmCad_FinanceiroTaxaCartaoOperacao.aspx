<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroTaxaCartaoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroTaxaCartaoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtEmpresa" runat="server" />
    <uc1:PTextBox ID="txtEmpresaDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtBandeira" runat="server" />
    <uc1:PTextBox ID="txtBandeiraDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField4" runat="server" />
    <uc1:PEntitySearchField ID="txtRede" runat="server" />
    <uc1:PTextBox ID="txtRedeDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField3" runat="server" />
    <uc1:PEntitySearchField ID="txtFormaPagamento" runat="server" />
    <uc1:PTextBox ID="txtFormaPagamentoDescricao" runat="server" />
    <uc1:PTextBox ID="txtTaxa" runat="server" />
</asp:Content>
