<%@ Page Language="C#" CodeBehind="FrmInclusaoContaBancaria.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContaBancaria.FrmInclusaoContaBancaria" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" OnDirectClick="btnConfirmar_Click" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="formPanel" runat="server" />
    <ext:CompositeField ID="CompositeField3" runat="server" />
    <uc1:PEntitySearchField ID="txtContaBancaria" runat="server" />
    <uc1:PTextBox ID="txtContaBancariaDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtPessoa" runat="server" />
    <uc1:PTextBox ID="txtPessoaDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtCentroCusto" runat="server" />
    <uc1:PTextBox ID="txtCentroCustoDescricao" runat="server" />
    <uc1:PDateBox ID="txtData" runat="server" />
    <uc1:PTextBox ID="txtValor" runat="server" />
    <uc1:PTextBox ID="txtNumeroDocumento" runat="server" />
    <uc1:PTextArea ID="txtObservacao" runat="server" />
    <uc1:PCheckBox ID="chkImprimirRecibo" runat="server" />
</asp:Content>
