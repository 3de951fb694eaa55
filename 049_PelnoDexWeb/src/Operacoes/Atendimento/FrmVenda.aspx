<%@ Page Language="C#" CodeBehind="FrmVenda.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Atendimento.FrmVenda" MasterPageFile="~/Gui/Master/Pages/WMGenericDefault.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PWindow ID="windowIdentificacaoCliente" runat="server" />
    <ext:Toolbar ID="WindowToolbar" runat="server" />
    <uc1:PButton ID="btnConfirmarClienteIdentificacao" runat="server" />
    <uc1:PButton ID="btnCancelarClienteIdentificacao" runat="server" />
    <uc1:PPanel ID="panelIdentificacaoCliente" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtModelo" runat="server" />
    <uc1:PTextBox ID="txtModeloDescricao" runat="server" />
    <uc1:PTextBox ID="txtSerie" runat="server" />
    <ext:CompositeField ID="CompositeField6" runat="server" />
    <uc1:PEntitySearchField ID="txtCfop" runat="server" />
    <uc1:PTextBox ID="txtCfopDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField3" runat="server" />
    <uc1:PCheckBox ID="chkIgnorarCalreLia" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtCliente" runat="server" />
    <uc1:PTextBox ID="txtClienteDescricao" runat="server" />
    <uc1:PFormButton ID="btnClienteFillForm" runat="server" />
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
    <uc1:PPanel ID="panelConsulta" runat="server" />
    <uc1:PLabel ID="lblTitulo" runat="server" />
    <uc2:UcConsulta ID="GridConsulta" runat="server" />
    <uc1:PHidden ID="HiddenPreFilters" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoKeys" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoPreFilters" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoOperacao" runat="server" />
</asp:Content>
