<%@ Page Language="C#" CodeBehind="FrmCad_LocalizacaoComandaOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Atendimento.FrmCad_LocalizacaoComandaOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtEmpresa" runat="server" />
    <uc1:PTextBox ID="txtEmpresaDescricao" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PTextBox ID="txtNumero" runat="server" />
</asp:Content>
