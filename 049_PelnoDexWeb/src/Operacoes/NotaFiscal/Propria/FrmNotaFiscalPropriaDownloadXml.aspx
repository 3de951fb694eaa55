<%@ Page Language="C#" CodeBehind="FrmNotaFiscalPropriaDownloadXml.aspx.cs" Inherits="PelnoDex.Web.Operacoes.NotaFiscal.Propria.FrmNotaFiscalPropriaDownloadXml" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal1" runat="server" />
    <uc1:PPanel ID="panelPrincipal" runat="server" />
    <ext:Toolbar ID="Toobar1" runat="server" />
    <uc1:PButton ID="btnGerar" runat="server" />
    <uc1:PButton ID="btnCancelar" runat="server" />
    <uc1:PHidden ID="hiddenLastFileName" runat="server" />
    <uc1:PDateBox ID="txtDataInicial" runat="server" />
    <uc1:PDateBox ID="txtDataFinal" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtModelo" runat="server" />
    <uc1:PTextBox ID="txtModeloDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtCfop" runat="server" />
    <uc1:PTextBox ID="txtCfopDescricao" runat="server" />
    <uc1:PCheckBox ID="checkBoxDataAutorizacao" runat="server" />
    <uc1:PCheckBox ID="checkBoxNotaFiscalFornecedor" runat="server" />
    <uc1:PCheckBox ID="checkBoxEnviarPorEmail" runat="server" />
</asp:Content>
