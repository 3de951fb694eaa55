<%@ Page Language="C#" CodeBehind="FrmCad_VendedorOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Atendimento.FrmCad_VendedorOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaFisica.ascx" TagPrefix="uc" TagName="UcCadPessoaFisica" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaEndereco.ascx" TagPrefix="uc" TagName="UcCadPessoaEndereco" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaFone.ascx" TagPrefix="uc" TagName="UcCadPessoaFone" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaHistorico.ascx" TagPrefix="uc" TagName="UcCadPessoaHistorico" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PTabPanel ID="tabVendedor" runat="server" />
    <uc1:PPanel ID="pnlPessoa" runat="server" />
    <uc:UcCadPessoaFisica ID="cadPessoaFisica" runat="server" />
    <uc1:PPanel ID="pnlSeguranca" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtEmpresa" runat="server" />
    <uc1:PTextBox ID="txtEmpresaDescricao" runat="server" />
    <uc1:PTextBox ID="txtSenha" runat="server" />
    <uc1:PCheckBox ID="cbxIsBloqueado" runat="server" />
    <uc1:PCheckBox ID="txtMostrarUltimosValoresProduto" runat="server" />
    <uc1:PCheckBox ID="txtAlterarPrecoNegociado" runat="server" />
    <uc1:PPanel ID="pnlEndereco" runat="server" />
    <uc:UcCadPessoaEndereco ID="cadPessoaEndereco" runat="server" />
    <uc1:PPanel ID="pnlFone" runat="server" />
    <uc:UcCadPessoaFone ID="cadPessoaFone" runat="server" />
    <uc1:PPanel ID="pnlPosto" runat="server" />
    <uc1:PCheckBox ID="cbxIsFrentistaPostoCombustivel" runat="server" />
    <uc1:PTextBox ID="txtIdentificacaoPostoCombustivel" runat="server" />
    <uc1:PPanel ID="pnlComissao" runat="server" />
    <ext:CompositeField ID="cpfRegiao" runat="server" />
    <uc1:PEntitySearchField ID="txtRegiao" runat="server" />
    <uc1:PTextBox ID="txtRegiaoDescricao" runat="server" />
    <ext:CompositeField ID="cpfRota" runat="server" />
    <uc1:PEntitySearchField ID="txtRota" runat="server" />
    <uc1:PTextBox ID="txtRotaNome" runat="server" />
    <uc1:PTextBox ID="txtComissao" runat="server" />
    <uc1:PTextBox ID="txtComissaoServico" runat="server" />
    <uc1:PPanel ID="pnlMobile" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtUsuarioSupervisor" runat="server" />
    <uc1:PTextBox ID="txtUsuarioSupervisorDescricao" runat="server" />
    <uc1:PTextBox ID="txtModeloImpressora" runat="server" />
    <uc1:PTextBox ID="txtEmeiMobile" runat="server" />
    <uc1:PTextBox ID="txtSerieNFE" runat="server" />
    <uc1:PCheckBox ID="txtReceberTodosClientes" runat="server" />
    <uc1:PCheckBox ID="txtVendaClientesNovos" runat="server" />
    <uc1:PCheckBox ID="txtMaiusculoCadastroCliente" runat="server" />
    <uc1:PCheckBox ID="txtMostrarPrecoCompra" runat="server" />
    <uc1:PCheckBox ID="txtAlterarPrecoVenda" runat="server" />
    <uc1:PPanel ID="pnlHistorico" runat="server" />
    <uc:UcCadPessoaHistorico ID="cadPessoaHistorico" runat="server" />
</asp:Content>
