<%@ Page Language="C#" CodeBehind="FrmCad_EmpresaOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Empresa.FrmCad_EmpresaOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaJuridica.ascx" TagPrefix="uc" TagName="UcCadPessoaJuridica" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaEndereco.ascx" TagPrefix="uc" TagName="UcCadPessoaEndereco" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaFone.ascx" TagPrefix="uc" TagName="UcCadPessoaFone" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaEmail.ascx" TagPrefix="uc" TagName="UcCadPessoaEmail" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PTabPanel ID="tabEmpresa" runat="server" />
    <uc1:PPanel ID="pnlPessoa" runat="server" />
    <uc:UcCadPessoaJuridica ID="cadPessoaJuridica" runat="server" />
    <uc1:PPanel ID="pnlEndereco" runat="server" />
    <uc:UcCadPessoaEndereco ID="cadPessoaEndereco" runat="server" />
    <uc1:PPanel ID="pnlFone" runat="server" />
    <uc:UcCadPessoaFone ID="cadPessoaFone" runat="server" />
    <uc1:PPanel ID="pnlEmail" runat="server" />
    <uc:UcCadPessoaEmail ID="cadPessoaEmail" runat="server" />
    <uc1:PPanel ID="pnlOutros" runat="server" />
    <uc1:PFileUploadField ID="txtLogoFileUpload" runat="server" />
    <uc1:PFormButton ID="btnLimparLogo" runat="server" />
    <uc1:PExtImage ID="imgLogo" runat="server" />
    <uc1:PHidden ID="hiddenHasLogo" runat="server" />
</asp:Content>
