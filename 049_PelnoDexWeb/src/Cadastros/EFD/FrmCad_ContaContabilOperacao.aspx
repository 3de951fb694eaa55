<%@ Page Language="C#" CodeBehind="FrmCad_ContaContabilOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.EFD.FrmCad_ContaContabilOperacao" MasterPageFile="~/Gui/Master/Pages/WMCadastroOperacao.Master" %>

<asp:Content ContentPlaceHolderID="contentPrincipal" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PTextBox ID="txtCodigo" runat="server" />
    <uc1:PTextBox ID="txtConta" runat="server" />
    <uc1:PTextBox ID="txtNome" runat="server" />
    <uc1:PTextBox ID="txtNivel" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtContaPai" runat="server" />
    <uc1:PTextBox ID="txtContaPaiDescricao" runat="server" />
    <uc1:PTextBox ID="txtContaReferenciada" runat="server" />
    <uc1:PComboBox ID="cmbNatureza" runat="server" />
    <uc1:PComboBox ID="cmbTipo" runat="server" />
    <uc1:PDateBox ID="txtDataAlteracao" runat="server" />
</asp:Content>
