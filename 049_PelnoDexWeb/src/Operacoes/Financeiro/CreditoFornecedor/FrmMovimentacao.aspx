<%@ Page Language="C#" CodeBehind="FrmMovimentacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.CreditoFornecedor.FrmMovimentacao" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
    <uc1:PHidden ID="hiddenPessoa" runat="server" />
    <uc1:PPanel ID="pnlInformacoes" runat="server" />
    <ext:ColumnLayout ID="ColumnLayout1" runat="server" />
    <uc1:PPanel ID="Panel1" runat="server" />
    <uc1:PImage ID="PImage1" runat="server" />
    <uc1:PLabel ID="PLabel1" runat="server" />
    <uc1:PLabel ID="lblCredito" runat="server" />
    <uc1:PImage ID="PImage2" runat="server" />
    <uc1:PLabel ID="PLabel2" runat="server" />
    <uc1:PLabel ID="lblDebito" runat="server" />
    <uc1:PPanel ID="Panel2" runat="server" />
    <uc1:PLabel ID="PLabel3" runat="server" />
    <uc1:PLabel ID="lblSaldoAnterior" runat="server" />
    <uc1:PLabel ID="PLabel4" runat="server" />
    <uc1:PLabel ID="lblSaldoPeriodo" runat="server" />
    <uc1:PLabel ID="PLabel5" runat="server" />
    <uc1:PLabel ID="lblSaldo" runat="server" />
</asp:Content>
