<%@ Page Language="C#" CodeBehind="FrmCad_CredenciadoPessoaFisicaOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.CentralCredito.FrmCad_CredenciadoPessoaFisicaOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaFisica.ascx" TagPrefix="uc" TagName="UcCadPessoaFisica" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Usuario/UcCadCredenciadoUsuario.ascx" TagPrefix="uc" TagName="UcCadCredenciadoUsuario" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaEndereco.ascx" TagPrefix="uc" TagName="UcCadPessoaEndereco" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaFone.ascx" TagPrefix="uc" TagName="UcCadPessoaFone" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PTabPanel ID="tabCredenciado" runat="server" />
    <uc1:PPanel ID="pnlPessoa" runat="server" />
    <uc:UcCadPessoaFisica ID="cadPessoaFisica" runat="server" />
    <uc1:PPanel ID="pnlUsuario" runat="server" />
    <uc:UcCadCredenciadoUsuario ID="cadUsuario" runat="server" />
    <uc1:PPanel ID="pnlEndereco" runat="server" />
    <uc:UcCadPessoaEndereco ID="cadPessoaEndereco" runat="server" />
    <uc1:PPanel ID="pnlFone" runat="server" />
    <uc:UcCadPessoaFone ID="cadPessoaFone" runat="server" />
</asp:Content>
