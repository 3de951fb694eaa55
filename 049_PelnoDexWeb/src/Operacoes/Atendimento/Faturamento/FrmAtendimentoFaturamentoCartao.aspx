<%@ Page Language="C#" CodeBehind="FrmAtendimentoFaturamentoCartao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Atendimento.Faturamento.FrmAtendimentoFaturamentoCartao" MasterPageFile="~/Operacoes/Atendimento/Faturamento/Master/Pages/WMAtendimentoFaturamentoDocumento.Master" %>

<asp:Content ContentPlaceHolderID="contentAlterarGrid" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtRedeCartao" runat="server" />
    <uc1:PTextBox ID="txtRedeCartaoDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtBandeiraCartao" runat="server" />
    <uc1:PTextBox ID="txtBandeiraCartaoDescricao" runat="server" />
    <uc1:PTextBox ID="txtAutorizacao" runat="server" />
    <uc1:PTextBox ID="txtNumeroDoc" runat="server" />
    <uc1:PTextBox ID="txtValorParcela" runat="server" />
</asp:Content>
