<%@ Page Language="C#" CodeBehind="FrmCad_EntregadorOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Atendimento.FrmCad_EntregadorOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaFisica.ascx" TagPrefix="uc" TagName="UcCadPessoaFisica" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaEndereco.ascx" TagPrefix="uc" TagName="UcCadPessoaEndereco" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaFone.ascx" TagPrefix="uc" TagName="UcCadPessoaFone" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaHistorico.ascx" TagPrefix="uc" TagName="UcCadPessoaHistorico" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PTabPanel ID="tabEntregador" runat="server" />
    <uc1:PPanel ID="pnlPessoa" runat="server" />
    <uc:UcCadPessoaFisica ID="cadPessoaFisica" runat="server" />
    <uc1:PPanel ID="pnlInfo" runat="server" />
    <uc1:PTextBox ID="txtNumeroCnh" runat="server" />
    <uc1:PDateBox ID="txtValidadeCnh" runat="server" />
    <uc1:PComboBox ID="cmbCategoriaCnh" runat="server" />
    <uc1:PPanel ID="pnlEndereco" runat="server" />
    <uc:UcCadPessoaEndereco ID="cadPessoaEndereco" runat="server" />
    <uc1:PPanel ID="pnlFone" runat="server" />
    <uc:UcCadPessoaFone ID="cadPessoaFone" runat="server" />
    <uc1:PPanel ID="pnlHistorico" runat="server" />
    <uc:UcCadPessoaHistorico ID="cadPessoaHistorico" runat="server" />
</asp:Content>
