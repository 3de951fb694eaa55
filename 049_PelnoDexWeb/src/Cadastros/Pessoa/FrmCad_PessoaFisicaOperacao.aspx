<%@ Page Language="C#" CodeBehind="FrmCad_PessoaFisicaOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Pessoa.FrmCad_PessoaFisicaOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaFisica.ascx" TagPrefix="uc" TagName="UcCadPessoaFisica" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaEndereco.ascx" TagPrefix="uc" TagName="UcCadPessoaEndereco" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaFone.ascx" TagPrefix="uc" TagName="UcCadPessoaFone" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PTabPanel ID="tabPessoa" runat="server" />
    <uc1:PPanel ID="pnlPessoa" runat="server" />
    <uc:UcCadPessoaFisica ID="cadPessoaFisica" runat="server" />
    <uc1:PPanel ID="pnlEndereco" runat="server" />
    <uc:UcCadPessoaEndereco ID="cadPessoaEndereco" runat="server" />
    <uc1:PPanel ID="pnlFone" runat="server" />
    <uc:UcCadPessoaFone ID="cadPessoaFone" runat="server" />
</asp:Content>
