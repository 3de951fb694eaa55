<%@ Page Language="C#" CodeBehind="FrmAtendimentoFaturamentoCredito.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Atendimento.Faturamento.FrmAtendimentoFaturamentoCredito" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="formPanel" runat="server" />
    <uc1:PLabel ID="lblCreditoTotalDoCliente" runat="server" />
    <uc1:PLabel ID="lblValorRestante" runat="server" />
    <uc1:PTextBox ID="txtValor" runat="server" />
    <uc1:PFormButton ID="btnConfirmar" runat="server" />
</asp:Content>
