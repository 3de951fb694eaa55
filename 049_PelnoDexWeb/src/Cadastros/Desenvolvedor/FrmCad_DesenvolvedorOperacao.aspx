<%@ Page Language="C#" CodeBehind="FrmCad_DesenvolvedorOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Desenvolvedor.FrmCad_DesenvolvedorOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PPanel ID="pnlProjeto" runat="server" />
    <uc1:PTextBox ID="txtId" runat="server" />
    <uc1:PTextBox ID="txtNome" runat="server" />
    <ext:CompositeField ID="CompositeField3" runat="server" />
    <uc1:PEntitySearchField ID="txtUsuario" runat="server" />
    <uc1:PTextBox ID="txtUsuarioDescricao" runat="server" />
</asp:Content>
