<%@ Page Language="C#" CodeBehind="FrmEnviarCargaOperacao.aspx.cs" Inherits="PelnoDex.Web.Cadastros.PDV.FrmEnviarCargaOperacao" MasterPageFile="~/Gui/Master/Pages/WMGenericBase.Master" %>

<asp:Content ContentPlaceHolderID="contentGenerico" runat="server">
    <uc1:PPanel ID="PPanel1" runat="server" />
    <uc1:PPanel ID="formPanel" runat="server" />
    <uc1:PCheckBox ID="chkProdutos" runat="server" />
    <uc1:PCheckBox ID="chkClientes" runat="server" />
    <uc1:PCheckBox ID="chkConfiguracoes" runat="server" />
    <uc1:PFormButton ID="btnConfirmar" runat="server" OnDirectClick="btnConfirmar_Click" />
    <uc1:PFormButton ID="btnVoltar" runat="server" />
    <uc1:PPanel ID="panelBalanca" runat="server" />
</asp:Content>
