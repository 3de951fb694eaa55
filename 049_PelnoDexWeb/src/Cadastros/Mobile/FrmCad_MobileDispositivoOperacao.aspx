<%@ Page Language="C#" CodeBehind="FrmCad_MobileDispositivoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Mobile.FrmCad_MobileDispositivoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtEmpresa" runat="server" />
    <uc1:PTextBox ID="txtEmpresaDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtUsuario" runat="server" />
    <uc1:PTextBox ID="txtUsuarioDescricao" runat="server" />
    <uc1:PTextBox ID="txtModelo" runat="server" />
    <uc1:PTextBox ID="txtEmei" runat="server" />
</asp:Content>
