<%@ Page Language="C#" CodeBehind="FrmTransferenciaRegistradoraParaTesouraria.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.Registradora.FrmTransferenciaRegistradoraParaTesouraria" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PButton ID="btnConfirmar" runat="server" OnDirectClick="btnConfirmar_Click" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PPanel ID="formPanel" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoPreFilters" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoKeys" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtRegistradora" runat="server" />
    <uc1:PTextBox ID="txtRegistradoraDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtTesouraria" runat="server" />
    <uc1:PTextBox ID="txtTesourariaDescricao" runat="server" />
    <uc1:PTextBox ID="txtValor" runat="server" />
    <uc1:PTextArea ID="txtObservacao" runat="server" />
</asp:Content>
