<%@ Page Language="C#" CodeBehind="FrmChatMain.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Chat.FrmChatMain" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Store ID="imageStore" runat="server" />
    <ext:TreePanel ID="treeMembros" runat="server" />
    <uc1:PTextBox ID="txtFilter" runat="server" />
    <uc1:PButton ID="btnFilter" runat="server" />
    <uc1:PPanel ID="panelAvatar" runat="server" />
    <ext:Image ID="avatarImage" runat="server" />
    <ext:ComboBox ID="cbxImages" runat="server" />
    <uc1:PPanel ID="panelButtons" runat="server" />
    <uc1:PButton ID="btnAvatarAplicar" runat="server" />
    <uc1:PButton ID="btnAvatarCancelar" runat="server" />
    <uc1:PTabPanel ID="tabPanelChatBoxes" runat="server" />
</asp:Content>
