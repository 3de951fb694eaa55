<%@ Page Language="C#" CodeBehind="FrmBuildOperacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Dev.FrmBuildOperacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PWindow ID="windowAlterarEstado" runat="server" />
    <ext:Toolbar ID="WindowToolbar" runat="server" />
    <uc1:PButton ID="btnConfirmarAlterarEstado" runat="server" />
    <uc1:PButton ID="btnCancelarAlterarEstado" runat="server" />
    <uc1:PHidden ID="hiddenEstado" runat="server" />
    <uc1:PHidden ID="hiddenMensagem" runat="server" />
    <uc1:PHidden ID="hiddenPrimaryKey" runat="server" />
    <uc1:PPanel ID="PPanel3" runat="server" />
    <uc1:PDateBox ID="txtDataPrevisao" runat="server" />
    <uc1:PTimeBox ID="txtHoraPrevisao" runat="server" />
    <uc1:PTextArea ID="txtObservacao" runat="server" />
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <ext:CompositeField ID="cpfProjeto" runat="server" />
    <uc1:PEntitySearchField ID="txtProjeto" runat="server" />
    <uc1:PTextBox ID="txtProjetoNome" runat="server" />
    <uc1:PTextBox ID="txtVersao" runat="server" />
    <uc1:PPanel ID="PPanel4" runat="server" />
    <ext:ColumnLayout ID="ColumnLayout1" runat="server" />
    <uc2:UcGridPanel ID="gridSolicitacoes" runat="server" />
    <uc1:PHidden ID="gridSolicitacoesHiddenPreFilters" runat="server" />
    <ext:Menu ID="gridSolicitacoesContextMenu" runat="server" />
    <ext:Panel ID="panelButtons" runat="server" />
    <ext:Panel ID="Panel2" runat="server" />
    <ext:Panel ID="Panel3" runat="server" />
    <ext:Button ID="btnAdd" runat="server" />
    <ext:Button ID="btnAddAll" runat="server" />
    <ext:Button ID="btnRemove" runat="server" />
    <ext:Button ID="btnRemoveAll" runat="server" />
    <uc2:UcGridPanel ID="gridSolicitacoesSelecionadas" runat="server" />
    <uc1:PHidden ID="gridSolicitacoesSelecionadasHiddenPreFilters" runat="server" />
    <ext:Menu ID="gridSolicitacoesSelecionadasContextMenu" runat="server" />
</asp:Content>
