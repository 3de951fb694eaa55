<%@ Page Language="C#" CodeBehind="FrmRecebimentoDinheiro.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContasReceber.FrmRecebimentoDinheiro" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" OnDirectClick="btnConfirmar_Click" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="formPanel" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtCliente" runat="server" />
    <uc1:PTextBox ID="txtClienteDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField3" runat="server" />
    <uc1:PEntitySearchField ID="txtRegistradora" runat="server" />
    <uc1:PTextBox ID="txtRegistradoraDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField4" runat="server" />
    <uc1:PEntitySearchField ID="txtTesouraria" runat="server" />
    <uc1:PTextBox ID="txtTesourariaDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField5" runat="server" />
    <uc1:PEntitySearchField ID="txtContaBancaria" runat="server" />
    <uc1:PTextBox ID="txtContaBancariaDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtCentroCusto" runat="server" />
    <uc1:PTextBox ID="txtCentroCustoDescricao" runat="server" />
    <uc1:PTextBox ID="txtValor" runat="server" />
    <uc1:PTextBox ID="txtNumeroDocumento" runat="server" />
    <uc1:PTextArea ID="txtObservacao" runat="server" />
</asp:Content>
