<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroRegistradoraOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroRegistradoraOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
    <uc1:PTextBox ID="txtSenha" runat="server" />
    <ext:CompositeField ID="CompositeField3" runat="server" />
    <uc1:PEntitySearchField ID="txtEmpresa" runat="server" />
    <uc1:PTextBox ID="txtEmpresaDescricao" runat="server" />
    <uc1:PCheckBox ID="chkIsPDV" runat="server" />
    <uc1:PCheckBox ID="chkAtivo" runat="server" />
    <uc1:PDateBox ID="txtDataAlteracao" runat="server" />
</asp:Content>
