<%@ Page Language="C#" CodeBehind="FrmUploadServico.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Servicos.Backup.FrmUploadServico" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnCancelar" runat="server" />
    <uc1:PButton ID="btnAcoes" runat="server" />
    <ext:Menu ID="menuAcoes" runat="server" />
    <uc1:PMenuItem ID="btnAutenticar" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PCheckBox ID="chkAtivarUpload" runat="server" />
    <ext:RadioGroup ID="radioGroupGoogle" runat="server" />
    <uc1:PRadioButton ID="rdGoogleOff" runat="server" />
    <uc1:PRadioButton ID="rdGoogleOn" runat="server" />
    <ext:RadioGroup ID="radioGroupMega" runat="server" />
    <uc1:PRadioButton ID="rdMegaOff" runat="server" />
    <uc1:PRadioButton ID="rdMegaOn" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtUsuario" runat="server" />
    <uc1:PTextBox ID="txtUsuarioDescricao" runat="server" />
    <uc1:PLabel ID="lblSituacao" runat="server" />
    <uc1:PHidden ID="hiddenBackupUploadPrimaryKey" runat="server" />
</asp:Content>
