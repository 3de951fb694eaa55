<%@ Page Language="C#" CodeBehind="FrmCad_MunicipioOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Tabelas.FrmCad_MunicipioOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtNome" runat="server" />
    <uc1:PComboBox ID="txtSigla" runat="server" />
    <ext:CompositeField ID="cpfPais" runat="server" />
    <uc1:PEntitySearchField ID="txtcPais" runat="server" />
    <uc1:PTextBox ID="txtNomePais" runat="server" />
</asp:Content>
