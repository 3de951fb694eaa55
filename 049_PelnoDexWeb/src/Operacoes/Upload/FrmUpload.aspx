<%@ Page Language="C#" CodeBehind="FrmUpload.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Upload.FrmUpload" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="pnlGenerico" runat="server" />
    <ext:Toolbar ID="toolBarButtons" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <ext:TabPanel ID="TabPanel1" runat="server" />
    <uc1:PPanel ID="PanelPrincipal" runat="server" />
    <ext:Hidden ID="hidden" runat="server" />
    <ext:Hidden ID="indexUploadFields" runat="server" />
    <uc1:PHidden ID="hiddenArquivoPrimaryKey" runat="server" />
    <uc1:PPanel ID="panelUploadButtons" runat="server" />
    <uc1:PButton ID="btnUpload" runat="server" />
    <uc1:PButton ID="btnAddField" runat="server" />
    <uc1:PPanel ID="panelUploadField" runat="server" />
    <uc1:PPanel ID="PanelCam" runat="server" />
    <uc1:PButton ID="btnAtivar" runat="server" />
    <uc1:PButton ID="btnRetirar" runat="server" />
    <uc1:PPanel ID="PanelClipboard" runat="server" />
    <uc1:PButton ID="btnColarLimpar" runat="server" />
    <uc1:PButton ID="btnColarEnviar" runat="server" />
    <uc1:PTextBox ID="txtColarDescricao" runat="server" />
    <ext:Toolbar ID="toolBarInformacoes" runat="server" />
    <uc1:PLabel ID="lblInformacao" runat="server" />
    <uc1:PPanel ID="PanelVinculo" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <uc1:PButton ID="btnVincular" runat="server" />
    <ext:CompositeField ID="CompositeField12" runat="server" />
    <uc1:PEntitySearchField ID="txtOperacao" runat="server" />
    <uc1:PTextBox ID="txtOperacaoDescricao" runat="server" />
    <uc1:PWindow ID="WinImage" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PTextArea ID="txaComentario" runat="server" />
    <uc1:PButton ID="btnUsarImagem" runat="server" />
    <uc1:PButton ID="btnCancelar" runat="server" />
</asp:Content>
