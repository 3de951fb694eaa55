<%@ Page Language="C#" CodeBehind="FrmOperacaoFaturamentoReceberCartao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.FaturamentoReceber.FrmOperacaoFaturamentoReceberCartao" MasterPageFile="~/Operacoes/FaturamentoReceber/Master/Pages/WMOperacaoFaturamentoReceberDocumento.Master" %>

<asp:Content ContentPlaceHolderID="contentAlterarGrid" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PTextBox ID="txtAutorizacao" runat="server" />
    <uc1:PTextBox ID="txtNumeroDoc" runat="server" />
</asp:Content>
