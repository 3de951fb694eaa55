<%@ Page Language="C#" CodeBehind="FrmNotaFiscalFornecedorConferenciaCegaSupervisao.aspx.cs" Inherits="PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor.FrmNotaFiscalFornecedorConferenciaCegaSupervisao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <ext:Viewport ID="Viewport1" runat="server" />
    <uc1:PPanel ID="PPanelPrincipal" runat="server" />
    <uc1:PButton ID="btnAceitar" runat="server" />
    <uc1:PButton ID="btnRejeitar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <ext:BorderLayout ID="BorderLayout1" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:ColumnLayout ID="ColumnLayout2" runat="server" />
    <uc1:PPanel ID="PPanel2" runat="server" />
    <uc1:PHidden ID="hiddenNotaFornecedorConferenciaPrimaryKey" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtPessoa" runat="server" />
    <uc1:PTextBox ID="txtPessoaDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtModelo" runat="server" />
    <uc1:PTextBox ID="txtModeloDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField3" runat="server" />
    <uc1:PEntitySearchField ID="txtCfop" runat="server" />
    <uc1:PTextBox ID="txtCfopDescricao" runat="server" />
    <uc1:PPanel ID="PPanel3" runat="server" />
    <uc1:PTextBox ID="txtSerie" runat="server" />
    <uc1:PTextBox ID="txtNumero" runat="server" />
    <uc1:PTextBox ID="txtChaveFornecedor" runat="server" />
    <uc1:PPanel ID="PPanel4" runat="server" />
    <uc1:PTextBox ID="txtCodConferencia" runat="server" />
    <ext:CompositeField ID="CompositeField5" runat="server" />
    <uc1:PEntitySearchField ID="txtUsuarioOperacao" runat="server" />
    <uc1:PTextBox ID="txtUsuarioOperacaoDescricao" runat="server" />
    <uc1:PDateBox ID="txtDataOperacao" runat="server" />
    <ext:TabPanel ID="tabPanel" runat="server" />
    <uc1:PPanel ID="PPanel5" runat="server" />
    <ext:ColumnLayout ID="ColumnLayout1" runat="server" />
    <uc2:UcGridPanel ID="gridNotaFiscalItems" runat="server" />
    <uc1:PHidden ID="gridNotaFiscalItemsHiddenPreFilters" runat="server" />
    <uc2:UcGridPanel ID="gridConferenciaItems" runat="server" />
    <uc1:PHidden ID="gridConferenciaItemsHiddenPreFilters" runat="server" />
    <uc1:PPanel ID="PPanel10" runat="server" />
    <uc1:PTextArea ID="txtObservacoes" runat="server" />
</asp:Content>
