<%@ Page Language="C#" CodeBehind="FrmAtendimentoFaturamentoVale.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Atendimento.Faturamento.FrmAtendimentoFaturamentoVale" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="formPanel" runat="server" />
    <uc1:PTextBox ID="txtIdControle" runat="server" />
    <uc1:PLabel ID="lblCreditoTotalDoVale" runat="server" />
    <uc1:PLabel ID="lblValorRestante" runat="server" />
    <uc1:PTextBox ID="txtValor" runat="server" />
    <uc1:PFormButton ID="btnConfirmar" runat="server" />
</asp:Content>
