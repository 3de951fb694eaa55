<%@ Page Language="C#" CodeBehind="FrmInclusaoRegistradora.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.Registradora.FrmInclusaoRegistradora" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="pnlPrincipal" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="formPanel" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoPreFilters" runat="server" />
    <uc1:PHidden ID="hiddenLiberacaoKeys" runat="server" />
    <uc1:PLabel ID="lblRegistradoraDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtPessoa" runat="server" />
    <uc1:PTextBox ID="txtPessoaDescricao" runat="server" />
    <ext:CompositeField ID="cmpRegistradora" runat="server" />
    <uc1:PEntitySearchField ID="txtRegistradora" runat="server" />
    <uc1:PTextBox ID="txtRegistradoraDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtCentroCusto" runat="server" />
    <uc1:PTextBox ID="txtCentroCustoDescricao" runat="server" />
    <uc1:PTextBox ID="txtValor" runat="server" />
    <uc1:PTextBox ID="txtNumeroDocumento" runat="server" />
    <uc1:PTextArea ID="txtObservacao" runat="server" />
    <uc1:PCheckBox ID="chkImprimirRecibo" runat="server" />
</asp:Content>
