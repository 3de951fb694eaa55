<%@ Page Language="C#" CodeBehind="FrmCad_ClientePessoaFisicaOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Cliente.FrmCad_ClientePessoaFisicaOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaFisica.ascx" TagPrefix="uc" TagName="UcCadPessoaFisica" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaEndereco.ascx" TagPrefix="uc" TagName="UcCadPessoaEndereco" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaFone.ascx" TagPrefix="uc" TagName="UcCadPessoaFone" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaEmail.ascx" TagPrefix="uc" TagName="UcCadPessoaEmail" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaFisicaDependente.ascx" TagPrefix="uc" TagName="UcCadPessoaFisicaDependente" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaFisicaTrabalhoLocal.ascx" TagPrefix="uc" TagName="UcCadPessoaFisicaTrabalhoLocal" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaReferencia.ascx" TagPrefix="uc" TagName="UcCadPessoaReferencia" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaAvalista.ascx" TagPrefix="uc" TagName="UcCadPessoaAvalista" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaFinanceiro.ascx" TagPrefix="uc" TagName="UcCadPessoaFinanceiro" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaBens.ascx" TagPrefix="uc" TagName="UcCadPessoaBens" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaHistorico.ascx" TagPrefix="uc" TagName="UcCadPessoaHistorico" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaAutorizada.ascx" TagPrefix="uc" TagName="UcCadPessoaAutorizada" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PTabPanel ID="tabCliente" runat="server" />
    <uc1:PPanel ID="pnlPessoa" runat="server" />
    <uc:UcCadPessoaFisica ID="cadPessoaFisica" runat="server" />
    <uc1:PPanel ID="pnlCliente" runat="server" />
    <ext:CompositeField ID="cpfRegiao" runat="server" />
    <uc1:PEntitySearchField ID="txtRegiao" runat="server" />
    <uc1:PTextBox ID="txtRegiaoDescricao" runat="server" />
    <ext:CompositeField ID="cpfRota" runat="server" />
    <uc1:PEntitySearchField ID="txtRota" runat="server" />
    <uc1:PTextBox ID="txtRotaNome" runat="server" />
    <ext:CompositeField ID="cpfRotaSequencia" runat="server" />
    <uc1:PEntitySearchField ID="txtRotaSequencia" runat="server" />
    <uc1:PTextBox ID="txtRotaSequenciaDescricao" runat="server" />
    <ext:CompositeField ID="cpfRotaSequenciaOrdem" runat="server" />
    <uc1:PEntitySearchField ID="txtRotaSequenciaOrdem" runat="server" />
    <uc1:PTextBox ID="txtRotaSequenciaOrdemDescricao" runat="server" />
    <ext:CompositeField ID="cpfConceito" runat="server" />
    <uc1:PEntitySearchField ID="txtConceito" runat="server" />
    <uc1:PTextBox ID="txtConceitoDescricao" runat="server" />
    <ext:CompositeField ID="cpfSegmento" runat="server" />
    <uc1:PEntitySearchField ID="txtSegmento" runat="server" />
    <uc1:PTextBox ID="txtSegmentoDescricao" runat="server" />
    <ext:CompositeField ID="cpfTipo" runat="server" />
    <uc1:PEntitySearchField ID="txtTipo" runat="server" />
    <uc1:PTextBox ID="txtTipoDescricao" runat="server" />
    <uc1:PTextBox ID="txtSenha" runat="server" />
    <uc1:PTextBox ID="txtDiaVencimento" runat="server" />
    <uc1:PTextBox ID="txtDiasTolerancia" runat="server" />
    <uc1:PTextBox ID="txtDescontoVendaPercentual" runat="server" />
    <uc1:PCheckBox ID="chkIsDescontoAutomaticoVenda" runat="server" />
    <uc1:PCheckBox ID="chkIsNaoEmitirNFePDV" runat="server" />
    <uc1:PCheckBox ID="chkIsNaoEmitirNFCePDV" runat="server" />
    <uc1:PCheckBox ID="chkEnvioAutomaticoEmail" runat="server" />
    <uc1:PCheckBox ID="chkInativo" runat="server" />
    <uc1:PCheckBox ID="chkIsRestrito" runat="server" />
    <uc1:PTextArea ID="txtObservacao" runat="server" />
    <uc1:PPanel ID="pnlEndereco" runat="server" />
    <uc:UcCadPessoaEndereco ID="cadPessoaEndereco" runat="server" />
    <uc1:PPanel ID="pnlFone" runat="server" />
    <uc:UcCadPessoaFone ID="cadPessoaFone" runat="server" />
    <uc1:PPanel ID="pnlEmail" runat="server" />
    <uc:UcCadPessoaEmail ID="cadPessoaEmail" runat="server" />
    <uc1:PPanel ID="pnlDependente" runat="server" />
    <uc:UcCadPessoaFisicaDependente ID="cadPessoaDependente" runat="server" />
    <uc1:PPanel ID="pnlTrabalho" runat="server" />
    <uc:UcCadPessoaFisicaTrabalhoLocal ID="cadPessoaTrabalhoLocal" runat="server" />
    <uc1:PPanel ID="pnlReferencias" runat="server" />
    <uc:UcCadPessoaReferencia ID="cadPessoaReferencia" runat="server" />
    <uc1:PPanel ID="pnlAvalista" runat="server" />
    <uc:UcCadPessoaAvalista ID="cadPessoaAvalista" runat="server" />
    <uc1:PPanel ID="pnlFinanceiro" runat="server" />
    <uc:UcCadPessoaFinanceiro ID="cadPessoaFinanceiro" runat="server" />
    <uc1:PPanel ID="pnlBem" runat="server" />
    <uc:UcCadPessoaBens ID="cadPessoaBens" runat="server" />
    <uc1:PPanel ID="pnlHistorico" runat="server" />
    <uc:UcCadPessoaHistorico ID="cadPessoaHistorico" runat="server" />
    <uc1:PPanel ID="pnlAutorizado" runat="server" />
    <uc:UcCadPessoaAutorizada ID="cadPessoaAutorizada" runat="server" />
</asp:Content>
