<%@ Page Language="C#" CodeBehind="FrmCad_FarmaciaPrincipioAtivoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Farmacia.FrmCad_FarmaciaPrincipioAtivoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
</asp:Content>
