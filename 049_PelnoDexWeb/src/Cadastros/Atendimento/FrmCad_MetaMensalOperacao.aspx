<%@ Page Language="C#" CodeBehind="FrmCad_MetaMensalOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Atendimento.FrmCad_MetaMensalOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtEmpresa" runat="server" />
    <uc1:PTextBox ID="txtEmpresaDescricao" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PTextBox ID="txtMes" runat="server" />
    <uc1:PTextBox ID="txtAno" runat="server" />
    <uc1:PTextBox ID="txtValor" runat="server" />
</asp:Content>
