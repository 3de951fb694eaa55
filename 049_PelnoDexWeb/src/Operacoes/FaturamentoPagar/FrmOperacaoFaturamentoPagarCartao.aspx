<%@ Page Language="C#" CodeBehind="FrmOperacaoFaturamentoPagarCartao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.FaturamentoPagar.FrmOperacaoFaturamentoPagarCartao" MasterPageFile="~/Operacoes/FaturamentoPagar/Master/Pages/WMOperacaoFaturamentoPagarDocumento.Master" %>

<asp:Content ContentPlaceHolderID="contentAlterarGrid" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PTextBox ID="txtAutorizacao" runat="server" />
    <uc1:PTextBox ID="txtNumeroDoc" runat="server" />
    <uc1:PTextBox ID="txtValorParcela" runat="server" />
</asp:Content>
