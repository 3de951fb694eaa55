<%@ Page Language="C#" CodeBehind="FrmTarefaOperacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Dev.FrmTarefaOperacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" OnDirectClick="btnConfirmar_Click" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PWindow ID="windowAlterarAtividade" runat="server" />
    <ext:Toolbar ID="windowToolbar" runat="server" />
    <uc1:PButton ID="btnConfirmarAtividade" runat="server" />
    <uc1:PButton ID="btnCancelarAtividade" runat="server" />
    <uc1:PHidden ID="hiddenAtividade" runat="server" />
    <uc1:PPanel ID="PPanel5" runat="server" />
    <uc1:PDateBox ID="txtDataInicio" runat="server" />
    <uc1:PTimeBox ID="txtHoraInicio" runat="server" />
    <uc1:PDateBox ID="txtDataFinal" runat="server" />
    <uc1:PTimeBox ID="txtHoraFinal" runat="server" />
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="PPanel4" runat="server" />
    <ext:ColumnLayout ID="ColumnLayout1" runat="server" />
    <uc1:PPanel ID="PPanel3" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <ext:CompositeField ID="CompositeField6" runat="server" />
    <uc1:PEntitySearchField ID="txtProjeto" runat="server" />
    <uc1:PTextBox ID="txtProjetoDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField4" runat="server" />
    <uc1:PEntitySearchField ID="txtSolicitacao" runat="server" />
    <uc1:PTextBox ID="txtSolicitacaoDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField3" runat="server" />
    <uc1:PEntitySearchField ID="txtUsuarioDelegador" runat="server" />
    <uc1:PTextBox ID="txtUsuarioDelegadorDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtDesenvolvedor" runat="server" />
    <uc1:PTextBox ID="txtDesenvolvedorDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtDesenvolvedorTeste" runat="server" />
    <uc1:PTextBox ID="txtDesenvolvedorTesteDescricao" runat="server" />
    <uc1:PComboBox ID="cmbEstado" runat="server" />
    <uc1:PTextBox ID="txtDuracao" runat="server" />
    <uc1:PTextBox ID="txtHorasPercorridas" runat="server" />
    <uc1:PDateBox ID="txtDataPrazo" runat="server" />
    <uc1:PTimeBox ID="txtHoraPrazo" runat="server" />
    <ext:CompositeField ID="CompositeField5" runat="server" />
    <uc1:PEntitySearchField ID="txtUsuarioUltimo" runat="server" />
    <uc1:PTextBox ID="txtUsuarioUltimoDescricao" runat="server" />
    <uc1:PDateBox ID="txtDataUltimo" runat="server" />
    <uc1:PTextArea ID="txtObservacao" runat="server" />
    <uc2:UcGridPanel ID="gridTarefaAtividade" runat="server" />
    <uc1:PHidden ID="gridTarefaHistoricoHiddenPreFilters" runat="server" />
    <ext:Menu ID="gridTarefaHistoricoContextMenu" runat="server" />
    <ext:MenuItem ID="menuExibirAnexos" runat="server" />
    <uc2:UcGridPanel ID="gridTarefaCommit" runat="server" />
    <uc1:PHidden ID="gridTarefaCommitHiddenPreFilters" runat="server" />
</asp:Content>
