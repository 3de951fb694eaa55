<%@ Page Language="C#" CodeBehind="FrmTransferenciaTesourariaParaTesouraria.aspx.cs" Inherits="PelnoDex.Web.Operacoes.Financeiro.Tesouraria.FrmTransferenciaTesourariaParaTesouraria" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PButton ID="btnConfirmar" runat="server" />
    <uc1:PButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="formPanel" runat="server" />
    <ext:CompositeField ID="CompositeField2" runat="server" />
    <uc1:PEntitySearchField ID="txtTesourariaOrigem" runat="server" />
    <uc1:PTextBox ID="txtTesourariaOrigemDescricao" runat="server" />
    <ext:CompositeField ID="CompositeField3" runat="server" />
    <uc1:PEntitySearchField ID="txtTesourariaDestino" runat="server" />
    <uc1:PTextBox ID="txtTesourariaDestinoDescricao" runat="server" />
    <uc1:PDateBox ID="txtData" runat="server" />
    <uc1:PTextBox ID="txtValor" runat="server" />
    <uc1:PTextArea ID="txtObservacao" runat="server" />
</asp:Content>
