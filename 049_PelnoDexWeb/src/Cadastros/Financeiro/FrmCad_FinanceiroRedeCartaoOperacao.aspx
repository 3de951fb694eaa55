<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroRedeCartaoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroRedeCartaoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaJuridica.ascx" TagPrefix="uc" TagName="UcCadPessoaJuridica" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaEndereco.ascx" TagPrefix="uc" TagName="UcCadPessoaEndereco" %>
<%@ Register Src="~/Gui/UserControls/Cadastros/Pessoa/UcCadPessoaFone.ascx" TagPrefix="uc" TagName="UcCadPessoaFone" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <ext:BorderLayout ID="layoutPrincipal" runat="server" />
    <uc1:PTabPanel ID="tabRede" runat="server" />
    <uc1:PPanel ID="pnlPessoa" runat="server" />
    <uc:UcCadPessoaJuridica ID="cadPessoaJuridica" runat="server" />
    <uc1:PPanel ID="pnlDados" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PTextBox ID="txtRede" runat="server" />
    <uc1:PTextBox ID="txtDiasCompensasao" runat="server" />
    <uc1:PTextBox ID="txtTaxaDebito" runat="server" />
    <uc1:PTextBox ID="txtTaxaCredito" runat="server" />
    <uc1:PDateBox ID="txtDataAlteracao" runat="server" />
    <uc1:PCheckBox ID="chkInativo" runat="server" />
    <uc1:PPanel ID="pnlEndereco" runat="server" />
    <uc:UcCadPessoaEndereco ID="cadPessoaEndereco" runat="server" />
    <uc1:PPanel ID="pnlFone" runat="server" />
    <uc:UcCadPessoaFone ID="cadPessoaFone" runat="server" />
</asp:Content>
