<%@ Page Language="C#" CodeBehind="FrmAtendimentoFaturamentoDuplicata.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Atendimento.Faturamento.FrmAtendimentoFaturamentoDuplicata" MasterPageFile="~/Operacoes/Atendimento/Faturamento/Master/Pages/WMAtendimentoFaturamentoDocumento.Master" %>

<asp:Content ContentPlaceHolderID="contentAlterarGrid" runat="server">
    <uc1:PTextBox ID="txtValorParcela" runat="server" />
</asp:Content>
