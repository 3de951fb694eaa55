<%@ Page Language="C#" CodeBehind="FrmPrincipal.aspx.cs" Inherits="PelnoDex.Web.Mobile.Sistema.FrmPrincipal" MasterPageFile="~/Mobile/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <ext:Panel ID="pnlNorte" runat="server" />
    <ext:Panel ID="Panel2" runat="server" />
    <uc1:PImageButtonMobile ID="btnMenu" runat="server" />
    <uc1:PImage ID="PImage2" runat="server" />
    <uc1:PLabel ID="lblEmpresa" runat="server" />
    <uc1:PLabel ID="lblUsuario" runat="server" />
    <uc1:PImageButtonMobile ID="btnSearchClose" runat="server" />
    <uc1:PTextBox ID="txtFuncao" runat="server" />
    <uc1:PButton ID="btnPequisar" runat="server" />
    <uc1:PImageButtonMobile ID="btnSearch" runat="server" />
    <uc1:PImageButtonMobile ID="btnChat" runat="server" />
    <uc1:PImageButtonMobile ID="btnNotificacao" runat="server" />
    <uc1:PImageButtonMobile ID="btnNotificacaoSupervisao" runat="server" />
    <ext:Panel ID="pnlWest" runat="server" />
    <ext:Toolbar ID="Toolbar1" runat="server" />
    <uc1:PImageButtonMobile ID="btnWestBack" runat="server" />
    <ext:Panel ID="toolWestContent" runat="server" />
    <ext:TreePanel ID="treePanelMenuAcessos" runat="server" />
    <ext:Panel ID="pnlEast" runat="server" />
    <ext:Toolbar ID="Toolbar2" runat="server" />
    <uc1:PImageButtonMobile ID="btnEastClose" runat="server" />
    <ext:Panel ID="pnlSul" runat="server" />
    <ext:Panel ID="pnlCenter" runat="server" />
    <ext:Panel ID="pnlMenus" runat="server" />
    <ext:Panel ID="pnlWidgets" runat="server" />
</asp:Content>
