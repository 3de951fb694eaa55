<%@ Page Language="C#" CodeBehind="FrmNotaFiscalFornecedorImportarSefaz.aspx.cs" Inherits="PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor.FrmNotaFiscalFornecedorImportarSefaz" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="panelRealizarRetorno" runat="server" />
    <ext:Toolbar ID="toolbarRetorno" runat="server" />
    <uc1:PButton ID="CalsalioChromeExtension" runat="server" />
    <ext:Panel ID="panelPrincipal" runat="server" />
    <uc1:PTextBox ID="txtChaveNFe" runat="server" />
    <uc1:PFormButton ID="btnImportarXmlWeb" runat="server" />
    <uc1:PFormButton ID="btnImportarDFe" runat="server" />
    <ext:FileUploadField ID="fileUploadNFeXml" runat="server" />
    <uc1:PFormButton ID="btnImportarXml" runat="server" />
    <uc1:PFieldSet ID="fsCheckbox" runat="server" />
    <uc1:PCheckBox ID="chkIsConsiderarQtdTributavelNFFornecedor" runat="server" />
    <uc1:PCheckBox ID="chkIsSubstituirReferenciasImportacao" runat="server" />
    <uc1:PCheckBox ID="chKIsDesconsiderarIcmsDesoneradoNoCalculoNFFornecedor" runat="server" />
    <uc1:PFieldSet ID="fsEvento" runat="server" />
    <uc1:PComboBox ID="cmbTipoEvento" runat="server" />
    <uc1:PTextArea ID="txtJustificativa" runat="server" />
    <uc1:PFormButton ID="btnManifestarEvento" runat="server" />
    <uc1:PWindow ID="windowDadosProduto" runat="server" />
    <uc1:PPanel ID="PPanel1" runat="server" />
    <ext:CompositeField ID="CompositeField11" runat="server" />
    <uc1:PEntitySearchField ID="txtRegraTributaria" runat="server" />
    <uc1:PTextBox ID="txtRegraTributariaDescricao" runat="server" />
    <ext:CompositeField ID="cpfMarca" runat="server" />
    <uc1:PEntitySearchField ID="txtMarca" runat="server" />
    <uc1:PTextBox ID="txtMarcaDescricao" runat="server" />
    <ext:CompositeField ID="cpfGrupo" runat="server" />
    <uc1:PEntitySearchField ID="txtGrupo" runat="server" />
    <uc1:PTextBox ID="txtGrupoDescricao" runat="server" />
    <ext:CompositeField ID="cpfSubgrupo" runat="server" />
    <uc1:PEntitySearchField ID="txtSubGrupo" runat="server" />
    <uc1:PTextBox ID="txtSubGrupoDescricao" runat="server" />
    <ext:CompositeField ID="cpfSsecao" runat="server" />
    <uc1:PEntitySearchField ID="txtSecao" runat="server" />
    <uc1:PTextBox ID="txtSecaoDedscricao" runat="server" />
    <ext:CompositeField ID="cpfFamilia" runat="server" />
    <uc1:PEntitySearchField ID="txtFamilia" runat="server" />
    <uc1:PTextBox ID="txtFamiliaDescricao" runat="server" />
    <ext:CompositeField ID="cpfLinha" runat="server" />
    <uc1:PEntitySearchField ID="txtLinha" runat="server" />
    <uc1:PTextBox ID="txtDescLinha" runat="server" />
    <uc1:PTextBox ID="txtModelo" runat="server" />
    <uc1:PFormButton ID="btnConfirmarImportarNota" runat="server" />
</asp:Content>
