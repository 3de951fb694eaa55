<%@ Page Language="C#" CodeBehind="FrmUsuarioAlterarSenha.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Seguranca.FrmUsuarioAlterarSenha" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="formPanel" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtUsuario" runat="server" />
    <uc1:PTextBox ID="txtUsuarioDescricao" runat="server" />
    <uc1:PTextBox ID="txtSenhaAntiga" runat="server" />
    <uc1:PTextBox ID="txtSenhaNova" runat="server" />
    <uc1:PTextBox ID="txtConfirmarSenha" runat="server" />
</asp:Content>
