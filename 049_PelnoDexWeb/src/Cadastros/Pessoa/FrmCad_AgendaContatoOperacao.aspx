<%@ Page Language="C#" CodeBehind="FrmCad_AgendaContatoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Pessoa.FrmCad_AgendaContatoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtNome" runat="server" />
    <ext:CompositeField ID="cpfPessoa" runat="server" />
    <uc1:PEntitySearchField ID="txtPessoa" runat="server" />
    <uc1:PTextBox ID="txtPessoaDescricao" runat="server" />
    <uc1:PTriggerField ID="txtCep" runat="server" />
    <uc1:PTextBox ID="txtEndereco" runat="server" />
    <uc1:PTextBox ID="txtNumero" runat="server" />
    <uc1:PTextBox ID="txtComplemento" runat="server" />
    <ext:CompositeField ID="cpfBairro" runat="server" />
    <uc1:PEntitySearchField ID="txtBairro" runat="server" />
    <uc1:PTextBox ID="txtBairroDescricao" runat="server" />
    <ext:CompositeField ID="cpfMunicipio" runat="server" />
    <uc1:PEntitySearchField ID="txtMunicipio" runat="server" />
    <uc1:PTextBox ID="txtMunicipioDescricao" runat="server" />
    <uc1:PTextBox ID="txtEmail" runat="server" />
    <uc1:PTextBox ID="txtFone" runat="server" />
    <uc1:PTextBox ID="txtCelular" runat="server" />
    <uc1:PTextArea ID="txtObservacao" runat="server" />
    <uc1:PCheckBox ID="chkInativo" runat="server" />
</asp:Content>
