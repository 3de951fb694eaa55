<%@ Page Language="C#" CodeBehind="FrmAtendimentoFaturamentoBoleto.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Atendimento.Faturamento.FrmAtendimentoFaturamentoBoleto" MasterPageFile="~/Operacoes/Atendimento/Faturamento/Master/Pages/WMAtendimentoFaturamentoDocumento.Master" %>

<asp:Content ContentPlaceHolderID="contentAlterarGrid" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtCedente" runat="server" />
    <uc1:PTextBox ID="txtCedenteDescricao" runat="server" />
    <uc1:PTextBox ID="txtValorParcela" runat="server" />
</asp:Content>
