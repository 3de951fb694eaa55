<%@ Page Language="C#" CodeBehind="FrmCad_MenuPrincipalOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Sistema.FrmCad_MenuPrincipalOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PTextBox ID="txtNivel" runat="server" />
    <ext:CompositeField ID="cpfPage" runat="server" />
    <uc1:PEntitySearchField ID="txtPage" runat="server" />
    <uc1:PTextBox ID="txtPageDescricao" runat="server" />
    <uc1:PCheckBox ID="chkIsSistema" runat="server" />
    <uc1:PCheckBox ID="chkIsMenu" runat="server" />
    <uc1:PCheckBox ID="chkIsRestringido" runat="server" />
</asp:Content>
