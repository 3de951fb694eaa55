<%@ Page Language="C#" CodeBehind="FrmDetalharBoletos.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Boleto.FrmDetalharBoletos" MasterPageFile="~/Operacoes/Financeiro/ContasPagar/Master/Pages/WMContaPagarDetalhar.Master" %>

<asp:Content ContentPlaceHolderID="contentDetalhar" runat="server">
    <uc1:PPanel ID="PPanel2" runat="server" />
    <uc1:PTextBox ID="txtNumeroBoleto" runat="server" />
</asp:Content>
