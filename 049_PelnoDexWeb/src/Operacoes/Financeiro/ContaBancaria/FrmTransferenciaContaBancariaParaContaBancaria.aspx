<%@ Page Language="C#" CodeBehind="FrmTransferenciaContaBancariaParaContaBancaria.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.ContaBancaria.FrmTransferenciaContaBancariaParaContaBancaria" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="formPanel" runat="server" />
    <ext:CompositeField ID="CompositeField1" runat="server" />
    <uc1:PEntitySearchField ID="txtContaBancariaOrigem" runat="server" />
    <uc1:PTextBox ID="txtContaBancariaOrigemDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtContaBancariaDestino" runat="server" />
    <uc1:PTextBox ID="txtContaBancariaDestinoDescricao" runat="server" />
    <uc1:PDateBox ID="txtData" runat="server" />
    <uc1:PTextBox ID="txtValor" runat="server" />
    <uc1:PTextArea ID="txtObservacao" runat="server" />
</asp:Content>
