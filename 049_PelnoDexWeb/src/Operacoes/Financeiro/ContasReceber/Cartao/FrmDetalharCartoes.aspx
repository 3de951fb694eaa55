<%@ Page Language="C#" CodeBehind="FrmDetalharCartoes.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Cartao.FrmDetalharCartoes" MasterPageFile="~/Operacoes/Financeiro/ContasReceber/Master/Pages/WMContaReceberDetalhar.Master" %>

<asp:Content ContentPlaceHolderID="contentDireita" runat="server">
    <uc1:PPanel ID="PPanel2" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtRede" runat="server" />
    <uc1:PTextBox ID="txtRedeDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtBandeira" runat="server" />
    <uc1:PTextBox ID="txtBandeiraDescricao" runat="server" />
    <ext:CompositeField ID="cpfBanco" runat="server" />
    <uc1:PEntitySearchField ID="txtBanco" runat="server" />
    <uc1:PTextBox ID="txtBancoDescricao" runat="server" />
    <uc1:PCheckBox ID="chkIsCredito" runat="server" />
    <uc1:PCheckBox ID="chkIsTef" runat="server" />
    <uc1:PTextBox ID="txtTaxa" runat="server" />
    <uc1:PTextBox ID="txtAutorizacao" runat="server" />
    <uc1:PTextBox ID="txtNumeroDoc" runat="server" />
    <uc1:PTextBox ID="txtAgencia" runat="server" />
    <uc1:PTextBox ID="txtNumeroConta" runat="server" />
    <uc1:PHidden ID="PHidden1" runat="server" />
</asp:Content>
