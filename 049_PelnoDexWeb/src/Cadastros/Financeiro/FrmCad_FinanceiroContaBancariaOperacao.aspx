<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroContaBancariaOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroContaBancariaOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaJuridica.ascx" TagPrefix="uc" TagName="UcCadPessoaJuridica" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaEndereco.ascx" TagPrefix="uc" TagName="UcCadPessoaEndereco" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaFone.ascx" TagPrefix="uc" TagName="UcCadPessoaFone" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PTabPanel ID="tabConta" runat="server" />
    <uc1:PPanel ID="pnlPessoa" runat="server" />
    <uc:UcCadPessoaJuridica ID="cadPessoaJuridica" runat="server" />
    <uc1:PPanel ID="pnlDados" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <ext:CompositeField ID="cpfEmpresa" runat="server" />
    <uc1:PEntitySearchField ID="txtEmpresa" runat="server" />
    <uc1:PTextBox ID="txtEmpresaDescricao" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <ext:CompositeField ID="cpfBanco" runat="server" />
    <uc1:PEntitySearchField ID="txtBanco" runat="server" />
    <uc1:PTextBox ID="txtBancoDescricao" runat="server" />
    <uc1:PTextBox ID="txtAgencia" runat="server" />
    <uc1:PTextBox ID="txtConta" runat="server" />
    <uc1:PTextBox ID="txtOperacaoConta" runat="server" />
    <uc1:PTextBox ID="txtChavePix" runat="server" />
    <uc1:PTextArea ID="txtChavePixQrCode" runat="server" />
    <uc1:PCheckBox ID="chkChavePixPadrao" runat="server" />
    <uc1:PCheckBox ID="chkGeraQrCodeEstaticoPix" runat="server" />
    <uc1:PCheckBox ID="chkAnaliseSaldo" runat="server" />
    <uc1:PCheckBox ID="chkAtivo" runat="server" />
    <uc1:PPanel ID="pnlEndereco" runat="server" />
    <uc:UcCadPessoaEndereco ID="cadPessoaEndereco" runat="server" />
    <uc1:PPanel ID="pnlFone" runat="server" />
    <uc:UcCadPessoaFone ID="cadPessoaFone" runat="server" />
    <uc1:PPanel ID="pnlPixOnline" runat="server" />
    <ext:Toolbar ID="Toolbar1" runat="server" />
    <uc1:PButton ID="btnGravarServidorPixApi" runat="server" />
    <uc1:PTextBox ID="txtChavePixApi" runat="server" />
    <uc1:PTextBox ID="txtClientIdPixApi" runat="server" />
    <uc1:PTextBox ID="txtClientKeyPixApi" runat="server" />
    <uc1:PTextBox ID="txtClientSecretIdPixApi" runat="server" />
    <uc1:PTextBox ID="txtCertificadoSenhaPixApi" runat="server" />
    <ext:CompositeField ID="cpfCertificadoPixApi" runat="server" />
    <uc1:PFileUploadField ID="fileUploadCertificadoPixApi" runat="server" />
    <uc1:PSmallButton ID="btnLimparHiddenCertificadoPixApi" runat="server" />
    <ext:ToolTip ID="btnLimparHiddenCertificadoPixApiToolTip" runat="server" />
    <ext:CompositeField ID="cpfCertificadoChavePrivadaPixApi" runat="server" />
    <uc1:PFileUploadField ID="fileUploadCertificadoChavePrivadaPixApi" runat="server" />
    <uc1:PSmallButton ID="btnLimparHiddenCertificadoChavePrivadaPixApi" runat="server" />
    <ext:ToolTip ID="btnLimparHiddenCertificadoChavePrivadaPixApiToolTip" runat="server" />
    <uc1:PTextBox ID="txtIdeClientPixApi" runat="server" />
    <uc1:PTextBox ID="txtIdeAccountPixApi" runat="server" />
    <uc1:PCheckBox ID="chkPermitirApenasPixApi" runat="server" />
    <uc1:PHidden ID="hiddenCertificadoPixApi" runat="server" />
    <uc1:PHidden ID="hiddenCertificadoChavePrivadaPixApi" runat="server" />
</asp:Content>
