<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroFormaPagamentoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroFormaPagamentoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Financeiro/UcCadFormaPagamentoEmpresa.ascx" TagPrefix="uc" TagName="UcCadFormaPagamentoEmpresa" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <ext:TableLayout ID="T1" runat="server" />
    <uc1:PPanel ID="PPanel7" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <ext:DisplayField ID="display" runat="server" />
    <uc1:PPanel ID="PPanel8" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <ext:CompositeField ID="cpfMeioPagamento" runat="server" />
    <uc1:PEntitySearchField ID="txtMeioPagamento" runat="server" />
    <uc1:PTextBox ID="txtMeioPagamentoDescricao" runat="server" />
    <uc1:PPanel ID="PPanel9" runat="server" />
    <uc1:PTextBox ID="txtQtdeParcelas" runat="server" />
    <uc1:PTextBox ID="txtValorMinimoParcela" runat="server" />
    <uc1:PPanel ID="PPanel10" runat="server" />
    <uc1:PTextBox ID="txtDiasEntreParcelas" runat="server" />
    <uc1:PTextBox ID="txtFormula" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <ext:TableLayout ID="TableLayout1" runat="server" />
    <uc1:PFieldSet ID="fsDetalhes" runat="server" />
    <ext:TableLayout ID="T2" runat="server" />
    <ext:CompositeField ID="cpfCentroCusto" runat="server" />
    <uc1:PEntitySearchField ID="txtCentroCusto" runat="server" />
    <uc1:PTextBox ID="txtCentroCustoDescricao" runat="server" />
    <ext:CompositeField ID="cpfPortador" runat="server" />
    <uc1:PEntitySearchField ID="txtPortador" runat="server" />
    <uc1:PTextBox ID="txtPortadorDescricao" runat="server" />
    <ext:CompositeField ID="cpfRedeCartao" runat="server" />
    <uc1:PEntitySearchField ID="txtRedeCartao" runat="server" />
    <uc1:PTextBox ID="txtRedeCartaoDescricao" runat="server" />
    <uc1:PTextBox ID="txtComissao" runat="server" />
    <uc1:PFieldSet ID="fsParamentos" runat="server" />
    <ext:TableLayout ID="T3" runat="server" />
    <uc1:PPanel ID="PPanel3" runat="server" />
    <uc1:PCheckBox ID="chkMensal" runat="server" />
    <uc1:PCheckBox ID="chkCompra" runat="server" />
    <uc1:PCheckBox ID="chkInativo" runat="server" />
    <uc1:PPanel ID="PPanel4" runat="server" />
    <uc1:PCheckBox ID="chkFlexivel" runat="server" />
    <uc1:PCheckBox ID="chkCentralCredito" runat="server" />
    <uc1:PCheckBox ID="chkSenhaSupervisor" runat="server" />
    <uc1:PPanel ID="PPanel5" runat="server" />
    <uc1:PCheckBox ID="chkIsComissionado" runat="server" />
    <uc1:PCheckBox ID="chkConvenio" runat="server" />
    <uc1:PCheckBox ID="checkBoxMobile" runat="server" />
    <uc1:PPanel ID="PPanel6" runat="server" />
    <uc1:PCheckBox ID="chkVenda" runat="server" />
    <uc1:PCheckBox ID="chkIsRestrito" runat="server" />
    <uc1:PFieldSet ID="fsEmpresa" runat="server" />
    <uc1:PPanel ID="pnlEmpresa" runat="server" />
    <uc:UcCadFormaPagamentoEmpresa ID="cadEmpresa" runat="server" />
</asp:Content>
