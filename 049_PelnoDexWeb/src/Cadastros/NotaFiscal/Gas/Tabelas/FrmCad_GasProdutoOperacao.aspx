<%@ Page Language="C#" CodeBehind="FrmCad_GasProdutoOperacao.cs" Inherits="PelnoDex.Web.Cadastros.NotaFiscal.Gas.Tabelas.FrmCad_GasProdutoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtUnidade" runat="server" />
    <uc1:PTextBox ID="txtUnidadeDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtCfop" runat="server" />
    <uc1:PTextBox ID="txtCfopDescricao" runat="server" />
    <uc1:PTextBox ID="txtValorUnitario" runat="server" />
    <ext:CompositeField ID="CompositeField11" runat="server" />
    <uc1:PEntitySearchField ID="txtCstIcms" runat="server" />
    <uc1:PTextBox ID="txtCstIcmsDescricao" runat="server" />
    <uc1:PTextBox ID="txtAliquotaIcms" runat="server" />
    <ext:CompositeField ID="CompositeField13" runat="server" />
    <uc1:PEntitySearchField ID="txtCstPis" runat="server" />
    <uc1:PTextBox ID="txtCstPisDescricao" runat="server" />
    <uc1:PTextBox ID="txtAliquotaPis" runat="server" />
    <ext:CompositeField ID="CompositeField14" runat="server" />
    <uc1:PEntitySearchField ID="txtCstCofins" runat="server" />
    <uc1:PTextBox ID="txtCstCofinsDescricao" runat="server" />
    <uc1:PTextBox ID="txtAliquotaCofins" runat="server" />
</asp:Content>
