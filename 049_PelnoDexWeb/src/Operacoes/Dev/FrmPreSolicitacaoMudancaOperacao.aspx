<%@ Page Language="C#" CodeBehind="FrmPreSolicitacaoMudancaOperacao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Dev.FrmPreSolicitacaoMudancaOperacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PButton ID="btnExibirAnexos" runat="server" />
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="PPanel4" runat="server" />
    <ext:ColumnLayout ID="ColumnLayout1" runat="server" />
    <uc1:PPanel ID="formPanel" runat="server" />
    <ext:CompositeField ID="CompositeField4" runat="server" />
    <uc1:PEntitySearchField ID="txtProjeto" runat="server" />
    <uc1:PTextBox ID="txtProjetoDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtUsuarioSolicitante" runat="server" />
    <uc1:PTextBox ID="txtUsuarioSolicitanteDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField3" runat="server" />
    <uc1:PEntitySearchField ID="txtCliente" runat="server" />
    <uc1:PTextBox ID="txtClienteDescricao" runat="server" />
    <uc1:PComboBox ID="cmbTipo" runat="server" />
    <uc1:PComboBox ID="cmbEstado" runat="server" />
    <uc1:PComboBox ID="cmbModulo" runat="server" />
    <uc1:PTextBox ID="txtFuncao" runat="server" />
    <uc1:PDateBox ID="txtDataPreSolicitacao" runat="server" />
    <uc1:PTimeBox ID="txtHoraPreSolicitacao" runat="server" />
    <uc1:PDateBox ID="txtDataFinalizacao" runat="server" />
    <uc1:PTimeBox ID="txtHoraFinalizacao" runat="server" />
    <uc1:PTextArea ID="txtObservacao" runat="server" />
    <uc2:UcGridPanel ID="gridPreSolicitacaoHistorico" runat="server" />
    <uc1:PHidden ID="gridPreSolicitacaoHistoricoHiddenPreFilters" runat="server" />
    <ext:Menu ID="gridPreSolicitacaoHistoricoContextMenu" runat="server" />
    <ext:MenuItem ID="menuAnexar" runat="server" />
    <ext:MenuItem ID="menuExibirAnexos" runat="server" />
</asp:Content>
