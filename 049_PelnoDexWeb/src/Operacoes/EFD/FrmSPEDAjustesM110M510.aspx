<%@ Page Language="C#" CodeBehind="FrmSPEDAjustesM110M510.aspx.cs" Inherits="PelnoDex.Web.Operacoes.EFD.FrmSPEDAjustesM110M510" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PPanel ID="PPanel" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
</asp:Content>
