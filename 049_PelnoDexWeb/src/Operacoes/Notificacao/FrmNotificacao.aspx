<%@ Page Language="C#" CodeBehind="FrmNotificacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Notificacao.FrmNotificacao" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
</asp:Content>
