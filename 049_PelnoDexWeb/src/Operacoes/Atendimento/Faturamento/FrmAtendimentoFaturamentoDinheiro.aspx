<%@ Page Language="C#" CodeBehind="FrmAtendimentoFaturamentoDinheiro.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Atendimento.Faturamento.FrmAtendimentoFaturamentoDinheiro" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="formPanel" runat="server" />
    <uc1:PLabel ID="lblValorRestante" runat="server" />
    <uc1:PLabel ID="lblTroco" runat="server" />
    <uc1:PTextBox ID="txtValor" runat="server" />
    <uc1:PFormButton ID="btnConfirmar" runat="server" OnDirectClick="btnConfirmar_Click" />
</asp:Content>
