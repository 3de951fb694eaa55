<%@ Page Language="C#" CodeBehind="FrmCad_PostoCombustivelBombaBicoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.PostoCombustivel.FrmCad_PostoCombustivelBombaBicoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtTanque" runat="server" />
    <uc1:PTextBox ID="txtTanqueDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtBomba" runat="server" />
    <uc1:PTextBox ID="txtBombaDescricao" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PTextBox ID="txtBico" runat="server" />
</asp:Content>
