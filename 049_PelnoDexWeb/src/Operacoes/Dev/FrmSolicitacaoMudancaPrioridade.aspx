<%@ Page Language="C#" CodeBehind="FrmSolicitacaoMudancaPrioridade.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Dev.FrmSolicitacaoMudancaPrioridade" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PButton ID="btnAtualizar" runat="server" />
    <uc1:PHidden ID="hiddenPrioridade" runat="server" />
    <uc1:PPanel ID="PPanel3" runat="server" />
    <ext:CompositeField ID="CompositeField4" runat="server" />
    <uc1:PEntitySearchField ID="txtProjeto" runat="server" />
    <uc1:PTextBox ID="txtProjetoDescricao" runat="server" />
    <uc1:PComboBox ID="cmbTipo" runat="server" />
    <uc1:PComboBox ID="cmbEstado" runat="server" />
    <ext:Portal ID="Portal1" runat="server" />
    <ext:PortalColumn ID="PortalColumn1" runat="server" />
    <uc1:PWindow ID="windowAlterarEstado" runat="server" />
    <ext:Toolbar ID="WindowToolbar" runat="server" />
    <uc1:PButton ID="btnConfirmarAlterarEstado" runat="server" />
    <uc1:PButton ID="btnCancelarAlterarEstado" runat="server" />
    <uc1:PHidden ID="hiddenEstado" runat="server" />
    <uc1:PHidden ID="hiddenMensagem" runat="server" />
    <uc1:PHidden ID="hiddenPrimaryKey" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <uc1:PDateBox ID="txtDataPrevisao" runat="server" />
    <uc1:PTimeBox ID="txtHoraPrevisao" runat="server" />
    <uc1:PTextArea ID="txtObservacao" runat="server" />
    <ext:Menu ID="portalContextMenu" runat="server" />
</asp:Content>
