<%@ Page Language="C#" CodeBehind="FrmTransferenciaTesourariaParaContaBancaria.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.Tesouraria.FrmTransferenciaTesourariaParaContaBancaria" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PButton ID="btnConfirmar" runat="server" OnDirectClick="btnConfirmar_Click" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="formPanel" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtTesouraria" runat="server" />
    <uc1:PTextBox ID="txtTesourariaDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtContaBancaria" runat="server" />
    <uc1:PTextBox ID="txtContaBancariaDescricao" runat="server" />
    <uc1:PDateBox ID="txtData" runat="server" />
    <uc1:PTextBox ID="txtValor" runat="server" />
    <uc1:PTextArea ID="txtObservacao" runat="server" />
</asp:Content>
