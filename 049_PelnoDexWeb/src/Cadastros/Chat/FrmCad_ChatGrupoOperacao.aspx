<%@ Page Language="C#" CodeBehind="FrmCad_ChatGrupoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Chat.FrmCad_ChatGrupoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:Menu ID="TreeContextMenu" runat="server" />
    <ext:MenuItem ID="marcarTodos" runat="server" />
    <ext:MenuItem ID="desmarcarTodos" runat="server" />
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PTabPanel ID="tabChat" runat="server" />
    <uc1:PPanel ID="pnlPessoa" runat="server" />
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PPanel ID="pnlUsuarios" runat="server" />
    <ext:TreePanel ID="treeUsuarios" runat="server" />
</asp:Content>
