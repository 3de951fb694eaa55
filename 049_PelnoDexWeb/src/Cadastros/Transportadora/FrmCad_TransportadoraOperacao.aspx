<%@ Page Language="C#" CodeBehind="FrmCad_TransportadoraOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Transportadora.FrmCad_TransportadoraOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaJuridica.ascx" TagPrefix="uc" TagName="UcCadPessoaJuridica" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaEndereco.ascx" TagPrefix="uc" TagName="UcCadPessoaEndereco" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaFone.ascx" TagPrefix="uc" TagName="UcCadPessoaFone" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaEmail.ascx" TagPrefix="uc" TagName="UcCadPessoaEmail" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaFinanceiro.ascx" TagPrefix="uc" TagName="UcCadPessoaFinanceiro" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaHistorico.ascx" TagPrefix="uc" TagName="UcCadPessoaHistorico" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PTabPanel ID="tabTransportadora" runat="server" />
    <uc1:PPanel ID="pnlPessoa" runat="server" />
    <uc:UcCadPessoaJuridica ID="cadPessoaJuridica" runat="server" />
    <uc1:PPanel ID="pnlEndereco" runat="server" />
    <uc:UcCadPessoaEndereco ID="cadPessoaEndereco" runat="server" />
    <uc1:PPanel ID="pnlFone" runat="server" />
    <uc:UcCadPessoaFone ID="cadPessoaFone" runat="server" />
    <uc1:PPanel ID="pnlEmail" runat="server" />
    <uc:UcCadPessoaEmail ID="cadPessoaEmail" runat="server" />
    <uc1:PPanel ID="pnlFinanceiro" runat="server" />
    <uc:UcCadPessoaFinanceiro ID="cadPessoaFinanceiro" runat="server" />
    <uc1:PPanel ID="pnlHistorico" runat="server" />
    <uc:UcCadPessoaHistorico ID="cadPessoaHistorico" runat="server" />
</asp:Content>
