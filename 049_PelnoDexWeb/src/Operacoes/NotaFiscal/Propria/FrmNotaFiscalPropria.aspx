<%@ Page Language="C#" CodeBehind="FrmNotaFiscalPropria.aspx.cs" Inherits="PelnoDex.Web.Operacoes.NotaFiscal.Propria.FrmNotaFiscalPropria" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PWindow ID="windowIdentificacaoDestinatario" runat="server" />
    <ext:Toolbar ID="WindowToolbar" runat="server" />
    <uc1:PButton ID="btnConfirmarClienteIdentificacao" runat="server" />
    <uc1:PButton ID="btnCancelarClienteIdentificacao" runat="server" />
    <uc1:PPanel ID="panelIdentificacaoDestinatario" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtPessoa" runat="server" />
    <uc1:PTextBox ID="txtPessoaDescricao" runat="server" />
    <uc1:PTriggerField ID="txtCpfCnpj" runat="server" />
    <uc1:PTriggerField ID="txtCep" runat="server" />
    <uc1:PTextBox ID="txtEndereco" runat="server" />
    <uc1:PTextBox ID="txtNumero" runat="server" />
    <uc1:PTextBox ID="txtComplemento" runat="server" />
    <ext:CompositeField ID="cpfBairro" runat="server" />
    <uc1:PEntitySearchField ID="txtBairro" runat="server" />
    <uc1:PTextBox ID="txtBairroDescricao" runat="server" />
    <ext:CompositeField ID="cpfMunicipio" runat="server" />
    <uc1:PEntitySearchField ID="txtMunicipio" runat="server" />
    <uc1:PTextBox ID="txtMunicipioNome" runat="server" />
    <uc1:PTextArea ID="txtObservacao" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoKeys" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoPreFilters" runat="server" />
    <uc1:PWindow ID="windowInutilizarFaixa" runat="server" />
    <uc1:PPanel ID="panelInutilizarFaixa" runat="server" />
    <ext:Toolbar ID="Toolbar1" runat="server" />
    <uc1:PButton ID="btnConfirmarInutilizarFaixa" runat="server" />
    <uc1:PButton ID="btnCancelarInutilizarFaixa" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtModelo" runat="server" />
    <uc1:PTextBox ID="txtModeloDescricao" runat="server" />
    <uc1:PTextBox ID="txtSerie" runat="server" />
    <uc1:PTextBox ID="txtNumeroInicial" runat="server" />
    <uc1:PTextBox ID="txtNumeroFinal" runat="server" />
    <uc1:PPanel ID="pnlGenerico" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
    <uc2:UcConsulta ID="consulta" runat="server" />
</asp:Content>
