<%@ Page Language="C#" CodeBehind="FrmCad_FinanceiroCentroCustoSubGrupoOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.Financeiro.FrmCad_FinanceiroCentroCustoSubGrupoOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtGrupo" runat="server" />
    <uc1:PTextBox ID="txtDescGrupo" runat="server" />
    <uc1:PTextBox ID="txtDescricao" runat="server" />
</asp:Content>
