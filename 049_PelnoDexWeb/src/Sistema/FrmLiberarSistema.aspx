<%@ Page Language="C#" CodeBehind="FrmLiberarSistema.aspx.cs" Inherits="PelnoDex.Web.Sistema.FrmLiberarSistema" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="viewPort" runat="server" />
    <uc1:PPanel ID="panelLiberacao" runat="server" />
    <uc1:PButton ID="btnConfirmarLiberacao" runat="server" />
    <uc1:PButton ID="btnLiberarOnline" runat="server" />
    <uc1:PButton ID="btnSair" runat="server" />
    <uc1:PPanel ID="mesPanel" runat="server" />
    <ext:DisplayField ID="DisplayField1" runat="server" />
    <uc1:PTextBox ID="txtSenhaLiberacao" runat="server" />
</asp:Content>
