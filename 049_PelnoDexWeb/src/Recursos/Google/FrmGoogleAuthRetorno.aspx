<%@ Page Language="C#" CodeBehind="FrmGoogleAuthRetorno.aspx.cs" Inherits="PelnoDex.Web.Recursos.Google.FrmGoogleAuthRetorno" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PPanel ID="pnlGenerico" runat="server" />
</asp:Content>
