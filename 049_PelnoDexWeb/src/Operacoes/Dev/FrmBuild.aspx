<%@ Page Language="C#" CodeBehind="FrmBuild.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Dev.FrmBuild" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
    <uc1:PWindow ID="windowAlterarEstado" runat="server" />
    <ext:Toolbar ID="WindowToolbar" runat="server" />
    <uc1:PButton ID="btnConfirmarAlterarEstado" runat="server" />
    <uc1:PButton ID="btnCancelarAlterarEstado" runat="server" />
    <uc1:PHidden ID="hiddenEstado" runat="server" />
    <uc1:PHidden ID="hiddenMensagem" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <uc1:PTextArea ID="txtObservacao" runat="server" />
</asp:Content>
