<%@ Page Language="C#" CodeBehind="FrmAtendimentoFaturamentoPix.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Atendimento.Faturamento.FrmAtendimentoFaturamentoPix" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="pnlBarCode" runat="server" />
    <img id="imgBarCode" runat="server" alt="" />
    <uc1:PPanel ID="formPanel" runat="server" />
    <ext:CompositeField ID="CompositeField5" runat="server" />
    <uc1:PEntitySearchField ID="txtContaBancaria" runat="server" />
    <uc1:PTextBox ID="txtContaBancariaDescricao" runat="server" />
    <uc1:PLabel ID="lblChave" runat="server" />
    <uc1:PLabel ID="lblValorRestante" runat="server" />
    <uc1:PTextBox ID="txtValor" runat="server" />
    <uc1:PFormButton ID="btnConfirmar" runat="server" />
</asp:Content>
