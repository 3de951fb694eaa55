<%@ Page Language="C#" CodeBehind="FrmChatMessageBox.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Chat.FrmChatMessageBox" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="messagesPanel" runat="server" />
    <uc1:PPanel ID="sendPanel" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PLabel ID="lblVisualizado" runat="server" />
    <ext:TextArea ID="txtMensagem" runat="server" />
    <uc1:PButton ID="btnEnviar" runat="server" />
    <uc1:PButton ID="btnAtualizar" runat="server" />
    <uc1:PButton ID="btnAntigas" runat="server" />
    <ext:TaskManager ID="MainTaskManagerBox" runat="server" />
</asp:Content>
