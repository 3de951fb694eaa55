<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroBandeiraCartaoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroBandeiraCartaoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PTextBox ID="txtChaveTEF" runat="server" />
    <uc1:PDateBox ID="txtDataAlteracao" runat="server" />
    <uc1:PCheckBox ID="chkInativo" runat="server" />
</asp:Content>
