<%@ Page Language="C#" CodeBehind="FrmCad_CartaoFidelidadeOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.CRM.CartaoFidelidade.FrmCad_CartaoFidelidadeOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtCliente" runat="server" />
    <uc1:PTextBox ID="txtClienteDescricao" runat="server" />
    <uc1:PTextBox ID="txtNumero" runat="server" />
    <uc1:PTextBox ID="txtDiaVencimento" runat="server" />
    <uc1:PCheckBox ID="ckbAtivo" runat="server" />
</asp:Content>
